/*
 * Generates and recycles the voxel layers the player digs down through, and runs the boss, death,
 * camera and raid flows that surround that descent. DepthForCompletingLevel and DepthLevel turn a
 * vertical position into a level and that level's depth bounds; the other methods measure
 * progress, place the player, choose block types and shade blocks with them. BuildLayer adds or
 * recycles one horizontal layer at a time and passes each block to InitializeBlock, which reads
 * its type from a Voxel, registers the type through ResourceSetup and stores the voxel in
 * TargetDictionary. The static noise helpers share static scratch fields, so SimplexNoiseGenerator
 * must fill the table before noise is called. Progress, flags and raid data persist through Saver,
 * and setting LastLevel to -1 forces PlaysOfLevel to reload its cached count.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Boo.Lang.Runtime;
using UnityScript.Lang;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public partial class Game : MonoBehaviour
{
	/// <summary>
	/// Animates one debris piece in Unity's coroutine style: it gets a random size, spin and launch
	/// velocity pushed along Norm, plus a sideways push of twice its x distance from this object.
	/// Gravity takes 30 units per second from the vertical speed while the piece shrinks to zero
	/// over Life (0.5 to 2 s). The second loop idles until MaxLife so the parent is hidden no
	/// earlier than 2 s after the start, whatever Life was rolled. Integer Range calls exclude
	/// their upper bound, so the spin z lands in 8..13 before scaling.
	/// </summary>
	public IEnumerator HandleChild (Transform Child, Vector3 Norm)
	{ 
		float Size = UnityEngine.Random.Range (0.05f, 0.15f);
		Vector3 Rot = new Vector3 (UnityEngine.Random.Range (-20, 20), UnityEngine.Random.Range (-20, 20), UnityEngine.Random.Range (8, 14));
		Vector3 Speed = new Vector3 (UnityEngine.Random.Range (-10, 10), UnityEngine.Random.Range (5, 15), UnityEngine.Random.Range (5, 15)) * 0.2f + (Norm * 2);
		Speed = new Vector3 (Speed.x + (Child.position.x - transform.position.x) * 2, Speed.y, Speed.z);
		float MaxLife = 2; float Counter = 0;
		float Life = UnityEngine.Random.Range (0.5f, MaxLife);
		
		while (Counter < Life) {
			Counter += Time.deltaTime;
			Speed.y -=  Time.deltaTime * 30;
			
			Child.position = Child.position + Speed * Time.deltaTime;
			Child.Rotate (Rot * Time.deltaTime * 30);
			Child.localScale = Vector3.one * Mathf.Lerp (Size, 0, Counter / Life);
			yield return null;
		}
		
		while (Counter < MaxLife) {
			Counter += Time.deltaTime;
			yield return null;
		}
		
		Child.parent.gameObject.SetActive (false);
	}
	
	/// <summary>
	/// Each camera setter stores a mode code in CameraLookState (1 here; 0, 2 and 3 below) together
	/// with only the target fields that mode uses.
	/// </summary>
	public void CameraLookAngle (Vector3 Rot)
	{
		CameraLookState = 1;
		CameraTargetRotation = Rot;
	}
	
	public void CameraLookAt (Vector3 PointInSpace)
	{
		CameraLookState = 0;
		CameraTargetLook = PointInSpace;
	}
	
	public void CameraLookAt (Transform Target)
	{
		CameraLookState = 2;
		CameraTarget = Target;
	}
	
	/// <summary>
	/// Stores two targets and a blend ratio for mode 3, which is the only setter that fills
	/// CameraTarget2 and CameraTargetRatio.
	/// </summary>
	public void CameraLookAt (Transform Target, Transform Target2, float Ratio) 
	{
		CameraLookState = 3;
		CameraTarget = Target;
		CameraTarget2 = Target2;
		CameraTargetRatio = Ratio;
	}

	/// <summary>
	/// Begins the drop after a boss: LastLevel = -1 makes PlaysOfLevel reload its count, and
	/// stopping FadeBossStuff by name before starting it keeps a single fade running. The coroutine
	/// then waits 1.5 s and does not finish until BarrierFound turns true again after being cleared
	/// here.
	/// </summary>
	public IEnumerator DropIn ()
	{
		LastLevel = -1;
		StopCoroutine ("FadeBossStuff");
		StartCoroutine ("FadeBossStuff");
		
		BossQuitButton.SetActive (false);
		
		NextBossToFight ++;
		yield return new WaitForSeconds (1.5f);
		AtBoss = false;
		BarrierFound = false;
		while (!BarrierFound) {
			yield return null;
		}
	}
	
	/// <summary>
	/// After 2 s, fades the boss menu's CanvasGroup out over about one second, then swaps in the
	/// dig menu (and the powerups menu once a boost has been picked up). Alpha is put back to 1
	/// after the boss menu is hidden, so the menu is opaque the next time it is shown.
	/// </summary>
	public IEnumerator FadeBossStuff ()
	{
		yield return new WaitForSeconds (2);
		
		CanvasGroup Group = TapBossMenu.GetComponent (typeof(CanvasGroup)) as CanvasGroup;
		float Counter = 0;
		while (Counter < 1) {
			Group.alpha = Mathf.Lerp (1, 0, Counter);
			yield return null;
			Counter += Time.deltaTime * 1;
		}
		
		if (Saver.GetBoolean ("PickedUpBoost")) {
			TapPowerupsMenu.SetActive (true);
		}
		TapDigMenu.SetActive (true);
		TapBossMenu.SetActive (false);
		Group.alpha = 1;
	}
	
	/// <summary>
	/// Spins this transform at 150 degrees per second about z and never ends by itself; Died starts
	/// and stops it by name.
	/// </summary>
	public IEnumerator Spinna ()
	{
		while (true) {
			transform.Rotate (Vector3.forward * Time.deltaTime * 150);
			yield return null;
		}
	}
	
	/// <summary>
	/// Runs the defeat sequence. It counts one more play of this level, sets LastLevel to -1 so
	/// Cull sees the new count, spins the view during the red fade, then clears all saved and
	/// in-memory block state and destroys every block. The player is moved 30% of the way into the
	/// previous level, so the layers are rebuilt around the new spot.
	/// </summary>
	public IEnumerator Died ()
	{
		YouDied = true;
		
		// Play counts are saved per level under "PlaysOfLevel" plus the level number; Cull lowers
		// special-block chances as this count grows.
		Saver.Set ("PlaysOfLevel" + EffectiveLevel.ToString (), Saver.GetInt ("PlaysOfLevel" + EffectiveLevel.ToString ()) + 1);
		LastLevel = -1;
		Saver.Save ();
		
		if (Saver.GetBoolean ("PickedUpBoost")) {
			TapPowerupsMenu.SetActive (true);
		}
		TapDigMenu.SetActive (true);
		TapBossMenu.SetActive (false);
	
		StopCoroutine ("Spinna");
		StartCoroutine ("Spinna");
		yield return StartCoroutine (Menu.FadeColor (0.5f, Color.red, 0.6f));
		StopCoroutine ("Spinna");
		
		StartCoroutine (Menu.FadeColor (0, Color.red, 0.2f));
		
		DestroyedBlockList = new List<Vector3> ();
		TargetDictionary = new Dictionary<VoxPos, Voxel> ();
		Saver.Set ("DestroyedBlockList", string.Empty);
		Saver.Save ();
		
		foreach (Transform Child in TargetSet) { 
			// Reading .mesh gives each block its own mesh instance in Unity, which destroying the
			// GameObject leaves behind, so it is destroyed explicitly.
			Destroy ((Child.GetComponent (typeof(MeshFilter)) as MeshFilter).mesh);
			Destroy (Child.gameObject);
		}

		// Example: at level 3 the start is -DepthForCompletingLevel(1) and the end is
		// -DepthForCompletingLevel(2), and the new y lies 0.3 of the way from start to end.
		float PreviousLevelStart = -DepthForCompletingLevel (DepthLevel () - 2);
		float PreviousLevelEnd = -DepthForCompletingLevel (DepthLevel () - 1);
		transform.position = transform.position.WithY (PreviousLevelStart + (PreviousLevelEnd - PreviousLevelStart) * 0.3f);
		
	
		// A defeat message shows only when no upgrade is affordable and only once; depth tracking
		// is reset after either branch.
		if (CanAffordNextUpgrade ()) {
			Menu.Popup (Loc.L ("ToolUpgradeReady"));
			ShowPopulationNotification ();
		} else {
				if (!Saver.GetBoolean ("SeenDiedPopup")) {
					Saver.Set ("SeenDiedPopup", true);
					if (Settings.Language == "English") {
						Menu.Popup ("You were defeated! Collect some more rubies to upgrade your tool and take that boss down!");
					}
				}
		}

				// These resets match the new position so BuildLayer starts from fresh layers; the
				// int cast truncates toward zero, so y = -12.4 gives Deepest -12 and Highest -13.
				UsableDepth = transform.position.y - 2;
				EndSpot = transform.position.y;
				Deepest = (int)transform.position.y;
				Highest = Deepest - 1;
				AtBoss = false;
				PreviousLevel = DepthLevel ();
				YouDied = false;
	}

	/// <summary>
	/// Advances the tool, upgrade and condition indices like an odometer: condition rolls into
	/// upgrade, and upgrade rolls into tool. For example, with three condition buttons, condition 2
	/// at upgrade 1 becomes condition 0 at upgrade 2. On the last tool with everything at its
	/// maximum, only the condition index keeps climbing. Both the current and the next triple are
	/// written to fields for other code to read, and the result is whether saved Currency covers
	/// the cost of the next step.
	/// </summary>
	public bool CanAffordNextUpgrade ()
	{ 
		int CurrentHighestTool = ToolHighest ();
		int CurrentHighestUpgrade = ToolHighestUpgrade (CurrentHighestTool);
		int CurrentHighestCondition = ToolHighestCondition (CurrentHighestTool, CurrentHighestUpgrade);
		this.CurrentHighestTool = CurrentHighestTool; this.CurrentHighestUpgrade = CurrentHighestUpgrade; this.CurrentHighestCondition = CurrentHighestCondition;
		
		int NextTool = CurrentHighestTool;
		int NextUpgrade = CurrentHighestUpgrade;
		int NextCondition = CurrentHighestCondition;

		if (NextCondition >= ToolConditionButtons.Length - 1) {
			if (NextUpgrade >= ToolUpgradeButtons.Length - 1) {
				if (CurrentHighestTool == ToolNames.Length - 1) {
					NextCondition++;
				} else {
					NextCondition = 0;
					NextUpgrade = 0;
					NextTool++;
				}
			} else {
				NextCondition = 0;
				NextUpgrade++;
			}
		} else {
			NextCondition++;
		}
		
		this.NextTool = NextTool;
		this.NextUpgrade = NextUpgrade;
		this.NextCondition = NextCondition;
		
		return Saver.GetInt ("Currency") >= CalculateToolUpgradeCost (NextTool, NextUpgrade, NextCondition);
	}
	
	/// <summary>
	/// Grows the boss title panel by 0.06 and the name by 0.1 in scale per second without end
	/// (after 2 s they reach 1.12 and 1.2); the caller must stop it.
	/// </summary>
	public IEnumerator BossNameSequence ()
	{
		BossTitlePanel.localScale = Vector3.one;
		BossNameRect.localScale = Vector3.one;
		
		while (true) {
			BossTitlePanel.localScale += Vector3.one * Time.deltaTime * 0.06f;
			BossNameRect.localScale += Vector3.one * Time.deltaTime * 0.1f;
			yield return null;
		}
	}
	
	public IEnumerator BossNameSequenceGrow ()
	{
		BossTitlePanel.localScale = Vector3.one;
		BossNameRect.localScale = Vector3.one;
		
		while (true) {
			BossTitlePanel.localScale += Vector3.one * Time.deltaTime * 0.06f;
			BossNameRect.localScale += Vector3.one * Time.deltaTime * 0.1f;
			yield return null;
		}
	}
	
	/// <summary>
	/// Places the player 0.1 below the current level's completion depth, the same placement
	/// BossSkip uses, and clears the saved destroyed blocks because the layers around the new spot
	/// are new. It also switches to TargetTool, and yield break makes the whole body run at once
	/// inside StartCoroutine.
	/// </summary>
	public IEnumerator BossSequencePlacement ()
	{
		// UsableDepth sits 2 below the position, so -UsableDepth passes this level's depth by 2.1
		// and DepthLevel reports the next level.
		transform.position = transform.position.WithY (-DepthForCompletingLevel (DepthLevel ()) - 0.1f);
		UsableDepth = transform.position.y - 2;
		DestroyedBlockList = new List<Vector3> ();
		Saver.Set ("DestroyedBlockList", string.Empty);
		Saver.Save ();
		
		EndSpot = transform.position.y;
		
		CurrentTool = TargetTool;
		yield break;
	}

	public void BossSkip ()
	{ 
		float BossDepth = -DepthForCompletingLevel (DepthLevel ()) - 0.1f;
		transform.position = transform.position.WithY (BossDepth);
		UsableDepth = transform.position.y - 2;
		DestroyedBlockList = new List<Vector3> (); Saver.Set ("DestroyedBlockList", string.Empty); Saver.Save ();
		EndSpot = transform.position.y;
	}

	public void BossQuit ()
	{ 
		if (Settings.Language == "English") {
			Menu.Popup ("Are you sure you want to give up on this boss?", BossQuitConfirm, 1);
		} else {
			Menu.Popup (Loc.L ("Quit") + "?", BossQuitConfirm, 0.5f);
		}
	}

	/// <summary>
	/// Only a confirmed answer resets BossCount; declining leaves the fight as it was.
	/// </summary>
	public void BossQuitConfirm (bool Which)
	{ 
		if (Which) {
			BossCount = 0;
		}
	}

	/// <summary>
	/// Saves the three camera sway values, raises speed and look, then adds a growing step to sway
	/// and look on each frame for 3.5 s. All three saved values are put back at the end.
	/// </summary>
	public IEnumerator ShakeCam ()
	{ 
		float PS = CameraSwaySpeed;
		float PF = CameraSwayFactor;
		float PL = CameraLookFactor;
		
		CameraSwaySpeed = 40; CameraLookFactor = 30;
		float Counter = 0;
		
		while (Counter < 3.5f) {
			CameraSwayFactor += Counter * 0.014f;
			CameraLookFactor += Counter * 10;
			Counter += Time.deltaTime;
			yield return null;
		}
		CameraSwaySpeed = PS; CameraSwayFactor = PF; CameraLookFactor = PL;
	}

	/// <summary>
	/// Drops a block after a random delay of up to 0.3 s. The drop per frame starts at 0.3 to 0.7
	/// and grows by 0.2 per second, for at most 5 s. The null checks stop the loop if the object is
	/// destroyed meanwhile; otherwise it is hidden and returned to its starting point.
	/// </summary>
	public IEnumerator DropBlock (Transform Obj)
	{ 
		float Counter = 0;
		float Accel = UnityEngine.Random.Range (0.3f, 0.7f);
		Vector3 OG = Obj.transform.position;
		
		yield return new WaitForSeconds (UnityEngine.Random.Range (0, 0.3f));
		while (Counter < 5 && Obj != null) {
			Accel += Time.deltaTime * 0.2f;
			Counter += Time.deltaTime;
			
			Obj.position = Obj.position.WithY (Obj.position.y - Accel);
			
			yield return null;
		}
		
		if (Obj != null) {
			Obj.gameObject.SetActive (false);
			Obj.position = OG;
		}
	}

	/// <summary>
	/// Returns the positive depth at which a level ends, built by summing per-level steps: each
	/// level i adds fogEndDistance*(i-1) plus 11.3*Factor^0.8, where level 2 uses Factor 1.5.
	/// Example: level 1 gives -6+11.3 = 5.3, stored as 5; level 2 adds fog + 15.63, so with fog 20
	/// it gives 40. Results are truncated and cached, and a cached 0 counts as not yet computed.
	/// Levels at or below 0 return -6.
	/// </summary>
	public int DepthForCompletingLevel (int Level)
	{ 
		if (Level <= 0) {
			return -6;
		} else {
			if (Equals(CachedDepths, null)) {
				CachedDepths = new int[999];
			}
			
			if (CachedDepths[Level] == 0) {
				float Dist = -6;
				for (int i = 1; (i <= Level); i++) {
					float Factor = i;
					if (i == 2) {
						Factor = i * 0.75f;
					}
					Dist += RenderSettings.fogEndDistance * (i - 1) + Mathf.Pow (Factor, 0.8F) * 11.3F;
				}
				CachedDepths[Level] = (int)Dist;
			}
			return CachedDepths[Level];
		}
	}
	
	/// <summary>
	/// Returns how far UsableDepth has moved from the previous level's end toward this level's end.
	/// Example: at level 1, LevelMin = 6 and LevelMax = -5, so UsableDepth -3 gives -9/-11 ≈ 0.82.
	/// From 0.9 onward the boss warning popup shows once, and its flag is saved.
	/// </summary>
	public float DepthProgress ()
	{ 
		float LevelMin = -DepthForCompletingLevel (DepthLevel () - 1);
		float LevelMax = -DepthForCompletingLevel (DepthLevel ());
		float Ratio = (UsableDepth - LevelMin) / (LevelMax - LevelMin);
		if (Ratio >= 0.9f) {
			if (!Saver.GetBoolean ("SeenBossWarning")) {
				Saver.Set ("SeenBossWarning", true);
				Saver.Save ();
				Menu.Popup (Loc.L ("tut17"), 1.5f);
			}
		}
		
		return (UsableDepth - LevelMin) / (LevelMax - LevelMin);
	}
	
	/// <summary>
	/// Returns the first level whose completion depth is deeper than -UsableDepth; for example,
	/// UsableDepth -3 is shallower than level 1's depth of 5, so the result is 1. The overload
	/// below does the same for any depth.
	/// </summary>
	public int DepthLevel ()
	{ 
		float Dist = 0;
		for (int i = 1; i < 9999; i++) {
			if (DepthForCompletingLevel (i) > -UsableDepth) {
				return i;
			}
		}
		return 0;
	}
	
	public int DepthLevel (float Dept)
	{ 
		float Dist = 0;
		for (int i = 1; i < 9999; i++) {
			if (DepthForCompletingLevel (i) > -Dept) {
				return i;
			}
		}
		return 0;
	}

	/// <summary>
	/// Picks a block's type from its position. -1 means empty. Other negative codes are special
	/// blocks that depend on save flags and tuned chances: -3 is the ruby case, and -2, -4, -6 and
	/// -8 are tied to the gold, artifact, oil and boost flags and chances. Zero and above are
	/// ordinary types that get richer with depth.
	/// </summary>
	public static int DepthToType (GameObject Obj)
	{ 
		int PosX = (int)Obj.transform.position.x;
		int PosY = (int)Obj.transform.position.y;
		int PosZ = (int)Obj.transform.position.z;
		
		Vector3 size = Vector3.one * 40;
		float randomize = 0.5f;
		int MaterialIndex = -1;
		
		float mod = 0.5f;
		float mAdd = 1;
		// With these constants mod ends at 0.5*1 - 0.2 = 0.3, the cut-off for the cave noise
		// below.
		float mod2 = -0.2f;
		
		if (MaterialIndex == -1)
		{
			int Type = 4;
			mod = 0.5f;
			
			mod = Mathf.Clamp(mod, 0.5f, 1);
			if (mod != 1) {
				mod = mod * mAdd + mod2;
			}
		}
		
		if (MaterialIndex == -1) {
			float Stretch = 0.29f;
			// Where the clamped noise is at or below 0.3, a second noise roll picks an index 1 to
			// 4; otherwise the index is 0, which marks empty space deeper than y -4.
			float modd = Stretch + noise((PosX + size.x / 2) * 0.11f, (PosY) * 0.12f + randomize, (PosZ) * 0.13f + randomize) * 1.75f;
			
			modd = Mathf.Clamp(modd, 0, 1);
				
			if (modd <= mod) {
				float mod3 = Stretch + noise((PosX + size.x / 2) * 0.09f + randomize, (PosY) * 0.08f, (PosZ) * 0.07f + randomize) * 3;
				MaterialIndex = (int)Mathf.Ceil(Mathf.Clamp(mod3, 0.01f, 1) * 4);
				
			} else {
				MaterialIndex = 0;
			}
		}
		
		// The original top layer is never emptied and never gets special blocks.
		if (Obj.transform.position.y == TheGame.OriginalDeepest) {
			//ore this shallow is not pretty
		} else if (MaterialIndex == 0 && PosY < -4) {
			return -1;
		}
		
		float Rv = UnityEngine.Random.value;
		float Pv = Mathf.PerlinNoise (Obj.transform.position.x * 0.2f + Obj.transform.position.y * 0.2f, Obj.transform.position.z * 0.2f + Obj.transform.position.y * 0.2f);

		int CurrentLevel = TheGame.DepthLevel (PosY);
		float MinDepth = TheGame.DepthForCompletingLevel (CurrentLevel - 1);
		float MaxDepth = TheGame.DepthForCompletingLevel (CurrentLevel);

		if (WithinRequiredArea(Obj.transform.position)) {
			if (Obj.transform.position.y != TheGame.OriginalDeepest) {
				// Inside the required area, blocks closer below the player than the barrier's
				// minimum distance are left empty.
				if (PosY > Mathf.Floor (TheGame.transform.position.y) - MinimumDistanceFromBarrier) {
					return -1;
				}
				
				// The layer at y -2 is plain ground, apart from one ruby at (1, -2, 0) until
				// PickedUpRuby is set.
				if (PosY == -2) {
					if (PosX == 1 && PosZ == 0 && !Saver.GetBoolean ("PickedUpRuby")) {
						return -3;
					}
					return 0;
				}
				
				// Fixed tutorial pickups sit at set rows below level 1's end. When the boost row's
				// condition holds, the gold and artifact rows are not checked for that block.
				if (CurrentLevel == 2 && PosY == -Mathf.Round (MinDepth) - 24 && !Saver.GetBoolean("PickedUpBoost")) {
					if (PosX == 1 && PosZ == 0) {
						return -8;
					}
				}
				
				else if (CurrentLevel == 2 && PosY == -Mathf.Round (MinDepth) - 26 && !Saver.GetBoolean ("PickedUpFirstGold")) {
					if (PosX == 0 && PosZ == 1) {
						return -2;
					}
					return 0;
				}
				
				else if (CurrentLevel == 3 && PosY == -Mathf.Round (MinDepth) - 14 && !Saver.GetBoolean ("PickedUpArtifact") && PosX == 0 && PosZ == 1) {
					return -4;
				}
				
				
				float Chance;
				
				//Less rubies when the tool is better
				if (ToolCurve == 0) {
					Chance = 0.1f;
				} else {
					// Example: ToolCurve 1 with a reduce power of 2 gives 0.1*0.5² = 0.025 before
					// the halving below, unless the tuned minimum is larger.
					Chance = 0.1f * Mathf.Clamp (Mathf.Pow (ToolCurve * 0.25f + 0.25f, Menus.Tune ("TuneRubyReducePower")), Menus.Tune ("TuneRubyReduceMinimum"), 1);
				}
				
				Chance *= 0.5f;
				
				// Rolls are made in order: gold below y -31, then ruby, then oil from level 3 on,
				// otherwise artifact. An oil roll that passes above level 3 ends the special
				// checks for that block.
				if (PosY < -31 && UnityEngine.Random.value < Menus.Tune ("TuneGoldChance")) {
					return -2;
				}
				if (UnityEngine.Random.value < Chance) {
					return -3;
				}
				if (UnityEngine.Random.value < Menus.Tune ("TuneOilChance") && Cull ()) {
					if (CurrentLevel >= 3) {
						return -6;
					}
				} else if (UnityEngine.Random.value < Menus.Tune ("TuneArtifactChance") && Cull () && CurrentLevel >= 3) {
					return -4;
				}
			}
		} 
		
		// The one-block ring around the required area can also hold boosts from level 3 on.
		if (WithinRequiredAreaPlusOne(Obj.transform.position)) {
			if (Obj.transform.position.y != TheGame.OriginalDeepest && UnityEngine.Random.value < Menus.Tune ("TuneBoostChance") && Cull () && CurrentLevel >= 3) {
				return -8;
			}
		}
		
		PlaysOfLevel ();

		// Ordinary type: level - 1 plus the rounded value of Pv times (0.45 + 0.55 * progress
		// through the level). Example: level 3 at halfway with Pv 0.8 gives 2 + round(0.725*0.8) =
		// 3.
		int Dat = (int)(TheGame.DepthLevel (PosY) - 1 + Mathf.Round (((Mathf.Abs (PosY) - MinDepth) / (MaxDepth - MinDepth) * 1f * 0.55f + 0.45f) * Pv));
			
		// Low Perlin values give a throwback type from 0 to Dat, chosen once and kept in a static
		// field. Blocks that follow share it until one with Pv of 0.3 or more resets the field to
		// -99.
		if (Pv < 0.3f) {
			if (CurrentThrowback == -99) {
				CurrentThrowback = UnityEngine.Random.Range (0, Dat + 1);
			}
			return CurrentThrowback;
		}
			
		CurrentThrowback = -99;
			
		return Mathf.Clamp (Dat, 0, NumberOfTypes - 1);
	}

	/// <summary>
	/// Gives a chance of 1 - plays * scalar, held at or above the tuned minimum; for example,
	/// scalar 0.1 and 3 plays give 0.7.
	/// </summary>
	public static bool Cull ()
	{ 
		float Chance = 1 - (PlaysOfLevel () * Menus.Tune ("TuneCullScalar"));
		Chance = Mathf.Clamp (Chance, Menus.Tune ("TuneCullMinimum"), 9999);
		return UnityEngine.Random.value < Chance;
	}

	/// <summary>
	/// Reads the saved play count only when EffectiveLevel differs from LastLevel; setting
	/// LastLevel to -1 forces a reload.
	/// </summary>
	public static int PlaysOfLevel ()
	{ 
		if (LastLevel != EffectiveLevel) {
			PlaysOfLevelCached = Saver.GetInt ("PlaysOfLevel" + EffectiveLevel.ToString ());
			LastLevel = EffectiveLevel;
		}
		return PlaysOfLevelCached;
	}

	/// <summary>
	/// Inclusive bounds on x and z; y is not tested. The PlusOne version widens each side by one.
	/// </summary>
	public static bool WithinRequiredArea (Vector3 Pos)
	{ 
		return !(Pos.x < ReqXStart || Pos.x > ReqXEnd || Pos.z < ReqZStart || Pos.z > ReqZEnd);
	}
	
	public static bool WithinRequiredAreaPlusOne (Vector3 Pos)
	{ 
		return !(Pos.x < ReqXStart - 1 || Pos.x > ReqXEnd + 1 || Pos.z < ReqZStart - 1 || Pos.z > ReqZEnd + 1);
	}

	/// <summary>
	/// Adds one layer when the player gets within fogEndDistance + 2 of the deepest layer. Blocks
	/// of the top layer whose bottom is at or above the player are moved to the new depth and
	/// reused; if none move, a new block grid is made. Their old TargetDictionary key is removed
	/// before the move, because InitializeBlock stores them under their new position.
	/// </summary>
	public void BuildLayer ()
	{ 
		if (transform.position.y - RenderSettings.fogEndDistance - 2 < Deepest) {
			Deepest--;
			
			//iterate the layer, destroying and seeing if stuff should drop
			bool Repositioned = false;
			foreach (Transform Child in TargetSet) {
				if (Child.position.y == Highest) {
					if (Child.position.WithY (Child.position.y - (BlockSize / 2)).y >= transform.position.y) {
						Repositioned = true;
						TargetDictionary.Remove (new VoxPos (Child.position));
						Child.position = Child.position.WithY (Deepest);
						InitializeBlock (Child.gameObject);
					}
				}
			}
			
			if (Repositioned) {
				Highest--;
			} else {
				// Fresh blocks are made only when nothing could be reused, so the pool grows only
				// while the player has not passed the top layer.
				for (int i = BuildXStart; i <= BuildXEnd; i++) {
					for (int k = BuildZStart; k <= BuildZEnd; k++) {
						GameObject Obj = (GameObject)Instantiate (Block);
						Obj.transform.SetParent (TargetSet);
						Obj.transform.localScale = Vector3.one * BlockSize;
						Obj.transform.position = new Vector3 (i, Deepest, k); 
						
						InitializeBlock (Obj);
					}
				}
			}
			// Lighting is updated on the layer just above the new one, across the full build
			// range.
			for (int i = BuildXStart; i <= BuildXEnd; i++) {
				for (int k = BuildZStart; k <= BuildZEnd; k++) {
					Blocks.SetLighting (new Vector3 (i, Deepest + 1, k));
				}
			}
			FirstPass = false;
		}
	}

	/// <summary>
	/// Any position saved in DestroyedBlockList, found by a linear scan, is forced to -1 and
	/// hidden, so dug blocks stay gone after recycling or a reload. Other blocks are shown with
	/// collision on, their type entry is made sure to exist, and the voxel is stored by position,
	/// replacing any old entry.
	/// </summary>
	public void InitializeBlock (GameObject Obj)
	{ 
		Voxel VoxD = new Voxel (Obj);
		for (int i = 0; i < DestroyedBlockList.Count; i++) {
			if (Obj.transform.position == DestroyedBlockList [i]) {
				VoxD.TypeIndex = -1;
				break;
			}
		}
		
		if (VoxD.TypeIndex == -1) {
			Obj.SetActive (false);
			
		} else {
			
			Obj.SetActive (true);
			Obj.collider.enabled = true;
			
			ResourceSetup (VoxD.TypeIndex);
			if (VoxD.TypeIndex >= 0) {
				ResourceInitialized (VoxD.TypeIndex);
			}
			
			Obj.renderer.material = TypeDictionary [VoxD.TypeIndex].Mats [8];
			TargetDictionary [new VoxPos (Obj.transform.position)] = VoxD;
		}
	}

	/// <summary>
	/// ContainsKey is false only on the first call for an index, and the entry is added before
	/// ResourceApplyName runs, so that method's own ResourceSetup call returns at once.
	/// </summary>
	public void ResourceSetup (int TypeIndex)
	{ 
		if (!TypeDictionary.ContainsKey(TypeIndex)) {
			TypeDictionary[TypeIndex] = new Type(TypeIndex);
			ResourceApplyName(TypeIndex);
		}
	}
	
	/// <summary>
	/// Fills a type's player name, resource name and discovery date from the saved "Res" entry. It
	/// does this only when the name is still empty and the entry splits on ";" into exactly three
	/// parts. DateTime.Parse throws if the third part is not a date.
	/// </summary>
	public void ResourceApplyName (int TypeIndex)
	{ 
		ResourceSetup (TypeIndex);
		if (TypeDictionary [TypeIndex].PlayerName == string.Empty && Saver.Get ("Res" + TypeIndex.ToString ()) != string.Empty) {
			string[] Strings = Regex.Split (Saver.Get ("Res" + TypeIndex.ToString ()), ";");
			if (Strings.Length == 3) {
				TypeDictionary [TypeIndex].PlayerName = Strings [0];
				TypeDictionary [TypeIndex].ResourceName = Loc.L ("StoneSuffix", Strings[1]);
				TypeDictionary [TypeIndex].DiscoveryDate = DateTime.Parse (Strings [2]);
			}
		}
	}

	// A random share (0-1) for the coloring of one block.
	public float RandomShare ()
	{
		return UnityEngine.Random.value;
	}

	/// <summary>
	/// Shades one block. A float index starts from the type and is shifted by three noise patterns,
	/// minus up to 2 toward the bottom of the level. Coloring types 0 to 3 each turn it into a
	/// color, and any other type gives blue. Special types and depths then get their own materials.
	/// Ordinary types with a TailLength loop a color pulse that never ends.
	/// </summary>
	public IEnumerator SetColors (GameObject Block)
	{ 
		Voxel Vox = Blocks.GetVoxelAt (Block.transform.position);
		float MaterialIndex;
		
		MaterialIndex = Vox.TypeIndex;
		float Range = 80;
		
		int C = TypeDictionary [Vox.TypeIndex].ColoringType;
		
		//random/chaotic
		MaterialIndex += ((noise(Vox.X * 0.1f, Vox.Y * 1f, Vox.Z * 0.1f) * 2) -1) * Menus.Tune ("TuneRandomLevel");
		
		//side to side pattern kinda
		float SideToSide = (noise(Vox.X * 0.05f + Vox.Z * 0.1f, Vox.Y * 1f, Vox.Z * 0.1f) * 2 -1);
		MaterialIndex += SideToSide * Menus.Tune ("TuneSideLevel");
		
		//random specs, like nuggets and whatnot
		float Specks = (noise(Vox.X * 0.5f, Vox.Y * 1f, Vox.Z * 0.5f)) * 3;
		// Specks count only where three times the noise exceeds 1, so most blocks get no speck
		// shift.
		if (Specks > 1) {
			MaterialIndex += Specks;
		}
		
		float MinDepth = DepthForCompletingLevel (DepthLevel (Vox.Y) - 1);
		float MaxDepth = DepthForCompletingLevel (DepthLevel (Vox.Y));
		//0-1, where 1 is almost at the very bottom of the level, gives lighter colors near the bottom
		float LowLevelness = (Mathf.Abs (Vox.Y) - MinDepth) / (MaxDepth - MinDepth);
		
		MaterialIndex -= LowLevelness * 2;
		
		Color NewColor;
		float Tw = 0;
		
		if (C == 0) {
			float MoreHue = TypeDictionary [Vox.TypeIndex].Hue + Mathf.Clamp (SideToSide * Menus.Tune ("TuneHueLevel"), -0.33f, 0.33f) + MaterialIndex * 0.01f;
			float Hue = TypeDictionary [Vox.TypeIndex].Hue;
			float Sat = Mathf.Clamp(TypeDictionary [Vox.TypeIndex].Sat + (SideToSide * Menus.Tune ("TuneSatLevel") - 0.1f + Menus.Tune ("TuneMoreSat")), 0.16f, 1f);
			// The top of Val is 0.55 for type -3, 0.35 for -8 and 0.4 otherwise; type -4 keeps at
			// least 0.25. Empty (-1) is overridden below with a fixed dark color.
			float Val = Mathf.Clamp(Menus.Tune ("TuneFinalVal") + TypeDictionary [Vox.TypeIndex].Val * Menus.Tune ("TuneValScalar") + (MaterialIndex - 1) * Menus.Tune ("TuneMaterialVal"), Vox.TypeIndex == -4 ? 0.25f : 0f, Vox.TypeIndex == -3 ? 0.55f : Vox.TypeIndex == -8 ? 0.35f : 0.4f);
			if (Vox.TypeIndex == -1) {
				MoreHue = 0.6f;
				Sat = 0.1f;
				Val = 0.1f;
			}
			
			// The modulo keeps hue below 1, since MoreHue can exceed it after the added shifts.
			NewColor = Utils.HSVToRGB (MoreHue % 1, Sat, Val);
		} else if (C == 1) {
			float Sat = Menus.Tune ("TuneColorSatBias") * 1.5f * (1 - TypeDictionary [Vox.TypeIndex].Variety) + 0.3f * (TypeDictionary [Vox.TypeIndex].Variety) - (1 - MaterialIndex) * Menus.Tune ("TuneMaterialInfluence") * 0.2f;
			float Val = Menus.Tune ("TuneColorValBias") * 0.3f - (1 - MaterialIndex) * Menus.Tune ("TuneMaterialInfluence") * 0.05f + TypeDictionary [Vox.TypeIndex].Variety * 0.1f;
			NewColor = new Color (TypeDictionary [Vox.TypeIndex].SubColors [1].b + SideToSide * 0.05f, TypeDictionary [Vox.TypeIndex].SubColors [1].g, TypeDictionary [Vox.TypeIndex].SubColors [1].r);
			NewColor = new Color (NewColor.b, NewColor.g, NewColor.r);
			NewColor = Utils.SatVal (NewColor, Sat, Val);
		} else if (C == 2) {
			Tw = +RandomShare() * Menus.Tune("TuneLowLevelAdjust") + MaterialIndex * Menus.Tune("TuneMaterialInfluence");
			Color Major = Utils.SatVal (TypeDictionary [Vox.TypeIndex].SubColors [0], 0.5f, 0.2f);
			NewColor = Utils.DimTowards (Utils.SatVal (TypeDictionary [Vox.TypeIndex].SubColors [0], 0.9f - TypeDictionary [Vox.TypeIndex].Variety * 0.05f - 0.02f, 0.35f + TypeDictionary [Vox.TypeIndex].Variety * 0.1f), Utils.SatVal (TypeDictionary [Vox.TypeIndex].SubColors [0], 0.7f + TypeDictionary [Vox.TypeIndex].Variety * 0.1f - 0.02f, 0.8f + TypeDictionary [Vox.TypeIndex].Variety * 0.05f), Tw + Menus.Tune ("TuneSwBias"));
			float Variance = 1 - Mathf.Pow (Mathf.Abs (Tw * 2 - 1), 3) - 0.75f;
			Variance *= (Menus.Tune ("TuneColorVariance") + 0.5f) * 0.75f + 0.25f;
			NewColor = new Color (NewColor.r + Variance * TypeDictionary [Vox.TypeIndex].Variety, NewColor.g + Variance * TypeDictionary [Vox.TypeIndex].Variety * 0.2f, NewColor.b - Variance * TypeDictionary [Vox.TypeIndex].Variety * 0.2f);
			NewColor = Utils.DimTowards (new Color (NewColor.b, NewColor.g, NewColor.r), Utils.SatVal (new Color (NewColor.b, NewColor.g, NewColor.r), 0.5f, 0.2f), MaterialIndex * 1);
		} else if (C == 3) {
			// Center is not used below; the three noise values set saturation, a hue shift and the
			// blend between the two colors.
			float Center = (Mathf.Sin (Time.time) + 1) / 2;
			float Main = noise (Vox.X * 0.05f + Vox.Y * 0.2f, Vox.Y, Vox.Z * 0.05f + Vox.Y * 0.2f);
			float Root = noise (Vox.X * 0.05f + Vox.Y * 0.2f, Vox.Y, Vox.Z * 0.05f + Vox.Y * 0.2f);
			float Ex = noise ((Vox.X * 0.05f + Vox.Y * 0.2f) * (0.7f + Main * 0.5f), Vox.Y * (0.7f + Main * 0.5f), (Vox.Z * 0.05f + Vox.Y * 0.2f) * (0.7f + Main * 0.5f));
			NewColor = Utils.DimTowards (Utils.HueShift (Utils.SatVal (TypeDictionary [Vox.TypeIndex].SubColors [0], (1 - Root * Menus.Tune ("TuneCompactingArea")), 0.2f), (Main - 0.5f) * Menus.Tune ("TuneCompactingHue")), Utils.SatVal (Utils.HueShift (TypeDictionary [Vox.TypeIndex].SubColors [0], (Main - 0.5f) * Menus.Tune ("TuneCompactingHue")), (Ex) * 0.4f + 0.6f, 0f), Ex);
		} else {
			NewColor = Color.blue;
		}
		
		Block.renderer.material = TypeDictionary [Vox.TypeIndex].Mats [8];
		Block.renderer.material.color = NewColor;
		
		float NoiseMod = 999999;
		
		if (Vox.TypeIndex == 1) {
			NoiseMod = noise (Vox.X * 0.1f, Vox.Y * 0.1f, Vox.Z * 0.1f) * 4;
		} else if (Vox.TypeIndex == 2) {
			NoiseMod = noise (Vox.X * 0.1f + 12, Vox.Y * 0.2f - 55, Vox.Z * 0.1f) * 4;
		} else if (Vox.TypeIndex == 3) {
			NoiseMod = noise (Vox.X * 0.1f + 12, Vox.Y * 0.2f - 53, Vox.Z * 0.1f) * 4;
		}
		
		if (Block.collider.enabled) {
			if (Vox.TypeIndex == -4 && Vox.Y < 16) {
				Block.renderer.material = TypeDictionary [Vox.TypeIndex].Mats [26];
			} else if (Vox.TypeIndex == -4 && Vox.Y >= 16 && Vox.Y < 17) {
				Block.renderer.material = TypeDictionary [Vox.TypeIndex].Mats [22];
			} else if (Vox.TypeIndex == -4 && Vox.Y >= 17) {
				Block.renderer.material = TypeDictionary [Vox.TypeIndex].Mats [23];
			} else if (Vox.TypeIndex == -8) {
				Block.renderer.material = TypeDictionary [Vox.TypeIndex].Mats [24];
			} else if (Vox.TypeIndex == -6 && Vox.Y >= -17) {
				Block.renderer.material = TypeDictionary [Vox.TypeIndex].Mats [25];
			} else if (Vox.ColoringType == 1 && RandomShare() < 0.7f && Mathf.Abs (Vox.Y) > DepthForCompletingLevel (DepthLevel (Vox.Y) - 1) + NoiseMod + Menus.Tune ("TuneColor1Reduction")) {
			} else if (Vox.ColoringType == 1 && Vox.IsIsolated && RandomShare() < 0.7f) {
				//iso crystal
				Block.renderer.material = TypeDictionary [Vox.TypeIndex].Mats [11];
			} else {
				if (Vox.TypeIndex == fire) {
					Block.renderer.material = TypeDictionary [fire].Mats [13];
					Block.renderer.material.color = NewColor;
				} else {
					Block.renderer.material = TypeDictionary [Vox.TypeIndex].Mats [8];
					Block.renderer.material.color = NewColor;
					if (TypeDictionary [Vox.TypeIndex].TailLength > 0) {
						// The start delay varies with Y so nearby blocks pulse out of step; C# %
						// keeps the sign of Y. Example with TailLength 2: Y -20 gives 0.7 s and Y
						// -30 gives 0.2 s.
						yield return new WaitForSeconds ((Vox.Y * 0.05f) % (TypeDictionary [Vox.TypeIndex].TailLength * 0.5f) + 0.7f);
						// Type -2 uses factor 1, so its target color only raises channels below
						// 0.2 up to 0.2. Other types are scaled by 1 - 0.7 * the lighting tune; a
						// tune of 0.5 gives 0.65.
						float ColorMod2 = Vox.TypeIndex == -2 ? 1 : 1 - Menus.Tune ("TuneLightingLevel") * 0.7f;
						while (true) {
							Color Orig = Block.renderer.material.color;
							Color Bright = new Color (Mathf.Clamp (Orig.r * ColorMod2, 0.2f, 1), Mathf.Clamp (Orig.g * ColorMod2, 0.2f, 1), Mathf.Clamp (Orig.b * ColorMod2, 0.2f, 1));
							float Counter = 0;
							// Each cycle moves to the target color within about 0.33 s, holds it
							// until 0.85 s, then returns to the original over TailLength. It then
							// waits 5 frames, resets the color and waits TailCooldown.
							while (Counter < TypeDictionary [Vox.TypeIndex].TailLength + 0.85f) {
								Counter += Time.deltaTime;
								if (Counter <= 0.85f) {
									Block.renderer.material.color = Color.Lerp (Orig, Bright, Utils.Crop (Counter * 3, 0, 1));
								} else {
									Block.renderer.material.color = Color.Lerp (Bright, Orig, (Counter - 0.85f) / TypeDictionary [Vox.TypeIndex].TailLength);
								}
								yield return null;
							}
							for (int Frame = 0; Frame < 5; Frame++) {
								yield return null;
							}
							Block.renderer.material.color = Orig;
							yield return new WaitForSeconds (TypeDictionary [Vox.TypeIndex].TailCooldown);
						}
					}
				}
			}
		}
		
		yield return null;
	}
	
	/// <summary>
	/// Fills T with eight values from a System.Random seeded with a constant, so noise gives the
	/// same terrain every run; it must run before noise.
	/// </summary>
	public static void SimplexNoiseGenerator ()
	{
		A = new int[3];
		
		System.Random ss = new System.Random (24145);
		T = new int[8];
		for (int Index = 0; Index < 8; Index++) {
			T[Index] = ss.Next ();
		}
	}
	
	/// <summary>
	/// Skews the point by a third of its coordinate sum to find its cell, then unskews by a sixth
	/// to get offsets u, v and w. A2 and B2 choose the order of steps along the axes; for u ≥ v ≥
	/// w, A2 = 0 and B2 = 2, so steps go x, then y, then z. The result sums four corners. All of
	/// this uses static scratch fields, so calls must not interleave.
	/// </summary>
	public static float noise (float x, float y, float z)
	{
		s = (x + y + z) * onethird;
		i = fastfloor (x + s);
		j = fastfloor (y + s);
		k = fastfloor (z + s);
		s = (i + j + k) * onesixth;
		u = x - i + s;
		v = y - j + s;
		w = z - k + s;
		A[0] = 0;
		A[1] = 0;
		A[2] = 0;
		
		int A2 = (u < w) ? v < w ? 2 : 1 : u < v ? 1 : 0;
		int B2 = u >= w ? v >= w ? 2 : 1 : u >= v ? 1 : 0;
		
		// Each kay call evaluates at the current A and then steps one axis, so the four calls
		// cover the origin corner, one step, two steps and all three steps.
		return kay (A2) + kay (3 - A2 - B2) + kay (B2) + kay (0);
	}
	
	/// <summary>
	/// Adds one corner's part. t is 0.6 minus the squared distance and gives 0 beyond that radius.
	/// Bits of the hashed corner pick which offsets are combined and with which signs, and the
	/// result is weighted by 8*t^4.
	/// </summary>
	public static float kay (int a)
	{
		s = (A[0] + A[1] + A[2]) * onesixth;
		float x = u - A[0] + s;
		float y = v - A[1] + s;
		float z = w - A[2] + s;
		float t = 0.6f - x * x - y * y - z * z;
		int h = shuffle (i + A[0], j + A[1], k + A[2]);
		A[a] = A[a] + 1;
		
		if (t < 0) {
			return 0;
		} else {
			int b5 = h >> 5 & 1;
			int b4 = h >> 4 & 1;
			int b3 = h >> 3 & 1;
			int b2 = h >> 2 & 1;
			int B = h & 3;
			float p = B == 1 ? x : B == 2 ? y : z;
			float q = B == 1 ? y : B == 2 ? z : x;
			float r = B == 1 ? z : B == 2 ? x : y;
			p = b5 != b3 ? p : -p;
			q = b5 != b4 ? q : -q;
			r = b5 == (b4 ^ b3) ? r : -r;
			t *= t;
			return 8 * t * t * (p + (B != 0 ? b2 != 0 ? r : q : q + r));
		}
	}
	
	/// <summary>
	/// Hashes a corner by mixing bit positions 0 to 7 of i, j and k through T, rotating which
	/// coordinate leads.
	/// </summary>
	public static int shuffle (int i, int j, int k)
	{
		return b(i, j, k, 0) + b(j, k, i, 1) + b(k, i, j, 2) + b(i, j, k, 3) + b(j, k, i, 4) + b(k, i, j, 5) + b(i, j, k, 6) + b(j, k, i, 7);
	}
	
	/// <summary>
	/// Builds a 3-bit T index from bit B of each coordinate; for example, i = 5, j = 3, k = 0 at B
	/// = 0 give bits 1, 1, 0, which is index 6.
	/// </summary>
	public static int b (int i, int j, int k, int B)
	{
		return T[b(i, B) << 2 | b(j, B) << 1 | b(k, B)];
	}
	
	public static int b (int N, int B)
	{
		return N >> B & 1;
	}
	
	public static int fastfloor (float n)
	{
		return (int)(n <= 0 ? Mathf.Round (n) - 1 : Mathf.Round (n));
	}

	/// <summary>
	/// Every 0.5 s, refreshes each tab's notification badge and rebuilds the breadcrumb trail for
	/// the active pane. A visible badge on the active pane's button clears the trail first. The
	/// demolish pane also reapplies its type selection on each pass.
	/// </summary>
	public IEnumerator FlashNotifications ()
	{ 
		while (true) {
			yield return new WaitForSeconds (0.5f);
			SetNotification(ActivePaneButton, ActivePane == "home", false, "home");
			SetNotification(SearchButton, false, FlashSearchNotification, "search");
			if (!ActivePaneAchievement) {
				SetNotification(AchievementButton, true, FlashAchievementsNotification, "achievements");
			}
			SetNotification(CollectionButton, false, FlashCollectionNotification, "collection");
			SetNotification(TradeButton, false, FlashTradeNotification, "trade");
			SetNotification(ExportButton, false, FlashConquestNotification, "conquest");
			SetNotification(InventionButton, false, FlashUpgradeNotification, "upgrade");
			SetNotification(TalkButton, false, FlashTextingNotification, "text");
			if (!ActivePaneProfile) {
				SetNotification(ProfileButton, false, FlashProfileNotification, "profile");
			}
			SetNotification(SettingsButton, false, FlashSettingsNotification, "settings");
			
			if (ActivePaneButton.transform.GetChild(1).gameObject.activeSelf) {
				BreadManager.Clear();
			} else if (ActivePane == "achievements") {
				if (Achievements.Rect.Count > 0) {
					BreadManager.Clear();
					BreadManager.Add ("~" + Loc.L (Achievements.Rect[Achievements.Rect.Count - 1].Name), ClearAchievementsNotification);
				}
			} else if (ActivePane == "convert") {
				BreadManager.Clear();
				BreadManager.Add(Loc.L("Ruby"));
			} else if (ActivePane == "home") {
				BreadManager.Clear();
			} else if (ActivePane == "demolish") {
				BreadManager.Clear();
				BreadManager.Add(Loc.L("Profile"));
				BreadManager.Add("~" + Loc.L("Tiles"), ExportTypeSelect, "profile");
				DemTypeSelect(TypeForDeleting);
			} else if (ActivePane == "text") {
				BreadManager.Clear();
				if (GetLetter ("Convo Arrivals").Length == 0) {
					BreadManager.Add(Loc.L("Texting"));
				} else {
					if (SubPane == "Convo") {
						BreadManager.Add(Loc.L("Texting"), TextingSubPane);
						BreadManager.Add("~" + Loc.L(GetLetter("Rival Identifications").Tags[TextingPlayerIndex]), SubPane, "text");
					} else {
						BreadManager.Add(Loc.L("Texting"));
						BreadManager.Add("~" + Loc.L ("Offers"), TextingSubPane, "offers");
					}
				}
			} else if (ActivePane == "dev") {
				BreadManager.Clear();
				BreadManager.Add("~" + Loc.L("Developer"));
			} else if (ActivePane == "profile") {
				BreadManager.Clear();
				BreadManager.Add("~" + Loc.L("Profile"));
			} else if (ActivePane == "trade") {
				BreadManager.Clear();
				BreadManager.Add("~" + Loc.L("Trade"));
			} else if (ActivePane == "convo") {
				BreadManager.Clear();
				BreadManager.Add("~" + Loc.L("Rocket Ship"));
			} else if (ActivePane == "about") {
				BreadManager.Clear();
				BreadManager.Add(Loc.L("Profile"));
				BreadManager.Add("~" + Loc.L("App"), null, "about");
			} else if (ActivePane == "device") {
				BreadManager.Clear();
				BreadManager.Add(Loc.L("Settings"));
				BreadManager.Add("~" + Loc.L("Graphics"), null, "device");
			} else if (ActivePane == "system") {
				BreadManager.Clear();
				BreadManager.Add(Loc.L("Settings"));
				BreadManager.Add("~" + Loc.L("General"), null, "system");
			} else if (ActivePane == "intro") {
				BreadManager.Clear();
				BreadManager.Add(Loc.L("Intro"));
			}
		}
	}
	
	/// <summary>
	/// While a name is being typed, a tap returns focus to the name field instead of closing.
	/// Otherwise the popup closes only when its exit button is interactable, and then runs the
	/// single callback if one is set.
	/// </summary>
	public void PopupSpeechBubblePressed ()
	{ 
		if (EnteringPopupName) {
			PopupNameEntry.Select();
		} else if (PopupExit.interactable) {
			PopupMenu.SetActive (false);
			if (Menus.PopupSingleCallback != null) {
				Menus.PopupSingleCallback();
			}
		}
	}
	
	/// <summary>
	/// Brings back the UI camera and the upgrade menu for either answer; only true opens the trade
	/// pane.
	/// </summary>
	public void PopupGetMoreGold (bool Which)
	{ 
		UICamera.enabled = true;
		ToolUpgradeButtonMenu.SetActive(true);
		if (Which) {
			paneSelect("trade");
		}
	}

	public void ShowTrade ()
	{ 
		if (!Saver.GetBoolean ("UnlockedTrade"))
			TradeRow.SetActive (true);
		else
			TradeRow.SetActive (false);
	}
	
	/// <summary>
	/// Takes the unlock cost from the first required-amount label of the trade row, so that text
	/// must parse as an integer, and then hides the row.
	/// </summary>
	public void GainedTradeUpgrade ()
	{ 
		Saver.Set ("UnlockedTrade", true);
		AddStone (-int.Parse (Rows["TradeRow"].ReqAmounts[0].text));
		
		ShowTrade ();
	}

	/// <summary>
	/// Needs a login streak of at least 2 and saved raid data whose sixth backtick field is the
	/// schedule time. An opening check with a streak of 13 or less waits until about 5 s before
	/// that time, then plays a red fade and starts an invasion with fixed names. Otherwise, a time
	/// already passed runs the raid on an opening check, and a future time waits until about 5 s
	/// remain and sets TryRaidRightNow.
	/// </summary>
	public IEnumerator CheckAsyncRaid (bool OpeningCheck)
	{ 
		if (Saver.GetInt ("LoginStreakCounter") >= 2) {
			if (Saver.Get ("NextRaidData") != string.Empty && (OpeningCheck || Saver.GetBoolean ("TryRaidRightNow"))) {
			
				string RaidText = Saver.Get ("NextRaidData");
				DateTime ScheduleTime = DateTime.Parse (Regex.Split (RaidText, "`")[5]);
			
				if (!OpeningCheck) print ("a0");
				// TryRaidRightNow lets a later non-opening call reach this point; it is cleared
				// only after the server confirms.
				if (!OpeningCheck || Saver.GetInt("LoginStreakCounter") > 13) {
					print ("a1");
					if (DateTime.Now > ScheduleTime) {
						print ("a2");
						if (OpeningCheck) {
							GatherAsyncRaidData();
							// Milliseconds since the scheduled time.
							AsyncRaidTimePassed = (int)(DateTime.Now - ScheduleTime).TotalMilliseconds;
			
							if (Settings.Language == "English") {
								Menu.Popup ("Your oil field is being raided!", 1f);
							} else {
								Menu.Popup (Loc.L("BeingRaided"));
							}
			
							if (ActivePane != "conquest") {
								ConquestNotification.SetActive (true);
							} else {
								print ("What is this believable bs. the conquest tab is actually active durning login. holyshit");
							}
			
							invade (0, AsyncRaidPlayerName, AsyncRaidCivName, AsyncRaidTag.ToUpper(), AsyncRaidIcon);
			
							print ("Got through it all!");
							
							// Raid data is cleared only when the reply is exactly "CONFIRMED"; any
							// other reply keeps it so the raid can be tried again.
							SocketConnection.WriteData ("CONFIRMED");
							string Confirm = SocketConnection.ReadData ();
							if (Confirm == "CONFIRMED") {
								print ("confirmed");
								Saver.Set ("TryRaidRightNow", false);
								ResetAsyncRaid ();
							} else {
								print ("not confirmed: " + Confirm);
							}
						}
					} else {
						if (OpeningCheck) 
							halt ();
						print ("RAID NOT ity es: " + DateTime.Now.ToString () + "    /BEFORE/   " + ScheduleTime.ToString ());
						// Counts the wait down in 2 s steps until at most 5000 ms remain; 11,000
						// ms takes three waits.
						float Moment = (float)(ScheduleTime - DateTime.Now).TotalMilliseconds;
						while (Moment > 5000) {
							yield return new WaitForSeconds (2);
							Moment -= 2000;
						}
				
						Saver.Set ("TryRaidRightNow", true);
					}
				} else {
					float Moment = (float)(ScheduleTime - DateTime.Now).TotalMilliseconds;
					while (Moment > 5000) {
						yield return new WaitForSeconds (2);
						Moment -= 2000;
					}
							
					if (Obscurer.alpha > 0.1f) {
						yield return StartCoroutine(Menu.FadeAlpha(5, 0.2f));
					}
					Fade.color = new Color (1, 0, 0, 0);
					yield return new WaitForSeconds (0.5f);
					yield return StartCoroutine(Menu.FadeColor(1, Color.red, 0.3f));
					PowerScreen.SetActive(false);
					ExportResources ();
					// Integer division by 3 of buildIndex - 1; for example, build index 7 gives 2.
					invade((SceneManager.GetActiveScene().buildIndex - 1) / 3, "PlayerNameHere", "UntouchedOilFieldHere", Menus.VendettaTag.ToUpper(), 0);
					StartCoroutine (Die ());
					Obscurer.alpha = 0;
					QuestPanel.SetActive (false);
			
					print ("WATCH I M ASYNC RAIDING");
				}
			} else {
				print ("nein 2 " + Saver.Get ("NextRaidData"));
			}
		}
	}
	
	/// <summary>
	/// Clears a finished raid: it schedules the next session raid, removes the notification, resets
	/// the data counter and erases and saves the raid data.
	/// </summary>
	public void ResetAsyncRaid ()
	{ 
		ScheduleAsyncSessionRaid ();
		ClearRaidNotification ();
		AsyncRaidDataGrabCounter = 0;
		Saver.Set ("NextRaidData", string.Empty);
		Saver.Save ();
	}
	
	public void ScheduleAsyncSessionRaid ()
	{ 
		// The integer Range gives 60 to 1199 before scaling; a roll of 600 with tune 0.5 gives
		// 300.
		AsyncSessionRaidTrigger = (int)(UnityEngine.Random.Range (60, 1200) * Menus.Tune ("TuneAsyncRaidSession"));
		
		AsyncSessionRaidCounter = 0;
		print ("esssiontriggertimer: " + AsyncSessionRaidTrigger);
	}

	/// <summary>
	/// Reads fields 1 to 4 of the backtick-separated raid data (name, civilization, tag, icon);
	/// field 5 holds the schedule time. A shorter string throws when indexed, and the icon must
	/// parse as an integer.
	/// </summary>
	public void GatherAsyncRaidData ()
	{ 
		string[] Data = Regex.Split (Saver.Get ("NextRaidData"), "`");
		//an async raid is currently invading
		AsyncRaid = true;
		AsyncRaidPlayerName = Data [1];
		AsyncRaidCivName = Data [2];
		AsyncRaidTag = Data[3].ToUpper();
		AsyncRaidIcon = int.Parse(Data[4]);
	}
	
	/// <summary>
	/// Runs the same raid start as the opening check, but with a caller-supplied elapsed time and
	/// no server confirmation.
	/// </summary>
	public void ExecuteAsyncRaid (int TimePassed)
	{ 
		GatherAsyncRaidData();
		
		AsyncRaidTimePassed = TimePassed;
		
		if (Settings.Language == "English") {
			Menu.Popup ("Your oil field is being raided!", 1f);
		} else {
			Menu.Popup (Loc.L("BeingRaided"));
		}
		
		if (ActivePane != "conquest") {
			ConquestNotification.SetActive (true);
		}
		
		invade (0, AsyncRaidPlayerName, AsyncRaidCivName, AsyncRaidTag.ToUpper(), AsyncRaidIcon);
		
		print ("Got through it all!");
	}
}
