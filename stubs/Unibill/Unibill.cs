// Stand-in for the Unibill in-app purchase library (namespace Unibill + global Unibiller), headless: no store is
// reachable, so every purchase fails unpaid; only a test may let the next one succeed (Unibiller.NextPurchaseSucceeds).
// As the store does, a purchase's answer comes on a later frame, not inside initiatePurchase.
using System;
using System.Collections;
using System.Collections.Generic;
using Unibill;
using UnityEngine;

public enum PurchaseType { Consumable, NonConsumable }

public enum UnibillState { SUCCESS }

public class ProductDefinition
{
    public string PlatformSpecificId { get; private set; }
    public PurchaseType Type { get; private set; }

    public ProductDefinition(string id, PurchaseType type)
    {
        PlatformSpecificId = id;
        Type = type;
    }
}

public class PurchasableItem
{
    public string Id { get; private set; }
    public PurchaseType PurchaseType { get; private set; }
    // Filled in by the store's product list; with no store there is no price to show.
    public string localizedPriceString { get; private set; }

    internal PurchasableItem(string id, PurchaseType type)
    {
        Id = id;
        PurchaseType = type;
        localizedPriceString = string.Empty;
    }
}

public static class Unibiller
{
    public static event Action<UnibillState> onBillerReady;
    public static event Action<PurchasableItem> onPurchaseComplete;
    public static event Action<PurchaseFailedEvent> onPurchaseFailed;
    public static event Action<bool> onTransactionsRestored;

    // Test hook: the next purchase is paid and completes. Only a test sets it; it resets after one purchase.
    public static bool NextPurchaseSucceeds = false;

    private static readonly Dictionary<string, PurchasableItem> items = new Dictionary<string, PurchasableItem>();
    private static readonly List<PurchasableItem> owned = new List<PurchasableItem>();
    private static bool ready;

    public static void Initialise(List<ProductDefinition> products)
    {
        foreach (ProductDefinition p in products)
        {
            items[p.PlatformSpecificId] = new PurchasableItem(p.PlatformSpecificId, p.Type);
        }
        ready = true;
        Report(onBillerReady, UnibillState.SUCCESS);
    }

    public static PurchasableItem GetPurchasableItemById(string id)
    {
        PurchasableItem item;
        return id != null && items.TryGetValue(id, out item) ? item : null;
    }

    public static void initiatePurchase(string purchasableId, string developerPayload)
    {
        PurchasableItem item = GetPurchasableItemById(purchasableId);
        if (!ready || item == null)
        {
            Fail(ready ? PurchaseFailureReason.ITEM_UNAVAILABLE : PurchaseFailureReason.BILLER_NOT_READY);
            return;
        }
        if (!NextPurchaseSucceeds)
        {
            Fail(PurchaseFailureReason.PAYMENT_DECLINED);
            return;
        }
        NextPurchaseSucceeds = false;
        if (item.PurchaseType != PurchaseType.Consumable && !owned.Contains(item)) owned.Add(item);
        Later(() => Report(onPurchaseComplete, item));
    }

    // Reports again each non-consumable bought in this run, then whether restoring worked.
    public static void restoreTransactions()
    {
        if (ready)
        {
            foreach (PurchasableItem item in owned.ToArray())
            {
                Report(onPurchaseComplete, item);
            }
        }
        Report(onTransactionsRestored, ready);
    }

    private static void Fail(PurchaseFailureReason reason)
    {
        PurchaseFailedEvent failed = new PurchaseFailedEvent(reason);
        Later(() => Report(onPurchaseFailed, failed));
    }

    // The store's answer arrives on the next frame, through a hidden object of the stand-in (as the library keeps its own).
    private sealed class StoreAnswers : MonoBehaviour { }
    private static StoreAnswers answers;

    private static void Later(Action answer)
    {
        if (answers == null) answers = new GameObject("Unibiller").AddComponent<StoreAnswers>();
        answers.StartCoroutine(NextFrame(answer));
    }

    private static IEnumerator NextFrame(Action answer)
    {
        yield return null;
        answer();
    }

    // Listeners of a scene the host has since reset (destroyed behaviours) hear nothing.
    private static void Report<T>(Action<T> listeners, T value)
    {
        if (listeners == null) return;
        foreach (Action<T> listener in listeners.GetInvocationList())
        {
            if (!(listener.Target is UnityEngine.Object owner) || owner) listener(value);
        }
    }
}

namespace Unibill
{
    public enum PurchaseFailureReason { ITEM_UNAVAILABLE, BILLER_NOT_READY, PAYMENT_DECLINED, USER_CANCELLED }

    public class PurchaseFailedEvent
    {
        public PurchaseFailureReason Reason { get; private set; }

        public PurchaseFailedEvent(PurchaseFailureReason reason)
        {
            Reason = reason;
        }
    }
}
