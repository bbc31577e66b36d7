/*
 * Handles the game's server-backed profile and match features. It runs a reusable text-entry
 * dialog for the player name and derives level and progress from saved experience. It registers
 * tuning variables, then overwrites them by position from the server's unlock reply in
 * HandleUnlocks. It also syncs server time, drives the prize countdown, adds friends by
 * six-character code, matchmakes and starts matches from an HTTP reply, and handles mid-match
 * focus loss. Most results reach other components through SendMessage, and most persistent state
 * goes through Saver.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Linq;
using System.Text.RegularExpressions;

using System.Collections.Generic;


using UnityEngine.UI;
using LitJson;
using Logic;

public partial class Menus : MonoBehaviour { 
	
	/// <summary>
	/// Supplies a check that accepts any text, so Submit is enabled as soon as the parsed text
	/// reaches Min characters.
	/// </summary>
	public virtual void TextInput( string InitialText, string HeadText, int Min, int Max, TokeniserCallback ParseFunction, VoidCallbackString SubmitFunction) {
		TextInput(InitialText,HeadText,Min,Max, delegate (string Empty) {
			return true;
			},ParseFunction,SubmitFunction);
	}
	/// <summary>
	/// Shows LoginMenu and wires it up: each edit re-runs TextInputChange, and the submit button
	/// hands the final text to SubmitFunction through TextInputSubmit.
	/// </summary>
	public virtual void TextInput( string InitialText, string HeadText, int Min, int Max, BooleanCallbackString CheckFunction, TokeniserCallback ParseFunction, VoidCallbackString SubmitFunction) {
		
		// Setup
		LoginMenu.SetActive(true);
		
		LoginInput.text = InitialText;
		LoginHead.text = HeadText;
		
		// Each edit reparses and revalidates; the direct call after it sets the button and error
		// state for InitialText before any typing.
		LoginInput.onValueChange.AddListener(delegate (string ignore){ 
			TextInputChange(CheckFunction,ParseFunction,Min);
			});
		TextInputChange(CheckFunction,ParseFunction,Min);
		
		LoginInput.characterLimit = Max;
		
		
		// Submit
		LoginSubmit.onClick.RemoveAllListeners();
		LoginSubmit.onClick.AddListener(delegate() {
			TextInputSubmit(SubmitFunction);
		});
		LoginInput.Select();
		
		
	}
	/// <summary>
	/// ParseFunction rewrites the text first, then the length and check rules run. With Min 4,
	/// "abc" disables Submit and shows "MinCharacters: 4". An empty field disables Submit with no
	/// error. Four or more characters clear the error, and Submit is enabled only if CheckFunction
	/// accepts the text.
	/// </summary>
	public virtual void TextInputChange(BooleanCallbackString CheckFunction, TokeniserCallback ParseFunction, int Min) {
		//  Always clean up the text even if it's not the right format
		LoginInput.text = ParseFunction(LoginInput.text);
		
		if (LoginInput.text.Length < Min) {
			LoginSubmit.interactable = false;
			if (LoginInput.text.Length == 0) {
				LoginError.text = string.Empty;
			} else {
				LoginError.text = Loc.L("MinCharacters")+": "+Min.ToString();
			}
		} else {
			LoginError.text = string.Empty;
			if (CheckFunction(LoginInput.text)) {
				LoginSubmit.interactable = true;
			} else {
				LoginSubmit.interactable = false;
			}
		}
	}
	/// <summary>
	/// Hides the dialog, then passes the current input text to the callback.
	/// </summary>
	public virtual void TextInputSubmit(VoidCallbackString SubmitFunction) {
		LoginMenu.SetActive(false);
		
		// Submit
		SubmitFunction(LoginInput.text);
	}
	
	/// <summary>
	/// Updates the saved key and the static PlayerName together, then persists at once.
	/// </summary>
	public static void SetPlayerName (string Name) {
		Saver.Set("PlayerName", Name);
		PlayerName = Name;
		Saver.Save();
	}
	public virtual void Login() {
		Login (Menu.KeyboardName);
	}
	/// <summary>
	/// Gives an unnamed player a default "PLAYER" name; Random.Range with ints excludes the max, so
	/// the number is 1–98. The new UI uses the generic dialog. The legacy UI stores Check in
	/// LoginCheck so LoginWasPressed can reopen keyboard entry with the same filter.
	/// </summary>
	public virtual void Login(TokeniserCallback Check) {
	
		if (PlayerName == string.Empty) {
			SetPlayerName ("PLAYER"+UnityEngine.Random.Range(1,99).ToString());
		}
	
		if (NewUI != null) {
			// Check is passed as the parse function, so any name it produces with at least 4
			// characters can be submitted.
			TextInput(PlayerName, Loc.L("CHOOSE NAME").ToUpper(), 4, PlayNameMaxLength, Check,LoginCompleted);
			return;
		}
		
		LoginCheck = Check;
		Sho("Login");
		Get("LoginName").guiText.text = PlayerName;
		Menu.KeyboardEntry(Get("LoginName").guiText,PlayNameMaxLength,LoginCheck);
	}
	/// <summary>
	/// Saves the name, then notifies components on this GameObject; DontRequireReceiver avoids an
	/// error if none handle LoginSubmitted.
	/// </summary>
	public virtual void LoginCompleted(string TheName) {
		SetPlayerName(TheName);
		// Return to server request subfunction for connection tries
		//  The last demand we have is to name ourselves, and attempt to connect
		SendMessage("LoginSubmitted",SendMessageOptions.DontRequireReceiver);
	}
	
	
	/// <summary>
	/// Legacy UI only; the submit branch enforces the same 4-character minimum as the new UI
	/// dialog.
	/// </summary>
	public virtual void LoginWasPressed (string Name) {
		if (NewUI != null) return;
		if (Name == "LoginNameBox") {
				Menu.KeyboardEntry(Get("LoginName").guiText,PlayNameMaxLength,LoginCheck);
		} else if (Name == "LoginSubmit") {
				var Content = Get("LoginName").guiText.text;
				if (Content.Length < 4) {
					Get("LoginError").guiText.text = Loc.L("MinCharacters")+": 4";
					return;
				}
				Hid("Login");
				LoginCompleted(Menu.Get("LoginName").guiText.text);
		}
	}
	
	/// <summary>
	/// Experience is a plain saved int; level and progress are always recomputed from it.
	/// </summary>
	public virtual int Experience() {
		return Saver.GetInt(kExperienceKey);
	}
	/// <summary>
	/// Compares level before and after saving. Several levels gained at once still send a single
	/// GainedLevel, carrying the final level.
	/// </summary>
	public virtual int AddExperience(int amount) {
		var PreviousLevel = Level();
		var Experience = this.Experience();
		Experience+=amount;
		SetExperience(Experience);
		if (Level()>PreviousLevel) {
			Menu.gameObject.SendMessage("GainedLevel",Level(),SendMessageOptions.DontRequireReceiver);
		}
		return Experience;
	}
	public virtual void SetExperience(int exp) {
		Saver.Set(kExperienceKey,exp);
	}
	/// <summary>
	/// Returns the experience needed to finish one level. Function 0 uses i = level/kMaxLevel*10
	/// and 150i²−9i³, scaled by kFactor, with fixed values for levels 1 and 99. For example, with
	/// kMaxLevel 100 and kFactor 1, level 50 gives i = 5 and 3750−1125 = 2625. Any other function
	/// gives 150·level^1.55, truncated: level 1 → 150, level 2 → 439.
	/// </summary>
	public virtual int ExperienceForCompletingLevel(int level) {
		if (ExperienceFunction==0) {
			if (level==1) {
				// First level should be lightning fast
				return 5*Menu.kFactor;
			} else if(level==99) {
				// Last level should be a doozy
				return 10000*Menu.kFactor;
			}
			// Multiplying by 1.0f forces float division; integer division would zero i for every
			// level below kMaxLevel.
			float i = (level*1.0f)/Menu.kMaxLevel*10.0f;
			int IdealExperience = (int)((150*i*i-9*i*i*i)*Menu.kFactor);
			return IdealExperience;
		} else {
			// Non-positive levels cost 0.
			var IdealExperience = level<=0 ? 0 : (int)(150 * (Mathf.Pow(level,1.55f)));
			return IdealExperience;
		}
	}
	/// <summary>
	/// Sums the cost of levels 1 to level−1, so level 1 starts at 0 total.
	/// </summary>
	public virtual int TotalExperienceAtLevel(int level) {
		int ExperienceAtLevel = 0;
		
		for (int i=1;i<level;i++) {
			ExperienceAtLevel+=ExperienceForCompletingLevel(i);
		}
		
		return ExperienceAtLevel;
	}
	/// <summary>
	/// Returns the fraction of the current level completed, and exactly 1 at max level. Under the
	/// power curve, 300 experience is level 2, which starts at 150 and costs 439, so progress is
	/// (300−150)/439 ≈ 0.34.
	/// </summary>
	public virtual float Progress() {
		int CurrentLevel = Level();
		if (CurrentLevel==Menu.kMaxLevel) {
			return 1.0f;
		}
		int ExpToCompleteLevel = ExperienceForCompletingLevel(CurrentLevel);
		return 1f*(Experience()-TotalExperienceAtLevel(CurrentLevel))/ExpToCompleteLevel;
	}
	/// <summary>
	/// Returns the first level whose cumulative cost exceeds saved experience. Under the power
	/// curve, 0–149 is level 1 and 150–588 is level 2, because 150 is not &gt; 150. Experience
	/// beyond every level stays at kMaxLevel.
	/// </summary>
	public virtual int Level() {
		int CurrentExperience = Experience();
		int TotalNeeded = 0;
		for (int i=1;i<=Menu.kMaxLevel;i++) {
			TotalNeeded+=ExperienceForCompletingLevel(i);
			if (TotalNeeded > CurrentExperience) {
				return i;
			}
		}
		return Menu.kMaxLevel;
	}
	

	

	// Prizes
	public virtual void InitializePrizes () {
		// Starts the unlock request and the per-second prize loop. It then recreates the tune
		// collections before sending InitializeTune, so each TuneAdd call lands in fresh
		// dictionaries and a fresh list.
		CheckUnlocks();
		StartCoroutine (PrizeCounter());
		
		var Obj = GameObject.Find("StorePrizeTimer");
		if (Obj != null) {
			StorePrizeText = Obj.guiText;
		}
		
		Tunes = new Dictionary<string, float>();
		TunesStrings = new Dictionary<string, string>();
		TunesList = new List<string>();
		
		// Read before being set to true, so while the stored flag is false, TuneAdd replaces saved
		// tune values with their defaults.
		RefreshedTunes = Saver.GetBoolean("RefreshedTunes");
		SendMessage("InitializeTune",SendMessageOptions.DontRequireReceiver);
		Saver.Set("RefreshedTunes",true);

	}

	public virtual void CheckUnlocks () {
		// The server reply is routed to HandleUnlocks; no failure callback is given.
		StartCoroutine(Menu.CallScript(App.SystemName+"/checkUnlocks.php?tag="+Settings.DeviceID+"&DeviceID="+Settings.DeviceID,HandleUnlocks,null));
	}
	
	
	/// <summary>
	/// Ends immediately without doing anything.
	/// </summary>
	public virtual IEnumerator ClaimPrizeHit(bool VersionCheckBeSureToHandlePrizesInPrizeClaimed) {
		yield break;
	}
	public virtual void RequestFailed() {
	}
	
	// Get a data output
	public virtual void DataLoaded (string[] data) {
	
		Menu.Hid("Loading");
		// Only data[0] is read, and it must parse as an int or Parse throws. Results other than
		// kOkay leave the saved prize times unchanged.
		int RetVal = int.Parse(data[0].ToString());
		
		// Claimed
		if (RetVal==(int)(PrizeClaimResults.kOkay)) {
			// Send a message giving the user their claimed prize
			SendMessage ("PrizeClaimed",FirstPrize);
			
			// Times are saved as local DateTime strings; PrizeCounter reads LastPrize back to
			// drive the countdown.
			Saver.Set("NextPrize",System.DateTime.Now.AddSeconds(TimeBetweenPrizes).ToString());
			Saver.Set("LastPrize",System.DateTime.Now.ToString());
			
			// Message the player
			if (NewUI==null) {
				Popup (Loc.L("PR_Claimed"), Loc.L("PR_ComeBack"));
			}
			
			Saver.Save();
			
		}
	}
	
	/// <summary>
	/// A missing key logs an error and returns 0 instead of throwing.
	/// </summary>
	public static float Tune (string Name) {
		if (Tunes.ContainsKey(Name)) {
			return Tunes[Name];
		} else {
			Debug.LogError("Tune key "+Name+" not present in Menus.Tunes dictionary");
			return 0;
		}
	}
	public static string TuneString (string Name) {
		if (TunesStrings.ContainsKey(Name)) {
			return TunesStrings[Name];
		} else {
			Debug.LogError("Tune key "+Name+" not present in Menus.TunesStrings dictionary");
			return string.Empty;
		}
	}	
	/// <summary>
	/// Registration order matters. TunesList and TuningVariableIsString grow in step, and
	/// HandleUnlocks assigns server values to tunes purely by this position. The saved value wins
	/// unless the key is unset or the first-refresh flag is false. Tunes must already exist, as
	/// created by InitializePrizes.
	/// </summary>
	public static void TuneAdd(string SaverVar,float Var) {
		if (TuningVariableIsString==null) {
			TuningVariableIsString = new List<bool>();
		}
		TuningVariableIsString.Add(false);
		ReceivedTuneVariable=true;
		if (Saver.Get(SaverVar)==string.Empty || !RefreshedTunes) {
			Saver.SetFloat(SaverVar,Var);
			Tunes[SaverVar] = Var;
		} else {
			Tunes[SaverVar] = Saver.GetFloat(SaverVar);
		}
		TunesList.Add(SaverVar);
	}
	/// <summary>
	/// String counterpart of the numeric TuneAdd, storing into TunesStrings under the same ordering
	/// rule.
	/// </summary>
	public static void TuneAdd(string SaverVar,string Var) {
		if (TuningVariableIsString==null) {
			TuningVariableIsString = new List<bool>();
		}
		TuningVariableIsString.Add(true);
		ReceivedTuneVariable=true;
		if (Saver.Get(SaverVar)==string.Empty || !RefreshedTunes) {
			Saver.Set(SaverVar,Var);
			TunesStrings[SaverVar] = Var;
		} else {
			TunesStrings[SaverVar] = Saver.Get(SaverVar);
		}
		TunesList.Add(SaverVar);
	}
	
	/// <summary>
	/// Reply layout: data[0] is a result code. For |code| 1–3 with a six-character data[1], data[1]
	/// is the code and data[2] the secret. Code 2 or 3 adds data[3], a player count or a server
	/// time, and the remaining entries are tune values. Codes 6–8 grant currency, gems or premium
	/// using data[1]. Replies with fewer than 2 entries or a non-numeric code are ignored.
	/// </summary>
	public static void HandleUnlocks (string[] data) {
		var length=data.Length;
		if (length<2) return;
		int NewCurrency;
		try {
			NewCurrency = int.Parse(data[0]);
		} catch (Exception) {
			return;
		}
		// Negative codes 1–3 are treated like positive ones here; the 6–8 branch below takes
		// positive codes only.
		if (Math.Abs(NewCurrency)==1 || Math.Abs(NewCurrency)==2 || Math.Abs(NewCurrency)==3) {
			// If this shape check fails, control falls to the 6–8 test, which a code of 1–3 cannot
			// pass, so nothing is stored.
			if (length>=3 && data [1].Length==6) {
				Saver.Set("code", data [1]);
				Saver.Set ("Secret", data [2]);
				
				// Set to 1 when data[3] holds popularity or time, which shifts the first tune
				// value from index 3 to 4.
				int FriendsKnockingOn = 0;
				// Track popularity
				if (Math.Abs(NewCurrency)==2 || Math.Abs(NewCurrency)==3) {
					if (length>=4) {
						FriendsKnockingOn=1;
						if (Math.Abs(NewCurrency)==2) {
							// Popularity is the number of players who've used your code
							int NumPlayers = int.Parse(data[3]);
							// Thirteen or more players reach 100; for example, 5 players give
							// round(38.46) = 38.
							int SetPop = (int)Mathf.Clamp(Mathf.Round(NumPlayers/13f*100),0,100);
							Saver.Set("Popularity",SetPop);
							Saver.Set("NumberOfFriendsWhoEnteredYourCode",NumPlayers);
							Menu.gameObject.SendMessage("PopularityRetrieved",SendMessageOptions.DontRequireReceiver);
						} else {
							// TIME
							int TheTime=0;
							if (int.TryParse(data[3],out TheTime)) {
								Menu.StoreServerTime(TheTime);
							}
						}
					}
				}
				// Values are applied only when their count matches TunesList.Count exactly. For
				// example, code 2 with 3 registered tunes needs a length of 7.
				if (length>=4+FriendsKnockingOn) {
					var n=0;
					if (length-3-FriendsKnockingOn==TunesList.Count) {
						for (var i=3+FriendsKnockingOn;i<length;i++) {
							if (!TuningVariableIsString[n]) {
								float Value;
								
								// A value that does not parse leaves the tune's previous value in
								// place.
								if (!float.TryParse(data[i],out Value)) {
									Debug.LogError("Tuning variable named "+TunesList[n]+" is a number according to Game.InitializeTune(), but the server variable couldn't be parsed");
								} else {
									Tunes[TunesList[n]] = Value;
									Saver.SetFloat(TunesList[n],Value);
								}
							} else {
								TunesStrings[TunesList[n]] = data[i];
								Saver.Set(TunesList[n],data[i]);
							}
							n=n+1;
						}
					} else if (ReceivedTuneVariable) {
						Debug.LogError ("Game.InitializeTune() defined "+TunesList.Count.ToString()+" tunes, but only only received "+(length-3-FriendsKnockingOn).ToString()+" from server");
					}
				} else if (ReceivedTuneVariable) {
					Debug.LogError ("Game.InitializeTune() defined tune variables, but we didn't receive any back from server");
				}
				return;
			}
		}
		// Data[1] is the amount. SendMessage here uses the default options, so a missing
		// AddCurrency or AddGems handler is reported. CheckUnlocks then issues another request
		// whose reply returns to this method.
		if (NewCurrency>=6 && NewCurrency<=8 && length>1) {
			var Add = int.Parse(data[1]);
			if (NewCurrency==6) {
				Menu.gameObject.SendMessage("AddCurrency",Add);
			}
			else if (NewCurrency == 7) {
				Menu.gameObject.SendMessage("AddGems",Add);
			}
			else if (NewCurrency == 8) {
				// Premium!
				if (Add==1) {
					Saver.Set("MadePurchase",true);
					Saver.Save();
				}
			}
			Menu.CheckUnlocks();
		}
	}
	
	// When did the server last sync
	public virtual DateTime ServerTime() {
		// Unsynced, this falls back to the local clock. Synced, it adds the seconds since sync to
		// the stored server time: synced at Time.time 100, read at 160, gives the server time plus
		// 60 s.
		if (!ServerTimeSynced) return DateTime.Now;
		
		return LastServerTime.AddSeconds(Time.time-ServerTimeReverifySubtraction+SupplementalServerSeconds);
	}
	
	/// <summary>
	/// Runs on every pause change. It exits when pausing, when LastPinged is unset, or when the
	/// last ping is more recent than MinimumTimeBeforeUpdateInSeconds.
	/// </summary>
	public virtual IEnumerator SyncTime (bool Paused) {
		// Do not sync time while paused
		if (Paused) yield break;
		
		if (LastPinged==null) {
			yield break;
		}
		if (LastPinged+MinimumTimeBeforeUpdateInSeconds > Time.time) {
			yield break;
		}
		
		
		var RandCode = UnityEngine.Random.Range(0,1000);
		StartCoroutine(CallScript(App.SystemName+"/servertime.php?id="+RandCode.ToString(),delegate(string[] Message) {
			var Output = Message[0];
			int j = 0;
			// The reply must be integer seconds since 1970; anything else only logs a warning.
			if (Int32.TryParse(Output,out j)) {
				
				StoreServerTime(j);
				
			} else {
				// Fail, do nothing
				Debug.LogWarning ("Failed to retrieve time, if this persists, something is wrong");
				
			}
		}));
	}
	/// <summary>
	/// Records the Time.time of this sync so ServerTime can add the elapsed game time to the stored
	/// epoch-based DateTime.
	/// </summary>
	public virtual void StoreServerTime(int TheSeconds ) {
		var ZeroTime = new System.DateTime(1970, 1, 1, 0, 0, 0, 0);
		ServerTimeSynced = true;
		ServerTimeReverifySubtraction = (int)Time.time;
		SupplementalServerSeconds = 0;
		LastServerTime = ZeroTime.AddSeconds(TheSeconds);
	}
	
	/// <summary>
	/// Ticks once a second without end. Before TimeBetweenPrizes has elapsed since LastPrize it
	/// shows a half-transparent countdown, otherwise a fully opaque CLAIM label. With a 7200 s
	/// interval and 1000 s elapsed, 6200 s remain, shown as 1:43:20. Intervals of an hour or less
	/// drop the hours field.
	/// </summary>
	public virtual IEnumerator PrizeCounter() {
		while(true) {
			yield return new WaitForSeconds(1.0f);
		
			TimeSinceLastPrize = (float)System.DateTime.Now.Subtract(Saver.GetDate("LastPrize")).TotalSeconds;
			if (StorePrizeText != null) {
				
				
				if (TimeSinceLastPrize <= TimeBetweenPrizes) {
					TimeUntilNextPrize = TimeBetweenPrizes - TimeSinceLastPrize;
					var Hours = (int)Mathf.Floor(TimeUntilNextPrize/60/60);
					var Minutes = (int)Mathf.Floor((TimeUntilNextPrize/60)%60);
					var Seconds = (int)(TimeUntilNextPrize%60);
					var PrizeColor = StorePrizeText.material.color;
					PrizeColor.a = 0.5f;
					StorePrizeText.material.color = PrizeColor;
					
					var ExtraZeroSec = string.Empty; var ExtraZeroMin = string.Empty;
					if (Seconds < 10) {
						ExtraZeroSec="0";
					}
					if (Minutes < 10) {
						ExtraZeroMin="0";
					}
					if (TimeBetweenPrizes>3600) {
						StorePrizeText.text = Hours.ToString()+":"+ExtraZeroMin+Minutes.ToString()+":"+ExtraZeroSec+Seconds.ToString();
					} else {
						StorePrizeText.text = ExtraZeroMin+Minutes.ToString()+":"+ExtraZeroSec+Seconds.ToString();
					}
				} else {
					var PrizeColor = StorePrizeText.material.color;
					PrizeColor.a = 1.0f;
					StorePrizeText.material.color = PrizeColor;
					StorePrizeText.text = Loc.L("CLAIM");
				}
			}
			
		}
	}
	
	
	
	// Friends
	public virtual void EnteringFriendCode () {
		// Limits entry to 6 characters, filtered by KeyboardLetNum.
		Menu.KeyboardEntry (Get("FriendCodeText").guiText,6, KeyboardLetNum);
		return;
	}
	
	/// <summary>
	/// Validates the length, disables the add button during the request, and sends a number built
	/// from the device ID length and the sum of the code's character values. For "AAAAAA" the sum
	/// is 390; with a 32-character ID this gives 34·3 + 393·395 + 1 = 155338.
	/// </summary>
	public virtual void AddFriend () {
		GUIText BoxBody = Get("FriendEnterBoxBody").guiText;
		var Code = Get ("FriendCodeText").guiText.text.ToUpper();
		if (Code.Length!=6) {
			BoxBody.text = Loc.L("LengthWarning_1")+" 6 "+Loc.L("LengthWarning_2");
			return;
		} else {
			BoxBody.text=Loc.L("Adding")+"...";
		}
		Get ("FriendAdd").gameObject.SetActive(false);
		
		// Sum on the string
		// Send Sums to check
		var Sum = 0;
		for (var i=0;i<6;i++) {
			var Val = (int)Code[i];
			Sum+=Val;
		}
		var VerificationCode = (Settings.DeviceID.Length+2)*3+(Sum+3)*(Sum+5)+1;
		
		
		StartCoroutine(CallScript(App.SystemName+"/friends.php?tag="+WWW.EscapeURL(Settings.DeviceID)+"&code="+Code+"&vcode="+VerificationCode,FriendCompleted,FriendError));
	}
	/// <summary>
	/// "1" means added: the friends score goes up and the new count is broadcast. "2" and "4" show
	/// NoCode, "3" shows AlreadyFriends, and any other reply leaves "Adding..." visible. The add
	/// button is re-enabled in every case.
	/// </summary>
	public virtual void FriendCompleted(string[] Message) {
		GUIText BoxBody = Get("FriendEnterBoxBody").guiText;
		var RetVal = Message[0];
		if (RetVal=="1") {
			string Name = string.Empty;
			if (Message.Length>=2) {
				Name = WWW.UnEscapeURL(Message[1]);
			}
			BoxBody.text=Loc.L("Added");
			Score ("friends");
			SendMessage("AddFriends",Saver.GetInt("friends"),SendMessageOptions.DontRequireReceiver);
			Saver.Save ();
		} else if (RetVal=="2") {
			BoxBody.text=Loc.L("NoCode");
		} else if (RetVal=="3") {
			BoxBody.text=Loc.L("AlreadyFriends");
		} else if (RetVal=="4") {
			BoxBody.text=Loc.L("NoCode");
		}
		Get ("FriendAdd").gameObject.SetActive(true);
		
	}
	/// <summary>
	/// Failure path; it re-enables the button that AddFriend disabled.
	/// </summary>
	public virtual void FriendError () {
		GUIText BoxBody = Get("FriendEnterBoxBody").guiText;
		BoxBody.text=Loc.L("TryLater");
		Get ("FriendAdd").gameObject.SetActive(true);
	}
	/// <summary>
	/// Legacy UI only; the email body includes the player's own friend code.
	/// </summary>
	public virtual void FriendsWasPressed (string Name) {
		
		if (NewUI != null) return;
		
		if (Name == "FriendCodeBox") {
			EnteringFriendCode ();
		} else if (Name == "FriendAdd") {
			AddFriend ();
		} else if (Name == "FriendEmailCode"){
			var subject = Loc.L("FriendSubject");
			var body = Loc.L("FriendBody_1")+" "+App.Name+": "+Saver.Get("code")+"\n\n"+Loc.L("FriendLast");
			SendEmail (subject,body,true);
			return;
		}
	}
	
	// Match making
	public virtual IEnumerator FindMatch (int Mode) {
		// Posts the player's mode, level and record, then waits. The wait lasts at least a random
		// 0.5–5 s, and no more than about 20 s if the reply has not arrived. It ends early only
		// when the player presses EXIT; success goes to StartMatch.
		NextMode = Mode;
		IsFriendMatch = false;
		
		// Clear past data
		RematchData.Clear();
		
		// Active match, generate some randomness!
		GenerateRandom();
		
		
		LoadingExit(Loc.L("Finding match"));
		
		// Create a post request
		var Form = new WWWForm();
		Form.AddField( "SystemName", App.MultiplayerName);
		Form.AddField( "DeviceID", Settings.DeviceID);
		Form.AddField("GameMode",NextMode.ToString());
		Form.AddField("OpponentDatabaseID","0");
		Form.AddField("Advantage",Advantage);
		
		Form.AddField("Level",Level().ToString());
		Form.AddField("Wins",Saver.GetInt("totalWins"));
		Form.AddField("Losses",Saver.GetInt("totalLosses"));
		var Call = new WWW("http://games.example/System/"+App.SystemName+"/GameRetrieve.php",Form);
		
		// Random wait
		var RandomWait = UnityEngine.Random.Range(0.5f,5.0f);
		
		// Duration of time searching
		
		var Bailed = false;
		var Counter = 0.0f;
		// Reads as (not done and under 20 s) or under the random minimum, so a fast reply still
		// waits out RandomWait. Forcing Counter to 99999 breaks both conditions.
		while(!Call.isDone && Counter < 20 || Counter < RandomWait) {
			// If they press exit, exit the match making wait too
			if (SelectedButton == "EXIT") {
				Bailed = true;
				Counter = 99999;
			}
			
			Counter += Time.deltaTime;
			yield return null;
		}
		
		Hid ("Loading");
		
		// Starts only with a finished, error-free, non-empty reply that the player did not
		// abandon.
		if (Call.isDone && string.IsNullOrEmpty(Call.error) && !Bailed && Call.text != string.Empty) {
			
			// Bind result
			StartMatch(Call.text);
		} else {
			// An exit by the player closes silently with no failure popup.
			if (!Bailed) {
				if (!string.IsNullOrEmpty(Call.error) ) {
					Debug.Log(Call.error);
				}
				Popup(Loc.L("MatchmakingFailed"),Loc.L("TryLater"));
			}
		}
		
		Call.Dispose();
	}
	
	/// <summary>
	/// Accumulates this match's actions until ReportYourSimData sends and clears them.
	/// </summary>
	public static void AppendMatchAction (string TheData) {
		MatchAction=MatchAction+TheData;
	}
	
	
	/// <summary>
	/// For example, 2.34 gives "2.3", while 2.96 rounds to 3.0, which equals Round(2.96), so it
	/// gives "3".
	/// </summary>
	public static string RoundToTenths (float Value) {
		// Round the value to the tenths place
		var ValueOut = "";
		
		var Whole = Mathf.Round(Value*10)/10f;
		ValueOut = Whole.ToString("F1");
		
		// .0 doesn't want to be present and don't feel like customizing formatting right now
		if (Mathf.Round(Value*10)/10f==Mathf.Round(Value)) {
			ValueOut = Mathf.Round (Value).ToString("F0");
		}
		
		return ValueOut;
	}
	
	// Send data on your actions
	public virtual IEnumerator ReportYourSimData () {
		// The form captures MatchAction before it is cleared, so later appends start fresh. The
		// post then waits until StartMatch has filled MatchActionOpp.
		IsSim = true;
		
		// Create the form
		var Form = new WWWForm();
		Form.AddField("SystemName",App.MultiplayerName);
		Form.AddField("DeviceID",Settings.DeviceID);
		Form.AddField("MatchAction",MatchAction);
		
		// Clear useless data
		MatchAction=string.Empty;
		
		// Don't send your data until you've received your opponent's data
		while (MatchActionOpp==string.Empty) {
			yield return null;
		}
		
		// Send your data
		var DataSend = new WWW("http://games.example/System/"+App.SystemName+"/GameSubmit.php",Form);
		
		// Wait as well as we can for it to get there, the server will populate the rest of it
		while (!DataSend.isDone) {
			yield return null;
		}
		
	}
	
	/// <summary>
	/// Sections are split on ",,,,". Section 0 holds the opponent's mode, database ID, escaped name
	/// and seed, separated by commas. Section 1 holds game settings separated by ",,,". A section 2
	/// carries recorded opponent actions and makes this a simulated match. Missing fields or
	/// non-numeric values throw.
	/// </summary>
	public virtual void StartMatch (string Message) {
		var Response = System.Text.RegularExpressions.Regex.Split (Message, ",,,,");
		
		// Set next mode as the maximum of your's and your opponents'
		var TheirInfo = Response[0].Split(',');
		var TheirMode = int.Parse (TheirInfo[0]);
		
		OpponentDatabaseID = int.Parse (TheirInfo[1]);
		if (GameMode==0) {
			// The opponent's name is taken only when GameMode is 0.
			OpponentName = WWW.UnEscapeURL(TheirInfo[2]);
		}

		var RandomSeedTheir = int.Parse(TheirInfo[3]);
		
		if (Response.Length>2) {
			// There's some sims!
			IsSim=true;
			
			// This sims data!
			MatchActionOpp = Response[2];
			NextMode = TheirMode;
			// A simulated match adopts the opponent's mode and the negated opponent seed outright.
			RandomSeed=RandomSeedTheir * -1;
		} else {
			// No sims, full multiplayer matchup
			
			IsSim=false;
			
			// Game Mode (lvl 1 can play lvl 5 fine)
			NextMode = Mathf.Clamp (NextMode,MinimumModeForMultiplayerSync,999);
			if (Mathf.Clamp (TheirMode,MinimumModeForMultiplayerSync,999)>NextMode) {
				NextMode = Mathf.Clamp (TheirMode,MinimumModeForMultiplayerSync,999);
			}
			
			// Random seed (the larger one is shared)
			if (Mathf.Abs (RandomSeedTheir)>Mathf.Abs (RandomSeed)) {
				RandomSeed=RandomSeedTheir * -1;
			}
			
			// Don't overwrite the dice options, keep them for the next
			StopCoroutine("RetainRandomSeed");
			StartCoroutine("RetainRandomSeed");
		}
		
		var GameSettingsLocal = System.Text.RegularExpressions.Regex.Split (Response[1], ",,,");
		
		
		// Settings are delivered before BeginGame, which carries the resolved mode.
		SendMessage ("MatchPrefixOpponent",GameSettingsLocal);
		
		SendMessage ("BeginGame",NextMode);
		
		FoundOpponent = true;
	}
	
	/// <summary>
	/// Keeps RetainingRandomSeed true for 10 seconds after the most recent full multiplayer start.
	/// </summary>
	public virtual IEnumerator RetainRandomSeed () {
		RetainingRandomSeed = true;
		yield return new WaitForSeconds(10);
		RetainingRandomSeed = false;
	}
	
	/// <summary>
	/// SyncTime skips the pause itself, so a resync is attempted only on resume.
	/// </summary>
	public virtual void OnApplicationPause (bool pause) {
		StartCoroutine(SyncTime(pause));
	}
	/// <summary>
	/// Losing focus while an opponent is found counts as a disconnect; the pause time is saved
	/// either way.
	/// </summary>
	public virtual void OnApplicationFocus (bool GainedFocus) {
		if (!GainedFocus) {
			
			// Mid match disconnection?
			if (FoundOpponent) {
				MultiplayerYouDisconnectedMidMatch();
			}
			
			// Track their app pause time
			Saver.Set("LastPauseBoost",System.DateTime.Now.ToString());
		} else {
			ResumeAd();
		}
	}
	
	/// <summary>
	/// A game that has not ended counts as a loss. The non-English branch uses the localized text;
	/// the English branch uses a fixed string. Then it stops the Game component's coroutines and
	/// loads scene 0. It expects a Game component on this same GameObject.
	/// </summary>
	public virtual void MultiplayerYouDisconnectedMidMatch () {
		if (!GameEnded) {
			// Show a little sorry, didn't think you had it in ya
			Saver.Set("totalLosses",Saver.GetInt("totalLosses")+1);
			Popup(Loc.L("Disconnected"),Loc.L("YouDisconnected"));
			SendMessage("YouDisconnected",SendMessageOptions.DontRequireReceiver);
		} else if (Settings.Language!="English") {
			//NOT FULLY LOCALIZED
			Popup(Loc.L("Disconnected"),Loc.L("YouDisconnected"));
		} else {
			Popup(Loc.L("Disconnected"),"The connection to your opponent has been interrupted");
		}
		// Reroute yourself to the menu
		
		if (!IsSim) {
			Menu.GameCenterYouDisconnected();
		}
		
		var Logic = (Game)GetComponent(typeof(Game));
		Logic.StopAllCoroutines();
		StartCoroutine(Menu.LoadGame(0));
	}
	
	/// <summary>
	/// Rounds to SpotsAfterDecimal places, uses one place fewer when the extra digit is zero, and
	/// strips a leading "0". For example, 0.456 with 2 gives 0.46, not equal to 0.5, so ".46". 0.5
	/// with 2 matches at one place and gives ".5". Zero places just uses "F0".
	/// </summary>
	public virtual string MultiplayerTrimValue ( float Variable, int SpotsAfterDecimal ) {
		var RetVariable=Mathf.Pow (10.0f,SpotsAfterDecimal);
		var DoubleVariable=Mathf.Pow (10.0f,SpotsAfterDecimal-1);
		var TrimDown = (Mathf.Round (Variable*RetVariable)/RetVariable).ToString("F"+SpotsAfterDecimal.ToString());
		if (SpotsAfterDecimal!=0) {
			if ((Mathf.Round (Variable*RetVariable)/RetVariable)==(Mathf.Round (Variable*DoubleVariable)/DoubleVariable)) {
				TrimDown = Variable.ToString("F"+(SpotsAfterDecimal-1).ToString());
			}
			if (TrimDown.Substring(0,1)=="0") {
				TrimDown = TrimDown.Substring(1,TrimDown.Length-1);
			}
		}
		return TrimDown;
	}
	
	// Rematch
	public virtual void InitializeRematch() {
		// With the new UI and a GameOver parent, it caches the speech text and both buttons; each
		// is looked up only if its child exists.
		if (NewUI != null && MenuParentExists("GameOver")) {
			GameOverMenu = NewUI.transform.Find ("GameOver").gameObject;
			if (GameOverMenu.transform.Find ("GameOverSpeechBubble/GameOverSpeech")!=null) {
				GameOverSpeech = (Text)GameOverMenu.transform.Find ("GameOverSpeechBubble/GameOverSpeech").gameObject.GetComponent (typeof(Text));
			}
			if (GameOverMenu.transform.Find ("GameOverRematch")!=null)
				GameOverRematch = (Button)GameOverMenu.transform.Find ("GameOverRematch").gameObject.GetComponent (typeof(Button));
			if (GameOverMenu.transform.Find ("GameOverQuit")!=null)
				GameOverQuit = (Button)GameOverMenu.transform.Find ("GameOverQuit").gameObject.GetComponent (typeof(Button));
		}
	}
	/// <summary>
	/// Resets only when both the speech text and the rematch button were found by
	/// InitializeRematch.
	/// </summary>
	public virtual void RematchReset() {
		if (NewUI != null && GameOverSpeech!=null && GameOverRematch!=null) {
			GameOverSpeech.text = "...";
			GameOverRematch.interactable = true;
		}
	}
}
