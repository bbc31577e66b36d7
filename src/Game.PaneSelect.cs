/*
 * Part of the main game component that handles switching the bottom-menu panes, formatting numbers
 * for display, reading clan artifact ownership and animating the floating "+amount" labels.
 * paneSelect hides every pane, stops the per-pane coroutines and then opens one pane by name,
 * setting ActivePane; the Show*Notification methods use ActivePane so they never badge the pane
 * already open. ClanOwnsArtifact parses the saved clan artifact string into ClanArtifactCache
 * once, and ArtifactMembersOwned reuses that cache. PlusThing picks a label from the Pluses pool
 * and starts HandlePlus, which animates it for about one second.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.SocialPlatforms;
using System.Text.RegularExpressions;
using System.Linq;

public partial class Game : MonoBehaviour {
	
/// <summary>
/// Rounds randomly in proportion to the fraction: 2.3 returns 3 about 30% of the time and 2
/// otherwise, so repeated calls average out to the input.
/// </summary>
public int rndRound(float num){
	int wholeNum = (int)Mathf.Floor(num);
	return wholeNum + (Random.value < (num - wholeNum) ? 1 : 0);
}

/// <summary>
/// Whole millions are floored from 100,000,000 up and whole thousands from 100,000 up: 123,456,789
/// gives "123m" and 250,400 gives "250k"; smaller values print unchanged.
/// </summary>
public string ConvertToK(float input){
	if(input >= 100000000){
		input = Mathf.Floor(input * 1.0f/1000000);	
		return input + "m";
	}else if(input >= 100000){
		input = Mathf.Floor(input * 1.0f/1000);	
		return input + "k";
	}else{
		return input.ToString();
	}
}

/// <summary>
/// LimitPoint sets the "k" threshold, and LimitPoint*1000 sets the "m" threshold. The tenths digit
/// is dropped when rounding to tenths agrees with rounding to wholes: with LimitPoint 1000,
/// 2,000,040 gives round(20.0004)=20 and round(2.00004)*10=20, so "2m", while 2,340,000 gives 23
/// against 20, so "2.3m".
/// </summary>
public string ConvertToK1(float input, int LimitPoint){
	if(input >= LimitPoint*1000){
		if(Mathf.Round(input/100000) == Mathf.Round(input/1000000)*10){
			return Mathf.Round(input * 1.0f/1000000).ToString("F0")  + "m";
		}else{
			return (input * 1.0f/1000000).ToString("F1") + "m";
		}
	}else if(input >= LimitPoint){
		if(Mathf.Round(input/100) == Mathf.Round(input/1000)*10){
			return Mathf.Round(input * 1.0f/1000).ToString("F0")  + "k";
		}else{
			return (input * 1.0f/1000).ToString("F1") + "k";
		}
	}else{
		return input.ToString();
	}
}

/// <summary>
/// Same thresholds as ConvertToK1, but always keeps one decimal, so 2,000,000 shows as "2.0m".
/// </summary>
public string ConvertToK1WithTenthsAlwaysPresent(float input, int LimitPoint){
	if(input >= LimitPoint*1000){			
		return (input * 1.0f/1000000).ToString("F1")  + "m";
	}else if(input >= LimitPoint){			
		return (input * 1.0f/1000).ToString("F1") + "k";
	}else{
		return input.ToString();
	}
}

/// <summary>
/// Only acts in debug builds; unknown kinds do nothing.
/// </summary>
public void Cheat(string Kind){
	if(Debug.isDebugBuild){
		if(Kind == "stone"){
			AddStone(200000);
		}else if(Kind == "ruby"){
			AddCurrency(2000);
		}
	}
}

/// <summary>
/// Resetting every pane and button first means only the chosen pane ends up visible and only its
/// button is non-interactable.
/// </summary>
public void paneSelect(string name){
	TapPane.SetActive(false);
	PopulationPane.SetActive(false);
	BuildingsPane.SetActive(false);
	UpgradesPane.SetActive(false);
	ConquestPane.SetActive(false);
	TradePane.SetActive(false);
	CrewPane.SetActive(false);
	ProfilePane.SetActive(false);
	TapPaneButton.interactable = true;
	PopulationPaneButton.interactable = true;
	BuildingsPaneButton.interactable = true;
	UpgradesPaneButton.interactable = true;
	ConquestPaneButton.interactable = true;
	TradePaneButton.interactable = true;
	CrewPaneButton.interactable = true;
	ProfilePaneButton.interactable = true;
	
	// StopCoroutine with a string only stops coroutines that were started with the same string,
	// which is how RotateArtifacts, RotateTools, Hide3D and BoostResetButtonCheck are started
	// below.
	StopCoroutine("RotateArtifacts");
	RotatingArtifacts = false;
	
	StopCoroutine("RotateTools");
	ToolUpgradeButtonMenu.SetActive(false);
	
	StopCoroutine("Hide3D");
	
	StopCoroutine("BoostResetButtonCheck");
	
	// Redraws the active tool from the saved tool index, its saved upgrade level and the condition
	// saved for that tool/upgrade pair.
	ShowTool(Saver.GetInt("ActiveTool"),Saver.GetInt("ActiveToolUpgrade" + Saver.GetInt("ActiveTool")),Saver.GetInt("ActiveToolCondition" + Saver.GetInt("ActiveTool") + Saver.GetInt("ActiveToolUpgrade" + Saver.GetInt("ActiveTool"))));
	
	if(name == "tap"){
		CanvasWood.enabled = false;
	}else{
		CanvasWood.enabled = true;
		// The ad shows only when the player leaves the tap pane for a pane other than conquest,
		// and only outside raids and boss fights; resetting the counter spaces ads at least 800
		// units apart.
		if(name != "conquest" && TimeSinceLastAd > 800 && !RaidActive && !AtBoss){			
			TimeSinceLastAd = 0;
			Menu.MenuReturnAd();
		}
	}
	
	
	if(name == "tap"){
		TapPane.SetActive(true);
		TapPaneButton.interactable = false;
		TapNotification.SetActive(false);
		// Each tutorial popup is gated by a saved flag that is set and saved immediately, so it
		// shows only once across sessions.
		if(!Saver.GetBoolean("BackToIt") && Saver.GetBoolean("StoneTease")){
			Saver.Set("BackToIt",true);
			Saver.Save();
			Saver.Set("BackToIt2",true);
			Saver.Save();
			if(Settings.Language == "English"){
				Menu.Popup("I have heard tales of fierce beasts roaming beneath the earth. Be careful as you make your way down...", 1.5f);
			}else{
				Menu.Popup(Loc.L("Tut18"), 1.5f);
			}
		}
	}else if(name == "population"){
		PopulationPane.SetActive(true);
		PopulationPaneButton.interactable = false;
		
		StartCoroutine("RotateTools");
		StartCoroutine("Hide3D");
		StartCoroutine("BoostResetButtonCheck");
		
		print(ToolBoostNotification.activeInHierarchy);
		if(Saver.GetBoolean("UpgradeReady") && !Saver.GetBoolean("SeenToolUpgrade")){
			Saver.Set("SeenToolUpgrade",true);
			Saver.Save();
			if(Settings.Language == "English"){
				Menu.Popup("Upgrade to a SOLID stone shovel to dig faster and deal more damage to bosses!", 1.5f);
			}
		}
		
		// Only one button flashes, chosen in priority order: the next tool, then the next upgrade,
		// then the next condition if its index is still in range.
		if(CanAffordNextUpgrade()){
			if(NextTool != CurrentHighestTool){
				StartCoroutine("FlashToolButton", ToolButtons[NextTool]);
			}else if(NextUpgrade != CurrentHighestUpgrade){
				StartCoroutine("FlashToolButton", ToolUpgradeButtons[NextUpgrade]);
			}else if(NextCondition < ToolConditionButtons.Length){
				StartCoroutine("FlashToolButton", ToolConditionButtons[NextCondition]);
			}
		}
	
	}else if(name == "buildings"){
		BuildingsPane.SetActive(true);
		BuildingsPaneButton.interactable = false;
		
		int Stones = ResourcesOwned();
		int StoneI = 0;
		// Runs Stones+1 times: discovered stones are drawn textured and named, and one extra slot
		// is shown as a greyed "???" teaser. StoneIcons, StoneNames and StoneDescriptions need at
		// least Stones+1 entries.
		while(StoneI < Stones+1){
			SetupStoneButton(StoneI);
			if(StoneI < Stones){
				StoneIcons[StoneI].renderer.material.shader = ArtifactDiffuseShader;
				StoneIcons[StoneI].renderer.material.mainTexture = TypeDictionary[StoneI].Mats[0].GetTexture("_MainTex");
				StoneNames[StoneI].text = TypeDictionary[StoneI].ResourceName.ToUpper();
				// An empty PlayerName means no discoverer is recorded, so the description is
				// cleared.
				if(TypeDictionary[StoneI].PlayerName != ""){
					if(Settings.Language == "English"){
						StoneDescriptions[StoneI].text = "Discovered " + TypeDictionary[StoneI].DiscoveryDate.ToString("M/d/yyyy") + " by " + TypeDictionary[StoneI].PlayerName;
					}else{
						StoneDescriptions[StoneI].text = TypeDictionary[StoneI].PlayerName + " - " + TypeDictionary[StoneI].DiscoveryDate.ToString("M/d/yyyy");
					}
				}else{
					StoneDescriptions[StoneI].text = "";
				}
				
			}else{
				StoneIcons[StoneI].renderer.material.shader = ArtifactSolidShader;
				StoneIcons[StoneI].renderer.material.color = new Color(0.6f,0.6f,0.6f,0.4f);
				StoneNames[StoneI].text = "???";
				StoneDescriptions[StoneI].text = "";
			}
			
			StoneI += 1;
		}
		
		
		ShowStatues();
		
		if(!Saver.GetBoolean("SeenStoneTapText")){
			StoneTapText.SetActive(true);
		}
		
		StoneCollectedValue.text = Stones.ToString();
		if(Saver.GetBoolean("NamedAStone")){
			StoneDiscoveredYouValue.text = "1";
		}else{
			StoneDiscoveredYouValue.text = "0";
		}
		StoneDiscoveredWorldValue.text = Saver.GetInt("StoneDiscoveredWorld").ToString();
		
		StartCoroutine("RotateArtifacts", StoneIcons);
		StartCoroutine("Hide3D");
		
		if(!Saver.GetBoolean("StoneTease") && Saver.GetBoolean("TutorialResourceMenu")){
			Saver.Set("StoneTease",true);
			Saver.Save();
			Menu.Popup(Loc.L("Tut20"), 1.5f);
			TapNotification.SetActive(true);
		}
	}else if(name == "upgrades"){
		ShowArtifacts();
		UpgradesPane.SetActive(true);
		UpgradesPaneButton.interactable = false;
		
		StartCoroutine("RotateArtifacts", ArtifactUIObjects);
		StartCoroutine("Hide3D");
		
		if(!Saver.GetBoolean("ArtifactsViewed") && Saver.GetBoolean("PickedUpArtifact")){
			Saver.Set("ArtifactsViewed",true);		
			Saver.Save();
			if(Settings.Language == "English"){
				Menu.Popup("Keep an eye out for ultra rare shiny artifacts that provide an even bigger boost. Now, quickly, back to the mines!", 1.5f);
			}else{
				Menu.Popup(Loc.L("Tut21"), 1.5f);
			}
			TapNotification.SetActive(true);
		}
		
		if(!Saver.GetBoolean("SeenArtifactsTapText")){
			ArtifactsTapText.SetActive(true);
		}
	}else if(name == "conquest"){
		ConquestPane.SetActive(true);
		ConquestPaneButton.interactable = false;
		
		ShowOil();
		
	}else if(name == "trade"){
		TradePane.SetActive(true);
		TradePaneButton.interactable = false;
		
		ShowTrade();
	}else if(name == "crew"){
			
		if(!Saver.GetBoolean("SeenCrewPop")){
			Saver.Set("SeenCrewPop",true);
			Saver.Save();
			if(Settings.Language == "English"){
				Menu.Popup("Join a clan to increase your tool power and compete in the oil conquest for huge prizes!");
			}
		}
			
		CrewPane.SetActive(true);
		CrewPaneButton.interactable = false;
		CrewNotification.SetActive(false);
	}else if(name == "profile"){
		ProfilePane.SetActive(true);
		ProfilePaneButton.interactable = false;	
		
		UpdateProfileCivMenus();
					
		if(Settings.Language == "English"){
			ProfileFriendCode.text = "Friend Code: " + Saver.Get("code") + " - Based on work by Jordan Vale";
		}else{
			ProfileFriendCode.text = Loc.L("MY FRIEND CODE") + ": " + Saver.Get("code");
		}
		
	}
	
	// Set after the pane is built, so the notification helpers treat this pane as open from now
	// on.
	ActivePane = name;
	
	if(name == "tap"){
	}else if(name == "conquest"){
		ConquestNotification.SetActive(false);
	}else if(name == "buildings"){
		BuildingsNotification.SetActive(false);
	}else if(name == "population"){
		PopulationNotification.SetActive(false);
	}else if(name == "upgrades"){
		UpgradesNotification.SetActive(false);
	}else if(name == "trade"){
		TradeNotification.SetActive(false);
		
		// Price text is filled only once per run, guarded by TradeAddedPrices, and only when the
		// isC4Mod check passes. The first cell of each row gets the store price and the remaining
		// cells are blanked, with their icons hidden.
		if(!TradeAddedPrices && Unity.Lang.Utils.isC4Mod()){
			TradeAddedPrices = true;
			
			int Counter = 0;
			int Counter2;
			while(Counter < IAPRows.Count){
				Counter2 = 0;
				while(Counter2 < IAPRows[Counter].ReqAmounts.Length){
					
					if(Counter2 == 0){
						IAPRows[Counter].ReqAmounts[Counter2].text = Menu.PurchasableItemCost("rubies"+Counter);
					}else{
						IAPRows[Counter].ReqAmounts[Counter2].text = "";
					}
					
					IAPRows[Counter].ReqImages[Counter2].enabled = false;
					
					Counter2 ++;
				}
				Counter++;
			}
			
			Counter2 = 0;
			// Uses the cell count of IAPRows[0] for the boosts and pro-pack rows, so it needs at
			// least one IAP row and the same number of cells in those rows.
			while(Counter2 < IAPRows[0].ReqAmounts.Length){
					
				if(Counter2 == 0){
					Rows["TradeBoosts"].ReqAmounts[Counter2].text = Menu.PurchasableItemCost("boosts");
					Rows["TradeProPack"].ReqAmounts[Counter2].text = Menu.PurchasableItemCost("propack");
				}else{
					Rows["TradeBoosts"].ReqAmounts[Counter2].text = "";
					Rows["TradeProPack"].ReqAmounts[Counter2].text = "";
				}
				
				Rows["TradeBoosts"].ReqImages[Counter2].enabled = false;
				Rows["TradeProPack"].ReqImages[Counter2].enabled = false;
				
				Counter2 ++;
			}
		}
	}else if(name == "crew"){
		
		StartCoroutine(CrewCheck());
		
	}else if(name == "profile"){
		ProfileNotification.SetActive(false);
			
	}

	
	// The first pane selection plays no sound; every later call does.
	if(!FirstPop){
		PopSource.Play();
	}
	FirstPop = false;
}


/// <summary>
/// A non-empty CivID switches the profile from the link menu to the deliver menu. Delivery is
/// allowed only when stored gold or stone is above zero, and the button text is dimmed to half
/// alpha otherwise.
/// </summary>
public void UpdateProfileCivMenus(){

	if(Saver.Get("CivID") != ""){
		ProfileLinkCivCrafterMenu.SetActive(false);
		ProfileCivDeliverMenu.SetActive(true);
	}else{
		ProfileLinkCivCrafterMenu.SetActive(true);
		ProfileCivDeliverMenu.SetActive(false);
	}
		
	if(Saver.GetInt("GoldStored") > 0 || Saver.GetInt("Stone") > 0){
		ProfileCivDeliverButton.interactable = true;
		Color ButtonTextColor = ProfileCivDeliverButtonText.color;
		ButtonTextColor.a = 1.0f;
		ProfileCivDeliverButtonText.color = ButtonTextColor;
	}else{
		ProfileCivDeliverButton.interactable = false;
		Color ButtonTextColor = ProfileCivDeliverButtonText.color;
		ButtonTextColor.a = 0.5f;
		ProfileCivDeliverButtonText.color = ButtonTextColor;
	}
	
	ProfileCivDeliverStone.text = Saver.GetInt("Stone").ToString();
	ProfileCivDeliverGold.text = Saver.GetInt("GoldStored").ToString();
	
	TapBannerTitle.text = GetProperCivName(0, Saver.Get("CivName"));
	TapBannerRuler.text = GetProperRulerName(Menus.PlayerName , YourCrew.Tag);
}





/// <summary>
/// Returns 2 if any clan member has the shiny copy (stored as Art+100), else 1 if any member has
/// the plain one, else 0. The saved string holds members split by "~", each as a name followed by
/// comma-separated artifact ids, e.g. "Ann,3,105" means Ann owns 3 and shiny 5. It is parsed only
/// while ClanArtifactCache is null.
/// </summary>
public int ClanOwnsArtifact(int Art){
	bool HasIt = false;
	
	if(ClanArtifactCache == null){
		string[] CrewBrokenDown = Regex.Split(Saver.Get("CrewArtifacts"), "~");
		// An empty saved string gives an empty cache rather than a member with no name, so later
		// calls skip parsing.
		if(CrewBrokenDown[0] == null || CrewBrokenDown[0] == ""){
			ClanArtifactCache = new ClanArtifact[0];
		}else{
			ClanArtifactCache = new ClanArtifact[CrewBrokenDown.Length];
			for(int i = 0; i < CrewBrokenDown.Length; i ++){
				string[] CrewMembersBrokenDown = Regex.Split(CrewBrokenDown[i], ",");
				ClanArtifactCache[i] = new ClanArtifact();
				ClanArtifactCache[i].Name = CrewMembersBrokenDown[0];
				ClanArtifactCache[i].Artifacts = new int[CrewMembersBrokenDown.Length-1];
				for(int j = 1; j< CrewMembersBrokenDown.Length; j++){
					ClanArtifactCache[i].Artifacts[j-1] = int.Parse(CrewMembersBrokenDown[j]);
				}
			}
		}
	}

	if(ClanArtifactCache != null){
		for(int i = 0; i < ClanArtifactCache.Length; i ++){
			for(int j = 0; j < ClanArtifactCache[i].Artifacts.Length; j ++){
			
				// A shiny match returns at once; a plain match only records it, because a shiny
				// copy may still turn up later in the list.
				if(ClanArtifactCache[i].Artifacts[j] == (Art + 100)){
					return 2;
				}else if(ClanArtifactCache[i].Artifacts[j] == Art){
					HasIt = true;
				}
				
			}
		}
	}
		
	if(HasIt){
		return 1;
	}else{
		return 0;
	}
}

/// <summary>
/// Calls ClanOwnsArtifact only for its side effect of filling the cache. The local player is listed
/// first, with a "★" prefix when the saved value is 2.
/// </summary>
public List<string> ArtifactMembersOwned(int Art){
	if(ClanArtifactCache == null){
		ClanOwnsArtifact(0);
	}
	
	List<string> WhoOwns = new List<string>();
	
	if(Saver.GetInt("Artifact"+Art) == 1){
		WhoOwns.Add(Menus.PlayerName);
	}else if(Saver.GetInt("Artifact"+Art) == 2){
		WhoOwns.Add("★" + Menus.PlayerName);
	}
	
	if(ClanArtifactCache != null){
		for(int i = 0; i < ClanArtifactCache.Length; i ++){
			for(int j = 0; j < ClanArtifactCache[i].Artifacts.Length; j ++){
				// A plain match ends the scan of that member; a shiny match adds a starred name
				// and the scan continues.
				if(ClanArtifactCache[i].Artifacts[j] == Art){
					WhoOwns.Add(ClanArtifactCache[i].Name);
					break;
				}else if(ClanArtifactCache[i].Artifacts[j] == (Art + 100)){
					WhoOwns.Add("★"+ClanArtifactCache[i].Name);
				}
			}
		}
	}
	
	return WhoOwns;
}

/// <summary>
/// Loops forever, so it must be stopped by name, which paneSelect does. Stone icons spin about
/// their own up axis at 60 degrees per second; other objects spin their parent in world space.
/// </summary>
public IEnumerator RotateArtifacts(List<GameObject> Arr){

	RotatingArtifacts = true;
	while(true){
		for(int i = 0; i < Arr.Count; i++){
			// This is a reference comparison, so it holds only when the StoneIcons list itself was
			// passed.
			if(Arr == StoneIcons){
				Arr[i].transform.Rotate(Vector3.up*Time.deltaTime*60);
			}else{
				Arr[i].transform.parent.Rotate(Vector3.up*Time.deltaTime*60, Space.World);
			}
		}
		
		yield return null;
	}
}

/// <summary>
/// Marks the chosen tab as selected by making it non-interactable. Category 0 shows joining, 1
/// resets and shows the create form, and any other value shows the civ menu.
/// </summary>
public void ChangeNotInCrewCategory(int Cat){
	CrewCategory = Cat;
	
	for(int i = 0; i < CrewOutCategoryTabs.Length; i ++){
		if(i == Cat){
			CrewOutCategoryTabs[i].interactable = false;
		}else{
			CrewOutCategoryTabs[i].interactable = true;
		}
	}
	
	if(Cat == 0){
		CrewCreateMenu.SetActive(false);
		CrewJoinMenu.SetActive(true);
		CrewCivMenu.SetActive(false);
	}else if(Cat == 1){
		CrewCreateReset();
		CrewCreateMenu.SetActive(true);
		CrewJoinMenu.SetActive(false);
		CrewCivMenu.SetActive(false);
	}else{
		CrewCreateMenu.SetActive(false);
		CrewJoinMenu.SetActive(false);
		CrewCivMenu.SetActive(true);
	}
}

/// <summary>
/// All crew menus are hidden and chat refresh is stopped first. Category 0 shows the crew menu, 1
/// and 2 load boards 0 and 1, and 3 opens chat; other values leave everything hidden.
/// </summary>
public void ChangeInCrewCategory(int Cat){
	InCrewCategory = Cat;
	
	for(int i = 0; i < CrewInCategoryTabs.Length; i ++){
		if(i == Cat){
			CrewInCategoryTabs[i].interactable = false;
		}else{
			CrewInCategoryTabs[i].interactable = true;
		}
	}
	
	MyCrewMenu.SetActive(false);
	CrewBoardsMenu.SetActive(false);
	CrewChatMenu.SetActive(false);
	
	StopCoroutine("ChatRefresh");
	
	if(Cat == 0){
		MyCrewMenu.SetActive(true);
	}else if(Cat == 1){
		StartCoroutine(CrewBoards(0));
	}else if(Cat == 2){
		StartCoroutine(CrewBoards(1));
	}else if(Cat == 3){
		StartCoroutine(CheckChat());
	}
}

public void ShowPopulationNotification(){
	if(ActivePane != "population"){
		PopulationNotification.SetActive(true);
	}
}

public void ShowBuildingNotification(){
	if(ActivePane != "buildings"){
		BuildingsNotification.SetActive(true);
	}
}

public void ShowUpgradeNotification(){
	if(ActivePane != "upgrades"){
		UpgradesNotification.SetActive(true);
	}
}

public void PlusThing(float AmountAdded, Vector2 Location, bool ShowCombo){		
	PlusThing(AmountAdded,false,Location,ShowCombo);
}

/// <summary>
/// Places the label at the first touch that ended this frame, falling back to the mouse position
/// when there is none.
/// </summary>
public void PlusThing(float AmountAdded, bool ShowCombo){		
	bool HasTouch = false;
	Vector2 Position = new Vector2();
	for(int i = 0;i < Input.touches.Length; i++){
		if(Input.touches[i].phase == TouchPhase.Ended){
			HasTouch = true;
			Position.x = Input.touches[i].position.x;
			Position.y = Input.touches[i].position.y;
			break;
		}
	}
	if(!HasTouch){
		Position.x = Input.mousePosition.x;
		Position.y = Input.mousePosition.y;
	}
	PlusThing(AmountAdded,false,Position,ShowCombo);
}

/// <summary>
/// Converts screen pixels to canvas units relative to the centre, raised by 40: on a 1080x1920
/// screen at scale factor 2, a tap at (540, 960) becomes (0, 40). Pluses is reused as a ring, so
/// the oldest label is overwritten once the index wraps.
/// </summary>
public void PlusThing(float AmountAdded, bool IsUpgrade, Vector2 Location, bool ShowCombo){
	Location.x = (Location.x - Screen.width / 2 ) / TheCanvas.scaleFactor;
	Location.y = (Location.y - Screen.height / 2 ) / TheCanvas.scaleFactor + 40;
	if(PlusesIndex >= Pluses.Length){
		PlusesIndex = 0;
	}
	string CriticalHitText = null;
	if(IsCritical){
		CriticalHitText = Loc.L("Critical").ToUpper() + "" + "\n";
	}
	// Small amounts keep one decimal (12.345 shows "12.3"); from 100 up they are rounded to whole
	// numbers. Critical hits add a translated header line; when there is no critical hit, the null
	// text concatenates as empty.
	if(AmountAdded < 100){						
		Pluses[PlusesIndex].text = CriticalHitText + AmountAdded.ToString("F1");						
	}else{
		Pluses[PlusesIndex].text = CriticalHitText + Mathf.Round(AmountAdded).ToString();					
	}
	StartCoroutine(HandlePlus(PlusesIndex,Location, ShowCombo, IsCritical));
	PlusesIndex++;
}

/// <summary>
/// The colour is magenta for a critical hit, cream with no combo, and otherwise moves from yellow
/// to red by Combo*0.1, so a combo of 5 is halfway and 10 or more is full red.
/// </summary>
public IEnumerator HandlePlus(int Index, Vector2 Location, bool ShowCombo, bool Crit){										
	Pluses[Index].gameObject.SetActive(true);
	
	if(Crit){
		Pluses[PlusesIndex].gameObject.SendMessage("GradientColor", new Color(1,0,1));
	}else if(Combo == 0){
		Pluses[PlusesIndex].gameObject.SendMessage("GradientColor", new Color(1,0.95f,0.82f));
	}else{	
		Pluses[PlusesIndex].gameObject.SendMessage("GradientColor", Color.Lerp(new Color(1,1,0.3f), new Color(1,0.3f,0.3f), Mathf.Clamp(Combo*0.1f,0,1)));
	}
	
	Color PlusColor = Pluses[Index].color;
	PlusColor.a = 1.0f;
	Pluses[Index].color = PlusColor;
	Vector3 PlusPosition = PlusRects[Index].localPosition;
	PlusPosition.x = Location.x;
	PlusPosition.y = Location.y;
	PlusRects[Index].localPosition = PlusPosition;
	
	PlusRects[Index].localScale = Vector3.one;
	
	float TimeTracker = 0.0f;
	// Each frame moves the label up 5 units and shrinks it from 1 toward 0.6 over one second.
	// After 0.38 seconds it fades at 3 alpha per second, which is gone by about 0.71 seconds, or
	// at 1 per second for critical hits, which stay partly visible until the label is hidden.
	while(TimeTracker < 1.0f){
		PlusPosition = PlusRects[Index].localPosition;
		PlusPosition.y += 5;
		PlusRects[Index].localPosition = PlusPosition;
		
		PlusRects[Index].localScale = Vector3.one * (1-(TimeTracker*0.4f));
		
		if(TimeTracker > 0.38f){	
			PlusColor = Pluses[Index].color;
			if(Crit){
				PlusColor.a -= Time.deltaTime*1;
			}else{
				PlusColor.a -= Time.deltaTime*3;
			}
			Pluses[Index].color = PlusColor;
		}
		yield return null;
		TimeTracker += Time.deltaTime;
	}
	Pluses[Index].gameObject.SetActive(false);
	
}

public void Main () {
}
}
