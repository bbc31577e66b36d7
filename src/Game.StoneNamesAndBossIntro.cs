/*
 * Coroutine state machines on the Game component that name a collected stone on the server, fetch
 * named stones for a range of slots, handle the player's defeat, run the boss title intro, and
 * step through BossSequence. Each routine is a GenericGenerator whose Enumerator keeps its locals
 * as fields and resumes at the case number held in _state. Yield(n, value) hands a WWW, Coroutine
 * or YieldInstruction to Unity and resumes at case n, and YieldDefault(1) followed by false ends
 * the routine. The two web routines read colon-separated replies and write results through
 * StoreResource and Saver. The defeat and intro routines change shared Game fields such as
 * YouDied, AtBoss, BossCount and AllowBossAttack and switch the tap menus, and the rest of Game
 * sees their effects only through those fields.
 */
using System;
using Boo.Lang;
using System.Text.RegularExpressions;
using UnityEngine;
using Random = UnityEngine.Random;
using UnityScript.Lang;

public partial class Game : MonoBehaviour
{
    /// <summary>
    /// Entry point used as a coroutine. The typed text goes through StoneNameParse before the
    /// routine sends it. The slot being named is whatever ResourceBeingNamed holds when the first
    /// step runs, not when this method is called.
    /// </summary>
    System.Collections.IEnumerator ResourceNameSubmitExecute(string TheText)
    {
        return new NameResourceRoutine(StoneNameParse(TheText), this).GetEnumerator();
    }

    /// <summary>
    /// Holds only the parsed text and the Game. Each GetEnumerator call builds a fresh Enumerator,
    /// so every run starts at state 0 and sends its own request.
    /// </summary>
    [Serializable]
    internal sealed class NameResourceRoutine : GenericGenerator<WWW>
    {
        internal string resourceName;
        internal Game self;
        public NameResourceRoutine(string TheText, Game self_)
        {
            resourceName = TheText;
            self = self_;
        }
        
        public override System.Collections.Generic.IEnumerator<WWW> GetEnumerator()
        {
            return new Enumerator(resourceName, self);
        }
        
        [Serializable]
        internal sealed class Enumerator : GenericGeneratorEnumerator<WWW>, System.Collections.IEnumerator
        {
            internal WWWForm form;
            internal WWW request;
            /// <summary>
            /// Filled only when the request has no transport error; read by the -1 branch.
            /// </summary>
            internal string[] responseParts;
            internal string resourceName;
            internal Game self;
            public Enumerator(string TheText, Game self_)
            {
                resourceName = TheText;
                self = self_;
            }
            
            public override bool MoveNext()
            {
                switch (_state)
                {
                    case 0:
                        form = new WWWForm();
                        form.AddField("DeviceID", Settings.DeviceID);
                        form.AddField("PlayerName", Menus.NEscapeURL(Menus.PlayerName));
                        form.AddField("ResourceName", Menus.NEscapeURL(resourceName));
                        // Server IDs are one higher than the local slot index, so slot 0 is sent
                        // as 1. GetResources and its reply parsing use the same shift.
                        form.AddField("ResourceID", (self.ResourceBeingNamed + 1).ToString());
                        // Check value built from nested Menus.Hash calls over the device ID, the
                        // one-based resource ID, and the URL-escaped player and resource names,
                        // each joined with fixed strings. Changing any of these inputs or their
                        // order gives a different value.
                        form.AddField("scra", Menus.Hash(Menus.Hash(Settings.DeviceID + "SALT_PLACEHOLDER_1" + (self.ResourceBeingNamed + 1)) + "SALT_PLACEHOLDER_2" + Menus.Hash("SALT_PLACEHOLDER_3" + Menus.NEscapeURL(Menus.PlayerName) + "SALT_PLACEHOLDER_4" + Menus.NEscapeURL(resourceName))));
                        request = new WWW("http://resources.example/System/CivMiner/SetResource.php", form);
                        // Unity waits for the WWW download to finish and then resumes this
                        // enumerator at case 2.
                        return Yield(2, request);
                    case 2:
                        if (string.IsNullOrEmpty(request.error))
                        {
                            // The split happens before the checks so the race reply can be read. A
                            // plain reply of 1 splits into a single part and is handled by the
                            // first branch.
                            responseParts = Regex.Split(request.text, ":");
                            // An exact reply of 1 means the name was accepted. The player's own
                            // name, the chosen text and the local time are stored, the slot is
                            // counted as owned, and the NamedAStone flag and the achievement
                            // follow.
                            if (request.text == "1")
                            {
                                Saver.Set("NamedAStone", true);
                                self.StoreResource(self.ResourceBeingNamed, Menus.PlayerName, resourceName, DateTime.Now.ToString());
                                self.AddToOwnedResources(self.ResourceBeingNamed);
                                Menu.Achievement("awardName", 100);
                            }
                            else if (responseParts.Length >= 4 && responseParts[0] == "-1")
                            {
                                // A reply of the form -1:player:name:date means another player
                                // named the slot first. Their escaped values are unescaped and
                                // stored instead, and the slot is still added to owned resources.
                                Menu.Popup("Oh no, someone named this resource while you were typing. Try to get to the next one quickly!", 1.5f);
                                self.StoreResource(self.ResourceBeingNamed, Menus.NUnEscapeURL(responseParts[1]), Menus.NUnEscapeURL(responseParts[2]), responseParts[3]);
                                self.AddToOwnedResources(self.ResourceBeingNamed);
                            }
                            else if (Settings.Language == "English")
                            {
                                // Any other reply, including a -1 with fewer than four parts,
                                // counts as a server error. Only English gets this longer text;
                                // other languages join the two localised strings.
                                Menu.Popup("A server error occured. Please restart the game and recollect the stone if you would like to name it");
                            }
                            else
                            {
                                Menu.Popup(Loc.L("Error") + ". " + Loc.L("TryLater") + ".");
                            }
                        }
                        else if (Settings.Language == "English")
                        {
                            // The transport error path shows the same messages as the bad-reply
                            // path, and nothing is stored.
                            Menu.Popup("A server error occured. Please restart the game and recollect the stone if you would like to name it");
                        }
                        else
                        {
                            Menu.Popup(Loc.L("Error") + ". " + Loc.L("TryLater") + ".");
                        }
                        // Moves to state 1, which the default case ends; returning false finishes
                        // the coroutine on every path.
                        YieldDefault(1);
                        return false;
                    default:
                        return false;
                }
            }
        }
    }

    /// <summary>
    /// Coroutine that asks the server for the stones in slots StartingPoint to EndingPoint
    /// inclusive. If EndingPoint is below StartingPoint, an empty ID list is sent.
    /// </summary>
    System.Collections.IEnumerator ResourceGet(int StartingPoint, int EndingPoint)
    {
        return new GetResourcesRoutine(StartingPoint, EndingPoint, this).GetEnumerator();
    }

    [Serializable]
    internal sealed class GetResourcesRoutine : GenericGenerator<WWW>
    {
        internal int startingPoint;
        internal int endingPoint;
        internal Game self;
        public GetResourcesRoutine(int StartingPoint, int EndingPoint, Game self_)
        {
            startingPoint = StartingPoint;
            endingPoint = EndingPoint;
            self = self_;
        }
        
        public override System.Collections.Generic.IEnumerator<WWW> GetEnumerator()
        {
            return new Enumerator(startingPoint, endingPoint, self);
        }
        
        [Serializable]
        internal sealed class Enumerator : GenericGeneratorEnumerator<WWW>, System.Collections.IEnumerator
        {
            internal string idList;
            /// <summary>
            /// Reused as the counter for three loops: building the ID list, reading reply parts
            /// from index 2, and marking empty slots.
            /// </summary>
            internal int index;
            internal WWWForm form;
            internal WWW request;
            internal string[] responseParts;
            internal int discoveredCount;
            internal string[] resourceFields;
            internal int startingPoint;
            internal int endingPoint;
            internal Game self;
            public Enumerator(int StartingPoint, int EndingPoint, Game self_)
            {
                startingPoint = StartingPoint;
                endingPoint = EndingPoint;
                self = self_;
            }
            
            public override bool MoveNext()
            {
                switch (_state)
                {
                    case 0:
                        idList = string.Empty;
                        index = startingPoint;
                        // Builds a comma-separated list of one-based IDs. For slots 3 to 5 this
                        // gives 4,5,6, with no leading or trailing comma.
                        while (index <= endingPoint)
                        {
                            if (idList != string.Empty)
                            {
                                idList = idList + ",";
                            }
                            idList = idList + (index + 1).ToString();
                            index++;
                        }
                        print(idList);
                        form = new WWWForm();
                        form.AddField("rIDs", idList);
                        request = new WWW("http://resources.example/System/CivMiner/GetResources.php", form);
                        return Yield(2, request);
                    case 2:
                        if (string.IsNullOrEmpty(request.error))
                        {
                            print(request.text);
                            responseParts = Regex.Split(request.text, ":");
                            // Reply layout is 1, then the world's discovered count, then one part
                            // per stone. If the count fails to parse, StoneDiscoveredWorld keeps
                            // its old value and the stones are still read.
                            if (responseParts.Length > 1 && responseParts[0] == "1")
                            {
                                discoveredCount = default(int);
                                if (int.TryParse(responseParts[1], out discoveredCount))
                                {
                                    Saver.Set("StoneDiscoveredWorld", discoveredCount);
                                }
                                index = 2;
                                while (index < responseParts.Length)
                                {
                                    // Each stone part is id;?;namer;name;date with exactly five
                                    // fields, and a part with any other field count is skipped.
                                    // The second field is never read, and the one-based id is
                                    // turned back into a slot index.
                                    resourceFields = Regex.Split(responseParts[index], ";");
                                    if (resourceFields.Length == 5)
                                    {
                                        self.StoreResource(int.Parse(resourceFields[0]) - 1, Menus.NUnEscapeURL(resourceFields[2]), Menus.NUnEscapeURL(resourceFields[3]), resourceFields[4]);
                                    }
                                    index++;
                                }
                            }
                            // Runs for any error-free reply, even one that does not start with 1.
                            // Each slot in the range whose Res key is still empty is set to x,
                            // using the zero-based slot index as in StoreResource calls. A later
                            // Saver.Get on those keys then returns x rather than an empty string.
                            index = startingPoint;
                            while (index <= endingPoint)
                            {
                                if (Saver.Get("Res" + index.ToString()) == string.Empty)
                                {
                                    Saver.Set("Res" + index.ToString(), "x");
                                }
                                index++;
                            }
                            // One save covers the discovered count and the x markers written
                            // above.
                            Saver.Save();
                        }
                        // Cleared on both the success path and the transport error path.
                        self.GettingResources = false;
                        YieldDefault(1);
                        return false;
                    default:
                        return false;
                }
            }
        }
    }

    /// <summary>
    /// Runs when the player loses to a boss. It records the attempt, reopens the dig menus, plays a
    /// red flash, clears the dug world and moves the player back up into the current level.
    /// </summary>
    [Serializable]
    internal sealed class DefeatRoutine : GenericGenerator<Coroutine>
    {
        internal Game self;
        public DefeatRoutine(Game self_)
        {
            self = self_;
        }
        
        public override System.Collections.Generic.IEnumerator<Coroutine> GetEnumerator()
        {
            return new Enumerator(self);
        }
        
        [Serializable]
        internal sealed class Enumerator : GenericGeneratorEnumerator<Coroutine>, System.Collections.IEnumerator
        {
            internal Transform target;
            internal System.Collections.IEnumerator targetEnumerator;
            internal float previousLevelDepth;
            internal float levelDepth;
            internal float respawnDepth;
            internal Vector3 position;
            internal Game self;
            public Enumerator(Game self_)
            {
                self = self_;
            }
            
            public override bool MoveNext()
            {
                switch (_state)
                {
                    case 0:
                        // YouDied stays true for the whole routine, including during the red fade,
                        // and is cleared only in the last step.
                        self.YouDied = true;
                        // Counts one more play of the current effective level and sets LastLevel
                        // to -1. Both values are saved together.
                        Saver.Set("PlaysOfLevel" + Game.EffectiveLevel.ToString(), Saver.GetInt("PlaysOfLevel" + Game.EffectiveLevel.ToString()) + 1);
                        Game.LastLevel = -1;
                        Saver.Save();
                        if (Saver.GetBoolean("PickedUpBoost"))
                        {
                            self.TapPowerupsMenu.SetActive(true);
                        }
                        self.TapDigMenu.SetActive(true);
                        self.TapBossMenu.SetActive(false);
                        // Spinna is stopped before it is started so only one copy runs; it is
                        // stopped again once the fade finishes.
                        self.StopCoroutine("Spinna");
                        self.StartCoroutine("Spinna");
                        // Waits for the red fade coroutine to finish before resetting the world,
                        // then resumes at case 2.
                        return Yield(2, self.StartCoroutine_Auto(Menu.FadeColor(0.5f, Color.red, 0.6f)));
                    case 2:
                        self.StopCoroutine("Spinna");
                        // This second fade is started but not waited on, so it runs while the
                        // reset below happens.
                        self.StartCoroutine_Auto(Menu.FadeColor(0, Color.red, 0.2f));
                        // Dug blocks are cleared both in memory and in the save, so none of them
                        // are restored from the saved list.
                        self.DestroyedBlockList = new System.Collections.Generic.List<Vector3>();
                        Game.TargetDictionary = new System.Collections.Generic.Dictionary<VoxPos, Voxel>();
                        Saver.Set("DestroyedBlockList", string.Empty);
                        Saver.Save();
                        // Each target's mesh is destroyed before its GameObject because the
                        // instance returned by MeshFilter.mesh is not freed together with the
                        // object.
                        targetEnumerator = UnityRuntimeServices.GetEnumerator(self.TargetSet);
                        while (targetEnumerator.MoveNext())
                        {
                            target = (Transform)Boo.Lang.Runtime.RuntimeServices.Coerce(targetEnumerator.Current, typeof(Transform));
                            Destroy(target.GetComponent<MeshFilter>().mesh);
                            UnityRuntimeServices.Update(targetEnumerator, target);
                            Destroy(target.gameObject);
                            UnityRuntimeServices.Update(targetEnumerator, target);
                        }
                        // Respawn depth is 30% of the way from the completion depth of the level
                        // two back to that of the previous level, negated as y. With completion
                        // depths 100 and 200 this gives -100 + (-200 - -100) * 0.3 = -130.
                        previousLevelDepth = -self.DepthForCompletingLevel(self.DepthLevel() - 2);
                        levelDepth = -self.DepthForCompletingLevel(self.DepthLevel() - 1);
                        respawnDepth = previousLevelDepth + (levelDepth - previousLevelDepth) * 0.3f;
                        position = self.transform.position;
                        position.y = respawnDepth;
                        self.transform.position = position;
                        // The upgrade hint takes priority. Otherwise the defeat tip appears once
                        // per save and only in English, though SeenDiedPopup is set for every
                        // language.
                        if (self.CanAffordNextUpgrade())
                        {
                            Menu.Popup(Loc.L("ToolUpgradeReady"));
                            self.ShowPopulationNotification();
                        }
                        else if (!Saver.GetBoolean("SeenDiedPopup"))
                        {
                            Saver.Set("SeenDiedPopup", true);
                            if (Settings.Language == "English")
                            {
                                Menu.Popup("You were defeated! Collect some more rubies to upgrade your tool and take that boss down!");
                            }
                        }
                        // Depth trackers restart from the new position. At y = -130, UsableDepth
                        // is -132, EndSpot is -130, Deepest is -130 and Highest is -131.
                        // PreviousLevel is set to the current level before YouDied is cleared.
                        self.UsableDepth = self.transform.position.y - 2;
                        self.EndSpot = self.transform.position.y;
                        self.Deepest = (int)self.transform.position.y;
                        self.Highest = self.Deepest - 1;
                        self.AtBoss = false;
                        self.PreviousLevel = self.DepthLevel();
                        self.YouDied = false;
                        YieldDefault(1);
                        return false;
                    default:
                        return false;
                }
            }
        }
    }

    /// <summary>
    /// Plays the boss title card. Title and name slide in from opposite sides while the box fades
    /// in, then the music starts and the light fades. After a hold, every element fades out and
    /// AllowBossAttack is set.
    /// </summary>
    [Serializable]
    internal sealed class BossIntroRoutine : GenericGenerator<YieldInstruction>
    {
        internal Game self;
        public BossIntroRoutine(Game self_)
        {
            self = self_;
        }
        
        public override System.Collections.Generic.IEnumerator<YieldInstruction> GetEnumerator()
        {
            return new Enumerator(self);
        }
        
        [Serializable]
        internal sealed class Enumerator : GenericGeneratorEnumerator<YieldInstruction>, System.Collections.IEnumerator
        {
            internal int bossIndex;
            /// <summary>
            /// Shared 0-to-1 timer for both the slide-in and the fade-out phases.
            /// </summary>
            internal float progress;
            internal float titleAlpha;
            internal Color titleColor;
            internal float skullAlpha;
            internal Color skullColor;
            internal float nameAlpha;
            internal Color nameColor;
            internal float titleX;
            internal Vector3 titlePosition;
            internal float nameX;
            internal Vector3 namePosition;
            internal float boxAlpha;
            internal Color boxColor;
            internal int finalTitleX;
            internal Vector3 finalTitlePosition;
            internal int finalNameX;
            internal Vector3 finalNamePosition;
            internal float fadeTitleAlpha;
            internal Color fadeTitleColor;
            internal float fadeSkullAlpha;
            internal Color fadeSkullColor;
            internal float fadeBoxAlpha;
            internal Color fadeBoxColor;
            internal float fadeNameAlpha;
            internal Color fadeNameColor;
            internal Game self;
            public Enumerator(Game self_)
            {
                self = self_;
            }
            
            public override bool MoveNext()
            {
                switch (_state)
                {
                    case 0:
                        self.BossMenu.SetActive(true);
                        // Title, skull and name start fully opaque because a previous run's
                        // FadeOut ends with them faded.
                        titleAlpha = 1;
                        titleColor = self.BossTitle.color;
                        titleColor.a = titleAlpha;
                        self.BossTitle.color = titleColor;
                        skullAlpha = 1;
                        skullColor = self.BossSkull.color;
                        skullColor.a = skullAlpha;
                        self.BossSkull.color = skullColor;
                        nameAlpha = 1;
                        nameColor = self.BossName.color;
                        nameColor.a = nameAlpha;
                        self.BossName.color = nameColor;
                        // The boss name depends on depth: level minus 2, floored at 0 and wrapped
                        // by the length of the name table. With 10 names, level 5 gives index 3
                        // and level 14 gives 12 % 10 = 2.
                        bossIndex = Mathf.Clamp(self.DepthLevel() - 2, 0, 999999);
                        bossIndex %= BossNames.BossNamesData.Length;
                        self.BossName.text = BossNames.BossNamesData[bossIndex];
                        self.TapBossName.text = self.BossName.text;
                        // BossNameRect is cached on Game so SlideIn can move it.
                        // BossNameSequenceGrow runs alongside the whole intro and is stopped at
                        // the end of FadeOut.
                        self.BossNameRect = (RectTransform)self.BossName.gameObject.GetComponent(typeof(RectTransform));
                        self.StartCoroutine("BossNameSequenceGrow");
                        progress = default(float);
                        return SlideIn();
                    case 2:
                        // Progress grows by 2 per second, so each phase lasts about half a second
                        // whatever the frame rate.
                        progress += Time.deltaTime * 2;
                        return SlideIn();
                    case 3:
                        // Reached after the FadeLight wait in SlideIn. A second FadeLight is
                        // started without waiting, the tap boss menu appears and BossCount is set
                        // to 30, then the card holds for 1.5 seconds.
                        self.StartCoroutine_Auto(Menu.FadeLight(0, 3f));
                        self.TapBossMenu.SetActive(true);
                        self.BossCount = 30;
                        return Yield(4, new WaitForSeconds(1.5f));
                    case 4:
                        // FadeOut starts its own pass from progress 0.
                        progress = 0;
                        return FadeOut();
                    case 5:
                        progress += Time.deltaTime * 2;
                        return FadeOut();
                    default:
                        return false;
                }
            }

            /// <summary>
            /// Shared by cases 0 and 2. While progress is below 1 it draws one frame of the slide
            /// and resumes at case 2. Once progress reaches 1 it snaps both panels to x = 0, starts
            /// the music and waits on FadeLight before case 3.
            /// </summary>
            private bool SlideIn()
            {
                if (progress < 1)
                {
                    // Title moves from Screen.width to 0 and name from -Screen.width to 0. At
                    // progress 0.5 on an 800-pixel-wide screen they sit at 400 and -400.
                    titleX = Mathf.Lerp(Screen.width, 0, progress);
                    titlePosition = self.BossTitlePanel.localPosition;
                    titlePosition.x = titleX;
                    self.BossTitlePanel.localPosition = titlePosition;
                    nameX = Mathf.Lerp(-Screen.width, 0, progress);
                    namePosition = self.BossNameRect.localPosition;
                    namePosition.x = nameX;
                    self.BossNameRect.localPosition = namePosition;
                    boxAlpha = Mathf.Lerp(0, 1, progress);
                    boxColor = self.BossBox.color;
                    boxColor.a = boxAlpha;
                    self.BossBox.color = boxColor;
                    return YieldDefault(2);
                }
                // Final positions are set exactly because the last loop frame ran with progress
                // below 1. The box alpha keeps that last frame's value.
                finalTitleX = 0;
                finalTitlePosition = self.BossTitlePanel.localPosition;
                finalTitlePosition.x = finalTitleX;
                self.BossTitlePanel.localPosition = finalTitlePosition;
                finalNameX = 0;
                finalNamePosition = self.BossNameRect.localPosition;
                finalNamePosition.x = finalNameX;
                self.BossNameRect.localPosition = finalNamePosition;
                // Random.Range with int bounds excludes the upper bound, so any song in BossSongs
                // can be picked. Stop makes the clip restart from the beginning. With MuteIt set,
                // the clip is assigned but not played, and the volume is set either way.
                self.BossMusic.clip = self.BossSongs[Random.Range(0, self.BossSongs.Length)];
                self.BossMusic.Stop();
                if (!Saver.GetBoolean("MuteIt"))
                {
                    self.BossMusic.Play();
                }
                self.BossMusic.volume = 0.85f;
                return Yield(3, self.StartCoroutine_Auto(Menu.FadeLight(0.5f, 4f)));
            }

            /// <summary>
            /// Fades title, skull, box and name together from 1 to 0, resuming at case 5 each
            /// frame. When progress reaches 1 it stops the name animation, hides the menu, lets the
            /// boss attack and ends the routine.
            /// </summary>
            private bool FadeOut()
            {
                if (progress < 1)
                {
                    fadeTitleAlpha = Mathf.Lerp(1, 0, progress);
                    fadeTitleColor = self.BossTitle.color;
                    fadeTitleColor.a = fadeTitleAlpha;
                    self.BossTitle.color = fadeTitleColor;
                    fadeSkullAlpha = Mathf.Lerp(1, 0, progress);
                    fadeSkullColor = self.BossSkull.color;
                    fadeSkullColor.a = fadeSkullAlpha;
                    self.BossSkull.color = fadeSkullColor;
                    fadeBoxAlpha = Mathf.Lerp(1, 0, progress);
                    fadeBoxColor = self.BossBox.color;
                    fadeBoxColor.a = fadeBoxAlpha;
                    self.BossBox.color = fadeBoxColor;
                    fadeNameAlpha = Mathf.Lerp(1, 0, progress);
                    fadeNameColor = self.BossName.color;
                    fadeNameColor.a = fadeNameAlpha;
                    self.BossName.color = fadeNameColor;
                    return YieldDefault(5);
                }
                self.StopCoroutine("BossNameSequenceGrow");
                self.BossMenu.SetActive(false);
                // Set only after the whole card has faded, so the boss cannot attack during the
                // intro.
                self.AllowBossAttack = true;
                YieldDefault(1);
                return false;
            }
        }
    }

    [Serializable]
    internal sealed partial class BossSequenceRoutine : GenericGenerator<WaitForSeconds>
    {
        internal Game self;
        public BossSequenceRoutine(Game self_)
        {
            self = self_;
        }
        
        /// <summary>
        /// Wraps Game.BossSequence so it can be run as a typed generator, and passes on each value
        /// that enumerator yields.
        /// </summary>
        public override System.Collections.Generic.IEnumerator<WaitForSeconds> GetEnumerator()
        {
            return new Enumerator(self);
        }
        
        [Serializable]
        internal sealed partial class Enumerator : GenericGeneratorEnumerator<WaitForSeconds>, System.Collections.IEnumerator
        {
            internal int intValue1;
            internal bool flag1;
            internal int intValue2;
            internal int intValue3;
            internal Vector3 vector1;
            internal Vector3 vector2;
            internal string text1;
            internal Vector3 vector3;
            internal float floatValue1;
            internal float floatValue2;
            internal float floatValue3;
            internal Vector2 planarVector1;
            internal float floatValue4;
            internal Vector3 vector4;
            internal Vector3 vector5;
            internal Quaternion rotation1;
            internal Quaternion rotation2;
            internal float floatValue5;
            internal bool flag2;
            internal float floatValue6;
            internal Vector3 vector6;
            internal int intValue4;
            internal Vector3[] vectors1;
            internal int intValue5;
            internal float floatValue7;
            internal Vector3 vector7;
            internal float floatValue8;
            internal Vector3 vector8;
            internal float floatValue9;
            internal Vector3 vector9;
            internal float floatValue10;
            internal Vector3 vector10;
            internal float floatValue11;
            internal Vector3 vector11;
            internal System.Collections.IEnumerator sequence;
            internal Game self;
            public Enumerator(Game self_)
            {
                self = self_;
            }

            // The fields above are those of BossSequence; this steps through it.
            public override bool MoveNext()
            {
                switch (_state)
                {
                    case 0:
                        // Created on the first step only. Later steps resume in state 2, which
                        // matches no case, so they fall through to the MoveNext below.
                        sequence = self.BossSequence();
                        break;
                    case 1:
                        return false;
                }
                if (sequence.MoveNext())
                {
                    // The as cast turns any yielded value that is not a WaitForSeconds into null,
                    // which Unity treats as a one-frame wait.
                    return Yield(2, sequence.Current as WaitForSeconds);
                }
                // When BossSequence ends, state 1 makes any further MoveNext return false without
                // touching the inner enumerator.
                YieldDefault(1);
                return false;
            }
        }
    }
}
