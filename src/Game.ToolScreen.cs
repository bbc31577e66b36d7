/*
 * Drives the tool screen: ShowTool draws a chosen tool, upgrade type and condition with its power
 * breakdown, enables buttons only up to one step past the levels Saver records as owned, and then
 * either saves the selection as active or prices it. ToolUnlock charges the ToolRubyCost set by
 * the last ShowTool call, records the new level in Saver and calls ShowTool again. Power and cost
 * both grow from one linear step index (tool, upgrade and condition flattened) raised to tuned
 * exponents. ToolPowerCached keeps the power until ShowTool resets it. The rest sets up stone
 * buttons and switches the stone and artifact tabs.
 */
using Boo.Lang.Runtime;

public partial class Game : UnityEngine.MonoBehaviour
{
    public virtual void ShowTool(int ActiveTool, int ActiveToolType, int ActiveToolCondition)
    {
        // The shown selection is stored so that ToolUnlock knows which levels to buy when its
        // button is pressed.
        ToolVisible = ActiveTool;
        ToolTypeVisible = ActiveToolType;
        ToolConditionVisible = ActiveToolCondition;
        // Stops any FlashToolButton run and hides its ore marker before the redraw.
        StopCoroutine("FlashToolButton");
        ToolUpgradeOreNotification.SetActive(false);
        // Clamping makes an out-of-range type or condition pick the last entry instead of
        // throwing; the tool texture index is clamped to the ToolTypes count.
        ToolMaterial.mainTexture = ToolTextures[UnityEngine.Mathf.Clamp(ActiveToolType, 0, ToolTypes.Length - 1)];
        ToolBlueMat.mainTexture = ToolStrengthTextures[UnityEngine.Mathf.Clamp(ActiveToolCondition, 0, ToolStrengthTextures.Length - 1)];
        // The red and blue materials share the one condition texture.
        ToolRedMat.mainTexture = ToolBlueMat.mainTexture;
        // Lines show the condition bonus, upgrade bonus, base power, statue percent and artifact
        // percent. The three flat figures sum to the unboosted total because each bonus is a
        // difference on the same power curve.
        ToolPowerTitles.text = RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(ToolConditions[UnityEngine.Mathf.Clamp(ActiveToolCondition, 0, ToolConditions.Length - 1)].ToUpper(), ": <b>+"), ToolConditionPower(ActiveTool, ActiveToolType, ActiveToolCondition).ToString("F1")), "</b>\n"), ToolTypes[ActiveToolType].ToUpper()), ": <b>+"), ToolUpgradePower(ActiveTool, ActiveToolType).ToString("F1")), "</b>\n"), ToolNames[ActiveTool].ToUpper()), ": <b>"), ToolBasePower(ActiveTool).ToString("F1")), "</b>\n"), Loc.L("Statues")), ": <b>+"), (ToolStatuesPercentageBoost() * 100).ToString("F1")), "%</b>\n"), Loc.L("Artifacts")), ": <b>+"), (ToolArtifactPercentageBoost() * 100).ToString("F1")), "%</b>\n");
        // The total also applies both percentage boosts and the 1.5 times case in ToolPower.
        ToolPowerTotal.text = ToolPower(ActiveTool, ActiveToolType, ActiveToolCondition).ToString("F1");

        for (i = 0; i < ToolConditionButtons.Length; i++)
        {
            // Each pass first resets the look: opaque white image and a translucent grey disabled
            // colour, so nothing from an earlier call carries over.
            UnityEngine.Color buttonColor = ToolConditionButtons[i].image.color;
            buttonColor.a = 1;
            ToolConditionButtons[i].image.color = buttonColor;
            ToolConditionButtons[i].image.color = UnityEngine.Color.white;
            UnityEngine.UI.ColorBlock buttonColors = ToolConditionButtons[i].colors;
            buttonColors.disabledColor = new UnityEngine.Color(0.75f, 0.75f, 0.75f, 0.36f);
            ToolConditionButtons[i].colors = buttonColors;
            // Only the highest owned condition of this tool and type and the one right after it
            // can pass. With highest owned condition 2, buttons 2 and 3 pass and the rest are
            // dimmed.
            if (i == ToolHighestCondition(ActiveTool, ActiveToolType) || i == ToolHighestCondition(ActiveTool, ActiveToolType) + 1)
            {
                // While the tool or the type is still unowned, the next condition stays locked and
                // dimmed.
                if ((ActiveTool > ToolHighest() || ActiveToolType > ToolHighestUpgrade(ActiveTool)) && i == ToolHighestCondition(ActiveTool, ActiveToolType) + 1)
                {
                    ToolConditionButtons[i].interactable = false;
                    UnityEngine.Color textColor = ToolConditionTexts[i].color;
                    textColor.a = 0.3f;
                    ToolConditionTexts[i].color = textColor;
                }
                else
                {
                    // The current selection is disabled but drawn in opaque dark grey, which sets
                    // it apart from the dimmed, unavailable buttons.
                    if (i == ActiveToolCondition)
                    {
                        ToolConditionButtons[i].interactable = false;
                        UnityEngine.UI.ColorBlock activeColors = ToolConditionButtons[i].colors;
                        activeColors.disabledColor = new UnityEngine.Color(0.3f, 0.3f, 0.3f, 1);
                        ToolConditionButtons[i].colors = activeColors;
                    }
                    else
                    {
                        ToolConditionButtons[i].interactable = true;
                    }
                    UnityEngine.Color textColor = ToolConditionTexts[i].color;
                    textColor.a = 1;
                    ToolConditionTexts[i].color = textColor;
                }
            }
            else
            {
                ToolConditionButtons[i].interactable = false;
                UnityEngine.Color textColor = ToolConditionTexts[i].color;
                textColor.a = 0.3f;
                ToolConditionTexts[i].color = textColor;
            }
        }

        for (i = 0; i < ToolUpgradeButtons.Length; i++)
        {
            UnityEngine.Color buttonColor = ToolUpgradeButtons[i].image.color;
            buttonColor.a = 1;
            ToolUpgradeButtons[i].image.color = buttonColor;
            ToolUpgradeButtons[i].image.color = UnityEngine.Color.white;
            UnityEngine.UI.ColorBlock buttonColors = ToolUpgradeButtons[i].colors;
            buttonColors.disabledColor = new UnityEngine.Color(0.75f, 0.75f, 0.75f, 0.36f);
            ToolUpgradeButtons[i].colors = buttonColors;
            // The next upgrade opens only once the highest condition of the highest owned one is the
            // last entry in ToolConditions. && binds tighter than ||, so that rule applies only to
            // the +1 case.
            if (i == ToolHighestUpgrade(ActiveTool) || i == ToolHighestUpgrade(ActiveTool) + 1 && ToolHighestCondition(ActiveTool, ToolHighestUpgrade(ActiveTool)) == ToolConditions.Length - 1)
            {
                // For a tool not yet owned, the next upgrade stays locked.
                if (ActiveTool > ToolHighest() && i == ToolHighestUpgrade(ActiveTool) + 1)
                {
                    ToolUpgradeButtons[i].interactable = false;
                    UnityEngine.Color textColor = ToolUpgradeTexts[i].color;
                    textColor.a = 0.3f;
                    ToolUpgradeTexts[i].color = textColor;
                }
                else
                {
                    if (i == ActiveToolType)
                    {
                        ToolUpgradeButtons[i].interactable = false;
                        UnityEngine.UI.ColorBlock activeColors = ToolUpgradeButtons[i].colors;
                        activeColors.disabledColor = new UnityEngine.Color(0.3f, 0.3f, 0.3f, 1);
                        ToolUpgradeButtons[i].colors = activeColors;
                    }
                    else
                    {
                        ToolUpgradeButtons[i].interactable = true;
                    }
                    UnityEngine.Color textColor = ToolUpgradeTexts[i].color;
                    textColor.a = 1;
                    ToolUpgradeTexts[i].color = textColor;
                }
            }
            else
            {
                ToolUpgradeButtons[i].interactable = false;
                UnityEngine.Color textColor = ToolUpgradeTexts[i].color;
                textColor.a = 0.3f;
                ToolUpgradeTexts[i].color = textColor;
            }
        }

        for (i = 0; i < ToolButtons.Length; i++)
        {
            // Only the model of the shown tool stays active.
            if (i == ActiveTool)
            {
                Tools[i].SetActive(true);
            }
            else
            {
                Tools[i].SetActive(false);
            }
            UnityEngine.Color buttonColor = ToolButtons[i].image.color;
            buttonColor.a = 1;
            ToolButtons[i].image.color = buttonColor;
            ToolButtons[i].image.color = UnityEngine.Color.white;
            UnityEngine.UI.ColorBlock buttonColors = ToolButtons[i].colors;
            buttonColors.disabledColor = new UnityEngine.Color(0.75f, 0.75f, 0.75f, 0.36f);
            ToolButtons[i].colors = buttonColors;
            // Tool buttons follow the same rule: the highest owned tool and the next one.
            if (i == ToolHighest() || i == ToolHighest() + 1)
            {
                UnityEngine.Color textColor = ToolTexts[i].color;
                textColor.a = 1;
                ToolTexts[i].color = textColor;
                if (i == ActiveTool)
                {
                    ToolButtons[i].interactable = false;
                    UnityEngine.UI.ColorBlock activeColors = ToolButtons[i].colors;
                    activeColors.disabledColor = new UnityEngine.Color(0.3f, 0.3f, 0.3f, 1);
                    ToolButtons[i].colors = activeColors;
                }
                else
                {
                    ToolButtons[i].interactable = true;
                }
            }
            else
            {
                ToolButtons[i].interactable = false;
                UnityEngine.Color textColor = ToolTexts[i].color;
                textColor.a = 0.3f;
                ToolTexts[i].color = textColor;
            }
        }

        // On the last tool, with its saved upgrade at the last type and the condition saved for
        // the shown type at or past the last entry, the upgrade row is replaced by ToolHarden.
        if (ActiveTool == ToolNames.Length - 1 && Saver.GetInt(RuntimeServices.op_Addition("ToolUpgrade", ActiveTool.ToString())) == ToolTypes.Length - 1 && Saver.GetInt(RuntimeServices.op_Addition(RuntimeServices.op_Addition("ToolCondition", ActiveTool.ToString()), ActiveToolType.ToString())) >= ToolConditions.Length - 1)
        {
            ToolButtonsMenu.SetActive(false);
            ToolHarden.gameObject.SetActive(true);
        }
        else
        {
            ToolButtonsMenu.SetActive(true);
            ToolHarden.gameObject.SetActive(false);
        }

        // A selection counts as owned when each of its three levels is at or below the saved
        // highest value.
        if (ActiveTool <= ToolHighest() && ActiveToolType <= ToolHighestUpgrade(ActiveTool) && ActiveToolCondition <= ToolHighestCondition(ActiveTool, ActiveToolType))
        {
            // -1 fails the > 0 test in ToolPowerCached, so the next read recomputes from the
            // values saved below.
            ToolPowerSaved = -1;
            Saver.Set("ActiveTool", ActiveTool);
            Saver.Set(RuntimeServices.op_Addition("ActiveToolUpgrade", ActiveTool.ToString()), ActiveToolType);
            // The keys are per tool and per tool plus upgrade, the same keys ToolPowerCached reads
            // back.
            Saver.Set(RuntimeServices.op_Addition(RuntimeServices.op_Addition("ActiveToolCondition", ActiveTool.ToString()), ActiveToolType.ToString()), ActiveToolCondition);
            Saver.Save();
            ToolUpgradeButtonMenu.SetActive(false);
            ToolHarden.interactable = true;
        }
        else
        {
            // ToolRubyCost is kept for ToolUnlock, which charges it without recomputing.
            ToolRubyCost = CalculateToolUpgradeCost(ActiveTool, ActiveToolType, ActiveToolCondition);
            ToolUpgradeButtonMenu.SetActive(true);
            ToolUpgradeCost.text = RuntimeServices.op_Addition("-", ToolRubyCost.ToString());
            ToolHarden.interactable = false;
        }

        // The buy hint shows only when the selection matches NextTool, NextUpgrade and
        // NextCondition.
        if (NextTool == ActiveTool && NextUpgrade == ActiveToolType && NextCondition == ActiveToolCondition)
        {
            ToolUpgradeBuyNotification.SetActive(true);
        }
        else
        {
            ToolUpgradeBuyNotification.SetActive(false);
        }
    }

    /// <summary>
    /// Finishes on its first step: it moves the ore notification under Butt, centres it there and
    /// shows it.
    /// </summary>
    public virtual System.Collections.IEnumerator FlashToolButton(UnityEngine.UI.Button Butt)
    {
        ToolUpgradeOreNotification.transform.parent = Butt.transform;
        ((UnityEngine.RectTransform)ToolUpgradeOreNotification.GetComponent(typeof(UnityEngine.RectTransform))).anchoredPosition = UnityEngine.Vector2.zero;
        ToolUpgradeOreNotification.SetActive(true);
        yield break;
    }

    public virtual int CalculateToolUpgradeCost(int Tool, int Upgrade, int Condition)
    {
        // For a tool not yet owned, first adds the price of each step still unbought on the
        // previous tool, then the price of the requested step.
        int cost = 0;
        if (Tool > ToolHighest())
        {
            // Walks from the previous tool's highest owned upgrade to the last upgrade button. On
            // that owned upgrade it starts one past the highest owned condition (offset 1); on
            // later upgrades it starts at their saved condition (offset 0).
            for (int upgrade = ToolHighestUpgrade(Tool - 1); upgrade < ToolUpgradeButtons.Length; upgrade++)
            {
                int offset = 1;
                if (upgrade > ToolHighestUpgrade(Tool - 1))
                {
                    offset = 0;
                }

                for (int condition = ToolHighestCondition(Tool - 1, upgrade) + offset; condition < ToolConditionButtons.Length; condition++)
                {
                    // Logs each condition,upgrade pair as it is added.
                    UnityEngine.MonoBehaviour.print(RuntimeServices.op_Addition(RuntimeServices.op_Addition(condition.ToString(), ","), upgrade.ToString()));
                    // Each step is priced by recursion with Tool - 1. If Tool - 1 is also past
                    // ToolHighest, that call adds its own backlog too.
                    cost += CalculateToolUpgradeCost(Tool - 1, upgrade, condition);
                }
            }
        }

        // Step price is index^TuneToolCostPower times TuneToolCostScalar plus TuneToolCostBase,
        // where index = Tool·U·C + Upgrade·C + Condition for U upgrade buttons and C condition
        // buttons. With U=3 and C=4, Tool 1, Upgrade 2, Condition 1 gives 12+8+1 = 21. The int
        // cast drops the fraction of the whole sum.
        cost = (int)(cost + (UnityEngine.Mathf.Pow(Tool * ToolUpgradeButtons.Length * ToolConditionButtons.Length + Upgrade * ToolConditionButtons.Length + Condition, Menus.Tune("TuneToolCostPower")) * Menus.Tune("TuneToolCostScalar") + Menus.Tune("TuneToolCostBase")));
        return cost;
    }

    public virtual float ToolPowerCached()
    {
        // Any value not above zero, including the -1 set by ShowTool, triggers a recompute. A
        // computed power of zero or less is recomputed on every call.
        if (!(ToolPowerSaved > 0))
        {
            // Reads the saved active tool, that tool's saved upgrade, and the condition saved for
            // that tool and upgrade.
            ToolPowerSaved = ToolPower(Saver.GetInt("ActiveTool"), Saver.GetInt(RuntimeServices.op_Addition("ActiveToolUpgrade", Saver.GetInt("ActiveTool").ToString())), Saver.GetInt(RuntimeServices.op_Addition(RuntimeServices.op_Addition("ActiveToolCondition", Saver.GetInt("ActiveTool").ToString()), Saver.GetInt(RuntimeServices.op_Addition("ActiveToolUpgrade", Saver.GetInt("ActiveTool").ToString())).ToString())));
        }

        return ToolPowerSaved;
    }

    public virtual float ToolPower(int Tool, int Upgrade, int Condition)
    {
        // The three parts telescope to (1 + index)^TuneToolDamagePower, with the index used in the
        // cost. With exponent 2, U=3 and C=4, tool 0, upgrade 1, condition 2 give 1+24+24 = 49 =
        // 7². The two boosts multiply separately, so they compound.
        float power = (ToolBasePower(Tool) + ToolUpgradePower(Tool, Upgrade) + ToolConditionPower(Tool, Upgrade, Condition)) * (1 + ToolArtifactPercentageBoost()) * (1 + ToolStatuesPercentageBoost());
        // Tool 0, upgrade 0, condition 1 gets an extra 1.5 times multiplier.
        if (Tool == 0 && Upgrade == 0 && Condition == 1)
        {
            power *= 1.5f;
        }

        return power;
    }

    public virtual float ToolArtifactPercentageBoost()
    {
        // A shiny artifact counts TuneArtifactShinyMultiplier, rounded to a whole number, times a
        // regular one. With boost 0.01, 5 regular, 2 shiny and multiplier 3: 0.05 + 0.06 = 0.11.
        float boost = ArtifactsOwnedRegular() * Menus.Tune("TuneArtifactBoost") + ArtifactsOwnedShiny() * Menus.Tune("TuneArtifactBoost") * UnityEngine.Mathf.Round(Menus.Tune("TuneArtifactShinyMultiplier"));
        // Rounded to three decimals, so the shown percentage has at most one decimal place.
        return UnityEngine.Mathf.Round(boost * 1000) / 1000;
    }

    public virtual float ToolStatuesPercentageBoost()
    {
        // Each completed statue adds TuneStatuesBoost, rounded as the artifact boost is.
        float boost = Saver.GetInt("CompletedStatues") * Menus.Tune("TuneStatuesBoost");
        return UnityEngine.Mathf.Round(boost * 1000) / 1000;
    }

    public virtual float ToolBasePower(int Tool)
    {
        // The curve at the first step of Tool. Tool 0 gives 1 for any exponent.
        return UnityEngine.Mathf.Pow(1 + Tool * ToolUpgradeButtons.Length * ToolConditionButtons.Length, Menus.Tune("TuneToolDamagePower"));
    }

    public virtual float ToolUpgradePower(int Tool, int Upgrade)
    {
        // Extra from the upgrade alone: the curve at the upgrade's first condition minus the base.
        return UnityEngine.Mathf.Pow(1 + Tool * ToolUpgradeButtons.Length * ToolConditionButtons.Length + Upgrade * ToolConditionButtons.Length, Menus.Tune("TuneToolDamagePower")) - ToolBasePower(Tool);
    }

    public virtual float ToolConditionPower(int Tool, int Upgrade, int Condition)
    {
        // Extra from the condition: the curve at the full index minus the base and upgrade parts.
        return UnityEngine.Mathf.Pow(1 + Tool * ToolUpgradeButtons.Length * ToolConditionButtons.Length + Upgrade * ToolConditionButtons.Length + Condition, Menus.Tune("TuneToolDamagePower")) - ToolBasePower(Tool) - ToolUpgradePower(Tool, Upgrade);
    }

    public virtual void ToolUnlock()
    {
        // Hides the buy hint, then charges ToolRubyCost if the saved Currency covers it.
        ToolUpgradeBuyNotification.SetActive(false);
        if (Saver.GetInt("Currency") >= ToolRubyCost)
        {
            // The first purchase sets GotAnUpgrade and, in English only, shows a one-second popup
            // and the tap hint.
            if (!Saver.GetBoolean("GotAnUpgrade"))
            {
                Saver.Set("GotAnUpgrade", true);
                if (Settings.Language == "English")
                {
                    Menu.Popup("Great work. Now, back to the mines!", 1f);
                    TapNotification.SetActive(true);
                }
            }

            ToolUpgradeSource.Play();
            AddCurrency(-ToolRubyCost);
            // Only the first unowned level is written. A new tool writes only Tool, a new upgrade
            // writes only that tool's ToolUpgrade, and otherwise the condition is written. The
            // other saved levels keep their values.
            if (ToolVisible > ToolHighest())
            {
                Saver.Set("Tool", ToolVisible);
            }
            else if (ToolTypeVisible > ToolHighestUpgrade(ToolVisible))
            {
                Saver.Set(RuntimeServices.op_Addition("ToolUpgrade", ToolVisible.ToString()), ToolTypeVisible);
            }
            else
            {
                Saver.Set(RuntimeServices.op_Addition(RuntimeServices.op_Addition("ToolCondition", ToolVisible.ToString()), ToolTypeVisible.ToString()), ToolConditionVisible);
            }

            Saver.Save();
            // Redraws the same selection; now that it is owned, ShowTool saves it as active and
            // opens the next step's buttons.
            ShowTool(ToolVisible, ToolTypeVisible, ToolConditionVisible);
            ShowedUpgradeNotification = false;
        }
        else
        {
            // With too little currency, UICamera is turned off and the upgrade menu hidden, then a
            // popup is shown with PopupGetMoreGold passed to it.
            UICamera.enabled = false;
            ToolUpgradeButtonMenu.SetActive(false);
            if (Settings.Language == "English")
            {
                Menu.Popup("Not enough Rubies. Would you like to get more now?", this.PopupGetMoreGold);
            }
            else
            {
                Menu.Popup(RuntimeServices.op_Addition(RuntimeServices.op_Addition(Loc.L("NotEnough"), ". "), Loc.L("GetMoreNow")), this.PopupGetMoreGold);
            }
        }
    }

    public virtual int ToolHighest()
    {
        // Saved highest tool index. The two readers below add the indices to their key names, so
        // tool 1 with upgrade 2 reads ToolCondition12.
        return Saver.GetInt("Tool");
    }

    public virtual int ToolHighestUpgrade(int Tool)
    {
        return Saver.GetInt(RuntimeServices.op_Addition("ToolUpgrade", Tool.ToString()));
    }

    public virtual int ToolHighestCondition(int Tool, int Upgrade)
    {
        return Saver.GetInt(RuntimeServices.op_Addition(RuntimeServices.op_Addition("ToolCondition", Tool.ToString()), Upgrade.ToString()));
    }

    public virtual System.Collections.IEnumerator Hide3D()
    {
        // Never ends on its own. Each frame it turns CameraUI off while PopupMenu is active in the
        // hierarchy and back on otherwise.
        do
        {
            if (PopupMenu.activeInHierarchy)
            {
                CameraUI.enabled = false;
            }
            else
            {
                CameraUI.enabled = true;
            }

            yield return null;
        }
        while (true);
    }

    public virtual void SetupStoneButton(int i)
    {
        // The three lists are created on first use and grow together as children are read. Their
        // entries line up with i only when buttons are built in order from 0.
        if (StoneIcons == null)
        {
            StoneIcons = new System.Collections.Generic.List<UnityEngine.GameObject>();
            StoneNames = new System.Collections.Generic.List<UnityEngine.UI.Text>();
            StoneDescriptions = new System.Collections.Generic.List<UnityEngine.UI.Text>();
        }

        // An index that already has a button is skipped.
        if (i > StoneIcons.Count - 1)
        {
            UnityEngine.GameObject button;
            // Index 0 reuses the template panel itself; later indices clone it.
            if (i == 0)
            {
                button = StoneButtonPanel;
            }
            else
            {
                button = (UnityEngine.GameObject)UnityEngine.Object.Instantiate(StoneButtonPanel);
            }

            UnityEngine.GameObject icon = null;
            // A child named StoneIcon becomes the icon, StoneName adds to StoneNames, and every
            // other child adds its Text to StoneDescriptions. A StoneIcon child is required, since
            // the icon is used right below.
            foreach (UnityEngine.Transform child in button.transform)
            {
                if (child.name == "StoneIcon")
                {
                    icon = child.gameObject;
                }
                else if (child.name == "StoneName")
                {
                    StoneNames.Add((UnityEngine.UI.Text)child.gameObject.GetComponent(typeof(UnityEngine.UI.Text)));
                }
                else
                {
                    StoneDescriptions.Add((UnityEngine.UI.Text)child.gameObject.GetComponent(typeof(UnityEngine.UI.Text)));
                }
            }

            // Each icon gets a new material of its own, so setting it leaves the other buttons
            // alone.
            icon.renderer.material = new UnityEngine.Material(ArtifactDiffuseShader);
            // Clones go under the template's parent, with scale, depth and rotation reset.
            button.transform.SetParent(StoneButtonPanel.transform.parent);
            button.transform.localScale = UnityEngine.Vector3.one;
            UnityEngine.Vector3 position = button.transform.localPosition;
            position.z = 0;
            button.transform.localPosition = position;
            button.transform.localEulerAngles = UnityEngine.Vector3.zero;
            icon.transform.localEulerAngles = new UnityEngine.Vector3(350, 0, 0);
            // The name carries the index, e.g. Stone,3, and the press handler gets the same i.
            button.name = RuntimeServices.op_Addition("Stone,", i.ToString());
            this.AddButtonListener((UnityEngine.UI.Button)button.GetComponent(typeof(UnityEngine.UI.Button)), this.ShowStoneSolo, i);
            StoneIcons.Add(icon);
        }
    }

    public virtual void StoneButtonPressed(int TypeIndex)
    {
        // Shows the discovery text only for indices below StoneIcons.Count - 1; with 5 icons that
        // is 0 to 3.
        if (TypeIndex < StoneIcons.Count - 1)
        {
            Menu.Popup(ResourceDiscoveryText(TypeIndex));
        }
    }

    public virtual void ChangeStoneCategory(int Cat)
    {
        // Tab 0 opens the collection; any other value opens the statues and refreshes them. The
        // open tab's button is disabled.
        if (Cat == 0)
        {
            StoneCategoryTabs[0].interactable = false;
            StoneCategoryTabs[1].interactable = true;
            StoneCollectionMenu.SetActive(true);
            StoneStatueMenu.SetActive(false);
        }
        else
        {
            StoneCategoryTabs[0].interactable = true;
            StoneCategoryTabs[1].interactable = false;
            StoneCollectionMenu.SetActive(false);
            StoneStatueMenu.SetActive(true);
            ShowStatues();
        }
    }

    public virtual void ChangeArtifactCategory(int Cat)
    {
        // Stored for ShowArtifacts, which uses it to pick the menu and counters.
        ArtifactCategory = Cat;
        for (int tab = 0; tab < ArtifactCategoryTabs.Length; tab++)
        {
            if (tab == Cat)
            {
                ArtifactCategoryTabs[tab].interactable = false;
            }
            else
            {
                ArtifactCategoryTabs[tab].interactable = true;
            }
        }

        // Opening category 1 hides the tap hint.
        if (Cat == 1)
        {
            ArtifactsTapText.SetActive(false);
        }

        ShowArtifacts();
    }

    public virtual void ShowArtifacts()
    {
        // Category 2 shows only the excavate menu. Otherwise counts appear out of
        // ArtifactUIObjects.Count: 0 uses ArtifactsOwnedYou and ArtifactsOwnedShinyYou, other
        // values use ArtifactsOwned and ArtifactsOwnedShiny.
        if (ArtifactCategory == 2)
        {
            ArtifactsOwnedMenu.SetActive(false);
            ArtifactsExcavateMenu.SetActive(true);
        }
        else
        {
            ArtifactsOwnedMenu.SetActive(true);
            ArtifactsExcavateMenu.SetActive(false);
            if (ArtifactCategory == 0)
            {
                ArtifactsCollectedRegular.text = RuntimeServices.op_Addition(RuntimeServices.op_Addition(ArtifactsOwnedYou().ToString(), "/"), ArtifactUIObjects.Count.ToString());
                ArtifactsCollectedShiny.text = RuntimeServices.op_Addition(RuntimeServices.op_Addition(ArtifactsOwnedShinyYou().ToString(), "/"), ArtifactUIObjects.Count.ToString());
            }
            else
            {
                ArtifactsCollectedRegular.text = RuntimeServices.op_Addition(RuntimeServices.op_Addition(ArtifactsOwned().ToString(), "/"), ArtifactUIObjects.Count.ToString());
                ArtifactsCollectedShiny.text = RuntimeServices.op_Addition(RuntimeServices.op_Addition(ArtifactsOwnedShiny().ToString(), "/"), ArtifactUIObjects.Count.ToString());
            }

            // Mirrors ToolArtifactPercentageBoost as the regular percent times the regular count,
            // then the shiny percent (with the rounded multiplier) times the shiny count. It uses
            // these totals whatever the category.
            ArtifactsFormula.text = RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition((Menus.Tune("TuneArtifactBoost") * 100).ToString(), "% x "), ArtifactsOwnedRegular().ToString()), " "), Loc.L("Regular").ToLower()), "\n"), (Menus.Tune("TuneArtifactBoost") * UnityEngine.Mathf.Round(Menus.Tune("TuneArtifactShinyMultiplier")) * 100).ToString()), "% x "), ArtifactsOwnedShiny().ToString()), " "), Loc.L("Shiny").ToLower());
            // Uses the rounded boost, so it can differ slightly from the unrounded parts of the
            // formula.
            ArtifactsPower.text = RuntimeServices.op_Addition(RuntimeServices.op_Addition("+", (ToolArtifactPercentageBoost() * 100).ToString()), "%");
            // The list is rebuilt after the texts are set.
            SetupArtifacts();
        }
    }
}
