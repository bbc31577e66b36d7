/*
 * Sets up a play session from saved progress: the tool tables, destroyed blocks, camera depth,
 * every purchase and trade row in the menus, artifact previews, statues, the grass layer, pooled
 * fragments and the crew menus. Most UI rows are registered in the Rows dictionary under string
 * keys through AddToRowDictionary, and later steps look them up by those keys. Those later steps
 * are the trade-row visibility checks and the final loop that resets row transforms, so every row
 * must be registered before they run. Saved flags choose between the first-launch welcome path and
 * the returning-player path before the background coroutines start.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Security.Cryptography;
using System.Text.RegularExpressions;

public partial class Game : MonoBehaviour 

{

	public virtual void Start()
	{
		// Menu and TheGame are set first because the purchase listeners and popups below call
		// through them.
		Menu = (Menus)GetComponent(typeof(Menus));
		TheGame = this;
		
		if (Saver.GetBoolean("UpgradeReady") == false)
		{
			BottomButtonTools.SetActive(false);
		}
		
		if (Saver.GetBoolean("PickedUpArtifact") == false)
		{
			BottomButtonArtifacts.SetActive(false);
		}
		
		SimplexNoiseGenerator();
		Rows = new Dictionary<string, RowData>();
		DestroyedBlockList = new List<Vector3>();
		// ToolNames takes its length from Tools but fills only the first four slots, so Tools
		// needs at least four entries or the assignments throw. ToolPowers copies that length and
		// gives 10, 20, 30 and 40 to the four named tools.
		ToolNames = new string[Tools.Length];
		ToolNames[0] = Loc.L("Shovel");
		ToolNames[1] = Loc.L("Hatchet");
		ToolNames[2] = Loc.L("Pickaxe");
		ToolNames[3] = Loc.L("Hammer");
		ToolPowers = new int[ToolNames.Length];
		ToolPowers[0] = 10;
		ToolPowers[1] = 20;
		ToolPowers[2] = 30;
		ToolPowers[3] = 40;
		ToolTypes = new string[6];
		ToolTypes[0] = Loc.L("Stone");
		ToolTypes[1] = Loc.L("Ore");
		ToolTypes[2] = Loc.L("Bone");
		ToolTypes[3] = Loc.L("Copper");
		ToolTypes[4] = Loc.L("Steel");
		ToolTypes[5] = Loc.L("Diamond");
		ToolConditions = new string[3];
		ToolConditions[0] = Loc.L("Old");
		ToolConditions[1] = Loc.L("Solid");
		ToolConditions[2] = Loc.L("Strong");
		// Each of the six materials in ToolTypes gets a boost in steps of five, from 0 for stone
		// to 25 for diamond.
		ToolUpgradeBoosts = new int[ToolTypes.Length];
		ToolUpgradeBoosts[0] = 0;
		ToolUpgradeBoosts[1] = 5;
		ToolUpgradeBoosts[2] = 10;
		ToolUpgradeBoosts[3] = 15;
		ToolUpgradeBoosts[4] = 20;
		ToolUpgradeBoosts[5] = 25;
		
		if (Settings.Quality <= 4)
		{
			((Animation)PopupMenu.GetComponent(typeof(Animation))).enabled = false;
		}
		
		if (Settings.Language == "English")
		{
			BossTitle.text = "BOSS\nBATTLE";
		}
		else
		{
			BossTitle.text = Loc.L("Boss").ToUpper() + "\n!!!!";
		}
		
		// The saved list has the form "x,y,z;x,y,z". For example "1,-3,2;4,-5,0" yields two
		// vectors. A piece without exactly three comma-separated parts is skipped, which covers an
		// empty save or a trailing separator. A non-numeric part makes float.Parse throw.
		string[] Split0 = Regex.Split(Saver.Get("DestroyedBlockList"), ";");
		int I;
		I = 0;
		
		while (I < Split0.Length)
		{
			string[] Split1 = Regex.Split(Split0[I], ",");
			
			if (Split1.Length == 3)
			{
				DestroyedBlockList.Add(new Vector3(float.Parse(Split1[0]), float.Parse(Split1[1]), float.Parse(Split1[2])));
			}
			
			I++;
		}
		
		if (Debug.isDebugBuild)
		{
			// In debug builds the saved camera height is overwritten with the depth of level 100
			// before the LaunchedBefore check reads it back.
			Saver.Set("CameraHeight", -DepthForCompletingLevel(100) * 1.0f);
		}
		
		if (Saver.GetBoolean("LaunchedBefore"))
		{
			float ForceCameraHeight = Saver.GetFloat("CameraHeight");
			Vector3 Position = transform.position;
			Position.y = ForceCameraHeight;
			transform.position = Position;
			// UsableDepth stays two units below the camera each time the camera is moved.
			UsableDepth = transform.position.y - 2;
			GrassSet.gameObject.SetActive(false);
			
			// Resuming in the middle of a boss fight drops the fight. It clears the destroyed
			// blocks in memory and in the save, persists that, and moves the camera to the depth
			// that completes level DepthLevel() - 2.
			if (Saver.GetBoolean("InBossFight"))
			{
				DestroyedBlockList = new List<Vector3>();
				Saver.Set("DestroyedBlockList", string.Empty);
				Saver.Set("InBossFight", false);
				Saver.Save();
				Position = transform.position;
				Position.y = -DepthForCompletingLevel(DepthLevel() - 2);
				transform.position = Position;
				UsableDepth = transform.position.y - 2;
			}
			
			// EndSpot takes the final camera height, including any move made by the boss-fight
			// reset.
			EndSpot = transform.position.y;
		}
		
		EffectiveLevel = DepthLevel();
		PowerupsActive = new bool[PowerupButtonBases.Length];
		I = 0;
		
		while (I < PowerupButtonBases.Length)
		{
			PowerupButtonImages[I].fillAmount = 0;
			GameObject R = (GameObject)GameObject.Instantiate(PurchaseRowBuildingPrefab);
			R.SetActive(true);
			R.transform.SetParent(ToolBoostsMenu.transform, false);
			R.transform.SetSiblingIndex(I);
			AddToRowDictionary(("Boosts" + I), R);
			
			if (I == 0)
			{
				Rows["Boosts" + I].PurchaseButtonP.onClick.AddListener(() => 
				{
					UpgradeBoost(0);
				});
			}
			else if (I == 1)
			{
				Rows["Boosts" + I].PurchaseButtonP.onClick.AddListener(() => 
				{
					UpgradeBoost(1);
				});
			}
			else if (I == 2)
			{
				Rows["Boosts" + I].PurchaseButtonP.onClick.AddListener(() => 
				{
					UpgradeBoost(2);
				});
			}
			else if (I == 3)
			{
				Rows["Boosts" + I].PurchaseButtonP.onClick.AddListener(() => 
				{
					UpgradeBoost(3);
				});
			}
			else if (I == 4)
			{
				Rows["Boosts" + I].PurchaseButtonP.onClick.AddListener(() => 
				{
					UpgradeBoost(4);
				});
			}
			
			Rows["Boosts" + I].PurchaseButtonIcon.sprite = PurchaseIconUpgrade;
			Rows["Boosts" + I].PurchaseButtonIcon.gameObject.SetActive(true);
			Rows["Boosts" + I].PurchaseValuePText.gameObject.SetActive(false);
			Rows["Boosts" + I].DurationCounter.gameObject.SetActive(true);
			I++;
		}
		
		AddToRowDictionary("StatueRow", StatueRow);
		AddToRowDictionary("SculptorRow", StoneSculptorRow);
		AddToRowDictionary("CrewRow", CrewRow);
		AddToRowDictionary("OilRow", OilRow);
		AddToRowDictionary("TradeRow", TradeRow);
		IAPRows = new List<RowData>();
		I = 0;
		
		// Four ruby purchase rows are built from IAP products 0 to 3. Each is stored in the
		// dictionary as "Rubies0".."Rubies3" and also in IAPRows. The z position is zeroed after
		// reparenting so the row sits flat in the panel.
		while (I < 4)
		{
			GameObject R = (GameObject)GameObject.Instantiate((PurchaseRowIAPPrefab));
			R.transform.SetParent(TradePanel);
			R.transform.localScale = Vector3.one;
			Vector3 LocalPosition = R.transform.localPosition;
			LocalPosition.z = 0;
			R.transform.localPosition = LocalPosition;
			R.SetActive(true);
			AddToRowDictionary(("Rubies" + I), R);
			RowData RWR = Rows[("Rubies" + I)];
			IAPRows.Add(RWR);
			RWR.Image.sprite = TradeIAPImages[I];
			RWR.Top.text = App.IAPProducts[I].NameLocalized().ToUpper();
			RWR.PurchaseButtonIcon.sprite = PurchaseIconTrade;
			RWR.PurchaseButtonIcon.gameObject.SetActive(true);
			RWR.PurchaseValuePText.gameObject.SetActive(false);
			RWR.Value.text = string.Empty;
			
			if (I == 0)
			{
				RWR.PurchaseButtonP.onClick.AddListener(() => 
				{
					Menu.Purchase("rubies0");
					// HoldTraderForIAP is raised after each purchase request starts, for the
					// trader code elsewhere to read.
					HoldTraderForIAP = true;
				});
			}
			else if (I == 1)
			{
				RWR.PurchaseButtonP.onClick.AddListener(() => 
				{
					Menu.Purchase("rubies1");
					HoldTraderForIAP = true;
				});
			}
			else if (I == 2)
			{
				RWR.PurchaseButtonP.onClick.AddListener(() => 
				{
					Menu.Purchase("rubies2");
					HoldTraderForIAP = true;
				});
			}
			else if (I == 3)
			{
				RWR.PurchaseButtonP.onClick.AddListener(() => 
				{
					Menu.Purchase("rubies3");
					HoldTraderForIAP = true;
				});
			}
			else
			{
				RWR.PurchaseButtonP.onClick.AddListener(() => 
				{
					Menu.Purchase("rubies4");
					HoldTraderForIAP = true;
				});
			}
			
			I++;
		}
		
		// Four more trade rows are built, keyed by I: rate, Facebook, Twitter and the boosts
		// product. S is chosen before AddToRowDictionary because the key depends on the branch.
		I = 0;
		string S = String.Empty;
		
		while (I < 4)
		{
			GameObject R = (GameObject)GameObject.Instantiate((PurchaseRowIAPPrefab));
			R.transform.SetParent(TradePanel);
			R.SetActive(true);
			R.transform.SetSiblingIndex(I);
			
			if (I == 0)
			{
				S = "TradeRate";
			}
			else if (I == 1)
			{
				S = "TradeFacebook";
			}
			else if (I == 2)
			{
				S = "TradeTwitter";
			}
			else if (I == 3)
			{
				S = "TradeBoosts";
			}
			
			AddToRowDictionary(S, R);
			RowData RW = Rows[S];
			RW.PurchaseButtonIcon.sprite = PurchaseIconTrade;
			RW.PurchaseButtonIcon.gameObject.SetActive(true);
			RW.PurchaseValuePText.gameObject.SetActive(false);
			RW.Value.text = string.Empty;
			
			// Every row except the paid boosts row shows "FREE" in its first requirement slot.
			if (I != 3)
			{
				RW.ReqAmounts[0].text = Loc.L("FREE");
			}
			
			if (I == 0)
			{
				RW.PurchaseButtonP.onClick.AddListener(() => 
				{
					// RateButtonOnce lets the rate action run only once per session. The Facebook
					// and Twitter rows use their own flags the same way.
					if (RateButtonOnce == false)
					{
						Menu.Rate();
						RateButtonOnce = true;
						print("00");
					}
				});
				RW.Image.sprite = TradeRateSprite;
				RW.Name.text = "+20";
				
				if (Settings.Language == "English")
				{
					RW.Top.text = "RATE CIVMINER";
				}
				else
				{
					RW.Top.text = Loc.L("RateHead").ToUpper();
				}
			}
			else if (I == 1)
			{
				RW.PurchaseButtonP.onClick.AddListener(() => 
				{
					if (FacebookButtonOnce == false)
					{
						// The follow flag is saved before the page opens, and 5 currency is
						// granted. The row visibility checks near the end of Start read this flag
						// on the next launch.
						Saver.Set("FacebookFollow", true);
						AddCurrency(5);
						Application.OpenURL("http://facebook.com/evbebex");
						FacebookButtonOnce = true;
						StartCoroutine(StoreFacebookPressedExecute());
					}
				});
				RW.Image.sprite = TradeFacebookSprite;
				RW.Name.text = "+5";
				RW.Top.text = Loc.L("Like us").ToUpper();
			}
			else if (I == 2)
			{
				RW.PurchaseButtonP.onClick.AddListener(() => 
				{
					if (TwitterButtonOnce == false)
					{
						Saver.Set("TwitterFollow", true);
						AddCurrency(5);
						Application.OpenURL("http://twitter.com/evbebex");
						TwitterButtonOnce = true;
						StartCoroutine(StoreTwitterPressedExecute());
					}
				});
				RW.Image.sprite = TradeTwitterSprite;
				RW.Name.text = "+5";
				RW.Top.text = Loc.L("Follow us").ToUpper();
			}
			else if (I == 3)
			{
				RW.PurchaseButtonP.onClick.AddListener(() => 
				{
					Menu.Purchase("boosts");
					HoldTraderForIAP = true;
				});
				RW.Image.sprite = TradeBoostsSprite;
				// The boosts row takes its label from IAP product 5.
				RW.Name.text = App.IAPProducts[5].NameLocalized().ToUpper();
			}
			
			// This keeps only the first requirement amount visible and hides every requirement
			// image.
			int J = 0;
			
			while (J < RW.ReqAmounts.Length)
			{
				if (J != 0)
				{
					RW.ReqAmounts[J].gameObject.SetActive(false);
				}
				
				RW.ReqImages[J].gameObject.SetActive(false);
				J++;
			}
			
			I++;
		}
		
		GameObject R0 = (GameObject)GameObject.Instantiate((PurchaseRowIAPPrefab));
		R0.transform.SetParent(TradePanel);
		R0.SetActive(true);
		// Setting the sibling index to childCount puts the pro-pack row after all existing
		// children of the trade panel.
		R0.transform.SetSiblingIndex(TradePanel.childCount);
		AddToRowDictionary("TradeProPack", R0);
		RowData RW0 = Rows["TradeProPack"];
		RW0.PurchaseButtonIcon.sprite = PurchaseIconTrade;
		RW0.PurchaseButtonIcon.gameObject.SetActive(true);
		RW0.PurchaseValuePText.gameObject.SetActive(false);
		RW0.Value.text = string.Empty;
		RW0.Top.text = App.IAPProducts[6].NameLocalized().ToUpper();
		RW0.Image.sprite = TradeProSprite;
		
		RW0.PurchaseButtonP.onClick.AddListener(() => 
		{
			Menu.Purchase("propack");
			HoldTraderForIAP = true;
		});
		ToolUpgradeButtonTitle.text = Loc.L("Upgrade").ToUpper();
		ConquestRaidMenu.SetActive(false);
		ArtifactPrefabs = new List<GameObject>();
		I = 0;
		
		// This collects scene objects named "Artifact0", "Artifact1" and so on until the first
		// missing number, up to 999. Each one is hidden and renamed to its index, so list position
		// matches the name.
		while (I < 999)
		{
			GameObject ArtifactObject = GameObject.Find("Artifact" + I);
			
			if (ArtifactObject == null)
			{
				break;
			}
			
			ArtifactObject.SetActive(false);
			ArtifactObject.name = I.ToString();
			ArtifactPrefabs.Add(ArtifactObject);
			I++;
		}
		
		if (ArtifactPrefabs.Count == 0)
		{
			Debug.LogWarning("Empty artifact prefabs!!!");
		}
		
		ArtifactUIObjects = new List<GameObject>();
		ArtifactPanels = new List<RectTransform>();
		ArtifactStars = new List<UnityEngine.UI.Image>();
		ArtifactButtons = new List<UnityEngine.UI.Button>();
		ArtifactNames = new List<string>();
		I = 0;
		
		while (I < ArtifactPrefabs.Count)
		{
			ArtifactPanels.Add((RectTransform)((GameObject)GameObject.Instantiate(Artifact3DPanel)).GetComponent(typeof(RectTransform)));
			ArtifactUIObjects.Add((GameObject)GameObject.Instantiate(ArtifactPrefabs[I]));
			ArtifactPanels[I].gameObject.SetActive(true);
			ArtifactPanels[I].transform.SetParent(ArtifactPanel);
			ArtifactPanels[I].transform.localScale = Vector3.one;
			Vector3 PanelPosition = ArtifactPanels[I].transform.localPosition;
			PanelPosition.z = 0;
			ArtifactPanels[I].transform.localPosition = PanelPosition;
			ArtifactPanels[I].transform.localEulerAngles = Vector3.zero;
			ArtifactPanels[I].name = I.ToString();
			ArtifactButtons.Add((UnityEngine.UI.Button)ArtifactPanels[I].GetComponent(typeof(UnityEngine.UI.Button)));
			AddButtonListener(ArtifactButtons[I], ShowArtifactSolo, I);
			IEnumerator T = default;
			T = ArtifactPanels[I].transform.GetEnumerator();
			
			while (T.MoveNext())
			{
				Transform TT = (Transform)T.Current;
				
				if (((UnityEngine.UI.Image)TT.GetComponent(typeof(UnityEngine.UI.Image))) != null)
				{
					ArtifactStars.Add((UnityEngine.UI.Image)TT.GetComponent(typeof(UnityEngine.UI.Image)));
				}
			}
			
			ArtifactUIObjects[I].transform.SetParent(ArtifactPanels[I]);
			// The preview is scaled by 200 and pushed to z 100 inside the panel. It is centred
			// with anchors at 0.5.
			ArtifactUIObjects[I].transform.localScale = Vector3.one * 200;
			Vector3 ObjectPosition = ArtifactUIObjects[I].transform.localPosition;
			ObjectPosition.z = 100;
			ArtifactUIObjects[I].transform.localPosition = ObjectPosition;
			ArtifactUIObjects[I].transform.localEulerAngles = Vector3.zero;
			ArtifactUIObjects[I].AddComponent(typeof(RectTransform));
			RectTransform ArtifactRect;
			ArtifactRect = (RectTransform)ArtifactUIObjects[I].GetComponent(typeof(RectTransform));
			ArtifactRect.anchoredPosition = Vector2.zero;
			ArtifactRect.anchorMin = Vector2.one * 0.5f;
			ArtifactRect.anchorMax = Vector2.one * 0.5f;
			ArtifactUIObjects[I].SetActive(true);
			IEnumerator C = default;
			C = ArtifactUIObjects[I].transform.GetEnumerator();
			
			while (C.MoveNext())
			{
				Transform T0 = (Transform)C.Current;
				
				// A child on layer 28 supplies the artifact name and is moved to layer 14,
				// together with its own children, which are then stored as the preview object.
				// Children on other layers are hidden.
				if (T0.gameObject.layer == 28)
				{
					ArtifactNames.Add(T0.name);
					T0.gameObject.layer = 14;
					IEnumerator N = default;
					N = T0.GetEnumerator();
					
					while (N.MoveNext())
					{
						Transform NT = (Transform)N.Current;
						ArtifactUIObjects[I] = NT.gameObject;
						ArtifactUIObjects[I].layer = 14;
					}
				}
				else
				{
					T0.gameObject.SetActive(false);
				}
			}
			
			I++;
		}
		
		if (Saver.GetBoolean("PickedUpBoost") == false)
		{
			TapPowerupsMenu.SetActive(false);
		}
		
		ClanOwnsArtifact(0);
		StoneStatueCompletedImages = new UnityEngine.UI.Image[StoneStatueSprites.Length];
		I = 0;
		
		// Slot 0 reuses the existing StoneStatueCompleted object. Every other slot clones it under
		// the same parent, so there is one image per statue sprite.
		while (I < StoneStatueSprites.Length)
		{
			GameObject StatueObject;
			
			if (I == 0)
			{
				StatueObject = StoneStatueCompleted;
			}
			else
			{
				StatueObject = (GameObject)GameObject.Instantiate((StoneStatueCompleted.gameObject));
				StatueObject.transform.SetParent(StoneStatueCompleted.transform.parent);
				StatueObject.transform.localScale = Vector3.one;
				Vector3 StatuePosition = StatueObject.transform.localPosition;
				StatuePosition.z = 0;
				StatueObject.transform.localPosition = StatuePosition;
			}
			
			StoneStatueCompletedImages[I] = (UnityEngine.UI.Image)StatueObject.GetComponent(typeof(UnityEngine.UI.Image));
			StoneStatueCompletedImages[I].sprite = StoneStatueSprites[I];
			I++;
		}
		
		TapCombo.gameObject.SetActive(false);
		ArtifactCategoryTabs[0].interactable = false;
		TargetDictionary = new Dictionary<VoxPos, Voxel>();
		TypeDictionary = new Dictionary<int, Type>();
		Deepest = 0;
		// OriginalDeepest comes out as -1 because it is set before Deepest is recomputed.
		OriginalDeepest = Deepest - 1;
		// The camera height is clamped to at most 0 and truncated toward zero. For example 5.0
		// gives 0 and -12.7 gives -12. Highest is set one above that value.
		Deepest = (int)(Mathf.Clamp(transform.position.y, float.NegativeInfinity, 0));
		Highest = Deepest - 1;
		StartCoroutine(RotateDrill());
		int ResourceCount = ResourcesOwned();
		I = 0;
		
		// ResourceSetup runs once for each index from 0 up to the count that ResourcesOwned
		// returns.
		while (I < ResourceCount)
		{
			ResourceSetup(I);
			I++;
		}
		
		PickupsParent = new GameObject("Pickups");
		I = BuildXStart;
		
		// Build the grass layer.
		while (I <= BuildXEnd)
		{
			int J = BuildZStart;
			
			while (J <= BuildZEnd)
			{
				GameObject O = (GameObject)GameObject.Instantiate(GrassBlock);
				O.transform.SetParent(GrassSet);
				O.transform.position = new Vector3(I, Deepest - 1 + +BlockSize / 2 + 0.025f, J);
				
				if (I >= ReqXStart && I <= ReqXEnd && J >= ReqZStart && J <= ReqZEnd)
				{
					O.renderer.material = GrassFlashMat;
				}
				else
				{
					// Outside the Req rectangle, the flash material's colour is set to the block's
					// shared material colour.
					GrassFlashMat.color = O.renderer.sharedMaterial.color;
				}
				
				J++;
			}
			
			I++;
		}
		
		BuildLayer();
		GameObject PapaFragment = new GameObject("Fragments");
		Fragments = new List<GameObject>();
		Fragment = new List<GameObject>();
		int K = 0;
		
		// Ten objects from each of the two fragment prefabs are created ahead of time. They are
		// parked inactive at x = -999 under one "Fragments" parent.
		while (K < 10)
		{
			GameObject FragmentsObject = (GameObject)GameObject.Instantiate(FragmentsPrefab, new Vector3(-999, 0, 0), Quaternion.identity);
			FragmentsObject.SetActive(false);
			Fragments.Add(FragmentsObject);
			FragmentsObject.transform.SetParent(PapaFragment.transform);
			FragmentsObject = (GameObject)GameObject.Instantiate(FragmentPrefab, new Vector3(-999, 0, 0), Quaternion.identity);
			FragmentsObject.SetActive(false);
			Fragment.Add(FragmentsObject);
			FragmentsObject.transform.SetParent(PapaFragment.transform);
			K++;
		}
		
		YourCrew = new Crew();
		PlusesMenu.SetActive(true);
		// Both arrays are sized to the child count of PlusesMenu and filled in transform order, so
		// Pluses[L] and PlusRects[L] belong to the same child. Every child starts hidden.
		Pluses = new UnityEngine.UI.Text[PlusesMenu.transform.childCount];
		PlusRects = new RectTransform[PlusesMenu.transform.childCount];
		int L = 0;
		IEnumerator E = default;
		E = PlusesMenu.transform.GetEnumerator();
		
		while (E.MoveNext())
		{
			Transform EM = (Transform)E.Current;
			Pluses[L] = (UnityEngine.UI.Text)EM.gameObject.GetComponent(typeof(UnityEngine.UI.Text));
			PlusRects[L] = (RectTransform)EM.gameObject.GetComponent(typeof(RectTransform));
			EM.gameObject.SetActive(false);
			L++;
		}
		
		AddCrewMenus();
		AddCrewKickButtons();
		
		// After a share the rate row is hidden. The Facebook row shows first and gives way to the
		// Twitter row once Facebook is followed. Both hide after Twitter is followed, because that
		// check runs last.
		if (Saver.GetBoolean("HasShared") == true)
		{
			Rows["TradeRate"].Row.SetActive(false);
		}
		
		Rows["TradeFacebook"].Row.SetActive(true);
		Rows["TradeTwitter"].Row.SetActive(false);
		
		if (Saver.GetBoolean("FacebookFollow") == true)
		{
			Rows["TradeFacebook"].Row.SetActive(false);
			Rows["TradeTwitter"].Row.SetActive(true);
		}
		
		if (Saver.GetBoolean("TwitterFollow") == true)
		{
			Rows["TradeFacebook"].Row.SetActive(false);
			Rows["TradeTwitter"].Row.SetActive(false);
		}
		
		if (Saver.GetBoolean("ProPack") == true)
		{
			Rows["TradeProPack"].Row.SetActive(false);
		}
		
		if (Saver.GetBoolean("MuteIt") == false)
		{
			PlayNewSong(true);
		}
		
		StartCoroutine(FlashNotifications());
		// Zero amounts leave the totals unchanged. Whatever each Add method does besides adding
		// runs once with the loaded values.
		AddXP(0);
		AddCurrency(0);
		AddGold(0);
		AddStone(0);
		AddFossil(0);
		AddOil(0);
		
		// On first launch the game seeds the world stone value and picks a random town name and
		// ruler name. It asks for a name and only then sets LaunchedBefore and saves.
		if (Saver.GetBoolean("LaunchedBefore") == false)
		{
			Saver.Set("StoneDiscoveredWorld", 35);
			Saver.Set("CivName", TownNames.TownNamesData[UnityEngine.Random.Range(0, TownNames.TownNamesData.Length)]);
			Menus.SetPlayerName(RulerNames.RulerNamesData[UnityEngine.Random.Range(0, RulerNames.RulerNamesData.Length)]);
			
			if (Settings.Language == "English")
			{
				Menu.Popup("Welcome, traveler! Pleased to meet you. Would you kindly tell me your name?", "Sure!", "No", NamePopup, 1.5f);
			}
			else
			{
				Menu.Popup(Loc.L("Tut1"), NamePopup, 1.5f);
			}
			
			Saver.Set("LaunchedBefore", true);
			Saver.Save();
		}
		else
		{
			TradeCounter = Saver.GetInt("TradeCounter");
			
			if (Saver.GetBoolean("RaidInProgress") == true)
			{
				Saver.Set("RaidInProgress", false);
				Saver.Save();
				// An interrupted raid costs oil. RaidProgress is clamped to the range -999 to 0,
				// and a random share of RaidRemaining is subtracted. For example, progress -50,
				// remaining 60 and a roll of 1.5 give 60*1.5/6 = 15, so AddOil(-65). Positive
				// progress counts as 0.
				AddOil((int)(Mathf.Clamp(Saver.GetInt("RaidProgress"), -999, 0) - Mathf.Round(Saver.GetInt("RaidRemaining") * (UnityEngine.Random.Range(1f, 2f)) / 6)));
			}
			else if (Saver.GetBoolean("LaunchStartMining") == false)
			{
				// Returning players who were not flagged to start mining skip the naming flow
				// through CivNamingComplete.
				CivNamingComplete();
			}
		}
		
		// CivName is read after the first-launch branch so that a newly picked name is included.
		CivName = Saver.Get("CivName");
		ToolCurve = Saver.GetFloat("ToolCurve");
		Menu.FirstAd();
		paneSelect("tap");
		ChangeNotInCrewCategory(0);
		ChangeInCrewCategory(0);
		ChangeStoneCategory(0);
		ChangeToolCategory(0);
		IEnumerator D = default;
		D = Rows.Keys.GetEnumerator();
		
		// Every registered row gets unit scale, zero z and no rotation. If a Sprite resource is
		// named after the row's key, it replaces the row image; otherwise the existing sprite
		// stays.
		while (D.MoveNext())
		{
			string key = (string)D.Current;
			((RectTransform)Rows[key].Row.GetComponent(typeof(RectTransform))).localScale = Vector3.one;
			Vector3 RowPosition = ((RectTransform)Rows[key].Row.GetComponent(typeof(RectTransform))).localPosition;
			RowPosition.z = 0;
			((RectTransform)Rows[key].Row.GetComponent(typeof(RectTransform))).localPosition = RowPosition;
			((RectTransform)Rows[key].Row.GetComponent(typeof(RectTransform))).localRotation = Quaternion.identity;
			Sprite RowSprite = (Sprite)Resources.Load(key, typeof(Sprite));
			
			if (RowSprite != null)
			{
				Rows[key].Image.sprite = RowSprite;
			}
		}
		
		ScheduleAsyncSessionRaid();
		StartCoroutine(TickCiv());
		CameraLookAngle(new Vector3(90, 0, 0));
	}
	
}
