/*
 * Runs the game's recurring background work and several server exchanges as Unity coroutines
 * written as hand-built generator classes. Each generator class returns an enumerator whose
 * MoveNext keeps its progress in _state: 0 is the first call, 1 means finished, and 2 means a
 * yield has already happened. A once-per-second loop advances timers, sculpting, saving and button
 * states. A pause/resume handler ends an interrupted raid and, after a gap, may ask the server for
 * the time. Two per-frame loops preview a typed name, and request coroutines link an account,
 * deliver resources and reward a share, most of them reading and writing the shared Saver store
 * and the Game's UI fields.
 */
using Boo.Lang;
using Boo.Lang.Runtime;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using UnityScript.Lang;
using Unity.Lang;
using UnityEngine;
using UnityEngine.UI;

public partial class Game : MonoBehaviour
{
    /// <summary>
    /// Holds a callback and the index it should receive, as one shared object. An invoker keeps a
    /// reference to it, so any change to callback or index made after the invoker is built is seen
    /// when Invoke runs.
    /// </summary>
    [Serializable]
    internal class IndexedCallbackClosure
    {
        internal System.Action<int> callback;
        internal int index;

        public IndexedCallbackClosure()
        {
        }
    }

    /// <summary>
    /// Turns an IndexedCallbackClosure into a parameterless call. Invoke passes the closure's
    /// current index to its callback, and it needs both fields set before it is called.
    /// </summary>
    [Serializable]
    internal class IndexedCallbackInvoker
    {
        internal IndexedCallbackClosure closure;

        public IndexedCallbackInvoker(IndexedCallbackClosure closureState)
        {
            closure = closureState;
        }

        public void Invoke()
        {
            closure.callback.Invoke(closure.index);
        }
    }

    /// <summary>
    /// Crew kick handlers for slots 13 to 19 are parameterless wrappers. Each passes its own fixed
    /// slot number to CrewKickButtonEvent, so the slot is fixed by which wrapper is wired, not by
    /// any argument.
    /// </summary>
    internal void CrewKickButton13()
    {
        CrewKickButtonEvent(13);
    }

    internal void CrewKickButton14()
    {
        CrewKickButtonEvent(14);
    }

    internal void CrewKickButton15()
    {
        CrewKickButtonEvent(15);
    }

    internal void CrewKickButton16()
    {
        CrewKickButtonEvent(16);
    }

    internal void CrewKickButton17()
    {
        CrewKickButtonEvent(17);
    }

    internal void CrewKickButton18()
    {
        CrewKickButtonEvent(18);
    }

    internal void CrewKickButton19()
    {
        CrewKickButtonEvent(19);
    }

    /// <summary>
    /// Join handlers for slots 0 to 4 follow the same pattern, each forwarding its fixed slot
    /// number to JoinCrewButton.
    /// </summary>
    internal void JoinCrewButton0()
    {
        JoinCrewButton(0);
    }

    internal void JoinCrewButton1()
    {
        JoinCrewButton(1);
    }

    internal void JoinCrewButton2()
    {
        JoinCrewButton(2);
    }

    internal void JoinCrewButton3()
    {
        JoinCrewButton(3);
    }

    internal void JoinCrewButton4()
    {
        JoinCrewButton(4);
    }

    // Started once by Start; ticks the per-second counters forever.
    IEnumerator TickCiv()
    {
        // Each MoveNext of the returned enumerator runs one full tick and then yields
        // WaitForSeconds(1f). Ticks are therefore spaced by at least one second of scaled game
        // time, not real time.
        return new SecondTickLoop(this).GetEnumerator();
    }

    /// <summary>
    /// Wrapper whose only job is to hand the Game reference to a fresh SecondTickEnumerator, which
    /// holds all of the tick logic.
    /// </summary>
    [Serializable]
    internal sealed class SecondTickLoop : GenericGenerator<WaitForSeconds>
    {
        internal Game game;

        public SecondTickLoop(Game self_)
        {
            game = self_;
        }

        public override IEnumerator<WaitForSeconds> GetEnumerator()
        {
            return new SecondTickEnumerator(game);
        }

        [Serializable]
        internal sealed class SecondTickEnumerator : GenericGeneratorEnumerator<WaitForSeconds>, IEnumerator
        {
            /// <summary>
            /// These are the tick body's working values, kept as fields of the enumerator. Each one
            /// is assigned before it is read within a tick, so none carries meaning from one tick
            /// to the next.
            /// </summary>
            internal int statueProgress;
            internal int stoneUsed;
            internal int raidCooldown;
            internal int secondsSinceRaid;
            internal int minutesLeft;
            internal int secondsLeft;
            internal string secondsText;
            internal string rowKey;
            internal IEnumerator rowKeys;
            internal int createEnabledAlpha;
            internal Color createEnabledColor;
            internal float createDisabledAlpha;
            internal Color createDisabledColor;
            internal float raidDisabledAlpha;
            internal Color raidDisabledColor;
            internal float raidEnabledAlpha;
            internal Color raidEnabledColor;
            internal Game game;

            public SecondTickEnumerator(Game self_)
            {
                game = self_;
            }

            public override bool MoveNext()
            {
                // Nothing in this method ever sets state 1, because every tick ends with Yield(2,
                // ...). The loop therefore only ends when the coroutine is stopped or its owner is
                // destroyed.
                if (_state == 1)
                {
                    return false;
                }
                // Each of these counters counts seconds, since they are bumped exactly once per
                // tick.
                game.TimeSinceLastCrewButton++;
                game.LastConquestBoardUpdate++;
                game.LastCareerBoardUpdate++;
                game.LastCrewChatUpdate++;
                // The conquest countdown drops by one each tick and is held at 0 by the check
                // below. That way CrewUpdateConquestSecondsRemaining never sees a negative value.
                game.ConquestSecondsRemaining--;
                game.AsyncRaidDataGrabCounter++;
                game.AsyncSessionRaidCounter++;
                game.RewardedVideoRaidDelay++;
                if (game.ConquestSecondsRemaining < 0)
                {
                    game.ConquestSecondsRemaining = 0;
                }
                game.CrewUpdateConquestSecondsRemaining();
                // A tuned week of 0 disables this check. When the tuned week differs from the
                // saved one, Skulls are zeroed and the new week is stored, so the reset happens
                // once per week change rather than on every tick.
                if (Menus.Tune("TuneConquestWeek") != 0 && Menus.Tune("TuneConquestWeek") != Saver.GetInt("ConquestWeek"))
                {
                    Saver.Set("Skulls", 0);
                    Saver.SetInt("ConquestWeek", Menus.Tune("TuneConquestWeek"));
                }
                // The cost label is refreshed every tick from the tuned value, rounded and shown
                // with a minus sign; for example, a tune of 49.6 displays as "-50".
                game.ArtifactExcavateCost.text = "-" + Mathf.Round(Menus.Tune("TuneExcavateCost")).ToString();
                // This check runs before the counter is incremented, so the counter cycles 1
                // through 20. A value of -1 for TimeSinceVideo is replaced by a random start
                // between a quarter and a half of the tuned gap; for example, a gap of 600 gives a
                // start between 150 and 300.
                if (game.RewardedVideoCounter == 20)
                {
                    game.RewardedVideoCounter = 0;
                    if (game.TimeSinceVideo == -1)
                    {
                        game.TimeSinceVideo = (int)UnityEngine.Random.Range(Menus.Tune("TuneTimeBetweenVideos") / 4, Menus.Tune("TuneTimeBetweenVideos") / 2);
                    }
                }
                // These increments run after the video check, so a freshly seeded TimeSinceVideo
                // already gains 1 on the same tick.
                game.MasterCounter++;
                game.TimeSinceLastAd++;
                game.RewardedVideoCounter++;
                game.TimeSinceVideo++;
                game.CheckBoosts();
                // Starts a new song whenever the menu music has stopped, unless the player has
                // muted audio.
                if (!game.MenuMusic.isPlaying && !Saver.GetBoolean("MuteIt"))
                {
                    game.PlayNewSong(false);
                }
                game.TimeSinceLastResourceGet++;
                game.SaveCounter++;
                // Camera height is stored and the whole save is flushed once every 3 ticks, after
                // which the counter goes back to 0.
                if (game.SaveCounter >= 3)
                {
                    Saver.Set("CameraHeight", game.transform.position.y);
                    Saver.Save();
                    game.SaveCounter = 0;
                }
                // Sculpting runs only while it is not paused and while fewer statues are finished
                // than there are statue sprites. This keeps the CompletedStatues count within the
                // sprite array.
                if (!Saver.GetBoolean("SculptorPaused") && Saver.GetInt("CompletedStatues") < game.StoneStatueSprites.Length)
                {
                    statueProgress = Saver.GetInt("StatueProgress");
                    // The stone used per tick is the square of the sculptor count, capped by what
                    // the current statue still needs and then by the stone on hand. For example, 3
                    // sculptors want 9; if the statue needs 5 more, the cap gives 5; with only 4
                    // stone, 4 is used.
                    stoneUsed = (int)Mathf.Clamp(Mathf.Pow(Saver.GetInt("Sculptors"), 2), 0, game.StoneRequiredForStatue() - statueProgress);
                    stoneUsed = Mathf.Clamp(stoneUsed, 0, Saver.GetInt("Stone"));
                    // Progress and stone are changed by the same amount, so stone moves into the
                    // statue without being created or lost.
                    statueProgress += stoneUsed;
                    Saver.Set("StatueProgress", statueProgress);
                    game.AddStone(-stoneUsed);
                }
                game.UpdateStatues();
                game.tickTraders();
                // This report timer lives in the save itself rather than on the Game, so it keeps
                // counting across sessions.
                Saver.Set("TimeSinceStoneReport", Saver.GetInt("TimeSinceStoneReport") + 1);
                // The trade panel and its companion object are shown together, and only when
                // trading is unlocked and Utils.isC4Mod() returns true; otherwise both are hidden.
                if (Saver.GetBoolean("UnlockedTrade") && Utils.isC4Mod())
                {
                    game.TradePanel.gameObject.SetActive(true);
                    game.TradeAdsRemoved.SetActive(true);
                }
                else
                {
                    game.TradePanel.gameObject.SetActive(false);
                    game.TradeAdsRemoved.SetActive(false);
                }
                // Creating a crew needs an approved name, an approved tag and enough stone. The
                // button text is shown at full opacity when enabled and at 0.25 when disabled, so
                // its look matches its interactable state.
                if (game.CrewNameApproved && game.CrewTagApproved && Saver.GetInt("Stone") >= game.CrewPietyRequirement)
                {
                    game.CrewCreateButton.interactable = true;
                    createEnabledAlpha = 1;
                    createEnabledColor = game.CrewCreateButtonText.color;
                    createEnabledColor.a = createEnabledAlpha;
                    game.CrewCreateButtonText.color = createEnabledColor;
                }
                else
                {
                    game.CrewCreateButton.interactable = false;
                    createDisabledAlpha = 0.25f;
                    createDisabledColor = game.CrewCreateButtonText.color;
                    createDisabledColor.a = createDisabledAlpha;
                    game.CrewCreateButtonText.color = createDisabledColor;
                }
                // The requirement label turns red based on stone alone, even when it is the name
                // or tag that is blocking creation.
                if (Saver.GetInt("Stone") >= game.CrewPietyRequirement)
                {
                    game.CrewCreateRequirement.color = game.ResourceValueColor;
                }
                else
                {
                    game.CrewCreateRequirement.color = game.LightRed;
                }
                // The raid cooldown is measured against the wall clock using the saved
                // LastRaidTime. For example, a cooldown of 300 with 125 seconds elapsed leaves
                // 175, which splits into 2 minutes and 55 seconds.
                raidCooldown = (int)Menus.Tune("TuneTimeBetweenRaids");
                secondsSinceRaid = (int)System.DateTime.Now.Subtract(Saver.GetDate("LastRaidTime")).TotalSeconds;
                minutesLeft = (int)Mathf.Floor((raidCooldown - secondsSinceRaid) / 60);
                secondsLeft = (raidCooldown - secondsSinceRaid) % 60;
                secondsText = secondsLeft.ToString();
                // Single-digit seconds get a leading zero, so 5 seconds left displays as "2:05"
                // rather than "2:5".
                if (secondsLeft < 10)
                {
                    secondsText = "0" + secondsLeft.ToString();
                }
                // While cooldown remains, the button shows the countdown, is disabled and is
                // dimmed to 0.4 opacity. When the remainder is zero or negative, the countdown
                // text is not used.
                if (raidCooldown - secondsSinceRaid > 0)
                {
                    game.OilRaidButtonText.text = minutesLeft.ToString() + (":") + secondsText;
                    game.OilRaidButton.interactable = false;
                    raidDisabledAlpha = 0.4f;
                    raidDisabledColor = game.OilRaidButtonText.color;
                    raidDisabledColor.a = raidDisabledAlpha;
                    game.OilRaidButtonText.color = raidDisabledColor;
                }
                else
                {
                    // After the cooldown, the button is re-enabled only when no raid is already
                    // running. The label still switches to the localized, upper-cased "Raid" text
                    // either way.
                    if (!game.RaidActive)
                    {
                        game.OilRaidButton.interactable = true;
                        raidEnabledAlpha = 1f;
                        raidEnabledColor = game.OilRaidButtonText.color;
                        raidEnabledColor.a = raidEnabledAlpha;
                        game.OilRaidButtonText.color = raidEnabledColor;
                    }
                    game.OilRaidButtonText.text = Loc.L("Raid").ToUpper();
                }
                game.UpdateArtifactExcavateButton();
                // Walks every key of Rows, converting any key that is not a string to a string,
                // and refreshes that row's purchase display each tick.
                rowKeys = UnityRuntimeServices.GetEnumerator(game.Rows.Keys);
                while (rowKeys.MoveNext())
                {
                    object key = rowKeys.Current;
                    if (!(key is string))
                    {
                        key = RuntimeServices.Coerce(key, typeof(string));
                    }
                    rowKey = ((string)(key));
                    game.UpdatePurchaseRow(game.Rows[rowKey]);
                    UnityRuntimeServices.Update(rowKeys, rowKey);
                }
                // A new CheckAsyncRaid coroutine is started on every tick, so this happens once
                // per second for as long as the loop runs.
                game.StartCoroutine_Auto(game.CheckAsyncRaid());
                return Yield(2, new WaitForSeconds(1f));
            }
        }
    }

    // Unity calls this on pause and on resume.
    public void OnApplicationPause(bool pause)
    {
        // A separate ResumeTimeCheck is started for each pause or resume event, carrying that
        // event's flag.
        StartCoroutine(new ResumeTimeCheck(pause, this).GetEnumerator());
    }

    /// <summary>
    /// Wrapper that passes the pause flag and the Game to a fresh ResumeTimeCheckEnumerator.
    /// </summary>
    [Serializable]
    internal sealed class ResumeTimeCheck : GenericGenerator<WWW>
    {
        internal bool pause;
        internal Game game;

        public ResumeTimeCheck(bool pause, Game self_)
        {
            this.pause = pause;
            game = self_;
        }

        public override IEnumerator<WWW> GetEnumerator()
        {
            return new ResumeTimeCheckEnumerator(pause, game);
        }

        [Serializable]
        internal sealed class ResumeTimeCheckEnumerator : GenericGeneratorEnumerator<WWW>, IEnumerator
        {
            internal System.DateTime lastPauseTime;
            internal bool needsVerify;
            internal int secondsSincePause;
            internal WWW timeRequest;
            internal string[] responseParts;
            internal int serverSeconds;
            internal System.DateTime epoch;
            internal bool pause;
            internal Game game;

            public ResumeTimeCheckEnumerator(bool pause, Game self_)
            {
                this.pause = pause;
                game = self_;
            }

            public override bool MoveNext()
            {
                switch (_state)
                {
                    case 1:
                        return false;
                    // State 2 runs once the time request has finished. A reply counts as valid
                    // only when it is exactly "1:<integer>"; for example, "1:100" sets
                    // Splash.TheTime to 100 seconds after 1970-01-01.
                    case 2:
                        if (string.IsNullOrEmpty(timeRequest.error))
                        {
                            responseParts = Regex.Split(timeRequest.text, ":");
                            serverSeconds = default(int);
                            if (responseParts.Length == 2 && responseParts[0] == "1" && System.Int32.TryParse(responseParts[1], out serverSeconds))
                            {
                                epoch = new System.DateTime(1970, 1, 1, 0, 0, 0, 0);
                                Splash.TheTime = epoch.AddSeconds(serverSeconds);
                                print(Splash.TheTime);
                                // The game time at which the server time was accepted is recorded
                                // in ReVerifySubtraction alongside the new Splash.TheTime.
                                ReVerifySubtraction = (int)Time.time;
                            }
                            else
                            {
                                // Any malformed reply switches to offline play and clears
                                // verification, which is the same outcome as a network error
                                // below.
                                Splash.PlayOffline = true;
                                Splash.Verified = false;
                                if (Settings.Language != "English")
                                {
                                    Menu.Popup(Loc.L("errorServer"));
                                }
                                else
                                {
                                    Menu.Popup("The server connection has been lost, so the game has switched to offline mode. Please check your internet connection and exit/reopen the app, or continue playing offline with production limits and frozen timers.");
                                }
                            }
                        }
                        else
                        {
                            Splash.PlayOffline = true;
                            Splash.Verified = false;
                            if (Settings.Language != "English")
                            {
                                Menu.Popup(Loc.L("errorServer"));
                            }
                            else
                            {
                                Menu.Popup("The server connection has been lost, so the game has switched to offline mode. Please check your internet connection and exit/reopen the app, or continue playing offline with production limits and frozen timers.");
                            }
                        }
                        break;
                    default:
                        // This runs on both pause and resume. A raid that is active and still
                        // marked in progress is closed out: the flag is cleared and saved first,
                        // and then the oil loss is applied.
                        if (game.RaidActive && Saver.GetBoolean("RaidInProgress"))
                        {
                            Saver.Set("RaidInProgress", false);
                            Saver.Save();
                            Menu.Popup("You quit in the middle of a raid");
                            // Saved progress is clamped to between -999 and 0, and then a share of
                            // the remaining raid value is subtracted from it. For example,
                            // progress 50 clamps to 0, and with 60 remaining and a random factor
                            // of 1.5, round(90 / 6) = 15 gives an OilStolen of -15.
                            game.OilStolen = (int)(Mathf.Clamp(Saver.GetInt("RaidProgress"), -999, 0) - Mathf.Round(Saver.GetInt("RaidRemaining") * UnityEngine.Random.Range(1f, 2f) / 6));
                            game.AddOil(game.OilStolen);
                            game.StartCoroutine_Auto(game.EndBattle());
                        }
                        lastPauseTime = default(System.DateTime);
                        needsVerify = default(bool);
                        if (pause)
                        {
                            // On pause, the current local time is stored as text in PlayerPrefs so
                            // that the matching resume can measure the gap.
                            PlayerPrefs.SetString("LPTime", System.DateTime.Now.ToString());
                        }
                        else
                        {
                            // On resume, a gap of more than 5 seconds in either direction, or a
                            // stored time that cannot be parsed (including when none was stored),
                            // marks the clock for verification.
                            if (System.DateTime.TryParse(PlayerPrefs.GetString("LPTime"), out lastPauseTime))
                            {
                                secondsSincePause = (int)System.DateTime.Now.Subtract(lastPauseTime).TotalSeconds;
                                if (Mathf.Abs(secondsSincePause) > 5)
                                {
                                    needsVerify = true;
                                }
                            }
                            else
                            {
                                needsVerify = true;
                            }
                            // The server is asked only when the session was verified, the kill
                            // switch is off and a check is needed. The query string carries only
                            // the device ID, and the coroutine waits on the request until it
                            // completes.
                            if (Splash.Verified && !Splash.VerifyKillSwitch && needsVerify)
                            {
                                timeRequest = new WWW(("http://server.example/System/" + App.SystemName) + ("/firstScriptAndroid.php?") + (Settings.DeviceID));
                                return Yield(2, timeRequest);
                            }
                        }
                        break;
                }
                // Marks the enumerator as finished. This is reached after the reply is handled,
                // and directly when no request is needed.
                YieldDefault(1);
                return false;
            }
        }
    }

    IEnumerator EnteringName()
    {
        // Returns a loop that refreshes the name-entry popup once per frame until the coroutine is
        // stopped.
        return new PlayerNamePreview(this).GetEnumerator();
    }

    [Serializable]
    internal sealed class PlayerNamePreview : GenericGenerator<object>
    {
        internal Game game;

        public PlayerNamePreview(Game self_)
        {
            game = self_;
        }

        public override IEnumerator<object> GetEnumerator()
        {
            return new PlayerNamePreviewEnumerator(game);
        }

        [Serializable]
        internal sealed class PlayerNamePreviewEnumerator : GenericGeneratorEnumerator<object>, IEnumerator
        {
            internal Game game;

            public PlayerNamePreviewEnumerator(Game self_)
            {
                game = self_;
            }

            public override bool MoveNext()
            {
                // State 1 is never set here, because each pass ends with YieldDefault(2), which
                // resumes on the next frame.
                if (_state == 1)
                {
                    return false;
                }
                // Emptiness is checked on PopupNameEntry, while the displayed text and the length
                // test use PopupNameEntryText.
                if (game.PopupNameEntry.text != string.Empty)
                {
                    if (Settings.Language == "English")
                    {
                        game.PopupText.text = "Oh, your name is\n" + game.PopupNameEntryText.text;
                    }
                    else
                    {
                        game.PopupText.text = game.PopupNameEntryText.text;
                    }
                    // The confirm button enables only for names of 3 or more characters, so "Al"
                    // keeps it disabled and "Ali" enables it.
                    if (game.PopupNameEntryText.text.Length >= 3)
                    {
                        game.PopupButton1.interactable = true;
                    }
                    else
                    {
                        game.PopupButton1.interactable = false;
                    }
                }
                else
                {
                    // With nothing typed, a placeholder is shown and confirming is blocked.
                    // English adds the "Oh, your name is" prefix, and other languages show the
                    // placeholder alone.
                    if (Settings.Language == "English")
                    {
                        game.PopupText.text = "Oh, your name is\n" + "...?";
                    }
                    else
                    {
                        game.PopupText.text = "...?";
                    }
                    game.PopupButton1.interactable = false;
                }
                return YieldDefault(2);
            }
        }
    }

    IEnumerator EnteringCivName()
    {
        // Returns a per-frame preview loop for the civilization name, built the same way as the
        // player-name preview.
        return new LandNamePreview(this).GetEnumerator();
    }

    [Serializable]
    internal sealed class LandNamePreview : GenericGenerator<object>
    {
        internal Game game;

        public LandNamePreview(Game self_)
        {
            game = self_;
        }

        public override IEnumerator<object> GetEnumerator()
        {
            return new LandNamePreviewEnumerator(game);
        }

        [Serializable]
        internal sealed class LandNamePreviewEnumerator : GenericGeneratorEnumerator<object>, IEnumerator
        {
            internal Game game;

            public LandNamePreviewEnumerator(Game self_)
            {
                game = self_;
            }

            public override bool MoveNext()
            {
                if (_state == 1)
                {
                    return false;
                }
                // The same 3-character rule and placeholder handling apply here, but English uses
                // the "The land of" prefix.
                if (game.PopupNameEntry.text != string.Empty)
                {
                    if (Settings.Language == "English")
                    {
                        game.PopupText.text = "The land of\n" + game.PopupNameEntryText.text;
                    }
                    else
                    {
                        game.PopupText.text = game.PopupNameEntryText.text;
                    }
                    if (game.PopupNameEntryText.text.Length >= 3)
                    {
                        game.PopupButton1.interactable = true;
                    }
                    else
                    {
                        game.PopupButton1.interactable = false;
                    }
                }
                else
                {
                    if (Settings.Language == "English")
                    {
                        game.PopupText.text = "The land of\n" + "...?";
                    }
                    else
                    {
                        game.PopupText.text = "...?";
                    }
                    game.PopupButton1.interactable = false;
                }
                return YieldDefault(2);
            }
        }
    }

    /// <summary>
    /// Links this device to another account through a friend code. The coroutine posts one request,
    /// waits for it, and then applies the reply.
    /// </summary>
    [Serializable]
    internal sealed class CivLinkRequest : GenericGenerator<WWW>
    {
        internal Game game;

        public CivLinkRequest(Game self_)
        {
            game = self_;
        }

        public override IEnumerator<WWW> GetEnumerator()
        {
            return new CivLinkRequestEnumerator(game);
        }

        [Serializable]
        internal sealed class CivLinkRequestEnumerator : GenericGeneratorEnumerator<WWW>, IEnumerator
        {
            /// <summary>
            /// The form, request and split reply are kept as fields so they survive the yield
            /// between sending and handling.
            /// </summary>
            internal WWWForm form;
            internal WWW request;
            internal string[] responseParts;
            internal Game game;

            public CivLinkRequestEnumerator(Game self_)
            {
                game = self_;
            }

            public override bool MoveNext()
            {
                switch (_state)
                {
                    case 1:
                        return false;
                    // State 2 handles the finished request. Every outcome, including network
                    // errors, falls through to hiding the loading menu and finishing.
                    case 2:
                        if (string.IsNullOrEmpty(request.error))
                        {
                            print(request.text);
                            responseParts = Regex.Split(request.text, ":");
                            // A success reply has exactly 6 colon-separated parts and starts with
                            // "1". Part 1 is stored as CivID, and parts 2 and 3 are URL-unescaped
                            // and applied as the player and civ names only when they are not
                            // empty.
                            if (responseParts.Length == 6 && responseParts[0] == "1")
                            {
                                if (Menus.NUnEscapeURL(responseParts[2]) != string.Empty)
                                {
                                    Menus.SetPlayerName(Menus.NUnEscapeURL(responseParts[2]));
                                }
                                if (Menus.NUnEscapeURL(responseParts[3]) != string.Empty)
                                {
                                    Saver.Set("CivName", Menus.NUnEscapeURL(responseParts[3]));
                                }
                                Saver.Set("CivID", responseParts[1]);
                                game.CivLinkMenu.SetActive(false);
                                Menu.Achievement("awardLink", 100);
                                // On the "tap" pane, linking continues naming: the LaunchNamePopup
                                // flag is saved before CivNamingAlmostComplete is called. On any
                                // other pane, a completion popup appears instead.
                                if (game.ActivePane == "tap")
                                {
                                    Saver.Set("LaunchNamePopup", true);
                                    Saver.Save();
                                    game.CivNamingAlmostComplete();
                                }
                                else
                                {
                                    Menu.Popup(game.CivLinkCompleteText(), 1f);
                                }
                                game.UpdateProfileCivMenus();
                            }
                            else if (request.text == "-1")
                            {
                                if (Settings.Language == "English")
                                {
                                    if (game.ActivePane == "tap")
                                    {
                                        Menu.Popup("This friend code does not exist. You can link your civ later from the Journal menu.", new SinglePopupCallback(game.CivLinkExit));
                                    }
                                    else
                                    {
                                        Menu.Popup("This friend code does not exist. Please make sure this is your code from civcrafter, not civminer");
                                    }
                                }
                                else
                                {
                                    Menu.Popup(Loc.L("NoCode"));
                                }
                            }
                            else if (game.ActivePane == "tap")
                            {
                                Menu.Popup(Loc.L("Error") + ". " + Loc.L("TryLater"), new SinglePopupCallback(game.CivLinkExit));
                            }
                            else
                            {
                                Menu.Popup(Loc.L("Error") + ". " + Loc.L("TryLater"));
                            }
                        }
                        else if (game.ActivePane == "tap")
                        {
                            Menu.Popup(Loc.L("Error") + ". " + Loc.L("TryLater"), new SinglePopupCallback(game.CivLinkExit));
                        }
                        else
                        {
                            Menu.Popup(Loc.L("Error") + ". " + Loc.L("TryLater"));
                        }
                        // The loading overlay opened in the first step is closed here for every
                        // result.
                        Menus.LoadingMenu.SetActive(false);
                        YieldDefault(1);
                        return false;
                    default:
                        // The first step shows the loading overlay, posts the device ID and the
                        // typed friend code, and then waits on the request.
                        Menu.LoadingDark(Loc.L("Loading"));
                        form = new WWWForm();
                        form.AddField("DeviceID", Settings.DeviceID);
                        form.AddField("CivFriend", game.CivLinkInput.text);
                        request = new WWW("http://server.example/System/CivMiner/LinkAccount.php", form);
                        return Yield(2, request);
                }
            }
        }
    }

    /// <summary>
    /// Sends a stone and gold amount from this device to the server. Each response replaces the
    /// stored Secret that the next request depends on.
    /// </summary>
    [Serializable]
    internal sealed class CivDelivery : GenericGenerator<WWW>
    {
        internal int stoneAmount;
        internal int goldAmount;
        internal Game game;

        public CivDelivery(int StoneAmount, int GoldAmount, Game self_)
        {
            stoneAmount = StoneAmount;
            goldAmount = GoldAmount;
            game = self_;
        }

        public override IEnumerator<WWW> GetEnumerator()
        {
            return new CivDeliveryEnumerator(stoneAmount, goldAmount, game);
        }

        [Serializable]
        internal sealed class CivDeliveryEnumerator : GenericGeneratorEnumerator<WWW>, IEnumerator
        {
            /// <summary>
            /// Item IDs, the form, the request and the reply are kept as fields so they survive the
            /// yield.
            /// </summary>
            internal int stoneId;
            internal int goldId;
            internal WWWForm form;
            internal WWW request;
            internal string[] responseParts;
            internal int stoneAmount;
            internal int goldAmount;
            internal Game game;

            public CivDeliveryEnumerator(int StoneAmount, int GoldAmount, Game self_)
            {
                stoneAmount = StoneAmount;
                goldAmount = GoldAmount;
                game = self_;
            }

            public override bool MoveNext()
            {
                switch (_state)
                {
                    case 1:
                        return false;
                    case 2:
                        if (string.IsNullOrEmpty(request.error))
                        {
                            responseParts = Regex.Split(request.text, ":");
                            // Replies need at least two parts, and part 1 is always the next
                            // Secret. "-1" stores the new Secret and reports failure, while "1"
                            // stores it and reports success.
                            if (responseParts.Length >= 2)
                            {
                                if (responseParts[0] == "-1")
                                {
                                    Saver.Set("Secret", responseParts[1]);
                                    Saver.Save();
                                    if (Settings.Language == "English")
                                    {
                                        Menu.Popup("Delivery failed. Please try again in a few minutes.");
                                    }
                                    else
                                    {
                                        Menu.Popup(Loc.L("Error") + ". " + Loc.L("TryLater") + ".");
                                    }
                                }
                                else if (responseParts[0] == "1")
                                {
                                    // On success, local Stone and GoldStored are both set to 0,
                                    // whatever amounts were sent, and the result is saved after
                                    // the popup.
                                    Saver.Set("Secret", responseParts[1]);
                                    Saver.Set("Stone", 0);
                                    Saver.Set("GoldStored", 0);
                                    game.UpdateProfileCivMenus();
                                    if (Settings.Language == "English")
                                    {
                                        Menu.Popup("Delivery successful! Please fully exit and reopen your CivCrafter game.");
                                    }
                                    else
                                    {
                                        Menu.Popup(Loc.L("Success"));
                                    }
                                    Saver.Save();
                                }
                                else if (Settings.Language == "English")
                                {
                                    Menu.Popup("Delivery failed. Please try again in a few minutes.");
                                }
                                else
                                {
                                    Menu.Popup(Loc.L("Error") + ". " + Loc.L("TryLater") + ".");
                                }
                            }
                            else if (Settings.Language == "English")
                            {
                                Menu.Popup("Delivery failed. Please try again in a few minutes.");
                            }
                            else
                            {
                                Menu.Popup(Loc.L("Error") + ". " + Loc.L("TryLater") + ".");
                            }
                        }
                        else if (Settings.Language == "English")
                        {
                            Menu.Popup("Delivery failed. Please try again in a few minutes.");
                        }
                        else
                        {
                            Menu.Popup(Loc.L("Error") + ". " + Loc.L("TryLater") + ".");
                        }
                        // The loading overlay is hidden for every outcome before the enumerator
                        // finishes.
                        Menus.LoadingMenu.SetActive(false);
                        YieldDefault(1);
                        return false;
                    default:
                        Menu.LoadingDark(Loc.L("Loading"));
                        // Stone is sent as item 1 and gold as item 2, each paired with its amount
                        // in its own pair of fields.
                        stoneId = 1;
                        goldId = 2;
                        form = new WWWForm();
                        form.AddField("DeviceID", Settings.DeviceID);
                        form.AddField("StuffID", stoneId.ToString());
                        form.AddField("StuffAmt", stoneAmount.ToString());
                        form.AddField("StuffID2", goldId.ToString());
                        form.AddField("StuffAmt2", goldAmount.ToString());
                        form.AddField("Secret", Saver.Get("Secret"));
                        // The scra field is a nested Menus.Hash over the device ID, the stored
                        // Secret and both item ID and amount sums, mixed with fixed strings. Any
                        // change to an amount or to the Secret therefore changes the digest.
                        form.AddField("scra", Menus.Hash(Menus.Hash("SALT_PART_1" + Settings.DeviceID + "SALT_PART_2" + (6 * (goldId + goldAmount + 37))) + "SALT_PART_3" + Menus.Hash(Saver.Get("Secret") + "SALT_PART_4" + (7 * (stoneId + stoneAmount + 23)) + "SALT_PART_5")));
                        request = new WWW("https://server.example/System/CivMiner/AddStuff.php", form);
                        return Yield(2, request);
                }
            }
        }
    }

    // Menus sends ShareCompleted (SendMessage) when a share finishes.
    void ShareCompleted()
    {
        // Each finished share starts its own ShareReward coroutine.
        StartCoroutine(new ShareReward(this).GetEnumerator());
    }

    [Serializable]
    internal sealed class ShareReward : GenericGenerator<object>
    {
        internal Game game;

        public ShareReward(Game self_)
        {
            game = self_;
        }

        public override IEnumerator<object> GetEnumerator()
        {
            return new ShareRewardEnumerator(game);
        }

        [Serializable]
        internal sealed class ShareRewardEnumerator : GenericGeneratorEnumerator<object>, IEnumerator
        {
            internal Game game;

            public ShareRewardEnumerator(Game self_)
            {
                game = self_;
            }

            public override bool MoveNext()
            {
                switch (_state)
                {
                    case 1:
                        return false;
                    // The second step runs one frame after the reward and hides the TradeRate row,
                    // which happens on every share, not just the first.
                    case 2:
                        game.Rows["TradeRate"].Row.SetActive(false);
                        YieldDefault(1);
                        return false;
                    default:
                        // The HasShared flag limits the 20-currency reward to the first share. The
                        // flag is set and saved on every call, and then the coroutine waits one
                        // frame.
                        if (!Saver.GetBoolean("HasShared"))
                        {
                            game.AddCurrency(20);
                        }
                        Saver.Set("HasShared", true);
                        Saver.Save();
                        return YieldDefault(2);
                }
            }
        }
    }

    [Serializable]
    internal sealed partial class PowerupUseRoutine : GenericGenerator<object>
    {
        internal int index;
        internal Game game;

        /// <summary>
        /// Stores the powerup index so that the enumerator can start PowerupUse with it.
        /// </summary>
        public PowerupUseRoutine(int Index, Game self_)
        {
            index = Index;
            game = self_;
        }

        public override IEnumerator<object> GetEnumerator()
        {
            return new PowerupUseEnumerator(index, game);
        }

        [Serializable]
        internal sealed partial class PowerupUseEnumerator : GenericGeneratorEnumerator<object>, IEnumerator
        {
            internal float duration;
            internal float activePercent;
            internal int index;
            internal Game game;
            internal IEnumerator routine;

            public PowerupUseEnumerator(int Index, Game self_)
            {
                index = Index;
                game = self_;
            }

            // The fields above are those of PowerupUse; this steps through it.
            public override bool MoveNext()
            {
                // State 0 creates the PowerupUse enumerator once. Later steps reuse the stored
                // routine instead of starting a new one.
                switch (_state)
                {
                    case 0:
                        routine = game.PowerupUse(index);
                        break;
                    case 1:
                        return false;
                }
                // Each step advances the inner routine and passes along whatever it yields, so
                // Unity waits exactly as PowerupUse requests. When the routine runs out, this
                // enumerator finishes too.
                if (routine.MoveNext())
                {
                    return Yield(2, routine.Current);
                }
                YieldDefault(1);
                return false;
            }
        }
    }
}
