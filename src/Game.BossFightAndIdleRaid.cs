/*
 * Runs the boss encounter, pulses notification badges, checks idle raids and checks crew
 * membership, each as a coroutine on this partial Game class. BossSequence locks the UI, caves in
 * nearby blocks, moves the boss until BossHealth or BossCount reaches zero, then drops it away. It
 * keeps the InBossFight flag and the destroyed block positions in Saver. CheckAsyncRaid either
 * acts on raid data already stored under NextRaidData or fetches new raid data from the server and
 * schedules it. CrewCheck asks the server for the device's crew status and routes the reply to the
 * matching crew handler.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using System.Text.RegularExpressions;
using Random = UnityEngine.Random;

public partial class Game : MonoBehaviour {
	IEnumerator BossSequence(){
		AddCombo (0);
		// The flag is saved before the fight begins and stays true on disk until the hover loop
		// ends and it is cleared and saved again.
		Saver.Set ("InBossFight", true);
		Saver.Save ();
		AtBoss = true;
		TapDigMenu.SetActive (false);
		TapCombo.gameObject.SetActive (false);
		TapPowerupsMenu.SetActive (false);
		// Level 1 gets a fixed 50 health and no quit button. Later levels use base + scalar *
		// level^power; for example, base 100, scalar 10, power 2 and level 3 give 100 + 10 * 9 =
		// 190.
		if (PreviousLevel == 1) {
			BossHealth = 50;
			BossQuitButton.SetActive (false);
		} else {
			BossHealth = Menus.Tune ("TuneBossHealthBase") + Menus.Tune ("TuneBossHealthScalar") * Mathf.Pow (PreviousLevel, Menus.Tune ("TuneBossHealthPower"));
			print (Menus.Tune ("TuneBossHealthBase"));
			print (Menus.Tune ("TuneBossHealthScalar"));
			print (PreviousLevel);
			print (Mathf.Pow (PreviousLevel, Menus.Tune ("TuneBossHealthPower")));
			print (BossHealth);
			// At quality 4 or below, health is scaled by a separate tune value.
			if (Settings.Quality <= 4) {
				BossHealth = BossHealth * Menus.Tune ("TuneLowQualBossScalar");
			}
			BossQuitButton.SetActive (true);
		}
		// BossHealthTotal keeps the starting value, and BossHealth then counts down from it.
		BossHealthTotal = BossHealth;
		AllowBossAttack = false;
		paneSelect ("tap");
		// Every pane button is disabled so the player stays on the tap pane during the fight.
		TapPaneButton.interactable = false;
		PopulationPaneButton.interactable = false;
		BuildingsPaneButton.interactable = false;
		UpgradesPaneButton.interactable = false;
		ConquestPaneButton.interactable = false;
		TradePaneButton.interactable = false;
		CrewPaneButton.interactable = false;
		ProfilePaneButton.interactable = false;
		// The texture cycles with the level, so level 1 uses index 0 and level n + Length reuses
		// level n's texture.
		BossMat.mainTexture = BossTextures [(PreviousLevel - 1) % BossTextures.Length];
		StartCoroutine (ShakeCam ());
		// The hover loop also ends when BossCount reaches zero, so it starts well above zero.
		BossCount = 99;
		StartCoroutine (Menu.FadeAudio (MenuMusic, 0, 1f));
		AudioCaveIn.volume = 0;
		AudioCaveIn.Play ();
		StartCoroutine (Menu.FadeAudio (AudioCaveIn, 0.8f, 1f));

		// Cave in every layer of blocks between the fog line and the barrier, one layer at a time.
		for (int y = (int)(Mathf.Ceil (transform.position.y) - RenderSettings.fogEndDistance); y < Mathf.Ceil (transform.position.y) - (MinimumDistanceFromBarrier - 1); y++) {
			bool FoundBlock = false;
			// The scan reaches one block beyond the Req bounds on each side in x and z.
			for (int x = ReqXStart - 1; x <= ReqXEnd + 1; x++) {
				for (int z = ReqZStart - 1; z <= ReqZEnd + 1; z++) {
					if (TargetDictionary.ContainsKey (new VoxPos (x, y, z))) {
						FoundBlock = true;
						Vector3 BlockPosition = new Vector3 (x, y, z);
						Blocks.SetLighting (BlockPosition, true);
						// The block is removed from TargetDictionary before its neighbours are
						// relit, so the lighting pass treats the cell as empty.
						StartCoroutine (DropBlock (TargetDictionary [new VoxPos (BlockPosition)].Obj.transform));
						TargetDictionary.Remove (new VoxPos (BlockPosition));
						foreach (Vector3 Direction in Blocks.dir) {
							Blocks.SetLighting (BlockPosition + Direction);
						}
						// Every removed position is kept so the whole list can be written to Saver
						// after the cave-in.
						DestroyedBlockList.Add (BlockPosition);
					}
				}
			}
			// Only layers that actually lost blocks add the 0.25 s pause, so empty layers are
			// skipped at once.
			if (FoundBlock) {
				yield return new WaitForSeconds (0.25f);
			}
		}

		StartCoroutine (Menu.FadeAudio (AudioCaveIn, 0, 1f));
		BossRoar.clip = BossClips [Random.Range (0, BossClips.Length)];
		BossRoar.Play ();

		// The positions are encoded as "x,y,z" triples joined by ";". The full list is written
		// each time, including entries from earlier fights.
		string DestroyedBlockData = "";
		for (i = 0; i < DestroyedBlockList.Count; i++) {
			if (DestroyedBlockData != "") {
				DestroyedBlockData += ";";
			}
			DestroyedBlockData += DestroyedBlockList [i].x.ToString () + "," + DestroyedBlockList [i].y.ToString () + "," + DestroyedBlockList [i].z.ToString ();
		}
		Saver.Set ("DestroyedBlockList", DestroyedBlockData);

		// The boss starts 21 units below the camera position and faces it.
		Boss.transform.position = transform.position;
		Vector3 BossPosition = Boss.transform.position;
		BossPosition.y = transform.position.y - 21;
		Boss.transform.position = BossPosition;
		Boss.SetActive (true);
		Boss.transform.LookAt (transform.position);
		CameraSwaySpeed = 15;
		CameraLookFactor = 1;
		CameraSwayFactor = 1.5f;
		yield return new WaitForSeconds (2f);
		// The intro routine runs alongside this coroutine; the 1.5 s wait only delays the start of
		// the hover loop.
		StartCoroutine (new BossIntroRoutine (this).GetEnumerator ());
		yield return new WaitForSeconds (1.5f);

		Vector3 TargetOffset = Vector3.zero;
		float OffsetDuration = 0;
		float OffsetSpeed = 1f;
		float OffsetTime = 0;
		Vector3 CurrentOffset = Vector3.zero;
		Vector3 LookTarget = Boss.transform.position;
		while (BossHealth > 0 && BossCount > 0) {
			OffsetTime += Time.deltaTime * OffsetSpeed;
			// OffsetTime grows at OffsetSpeed, so a 2 s duration at speed 4 lasts 0.5 s of real
			// time before a new random offset is picked.
			if (OffsetTime > OffsetDuration) {
				OffsetDuration = Random.Range (0.3f, 2f);
				TargetOffset = new Vector3 (Random.Range (-0.7f, 0.7f), Random.Range (-2f, 0.5f), Random.Range (-1.2f, 1.2f));
				OffsetSpeed = Random.Range (1f, 6f);
				OffsetTime = 0;
			}
			CurrentOffset = Vector3.Lerp (CurrentOffset, TargetOffset, Time.deltaTime * 4f);
			BossPosition = Boss.transform.position;
			// Each axis is eased toward the camera position plus the current offset. The y target
			// sits 1.5 units below the camera.
			BossPosition.x = Mathf.Lerp (BossPosition.x, CurrentOffset.x + transform.position.x, Time.deltaTime * 4f);
			Boss.transform.position = BossPosition;
			BossPosition = Boss.transform.position;
			BossPosition.z = Mathf.Lerp (BossPosition.z, CurrentOffset.z + transform.position.z, Time.deltaTime * 4f);
			Boss.transform.position = BossPosition;
			BossPosition = Boss.transform.position;
			BossPosition.y = Mathf.Lerp (BossPosition.y, transform.position.y - 1.5f + CurrentOffset.y, Time.deltaTime * 4f);
			Boss.transform.position = BossPosition;

			Quaternion PreviousRotation = Boss.transform.rotation;
			// LookAt sets the target rotation, and the following Lerp from the saved rotation
			// turns the boss toward it gradually.
			Boss.transform.LookAt (Vector3.Lerp (TargetOffset + transform.position, transform.position, 0.5f), -transform.up);
			Boss.transform.rotation = Quaternion.Lerp (PreviousRotation, Boss.transform.rotation, Time.deltaTime * 2.5f);
			// The camera looks at the x/z midpoint between the boss and the camera, at the boss's
			// height.
			LookTarget = Vector3.Lerp (LookTarget, new Vector3 ((Boss.transform.position.x + transform.position.x) / 2, Boss.transform.position.y, (Boss.transform.position.z + transform.position.z) / 2), Time.deltaTime * 2f);
			CameraLookAt (LookTarget);
			yield return null;
		}

		StartCoroutine (Menu.FadeAudio (BossMusic, 0, 1f));
		BossRoar.clip = BossClips [Random.Range (0, BossClips.Length)];
		BossRoar.Play ();
		Saver.Set ("InBossFight", false);
		Saver.Save ();
		CameraLookFactor = 1f;
		float StartSwayFactor = CameraSwayFactor;
		CameraLookAngle (new Vector3 (90, 0, 0));
		paneSelect ("tap");
		// Health above zero means the loop ended through BossCount, so the crash sound plays and
		// there is a 2 s pause before the fall.
		if (BossHealth > 0) {
			AudioCrash.Play ();
			yield return new WaitForSeconds (2);
		}

		// The fall lasts 5 s. Sway uses FallTime as the lerp factor, so it reaches 0 after 1 s.
		// Menu music returns at 2.5 s unless MuteIt is set.
		float FallTime = 0;
		bool MusicRestored = false;
		float FallSpeed = 0.1f;
		Vector3 SpinAxis = new Vector3 (Random.Range (-1f, 1f), Random.Range (-1f, 1f), Random.Range (-1f, 1f));
		while (FallTime < 5f) {
			CameraSwayFactor = Mathf.Lerp (StartSwayFactor, 0, FallTime);
			if (!MusicRestored && FallTime > 2.5f) {
				MusicRestored = true;
				if (!Saver.GetBoolean ("MuteIt")) {
					StartCoroutine (Menu.FadeAudio (MenuMusic, 1f, 1f));
				}
			}
			// Fall speed rises by 1.5 per second, and each frame drops the boss by FallSpeed *
			// deltaTime * 10.
			FallSpeed += Time.deltaTime * 1.5f;
			FallTime += Time.deltaTime;
			BossPosition = Boss.transform.position;
			BossPosition.y = Boss.transform.position.y - FallSpeed * Time.deltaTime * 10f;
			Boss.transform.position = BossPosition;
			Boss.transform.Rotate (SpinAxis * Time.deltaTime * 50f);
			yield return null;
		}
		Boss.SetActive (false);
	}
	/// <summary>
	/// Brightens each vertex colour by 0.1 for 0.1 s, then puts the original colours back.
	/// </summary>
	IEnumerator DropBlock(GameObject Block){
		Mesh Mesh = Block.GetComponent<MeshFilter> ().mesh;
		Vector3[] baseVertices = Mesh.vertices;
		Color[] colors = new Color[baseVertices.Length];
		if (colors[0] != Color.white) {
			Color[] originalColors = new Color[colors.Length];
			for (int i = 0; i < colors.Length; i++) {
				originalColors [i] = Mesh.colors [i];
				colors [i] = new Color (originalColors [i].r + 0.1f, originalColors [i].g + 0.1f, originalColors [i].b + 0.1f);
			}
			Mesh.colors = colors;
			yield return new WaitForSeconds (0.1f);
			// The mesh may be destroyed during the wait, so the colours are restored only if it
			// still exists.
			if (Mesh != null) {
				Mesh.colors = originalColors;
			}
		}
	}

	/// <summary>
	/// Loops forever. Alpha is |sin(4t)|, which repeats about every 0.785 s, and scale swings
	/// between 0.5 and 1.2. Only badges active in the hierarchy are changed, while the statue
	/// button's alpha always pulses.
	/// </summary>
	IEnumerator StoneStatueNotification(){
		float BouncyLerp = 0;
		Image[] NotificationObjects = new Image[11];
		NotificationObjects [0] = TapNotification.GetComponent<Image> ();
		NotificationObjects [1] = PopulationNotification.GetComponent<Image> ();
		NotificationObjects [2] = BuildingsNotification.GetComponent<Image> ();
		NotificationObjects [3] = UpgradesNotification.GetComponent<Image> ();
		NotificationObjects [4] = ConquestNotification.GetComponent<Image> ();
		NotificationObjects [5] = TradeNotification.GetComponent<Image> ();
		NotificationObjects [6] = ProfileNotification.GetComponent<Image> ();
		NotificationObjects [7] = CrewNotification.GetComponent<Image> ();

		NotificationObjects [8] = ToolBoostNotification.GetComponent<Image> ();
		NotificationObjects [9] = ToolUpgradeOreNotification.GetComponent<Image> ();
		NotificationObjects [10] = ToolUpgradeBuyNotification.GetComponent<Image> ();

		while (true) {
			BouncyLerp += Time.deltaTime * 4;
			for (int i = 0; i < NotificationObjects.Length; i++) {
				if (NotificationObjects [i].gameObject.activeInHierarchy) {
					float Alpha = Mathf.Abs (Mathf.Sin (BouncyLerp));
					Color TempColor = NotificationObjects [i].color;
					TempColor.a = Alpha;
					NotificationObjects [i].color = TempColor;
					NotificationObjects [i].transform.localScale = Vector3.one * (Mathf.Abs (Mathf.Sin (BouncyLerp)) * 0.7f + 0.5f);
				}
			}
			float ButtonAlpha = Mathf.Abs (Mathf.Sin (BouncyLerp));
			Color ButtonColor = StoneStatueCompleteButton.image.color;
			ButtonColor.a = ButtonAlpha;
			StoneStatueCompleteButton.image.color = ButtonColor;
			yield return null;
		}
	}
	IEnumerator CheckAsyncRaid(){
		if (Saver.Get ("NextRaidData") != "") {
			string[] RaidData = Regex.Split (Saver.Get ("NextRaidData"), "`");
			// Stored data must split into exactly five backtick-separated fields; any other shape
			// is discarded by the reset.
			if (RaidData.Length == 5) {
				// Once the session counter passes its trigger, an online raid is rescheduled if
				// the oil raid button is disabled, a boss fight is on, or the ad delay is under
				// 60. Otherwise it runs at offset 0.
				if (AsyncSessionRaidCounter > AsyncSessionRaidTrigger) {
					if (!Splash.PlayOffline) {
						if (!OilRaidButton.interactable || AtBoss || RewardedVideoRaidDelay < 60) {
							ScheduleAsyncSessionRaid ();
						} else {
							ExecuteAsyncRaid (0);
							ResetAsyncRaid ();
						}
					} else {
						ResetAsyncRaid ();
					}
				} else if (DateTime.Now.Subtract (Saver.GetDate ("NextRaidTime")).TotalSeconds > 0) {
					if (!Splash.PlayOffline && OilRaidButton.interactable) {
						if (DateTime.Now.Subtract (Saver.GetDate ("NextRaidTime")).TotalSeconds >= RaidDuration) {
							print ("IdleRaidTooLate");
							GatherAsyncRaidData ();
							YouGotPlundered ();
						} else {
							print ("IdleRaidOnTime");
							ExecuteAsyncRaid (Mathf.Clamp ((int)DateTime.Now.Subtract (Saver.GetDate ("NextRaidTime")).TotalSeconds, 0, RaidDuration));
						}
					}
					ResetAsyncRaid ();
				}
			} else {
				ResetAsyncRaid ();
			}
			yield break;
		}

		// A fetch happens only when the counter equals 45 exactly. While oil is locked, the
		// counter is forced to 0.
		int GrabTrigger = 45;
		if (!Saver.GetBoolean ("UnlockedOil")) {
			AsyncRaidDataGrabCounter = 0;
		}
		if (AsyncRaidDataGrabCounter != GrabTrigger) {
			yield break;
		}
		print ("grabit");
		// Setting the counter to -120 puts it 165 below the trigger, so the fetch does not fire
		// again right away.
		AsyncRaidDataGrabCounter = -120;
		WWWForm Form = new WWWForm ();
		Form.AddField ("DeviceID", Settings.DeviceID);
		Form.AddField ("CrewID", Saver.GetInt ("CrewID").ToString ());
		WWW www = new WWW ("https://gameserver.example/System/CivTapper/Raid.php", Form);
		yield return www;
		if (string.IsNullOrEmpty (www.error)) {
			string[] Result = Regex.Split (www.text, "`");
			if (Result.Length == 5) {
				ClearRaidNotification ();
				// The integer range gives 86400 to 259199 seconds, roughly one to three days,
				// scaled by the tune. For example, a tune of 0.5 gives about 12 to 36 hours.
				int RaidDelaySeconds = (int)(Random.Range (86400, 259200) * Menus.Tune ("TuneAsyncRaidNotification"));
				Saver.Set ("NextRaidData", www.text);
				Saver.Set ("NextRaidTime", DateTime.Now.AddSeconds (RaidDelaySeconds).ToString ());
				print ("Schedule raid for " + DateTime.Now.AddSeconds (RaidDelaySeconds).ToString ());
				Saver.Save ();
			}
		}
	}
	/// <summary>
	/// If crew is locked, only the crew row is shown. Otherwise a request is made at most once per
	/// 60 of TimeSinceLastCrewButton, and the loading wheel replaces both crew menus while waiting.
	/// </summary>
	IEnumerator CrewCheck(){
		if (!Saver.GetBoolean ("UnlockedCrew")) {
			CrewRow.SetActive (true);
			CrewOutMenu.SetActive (false);
			CrewInMenu.SetActive (false);
			yield break;
		}
		print (Saver.Get ("CivID"));
		if (Saver.Get ("CivID") != "") {
			CrewOutCategoryTabs [2].gameObject.SetActive (true);
		} else {
			CrewOutCategoryTabs [2].gameObject.SetActive (false);
		}
		CrewRow.SetActive (false);
		if (TimeSinceLastCrewButton < 60) {
			yield break;
		}
		TimeSinceLastCrewButton = 0;
		CrewLoadingWheel.SetActive (true);
		CrewOutMenu.SetActive (false);
		CrewInMenu.SetActive (false);
		WWWForm Form = new WWWForm ();
		Form.AddField ("DeviceID", Settings.DeviceID);
		WWW www = new WWW ("https://gameserver.example/System/CivMiner/CrewCheck.php", Form);
		yield return www;
		if (string.IsNullOrEmpty (www.error)) {
			string[] Result = Regex.Split (www.text, ":");
			if (Result.Length < 2) {
				CrewFormatError ("01");
			} else {
				// The reply's second field is saved as Secret for any reply with two or more
				// fields, before the status is checked. Status "1" replaces it with the third
				// field.
				Saver.Set ("Secret", Result [1]);
				if (Result [0] == "0") {
					CrewFormatError ("A1");
				} else if (Result [0] == "00") {
					CrewFormatError ("A2");
				} else if (Result [0] == "-1") {
					// Status "-1" clears the chat position, crew ID and member count, then shows
					// the unfilled crew view.
					CrewChatLastMessageID = 0;
					Saver.Set ("CrewID", 0);
					Saver.Set ("CrewMembers", 0);
					Saver.Set ("Secret", Result [1]);
					Saver.Save ();
					StartCoroutine (CrewUnfilled ());
				} else if (Result [0] == "1" && ParseYourCrew (Result [1])) {
					Saver.Set ("Secret", Result [2]);
					InCrew ();
				} else {
					CrewFormatError ("1");
				}
			}
		} else {
			CrewConnectionError ();
		}
	}
}
