/*
 * Runs the clan creation and management screens. CrewCheckTag cleans the typed tag and then calls
 * CrewCheckBadge, which enables or dims the privacy, badge and motto controls once both the name
 * flag and the tag flag are true. AddCrewKickButtons and AddCrewMenus build the kick buttons and
 * the board, join and member rows; every slot after the first is a clone of a template, and each
 * row's Text and Image parts are cached in parallel arrays indexed by slot. The motto screen sends
 * its edit in a coroutine form post and updates the local YourCrew copy. The remaining helpers
 * pick a size band by population, format civ and ruler titles by language, and register default
 * tuning values.
 */
using UnityEngine;
using UnityEngine.UI;

public partial class Game:MonoBehaviour
{
/// <summary>
/// The tag is checked before it is cut to three characters, so an input such as "abcd" passes the
/// check and is then stored as "ABC". A tag shorter than three characters clears the approval flag,
/// disables the create button, dims its label to 25% alpha and shows the error text.
/// </summary>
public virtual void CrewCheckTag(){
		//Remove Bad Characters
		CreateCrewTag.text=Menu.KeyboardLetNumSpace(CreateCrewTag.text);
		// This is a single replace pass, so "a  b" becomes "a b".
		CreateCrewTag.text=CreateCrewTag.text.Replace("  "," ");
		CreateCrewTag.text=CreateCrewTag.text.ToUpper();
		// A lone space left by the cleanup counts as empty, and empty then fails the length check
		// below.
		if(CreateCrewTag.text.Length==1 && CreateCrewTag.text==" "){
			CreateCrewTag.text=string.Empty;
		}
		//If less than 3 letters, don't approve
		if(CreateCrewTag.text.Length<3){
			CrewTagApproved=false;
			CrewCreateButton.interactable=false;
			// Color is a struct, so the alpha can only change by copying the color, editing the
			// copy and assigning it back; setting .a on the property would not change the label.
			Color Transparency=CrewCreateButtonText.color;
			Transparency.a=0.25f;
			CrewCreateButtonText.color=Transparency;
			CreateCrewTagError.gameObject.SetActive(true);
		}else{
			CrewTagApproved=true;
			CreateCrewTagError.gameObject.SetActive(false);
		}
		//If greater than 3 letters, cut to 3
		if(CreateCrewTag.text.Length>3){
			CreateCrewTag.text=CreateCrewTag.text.Substring(0,3);
		}
		// The badge preview always shows the final, possibly shortened tag.
		CrewCreateIconTag.text=CreateCrewTag.text;
		CrewCheckBadge();
}

/// <summary>
/// Needs both CrewNameApproved and CrewTagApproved; the name flag is set outside this file. The
/// true branch raises the privacy, badge and motto controls to full alpha and makes them
/// interactable, and the false branch sets the same controls to 0.25 alpha and makes them
/// non-interactable, so the two branches must list the same controls.
/// </summary>
public virtual void CrewCheckBadge(){
		if(CrewNameApproved && CrewTagApproved){
			CreateCrewPrivacy.interactable=true;
			Color TransparentPrivacy=CreateCrewPrivacyTitle.color;
			TransparentPrivacy.a=1f;
			CreateCrewPrivacyTitle.color=TransparentPrivacy;
			CreateCrewIcon.interactable=true;
			Color TransparentCrewBadge=CreateCrewIconTitle.color;
			TransparentCrewBadge.a=1f;
			CreateCrewIconTitle.color=TransparentCrewBadge;
			Color Transparency=CrewCreateIconTag.color;
			Transparency.a=1f;
			CrewCreateIconTag.color=Transparency;
			Color TransparentCreateCrew=CreateCrewIconImage.color;
			TransparentCreateCrew.a=1f;
			CreateCrewIconImage.color=TransparentCreateCrew;
			CreateCrewMotto.interactable=true;
			Color CrewCreateTop3=CreateCrewMottoTitle.color;
			CrewCreateTop3.a=1f;
			CreateCrewMottoTitle.color=CrewCreateTop3;
		}else{
			CreateCrewPrivacy.interactable=false;
			Color TransparentPrivacy2=CreateCrewPrivacyTitle.color;
			TransparentPrivacy2.a=0.25f;
			CreateCrewPrivacyTitle.color=TransparentPrivacy2;
			CreateCrewIcon.interactable=false;
			Color TransparentCrewBadge2=CreateCrewIconTitle.color;
			TransparentCrewBadge2.a=0.25f;
			CreateCrewIconTitle.color=TransparentCrewBadge2;
			Color Transparency2=CrewCreateIconTag.color;
			Transparency2.a=0.25f;
			CrewCreateIconTag.color=Transparency2;
			Color TransparentCreateCrew2=CreateCrewIconImage.color;
			TransparentCreateCrew2.a=0.25f;
			CreateCrewIconImage.color=TransparentCreateCrew2;
			CreateCrewMotto.interactable=false;
			Color CrewCreateTop3b=CreateCrewMottoTitle.color;
			CrewCreateTop3b.a=0.25f;
			CreateCrewMottoTitle.color=CrewCreateTop3b;
		}
}

public virtual void CrewChooseIcon(){
		CrewChooseIconMenu.SetActive(true);
}

/// <summary>
/// IconIndex must be a valid index into CrewIcons. The index is kept in CreateCrewIconIndex
/// alongside the shown sprite, so later steps can use the number rather than the image.
/// </summary>
public virtual void CrewChooseIconSelect(int IconIndex){
		CrewCreateIconBadge.sprite=CrewIcons[IconIndex];
		CrewChooseIconMenu.SetActive(false);
		CreateCrewIconIndex=IconIndex;
}

public virtual void CrewChooseIconHide(){
		CrewChooseIconMenu.SetActive(false);
}

public virtual void ShowKickCrew(){
		CrewKickMenu.SetActive(true);
}

public virtual void HideKick(){
		CrewKickMenu.SetActive(false);
}

/// <summary>
/// Fills the toggle and the text box from YourCrew before the menu is used, so submitting without
/// edits sends the current values back.
/// </summary>
public virtual void CrewShowMotto(){
		CrewMottoMenu.SetActive(true);
		CrewMottoPrivacy.isOn=YourCrew.IsPrivate;
		CrewMottoSubmitBox.text=YourCrew.Motto;
}

public virtual void CrewMottoSubmit(){
		StartCoroutine(CrewMottoSubmitExecute());
}

/// <summary>
/// The privacy toggle is sent as 1 or 0. The motto is escaped once, and that same escaped text is
/// both hashed into scra and posted in the CrewMotto field.
/// </summary>
public virtual System.Collections.IEnumerator CrewMottoSubmitExecute(){
		var Form=new WWWForm();
		var Privacy=0;
		if(CrewMottoPrivacy.isOn){
			Privacy=1;
		}
		var CrewMotto=Menus.NEscapeURL(CrewMottoSubmitBox.text);
		// scra is built from nested Menus.Hash calls over fixed strings, the device ID and the
		// escaped motto joined with the privacy digit, so changing either field changes the value.
		var scra=Menus.Hash(Menus.Hash("<SALT_1>"+Settings.DeviceID+"<SALT_2>")+"<SALT_3>"+Menus.Hash(CrewMotto+"<SALT_4>"+Privacy));
		Form.AddField("DeviceID",Settings.DeviceID);
		Form.AddField("CrewID",Saver.GetInt("CrewID").ToString());
		Form.AddField("CrewPrivacy",Privacy.ToString());
		Form.AddField("CrewMotto",CrewMotto);
		Form.AddField("scra",scra);
		// The privacy flag is written to YourCrew before the request and is kept even if the post
		// fails, whereas the motto below is written only on success.
		YourCrew.IsPrivate=CrewMottoPrivacy.isOn;
		var Call=new WWW("http://evbebex.com/System/CivMiner/CrewMottoP.php",Form);
		// The coroutine waits for the response, and the reply is only printed. The menu closes; the
		// motto is stored unless the request failed.
		yield return Call;
		print(Call.text);
		CrewMottoMenu.SetActive(false);
		// On error the method hands off to CrewConnectionError and stops before it touches
		// YourCrew.Motto or refreshes the motto display.
		if(!string.IsNullOrEmpty(Call.error)){ CrewConnectionError(); yield break; }
		YourCrew.Motto=CrewMottoSubmitBox.text;
		MyCrewShowMotto();
}

/// <summary>
/// Message chooses the channel: "Email", "Text", "Tweet" or "Share". Any other value does nothing.
/// Every channel except "Share" includes the stored invite code, and "Share" posts only the link.
/// </summary>
public virtual void CrewInvite(string Message){
		if(Message=="Email"){
			var Subject="Join my clan in "+App.Name;
			var Body="Join my clan in "+App.Name+" with invite code "+Saver.Get("CrewInviteCode")+". It's free!\n";
			// Only the email body gets the full link list from Menus.GenerateAllLinks; text and
			// tweet carry a single link.
			Body=Body+Menus.GenerateAllLinks();
			Menus.SendEmail(Subject,Body);
		}else if(Message=="Text"){
			Menus.SendText("Join my clan in "+App.Name+" with invite code "+Saver.Get("CrewInviteCode")+". It's free! http://evbebex.com/"+App.EvbebexURL+"/");
		}else if(Message=="Tweet"){
			Menu.ShareTwitter("Join my clan in "+App.Name+" with invite code "+Saver.Get("CrewInviteCode")+". It's free! http://evbebex.com/"+App.EvbebexURL+"/");
		}else if(Message=="Share"){
			Menu.ShareFacebook("http://evbebex.com/"+App.EvbebexURL+"/");
		}
}

/// <summary>
/// Creates one button per CrewMembersLimit slot. Slot 0 is the template child itself, and later
/// slots are clones under the same parent. Both arrays are replaced on every call, so earlier
/// references are lost.
/// </summary>
public virtual void AddCrewKickButtons(){
		CrewKickButtons=new Button[CrewMembersLimit];
		CrewKickButtonTexts=new Text[CrewMembersLimit];
		//Kick Crew Members
		var Template=CrewKickMenu.transform.GetChild(0);
		for(var i=0;i<CrewMembersLimit;i++){
			var KickButton=null as GameObject;
			if(i==0){
				KickButton=Template.gameObject;
			}else{
				// SetParent keeps the world transform by default, so the clone's local scale and z
				// can pick up the parent's scaling; the next lines reset scale to one and z to
				// zero.
				KickButton=Instantiate(Template.gameObject) as GameObject;
				KickButton.transform.SetParent(Template.parent);
				(KickButton.GetComponent("RectTransform") as Transform).localScale=Vector3.one;
				var Position=(KickButton.GetComponent("RectTransform") as Transform).localPosition;
				Position.z=0;
				(KickButton.GetComponent("RectTransform") as Transform).localPosition=Position;
			}
			KickButton.name="KickButton"+i;
			CrewKickButtons[i]=KickButton.GetComponent("Button") as Button;
			CrewKickButtonTexts[i]=KickButton.transform.GetChild(0).gameObject.GetComponent("Text") as Text;
			// Slot i gets ExecuteKickMember numbered i+1 (slot 0 gets the unnumbered one). Only
			// slots 0 to 19 get a listener, so if CrewMembersLimit is above 20, the extra buttons
			// have no click handler.
			if(i==0){
				CrewKickButtons[i].onClick.AddListener(ExecuteKickMember);
			}else if(i==1){
				CrewKickButtons[i].onClick.AddListener(ExecuteKickMember2);
			}else if(i==2){
				CrewKickButtons[i].onClick.AddListener(ExecuteKickMember3);
			}else if(i==3){
				CrewKickButtons[i].onClick.AddListener(ExecuteKickMember4);
			}else if(i==4){
				CrewKickButtons[i].onClick.AddListener(ExecuteKickMember5);
			}else if(i==5){
				CrewKickButtons[i].onClick.AddListener(ExecuteKickMember6);
			}else if(i==6){
				CrewKickButtons[i].onClick.AddListener(ExecuteKickMember7);
			}else if(i==7){
				CrewKickButtons[i].onClick.AddListener(ExecuteKickMember8);
			}else if(i==8){
				CrewKickButtons[i].onClick.AddListener(ExecuteKickMember9);
			}else if(i==9){
				CrewKickButtons[i].onClick.AddListener(ExecuteKickMember10);
			}else if(i==10){
				CrewKickButtons[i].onClick.AddListener(ExecuteKickMember11);
			}else if(i==11){
				CrewKickButtons[i].onClick.AddListener(ExecuteKickMember12);
			}else if(i==12){
				CrewKickButtons[i].onClick.AddListener(ExecuteKickMember13);
			}else if(i==13){
				CrewKickButtons[i].onClick.AddListener(ExecuteKickMember14);
			}else if(i==14){
				CrewKickButtons[i].onClick.AddListener(ExecuteKickMember15);
			}else if(i==15){
				CrewKickButtons[i].onClick.AddListener(ExecuteKickMember16);
			}else if(i==16){
				CrewKickButtons[i].onClick.AddListener(ExecuteKickMember17);
			}else if(i==17){
				CrewKickButtons[i].onClick.AddListener(ExecuteKickMember18);
			}else if(i==18){
				CrewKickButtons[i].onClick.AddListener(ExecuteKickMember19);
			}else if(i==19){
				CrewKickButtons[i].onClick.AddListener(ExecuteKickMember20);
			}
		}
}

/// <summary>
/// Each of these handlers passes a zero-based slot index to CrewKickButtonEvent, so
/// ExecuteKickMember5 acts on slot 4.
/// </summary>
public virtual void ExecuteKickMember(){
		CrewKickButtonEvent(0);
}

public virtual void ExecuteKickMember2(){
		CrewKickButtonEvent(1);
}

public virtual void ExecuteKickMember3(){
		CrewKickButtonEvent(2);
}

public virtual void ExecuteKickMember4(){
		CrewKickButtonEvent(3);
}

public virtual void ExecuteKickMember5(){
		CrewKickButtonEvent(4);
}

public virtual void ExecuteKickMember6(){
		CrewKickButtonEvent(5);
}

public virtual void ExecuteKickMember7(){
		CrewKickButtonEvent(6);
}

public virtual void ExecuteKickMember8(){
		CrewKickButtonEvent(7);
}

public virtual void ExecuteKickMember9(){
		CrewKickButtonEvent(8);
}

public virtual void ExecuteKickMember10(){
		CrewKickButtonEvent(9);
}

public virtual void ExecuteKickMember11(){
		CrewKickButtonEvent(10);
}

public virtual void ExecuteKickMember12(){
		CrewKickButtonEvent(11);
}

public virtual void ExecuteKickMember13(){
		CrewKickButtonEvent(12);
}

/// <summary>
/// Handlers 14 to 20 call CrewKickButton13 through CrewKickButton19 rather than
/// CrewKickButtonEvent, keeping the same offset of one between handler number and the called
/// method's number.
/// </summary>
public virtual void ExecuteKickMember14(){
		CrewKickButton13();
}

public virtual void ExecuteKickMember15(){
		CrewKickButton14();
}

public virtual void ExecuteKickMember16(){
		CrewKickButton15();
}

public virtual void ExecuteKickMember17(){
		CrewKickButton16();
}

public virtual void ExecuteKickMember18(){
		CrewKickButton17();
}

public virtual void ExecuteKickMember19(){
		CrewKickButton18();
}

public virtual void ExecuteKickMember20(){
		CrewKickButton19();
}

/// <summary>
/// Must run before any screen fills the board, join or member arrays, because those arrays are
/// created only here.
/// </summary>
public virtual void AddCrewMenus(){
		//Make Rows For Crew Boards Menu
		CrewBoardsRows=new GameObject[13];
		CrewBoardsNumbers=new Text[13];
		CrewBoardsNames=new Text[13];
		CrewBoardsValues=new Text[13];
		CrewBoardsValueBoxes=new Image[13];
		CrewBoardsIcons=new Image[13];
		CrewBoardsTags=new Text[13];
		for(var i=0;i<13;i++){
			// Transform.Find returns null for a missing path, so the panel must hold children
			// named BoardRow0 to BoardRow12; otherwise the next line throws.
			var BoardRow=CrewBoardsMenu.transform.Find("Panel/BoardRow"+i);
			CrewBoardsRows[i]=BoardRow.gameObject;
			CrewBoardsNumbers[i]=(BoardRow.Find("Number").GetComponent("Text") as Text);
			CrewBoardsNames[i]=(BoardRow.Find("NameBox/CrewBoardsName").GetComponent("Text") as Text);
			CrewBoardsValues[i]=(BoardRow.Find("ValueBox/CrewBoardsValue").GetComponent("Text") as Text);
			CrewBoardsValueBoxes[i]=(BoardRow.Find("ValueBox").GetComponent("Image") as Image);
			CrewBoardsIcons[i]=(BoardRow.Find("CrewBoardsIcon").GetComponent("Image") as Image);
			CrewBoardsTags[i]=(BoardRow.Find("CrewBoardsIcon/CrewBoardsTag").GetComponent("Text") as Text);
			BoardRow.transform.localScale=Vector3.one;
			var Position=BoardRow.transform.localPosition;
			Position.z=0;
			BoardRow.transform.localPosition=Position;
		}
		//Make Rows For Join Crew Menu
		JoinCrewRows=new GameObject[8];
		JoinCrewTops=new Text[JoinCrewRows.Length];
		JoinCrewTops2=new Text[JoinCrewRows.Length];
		JoinCrewNames=new Text[JoinCrewRows.Length];
		JoinCrewIcons=new Image[JoinCrewRows.Length];
		JoinCrewMembers=new Text[JoinCrewRows.Length];
		JoinCrewTrophies=new Text[JoinCrewRows.Length];
		JoinCrewSkulls=new Text[JoinCrewRows.Length];
		JoinCrewTags=new Text[JoinCrewRows.Length];
		// Join rows work like the kick buttons: row 0 is CrewJoinRow itself, and rows 1 to 7 are
		// clones under its parent, each looked up by the same child paths.
		for(var i=0;i<JoinCrewRows.Length;i++){
			var JoinRow=null as Transform;
			if(i==0){
				JoinRow=CrewJoinRow.transform;
			}else{
				JoinRow=(Instantiate(CrewJoinRow) as GameObject).transform;
				JoinRow.SetParent(CrewJoinRow.transform.parent);
				JoinRow.transform.localScale=Vector3.one;
				var CopyPosition=JoinRow.transform.localPosition;
				CopyPosition.z=0;
				JoinRow.transform.localPosition=CopyPosition;
			}
			JoinCrewRows[i]=JoinRow.gameObject;
			JoinCrewTops[i]=(JoinRow.Find("PurchaseCenter/MessageMask/PurchaseCenterTop").GetComponent("Text") as Text);
			JoinCrewTops2[i]=(JoinRow.Find("PurchaseCenter/MessageMask/PurchaseCenterTop2").GetComponent("Text") as Text);
			JoinCrewNames[i]=(JoinRow.Find("PurchaseCenter/PurchaseCenterValue").GetComponent("Text") as Text);
			JoinCrewIcons[i]=(JoinRow.Find("PurchaseCenter/PurchaseCenterImage").GetComponent("Image") as Image);
			JoinCrewMembers[i]=(JoinRow.Find("PurchaseCenter/Stats/MembersBox/Members").GetComponent("Text") as Text);
			JoinCrewTrophies[i]=(JoinRow.Find("PurchaseCenter/Stats/TrophiesBox/Trophies").GetComponent("Text") as Text);
			JoinCrewSkulls[i]=(JoinRow.Find("PurchaseCenter/Stats/SkullsBox/Skulls").GetComponent("Text") as Text);
			JoinCrewTags[i]=(JoinRow.Find("PurchaseCenter/PurchaseCenterImage/CrewTag").GetComponent("Text") as Text);
			// Rows 4 to 7 pass their own index, copied so each delegate keeps its row.
			if(i==0){
				(JoinRow.Find("PurchaseButtonPositive").GetComponent("Button") as Button).onClick.AddListener(delegate{JoinCrewButton(0);});
			}else if(i==1){
				(JoinRow.Find("PurchaseButtonPositive").GetComponent("Button") as Button).onClick.AddListener(delegate{JoinCrewButton(1);});
			}else if(i==2){
				(JoinRow.Find("PurchaseButtonPositive").GetComponent("Button") as Button).onClick.AddListener(delegate{JoinCrewButton(2);});
			}else if(i==3){
				(JoinRow.Find("PurchaseButtonPositive").GetComponent("Button") as Button).onClick.AddListener(delegate{JoinCrewButton(3);});
			}else{
				var Row=i;
				(JoinRow.Find("PurchaseButtonPositive").GetComponent("Button") as Button).onClick.AddListener(delegate{JoinCrewButton(Row);});
			}
			// This scale and z reset runs for every row, including the template, so all eight rows
			// end up with the same local scale and depth.
			JoinRow.transform.localScale=Vector3.one;
			var Position=JoinRow.transform.localPosition;
			Position.z=0;
			JoinRow.transform.localPosition=Position;
		}
		//Make Members For My Crew Menu
		MyCrewMemberRows=new Image[CrewMembersLimit];
		MyCrewMembersNames=new Text[CrewMembersLimit];
		MyCrewMembersSkulls=new Text[CrewMembersLimit];
		MyCrewMembersTrophies=new Text[CrewMembersLimit];
		// Member rows also reset rotation, and each row is renamed with its slot index, so the
		// template itself becomes MyCrewMembersRow0.
		for(var i=0;i<CrewMembersLimit;i++){
			var MemberRow=null as Transform;
			if(i==0){
				MemberRow=MyCrewMembersRow.transform;
			}else{
				MemberRow=(Instantiate(MyCrewMembersRow) as GameObject).transform;
				MemberRow.SetParent(MyCrewMembersRow.transform.parent);
			}
			MemberRow.transform.localScale=Vector3.one;
			MemberRow.transform.localRotation=Quaternion.identity;
			var Position=MemberRow.transform.localPosition;
			Position.z=0;
			MemberRow.transform.localPosition=Position;
			MemberRow.name="MyCrewMembersRow"+i;
			MyCrewMemberRows[i]=MemberRow.gameObject.GetComponent("Image") as Image;
			MyCrewMembersNames[i]=(MemberRow.Find("Name").GetComponent("Text") as Text);
			MyCrewMembersSkulls[i]=(MemberRow.Find("Skulls").GetComponent("Text") as Text);
			MyCrewMembersTrophies[i]=(MemberRow.Find("Trophies").GetComponent("Text") as Text);
		}
}

/// <summary>
/// Returns the first band whose max_pop is at least Population, so civSizes must be in ascending
/// max_pop order. For example, with max_pop 10, 100 and 1000, a population of 50 gets the second
/// band and 5000 gets the last. civSizes must hold at least one entry.
/// </summary>
public virtual civSize GetCivSize(int Population){
		for(var i=0;i<civSizes.Length;i++){
			if(Population<=civSizes[i].max_pop){
				return civSizes[i];
			}
		}
		return civSizes[civSizes.Length-1];
}

/// <summary>
/// English and German give L(CivDescription_1) + " Civ " + L(CivDescription_2) + " " + name. French
/// and Spanish drop the first phrase, and every other language returns the bare name.
/// </summary>
public virtual string GetProperCivName(int Population,string CivName){
		//Only Latin Letters
		if(Settings.Language=="English" || Settings.Language=="German"){
			return Loc.L("CivDescription_1")+" "+"Civ"+" "+Loc.L("CivDescription_2")+" "+CivName;
		}else if(Settings.Language=="French" || Settings.Language=="Spanish"){
			return "Civ"+" "+Loc.L("CivDescription_2")+" "+CivName;	
		}else{
			return CivName;
		}
}

/// <summary>
/// A non-empty tag is wrapped in brackets with no space before the name: tag "ABC" and ruler "Zed"
/// give L(CivRuler_1) + " (ABC)Zed". A null or empty tag adds nothing.
/// </summary>
public virtual string GetProperRulerName(string RulerName,string ClanTag){
		if(ClanTag!=string.Empty && ClanTag!=null){ClanTag="("+ClanTag+")";};
		return Loc.L("CivRuler_1")+" "+ClanTag+RulerName;
}

/// <summary>
/// Registers each tuning key with its float default through Menus.TuneAdd; the key strings are the
/// names other code must use.
/// </summary>
public virtual void InitializeTune(){
//This Tune File
Menus.TuneAdd("TuneConquestWeek",0f);			//Which Week
Menus.TuneAdd("TuneAsyncRaidNotification",1f);	//In Minutes
Menus.TuneAdd("TuneAsyncRaidSession",5f);		//Raid Length During Async
Menus.TuneAdd("TuneToughnessScalar",2.2f);
Menus.TuneAdd("TuneToughnessPower",1.5f);
Menus.TuneAdd("TuneBossHealthScalar",125f);
Menus.TuneAdd("TuneBossHealthPower",1.5f);
Menus.TuneAdd("TuneToolDamagePower",1.5f);
Menus.TuneAdd("TuneToolCostScalar",12.9f);
Menus.TuneAdd("TuneToolCostPower",1f);
Menus.TuneAdd("TuneAllowNaming",1f);
Menus.TuneAdd("TuneOilChance",0.005f);
Menus.TuneAdd("TuneArtifactChance",0.0001f);
Menus.TuneAdd("TuneTimeBetweenVideos",480f);
Menus.TuneAdd("TuneArtifactShinyChance",0.0025f);
Menus.TuneAdd("TuneBossHealthBase",0f);
Menus.TuneAdd("TuneToolCostBase",0f);
Menus.TuneAdd("TuneBoostUpgradeScalar",2f);
Menus.TuneAdd("TuneSculptorCostScalar",1.2f);
Menus.TuneAdd("TuneLevelScalar",11.3f);
Menus.TuneAdd("TuneLevelPower",1.05f);
Menus.TuneAdd("TuneTimeBetweenRaids",180f);
Menus.TuneAdd("TuneBoostChance",0.008f);
Menus.TuneAdd("TuneBoostsInPack",50f);
Menus.TuneAdd("TuneCritChance",0.01f);
Menus.TuneAdd("TuneCullScalar",0.2f);
Menus.TuneAdd("TuneCullMinimum",0.2f);
Menus.TuneAdd("TuneExcavateCost",200f);
// The five IAPAmount keys are numbered 0 to 4 in the key itself, so adding a tier means adding a
// new numbered key.
Menus.TuneAdd("TuneIAPAmount0",500f);
Menus.TuneAdd("TuneIAPAmount1",1300f);
Menus.TuneAdd("TuneIAPAmount2",6000f);
Menus.TuneAdd("TuneIAPAmount3",17000f);
Menus.TuneAdd("TuneIAPAmount4",40000f);
Menus.TuneAdd("TuneTraderAppearance",1.00f);
Menus.TuneAdd("TuneRubyReduce",1f);
Menus.TuneAdd("TuneStoneStatuePower",5f);
Menus.TuneAdd("TuneStoneStatueScalar",500f);
Menus.TuneAdd("TuneiPadBossScalar",1f);
Menus.TuneAdd("TuneLowQualBossScalar",1f);
Menus.TuneAdd("TuneStoneStatuePowerFixed",3f);
Menus.TuneAdd("TuneGoldChance",0.002f);
Menus.TuneAdd("TuneStatuesBoost",0.005f);
Menus.TuneAdd("TuneRubyReducePower",1f);
Menus.TuneAdd("TuneRubyReduceMinimum",0.5f);
Menus.TuneAdd("TuneArtifactBoost",0.004f); // 0.4% Chance of Getting a Boost
Menus.TuneAdd("TuneArtifactShinyMultiplier",6f);
Menus.TuneAdd("TuneIAPProAmount",2000f);
}
}
