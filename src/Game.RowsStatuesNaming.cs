/*
 * Drives several Game screens: a close-up view that lifts one artifact or stone onto a backdrop
 * and later puts it back, a cache of purchase-row UI parts stored by ID with an affordability
 * refresh, and the statue panel with sculptors and build progress. It also handles music, pooled
 * sound effects and a chain of naming popups. ShowArtifactSolo or ShowStoneSolo save the moved
 * object's parent, scale and position in shared fields that HideArtifactSolo reads, so each show
 * must be followed by its hide. Saved counters such as CompletedStatues, StatueProgress and
 * Sculptors drive UpdateStatues, which the statue actions reach directly or through ShowStatues
 * after changing them. The naming popups pass control through callbacks, and each step opens the
 * next popup.
 */
using System;
using Boo.Lang.Runtime;
using UnityEngine;
using UnityEngine.UI;

public partial class Game : MonoBehaviour
{
    /// <summary>
    /// Runs until it is stopped, pulsing the grass brightness between 0.5 and 1 of white. FlashGrass
    /// stops any running copy first so that two copies never run together.
    /// </summary>
    public virtual System.Collections.IEnumerator FlashGrassMat()
    {
        float Counter = default(float);
        for (;;)
        {
            // Counter grows by 5 per second, and |sin| repeats every π, so one bright-dim pulse
            // takes about π/5 ≈ 0.63 s.
            Counter += Time.deltaTime * 5f;
            // Multiplying Color.white scales alpha as well, so alpha pulses between 0.5 and 1
            // together with the RGB channels.
            this.GrassFlashMat.color = (Mathf.Abs(Mathf.Sin(Counter)) * 0.5f + 0.5f) * Color.white;
            yield return null;
        }
    }
    
    /// <summary>
    /// Wrapping the listener in this method gives each lambda its own copy of i. Buttons wired in a
    /// loop therefore each report their own index, not the last value of a shared loop variable.
    /// </summary>
    public virtual void AddButtonListener(Button Butt, Action<int> Func, int i)
    {
        Butt.onClick.AddListener(() => Func(i));
    }
    
    public virtual System.Collections.IEnumerator StoreFacebookPressedExecute()
    {
        yield return null;
        print("11");
        // After waiting one frame, the Facebook trade row is hidden and the Twitter row is
        // revealed, so the two trades are offered one after the other.
        Rows["TradeFacebook"].Row.SetActive(false);
        Rows["TradeTwitter"].Row.SetActive(true);
    }
    
    public virtual System.Collections.IEnumerator StoreTwitterPressedExecute()
    {
        yield return null;
        print("22");
        // Hides the Twitter row, and nothing else is shown after it.
        Rows["TradeTwitter"].Row.SetActive(false);
    }
    
    public virtual void ShowArtifactSolo(int Index)
    {
        // With a zero delay, FinishBackdrop turns the backdrop button off and turns it back on
        // after WaitForSeconds(0).
        this.ShowArtifactSolo(Index, 0);
    }
    
    public virtual void ShowArtifactSolo(int Index, float Delay)
    {
        // RotateArtifacts is stopped and started by name because StopCoroutine with a string only
        // stops coroutines that were started with a string. The restart hands it the artifact
        // objects again.
        this.StopCoroutine("RotateArtifacts");
        this.StartCoroutine("RotateArtifacts", this.ArtifactUIObjects);
        this.SetupArtifacts();
        Saver.Set("SeenArtifactsTapText", true);
        this.ArtifactsTapText.SetActive(false);
        this.IsArtifact = true;
        this.ArtifactSoloIndex = Index;
        // The object that moves is the grandparent of the artifact UI object. Its parent, scale
        // and local position go into shared fields so HideArtifactSolo can put it back. A second
        // show before a hide overwrites these fields, and the first object is then not restored.
        this.OriginalParent = this.ArtifactUIObjects[this.ArtifactSoloIndex].transform.parent.parent.parent;
        this.OriginalScale = this.ArtifactUIObjects[this.ArtifactSoloIndex].transform.parent.parent.localScale;
        this.OriginalPosition = this.ArtifactUIObjects[this.ArtifactSoloIndex].transform.parent.parent.localPosition;
        this.ArtifactUIObjects[this.ArtifactSoloIndex].transform.parent.parent.SetParent(this.ArtifactSoloBackdrop.transform);
        // Scale 1400 and z 2400 place the artifact inside the backdrop's space. The stone view
        // uses scale 300 for its icon.
        this.ArtifactUIObjects[this.ArtifactSoloIndex].transform.parent.parent.localScale = Vector3.one * 1400;
        this.ArtifactUIObjects[this.ArtifactSoloIndex].transform.parent.parent.localPosition = new Vector3(0, 0, 2400);
        // The 3D panel's parent stays hidden until HideArtifactSolo turns it back on.
        this.Artifact3DPanel.transform.parent.gameObject.SetActive(false);
        this.ArtifactSoloBackdrop.SetActive(true);
        this.ArtifactSoloBackdropName.text = this.ArtifactNames[Index].ToUpper();
        this.ArtifactSoloBackdropOwners.text = Loc.L("Owned by") + ": ";
        // Owners are joined with commas after the localized label. Two owners A and B give "Owned
        // by: A, B"; with no owners only the label and colon remain.
        var Owners = this.ArtifactMembersOwned(Index);
        var i = 0;
        for (;i < Owners.Count; i++)
        {
            if (i != 0)
            {
                this.ArtifactSoloBackdropOwners.text = this.ArtifactSoloBackdropOwners.text + ", ";
            }
            this.ArtifactSoloBackdropOwners.text = this.ArtifactSoloBackdropOwners.text + Owners[i];
        }
        // FinishBackdrop keeps the backdrop's button non-interactable for Delay seconds, so the
        // button cannot be clicked during that time.
        this.StartCoroutine_Auto(this.FinishBackdrop(Delay));
    }
    
    public virtual void ShowStoneSolo(int Index)
    {
        this.ShowStoneSolo(Index, 0);
    }
    
    public virtual void ShowStoneSolo(int Index, float Delay)
    {
        // Unlike the artifact view, this moves the stone icon itself rather than a grandparent,
        // and it does not restart RotateArtifacts. Setting IsArtifact to false tells
        // HideArtifactSolo which list to restore.
        Saver.Set("SeenStoneTapText", true);
        this.StoneTapText.SetActive(false);
        this.IsArtifact = false;
        this.ArtifactSoloIndex = Index;
        this.OriginalParent = this.StoneIcons[this.ArtifactSoloIndex].transform.parent;
        this.OriginalScale = this.StoneIcons[this.ArtifactSoloIndex].transform.localScale;
        this.OriginalPosition = this.StoneIcons[this.ArtifactSoloIndex].transform.localPosition;
        this.StoneIcons[this.ArtifactSoloIndex].transform.SetParent(this.ArtifactSoloBackdrop.transform);
        this.StoneIcons[this.ArtifactSoloIndex].transform.localScale = Vector3.one * 300;
        this.StoneIcons[this.ArtifactSoloIndex].transform.localPosition = new Vector3(0, 0, 2400);
        this.Stone3DPanel.transform.parent.gameObject.SetActive(false);
        this.ArtifactSoloBackdrop.SetActive(true);
        // The name and description are copied from existing Text components at Index. The
        // description is placed in the line the artifact view uses for owners.
        this.ArtifactSoloBackdropName.text = this.StoneNames[Index].text;
        this.ArtifactSoloBackdropOwners.text = this.StoneDescriptions[Index].text;
        this.StartCoroutine_Auto(this.FinishBackdrop(Delay));
    }
    
    public virtual System.Collections.IEnumerator FinishBackdrop(float Delay)
    {
        ((UnityEngine.UI.Button)this.ArtifactSoloBackdrop.GetComponent(typeof(UnityEngine.UI.Button))).interactable = false;
        yield return new WaitForSeconds(Delay);
        ((UnityEngine.UI.Button)this.ArtifactSoloBackdrop.GetComponent(typeof(UnityEngine.UI.Button))).interactable = true;
    }
    
    public virtual void HideArtifactSolo()
    {
        // IsArtifact and ArtifactSoloIndex come from the last show call. The matching object goes
        // back under OriginalParent with its saved scale and position.
        if (this.IsArtifact)
        {
            this.ArtifactUIObjects[this.ArtifactSoloIndex].transform.parent.parent.SetParent(this.OriginalParent);
            this.ArtifactUIObjects[this.ArtifactSoloIndex].transform.parent.parent.localScale = this.OriginalScale;
            this.ArtifactUIObjects[this.ArtifactSoloIndex].transform.parent.parent.localPosition = this.OriginalPosition;
            this.Artifact3DPanel.transform.parent.gameObject.SetActive(true);
        }
        else
        {
            this.StoneIcons[this.ArtifactSoloIndex].transform.SetParent(this.OriginalParent);
            this.StoneIcons[this.ArtifactSoloIndex].transform.localScale = this.OriginalScale;
            this.StoneIcons[this.ArtifactSoloIndex].transform.localPosition = this.OriginalPosition;
            this.Stone3DPanel.transform.parent.gameObject.SetActive(true);
        }
        this.ArtifactSoloBackdrop.SetActive(false);
    }
    
    public virtual void AddToRowDictionary(string ID, GameObject Parent)
    {
        Transform Child = default(Transform);
        RowData Row = new RowData();
        Row.Row = Parent;
        // Each part is found by a fixed path under Parent, and a missing path leaves its field
        // null. Rows built from different prefabs therefore fill only the parts they have, and
        // later code may only touch parts that the row owns.
        Child = Parent.transform.Find("PurchaseCenter/PurchaseCenterTop");
        if (Child != null)
        {
            Row.Top = (UnityEngine.UI.Text)Child.GetComponent(typeof(UnityEngine.UI.Text));
        }
        Child = Parent.transform.Find("PurchaseCenter/PurchaseCenterName");
        if (Child != null)
        {
            Row.Name = (UnityEngine.UI.Text)Child.GetComponent(typeof(UnityEngine.UI.Text));
        }
        Child = Parent.transform.Find("PurchaseCenter/PurchaseCenterValue");
        if (Child != null)
        {
            Row.Value = (UnityEngine.UI.Text)Child.GetComponent(typeof(UnityEngine.UI.Text));
        }
        Child = Parent.transform.Find("PurchaseCenter/PurchaseCenterImage");
        if (Child != null)
        {
            Row.Image = (UnityEngine.UI.Image)Child.GetComponent(typeof(UnityEngine.UI.Image));
        }
        Child = Parent.transform.Find("PurchaseButtonPositive");
        if (Child != null)
        {
            Row.PurchaseButtonP = (UnityEngine.UI.Button)Child.GetComponent(typeof(UnityEngine.UI.Button));
        }
        Child = Parent.transform.Find("PurchaseButtonPositive/ValueRow/PurchaseButtonValuePositive");
        if (Child != null)
        {
            Row.PurchaseValuePText = (UnityEngine.UI.Text)Child.GetComponent(typeof(UnityEngine.UI.Text));
        }
        Child = Parent.transform.Find("PurchaseButtonNegative");
        if (Child != null)
        {
            Row.PurchaseButtonN = (UnityEngine.UI.Button)Child.GetComponent(typeof(UnityEngine.UI.Button));
        }
        Child = Parent.transform.Find("PurchaseButtonNegative/ValueRow/PurchaseButtonValueNegative");
        if (Child != null)
        {
            Row.PurchaseValueNText = (UnityEngine.UI.Text)Child.GetComponent(typeof(UnityEngine.UI.Text));
        }
        Child = Parent.transform.Find("PurchaseButtonPositive/ValueRow/PurchaseButtonIcon");
        if (Child != null)
        {
            Row.PurchaseButtonIcon = (UnityEngine.UI.Image)Child.GetComponent(typeof(UnityEngine.UI.Image));
        }
        Child = Parent.transform.Find("PurchaseCenter/Requirements");
        if (Child != null)
        {
            Row.Requirements = Child.gameObject;
        }
        // The requirement arrays are created only when a Requirements child exists, and each then
        // has four slots. Any missing Amount or Image child leaves its slot null.
        // UpdatePurchaseRow reads every slot, so rows passed to it need all four of each.
        if (Row.Requirements != null)
        {
            Row.ReqAmounts = new Text[4];
            Child = Parent.transform.Find("PurchaseCenter/Requirements/Amount0");
            if (Child != null)
            {
                Row.ReqAmounts[0] = (UnityEngine.UI.Text)Child.GetComponent(typeof(UnityEngine.UI.Text));
            }
            Child = Parent.transform.Find("PurchaseCenter/Requirements/Amount1");
            if (Child != null)
            {
                Row.ReqAmounts[1] = (UnityEngine.UI.Text)Child.GetComponent(typeof(UnityEngine.UI.Text));
            }
            Child = Parent.transform.Find("PurchaseCenter/Requirements/Amount2");
            if (Child != null)
            {
                Row.ReqAmounts[2] = (UnityEngine.UI.Text)Child.GetComponent(typeof(UnityEngine.UI.Text));
            }
            Child = Parent.transform.Find("PurchaseCenter/Requirements/Amount3");
            if (Child != null)
            {
                Row.ReqAmounts[3] = (UnityEngine.UI.Text)Child.GetComponent(typeof(UnityEngine.UI.Text));
            }
            Row.ReqImages = new Image[4];
            Child = Parent.transform.Find("PurchaseCenter/Requirements/Image0");
            if (Child != null)
            {
                Row.ReqImages[0] = (UnityEngine.UI.Image)Child.GetComponent(typeof(UnityEngine.UI.Image));
            }
            Child = Parent.transform.Find("PurchaseCenter/Requirements/Image1");
            if (Child != null)
            {
                Row.ReqImages[1] = (UnityEngine.UI.Image)Child.GetComponent(typeof(UnityEngine.UI.Image));
            }
            Child = Parent.transform.Find("PurchaseCenter/Requirements/Image2");
            if (Child != null)
            {
                Row.ReqImages[2] = (UnityEngine.UI.Image)Child.GetComponent(typeof(UnityEngine.UI.Image));
            }
            Child = Parent.transform.Find("PurchaseCenter/Requirements/Image3");
            if (Child != null)
            {
                Row.ReqImages[3] = (UnityEngine.UI.Image)Child.GetComponent(typeof(UnityEngine.UI.Image));
            }
        }
        Child = Parent.transform.Find("PurchaseButtonPositive/DurationCounter");
        if (Child != null)
        {
            Row.DurationCounter = (UnityEngine.UI.Text)Child.GetComponent(typeof(UnityEngine.UI.Text));
        }
        Child = Parent.transform.Find("PurchaseButtonPositive/ValueRow/GoldPanel/DurationGold");
        if (Child != null)
        {
            Row.DurationGold = (UnityEngine.UI.Image)Child.GetComponent(typeof(UnityEngine.UI.Image));
            // When present, the gold panel and the duration bar start hidden. This method never
            // shows them again.
            Row.DurationGold.transform.parent.gameObject.SetActive(false);
        }
        Child = Parent.transform.Find("PurchaseCenter/DurationBar");
        if (Child != null)
        {
            Row.DurationBar = Child.gameObject;
            Row.DurationBar.SetActive(false);
        }
        Child = Parent.transform.Find("PurchaseCenter/DurationBar/DurationFillPanel/DurationFill");
        if (Child != null)
        {
            Row.DurationFill = (UnityEngine.RectTransform)Child.GetComponent(typeof(UnityEngine.RectTransform));
        }
        // Rows cloned from the PurchaseRowIAP prefab keep their name under NamePanel, so this
        // replaces the Name found at the general path earlier. The check relies on Unity's
        // "(Clone)" suffix, so a renamed instance skips it.
        if (Parent.name == "PurchaseRowIAP(Clone)")
        {
            Child = Parent.transform.Find("PurchaseCenter/NamePanel/PurchaseCenterName");
            if (Child != null)
            {
                Row.Name = (UnityEngine.UI.Text)Child.GetComponent(typeof(UnityEngine.UI.Text));
            }
        }
        // The row is stored under ID, and later lookups such as Rows["SculptorRow"] use that key.
        // UpdatePurchaseRow also compares ID to pick its per-row cost text.
        Row.ID = ID;
        this.Rows[ID] = Row;
    }
    
    public virtual void PlayCreateSound(AudioClip[] Clips)
    {
        float v = 0.5f;
        if (RuntimeServices.op_Equality(Clips, this.BossHitClips))
        {
            v = 0.5f;
        }
        // Clips must hold at least one clip. Integer Random.Range excludes its max, so the pick is
        // 0..Length-1, and an empty array gives index 0, which is out of range.
        this.CreateSources[this.CreateSourceIndex].clip = Clips[UnityEngine.Random.Range(0, Clips.Length)];
        // Sources are reused, so Stop comes before Play to restart a source that may still be
        // sounding.
        this.CreateSources[this.CreateSourceIndex].Stop();
        this.CreateSources[this.CreateSourceIndex].volume = v;
        this.CreateSources[this.CreateSourceIndex].pitch = UnityEngine.Random.Range(0.9f, 1.1f);
        this.CreateSources[this.CreateSourceIndex].Play();
        // Sources are used round-robin. With three sources, index 2 plays and then the index wraps
        // to 0, so the next call restarts whatever source 0 last played.
        this.CreateSourceIndex++;
        if (this.CreateSourceIndex >= this.CreateSources.Length)
        {
            this.CreateSourceIndex = 0;
        }
    }
    
    public virtual void UpdatePurchaseRow(RowData TheRow)
    {
        bool CannotAfford = default(bool);
        int i = 0;
        // Each visible requirement is checked against the saved balance its sprite names: the
        // stone sprite against Stone, the ruby sprite against Currency. Amount texts hold negative
        // costs, so Abs is taken. For example, text "-5" with Stone 3 gives 3 < 5, and the loop
        // stops at this first shortfall. Hidden slots and other sprites are ignored, and int.Parse
        // throws on non-numeric text in a visible slot.
        for (i = 0; i < TheRow.ReqAmounts.Length; i++)
        {
            if (TheRow.ReqImages[i].gameObject.activeSelf)
            {
                if ((UnityEngine.Object)TheRow.ReqImages[i].sprite == (UnityEngine.Object)this.StoneSprite)
                {
                    if (Saver.GetInt("Stone") < Mathf.Abs(int.Parse(TheRow.ReqAmounts[i].text)))
                    {
                        CannotAfford = true;
                        break;
                    }
                }
                else if ((UnityEngine.Object)TheRow.ReqImages[i].sprite == (UnityEngine.Object)this.RubySprite)
                {
                    if (Saver.GetInt("Currency") < Mathf.Abs(int.Parse(TheRow.ReqAmounts[i].text)))
                    {
                        CannotAfford = true;
                        break;
                    }
                }
            }
        }
        // All amount texts turn red or normal together, and the buy button follows. If ReqAmounts
        // is empty, the button is left as it was.
        for (i = 0; i < TheRow.ReqAmounts.Length; i++)
        {
            if (CannotAfford)
            {
                TheRow.ReqAmounts[i].color = this.LightRed;
                TheRow.PurchaseButtonP.interactable = false;
            }
            else
            {
                TheRow.ReqAmounts[i].color = this.ResourceValueColor;
                TheRow.PurchaseButtonP.interactable = true;
            }
        }
        // The oil row also needs a crew. With CrewID 0 its title turns dark red and the button is
        // disabled even when the resources suffice.
        if (TheRow.ID == "OilRow")
        {
            if (Saver.GetInt("CrewID") == 0)
            {
                TheRow.Top.color = this.DarkRed;
                if (TheRow.PurchaseButtonP.interactable)
                {
                    TheRow.PurchaseButtonP.interactable = false;
                }
            }
            else
            {
                TheRow.Top.color = this.DarkTitle;
            }
            // The cost text is written after the affordability check above, so that check used the
            // amount set on an earlier call.
            TheRow.ReqAmounts[0].text = (-this.OilReq).ToString();
        }
        else if (TheRow.ID == "StatueRow")
        {
            TheRow.ReqAmounts[0].text = (-this.StatueReq).ToString();
        }
        else if (TheRow.ID == "CrewRow")
        {
            TheRow.ReqAmounts[0].text = (-this.CrewReq).ToString();
        }
    }
    
    public virtual void GainedStatueUpgrade()
    {
        // Marks statues unlocked and charges StatueReq stone by passing a negative amount to
        // AddStone. ShowStatues then swaps the purchase row for the statue panel.
        Saver.Set("UnlockedStatues", true);
        this.AddStone(-this.StatueReq);
        this.ShowStatues();
    }
    
    public virtual void ShowStatues()
    {
        if (!Saver.GetBoolean("UnlockedStatues"))
        {
            this.StatueRow.SetActive(true);
            this.StoneStatuePanel.SetActive(false);
        }
        else
        {
            this.StatueRow.SetActive(false);
            this.StoneStatuePanel.SetActive(true);
            this.UpdateStatues();
        }
    }
    
    public virtual void UpdateStatues()
    {
        // The cost grows linearly with sculptors and is truncated. With 3 sculptors and a scalar
        // of 2.5, 1 + 7.5 = 8.5 gives 8. The value is kept for AddSculptor, which spends the cost
        // from the last refresh.
        this.SculptorCost = (int)(1 + Saver.GetInt("Sculptors") * Menus.Tune("TuneSculptorCostScalar"));
        this.StoneStatueCompletedValue.text = Saver.GetInt("CompletedStatues").ToString() + "/" + this.StoneStatueCompletedImages.Length.ToString();
        this.StoneStatueFormula.text = (Menus.Tune("TuneStatuesBoost") * 100).ToString() + "% x " + Saver.GetInt("CompletedStatues").ToString() + " " + Loc.L("Statues").ToLower();
        this.StoneStatuePower.text = "+" + (this.ToolStatuesPercentageBoost() * 100).ToString() + "%";
        RowData Sculptor = this.Rows["SculptorRow"];
        Sculptor.Value.text = Saver.GetInt("Sculptors").ToString();
        // The displayed stone rate is the sculptor count squared. For example, 3 sculptors show "9
        // STONE /s", with the label localized.
        Sculptor.Top.text = Mathf.Pow(Saver.GetInt("Sculptors"), 2).ToString() + " " + Loc.L("STONE") + " /s";
        Sculptor.ReqAmounts[0].text = "-" + this.SculptorCost.ToString();
        if (Saver.GetInt("Currency") >= this.SculptorCost)
        {
            Sculptor.PurchaseButtonP.interactable = true;
        }
        else
        {
            Sculptor.PurchaseButtonP.interactable = false;
        }
        // The button was just set from Currency, but UpdatePurchaseRow recomputes interactable
        // from the visible requirement slots. Its result is the one that stays.
        this.UpdatePurchaseRow(Sculptor);
        int i = 0;
        int StatueProgress = default(int);
        float p = default(float);
        float Alpha = default(float);
        UnityEngine.Color Tint = default(UnityEngine.Color);
        float x = default(float);
        Vector2 v = default(Vector2);
        for (; i < this.StoneStatueCompletedImages.Length; i++)
        {
            // The first CompletedStatues images are fully opaque with the default material; the
            // rest get the incomplete material and alpha 0.12. With 2 of 5 completed, images 0–1
            // are full and images 2–4 are faint.
            if (i < Saver.GetInt("CompletedStatues"))
            {
                this.StoneStatueCompletedImages[i].material = null;
                Alpha = 1f;
                Tint = this.StoneStatueCompletedImages[i].color;
                Tint.a = Alpha;
                this.StoneStatueCompletedImages[i].color = Tint;
            }
            else
            {
                this.StoneStatueCompletedImages[i].material = this.StatueIncompleteMaterial;
                Alpha = 0.12f;
                Tint = this.StoneStatueCompletedImages[i].color;
                Tint.a = Alpha;
                this.StoneStatueCompletedImages[i].color = Tint;
            }
        }
        // The sprite index is clamped to the last sprite; with 4 sprites and 6 completed statues,
        // index 3 is used. The dark image mirrors the same sprite.
        this.StoneStatue.sprite = this.StoneStatueSprites[Mathf.Clamp(Saver.GetInt("CompletedStatues"), 0, this.StoneStatueSprites.Length - 1)];
        this.StoneStatueDark.sprite = this.StoneStatue.sprite;
        // Once completions reach the sprite count, the build menu and the complete button's parent
        // are hidden. The progress, sculptor and pause UI below is then left as it was last set.
        if (Saver.GetInt("CompletedStatues") >= this.StoneStatueSprites.Length)
        {
            this.StoneStatueInProgressMenu.SetActive(false);
            this.StoneStatueCompleteButton.transform.parent.gameObject.SetActive(false);
        }
        else
        {
            this.StoneSculptorRequirement.text = (-this.SculptorCost).ToString();
            StatueProgress = Saver.GetInt("StatueProgress");
            // The progress fraction sets the mask to that share of the statue rect's height. For
            // example, 250 of 1000 required gives p 0.25, a mask a quarter as tall, and "25.00%".
            // The float multiply avoids integer division, and nothing here caps p at 1.
            p = StatueProgress * 1f / this.StoneRequiredForStatue();
            x = this.StoneStatueRect.sizeDelta.y * p;
            v = this.StoneStatueMask.sizeDelta;
            v.y = x;
            this.StoneStatueMask.sizeDelta = v;
            this.StoneStatueRequired.text = this.ConvertToK1(this.StoneRequiredForStatue() - StatueProgress, 10000).ToString();
            this.StoneStatueProgress.text = (p * 100).ToString("F2") + "%";
            // The remaining-stone text turns red when Stone is zero or below and warm white
            // otherwise. The percent text copies that color.
            if (Saver.GetInt("Stone") <= 0)
            {
                this.StoneStatueRequired.color = this.LightRed;
            }
            else
            {
                this.StoneStatueRequired.color = new Color32(255, 242, 221, 255);
            }
            this.StoneStatueProgress.color = this.StoneStatueRequired.color;
            // At p ≥ 1, the complete button replaces the build menu. The building notification
            // fires once per statue, and only when progress is at least 100.
            // ShowedStatueNotification stays set until StatueCompleteWasPressed clears it.
            if (!(p < 1))
            {
                if (StatueProgress >= 100 && !this.ShowedStatueNotification)
                {
                    this.ShowedStatueNotification = true;
                    this.ShowBuildingNotification();
                }
                this.StoneStatueInProgressMenu.SetActive(false);
                this.StoneStatueCompleteButton.transform.parent.gameObject.SetActive(true);
            }
            else
            {
                this.StoneStatueInProgressMenu.SetActive(true);
                this.StoneStatueCompleteButton.transform.parent.gameObject.SetActive(false);
            }
            // Pause is usable only with at least one sculptor. The button shows Pause while
            // sculptors run and Resume while they are paused.
            if (Saver.GetInt("Sculptors") > 0)
            {
                this.StoneSculptorPauseButton.interactable = true;
            }
            else
            {
                this.StoneSculptorPauseButton.interactable = false;
            }
            if (!Saver.GetBoolean("SculptorPaused"))
            {
                this.StoneSculptorPauseImage.sprite = this.StoneSculptorPauseSprite;
                this.StoneSculptorPauseText.text = Loc.L("Pause").ToUpper();
            }
            else
            {
                this.StoneSculptorPauseImage.sprite = this.StoneSculptorResumeSprite;
                this.StoneSculptorPauseText.text = Loc.L("Resume").ToUpper();
            }
        }
    }
    
    public virtual void StatueCompleteWasPressed()
    {
        // Clearing ShowedStatueNotification lets the next statue notify again. The state is saved
        // before the panel is redrawn.
        Menu.Achievement("awardStatue", 100);
        Saver.Set("StatueProgress", 0);
        Saver.Set("CompletedStatues", Saver.GetInt("CompletedStatues") + 1);
        this.ShowedStatueNotification = false;
        Saver.Save();
        this.UpdateStatues();
    }
    
    public virtual int StoneRequiredForStatue()
    {
        // Debug builds need only 10 stone per statue. Otherwise the cost is (completed + 1) raised
        // to a tuned power, times a tuned scalar, then truncated. With 2 completed, power 2 and
        // scalar 100, 3² × 100 = 900.
        return !UnityEngine.Debug.isDebugBuild ? (int)(Mathf.Pow(Saver.GetInt("CompletedStatues") + 1, Menus.Tune("TuneStoneStatuePowerFixed")) * Menus.Tune("TuneStoneStatueScalar")) : 10;
    }
    
    public virtual void SculptorTogglePause()
    {
        // The paused flag is flipped and saved at once, and UpdateStatues then swaps the button's
        // sprite and label.
        Saver.Set("SculptorPaused", !Saver.GetBoolean("SculptorPaused"));
        Saver.Save();
        this.UpdateStatues();
    }
    
    public virtual void AddSculptor()
    {
        // This spends the SculptorCost computed in the last UpdateStatues, so that refresh must
        // have run since the sculptor count last changed. ShowStatues then recomputes the cost for
        // the next purchase.
        this.AddCurrency(-this.SculptorCost);
        Saver.Set("Sculptors", Saver.GetInt("Sculptors") + 1);
        Saver.Save();
        this.ShowStatues();
    }
    
    public static DateTime NowTime()
    {
        // When Splash has verified a time and the kill switch is off, the clock is Splash.TheTime
        // plus Time.time minus ReVerifySubtraction, in seconds. For example, Time.time 130 and
        // subtraction 10 add 120 s. Otherwise the device clock is used.
        return Splash.Verified && !Splash.VerifyKillSwitch ? Splash.TheTime.AddSeconds(UnityEngine.Time.time - ReVerifySubtraction) : DateTime.Now;
    }
    
    public virtual void PlayNewSong(bool FirstTime)
    {
        // The first song ever played is the last one in Songs. Integer Random.Range excludes its
        // max, so with 4 songs a FirstTime call picks 1–3 and never index 0, while other calls
        // pick 0–3 and may repeat the current song. PreviousSong holds the song now playing.
        if (!Saver.GetBoolean("PlayedSongEver"))
        {
            this.PreviousSong = this.Songs.Length - 1;
            Saver.Set("PlayedSongEver", true);
        }
        else if (FirstTime)
        {
            this.PreviousSong = UnityEngine.Random.Range(1, this.Songs.Length);
        }
        else
        {
            this.PreviousSong = UnityEngine.Random.Range(0, this.Songs.Length);
        }
        this.MenuMusic.clip = this.Songs[this.PreviousSong];
        this.MenuMusic.Play();
    }
    
    public virtual void CivPopup(bool Which)
    {
        // True leads to ShowCivLink. False starts the naming tutorial, and its answer goes to
        // NamePopup.
        if (Which)
        {
            this.ShowCivLink();
        }
        else
        {
            // The flag is saved before the popup opens but nothing reads it: Start reads LaunchStartMining, so a restart before that is set shows the start-mining step.
            Saver.Set("LaunchNamePopup", true);
            Saver.Save();
            Menu.Popup(Loc.L("Tut1"), "Sure!", "No", this.NamePopup, 1f);
        }
    }
    
    public virtual void NamePopup(bool Which)
    {
        // Declining skips straight to the civilization naming step. Accepting opens an entry popup
        // that answers to ConfirmName, with a cleared field limited to 12 characters and given
        // focus. EnteringName is started by name so that ConfirmName can stop it by name.
        if (!Which)
        {
            this.NamingComplete();
        }
        else
        {
            Menu.Popup("", this.ConfirmName);
            this.PopupNameEntryPlaceholder.text = "...";
            this.PopupNameEntry.text = "";
            this.PopupNameEntry.gameObject.SetActive(true);
            this.PopupNameEntry.characterLimit = 12;
            this.PopupNameEntry.Select();
            this.EnteringPopupName = true;
            this.StartCoroutine("EnteringName");
        }
    }
    
    public virtual void CivNamePopup(bool Which)
    {
        if (!Which)
        {
            // This uses the same entry setup as NamePopup, but for the civilization name and
            // answering to ConfirmCivName. Declining runs CivNamingComplete directly.
            this.CivNamingComplete();
        }
        else
        {
            Menu.Popup("", this.ConfirmCivName);
            this.PopupNameEntryPlaceholder.text = "...";
            this.PopupNameEntry.text = "";
            this.PopupNameEntry.gameObject.SetActive(true);
            this.PopupNameEntry.characterLimit = 12;
            this.PopupNameEntry.Select();
            this.EnteringPopupName = true;
            this.StartCoroutine("EnteringCivName");
        }
    }
    
    public virtual void ConfirmName(bool Which)
    {
        // Entry mode ends and EnteringName stops before the answer is read. A cancel keeps the old
        // name but still moves on to NamingComplete, and PopupButton1 is made interactable again
        // afterwards.
        this.EnteringPopupName = false;
        this.StopCoroutine("EnteringName");
        if (Which)
        {
            Menus.SetPlayerName(this.PopupNameEntryText.text);
        }
        this.NamingComplete();
        this.PopupButton1.interactable = true;
    }
    
    public virtual void NamingComplete()
    {
        // Tut2 is formatted with the current CivName field, before the player is asked to rename
        // it.
        Menu.Popup(Loc.L("Tut2", CivName), this.CivNamePopup, 1.5f);
    }
    
    public virtual void ConfirmCivName(bool Which)
    {
        this.EnteringPopupName = false;
        this.StopCoroutine("EnteringCivName");
        if (Which)
        {
            // The chosen name is saved under the CivName key and also copied into the CivName
            // field.
            Saver.Set("CivName", this.PopupNameEntryText.text);
            this.CivName = this.PopupNameEntryText.text;
            Saver.Save();
        }
        this.CivNamingComplete();
        this.PopupButton1.interactable = true;
    }
    
    public virtual string CivLinkCompleteText()
    {
        // Reads the civilization name from saved data, not from the CivName field.
        return Loc.L("Tut3", Menus.PlayerName, Saver.Get("CivName"));
    }
    
    public virtual void CivNamingAlmostComplete()
    {
        // CivNamingComplete is passed as this popup's callback.
        Menu.Popup(this.CivLinkCompleteText(), this.CivNamingComplete, 1.5f);
    }
    
    public virtual void CivNamingComplete()
    {
        // LaunchStartMining is saved before the popup opens, so it is stored even if the popup is
        // never answered. English uses a fixed sentence and other languages use the Tut4 entry.
        // The popup's callback starts the grass pulse.
        Saver.Set("LaunchStartMining", true);
        Saver.Save();
        if (Settings.Language == "English")
        {
            Menu.Popup("Time to begin your journey. Tap the ground to start mining!", this.FlashGrass, 1.5f);
        }
        else
        {
            Menu.Popup(Loc.L("Tut4"), this.FlashGrass, 1.5f);
        }
    }
    
    public virtual void FlashGrass()
    {
        // Both calls use the string form because StopCoroutine by name only stops coroutines that
        // were started by name.
        this.StopCoroutine("FlashGrassMat");
        this.StartCoroutine("FlashGrassMat");
    }
    
    public virtual void Rename()
    {
        // This repeats the name entry but answers to ConfirmRename instead of ConfirmName, so the
        // flow continues into RenameCiv rather than the tutorial.
        Menu.Popup("", this.ConfirmRename);
        this.PopupNameEntryPlaceholder.text = "...";
        this.PopupNameEntry.text = "";
        this.PopupNameEntry.gameObject.SetActive(true);
        this.PopupNameEntry.characterLimit = 12;
        this.PopupNameEntry.Select();
        this.EnteringPopupName = true;
        this.StartCoroutine("EnteringName");
    }
    
    public virtual void ConfirmRename(bool Which)
    {
        this.EnteringPopupName = false;
        this.StopCoroutine("EnteringName");
        if (Which)
        {
            Menus.SetPlayerName(this.PopupNameEntryText.text);
        }
        // Moves on to the civilization rename whether or not the player name was accepted.
        this.RenameCiv();
        this.PopupButton1.interactable = true;
    }
    
    public virtual void RenameCiv()
    {
        // The civilization rename answers to ConfirmCivRename. It shares the EnteringCivName
        // coroutine with the civilization naming in CivNamePopup.
        Menu.Popup("", this.ConfirmCivRename);
        this.PopupNameEntryPlaceholder.text = "...";
        this.PopupNameEntry.text = "";
        this.PopupNameEntry.gameObject.SetActive(true);
        this.PopupNameEntry.characterLimit = 12;
        this.PopupNameEntry.Select();
        this.EnteringPopupName = true;
        this.StartCoroutine("EnteringCivName");
    }
}
