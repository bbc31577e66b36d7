/*
 * Keeps the player's currency, gold, trophies, skulls and stone in the Saver store and refreshes
 * their on-screen counters, pulsing each counter with a short scale animation when it rises.
 * Credits in-app purchases and runs a timed trader that adds a percentage bonus to purchases while
 * its countdown lasts. Talks to a remote clan service with form posts, parsing semicolon-delimited
 * replies into YourCrew or into a list of joinable crews, and routes failures to shared error
 * handlers that close the clan menus. Oil gains are tallied locally first and then reported
 * through CrewAdvance, which takes the local gain back out if the report fails.
 */
using Unity.Lang;
using UnityEngine;
using System.Collections;
using UnityEngine.SocialPlatforms;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using UnityEngine.UI;
using System;
using Boo.Lang.Runtime;

public partial class Game : MonoBehaviour
{
	/// <summary>
	/// Sets a negative OilStolen, shows a raid popup and ends the battle. When Random.value is at
	/// most 0.2 (about one call in five), the raider's upper-cased tag is put in parentheses before
	/// the name. Other languages get a localized generic message that has no name in it.
	/// </summary>
	public virtual void YouGotPlundered()
	{
		String raiderTag = String.Empty;

		if (UnityEngine.Random.value <= 0.2f) {
			raiderTag = "(" + AsyncRaidTag.ToUpper () + ")";
		}

		// Integer Random.Range excludes its upper bound, so the loss is 3 to 9 and is stored as a
		// negative number.
		OilStolen = -UnityEngine.Random.Range (3, 10);
		if (Settings.Language == "English") {
			Menu.Popup ("You were raided by " + raiderTag + AsyncRaidPlayerName + "!", 1.5f);
		}
		else {
			Menu.Popup (Loc.L ("Raided") + "! ", 1.5f);
		}
		StartCoroutine (EndBattle ());
	}

	public virtual void ClearRaidNotification()
	{
	}

	/// <summary>
	/// Maps a product message to a ruby amount from tuning values, rounded up with Ceil. Unknown
	/// messages credit zero but still release the trader hold. "boosts" adds no currency: it grants
	/// one boost per power-up button, repeated TuneBoostsInPack times. "propack" credits currency
	/// and also saves the top tool, upgrade and condition as both owned and active.
	/// </summary>
	public virtual void CompletePurchase(String message)
	{
		int amount = 0;
		if (message == "rubies0") {
			amount = (int)Mathf.Ceil (Menus.Tune ("TuneIAPAmount0"));
		} else if (message == "rubies1") {
			amount = (int)Mathf.Ceil (Menus.Tune ("TuneIAPAmount1"));
		} else if (message == "rubies2") {
			amount = (int)Mathf.Ceil (Menus.Tune ("TuneIAPAmount2"));
		} else if (message == "rubies3") {
			amount = (int)Mathf.Ceil (Menus.Tune ("TuneIAPAmount3"));
		} else if (message == "rubies4") {
			amount = (int)Mathf.Ceil (Menus.Tune ("TuneIAPAmount4"));
		} else if (message == "boosts") {
			for (var i = 0; i < Mathf.Round (Menus.Tune ("TuneBoostsInPack")); i++) {
				for (var j = 0; j < PowerupButtonBases.Length; j++) {
					AddBoosts (j);
				}
			}
		} else if (message == "propack") {
			amount = (int)Mathf.Ceil (Menus.Tune ("TuneIAPProAmount"));
			Saver.Set ("ProPack", true);
			// Length - 1 picks the last button of each array. Keys concatenate the indices, so
			// tool 4 with upgrade 2 writes "ToolCondition42".
			Saver.Set ("Tool", ToolButtons.Length - 1);
			Saver.Set ("ActiveTool", ToolButtons.Length - 1);
			Saver.Set ("ToolUpgrade" + (ToolButtons.Length - 1), ToolUpgradeButtons.Length - 1);
			Saver.Set ("ActiveToolUpgrade" + (ToolButtons.Length - 1), ToolUpgradeButtons.Length - 1);
			Saver.Set ("ToolCondition" + (ToolButtons.Length - 1) + (ToolUpgradeButtons.Length - 1), ToolConditionButtons.Length - 1);
			Saver.Set ("ActiveToolCondition" + (ToolButtons.Length - 1) + (ToolUpgradeButtons.Length - 1), ToolConditionButtons.Length - 1);
			Rows ["TradeProPack"].Row.SetActive (false);
		}
		// While the trader is active, the amount grows by TraderBonus percent and the int cast
		// truncates it. For example, 100 rubies with a bonus of 3 credits about 103.
		if (TraderTimer > 0) {
			AddCurrency ((int)(amount * (1 + TraderBonus * 0.01f)));
		} else {
			AddCurrency (amount);
		}

		// Clearing the hold lets tickTraders resume counting down. The failure and cancel
		// callbacks below clear it the same way.
		HoldTraderForIAP = false;
	}

	public virtual void UnibillPurchaseFailed()
	{
		HoldTraderForIAP = false;
	}

	public virtual void UnibillPurchaseCancelled()
	{
		HoldTraderForIAP = false;
	}

	public virtual void ForceTrader()
	{
		ForceTraderAppearance = true;
	}

	/// <summary>
	/// Each call advances the trader counter. Once the counter passes a saved random threshold, or
	/// an appearance is forced, the trader is shown for 120 ticks with a bonus. While the trader is
	/// active, this refreshes the m:ss countdown and shows bonus-scaled amounts on the purchase
	/// rows. Otherwise it shows the base amounts.
	/// </summary>
	public virtual void tickTraders()
	{
		// The counter only advances once trading is unlocked and Utils.isC4Mod() returns true.
		if(Saver.GetBoolean("UnlockedTrade") && Utils.isC4Mod()) {
			TradeCounter++;
		}

		// A stored threshold of zero means none has been drawn yet. A new one is drawn as 120–999
		// times TuneTraderAppearance and then read back as an int through Saver.
		int delayMult = Saver.GetInt("delayMult");

		if(delayMult == 0) {
			Saver.Set("delayMult", UnityEngine.Random.Range(120, 1000) * Menus.Tune("TuneTraderAppearance"));
			delayMult = Saver.GetInt("delayMult");
		}
		
		// The counter is written on every call, so its progress is kept in the save store between
		// appearances.
		Saver.Set("TradeCounter", TradeCounter);

		// Clearing ForceTraderAppearance makes a forced appearance happen only once. The counter
		// restarts and a fresh threshold is drawn for the next appearance.
		if(TradeCounter > delayMult || ForceTraderAppearance != null) {
			ForceTraderAppearance = null;
			TradeCounter = 0;
			Saver.Set("delayMult", UnityEngine.Random.Range(120, 1000) * Menus.Tune("TuneTraderAppearance"));

			TradeTrader.SetActive(true);
			TradeTrader.transform.SetSiblingIndex(3);

			if(ActivePane != "trade") {
				TradeNotification.SetActive(true);
			}

			// Range(2,5) yields 2, 3 or 4 percent.
			TraderBonus = UnityEngine.Random.Range(2,5);
			TraderTimer = 120;

			var r = UnityEngine.Random.value;
		}

		if(TraderTimer > 0) {
			int TradeTimeRemain = TraderTimer;
			// Integer division gives whole minutes. With 75 ticks left, m is 1 and s is 15, giving
			// "1:15". With 65 left, the zero pad gives "1:05".
			int m= Mathf.FloorToInt(TradeTimeRemain / 60);
			int s = TradeTimeRemain % 60;
			string lead = s.ToString();
			if(s < 10) {
				lead = "0" + s.ToString();
			}
			TradeTraderTimer.text = m.ToString() + ":" + lead;
			// The countdown pauses while a purchase is pending, so the bonus is still active when
			// CompletePurchase credits it.
			if(!HoldTraderForIAP) {
				TraderTimer--;
			}

			// The trader and its notification are hidden on the tick the timer reaches zero. Later
			// calls take the else branch.
			if(TraderTimer <= 0) {
				TradeTrader.SetActive(false);
				TradeNotification.SetActive(false);
			}

			for(int i = 0; i < IAPRows.Count; i++) {
				// Row i reads the tuning key TuneIAPAmount followed by i, so IAPRows must be
				// ordered to match those keys.
				IAPRows[i].Name.text = "+" + (Mathf.Ceil(Menus.Tune(("TuneIAPAmount" + i))) * (1 + TraderBonus*0.01f)).ToString();
			}
			// The pro pack description (product index 6) gets the bonus-scaled pro amount, rounded
			// and formatted with no decimals, then upper-cased.
			Rows["TradeProPack"].Name.text = Loc.ReplaceValue(App.IAPProducts[6].DescriptionLocalized(), Mathf.Round(Menus.Tune("TuneIAPProAmount") * (1 + TraderBonus*0.01f)).ToString("F0")).ToUpper();
			TradeTraderBonusValue.text = "+" + TraderBonus.ToString() + "%";
		}
		else {
			TradeTrader.SetActive(false);
			for(int i = 0; i < IAPRows.Count; i++) {
				IAPRows[i].Name.text = "+" + Mathf.Ceil(Menus.Tune(("TuneIAPAmount" + i))).ToString();
			}
			Rows["TradeProPack"].Name.text = Loc.ReplaceValue(App.IAPProducts[6].DescriptionLocalized(), Mathf.Round(Menus.Tune("TuneIAPProAmount")).ToString("F0")).ToUpper();

		}
		// The boost pack description (product index 5) is refreshed on every call, whatever the
		// trader state.
		Rows["TradeBoosts"].Top.text = Loc.ReplaceValue(App.IAPProducts[5].DescriptionLocalized(), Mathf.Round(Menus.Tune("TuneBoostsInPack")).ToString("F0")).ToUpper();
	}

	/// <summary>
	/// The Amount argument is not used; completing a video always starts the chest-shaking
	/// sequence.
	/// </summary>
	public virtual void CompletedRewardedVideo(int Amount)
	{
		StartCoroutine(new ShakeChestGenerator(this).GetEnumerator());
	}

	/// <summary>
	/// Only gains pulse the counter. Stopping the named coroutine before starting it restarts a
	/// running pulse instead of stacking two. The total is clamped to 0..999999 before saving, so
	/// 999990 + 50 stores 999999 and 20 - 50 stores 0.
	/// </summary>
	public virtual void AddCurrency(int Amount)
	{
		if(Amount > 0) {
			StopCoroutine("AnimateRuby");
			StartCoroutine("AnimateRuby");
		}

		int Quantity = (int)Mathf.Round(Mathf.Clamp(Saver.GetInt("Currency") + Amount,0f,999999));
		Saver.Set("Currency",Quantity);

		Saver.Save();
		TapRubyValue.text = Saver.GetInt("Currency").ToString();
	}

	/// <summary>
	/// Scales from 1 up to 1.5 over the first half and back down over the second. Because i
	/// advances at three times deltaTime, the pulse lasts about a third of a second. The final line
	/// resets the scale, since the last frame can stop short of 1. The fossil, oil and stone pulses
	/// follow the same shape.
	/// </summary>
	public virtual System.Collections.IEnumerator AnimateRuby()
	{
		var i = 0f;

		while(i < 1f) {
			if(i < 0.5f) {
				TapRubyValue.transform.localScale = Vector3.one * Mathf.Lerp(1f, 1.5f, i * 2);
			}
			else {
				TapRubyValue.transform.localScale = Vector3.one * Mathf.Lerp(1.5f, 1f, (i * 2) - 1);
			}
			yield return null;
			i += Time.deltaTime * 3f;
		}

		TapRubyValue.transform.localScale = Vector3.one;
	}

	/// <summary>
	/// Gold is added only when a CivID is stored or nothing has been stored yet. No label is
	/// refreshed here.
	/// </summary>
	public virtual void AddGold(int Amount)
	{
		if (Saver.Get ("CivID") != string.Empty || Saver.GetInt ("GoldStored") == 0) {
			Saver.Set ("GoldStored", Saver.GetInt ("GoldStored") + Amount);
			Saver.Save ();
		}
	}

	/// <summary>
	/// Trophies are clamped at zero with no upper bound. For a player with a CivID, a gain also
	/// updates the clan view label and is reported through CrewAdvance with zero skulls.
	/// </summary>
	public virtual void AddFossil(int Amount)
	{
		if(Amount > 0) {
			StopCoroutine("AnimateFossil");
			StartCoroutine("AnimateFossil");
		}

		int Quantity = (int)Mathf.Round(Mathf.Clamp(Saver.GetInt("Trophies") + Amount,0f,Mathf.Infinity));
		Saver.Set("Trophies",Quantity);

		Saver.Save();
		TapFossilValue.text = Saver.GetInt("Trophies").ToString();

		if(Amount > 0 &&  !string.IsNullOrEmpty(Saver.Get("CivID"))) {
			if (InCrewYourTrophies != null) {
				InCrewYourTrophies.text = Saver.GetInt ("Trophies").ToString();
			}

			StartCoroutine(CrewAdvance(0, Amount));
		}
	}

	public virtual System.Collections.IEnumerator AnimateFossil()
	{
		var i = 0f;

		while(i < 1f) {
			if(i < 0.5f) {
				TapFossilValue.transform.localScale = Vector3.one * Mathf.Lerp(1f, 1.5f, i * 2);
			}
			else {
				TapFossilValue.transform.localScale = Vector3.one * Mathf.Lerp(1.5f, 1f, (i * 2) - 1);
			}
			yield return null;
			i += Time.deltaTime * 3f;
		}

		TapFossilValue.transform.localScale = Vector3.one;
	}

	/// <summary>
	/// The change is applied locally first. Any nonzero change is then reported when a CivID is
	/// stored, and CrewAdvanceFailed subtracts a positive gain again if that report fails.
	/// </summary>
	public virtual void AddOil(int Amount)
	{
			if(Amount > 0) {
				StopCoroutine("AnimateOil");
				StartCoroutine("AnimateOil");
			}

			TallyOilLocally(Amount);


			if(Amount != 0 && !string.IsNullOrEmpty(Saver.Get("CivID"))) {
				StartCoroutine(CrewAdvance(Amount, 0));
			}
	}

	/// <summary>
	/// Writes skulls clamped at zero, saves, and refreshes both skull labels. It sends no server
	/// report, which is why rollbacks call it directly.
	/// </summary>
	public virtual void TallyOilLocally(int Amount)
	{
		int Quantity = (int)Mathf.Round(Mathf.Clamp(Saver.GetInt("Skulls") + Amount,0f,Mathf.Infinity));
		Saver.Set("Skulls",Quantity);

		Saver.Save();
		TapOilValue.text = Saver.GetInt("Skulls").ToString();

		if (InCrewYourSkulls != null) {
			InCrewYourSkulls.text = Saver.GetInt ("Skulls").ToString();
		}
	}

	public virtual System.Collections.IEnumerator AnimateOil()
	{
		var i = 0f;

		while(i < 1f) {
			if(i < 0.5f) {
				TapOilValue.transform.localScale = Vector3.one * Mathf.Lerp(1f, 1.5f, i * 2);
			}
			else {
				TapOilValue.transform.localScale = Vector3.one * Mathf.Lerp(1.5f, 1f, (i * 2) - 1);
			}
			yield return null;
			i += Time.deltaTime * 3f;
		}
		TapOilValue.transform.localScale = Vector3.one;
	}

	/// <summary>
	/// Fades the oil value and icon toward red and back over about a third of a second. Unlike the
	/// scale pulses, it leaves the last interpolated colors in place when it finishes.
	/// </summary>
	public virtual System.Collections.IEnumerator OilFlashRed()
	{
		var i = 0f;

		while(i < 1f) {
			if(i < 0.5f) {
				TapOilValue.color = Color32.Lerp(ResourceValueColor, new Color32(255, 0, 0, 255), i * 2);
				TapOilIcon.color = Color.Lerp(Color.white, Color.red, i * 2);
			}
			else {
				TapOilValue.color = Color32.Lerp(new Color32(255, 0, 0, 255), ResourceValueColor, (i * 2) - 1);
				TapOilIcon.color = Color.Lerp(Color.red, Color.white, (i * 2) - 1);
			}
			yield return null;
			i += Time.deltaTime * 3f;
		}
	}

	public virtual void AddStone(int Amount)
	{
		// The int cast truncates rather than rounds. The label text comes from ConvertToK1 with
		// 100000 as its second argument.
		int Quantity = (int)Mathf.Clamp(Saver.GetInt("Stone") + Amount,0f,Mathf.Infinity);
		Saver.Set("Stone",Quantity);

		TapStoneValue.text = ConvertToK1(Quantity, 100000);

		if(Amount > 0) {
			StopCoroutine("AnimateStone");
			StartCoroutine("AnimateStone");
		}

		//Handle career board
		Saver.Set("CareerStone", Saver.GetFloat("CareerStone") + (Amount * 1f / 1000f));

		// TimeSinceStoneReport is only reset here. Once it exceeds 120, the floored career stone
		// and the absolute UsableDepth are submitted. The stone board is skipped while the career
		// total is below one thousand.
		if(Saver.GetInt("TimeSinceStoneReport") > 120) {
			Saver.Set("TimeSinceStoneReport", 0);

			if(Mathf.Floor(Saver.GetFloat("CareerStone")) > 0) {
				Menus.HighScore("boardStone", (int)(Mathf.Floor(Saver.GetFloat("CareerStone"))));
			}
			Menus.HighScore("boardDepth", (int)(Mathf.Round(Mathf.Abs(UsableDepth))));
		}

		// Shows the rate prompt once. It needs a single gain over 500, depth level 3 or more,
		// depth progress strictly between 0.5 and 0.8, English language and no open popup. The
		// flag is saved straight away so the prompt cannot reappear.
		if(!Saver.GetBoolean("SeenRatePopup") && Amount > 500 && DepthLevel() >= 3 && DepthProgress() > 0.5f && DepthProgress() < 0.8f && Settings.Language == "English" && !PopupMenu.activeInHierarchy) {
			if(Settings.Language == "English") {
				Menu.Popup(string.Empty,"Would you like to rate CivMiner and earn +20 rubies? This is the only time I will ask!","  +20",Loc.L("No"),PopupRubySprite,RatePopup,2);
			}
			else {
				Menu.Popup(string.Empty, Loc.L("RateHead") + " " + Loc.L("RateBody" ),"  +20",Loc.L("No"),PopupRubySprite,RatePopup,2);
			}
			Saver.Set("SeenRatePopup", true);
			Saver.Save();
		}
	}

	public virtual System.Collections.IEnumerator AnimateStone()
	{
		var i = 0f;

		while(i < 1f) {
			if(i < 0.5f) {
				TapStoneValue.transform.localScale = Vector3.one * Mathf.Lerp(1f, 1.5f, i * 2);
			}
			else {
				TapStoneValue.transform.localScale = Vector3.one * Mathf.Lerp(1.5f, 1f, (i * 2) - 1);
			}
			yield return null;
			i += Time.deltaTime * 3f;
		}

		TapStoneValue.transform.localScale = Vector3.one;
	}

	public virtual void AddXP(int Change)
	{
	}

	/// <summary>
	/// Reads the reply by position. Field 0 is the crew ID, 1 the name, and 2 and 3 are your index
	/// and the admin's index in the member list. Then come 4 the members, 5 the invite code, 7 the
	/// icon, 8 the tag, 9 the motto, 10 the private flag, 11 the founding date and 12 the conquest
	/// seconds. Field 6 is not read. Fewer than 13 fields returns false with nothing changed, and
	/// int.Parse throws on non-numeric text.
	/// </summary>
	public virtual bool ParseYourCrew(string Data)
	{
		print (Data);
		string[] RawResult = Regex.Split(Data, ";");

		if (RawResult.Length >= 13) {
			YourCrew.ID = int.Parse(RawResult[0]);
			Saver.Set ("CrewID", YourCrew.ID);

			YourCrew.Name = Menus.NUnEscapeURL(RawResult[1]);
			YourCrew.IndexYou = int.Parse(RawResult[2]);
			YourCrew.IndexAdmin = int.Parse(RawResult[3]);

			if (YourCrew.IndexYou == YourCrew.IndexAdmin) {
				YourCrew.IsAdmin = true;
			} else {
				YourCrew.IsAdmin = false;
			}

			ClanArtifactCache = null;

			string crewArtifacts = string.Empty;
			int yourMemberID = 0;
			int adminMemberID = 0;

			// Members are separated by "^". Each member holds comma-separated ID, name, skulls,
			// trophies and dash-joined artifacts, and any missing trailing values keep the
			// CrewMember defaults.
			String[] MinerGroups = Regex.Split (RawResult [4], "\\^");
			YourCrew.Trophies = 0;
			YourCrew.Skulls = 0;
			List<CrewMember> UnsortedMembers = new List<CrewMember> ();
			for (int i = 0; i < MinerGroups.Length; ++i) {
				String[] MinerValues = Regex.Split (MinerGroups [i], ",");
				CrewMember curMiner = new CrewMember();
				for (int j = 0; j < MinerValues.Length; ++j) {
					if(j == 0) {
						curMiner.ID = int.Parse(MinerValues [j]);
					}
					else if(j == 1) {
						curMiner.Name = Menus.NUnEscapeURL(MinerValues [j]);
					}
					else if(j == 2) {
						curMiner.Skulls = int.Parse(MinerValues [j]);
					}
					else if(j == 3) {
						curMiner.Trophies = int.Parse(MinerValues [j]);
					}
					else if (j == 4) {
						// Other members' artifacts build a string such as "Name,3,105~Other,7" for
						// CrewArtifacts. Your own artifacts go to AddArtifacts instead. Values
						// above 100 are passed minus 100 with the flag set, so 105 becomes 5
						// flagged.
						String[] MemberArtifacts = Regex.Split(MinerValues[j],"-");
						if(MemberArtifacts.Length > 0 && MemberArtifacts[0] != "") {
							if(i != YourCrew.IndexYou) {
								if(crewArtifacts != string.Empty) {
									crewArtifacts += "~";
								}
								crewArtifacts += curMiner.Name;
								curMiner.Artifacts = new int[MemberArtifacts.Length];
							}
							for(int k=0; k < MemberArtifacts.Length; k++) {
								if(i != YourCrew.IndexYou) {
									crewArtifacts += ","; 
									crewArtifacts += MemberArtifacts[k];
								}
								else if(int.Parse(MemberArtifacts[k]) > 100) {
									StartCoroutine(AddArtifacts(int.Parse(MemberArtifacts[k]) - 100, true, false));
								}
								else {
									StartCoroutine(AddArtifacts(int.Parse(MemberArtifacts[k]), false, false));
								}
							}
						}
					}
				}

				// Server values replace your local trophy and skull totals and their labels.
				if(i == YourCrew.IndexYou) {
					yourMemberID = curMiner.ID;
					Saver.Set("Trophies",curMiner.Trophies);
					Saver.Set("Skulls",curMiner.Skulls);
					TapOilValue.text = curMiner.Skulls.ToString();
					TapFossilValue.text = curMiner.Trophies.ToString();
				}
				if(i == YourCrew.IndexAdmin) {
					adminMemberID = curMiner.ID;
					YourCrew.AdminName = curMiner.Name;
				}

				UnsortedMembers.Add (curMiner);
				YourCrew.Trophies += curMiner.Trophies;
				YourCrew.Skulls += curMiner.Skulls;
			}


			Saver.Set("CrewArtifacts", crewArtifacts);

			// Sorting reorders members, so IndexYou and IndexAdmin, which pointed into server
			// order, are remapped by matching member IDs. Each member is copied into a new
			// CrewMember, but the Artifacts array reference is shared with the copy.
			UnsortedMembers.Sort(CrewSortMembers);
			YourCrew.Members = new CrewMember[UnsortedMembers.Count];
			for (int i = 0; i < UnsortedMembers.Count; ++i) {
				YourCrew.Members [i] = new CrewMember ();
				YourCrew.Members [i].ID = UnsortedMembers [i].ID;
				YourCrew.Members [i].Name = UnsortedMembers [i].Name;
				YourCrew.Members [i].Trophies = UnsortedMembers [i].Trophies;
				YourCrew.Members [i].Skulls = UnsortedMembers [i].Skulls;
				YourCrew.Members [i].Artifacts = UnsortedMembers [i].Artifacts;

				// update index variables based on actual member IDs
				if (YourCrew.Members [i].ID == yourMemberID) {
					YourCrew.IndexYou = i;
				}
				if (YourCrew.Members [i].ID == adminMemberID) {
					YourCrew.IndexAdmin = i;
				}
			}
			CrewMembers = YourCrew.Members.Length;

			Saver.Set ("CrewMembers", CrewMembers);


			YourCrew.InviteCode = RawResult [5];
			Saver.Set ("CrewInviteCode", YourCrew.InviteCode);

			// The icon is clamped into CrewIcons' range, so an out-of-range value still indexes a
			// valid icon.
			YourCrew.Icon = Mathf.Clamp (int.Parse (RawResult [7]), 0, CrewIcons.Length - 1);

			YourCrew.Tag = Menus.NUnEscapeURL(RawResult [8]);
			YourCrew.Motto = Menus.NUnEscapeURL (RawResult [9]);
			Saver.Set ("CrewTag", YourCrew.Tag);

			if (RawResult [10] == "1") {
				YourCrew.IsPrivate = true;
			} else {
				YourCrew.IsPrivate = false;
			}

			YourCrew.FoundingDate = RawResult [11];

			ConquestSecondsRemaining = int.Parse(RawResult [12]);

			Saver.Save ();

			// Reset to -1 after every successful parse. CrewAdvance sends ToolPowerSaved minus the
			// current Energy as power used.
			ToolPowerSaved = -1;

			return true;
		} else {
			return false;
		}
	}

	/// <summary>
	/// Sorts in descending order: more trophies first, and more skulls first on ties. For example,
	/// 10 trophies sorts before 8. Comparing b to a is what reverses the order.
	/// </summary>
	public virtual int CrewSortMembers(CrewMember a, CrewMember b)
	{
		int aVal = a.Trophies;
		int bVal = b.Trophies;

		// if trophies are the same, compare skulls
		if (aVal == bVal) {
			aVal = a.Skulls;
			bVal = b.Skulls;
		}

		return bVal.CompareTo (aVal);
	}

	/// <summary>
	/// Crews are separated by "~", and a "0" entry adds an empty placeholder Crew. Other entries
	/// need nine ";" fields: admin, name, member count, icon, tag, motto, ID, private flag, and
	/// "skulls,trophies". Any short entry returns false, leaving the list partly filled.
	/// </summary>
	public virtual bool ParseUnfilled(string Data)
	{
		ParsedUnfilledCrew = new List<Crew>();
		string[] RawResult = Regex.Split(Data, "~");


		for(int i=0;i<RawResult.Length; i++) {
			if(RawResult[i] == "0") {
				Crew curCrew = new Crew();
				ParsedUnfilledCrew.Add(curCrew);
			}
			else {
				string[] SingleCrew = Regex.Split(RawResult[i], ";");

				if(SingleCrew.Length >= 9) {
					Crew curCrew = new Crew();

					curCrew.AdminName = Menus.NUnEscapeURL(SingleCrew[0]);
					curCrew.Name = Menus.NUnEscapeURL(SingleCrew[1]);
					// The member count only sizes an array of null entries; no member data is
					// parsed for these crews.
					curCrew.Members = new CrewMember[int.Parse(SingleCrew[2])];
					curCrew.Icon = Mathf.Clamp(int.Parse(SingleCrew[3]), 0, CrewIcons.Length - 1);
					curCrew.Tag = Menus.NUnEscapeURL(SingleCrew[4]);
					curCrew.Motto = Menus.NUnEscapeURL(SingleCrew[5]);
					curCrew.ID = int.Parse(SingleCrew[6]);
					if(SingleCrew[7] == "1") {
						curCrew.IsPrivate = true;
					}
					string[] CrewArtifactFootprint = Regex.Split(SingleCrew[8],",");
					curCrew.Skulls = int.Parse(CrewArtifactFootprint[0]);
					curCrew.Trophies = int.Parse(CrewArtifactFootprint[1]);

					ParsedUnfilledCrew.Add(curCrew);
				}
				else {
					return false;
				}
			}
		}

		if(ParsedUnfilledCrew.Count > 0) {
			return true;
		}
		else {
			return false;
		}
	}

	/// <summary>
	/// Closes every clan menu and cancels the pending cost subtraction. Shows a localized error and
	/// sets the same three timers to 55 as CrewFormatError.
	/// </summary>
	public virtual void CrewConnectionError()
	{
		print ("CrewConnectionError()");
		NeedToSubtractCost = false;
		CrewLoadingWheel.SetActive(false);
		CrewOutMenu.SetActive(false);
		CrewInMenu.SetActive(false);
		Menu.Popup(Loc.L("Error") + ". " + Loc.L("TryLater") + ".");
		TimeSinceLastCrewButton = 55;
		LastConquestBoardUpdate = 55;
		LastCareerBoardUpdate = 55;
	}

	/// <summary>
	/// The appended code identifies the caller: "0" for the open-clan list, "1" for CheckCrew and
	/// "2" for the invite search.
	/// </summary>
	public virtual void CrewFormatError(string ErrorCode)
	{
		NeedToSubtractCost = false;
		CrewLoadingWheel.SetActive(false);
		CrewOutMenu.SetActive(false);
		CrewInMenu.SetActive(false);
		Menu.Popup(Loc.L("Error") + ". " + Loc.L("TryLater") + ". (" + ErrorCode + ")");
		TimeSinceLastCrewButton = 55;
		LastConquestBoardUpdate = 55;
		LastCareerBoardUpdate = 55;
	}

	/// <summary>
	/// Marks clans unlocked, spends CrewReq stone through a negative AddStone, then starts the crew
	/// check.
	/// </summary>
	public virtual void GainedCrewUpgrade()
	{
		Saver.Set("UnlockedCrew", true);
		AddStone(-CrewReq);
		StartCoroutine(CrewCheck());
	}

	/// <summary>
	/// Posts identity and current totals. A reply that ParseYourCrew accepts opens the in-clan
	/// menu. The board timers are set to 55 whichever way the call ends.
	/// </summary>
	public virtual System.Collections.IEnumerator CheckCrew()
	{
		WWWFplus Call = new WWWFplus("http://game-server.example/System/CivMiner/CheckCrew.php");
		Call.data.AddField("CivID", Saver.Get("CivID"));
		Call.data.AddField("UserNum", Saver.GetInt("UserNum"));
		Call.data.AddField("Trophies", Saver.GetInt("Trophies"));
		Call.data.AddField("Skulls", Saver.GetInt("Skulls"));
		yield return Call.www;
		if (string.IsNullOrEmpty(Call.www.error)) {
			print ("CheckCrew(): " + Call.www.text);
			if (ParseYourCrew (Call.www.text)) {
				CrewLoadingWheel.SetActive (false); 
				CrewOutMenu.SetActive (false);
				CrewInMenu.SetActive (true);
			} else {
				CrewFormatError ("1");
			}
		} else {
			CrewConnectionError();
		}

		LastConquestBoardUpdate = 55;
		LastCareerBoardUpdate = 55;
	}

	/// <summary>
	/// Posts the earned amounts together with the current solo totals. The reply is printed before
	/// the error check, so failures are printed too.
	/// </summary>
	public virtual System.Collections.IEnumerator CrewAdvance(int SkullsEarned, int TrophiesEarned)
	{
		WWWFplus Call;
		Call = new WWWFplus("http://game-server.example/System/CivMiner/CrewAdvanceSubtractCost.php");
		Call.data.AddField("CrewID", Saver.GetInt("CrewID"));
		Call.data.AddField ("SoloTrophies", Saver.GetInt ("Trophies"));
		Call.data.AddField ("SoloSkulls", Saver.GetInt ("Skulls"));
		Call.data.AddField ("SkullsEarned", SkullsEarned);
		Call.data.AddField ("TrophiesEarned", TrophiesEarned);
		// subtract tool power
		Call.data.AddField ("KilowattsUsedSinceLastAdvance", (ToolPowerSaved-Saver.GetFloat("Energy")).ToString());

		yield return Call.www;
		print ("CrewAdvance(): " + Call.www.text);
		if (string.IsNullOrEmpty(Call.www.error)) {
			if (ParseYourCrew (Call.www.text)) {
				ToolPowerSaved = -1;
				NeedToSubtractCost = false;
			} else {
				CrewAdvanceFailed (SkullsEarned, TrophiesEarned);
			}
		}
		else {
			CrewAdvanceFailed (SkullsEarned, TrophiesEarned);
		}
	}

	/// <summary>
	/// Only positive skull gains are rolled back; trophies earned are left as they are.
	/// </summary>
	public virtual void CrewAdvanceFailed(int SkullsEarned, int TrophiesEarned)
	{
		if (SkullsEarned > 0) {
			TallyOilLocally (-SkullsEarned);
		}
	}

	/// <summary>
	/// An empty reply means no open clans exist. It shows a popup, resets the search controls and
	/// returns to the out-of-clan menu.
	/// </summary>
	public virtual System.Collections.IEnumerator CrewUnfilled()
	{
		WWW Call = new WWW("http://game-server.example/System/CivMiner/CrewUnfilled.php");
		yield return Call;
		if (string.IsNullOrEmpty(Call.error)) {
			print ("CrewUnfilled(): " + Call.text);
			if (Call.text == string.Empty) {
				Menu.Popup ("No available clans. Create your own!");
				CrewSearchButton.interactable = false;
				CrewSearchCancelButton.interactable = false;
				CrewSearchInput.text = string.Empty;
				CrewLoadingWheel.SetActive (false);
				CrewOutMenu.SetActive (true);
			} else if (ParseUnfilled (Call.text)) {
				CrewSearchButton.interactable = false;
				CrewSearchCancelButton.interactable = false;
				CrewSearchInput.text = string.Empty;
				ListJoinableCrews (ParsedUnfilledCrew, false);
			} else {
				CrewFormatError ("0");
			}
		} else {
			CrewConnectionError();
		}
	}

	/// <summary>
	/// Sends the typed invite code. A reply of "0" means no match, and the view falls back to the
	/// cached UnfilledCrews list. Otherwise the parsed results are listed with the search flag set.
	/// </summary>
	public virtual System.Collections.IEnumerator SearchCrew()
	{
		CrewOutMenu.SetActive(false);
		CrewLoadingWheel.SetActive(true);
		CrewSearchButton.interactable = false;
		String InviteCode = CrewSearchInput.text;
		print ("SearchCrew(): " + InviteCode);
		WWWForm Form = new WWWForm ();
		Form.AddField ("InviteCode", InviteCode);
		WWW Call = new WWW("http://game-server.example/System/CivMiner/CrewSearch.php",Form);
		yield return Call;
		if (string.IsNullOrEmpty(Call.error)) {
			if (Call.text == "0") {
				Menu.Popup (Loc.L ("NoCode"));
				CrewSearchButton.interactable = false;
				ListJoinableCrews (UnfilledCrews, false);
			} else if (ParseUnfilled (Call.text)) {
				CrewSearchButton.interactable = false;
				ListJoinableCrews (ParsedUnfilledCrew, true);
			} else {
				CrewFormatError ("2");
			}
		} else {
			CrewConnectionError();
		}
	}

	public virtual void SearchCrewButton()
	{
		StartCoroutine (SearchCrew ());
	}

	public virtual void SearchCrewCancel()
	{
		CrewSearchButton.interactable = false;
		CrewSearchCancelButton.interactable = false;
		CrewSearchInput.text = string.Empty;
		ListJoinableCrews (UnfilledCrews, false);
	}

	/// <summary>
	/// Filters the input through KeyboardLetNum first. Cancel is enabled when there is text or
	/// while search results are shown. Search is enabled only at exactly 8 characters.
	/// </summary>
	public virtual void CrewCheckSearchCode()
	{
		CrewSearchInput.text = Menu.KeyboardLetNum(CrewSearchInput.text);
		if (CrewSearchInput.text.Length > 0 || ViewingSearchResults) {
			CrewSearchCancelButton.interactable = true;
		} else {
			CrewSearchCancelButton.interactable = false;
		}
		if (CrewSearchInput.text.Length == 8) {
			CrewSearchButton.interactable = true;
		} else {
			CrewSearchButton.interactable = false;
		}
	}
}
