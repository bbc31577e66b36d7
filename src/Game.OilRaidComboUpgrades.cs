/*
 * Runs the oil raid minigame, the tap combo counter and the tool and boost upgrade screens for the
 * Game class. A raid goes from RaidButtonEvent through matchmaking into invade, which resets the
 * shared raid fields (OilProgress, OilStolen, RaidActive) and starts OilBattle by name. The
 * opponent's loop in OilBattle and the player's taps push OilProgress in opposite directions, and
 * OilPumpUpdate turns a full or emptied pipe into a gained or lost barrel. EndBattle then moves
 * the result into saved totals and calls ShowOil. The tool methods read saved tool, upgrade and
 * condition keys and pass them to ShowTool.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

#pragma warning disable 618

public partial class Game : MonoBehaviour
{
	public virtual void ShowOil()
	{
		// The locked row shows while oil is not unlocked or CrewID is 0; otherwise the menu shows,
		// and the tutorial flag is saved before the popup so it appears only once.
		if (Saver.GetBoolean("UnlockedOil") == false || Saver.GetInt("CrewID") == 0)
		{
			OilRow.SetActive(true);
			OilMenu.SetActive(false);
		}
		else
		{
			OilRow.SetActive(false);
			OilMenu.SetActive(true);

			if (Saver.GetBoolean("SeenOilExplanation") == false)
			{
				Saver.Set("SeenOilExplanation", true);
				Saver.Save();
				Menu.Popup(Loc.L("Tut22"), 1);
			}
		}
		
		// int.ToString already writes the minus sign, so only values of zero or more get a "+": 3
		// gives "+3", 0 gives "+0" and -2 gives "-2".
		int OilGained = Saver.GetInt("OilGainedCareer");
		if (OilGained >= 0) 
		{
			OilGainedValue.text = "+" + OilGained;
		}
		else
		{
			OilGainedValue.text = OilGained.ToString();
		}
		
		// Clamp with Mathf.Infinity is the float overload, so the ratio divides in floats (one win
		// and one loss show 0.50). Clamping the total to at least 1 keeps a player with no
		// raids from dividing by zero.
		OilWinRatio.text = (Saver.GetInt("OilWins") / Mathf.Clamp(Saver.GetInt("OilLosses") + Saver.GetInt("OilWins"), 1, Mathf.Infinity)).ToString("F2");
	}
	public virtual void RaidButtonEvent()
	{
		StartCoroutine(StartRaid());
	}
	public virtual IEnumerator StartRaid()
	{
		// Matchmaking asks Raid.php for an opponent and invades on a good reply.
		return new MatchmakeRaidGenerator(this).GetEnumerator();
	}
	public virtual void invade(int CivSizeIndex, string OpponentRulerName, string OpponentCivName, string OpponentTag, int OpponentCrewIcon)
	{
		RaidActive = true;
		// EndBattle sets this flag back to false.
		Saver.Set("RaidInProgress", true);
		Saver.Save();
		
		ConquestRaidMenu.SetActive(true);
		
		OilRaidButton.interactable = false;
		
		Color SelectColor = OilRaidButtonText.color;
		SelectColor.a = 0.2f;
		OilRaidButtonText.color = SelectColor;
		
		// An async raid starts with the pipe full (1) and a live raid starts it empty (0).
		if (AsyncRaid == false)
		{
			OilProgress = 0;
		}
		else
		{
			OilProgress = 1;
		}
		
		OilStolen = 0;
		
		AudioFanfare.Play();
		
		string Tag = "";
		
		// Random.value <= 0.2 means about one opponent in five shows no crew icon, so the name is
		// centred and Tag stays empty for GetProperRulerName.
		if (Random.value <= 0.2f)
		{
			ConquestRaidAdjustAlign.childAlignment = TextAnchor.MiddleCenter;
			ConquestRaidCrewIcon.gameObject.SetActive(false);
		}
		else
		{
			ConquestRaidAdjustAlign.childAlignment = TextAnchor.MiddleLeft;
			ConquestRaidCrewIcon.gameObject.SetActive(true);
			ConquestRaidCrewIcon.sprite = CrewIcons[OpponentCrewIcon];
			ConquestRaidCrewTag.text = OpponentTag;
			Tag = OpponentTag;
		}
		ConquestRaidCivName.text = GetProperCivName(civSizes[CivSizeIndex].min_pop + 10, OpponentCivName);
		ConquestRaidRulerName.text = GetProperRulerName(OpponentRulerName, Tag);
		
		OilTapText.gameObject.SetActive(true);
		
		// It is started by string name because EndBattle stops it with StopCoroutine("OilBattle"),
		// and a stop by name only matches a coroutine started by name.
		StartCoroutine("OilBattle");
	}
	public virtual IEnumerator OilBattle()
	{
		// The opponent starts pumping after 2 to 20 seconds in a live raid, or after 0.1 to 1
		// second in an async one.
		float ArrivalDelay = Random.Range(2.0f, 20.0f);
		
		if (AsyncRaid == true)
		{
			ArrivalDelay = Random.Range(0.1f, 1.0f);
		}
		
		// Skill scales the wait between opponent pumps, which is 0.05 to 0.10 seconds times Skill.
		// Skill 1 allows up to 20 pumps a second and Skill 4 as few as 2.5. At 0.05 per pump, 20
		// pumps drain a full pipe.
		float Skill = Random.Range(1.0f, 4.0f);
		
		float Counter = 0;
		int Duration = RaidDuration;
		
		float Delay = 0;
		
		float ArrivalCounter = 0;
		float DelayCounter = 0;
		float SaveCounter = 0;
		
		while (true)
		{
			Counter += Time.deltaTime;
			ArrivalCounter += Time.deltaTime;
			DelayCounter += Time.deltaTime;
		
			SaveCounter += Time.deltaTime;
		
			if (ArrivalCounter > ArrivalDelay)
			{
				if (DelayCounter > Delay)
				{
					Delay = Random.Range(0.05f, 0.10f) * Skill;
					DelayCounter = 0;
					
					OilProgress -= 0.05f;
					
					StartCoroutine(OilPumpDown());
				}
			}
			
			// With Duration 90 and Counter 75.4, 14.6 seconds remain, which gives 0 minutes and 14
			// seconds and shows "0:14". Seconds under 10 get a leading zero.
			int numminutes = (int)Mathf.Floor((Duration - Counter) / 60);
			int numseconds = (int)((Duration - Counter) % 60);
			
			string SecondText = numseconds.ToString();
			
			if (numseconds < 10)
			{
				SecondText = "0" + numseconds;
			}
			OilTimer.text = numminutes + ":" + SecondText;
			
			// About once a second, the rounded time left and the current OilStolen are saved.
			if (SaveCounter > 1)
			{
				SaveCounter = 0;
				
				Saver.SetInt("RaidRemaining", Mathf.Round(Duration - Counter));
				
				Saver.Set("RaidProgress", OilStolen);
				Saver.Save();
			}
			
			OilPumpUpdate();
			
			// EndBattle stops this coroutine by name.
			if (Counter >= Duration)
			{
				StartCoroutine(EndBattle());
			}
			
			// While an async raid has not yet reached AsyncRaidTimePassed, the loop goes round
			// again without yielding. The elapsed time is replayed in steps of this frame's
			// deltaTime within a single frame.
			if (AsyncRaid == true)
			{
				if (Counter < AsyncRaidTimePassed)
				{
					continue;
				}
			}
			
			yield return null;
		}
	}
	public virtual IEnumerator OilPumpDown()
	{
		// The opponent's pump shows its pressed sprite for one frame plus 0.05 seconds.
		OilPumpOpp.sprite = OilPumpPressedSprite;
		
		yield return null;
		yield return new WaitForSeconds(0.05f);
		
		OilPumpOpp.sprite = OilPumpSprite;
	}
	public virtual void OilPumpButtonPressed()
	{
		// The flag lets one press count per frame; OilPumpButtonDelay sets it again after a single
		// yield.
		if (AllowOilPumpButtonPress == false)
		{
			return;
		}
		
		AllowOilPumpButtonPress = false;
		
		OilProgress += 0.05f;
		OilPumpUpdate();
		
		StartCoroutine(OilPumpButtonDelay());
	}
	public virtual IEnumerator OilPumpButtonDelay()
	{
		yield return null;
		
		AllowOilPumpButtonPress = true;
	}
	public virtual void OilPumpUpdate()
	{
		// The bulge x is OilProgress * (panel width - 58). With width 558 and progress 0.5, x is
		// 250, and at progress 1 it is width - 58.
		float Progress = OilPipeBulgePanel.rect.width * OilProgress - 58 * OilProgress;

		Vector2 AnchorPosition = OilPipeBulge.anchoredPosition;
		AnchorPosition.x = Progress;
		OilPipeBulge.anchoredPosition = AnchorPosition;

		// The bulge is placed before the wrap, so it shows the overflowed value for this call.
		// Passing 1 banks a barrel and restarts at 0. Dropping below 0 loses a barrel and refills
		// to 1, so OilStolen can go negative.
		if (OilProgress > 1)
		{
			OilProgress = 0;
			OilStolen += 1;
		}
		else if (OilProgress < 0)
		{
			OilProgress = 1;
			OilStolen -= 1;
		}
		
		if (OilStolen >= 0)
		{
			OilStolenValue.text = "+" + OilStolen;
		}
		else
		{
			OilStolenValue.text = OilStolen.ToString();
		}
		
		PlunderOil.text = OilStolenValue.text;
	}
	public virtual IEnumerator EndBattle()
	{
		// The final count is drawn again because the last OilPumpUpdate ran inside the stopped
		// loop.
		if (OilStolen >= 0)
		{
			OilStolenValue.text = "+" + OilStolen;
		}
		else
		{
			OilStolenValue.text = OilStolen.ToString();
		}
		PlunderOil.text = OilStolenValue.text;
		
		RaidActive = false;
		
		StopCoroutine("OilBattle");
		
		PlunderCamera.gameObject.SetActive(true);
		
		PlunderExitButton.interactable = false;
		PlunderMenu.SetActive(true);
		
		Saver.Set("RaidInProgress", false);
		
		// A positive count is a win and a negative count a loss; zero is a draw and adds to
		// neither tally.
		if (OilStolen > 0)
		{
			PlunderSource.Play();
			PlunderTitle.text = Loc.L("Victory").ToUpper();
		
			Saver.Set("OilWins", Saver.GetInt("OilWins") + 1);
		}
		else if (OilStolen < 0)
		{
			AudioGong.Play();
			PlunderTitle.text = Loc.L("Defeat").ToUpper();
		
			Saver.Set("OilLosses", Saver.GetInt("OilLosses") + 1);
		}
		else
		{
			AudioGong.Play();
			PlunderTitle.text = Loc.L("Draw").ToUpper();
		}
		
		// This is cleared so the next invade starts a live raid.
		AsyncRaid = false;
		
		AddOil(OilStolen);
		
		ConquestRaidMenu.SetActive(false);
		
		// The exit button stays locked for one second. The career total and the save only happen
		// after that wait.
		yield return new WaitForSeconds(1);
		
		PlunderExitButton.interactable = true;
		
		Saver.Set("OilGainedCareer", Saver.GetInt("OilGainedCareer") + OilStolen);
		Saver.Save();
		
		ShowOil();
	}
	public virtual void AddCombo(int Num)
	{
		if (Num > 0)
		{
			Saver.Set("GotCombo", true);
			
			// The combo tip shows only after the player has had a combo and then lost one.
			if (Saver.GetBoolean("SeenCombo") == false && Saver.GetBoolean("LostCombo") == true)
			{
				Saver.Set("SeenCombo", true);
				Menu.Popup(Loc.L("Tut5"), 1.5f);
			}
			
			Combo += 1;
		}
		else
		{
			if (Saver.GetBoolean("GotCombo"))
			{
				Saver.Set("LostCombo", true);
			}
			
			Combo = 0;
		}
		// Combo is kept between 0 and 10, so the multiplier tops out at 2.0x.
		Combo = Mathf.Clamp(Combo, 0, 10);
		
		if (Combo == 0)
		{
			StopCoroutine("FadeCombo");
			StartCoroutine("FadeCombo", 0.0f);
		}
		else
		{
			TapCombo.gameObject.SetActive(true);
			
			// The multiplier is 1 + Combo * 0.1, so Combo 3 reads "1.3x combo".
			TapCombo.text = (1+Combo*0.1f).ToString("F1") + "x " + Loc.L("Combo").ToLower();
			
			StopCoroutine("AnimateCombo");
			StartCoroutine("AnimateCombo");
			
			StopCoroutine("FadeCombo");
			StartCoroutine("FadeCombo", 1.0f);
			
			// The colour moves from yellow toward red and is fully red at Combo 10.
			TapCombo.gameObject.SendMessage("GradientColor", Color.Lerp(Color.yellow, Color.red, Mathf.Clamp(Combo * 0.1f, 0, 1.0f)), SendMessageOptions.DontRequireReceiver);
		}
	}
	public virtual IEnumerator AnimateCombo()
	{
		float y = 0;
		
		// y rises by 3 per second, so the label grows to double size in about 1/6 second and
		// shrinks back in the next 1/6 second.
		while (y < 1.0f)
		{
			if (y < 0.5f)
			{
				TapComboRect.localScale = Vector3.one * Mathf.Lerp(1, 2, y*2);
			}
			else
			{
				TapComboRect.localScale = Vector3.one * Mathf.Lerp(2, 1, y*2 - 1);
			}
			
			yield return null;
			
			y += Time.deltaTime * 3;
		}
		
		TapComboRect.localScale = Vector3.one;
	}
	public virtual IEnumerator FadeCombo(float Target)
	{
		// The label fades out at 2 alpha per second and in at 6 per second. The last step can
		// overshoot, so alpha is then set exactly to Target.
		if (TapCombo.color.a > Target)
		{
			while (TapCombo.color.a > Target)
			{
				TapCombo.color = new Color(TapCombo.color.r, TapCombo.color.g, TapCombo.color.b, TapCombo.color.a - Time.deltaTime*2);
				
				yield return null;
			}
			
			TapCombo.color = new Color(TapCombo.color.r, TapCombo.color.g, TapCombo.color.b, Target);
		}
		
		if (TapCombo.color.a < Target)
		{
			while (TapCombo.color.a < Target)
			{
				TapCombo.color = new Color(TapCombo.color.r, TapCombo.color.g, TapCombo.color.b, TapCombo.color.a + Time.deltaTime*6);
				
				yield return null;
			}
			
			TapCombo.color = new Color(TapCombo.color.r, TapCombo.color.g, TapCombo.color.b, Target);
		}
	}
	public virtual IEnumerator PickupSound(int NumPicked)
	{
		// At most 4 pickup sounds play, each 0.02 to 0.04 seconds apart.
		NumPicked = Mathf.Clamp(NumPicked, 0, 4);
		
		for (int i = 0; i < NumPicked; i += 1)
		{
			PickupSource.Play();
		
			yield return new WaitForSeconds(Random.Range(0.02f, 0.04f));
		}
	}
	public virtual void ChangeToolCategory(int Cat)
	{
		for (int i = 0; i < ToolCategoryTabs.Length; i += 1)
		{
			// The selected tab is made non-interactable, which marks it as the current one.
			if (i == Cat)
			{
				ToolCategoryTabs[i].interactable = false;
			}
			else
			{
				ToolCategoryTabs[i].interactable = true;
			}
		}
		
		ToolToolsMenu.SetActive(false);
		ToolBoostsMenu.SetActive(false);
		
		if (Cat == 0)
		{
			// The condition key joins the tool and upgrade numbers, so tool 2 with upgrade 1 reads
			// "ActiveToolCondition21".
			ShowTool(
				Saver.GetInt("ActiveTool"), 
				Saver.GetInt("ActiveToolUpgrade" + Saver.GetInt("ActiveTool").ToString()),
				Saver.GetInt("ActiveToolCondition" + Saver.GetInt("ActiveTool").ToString() + Saver.GetInt("ActiveToolUpgrade" + Saver.GetInt("ActiveTool").ToString()).ToString())
			);
			
			ToolToolsMenu.SetActive(true);
		}
		else
		{
			ToolBoostsMenu.SetActive(true);
		}
	}
	public virtual IEnumerator BoostResetButtonCheck()
	{
		yield return null;			
	}
	public virtual void BoostReset()
	{
		AddCurrency(-BoostResetCost);
		
		for (int i = 0; i < PowerupButtonBases.Length; i += 1)
		{
			// Each boost's used stamp is overwritten with the same fixed string.
			Saver.Set("BoostUsed" + i, "01/01/2011 01:01:01");
		}
		
		Saver.Save();
	}
	public virtual int BoostUpgradeCost(int Index)
	{
		// The cost is (level + 1) raised to TuneToolCostPower, times TuneBoostUpgradeScalar,
		// truncated. With power 2, scalar 100 and level 2 it is 3^2 * 100 = 900.
		return (int)(Mathf.Pow(Saver.GetInt("BoostUpgrades" + Index)+1, Menus.Tune("TuneToolCostPower")) * Menus.Tune("TuneBoostUpgradeScalar"));
	}
	public virtual void UpgradeBoost(int Index)
	{
		// An explanation shows on the first purchase of boosts 0 to 4.
		if (Saver.GetInt("BoostUpgrades" + Index) == 0)
		{
			if (Index == 0)
			{
				Menu.Popup("The drill targets whichever block you tap first, and remains until that block is destroyed.");
			}
			else if (Index == 1)
			{
				Menu.Popup("Automine digs automatically when you touch and hold.");
			}
			else if (Index == 2)
			{
				Menu.Popup("Smash increases the damge you tool deals.");
			}
			else if (Index == 3)
			{
				Menu.Popup("Dynamite damages multiple layers of resources.");
			}
			else if (Index == 4)
			{
				Menu.Popup("Splash deals damages to surrounding blocks as you mine.");
			}
		}
		
		// The cost is taken before the level goes up, so the player pays the price of the current
		// level.
		AddCurrency(-BoostUpgradeCost(Index));
		
		Saver.Set("BoostUpgrades" + Index, Saver.GetInt("BoostUpgrades" + Index) + 1);
		Saver.Save();
		
		// The boosts tab is reopened to refresh its display.
		ChangeToolCategory(1);
	}
	public virtual void ToolConditionPressed(int Index)
	{
		// The saved tool and its saved upgrade are kept, and only the condition shown changes.
		ShowTool(
			Saver.GetInt("ActiveTool"),
			Saver.GetInt("ActiveToolUpgrade" + Saver.GetInt("ActiveTool").ToString()),
			Index
		);
	}
	public virtual void ToolUpgradePressed(int Index)
	{
		// The chosen upgrade opens at its highest condition.
		ShowTool(Saver.GetInt("ActiveTool"), Index, ToolHighestCondition(Saver.GetInt("ActiveTool"), Index));
	}
	public virtual void ToolPressed(int Index)
	{
		// A newly picked tool opens at its highest upgrade and that upgrade's highest condition.
		ShowTool(Index, ToolHighestUpgrade(Index), ToolHighestCondition(Index, ToolHighestUpgrade(Index)));
	}
	public virtual void ToolHardenPressed()
	{
		// This shows the next condition after the saved one for the tool shown (ToolVisible).
		ShowTool(ToolVisible, Saver.GetInt("ActiveToolUpgrade" + ToolVisible.ToString()), Saver.GetInt("ActiveToolCondition" + ToolVisible.ToString() + Saver.GetInt("ActiveToolUpgrade" + ToolVisible.ToString())) + 1);
	}
}
