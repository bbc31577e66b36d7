using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

// What the pane code of FlashNotifications and the async raid uses: the pane buttons with
// their notification flags, the breadcrumb trail, the texting letters and the raid screen parts.
public partial class Game : MonoBehaviour
{
    // Pane buttons; child 1 of each is its notification dot.
    public Button ActivePaneButton;
    public Button SearchButton;
    public Button AchievementButton;
    public Button CollectionButton;
    public Button TradeButton;
    public Button ExportButton;
    public Button InventionButton;
    public Button TalkButton;
    public Button ProfileButton;
    public Button SettingsButton;

    bool FlashSearchNotification = false;
    bool FlashAchievementsNotification = false;
    bool FlashCollectionNotification = false;
    bool FlashTradeNotification = false;
    bool FlashConquestNotification = false;
    bool FlashUpgradeNotification = false;
    bool FlashTextingNotification = false;
    bool FlashProfileNotification = false;
    bool FlashSettingsNotification = false;
    bool ActivePaneAchievement = false;
    bool ActivePaneProfile = false;

    string SubPane = "";
    int TextingPlayerIndex = 0;
    int TypeForDeleting = 0;

    // Raid screen
    public CanvasGroup Obscurer;
    public Image Fade;
    public GameObject PowerScreen;
    public GameObject QuestPanel;

    /// <summary>
    /// Shows a pane button's notification dot while its flag is up (or Force is set) and its pane
    /// is not the open one.
    /// </summary>
    public void SetNotification(Button Butt, bool Force, bool Flash, string Pane)
    {
        Butt.transform.GetChild(1).gameObject.SetActive((Force || Flash) && ActivePane != Pane);
    }

    public void ClearAchievementsNotification()
    {
        FlashAchievementsNotification = false;
    }

    public void ExportTypeSelect()
    {
    }

    public void DemTypeSelect(int Type)
    {
        TypeForDeleting = Type;
    }

    public void TextingSubPane()
    {
        SubPane = "";
    }

    /// <summary>
    /// A letter is a saved list (comma separated) under its name.
    /// </summary>
    public Letter GetLetter(string Name)
    {
        return new Letter(Saver.Get(Name));
    }

    // Nothing in this game is held while a raid waits for its time.
    public void halt()
    {
    }

    // The resources are saved before the raid takes over the screen.
    public void ExportResources()
    {
        Saver.Save();
    }

    public IEnumerator Die()
    {
        return Died();
    }

    public class Letter
    {
        public string[] Tags;

        public int Length
        {
            get { return Tags.Length; }
        }

        public Letter(string Text)
        {
            Tags = Text == string.Empty ? new string[0] : Regex.Split(Text, ",");
        }
    }

    // The achievement rects shown, newest last.
    public static class Achievements
    {
        public static List<AchievementClass> Rect = new List<AchievementClass>();
    }

    // The breadcrumb trail over a pane: no trail is drawn here, so nothing is kept.
    public static class BreadManager
    {
        public static void Clear()
        {
        }

        public static void Add(string Label, Action OnPress = null, string Pane = null)
        {
        }

        // SubPane is object so that a null second argument picks the Action overload.
        public static void Add(string Label, object SubPane, string Pane)
        {
        }
    }

    // The raid confirmation channel. No socket is open here, so nothing is sent or read back.
    public static class SocketConnection
    {
        public static void WriteData(string Data)
        {
        }

        public static string ReadData()
        {
            return string.Empty;
        }
    }
}
