/*
 * Drives a game's clan screens: listing clans to join, joining, creating, leaving and kicking,
 * plus your clan's panel, its chat and its leaderboards. Each server action is a coroutine that
 * posts a WWWForm with the device ID and a "scra" value built by nesting Menus.Hash over the same
 * fields and fixed strings. It waits for the reply, then branches on negative-number codes or
 * parses the reply. Successful join, create and kick replies pass through ParseYourCrew and then
 * InCrew, which fills the in-clan panel from YourCrew; bad replies go to CrewFormatError and
 * failed requests go to CrewConnectionError. Shared fields carry results between calls, including
 * ListedCrews, the chat lists, CrewChatLastMessageID, BoardToShow and NeedToSubtractCost.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

public partial class Game : MonoBehaviour
{
    /// <summary>
    /// The loading wheel is swapped for the out-of-clan menu before the list is checked. A null or
    /// empty list therefore still shows the menu, but the rows and ListedCrews keep whatever they
    /// held before.
    /// </summary>
    public virtual void ListJoinableCrews(List<Crew> Crews, bool IsSearchResult)
    {
        CrewLoadingWheel.SetActive(false);
        CrewOutMenu.SetActive(true);
        if (Crews == null || Crews.Count == 0)
        {
            return;
        }
        // JoinCrew indexes ListedCrews by the row's button index, so row i here must stay crew i
        // there until the list is replaced.
        ListedCrews = Crews;
        if (IsSearchResult)
        {
            // We need to track what we're viewing right now
            ViewingSearchResults = true;
            SearchedCrews = Crews;
        }
        else
        {
            ViewingSearchResults = false;
            // Besides the flag, each kind of list is kept in its own field, so the search results
            // and the unfilled list can be told apart later.
            UnfilledCrews = Crews;
        }
        // Rows past the list's count are hidden, and crews past the row count are not shown. The
        // per-row arrays (tops, names, trophies, skulls, members, icons, tags) are indexed in step
        // with JoinCrewRows, so each needs at least as many entries.
        for (int i = 0; i < JoinCrewRows.Length; i++)
        {
            if (i < Crews.Count)
            {
                JoinCrewRows[i].SetActive(true);
                string Mot1 = string.Empty;
                string Mot2 = string.Empty;
                // Quotes wrap the motto only when it is non-empty. For example, tag "ABC", admin
                // "Bob" and motto "Go" give (ABC) Lord Bob - "Go", with Lord replaced by its
                // localized word. An empty motto leaves just the tag, title and name.
                if (Crews[i].Motto != string.Empty)
                {
                    Mot1 = " - \"";
                    Mot2 = "\"";
                }
                JoinCrewTops[i].text = "(" + Crews[i].Tag + ") " + Loc.L("Lord") + " " + Crews[i].AdminName + Mot1 + Crews[i].Motto + Mot2;
                // The second copy feeds the second marquee rect, so ScrollCrewJoinMottos can run
                // two identical strips one after the other.
                JoinCrewTops2[i].text = JoinCrewTops[i].text;
                JoinCrewNames[i].text = Crews[i].Name;
                JoinCrewTrophies[i].text = Crews[i].Trophies.ToString();
                JoinCrewSkulls[i].text = Crews[i].Skulls.ToString();
                // Shows the member count against CrewMembersLimit; for example, 7 members with a
                // limit of 20 gives "7/20".
                JoinCrewMembers[i].text = Crews[i].Members.Length.ToString() + "/" + CrewMembersLimit;
                // Icon is used directly as an index into CrewIcons, so it must fall within that
                // array's range.
                JoinCrewIcons[i].sprite = CrewIcons[Crews[i].Icon];
                JoinCrewTags[i].text = Crews[i].Tag;
            }
            else
            {
                JoinCrewRows[i].SetActive(false);
            }
        }
        // The marquee is started by string name so that StopCoroutine with the same name can end
        // the previous run first. This keeps a single marquee moving.
        StopCoroutine("ScrollCrewJoinMottos");
        StartCoroutine("ScrollCrewJoinMottos");
    }

    public virtual IEnumerator ScrollCrewJoinMottos()
    {
        // Waiting one frame lets the layout resize JoinCrewRect to the new text before its width
        // is measured.
        yield return null;
        // Scrolling happens only when the text is within 70 units of the parent's width or wider.
        // Otherwise the first copy is centered and the second is parked far off at x 9999.
        if (JoinCrewRect.sizeDelta.x >= JoinCrewParent.sizeDelta.x - 70)
        {
            Vector2 firstStart = JoinCrewRect.anchoredPosition;
            // The first strip starts 100 units in, and the second starts one text width plus a
            // 70-unit gap after it. For example, a width of 500 puts the second strip at 100 + 500
            // + 70 = 670.
            firstStart.x = 100;
            JoinCrewRect.anchoredPosition = firstStart;
            Vector2 secondStart = JoinCrewRect2.anchoredPosition;
            secondStart.x = JoinCrewRect.anchoredPosition.x + JoinCrewRect.sizeDelta.x + 70;
            JoinCrewRect2.anchoredPosition = secondStart;
            while (true)
            {
                Vector2 first = JoinCrewRect.anchoredPosition;
                // Both strips move left by 50 units per second times the canvas scale factor.
                // Multiplying by deltaTime keeps the speed the same at any frame rate.
                first.x = first.x - (50 * Time.deltaTime * TheCanvas.scaleFactor);
                JoinCrewRect.anchoredPosition = first;
                Vector2 second = JoinCrewRect2.anchoredPosition;
                second.x = second.x - (50 * Time.deltaTime * TheCanvas.scaleFactor);
                JoinCrewRect2.anchoredPosition = second;
                // Once a strip is wholly past the left edge (x below minus its width), it jumps
                // behind the other strip plus the 70-unit gap, or to the parent's right edge if
                // that lies further right. Trace: with width 500 and parent 400, a strip at -501
                // whose partner is at 169 moves to max(400, 169 + 500 + 70) = 739.
                if (JoinCrewRect.anchoredPosition.x < -JoinCrewRect.sizeDelta.x)
                {
                    Vector2 wrapped = JoinCrewRect.anchoredPosition;
                    wrapped.x = Mathf.Max(JoinCrewParent.sizeDelta.x, JoinCrewRect2.anchoredPosition.x + JoinCrewRect2.sizeDelta.x + 70);
                    JoinCrewRect.anchoredPosition = wrapped;
                }
                if (JoinCrewRect2.anchoredPosition.x < -JoinCrewRect2.sizeDelta.x)
                {
                    Vector2 wrapped2 = JoinCrewRect2.anchoredPosition;
                    wrapped2.x = Mathf.Max(JoinCrewParent.sizeDelta.x, JoinCrewRect.anchoredPosition.x + JoinCrewRect.sizeDelta.x + 70);
                    JoinCrewRect2.anchoredPosition = wrapped2;
                }
                // The loop has no exit of its own; it runs until StopCoroutine by name ends it.
                yield return null;
            }
        }
        else
        {
            Vector2 centered = JoinCrewRect.anchoredPosition;
            // Centers the single copy; for example, a parent of 400 and text of 200 give x = 200 -
            // 100 = 100.
            centered.x = JoinCrewParent.sizeDelta.x / 2 - JoinCrewRect.sizeDelta.x / 2;
            JoinCrewRect.anchoredPosition = centered;
            Vector2 hidden = JoinCrewRect2.anchoredPosition;
            hidden.x = 9999;
            JoinCrewRect2.anchoredPosition = hidden;
        }
    }

    /// <summary>
    /// Index refers to ListedCrews as last filled by ListJoinableCrews. The menu is hidden and the
    /// wheel shown while the request runs.
    /// </summary>
    public virtual IEnumerator JoinCrew(int Index)
    {
        CrewOutMenu.SetActive(false);
        CrewLoadingWheel.SetActive(true);
        string CrewID = ListedCrews[Index].ID.ToString();
        string UsableName = Menus.NEscapeURL(Menus.PlayerName);
        // Whatever is in the search box is sent as the invite code, even when the crew came from
        // the unfilled list.
        string InviteCode = CrewSearchInput.text;
        print("JoinCrew(): " + CrewID);
        WWWForm Form = new WWWForm();
        Form.AddField("DeviceID", Settings.DeviceID);
        Form.AddField("PlayerName", UsableName);
        Form.AddField("CivName", Menus.NEscapeURL(CivName));
        Form.AddField("CrewID", CrewID);
        Form.AddField("InviteCode", InviteCode);
        WWW Call = new WWW("http://clan-server.example/System/CivMiner/CrewJoin.php", Form);
        yield return Call;
        if (string.IsNullOrEmpty(Call.error))
        {
            print(Call.text);
            // Reply codes: "-1" reports format error 3, and "-2" means the clan is full. Anything
            // else must parse as your crew through ParseYourCrew to enter InCrew; otherwise format
            // error 4 is shown. Only the "-2" branch restores the menu itself.
            if (Call.text == "-1")
            {
                CrewFormatError("3");
            }
            else if (Call.text == "-2")
            {
                Menu.Popup("This clan is full");
                CrewLoadingWheel.SetActive(false);
                CrewOutMenu.SetActive(true);
            }
            else if (ParseYourCrew(Call.text))
            {
                InCrew();
            }
            else
            {
                CrewFormatError("4");
            }
        }
        else
        {
            CrewConnectionError();
        }
    }

    /// <summary>
    /// Entry point for the join buttons; it runs JoinCrew as a coroutine on this component.
    /// </summary>
    public virtual void JoinCrewButton(int Index)
    {
        StartCoroutine(JoinCrew(Index));
    }

    public virtual IEnumerator CrewCreate()
    {
        // Any earlier create error is hidden before a new attempt and the wheel is shown.
        CrewCreateError.SetActive(false);
        print("CrewCreate()");
        CrewLoadingWheel.SetActive(true);
        WWWForm Form = new WWWForm();
        Form.AddField("DeviceID", Settings.DeviceID);
        Form.AddField("PlayerName", Menus.NEscapeURL(Menus.PlayerName));
        Form.AddField("CivName", Menus.NEscapeURL(CivName));
        // Text fields are URL-escaped with Menus.NEscapeURL for the form, while the scra hash
        // below uses the raw tag and name in lower case.
        Form.AddField("CrewName", Menus.NEscapeURL(CreateCrewName.text));
        Form.AddField("CrewTag", Menus.NEscapeURL(CreateCrewTag.text));
        // Privacy goes as 1 or 0, and IconIndex is the icon chosen in the form.
        Form.AddField("IsPrivate", CreateCrewPrivacy.isOn ? 1 : 0);
        Form.AddField("Icon", IconIndex);
        Form.AddField("CrewMotto", Menus.NEscapeURL(CreateCrewMotto.text));
        Form.AddField("Version", 111.1f.ToString());
        Form.AddField("ChangeIcon", "Yes");
        // scra nests three hashes: one of the lowercased tag, one of the device ID with the
        // Trophies value, and one of the lowercased name with the Stone value. These are joined
        // with fixed strings and hashed again, so a change to any of these inputs changes the
        // value sent.
        string tagHash = Menus.Hash("SALT_PLACEHOLDER_1" + CreateCrewTag.text.ToLower() + "SALT_PLACEHOLDER_2");
        string deviceHash = Menus.Hash("SALT_PLACEHOLDER_3" + Settings.DeviceID + Trophies);
        string lowerName = CreateCrewName.text.ToLower();
        string scra = Menus.Hash(tagHash + "SALT_PLACEHOLDER_4" + deviceHash + "SALT_PLACEHOLDER_5" + Menus.Hash(lowerName + "SALT_PLACEHOLDER_6" + Stone));
        Form.AddField("scra", scra);
        WWW Call = new WWW("http://clan-server.example/System/CivMiner/CrewCreate.php", Form);
        yield return Call;
        if (!string.IsNullOrEmpty(Call.error))
        {
            CrewConnectionError();
        }
        else
        {
            print(Call.text);
            // Any server reply hides the wheel before its code is checked.
            CrewLoadingWheel.SetActive(false);
            // Codes: -1 is format error 3, -2 means the name is taken and marks it via Error(1),
            // and -3 means the tag is taken and marks it via Error(3). -4 means not enough stone,
            // -5 means the account is too new, and -6 means the tag is not allowed. Any other
            // reply must parse as your crew.
            if (Call.text == "-1")
            {
                CrewFormatError("3");
            }
            else if (Call.text == "-2")
            {
                Menu.Popup("That clan name is taken");
                CrewError.SetActive(true);
                Error(1);
            }
            else if (Call.text == "-3")
            {
                Menu.Popup("That clan tag is taken");
                CrewError.SetActive(true);
                Error(3);
            }
            else if (Call.text == "-4")
            {
                // The popup shows the cost and the player's stone from Menu.GetMinerStone() over
                // it, all passed through Menu.NumberCutter. Outside English, the cost number comes
                // from ToNum instead of ToFloat.
                float cost = Menu.NumberCutter(CrewCreateCost).ToFloat();
                if (Settings.Language != "English")
                {
                    cost = Menu.NumberCutter(CrewCreateCost).ToNum();
                }
                Menu.Popup(Loc.L("CrewCreateCostError") + " (" + Loc.L("Cost") + ": " + Menu.NumberCutter(CrewCreateCost) + "): " + Menu.NumberCutter(Menu.GetMinerStone().ToString()) + "/" + Menu.NumberCutter(cost.ToString()));
            }
            else if (Call.text == "-5")
            {
                Menu.Popup("This account is too new");
            }
            else if (Call.text == "-6")
            {
                Menu.Popup("This Clan Tag is not allowed.");
            }
            else if (ParseYourCrew(Call.text))
            {
                // The flag is set before InCrew, which reads it, charges the cost once and clears
                // it. If parsing fails, the flag is never set and nothing is charged.
                NeedToSubtractCost = true;
                InCrew();
            }
            else
            {
                CrewFormatError("1");
            }
        }
    }

    public virtual void CrewCreateButtonEvent()
    {
        StartCoroutine(CrewCreate());
    }

    // Marks the create field the server refused: 1 the name, 3 the tag.
    public virtual void Error(int Field)
    {
        // Field numbers other than 1 and 3 do nothing.
        if (Field == 1)
        {
            CreateCrewNameError.gameObject.SetActive(true);
        }
        else if (Field == 3)
        {
            CreateCrewTagError.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Converts each string with ToInt in order, so each result index matches its input index. An
    /// empty array gives an empty list.
    /// </summary>
    public virtual List<int> ParseCrewValues(string[] Values)
    {
        List<int> Nums = new List<int>();
        for (int i = 0; i < Values.Length; i++)
        {
            Nums.Add(Values[i].ToInt());
        }
        return Nums;
    }

    public virtual void CrewCivLinkWasPressed()
    {
        StartCoroutine(CrewCivLink());
    }

    /// <summary>
    /// Sends the saved CrewID and CivMinerWorldModuleID. The reply is only shown to the player:
    /// every branch, including unexpected text, ends in a popup and nothing is stored.
    /// </summary>
    public virtual IEnumerator CrewCivLink()
    {
        WWWForm Form = new WWWForm();
        Form.AddField("DeviceID", Settings.DeviceID);
        Form.AddField("CrewID", Saver.GetInt("CrewID"));
        Form.AddField("ModuleID", CivMinerWorldModuleID);
        // The hash combines the device ID with the saved CrewID, and the module ID with a hash of
        // CivName, each joined with fixed strings.
        string scra = Menus.Hash(Menus.Hash(Settings.DeviceID + "SALT_PLACEHOLDER_7" + Saver.GetInt("CrewID")) + "SALT_PLACEHOLDER_8" + Menus.Hash(CivMinerWorldModuleID + "SALT_PLACEHOLDER_6" + Menus.Hash(CivName)));
        Form.AddField("scra", scra);
        WWW Call = new WWW("http://clan-server.example/System/CivMiner/CrewCivLink.php", Form);
        yield return Call;
        if (!string.IsNullOrEmpty(Call.error))
        {
            CrewConnectionError();
        }
        else
        {
            print("CrewCivLink(): " + Call.text);
            // "-1" shows the localized not-found message, and -2 to -4 show numbered errors. Any
            // other text is shown after "Error 901".
            if (Call.text == "-1")
            {
                Menu.Popup(Loc.L("CivMinerLinkNotFound"));
            }
            else if (Call.text == "-2")
            {
                Menu.Popup("Error 902 Please report this to the developer");
            }
            else if (Call.text == "-3")
            {
                Menu.Popup("Error 903");
            }
            else if (Call.text == "-4")
            {
                Menu.Popup("Error 904");
            }
            else
            {
                Menu.Popup("Error 901: " + Call.text);
            }
        }
    }

    /// <summary>
    /// Hides the in-clan menu behind the wheel. On success, it clears the chat state and the saved
    /// clan values before checking membership again.
    /// </summary>
    public virtual IEnumerator CrewLeave()
    {
        print("CrewLeave()");
        CrewLoadingWheel.SetActive(true);
        CrewInMenu.SetActive(false);
        WWWForm Form = new WWWForm();
        Form.AddField("DeviceID", Settings.DeviceID);
        string scra = Menus.Hash(Settings.DeviceID + "SALT_PLACEHOLDER_9");
        Form.AddField("scra", scra);
        WWW Call = new WWW("http://clan-server.example/System/CivMiner/CrewLeave.php", Form);
        yield return Call;
        if (string.IsNullOrEmpty(Call.error))
        {
            // Nulling the chat lists and zeroing the last message ID makes the next chat load
            // start from the beginning and take the fresh-list branch in CheckChatAlt.
            CrewChatPlayers = null;
            CrewChatMessages = null;
            CrewChatLastMessageID = 0;
            // Saved skulls, CrewID and member count are all reset to 0, and the on-screen oil
            // value is set to "0".
            Saver.Set("Skulls", 0);
            Saver.Set("CrewID", 0);
            TapOilValue.text = "0";
            Saver.Set("CrewMembers", 0);
            CrewMembers = 0;
            TimeSinceLastCrewButton = 60;
            // Saving happens before CrewCheck, so the check reads a CrewID of 0.
            Saver.Save();
            StartCoroutine(CrewCheck());
        }
        else
        {
            CrewConnectionError();
        }
    }

    public virtual void CrewLeaveButtonEvent()
    {
        // Non-English players get a localized "Leave?" prompt. Both prompts pass CrewLeaveConfirm
        // as the callback that receives the player's answer.
        if (Settings.Language != "English")
        {
            Menu.Popup(Loc.L("Leave") + "?", CrewLeaveConfirm);
        }
        else
        {
            Menu.Popup("Are you sure you want to leave your clan?", CrewLeaveConfirm);
        }
    }

    public virtual void CrewLeaveConfirm(bool Which)
    {
        // Only a true answer starts leaving; false does nothing.
        if (Which)
        {
            StartCoroutine(CrewLeave());
        }
    }

    /// <summary>
    /// Index is the member's position in YourCrew.Members. The server is sent that member's ID as
    /// KickNum, and the hash input adds 3002 to the ID.
    /// </summary>
    public virtual IEnumerator CrewKick(int Index)
    {
        print("KickCrew: " + Index);
        WWWForm Form = new WWWForm();
        Form.AddField("DeviceID", Settings.DeviceID);
        Form.AddField("CrewID", Saver.GetInt("CrewID"));
        Form.AddField("KickNum", YourCrew.Members[Index].ID);
        string scra = Menus.Hash(Menus.Hash(Settings.DeviceID + "SALT_PLACEHOLDER_10" + Saver.GetInt("CrewID")) + "SALT_PLACEHOLDER_11" + Menus.Hash("SALT_PLACEHOLDER_12" + (YourCrew.Members[Index].ID + 3002)));
        Form.AddField("scra", scra);
        WWW Call = new WWW("http://clan-server.example/System/CivMiner/CrewKick.php", Form);
        yield return Call;
        if (string.IsNullOrEmpty(Call.error))
        {
            print(Call.text);
            // "-1" means you are not the admin, and "-2" means the member was not found. Any other
            // reply must parse as your crew to refresh the panel through InCrew; otherwise format
            // error 6 is shown.
            if (Call.text == "-1")
            {
                Menu.Popup("You are not the admin of this clan.");
            }
            else if (Call.text == "-2")
            {
                Menu.Popup("Could not find player with that name in your clan.");
            }
            else if (ParseYourCrew(Call.text))
            {
                InCrew();
            }
            else
            {
                CrewFormatError("6");
            }
        }
        else
        {
            CrewConnectionError();
        }
        // HideKick runs after every outcome, whether the request succeeded, returned an error code
        // or failed to connect.
        HideKick();
    }

    public virtual void CrewKickButtonEvent(int Index)
    {
        StartCoroutine(CrewKick(Index));
    }

    /// <summary>
    /// Callers must have set YourCrew through ParseYourCrew first, since every field shown here
    /// comes from it. The method opens category 0 and restarts the message marquee before filling
    /// the panel.
    /// </summary>
    public virtual void InCrew()
    {
        CrewLoadingWheel.SetActive(false);
        CrewOutMenu.SetActive(false);
        CrewInMenu.SetActive(true);
        ChangeInCrewCategory(0);
        StopCoroutine("ScrollMessage");
        StartCoroutine("ScrollMessage");
        // A pending creation cost is charged here as CrewPietyRequirement and then cleared. Later
        // InCrew calls, such as after a kick, do not charge it again.
        if (NeedToSubtractCost)
        {
            AddStone(-CrewPietyRequirement);
            NeedToSubtractCost = false;
        }
        // The admin gets a kick button only when there is at least one other member, and always
        // gets the motto button. Other members see neither.
        if (YourCrew.IsAdmin)
        {
            if (YourCrew.Members.Length > 1)
            {
                MyCrewKickButton.gameObject.SetActive(true);
            }
            else
            {
                MyCrewKickButton.gameObject.SetActive(false);
            }
            MyCrewMottoButton.gameObject.SetActive(true);
        }
        else
        {
            MyCrewKickButton.gameObject.SetActive(false);
            MyCrewMottoButton.gameObject.SetActive(false);
        }
        MyCrewTag.text = YourCrew.Tag;
        MyCrewName.text = YourCrew.Name;
        string foundedLabel;
        // The "Founded" prefix appears only in English; other languages show the date after a
        // leading space. Dashes in FoundingDate become dots.
        if (Settings.Language == "English")
        {
            foundedLabel = "Founded";
        }
        else
        {
            foundedLabel = string.Empty;
        }
        MyCrewDescription.text = foundedLabel + " " + YourCrew.FoundingDate.Replace("-", ".").Replace("-", ".");
        MyCrewMembersValue.text = YourCrew.Members.Length + "/" + CrewMembersLimit;
        MyCrewInviteCodeValue.text = YourCrew.InviteCode;
        MyCrewIcon.sprite = CrewIcons[YourCrew.Icon];
        MyCrewTrophies.text = YourCrew.Trophies.ToString();
        MyCrewSkulls.text = YourCrew.Skulls.ToString();
        // The production bonus is members times CrewBonusPercentage to one decimal place; for
        // example, 6 members at 2.5 give "+15.0%". The formula line shows the same two inputs.
        MyCrewProductionValue.text = "+" + (YourCrew.Members.Length * CrewBonusPercentage).ToString("F1") + "%";
        MyCrewProductionFormula.text = CrewBonusPercentage + "% x " + YourCrew.Members.Length + " " + Loc.L("Members");
        MyCrewShowMotto();
        print(YourCrew.IndexYou);
        // Loops over CrewMembersLimit rows, so the member arrays need that many entries. Slots
        // past the member count are drawn as empty.
        for (int i = 0; i < CrewMembersLimit; i++)
        {
            // The color is reset first so that a previous highlight does not stay on a row that is
            // no longer yours.
            MyCrewMembersNames[i].color = ResourceValueColor;
            if (i < YourCrew.Members.Length)
            {
                print(YourCrew.Members[i].ID);
                // Your own row is tinted yellow, and its trophy and skull texts are kept in
                // InCrewYourTrophies and InCrewYourSkulls.
                if (i == YourCrew.IndexYou)
                {
                    MyCrewMembersNames[i].color = new Color(244 / 255f, 236 / 255f, 104 / 255f, 1);
                    InCrewYourTrophies = MyCrewMembersTrophies[i];
                    InCrewYourSkulls = MyCrewMembersSkulls[i];
                }
                // The admin's row gets the localized Lord title after its 1-based number, for
                // example "1. [Lord] Name".
                if (i == YourCrew.IndexAdmin)
                {
                    MyCrewMembersNames[i].text = (i + 1) + ". [" + Loc.L("Lord") + "] " + YourCrew.Members[i].Name;
                }
                else
                {
                    MyCrewMembersNames[i].text = (i + 1) + ". " + YourCrew.Members[i].Name;
                }
                float nameAlpha = 1f;
                Color nameColor = MyCrewMembersNames[i].color;
                nameColor.a = nameAlpha;
                MyCrewMembersNames[i].color = nameColor;
                // For the admin, each other member's kick button is shown and labeled with their
                // name. The admin's own row is matched by comparing names with Menus.PlayerName.
                if (YourCrew.IsAdmin)
                {
                    if (YourCrew.Members[i].Name == Menus.PlayerName)
                    {
                        CrewKickButtons[i].gameObject.SetActive(false);
                    }
                    else
                    {
                        CrewKickButtons[i].gameObject.SetActive(true);
                        CrewKickButtonTexts[i].text = YourCrew.Members[i].Name;
                    }
                }
                float rowAlpha = 1f;
                Color rowColor = MyCrewMemberRows[i].color;
                rowColor.a = rowAlpha;
                MyCrewMemberRows[i].color = rowColor;
                MyCrewMembersSkulls[i].text = YourCrew.Members[i].Skulls.ToString();
                MyCrewMembersTrophies[i].text = YourCrew.Members[i].Trophies.ToString();
            }
            else
            {
                // An empty slot gets half alpha on the row and the name, shows only its number,
                // and shows dashes for skulls and trophies.
                if (YourCrew.IsAdmin)
                {
                    CrewKickButtons[i].gameObject.SetActive(false);
                }
                float rowAlpha = 0.5f;
                Color rowColor = MyCrewMemberRows[i].color;
                rowColor.a = rowAlpha;
                MyCrewMemberRows[i].color = rowColor;
                float nameAlpha = 0.5f;
                Color nameColor = MyCrewMembersNames[i].color;
                nameColor.a = nameAlpha;
                MyCrewMembersNames[i].color = nameColor;
                MyCrewMembersNames[i].text = (i + 1) + ".";
                MyCrewMembersSkulls[i].text = "-";
                MyCrewMembersTrophies[i].text = "-";
            }
        }
    }

    public virtual IEnumerator ScrollMessage()
    {
        // Does the same as ScrollCrewJoinMottos, this time for the two MyCrewMessage rects.
        yield return null;
        if (MyCrewMessageRect.sizeDelta.x >= MyCrewMessageParent.sizeDelta.x - 70)
        {
            Vector2 firstStart = MyCrewMessageRect.anchoredPosition;
            firstStart.x = 100;
            MyCrewMessageRect.anchoredPosition = firstStart;
            Vector2 secondStart = MyCrewMessageRect2.anchoredPosition;
            secondStart.x = MyCrewMessageRect.anchoredPosition.x + MyCrewMessageRect.sizeDelta.x + 70;
            MyCrewMessageRect2.anchoredPosition = secondStart;
            while (true)
            {
                Vector2 first = MyCrewMessageRect.anchoredPosition;
                first.x = first.x - (50 * Time.deltaTime * TheCanvas.scaleFactor);
                MyCrewMessageRect.anchoredPosition = first;
                Vector2 second = MyCrewMessageRect2.anchoredPosition;
                second.x = second.x - (50 * Time.deltaTime * TheCanvas.scaleFactor);
                MyCrewMessageRect2.anchoredPosition = second;
                if (MyCrewMessageRect.anchoredPosition.x < -MyCrewMessageRect.sizeDelta.x)
                {
                    Vector2 wrapped = MyCrewMessageRect.anchoredPosition;
                    wrapped.x = Mathf.Max(MyCrewMessageParent.sizeDelta.x, MyCrewMessageRect2.anchoredPosition.x + MyCrewMessageRect2.sizeDelta.x + 70);
                    MyCrewMessageRect.anchoredPosition = wrapped;
                }
                if (MyCrewMessageRect2.anchoredPosition.x < -MyCrewMessageRect2.sizeDelta.x)
                {
                    Vector2 wrapped2 = MyCrewMessageRect2.anchoredPosition;
                    wrapped2.x = Mathf.Max(MyCrewMessageParent.sizeDelta.x, MyCrewMessageRect.anchoredPosition.x + MyCrewMessageRect.sizeDelta.x);
                    MyCrewMessageRect2.anchoredPosition = wrapped2;
                }
                yield return null;
            }
        }
        else
        {
            Vector2 centered = MyCrewMessageRect.anchoredPosition;
            centered.x = MyCrewMessageParent.sizeDelta.x / 2 - MyCrewMessageRect.sizeDelta.x / 2;
            MyCrewMessageRect.anchoredPosition = centered;
            Vector2 hidden = MyCrewMessageRect2.anchoredPosition;
            hidden.x = 9999;
            MyCrewMessageRect2.anchoredPosition = hidden;
        }
    }

    public virtual void MyCrewShowMotto()
    {
        string Mot1 = string.Empty;
        string Mot2 = string.Empty;
        if (YourCrew.Motto != string.Empty)
        {
            Mot1 = " - \"";
            Mot2 = "\"";
        }
        // Uses the same quoting rule as the join rows, but puts the localized Lord in brackets and
        // leaves out the tag. The second copy feeds the marquee's second strip.
        MyCrewMessage.text = "[" + Loc.L("Lord") + "] " + YourCrew.AdminName + Mot1 + YourCrew.Motto + Mot2;
        MyCrewMessage2.text = MyCrewMessage.text;
    }

    public virtual IEnumerator CheckChatAlt()
    {
        // Posts CrewChatLastMessageID with the saved CrewID. The scra value nests hashes of both
        // IDs with the device ID.
        LastCrewChatUpdate = 9999;
        WWWForm Form = new WWWForm();
        Form.AddField("DeviceID", Settings.DeviceID);
        Form.AddField("CrewID", Saver.GetInt("CrewID"));
        Form.AddField("LastMessageID", CrewChatLastMessageID);
        string deviceHash = Menus.Hash(Settings.DeviceID + "SALT_PLACEHOLDER_13" + Saver.GetInt("CrewID"));
        string lastIdHash = Menus.Hash("SALT_PLACEHOLDER_14" + CrewChatLastMessageID);
        string lastIdHash2 = Menus.Hash("SALT_PLACEHOLDER_15" + CrewChatLastMessageID + "SALT_PLACEHOLDER_16");
        string crewHash = Menus.Hash(lastIdHash + "SALT_PLACEHOLDER_17" + Menus.Hash("SALT_PLACEHOLDER_18" + Saver.GetInt("CrewID")));
        string linkHash = Menus.Hash(Menus.Hash(Settings.DeviceID + "SALT_PLACEHOLDER_7" + Saver.GetInt("CrewID")) + Menus.Hash("SALT_PLACEHOLDER_19" + lastIdHash2));
        string scra = Menus.Hash(deviceHash + Menus.Hash(crewHash + "SALT_PLACEHOLDER_20" + linkHash));
        Form.AddField("scra", scra);
        WWW Call = new WWW("http://clan-server.example/System/CivMiner/CrewChatLoad.php", Form);
        yield return Call;
        if (string.IsNullOrEmpty(Call.error))
        {
            print(Call.text);
            if (Call.text == "-1")
            {
                CrewFormatError("3");
            }
            else
            {
                // The reply is split on "--SECTION--": the first part is the newest message ID,
                // the second the new entries and the third the full list. Entries are separated by
                // ";" and each is "name,message". A reply with fewer than three parts would fail
                // on the indexing below.
                string[] sections = Regex.Split(Call.text, "--SECTION--");
                string[] newMessages = Regex.Split(sections[1], ";");
                string[] allMessages = Regex.Split(sections[2], ";");
                // Stores the returned ID so the next request asks from that point.
                CrewChatLastMessageID = sections[0].ToInt();
                if (CrewChatPlayers != null)
                {
                    // Only the first entry of the full list is shown here; the lists are then
                    // refilled from the whole list below, so no row is held twice.
                    CrewShowMessages(allMessages[0]);
                    for (int i = 0; i < newMessages.Length; i++)
                    {
                        string[] items = Regex.Split(newMessages[i], ",");
                        if (items.Length == 2)
                        {
                            CrewChatPlayers.Add(Menus.NUnEscapeURL(items[0]));
                            CrewChatMessages.Add(Menus.NUnEscapeURL(items[1]));
                        }
                    }
                    CrewChatPlayers.Clear();
                    CrewChatMessages.Clear();
                    CrewShowMessages(string.Join(";", allMessages));
                }
                else
                {
                    // On the first load, the lists are created and filled from the full list
                    // alone.
                    CrewChatPlayers = new List<string>();
                    CrewChatMessages = new List<string>();
                    CrewShowMessages(string.Join(";", allMessages));
                }
            }
        }
        else
        {
            CrewConnectionError();
        }
        // After 20 seconds, chat is reloaded through CheckChat if the chat menu is still active.
        // Otherwise the chat state is cleared so the next opening starts fresh.
        yield return new WaitForSeconds(20f);
        if (CrewChatMenu.activeInHierarchy)
        {
            LastCrewChatUpdate = 9999;
            yield return StartCoroutine(CheckChat());
        }
        else
        {
            CrewChatPlayers = null;
            CrewChatMessages = null;
            CrewChatLastMessageID = 0;
        }
    }

    public virtual IEnumerator ChatRefreshAlt()
    {
        // Waits a frame, then, if the chat menu is active, waits 20 seconds and starts CheckChat.
        // The break makes the loop run at most once.
        yield return null;
        while (CrewChatMenu.activeInHierarchy)
        {
            yield return new WaitForSeconds(20);
            LastCrewChatUpdate = 9999;
            StartCoroutine(CheckChat());
            break;
        }
    }

    public virtual void CrewSendMessagePressed()
    {
        // Only an empty input or a single space is ignored; any other text, including other
        // whitespace, is sent.
        if ((CrewChatInput.text == string.Empty) || (CrewChatInput.text == " "))
        {
            return;
        }
        StartCoroutine(CrewSendMessage());
    }

    public virtual IEnumerator CrewSendMessage()
    {
        WWWForm Form = new WWWForm();
        Form.AddField("DeviceID", Settings.DeviceID);
        Form.AddField("CrewID", Saver.GetInt("CrewID"));
        Form.AddField("PlayerName", Menus.NEscapeURL(Menus.PlayerName));
        // The message and name are URL-escaped for the form, but the hash is built from the raw
        // text and name.
        Form.AddField("Message", Menus.NEscapeURL(CrewChatInput.text));
        string scra = Menus.Hash(Menus.Hash(Menus.Hash(Settings.DeviceID + "SALT_PLACEHOLDER_21" + Saver.GetInt("CrewID")) + "SALT_PLACEHOLDER_22" + Menus.PlayerName) + "SALT_PLACEHOLDER_23" + Menus.Hash("SALT_PLACEHOLDER_24" + CrewChatInput.text));
        Form.AddField("scra", scra);
        WWW Call = new WWW("http://clan-server.example/System/CivMiner/CrewChatSend.php", Form);
        yield return Call;
        if (!string.IsNullOrEmpty(Call.error))
        {
            CrewConnectionError();
        }
        else
        {
            // On success, the input is cleared and chat is reloaded through CheckChat.
            CrewChatInput.text = string.Empty;
            StartCoroutine(CheckChat());
        }
    }

    public virtual void CrewShowMessages(string Mess)
    {
        // Appends each "name,message" entry to the chat lists after unescaping it. Entries that do
        // not split into exactly two parts are skipped. Both lists must already exist when this is
        // called.
        string[] items = Regex.Split(Mess, ";");
        for (int i = 0; i < items.Length; i++)
        {
            string[] PlayerAndMessage = Regex.Split(items[i], ",");
            if (PlayerAndMessage.Length == 2)
            {
                CrewChatPlayers.Add(Menus.NUnEscapeURL(PlayerAndMessage[0]));
                CrewChatMessages.Add(Menus.NUnEscapeURL(PlayerAndMessage[1]));
            }
        }
        // Message Text objects are cloned from the template under the same parent only when more
        // are needed. They are reused afterward and never destroyed; any extras are hidden.
        while (CrewChatMessageObjects.Count < CrewChatPlayers.Count)
        {
            GameObject instance = (GameObject)Instantiate(CrewChatMessageObject);
            instance.transform.SetParent(CrewChatMessageObject.transform.parent);
            instance.transform.localScale = Vector3.one;
            Vector3 position = instance.transform.localPosition;
            position.z = 0;
            instance.transform.localPosition = position;
            instance.transform.localRotation = Quaternion.identity;
            CrewChatMessageObjects.Add(instance.GetComponent<Text>());
        }
        for (int i = 0; i < CrewChatMessageObjects.Count; i++)
        {
            if (i < CrewChatPlayers.Count)
            {
                CrewChatMessageObjects[i].gameObject.SetActive(true);
                // Names and messages get fixed colors and bold names. Both pass through
                // PlainRichText so that player text cannot add tags of its own.
                CrewChatMessageObjects[i].text = "<color=#f8dcb1><b>" + PlainRichText(CrewChatPlayers[i]) + "</b></color> <color=#fff2dd>" + PlainRichText(CrewChatMessages[i]) + "</color>";
            }
            else
            {
                CrewChatMessageObjects[i].gameObject.SetActive(false);
            }
        }
        // Starts the ChatRefresh coroutine by name after each display.
        StartCoroutine("ChatRefresh");
    }

    // Keeps player text from being read as rich text tags by breaking up '<'.
    private static string PlainRichText(string value)
    {
        if (string.IsNullOrEmpty(value))
        {
            return value;
        }
        // Puts a zero-width space after each '<'; for example, "<b>" becomes "<" + U+200B + "b>".
        // Unity's rich text no longer reads that as a tag, while the text looks the same.
        return value.Replace("<", "<\u200B");
    }

    public virtual IEnumerator CrewBoards(int List)
    {
        // List selects the board (0 for conquest, anything else for career) and is stored in
        // BoardToShow for ShowBoards.
        BoardToShow = List;
        WWWForm Form = new WWWForm();
        Form.AddField("DeviceID", Settings.DeviceID);
        Form.AddField("WhichList", List.ToString());
        Form.AddField("CrewID", Saver.GetInt("CrewID"));
        string listHash = Menus.Hash(Settings.DeviceID + "SALT_PLACEHOLDER_25" + List + Saver.GetInt("CrewID"));
        string crewHash = Menus.Hash(Menus.Hash("SALT_PLACEHOLDER_26" + (List + 42)) + "SALT_PLACEHOLDER_27" + Menus.Hash("SALT_PLACEHOLDER_28" + Saver.GetInt("CrewID")));
        string deviceHash = Menus.Hash(Menus.Hash(Settings.DeviceID + "SALT_PLACEHOLDER_29" + Saver.GetInt("CrewID")) + Menus.Hash("SALT_PLACEHOLDER_30" + List) + "SALT_PLACEHOLDER_31" + Menus.Hash("SALT_PLACEHOLDER_32" + List + Saver.GetInt("CrewID")));
        string scra = Menus.Hash(listHash + crewHash + deviceHash);
        Form.AddField("scra", scra);
        WWW Call = new WWW("http://clan-server.example/System/CivMiner/CrewGetLists.php", Form);
        yield return Call;
        if (string.IsNullOrEmpty(Call.error))
        {
            print(Call.text);
            if (Call.text == "-1")
            {
                CrewFormatError("5");
            }
            else
            {
                string[] entries = Regex.Split(Call.text, "--YOUR--");
                // The rows before the "--YOUR--" marker are split by commas, and your rank after it
                // is kept as the last entry. When the marker is missing, the whole reply is treated
                // as a single entry.
                if (entries.Length == 2)
                {
                    entries = Regex.Split(entries[0] + "," + entries[1], ",");
                }
                int rank = -99;
                List<Crew> crews = new List<Crew>();
                // Entries with six ";" fields become a Crew from fields 0, 1, 2 and 5 (name, tag,
                // trophies, skulls); a single field is read as your rank. Other field counts
                // report format error 6 but the loop goes on. Trace:
                // "A;AA;10;x;y;3,B;BB;8;x;y;2--YOUR--57" gives two crews and rank 57.
                for (int i = 0; i < entries.Length; i++)
                {
                    string[] deets = Regex.Split(entries[i], ";");
                    if (deets.Length == 6)
                    {
                        Crew Crewer = new Crew();
                        Crewer.Name = Menus.NUnEscapeURL(deets[0]);
                        Crewer.Tag = Menus.NUnEscapeURL(deets[1]);
                        print(Crewer.Tag);
                        string[] values = { deets[2], deets[5] };
                        List<int> nums = ParseCrewValues(values);
                        Crewer.Trophies = nums[0];
                        Crewer.Skulls = nums[1];
                        crews.Add(Crewer);
                    }
                    else if (deets.Length == 1)
                    {
                        rank = deets[0].ToInt();
                    }
                    else
                    {
                        CrewFormatError("6");
                    }
                }
                // -99 marks that no rank entry was found. In that case nothing is shown and format
                // error 7 is reported.
                if (rank != -99)
                {
                    ShowBoards(crews, rank);
                }
                else
                {
                    CrewFormatError("7");
                }
            }
        }
        else
        {
            CrewConnectionError();
        }
    }

    /// <summary>
    /// Opens the boards inside the in-clan menu and hides chat. The list and rank are cached per
    /// board, and only the matching banner is shown.
    /// </summary>
    public virtual void ShowBoards(List<Crew> Crews, int YourCrewRank)
    {
        CrewLoadingWheel.SetActive(false);
        CrewInMenu.SetActive(true);
        CrewBoardsMenu.SetActive(true);
        CrewBoardsConquestBanner.SetActive(false);
        CrewBoardsCareerBanner.SetActive(false);
        CrewChatMenu.SetActive(false);
        if (BoardToShow == 0)
        {
            // Show conquest banner
            LastConquestMessage = Crews;
            LastConquestRank = YourCrewRank;
            CrewBoardsConquestBanner.SetActive(true);
            // The conquest countdown text is refreshed each time the conquest board opens.
            CrewUpdateConquestSecondsRemaining();
        }
        else
        {
            // Show career banner
            LastCareerMessage = Crews;
            LastCareerRank = YourCrewRank;
            CrewBoardsCareerBanner.SetActive(true);
        }
        for (int i = 0; i < CrewBoardsRows.Length; i++)
        {
            if (i < Crews.Count && Crews[i].Name != null)
            {
                CrewBoardsRows[i].SetActive(true);
                // The first 10 rows are numbered 1 to 10. Rows 11 to 13 are numbered from your
                // rank minus one, your rank and your rank plus one, so rank 57 gives 56, 57 and 58
                // for the crews around yours.
                if (i < 10)
                {
                    CrewBoardsNumbers[i].text = (i + 1).ToString();
                }
                else if (i == 10)
                {
                    CrewBoardsNumbers[i].text = (YourCrewRank - 1).ToString();
                }
                else if (i == 11)
                {
                    CrewBoardsNumbers[i].text = YourCrewRank.ToString();
                }
                else if (i == 12)
                {
                    CrewBoardsNumbers[i].text = (YourCrewRank + 1).ToString();
                }
                CrewBoardsNames[i].text = Crews[i].Name;
                // The conquest board shows skulls in light text on the skulls box; the career
                // board shows trophies in dark text on the trophies box.
                if (BoardToShow == 0)
                {
                    CrewBoardsValueBoxes[i].sprite = CrewBoardsSkullsBox;
                    CrewBoardsValues[i].text = Crews[i].Skulls.ToString();
                    CrewBoardsValues[i].color = new Color(0.92f, 0.92f, 0.92f);
                }
                else
                {
                    CrewBoardsValueBoxes[i].sprite = CrewBoardsTrophiesBox;
                    CrewBoardsValues[i].text = Crews[i].Trophies.ToString();
                    CrewBoardsValues[i].color = new Color(0.22f, 0.22f, 0.22f);
                }
                CrewBoardsTags[i].text = Crews[i].Tag;
                CrewBoardsIcons[i].sprite = CrewIcons[Crews[i].Icon];
            }
            else
            {
                CrewBoardsRows[i].SetActive(false);
            }
        }
    }

    public virtual void CrewUpdateConquestSecondsRemaining()
    {
        // Splits the remaining seconds into days, hours, minutes and seconds. Trace: 200000 gives
        // 2d, remainder 27200; 7h, remainder 2000; 33m; and 20s.
        int Days = (int)Mathf.Floor(ConquestSecondsRemaining / 86400);
        int Hours = (int)Mathf.Floor((ConquestSecondsRemaining % 86400) / 3600);
        int Minutes = (int)Mathf.Floor(((ConquestSecondsRemaining % 86400) % 3600) / 60);
        int Seconds = ((ConquestSecondsRemaining % 86400) % 3600) % 60;
        CrewBoardsConquestEnds.text = Days + "d " + Hours + "h " + Minutes + "m " + Seconds + "s";
    }

    /// <summary>
    /// Empties the name and tag, hides both errors, and locks every field after the name, dimming
    /// its title to 0.25 alpha. The form then opens up from the name onward.
    /// </summary>
    public virtual void CrewCreateReset()
    {
        CrewNameApproved = false;
        CrewTagApproved = false;
        CreateCrewName.text = string.Empty;
        CreateCrewNameError.gameObject.SetActive(false);
        CreateCrewTag.interactable = false;
        CreateCrewTag.text = string.Empty;
        float tagTitleAlpha = 0.25f;
        Color tagTitleColor = CreateCrewTagTitle.color;
        tagTitleColor.a = tagTitleAlpha;
        CreateCrewTagTitle.color = tagTitleColor;
        CreateCrewTagError.gameObject.SetActive(false);
        CreateCrewPrivacy.interactable = false;
        float privacyTitleAlpha = 0.25f;
        Color privacyTitleColor = CreateCrewPrivacyTitle.color;
        privacyTitleColor.a = privacyTitleAlpha;
        CreateCrewPrivacyTitle.color = privacyTitleColor;
        CreateCrewIcon.interactable = false;
        float iconTitleAlpha = 0.25f;
        Color iconTitleColor = CreateCrewIconTitle.color;
        iconTitleColor.a = iconTitleAlpha;
        CreateCrewIconTitle.color = iconTitleColor;
        float iconTagAlpha = 0.25f;
        Color iconTagColor = CrewCreateIconTag.color;
        iconTagColor.a = iconTagAlpha;
        CrewCreateIconTag.color = iconTagColor;
        float iconImageAlpha = 0.25f;
        Color iconImageColor = CreateCrewIconImage.color;
        iconImageColor.a = iconImageAlpha;
        CreateCrewIconImage.color = iconImageColor;
        CrewCreateButton.interactable = false;
        float buttonTextAlpha = 0.25f;
        Color buttonTextColor = CrewCreateButtonText.color;
        buttonTextColor.a = buttonTextAlpha;
        CrewCreateButtonText.color = buttonTextColor;
        CreateCrewMotto.interactable = false;
        float mottoTitleAlpha = 0.25f;
        Color mottoTitleColor = CreateCrewMottoTitle.color;
        mottoTitleColor.a = mottoTitleAlpha;
        CreateCrewMottoTitle.color = mottoTitleColor;
        CrewCreateIconTag.text = string.Empty;
    }

    public virtual void CrewCheckName()
    {
        // Keeps only letters, numbers and spaces through Menu.KeyboardLetNumSpace, turns each pair
        // of spaces into one, and clears a lone space.
        CreateCrewName.text = Menu.KeyboardLetNumSpace(CreateCrewName.text);
        CreateCrewName.text = CreateCrewName.text.Replace("  ", " ");
        if ((CreateCrewName.text.Length == 1) && (CreateCrewName.text == " "))
        {
            CreateCrewName.text = string.Empty;
        }
        // A name shorter than 4 characters is rejected: the tag is locked, its title is set to 0.5
        // alpha, and the create button is disabled. Four or more characters unlock the tag, but
        // the create button is not enabled here.
        if (CreateCrewName.text.Length < 4)
        {
            CrewNameApproved = false;
            CreateCrewNameError.gameObject.SetActive(true);
            float tagTitleAlpha = 0.5f;
            Color tagTitleColor = CreateCrewTagTitle.color;
            tagTitleColor.a = tagTitleAlpha;
            CreateCrewTagTitle.color = tagTitleColor;
            CreateCrewTag.interactable = false;
            CrewCreateButton.interactable = false;
            float buttonTextAlpha = 0.25f;
            Color buttonTextColor = CrewCreateButtonText.color;
            buttonTextColor.a = buttonTextAlpha;
            CrewCreateButtonText.color = buttonTextColor;
        }
        else
        {
            CrewNameApproved = true;
            CreateCrewNameError.gameObject.SetActive(false);
            float tagTitleAlpha = 1f;
            Color tagTitleColor = CreateCrewTagTitle.color;
            tagTitleColor.a = tagTitleAlpha;
            CreateCrewTagTitle.color = tagTitleColor;
            CreateCrewTag.interactable = true;
        }
        // CrewCheckBadge runs after either branch, once the name's approval has been decided.
        CrewCheckBadge();
    }
}
