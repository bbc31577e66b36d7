/*
 * Links, sharing, ads, leaderboards and achievements for the menu object, with behaviour chosen
 * per Android storefront (Google, Amazon or other). Ad timing rests on two saved timestamps:
 * LastBoost, set whenever an ad or rewarded video is shown, and LastPauseBoost, set once ad
 * start-up finishes; RunAd and ResumeAd measure cooldowns against them. Scores and achievement
 * progress are saved locally through Saver first, then posted to the game's own score server and
 * to Google Play Games or Amazon GameCircle when signed in. The in-game leaderboard panel fetches
 * its board through a named coroutine and fills two text columns from the reply.
 */
using System.Collections; using Boo.Lang.Runtime;using UnityScript.Lang; using System;
using UnityEngine;
using UnityEngine.UI;
public partial class Menus : MonoBehaviour{
	/// <summary>
	/// Only acts under the old UI, where NewUI is null, and only on names starting with "MORE".
	/// Names shorter than four characters make Substring throw, so callers must pass at least four.
	/// </summary>
	public virtual  void MoreWasPressed (string Name ){
		if (NewUI != null){
			return;
		}
		else{
			if (Name.Substring(0, 4) == "MORE"){
				MoreLink (Name);
			}
		}
	}
	public static string GenerateiOSLink (string ID){
		// The campaign value after ct= is App.PushName followed by the same ID, so each linked app
		// gets its own tag.
		return "http://itunes.apple.com/app/id"+ID+"?at=YOUR_AFFILIATE_TOKEN&ct="+App.PushName + ID;
	}
	public static string GenerateGoogleLink (string ID){
		return "http://play.google.com/store/apps/details?id="+ID;
	}
	public static string GenerateAmazonLink (string ID){
		return "amzn://apps/android?p="+ID+"&tag=YOUR_ASSOCIATE_TAG";
	}
	public static string GenerateAllLinks (){
		// Outside the Amazon storefront, every store is listed, and the Windows Store line is
		// added only when its ID is non-empty. On Amazon only the Amazon line is returned, still
		// with its leading newline.
		if (AndroidStorefront () != AndroidStorefronts.Amazon){
			return "iOS: https://itunes.apple.com/app/id" + App.AppleID + "\n" +
				"Google Play: " + GenerateGoogleLink (App.BundleID) +
					(App.WindowsStoreBundleID != "" ? "\n" + "Windows Store: http://apps.microsoft.com/windows/app/" + App.WindowsStoreBundleID : "") + 
					"\nAmazon: "+ "http://www.amazon.com/gp/mas/dl/android?p=" + App.BundleID + "&tag=YOUR_ASSOCIATE_TAG";
		}
		else{
			return "\nAmazon: http://www.amazon.com/gp/mas/dl/android?p=" + App.BundleID + "&tag=YOUR_ASSOCIATE_TAG";
		}
	}
	/// <summary>
	/// Android only: asks the PackageManager through JNI for the package's launch intent. Any
	/// exception leaves launchIntent null, so the method reports not installed rather than failing.
	/// </summary>
	public virtual  bool IsAppInstalled (string bundleID ){
		AndroidJavaClass up = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject ca = up.GetStatic<AndroidJavaObject>("currentActivity");
		AndroidJavaObject packageManager = ca.Call<AndroidJavaObject>("getPackageManager");
		AndroidJavaObject launchIntent = null;
		try{
			launchIntent = packageManager.Call<AndroidJavaObject>("getLaunchIntentForPackage",  new object[]{bundleID});
		}
		catch(Exception e ){
		}
		return launchIntent != null;
	}

	public static void SendText (string Message ){
		Application.OpenURL("sms:?body=" + Message);
	}
	public static void SendEmail (string Subject, string Body){
		SendEmail(Subject, Body, "", false);
	}
	public static void SendEmail (string Subject, string Body, bool IncludeDownloadLinks){
		SendEmail(Subject, Body, "",IncludeDownloadLinks);
	}
	/// <summary>
	/// Subject and body are URL-escaped separately. The download links are escaped on their own
	/// before being appended to the already escaped body, so they are not escaped twice. A
	/// non-empty PicPath sends nothing and only logs an error, because mailto cannot carry an
	/// attachment.
	/// </summary>
	public static void SendEmail (string Subject, string Body, string PicPath, bool IncludeDownloadLinks){
		string EscapedSubject = NEscapeURL(Subject);
		string EscapedBody = NEscapeURL(Body);
		if (IncludeDownloadLinks){
			Body += "\n\n" + GenerateAllLinks();
			EscapedBody += NEscapeURL("\n\n" + GenerateAllLinks());
		}
		if (PicPath == ""){
			Application.OpenURL("mailto:" + "" + "?subject=" + EscapedSubject + "&body=" + EscapedBody);
		}
		else{
			Debug.LogError("Can't send email with attachment on Android");
		}
	}
	public static void SavePic(string PicPath) {
		TorrotorSDKSavePic(PicPath);
	}
	/// <summary>
	/// ShareCompleted is sent as soon as the browser is opened, not after the user actually posts.
	/// DontRequireReceiver means a missing handler raises no error.
	/// </summary>
	public virtual  void ShareFacebook (string Link ){
		Application.OpenURL("https://www.facebook.com/sharer/sharer.php?u="+WWW.EscapeURL(Link));
		SendMessage("ShareCompleted", SendMessageOptions.DontRequireReceiver);
	}
	public virtual  void ShareTwitter (string Link ){
		Application.OpenURL("http://twitter.com/intent/tweet?text="+NEscapeURL(Link));
		SendMessage("ShareCompleted", SendMessageOptions.DontRequireReceiver);
	}
	/// <summary>
	/// Starts the ad SDK and registers both display listeners before waiting. Chartboost must be
	/// ready before a location can be prefetched, so the loop checks once per frame, then waits one
	/// more frame. The FirstAdEver key is read here before FirstAd changes it, so a first launch
	/// prefetches "Startup".
	/// </summary>
	public static IEnumerator InitializeAds (){
		Heyzap.HeyzapAds.Start("YOUR_HEYZAP_PUBLISHER_ID", Heyzap.HeyzapAds.FLAG_NO_OPTIONS);
		if (Debug.isDebugBuild){
			Heyzap.HeyzapAds.ShowMediationTestSuite();
		}
		Heyzap.HZIncentivizedAd.SetDisplayListener(new Heyzap.HZIncentivizedAd.AdDisplayListener(HedIcentivizedDisplayDelegate));
		Heyzap.HZInterstitialAd.SetDisplayListener(new Heyzap.HZInterstitialAd.AdDisplayListener(HedInterstitialDisplayDelegate));
		while(!Heyzap.HeyzapAds.IsNetworkInitialized("chartboost")){
			yield return null;
		}
		yield return null;
		if(PlayerPrefs.GetString("FirstAdEver") == ""){
			Heyzap.HZInterstitialAd.ChartboostFetchForLocation("Startup");
		} else {
			Heyzap.HZInterstitialAd.ChartboostFetchForLocation("Home Screen");
		}
		// LastPauseBoost is written only here, so ResumeAd's 120-second gap is measured from when
		// ads finished starting.
		Saver.Set("LastPauseBoost", System.DateTime.Now.ToString());
	}
	/// <summary>
	/// Fades volume from its current level to zero. Each frame adds deltaTime*2 to T, so the fade
	/// lasts about half a second: at 60 fps T climbs by about 0.033 per frame and reaches 1 after
	/// about 30 frames.
	/// </summary>
	public virtual  IEnumerator MuteAudioForAd (){
		if (!(AudioListener)gameObject.GetComponent(typeof(AudioListener))){
			yield break;
		}
		// While an unmute is still fading in, the current volume is a partial value. Keeping the
		// earlier TargetVolume stops that partial level from becoming the level to restore.
		if (!CurrentlyUnmuting){
			TargetVolume = AudioListener.volume;
		}
		float T = 0;
		while (T < 1){
			AudioListener.volume = Mathf.Lerp(TargetVolume, 0, T);
			yield return null;
			T += (Time.deltaTime*2);
		}
		AudioListener.volume = 0;
	}
	/// <summary>
	/// Fades from zero back to the TargetVolume saved by MuteAudioForAd, at the same half-second
	/// rate. A TargetVolume of -1 means there is no saved level, so nothing is restored.
	/// </summary>
	public virtual  IEnumerator UnMuteAudioForAd (){
		if (!(AudioListener)gameObject.GetComponent(typeof(AudioListener))){
			yield break;
		}
		CurrentlyUnmuting = true;
		if (TargetVolume == -1){
			yield break;
		}
		float T = 0;
		while (T < 1){
			AudioListener.volume = Mathf.Lerp(0, TargetVolume, T);
			yield return null;
			T += (Time.deltaTime*2);
		}
		AudioListener.volume = TargetVolume;
		CurrentlyUnmuting = false;
	}
	/// <summary>
	/// InitializeMenuAds runs alongside this as its own coroutine. When rewarded videos are on, the
	/// first fetch waits VideoAdCacheDelay seconds. After that a new video is fetched every 40
	/// seconds whenever none is cached, for as long as the coroutine runs.
	/// </summary>
	public virtual  IEnumerator InitializeVideoAds (){
		StartCoroutine (InitializeMenuAds ());
		if (HasRewardedVideos){
			yield return new WaitForSeconds(VideoAdCacheDelay);
			Heyzap.HZIncentivizedAd.Fetch();
			while (true){
				yield return new WaitForSeconds(40);
				if(!Heyzap.HZIncentivizedAd.IsAvailable()){
					Heyzap.HZIncentivizedAd.Fetch();
				}
			}
		}
	}
	public virtual  IEnumerator InitializeMenuAds (){
		yield return new WaitForSeconds(30);
		Heyzap.HZInterstitialAd.ChartboostFetchForLocation("Pause");
	}
	public virtual  bool CachedVideo (){
		return Heyzap.HZIncentivizedAd.IsAvailable();
	}
	/// <summary>
	/// LastBoost is stamped before the video shows, so RunAd's 300-second cooldown also keeps
	/// interstitials away for five minutes after a rewarded video. The next video is fetched 20
	/// seconds after showing this one.
	/// </summary>
	public virtual  IEnumerator RunVideo (){
		if(Heyzap.HZIncentivizedAd.IsAvailable()){
			Saver.Set("LastBoost", System.DateTime.Now.ToString());
			Heyzap.HZIncentivizedAd.Show();
			yield return new WaitForSeconds(20);
			Heyzap.HZIncentivizedAd.Fetch();
		}
	}
	/// <summary>
	/// On the very first call the FirstAdEver key is empty. It is set to "No", so this and any
	/// later InitializeAds run use "Home Screen" from then on.
	/// </summary>
	public virtual  void FirstAd (){
		if(PlayerPrefs.GetString("FirstAdEver") == ""){
			PlayerPrefs.SetString("FirstAdEver", "No");
			RunAd("Startup");
		}
		else{
			RunAd("Home Screen");
		}
	}
	/// <summary>
	/// Pause ads are skipped while AdHold is active, and until more than 120 seconds have passed
	/// since LastPauseBoost. Debug builds skip the time check.
	/// </summary>
	public virtual  void ResumeAd (){
		if (!HoldAds){
			if ((System.DateTime.Now - Saver.GetDate("LastPauseBoost")).TotalSeconds > 120 || Debug.isDebugBuild){
				RunAd("Pause");
			}
		}
	}
	public virtual  void MenuReturnAd (){
		RunAd("");
	}
	/// <summary>
	/// Players who bought anything never see ads. Whether ads are on is decided once, from
	/// AdsEnabledFree or AdsEnabledPro, and saved with DeterminedAdSetting. A later change to
	/// Settings.IsPro does not change that choice.
	/// </summary>
	public virtual  void RunAd (string Location ){
		MadePurchase = Saver.GetBoolean("MadePurchase");
		if (MadePurchase){
			return;
		}
		if (!Saver.GetBoolean("DeterminedAdSetting")){
			if (!Settings.IsPro){
				Saver.Set("AdsEnabled", AdsEnabledFree);
			}
			else{
				Saver.Set("AdsEnabled", AdsEnabledPro);
			}
			Saver.Set("DeterminedAdSetting", true);
		}
		if (Saver.GetBoolean("AdsEnabled")){
			bool ShowSomething = true;
			// There is a 300-second cooldown since the last ad or video, which debug builds skip.
			// For example, with LastBoost at 12:00:00 a call at 12:04:00 shows nothing and one at
			// 12:05:01 may show.
			if ((System.DateTime.Now - Saver.GetDate("LastBoost")).TotalSeconds > 300 || Debug.isDebugBuild){
				// The three named locations go through Chartboost and show nothing until that
				// network is ready. Any other location, such as the empty string from
				// MenuReturnAd, shows a plain interstitial.
				if (Location == "Startup" || Location == "Home Screen" || Location == "Pause"){
					if(Heyzap.HeyzapAds.IsNetworkInitialized("chartboost")){
						if(Location != "Pause"){
							Heyzap.HZInterstitialAd.ChartboostShowForLocation(Location);
						}else{
							if(typeof(Heyzap.HZInterstitialAd) != typeof(object)){
								Heyzap.HZInterstitialAd.ChartboostShowForLocation(Location);
							}else{
								ShowSomething = false;
							}
						}
					}else{
						ShowSomething = false;
					}
				}else{
					Heyzap.HZInterstitialAd.Show();
				}
				// LastBoost is only moved when an ad was requested, so a skipped Chartboost
				// location does not restart the cooldown.
				if (ShowSomething == true){
					Saver.Set("LastBoost", System.DateTime.Now.ToString());
				}
			}
		}
	}
	/// <summary>
	/// Called before opening a platform leaderboard or achievement overlay. For the next 8 seconds
	/// ResumeAd shows nothing.
	/// </summary>
	public virtual  IEnumerator AdHold (){
		HoldAds = true;
		yield return new WaitForSeconds(8);
		HoldAds = false;
	}
	/// <summary>
	/// The GUIText fields are bound only for the old UI and only when a Leaderboards parent exists.
	/// Each leaderboard's saved score is loaded under its ID, and its name is replaced with the
	/// localized text.
	/// </summary>
	public virtual  void InitializeLeaderboards (){
		GameName = App.SystemName;
		if (NewUI == null && MenuParentExists("Leaderboards")){
			BoardsLeftNum = Get("LeaderboardsLeftNum").guiText;
			BoardsLeftName = Get("LeaderboardsLeftName").guiText;
			BoardsLeftScore = Get("LeaderboardsLeftScore").guiText;
			BoardsRightNum = Get("LeaderboardsRightNum").guiText;
			BoardsRightName = Get("LeaderboardsRightName").guiText;
			BoardsRightScore = Get("LeaderboardsRightScore").guiText;
			BoardsTitle = Get("LeaderboardsTitle").guiText;
			BoardsError = Get("LeaderboardsError").guiText;
		}
		foreach(LeaderboardClass TheLeaderboard in App.Leaderboards){
			TheLeaderboard.Score = Saver.GetInt(TheLeaderboard.ID);
			TheLeaderboard.Name = Loc.L(TheLeaderboard.Name);
		}
		if (AndroidStorefront () == AndroidStorefronts.Google){
			MenuParentExists("GoogleGameServices");
		}
	}
	/// <summary>
	/// On Amazon, or on Google with at least one board that has a GameServicesID, a signed-in
	/// player gets the platform's own overlay. Otherwise the in-game panel is used, but only with
	/// the score server on and the old UI; in any other case a sign-in popup is shown.
	/// </summary>
	public virtual  void ShowLeaderboards (){
		if(Unity.Lang.Utils.isC4Mod()){
			return;
		}
		string LeaderboardsType = null;
		if (AndroidStorefront() == AndroidStorefronts.Amazon){
			LeaderboardsType = "GameCircle";
			if (GameCenterAuthenticated()){
				StartCoroutine(AdHold());
				AGSLeaderboardsClient.ShowLeaderboardsOverlay();
				return;
			}
		}
		else if (AndroidStorefront() == AndroidStorefronts.Google){
			LeaderboardsType = "Game Services";
			if (GameCenterAuthenticated()){
				for (int i = 0; i < App.Leaderboards.Length;i ++){
					if (App.Leaderboards[i].GameServicesID != ""){
						StartCoroutine(AdHold());
						Social.ShowLeaderboardUI();
						return;
					}
				}
			}
		}
		if (!UseEvbebexLeaderboards || NewUI != null){
			Menu.Popup(LeaderboardsType + " Required", "You must be logged in to " + LeaderboardsType + " in order to view leaderboards");
			return;
		}
		else{
			Sho("Leaderboards");
			if (IsVR){
				Menu.Get("LeaderboardsMiddle2").guiTexture.enabled = false;
			}
			LeaderboardsSetup ();
		}
	}
	/// <summary>
	/// The coroutine is started by name so that StopCoroutine by name can cancel a request still
	/// running. Flipping boards quickly therefore leaves only the latest request active.
	/// </summary>
	public virtual  void LeaderboardsSetup (){
		StopCoroutine("LeaderboardsCall");
		StartCoroutine("LeaderboardsCall");
	}
	public virtual  IEnumerator LeaderboardsCall (){
		// Server categories start at 1, so board index 0 is sent as cat=1, matching the i + 1 used
		// when posting scores.
		yield return StartCoroutine(Menu.CallScript("Boards.php?game=" + App.SystemName + "&uID=" + Settings.DeviceID + "&cat=" + (CurrentBoard + 1), LeaderboardsGotScores, LeaderboardsScoresFailed));
	}
	/// <summary>
	/// Message[0] is the top list and Message[1] the rows around the player, each a comma-separated
	/// list of "name-score" entries such as "Bob-120". Message[2] is the zero-based rank of the
	/// first row in Message[1]. VR shows at most 10 rows per side.
	/// </summary>
	public virtual  void LeaderboardsGotScores (string[] Message ){
		Hid("Loading");
		BoardsError.gameObject.SetActive(false);
		string[] TopScores = Message[0].Split(","[0]);
		string LeftNames = null;
		string LeftScores = null;
		string LeftNumbers = null;
		for (int i = 0; i < TopScores.Length; i ++){
			if (IsVR && i > 9){
				break;
			}
			string[] TheScores = TopScores[i].ToString().Split("-"[0]);
			// A top-list entry without a dash makes the whole reply count as failed, and both
			// columns are cleared.
			if (TheScores.Length < 2){
				LeaderboardsScoresFailed();
				return;
			}
			LeftNames += TheScores[0].ToString() + "\n";
			LeftScores += TheScores[1].ToString() + "\n";
			LeftNumbers += (i + 1).ToString() + ".\n";
		}
		BoardsLeftName.text = WWW.UnEscapeURL(LeftNames);
		BoardsLeftScore.text = LeftScores;
		BoardsLeftNum.text = LeftNumbers;
		TopScores = Message[1].Split(","[0]);
		string RightNames = "";
		string RightScores = "";
		string RightNumbers = "";
		// For example, Message[2] = "41" numbers the right-hand rows 42., 43. and so on, because
		// Rank + 1 is shown and Rank goes up once per row.
		int Rank = int.Parse(Message[2]);
		int i1;
		i1 = 0;
		for (; i1 < TopScores.Length; i1 ++){
			if (IsVR && i1 > 9){
				break;
			}
			string[] TheScores = TopScores[i1].ToString().Split("-"[0]);
			// Only the seventh row (index 6) is highlighted, and only when it matches the player.
			// Names arrive URL-escaped, so the escaped PlayerName is compared, and the columns are
			// unescaped only for display.
			if (i1 == 6 && TheScores[0].ToString() == WWW.EscapeURL(PlayerName)){
				RightNames += "<b><color=#47e7ff>" + TheScores[0].ToString() + "</color></b>\n";
				RightScores += "<b><color=#47e7ff>" + TheScores[1].ToString() + "</color></b>\n";
				RightNumbers += "<b><color=#47e7ff>" + (Rank+1).ToString() + ".</color></b>\n";
			}else{
				RightNames += TheScores[0].ToString() + "\n";
				RightScores += TheScores[1].ToString() + "\n";
				RightNumbers += (Rank + 1).ToString() + ".\n";
			}
			Rank ++;
		}
		BoardsRightName.text = WWW.UnEscapeURL(RightNames);
		BoardsRightScore.text = RightScores;
		BoardsRightNum.text = RightNumbers;
	}
	public virtual  void LeaderboardsScoresFailed (){
		Hid("Loading");
		BoardsError.gameObject.SetActive(true);
		BoardsLeftNum.text = "";
		BoardsLeftName.text = "";
		BoardsLeftScore.text = "";
		BoardsRightNum.text = "";
		BoardsRightName.text = "";
		BoardsRightScore.text = "";
	}
	public static  void Score (string ID ){
		ReportScore(ID, 1, false);
	}
	public static  void Score (string ID, int Score ){
		ReportScore(ID, Score, false);
	}
	public static  void HighScore (string ID, int Score ){
		ReportScore(ID, Score, true);
	}
	/// <summary>
	/// An unknown ID changes nothing. In high-score mode a score that does not beat the saved one
	/// stops here and posts nothing: saved 100 with new 80 keeps 100. Otherwise Score is added to
	/// the saved total, so Score(ID) with saved 5 gives 6.
	/// </summary>
	public static void ReportScore (string ID, int Score, bool HighScoreMode){
		for (int i = 0; i < App.Leaderboards.Length;i ++){
			if (ID == App.Leaderboards[i].ID){
				int CompareScore = Saver.GetInt(ID);
				if (HighScoreMode){
					if (CompareScore >= Score){
						break;
					}
					else{
						App.Leaderboards[i].Score = Score;
					}
				}
				else{
					App.Leaderboards[i].Score = CompareScore + Score;
				}
				Saver.Set(ID, App.Leaderboards[i].Score);
				// The player's name is escaped before it is posted, and the category is the board
				// index plus one. Platform submission follows only for a signed-in player, and on
				// Google only for boards that have a GameServicesID.
				Menu.PostScore(WWW.EscapeURL(PlayerName), i + 1, App.Leaderboards[i].Score, null);
				if (AndroidStorefront() == AndroidStorefronts.Amazon){
					if(GameCenterAuthenticated()){
						AGSLeaderboardsClient.SubmitScore(App.Leaderboards[i].ID, App.Leaderboards[i].Score, 0);
					}
				}
				else if (AndroidStorefront() == AndroidStorefronts.Google){
					if (GameCenterAuthenticated() && App.Leaderboards[i].GameServicesID != ""){
						Social.ReportScore(App.Leaderboards[i].Score, App.Leaderboards[i].GameServicesID, delegate(bool WasSuccessful) {});
					}
				}
				break;
			}
		}
	}
	/// <summary>
	/// The vcode depends on the name length, game name length, category and score. For example,
	/// name "Bob", game "Game", cat 1 and score 10 give 35*3 + 11*6*5 + 10*41 = 105 + 330 + 410 =
	/// 845.
	/// </summary>
	public virtual  void PostScore (string name, int catNum, int score, System.Action failFunction){
		if (!UseEvbebexLeaderboards){
			return;
		}
		WWWForm TempForm = new WWWForm();
		TempForm.AddField("uID", Settings.DeviceID);
		TempForm.AddField("tag", name);
		TempForm.AddField("game", App.SystemName);
		TempForm.AddField("cat", catNum.ToString());
		TempForm.AddField("score", score.ToString());
		int vc = ((name.Length + 32) * 3) + ((App.SystemName.Length + 7) * (App.SystemName.Length + 2) * (catNum + 4) + (catNum + 9) * (score + 31));
		TempForm.AddField("vcode", vc.ToString());
		new WWW("http://scores.example/System/Soards.php", TempForm);
	}
	/// <summary>
	/// GameName is "System" only while StartCoroutine runs CallScript up to its first yield,
	/// because StartCoroutine returns there. The old name is restored right after.
	/// </summary>
	public virtual  void GetScores (int catNum, System.Action<string[]> returnFunction, System.Action failFunction ){
		string SavedName = GameName;
		GameName = "System";
		StartCoroutine(Menu.CallScript("Boards.php?game=" + App.SystemName + "&uID=" + Settings.DeviceID + "&cat=" + catNum, returnFunction, failFunction));
		GameName = SavedName;
	}
	public virtual  void LeaderboardsWasPressed (string Name ){
		if (Name == "LeaderboardsExit"){
			Hid("Leaderboards");
			Hid("Loading");
			return;
		}
		else if (Name == "LeaderboardsArrowLeft"){
			// Steps through the boards with wraparound and skips any marked Invisible or
			// GameCenterOnly. The loop ends only when it lands on a showable board, so at least
			// one must exist.
			while (true){
				CurrentBoard --;
				if (CurrentBoard < 0){
					CurrentBoard = App.Leaderboards.Length - 1;
				}
				if (!App.Leaderboards[CurrentBoard].Invisible && !App.Leaderboards[CurrentBoard].GameCenterOnly){
					LeaderboardsSetup();
					return;
				}
			}
		}
		else if (Name == "LeaderboardsArrowRight"){
			while (true){
				CurrentBoard ++;
				if (CurrentBoard > App.Leaderboards.Length - 1){
					CurrentBoard = 0;
				}
				if (!App.Leaderboards[CurrentBoard].Invisible && !App.Leaderboards[CurrentBoard].GameCenterOnly){
					LeaderboardsSetup();
					break;
				}
			}
		}
	}
	/// <summary>
	/// Loads saved progress and the completed flag for each achievement, and localizes its name and
	/// description. The Amazon widget is then built from those values.
	/// </summary>
	public static  void InitializeAchievements (){
		for (int i = 0; i < App.Achievements.Length;i ++){
			App.Achievements[i].Progress = Saver.GetFloat(App.Achievements[i].ID);
			if (Saver.GetBoolean(App.Achievements[i].ID + "LocalReported")){
				App.Achievements[i].LocalReported = true;
			}
			App.Achievements[i].Name = Loc.L(App.Achievements[i].Name);
			App.Achievements[i].Description = Loc.L(App.Achievements[i].Description);
		}
		AmazonHeroWidget();
	}
	public virtual  void ShowAchievements (){
		string TheAchievementsName = null;
		if (AndroidStorefront() == AndroidStorefronts.Amazon){
			TheAchievementsName = "GameCircle";
			if (GameCenterAuthenticated()){
				StartCoroutine(AdHold());
				AGSAchievementsClient.ShowAchievementsOverlay();
				return;
			}
		}
		else if (AndroidStorefront() == AndroidStorefronts.Google){
			TheAchievementsName = "Game Services";
			if (GameCenterAuthenticated()){
				for (int i = 0; i < App.Achievements.Length;i ++){
					if (App.Achievements[i].GameServicesID != ""){
						StartCoroutine(AdHold());
						Social.ShowAchievementsUI();
						return;
					}
				}
			}
		}
		Menu.Popup(TheAchievementsName + " Required", "You must be logged in to " + TheAchievementsName + " in order to view achievements");
	}
	/// <summary>
	/// Progress is clamped to 0–100. Once an achievement is complete locally, its saved progress no
	/// longer changes, but it is still reported to the platform on each call. Only an exact 100
	/// marks it complete, and currency is paid out once, at that moment.
	/// </summary>
	public virtual  void Achievement (string ID, float Progress ){
		Progress = Mathf.Clamp(Progress, 0, 100);
		foreach (AchievementClass TheAchievement in App.Achievements){
			if (TheAchievement.ID == ID){
				if (!TheAchievement.LocalReported){
					Saver.Set(TheAchievement.ID, Progress);
					TheAchievement.Progress = Progress;
					if (TheAchievement.Progress == 100){
						Saver.Set(TheAchievement.ID + "LocalReported", true);
						TheAchievement.LocalReported = true;
						if (PayOutAchievementValue){
							Menu.SendMessage("AddCurrency", TheAchievement.Value);
						}
					}
					Saver.Save();
				}
				// Every storefront other than Google goes down the GameCircle path, and that path
				// checks sign-in itself.
				if (AndroidStorefront() == AndroidStorefronts.Google){
					ReportGameServicesAchievement(TheAchievement);
				}else{
					ReportGameCircleAchievement(TheAchievement);
				}
			}
		}
	}
	public static  void ReportAllGameCenterAchievements (){
		foreach (AchievementClass TheAchievement in App.Achievements){
			if (TheAchievement.Progress != 0){
				ReportGameCenterAchievement(TheAchievement);
			}
		}
	}
	public static  void ReportGameCenterAchievement (AchievementClass TheAchievement ){
		return;
	}
	/// <summary>
	/// Google Play Games gets only completed achievements that have a GameServicesID. Partial
	/// progress is kept only on the device.
	/// </summary>
	public static  void ReportGameServicesAchievement (AchievementClass TheAchievement ){
		if (TheAchievement.GameServicesID != "" && TheAchievement.Progress == 100 && GameCenterAuthenticated()){
			Social.ReportProgress(TheAchievement.GameServicesID, TheAchievement.Progress, delegate(bool WasSuccessful) {});
		}
	}
	public static  void ReportGameCircleAchievement (AchievementClass TheAchievement ){
		AmazonHeroWidget();
		if (GameCenterAuthenticated()){
			AGSAchievementsClient.UpdateAchievementProgress(TheAchievement.ID, TheAchievement.Progress, 0);
		}
	}
	/// <summary>
	/// Builds one group listing every achievement with its name, rounded percent and description.
	/// For example, progress 66.6 shows as "67%". An entry that cannot be created is left out. The
	/// icon number is TrophyImage + 1.
	/// </summary>
	public static  void AmazonHeroWidget (){
		if (AndroidStorefront() != AndroidStorefronts.Amazon){
			return;
		}
		if (!HeroWidgetServiceWrapper.Instance().IsServiceAvailable()){
			return;
		}
		GroupedListHeroWidget widget = HeroWidgetServiceWrapper.Instance().CreateGroupedListHeroWidget();
		if (RuntimeServices.EqualityOperator(widget, null)){
			return;
		}
		GroupedListHeroWidget.GroupList widgetGroups = HeroWidgetServiceWrapper.Instance().CreateGroupedListGroupList();
		GroupedListHeroWidget.Group widgetGroup = HeroWidgetServiceWrapper.Instance().CreateGroupedListGroup();
		if (RuntimeServices.EqualityOperator(widgetGroup, null)){
			return;
		}
		widgetGroup.SetGroupName(Loc.L("Achievements").ToUpper());
		GroupedListHeroWidget.ListEntryList widgetGroupListEntries = HeroWidgetServiceWrapper.Instance().CreateGroupedListListEntryList();
		for (int i = 0; i < App.Achievements.Length; i++){
			GroupedListHeroWidget.ListEntry item = HeroWidgetServiceWrapper.Instance().CreateGroupedListListEntry();
			if (RuntimeServices.EqualityOperator(item, null)){
				continue;
			}
			item.SetContentIntent("Group1Item1");
			item.SetVisualStyle(GroupedListHeroWidget.VisualStyle.HIGHLIGHTED);
			item.SetPrimaryText(App.Achievements[i].Name.ToUpper() + " - " + Mathf.Round(App.Achievements[i].Progress).ToString("F0") + "%");
			item.SetSecondaryText(App.Achievements[i].Description);
			item.SetIcon(1, "http://scores.example/System/Amazon/HeroWidgetIcons/T" + (App.Achievements[i].TrophyImage + 1).ToString() + ".jpg");
			widgetGroupListEntries.Add(item);
		}
		widgetGroup.SetListEntries(widgetGroupListEntries.GetAndroidJavaObject());
		widgetGroups.Add(widgetGroup);
		widget.SetGroups(widgetGroups.GetAndroidJavaObject());
		HeroWidgetServiceWrapper.Instance().UpdateWidget(widget.GetAndroidJavaObject());
	}
	/// <summary>
	/// Average completion in whole percent. The running sum is cut to an int after each add, and
	/// Progress*100/(Num*100) works out to Progress/Num: for progress 100, 50 and 0 the result is
	/// 150/3 = 50. No achievements gives 0.
	/// </summary>
	public static  int Completion (){
		int Num = 0;
		int Progress = 0;
		foreach(AchievementClass TheAchievement in App.Achievements){
			Progress = (int)(Progress + TheAchievement.Progress);
			Num++;
		}
		return Num == 0 ? 0 : Progress * 100 / (Num * 100);
	}
	/// <summary>
	/// The login widgets are looked up only for the new UI, and only when a Login parent exists.
	/// PlayerName is always loaded, and ReportScore and the leaderboard highlight use it
	/// afterwards.
	/// </summary>
	public virtual  void InitializeUser (){
		if (NewUI != null){
			if (MenuParentExists("Login")){
				LoginMenu = NewUI.transform.Find("Login").gameObject;
				LoginInput = (InputField)LoginMenu.transform.Find("LoginBox").gameObject.GetComponent(typeof(InputField));
				LoginHead = (Text)LoginMenu.transform.Find("LoginHead").gameObject.GetComponent(typeof(Text));
				LoginText = (Text)LoginMenu.transform.Find("LoginBox/LoginText").gameObject.GetComponent(typeof(Text));
				LoginError = (Text)LoginMenu.transform.Find("LoginError").gameObject.GetComponent(typeof(Text));
				LoginSubmit = (Button)LoginMenu.transform.Find("LoginSubmit").gameObject.GetComponent(typeof(Button));
			}
		}
		PlayerName = Saver.Get("PlayerName");
	}
}
