/*
 * Holds the state of the Game component: static fields shared across every instance, public fields
 * that Unity serializes so scene objects, prefabs, sprites, shaders, audio and UI widgets can be
 * assigned in the Inspector, and private counters, flags, lists and lookup arrays with their
 * starting values. Four read-only properties expose values computed when read, two of them taken
 * from the Saver store each time. Arrays of names and powers are indexed by small integer fields
 * such as CurrentTool and ToolTypeVisible, so those integers must stay within each array's length.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

[System.Serializable]
public partial class Game : MonoBehaviour
{

    /// <summary>
    /// Static, so Unity does not serialize it and one slot is shared by every Game instance. It
    /// holds null until something assigns it.
    /// </summary>
    public static Game TheGame;
    /// <summary>
    /// The build's version, as sent with the civ summary request; CrewCreate sends the same.
    /// </summary>
    public string BundleVersion = "111.1";
    /// <summary>
    /// The three static dictionaries start null. Each must be created before its first lookup or
    /// insert, or the access throws a NullReferenceException.
    /// </summary>
    public static Dictionary<VoxPos, Voxel> TargetDictionary;
    public static Dictionary<int, Type> TypeDictionary;
    public static Dictionary<int, Material> PickupStoneDictionary;
    /// <summary>
    /// Type index of burning blocks (Mats[13]); -99: no type burns.
    /// </summary>
    int fire = -99;
    public Transform TargetSet;
    public GameObject Block;
    /// <summary>
    /// Kept as a float so it can be multiplied into world positions without a cast. At 1f, one
    /// block occupies one Unity unit.
    /// </summary>
    float BlockSize = 1f;

    public Transform GrassSet;
    public GameObject GrassBlock;
    /// <summary>
    /// Deepest and Highest start at 0. OriginalDeepest is a separate copy, so Deepest can change
    /// while the starting value stays available.
    /// </summary>
    int Deepest = 0;
    int OriginalDeepest = 0;
    int Highest = 0;
    Material[] DirtMats;
    public Texture2D DamageTexture;
    public Shader BlockShader;

    float EndSpot = 0;
    /// <summary>
    /// Both are floats that start at 0 and 5. They are private, so Unity does not serialize them
    /// and these initializers apply on every load.
    /// </summary>
    float UsableDepth = 5;

    bool AtBoss = false;
    /// <summary>
    /// All four sway vectors start with the same components, (-10, 10). They are separate Vector2
    /// values, so changing one leaves the others unchanged.
    /// </summary>
    Vector2 CameraSway = new Vector2(-10, 10);
    Vector2 CameraSway2 = new Vector2(-10, 10);
    Vector2 CameraSwayUsable = new Vector2(-10, 10);
    Vector2 CameraSwayUsable2 = new Vector2(-10, 10);
    float CameraSwayFactor = 0;
    float CameraSwaySpeed = 5;

    float CameraMoveFactor = 0f;
    float CameraLookFactor = 0f;

    public GameObject Boss;

    /// <summary>
    /// BossHealth and BossHealthTotal start at 1, not 0. A ratio BossHealth / BossHealthTotal
    /// therefore reads 1 before a boss is set up, instead of the NaN that 0f / 0f gives for floats.
    /// </summary>
    float BossHealth = 1;
    float BossHealthTotal = 1;
    float BossCount = 0;
    int NextBossToFight = 0;

    public GameObject FragmentsPrefab;
    public GameObject FragmentPrefab;
    /// <summary>
    /// Neither list is created here. Both stay null until assigned, so calling Add or Count before
    /// then throws.
    /// </summary>
    List<GameObject> Fragments;
    List<GameObject> Fragment;
    int CurrentFragmentYou;

    public GameObject GoldPickup;
    public GameObject RubyPickup;
    public GameObject StonePickup;
    public GameObject FossilPickup;
    public GameObject OilPickup;
    public GameObject VideoPickup;

    public Shader PickupShader;

    GameObject DrillTarget;

    /// <summary>
    /// Public static and set to -1, a value outside the non-negative range that array indices use.
    /// It is shared by all instances and survives scene reloads within the same app domain.
    /// </summary>
    public static int ReqXStart = -1;
    public GameObject Drill;
    public GameObject DrillObj;

    List<Vector3> DestroyedBlockList;

    int PreviousLevel = 0;

    public Image TapOilIcon;

    List<GameObject> ArtifactPrefabs;
    public Shader ArtifactShinyShader;
    public Shader ArtifactDiffuseShader;
    public Shader ArtifactSolidShader;
    public Cubemap ArtifactCubeMap;

    Vector2 StartingPosition = Vector2.zero;

    string StartingArtifact = "";

    public Material ToolMaterial;
    public Texture2D[] ToolTextures;
    /// <summary>
    /// The three name tables have 3, 4 and 4 entries, so valid indices are 0–2, 0–3 and 0–3. For
    /// example, ToolNames[2] is "Truck" and ToolConditions[3] is "Diamond". Any index used with
    /// them must stay in these ranges or an IndexOutOfRangeException follows.
    /// </summary>
    string[] ToolNames = { "Handheld", "Dragline", "Truck" };
    string[] ToolTypes = { "Stick", "Shovel", "Pickaxe", "Drill" };
    string[] ToolConditions = { "Wooden", "Iron", "Steel", "Diamond" };
    /// <summary>
    /// CurrentTool and TargetTool both start at 0. Kept as two fields, the selected value and the
    /// one being moved toward can differ.
    /// </summary>
    int CurrentTool = 0;
    int TargetTool = 0;
    /// <summary>
    /// Static, so the selected menu is shared across instances and is not reset by the Inspector.
    /// It starts at Menus.Profile.
    /// </summary>
    public static Menus Menu = Menus.Profile;
    bool BingThisFrame;

    int Combo;

    public Transform VideoChest;

    float PowerupAutoDelay = 0;
    float PowerupAutoDelayWait = 1f;

    public ParticleSystem Dynamite;
    public Sprite StoneSprite;
    public Sprite RubySprite;

    int LastType = 0;

    public Material StatueIncompleteMaterial;
    Image[] StoneStatueCompletedImages;

    bool UltraTap = false;
    bool BossDiedCatch = false;
    bool IsCritical = false;

    public AudioSource BoostUsedSource;
    public AudioSource CriticalSource;
    public AudioSource ToolUpgradeSource;
    public AudioSource DynamiteSource;
    public AudioSource ExcavateSource;

    public Transform ExcavateCrate;

    /// <summary>
    /// Six flags, indices 0–5, all off at start. Any index outside that range throws.
    /// </summary>
    bool[] PowerupsActive = { false, false, false, false, false, false };
    float OilProgress = 0;
    bool RaidActive = false;
    int RaidDuration = 0;
    int OilStolen = 0;
    bool AllowOilPumpButtonPress = true;
    /// <summary>
    /// Integer cost starting at 7500. Being private and not serialized, it resets to 7500 on each
    /// load.
    /// </summary>
    int BoostResetCost = 7500;

    int ToolVisible = 0;
    /// <summary>
    /// ToolTypeVisible indexes ToolTypes, so its starting value 2 selects "Pickaxe". ToolVisible at
    /// 0 indexes ToolNames and selects "Handheld".
    /// </summary>
    int ToolTypeVisible = 2;
    int ToolConditionVisible = 0;
    int ToolRubyCost = 0;
    /// <summary>
    /// Starts at -1 rather than 0, so a first real reading of 0 can be told apart from "nothing
    /// saved yet".
    /// </summary>
    float ToolPowerSaved = -1;

    public GameObject BossQuitButton;

    int ArtifactCategory = 0;

    float DrillDelay = 0;

    /// <summary>
    /// Static lists shared by all instances. Both start null, and PickupsPool is kept separate from
    /// Pickups.
    /// </summary>
    public static List<GameObject> Pickups;
	public static List<GameObject> PickupsPool;
    GameObject PickupsParent;

    int PickupsOnLevel3 = 0;

    int BoostFound = 0;

    int ResourceBeingNamed = 0;

    bool GettingResources = false;

	/// <summary>
	/// TimeSinceLastResourceGet counts up from 0. ResourcesToGetAtATime fixes the batch size at 10.
	/// </summary>
	int TimeSinceLastResourceGet = 0;
	int ResourcesToGetAtATime = 10;

    public ParticleSystem SmashParticles;
    public ParticleSystem SplashParticles;
    public ParticleSystem CriticalExplosion;

    public Material GrassFlashMat;

    public GameObject[] BoostPrefabs;

    public GameObject ToolButtonsMenu;

    public Text OilRaidButtonText;

    public Texture2D[] ToolStrengthTextures;
    public Material ToolBlueMat;
    public Material ToolRedMat;

    public Sprite TradeBoostsSprite;
    public Sprite TradeProSprite;

    public Text StoneSculptorRequirement;

    /// <summary>
    /// Private flag, false on every load because Unity does not serialize private fields.
    /// </summary>
    bool Inited = false;

    public GameObject BottomButtonArtifacts;
    public GameObject ArtifactsTapText;
    public GameObject StoneTapText;
    public GameObject Stone3DPanel;
    public Transform PopupFilmReel;

    public Texture2D[] BossTextures;
    public Material BossMat;

    public GameObject ToolUpgradeBuyNotification;
    public GameObject ToolUpgradeOreNotification;

    public Toggle CrewMottoPrivacy;

    public Button ToolHarden;

    public GameObject BottomButtonTools;

    public GameObject NamingStoneStone;

    public GameObject ToolBoostNotification;
    public Text ToolUpgradeButtonTitle;

    public Button CrewCivSubmit;
    public InputField CrewCivInput;

    public Button PlunderExitButton;

    public AudioSource PlunderSource;

    public Camera PlunderCamera;
    public GameObject PlunderMenu;
    public Text PlunderOil;
    public Text PlunderTitle;
    public Text OilGainedValue;
    public Text OilWinRatio;
    public Text OilTapText;
    public Sprite OilPumpSprite;
    public Sprite OilPumpPressedSprite;
    public Image OilPumpOpp;
    public Text OilTimer;
    public Text OilStolenValue;
    public RectTransform OilPipeBulge;
    public RectTransform OilPipeBulgePanel;

    Transform CameraTarget;
    Transform CameraTarget2;
    float CameraTargetRatio = 0;
    Vector3 CameraTargetLast;
    Vector3 CameraTargetLook;
    Vector3 CameraTargetRotation;
    int CameraLookState = 0;
    float CameraTargetZoom = 0;
    bool BarrierFound = false;

    bool YouDied = false;
    int NextTool = 0;
    int NextUpgrade = 0;
    int NextCondition = 0;
    int CurrentHighestTool = 0;
    /// <summary>
    /// The highest upgrade and condition start at -1, below every valid array index, while the
    /// highest tool starts at 0. With these starting values, index 0 already counts as reached for
    /// tools, but no upgrade or condition does.
    /// </summary>
    int CurrentHighestUpgrade = -1;
    int CurrentHighestCondition = -1;
    /// <summary>
    /// Public static int. It defaults to 0 and is shared across instances.
    /// </summary>
    static public int ReVerifySubtraction;
    int PreviousSong = -1;
    bool EnteringPopupName = false;

    bool AllowBossAttack = false;

    public Text ArtifactSoloBackdropName;
    public Text ArtifactSoloBackdropOwners;
    public GameObject ArtifactSoloBackdrop;
    public Button ArtifactExcavateButton;
    public Text ArtifactExcavateCost;

    int ArtifactSoloIndex = 0;

    bool IsArtifact = false;

    public Text TradeTraderBonusValue;
    public Text TradeTraderTimer;
    public GameObject TradeTrader;
    public Sprite TradeRateSprite;
    public Sprite TradeFacebookSprite;
    public Sprite TradeTwitterSprite;

    public GameObject TradeAdsRemoved;

    RectTransform BossNameRect;

    int[] CachedDepths;

    /// <summary>
    /// These three statics are shared by every instance and default to 0 and 0f. They keep their
    /// values across scene loads within the same app domain.
    /// </summary>
    public static float ToolCurve;
    public static int EffectiveLevel;
    public static int PlaysOfLevelCached;

    public Transform TradePanel;
    public Transform Shovel;

    public Button[] ToolCategoryTabs;
    public GameObject ToolToolsMenu;
    public GameObject ToolBoostsMenu;
    public GameObject TapPowerupsMenu;

    public Button[] PowerupButtons;
    public Image[] PowerupButtonImages;
    public Image[] PowerupButtonBases;
    public Text[] PowerupButtonTimers;

    /// <summary>
    /// AsyncRaid starts off, and AsyncRaidTimePassed counts from 0.
    /// </summary>
    bool AsyncRaid = false;
    int AsyncRaidTimePassed = 0;

    public GameObject ArtifactsOwnedMenu;
    public GameObject ArtifactsExcavateMenu;

    public GameObject Artifact3DPanel;

    public Text ArtifactsCollectedRegular;
    public Text ArtifactsCollectedShiny;
    public Text ArtifactsFormula;
    public Text ArtifactsPower;



    public InputField CrewChatInput;
    public GameObject CrewChatMessageObject;

    public Camera CameraUI;

    public GameObject CrewRow;
    public GameObject TradeRow;
    public GameObject OilRow;
    public GameObject StatueRow;

    public Text StatueRowReq;

    public Button StatueRowButton;

    public GameObject ConquestRaidMenu;
    public GameObject OilMenu;
    public Button OilRaidButton;
    public VerticalLayoutGroup ConquestRaidAdjustAlign;
    public Text ConquestRaidCivName;
    public Text ConquestRaidRulerName;
    public Image ConquestRaidCrewIcon;
    public Text ConquestRaidCrewTag;

    public Button StoneStatueCompleteButton;

    public Button StoneSculptorPauseButton;
    public Sprite StoneSculptorPauseSprite;
    public Sprite StoneSculptorResumeSprite;
    public Image StoneSculptorPauseImage;
    public Text StoneSculptorPauseText;

    public GameObject StoneStatueInProgressMenu;
    public Text StoneStatueFormula;
    public Text StoneStatuePower;
    public Text StoneStatueCompletedValue;
    public Text StoneStatueProgress;
    public Text StoneStatueRequired;

    public GameObject StoneSculptorRow;

    public Image StoneStatue;
    public RectTransform StoneStatueRect;
    public RectTransform StoneStatueMask;
    public Image StoneStatueDark;

    public GameObject StoneCollectionMenu;
    public GameObject StoneStatueMenu;
    public GameObject StoneStatuePanel;
    public GameObject StoneStatueCompleted;

    public Sprite[] StoneStatueSprites;

    public Button[] StoneCategoryTabs;

    int StatueReq = 0;

    bool ShowedStatueNotification = false;
    bool ShowedUpgradeNotification = false;
    public Text TapCombo;
    public RectTransform TapComboRect;


    public GameObject BossMenu;
    public Image BossBox;
    public Text BossTitle;
    public Text BossName;
    public Image BossSkull;
    public RectTransform BossTitlePanel;
    public Camera UICamera;
    public Image CanvasWood;

    public GameObject TapDigMenu;
    public GameObject TapBossMenu;
    public Text TapDepth;
    public Text TapRubyValue;
    public Text TapToolValue;
    public Text TapOilValue;
    public Text TapStoneValue;
    public Text TapFossilValue;
    public RectTransform TapMinerParent;
    public RectTransform TapMiner;
    public Text TapLevel;
    public RectTransform TapBossTimeFill;
    public RectTransform TapBossFill;
    public Text TapBossName;
    public Text TapBossHP;
    public Text TapBossTimer;


    /// <summary>
    /// Starts at 9001, not 0, so a comparison against an elapsed-time threshold is already past it
    /// on the first check.
    /// </summary>
    int TimeSinceVideo = 9001;

    int SculptorCost = 0;

    public GameObject StoneButtonPanel;
    public Transform ArtifactPanel;

    public Camera CameraOrtho;

	public GameObject CivLinkMenu;
	public InputField CivLinkInput;
	public Button CivLinkButton;

    public GameObject ProfileLinkCivCrafterMenu;

    public GameObject ProfileCivDeliverMenu;
    public Button ProfileCivDeliverButton;
    public Text ProfileCivDeliverButtonText;
    public Text ProfileCivDeliverStone;
    public Text ProfileCivDeliverGold;

    public GameObject ProfileBannerMenu;

    public Button[] ArtifactCategoryTabs;
    
    public Text ToolPowerTitles;
    public Text ToolPowerValues;
    public Text ToolPowerTotal;
    public GameObject[] Tools;
    public Button[] ToolButtons;
    public Text[] ToolTexts;
    public Button[] ToolConditionButtons;
    public Text[] ToolConditionTexts;
    public Button[] ToolUpgradeButtons;
    public Text[] ToolUpgradeTexts;
    public Sprite[] ToolUpgradeTools;
    public GameObject ToolUpgradeButtonMenu;
    public Text ToolUpgradeCost;

    public Text StoneCollectedValue;
    public Text StoneDiscoveredYouValue;
    public Text StoneDiscoveredWorldValue;

    public Canvas TheCanvas;
    public RectTransform TheCanvasRect;


    public GameObject BuildingsPane;
    public Button BuildingsPaneButton;
    public GameObject BuildingsNotification;

    public GameObject ConquestPane;
    public Button ConquestPaneButton;
    public GameObject ConquestNotification;

    public GameObject CrewPane;
    public Button CrewPaneButton;
    public GameObject CrewNotification;
    public GameObject CrewBoardsMenu;

    public GameObject CrewBoardsConquestBanner;
    public GameObject CrewBoardsCareerBanner;
    public Text CrewBoardsConquestEnds;

    public Sprite CrewBoardsSkullsBox;
    public Sprite CrewBoardsTrophiesBox;
    public GameObject CrewOutMenu;
    public Button[] CrewOutCategoryTabs;

    public GameObject CrewInMenu;
    public Button[] CrewInCategoryTabs;

    public GameObject CrewChatMenu;
    public GameObject CrewKickMenu;
    public GameObject CrewMottoMenu;
    public InputField CrewMottoSubmitBox;
    public GameObject CrewLoadingWheel;

    public Button CrewSearchButton;
    public Button CrewSearchCancelButton;
    public InputField CrewSearchInput;

    public InputField CreateCrewName;
    public Text CreateCrewNameError;
    public Image CrewCreateIconBadge;
    public InputField CreateCrewTag;
    public Text CreateCrewTagTitle;
    public Text CreateCrewTagError;
    public InputField CreateCrewMotto;
    public Text CreateCrewMottoTitle;
    public Toggle CreateCrewPrivacy;
    public Text CreateCrewPrivacyTitle;
    public Button CreateCrewIcon;
    public Text CreateCrewIconTitle;
    public Text CrewCreateIconTag;
    public Image CreateCrewIconImage;
    public GameObject CrewCreateError;
    public GameObject CrewError;

    public GameObject CrewChooseIconMenu;
    public GameObject CrewCreateMenu;
    public GameObject CrewCivMenu;
    public GameObject CrewJoinMenu;

    public GameObject CrewJoinRow;

    public RectTransform CrewJoinPurchaseCenter;
    public RectTransform CrewJoinPurchaseCenterMessageMask;

    public Button CrewCreateButton;
    public Text CrewCreateButtonText;
    public Text CrewCreateRequirement;

    public GameObject MyCrewMenu;
    public GameObject MyCrewMembersRow;

    public Button MyCrewKickButton;
    public Button MyCrewMottoButton;
    public Button MyCrewLeaveButton;

    public Text MyCrewTag;
    public Text MyCrewName;
    public Text MyCrewDescription;
    public Text MyCrewMembersValue;
    public Text MyCrewInviteCodeValue;
    public Image MyCrewIcon;
    public Text MyCrewTrophies;
    public Text MyCrewSkulls;
    public Text MyCrewProductionValue;
    public Text MyCrewProductionFormula;
    public RectTransform MyCrewMessageParent;
    public Text MyCrewMessage;
    public Text MyCrewMessage2;
    public RectTransform MyCrewMessageRect;
    public RectTransform MyCrewMessageRect2;

    public GameObject PlusesMenu;

    public GameObject PopulationPane;
    public Button PopulationPaneButton;
    public GameObject PopulationNotification;

    public GameObject PopupMenu;
    public Button PopupButton1;
    public Text PopupText;
    public Button PopupExit;
    public InputField PopupNameEntry;
    public Text PopupNameEntryText;
    public Text PopupNameEntryPlaceholder;

    public GameObject ProfilePane;
    public Button ProfilePaneButton;
    public GameObject ProfileNotification;
    public Text ProfileFriendCode;
    public ScrollRect ProfileScrollRect;
    public GameObject ProfileGoal;
    public Text ProfileGoalText;
    public Text ProfileHistoryText;
    public Text ProfileLogText;

    public Sprite PurchaseIconUpgrade;
    public Sprite PurchaseIconTrade;

    public GameObject TapPane;
    public GameObject TapNotification;
    public Button TapPaneButton;
    public Text TapBannerTitle;
    public Text TapBannerRuler;

    public GameObject TradePane;
    public Button TradePaneButton;
    public GameObject TradeNotification;

    public GameObject UpgradesPane;
    public Button UpgradesPaneButton;
    public GameObject UpgradesNotification;

    public Sprite ButtonRoundRight;
    public Sprite ButtonGold;
    public Sprite ButtonVideo;

    public Sprite[] ConquestRaidImages;
    public Sprite[] CrewIcons;
    public Sprite DurationGoldIcon;
    public Sprite DurationVideoIcon;
    public Sprite PopupRubySprite;
    public GameObject PurchaseRowBuildingPrefab;
    public GameObject PurchaseRowIAPPrefab;
    public GameObject PurchaseRowUnitPrefab;
    public GameObject PurchaseRowConquestPrefab;
    public Sprite ResourceCats;
    public Sprite ResourceCatsDiamond;
    public Sprite[] TradeTraderImages;
    public Sprite[] TradeIAPImages;

    public AudioClip[] Songs;
    public AudioSource PopupSource;
    public AudioSource PopSource;
    public AudioSource MenuMusic;
    public AudioSource AudioDig;
	public AudioSource AudioBattleEnded;
    public AudioSource AudioFanfare;

    public AudioSource[] CreateSources;
    public AudioClip[] CreateClips;
    public AudioClip[] BuildingClips;


    public AudioSource NotificationSource;

    public AudioClip[] TrumpetClips;
    public AudioSource[] TrumpetSources;

    public AudioClip[] BossSongs;
    public AudioSource BossMusic;
    public AudioSource AudioCaveIn;
    public AudioSource BossRoar;
    public AudioClip[] BossClips;

    public AudioSource AudioBing;
    public AudioClip[] BossHitClips;
    public AudioClip[] PickupClips;
    public AudioSource PickupSource;
    public AudioSource AudioCrash;
    public AudioSource AudioBubble;
    public AudioSource AudioGong;
    public AudioSource AudioDing;



    /// <summary>
    /// CrewMembersLimit is 30 and CrewIconsNumber is 17. Being private, neither is editable in the
    /// Inspector, and both reset to these values on each load.
    /// </summary>
    private int CrewMembersLimit = 30;
    private int CrewIconsNumber = 17;
    private string CivName = "Grootania";

    private int TradeCounter = 0;

    private int CrewMembers;

    /// <summary>
    /// ResourceNameColor below has the same components as LightRed, and ResourceValueColor the same
    /// as DarkRed. Changing one of a pair leaves the other unchanged, because these are separate
    /// fields.
    /// </summary>
    Color32 DarkRed = new Color32(101, 48, 27, 255);
    Color32 LightRed = new Color32(158, 79, 49, 255);
    Color32 DarkTitle = new Color32(150, 110, 110, 255);

    Color32 ResourceNameColor = new Color32(158, 79, 49, 255);
    Color32 ResourceValueColor = new Color32(101, 48, 27, 255);
    Color32 AlmostWhite = new Color32(140, 140, 140, 255);

    /// <summary>
    /// Twelve ascending values, indices 0–11, with 0 at index 0. The largest, 100000000, fits in an
    /// int, whose limit is 2147483647. A product of two large entries could still overflow the int
    /// range.
    /// </summary>
    int[] ToolPowers = { 0, 10, 25, 150, 250, 1000, 3750, 9000, 22000, 100000, 750000, 100000000 };
    /// <summary>
    /// Seven values, indices 0–6. Indexing past 6 throws.
    /// </summary>
    int[] ToolUpgradeBoosts = { 1, 2, 3, 4, 5, 9, 10 };

    Transform OriginalParent;
    Vector3 OriginalScale;
    Vector3 OriginalPosition;

    List<RowData> IAPRows;

    bool RateButtonOnce = false;
    bool TwitterButtonOnce = false;
    bool FacebookButtonOnce = false;

    /// <summary>
    /// Public, but Unity does not serialize Dictionary fields, so it starts null and must be
    /// created in code before use.
    /// </summary>
    public Dictionary<string, RowData> Rows;

    int CreateSourceIndex = 0;

    int MasterCounter = 0;
    int TimeSinceLastAd = 0;

    int RewardedVideoRaidDelay = 0;
    int SaveCounter = 0;
    int RewardedVideoCounter = 0;

    int TradeReq = 0;
    int OilReq = 0;

    /// <summary>
    /// The starting pane name is the string "TapPane", which matches the TapPane field's name.
    /// </summary>
    string ActivePane = "TapPane";
    bool TradeAddedPrices = false;
    bool FirstPop = false;

    List<GameObject> StoneIcons;
    List<Text> StoneNames;
    List<Text> StoneDescriptions;

    List<Button> ArtifactButtons;
    List<GameObject> ArtifactUIObjects;
    List<RectTransform> ArtifactPanels;
    List<Image> ArtifactStars;
    List<string> ArtifactNames;
    Artifact[] Artifacts;
    ClanArtifact[] ClanArtifactCache;

    bool RotatingArtifacts = false;

    List<Crew> ParsedUnfilledCrew;

    int CrewReq = 0;

    int TimeSinceLastCrewButton = 0;
    bool SeenCrewAdvanceWarningThisSession = false;

    int CrewCategory = 0;
    bool ViewingSearchResults = false;
    List<Crew> SearchedCrews;
    List<Crew> ListedCrews;
    List<Crew> UnfilledCrews;

    bool NeedToSubtractCost = false;

    Text InCrewYourTrophies;
    Text InCrewYourSkulls;

    int LastCrewChatUpdate = 0;
    List<Text> CrewChatMessageObjects;
    List<string> CrewChatPlayers;
    List<string> CrewChatMessages;
    int CrewChatLastMessageID = 0;

    int LastConquestBoardUpdate = 0;
    int LastCareerBoardUpdate = 0;
    List<Crew> TopCrews;
    int BoardToShow = 0;
    int LastConquestRank = 0;
    int LastCareerRank = 0;
    List<Crew> LastConquestMessage;
    List<Crew> LastCareerMessage;
    int ConquestSecondsRemaining = 0;

    bool CrewNameApproved = false;
    bool CrewTagApproved = false;
    int CreateCrewIconIndex = 0;
    // What CrewCreate sends: the chosen icon, the fossils and stone held, and the stone it costs.
    int IconIndex
    {
        // Read-only: it returns CreateCrewIconIndex unchanged. It starts at 0, which selects the
        // first crew icon.
        get { return CreateCrewIconIndex; }
    }
    int Trophies
    {
        // Reads the saved "Trophies" integer from Saver on every access, with no cached copy.
        // Stone below does the same with "Stone".
        get { return Saver.GetInt("Trophies"); }
    }
    int Stone
    {
        get { return Saver.GetInt("Stone"); }
    }
    string CrewCreateCost
    {
        // Formats CrewPietyRequirement as a decimal string each time it is read. For example, the
        // starting value 0 gives "0" and 1200 gives "1200".
        get { return CrewPietyRequirement.ToString(); }
    }
    /// <summary>
    /// Public and serialized, so a scene value overrides the initializer 1.
    /// </summary>
    public int CivMinerWorldModuleID = 1;

    Button[] CrewKickButtons;
    Text[] CrewKickButtonTexts;
    GameObject[] CrewBoardsRows;
    Text[] CrewBoardsNumbers;
    Text[] CrewBoardsNames;
    Text[] CrewBoardsValues;
    Image[] CrewBoardsValueBoxes;
    Image[] CrewBoardsIcons;
    Text[] CrewBoardsTags;
    int InCrewCategory = 0;

    GameObject[] JoinCrewRows;
    Text[] JoinCrewTops;
    Text[] JoinCrewTops2;
    Text[] JoinCrewNames;
    Image[] JoinCrewIcons;
    Text[] JoinCrewMembers;
    Text[] JoinCrewTrophies;
    Text[] JoinCrewSkulls;
    Text[] JoinCrewTags;
    public RectTransform JoinCrewRect;
    public RectTransform JoinCrewRect2;
    public RectTransform JoinCrewParent;

    Image[] MyCrewMemberRows;
    Text[] MyCrewMembersNames;
    Text[] MyCrewMembersSkulls;
    Text[] MyCrewMembersTrophies;

    civSize[] civSizes;

    Text[] Pluses;
    RectTransform[] PlusRects;

    int PlusesIndex = 0;

    // Raids

    int AsyncRaidDataGrabCounter = 0;

    /// <summary>
    /// AsyncSessionRaidCounter and AsyncSessionRaidTrigger both start at 0.
    /// </summary>
    int AsyncSessionRaidCounter = 0;
    int AsyncSessionRaidTrigger = 0;

    /// <summary>
    /// The async raid opponent's player name, civ name, tag and icon start empty or at 0.
    /// </summary>
    string AsyncRaidPlayerName = "";
    string AsyncRaidCivName = "";
    string AsyncRaidTag = "";
    int AsyncRaidIcon = 0;
    public static int[] A = new int[6];
    public static float s;
    public static float u;
    public static float v;
    public static float w;
    public static int i;
    public static int j;
    public static int k;
    public static int[] T;
    
    // Trader

    bool HoldTraderForIAP = false;
    /// <summary>
    /// Declared as object, so it can hold any value, including a boxed one, and starts null. A cast
    /// back to a concrete type is needed before use.
    /// </summary>
    object ForceTraderAppearance = null;

    int TraderType = 0;
    int TraderTimer = 0;
    int TraderBonus = 0;
    int CrewBonusPercentage = 0;
    /// <summary>
    /// CrewBonusPercentage and CrewPietyRequirement both start at 0. CrewPietyRequirement feeds
    /// CrewCreateCost above.
    /// </summary>
    int CrewPietyRequirement = 0;

	Crew YourCrew;

    /// <summary>
    /// Private flag that starts false on every load.
    /// </summary>
    bool FirstPass = false;

    /// <summary>
    /// The build bounds run from -3 to 3 on both X and Z, symmetric around 0.
    /// </summary>
    int BuildXStart = -3;
    int BuildXEnd = 3;
    int BuildZStart = -3;
    int BuildZEnd = 3;


}
