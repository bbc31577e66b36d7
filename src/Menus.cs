/*
 * Runs a Unity menu layer that turns touches, controller buttons and uGUI events into named button
 * presses. Awake registers the instance in the static Menu and Profile fields. It then walks
 * either the uGUI canvas or the legacy GUI hierarchy and calls the initializers for loading,
 * popup, fade, audio, purchases, ads, leaderboards, achievements, user and prizes. Each frame
 * CheckButtons copies the platform touches into CustomTouch records. With a canvas it strips
 * touches that are over uGUI objects; otherwise it hit-tests GUITexture buttons, dims the pressed
 * one, drags scroll areas and hands leftover drag speed to ScrollInertia. Presses leave through
 * SendMessage("ButtonWasPressed"), and ButtonWasPressed routes them by name prefix to the popup,
 * keyboard, more-apps, leaderboard, login, friend, game-over and Google game-services handlers.
 */
using Boo.Lang.Runtime;
using Heyzap;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityScript.Lang;

public partial class Menus : MonoBehaviour
{
	// Scene references (assigned in the scene)
	public GameObject MainCanvas;
	public GameObject GUI;
	/// <summary>
	/// Plays the tap sound in CheckButtons and ButtonWasPressedBroadcast; both set its clip and
	/// volume before every Play.
	/// </summary>
	private AudioSource EffectsSource;
	public AudioClip TapSound;
	public AudioClip BackSound;
	private GameObject CustomKeyboard;
	private GameObject PublishingPurchaseReceiver;
	private Transform OVRCameraController;
	/// <summary>
	/// Name and colour pairs edited in the inspector; MenuColor below is the element type.
	/// </summary>
	public MenuColor[] Colors = new MenuColor[0];

	// Settings (set in the scene's inspector)
	public float TapVolume = 1f;
	public float BackVolume = 1f;
	public float FadeDepth = 10f;
	public int PopupBreakLength = 30;
	public int PlayNameMaxLength = 12;
	public float VideoAdCacheDelay = 5f;
	public bool HasRewardedVideos = true;
	public bool UseEvbebexLeaderboards;
	public bool PayOutAchievementValue = true;
	public bool AdsEnabledFree = true;
	public bool AdsEnabledPro;
	public bool PlatformUsesOwnNotifications;
	public float TimeBetweenPrizes = 86400f;
	public string kExperienceKey = "Experience";
	public int ExperienceFunction;
	public int kFactor = 1;
	public int kMaxLevel = 99;
	public int MinActionForReporting = 10;
	public int MinimumModeForMultiplayerSync;
	public float MinimumTimeBeforeUpdateInSeconds = 60f;
	public float VRMenuDistance = 1f;

	// Shared state
	public static Menus Menu;
	public static Menus Profile;
	public static GameObject NewUI;
	public static string PlayerName = string.Empty;
	/// <summary>
	/// Rebuilt from Input every frame by CheckButtons; RemoveTouch replaces the array, so whoever
	/// reads Touches later in the frame no longer sees a touch that a menu has consumed.
	/// </summary>
	public static CustomTouch[] Touches = new CustomTouch[0];
	public static Dictionary<string, float> Tunes;
	public static Dictionary<string, string> TunesStrings;
	public static List<string> TunesList;
	public static List<bool> TuningVariableIsString;
	public static bool ReceivedTuneVariable;
	public static bool RefreshedTunes;
	/// <summary>
	/// Name of the button pressed in the current frame. The legacy path clears it at the start of
	/// each CheckButtons pass, and ResetSelectedButton clears it one frame after a uGUI click.
	/// </summary>
	public static string SelectedButton = string.Empty;
	public static List<GameObject> RootParents;
	public static GameObject LoadingMenu;
	public static GUIText LoadingMatchText;
	public static SinglePopupCallback PopupSingleCallback;
	public static TouchScreenKeyboard Keyboard;
	/// <summary>
	/// When set, CheckButtonTouch first matches a GUITexture to its 3D counterpart and counts it as
	/// hit only if that object is LitButton.
	/// </summary>
	public static bool IsVR;
	/// <summary>
	/// Without a controller, ControllerButton always returns 3 (not held) and ControllerAxis
	/// returns 0.
	/// </summary>
	public static bool IsController;
	public static bool VRGamepadAiming;
	public static string VRTextureShaderString = string.Empty;
	public static string VRTextShaderString = string.Empty;
	/// <summary>
	/// With IsTutorial set and TutorialAllow non-empty, ButtonPress acts only on the button whose
	/// name equals TutorialAllow, and each such press increments TutorialState.
	/// </summary>
	public static bool IsTutorial;
	public static string TutorialAllow = string.Empty;
	public static int TutorialState;
	public static int CurrentBoard;
	public static bool FirstPrize;
	public static float TimeUntilNextPrize;
	public static bool ServerTimeSynced;
	public static bool SyncServerTime = true;
	public static System.DateTime DefaultDate;
	public static bool RetrievedAndroidStorefrontThisSession;
	public static AndroidStorefronts RetainedAndroidStorefront;
	public static string AndroidStorefrontPath = "AndroidStorefront";
	public static string VendettaTag = string.Empty;
	public static string MatchAction = string.Empty;
	public static string MatchPrefix = string.Empty;
	public static int RandomSeed;
	public static int NextMode;
	public static int GameMode;
	public static bool IsFriendMatch;
	public static bool IsSim;
	public static UnityScript.Lang.Array RematchData = new UnityScript.Lang.Array();
	public static int RematchResponse;
	public static bool WaitingForRematch;
	public static int OpponentDatabaseID;
	public static string Advantage = "0";
	public static bool GameCenterFoundMatchRecently;
	public static bool GameServicesActiveRoom;
	public static bool TheFound;

	// Menu hierarchy
	private UnityScript.Lang.Array MenusArray = new UnityScript.Lang.Array();
	private UnityScript.Lang.Array ChildrenArray = new UnityScript.Lang.Array();
	private UnityScript.Lang.Array ParentsArray = new UnityScript.Lang.Array();
	private UnityScript.Lang.Array ButtonsArray = new UnityScript.Lang.Array();
	/// <summary>
	/// Per-button fraction of the texture that reacts to touch. In CheckButtonTouch, 1 uses the
	/// whole rectangle and 0.5 trims a quarter of the width or height from each side, leaving the
	/// central half.
	/// </summary>
	private UnityScript.Lang.Array ButtonsTouchZonesArray = new UnityScript.Lang.Array();
	private UnityScript.Lang.Array ScrollsArray = new UnityScript.Lang.Array();
	private UnityScript.Lang.Array ScrollsDirectionArray = new UnityScript.Lang.Array();
	/// <summary>
	/// Kept as boxed floats and unboxed when a scroll is grabbed, because no typed copy is made in
	/// Awake.
	/// </summary>
	private UnityScript.Lang.Array ScrollsLimitArray = new UnityScript.Lang.Array();
	private UnityScript.Lang.Array OriginalTexturePositions = new UnityScript.Lang.Array();
	private UnityScript.Lang.Array OriginalTextPositions = new UnityScript.Lang.Array();
	private UnityScript.Lang.Array OriginalTextSizes = new UnityScript.Lang.Array();
	/// <summary>
	/// Filled only on the legacy path. OriginalMenuNames and OriginalState share MenuObjects'
	/// indexes and record each menu's full name and active state before the names are trimmed.
	/// </summary>
	private GameObject[] MenuObjects = new GameObject[0];
	private string[] OriginalMenuNames = new string[0];
	private bool[] OriginalState = new bool[0];
	private GameObject[] Parents = new GameObject[0];
	private GameObject[] Children = new GameObject[0];
	internal GameObject[] Buttons = new GameObject[0];
	private Vector2[] ButtonsTouchZones = new Vector2[0];
	private GameObject[] Scrolls = new GameObject[0];
	private bool[] ScrollsDirection = new bool[0];
	private bool FirstMenuInitialization;
	private int OriginalTextureIndex;
	private int OriginalTextIndex;
	private int LastScreenWidth;
	private int LastScreenHeight;
	private GameObject GUICamera;

	// Touches and buttons
	private bool MouseTouched;
	private int TouchCountLastFrame;
	private Vector2 MousePositionLastFrame;
	/// <summary>
	/// One entry per touch from the previous uGUI frame, recording whether that pointer was over a
	/// uGUI object. Ended touches use this record instead of the current test.
	/// </summary>
	private TouchObject[] ActiveButtonsLastFrame;
	/// <summary>
	/// fingerId of the touch that owns the current button or scroll press, or -1 when none does.
	/// While it is set, CheckButtons skips every other finger.
	/// </summary>
	private int TouchOnMenuButton = -1;
	internal bool ReleasedTheButton;
	internal GameObject ChosenButton;
	/// <summary>
	/// Controller highlight history with the newest entry last. HighlightButton removes an existing
	/// copy before adding, so each button appears at most once.
	/// </summary>
	internal List<GameObject> RecentlyHighlighted = new List<GameObject>();
	private GameObject HighlightedButton;
	private Color HighlightedButtonOriginalColor;
	private bool HighlightedButtonOriginalEnabled;
	private GameObject HighlightedText;
	private Color HighlightedTextOriginalColor;
	private GameObject ControllerHighlightedButton;
	private Color ControllerHighlightedButtonOriginalColor;
	private GameObject ActiveScroll;
	/// <summary>
	/// Drag bound for ActiveScroll, copied from ScrollsLimitArray when the scroll is grabbed.
	/// </summary>
	private float ActiveScrollLimit;
	private bool CurrentScrollHorizontal;
	/// <summary>
	/// Scroll speed built up while dragging and spent by ScrollInertia. A new Began on a scroll
	/// resets it to zero.
	/// </summary>
	private float Inertia;
	/// <summary>
	/// Holds the last slider value so SliderChanged receivers can read it, since SendMessage
	/// carries only the name.
	/// </summary>
	private float SliderChangedValue;
	internal bool ShiftedX;
	internal bool ShiftedY;
	internal float CurrentX;
	internal float CurrentY;
	internal bool TriggerLeftReleased;
	internal bool TriggerRightReleased;
	/// <summary>
	/// When set, the next Began touch on the legacy path empties Touches for that frame and clears
	/// the flag.
	/// </summary>
	internal bool KeyboardRestrictTouch;
	/// <summary>
	/// KeyboardWasPressed edits TargetText, filters the result through CheckFunction and stops
	/// appending at MaxLength characters.
	/// </summary>
	internal GUIText TargetText;
	internal TokeniserCallback CheckFunction;
	internal int MaxLength;

	// Legacy GUI and VR
	private GUITexture[] GUITextures;
	private GameObject[] GUITextures3D;
	private GameObject[] GUITextureParents;
	private GUIText[] GUITexts;
	private GameObject[] GUITexts3D;
	private GameObject[] GUITextParents;
	private TextMesh[] GUITextsMeshes3D;
	private UnityScript.Lang.Array GUITexturesArray = new UnityScript.Lang.Array();
	private UnityScript.Lang.Array GUITextsArray = new UnityScript.Lang.Array();
	private UnityScript.Lang.Array GUITexturesArray3D;
	private UnityScript.Lang.Array GUITextsArray3D;
	private GameObject GUI3D;
	private GameObject VRCrosshairParent;
	private GameObject VRDot;
	private GameObject VRFade;
	private bool UseVRDot;
	private GameObject LitButton;
	private Shader VRTextureShader;
	private Shader VRTextShader;
	private Texture2D VRCrosshairH;
	private Texture2D VRCrosshairV;
	private Transform VRCrosshairH1;
	private Transform VRCrosshairH2;
	private Transform VRCrosshairV1;
	private Transform VRCrosshairV2;
	private Transform VRGunsReloadShoot;
	private Transform VRGunsReloadLookDown;
	private Transform VRPointFont1;
	private Transform VRPointFont2;
	private Transform VRPointFontShadow1;
	private Transform VRPointFontShadow2;
	private Vector3 VRPointFontPosition1;
	private Vector3 VRPointFontPosition2;
	private GUITexture GunsCrosshairH1;
	private bool GunsModulePresent;
	private Transform OVRCameraLeft;
	private Transform OVRCameraRight;
	private Quaternion CrosshairRotationLastFrame;

	// Loading, popup and fade
	private Animation LoadingAnimation;
	private Text LoadingTextUI;
	private Text LoadingMatchTextUI;
	private Button LoadingButton;
	private Image LoadingImage;
	private GUITexture LoadingWheel;
	private GUIText LoadingText;
	private GameObject LoadingExitButton;
	private GameObject LoadingDarkButton;
	private GameObject PopupMenu;
	private Animation PopupAnimation;
	private Button PopupButton1;
	private Button PopupButton2;
	private Text PopupButton1Text;
	private Text PopupButton2Text;
	private Button PopupExitButton;
	private Image PopupButtonIcon;
	private Text PopupUIText;
	private Text PopupUIHeadText;
	private GUITexture PopupImage;
	private GUIText PopupHeadText;
	private GUIText PopupText;
	private GUIText Popup1Text;
	private GUIText PopupTwo1Text;
	private GUIText PopupTwo2Text;
	private GameObject PopupShareHolder;
	private int PopupType;
	private string PopupInstance = string.Empty;
	private Image FadeImage;
	private GUITexture FadeTexture;
	private CanvasGroup FadeCanvasGroup;
	private float FadeSpeed = 0.4f;
	private bool FirstFade = true;
	private bool IsFadingOut;
	private Texture2D DarkTexture;
	private Texture2D LightTexture;

	// Audio, ads and purchases
	private bool Mute;
	private bool CurrentlyUnmuting;
	private float TargetVolume;
	private bool HoldAds;
	private bool MadePurchase;
	private bool IsARestore;
	private bool UnibillIsReady;

	// More apps, login, boards and user
	private List<Button> MoreButtons;
	private GameObject[] MoreCheckmarks;
	private GameObject LoginMenu;
	private InputField LoginInput;
	private Text LoginHead;
	private Text LoginText;
	private Text LoginError;
	private Button LoginSubmit;
	private TokeniserCallback LoginCheck;
	internal GUIText BoardsLeftNum;
	internal GUIText BoardsLeftName;
	internal GUIText BoardsLeftScore;
	internal GUIText BoardsRightNum;
	internal GUIText BoardsRightName;
	internal GUIText BoardsRightScore;
	internal GUIText BoardsTitle;
	internal GUIText BoardsError;
	private string GameName = string.Empty;

	// Prizes and server time
	private GUIText StorePrizeText;
	private float TimeSinceLastPrize;
	private System.DateTime LastServerTime;
	private int ServerTimeReverifySubtraction;
	internal int SupplementalServerSeconds;
	internal System.DateTime LastPauseTime;
	private float LastPinged;

	// Matches
	private string MatchActionOpp = string.Empty;
	private string OpponentName = string.Empty;
	public static bool RetainingRandomSeed;
	private bool FoundOpponent;
	private bool GameEnded;
	private GameObject GameOverMenu;
	internal Text GameOverSpeech;
	internal Button GameOverRematch;
	private Button GameOverQuit;
	internal GooglePlayGames.BasicApi.Multiplayer.RealTimeMultiplayerListener GameServicesMultiplayerListener;

	/// <summary>
	/// Serializable so the Colors array can be edited in the inspector.
	/// </summary>
	[System.Serializable]
	public class MenuColor
	{
		public string Name;
		public Color Col;
	}

	public virtual void CheckButtons()
	{
		// Receives the first child of the pressed button so its GUIText can be dimmed along with
		// the button and restored in ReleaseButton.
		Transform text = null;
		// mouse stays true for the whole method, so every "== mouse" comparison below is a test
		// for true.
		bool mouse = true;
		MouseTouched = false;
		TouchCountLastFrame = Input.touchCount;
		if (!MouseTouched)
		{
			Touches = new CustomTouch[Input.touchCount];
		}
		else
		{
			Touches = new CustomTouch[Input.touchCount + 1];
		}
		int i;
		// Each platform touch is copied into a CustomTouch so entries can later be dropped from
		// Touches without touching Input.
		for (i = 0; i < Input.touchCount; i++)
		{
			Touches[i] = new CustomTouch();
			Touches[i].fingerId = Input.GetTouch(i).fingerId;
			Touches[i].position = Input.GetTouch(i).position;
			Touches[i].phase = Input.GetTouch(i).phase;
			Touches[i].delta = Input.GetTouch(i).deltaPosition;
			Touches[i].time = Input.GetTouch(i).deltaTime;
		}
		if (MouseTouched)
		{
			Touches[i] = new CustomTouch();
			Touches[i].fingerId = 999;
			Touches[i].position = Input.mousePosition;
			Touches[i].delta = Touches[i].position - MousePositionLastFrame;
			Touches[i].time = Time.deltaTime;
			if (Input.GetMouseButtonDown(0))
			{
				Touches[i].phase = TouchPhase.Began;
			}
			else if (Input.GetMouseButtonUp(0))
			{
				Touches[i].phase = TouchPhase.Ended;
			}
			else if (Input.GetMouseButton(0))
			{
				if ((Vector2)Input.mousePosition != MousePositionLastFrame)
				{
					Touches[i].phase = TouchPhase.Moved;
				}
				else
				{
					Touches[i].phase = TouchPhase.Stationary;
				}
			}
		}
		MousePositionLastFrame = Input.mousePosition;
		// With a uGUI canvas, uGUI handles the buttons itself; this branch only removes touches
		// that are over uGUI objects from Touches.
		if (NewUI != null)
		{
			int count = 0;
			TouchObject[] activeButtonsThisFrame = new TouchObject[Extensions.get_length(Touches)];
			CustomTouch[] touchesThisFrame = Touches;
			for (int n = 0; n < touchesThisFrame.Length; n++)
			{
				int touchId;
				// fingerId 999 marks the mouse, and -1 is the EventSystem pointer id of the left
				// mouse button.
				if (touchesThisFrame[n].fingerId == 999)
				{
					touchId = -1;
				}
				else
				{
					touchId = touchesThisFrame[n].fingerId;
				}
				activeButtonsThisFrame[count] = new TouchObject(touchId, EventSystem.current.IsPointerOverGameObject(touchId));
				count++;
				// An Ended touch is removed only if last frame's record shows it over an object; a
				// touch in any other phase is removed if it is over an object now.
				if (touchesThisFrame[n].phase == TouchPhase.Ended && !RuntimeServices.EqualityOperator(ActiveButtonsLastFrame, null))
				{
					for (int j = 0; j < Extensions.get_length(ActiveButtonsLastFrame); j++)
					{
						if (ActiveButtonsLastFrame[j].TouchID == touchId)
						{
							if (ActiveButtonsLastFrame[j].IsOverObject)
							{
								RemoveTouch(touchesThisFrame[n]);
							}
							break;
						}
					}
				}
				else if (EventSystem.current.IsPointerOverGameObject(touchId))
				{
					RemoveTouch(touchesThisFrame[n]);
				}
			}
			// The array is indexed by touch order, so the next frame finds entries by TouchID
			// rather than by position.
			ActiveButtonsLastFrame = activeButtonsThisFrame;
		}
		else
		{
			// Only the first Began touch counts here: it hides the native keyboard, and if
			// KeyboardRestrictTouch is set it throws away every touch for this frame.
			for (int j = 0; j < Extensions.get_length(Touches); j++)
			{
				if (Touches[j].phase != TouchPhase.Began)
				{
					continue;
				}
				if (Keyboard != null && Keyboard.active == mouse)
				{
					Keyboard.active = false;
				}
				if (KeyboardRestrictTouch)
				{
					Touches = new CustomTouch[0];
					KeyboardRestrictTouch = false;
				}
				break;
			}
			// While a fade-out is running, no touch reaches the legacy menus.
			if (IsFadingOut == mouse)
			{
				Touches = new CustomTouch[0];
			}
			// Escape, which the Android back key also produces, goes to Heyzap first; if Heyzap
			// handles it the whole pass ends for this frame, otherwise the application quits.
			if (Input.GetKeyDown(KeyCode.Escape))
			{
				if (HeyzapAds.OnBackPressed())
				{
					return;
				}
				Application.Quit();
			}
			SelectedButton = string.Empty;
			// The loop walks this local reference, so RemoveTouch swapping in a new Touches array
			// does not disturb the iteration.
			CustomTouch[] touches = Touches;
			for (int t = 0; t < touches.Length; t++)
			{
				// ButtonPress sets this flag when it releases the button itself, so the Ended
				// handling below does not release a second time.
				ReleasedTheButton = false;
				if (TouchOnMenuButton >= 0 && TouchOnMenuButton != touches[t].fingerId)
				{
					continue;
				}
				// The owning finger is still processed here but is hidden from later readers of
				// Touches.
				if (TouchOnMenuButton == touches[t].fingerId)
				{
					RemoveTouch(touches[t]);
				}
				if (touches[t].phase == TouchPhase.Began)
				{
					bool scrollClicked = false;
					int hitCount = 0;
					// Room for ten hits: at most one scroll, then every button under the touch.
					GameObject[] hitList = new GameObject[10];
					int scrollIndex;
					// Only the first scroll under the touch is taken, and scrollIndex keeps its
					// slot after the break. When no scroll is hit, scrollIndex equals
					// Scrolls.Length, but scrollClicked is false, so the index at the scroll check
					// below is never read.
					for (scrollIndex = 0; scrollIndex < Scrolls.Length; scrollIndex++)
					{
						if (Scrolls[scrollIndex].activeInHierarchy == mouse && CheckButtonTouch(Scrolls[scrollIndex].guiTexture, scrollIndex, touches[t]))
						{
							hitList[hitCount] = Scrolls[scrollIndex];
							hitCount++;
							scrollClicked = true;
							break;
						}
					}
					for (int buttonIndex = 0; buttonIndex < Buttons.Length; buttonIndex++)
					{
						if (Buttons[buttonIndex].activeInHierarchy == mouse && CheckButtonTouch(Buttons[buttonIndex].guiTexture, buttonIndex, touches[t]))
						{
							hitList[hitCount] = Buttons[buttonIndex];
							hitCount++;
						}
					}
					if (hitCount > 0)
					{
						GameObject closestButton = null;
						// The hit with the greatest z wins, and on a tie the earlier hit stays.
						// For example, a scroll at z 1 and a button at z 2 give the button.
						for (int hit = 0; hit < hitCount; hit++)
						{
							if (closestButton == null)
							{
								closestButton = hitList[hit];
							}
							else if (!(hitList[hit].transform.position.z <= closestButton.transform.position.z))
							{
								closestButton = hitList[hit];
							}
						}
						// Grabbing a scroll gives this finger ownership, zeroes Inertia and stops
						// the running ScrollInertia so the drag takes over.
						if (scrollClicked == mouse && closestButton == Scrolls[scrollIndex])
						{
							TouchOnMenuButton = touches[t].fingerId;
							RemoveTouch(touches[t]);
							ActiveScroll = Scrolls[scrollIndex];
							ActiveScrollLimit = RuntimeServices.UnboxSingle(ScrollsLimitArray[scrollIndex]);
							CurrentScrollHorizontal = ScrollsDirection[scrollIndex];
							Inertia = 0f;
							StopCoroutine("ScrollInertia");
						}
						else
						{
							// The button's colour and enabled state are saved for ReleaseButton
							// before the texture is dimmed to 0.25 grey; its alpha is kept.
							TouchOnMenuButton = touches[t].fingerId;
							RemoveTouch(touches[t]);
							HighlightedButton = closestButton;
							HighlightedButtonOriginalColor = closestButton.guiTexture.color;
							HighlightedButtonOriginalEnabled = closestButton.guiTexture.enabled;
							closestButton.guiTexture.color = new Color(0.25f, 0.25f, 0.25f, closestButton.guiTexture.color.a);
							// EXIT also gains 0.15 alpha, so an alpha of 0.5 becomes 0.65.
							if (HighlightedButton.name == "EXIT")
							{
								HighlightedButton.guiTexture.color = new Color(HighlightedButton.guiTexture.color.r, HighlightedButton.guiTexture.color.g, HighlightedButton.guiTexture.color.b, HighlightedButton.guiTexture.color.a + 0.15f);
							}
							// A disabled texture is shown while it is held; ReleaseButton restores
							// the saved enabled state.
							closestButton.guiTexture.enabled = true;
							// Sent to the scripts on this GameObject; having no receiver is
							// allowed.
							SendMessage("ButtonWasTouched", HighlightedButton.name, SendMessageOptions.DontRequireReceiver);
							// Only the first child is used as the label.
							if (closestButton.transform.childCount != 0)
							{
								foreach (Transform child in closestButton.transform)
								{
									text = child;
									break;
								}
							}
							if (text != null)
							{
								HighlightedText = text.gameObject;
								HighlightedTextOriginalColor = text.guiText.material.color;
								text.guiText.material.color = new Color(0.25f, 0.25f, 0.25f, 0.5f);
							}
							if (TapSound != null)
							{
								EffectsSource.clip = TapSound;
								EffectsSource.volume = TapVolume;
								EffectsSource.Play();
							}
						}
					}
				}
				else if (touches[t].phase == TouchPhase.Moved && ActiveScroll != null)
				{
					// The pixel delta divided by the screen size becomes a viewport offset, and
					// Inertia adds delta / DPI × 3. The x clamp runs from limit × 960 / width ×
					// Scale / 2 up to 0; with limit -2, width 960 and Scale 1 the range is -1 to
					// 0. The vertical clamp uses 0 up to limit × 640 / height × Scale / 2.
					if (CurrentScrollHorizontal == mouse)
					{
						ActiveScroll.transform.localPosition = new Vector3(ActiveScroll.transform.localPosition.x + touches[t].delta.x / (float)Screen.width, ActiveScroll.transform.localPosition.y, ActiveScroll.transform.localPosition.z);
						Inertia += touches[t].delta.x / Settings.DPI * 3f;
						ActiveScroll.transform.localPosition = new Vector3(Mathf.Clamp(ActiveScroll.transform.localPosition.x, ActiveScrollLimit * 960f / (float)Screen.width * Settings.Scale / 2f, 0f), ActiveScroll.transform.localPosition.y, ActiveScroll.transform.localPosition.z);
					}
					else
					{
						ActiveScroll.transform.localPosition = new Vector3(ActiveScroll.transform.localPosition.x, ActiveScroll.transform.localPosition.y + touches[t].delta.y / (float)Screen.height, ActiveScroll.transform.localPosition.z);
						Inertia += touches[t].delta.y / Settings.DPI * 3f;
						ActiveScroll.transform.localPosition = new Vector3(ActiveScroll.transform.localPosition.x, Mathf.Clamp(ActiveScroll.transform.localPosition.y, 0f, ActiveScrollLimit * 640f / (float)Screen.height * Settings.Scale / 2f), ActiveScroll.transform.localPosition.z);
					}
				}
				else if (touches[t].phase == TouchPhase.Stationary && ActiveScroll != null)
				{
					// Holding still bleeds speed by 18 × deltaTime per frame, which is about 30%
					// per frame at 60 fps.
					Inertia -= Inertia * Time.deltaTime * 18f;
				}
				// On release, the press fires only if the touch is still inside the highlighted
				// button. Buttons under the release point that come before it in Buttons receive
				// ButtonWasUntouched, and the loop stops at the match.
				if (touches[t].phase == TouchPhase.Ended)
				{
					if (HighlightedButton != null)
					{
						for (int buttonIndex = 0; buttonIndex < Buttons.Length; buttonIndex++)
						{
							if (Buttons[buttonIndex].activeInHierarchy == mouse && CheckButtonTouch(Buttons[buttonIndex].guiTexture, buttonIndex, touches[t]) && HighlightedButton == Buttons[buttonIndex])
							{
								StartCoroutine_Auto(ButtonPress(HighlightedButton));
								break;
							}
							if (Buttons[buttonIndex].activeInHierarchy == mouse && CheckButtonTouch(Buttons[buttonIndex].guiTexture, buttonIndex, touches[t]))
							{
								SendMessage("ButtonWasUntouched", Buttons[buttonIndex].name, SendMessageOptions.DontRequireReceiver);
							}
						}
					}
					if (ActiveScroll != null)
					{
						// Started by name so the next Began on a scroll can stop it with
						// StopCoroutine("ScrollInertia").
						StartCoroutine("ScrollInertia", ActiveScroll);
					}
					// ButtonPress runs synchronously up to its first yield. A non-EXIT press has
					// therefore already released the button and set the flag; EXIT and unmatched
					// releases are released here.
					if (!ReleasedTheButton)
					{
						ReleaseButton();
					}
				}
			}
			// Controller button 6 returns 1 only on the frame it goes down. Outside VR the chosen
			// button is first replaced by the topmost button over its centre. After an EXIT or
			// Back press the highlight returns to the newest history entry that is still visible.
			if (ControllerButton(6) == 1 && ChosenButton != null)
			{
				if (!IsVR)
				{
					HighlightButton(ControllerHighestButton());
				}
				StartCoroutine_Auto(ButtonPress(ChosenButton));
				if (ChosenButton.name == "EXIT" || ChosenButton.guiTexture.texture.name == "Back" + Settings.Suffix)
				{
					for (i = RecentlyHighlighted.Count - 1; i >= 0; i--)
					{
						if (RecentlyHighlighted[i].activeInHierarchy && RecentlyHighlighted[i].guiTexture.enabled)
						{
							HighlightButton(RecentlyHighlighted[i]);
							break;
						}
					}
				}
			}
			// Button 7 looks for a back action: any visible EXIT button, or a Back-textured button
			// that is the topmost one at its own centre. EXIT does not stop the loop, so later
			// Back buttons are still tried.
			if (ControllerButton(7) == 1)
			{
				bool backChosen = false;
				for (i = 0; i < Extensions.get_length(Buttons); i++)
				{
					if (!Buttons[i].activeInHierarchy || !Buttons[i].guiTexture.enabled)
					{
						continue;
					}
					if (Buttons[i].name == "EXIT")
					{
						HighlightButton(Buttons[i]);
						backChosen = true;
					}
					else if (Buttons[i].guiTexture.texture.name == "Back" + Settings.Suffix)
					{
						// The candidate is highlighted only to test it with
						// ControllerHighestButton. If another button covers it, the previous
						// choice is highlighted again, which also moves that choice to the end of
						// the history.
						GameObject tempChoice = ChosenButton;
						HighlightButton(Buttons[i]);
						if (ControllerHighestButton() == Buttons[i])
						{
							HighlightButton(Buttons[i]);
							backChosen = true;
							break;
						}
						HighlightButton(tempChoice);
					}
				}
				if (ChosenButton != null)
				{
					if (backChosen)
					{
						StartCoroutine_Auto(ButtonPress(ChosenButton));
						for (i = RecentlyHighlighted.Count - 1; i >= 0; i--)
						{
							if (RecentlyHighlighted[i].activeInHierarchy && RecentlyHighlighted[i].guiTexture.enabled)
							{
								HighlightButton(RecentlyHighlighted[i]);
								break;
							}
						}
					}
				}
			}
		}
	}

	public virtual IEnumerator ButtonPress(GameObject TheButt)
	{
		// Buttons hidden since the press was detected are ignored.
		if (!TheButt.activeInHierarchy)
		{
			yield break;
		}
		SelectedButton = TheButt.name;
		// The action runs outside a tutorial, when nothing is restricted, or for the one allowed
		// name.
		if (!IsTutorial || TheButt.name == TutorialAllow || TutorialAllow == string.Empty)
		{
			// EXIT closes its parent menu, moves the controller highlight back to the newest
			// visible history entry, and deactivates the parent again one frame later.
			if (TheButt.name == "EXIT")
			{
				TheButt.transform.parent.gameObject.SetActive(false);
				for (int i = RecentlyHighlighted.Count - 1; i >= 0; i--)
				{
					if (RecentlyHighlighted[i].activeInHierarchy && RecentlyHighlighted[i].guiTexture.enabled)
					{
						HighlightButton(RecentlyHighlighted[i]);
						break;
					}
				}
				if (IsTutorial && TheButt.name == TutorialAllow)
				{
					TutorialState++;
				}
				yield return null;
				TheButt.transform.parent.gameObject.SetActive(false);
			}
			else
			{
				if (IsTutorial && TheButt.name == TutorialAllow)
				{
					TutorialState++;
				}
				// The flag is set before SendMessage so CheckButtons skips its own release. This
				// SendMessage requires a receiver, and this class has one in ButtonWasPressed.
				ReleasedTheButton = true;
				ReleaseButton();
				SendMessage("ButtonWasPressed", TheButt.name);
			}
		}
	}

	public virtual void HighlightButton(GameObject TheButton)
	{
		// CurrentX and CurrentY take the chosen button's inset corner. The previously highlighted
		// button gets its saved colour back, and the new one is moved to the end of
		// RecentlyHighlighted.
		ChosenButton = TheButton;
		CurrentY = ChosenButton.guiTexture.pixelInset.y;
		CurrentX = ChosenButton.guiTexture.pixelInset.x;
		if (ControllerHighlightedButton != null)
		{
			ControllerHighlightedButton.guiTexture.color = ControllerHighlightedButtonOriginalColor;
		}
		for (int i = 0; i < RecentlyHighlighted.Count; i++)
		{
			if (RecentlyHighlighted[i] == ChosenButton)
			{
				RecentlyHighlighted.RemoveAt(i);
			}
		}
		RecentlyHighlighted.Add(ChosenButton);
		ControllerHighlightedButtonOriginalColor = ChosenButton.guiTexture.color;
		// The original colour is saved first, then the RGB is set to white and the alpha is kept.
		ChosenButton.guiTexture.color = new Color(1f, 1f, 1f, ChosenButton.guiTexture.color.a);
		ControllerHighlightedButton = ChosenButton;
	}

	public virtual void Highlight(string Name)
	{
		// Only with a controller: the first visible button with this name is highlighted, then the
		// highlight moves to the topmost button covering its centre.
		if (IsController)
		{
			for (int i = 0; i < Extensions.get_length(Buttons); i++)
			{
				if (Buttons[i].activeInHierarchy && Buttons[i].guiTexture.enabled && Buttons[i].name == Name)
				{
					HighlightButton(Buttons[i]);
					HighlightButton(ControllerHighestButton());
					break;
				}
			}
		}
	}

	public virtual IEnumerator ScrollInertia(GameObject Scroll)
	{
		// Runs once per frame until |Inertia| is 0.02 or less, using the same clamps as dragging.
		// Each frame Inertia loses 4 × deltaTime of itself, so a speed of 3 at 60 fps drops by
		// about 6.7% per frame.
		while (Mathf.Abs(Inertia) > 0.02f)
		{
			if (CurrentScrollHorizontal)
			{
				Scroll.transform.localPosition = new Vector3(Scroll.transform.localPosition.x + Inertia * Time.deltaTime, Scroll.transform.localPosition.y, Scroll.transform.localPosition.z);
				Scroll.transform.localPosition = new Vector3(Mathf.Clamp(Scroll.transform.localPosition.x, ActiveScrollLimit * 960f / (float)Screen.width * Settings.Scale / 2f, 0f), Scroll.transform.localPosition.y, Scroll.transform.localPosition.z);
			}
			else
			{
				Scroll.transform.localPosition = new Vector3(Scroll.transform.localPosition.x, Scroll.transform.localPosition.y + Inertia * Time.deltaTime, Scroll.transform.localPosition.z);
				Scroll.transform.localPosition = new Vector3(Scroll.transform.localPosition.x, Mathf.Clamp(Scroll.transform.localPosition.y, 0f, ActiveScrollLimit * 640f / (float)Screen.height * Settings.Scale / 2f), Scroll.transform.localPosition.z);
			}
			Inertia -= Inertia * Time.deltaTime * 4f;
			yield return null;
		}
	}

	public virtual void ReleaseButton()
	{
		// Clears finger ownership and restores the saved colours. ActiveScroll is dropped, but a
		// running ScrollInertia keeps its own reference to the scroll.
		TouchOnMenuButton = -1;
		if (HighlightedButton != null)
		{
			HighlightedButton.guiTexture.color = HighlightedButtonOriginalColor;
			HighlightedButton.guiTexture.enabled = HighlightedButtonOriginalEnabled;
			HighlightedButton = null;
		}
		if (HighlightedText != null)
		{
			HighlightedText.guiText.material.color = HighlightedTextOriginalColor;
			HighlightedText = null;
		}
		if (ActiveScroll != null)
		{
			ActiveScroll = null;
		}
	}

	public virtual bool CheckButtonTouch(GUITexture TargetButton, int ButtonArraySlot, CustomTouch Touch)
	{
		if (IsVR)
		{
			// In VR the hit comes from the gaze target (LitButton). A texture with no 3D
			// counterpart falls through to the screen test below.
			for (int i = 0; i < Extensions.get_length(GUITextures3D); i++)
			{
				if (TargetButton == GUITextures[i])
				{
					return LitButton == GUITextures3D[i];
				}
			}
		}
		// pixelInset is treated as an offset from the screen centre. The four branches handle
		// positive and negative width and height by swapping which edge is the minimum. Example:
		// on a 960×640 screen, inset (-100, -50, 200, 100) with zone (1, 1) accepts x between 380
		// and 580 and y between 270 and 370, bounds excluded; zone (0.5, 1) narrows x to 430–530.
		Vector2 screenSize = new Vector2((float)Screen.width, (float)Screen.height);
		Vector2 touchZone = ButtonsTouchZones[ButtonArraySlot];
		Rect pixelInset = TargetButton.pixelInset;
		Vector2 offset;
		if (pixelInset.width > 0f)
		{
			if (pixelInset.height > 0f)
			{
				offset = new Vector2(pixelInset.width / 2f * (1f - touchZone.x), pixelInset.height / 2f * (1f - touchZone.y));
				return Touch.position.x > screenSize.x / 2f + pixelInset.x + offset.x && Touch.position.x < screenSize.x / 2f + pixelInset.x + pixelInset.width - offset.x && Touch.position.y > screenSize.y / 2f + pixelInset.y + offset.y && Touch.position.y < screenSize.y / 2f + pixelInset.y + pixelInset.height - offset.y;
			}
			offset = new Vector2(pixelInset.width / 2f * (1f - touchZone.x), -pixelInset.height / 2f * (1f - touchZone.y));
			return Touch.position.x > screenSize.x / 2f + pixelInset.x + offset.x && Touch.position.x < screenSize.x / 2f + pixelInset.x + pixelInset.width - offset.x && Touch.position.y > screenSize.y / 2f + pixelInset.y + offset.y + pixelInset.height && Touch.position.y < screenSize.y / 2f + pixelInset.y - offset.y;
		}
		if (pixelInset.height > 0f)
		{
			offset = new Vector2(-pixelInset.width / 2f * (1f - touchZone.x), pixelInset.height / 2f * (1f - touchZone.y));
			return Touch.position.x > screenSize.x / 2f + pixelInset.x + offset.x + pixelInset.width && Touch.position.x < screenSize.x / 2f + pixelInset.x - offset.x && Touch.position.y > screenSize.y / 2f + pixelInset.y + offset.y && Touch.position.y < screenSize.y / 2f + pixelInset.y + pixelInset.height - offset.y;
		}
		offset = new Vector2(-pixelInset.width / 2f * (1f - touchZone.x), -pixelInset.height / 2f * (1f - touchZone.y));
		return Touch.position.x > screenSize.x / 2f + pixelInset.x + offset.x + pixelInset.width && Touch.position.x < screenSize.x / 2f + pixelInset.x - offset.x && Touch.position.y > screenSize.y / 2f + pixelInset.y + offset.y + pixelInset.height && Touch.position.y < screenSize.y / 2f + pixelInset.y - offset.y;
	}

	public virtual void ButtonWasPressedBroadcast(string Name)
	{
		// Sets SelectedButton, plays the tap sound and forwards the name as ButtonWasPressed, so
		// this route reaches the same handlers as legacy presses.
		SelectedButton = Name;
		if (TapSound != null)
		{
			EffectsSource.clip = TapSound;
			EffectsSource.volume = TapVolume;
			EffectsSource.Play();
		}
		SendMessage("ButtonWasPressed", Name, SendMessageOptions.DontRequireReceiver);
	}

	public virtual void InputFieldChangedBroadcast(string Name)
	{
		SendMessage("InputFieldChanged", Name, SendMessageOptions.DontRequireReceiver);
	}

	public virtual void SliderChangedBroadcast(string Name, float Value)
	{
		// The value is stored before the message because SendMessage passes only the name.
		SliderChangedValue = Value;
		SendMessage("SliderChanged", Name, SendMessageOptions.DontRequireReceiver);
	}

	public virtual void ButtonWasPressed(string Name)
	{
		// The first prefix test that matches wins. The keyboard route needs CustomKeyboard, and
		// the game-services route needs the Google storefront; a name that matches none of them
		// does nothing here.
		if (Begins("Popup"))
		{
			PopupWasPressed(Name);
		}
		else if (CustomKeyboard != null && Begins("Keyboard"))
		{
			KeyboardWasPressed(Name);
		}
		else if (Begins("MORE"))
		{
			MoreWasPressed(Name);
		}
		else if (Begins("Leaderboards"))
		{
			LeaderboardsWasPressed(Name);
		}
		else if (Begins("Login"))
		{
			LoginWasPressed(Name);
		}
		else if (Begins("Friend"))
		{
			FriendsWasPressed(Name);
		}
		else if (Begins("GameOver"))
		{
			RematchWasPressed(Name);
		}
		else if (AndroidStorefront() == AndroidStorefronts.Google && Begins("GoogleGameServices"))
		{
			StartCoroutine_Auto(GoogleGameServicesWasPressed(Name));
		}
	}

	public virtual GameObject ControllerHighestButton()
	{
		// Returns null when nothing is chosen. Otherwise, among the visible buttons, it keeps
		// replacing the best with any button that has a greater z and whose texture covers the
		// chosen button's centre. Example: inset (-50, -25, 100, 50) on a 960×640 screen tests the
		// point (480, 320).
		if (ChosenButton != null)
		{
			GameObject highestButton = ChosenButton;
			for (int i = 0; i < Extensions.get_length(Buttons); i++)
			{
				if (Buttons[i].activeInHierarchy && Buttons[i].guiTexture.enabled)
				{
					Vector3 position = Buttons[i].transform.position;
					if (!(position.z <= highestButton.transform.position.z))
					{
						Vector3 positionToCheck = new Vector3(ChosenButton.guiTexture.pixelInset.x + ChosenButton.guiTexture.pixelInset.width / 2f + Screen.width / 2, ChosenButton.guiTexture.pixelInset.y + ChosenButton.guiTexture.pixelInset.height / 2f + Screen.height / 2, 0f);
						if (Buttons[i].guiTexture.HitTest(positionToCheck))
						{
							highestButton = Buttons[i];
						}
					}
				}
			}
			return highestButton;
		}
		return null;
	}

	/// <summary>
	/// Return codes: 1 pressed this frame, 0 held, 2 released this frame, 3 not held or no
	/// controller. Choices 4 and 5 both read axis 4 against 0.4 and return 1 once, then 0, until
	/// TriggerRightReleased is set again.
	/// </summary>
	public static int ControllerButton(int Choice)
	{
		string buttonName = null;
		if (!IsController)
		{
			return 3;
		}
		if (Choice == 4 || Choice == 5)
		{
			if (ControllerAxis(4) > 0.4f)
			{
				if (Menu.TriggerRightReleased)
				{
					Menu.TriggerRightReleased = false;
					return 1;
				}
				return 0;
			}
			return 3;
		}
		if (Choice == 6)
		{
			buttonName = "Button 0";
		}
		if (Choice == 7)
		{
			buttonName = "Button 1";
		}
		// Release is tested before held, because a button reports not held on the frame it comes
		// up.
		if (Input.GetButtonUp(buttonName))
		{
			return 2;
		}
		if (!Input.GetButton(buttonName))
		{
			return 3;
		}
		if (Input.GetButtonDown(buttonName))
		{
			return 1;
		}
		return 0;
	}

	public static float ControllerAxis(int Choice)
	{
		// Maps the choice numbers 0 to 5 to named input axes; any other choice, or no controller,
		// gives 0.
		if (IsController)
		{
			if (Choice == 5)
			{
				return Input.GetAxis("9th Axis");
			}
			if (Choice == 4)
			{
				return Input.GetAxis("10th Axis");
			}
			if (Choice == 0)
			{
				return Input.GetAxis("X Axis");
			}
			if (Choice == 1)
			{
				return Input.GetAxis("Y Axis");
			}
			if (Choice == 2)
			{
				return Input.GetAxis("4th Axis");
			}
			if (Choice != 3)
			{
				return 0f;
			}
			return Input.GetAxis("5th Axis");
		}
		return 0f;
	}

	// Start: Unity runs every Awake before any Start, so the menus, popups and tunes are ready
	// when Game.Start uses them.
	public virtual void Awake()
	{
		Menu = this;
		Profile = this;
		NewUI = MainCanvas;
		// With a canvas only the hierarchy walk runs. The legacy walk runs with
		// FirstMenuInitialization set, then the collected arrays become typed arrays.
		if (NewUI != null)
		{
			TraverseMenuHierarchy(NewUI.transform);
		}
		else
		{
			FirstMenuInitialization = true;
			TraverseMenuHierarchy(GUI.transform);
			FirstMenuInitialization = false;
			MenuObjects = MenusArray.Cast<GameObject>().ToArray();
			// Full names and active states are captured before each menu name is cut at its first
			// space, so "Shop extra" becomes "Shop".
			OriginalMenuNames = MenuObjects.Select(m => m.name).ToArray();
			OriginalState = MenuObjects.Select(m => m.activeSelf).ToArray();
			foreach (GameObject m in MenuObjects)
			{
				m.name = m.name.Split(' ')[0];
			}
			Parents = ParentsArray.Cast<GameObject>().ToArray();
			Children = ChildrenArray.Cast<GameObject>().ToArray();
			Buttons = ButtonsArray.Cast<GameObject>().ToArray();
			ButtonsTouchZones = ButtonsTouchZonesArray.Cast<Vector2>().ToArray();
			Scrolls = ScrollsArray.Cast<GameObject>().ToArray();
			ScrollsDirection = ScrollsDirectionArray.Cast<bool>().ToArray();
		}
		StartCoroutine(DetectResolutionChanges());
		InitializeLoading();
		InitializePopup();
		InitializeFade();
		InitializeAudio();
		InitializeIAP();
		StartCoroutine(InitializeAds());
		StartCoroutine(InitializeVideoAds());
		InitializeLeaderboards();
		InitializeAchievements();
		InitializeUser();
		InitializePrizes();
	}

	/// <summary>
	/// Stopping before starting leaves at most one pending reset, so a second click in the same
	/// frame restarts the one-frame wait.
	/// </summary>
	public virtual void AddResetCall()
	{
		// A uGUI click sets SelectedButton for the listeners of this frame only.
		StopCoroutine("ResetSelectedButton");
		StartCoroutine("ResetSelectedButton");
	}

	public virtual IEnumerator ResetSelectedButton()
	{
		yield return null;
		SelectedButton = string.Empty;
	}

	public virtual void RemoveTouch(CustomTouch Touch)
	{
		// Every entry with the same fingerId is dropped. The array is replaced rather than edited,
		// so loops over an earlier reference keep working; removing from an empty Touches leaves
		// it empty.
		List<CustomTouch> Kept = new List<CustomTouch>();
		for (int i = 0; i < Touches.Length; i++)
		{
			if (Touches[i].fingerId != Touch.fingerId)
			{
				Kept.Add(Touches[i]);
			}
		}
		Touches = Kept.ToArray();
	}

	public virtual bool Began(CustomTouch Touch)
	{
		return Touch.phase == TouchPhase.Began;
	}

	public virtual bool Moved(CustomTouch Touch)
	{
		return Touch.phase == TouchPhase.Moved;
	}

	public virtual bool Stationary(CustomTouch Touch)
	{
		return Touch.phase == TouchPhase.Stationary;
	}

	// Server calls
	public virtual IEnumerator CallScript(string Script, System.Action<string[]> ReturnFunction, System.Action FailFunction = null)
	{
		// Wraps the routine's enumerator so callers can pass it to StartCoroutine; FailFunction is
		// optional.
		return new CallScriptRoutine(Script, ReturnFunction, FailFunction).GetEnumerator();
	}

	public static string Hash(string Text)
	{
		// Returns the MD5 digest of the UTF-8 bytes as 32 lowercase hexadecimal characters;
		// ToHexString produces uppercase, which is lowered.
		byte[] Digest = System.Security.Cryptography.MD5.HashData(System.Text.Encoding.UTF8.GetBytes(Text));
		return System.Convert.ToHexString(Digest).ToLowerInvariant();
	}

	public static string NEscapeURL(string Text)
	{
		// null is treated as an empty string, and reserved characters are percent-encoded, so "a
		// b&c" becomes "a%20b%26c".
		return System.Uri.EscapeDataString(Text ?? string.Empty);
	}

	public static string NUnEscapeURL(string Text)
	{
		return WWW.UnEscapeURL(Text);
	}

	public static string Clean(string Text)
	{
		return Text.Replace("\uFEFF", string.Empty).Replace("\r", string.Empty).Replace("\n", string.Empty).Trim();
	}

	public static void Flurry(string Event)
	{
		Debug.Log("Analytics: " + Event);
	}

	// Text entry
	public virtual void KeyboardEntry(GUIText TheTargetText, int TheMaxLength, TokeniserCallback TheCheckFunction)
	{
		// Starts the entry routine with this component as its owner and null for the fourth
		// argument.
		StartCoroutine(new KeyboardEntryRoutine(TheTargetText, TheMaxLength, TheCheckFunction, null, this).GetEnumerator());
	}

	public virtual string KeyboardName(string Text)
	{
		// Keeps ASCII letters, digits, space, underscore and hyphen, so "Al!ce_1" becomes
		// "Alce_1". The next three filters drop the space, then underscore and hyphen, and then
		// keep only letters, digits and space.
		return System.Text.RegularExpressions.Regex.Replace(Text, "[^A-Za-z0-9 _\\-]", string.Empty);
	}

	public virtual string KeyboardNameNoSpaces(string Text)
	{
		return System.Text.RegularExpressions.Regex.Replace(Text, "[^A-Za-z0-9_\\-]", string.Empty);
	}

	public virtual string KeyboardLetNum(string Text)
	{
		return System.Text.RegularExpressions.Regex.Replace(Text, "[^A-Za-z0-9]", string.Empty);
	}

	public virtual string KeyboardLetNumSpace(string Text)
	{
		return System.Text.RegularExpressions.Regex.Replace(Text, "[^A-Za-z0-9 ]", string.Empty);
	}

	public virtual void KeyboardWasPressed(string Name)
	{
		// The key is whatever follows the "Keyboard" prefix. Delete on an empty text leaves it
		// empty because of Mathf.Max. Any other key is ignored once the text has MaxLength
		// characters; otherwise it is appended and the whole text passes through CheckFunction,
		// which may remove characters.
		string Key = Name.Substring("Keyboard".Length);
		if (Key == "Done")
		{
			CustomKeyboard.SetActive(false);
		}
		else if (Key == "Delete")
		{
			TargetText.text = TargetText.text.Substring(0, Mathf.Max(0, TargetText.text.Length - 1));
		}
		else if (TargetText.text.Length < MaxLength)
		{
			TargetText.text = CheckFunction(TargetText.text + Key);
		}
	}

	// Numbers
	public virtual string NumberCutter(string Number)
	{
		double Value;
		// Text that is not a number in the invariant culture is returned unchanged.
		if (!double.TryParse(Number, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out Value))
		{
			return Number;
		}
		// Shortened with K, M, B or T, as "1.5K"; languages other than English write a decimal comma.
		string Suffix = string.Empty;
		string[] Suffixes = { "K", "M", "B", "T" };
		// Divides by 1000 at most four times. 1500 gives "1.5K", 2,500,000 gives "2.5M", and 5e15
		// stops at "5000T". A number below 1000 keeps two decimals, so 999.456 gives "999.46";
		// with a suffix only one decimal is kept, so 1234.567 gives "1.2K". Negative numbers work
		// through Math.Abs.
		for (int i = 0; i < Suffixes.Length && System.Math.Abs(Value) >= 1000; i++)
		{
			Value /= 1000;
			Suffix = Suffixes[i];
		}
		string Text = Value.ToString(Suffix == string.Empty ? "0.##" : "0.#", System.Globalization.CultureInfo.InvariantCulture) + Suffix;
		if (Settings.Language != "English")
		{
			Text = Text.Replace(".", ",");
		}
		return Text;
	}

	public virtual int GetMinerStone()
	{
		return Saver.GetInt("Stone");
	}

	public virtual IEnumerator FadeAlpha(float Speed, float TargetAlpha)
	{
		// The argument order is swapped: Fade takes the target alpha first, then the speed.
		return Fade(TargetAlpha, Speed);
	}

	// Ads
	public static void HedIcentivizedDisplayDelegate(string State, string Tag)
	{
		// "show" mutes audio, "incentivized_result_complete" sends CompletedRewardedVideo with the
		// value 1, and "hide" or "failed" unmutes. Other states are ignored. The coroutines run on
		// the static Menu, so Awake must have run first.
		if (State == "show")
		{
			Menu.StartCoroutine(Menu.MuteAudioForAd());
		}
		else if (State == "incentivized_result_complete")
		{
			Menu.SendMessage("CompletedRewardedVideo", 1, SendMessageOptions.DontRequireReceiver);
		}
		else if (State == "hide" || State == "failed")
		{
			Menu.StartCoroutine(Menu.UnMuteAudioForAd());
		}
	}

	public static void HedInterstitialDisplayDelegate(string State, string Tag)
	{
		// Same as the rewarded handler, without the reward state.
		if (State == "show")
		{
			Menu.StartCoroutine(Menu.MuteAudioForAd());
		}
		else if (State == "hide" || State == "failed")
		{
			Menu.StartCoroutine(Menu.UnMuteAudioForAd());
		}
	}

	public static void TorrotorSDKSavePic(string PicPath)
	{
		Debug.Log("Saving picture: " + PicPath);
	}

	// Matches (Game Center and real-time multiplayer are not part of this build)
	public virtual void RematchWasPressed(string Name)
	{
		// Rematch marks this player as waiting and starts the routine that disables the rematch
		// button; Quit loads scene 0.
		if (Name == "GameOverRematch")
		{
			WaitingForRematch = true;
			StartCoroutine(new DisableRematchButtonRoutine(this).GetEnumerator());
		}
		else if (Name == "GameOverQuit")
		{
			StartCoroutine(LoadGame(0));
		}
	}

	public virtual IEnumerator RematchRequestedByOpponent(string Message)
	{
		return new RematchRequestedByOpponentRoutine(Message, this).GetEnumerator();
	}

	public virtual void RematchStart(string Message)
	{
		StartMatch(Message);
	}

	public virtual IEnumerator GoogleGameServicesWasPressed(string Name)
	{
		return new GoogleGameServicesWasPressedRoutine(Name, this).GetEnumerator();
	}

	public virtual IEnumerator LoadGame(int Level)
	{
		// Waits one frame, so the rest of this frame's handlers finish before the scene at that
		// build index replaces this one.
		yield return null;
		UnityEngine.SceneManagement.SceneManager.LoadScene(Level);
	}

	public static void GenerateRandom()
	{
		// UnityEngine.Random.Range with int bounds excludes the maximum, so the seed lies between
		// 1 and 999999. While RetainingRandomSeed is set, the previous seed is kept.
		if (!RetainingRandomSeed)
		{
			RandomSeed = UnityEngine.Random.Range(1, 1000000);
		}
	}

	public static bool GameCenterAuthenticated()
	{
		return Social.localUser.authenticated;
	}

	public static void GameCenterSend(string ObjectName, string Method, string Data, bool Reliable)
	{
	}

	public virtual string GameCenterGenerateSyncData()
	{
		return string.Empty;
	}

	public virtual void GameCenterYouDisconnected()
	{
	}
}
