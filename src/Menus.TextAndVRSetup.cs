/*
 * Lays out the menu's GUIText labels and builds their VR counterparts. ResizeText reads a colour
 * and an anchor pair from each label's name (or from the nearest ancestor that has a pair), swaps
 * quoted keys for translations, rescales the label from values stored on the first menu pass, and
 * hands it to VRCreateGUI. In VR, SetupVR must run first, because VRCreateGUI and VRSetupFade use
 * the GUI3D root and shaders it creates. VRSetupMenus runs after all elements exist and pairs each
 * 2D element with its 3D twin by index.
 */
using Boo.Lang.Runtime;
using UnityEngine;

public partial class Menus : MonoBehaviour {
	public virtual void ResizeText ( GUIText Target ) {
		bool DoLoop = true;
		float TheScale = Settings.Scale;
		// A name such as "Title 1,0" gives MoveX 1 and MoveY 0, and "Title red,1,0" also colours
		// the label when "red" matches an entry in Colors. -2 means no anchor was given, so if
		// only one number appears MoveY stays -2 and no vertical anchor is applied.
		string[] Tokens = Target.gameObject.name.Split(' ');
		int MoveX = -2;
		int MoveY = -2;
		if (Tokens.Length > 1) {
			Tokens = Tokens[1].Split(',');
			int Parsed;
			for (int k = 0; k < Tokens.Length; k++) {
				if (!int.TryParse(Tokens[k], out Parsed)) {
					for (int c = 0; c < Colors.Length; c++) {
						if (RuntimeServices.EqualityOperator(Tokens[k], Colors[c].Name)) {
							Target.material.color = Colors[c].Col;
						}
					}
				}
				else if (MoveX == -2) {
					MoveX = int.Parse(Tokens[k]);
				}
				else {
					MoveY = int.Parse(Tokens[k]);
				}
			}
		}
		if (MoveX == -2) {
			int TheSize;
			Transform Ancestor = Target.transform;
			while ( DoLoop ){
				// The walk stops only at a name whose part after the first space holds two
				// comma-separated values with an integer second, so some ancestor must carry such
				// a pair.
				if (Tokens.Length != 1 && (Tokens.Length <= 1 || int.TryParse(Tokens[1], out TheSize))) {
					DoLoop = false;
				} else {
					Ancestor = Ancestor.parent;
					Tokens = Ancestor.gameObject.name.Split(' ');
					if (Tokens.Length > 1) {
						Tokens = Tokens[1].Split(',');
					}
				}
			}
			MoveX = int.Parse(Tokens[0]);
			MoveY = int.Parse(Tokens[1]);
		}
		// Re-splits after each replacement so every quoted key is swapped for its translation; an
		// unpaired quote is left as it is.
		for (string[] Quoted = Target.text.Split('"'); Quoted.Length > 2; Quoted = Target.text.Split('"')) {
			Target.text = Target.text.Replace("\"" + Quoted[1] + "\"", Loc.L(Quoted[1]));
			if (Quoted[1].Length > 1) {
				// The case of the key's second character picks the case: for "PLAY", 'L' equals
				// its uppercase form, so the whole label is uppercased.
				if (Quoted[1][1].ToString() == Quoted[1][1].ToString().ToUpper()) {
					Target.text = Target.text.ToUpper();
				}
			}
		}
		// The first pass records the authored offset and size. Later passes restore them by
		// OriginalTextIndex, which only moves forward here, so labels must be visited in the same
		// order and the index set back to the start before each pass.
		if (FirstMenuInitialization) {
			OriginalTextPositions.Add(Target.pixelOffset);
			OriginalTextSizes.Add(Target.fontSize);
		} else {
			Target.pixelOffset = (Vector2) OriginalTextPositions[OriginalTextIndex];
			Target.fontSize = RuntimeServices.UnboxInt32(OriginalTextSizes[OriginalTextIndex]);
			OriginalTextIndex++;
		}
		// Example: size 20 at Scale 3 becomes 30.
		Target.fontSize = (int)(Target.fontSize * TheScale / 2);
		int RefWidth = 480;
		int RefHeight = 320;
		if (App.IsPortrait) {
			RefWidth = 320;
			RefHeight = 480;
		}
		int Width = UnityEngine.Screen.width;
		int Height = UnityEngine.Screen.height;
		// In VR the layout area is the reference size times the scale, not the real screen.
		if (Menus.IsVR) {
			Width = (int)(480 * TheScale);
			Height = (int)(320 * TheScale);
		}
		// Anchor values -1, 0 and 1 mean left/centre/right (and bottom/centre/top). The distance
		// from the reference edge is scaled by TheScale/2 and measured from the screen edge.
		// Example: MoveX 1, Width 960, Scale 1, offset.x -40 gives 480 - 520 * 0.5 = 220. Any
		// other value leaves the offset unscaled.
		if (MoveX == -1) {
			Vector2 Offset = Target.pixelOffset;
			Offset.x = -Width / 2 - (-RefWidth - Target.pixelOffset.x) * TheScale / 2;
			Target.pixelOffset = Offset;
		}
		else if (MoveX == 0) {
			Vector2 Offset = Target.pixelOffset;
			Offset.x = Target.pixelOffset.x * TheScale / 2;
			Target.pixelOffset = Offset;
		}
		else if (MoveX == 1) {
			Vector2 Offset = Target.pixelOffset;
			Offset.x = Width / 2 - (RefWidth - Target.pixelOffset.x) * TheScale / 2;
			Target.pixelOffset = Offset;
		}
		if (MoveY == -1) {
			Vector2 Offset = Target.pixelOffset;
			Offset.y = -Height / 2 - (-RefHeight - Target.pixelOffset.y) * TheScale / 2;
			Target.pixelOffset = Offset;
		}
		else if (MoveY == 0) {
			Vector2 Offset = Target.pixelOffset;
			Offset.y = Target.pixelOffset.y * TheScale / 2;
			Target.pixelOffset = Offset;
		}
		else if (MoveY == 1) {
			Vector2 Offset = Target.pixelOffset;
			Offset.y = Height / 2 - (RefHeight - Target.pixelOffset.y) * TheScale / 2;
			Target.pixelOffset = Offset;
		}
		GUITextsArray.Add(Target);
		VRCreateGUI(Target.gameObject, false, false);
	}
	public static string VerticalText ( string TheText ) {
		string GetOut = string.Empty;
		// "AB" becomes "A\nB". An empty string returns empty.
		for (int i = 0; i < TheText.Length; i++) {
			if (i != 0) {
				GetOut = GetOut + "\n";
			}
			GetOut = GetOut + TheText[i];
		}
		return GetOut;
	}
	public virtual string BreakText ( string text, int LineLength ) {
		// The last space at or before each LineLength step becomes a newline, and counting resumes
		// from it. Example: "aaa bbb ccc" with 5 gives "aaa\nbbb\nccc". A stretch with no space
		// before the step stays unbroken.
		for (int i = LineLength; i < text.Length; i += LineLength) {
			int pos = text.LastIndexOf(" ", i);
			if (pos >= 0) {
				text = text.Substring(0, pos) + "\n" + text.Substring(pos + 1);
				i = pos;
			}
		}
		return text;
	}
	public static void InitializeVR (  ) {
	}
	public static void ToggleGamepadAiming ( bool Set ) {
		VRGamepadAiming = Set;
		// Persisted through Saver so the choice survives restarts.
		Saver.Set("GamepadAiming", Set);
	}
	public virtual void SetupVR (  ) {
		if (IsVR) {
			UnityEngine.Screen.lockCursor = true;
			// A child named CameraLeft becomes the left eye, and every other child is assigned to
			// the right eye, so the last non-left child wins.
			foreach (Transform Eye in OVRCameraController) {
				if (Eye.name == "CameraLeft") {
					OVRCameraLeft = Eye;
				}
				else {
					OVRCameraRight = Eye;
				}
			}
			// The flat GUI camera is turned off because the 3D twins under GUI3D are drawn on
			// layer 7 instead.
			camera.enabled = false;
			GUI3D = new GameObject("-GUI3D");
			GUI3D.transform.parent = GUI.transform;
			GUITexturesArray3D = new UnityScript.Lang.Array();
			GUITextsArray3D = new UnityScript.Lang.Array();
			VRTextureShader = new Material(Menus.VRTextureShaderString).shader;
			VRTextShader = new Material(Menus.VRTextShaderString).shader;
			VRDot = GameObject.CreatePrimitive(PrimitiveType.Quad);
			UnityEngine.Object.Destroy(VRDot.collider);
			VRDot.name = "VRDot";
			VRDot.layer = 7;
			VRDot.transform.parent = OVRCameraController;
			VRDot.renderer.material = new Material(VRTextureShader);
			// Queue 4999 draws the dot after the GUI twins, whose queues are near 3000.
			VRDot.renderer.sharedMaterial.renderQueue = 4999;
			VRDot.renderer.sharedMaterial.mainTexture = (Texture) Resources.Load("VR/VRDot" + Settings.Suffix);
			// Crosshair objects are prepared only when a Guns component sits on this object.
			// VRSetupMenus later reparents the crosshair twins under VRCrosshairParent.
			if (GetComponent("Guns") != null) {
				GunsModulePresent = true;
				VRCrosshairParent = new GameObject("VRCrosshairParent");
				VRCrosshairParent.transform.parent = GUI3D.transform;
				VRCrosshairParent.transform.localPosition = Vector3.zero;
				VRCrosshairH = (Texture2D) Resources.Load("VR/VRCrosshairH" + Settings.Suffix);
				VRCrosshairV = (Texture2D) Resources.Load("VR/VRCrosshairV" + Settings.Suffix);
			}
		}
	}
	public virtual GameObject VRFindMenuParent ( GameObject Tex ) {
		Transform Parent = Tex.transform;
		Transform Save = null;
		// Returns the ancestor directly under GUI, meaning the top-level menu that holds Tex. Tex
		// itself is returned when it is already a direct child.
		while ( Parent.gameObject != GUI ){
			Save = Parent;
			Parent = Parent.parent;
		}
		return Save.gameObject;
	}
	public virtual void VRSetupMenus (  ) {
		if (IsVR) {
			GUITextureParents = new GameObject[Parents.Length];
			GUITextures = new GUITexture[GUITexturesArray.length];
			GUITextures3D = new GameObject[GUITexturesArray.length];
			// Index i in GUITexturesArray must match index i in GUITexturesArray3D, so both lists
			// have to be filled in step.
			for (int i = 0; i < GUITextures.Length; i++) {
				GUITextures[i] = (GUITexture) GUITexturesArray[i];
				GUITextures3D[i] = (GameObject) GUITexturesArray3D[i];
				GUITextureParents[i] = VRFindMenuParent(GUITextures[i].gameObject);
				if (GunsModulePresent) {
					if (GUITextures[i].name == "GunsCrosshairH1") {
						VRCrosshairH1 = GUITextures3D[i].transform;
						VRCrosshairH1.parent = VRCrosshairParent.transform;
						GunsCrosshairH1 = GUITextures[i];
					}
					if (GUITextures[i].name == "GunsCrosshairH2") {
						VRCrosshairH2 = GUITextures3D[i].transform;
						VRCrosshairH2.parent = VRCrosshairParent.transform;
					}
					if (GUITextures[i].name == "GunsCrosshairV1") {
						VRCrosshairV1 = GUITextures3D[i].transform;
						VRCrosshairV1.parent = VRCrosshairParent.transform;
					}
					if (GUITextures[i].name == "GunsCrosshairV2") {
						VRCrosshairV2 = GUITextures3D[i].transform;
						VRCrosshairV2.parent = VRCrosshairParent.transform;
					}
					if (GUITextures[i].name == "GunsReloadShoot") {
						VRGunsReloadShoot = GUITextures3D[i].transform;
					}
					if (GUITextures[i].name == "GunsReloadLookDown") {
						VRGunsReloadLookDown = GUITextures3D[i].transform;
					}
				}
			}
			GUITextParents = new GameObject[Parents.Length];
			GUITexts = new GUIText[GUITextsArray.length];
			GUITexts3D = new GameObject[GUITextsArray.length];
			GUITextsMeshes3D = new TextMesh[GUITextsArray.length];
			// Text twins line up because ResizeText appends to GUITextsArray and then VRCreateGUI
			// appends the twin to GUITextsArray3D.
			for (int i2 = 0; i2 < GUITexts.Length; i2++) {
				GUITexts[i2] = (GUIText) GUITextsArray[i2];
				GUITexts3D[i2] = (GameObject) GUITextsArray3D[i2];
				GUITextsMeshes3D[i2] = (TextMesh) GUITexts3D[i2].GetComponent("TextMesh");
				GUITextParents[i2] = VRFindMenuParent(GUITexts[i2].gameObject);
				if (GunsModulePresent) {
					if (GUITexts[i2].name == "GunsPointFont1") {
						VRPointFont1 = GUITexts3D[i2].transform;
					}
					if (GUITexts[i2].name == "GunsPointFontShadow1") {
						VRPointFontShadow1 = GUITexts3D[i2].transform;
					}
					if (GUITexts[i2].name == "GunsPointFont2") {
						VRPointFont2 = GUITexts3D[i2].transform;
					}
					if (GUITexts[i2].name == "GunsPointFontShadow2") {
						VRPointFontShadow2 = GUITexts3D[i2].transform;
					}
				}
			}
		}
	}
	public virtual void VRSetupFade (  ) {
		if (IsVR) {
			VRFade = (GameObject) UnityEngine.Object.Instantiate(Resources.Load("VR/VRDarkCube", typeof(GameObject)));
			UnityEngine.Object.Destroy(VRFade.collider);
			VRFade.name = "Fade";
			VRFade.layer = 7;
			VRFade.transform.parent = GUI3D.transform;
			VRFade.renderer.material = new Material(VRTextureShader);
			// The fade sits just in front of FadeTexture's depth. For example, z = 5 gives queue
			// 3015.
			VRFade.renderer.sharedMaterial.renderQueue = (int)(3000 + FadeTexture.transform.localPosition.z + 10);
		}
	}
	public virtual void VRToggleDot ( bool Visible ) {
		UseVRDot = Visible;
	}
	public virtual void VRCreateGUI ( GameObject Target, bool IsTexture, bool IsDarkOrExit ) {
		if (!IsVR) { return; }
		// Twins are built only on the first menu pass. Later ResizeText passes reuse them.
		if (!FirstMenuInitialization) { return; }
		GameObject Twin3D = default(GameObject);
		TextMesh TextMesh1 = null;
		if (IsTexture) {
			if (!IsDarkOrExit) {
				Twin3D = GameObject.CreatePrimitive(PrimitiveType.Quad);
			} else {
				Twin3D = (GameObject) UnityEngine.Object.Instantiate(Resources.Load("VR/VRDarkCube", typeof(GameObject)));
			}
			UnityEngine.Object.Destroy(Twin3D.collider);
			string[] Tokens = Target.name.Split(' ');
			if (Tokens.Length > 1) {
				for (int i = 1; i < Tokens.Length; i++) {
					// A name token starting with B gets a flat box collider and a kinematic,
					// gravity-free rigidbody on the twin.
					if (Tokens[i].StartsWith("B")) {
						BoxCollider Col = (BoxCollider) Twin3D.AddComponent("BoxCollider");
						Col.center = new Vector3(0f, 0f, 0f);
						Col.size = new Vector3(1f, 1f, 0.000001f);
						Rigidbody ColRig = (Rigidbody) Twin3D.AddComponent("Rigidbody");
						ColRig.isKinematic = true;
						ColRig.useGravity = false;
					}
				}
			}
		}
		else {
			Twin3D = new GameObject();
			Twin3D.AddComponent("MeshRenderer");
			TextMesh1 = (TextMesh) Twin3D.AddComponent("TextMesh");
			TextMesh1.font = Target.guiText.font;
			// The text twin copies the GUIText's font and anchor so both versions align the same
			// way.
			TextMesh1.anchor = Target.guiText.anchor;
		}
		Twin3D.name = Target.name;
		Twin3D.layer = 7;
		Twin3D.transform.parent = GUI3D.transform;
		if (IsTexture) {
			Twin3D.renderer.material = new Material(VRTextureShader);
		}
		else {
			Twin3D.renderer.material = new Material(VRTextShader);
		}
		// Queue order follows each element's local z, so higher z draws later. For example, z = 2
		// gives 3012, and fractional z is truncated.
		Twin3D.renderer.sharedMaterial.renderQueue = (int)(3000 + Target.transform.localPosition.z + 10);
		if (IsTexture) {
			GUITexturesArray3D.Add(Twin3D);
		}
		else {
			// The text material samples the font's glyph texture so the TextMesh can render.
			Twin3D.renderer.sharedMaterial.mainTexture = TextMesh1.font.material.mainTexture;
			GUITextsArray3D.Add(Twin3D);
		}
	}
}
