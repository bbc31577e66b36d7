/*
 * Handles what happens when a mined block is hit, and keeps the artifact and stone-resource
 * records in the Saver key store. DamageBlock lowers a voxel's health in TargetDictionary and
 * swaps its damage material. When the block breaks, it removes the block, spawns a pickup through
 * PickupCreate, relights the neighbours and records the hole in a saved list. TargetWithDrill
 * calls it on a timer for a block and the three below it. Artifact state is read per index from
 * the Saver key "Artifact" plus index, alone or combined with ClanOwnsArtifact. Resources are kept
 * as a comma-separated index list under "ResourcesOwned", plus a "player;name;date" record under
 * "Res" plus index.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Boo.Lang.Runtime;
using UnityRuntimeServices = global::UnityScript.Lang.UnityRuntimeServices;
using Object = System.Object;

public partial class Game : global::UnityEngine.MonoBehaviour
{
	/// <summary>
	/// Walks every slot of ArtifactUIObjects, so ArtifactButtons and ArtifactStars need at least as
	/// many entries. ArtifactCategory 0 looks only at the player's saved value; category 1 also
	/// consults ClanOwnsArtifact.
	/// </summary>
	public virtual void SetupArtifacts() //Sets up the artifact bank based on the data given.
	{
		// The counter is the shared field i rather than a local, so it is left equal to
		// ArtifactUIObjects.Count afterwards.
		i = 0;
		while (i < ArtifactUIObjects.Count)
		{
			// Not-owned case, where && binds tighter than ||: category 0 with saved value 0, or
			// category 1 with both clan and saved value 0. The button is disabled, the artifact is
			// tinted translucent grey and its star is faded.
			if (ArtifactCategory == 0 && Saver.GetInt(Boo.Lang.Runtime.RuntimeServices.op_Addition("Artifact", i.ToString())) == 0 || ArtifactCategory == 1 && ClanOwnsArtifact(i) == 0 && Saver.GetInt(Boo.Lang.Runtime.RuntimeServices.op_Addition("Artifact", i.ToString())) == 0)
			{
				ArtifactButtons[i].interactable = false;
				ArtifactUIObjects[i].renderer.material.shader = ArtifactSolidShader;
				ArtifactUIObjects[i].renderer.material.color = new UnityEngine.Color(0.6f, 0.6f, 0.6f, 0.4f);
				ArtifactStars[i].color = new UnityEngine.Color(1f, 1f, 1f, 0.2f);
			}
			else if (ArtifactCategory == 0 && Saver.GetInt(Boo.Lang.Runtime.RuntimeServices.op_Addition("Artifact", i.ToString())) == 2 || ArtifactCategory == 1 && (ClanOwnsArtifact(i) == 2 || Saver.GetInt(Boo.Lang.Runtime.RuntimeServices.op_Addition("Artifact", i.ToString())) == 2))
			{
				// Shiny case: category 0 with saved value 2, or category 1 with either the clan or
				// the player value at 2.
				ArtifactButtons[i].interactable = true;
				// The shiny look is set on this object's own material, as the other looks are.
				ArtifactUIObjects[i].renderer.material.shader = ArtifactShinyShader;
				// These three properties are set after the shiny shader is assigned to the same
				// material.
				ArtifactUIObjects[i].renderer.material.SetColor("_Color", new UnityEngine.Color(1f, 1f, 0.8f));
				ArtifactUIObjects[i].renderer.material.SetColor("_SpecColor", new UnityEngine.Color(1f, 1f, 0f));
				ArtifactUIObjects[i].renderer.material.SetFloat("_Shininess", 0.01f);
				ArtifactStars[i].color = new UnityEngine.Color(1f, 0.8f, 0.13f, 1f);
			}
			else
			{
				// Every other value, such as 1, gets the plain diffuse shader and a faded star.
				ArtifactButtons[i].interactable = true;
				ArtifactUIObjects[i].renderer.material.shader = ArtifactDiffuseShader;
				ArtifactStars[i].color = new UnityEngine.Color(1f, 1f, 1f, 0.2f);
			}
			i++;
		}
	}

	/// <summary>
	/// Loc.L fills the "ResourceDiscovery" template with the stone name, its discoverer and the
	/// discovery date as month/day/four-digit year without zero padding.
	/// </summary>
	public virtual string ResourceDiscoveryText(int TypeIndex) //Returns formatted text concerning the discovery of a resource, regarding which player discovered it and when.
	{
		return global::Loc.L("ResourceDiscovery", TypeDictionary[TypeIndex].ResourceName, TypeDictionary[TypeIndex].PlayerName, TypeDictionary[TypeIndex].DiscoveryDate.ToString("M/d/yyyy"));
	}

	/// <summary>
	/// Returns true only when the block is removed. Health is clamped at 0 with no upper bound. The
	/// branches are checked in order: a positive PercentageOfHealth wins, then negative TypeIndex,
	/// then UltraTap, then the early type-2 case, then Amount divided by Toughness.
	/// </summary>
	public virtual bool DamageBlock(UnityEngine.GameObject HitObject, int TypeIndex, float Amount, float PercentageOfHealth) //Damages the block hit by the given amount or percentage, and handles all functions related to it.
	{
		global::UnityEngine.Vector3 pos = HitObject.transform.position;
		if (PercentageOfHealth > 0)
		{
			TargetDictionary[new VoxPos(pos)].Health = global::UnityEngine.Mathf.Clamp(TargetDictionary[new VoxPos(pos)].Health - PercentageOfHealth, 0f, global::UnityEngine.Mathf.Infinity);
		}
		else if (TypeIndex < 0)
		{
			// Negative type indexes are special blocks that lose a fixed 0.25 per hit whatever
			// Amount is, so a block at health 1 breaks on the fourth hit.
			TargetDictionary[new VoxPos(pos)].Health = global::UnityEngine.Mathf.Clamp(TargetDictionary[new VoxPos(pos)].Health - 0.25f, 0f, global::UnityEngine.Mathf.Infinity);
		}
		else if (UltraTap)
		{
			TargetDictionary[new VoxPos(pos)].Health = global::UnityEngine.Mathf.Clamp(TargetDictionary[new VoxPos(pos)].Health - 99999, 0f, global::UnityEngine.Mathf.Infinity);
		}
		else if (TypeIndex == 2 && !global::Saver.GetBoolean("BrokeA3Block"))
		{
			// Until the "BrokeA3Block" flag is set, type 2 loses only 0.025 a hit, forty hits from
			// 1. The flag is set further down once such a block breaks.
			TargetDictionary[new VoxPos(pos)].Health = global::UnityEngine.Mathf.Clamp(TargetDictionary[new VoxPos(pos)].Health - 0.025f, 0f, global::UnityEngine.Mathf.Infinity);
		}
		else
		{
			// Example: Amount 0.5 against Toughness 2 takes 0.25 off, so health 0.75 becomes 0.5.
			TargetDictionary[new VoxPos(pos)].Health = global::UnityEngine.Mathf.Clamp(TargetDictionary[new VoxPos(pos)].Health - Amount / TypeDictionary[TypeIndex].Toughness, 0f, global::UnityEngine.Mathf.Infinity);
		}
		// The material index is health times 8, truncated. Health 0.3 gives 2.4 and index 2;
		// health 0 gives index 0.
		HitObject.renderer.material = TypeDictionary[TypeIndex].Mats[(int) (TargetDictionary[new VoxPos(pos)].Health * 8f)];
		// A block at the OriginalDeepest height is removed on any hit, whatever its health; both
		// comparisons are exact float equality.
		if (TargetDictionary[new VoxPos(pos)].Health <= 0 || pos.y == OriginalDeepest)
		{
			TargetDictionary.Remove(new VoxPos(pos));
			HitObject.SetActive(false);
			if (pos.y == OriginalDeepest)
			{
				// Destroys the first grass transform sharing the block's x and z, then stops
				// searching.
				for (global::System.Collections.IEnumerator ie = global::UnityScript.Lang.UnityRuntimeServices.GetEnumerator(GrassSet); ie.MoveNext(); )
				{
					global::UnityEngine.Transform g = (global::UnityEngine.Transform) ie.Current;
					if (g.position.x == pos.x && g.position.z == pos.z)
					{
						global::UnityEngine.Object.Destroy(g.gameObject);
						global::UnityScript.Lang.UnityRuntimeServices.Update(ie, g);
						break;
					}
				}
			}
			// The drop is chosen by TypeIndex: -2 gold, -3 ruby, -4 an artifact prefab picked by
			// GenerateArtifact, -5 fossil, -6 oil, -8 a boost. All other indexes fall through to
			// the video or stone drop.
			if (TypeIndex == -2)
			{
				PickupCreate(HitObject, GoldPickup, TypeIndex);
			}
			else if (TypeIndex == -3)
			{
				PickupCreate(HitObject, RubyPickup, TypeIndex);
			}
			else if (TypeIndex == -4)
			{
				PickupCreate(HitObject, ArtifactPrefabs[GenerateArtifact()], TypeIndex);
			}
			else if (TypeIndex == -5)
			{
				PickupCreate(HitObject, FossilPickup, TypeIndex);
			}
			else if (TypeIndex == -6)
			{
				PickupCreate(HitObject, OilPickup, TypeIndex);
			}
			else if (TypeIndex == -8)
			{
				// Before "PickedUpBoost" is set, the boost is always BoostPrefabs[4]. Afterwards
				// any element can drop, because the integer Random.Range excludes its upper bound.
				if (global::Saver.GetBoolean("PickedUpBoost"))
				{
					PickupCreate(HitObject, BoostPrefabs[global::UnityEngine.Random.Range(0, global::UnityScript.Lang.Extensions.get_length(BoostPrefabs))], TypeIndex);
				}
				else
				{
					PickupCreate(HitObject, BoostPrefabs[4], TypeIndex);
				}
			}
			else if (DepthLevel(pos.y) >= 3 && !(TimeSinceVideo <= Menus.Tune("TuneTimeBetweenVideos")) && !(UnityEngine.Random.value >= 0.1f) && Menu.CachedVideo())
			{
				// Reached when the depth level is 3 or more, TimeSinceVideo exceeds
				// TuneTimeBetweenVideos, a 10% roll passes and Menu.CachedVideo is true. Resetting
				// the timer spaces out later video drops, which carry type -7.
				TimeSinceVideo = 0;
				PickupCreate(HitObject, VideoPickup, -7);
			}
			else
			{
				// The first ordinary stone drop shows a one-time hint; the flag is saved at once
				// so the hint never repeats.
				if (!global::Saver.GetBoolean("DroppedStoneBefore"))
				{
					global::Saver.Set("DroppedStoneBefore", true);
					global::Saver.Save();
					if (Settings.Language == "English")
					{
						Menu.Popup("Tap to collect the stone that you mined.", 1f);
					}
					else
					{
						Menu.Popup(global::Loc.L("Tut7"), 1f);
					}
				}
				PickupCreate(HitObject, StonePickup, TypeIndex);
			}
			int k;
			global::UnityEngine.Vector3[] dir;
			int len_dir;
			// Relights each position offset from the hole by a Blocks.dir vector, so the faces
			// exposed by the removal are updated.
			for (k = 0, dir = Blocks.dir, len_dir = dir.Length; k < len_dir; k++)
			{
				Blocks.SetLighting(pos + dir[k]);
			}
			// Removes one entry above this object's current height per pass, restarting the scan
			// after each removal, until a full pass finds none. Only holes at or below the current
			// height survive.
			bool found = true;
			while (found)
			{
				found = false;
				int i;
				for (i = 0; i < DestroyedBlockList.Count; i++)
				{
					if (DestroyedBlockList[i].y > this.transform.position.y)
					{
						DestroyedBlockList.Remove(DestroyedBlockList[i]);
						found = true;
						break;
					}
				}
			}
			// The list is written as "x,y,z" triples joined by ";". For example, two holes give
			// "1,-2,3;4,-5,6".
			DestroyedBlockList.Add(pos);
			System.String DestroyedBlockListString = string.Empty;
			int j;
			for (j = 0; j < DestroyedBlockList.Count; j++)
			{
				if (DestroyedBlockListString != string.Empty)
				{
					DestroyedBlockListString = Boo.Lang.Runtime.RuntimeServices.op_Addition(DestroyedBlockListString, ";");
				}
				DestroyedBlockListString = Boo.Lang.Runtime.RuntimeServices.op_Addition(DestroyedBlockListString, Boo.Lang.Runtime.RuntimeServices.op_Addition(Boo.Lang.Runtime.RuntimeServices.op_Addition(Boo.Lang.Runtime.RuntimeServices.op_Addition(Boo.Lang.Runtime.RuntimeServices.op_Addition(DestroyedBlockList[j].x.ToString(), ","), DestroyedBlockList[j].y.ToString()), ","), DestroyedBlockList[j].z.ToString()));
			}
			// Only Set is called here; the value reaches disk at a later Saver.Save, such as the
			// one just below in the first type-2 break.
			global::Saver.Set("DestroyedBlockList", DestroyedBlockListString);
			// The first type-2 break sets the flag, guarantees enough currency for the first tool
			// upgrade, marks UpgradeReady, reveals the tools button and prompts the player.
			if (TypeIndex == 2 && !global::Saver.GetBoolean("BrokeA3Block"))
			{
				global::Saver.Set("BrokeA3Block", true);
				// Tops the balance up to exactly the upgrade cost. For example, a cost of 100 with
				// 30 held adds 70; a balance already at or above the cost is left alone.
				if (global::Saver.GetInt("Currency") < CalculateToolUpgradeCost(0, 0, 1))
				{
					AddCurrency(CalculateToolUpgradeCost(0, 0, 1) - global::Saver.GetInt("Currency"));
				}
				global::Saver.Set("UpgradeReady", true);
				global::Saver.Save();
				BottomButtonTools.SetActive(true);
				if (Settings.Language == "English")
				{
					Menu.Popup("That was tough! You better upgrade your shovel right now!", 1.5f);
				}
				else
				{
					Menu.Popup(global::Loc.L("ToolUpgradeReady"), 1.5f);
				}
				ShowedUpgradeNotification = true;
				ShowPopulationNotification();
			}
			return true;
		}
		else
		{
			return false;
		}
	}

	/// <summary>
	/// The first call ever returns index 0 and persists the flag. Every later call returns a
	/// uniform random index below ArtifactPrefabs.Count.
	/// </summary>
	public virtual int GenerateArtifact() //Generates an artifact index if one needs to be generated
	{
		int generate;
		if (!global::Saver.GetBoolean("GeneratedArtifact"))
		{
			global::Saver.Set("GeneratedArtifact", true);
			global::Saver.Save();
			generate = 0;
		}
		else
		{
			generate = global::UnityEngine.Random.Range(0, ArtifactPrefabs.Count);
		}
		return generate;
	}

	/// <summary>
	/// Keeps running while the targeted block is still in TargetDictionary and PowerupsActive[0] is
	/// true. Each time DrillDelay seconds accumulate, it hits the block for 0.3 of its health.
	/// </summary>
	public virtual IEnumerator TargetWithDrill(UnityEngine.GameObject Obj, int TypeIndex) //After targeting a block for the drill delay without targeting anything else, actually damage the block, and the blocks below it.
	{
		DrillTarget = Obj;
		UnityEngine.Vector3 Pos = Obj.transform.position;
		float Counter = 0;
		while (TargetDictionary.ContainsKey(new VoxPos(Pos)) && PowerupsActive[0])
		{
			Counter += global::UnityEngine.Time.deltaTime;
			if (Counter >= DrillDelay)
			{
				ShowFragments(global::UnityEngine.Vector3.up, Obj.transform.position + new global::UnityEngine.Vector3(0f, BlockSize / 2, 0f), (global::UnityEngine.Texture2D) Obj.renderer.sharedMaterial.GetTexture("_MainTex"), true);
				bool DestroyedTopBlock = false;
				// Goes through the PercentageOfHealth path, so a block at health 1 goes 0.7, 0.4,
				// 0.1, then 0 and breaks on the fourth tick.
				if (DamageBlock(Obj, TypeIndex, 0, 0.3f))
				{
					DestroyedTopBlock = true;
					PlayCreateSound(CreateClips);
					PlayCreateSound(PickupClips);
					AudioDig.pitch = 1f;
					AudioDig.Play();
				}
				else
				{
					// Pitch rises with damage. At health 0.4 it is 0.3 plus a random 0.4 to 0.9.
					AudioDig.pitch = (1f - TargetDictionary[new VoxPos(Pos)].Health) * 0.5f + global::UnityEngine.Random.Range(0.4f, 0.9f);
					AudioDig.Play();
				}
				int i;
				// Also damages up to three blocks at whole-unit offsets of 1 to 3 below. They take
				// a full 1.0 when the top block broke this tick, and 0.3 otherwise.
				for (i = 1; i < 4; i++)
				{
					if (TargetDictionary.ContainsKey(new VoxPos(Pos - new global::UnityEngine.Vector3(0f, i, 0f))))
					{
						Voxel NewVox = TargetDictionary[new VoxPos(Pos - new global::UnityEngine.Vector3(0f, i, 0f))];
						if (DestroyedTopBlock)
						{
							DamageBlock(NewVox.Obj, NewVox.TypeIndex, 0, 1f);
						}
						else
						{
							DamageBlock(NewVox.Obj, NewVox.TypeIndex, 0, 0.3f);
						}
					}
				}
				// The counter restarts, so the next tick needs another full DrillDelay.
				Counter = 0;
			}
			yield return null;
		}
		// Cleared once the block is gone or the drill powerup is off.
		DrillTarget = null;
	}

	/// <summary>
	/// Never finishes on its own and turns the drill 500 degrees a second about z; only stopping
	/// the coroutine ends it.
	/// </summary>
	public virtual IEnumerator RotateDrill() //Rotates the drill continuously
	{
		while (true)
		{
			Drill.transform.Rotate(new global::UnityEngine.Vector3(0f, 0f, global::UnityEngine.Time.deltaTime * 500f));
			yield return null;
		}
	}

	/// <summary>
	/// Passes the block's position rather than the object. Coming from DamageBlock, the object has
	/// already been deactivated.
	/// </summary>
	public virtual void PickupCreate(UnityEngine.GameObject Obj, UnityEngine.GameObject PickupObject, int TypeIndex)
	{
		StartCoroutine(PickupCreate(Obj.transform.position, PickupObject, TypeIndex));
	}

	public virtual void FoundABoost() //Not the function itself, but what a console says when you are given a boost for the first time.
	{
		BoostInstruction(BoostFound);
	}

	/// <summary>
	/// Shows the localized "BoostDescription" text for this index once. The seen flag is only Set
	/// here, so it persists at the next Saver.Save.
	/// </summary>
	public virtual void BoostInstruction(int Index)
	{
		if (!global::Saver.GetBoolean(Boo.Lang.Runtime.RuntimeServices.op_Addition("SeenBoostInstruction", Index.ToString())))
		{
			global::Saver.Set(Boo.Lang.Runtime.RuntimeServices.op_Addition("SeenBoostInstruction", Index.ToString()), true);
			Menu.Popup(global::Loc.L(Boo.Lang.Runtime.RuntimeServices.op_Addition("BoostDescription", Index.ToString())), 1.5f);
		}
	}

	/// <summary>
	/// Popup callback; Which is true when the player accepts, and only then is the profile pane
	/// opened.
	/// </summary>
	public virtual void LinkCivPopup(bool Which)
	{
		if (Which)
		{
			paneSelect("profile");
		}
	}

	/// <summary>
	/// On acceptance, clears RewardedVideoRaidDelay before starting the video coroutine.
	/// </summary>
	public virtual void VideoPopup(bool Which)
	{
		if (Which)
		{
			RewardedVideoRaidDelay = 0;
			StartCoroutine(Menu.RunVideo());
		}
	}

	/// <summary>
	/// Spins the reel 60 degrees a second about y while PopupMenu is active in the hierarchy, then
	/// hides the reel again.
	/// </summary>
	public virtual IEnumerator RotateFilmReel() //Continuously rotates the film reel while the popup menu is shown.
	{
		PopupFilmReel.gameObject.SetActive(true);
		while (PopupMenu.activeInHierarchy)
		{
			PopupFilmReel.transform.Rotate(global::UnityEngine.Vector3.up * global::UnityEngine.Time.deltaTime * 60f);
			yield return null;
		}
		PopupFilmReel.gameObject.SetActive(false);
	}

	public virtual void ArtifactExcavate()
	{
		StartCoroutine(ArtifactExcavateExecute());
	}

	/// <summary>
	/// Waits for the light to fade up to 0.5, starts the fade back to 0 without waiting, and then
	/// charges the cost. It stops RotateExcavate by name before restarting it, so a single rotation
	/// runs.
	/// </summary>
	public virtual IEnumerator ArtifactExcavateExecute()
	{
		ArtifactExcavateButton.interactable = false;
		ExcavateSource.Play();
		yield return StartCoroutine(Menu.FadeLight(0.5f, 5f));
		StartCoroutine(Menu.FadeLight(0f, 3f));
		Menus.Score("boardExcavations");
		// The cost is passed negated, so AddCurrency subtracts it.
		AddCurrency((int) (-Menus.Tune("TuneExcavateCost")));
		UpdateArtifactExcavateButton();
		StopCoroutine("RotateExcavate");
		StartCoroutine("RotateExcavate");
	}

	/// <summary>
	/// Never ends on its own; it is stopped by name, as ArtifactExcavateExecute does before
	/// starting it.
	/// </summary>
	public virtual IEnumerator RotateExcavate() //Rotate the crate around, until we say stop
	{
		ExcavateCrate.parent.gameObject.SetActive(true);
		while (true)
		{
			ExcavateCrate.transform.Rotate(global::UnityEngine.Vector3.up * global::UnityEngine.Time.deltaTime * 60f);
			yield return null;
		}
	}

	public virtual void CloseExcavate() //Starts the excavate ending process
	{
		StartCoroutine(CloseExcavateFinish());
	}

	/// <summary>
	/// Picks a uniform random artifact and makes it shiny when a roll falls below 1.2 times
	/// TuneArtifactShinyChance. For example, a chance of 0.05 gives 6%.
	/// </summary>
	public virtual IEnumerator CloseExcavateFinish() //Ends the excavate process by closing the box and displaying an artifact
	{
		AudioDing.Play();
		yield return StartCoroutine(Menu.FadeLight(0.5f, 5f));
		StartCoroutine(Menu.FadeLight(0f, 3f));
		ExcavateCrate.parent.gameObject.SetActive(false);
		bool ArtifactShiny = false;
		int ArtifactFound = global::UnityEngine.Random.Range(0, ArtifactPrefabs.Count);
		if (!(UnityEngine.Random.value >= Menus.Tune("TuneArtifactShinyChance") * 1.2f))
		{
			ArtifactShiny = true;
		}
		StartCoroutine(AddArtifacts(ArtifactFound, ArtifactShiny, true));
		ShowArtifactSolo(ArtifactFound);
	}

	/// <summary>
	/// The button is enabled with the normal cost colour when Currency is at least
	/// TuneExcavateCost, and disabled and red otherwise.
	/// </summary>
	public virtual void UpdateArtifactExcavateButton() //Updates the artifact excavate button depending on whether we can afford it
	{
		if (!(global::Saver.GetInt("Currency") < Menus.Tune("TuneExcavateCost")))
		{
			((UnityEngine.UI.Selectable) ArtifactExcavateButton).interactable = true;
			((UnityEngine.UI.Graphic) ArtifactExcavateCost).color = (UnityEngine.Color) ResourceValueColor;
		}
		else
		{
			((UnityEngine.UI.Selectable) ArtifactExcavateButton).interactable = false;
			((UnityEngine.UI.Graphic) ArtifactExcavateCost).color = (UnityEngine.Color) LightRed;
		}
	}

	/// <summary>
	/// Counts indexes where either the player's saved value or the clan value is nonzero.
	/// </summary>
	public virtual int ArtifactsOwned() //Returns how many artifacts we possess
	{
		int owned = 0;
		for (var i = 0; i < ArtifactUIObjects.Count; i++)
		{
			int clanOwnage = ClanOwnsArtifact(i);
			int yourOwnage = global::Saver.GetInt(Boo.Lang.Runtime.RuntimeServices.op_Addition("Artifact", i.ToString()));
			if (yourOwnage != 0 || clanOwnage != 0)
			{
				owned++;
			}
		}
		return owned;
	}

	/// <summary>
	/// Counts only the player's own nonzero saved values, ignoring clan ownership.
	/// </summary>
	public virtual int ArtifactsOwnedYou() //Returns how many artifacts we possess
	{
		int owned = 0;
		for (var i = 0; i < ArtifactUIObjects.Count; i++)
		{
			int yourOwnage = global::Saver.GetInt(Boo.Lang.Runtime.RuntimeServices.op_Addition("Artifact", i.ToString()));
			if (yourOwnage != 0)
			{
				owned++;
			}
		}
		return owned;
	}

	/// <summary>
	/// Counts the player's saved values equal to 1.
	/// </summary>
	public virtual int ArtifactsOwnedRegularYou() //Returns how many artifacts we possess
	{
		int owned = 0;
		for (var i = 0; i < ArtifactUIObjects.Count; i++)
		{
			int yourOwnage = global::Saver.GetInt(Boo.Lang.Runtime.RuntimeServices.op_Addition("Artifact", i.ToString()));
			if (yourOwnage == 1)
			{
				owned++;
			}
		}
		return owned;
	}

	/// <summary>
	/// Counts the player's saved values equal to 2, the value SetupArtifacts draws as shiny.
	/// </summary>
	public virtual int ArtifactsOwnedShinyYou() //Returns how many artifacts we possess
	{
		int owned = 0;
		for (var i = 0; i < ArtifactUIObjects.Count; i++)
		{
			int yourOwnage = global::Saver.GetInt(Boo.Lang.Runtime.RuntimeServices.op_Addition("Artifact", i.ToString()));
			if (yourOwnage == 2)
			{
				owned++;
			}
		}
		return owned;
	}

	/// <summary>
	/// Counts an index when one side is 1 and the other is 0 or 1, so any 2 excludes it. For
	/// example, player 1 with clan 2 is not counted here but is counted by ArtifactsOwnedShiny.
	/// </summary>
	public virtual int ArtifactsOwnedRegular() //Returns how many artifacts we possess
	{
		int owned = 0;
		for (var i = 0; i < ArtifactUIObjects.Count; i++)
		{
			int clanOwnage = ClanOwnsArtifact(i);
			int yourOwnage = global::Saver.GetInt(Boo.Lang.Runtime.RuntimeServices.op_Addition("Artifact", i.ToString()));
			if ((yourOwnage == 1 && (clanOwnage == 1 || clanOwnage == 0)) || (clanOwnage == 1 && (yourOwnage == 1 || yourOwnage == 0)))
			{
				owned++;
			}
		}
		return owned;
	}

	public virtual int ArtifactsOwnedShiny() //Returns how many artifacts we possess
	{
		int owned = 0;
		for (var i = 0; i < ArtifactUIObjects.Count; i++)
		{
			int clanOwnage = ClanOwnsArtifact(i);
			int yourOwnage = global::Saver.GetInt(Boo.Lang.Runtime.RuntimeServices.op_Addition("Artifact", i.ToString()));
			if (yourOwnage == 2 || clanOwnage == 2)
			{
				owned++;
			}
		}
		return owned;
	}

	/// <summary>
	/// Returns true only when TypeIndex is already in the "ResourcesOwned" list. Otherwise it
	/// announces the discovery, records ownership (or defers it to the naming popup) and returns
	/// false. An empty list splits into one empty string, which TryParse rejects.
	/// </summary>
	public virtual bool ResourceOwned(int TypeIndex) //Returns whether we own a particular resource
	{
		System.String[] resources = System.Text.RegularExpressions.Regex.Split(global::Saver.Get("ResourcesOwned"), ",");
		int j;
		for (j = 0; j < global::UnityScript.Lang.Extensions.get_length(resources); j++)
		{
			int resource = 0;
			if (int.TryParse(resources[j], out resource) && resource == TypeIndex)
			{
				return true;
			}
		}
		UnityEngine.MonoBehaviour.print(TypeDictionary[TypeIndex].PlayerName);
		// A stored discoverer name means the stone is already named. The popup gets the
		// ResourceMenu callback only the first time.
		if (TypeDictionary[TypeIndex].PlayerName != string.Empty)
		{
			if (!global::Saver.GetBoolean("TutorialResourceMenu"))
			{
				global::Saver.Set("TutorialResourceMenu", true);
				global::Saver.Save();
				Menu.Popup(Boo.Lang.Runtime.RuntimeServices.op_Addition(Boo.Lang.Runtime.RuntimeServices.op_Addition(global::Loc.L("FoundStone"), " "), ResourceDiscoveryText(TypeIndex)), ResourceMenu, 1.5f);
			}
			else
			{
				Menu.Popup(Boo.Lang.Runtime.RuntimeServices.op_Addition(Boo.Lang.Runtime.RuntimeServices.op_Addition(global::Loc.L("FoundStone"), " "), ResourceDiscoveryText(TypeIndex)), 1.5f);
			}
			AddToOwnedResources(TypeIndex);
		}
		else if (global::Saver.Get(Boo.Lang.Runtime.RuntimeServices.op_Addition("Res", TypeIndex.ToString())) == "x")
		{
			// A record of "x" marks an unnamed stone. A player who has never named one is offered
			// naming when TuneAllowNaming is positive, and ResourceName adds ownership after that
			// popup.
			if (!global::Saver.GetBoolean("NamedAStone"))
			{
				ResourceBeingNamed = TypeIndex;
				if (Menus.Tune("TuneAllowNaming") > 0)
				{
					if (Settings.Language == "English")
					{
						Menu.Popup("You are the first person in the world to discover this stone! Would you like to name it?", ResourceName, 1.5f);
					}
					else
					{
						Menu.Popup(global::Loc.L("DiscoveredStone"), ResourceName, 1.5f);
					}
				}
				else
				{
					AddToOwnedResources(TypeIndex);
				}
			}
			else if (!global::Saver.GetBoolean("SeenNamedAlready"))
			{
				// Having named a stone already, the player gets a one-time notice (English only)
				// and the stone is simply added.
				global::Saver.Set("SeenNamedAlready", true);
				global::Saver.Save();
				if (Settings.Language == "English")
				{
					Menu.Popup("You have discovered a new stone, but you already named a stone previously. Another player will have to name this one.");
				}
				AddToOwnedResources(TypeIndex);
			}
			else
			{
				AddToOwnedResources(TypeIndex);
			}
		}
		else
		{
			// No discoverer and no "x" record: the stone is added, with the resource-menu hint
			// only the first time.
			if (!global::Saver.GetBoolean("TutorialResourceMenu"))
			{
				global::Saver.Set("TutorialResourceMenu", true);
				global::Saver.Save();
				Menu.Popup(global::Loc.L("FoundStone"), ResourceMenu, 1.5f);
			}
			AddToOwnedResources(TypeIndex);
		}
		return false;
	}

	/// <summary>
	/// Appends the index with a leading comma unless the list is empty. For example, "3,7" plus 12
	/// becomes "3,7,12".
	/// </summary>
	public virtual void AddToOwnedResources(int Index) //Adds a resource to our owned resources, by number, not name
	{
		System.String TempString = string.Empty;
		if (global::Saver.Get("ResourcesOwned") != string.Empty)
		{
			TempString = Boo.Lang.Runtime.RuntimeServices.op_Addition(TempString, ",");
		}
		TempString = Boo.Lang.Runtime.RuntimeServices.op_Addition(TempString, Index.ToString());
		global::Saver.Set("ResourcesOwned", Boo.Lang.Runtime.RuntimeServices.op_Addition(global::Saver.Get("ResourcesOwned"), TempString));
		global::Saver.Save();
	}

	public virtual void ResourceMenu() //Function fired to show the buttons on the mining base
	{
		Menu.Popup(global::Loc.L("Tut15"), 0.5f);
		ShowBuildingNotification();
	}

	public virtual void RelicMenu() //Lists what we can do at the relics.
	{
		Menu.Popup(global::Loc.L("Tut16"), 1.5f);
		ShowUpgradeNotification();
	}

	public virtual int ResourcesOwned() //Returns how many resources we own
	{
		System.String[] Resources = System.Text.RegularExpressions.Regex.Split(global::Saver.Get("ResourcesOwned"), ",");
		// Splitting an empty string yields a single empty element, which counts as zero resources.
		return global::UnityScript.Lang.Extensions.get_length(Resources) != 1 || Resources[0] != string.Empty ? global::UnityScript.Lang.Extensions.get_length(Resources) : 0;
	}

	/// <summary>
	/// Acceptance opens a 12-character name entry whose confirm goes to ConfirmResourceName. It
	/// starts the preview coroutine by name and shows the stone with the texture of its first
	/// material. Declining adds the resource unnamed.
	/// </summary>
	public virtual void ResourceName(bool Which) //Works with the resource naming popup, to give up to 12 letters of text right now, or not do it at all
	{
		if (Which)
		{
			Menu.Popup(string.Empty, ConfirmResourceName);
			PopupNameEntryPlaceholder.text = "...";
			PopupNameEntry.text = string.Empty;
			PopupNameEntry.gameObject.SetActive(true);
			PopupNameEntry.characterLimit = 12;
			PopupNameEntry.Select();
			EnteringPopupName = true;
			StartCoroutine("EnteringResourceName");
			NamingStoneStone.SetActive(true);
			NamingStoneStone.renderer.material.shader = ArtifactDiffuseShader;
			NamingStoneStone.renderer.material.mainTexture = TypeDictionary[ResourceBeingNamed].Mats[0].GetTexture("_MainTex");
		}
		else
		{
			AddToOwnedResources(ResourceBeingNamed);
		}
	}

	/// <summary>
	/// Loops until stopped by name in ConfirmResourceName. Emptiness is checked on
	/// PopupNameEntry.text, while the preview and the 3-character minimum for the confirm button
	/// use PopupNameEntryText.text.
	/// </summary>
	public virtual System.Collections.IEnumerator EnteringResourceName() //Previews the stone's name while it is typed.
	{
		while (true)
		{
			if (PopupNameEntry.text != string.Empty)
			{
				PopupText.text = StoneNameParse(PopupNameEntryText.text);
				PopupButton1.interactable = PopupNameEntryText.text.Length >= 3;
			}
			else
			{
				PopupText.text = "...?";
				PopupButton1.interactable = false;
			}
			yield return null;
		}
	}

	/// <summary>
	/// The regex removes lowercase "stone" case-sensitively before KeyboardNameNoSpaces, and
	/// "stone" is then appended once. For example, "redstone" previews as the cleaned "red" plus
	/// "stone".
	/// </summary>
	public virtual System.String StoneNameParse(string TheText) //Leave 'STONE' out of it.
	{
		TheText = System.Text.RegularExpressions.Regex.Replace(TheText, "stone", string.Empty);
		TheText = Menu.KeyboardNameNoSpaces(TheText);
		return Boo.Lang.Runtime.RuntimeServices.op_Addition(TheText, "stone");
	}

	/// <summary>
	/// Always stops the preview and re-enables PopupButton1. On confirm it submits the raw typed
	/// text, not the StoneNameParse form.
	/// </summary>
	public virtual void ConfirmResourceName(bool Which) //Handles the actual submission of a resource name.
	{
		EnteringPopupName = false;
		StopCoroutine("EnteringResourceName");
		if (Which)
		{
			StartCoroutine(ResourceNameSubmitExecute(PopupNameEntryText.text));
		}
		NamingStoneStone.SetActive(false);
		PopupButton1.interactable = true;
	}

	/// <summary>
	/// Fetches at most one range per call, and only when no fetch is running and at least 30 units
	/// have passed. For example, with batches of 5 and TypeIndex 7, (7+2)/5 floors to 1, so indexes
	/// 0 to 9 are scanned. The first unstored i is fetched together with the highest unstored j
	/// above it, or alone if there is none.
	/// </summary>
	public virtual void ResourceInitialized(int TypeIndex) //Ran whenever a resource is initialized, like when we use one, or when we own it, or when it is in location. Makes sure names are handled.
	{
		InitInit();
		int round = (int) (global::UnityEngine.Mathf.Floor((TypeIndex + 2) * 1f / ResourcesToGetAtATime) * ResourcesToGetAtATime);
		int RoundEndDifference = round + ResourcesToGetAtATime;
		for (int i = 0; i < RoundEndDifference; i++)
		{
			if (!GettingResources && TimeSinceLastResourceGet >= 30 && !ResourceStored(i))
			{
				TimeSinceLastResourceGet = 0;
				GettingResources = true;
				bool FoundAtLeast = false;
				for (int j = RoundEndDifference - 1; j > i; j--)
				{
					if (!ResourceStored(j))
					{
						StartCoroutine(ResourceGet(i, j));
						FoundAtLeast = true;
						break;
					}
				}
				if (!FoundAtLeast)
				{
					StartCoroutine(ResourceGet(i, i));
				}
				break;
			}
		}
	}

	/// <summary>
	/// Seeds Res0 to Res9 with fixed records only when Res0 is empty, using the no-save variant so
	/// nothing is written to disk here.
	/// </summary>
	public virtual void InitInit() //So init only needs to run once per session.
	{
		if (!Inited && global::Saver.Get("Res0") == string.Empty)
		{
			Inited = true;
			StoreResourceNoSave(0, "Player01", "Crumble", "2015-06-15");
			StoreResourceNoSave(1, "Player02", "Sprak", "2015-06-15");
			StoreResourceNoSave(2, "Player03", "Clay", "2015-06-15");
			StoreResourceNoSave(3, "Player04", "Fohg", "2015-06-15");
			StoreResourceNoSave(4, "Player05", "Pie", "2015-06-15");
			StoreResourceNoSave(5, "Player06", "Dot", "2015-06-15");
			StoreResourceNoSave(6, "Player07", "Rhye", "2015-06-15");
			StoreResourceNoSave(7, "Player08", "Burn", "2015-06-16");
			StoreResourceNoSave(8, "Player09", "Leaf", "2015-06-16");
			StoreResourceNoSave(9, "Player10", "Ark", "2015-06-16");
		}
	}

	public virtual bool ResourceStored(int TypeIndex) //Returns whether a resource is already stored locally.
	{
		// A record counts as stored only when longer than one character, so both empty and "x"
		// count as not stored.
		return global::UnityScript.Lang.Extensions.get_length(global::Saver.Get(Boo.Lang.Runtime.RuntimeServices.op_Addition("Res", TypeIndex.ToString()))) > 1 ? true : false;
	}

	public virtual void StoreResourceNoSave(int ID, string Player, string Name, string TheDate) //Given player, stone name, and date, save it locally, but don't actually save to disk
	{
		// The record format is player;name;date, read back by ResourceApplyName right after.
		global::Saver.Set(Boo.Lang.Runtime.RuntimeServices.op_Addition("Res", ID.ToString()), Boo.Lang.Runtime.RuntimeServices.op_Addition(Boo.Lang.Runtime.RuntimeServices.op_Addition(Boo.Lang.Runtime.RuntimeServices.op_Addition(Boo.Lang.Runtime.RuntimeServices.op_Addition(Player, ";"), Name), ";"), TheDate));
		ResourceApplyName(ID);
	}

	public virtual void StoreResource(int ID, string Player, string Name, string TheDate) //Given player, stone name, and date, save it locally and save to disk and all.
	{
		global::Saver.Set(Boo.Lang.Runtime.RuntimeServices.op_Addition("Res", ID.ToString()), Boo.Lang.Runtime.RuntimeServices.op_Addition(Boo.Lang.Runtime.RuntimeServices.op_Addition(Boo.Lang.Runtime.RuntimeServices.op_Addition(Boo.Lang.Runtime.RuntimeServices.op_Addition(Player, ";"), Name), ";"), TheDate));
		ResourceApplyName(ID);
		global::Saver.Save();
	}

	/// <summary>
	/// Takes the first inactive object from Fragments, or from Fragment when IsDrill, and does
	/// nothing if all are active. Each child gets the texture, is placed at Location and is
	/// animated by HandleChild along Norm.
	/// </summary>
	public virtual void ShowFragments(UnityEngine.Vector3 Norm, UnityEngine.Vector3 Location, UnityEngine.Texture2D Tex, bool IsDrill) //Makes the fragments or drill bits come out from the breakable
	{
		global::UnityEngine.GameObject Usable = null;
		System.Collections.Generic.List<UnityEngine.GameObject> Use = null;
		if (!IsDrill)
		{
			Use = Fragments;
		}
		else
		{
			Use = Fragment;
		}
		int i;
		for (i = 0; i < Use.Count; i++)
		{
			if (!Use[i].activeSelf)
			{
				Usable = Use[i];
				break;
			}
		}
		if (Usable == null)
		{
			return;
		}
		Usable.SetActive(true);
		for (global::System.Collections.IEnumerator ie = global::UnityScript.Lang.UnityRuntimeServices.GetEnumerator(Usable.transform); ie.MoveNext(); )
		{
			global::UnityEngine.Transform t = (global::UnityEngine.Transform) ie.Current;
			t.renderer.material.mainTexture = Tex;
			global::UnityScript.Lang.UnityRuntimeServices.Update(ie, t);
			t.transform.position = Location;
			global::UnityScript.Lang.UnityRuntimeServices.Update(ie, t);
			StartCoroutine(HandleChild(t, Norm));
			global::UnityScript.Lang.UnityRuntimeServices.Update(ie, t);
		}
	}
}
