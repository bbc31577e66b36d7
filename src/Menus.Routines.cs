/*
 * Runs the Menus screen's coroutines, each as a generator class whose GetEnumerator builds a fresh
 * Enumerator from the constructor's arguments, so every enumeration starts from the beginning.
 * Each MoveNext switches on _state: the default branch runs the first leg, Yield and YieldDefault
 * store the state to resume in, and state 1 ends the routine in most of them. They cover button
 * presses, gamepad focus movement, repeated rewarded-ad fetching, leaderboard loading, prize
 * claiming, server time sync, matchmaking and match reporting. They share the static Menus fields
 * and the Menus instance they hold; ButtonPressRoutine writes SelectedButton, and FindMatchRoutine
 * reads it to cancel a search.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Heyzap;
using UnityEngine;

public partial class Menus : MonoBehaviour
{

internal sealed partial class ButtonPressRoutine : Boo.Lang.GenericGenerator<object>
{
    /// <summary>
    /// The pressed button; its name drives the tutorial checks and the message sent, and its parent
    /// is what EXIT hides.
    /// </summary>
    internal GameObject button;

    internal Menus menus;

    public ButtonPressRoutine(GameObject TheButt, Menus self_)
    {
        button = TheButt;
        menus = self_;
    }

    /// <summary>
    /// Each call copies the button and Menus reference into a new Enumerator, so the same routine
    /// object can be started again from the first step.
    /// </summary>
    public override IEnumerator<object> GetEnumerator()
    {
        return new Menus.ButtonPressRoutine.Enumerator(button, menus);
    }

    [System.Serializable]
    internal sealed class Enumerator : Boo.Lang.GenericGeneratorEnumerator<object>, System.Collections.IEnumerator
    {
        internal int index;

        internal GameObject button;

        internal Menus menus;

        public Enumerator(GameObject TheButt, Menus self_)
        {
            button = TheButt;
            menus = self_;
        }

        /// <summary>
        /// The first call does all the work in one frame; only the EXIT path yields, once, and
        /// finishes on the following resume in case 2.
        /// </summary>
        public override bool MoveNext()
        {
            switch (_state)
            {
                case 1:
                    return false;
                // Resumed one frame after an EXIT press: the parent is hidden a second time, then
                // state 1 is stored so any further MoveNext returns false.
                case 2:
                    button.transform.parent.gameObject.SetActive(false);
                    YieldDefault(1);
                    return false;
            }

            // A press on a button hidden in the hierarchy is ignored without touching
            // SelectedButton or the tutorial.
            if (!(button.activeInHierarchy))
            {
                return false;
            }

            // This is set before the tutorial gate, so even a press the tutorial blocks still
            // updates SelectedButton, which FindMatchRoutine polls for "EXIT".
            Menus.SelectedButton = button.name;
            // While a tutorial step names one allowed button, every other button is ignored; an
            // empty TutorialAllow lets every button through.
            if (Menus.IsTutorial && button.name != Menus.TutorialAllow && Menus.TutorialAllow != string.Empty)
            {
                YieldDefault(1);
                return false;
            }

            if (button.name != "EXIT")
            {
                // Pressing the allowed button moves the tutorial on by one step, on both the
                // normal and the EXIT path.
                if (Menus.IsTutorial && button.name == Menus.TutorialAllow)
                {
                    Menus.TutorialState++;
                }

                menus.ReleasedTheButton = true;
                menus.ReleaseButton();
                // SendMessage calls every ButtonWasPressed method on the components of the Menus
                // GameObject, with the button name as the argument.
                menus.SendMessage("ButtonWasPressed", button.name);
                YieldDefault(1);
                return false;
            }

            // EXIT closes the panel that holds the button, then gives focus back to an earlier
            // button.
            button.transform.parent.gameObject.SetActive(false);
            // Walks RecentlyHighlighted from newest to oldest and highlights the first entry still
            // active and visible. For example, if the last two entries were on the panel just
            // hidden, the third-newest gets focus; if none qualify, nothing is highlighted.
            index = menus.RecentlyHighlighted.Count - 1;
            for (; index >= 0; index += -1)
            {
                if (menus.RecentlyHighlighted[index].activeInHierarchy && menus.RecentlyHighlighted[index].guiTexture.enabled)
                {
                    menus.HighlightButton(menus.RecentlyHighlighted[index]);
                    break;
                }
            }

            if (Menus.IsTutorial && button.name == Menus.TutorialAllow)
            {
                Menus.TutorialState++;
            }

            // Stores state 2 and yields the default value, so Unity resumes this routine in the
            // next frame.
            return YieldDefault(2);
        }
    }

}

/// <summary>
/// Polls the gamepad once per frame and moves menu focus to the nearest visible button in the
/// pushed direction.
/// </summary>
[System.Serializable]
internal sealed class ControllerNavigationRoutine : Boo.Lang.GenericGenerator<object>
{
    internal Menus menus;

    public ControllerNavigationRoutine(Menus self_)
    {
        menus = self_;
    }

    public override IEnumerator<object> GetEnumerator()
    {
        return new Menus.ControllerNavigationRoutine.Enumerator(menus);
    }

    [System.Serializable]
    internal sealed class Enumerator : Boo.Lang.GenericGeneratorEnumerator<object>, System.Collections.IEnumerator
    {
        /// <summary>
        /// Step direction for this frame: -1, 0 or 1 on each axis, taken from axis 0 for X and axis
        /// 1 for Y.
        /// </summary>
        internal int moveX;

        internal int moveY;

        /// <summary>
        /// Visible buttons lying past CurrentX or CurrentY in the step direction, rebuilt for each
        /// axis that moves.
        /// </summary>
        internal List<GameObject> candidates;

        internal int index;

        internal GameObject target;

        /// <summary>
        /// Best pixelInset coordinate found so far along the step axis; it starts past every button
        /// on the side the search narrows from.
        /// </summary>
        internal float targetPosition;

        /// <summary>
        /// Smallest distance on the other axis between any candidate and ChosenButton, used to keep
        /// the step inside the current row or column.
        /// </summary>
        internal float closestOffset;

        internal Menus menus;

        public Enumerator(Menus self_)
        {
            menus = self_;
        }

        public override bool MoveNext()
        {
            if (_state == 1)
            {
                return false;
            }

            // With no joystick connected, IsController is cleared and the routine ends. It must be
            // started again to resume polling.
            if (UnityEngine.Input.GetJoystickNames().Length > 0)
            {
                Menus.IsController = true;
            }
            else
            {
                Menus.IsController = false;
                return false;
            }

            // A trigger counts as released once its axis (5 for left, 4 for right) reads below
            // 0.1.
            if (!(Menus.ControllerAxis(5) >= 0.1f))
            {
                menus.TriggerLeftReleased = true;
            }

            if (!(Menus.ControllerAxis(4) >= 0.1f))
            {
                menus.TriggerRightReleased = true;
            }

            if (!Menus.IsVR)
            {
                // A step fires only when a stick axis passes 0.5 and its Shifted flag is clear.
                // The flag is set on a step and cleared below 0.4 further down, so holding the
                // stick moves focus once rather than every frame.
                if (!(Mathf.Abs(Menus.ControllerAxis(1)) <= 0.5f) && !menus.ShiftedY || !(Mathf.Abs(Menus.ControllerAxis(0)) <= 0.5f) && !menus.ShiftedX)
                {
                    moveX = 0;
                    moveY = 0;
                    // Pushing axis 1 positive gives moveY = -1, which searches for buttons with a
                    // smaller pixelInset.y.
                    if (!(Menus.ControllerAxis(1) <= 0.5f))
                    {
                        moveY = -1;
                    }
                    else if (!(Menus.ControllerAxis(1) >= -0.5f))
                    {
                        moveY = 1;
                    }

                    if (!(Menus.ControllerAxis(0) <= 0.5f))
                    {
                        moveX = 1;
                    }
                    else if (!(Menus.ControllerAxis(0) >= -0.5f))
                    {
                        moveX = -1;
                    }

                    if (moveY != 0)
                    {
                        menus.ShiftedY = true;
                    }

                    if (moveX != 0)
                    {
                        menus.ShiftedX = true;
                    }

                    // With nothing focused, CurrentX/CurrentY are pushed past every button so all
                    // visible buttons qualify. The search then starts from the screen edge the
                    // stick points away from: moving down with moveY -1 sets CurrentY to 999999
                    // and picks the topmost button.
                    if (menus.ChosenButton == null)
                    {
                        if (moveY == -1)
                        {
                            menus.CurrentY = 999999;
                        }
                        else if (moveY == 1)
                        {
                            menus.CurrentY = -999999;
                        }

                        if (moveX == -1)
                        {
                            menus.CurrentX = 999999;
                        }
                        else if (moveX == 1)
                        {
                            menus.CurrentX = -999999;
                        }
                    }

                    if (moveY == -1 || moveY == 1)
                    {
                        candidates = new List<GameObject>();
                        index = 0;
                        for (; index < menus.Buttons.Length; index++)
                        {
                            // ChosenButton is left out so a step can never reselect the focused
                            // button.
                            if (menus.Buttons[index].activeInHierarchy && menus.Buttons[index].guiTexture.enabled && menus.Buttons[index] != menus.ChosenButton)
                            {
                                if (moveY == -1 && menus.Buttons[index].guiTexture.pixelInset.y < menus.CurrentY
                                    || moveY == 1 && menus.Buttons[index].guiTexture.pixelInset.y > menus.CurrentY)
                                {
                                    candidates.Add(menus.Buttons[index]);
                                }
                            }
                        }

                        target = null;
                        if (moveY == -1)
                        {
                            targetPosition = -99999f;
                        }
                        else
                        {
                            targetPosition = 99999f;
                        }

                        // closestOffset ends as the smallest horizontal gap between a candidate
                        // and ChosenButton; with no ChosenButton it stays 99999 and is not used.
                        closestOffset = 99999f;
                        if (menus.ChosenButton != null)
                        {
                            index = 0;
                            for (; index < candidates.Count; index++)
                            {
                                if (!(Mathf.Abs(candidates[index].guiTexture.pixelInset.x - menus.ChosenButton.guiTexture.pixelInset.x) >= closestOffset))
                                {
                                    closestOffset = Mathf.Abs(candidates[index].guiTexture.pixelInset.x - menus.ChosenButton.guiTexture.pixelInset.x);
                                }
                            }
                        }

                        index = 0;
                        for (; index < candidates.Count; index++)
                        {
                            // Candidates more than 5 × Settings.Scale beyond the closest
                            // horizontal gap are skipped. For example, with gaps 0, 3 and 40 and
                            // Scale 1, the limit is 5, so only the 40 one is dropped.
                            if (menus.ChosenButton != null && Mathf.Abs(candidates[index].guiTexture.pixelInset.x - menus.ChosenButton.guiTexture.pixelInset.x) >= closestOffset + 5f * Settings.Scale)
                            {
                                continue;
                            }

                            // Keeps the candidate nearest along Y. For moveY -1 that is the
                            // largest y still below CurrentY; for moveY 1 it is the smallest y
                            // above it.
                            if (moveY == -1 && candidates[index].guiTexture.pixelInset.y > targetPosition
                                || moveY == 1 && candidates[index].guiTexture.pixelInset.y < targetPosition)
                            {
                                targetPosition = candidates[index].guiTexture.pixelInset.y;
                                target = candidates[index];
                            }
                        }

                        // If no button lies in that direction, focus does not change.
                        if (target != null)
                        {
                            menus.HighlightButton(target);
                        }
                    }

                    // Horizontal step: the same three passes as the vertical one with X and Y
                    // swapped, filtering by row gap instead of column gap.
                    if (moveX == -1 || moveX == 1)
                    {
                        candidates = new List<GameObject>();
                        index = 0;
                        for (; index < menus.Buttons.Length; index++)
                        {
                            if (menus.Buttons[index].activeInHierarchy && menus.Buttons[index].guiTexture.enabled && menus.Buttons[index] != menus.ChosenButton)
                            {
                                if (moveX == -1 && menus.Buttons[index].guiTexture.pixelInset.x < menus.CurrentX
                                    || moveX == 1 && menus.Buttons[index].guiTexture.pixelInset.x > menus.CurrentX)
                                {
                                    candidates.Add(menus.Buttons[index]);
                                }
                            }
                        }

                        target = null;
                        if (moveX == -1)
                        {
                            targetPosition = -99999f;
                        }
                        else
                        {
                            targetPosition = 99999f;
                        }

                        closestOffset = 99999f;
                        if (menus.ChosenButton != null)
                        {
                            index = 0;
                            for (; index < candidates.Count; index++)
                            {
                                if (!(Mathf.Abs(candidates[index].guiTexture.pixelInset.y - menus.ChosenButton.guiTexture.pixelInset.y) >= closestOffset))
                                {
                                    closestOffset = Mathf.Abs(candidates[index].guiTexture.pixelInset.y - menus.ChosenButton.guiTexture.pixelInset.y);
                                }
                            }
                        }

                        index = 0;
                        for (; index < candidates.Count; index++)
                        {
                            if (menus.ChosenButton != null && Mathf.Abs(candidates[index].guiTexture.pixelInset.y - menus.ChosenButton.guiTexture.pixelInset.y) >= closestOffset + 5f * Settings.Scale)
                            {
                                continue;
                            }

                            if (moveX == -1 && candidates[index].guiTexture.pixelInset.x > targetPosition
                                || moveX == 1 && candidates[index].guiTexture.pixelInset.x < targetPosition)
                            {
                                targetPosition = candidates[index].guiTexture.pixelInset.x;
                                target = candidates[index];
                            }
                        }

                        if (target != null)
                        {
                            menus.HighlightButton(target);
                        }

                        // After a horizontal step, HighlightButton is called once more with
                        // ControllerHighestButton()'s result, so that call is the last highlight
                        // made this frame.
                        menus.HighlightButton(menus.ControllerHighestButton());
                    }
                }

                // Clearing uses 0.4 while firing uses 0.5; the gap keeps a stick resting near 0.5
                // from firing again and again.
                if (menus.ShiftedY && !(Mathf.Abs(Menus.ControllerAxis(1)) >= 0.4f))
                {
                    menus.ShiftedY = false;
                }

                if (menus.ShiftedX && !(Mathf.Abs(Menus.ControllerAxis(0)) >= 0.4f))
                {
                    menus.ShiftedX = false;
                }
            }

            // Stores state 2 and yields, so polling repeats in the next frame for as long as a
            // joystick stays connected.
            return YieldDefault(2);
        }
    }

}

[System.Serializable]
internal sealed partial class hr : Boo.Lang.GenericGenerator<object>
{
    internal Menus menus;

    public hr(Menus self_)
    {
        menus = self_;
    }

    /// <summary>
    /// Hands the same Menus reference to a new hs each time.
    /// </summary>
    public override IEnumerator<object> GetEnumerator()
    {
        return new Menus.hr.hs(menus);
    }

    [System.Serializable]
    internal sealed partial class hs : Boo.Lang.GenericGeneratorEnumerator<object>, System.Collections.IEnumerator
    {
        internal Material arc;

        internal Texture2D ard;

        internal Texture2D are;

        internal int arf;

        internal UnityScript.Lang.Array arg;

        internal int arh;

        internal int ari;

        internal int arj;

        internal int ark;

        internal GUIText[] arl;

        internal Vector3[] arm;

        internal Vector2[] arn;

        internal bool[] aro;

        internal bool[] arp;

        internal Transform[] arq;

        internal int arr;

        internal int ars;

        internal Material[] art;

        internal int aru;

        internal Menus menus;

        public hs(Menus self_)
        {
            menus = self_;
        }

        public override bool MoveNext()
        {
            // It has no steps.
            return false;
        }
    }

}

/// <summary>
/// Starts InitializeMenuAds and then, if the game has rewarded videos, keeps one incentivized ad
/// loaded.
/// </summary>
[System.Serializable]
internal sealed class InitializeVideoAdsRoutine : Boo.Lang.GenericGenerator<WaitForSeconds>
{
    internal Menus menus;

    public InitializeVideoAdsRoutine(Menus self_)
    {
        menus = self_;
    }

    public override IEnumerator<WaitForSeconds> GetEnumerator()
    {
        return new Menus.InitializeVideoAdsRoutine.Enumerator(menus);
    }

    [System.Serializable]
    internal sealed class Enumerator : Boo.Lang.GenericGeneratorEnumerator<WaitForSeconds>, System.Collections.IEnumerator
    {
        internal Menus menus;

        public Enumerator(Menus self_)
        {
            menus = self_;
        }

        /// <summary>
        /// Yields WaitForSeconds values, so Unity sleeps the routine between steps:
        /// VideoAdCacheDelay before the first fetch, then 40 seconds between checks.
        /// </summary>
        public override bool MoveNext()
        {
            switch (_state)
            {
                case 1:
                    return false;
                // First fetch, made after the startup delay.
                case 2:
                    HZIncentivizedAd.Fetch();
                    return Yield(3, new WaitForSeconds(40));
                // Every 40 seconds it fetches again only when no ad is available. State 3 always
                // returns to state 3, so this runs for as long as the coroutine is alive.
                case 3:
                    if (!HZIncentivizedAd.IsAvailable())
                    {
                        HZIncentivizedAd.Fetch();
                    }

                    return Yield(3, new WaitForSeconds(40));
            }

            // InitializeMenuAds runs as its own coroutine and does not wait for this one.
            menus.StartCoroutine_Auto(menus.InitializeMenuAds());
            if (!menus.HasRewardedVideos)
            {
                YieldDefault(1);
                return false;
            }

            return Yield(2, new WaitForSeconds(menus.VideoAdCacheDelay));
        }
    }

}

/// <summary>
/// Clears the board display, shows a loading message, waits 0.65 seconds, then requests scores for
/// the current board.
/// </summary>
[System.Serializable]
internal sealed class LeaderboardsCallRoutine : Boo.Lang.GenericGenerator<WaitForSeconds>
{
    internal Menus menus;

    public LeaderboardsCallRoutine(Menus self_)
    {
        menus = self_;
    }

    public override IEnumerator<WaitForSeconds> GetEnumerator()
    {
        return new Menus.LeaderboardsCallRoutine.Enumerator(menus);
    }

    [System.Serializable]
    internal sealed class Enumerator : Boo.Lang.GenericGeneratorEnumerator<WaitForSeconds>, System.Collections.IEnumerator
    {
        internal Menus menus;

        public Enumerator(Menus self_)
        {
            menus = self_;
        }

        public override bool MoveNext()
        {
            switch (_state)
            {
                case 1:
                    return false;
                case 2:
                    // The board is passed one-based: with CurrentBoard 0, GetScores receives 1.
                    // The results arrive through the LeaderboardsGotScores or
                    // LeaderboardsScoresFailed callback, not here.
                    menus.GetScores(Menus.CurrentBoard + 1, menus.LeaderboardsGotScores, menus.LeaderboardsScoresFailed);
                    YieldDefault(1);
                    return false;
            }

            menus.BoardsError.gameObject.SetActive(false);
            // The title comes from App.Leaderboards at the zero-based CurrentBoard, the same index
            // GetScores receives plus one.
            menus.BoardsTitle.text = (App.Leaderboards[Menus.CurrentBoard].Name).ToUpper();
            menus.Loading(Loc.L("Getting Scores"));
            menus.BoardsLeftNum.text = string.Empty;
            menus.BoardsLeftName.text = string.Empty;
            menus.BoardsLeftScore.text = string.Empty;
            menus.BoardsRightNum.text = string.Empty;
            menus.BoardsRightName.text = string.Empty;
            menus.BoardsRightScore.text = string.Empty;
            // The six score columns are emptied first, so rows from the previous board are not
            // shown while loading.
            return Yield(2, new WaitForSeconds(0.65f));
        }
    }

}

/// <summary>
/// Claims the prize when its timer has run out: locally with a fixed reply on the first claim, and
/// through a server script on later claims.
/// </summary>
[System.Serializable]
internal sealed class ClaimPrizeRoutine : Boo.Lang.GenericGenerator<WaitForSeconds>
{
    internal Menus menus;

    public ClaimPrizeRoutine(Menus self_)
    {
        menus = self_;
    }

    public override IEnumerator<WaitForSeconds> GetEnumerator()
    {
        return new Menus.ClaimPrizeRoutine.Enumerator(menus);
    }

    [System.Serializable]
    internal sealed class Enumerator : Boo.Lang.GenericGeneratorEnumerator<WaitForSeconds>, System.Collections.IEnumerator
    {
        internal string deviceId;

        internal int verificationCode;

        internal Menus menus;

        public Enumerator(Menus self_)
        {
            menus = self_;
        }

        /// <summary>
        /// Does nothing while TimeUntilNextPrize is still above zero.
        /// </summary>
        public override bool MoveNext()
        {
            switch (_state)
            {
                case 1:
                    return false;
                case 2:
                    // First claim: after the 1.5 s wait, DataLoaded receives the single-field
                    // reply {"1"} directly instead of a server response, and the tutorial moves on
                    // a step.
                    menus.DataLoaded(new string[] { "1" });
                    Menus.TutorialState++;
                    return false;
            }

            if (!(Menus.TimeUntilNextPrize <= 0))
            {
                return false;
            }

            menus.LoadingDark(Loc.L("Connecting to store"));
            // ClaimedPrizeBefore decides the path. It is saved as true on the first claim, so
            // every later call takes the server path.
            if (Saver.GetBoolean("ClaimedPrizeBefore"))
            {
                Menus.FirstPrize = false;
                deviceId = Settings.DeviceID;
                deviceId = WWW.EscapeURL(deviceId);
                // The code is built from the length of the escaped ID alone. For example, a
                // 10-character ID gives (12)(15)(11) = 1980.
                verificationCode = (deviceId.Length + 2) * (deviceId.Length + 5) * (deviceId.Length + 1);
                // The request runs in its own coroutine, and its outcome goes to DataLoaded or
                // RequestFailed. This routine ends right after starting it.
                menus.StartCoroutine_Auto(menus.CallScript(App.SystemName + "/claiming.php?tag=" + deviceId + "&vcode=" + verificationCode, menus.DataLoaded, menus.RequestFailed));
                YieldDefault(1);
                return false;
            }

            // FirstPrize tells later code which path was taken; it is set true here and false on
            // the server path.
            Menus.FirstPrize = true;
            Saver.Set("ClaimedPrizeBefore", true);
            return Yield(2, new WaitForSeconds(1.5f));
        }
    }

}

/// <summary>
/// Keeps a server clock in step, asking the server only after enough locally counted time has
/// passed.
/// </summary>
[System.Serializable]
internal sealed class SyncTimeRoutine : Boo.Lang.GenericGenerator<WWW>
{
    /// <summary>
    /// True when called on pause: the routine then only records the pause time.
    /// </summary>
    internal bool paused;

    internal Menus menus;

    public SyncTimeRoutine(bool Paused, Menus self_)
    {
        paused = Paused;
        menus = self_;
    }

    public override IEnumerator<WWW> GetEnumerator()
    {
        return new Menus.SyncTimeRoutine.Enumerator(paused, menus);
    }

    [System.Serializable]
    internal sealed class Enumerator : Boo.Lang.GenericGeneratorEnumerator<WWW>, System.Collections.IEnumerator
    {
        internal WWW request;

        internal string[] parts;

        internal int serverTime;

        internal bool paused;

        internal Menus menus;

        public Enumerator(bool Paused, Menus self_)
        {
            paused = Paused;
            menus = self_;
        }

        /// <summary>
        /// Yields the WWW request itself, so Unity resumes in case 2 once the response is done.
        /// </summary>
        public override bool MoveNext()
        {
            switch (_state)
            {
                case 1:
                    return false;
                case 2:
                    // A valid reply is exactly two fields split on ':', the first "1" and the
                    // second an integer. For example, "1:1700" stores 1700; any other shape, or a
                    // request error, clears ServerTimeSynced.
                    if (string.IsNullOrEmpty(request.error))
                    {
                        parts = Regex.Split(request.text, ":");
                        serverTime = 0;
                        if (parts.Length == 2 && parts[0] == "1" && int.TryParse(parts[1], out serverTime))
                        {
                            menus.StoreServerTime(serverTime);
                        }
                        else
                        {
                            Menus.ServerTimeSynced = false;
                        }
                    }
                    else
                    {
                        Menus.ServerTimeSynced = false;
                    }

                    YieldDefault(1);
                    return false;
            }

            if (!Menus.SyncServerTime)
            {
                return false;
            }

            // On pause only LastPauseTime is stamped; the time spent paused is added when the
            // routine next runs unpaused.
            if (paused)
            {
                menus.LastPauseTime = DateTime.Now;
                YieldDefault(1);
                return false;
            }

            // DefaultDate means no pause has been recorded. Otherwise the paused span, never
            // negative because of the clamp, is added to SupplementalServerSeconds.
            if (menus.LastPauseTime != Menus.DefaultDate)
            {
                menus.SupplementalServerSeconds = (int)(menus.SupplementalServerSeconds + Mathf.Clamp((float)DateTime.Now.Subtract(menus.LastPauseTime).TotalSeconds, 0f, float.PositiveInfinity));
            }

            // No request while the counted seconds lie in [0, 60). For example, 20 s already
            // counted plus a 30 s pause gives 50, so nothing is sent; a negative count also
            // triggers a request.
            if (menus.SupplementalServerSeconds < 60 && menus.SupplementalServerSeconds >= 0)
            {
                YieldDefault(1);
                return false;
            }

            // The device ID is added to the query string as it is, without escaping.
            request = new WWW("http://gamestudio.example/System/" + App.SystemName + "/firstScript.php?" + Settings.DeviceID);
            return Yield(2, request);
        }
    }

}

/// <summary>
/// Asks the matchmaking server for an opponent while a loading screen is shown, then starts the
/// match or shows a failure popup.
/// </summary>
[System.Serializable]
internal sealed class FindMatchRoutine : Boo.Lang.GenericGenerator<object>
{
    internal int mode;

    internal Menus menus;

    public FindMatchRoutine(int Mode, Menus self_)
    {
        mode = Mode;
        menus = self_;
    }

    public override IEnumerator<object> GetEnumerator()
    {
        return new Menus.FindMatchRoutine.Enumerator(mode, menus);
    }

    [System.Serializable]
    internal sealed class Enumerator : Boo.Lang.GenericGeneratorEnumerator<object>, System.Collections.IEnumerator
    {
        internal WWWForm form;

        internal WWW request;

        /// <summary>
        /// Random 0.5–5 s floor, so the loading screen stays up at least that long even when the
        /// server answers at once.
        /// </summary>
        internal float minimumWait;

        internal bool cancelled;

        internal float elapsed;

        internal int mode;

        internal Menus menus;

        public Enumerator(int Mode, Menus self_)
        {
            mode = Mode;
            menus = self_;
        }

        /// <summary>
        /// State 2 re-enters the polling check each frame; the default branch runs once to set up
        /// and send the request.
        /// </summary>
        public override bool MoveNext()
        {
            switch (_state)
            {
                case 1:
                    return false;
                case 2:
                    break;
                default:
                    // Resets rematch and friend-match state and generates a new random value
                    // before the request, so a stale rematch cannot be carried into a random
                    // match.
                    Menus.NextMode = mode;
                    Menus.IsFriendMatch = false;
                    Menus.RematchData.Clear();
                    Menus.GenerateRandom();
                    menus.LoadingExit(Loc.L("Finding match"));
                    form = new WWWForm();
                    form.AddField("SystemName", App.MultiplayerName);
                    form.AddField("DeviceID", Settings.DeviceID);
                    form.AddField("GameMode", Menus.NextMode.ToString());
                    form.AddField("OpponentDatabaseID", "0");
                    form.AddField("Advantage", Menus.Advantage);
                    form.AddField("Level", menus.Level().ToString());
                    form.AddField("Wins", Saver.GetInt("totalWins"));
                    form.AddField("Losses", Saver.GetInt("totalLosses"));
                    request = new WWW("http://gamestudio.example/System/" + App.SystemName + "/GameRetrieve.php", form);
                    minimumWait = UnityEngine.Random.Range(0.5f, 5f);
                    cancelled = false;
                    elapsed = 0f;
                    break;
            }

            // Keeps waiting while the request is pending and under 20 s have passed, or while the
            // random floor is not yet reached. For example, a reply at 1 s with a floor of 3 s is
            // acted on at about 3 s.
            if (!request.isDone && elapsed < 20f || elapsed < minimumWait)
            {
                // Pressing EXIT during the search sets elapsed to 999, so the next frame's check
                // fails and the loop ends without a popup.
                if (Menus.SelectedButton == "EXIT")
                {
                    cancelled = true;
                    elapsed = 999f;
                }

                elapsed += Time.deltaTime;
                return YieldDefault(2);
            }

            menus.Hid("Loading");
            // A match starts only from a completed, error-free, non-empty reply that was not
            // cancelled. A timeout or error shows the popup, and a cancel shows nothing.
            if (request.isDone && string.IsNullOrEmpty(request.error) && !cancelled && request.text != string.Empty)
            {
                menus.StartMatch(request.text);
            }
            else if (!cancelled)
            {
                if (!string.IsNullOrEmpty(request.error))
                {
                    Debug.Log(request.error);
                }

                menus.Popup(Loc.L("MatchmakingFailed"), Loc.L("TryLater"));
            }

            // The request is disposed on every exit path, including timeouts where it is still
            // pending.
            request.Dispose();
            YieldDefault(1);
            return false;
        }
    }

}

/// <summary>
/// Sends the finished match to the server when enough actions were recorded; the response is not
/// read.
/// </summary>
[System.Serializable]
internal sealed class ReportMatchRoutine : Boo.Lang.GenericGenerator<WWW>
{
    internal Menus menus;

    public ReportMatchRoutine(Menus self_)
    {
        menus = self_;
    }

    public override IEnumerator<WWW> GetEnumerator()
    {
        return new Menus.ReportMatchRoutine.Enumerator(menus);
    }

    [System.Serializable]
    internal sealed class Enumerator : Boo.Lang.GenericGeneratorEnumerator<WWW>, System.Collections.IEnumerator
    {
        internal WWWForm form;

        internal WWW request;

        internal Menus menus;

        public Enumerator(Menus self_)
        {
            menus = self_;
        }

        public override bool MoveNext()
        {
            switch (_state)
            {
                case 1:
                    return false;
                case 2:
                    YieldDefault(1);
                    return false;
            }

            // Matches whose MatchAction string is no longer than Menus.Menu.MinActionForReporting
            // are not reported.
            if (Menus.MatchAction.Length > Menus.Menu.MinActionForReporting)
            {
                // SendMessage runs MatchPrefixGenerate before this continues, so MatchPrefix is
                // filled in before it is added to the form.
                menus.SendMessage("MatchPrefixGenerate");
                form = new WWWForm();
                form.AddField("SystemName", App.MultiplayerName);
                form.AddField("DeviceID", Settings.DeviceID);
                form.AddField("Advantage", Menus.Advantage);
                form.AddField("Level", menus.Level().ToString());
                // The absolute value of GameMode is sent, so a negative mode is reported as its
                // positive counterpart.
                form.AddField("GameMode", Mathf.Abs(Menus.GameMode).ToString());
                form.AddField("PlayerName", WWW.EscapeURL(Menus.PlayerName));
                form.AddField("RandomSeed", Menus.RandomSeed.ToString());
                form.AddField("MatchPrefix", Menus.MatchPrefix);
                form.AddField("MatchAction", Menus.MatchAction);
                request = new WWW("http://gamestudio.example/System/" + App.SystemName + "/GameReport.php", form);
                // Waits for the upload to finish; case 2 then ends the routine without checking
                // the result.
                return Yield(2, request);
            }

            YieldDefault(1);
            return false;
        }
    }

}

[System.Serializable]
internal sealed partial class RematchRequestRoutine : Boo.Lang.GenericGenerator<object>
{
    internal Menus menus;

    public RematchRequestRoutine(Menus self_)
    {
        menus = self_;
    }

    /// <summary>
    /// Copies only the Menus reference; the Enumerator's request and timing fields start empty on
    /// each run.
    /// </summary>
    public override IEnumerator<object> GetEnumerator()
    {
        return new Menus.RematchRequestRoutine.Enumerator(menus);
    }

    [System.Serializable]
    internal sealed partial class Enumerator : Boo.Lang.GenericGeneratorEnumerator<object>, System.Collections.IEnumerator
    {
        internal WWWForm form;

        internal WWW request;

        internal float elapsed;

        internal float answerDelay;

        internal float denyTimeout;

        internal float denyRoll;

        internal string opponentData;

        internal Menus menus;

        public Enumerator(Menus self_)
        {
            menus = self_;
        }
    }

}

}
