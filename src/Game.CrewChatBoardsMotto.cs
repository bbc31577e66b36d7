/*
 * Talks to the crew server for three crew screens: chat, the conquest and career leaderboards, and
 * the crew motto. Each coroutine builds a WWWForm with the device ID and a nested Menus.Hash value
 * in "scra", waits on a WWW request, then parses the reply and toggles the crew panels. Chat
 * requests share CrewChatLastMessageID, which is sent as LastMID and updated from replies, and a
 * saved "Secret" that chat replies replace and SubmitChat sends back.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

public partial class Game : MonoBehaviour {

	/// <summary>
	/// Shows the chat panel, then fetches only when LastCrewChatUpdate is above 30, resetting it to
	/// 0; otherwise it starts the ChatRefresh timer. ChatRefresh is stopped first so only one timer
	/// is pending, and a fetch starts none.
	/// </summary>
	public IEnumerator CheckChat() {
		CrewBoardsMenu.SetActive(false);
		CrewChatMenu.SetActive(true);
		StopCoroutine("ChatRefresh");

		if( LastCrewChatUpdate > 30 ){
			LastCrewChatUpdate = 0;
			CrewLoadingWheel.SetActive(true);

			if( CrewChatPlayers == null ){
				CrewChatPlayers = new List<string>();
				CrewChatMessages = new List<string>();

			}

			WWWForm GetForm = new WWWForm();
			GetForm.AddField("DeviceID",Settings.DeviceID);
			GetForm.AddField("CrewID",Saver.GetInt("CrewID").ToString());
			GetForm.AddField("LastMID",CrewChatLastMessageID.ToString());
			print(CrewChatLastMessageID);
			string scra = Menus.Hash( Menus.Hash( Settings.DeviceID + "SALT_A" ) + "SALT_B" + Saver.GetInt("CrewID") );
			GetForm.AddField("scra",scra);
			WWW GetThread = new WWW("http://api.example/System/CivMiner/GetMessages.php", GetForm);
			print("tryit");
			yield return GetThread;
			if( string.IsNullOrEmpty(GetThread.error) ){

				if( CrewChatMessageObjects == null ){
					CrewChatMessageObjects = new List<Text>();
				}

				// The split is on every colon, so a status-1 reply reaches four parts only if its
				// message block has no colons; anything else ends in error 486. Example:
				// "1:57:<messages>:k" sets the last message ID to 57, shows the block and saves
				// "k" as the Secret.
				string[] ResponseLines = Regex.Split(GetThread.text, ":");
				int NewestMessageID;


				if( GetThread.text == "XXX") {
					Menu.Popup("Chat is currently overloaded. Please try again in an hour. Thank you!");
				} else if( ResponseLines.Length == 4 && ResponseLines[0] == "1" && int.TryParse(ResponseLines[1], out NewestMessageID) ){

					CrewChatLastMessageID = NewestMessageID;
					CrewShowMessages(ResponseLines[2]);
					Saver.Set("Secret",ResponseLines[3]);
					Saver.Save();

				} else if( ResponseLines.Length == 2 && ResponseLines[0] == "-1" ){
					Menu.Popup(Loc.L("Error")+" 485");
					Saver.Set("Secret",ResponseLines[1]);
					Saver.Save();
				} else {
					Menu.Popup(Loc.L("Error")+" 486");
				}
			} else {
				Menu.Popup(Loc.L("Error")+" 487");
			}	
		} else {
			StartCoroutine("ChatRefresh");
		}
		CrewInMenu.SetActive(true);
		CrewLoadingWheel.SetActive(false);
	}

	/// <summary>
	/// Waits one frame before checking the panel, then after 20 seconds sets LastCrewChatUpdate to
	/// 9999 so the next CheckChat passes the 30 threshold and fetches.
	/// </summary>
	public IEnumerator ChatRefresh() {
		yield return null;
		if(CrewChatMenu.activeInHierarchy){
			yield return new WaitForSeconds(20);
			LastCrewChatUpdate = 9999;
			StartCoroutine( CheckChat() );
		}
	}

	/// <summary>
	/// Hides the chat panels while posting and shows them again whatever the outcome. The check
	/// value mixes the saved Secret with the escaped name and message.
	/// </summary>
	public IEnumerator SubmitChat() {
		CrewLoadingWheel.SetActive(true);
		CrewChatMenu.SetActive(false);
		CrewInMenu.SetActive(false);

		StopCoroutine("ChatRefresh");

		WWWForm PostForm = new WWWForm();
		PostForm.AddField("DeviceID",Settings.DeviceID);
		PostForm.AddField("CrewID",Saver.GetInt("CrewID").ToString());
		PostForm.AddField("PlayerName", Menus.NEscapeURL(Menus.PlayerName) );
		PostForm.AddField("Message",Menus.NEscapeURL(CrewChatInput.text));
		PostForm.AddField("Secret",Saver.Get("Secret"));
		PostForm.AddField("LastMID",CrewChatLastMessageID.ToString());
		string scra = Menus.Hash(Menus.Hash(Settings.DeviceID+"SALT_C"+Menus.NEscapeURL(Menus.PlayerName))+"SALT_D"+Menus.Hash(Saver.Get("Secret")+"SALT_E"+Menus.NEscapeURL(CrewChatInput.text)+"SALT_F"+Saver.GetInt("CrewID")));
		PostForm.AddField("scra",scra);
		WWW MessageThread = new WWW("https://api.example/System/CivMiner/SendMessage.php", PostForm);
		yield return MessageThread;
		if( string.IsNullOrEmpty(MessageThread.error) ){
			string[] ResponseLines = Regex.Split(MessageThread.text, ":");
			int NewestMessageID;

				if( ResponseLines.Length == 4 && ResponseLines[0] == "1" && int.TryParse(ResponseLines[1], out NewestMessageID) ){

					CrewChatLastMessageID = NewestMessageID;
					CrewShowMessages(ResponseLines[2]);
					// Cleared only on success, so a failed send keeps the typed text.
					CrewChatInput.text = string.Empty;
					Saver.Set("Secret",ResponseLines[3]);
					Saver.Save();
				} else if( ResponseLines.Length == 2 && ResponseLines[0] == "-1" ){
					Menu.Popup(Loc.L("Error")+" 481");
					Saver.Set("Secret",ResponseLines[1]);
					Saver.Save();
				} else {
					Menu.Popup(Loc.L("Error")+" 482");
				}
		} else {
			Menu.Popup(Loc.L("Error")+" 483");
		}	
		CrewChatMenu.SetActive(true);
		CrewInMenu.SetActive(true);
		CrewLoadingWheel.SetActive(false);

	}

	/// <summary>
	/// List 0 picks the conquest board and any other value the career board, and is also sent as
	/// IsCareer. While that board's counter is below 60, the cached message and rank are redrawn
	/// with no request; otherwise the counter resets to 0 and the server is asked.
	/// </summary>
	public IEnumerator CrewBoard(int List) {
		CrewLoadingWheel.SetActive(true);
		CrewInMenu.SetActive(false);
		CrewBoardsMenu.SetActive(false);
		CrewChatMenu.SetActive(false);
		BoardToShow = List;
		if( List == 0 ) {
			if( LastConquestBoardUpdate < 60 ) {
				ShowBoards(LastConquestMessage,LastConquestRank);
				yield break;
			} else {
				LastConquestBoardUpdate = 0;
			}
				
		} else {
			if( LastCareerBoardUpdate < 60 ) {
				ShowBoards(LastCareerMessage,LastCareerRank);
				yield break;	
			} else {
				LastCareerBoardUpdate = 0;
			}
		}
		WWWForm GetForm = new WWWForm();
		GetForm.AddField("DeviceID",Settings.DeviceID);
		GetForm.AddField("IsCareer",List);

		WWW Retrieved = new WWW("http://api.example/System/CivMiner/CrewBoards.php", GetForm);
		yield return Retrieved;
		if( string.IsNullOrEmpty(Retrieved.error) ){
			print(Retrieved.text);

			// The reply must have five backtick-separated parts: two crew lists accepted by
			// ParseUnfilled and a rank in part 2.
			string[] ResponseLines = Regex.Split(Retrieved.text, "`");
			if( ResponseLines.Length == 5 && ParseUnfilled(ResponseLines[0]) && ParseUnfilled(ResponseLines[1]) ) {
				List<Crew> TheNewCrews = new List<Crew>();
				// ParseUnfilled leaves its result in the shared ParsedUnfilledCrew, so each list
				// is parsed again right before it is copied.
				ParseUnfilled(ResponseLines[0]);
				int i;
				for( i = 0; i < ParsedUnfilledCrew.Count; i++ ) {
					TheNewCrews.Add(ParsedUnfilledCrew[i]);
				}
				ParseUnfilled(ResponseLines[1]);
				for( i = 0; i < ParsedUnfilledCrew.Count; i++ ) {

					// The first two crews of the second list swap places: [A, B, C] is appended as
					// B, A, C, while a single-entry list [A] takes the else branch and stays A.
					if( i == 0 && ParsedUnfilledCrew.Count > 1 ) {
						TheNewCrews.Add(ParsedUnfilledCrew[1]);
					} else if( i == 1 ) {
						TheNewCrews.Add(ParsedUnfilledCrew[0]);
					} else {
						TheNewCrews.Add(ParsedUnfilledCrew[i]);	


					}
				}

				ShowBoards(TheNewCrews,int.Parse(ResponseLines[2]));
			} else {	
				CrewFormatError("7");
			}
		} else {
			CrewConnectionError();
		}
	}

	public IEnumerator MyCrewSaveMotto() {
		WWWForm PostForm = new WWWForm();
		int TempPrivacy = 0;
		if( CrewMottoPrivacy.isOn ) {
			TempPrivacy = 1;
		}
		string TempMottodBox = Menus.NEscapeURL( CrewMottoSubmitBox.text );
		string ScrambleThing = Menus.Hash(Menus.Hash("SALT_G" + Settings.DeviceID + "SALT_H") + "SALT_I" + Menus.Hash(TempMottodBox + "SALT_J" + TempPrivacy.ToString() ));
		PostForm.AddField("DeviceID",Settings.DeviceID);
		PostForm.AddField("CrewID",Saver.GetInt("CrewID").ToString());
		PostForm.AddField("CrewPrivacy",TempPrivacy.ToString());
		PostForm.AddField("CrewMotto",TempMottodBox);
		PostForm.AddField("scra",ScrambleThing);

		// Set before the request, so it changes locally even if the upload fails; Motto is updated
		// only when there is no connection error.
		YourCrew.IsPrivate = CrewMottoPrivacy.isOn;

		WWW DownloadThing = new WWW("http://api.example/System/CivMiner/CrewMottoP.php", PostForm);
		yield return DownloadThing;

		print(DownloadThing.text);

		CrewMottoMenu.SetActive(false);
		if( !string.IsNullOrEmpty(DownloadThing.error) ) { CrewConnectionError(); yield break; }
		YourCrew.Motto = CrewMottoSubmitBox.text;
		MyCrewShowMotto();


	}
}
