/*
 * Mirrors the legacy 2D menu (GUITexture and GUIText objects) onto 3D copies in front of the VR
 * cameras on every late frame. It casts one aim ray from between the eyes to drive a dot cursor,
 * menu-button highlighting, a gun crosshair and floating labels. It also builds and drives the
 * loading screen and popup dialogs. These work with either the newer canvas UI (when NewUI is set)
 * or the legacy GUI objects, and NewUI decides which set of cached fields every method reads.
 * InitializeLoading and InitializePopup fill those fields, so they must run before any Loading or
 * Popup call. Popup overloads funnel into two main forms: one with a single callback and one with
 * a two-button callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public partial class Menus : MonoBehaviour
{
    /// <summary>
    /// Does nothing unless IsVR. GUITextures, GUITextures3D and GUITextureParents are walked with
    /// one shared index, so the last two must be at least as long as GUITextures; the same holds
    /// for GUITexts, GUITexts3D, GUITextParents and GUITextsMeshes3D.
    /// </summary>
    public virtual void LateUpdate()
    {
        if (IsVR)
        {
            // Any key press re-locks the cursor, so a click that freed it is taken back on the
            // next key.
            if (Input.anyKeyDown)
            {
                Screen.lockCursor = true;
            }

            // The 3D copy of the menu is shown and the flat GUI camera is hidden, so the menu is
            // seen only through the headset.
            GUI3D.SetActive(true);
            GUICamera.SetActive(false);

            // The camera rig and the 3D menu root follow this object, and this object takes the
            // left eye's rotation, so the menu is laid out in the viewer's frame.
            OVRCameraController.transform.position = transform.position;
            GUI3D.transform.position = transform.position;
            transform.rotation = OVRCameraLeft.rotation;

            // Pixel-to-world factor used for every mirrored element; with Settings.Scale of 1 this
            // is 2, and with 2 it is 1.
            float scale = 2 / Settings.Scale;

            int index;
            for (index = 0; index < GUITextures.Length; index++)
            {
                // A 3D copy is kept only while both its parent and its 2D source are active;
                // otherwise the else branch deactivates it.
                if (GUITextureParents[index].active && GUITextures[index].gameObject.activeInHierarchy)
                {
                    if (!GUITextures3D[index].active)
                    {
                        GUITextures3D[index].SetActive(true);
                    }

                    var inset = GUITextures[index].pixelInset;

                    // The 3D quad is centred on the middle of the pixel inset. For example, inset
                    // x 100, y 0, width 200, height 100 gives centre (200, 50), and with scale 2
                    // that becomes (0.4, 0.1). Depth is VRMenuDistance minus the 2D z divided by
                    // 20000, so a 2D z of 10 sits 0.0005 less deep.
                    GUITextures3D[index].transform.localPosition = (new Vector3(inset.x, inset.y, 0) + new Vector3(inset.width, inset.height, 0) * 0.5f) * 0.001f * scale + new Vector3(0, 0, VRMenuDistance - GUITextures[index].transform.localPosition.z / 20000);
                    var textureRenderer = GUITextures3D[index].renderer;

                    // Writes go to the shared material, so every renderer using that same material
                    // takes the new texture and colour.
                    var textureMaterial = GUITextures3D[index].renderer.sharedMaterial;
                    // A disabled 2D texture leaves the copy active but hides its renderer, so the
                    // copy's transform is still updated below.
                    if (GUITextures[index].enabled)
                    {
                        if (!textureRenderer.enabled)
                        {
                            textureRenderer.enabled = true;
                        }
                        textureMaterial.mainTexture = GUITextures[index].texture;
                        textureMaterial.color = GUITextures[index].color;
                        {
                            // Alpha is doubled after copying the colour, so a 2D alpha of 0.5
                            // shows as 1.0 and 0.25 as 0.5.
                            var currentColor = textureMaterial.color;
                            var doubledAlpha = currentColor.a * 2;
                            var newColor = textureMaterial.color;
                            newColor.a = doubledAlpha;
                            textureMaterial.color = newColor;
                        }
                    }
                    else if (textureRenderer.enabled)
                    {
                        textureRenderer.enabled = false;
                    }

                    // The dark and light background textures get a fixed scale of 2 instead of a
                    // size from their pixel inset.
                    if (textureMaterial.mainTexture == DarkTexture || textureMaterial.mainTexture == LightTexture)
                    {
                        GUITextures3D[index].transform.localScale = Vector3.one * 2;
                    }
                    else
                    {
                        // Size follows the pixel inset: width 200 and height 100 with scale 2 give
                        // (0.4, 0.2, 0.002).
                        GUITextures3D[index].transform.localScale = new Vector3(GUITextures[index].pixelInset.width, GUITextures[index].pixelInset.height, 1) * 0.001f * scale;
                    }

                    // This check comes after the enable step, so a copy with no texture stays
                    // hidden even when its 2D source is enabled.
                    if (textureMaterial.mainTexture == null)
                    {
                        textureRenderer.enabled = false;
                    }
                }
                else
                {
                    if (GUITextures3D[index].active)
                    {
                        GUITextures3D[index].SetActive(false);
                    }
                }
            }

            for (index = 0; index < GUITexts.Length; index++)
            {
                // Texts also need the GUIText component itself enabled; if it is not, the 3D copy
                // is deactivated rather than just hidden.
                if (GUITextParents[index].active && GUITexts[index].gameObject.activeInHierarchy && GUITexts[index].enabled)
                {
                    if (!GUITexts3D[index].active)
                    {
                        GUITexts3D[index].SetActive(true);
                    }

                    GUITexts3D[index].renderer.sharedMaterial.color = GUITexts[index].material.color;
                    GUITextsMeshes3D[index].lineSpacing = GUITexts[index].lineSpacing;
                    GUITextsMeshes3D[index].text = GUITexts[index].text;
                    // Same placement rule as textures, but from pixelOffset alone, with no width
                    // or height to centre on.
                    GUITexts3D[index].transform.localPosition = new Vector3(GUITexts[index].pixelOffset.x, GUITexts[index].pixelOffset.y, 0) * 0.001f * scale + new Vector3(0, 0, VRMenuDistance - GUITexts[index].transform.localPosition.z / 20000);
                    GUITextsMeshes3D[index].fontSize = GUITexts[index].fontSize;
                    // Text scale is fixed at 0.01 × scale; apparent size comes from the copied
                    // fontSize.
                    GUITexts3D[index].transform.localScale = Vector3.one * 0.01f * scale;
                }
                else
                {
                    if (GUITexts3D[index].active)
                    {
                        GUITexts3D[index].SetActive(false);
                    }
                }
            }

            // The fade overlay is mirrored onto VRFade: scale 2, facing the view, at menu depth,
            // with alpha doubled as for textures.
            if (FadeTexture.enabled)
            {
                VRFade.renderer.enabled = true;
                VRFade.transform.localScale = Vector3.one * 2;
                VRFade.transform.rotation = transform.rotation;
                VRFade.transform.localPosition = new Vector3(0, 0, VRMenuDistance - FadeTexture.transform.localPosition.z / 20000);

                VRFade.renderer.sharedMaterial.color = FadeTexture.color;
                {
                    var fadeAlpha = VRFade.renderer.sharedMaterial.color.a * 2;
                    var fadeColor = VRFade.renderer.sharedMaterial.color;
                    fadeColor.a = fadeAlpha;
                    VRFade.renderer.sharedMaterial.color = fadeColor;
                }
            }
            else
            {
                VRFade.renderer.enabled = false;
            }

            // Both flags start false and are set by the one raycast below; a miss leaves both
            // false.
            bool hitWorld = false;
            bool hitMenu = false;

            Ray aimRay;
            // The ray follows the gamepad-steered crosshair only with the guns module present, the
            // dot hidden from the previous frame, the crosshair visible, and both IsController and
            // VRGamepadAiming set. Otherwise it follows the left eye; in both cases it starts at
            // the midpoint between the eyes.
            if (GunsModulePresent && !VRDot.activeInHierarchy && GunsCrosshairH1.enabled && GunsCrosshairH1.gameObject.activeInHierarchy && IsController && VRGamepadAiming)
            {
                aimRay = new Ray((OVRCameraLeft.position + OVRCameraRight.position) / 2, VRCrosshairParent.transform.forward);
            }
            else
            {
                aimRay = new Ray((OVRCameraLeft.position + OVRCameraRight.position) / 2, OVRCameraLeft.forward);
            }

            RaycastHit aimHit = new RaycastHit();
            float aimRange;
            // In dot mode the ray reaches only 12 units; otherwise it is unbounded.
            if (UseVRDot)
            {
                aimRange = 12f;
            }
            else
            {
                aimRange = Mathf.Infinity;
            }

            if (Physics.Raycast(aimRay, out aimHit, aimRange))
            {
                // A collider on layer 7 counts as a menu hit; any other hit counts as the world.
                if (aimHit.collider.gameObject.layer == 7)
                {
                    hitMenu = true;
                }
                else
                {
                    hitWorld = true;
                }
            }

            // The dot replaces the crosshair whenever dot mode is on or the ray lands on a menu
            // element.
            if (UseVRDot || hitMenu)
            {
                VRCrosshairParent.SetActive(false);
                VRDot.SetActive(true);

                // With Settings.Scale of 1 the dot scale is 4 × 0.001 × 2 = 0.008 on x and y.
                VRDot.transform.localScale = new Vector3(4 * Settings.Scale, 4 * Settings.Scale, 1) * 0.001f * scale;
                VRDot.transform.position = (OVRCameraLeft.position + OVRCameraRight.position) / 2;
                VRDot.transform.rotation = transform.rotation;

                if (!hitMenu)
                {
                    // Off a menu, the dot is pushed VRMenuDistance forward, then nudged 0.01 at a
                    // time, at most 30 steps (0.3 in total), while its world z is short of this
                    // object's z plus VRMenuDistance.
                    VRDot.transform.Translate(new Vector3(0, 0, VRMenuDistance));
                    for (int step = 0; step < 30 && VRDot.transform.position.z < transform.position.z + VRMenuDistance; step++)
                    {
                        VRDot.transform.Translate(0, 0, 0.01f);
                    }
                }
                else
                {
                    VRDot.transform.position = aimHit.point;
                }

                if (hitMenu)
                {
                    // The hit collider becomes LitButton, and every 3D texture that is that object
                    // has its 2D source highlighted.
                    LitButton = aimHit.collider.gameObject;

                    for (index = 0; index < GUITextures3D.Length; index++)
                    {
                        if (GUITextures3D[index] == LitButton)
                        {
                            HighlightButton(GUITextures[index].gameObject);
                        }
                    }
                }
                else
                {
                    LitButton = null;
                }
            }
            else
            {
                // With neither dot mode nor a menu hit, the dot is hidden and no button stays lit.
                VRDot.SetActive(false);
                LitButton = null;
            }

            // The crosshair is handled only when the dot ended up hidden this frame.
            if (GunsModulePresent && !VRDot.activeInHierarchy)
            {
                if (GunsCrosshairH1.enabled && GunsCrosshairH1.gameObject.activeInHierarchy)
                {
                    // Distance from this object to the aim hit; when the ray hit nothing, aimHit
                    // keeps its default value, whose point is the world origin.
                    var distance = Vector3.Distance(transform.position, aimHit.point);

                    VRCrosshairParent.SetActive(true);
                    // Head-aim branch: the crosshair faces the view and is moved only when the ray
                    // hit the world, not a menu.
                    if (!IsController || !VRGamepadAiming)
                    {
                        VRCrosshairParent.transform.rotation = transform.rotation;
                        if (hitWorld)
                        {
                            VRCrosshairParent.transform.position = aimHit.point;
                            // Scaling the parent by distance keeps the crosshair the same apparent
                            // size at any range.
                            VRCrosshairParent.transform.localScale = Vector3.one * distance;

                            {
                                // Each of the four bars has its local z set to zero, so all of
                                // them lie flat in the parent's plane.
                                var position = VRCrosshairH1.transform.localPosition;
                                position.z = 0;
                                VRCrosshairH1.transform.localPosition = position;
                            }
                            {
                                var position = VRCrosshairH2.transform.localPosition;
                                position.z = 0;
                                VRCrosshairH2.transform.localPosition = position;
                            }
                            {
                                var position = VRCrosshairV1.transform.localPosition;
                                position.z = 0;
                                VRCrosshairV1.transform.localPosition = position;
                            }
                            {
                                var position = VRCrosshairV2.transform.localPosition;
                                position.z = 0;
                                VRCrosshairV2.transform.localPosition = position;
                            }

                            // Each bar's current scale is multiplied by 2 / distance^0.2. At
                            // distance 32 the factor is 1; nearer hits enlarge the bar and farther
                            // ones shrink it.
                            VRCrosshairH1.transform.localScale = 2 * VRCrosshairH1.transform.localScale / Mathf.Pow(distance, 0.2f);
                            VRCrosshairH2.transform.localScale = 2 * VRCrosshairH2.transform.localScale / Mathf.Pow(distance, 0.2f);
                            VRCrosshairV1.transform.localScale = 2 * VRCrosshairV1.transform.localScale / Mathf.Pow(distance, 0.2f);
                            VRCrosshairV2.transform.localScale = 2 * VRCrosshairV2.transform.localScale / Mathf.Pow(distance, 0.2f);

                            VRCrosshairH1.renderer.sharedMaterial.mainTexture = VRCrosshairH;
                            VRCrosshairH2.renderer.sharedMaterial.mainTexture = VRCrosshairH;
                            VRCrosshairV1.renderer.sharedMaterial.mainTexture = VRCrosshairV;
                            VRCrosshairV2.renderer.sharedMaterial.mainTexture = VRCrosshairV;
                        }
                    }
                    else
                    {
                        // Gamepad-aim branch: the parent is re-centred and turned from the view
                        // rotation toward last frame's stored rotation by at most 31 degrees.
                        VRCrosshairParent.transform.localPosition = Vector3.zero;
                        VRCrosshairParent.transform.rotation = transform.rotation;
                        VRCrosshairParent.transform.rotation = Quaternion.RotateTowards(transform.rotation, CrosshairRotationLastFrame, 31);

                        // A second ray follows the crosshair's own direction; bars are placed only
                        // when it hits something and the first ray did not hit a menu.
                        Ray crosshairRay = new Ray((OVRCameraLeft.position + OVRCameraRight.position) / 2, VRCrosshairParent.transform.forward);
                        RaycastHit crosshairHit = new RaycastHit();
                        if (Physics.Raycast(crosshairRay, out crosshairHit, Mathf.Infinity) && !hitMenu)
                        {
                            distance = Vector3.Distance(transform.position, crosshairHit.point);

                            VRCrosshairParent.transform.localScale = Vector3.one * distance;

                            {
                                var position = VRCrosshairH1.transform.localPosition;
                                position.z = 0;
                                VRCrosshairH1.transform.localPosition = position;
                            }
                            {
                                var position = VRCrosshairH2.transform.localPosition;
                                position.z = 0;
                                VRCrosshairH2.transform.localPosition = position;
                            }
                            {
                                var position = VRCrosshairV1.transform.localPosition;
                                position.z = 0;
                                VRCrosshairV1.transform.localPosition = position;
                            }
                            {
                                var position = VRCrosshairV2.transform.localPosition;
                                position.z = 0;
                                VRCrosshairV2.transform.localPosition = position;
                            }

                            // Every bar is shifted by the vector from this object to the hit,
                            // which carries the crosshair out to the hit point.
                            VRCrosshairH1.transform.position += (crosshairHit.point - transform.position);
                            VRCrosshairH2.transform.position += (crosshairHit.point - transform.position);
                            VRCrosshairV1.transform.position += (crosshairHit.point - transform.position);
                            VRCrosshairV2.transform.position += (crosshairHit.point - transform.position);

                            VRCrosshairH1.transform.localScale = 2 * VRCrosshairH1.transform.localScale / Mathf.Pow(distance, 0.2f);
                            VRCrosshairH2.transform.localScale = 2 * VRCrosshairH2.transform.localScale / Mathf.Pow(distance, 0.2f);
                            VRCrosshairV1.transform.localScale = 2 * VRCrosshairV1.transform.localScale / Mathf.Pow(distance, 0.2f);
                            VRCrosshairV2.transform.localScale = 2 * VRCrosshairV2.transform.localScale / Mathf.Pow(distance, 0.2f);

                            VRCrosshairH1.renderer.sharedMaterial.mainTexture = VRCrosshairH;
                            VRCrosshairH2.renderer.sharedMaterial.mainTexture = VRCrosshairH;
                            VRCrosshairV1.renderer.sharedMaterial.mainTexture = VRCrosshairV;
                            VRCrosshairV2.renderer.sharedMaterial.mainTexture = VRCrosshairV;
                        }

                        // The signs of axes 3 and 2 are saved because squaring the axis values
                        // below loses them.
                        int verticalSign = 1;
                        if (ControllerAxis(3) < 0)
                        {
                            verticalSign = -1;
                        }

                        int horizontalSign = 1;
                        if (ControllerAxis(2) < 0)
                        {
                            horizontalSign = -1;
                        }

                        // Stores the next frame's target rotation: pitch from axis 3 and yaw from
                        // axis 2, each squared and multiplied by 0.7. Half deflection gives 0.175
                        // degrees and full deflection gives 0.7 degrees per frame, for finer
                        // control near centre.
                        CrosshairRotationLastFrame = VRCrosshairParent.transform.rotation * Quaternion.Euler(new Vector3(Mathf.Pow(ControllerAxis(3), 2) * verticalSign * 0.7f, Mathf.Pow(ControllerAxis(2), 2) * horizontalSign * 0.7f, 0));
                        VRCrosshairParent.transform.LookAt(crosshairHit.point, transform.up);
                    }
                }

                // The point labels and their shadows are placed first and the stored positions
                // raised afterwards, so each rise shows on the next frame.
                VRPointFont1.transform.position = VRPointFontPosition1;
                VRPointFontShadow1.transform.position = VRPointFontPosition1;
                VRPointFont2.transform.position = VRPointFontPosition2;
                VRPointFontShadow2.transform.position = VRPointFontPosition2;

                // The labels drift upward at 3.5 units per second.
                VRPointFontPosition1.y += Time.deltaTime * 3.5f;
                VRPointFontPosition2.y += Time.deltaTime * 3.5f;

                // Label scale grows with distance so apparent size stays the same: distance 10
                // with scale 2 gives 0.2.
                VRPointFont1.transform.localScale = Vector3.one * Vector3.Distance(transform.position, VRPointFontPosition1) * 0.01f * scale;
                VRPointFontShadow1.transform.localScale = Vector3.one * Vector3.Distance(transform.position, VRPointFontPosition1) * 0.01f * scale;
                VRPointFont2.transform.localScale = Vector3.one * Vector3.Distance(transform.position, VRPointFontPosition2) * 0.01f * scale;
                VRPointFontShadow2.transform.localScale = Vector3.one * Vector3.Distance(transform.position, VRPointFontPosition2) * 0.01f * scale;

                // The shoot prompt takes precedence over the look-down prompt. Either one is set
                // at the aim hit, with its current scale multiplied by 1.3 × distance, since the
                // power of 1 leaves the distance unchanged.
                if (VRGunsReloadShoot.gameObject.activeInHierarchy)
                {
                    VRGunsReloadShoot.transform.position = aimHit.point;
                    VRGunsReloadShoot.transform.rotation = transform.rotation;
                    VRGunsReloadShoot.transform.localScale = 1.3f * VRGunsReloadShoot.transform.localScale * Mathf.Pow(Vector3.Distance(transform.position, aimHit.point), 1f);
                }
                else if (VRGunsReloadLookDown.gameObject.activeInHierarchy)
                {
                    VRGunsReloadLookDown.transform.position = aimHit.point;
                    VRGunsReloadLookDown.transform.rotation = transform.rotation;
                    VRGunsReloadLookDown.transform.localScale = 1.3f * VRGunsReloadLookDown.transform.localScale * Mathf.Pow(Vector3.Distance(transform.position, aimHit.point), 1f);
                }
            }
        }
    }

    /// <summary>
    /// Caches the loading screen's parts only when a "Loading" menu parent exists. With NewUI set
    /// it finds the canvas children by path; otherwise it uses Get and the legacy EXIT and DARK
    /// children.
    /// </summary>
    public virtual void InitializeLoading()
    {
        if (MenuParentExists("Loading"))
        {
            if (NewUI != null)
            {
                LoadingMenu = NewUI.transform.Find("Loading").gameObject;
                LoadingAnimation = (Animation)LoadingMenu.GetComponent("Animation");
                LoadingTextUI = (UnityEngine.UI.Text)LoadingMenu.transform.Find("LoadingText").gameObject.GetComponent(typeof(UnityEngine.UI.Text));
                LoadingMatchTextUI = (UnityEngine.UI.Text)LoadingMenu.transform.Find("LoadingMatchText").gameObject.GetComponent(typeof(UnityEngine.UI.Text));
                LoadingButton = (UnityEngine.UI.Button)LoadingMenu.GetComponent(typeof(UnityEngine.UI.Button));
                LoadingImage = (UnityEngine.UI.Image)LoadingMenu.GetComponent(typeof(UnityEngine.UI.Image));
            }
            else
            {
                LoadingMenu = Get("Loading").gameObject;
                LoadingWheel = Get("LoadingWheel").guiTexture;
                LoadingText = Get("LoadingText").guiText;
                LoadingMatchText = Get("LoadingMatchText").guiText;
                LoadingExitButton = GUI.transform.Find("Loading").transform.Find("EXIT").gameObject;
                LoadingDarkButton = GUI.transform.Find("Loading").transform.Find("DARK").gameObject;
            }
        }
    }

    /// <summary>
    /// Plain loading: no interactive button and no dark background. The text is uppercased and the
    /// match line cleared. Each call starts another CycleWheel, and every running one stops once
    /// the loading menu is inactive.
    /// </summary>
    public virtual void Loading(string TheText)
    {
        if (NewUI != null)
        {
            LoadingButton.interactable = false;
            LoadingImage.enabled = false;
            LoadingTextUI.text = TheText.ToUpper();
            LoadingMatchTextUI.text = string.Empty;
        }
        else
        {
            LoadingExitButton.SetActive(false);
            LoadingDarkButton.SetActive(false);
            LoadingText.text = TheText.ToUpper();
            LoadingMatchText.text = string.Empty;
        }
        StartCoroutine(CycleWheel());
    }

    /// <summary>
    /// Same as Loading but with the dark backdrop shown, which is the image on the canvas UI or the
    /// DARK button on the legacy GUI.
    /// </summary>
    public virtual void LoadingDark(string TheText)
    {
        if (NewUI != null)
        {
            LoadingButton.interactable = false;
            LoadingImage.enabled = true;
            LoadingTextUI.text = TheText.ToUpper();
            LoadingMatchTextUI.text = string.Empty;
        }
        else
        {
            LoadingExitButton.SetActive(false);
            LoadingDarkButton.SetActive(true);
            LoadingText.text = TheText.ToUpper();
            LoadingMatchText.text = string.Empty;
        }
        StartCoroutine(CycleWheel());
    }

    /// <summary>
    /// Loading screen that the user can dismiss: the button is interactable on the canvas UI, and
    /// the EXIT button is shown on the legacy GUI.
    /// </summary>
    public virtual void LoadingExit(string TheText)
    {
        if (NewUI != null)
        {
            LoadingButton.interactable = true;
            LoadingImage.enabled = true;
            LoadingTextUI.text = TheText.ToUpper();
            LoadingMatchTextUI.text = string.Empty;
        }
        else
        {
            LoadingExitButton.SetActive(true);
            LoadingDarkButton.SetActive(false);
            LoadingText.text = TheText.ToUpper();
            LoadingMatchText.text = string.Empty;
        }
        StartCoroutine(CycleWheel());
    }

    /// <summary>
    /// Uses only the legacy fields whatever NewUI holds, so it relies on the legacy branch of
    /// InitializeLoading having run. Both lines are uppercased here.
    /// </summary>
    public virtual void LoadingExit(string TheText, string MatchText)
    {
        LoadingExitButton.SetActive(true);
        LoadingDarkButton.SetActive(false);
        LoadingText.text = TheText.ToUpper();
        LoadingMatchText.text = MatchText.ToUpper();
        StartCoroutine(CycleWheel());
    }

    /// <summary>
    /// Sets the match line as given, without uppercasing, unlike the Loading methods.
    /// </summary>
    public virtual void LoadingMatchTextSet(string TheText)
    {
        if (NewUI != null)
        {
            LoadingMatchTextUI.text = TheText;
        }
        else
        {
            LoadingMatchText.text = TheText;
        }
    }

    /// <summary>
    /// Shows the loading menu and pulses its text each frame for as long as the menu stays active
    /// in the hierarchy. Deactivating the menu elsewhere is what ends the loop.
    /// </summary>
    public virtual IEnumerator CycleWheel()
    {
        LoadingMenu.SetActive(true);
        if (NewUI != null)
        {
            LoadingAnimation.Play();
        }

        float Counter = 0;
        while (LoadingMenu.activeInHierarchy)
        {
            // Counter grows 4 radians per second, so ColValue swings between 0.25 and 0.75 with a
            // period of about 1.57 seconds.
            Counter = Counter + Time.deltaTime * 4;
            float ColValue = 0.5f + Mathf.Sin(Counter) * 0.25f;
            if (NewUI != null)
            {
                LoadingTextUI.color = new Color(ColValue, ColValue, ColValue, 1);
                LoadingMatchTextUI.color = LoadingTextUI.color;
            }
            else
            {
                LoadingWheel.color = new Color(ColValue, ColValue, ColValue, 0.5f);
                // Legacy text is lifted by 0.3, giving 0.55 to 1.05 at three-quarter alpha, while
                // the wheel keeps 0.25 to 0.75 at half alpha.
                LoadingText.material.color = new Color(ColValue + 0.3f, ColValue + 0.3f, ColValue + 0.3f, 0.75f);
                LoadingMatchText.material.color = LoadingText.material.color;
            }
            yield return null;
        }
    }

    /// <summary>
    /// Caches popup parts. With NewUI set they are found by path under "Popup", and the head text
    /// is optional and stays unset when absent; otherwise the legacy objects come from Get and
    /// GameObject.Find.
    /// </summary>
    public virtual void InitializePopup()
    {
        if (NewUI != null)
        {
            PopupMenu = NewUI.transform.Find("Popup").gameObject;
            PopupAnimation = (Animation)PopupMenu.GetComponent(typeof(Animation));

            PopupButton1 = (UnityEngine.UI.Button)PopupMenu.transform.Find("PopupButtons/PopupTwo1").gameObject.GetComponent(typeof(UnityEngine.UI.Button));
            PopupButton2 = (UnityEngine.UI.Button)PopupMenu.transform.Find("PopupButtons/PopupTwo2").gameObject.GetComponent(typeof(UnityEngine.UI.Button));
            PopupButton1Text = (UnityEngine.UI.Text)PopupMenu.transform.Find("PopupButtons/PopupTwo1/PopupButton1Text").gameObject.GetComponent(typeof(UnityEngine.UI.Text));
            PopupButton2Text = (UnityEngine.UI.Text)PopupMenu.transform.Find("PopupButtons/PopupTwo2/PopupButton2Text").gameObject.GetComponent(typeof(UnityEngine.UI.Text));
            PopupExitButton = (UnityEngine.UI.Button)PopupMenu.GetComponent(typeof(UnityEngine.UI.Button));
            PopupButtonIcon = (UnityEngine.UI.Image)PopupMenu.transform.Find("PopupButtons/PopupTwo1/PopupButtonIcon").gameObject.GetComponent(typeof(UnityEngine.UI.Image));

            PopupUIText = (UnityEngine.UI.Text)PopupMenu.transform.Find("PopupImage/PopupText").gameObject.GetComponent(typeof(UnityEngine.UI.Text));
            var HeadText = PopupMenu.transform.Find("PopupImage/PopupHeadText");
            if (HeadText != null)
            {
                PopupUIHeadText = (UnityEngine.UI.Text)HeadText.gameObject.GetComponent(typeof(UnityEngine.UI.Text));
            }
        }
        else
        {
            PopupImage = Get("PopupImage").guiTexture;
            PopupHeadText = Get("PopupHeadText").guiText;
            PopupText = Get("PopupText").guiText;
            Popup1Text = Get("Popup1Text").guiText;
            PopupTwo1Text = Get("PopupTwo1Text").guiText;
            PopupTwo2Text = Get("PopupTwo2Text").guiText;
            PopupShareHolder = GameObject.Find("PopupShare");
        }
    }

    /// <summary>
    /// Single-message popup with no head, a no-op callback and no delay.
    /// </summary>
    public virtual void Popup(string TheText)
    {
        Popup(string.Empty, TheText, (SinglePopupCallback)delegate { return; }, 0);
    }

    public virtual void Popup(string TheText, SinglePopupCallback Callback)
    {
        Popup(string.Empty, TheText, Callback, 0);
    }

    /// <summary>
    /// With NewUI set this routes to the main single-callback form. The legacy path sets PopupType
    /// to 0, calls ShoRec with "PopupZero" and shows the text through ShowPopup.
    /// </summary>
    public virtual void Popup(string TheHead, string TheText)
    {
        if (NewUI != null)
        {
            Popup(TheHead, TheText, (SinglePopupCallback)delegate { return; }, 0);
        }
        else
        {
            PopupType = 0;

            ShoRec("PopupZero");
            ShowPopup(TheHead, TheText, string.Empty, false);
        }
    }

    public virtual void Popup(string TheText, float Delay)
    {
        Popup(string.Empty, TheText, (SinglePopupCallback)delegate { return; }, Delay);
    }

    public virtual void Popup(string TheText, SinglePopupCallback Callback, float Delay)
    {
        Popup(string.Empty, TheText, Callback, Delay);
    }

    public virtual void Popup(string TheHead, string TheText, float Delay)
    {
        Popup(TheHead, TheText, (SinglePopupCallback)delegate { return; }, Delay);
    }

    /// <summary>
    /// Main single-button popup. It reads only the canvas-UI fields filled by InitializePopup's
    /// NewUI branch. The icon and both choice buttons are hidden, so only the whole-popup exit
    /// button responds.
    /// </summary>
    public virtual void Popup(string TheHead, string TheText, SinglePopupCallback Callback, float Delay)
    {
        PopupButtonIcon.gameObject.SetActive(false);

        // Old listeners are removed first, so a callback from an earlier popup cannot fire when
        // this one is dismissed; a null callback leaves the button with no listener.
        PopupExitButton.onClick.RemoveAllListeners();
        if (Callback != null)
        {
            PopupExitButton.onClick.AddListener(() => Callback());
        }

        PopupSingleCallback = Callback;

        if (PopupAnimation != null)
        {
            PopupAnimation.Play();
        }
        PopupMenu.SetActive(true);

        PopupButton1.gameObject.SetActive(false);
        PopupButton2.gameObject.SetActive(false);

        // Stopping by name before restarting keeps just one delay timer; the string form of
        // StartCoroutine is what lets StopCoroutine find it by name.
        StopCoroutine("PopupExitDelaySingle");
        StartCoroutine("PopupExitDelaySingle", Delay);

        // When there is no separate head element, head and text are joined: "Error" and "Failed"
        // become "Error. Failed". An empty head leaves the text alone.
        if (PopupUIHeadText != null)
        {
            PopupUIHeadText.text = TheHead;
            PopupUIText.text = TheText;
        }
        else
        {
            if (TheHead != string.Empty)
            {
                PopupUIText.text = TheHead + ". " + TheText;
            }
            else
            {
                PopupUIText.text = TheText;
            }
        }
    }

    /// <summary>
    /// Two-button overloads default the labels to the localized "Yes" and "No", uppercased.
    /// </summary>
    public virtual void Popup(string TheText, DoublePopupCallback Callback)
    {
        Popup(string.Empty, TheText, Loc.L("Yes").ToUpper(), Loc.L("No").ToUpper(), Callback, 0);
    }

    public virtual void Popup(string TheText, DoublePopupCallback Callback, float Delay)
    {
        Popup(string.Empty, TheText, Loc.L("Yes").ToUpper(), Loc.L("No").ToUpper(), Callback, Delay);
    }

    public virtual void Popup(string TheHead, string TheText, DoublePopupCallback Callback)
    {
        Popup(TheHead, TheText, Loc.L("Yes").ToUpper(), Loc.L("No").ToUpper(), Callback, 0);
    }

    public virtual void Popup(string TheHead, string TheText, DoublePopupCallback Callback, float Delay)
    {
        Popup(TheHead, TheText, Loc.L("Yes").ToUpper(), Loc.L("No").ToUpper(), Callback, Delay);
    }

    public virtual void Popup(string TheText, string Button0, string Button1, DoublePopupCallback Callback)
    {
        Popup(string.Empty, TheText, Button0, Button1, Callback, 0);
    }

    public virtual void Popup(string TheText, string Button0, string Button1, DoublePopupCallback Callback, float Delay)
    {
        Popup(string.Empty, TheText, Button0, Button1, Callback, Delay);
    }

    public virtual void Popup(string TheHead, string TheText, string Button0, string Button1, DoublePopupCallback Callback, float Delay)
    {
        // A non-null callback is wrapped as Action<bool>, so DoublePopupCallback must have a
        // matching signature; a null callback stays null. Null is also passed in the slot just
        // before the callback.
        Popup(TheHead, TheText, Button0, Button1, null, Callback == null ? null : new Action<bool>(Callback), Delay);
    }
}
