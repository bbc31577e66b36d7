/*
 * Spawns, animates and collects pickups dropped from mined blocks, and runs the artifact
 * excavation. GatherPickup takes a pooled object, writes its type and extra data into the object's
 * name, then lowers it each frame onto the highest block in its column until its collider is
 * switched off. Caught parses that name back, credits the matching resource, shows one-time popups
 * guarded by Saver flags, switches off the collider to end GatherPickup's loop, and flies the
 * object to a screen spot. AddArtifacts stores artifact ownership and posts the full list to a
 * server. The excavation coroutines charge currency and award a random artifact through
 * AddArtifacts.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;

public partial class Game : MonoBehaviour
{
	//Drops a pickup at the given position and lets it fall to the first block below, spinning until it is caught.
	IEnumerator GatherPickup(Vector3 Pos, GameObject PickupObj, int Type)
	{
		// Snapping to whole numbers puts the pickup on the voxel grid, so the VoxPos lookups below
		// match block keys in TargetDictionary.
		Pos = new Vector3(Mathf.Round(Pos.x), Mathf.Round(Pos.y), Mathf.Round(Pos.z));
		var ty = Type.ToString();
		// For artifacts and boosts the prefab name is appended after a comma, and Caught parses it
		// with int.Parse, so those prefab names must be integer strings.
		if(Type == -4) { ty = ty + "," + PickupObj.name; }
		else if(Type == -8) { ty = ty + "," + PickupObj.name; }
		var found = false;
		GameObject PickupPrefab = null;
		if(Pickups == null) { Pickups = new List<GameObject>(); PickupsPool = new List<GameObject>(); }
		// Only an inactive pooled object whose name equals ty is reused; otherwise a new instance
		// is made.
		for(var i = 0; i < PickupsPool.Count; i++)
		{
			if(!PickupsPool[i].activeSelf && PickupsPool[i].name == ty)
			{
				PickupPrefab = PickupsPool[i];
				found = true;
				break;
			}
		}
		if(!found)
		{
			// A new instance goes into the pool and under PickupsParent while inactive, and is
			// activated together with reused ones below.
			PickupPrefab = Instantiate(PickupObj) as GameObject;
			PickupsPool.Add(PickupPrefab);
			PickupPrefab.SetActive(false);
			PickupPrefab.transform.SetParent(PickupsParent.transform);
		}
		PickupPrefab.SetActive(true);
		PickupPrefab.name = Type.ToString();
		PickupPrefab.transform.position = Pos;
		PickupPrefab.transform.localScale = Vector3.one;
		// This final name is the string Caught splits on commas to learn the type.
		PickupPrefab.name = ty;
		GameObject child = null;
		GameObject pickupModel = null;
		foreach(Transform t in PickupPrefab.transform)
		{
			// The layer 28 child holds the catchable collider. Caught disables that collider and
			// hides every other child, so here the collider is turned back on and the other
			// children are reactivated.
			if(t.gameObject.layer == 28)
			{
				child = t.gameObject;
				child.collider.enabled = true;
				pickupModel = child;
				// For artifacts the visible model is the last grandchild under the layer 28 child,
				// and that is the one whose shader is changed below.
				if(Type == -4)
				{
					foreach(Transform grandchild in child.transform)
					{
						pickupModel = grandchild.gameObject;
					}
				}
				// Non-negative types are block types. One material per type is cached and gets the
				// texture of that type's ninth material.
				if(Type >= 0)
				{
					if(PickupStoneDictionary == null) { PickupStoneDictionary = new Dictionary<int, Material>(); }
					if(!PickupStoneDictionary.ContainsKey(Type))
					{
						PickupStoneDictionary[Type] = new Material(PickupShader);
					}
					PickupStoneDictionary[Type].mainTexture = TypeDictionary[Type].Mats[8].mainTexture;
					t.gameObject.renderer.material = PickupStoneDictionary[Type];
				}
			}
			else
			{
				t.gameObject.SetActive(true);
			}
		}
		Pickups.Add(PickupPrefab);
		// Resets the tilt, since a reused object keeps the rotation it had when it was last
		// spinning.
		child.transform.eulerAngles = new Vector3(90, 0, 0);

		var ColumnHeight = (int)Pos.y;
		var randomization = new Vector3(Random.Range(-1.0f, 1.0f), 0, Random.Range(-1.0f, 1.0f));
		var c = PickupPrefab.transform.position.y + 0.001f;
		var raised = PickupPrefab.transform.position;
		raised.y = c;
		PickupPrefab.transform.position = raised;

		var velocity = 0.2f;
		var margin = 0.2f;//this is the space from the edges of the block where the pickup still lands.
		// Bounds that the sideways drift is clamped to. With Pos.x = 5 and BlockSize = 2 this is
		// (4.2, 5.8).
		var safeWidth = new Vector2(Pos.x - BlockSize/2 + margin, Pos.x + BlockSize/2 - margin);
		var safeHeight = new Vector2(Pos.z - BlockSize/2 + margin, Pos.z + BlockSize/2 - margin);
		// Random spin axis in the XY plane. Type -6 overrides it with a fixed forward axis.
		var spinAxis = new Vector3(Random.Range(-1.0f, 1.0f), Random.Range(-1.0f, 1.0f), 0).normalized;
		if(Type == -6)
		{
			spinAxis = Vector3.forward;
		}
		else if(Type == -4)
		{
			// The very first artifact dropped is always plain. After that it is plain when the
			// random value exceeds the shiny chance. The ",0" or ",1" suffix becomes nameParts[2]
			// in Caught.
			if(Random.value > Menus.Tune("TuneArtifactShinyChance") || !Saver.GetBoolean("DroppedAnArtifactBefore"))
			{
				Saver.Set("DroppedAnArtifactBefore", true);
				Saver.Save();
				PickupPrefab.name = PickupPrefab.name + ",0";
				pickupModel.renderer.material.shader = ArtifactDiffuseShader;
			}
			else
			{
				PickupPrefab.name = PickupPrefab.name + ",1";
				pickupModel.renderer.material.shader = ArtifactShinyShader;
				pickupModel.renderer.material.SetColor("_Color", new Color(1.0f, 1.0f, 0.8f));
				pickupModel.renderer.material.SetColor("_SpecColor", new Color(1, 1, 0));
				pickupModel.renderer.material.SetFloat("_Shininess", 0.01f);
			}
		}
		else if(Type == -3 && !Saver.GetBoolean("PickedUpRuby"))
		{
			// The ruby tutorial appears on the first ruby drop, before it is caught.
			Saver.Set("PickedUpRuby", true);
			Saver.Save();
			if(Settings.Language == "English") { Menu.Popup("You found a ruby! Rubies allow you to upgrade your mining tools. I wonder what else lies below...", 1.5f); }
			else { Menu.Popup(Loc.L("Tut9"), 1.5f); }
		}

		// The loop runs until Caught disables this collider.
		while(child.collider.enabled)
		{
			// A pickup that reaches the height of the Game object is hidden and dropped from the
			// list without being credited.
			if(PickupPrefab.transform.position.y >= transform.position.y) { PickupPrefab.SetActive(false); Pickups.Remove(PickupPrefab); yield break; }
			var landed = false;
			//Which floor to fall to.
			for(var i = (int)Mathf.Ceil(PickupPrefab.transform.position.y); i >= Deepest; i--)
			{
				// Scans downward from the pickup's rounded-up height to Deepest and stops at the
				// first occupied voxel. Example: pickup at y 3.4 over a block at y 1 checks 4, 3,
				// 2 and 1, giving ColumnHeight 2.
				if(TargetDictionary.ContainsKey(new VoxPos(Pos.x, i, Pos.z)))
				{
					//Drop to the floor below.
					ColumnHeight = i + 1;
					landed = true;
					if(Type != -4)
					{
						var meshObject = child.GetComponent<MeshFilter>().mesh;
						var vertices = meshObject.vertices;
						var colors = new Color[vertices.Length];
						//Get color of the block below.
						var blockColors = TargetDictionary[new VoxPos(Pos.x, i, Pos.z)].Obj.GetComponent<MeshFilter>().mesh.colors;
						// Averages four vertex colors of the block below, then moves 30% toward
						// white, so that block mesh needs at least ten vertex colors.
						var newColor = (blockColors[4] + blockColors[5] + blockColors[8] + blockColors[9]) / 4f;
						newColor = Color.Lerp(newColor, Color.white, 0.3f);
						for(var k = 0; k < colors.Length; k++) { colors[k] = newColor; }
						meshObject.colors = colors;
					}
					break;
				}
			}
			if(!landed)
			{
				// With no block anywhere in the column, the pickup rests at Deepest.
				ColumnHeight = Deepest;
			}

			//Adjust pickup to floor.
			if(PickupPrefab.transform.position.y > ColumnHeight - BlockSize/4)
			{
				// Velocity starts at 0.2 and drops by deltaTime each frame, so the pickup first
				// pops up and then falls. The clamp stops it just below the resting height.
				velocity -= Time.deltaTime;
				var scaled = Mathf.Clamp(PickupPrefab.transform.position.y + velocity*Time.deltaTime*30, ColumnHeight - (BlockSize/4) - 0.01f, Mathf.Infinity);
				var position = PickupPrefab.transform.position;
				position.y = scaled;
				PickupPrefab.transform.position = position;

				// Sideways drift is kept inside the safe rectangle so the pickup stays over its
				// own block.
				var xx = Mathf.Clamp(PickupPrefab.transform.position.x + randomization.x*Time.deltaTime, safeWidth.x, safeWidth.y);
				position = PickupPrefab.transform.position;
				position.x = xx;
				PickupPrefab.transform.position = position;
				var zz = Mathf.Clamp(PickupPrefab.transform.position.z + randomization.z*Time.deltaTime, safeHeight.x, safeHeight.y);
				position = PickupPrefab.transform.position;
				position.z = zz;
				PickupPrefab.transform.position = position;
			}
			else
			{
				//Static
				velocity = 0;
				// When resting, both motion terms are zeroed. If the block beneath is later
				// removed, ColumnHeight drops and the fall restarts from zero velocity.
				randomization = Vector3.zero;
			}
			//Keep spinning.
			child.transform.Rotate(spinAxis*Time.deltaTime*60);
			yield return null;
		}
	}

	IEnumerator PickupCreate(Vector3 OriginalPosition, GameObject PickupObject, int TypeIndex)
	{
		// Passes its arguments straight through to GatherPickup.
		return GatherPickup(OriginalPosition, PickupObject, TypeIndex);
	}

	IEnumerator CountPickup(GameObject Pickup)
	{
		return Caught(Pickup);
	}

	//Called when a pickup is caught: credits its value, then flies it to its place on the screen.
	IEnumerator Caught(GameObject OBJ)
	{
		//Type is contained in the name.
		var nameParts = Regex.Split(OBJ.name, ",");
		// The first comma field is the type. Boost names carry type and prefab, and artifact names
		// carry type, prefab and the shiny flag.
		var Type = int.Parse(nameParts[0]);
		Vector2 screenTarget;

		if(Type == -2)
		{
			if(!Saver.GetBoolean("PickedUpFirstGold"))
			{
				Saver.Set("PickedUpFirstGold", true);
				Saver.Save();
			}

			// An empty CivID means the game is not linked. The first gold shows the link popup,
			// and the second shows a confirmation popup in English only.
			if(Saver.Get("CivID") == string.Empty)
			{
				if(!Saver.GetBoolean("PickedUpGold"))
				{
					Saver.Set("PickedUpGold", true);
					Saver.Save();
					if(Settings.Language == "English") { Menu.Popup("You found gold, a valuable resource in CivCrafter. Link your CivCrafter game to deliver gold to your civ!", Loc.L("Link"), Loc.L("No"), LinkCivPopup, 1.0f); }
					else { Menu.Popup(Loc.L("Tut8"), Loc.L("Link"), Loc.L("No"), LinkCivPopup, 1.0f); }
				}
				else if(!Saver.GetBoolean("PickedUpGoldConfirm"))
				{
					Saver.Set("PickedUpGoldConfirm", true);
					Saver.Save();
					if(Settings.Language == "English") { Menu.Popup("Any Gold you find will be lost forever unless you link your CivCrafter game. Would you like to do this now?", LinkCivPopup, 1.0f); }
				}
			}

			// Screen targets are in pixels with y = 0 at the bottom, so gold flies to the
			// bottom-right corner.
			screenTarget = new Vector2(camera.pixelWidth, 0);
			AudioBing.Play();
			AddGold(1);
		}
		else if(Type == -3)
		{
			// BingThisFrame lets only the first caller play the sound until the flag is cleared.
			if(!BingThisFrame)
			{
				BingThisFrame = true;
				AudioBing.Play();
			}
			AddCurrency(1);

			// ShowedUpgradeNotification limits this popup to once while the flag stays set.
			if(!ShowedUpgradeNotification && Saver.GetBoolean("BrokeA3Block") && CanAffordNextUpgrade())
			{
				ShowedUpgradeNotification = true;
				Menu.Popup(Loc.L("ToolUpgradeReady"), 1.5f);
				ShowPopulationNotification();
			}

			screenTarget = new Vector2(camera.pixelWidth * 0.2f, camera.pixelHeight);
		}
		else if(Type == -8)
		{
			if(!Saver.GetBoolean("PickedUpBoost"))
			{
				Saver.Set("PickedUpBoost", true);
				// BoostFound is only assigned in the English branch.
				if(Settings.Language == "English"){ BoostFound = int.Parse(nameParts[1]); Menu.Popup("You found a boost! Boosts give you special digging abilities.", FoundABoost, 1.0f); }
				else{ Menu.Popup(Loc.L("Tut6"), 1.0f); }
				TapPowerupsMenu.SetActive(true);
			}
			else
			{
				BoostInstruction(int.Parse(nameParts[1]));
			}
			AudioDing.Play();

			screenTarget = new Vector2(camera.pixelWidth * 0.5f, 0);
			AddBoosts(int.Parse(nameParts[1]));
		}
		else if(Type == -4)
		{
			// Reads the shiny flag that GatherPickup appended.
			if(nameParts[2] == "0")
			{
				//0 is unshiny.
				StartCoroutine(AddArtifacts(int.Parse(nameParts[1]), false, true));
				if(!Saver.GetBoolean("PickedUpArtifact"))
				{
					Saver.Set("PickedUpArtifact", true);
					Saver.Save();
					if(Settings.Language == "English"){ Menu.Popup("You found an artifact! These valuable items increase the tool power for you and your clan members!", RelicMenu, 1.5f); }
					else{ Menu.Popup(Loc.L("Tut10"), RelicMenu, 1.5f); }

					BottomButtonArtifacts.SetActive(true);
				}
				else
				{
					ShowArtifactSolo(int.Parse(nameParts[1]), 1.5f);
				}
			}
			else
			{
				//1 is shiny.
				StartCoroutine(AddArtifacts(int.Parse(nameParts[1]), true, true));
				if(!Saver.GetBoolean("PickedUpArtifactShiny"))
				{
					Saver.Set("PickedUpArtifactShiny", true);
					Saver.Save();
					if(Settings.Language == "English") { Menu.Popup("You found a shiny artifact! Shinies are extremely rare. They provide an even greater boost to your tool power!", 1.5f); }
					else { Menu.Popup(Loc.L("Tut11"), 1.5f); }
				}
				else
				{
					ShowArtifactSolo(int.Parse(nameParts[1]), 1.5f);
				}
			}
			screenTarget = new Vector2(camera.pixelWidth * 0.3f, 0);
			AudioDing.Play();
		}
		else if(Type == -5)
		{
			if(!Saver.GetBoolean("PickedUpFossil"))
			{
				Saver.Set("PickedUpFossil", true);
				Saver.Save();
				if(Settings.Language == "English") { Menu.Popup("You found a Fossil! When you are in a clan, your Fossils count towards the clan total.", 1.5f); }
				else { Menu.Popup(Loc.L("Tut12"), 1.5f); }
			}
			AudioGong.Play();
			screenTarget = new Vector2(camera.pixelWidth * 0.8f, camera.pixelHeight);
			AddFossil(1);
		}
		else if(Type == -6)
		{
			screenTarget = new Vector2(camera.pixelWidth * 0.9f, camera.pixelHeight);
			// Oil is only stored when CrewID is nonzero. Otherwise the red flash plays instead.
			if(Saver.GetInt("CrewID") != 0)
			{
				if(!Saver.GetBoolean("PickedUpOil"))
				{
					Saver.Set("PickedUpOil", true);
					Saver.Save();
					if(Settings.Language == "English") { Menu.Popup("You found oil! The clan with the most oil each week wins piles of rubies. Your oil reserve resets if you leave your clan.", 1.5f); }
				}
				AddOil(1);
			}
			else
			{
				if(!Saver.GetBoolean("PickedUpOilOutOfClan"))
				{
					Saver.Set("PickedUpOilOutOfClan", true);
					Saver.Save();
					if(Settings.Language == "English") { Menu.Popup("You found oil, but you could not store it because you are not in a clan. Join a clan to compete in the oil conquest for huge prizes!", 1.5f); }
					else { Menu.Popup(Loc.L("Tut13"), 1.5f); }
					CrewNotification.SetActive(true);
				}
				// Stopping before starting keeps a single running instance of this named
				// coroutine.
				StopCoroutine("OilFlashRed");
				StartCoroutine("OilFlashRed");
			}
			AudioBubble.Play();
		}
		else if(Type == -7)
		{
			screenTarget = new Vector2(camera.pixelWidth * 0.9f, camera.pixelHeight);
			if(Settings.Language == "English") { Menu.Popup("You found a film reel! View it to receive a special prize?", VideoPopup, 1.5f); }
			else { Menu.Popup(Loc.L("VideoPopupMessage"), VideoPopup, 1.0f); }
			StopCoroutine("RotateFilmReel");
			StartCoroutine("RotateFilmReel");
			if(!BingThisFrame)
			{
				BingThisFrame = true;
				AudioBing.Play();
			}
		}
		else
		{
			//It's a block.
			screenTarget = new Vector2(camera.pixelWidth * 0.1f, camera.pixelHeight);

			// Stone gained is Toughness divided by the tuned scalar, rounded up. Toughness 5 with
			// scalar 2 gives 3.
			AddStone((int)Mathf.Ceil(TypeDictionary[Type].Toughness/Menus.Tune("TuneToughnessScalar"))); //The amount of stone is proportionate to the toughness, obviously
			if(Type == 2 && !Saver.GetBoolean("FoundSecondResourcePickupPopup"))
			{
				Saver.Set("FoundSecondResourcePickupPopup", true);
				Saver.Save();
				if(Settings.Language == "English") { Menu.Popup("This new stone is tougher to mine, but you can extract more stone from each block."); }
			}
			ResourceOwned(Type);
		}
		// Disabling the layer 28 collider ends GatherPickup's loop for this object on its next
		// frame.
		foreach(Transform t in OBJ.transform)
		{
			if(t.gameObject.layer == 28)
			{
				t.gameObject.collider.enabled = false;
			}
			else
			{
				t.gameObject.SetActive(false);
			}
		}
		//The caught pickup flies to its spot on the screen, shrinking as it goes, and then disappears.

		Pickups.Remove(OBJ);

		var o = OBJ.transform.position;
		var initalScale = OBJ.transform.localScale;
		// Starting large makes the loop run at least once.
		var counter = 999f;
		while(counter > 0.1f)
		{
			//every frame we are still counting the destination need to be recalculated
			var destination = camera.ScreenToWorldPoint(new Vector3(screenTarget.x, screenTarget.y, camera.nearClipPlane));
			counter = Vector3.Distance(OBJ.transform.position, destination);
			// Moving a deltaTime-scaled fraction of the remaining gap gives an easing approach,
			// which ends once within 0.1.
			OBJ.transform.position = Vector3.Lerp(OBJ.transform.position, destination, Time.deltaTime*15);
			// The scale blends by the share of the original distance already covered. Starting 10
			// away and now 2 away gives 0.8, close to the final 0.1 scale.
			OBJ.transform.localScale = Vector3.Lerp(initalScale, Vector3.one*0.1f, 1-(counter/Vector3.Distance(o, destination)));
			yield return null;
		}
		// Deactivating frees the object for reuse by GatherPickup's pool search.
		OBJ.SetActive(false);
	}

	//Save the pickup, and also send it to the server.
	//Index - Which artifact the player picked up
	//Shiny - Whether its shiny
	//Report - Whether it needs to be sent to the server
	IEnumerator AddArtifacts(int Index, bool Shiny, bool Report)
	{
		// Set before the early exit, so it runs even when a plain duplicate is ignored.
		ToolPowerSaved = -1;

		//If this is an unshiny and a shiny is already recorded, bounce.
		if(!Shiny && Saver.GetInt("Artifact"+Index) == 2) { yield break; }

		// Saved values are 0 for none, 1 for plain and 2 for shiny. A shiny always overwrites a
		// plain.
		if(Shiny)
		{
			Menu.Achievement("awardShiny", 100);
			Saver.Set("Artifact"+Index, 2);
		}
		else
		{
			Saver.Set("Artifact"+Index, 1);
		}
		Saver.Save();

		if(!Report) { yield break; }

		//Shinies are sent with 100 added to their index.
		var artString = "";
		// Builds a dash-separated list of owned artifacts. Plain 0 and shiny 3 give "0-103".
		for(var i = 0; i < ArtifactPrefabs.Count; i++)
		{
			var count = Saver.GetInt("Artifact"+i);
			if(count != 0)
			{
				//if at least one item is truthy, add a dash.
				if(artString != string.Empty) { artString = artString+"-"; }
				if(count == 1)
				{
					artString = artString + i.ToString();
				}
				else
				{
					artString = artString + (i+100).ToString();
				}
			}
		}
		var foundArtifacts = Regex.Split(artString, "-");
		// The number of list entries is reported as the artifact score.
		Menus.HighScore("boardArtifacts", foundArtifacts.Length);
		var wwwForm = new WWWForm();
		wwwForm.AddField("DeviceID", Settings.DeviceID);
		wwwForm.AddField("ArtString", artString);
		wwwForm.AddField("Secret", Saver.Get("Secret"));
		// A nested hash over the device ID, artString and the stored Secret goes along with the
		// data.
		wwwForm.AddField("scra", Menus.Hash(Menus.Hash("SALT_1"+Settings.DeviceID+"SALT_2")+"SALT_3"+Menus.Hash(artString+"SALT_4"+Saver.Get("Secret"))));
		var www = new WWW("https://studio.example/System/CivMiner/AddArtifacts.php", wwwForm);
		print("addArt");
		yield return www;
		if(string.IsNullOrEmpty(www.error))
		{
			// A reply of exactly two colon-separated parts replaces the stored Secret with the
			// second part. Errors and any other reply keep the old one.
			var response = Regex.Split(www.text, ":");
			if(response.Length == 2)
			{
				Saver.Set("Secret", response[1]);
				Saver.Save();
			}
		}
	}

	IEnumerator DigExcavation()
	{
		// The button stays disabled while the light fades up to 0.5 and back down.
		ArtifactExcavateButton.interactable = false;
		ExcavateSource.Play();
		yield return StartCoroutine(Menu.FadeLight(0.5f, 5f));
		StartCoroutine(Menu.FadeLight(0f, 3f));

		Menus.Score("boardExcavations");
		// Adding a negative amount deducts the tuned excavation cost.
		AddCurrency((int)(-Menus.Tune("TuneExcavateCost")));
		UpdateArtifactExcavateButton();//Player has less red clay, so the button might be disabled if they can no longer afford it.

		// Restarting by name keeps only one rotation coroutine alive.
		StopCoroutine("RotateExcavate");
		StartCoroutine("RotateExcavate");
	}

	IEnumerator DigArtifactExcavated()
	{
		AudioDing.Play();
		yield return StartCoroutine(Menu.FadeLight(0.5f, 5f));
		StartCoroutine(Menu.FadeLight(0f, 3f));

		ExcavateCrate.parent.gameObject.SetActive(false);
		var Shiny = false;
		// The integer Random.Range excludes its maximum, giving 0 through Count - 1.
		var i = Random.Range(0, ArtifactPrefabs.Count);
		// Excavation is 1.2 times as likely to be shiny as a drop. A tuned chance of 0.05 becomes
		// 0.06.
		if(Random.value < Menus.Tune("TuneArtifactShinyChance")*1.2f)
		{
			Shiny = true;
		}
		StartCoroutine(AddArtifacts(i, Shiny, true));
		ShowArtifactSolo(i);
	}
}
