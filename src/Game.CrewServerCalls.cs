using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Text.RegularExpressions;

public partial class Game : MonoBehaviour
{
	/// <summary>
	/// Reports earned skulls and trophies together with an artifact summary, and rotates the saved
	/// "Secret" value using the server's reply.
	/// </summary>
	IEnumerator CrewAdvanceGenerator(int SkullsEarned,int TrophiesEarned)
	{
	string ArtString = "";
		// ArtString joins, with "-", one token for each non-zero Artifact key. For example,
		// Artifact0=1, Artifact1=0 and Artifact2=5 give "0-102".
		for (int i3 = 0; i3 < ArtifactPrefabs.Count; i3++)
		{
			int ArtNum = Saver.GetInt("Artifact"+i3.ToString());
			if (ArtNum != 0)
			{
				if (ArtString != "")
				{
					ArtString += "-";
				}
				// A value of 1 writes the bare index, and any other non-zero value writes
				// index+100, so that index 2 becomes "102".
				if (ArtNum == 1)
				{
					ArtString += i3.ToString();
				}
				else
				{
					ArtString += (i3+100).ToString();
				}
			}
		}
		// scra nests Menus.Hash over the device ID, ArtString, the escaped name,
		// 3*(skulls+trophies+7+depth) and the saved Secret. For example, skulls 4, trophies 2 and
		// depth 10 put 69 into the string. Changing any piece or its order changes the result.
		string scra = Menus.Hash(Menus.Hash("SALT_1"+Settings.DeviceID+"SALT_2"+ArtString)+"SALT_3"+ Menus.Hash(Menus.NEscapeURL(Menus.PlayerName)+"SALT_4"+(3*(SkullsEarned+TrophiesEarned+7+DepthLevel()))+ Saver.Get("Secret"))  );
		var form = new WWWForm();
		form.AddField("DeviceID",Settings.DeviceID);
		form.AddField("ArtString",ArtString);
		form.AddField("PlayerName",Menus.NEscapeURL(Menus.PlayerName));
		form.AddField("Progress",SkullsEarned.ToString());
		form.AddField("Progress2",TrophiesEarned.ToString());
		// This is the Secret saved before this call, because the reply overwrites it only after
		// the request returns.
		form.AddField("Secret",Saver.Get("Secret"));
		form.AddField("CivName",Menus.NEscapeURL(CivName));
		form.AddField("ReachedLevel",DepthLevel().ToString());
		form.AddField("scra",scra);
		var www = new WWW("https://crewserver.example/System/CivMiner/CrewAdvance.php", form);
		yield return www;
		
		if (string.IsNullOrEmpty(www.error)) {
			print (www.text);
			// The reply is split on ":". Part 1 becomes the new Secret and is saved even when part
			// 0 is "-1".
			string[] strs = Regex.Split(www.text, ":");
			if (strs.Length >= 2)
			{
				Saver.Set("Secret", strs[1]);
				Saver.Save();
				if (strs[0] == "-1") // Theft
				{
					CrewAdvanceFailed(SkullsEarned, TrophiesEarned);
				}
			}
			else // Weird
			{
				// A reply without a colon leaves the Secret unchanged and is treated as a failed
				// advance.
				CrewAdvanceFailed(SkullsEarned, TrophiesEarned);
			}
		}
		else // Disconnect
		{
			// On a network error the Secret is also left unchanged.
			CrewAdvanceFailed(SkullsEarned, TrophiesEarned);
		}
	}
	IEnumerator CrewUnfilledAlt()
	{
		// This is a GET request with no form. The reply is either empty or text for ParseUnfilled.
		var www = new WWW("http://crewserver.example/System/CivMiner/CrewUnfilled.php");
		yield return www;
		
		if (string.IsNullOrEmpty(www.error)) 
		{
			print ("CrewUnfilled(): "+www.text);
			// An empty reply means there is nothing to list: the code shows the popup, disables
			// the search buttons, clears the input and returns to the out-of-crew menu.
			if (www.text == string.Empty)
			{
				Menu.Popup("No available clans. Create your own!");
				CrewSearchButton.interactable = false;
				CrewSearchCancelButton.interactable = false;
				CrewSearchInput.text = string.Empty;
				CrewLoadingWheel.SetActive(false);
				CrewOutMenu.SetActive(true);
			}
			else if (ParseUnfilled(www.text))
			{
				CrewSearchButton.interactable = false;
				CrewSearchCancelButton.interactable = false;
				CrewSearchInput.text= string.Empty;
				ListJoinableCrews(ParsedUnfilledCrew, false);
			}
			else // Something went wrong
			{
				CrewFormatError("0");
			}
		}
		else
		{
			CrewConnectionError();
		}
	}
	/// <summary>
	/// Looks up a crew by the typed invite code, sent as the InviteCode field.
	/// </summary>
	IEnumerator CrewSearch()
	{
		CrewOutMenu.SetActive(false);
		CrewLoadingWheel.SetActive(true);
		CrewSearchButton.interactable = false;
		var search = CrewSearchInput.text;
		print ("SearchCrew(): "+search); // Search for string, return Crew info list, add to YourCrew
		var form = new WWWForm();
		form.AddField("InviteCode",search);
		var www = new WWW("http://crewserver.example/System/CivMiner/CrewSearch.php", form);
		yield return www;
		if (string.IsNullOrEmpty(www.error)) 
		{
			// "0" means no match. The code then re-lists the crews already held in UnfilledCrews
			// instead of showing an error.
			if (www.text == "0")
			{
				Menu.Popup(Loc.L("NoCode"));
				CrewSearchButton.interactable = false;
				ListJoinableCrews(UnfilledCrews, false);
			}
			else if (ParseUnfilled(www.text))
			{
				CrewSearchButton.interactable = false;
				ListJoinableCrews(ParsedUnfilledCrew, true);
			}
			else // Something went wrong
			{
				CrewFormatError("2");
			}
		}
		else
		{
			CrewConnectionError();
		}
	}
	/// <summary>
	/// Positions each listed crew's title and its second label, then scrolls, forever and once per
	/// frame, the rows whose title is too wide.
	/// </summary>
	private IEnumerator CrewAutoscroll()
	{
		// Waiting one frame first means the sizeDelta values below are read after that frame has
		// passed.
		yield return null;
		// These locals shadow the fields of the same name. Only the first min(Length,
		// ListedCrews.Count) entries are filled.
		RectTransform[] JoinCrewTops = new RectTransform[this.JoinCrewTops.Length];
		RectTransform[] JoinCrewTops2 = new RectTransform[this.JoinCrewTops.Length];
		bool[] IsMessageWider = new bool[this.JoinCrewTops.Length];
		int i = 0;
		while(i < JoinCrewTops.Length && i < ListedCrews.Count)
		{
			JoinCrewTops[i] = this.JoinCrewTops[i].gameObject.GetComponent<RectTransform>();
			JoinCrewTops2[i] = this.JoinCrewTops2[i].gameObject.GetComponent<RectTransform>();
			// Available width is the row, purchase center and mask widths summed, less a 70
			// margin. For example, with a total of 600, a 200-wide title fits, centers at x=200,
			// and its second label is parked at 9999.
			if (JoinCrewTops[i].sizeDelta.x < CrewJoinRow.GetComponent<RectTransform>().sizeDelta.x + CrewJoinPurchaseCenter.sizeDelta.x + CrewJoinPurchaseCenterMessageMask.sizeDelta.x - 70)
			{
				IsMessageWider[i] = false;
				float PosX = (CrewJoinRow.GetComponent<RectTransform>().sizeDelta.x + CrewJoinPurchaseCenter.sizeDelta.x + CrewJoinPurchaseCenterMessageMask.sizeDelta.x) / 2 - JoinCrewTops[i].sizeDelta.x / 2;
				Vector2 TopPos = JoinCrewTops[i].anchoredPosition;
				TopPos.x = PosX;
				JoinCrewTops[i].anchoredPosition = TopPos;
				int PreferredMessagePosX = 9999;
				Vector2 MsgPos = JoinCrewTops2[i].anchoredPosition;
				MsgPos.x = PreferredMessagePosX;
				JoinCrewTops2[i].anchoredPosition = MsgPos;
			}
			else
			{
				// A title that is too wide starts at x=100, and its second label is placed 60
				// units past the title's right edge.
				IsMessageWider[i] = true;
				int PreferredTopPosX = 100;
				Vector2 TopPos = JoinCrewTops[i].anchoredPosition;
				TopPos.x = PreferredTopPosX;
				JoinCrewTops[i].anchoredPosition = TopPos;
				float MsgPosX = (JoinCrewTops[i].anchoredPosition.x + JoinCrewTops[i].sizeDelta.x + 60);
				Vector2 MsgPos = JoinCrewTops2[i].anchoredPosition;
				MsgPos.x = MsgPosX;
				JoinCrewTops2[i].anchoredPosition = MsgPos;
			}
			i++;
		}
		while (true)
		{
			// Scroll all of them
			i = 0;
			// Entries that were never filled keep the bool default of false, so this loop skips
			// them.
			while (i < JoinCrewTops.Length)
			{
				if (IsMessageWider[i])
				{
					// Both labels move left by 50*deltaTime*scaleFactor, so the speed does not
					// depend on frame rate.
					float PosX = JoinCrewTops[i].anchoredPosition.x - 50*Time.deltaTime*TheCanvas.scaleFactor;
					Vector2 TopPos = JoinCrewTops[i].anchoredPosition;
					TopPos.x = PosX;
					JoinCrewTops[i].anchoredPosition = TopPos;
					float Pos2X = JoinCrewTops2[i].anchoredPosition.x - 50*Time.deltaTime*TheCanvas.scaleFactor;
					Vector2 MsgPos = JoinCrewTops2[i].anchoredPosition;
					MsgPos.x = Pos2X;
					JoinCrewTops2[i].anchoredPosition = MsgPos;
					// Once a label is fully left of x=0, it jumps to whichever is larger: the
					// visible width or 60 past the other label's right edge. The two labels then
					// alternate with a 60 gap.
					if (JoinCrewTops[i].anchoredPosition.x < -JoinCrewTops[i].sizeDelta.x)
					{
						float PosX2 = Mathf.Max(CrewJoinRow.GetComponent<RectTransform>().sizeDelta.x + CrewJoinPurchaseCenter.sizeDelta.x + CrewJoinPurchaseCenterMessageMask.sizeDelta.x , JoinCrewTops2[i].anchoredPosition.x + JoinCrewTops2[i].sizeDelta.x + 60);
						Vector2 WrapPos = JoinCrewTops[i].anchoredPosition;
						WrapPos.x = PosX2;
						JoinCrewTops[i].anchoredPosition = WrapPos;
					}
					if (JoinCrewTops2[i].anchoredPosition.x < -JoinCrewTops2[i].sizeDelta.x)
					{
						float PosX3 = Mathf.Max(CrewJoinRow.GetComponent<RectTransform>().sizeDelta.x + CrewJoinPurchaseCenter.sizeDelta.x + CrewJoinPurchaseCenterMessageMask.sizeDelta.x , JoinCrewTops[i].anchoredPosition.x + JoinCrewTops[i].sizeDelta.x + 60);
						Vector2 WrapPos2 = JoinCrewTops2[i].anchoredPosition;
						WrapPos2.x = PosX3;
						JoinCrewTops2[i].anchoredPosition = WrapPos2;
					}
				}
				i++;
			}
			yield return null;
		}
	}
	/// <summary>
	/// Index points into ListedCrews. InviteCode sends whatever the search box holds at this
	/// moment.
	/// </summary>
	IEnumerator JoinCrewAlt(int Index)
	{
		CrewOutMenu.SetActive(false);
		CrewLoadingWheel.SetActive(true);
		var JoinCrewID = ListedCrews[Index].ID.ToString();
		var EncodedPlayerName = Menus.NEscapeURL(Menus.PlayerName);
		var Search = CrewSearchInput.text;
		print ("JoinCrew(): "+JoinCrewID); // Join crew with ID...
		var form = new WWWForm();
		form.AddField("DeviceID",Settings.DeviceID);
		form.AddField("PlayerName",EncodedPlayerName);
		form.AddField("CivName",Menus.NEscapeURL(CivName));
		form.AddField("CrewID",JoinCrewID);
		form.AddField("InviteCode",Search);
		var www = new WWW("http://crewserver.example/System/CivMiner/CrewJoin.php", form);
		yield return www;
		if (string.IsNullOrEmpty(www.error)) 
		{
			print (www.text);
			// "-1" maps to format error 3, "-2" to a full-crew popup, and any other text must
			// parse as your crew.
			if (www.text == "-1")
			{
				CrewFormatError("3");
			}
			else if (www.text == "-2")
			{
				Menu.Popup("This clan is full");
				CrewLoadingWheel.SetActive(false);
				CrewOutMenu.SetActive(true);
			}
			else if (ParseYourCrew(www.text))
			{
				InCrew();
			}
			else // Something went wrong
			{
				CrewFormatError("4");
			}
		}
		else
		{
			CrewConnectionError();
		}
	}
	IEnumerator CreateCrew()
	{
		// This is set before the request and stays set whatever the outcome.
		NeedToSubtractCost = true;
		CrewOutMenu.SetActive(false);
		CrewLoadingWheel.SetActive(true);
		var EncodedPlayerName = Menus.NEscapeURL(Menus.PlayerName);

		print ("CreateCrew(): "); // Make a New crew, with the given information, return crew ID...
		var Privacy = 0;
		// A toggle that is on sends privacy 1, and off sends 0.
		if (CreateCrewPrivacy.isOn) // Public Crew
		{
			Privacy = 1;
		}
		var form = new WWWForm();
		form.AddField("DeviceID",Settings.DeviceID);
		form.AddField("PlayerName",EncodedPlayerName);
		form.AddField("CrewName",Menus.NEscapeURL(CreateCrewName.text));
		form.AddField("CivName",Menus.NEscapeURL(CivName));
		form.AddField("CrewTag",Menus.NEscapeURL(CreateCrewTag.text));
		form.AddField("CrewIcon",CreateCrewIconIndex.ToString());
		form.AddField("CrewMotto",Menus.NEscapeURL(CreateCrewMotto.text));
		form.AddField("CrewPrivacy",Privacy.ToString());

		var www = new WWW("http://crewserver.example/System/CivMiner/CrewCreate.php", form);
		yield return www;


		if (string.IsNullOrEmpty(www.error)) 
		{
			string[] strs = Regex.Split(www.text, ":");
			// Success requires the form "1:data" with the data parsing as your crew. Anything else
			// is format error 5.
			if (strs.Length > 1 && strs[0] == "1" && ParseYourCrew(strs[1]))
			{
				InCrew();
			}
			else // Something went wrong
			{
				CrewFormatError("5");
			}
		}
		else
		{
			CrewConnectionError();
		}
	}
	/// <summary>
	/// Links this device, through the saved CivID, to a crew. Unlike the others, it shows no
	/// loading wheel.
	/// </summary>
	IEnumerator LinkCrew()
	{
		var form = new WWWForm();
		form.AddField("DeviceID",Settings.DeviceID);
		form.AddField("CivID",Saver.Get("CivID"));
		var PlayerName = Menus.NEscapeURL(Menus.PlayerName);
		form.AddField("PlayerName",PlayerName);
		
		var www = new WWW("http://crewserver.example/System/CivMiner/LinkCrew.php", form);
		yield return www;
		
		print (www.text);
		if (string.IsNullOrEmpty(www.error)) 
		{
			string[] strs = Regex.Split(www.text, ":");
			// "-1" only shows a popup and leaves the menus as they are.
			if (strs[0] == "-1")
			{
				Menu.Popup ("You are not the lord of this clan. Why not create your own clan instead?");
			}
			else if (strs.Length > 1 && strs[0] == "1" && ParseYourCrew(strs[1]))
			{
				InCrew();
			}
			else // Something went wrong
			{
				CrewFormatError("501");
			}
		}
		else
		{
			CrewConnectionError();
		}
	}
	IEnumerator CrewLeaveAlt()
	{
		print ("CrewLeave()");
		CrewLoadingWheel.SetActive(true);
		CrewInMenu.SetActive(false);
		var form = new WWWForm();
		form.AddField("DeviceID",Settings.DeviceID);
		// This scra hashes only the device ID with a fixed suffix.
		var scra = Menus.Hash(Settings.DeviceID+"SALT_5");
		form.AddField("scra",scra);
		var www = new WWW("http://crewserver.example/System/CivMiner/CrewLeave.php", form);
		yield return www;
		
		if (string.IsNullOrEmpty(www.error)) 
		{
			// The reply text is not inspected. Any response without an error clears chat state,
			// skulls, crew ID and member count, saves, and then re-runs CheckCrew.
			CrewChatPlayers = null;
			CrewChatMessages = null;
			CrewChatLastMessageID = 0;
			Saver.Set("Skulls",0);
			Saver.Set("CrewID",0);
			TapOilValue.text = "0";
			Saver.Set("CrewMembers",0);
			CrewMembers = 0;
			TimeSinceLastCrewButton = 60;
			Saver.Save();
			StartCoroutine(CheckCrew());
		}
		else
		{
			CrewConnectionError();
		}
	}
	/// <summary>
	/// Index points into YourCrew.Members, and that member's ID is sent as KickNum.
	/// </summary>
	IEnumerator KickPlayer(int Index)
	{
		print ("KickCrew: "+Index);
		var form = new WWWForm();
		form.AddField("DeviceID",Settings.DeviceID);
		form.AddField("CrewID",Saver.GetInt("CrewID"));
		form.AddField("KickNum",YourCrew.Members[Index].ID);
		// The hash mixes the device ID, the saved CrewID and the member ID plus 3002. For example,
		// ID 5 becomes 3007.
		var scra = Menus.Hash(Menus.Hash(Settings.DeviceID+"SALT_6"+Saver.GetInt("CrewID"))+"SALT_7"+Menus.Hash("SALT_8"+(YourCrew.Members[Index].ID+3002)));
		form.AddField("scra",scra);
		var www = new WWW("http://crewserver.example/System/CivMiner/CrewKick.php", form);
		yield return www;
		
		if (string.IsNullOrEmpty(www.error)) 
		{
			print (www.text);
			if (www.text == "-1")
			{
				Menu.Popup ("You are not the admin of this clan.");
			}
			else if (www.text == "-2")
			{
				Menu.Popup ("Could not find player with that name in your clan.");
			}
			else if (ParseYourCrew(www.text))
			{
				InCrew();
			}
			else // Something went wrong
			{
				CrewFormatError("6");
			}
		}
		else
		{
			CrewConnectionError();
		}
		// HideKick runs after every outcome, including errors.
		HideKick();
	}
}
