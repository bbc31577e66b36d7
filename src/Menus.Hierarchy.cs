/*
 * Builds and maintains the menu system in two modes, chosen by whether NewUI is set. For a uGUI
 * canvas it wires Button, InputField and Slider events to record the selected control, and it
 * localizes quoted text. For legacy GUITexture/GUIText menus it scales and anchors each element
 * from layout tokens written into object names, and it sorts objects into shared lists.
 * TraverseMenuHierarchy drives both modes, recursing depth-first and calling ResizeTexture for
 * each texture. In legacy mode DetectResolutionChanges polls the screen size and triggers
 * ResolutionChanged, which restores token-bearing names, replays the traversal against insets
 * saved on the first pass, then cuts names back to their first token.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System;
using System.Collections.Generic;

public partial class Menus : MonoBehaviour
{
    /// <summary>
    /// Depth-first walk: each child is handled, added to MenusArray and then recursed into, so
    /// parents come before their descendants in the lists it fills. Visit order matters because
    /// ResizeTexture matches saved insets to textures by order alone.
    /// </summary>
    public virtual void TraverseMenuHierarchy(Transform Root)
    {

        foreach (Transform Child in Root)
        {
            if (NewUI != null)
            {
                if (RootParents == null)
                    RootParents = new List<GameObject>();


                // Only direct children of MainCanvas become root parents, which HideRootParents
                // later deactivates.
                if (Root == MainCanvas.transform)
                {
                    RootParents.Add(Child.gameObject);
                }



                if (Child.gameObject.GetComponent(typeof(Button)) != null)
                {
                    Button but = Child.gameObject.GetComponent(typeof(Button)) as Button;
                    
                    // The listener stores the first space-separated token of the object name, so a
                    // button named "Play 1,0" records "Play". The click is re-raised only while a
                    // Google VR controller is connected, unlike the input field and slider
                    // listeners below, which raise it whenever there is a subscriber.
                    but.onClick.AddListener(() => {
                        SelectedButton = Child.name.Split(' ')[0];
                        AddResetCall();

 
                        if (GoogleVRControllerInput.IsControllerConnected() && TouchEventsDispatcher.RaiseClick != null)
                        {
                            Debug.Log("raising click!");
                            TouchEventsDispatcher.RaiseClick();
                        }
                    });
                }

                if (Child.gameObject.GetComponent(typeof(InputField)) != null)
                {
                    InputField inputField = Child.gameObject.GetComponent(typeof(InputField)) as InputField;

                    // Fires on every change of the text, so each keystroke updates SelectedButton
                    // and calls AddResetCall.
                    inputField.onValueChange.AddListener((string val) =>
                    {
                        SelectedButton = Child.name.Split(' ')[0];

                        AddResetCall();

                        if(TouchEventsDispatcher.RaiseClick != null)
                        {
                            TouchEventsDispatcher.RaiseClick();
                        }
                    });
                }

                if (Child.gameObject.GetComponent(typeof(Slider)) != null)
                {
                    Slider slider = Child.gameObject.GetComponent(typeof(Slider)) as Slider;

                    // As with the input field, dragging raises this for every value change.
                    slider.onValueChanged.AddListener((float val) =>
                    {
                        SelectedButton = Child.name.Split(' ')[0];

                        AddResetCall();

                        if (TouchEventsDispatcher.RaiseClick != null)
                        {
                            TouchEventsDispatcher.RaiseClick();
                        }
                    });
                }


                if (Child.gameObject.GetComponent(typeof(Text)) != null)
                {
                    Text UIText = Child.gameObject.GetComponent (typeof(Text)) as Text;
                    // Every double-quoted span in the caption is a localization key. Each pass
                    // replaces the first key with Loc.L of it and splits again, stopping once no
                    // quote pair is left. An unpaired quote is left as it is.
                    string[] parts = UIText.text.Split (new char[] {'"'});

                    // Example: text Press "PLAY" splits into 3 parts, and the quoted key is
                    // replaced by Loc.L("PLAY"). Because the key's second letter L equals its
                    // upper case, the whole caption is then upper-cased. A key like "play" keeps
                    // the translation's casing. A second character with no lower case, such as a
                    // digit, also triggers upper-casing.
                    while (parts.Length > 2) {
                        UIText.text = UIText.text.Replace ('\"' + parts [1].ToString () + '\"', Loc.L (parts [1].ToString ()));
                        if (parts [1].ToString ().Length > 1) {

                            if (parts [1].ToString () [1].ToString () == parts [1].ToString () [1].ToString ().ToUpper ()) {
                                UIText.text = UIText.text.ToUpper ();
                            }
                        }
                        parts = UIText.text.Split (new char[] {'"'});
                    }
                }


                // Matched on both its own name and its parent's, so a MoreButtons object under any
                // other parent is not processed.
                if (Child.name == "MoreButtons" && Root.name == "More")
                {
                    ProcessMoreImages(Child);
                }
            }
            else
            {
                // The GUI camera is stored and skipped with continue, so neither it nor anything
                // under it is listed or recursed into.
                if (Child.name == "-GUICamera")
                {
                    GUICamera = Child.gameObject;
                    continue;
                }

                if (Child.gameObject.GetComponent(typeof(GUITexture)) != null)
                {
                    // After the first initialization the Fade texture is skipped entirely,
                    // including recursion, so it is not resized a second time; its saved inset
                    // is passed over so the later textures read their own.
                    if (!FirstMenuInitialization && (Child.gameObject).name == "Fade")
                    {
                        OriginalTextureIndex++;
                        continue;
                    }

                    ResizeTexture(Child.gameObject.GetComponent(typeof(GUITexture)) as GUITexture);


             
            // Every texture except a skipped Fade is listed as a child. Its name tokens after the
            // first are then read: a token starting with B marks a button, and one starting with S
            // marks a scroll.
            ChildrenArray.Add(Child.gameObject);
			string[] parts = (Child.name).Split (new char[] {' '});
                    if (parts.Length > 1) {
                        for (var i = 1; i < parts.Length; i++) {
                            if (parts [i].ToString ().StartsWith ("B")) {
                                ButtonsArray.Add (Child.gameObject);
                                // The comma pieces go to their own array, so the name tokens after
                                // this one are still read from parts.
                                string[] pieces = parts [i].ToString ().Split (new char[] {','});
                                // A B token with extras needs two numbers, so B,1.5,2 gives touch
                                // zone (1.5, 2); a bare B gives (1, 1).
                                if (pieces.Length > 1)
                                    ButtonsTouchZonesArray.Add (new Vector2 (pieces [1].ToFloat (), pieces [2].ToFloat ()));
                                else
                                    ButtonsTouchZonesArray.Add (new Vector2 (1, 1));
                                // A button's direct children are also listed as children here,
                                // before the recursion below visits them.
                                if (Child.childCount != 0) {
                                    foreach (Transform child in Child) {
                                        ChildrenArray.Add (child.gameObject);
                                    }

                                }
                            } else if (parts [i].ToString ().StartsWith ("S")) {
                                ScrollsArray.Add (Child.gameObject);
                                string[] pieces = parts [i].ToString ().Split (new char[] {','});
                                // An S token needs a direction and a limit: S,H,300 stores
                                // horizontal true and limit 300, and any direction other than H is
                                // stored as false.
                                if (pieces [1] == "H") {
                                    ScrollsDirectionArray.Add (true);
                                } else {
                                    ScrollsDirectionArray.Add (false);
                                }
                                ScrollsLimitArray.Add (pieces [2].ToFloat ());
                            }
                        }
                    }
                }
                else if (Child.gameObject.GetComponent(typeof(GUIText)) != null)
                {
                    // Legacy text is rescaled and listed as a child; it gets no button or scroll
                    // parsing.
                    ResizeText(Child.gameObject.GetComponent(typeof(GUIText)) as GUIText);
                    ChildrenArray.Add(Child.gameObject);
                }

                else
                {
                    // Objects with neither a GUITexture nor a GUIText are treated as menu parents.
                    ParentsArray.Add(Child.gameObject);
                }
            }
            MenusArray.Add(Child.gameObject);
            TraverseMenuHierarchy(Child);
        }
   	}



 /// <summary>
 /// With NewUI this coroutine stops at once. Otherwise it never ends: each frame it compares the
 /// screen size with the previous frame's and, on any difference, sends ResolutionChanged to this
 /// GameObject's components.
 /// </summary>
 public virtual IEnumerator DetectResolutionChanges()
    {
		if(NewUI != null)
		   yield break;
		
        // Seeding with the current size keeps the first frame from reporting a change.
        LastScreenWidth = Screen.width;
        LastScreenHeight = Screen.height;

        while (true)
        {
            if (Screen.width != LastScreenWidth || Screen.height != LastScreenHeight)
            {

                SendMessage("ResolutionChanged", SendMessageOptions.DontRequireReceiver);
            }
            LastScreenWidth = Screen.width;
            LastScreenHeight = Screen.height;
            yield return null;
        }
    }



    public virtual void ResolutionChanged()
    {
        // Settings.GetScale runs before the traversal, which reads Settings.Scale inside
        // ResizeTexture.
        Settings.GetScale();

        // Both indices restart at zero so the traversal reads saved positions from the first entry
        // again, in the same visit order as the first pass.
        OriginalTextureIndex = 0;
        OriginalTextIndex = 0;


        // Names are restored to their token-bearing originals because the traversal and
        // ResizeTexture parse layout, button and scroll tokens from them. OriginalMenuNames must
        // be index-aligned with MenuObjects.
        for (int	i = 0; i < MenuObjects.Length; i++)
        {
            MenuObjects[i].name = (OriginalMenuNames[i]);
        }

        TraverseMenuHierarchy(GUI.transform);



        // Afterwards each name is cut back to its first token, so "Play 1,-1 B" becomes "Play".
        for (int i = 0; i < MenuObjects.Length; i++)
        {

            string[] parts = (MenuObjects[i].name).Split(' ');
            MenuObjects[i].name = parts[0].ToString();
        }
    }





    // Public functions



    public static void AddButtonListener(Button Butt, Action<int> Func, int i)
    {
        // Because i is a method parameter, each listener keeps the value passed for it. Calling
        // this in a loop with 0, 1 and 2 gives buttons that call Func(0), Func(1) and Func(2).
        Butt.onClick.AddListener(() =>
        {
            Func(i);
        });
    }




    /// <summary>
    /// True only when SelectedButton is strictly longer than Name and starts with it, compared
    /// case-sensitively. With SelectedButton "Level12", Begins("Level") is true but
    /// Begins("Level12") is false.
    /// </summary>
    public virtual bool Begins(string Name)
    {
        if (SelectedButton.Length > Name.Length && SelectedButton.Substring(0, Name.Length) == Name)
        {
            return true;
        }
        return false;
    }



    /// <summary>
    /// Same strict-prefix rule, tested against BeginningString instead of SelectedButton.
    /// </summary>
    public virtual bool Begins(string Name, string BeginningString)
    {
        if (BeginningString.Length > Name.Length && BeginningString.Substring(0, Name.Length) == Name)
        {
            return true;
        }
        return false;
    }



    /// <summary>
    /// With NewUI only direct children of NewUI are checked, not deeper descendants; otherwise the
    /// Parents array is searched.
    /// </summary>
    public virtual bool MenuParentExists(string Name)
    {
        if (NewUI != null)
        {
            foreach (Transform Child in NewUI.transform)
            {
                if (Child.name == Name)
                    return true;
            }
        }
        else
        {
            for (var i = 0; i < Parents.Length; i++)
            {
                if (Parents[i].name == Name)
                    return true;
            }
        }
        return false;
    }



    /// <summary>
    /// Reads a trailing number of one or two digits from SelectedButton. "Level12" yields 12, while
    /// "Level5" fails on "l5" and falls back to the last character, 5. SelectedButton must be at
    /// least two characters long and end in a digit, or Substring or int.Parse throws.
    /// </summary>
    public virtual int Trim()
    {
        int ReturnInt = 0;

        if (!int.TryParse(SelectedButton.Substring(SelectedButton.Length - 2, 2), out ReturnInt))
        {
            ReturnInt = int.Parse(SelectedButton.Substring(SelectedButton.Length - 1, 1));
        }
        else
        {
            ReturnInt = int.Parse(SelectedButton.Substring(SelectedButton.Length - 2, 2));
        }

        return ReturnInt;
    }



    public virtual void RestartMenus()
    {
        for (var i = 0; i < MenuObjects.Length; i++)
        {
            // OriginalState must be index-aligned with MenuObjects.
            MenuObjects[i].SetActive(OriginalState[i]);
        }
    }

    /// <summary>
    /// RootParents is filled only by TraverseMenuHierarchy in NewUI mode, so that traversal must
    /// run before this is called.
    /// </summary>
    public static void HideRootParents()
    {
        for (int i = 0; i < RootParents.Count; i++)
        {
            RootParents[i].SetActive(false);
        }
    }

    /// <summary>
    /// With NewUI the named object is searched for at any depth, inactive ones included; a missing
    /// name leaves g null, so SetActive throws. In legacy mode the first parent and the first child
    /// with that name are both activated if both exist.
    /// </summary>
    public virtual void Sho(string MenuName)
    {
        if (NewUI != null)
        {
            GameObject g = FindActiveOrInactive(NewUI, MenuName);
            g.SetActive(true);
        }

        else
        {
            for (var i = 0; i < Parents.Length; i++)
            {
                if (MenuName == Parents[i].name)
                {
                    Parents[i].SetActive(true);
                    break;
                }
            }

            for (var i = 0; i < Children.Length; i++)
            {
                if (MenuName == Children[i].name)
                {
                    Children[i].SetActive(true);
                    break;
                }
            }
        }
    }

    public virtual void HoldSho(GameObject Obj)
    {
    }

    /// <summary>
    /// Depth-first, pre-order search: each child is compared before its own subtree, so the first
    /// match in hierarchy order wins. Root itself is never compared. Inactive objects are found
    /// too, because Transform enumeration includes them.
    /// </summary>
    public virtual GameObject FindActiveOrInactive(GameObject Root, string Name)
    {
        foreach (Transform Child in Root.transform)
        {
            if (Child.name == Name)
            {
                return Child.gameObject;
            }
            GameObject Found = FindActiveOrInactive(Child.gameObject, Name);
            if (Found != null)
            {
                return Found;
            }
        }

        return null;
    }

    /// <summary>
    /// The name ALL is special only in legacy mode, where it deactivates every parent; under NewUI
    /// it is looked up like any other name.
    /// </summary>
    public virtual void Hid(string MenuName)
    {
        if (NewUI != null)
        {
            GameObject g = FindActiveOrInactive(NewUI, MenuName);
            g.SetActive(false);
            return;
        }

        if (MenuName == "ALL")
        {
            for (var i = 0; i < Parents.Length; i++)
            {
                Parents[i].SetActive(false);
            }
            return;
        }

        for (var i = 0; i < Parents.Length; i++)
        {
            if (MenuName == Parents[i].name)
            {
                Parents[i].SetActive(false);
                break;
            }
        }

        for (var i = 0; i < Children.Length; i++)
        {
            if (MenuName == Children[i].name)
            {
                Children[i].SetActive(false);
                break;
            }
        }
    }



    /// <summary>
    /// Unlike Sho, this activates every parent with the name, not just the first. It then activates
    /// each descendant that has children of its own.
    /// </summary>
    public virtual void ShoRec(string MenuName)
    {
        if (NewUI != null)
        {
            Debug.LogError("ShoRec() not supported in new UI");
            return;
        }

        for (var i = 0; i < Parents.Length; i++)
        {
            if (MenuName == Parents[i].name)
            {
                Parents[i].SetActive(true);
                TraverseChildren(Parents[i].transform, true);
            }
        }
    }


    public virtual void HidRec(string MenuName)
    {
        if (NewUI != null)
        {
            Debug.LogError("HidRec() not supported in New UI");
            return;
        }

        for (var i = 0; i < Parents.Length; i++)
        {
            if (MenuName == Parents[i].name)
            {
                Parents[i].SetActive(false);
                TraverseChildren(Parents[i].transform, false);
            }
        }
    }



    /// <summary>
    /// Only objects with at least one child are switched, and leaf objects keep their own active
    /// flag. Recursion still visits every level, so leaves show or hide along with their ancestors.
    /// </summary>
    public virtual void TraverseChildren(Transform TheParent, bool MakeActive)
    {
        foreach (Transform Child in TheParent)
        {
            if (Child.childCount != 0)
            {
                Child.gameObject.SetActive(MakeActive);
            }
            TraverseChildren(Child, MakeActive);
        }
    }



    /// <summary>
    /// Searches in three passes: first a child active in the hierarchy, then any child with the
    /// name, then a parent, whose Transform is returned. For a child, its GUITexture is returned
    /// when present, else its GUIText. With NewUI nothing is searched; the method logs and returns
    /// null.
    /// </summary>
    public virtual Component Get(string MenuName)
    {
        if (NewUI != null)
        {
            Debug.LogError("Get() isn't supported by our new UI");
        }

        else
        {


            for (var i = 0; i < Children.Length; i++)
            {

                if (Children[i].activeInHierarchy && Children[i].name == MenuName)
                {
                    if (Children[i].guiTexture)
                        return Children[i].guiTexture;
                    else
                        return Children[i].guiText;
                }
            }
            for (var i = 0; i < Children.Length; i++)
            {

                if (Children[i].name == MenuName)
                {
                    if (Children[i].guiTexture)
                        return Children[i].guiTexture;
                    else
                        return Children[i].guiText;
                }
            }

            for (var i = 0; i < Parents.Length; i++)
            {
                if (Parents[i].name == MenuName)
                {
                    return Parents[i].transform;
                }
            }
        }

        Debug.Log(MenuName + " not found");

        return null;
    }




    /// <summary>
    /// Lays out one legacy GUITexture from tokens in its own and its ancestors' names. It loads the
    /// texture, restores or records the authored pixelInset, then scales the inset and anchors it
    /// to a screen edge or the centre.
    /// </summary>
    public virtual void ResizeTexture(GUITexture Target)
    {
        var parts = (Target.gameObject.name).Split(' ');
        string ImageName = parts[0].ToString();
        if (FirstMenuInitialization == false)
        {
            // On later passes the texture is cleared first, so it stays empty when nothing is
            // loaded below, as for scrolls or an empty image name.
            Target.texture = null;
        }

        // These full-screen overlays are centred on the object's position: 1024 by 768 gives
        // Rect(-512, -384, 1024, 768). They return before touching OriginalTexturePositions, so
        // they use no saved-inset slot in either pass.
        if (ImageName == "EXIT" || ImageName == "DARK")
        {
            Target.pixelInset = new Rect(-Screen.width / 2, -Screen.height / 2, Screen.width, Screen.height);
            Target.texture = DarkTexture;
            GUITexturesArray.Add(Target);
            VRCreateGUI(Target.gameObject, true, true);
            return;
        }

        var IsScroll = false;
        if (parts.Length > 1)
        {
            for (var i = 1; i < parts.Length; i++)
            {
                if (parts[i].ToString().StartsWith("S"))
                {
                    IsScroll = true;
                }
            }
        }

        var X = 0;
        string[] PositionParts = null;
        var PT = Target.transform;
        var SearchingNumber = true;
        // Scans the target's name, then each ancestor's in turn, until a token whose part before
        // the first comma is an integer is found; "1,-1" gives Hor 1 and Ver -1. A quoted token
        // such as 'logo' replaces the image name with logo. The target or an ancestor must carry a
        // position token, since the loop has no other exit.
        while (SearchingNumber == true)
        {
            for (var i = 1; i < parts.Length; i++)
            {
                if (parts[i].ToString().StartsWith("'"))
                {
                    ImageName = (parts[i].ToString().Substring(1, parts[i].ToString().Length - 2));
                }

                if (int.TryParse(parts[i].ToString().Split(',')[0], out X))
                {
                    PositionParts = parts[i].ToString().Split(',');
                    SearchingNumber = false;
                }
            }
            PT = PT.parent.transform;
            parts = ((PT).name).Split(' ');
        }


        var	Hor = int.Parse(PositionParts[0]);
        var Ver = int.Parse(PositionParts[1]);


        Texture2D LocalizedTexture = null;
        var Scalar = Settings.Scale;

        if (ImageName == "MORE")
        {
            ImageName = ProcessMoreImage(Target);
        }


        if (IsScroll == false)
        {
            if (Settings.Language != "English")
            {
                // Non-English lookups first try Localization/<language>/<name><suffix>, and with
                // suffix @2x~ipad a miss falls back to the unlocalized <name>@2x. If nothing is
                // found, or the language is English, <name><suffix> is tried, with the same @2x
                // fallback.
                LocalizedTexture = (Texture2D)Resources.Load("Localization/" + Settings.Language + "/" + ImageName + Settings.Suffix);
                if (LocalizedTexture == null && Settings.Suffix == "@2x~ipad")
                {
                    LocalizedTexture = (Texture2D)Resources.Load(ImageName + "@2x");	
                }
            }
            if (LocalizedTexture == null)
            {
                LocalizedTexture = (Texture2D)Resources.Load(ImageName + Settings.Suffix);


                if (LocalizedTexture == null && Settings.Suffix == "@2x~ipad")
                {
                    LocalizedTexture = (Texture2D)Resources.Load(ImageName + "@2x");	
                }
            }


            if (ImageName != "")
            {
                if (LocalizedTexture == null)
                {
                    Debug.LogError("Couldn't find texture with name: " + ImageName);
                }

                var	OriginalSize = new Vector2(LocalizedTexture.width, LocalizedTexture.height);
                Target.texture = LocalizedTexture;
            }
        }

        // The first pass records each authored inset in visit order, and later passes read them
        // back by OriginalTextureIndex. The hierarchy and its order must therefore stay the same
        // between passes.
        if (FirstMenuInitialization)
        {
            OriginalTexturePositions.Add(Target.pixelInset);
        }
        else
        {
            Target.pixelInset = (Rect)OriginalTexturePositions[OriginalTextureIndex];
            OriginalTextureIndex++;
        }


        // HalfX and HalfY are half the authored size, truncated to int. The scaled size is half
        // the authored size times Scalar, so authored values are treated as twice the reference
        // scale.
        var HalfX = (int)(Target.pixelInset.width / 2);
        var HalfY = (int)(Target.pixelInset.height / 2);
        Rect Inset = Target.pixelInset;
        Inset.width = Inset.width / 2 * Scalar;
        Inset.height = Inset.height / 2 * Scalar;

        var	refWidth = 480;
        var	refHeight = 320;

        if (App.IsPortrait)
        {
            refWidth = 320;
            refHeight = 480;
        }

        var realwidth = Screen.width;
        var realheight = Screen.height;

        // In VR the layout uses a virtual 480 by 320 screen scaled by Scalar, ignoring
        // App.IsPortrait, instead of the real screen size.
        if(IsVR)
        {
            realwidth = (int)(480 * Scalar);
            realheight = (int)(320 * Scalar);
        }

        // Case -1 keeps the authored gap to the left edge, scaled by Scalar/2: with Scalar 1, a
        // 480 screen and authored x -470, x becomes -240 - (-480 + 470)/2 = -235. Case 0 centres:
        // authored x -50 and width 100 give width 50 and x (-50 + 25)/2 - 12.5 = -25. Case 1 keeps
        // the gap to the right edge: authored x 370 and width 100 give 240 - (480 - 370 - 50)/2 -
        // 25 = 185, with the right edge 5 from the screen's. Any other value leaves x unscaled.
        switch (Hor)
        {
            case -1:
                Inset.x = -realwidth / 2 - (-refWidth - Inset.x) * Scalar / 2;
                break;
            case 0:
                Inset.x = (Inset.x + HalfX / 2) * Scalar / 2 - Inset.width / 4;
                break;
            case 1:
                Inset.x = realwidth / 2 - (refWidth - Inset.x - HalfX) * Scalar / 2 - Inset.width / 2;
                break;

        }

        // Vertical anchoring mirrors the horizontal cases using refHeight, realheight and HalfY,
        // with -1 for the bottom edge and 1 for the top.
        switch (Ver)
        {
            case -1:
                Inset.y = -realheight / 2 - (-refHeight - Inset.y) * Scalar / 2;
                break;
            case 0:
                Inset.y = (Inset.y + HalfY / 2) * Scalar / 2 - Inset.height / 4;
                break;
            case 1:
                Inset.y = realheight / 2 - (refHeight - Inset.y - HalfY) * Scalar / 2 - Inset.height / 2;
                break;
        }

        Target.pixelInset = Inset;

        // Registered with VRCreateGUI's third argument false, unlike the full-screen overlays
        // above.
        GUITexturesArray.Add(Target);
        VRCreateGUI(Target.gameObject, true, false);
    }
}
