// The host's part (what Unity does with the game's scene): builds the main object, states the few
// scene values the scripts depend on, runs frames and turns typed commands into what a user does.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

public static class Host
{
    public static GameObject Main;

    /// <summary>Creates the main object as the scene holds it and loads it; Start runs on the first frame.</summary>
    public static void Load()
    {
        Engine.Reset();
        Main = Engine.CreateSceneObject("Main");
        Main.AddComponent<Camera>();
        Main.AddComponent<AudioListener>();
        Game game = Main.AddComponent<Game>();
        Menus menus = Main.AddComponent<Menus>();
        Main.AddComponent<Splash>();   // the start-up time check
        // The canvas holds the loading screen, which InitializeLoading looks for by name (MenuParentExists) before using it.
        menus.MainCanvas = (GameObject)Engine.BlankObject(typeof(GameObject), "MainCanvas");
        menus.MainCanvas.transform.Find("Loading");
        SizeArrays(game);
        Engine.AddToScene(Main);
        Prefabs(game);
        Listeners(game);
        Galleries(game);
    }

    // The scene's array lengths (the inspector's values): tools, conditions, upgrades, boosts, tabs, art and sounds.
    static void SizeArrays(Game game)
    {
        game.Tools = new GameObject[4]; game.ToolButtons = new Button[4]; game.ToolTexts = new Text[4];
        game.ToolConditionButtons = new Button[3]; game.ToolConditionTexts = new Text[3];
        game.ToolUpgradeButtons = new Button[6]; game.ToolUpgradeTexts = new Text[6]; game.ToolUpgradeTools = new Sprite[6];
        game.ToolTextures = new Texture2D[6]; game.ToolStrengthTextures = new Texture2D[3];
        game.PowerupButtons = new Button[5]; game.PowerupButtonImages = new Image[5]; game.PowerupButtonBases = new Image[5];
        game.PowerupButtonTimers = new Text[5]; game.BoostPrefabs = new GameObject[5];
        game.ToolCategoryTabs = new Button[2]; game.StoneCategoryTabs = new Button[2]; game.ArtifactCategoryTabs = new Button[2];
        game.CrewOutCategoryTabs = new Button[3]; game.CrewInCategoryTabs = new Button[3];
        game.StoneStatueSprites = new Sprite[5]; game.CrewIcons = new Sprite[8]; game.TradeIAPImages = new Sprite[4];
        game.TradeTraderImages = new Sprite[4]; game.ConquestRaidImages = new Sprite[2];
        game.BossTextures = new Texture2D[3]; game.BossSongs = new AudioClip[2]; game.BossClips = new AudioClip[2];
        game.BossHitClips = new AudioClip[2]; game.PickupClips = new AudioClip[2]; game.Songs = new AudioClip[2];
        game.CreateSources = new AudioSource[3]; game.CreateClips = new AudioClip[2]; game.BuildingClips = new AudioClip[2];
        game.TrumpetClips = new AudioClip[2]; game.TrumpetSources = new AudioSource[2];
    }

    // The prefabs' layers and colliders: 29 blocks, 28 pickups, 26 the video chest, 30 the boss; the scene's fog end.
    static void Prefabs(Game game)
    {
        RenderSettings.fogEndDistance = 16;
        Main.transform.position = new Vector3(0, 4, 0);   // the camera starts above ground, over the first row
        game.Block.layer = 29; game.Block.AddComponent<BoxCollider>(); game.Block.GetComponent<MeshFilter>().sharedMesh = Cube();
        Engine.Prefab(game.Block);
        for (int i = 0; i < game.BoostPrefabs.Length; i++) game.BoostPrefabs[i].name = i.ToString();   // a boost pickup's name is its kind
        // A pickup's model (the film reel's too) is its child on layer 28 (GatherPickup looks for it), with a collider and mesh.
        foreach (GameObject pickup in new[] { game.GoldPickup, game.RubyPickup, game.StonePickup, game.FossilPickup, game.OilPickup, game.VideoPickup }.Concat(game.BoostPrefabs))
        {
            Transform model = pickup.transform.Find("Model");
            model.gameObject.layer = 28; model.gameObject.AddComponent<BoxCollider>();
            model.GetComponent<MeshFilter>().sharedMesh = Cube();
            Engine.Prefab(pickup);
        }
        // The video chest (26) waits hidden in front of the camera until a watched video brings it out.
        game.VideoChest.SetParent(Main.transform); game.VideoChest.localPosition = new Vector3(0, 0, 2);
        game.VideoChest.gameObject.layer = 26; game.VideoChest.gameObject.AddComponent<BoxCollider>(); game.VideoChest.gameObject.SetActive(false);
        // The unlock rows: the cost label (GainedTradeUpgrade reads the trade cost from it; the others are rewritten after
        // their first check), the cost icon (UpdatePurchaseRow tells stone from rubies by it) and the button's persistent listener.
        var unlocks = new (GameObject row, string cost, Sprite icon, UnityEngine.Events.UnityAction gained)[] {
            (game.StatueRow, "-5000", game.StoneSprite, game.GainedStatueUpgrade), (game.CrewRow, "-250", game.StoneSprite, game.GainedCrewUpgrade),
            (game.OilRow, "-1000", game.StoneSprite, game.GainedOilUpgrade), (game.TradeRow, "100", game.StoneSprite, game.GainedTradeUpgrade),
            (game.StoneSculptorRow, "-1", game.RubySprite, game.AddSculptor) };
        foreach (var (row, cost, icon, gained) in unlocks)
        {
            row.transform.Find("PurchaseCenter/Requirements/Amount0").GetComponent<Text>().text = cost;
            row.transform.Find("PurchaseCenter/Requirements/Image0").GetComponent<Image>().sprite = icon;
            row.transform.Find("PurchaseButtonPositive").GetComponent<Button>().onClick.AddPersistentListener(gained);
        }
        for (int i = 0; i < 10; i++) game.PlusesMenu.transform.Find("Plus" + i);   // the floating "+N" labels under PlusesMenu
        game.Boss.layer = 30; game.Boss.AddComponent<BoxCollider>(); game.Boss.SetActive(false);   // hidden until a fight
        // The popup is one in the scene: Game's popup button and text are the Menus popup's (MainCanvas/Popup); the name entry shows in its label.
        Transform popup = Main.GetComponent<Menus>().MainCanvas.transform.Find("Popup");
        game.PopupButton1 = popup.Find("PopupButtons/PopupTwo1").GetComponent<Button>();
        game.PopupText = popup.Find("PopupImage/PopupText").GetComponent<Text>();
        game.PopupNameEntry.textComponent = game.PopupNameEntryText;
        // Its buttons and its face close it (their persistent listener), before the code's own callback runs.
        foreach (Button close in new[] { game.PopupButton1, popup.Find("PopupButtons/PopupTwo2").GetComponent<Button>(), popup.GetComponent<Button>() })
            close.onClick.AddPersistentListener(() => popup.gameObject.SetActive(false));
        // The oil row's title names its other need (UpdatePurchaseRow turns it red while the player is in no clan).
        game.OilRow.transform.Find("PurchaseCenter/PurchaseCenterTop").GetComponent<Text>().text = "CLAN REQUIRED";
    }

    // The scene's persistent listeners and inspector values of the profile pane: the link code field and its submit, the
    // delivery button; scores post to the game's own boards.
    static void Listeners(Game game)
    {
        game.CivLinkInput.onValueChanged.AddListener(_ => game.CivLinkCheck());
        game.CivLinkButton.onClick.AddListener(game.CivLinkSubmit);
        game.ProfileCivDeliverButton.onClick.AddListener(game.ProfileCivDeliver);
        Main.GetComponent<Menus>().UseEvbebexLeaderboards = true;
    }

    // The cube mesh of the block prefab: Unity's primitive cube, 24 vertices in its order (4, 5, 8 and 9 are the top face),
    // white vertex colours (the shading lighting rewrites; a pickup landing on a block not yet lit reads them).
    static Mesh Cube()
    {
        float[] v = { 1, -1, 1, -1, -1, 1, 1, 1, 1, -1, 1, 1, 1, 1, -1, -1, 1, -1, 1, -1, -1, -1, -1, -1, 1, 1, 1, -1, 1, 1, 1, 1, -1, -1, 1, -1,
            1, -1, -1, 1, -1, 1, -1, -1, 1, -1, -1, -1, -1, -1, 1, -1, 1, 1, -1, 1, -1, -1, -1, -1, 1, -1, -1, 1, 1, -1, 1, 1, 1, 1, -1, 1 };
        return new Mesh { vertices = Enumerable.Range(0, 24).Select(i => new Vector3(v[3 * i], v[3 * i + 1], v[3 * i + 2]) * 0.5f).ToArray(), colors = Enumerable.Repeat(Color.white, 24).ToArray() };
    }

    /// <summary>Runs one typed command; returns false on "quit".</summary>
    public static bool Command(string line, TextWriter output)
    {
        string[] words = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) return true;
        switch (words[0])
        {
            case "frames": Engine.RunFrames(int.Parse(words[1])); break;
            case "tap": Engine.Tap(float.Parse(words[1]), float.Parse(words[2])); Engine.RunFrames(2); break;
            case "click":
                // A second word picks, among buttons of one name, the one whose row (its parent) shows a text with that word.
                Button button = Active<Button>().FirstOrDefault(b => b.name == words[1] && (words.Length < 3 || b.transform.parent.gameObject
                    .GetComponentsInChildren(typeof(Text), false).Any(t => ((Text)t).text.Split().Contains(words[2]))));
                if (button == null) output.WriteLine("no button " + words[1]);
                else if (!button.interactable) output.WriteLine("button " + words[1] + " is not interactable"); else { button.onClick.Invoke(); Engine.RunFrame(); }
                break;
            case "send": Send(words[1], words.Length > 2 ? string.Join(" ", words.Skip(2)) : null); Engine.RunFrame(); break;
            case "type":
                InputField field = Active<InputField>().FirstOrDefault(f => f.name == words[1]);
                if (field == null) output.WriteLine("no field " + words[1]); else { field.text = words.Length > 2 ? words[2] : ""; Engine.RunFrame(); }
                break;
            case "show":
                foreach (Text text in Active<Text>().Where(t => !string.IsNullOrEmpty(t.text)))
                    output.WriteLine(text.name + ": " + text.text.Replace("\n", " / "));
                break;
            case "quit": return false;
            default: output.WriteLine("commands: frames N | tap X Y | click NAME [WORD] | send METHOD [ARG] | type NAME TEXT | show | quit"); break;
        }
        return true;
    }

    // What a scene button's persistent listener does: call a method of the main object, its argument given in the editor.
    static void Send(string method, string arg)
    {
        MethodInfo m = Main.GetComponents<MonoBehaviour>().Select(c => c.GetType().GetMethod(method, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance))
            .FirstOrDefault(x => x != null);
        ParameterInfo[] ps = m == null ? new ParameterInfo[0] : m.GetParameters();
        if (arg == null || ps.Length == 0) Main.SendMessage(method);
        else Main.SendMessage(method, Convert.ChangeType(arg, ps[0].ParameterType, System.Globalization.CultureInfo.InvariantCulture));
    }

    static T[] Active<T>() where T : Component =>
        Engine.Objects.Where(o => o.activeInHierarchy).SelectMany(o => o.GetComponents<T>()).ToArray();

    // The scene's artifacts, Artifact0 and on (Game.Start collects them): each holds its model on layer 28, named after
    // the artifact, with the mesh under it; the gallery's panel template holds the star image; the stone list's template
    // holds the stone's icon, name and description; the excavate button's listener.
    static void Galleries(Game game)
    {
        string[] names = { "Urn", "Mask", "Idol", "Coin", "Horn", "Bowl" };
        for (int i = 0; i < names.Length; i++)
        {
            GameObject model = new GameObject(names[i]) { layer = 28 };
            model.AddComponent<BoxCollider>();
            model.transform.SetParent(new GameObject("Artifact" + i).transform);
            new GameObject("Mesh").AddComponent<MeshRenderer>().transform.SetParent(model.transform);
        }
        new GameObject("Star").AddComponent<Image>().transform.SetParent(game.Artifact3DPanel.transform);
        new GameObject("StoneIcon").AddComponent<MeshRenderer>().transform.SetParent(game.StoneButtonPanel.transform);
        new GameObject("StoneName").AddComponent<Text>().transform.SetParent(game.StoneButtonPanel.transform);
        new GameObject("StoneDescription").AddComponent<Text>().transform.SetParent(game.StoneButtonPanel.transform);
        game.ArtifactExcavateButton.onClick.AddListener(game.ArtifactExcavate);
    }
}
