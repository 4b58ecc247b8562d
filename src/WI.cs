/*
 * Holds the state of a partial MonoBehaviour that the other parts of the class act on. Public
 * serialized fields carry Inspector-tuned layout rectangles, GUIStyles, colors, textures and
 * prefabs. Static fields hold values that any caller can reach without a component reference: the
 * current inventory and message dialog setup, screen metrics, chosen targets and the shared
 * instance reference. Private instance fields hold per-component working state, such as pending
 * WWW requests, Flickable scroll views, caches and selection indices. Unity constructs the
 * component and runs these initializers, then replaces serialized public fields with the values
 * saved in the scene or prefab, so an initializer here only sets the default for a newly added
 * component.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

[Serializable]
public partial class WI : MonoBehaviour {
    /// <summary>
    /// The field is private and has no SerializeField attribute, so Unity does not save it with the
    /// scene. It starts at zero each time the component is created.
    /// </summary>
    private int silent = 0;
    /// <summary>
    /// Unity never saves static fields, so [NonSerialized] changes nothing for them. Because the
    /// flag is static, every WI component shares one value, and it keeps that value across scene
    /// loads until the scripting domain reloads.
    /// </summary>
    [NonSerialized]
    public static bool gameStarted = false;
    
    /// <summary>
    /// A shared integer counter that starts at zero. Nothing in this declaration stops it from
    /// going below zero.
    /// </summary>
    [NonSerialized]
    public static int activeVisualEffects = 0;
    
    /// <summary>
    /// This field and the private statics after it describe a single inventory dialog setup.
    /// Because they are static, only one setup exists at a time, and assigning new values replaces
    /// the previous setup for every caller.
    /// </summary>
    [NonSerialized]
    private static Inventory inventory;
    
    /// <summary>
    /// Null until something assigns it. Code that reads it must allow for the case where no labels
    /// have been built yet.
    /// </summary>
    [NonSerialized]
    private static String[] inventoryLabelCache;
    
    [NonSerialized]
    private static String inventoryTitle;
    
    [NonSerialized]
    private static SpecialButtons inventorySpecialButtons;
    
    [NonSerialized]
    private static String inventoryButton;
    
    [NonSerialized]
    private static String inventoryCancelButton;
    
    [NonSerialized]
    public static Shop inventoryShop = null;
    
    /// <summary>
    /// A predicate over Item that returns true or false for each item. It is null until a caller
    /// supplies one, so readers must handle the unset case.
    /// </summary>
    [NonSerialized]
    private static Func<Item,bool> inventoryFilter;
    
    [NonSerialized]
    private static String[] inventoryFilterArgs;
    
    /// <summary>
    /// Takes an Item and returns an array of strings. Like the other delegate fields here, it stays
    /// null until assigned.
    /// </summary>
    [NonSerialized]
    private static Func<Item,String[]> inventoryCallBackGetActions;
    
    /// <summary>
    /// Receives a Creature, an integer and an array of items, and returns nothing. It has the same
    /// shape as iconListCallBackDoAction, so one method can serve both.
    /// </summary>
    [NonSerialized]
    private static Action<Creature,int,Item[]> inventoryCallBackDoAction;
    
    [NonSerialized]
    private static SelectionType inventorySelectionType;
    
    /// <summary>
    /// This field and inventoryAllowNotAny are public statics, so code outside the class can read
    /// or set them directly. Both start cleared: null and false.
    /// </summary>
    [NonSerialized]
    public static Item inventorySelectedItem = null;
    
    [NonSerialized]
    public static bool inventoryAllowNotAny = false;
    
    [NonSerialized]
    private static Creature messageCreature;
    
    /// <summary>
    /// UnityScript.Lang.Array is the untyped dynamic array from the UnityScript runtime. Its
    /// elements come back as object and have to be cast to their real type by whoever reads them.
    /// </summary>
    [NonSerialized]
    private static UnityScript.Lang.Array messageQueue;
    
    [NonSerialized]
    private static String messageTitle;
    
    [NonSerialized]
    private static String messageText;
    
    [NonSerialized]
    public static bool messageAnswersVertical = false;
    
    [NonSerialized]
    public static MessageExtra messageExtra = null;
    
    [NonSerialized]
    private static String[] messageAnswers;
    
    [NonSerialized]
    private static GameObject dialogObject;
    
    /// <summary>
    /// Color.blue is only the default for a newly added component. The color saved on the component
    /// in the scene or prefab overrides it.
    /// </summary>
    public Color uiColor = Color.blue;
    
    /// <summary>
    /// This switch and the boolean fields that follow it default to false. Unity serializes them,
    /// so the checked state saved on the component is what the code sees at run time, not these
    /// initializers.
    /// </summary>
    public bool mobileInEditor = false;
    
    public bool tenFootInEditor = false;
    
    /// <summary>
    /// Unlike the editor switches around it, this flag is static and not serialized, so it can only
    /// be set from code and always starts false.
    /// </summary>
    [NonSerialized]
    public static bool mobileInDevBuild = false;
    
    public bool adminInEditor = false;
    
    public bool adminOnMyDevices = false;
    
    public bool loggedInInEditor = false;
    
    public bool allowWebLoginInEditor = false;
    
    public bool debugNetwork = false;
    
    public bool debugNoLoader = false;
    
    public bool debugThrowArc = false;
    
    public bool debugAllowLocalWebPlayer = false;
    
    public FrameRate frameRateCounter;
    
    /// <summary>
    /// Left at the default false until code assigns it. Being static, it holds one answer for the
    /// whole application rather than one per component.
    /// </summary>
    [NonSerialized]
    public static bool mobile;
    
    public GUISkin skin;
    
    /// <summary>
    /// fontsInit is filled in the Inspector. The static fonts array below is a separate field that
    /// starts null, and nothing in this declaration copies one into the other.
    /// </summary>
    public Font[] fontsInit;
    
    [NonSerialized]
    public static Font[] fonts;
    
    /// <summary>
    /// Layout values come in pairs of a normal variant and a Mobile variant, for example leftArea
    /// and leftAreaMobile, or leftStyle and leftStyleMobile. Each member of a pair is serialized
    /// and tuned on its own.
    /// </summary>
    public Rect leftArea;
    
    public Rect leftAreaMobile;
    
    public GUIStyle leftStyle;
    
    public GUIStyle leftStyleMobile;
    
    public Color leftColor;
    
    public Rect portraitArea;
    
    public Rect portraitAreaMobile;
    
    /// <summary>
    /// The (float) cast turns the integer literal 4 into 4.0f. This is a serialized default, so a
    /// saved value replaces it.
    /// </summary>
    public float portraitDistance = (float)4;
    
    /// <summary>
    /// A zero vector, the same as Vector3.zero. The same holds for portraitRotation below.
    /// </summary>
    public Vector3 portraitOffset = new Vector3(0f, 0f, 0f);
    
    public Vector3 portraitRotation = new Vector3(0f, 0f, 0f);
    
    public Material portraitMaskMaterial;
    
    /// <summary>
    /// Marking a public instance field [NonSerialized] keeps it out of the Inspector and out of
    /// saved data. It resets to null whenever the component is created.
    /// </summary>
    [NonSerialized]
    public Texture playerPortrait = null;
    
    public Rect popupLeftArea;
    
    public Rect popupLeftAreaExtended;
    
    public GUIStyle popupLeftButtonStyle;
    
    public Rect popupLeftButtonArea;
    
    public Rect popupLeftButtonAreaMobile;
    
    public GUIStyle barStyle;
    
    public GUIStyle healthStyle;
    
    public Rect healthMaxArea;
    
    public Vector2 healthAreaMobileOffset;
    
    public Rect healthArea;
    
    public Color healthColor;
    
    /// <summary>
    /// A minimum width of 4 and a scale of 10 are the serialized defaults for the health bar.
    /// manaMinWidth and manaScale repeat the same pair of values for the mana bar.
    /// </summary>
    public int healthMinWidth = 4;
    
    public float healthScale = (float)10;
    
    public GUIStyle manaStyle;
    
    public Rect manaMaxArea;
    
    public Rect manaArea;
    
    public Color manaColor;
    
    public int manaMinWidth = 4;
    
    public float manaScale = (float)10;
    
    /// <summary>
    /// A float default of 2.0 that a saved Inspector value can override.
    /// </summary>
    public float upgradesAvailablePulse = 2.0f;
    
    public Color upgradesAvailableColor;
    
    public Color upgradesNotAvailableColor;
    
    public GUIStyle statsFrameStyle;
    
    public Rect mapArea;
    
    public Rect mapAreaMobile;
    
    public Vector2 mapScaleMobile;
    
    public Vector2 mapScale;
    
    public Color mapColor;
    
    public Color mapColorMobile;
    
    public Color unimportantMapIconColor;
    
    public Vector2 mapButtonSize;
    
    public Vector2 mapButtonSizeMobile;
    
    public Texture playerMapIcon;
    
    public Texture playerMapIconOverview;
    
    public Texture2D[] classProductIcons;
    
    public GUIStyle popupStyle;
    
    public GUIStyle popupStyleFull;
    
    public GUIStyle popupStyleFullUntitled;
    
    public GUIStyle popupContentStyle;
    
    public GUIStyle popupContentStyleFull;
    
    public GUIStyle popupContentStyleFullUntitled;
    
    public GUIStyle popupIconListContentStyle;
    
    public Rect popupArea;
    
    public Rect popupAreaFull;
    
    public Rect popupAreaMobileInventory;
    
    public Color popupColor;
    
    public GUIStyle popupTitleStyle;
    
    public GUIStyle popupTitleTextStyle;
    
    public Color popupContentColor;
    
    public Color popupContentColorLoaderMain;
    
    public Color deleteGameColor;
    
    /// <summary>
    /// An integer minimum of 12, which the Inspector can change per component.
    /// </summary>
    public int minimumTradeColumnWidth = 12;
    
    public GUIStyle popupButtonStyle;
    
    public Vector2 actionMenuOffset;
    
    public Texture plusIcon;
    
    public Texture minusIcon;
    
    public Texture allIcon;
    
    public Texture weightIcon;
    
    public Texture2D crossOutIcon;
    
    public Texture2D tickIcon;
    
    public Texture2D cycleIcon;
    
    public Texture2D registerNameIcon;
    
    public Texture2D unregisterNameIcon;
    
    public Texture2D memberIcon;
    
    public Texture2D memberWithGameIcon;
    
    public Texture2D nonMemberIcon;
    
    public Texture2D categoryOpenIcon;
    
    public Texture2D categoryClosedIcon;
    
    public Texture2D windowResizeIcon;
    
    public Texture2D pactIcon;
    
    public Texture2D embargoIcon;
    
    public Texture keyFocusMarker;
    
    public Texture voteMarker;
    
    public Texture2D wazIcon;
    
    public Texture2D payPal;
    
    public Texture2D downloadIcon;
    
    public Texture2D shiftKeyIcon;
    
    public Texture2D backspaceKeyIcon;
    
    public Texture2D spellbookReadImage;
    
    public Vector2 spellbookReadImageSize;
    
    public Rect spellbookReadImageTexCoords;
    
    public Texture2D volumeIcon;
    
    public Texture2D musicPlayImage;
    
    public ParticleSystem musicParticles;
    
    private QuickMessage[] quickMessages;
    
    /// <summary>
    /// Queue&lt;String&gt; places no limit on its own length. The separate messagesOldMax value of
    /// 5 only bounds the queue if the code that adds items checks against it. The queue is null
    /// until it is created.
    /// </summary>
    private Queue<String> messagesOld;
    
    public int messagesOldMax = 5;
    
    public Rect quickMessageRect;
    
    public float quickMessageSpacingMobile;
    
    /// <summary>
    /// A default of 2 seconds, written through a float cast of an integer literal.
    /// </summary>
    public float quickMessagePersistTime = (float)2;
    
    private float lastMessageDropTime = Time.time;
    
    /// <summary>
    /// A small serialized interval of 0.008. Like the other timing fields, it can be retuned per
    /// component.
    /// </summary>
    public float quickMessageForceDropTime = 0.008f;
    
    public Rect targetingMessageArea;
    
    public Rect infoRect;
    
    public Rect intrinsicIconRect;
    
    public float intrinsicIconSpacing;
    
    [NonSerialized]
    public static WI instance;
    
    [NonSerialized]
    public static GUIStyle labelRightStyle;
    
    [NonSerialized]
    public static GUIStyle labelWrapStyle;
    
    [NonSerialized]
    public static GUIStyle labelCenterStyle;
    
    [NonSerialized]
    public static GUIStyle labelCenterWrapStyle;
    
    [NonSerialized]
    public static GUIStyle labelFinePrintStyle;
    
    [NonSerialized]
    public static GUIStyle labelSmallStyle;
    
    [NonSerialized]
    public static GUIStyle labelSmallWrapStyle;
    
    [NonSerialized]
    public static GUIStyle labelSmallRightStyle;
    
    [NonSerialized]
    public static GUIStyle labelSmallCenterStyle;
    
    [NonSerialized]
    public static GUIStyle labelBigCenterStyle;
    
    [NonSerialized]
    public static GUIStyle menuDualButtonStyle;
    
    [NonSerialized]
    public static GUIStyle menuTripleButtonStyle;
    
    [NonSerialized]
    public static GUIStyle achievementStyle;
    
    [NonSerialized]
    public static GUIStyle achievementNotStyle;
    
    [NonSerialized]
    public static GUIStyle achievementIconStyle;
    
    [NonSerialized]
    public static GUIStyle achievementDescriptionStyle;
    
    [NonSerialized]
    public static GUIStyle achievementProgressStyle;
    
    private LineRenderer lineRenderer;
    
    private String[] tutorialsDone;
    
    private GameObject tutor;
    
    private Camera tutorCamera;
    
    private bool extendedOptions = false;
    
    private String playerImageUrl = null;
    
    private ImageUrlType playerImageUrlType;
    
    private bool playerImageChanged = false;
    
    private Texture2D playerImage;
    
    /// <summary>
    /// Holds a WWW request that may still be in progress. A reader should check that the download
    /// has finished before using its contents.
    /// </summary>
    private WWW wwwPlayerImage;
    
    [NonSerialized]
    public static GameInput input;
    
    /// <summary>
    /// A static WWW request that starts null. All callers share this one request.
    /// </summary>
    [NonSerialized]
    public static WWW news = null;
    
    [NonSerialized]
    public static String newsWeb = null;
    
    [NonSerialized]
    public static String[] newsWebButton = null;
    
    [NonSerialized]
    public static String[] newsWebUrl = null;
    
    [NonSerialized]
    public static bool forceDemo = false;
    
    private Resolution[] forcedResolutions;
    
    [NonSerialized]
    public static GUIStyle itemMenuToggleStyle;
    
    [NonSerialized]
    public static GUIStyle itemMenuButtonStyle;
    
    [NonSerialized]
    public static GUIStyle itemMenuHeadingStyle;
    
    [NonSerialized]
    public static GUIStyle keyFocusStyle;
    
    [NonSerialized]
    public static GUIStyle itemMenuButtonCurrentStyle;
    
    [NonSerialized]
    public static GUIStyle itemMenuButtonDuringActionPopupStyle;
    
    [NonSerialized]
    public static GUIStyle itemMenuButtonSingleStyle;
    
    [NonSerialized]
    public static GUIStyle itemMenuButtonSingleNoIconStyle;
    
    [NonSerialized]
    public static GUIStyle itemMenuButtonTextOnlyStyle;
    
    [NonSerialized]
    public static GUIStyle itemMenuNoSelectStyle;
    
    [NonSerialized]
    public static GUIStyle toolButtonStyle;
    
    [NonSerialized]
    public static GUIStyle inventorySpecialButtonStyle;
    
    [NonSerialized]
    public static GUIStyle itemMenuButtonSecondLineStyle;
    
    [NonSerialized]
    public static GUIStyle itemMenuButtonSecondLineNoIconStyle;
    
    [NonSerialized]
    public static GUIStyle infoScrollViewStyle;
    
    [NonSerialized]
    public static GUIStyle quickMessageStyle;
    
    [NonSerialized]
    public static GUIStyle floatingTextStyle;
    
    [NonSerialized]
    public static GUIStyle floatingTextShadowStyle;
    
    private String userAgent;
    
    private String windowLocation = null;
    
    private bool showLeftPopup = false;
    
    public Texture zapHitMarker;
    
    private bool willRedrawPortraitSoon;
    
    private GameObject cursoredObject;
    
    private Vector3 cursoredLocation;
    
    private String cursoredInfo = null;
    
    private String cursoredLocationCommand;
    
    private float cursoredLocationStartTime;
    
    private bool cursoredUI;
    
    public int cursorInfoWidth;
    
    public Material selectionMaterial;
    
    public Material selectionMaterialVertexLit;
    
    /// <summary>
    /// Public so that other components can assign it from code. Because of [NonSerialized], it does
    /// not appear in the Inspector and is not saved.
    /// </summary>
    [NonSerialized]
    public CameraVisualControls cameraVisualControls;
    
    private int cursorInfoCycle = 0;
    
    [NonSerialized]
    public static Vector2 sortFromPosition;
    
    private Bounds debugBounds;
    
    /// <summary>
    /// A texture lookup keyed by string. It is null until it is constructed, so lookups have to
    /// wait until then.
    /// </summary>
    private Dictionary<String,Texture> intrinsicIcon;
    
    public GameObject[] intrinsicIconPrefabs;
    
    public GameObject[] intrinsicVisualPrefabs;
    
    private bool errDrawIntrinsicIcon = false;
    
    public Color[] hungerStatusColor;
    
    public GameObject[] talentIconPrefabs;
    
    private Texture[] talentIcon;
    
    public Vector2 talentIconSize;
    
    public float talentIconZoom;
    
    public Texture[] talentLevelIcon;
    
    [NonSerialized]
    public static bool fadeToClicked = false;
    
    public GameObject tombstone;
    
    public GameObject tombstoneMobile;
    
    [NonSerialized]
    public static LogWindow logAttackWindow;
    
    [NonSerialized]
    public static LogWindow logWindow;
    
    [NonSerialized]
    public static OverlayWindow debugConsole;
    
    /// <summary>
    /// These static screen values start at 600 by 800 with a 3.0 diagonal. screenDpi starts at 0,
    /// so code that divides by it must run only after a real value has been assigned.
    /// </summary>
    [NonSerialized]
    public static float screenWidth = 600.0f;
    
    [NonSerialized]
    public static float screenHeight = 800.0f;
    
    [NonSerialized]
    public static float screenDiagonalInches = 3.0f;
    
    [NonSerialized]
    public static float screenDpi;
    
    [NonSerialized]
    public static Vector2 mousePosition;
    
    private Texture2D grabbedScreen;
    
    [NonSerialized]
    public static Camera mainCamera = null;
    
    [NonSerialized]
    public static Camera loadingCamera = null;
    
    [NonSerialized]
    public static Animation loadingCameraAnimation = null;
    
    private int infoTab;
    
    private String[] infoTabs;
    
    /// <summary>
    /// An array of Flickable scroll views that starts null. Its length is set wherever the array is
    /// allocated, not here.
    /// </summary>
    private Flickable[] infoScroll;
    
    private String infoSearch;
    
    private int infoNumber = 0;
    
    private float infoMapXOffset;
    
    private float mapXOffset;
    
    private bool centerMapOnPlayer = false;
    
    public Vector3 mapOverviewScale;
    
    public RectOffset mapOverviewMargins;
    
    public float infoIconSize;
    
    public float infoIconMagnification = (float)1;
    
    public int buttonBarHeight;
    
    public int barButtonMargin;
    
    public int barButtonWidth;
    
    public int barButtonWidthMobile;
    
    public int barButtonHeightMobile;
    
    public int barButtonIconY;
    
    public GUIStyle barButtonStyle;
    
    public GUIStyle barButtonMobileFocusStyle;
    
    public GUIStyle barButtonCaptionStyle;
    
    public Color buttonBarDimColor;
    
    public Color buttonBarHoverColor;
    
    public float buttonBarIconWidth;
    
    /// <summary>
    /// A default magnification of 2.5, kept as a serialized float.
    /// </summary>
    public float buttonBarFocusMagnification = 2.5f;
    
    public Texture barButtonRMBIcon;
    
    public Texture beastAbilityIcon;
    
    /// <summary>
    /// defaultButtonBar is saved with the component. buttonBar is public but [NonSerialized], so it
    /// starts null on every load and has to be built from code.
    /// </summary>
    public BarButton[] defaultButtonBar;
    
    [NonSerialized]
    public BarButton[] buttonBar;
    
    public bool rerenderIcons = false;
    
    private int chosenButton;
    
    private int nMobileSpecialPosition;
    
    private UpgradePanel showPlayerUpgrades;
    
    public GUIStyle skillStyle;
    
    public GUIStyle skillTickStyle;
    
    public GUIStyle skillThumbStyle;
    
    public GUIStyle skillPlusStyle;
    
    public GUIStyle skillBarStyle;
    
    public Color skillBarColor;
    
    public Color skillBarSpell1Color;
    
    public Color skillBarSpell2Color;
    
    public Color skillBarExerciseColor;
    
    public Texture skillIcon;
    
    public int skillSpell1LabelWidth;
    
    public int skillSpell2LabelWidth;
    
    public int skillWeaponLabelWidth;
    
    public int skillLabel1Margin;
    
    public int skillLabel2Margin;
    
    private int[] skillUpgradePoints;
    
    private Talent selectedTalent;
    
    public Texture2D talentButtonSelected;
    
    public Color talentActiveColor;
    
    public bool logMessages;
    
    [NonSerialized]
    public static String inputText;
    
    [NonSerialized]
    public static String inputText2;
    
    [NonSerialized]
    public static bool inputMultiline = false;
    
    /// <summary>
    /// Static target state that starts at the defaults: a zero vector, a null creature and zero
    /// range values.
    /// </summary>
    [NonSerialized]
    public static Vector3 chosenLocation;
    
    [NonSerialized]
    public static Creature chosenTarget;
    
    [NonSerialized]
    public static Vector3 locationRangeLimit;
    
    [NonSerialized]
    public static float directionRangeLimit;
    
    [NonSerialized]
    public static DirectionalAttack directionVisualizer;
    
    [NonSerialized]
    private static Transform chooseTransformFrom;
    
    [NonSerialized]
    private static ItemCategory chooseTransformCategory;
    
    [NonSerialized]
    private static int chooseTransformEquipmentIndex;
    
    [NonSerialized]
    private static Vector3 chooseDirectionFrom;
    
    [NonSerialized]
    private static Item chooseDirectionItem;
    
    public GameObject locationCursorPrefab;
    
    /// <summary>
    /// The static cursor instance is kept separate from the serialized locationCursorPrefab above.
    /// It starts null.
    /// </summary>
    [NonSerialized]
    private static GameObject locationCursor;
    
    private ConfirmCancelState confirmCancelState;
    
    [NonSerialized]
    public static String[] menuActions;
    
    /// <summary>
    /// Defaults to GameInputKey.MouseLeft and can be reassigned from anywhere, because the field is
    /// public and static.
    /// </summary>
    [NonSerialized]
    public static GameInputKey doubleDownInput = GameInputKey.MouseLeft;
    
    /// <summary>
    /// A Comparison&lt;Item&gt; returns a negative number, zero or a positive number to order two
    /// items, the shape that List&lt;T&gt;.Sort takes. It is null until assigned.
    /// </summary>
    [NonSerialized]
    public static Comparison<Item> inventorySort;
    
    [NonSerialized]
    public static bool enableCategoryOpenClose = false;
    
    private MenuAlign menuAlign;
    
    private Rect currentPopupArea;
    
    private float lastRepeatTime = Time.time;
    
    private float repeatTime = Time.time;
    
    private float repeatTimeStart = Time.time;
    
    private bool selectAll = false;
    
    private Item menuActionItem;
    
    /// <summary>
    /// menuActionKeyFocus and menuActionIndex both start at -1, which lies outside any valid array
    /// index, so no element is selected at the start.
    /// </summary>
    private int menuActionKeyFocus = -1;
    
    private int menuActionIndex = -1;
    
    private Rect actionItemRect;
    
    private Vector2 lastMenuKeyFocusMousePosition;
    
    public float iconWidth;
    
    public Vector2 iconOffset;
    
    public Vector2 iconOffsetMobile;
    
    public float iconFocusMagnification;
    
    [NonSerialized]
    public static String[] listText;
    
    [NonSerialized]
    public static Texture[] listIcon;
    
    private int lastFocus;
    
    [NonSerialized]
    public static Func<Item,String[]> iconListActionsCallback;
    
    [NonSerialized]
    public static Action<Creature,int,Item[]> iconListCallBackDoAction;
    
    private bool focusFlickable;
    
    private bool[] inventoryCategoryClosed;
    
    private HighScore[] highScores;
    
    private bool fullScreenChoice;
    
    /// <summary>
    /// Static display and quality flags that start false until they are assigned.
    /// </summary>
    [NonSerialized]
    public static bool antiAliasingChoice;
    
    [NonSerialized]
    public static bool animateCloth;
    
    [NonSerialized]
    public static bool anisoChoice;
    
    [NonSerialized]
    public static bool preloadAssets;
    
    [NonSerialized]
    public static bool ssaoChoice;
    
    [NonSerialized]
    public static bool showFps;
    
    private int resolutionWidth;
    
    private int resolutionHeight;
    
    private int resolutionHz;
    
    public Animation[] loadingAnimations;
    
    public String loadingGameAnimation;
    
    private String guildPassword;
    
    private AllipacaEngine allipaca;
    
    private Popup classPopup;
    
    private Popup alignmentPopup;
    
    /// <summary>
    /// The preferred class index starts at 0, while the preferred alignment index starts at 1, so
    /// the two choices do not begin at the same position.
    /// </summary>
    private int preferredClassIndex = 0;
    
    private MonsterType preferredClass;
    
    private bool preferredAlignmentRandom = false;
    
    private Alignment preferredAlignment;
    
    private int preferredAlignmentIndex = 1;
    
    public Texture[] alignmentIcon;
    
    [NonSerialized]
    private static String error = null;
    
    private GameInfo loadPending = null;
    
    [NonSerialized]
    private static bool extrasLoaded = false;
    
    private Texture2D capturedFrame;
    
    private WWW pastebin;
    
    [NonSerialized]
    public static bool muteMusicWhilePaused = false;
    
    public TextAsset versionNews;
    
    public TextAsset oldNews;
    
    private Flickable newsScroll;
    
    private Flickable guildNewsScroll;
    
    private WWW registrationRequest;
    
    private bool registerName;
    
    /// <summary>
    /// A public static string that starts null until it is assigned.
    /// </summary>
    [NonSerialized]
    public static String registerNameMD5;
    
    private String registerNamePassword;
    
    private String registerNamePasswordConfirm;
    
    public Texture2D[] busyIconLoop;
    
    public float busyIconLoopTime;
    
    /// <summary>
    /// Two separate lists, one of string keys and one of TutorialInfo. Nothing in their types links
    /// entry i of one list to entry i of the other. Both start null.
    /// </summary>
    private List<String> tutorialsPendingKeys;
    
    private List<TutorialInfo> tutorialsPending;
    
    public KeyCodeIcon[] keyCodeIcons;
    
    [NonSerialized]
    private static Dictionary<KeyCode,Texture2D> keyCodeDict;
    
    public JoyAxisIcon[] joystickAxisIcons;
    
    [NonSerialized]
    private static Dictionary<String,Texture2D> joyAxisDict;
    
    public Rect tutorialIconRect;
    
    public Rect tutorialIconRectMobile;
    
    public Rect tutorialRect;
    
    public Rect tutorialRectMobile;
    
    public Rect tutorialLayoutRectMobile;
    
    public int tutorialLayoutRectIconAdjustX;
    
    public TextAnchor tutorialLayoutAlignment;
    
    public int tutorialNonGameXAdjust;
    
    private String tutorialAnimation;
    
    public TextAsset version;
    
    public TextAsset buildVersion;
    
    public TextAsset buildSettings;
    
    private Flickable hsScroll;
    
    private Flickable gfScroll;
    
    private Flickable pfScroll;
    
    private GuildFriend editFriend;
    
    private String newFriend;
    
    private Flickable spTradeLeft;
    
    private Flickable spTradeRight;
    
    private Flickable spMultiplayer;
    
    private Flickable spMultiplayerSetup;
    
    private Flickable spChat;
    
    private Flickable spChooseGame;
    
    private float lastChatMessageTime = Time.time;
    
    public Texture googlePlayBuyButton;
    
    public Texture googlePlayRateButton;
    
    private GUIStyle classChoiceStyle;
    
    [NonSerialized]
    public static String mdid;
    
    private ResourcesObject htmlImageObject;
    
    private Popup mousePopup;
    
    private MemoryUsageGUI memoryUsage;
    
    private bool steamLeaderboardShowMe = false;
    
    private int steamLeaderboardWidth;
    
    private int steamLeaderboardRowWidth;
    
    private int steamLeaderboardNameWidth;
    
    private UserServerInfo userServerInfo;
    
    private WWW wwwGetUserServerInfo;
    
    private PlayerInfo interactingWithFriend;
    
    private ItemToSend[] tradeOfferItems;
    
    private bool tradeFriendConfirmed;
    
    [NonSerialized]
    public GuildFriend[] guildFriends;
    
    private WWW wwwTryChangeGuildNick;
    
    private bool wwwTryChangeGuildNickWait;
    
    private String wwwTryChangeGuildNickNick;
    
    private WWW wwwCheckFriendsWithServer;
    
    private bool checkingGameSharing = false;
    
    public String networkError;
    
    private String serverid;
    
    private int serverPort;
    
    private String serverAddr;
    
    private bool masterServerError = false;
    
    public GameObject creatureGuiPrefab;
    
    public GameObject playerInfoPrefab;
    
    [NonSerialized]
    public PlayerInfo networkPlayerInfo = null;
    
    private WishInfo[] wishes;
    
    private int wishesUp;
    
    private int wishesDown;
    
    private Flickable wishScroll;
    
    [NonSerialized]
    public static HighScore[] guildHighScores;
    
    private WWW wwwGuildHighScores;
    
    [NonSerialized]
    public static HighScore[] guildFriendHighScores;
    
    private String hsUser;
    
    [NonSerialized]
    public static HighScore[] userHighScores;
    
    private WWW wwwVote;
    
    private String paypalError;
    
    /// <summary>
    /// Three help-related collections declared side by side: a Stack of strings, a Stack of Vector2
    /// values and a Dictionary cache. All three are null until they are constructed.
    /// </summary>
    private Stack<String> helpStack;
    
    private Stack<Vector2> helpScrollStack;
    
    private Dictionary<String,String> helpCache;
    
    private WWW wwwHelpText;
    
    private Flickable helpScroll;
    
    private Flickable scrollStore;
    
    [NonSerialized]
    public static bool updatingQuality = false;
    
    public Color floatingTextGoodColor;
    
    public Color floatingTextBadColor;
    
    public Color floatingTextNeutralColor;
    
    public float floatingTextTime;
    
    public float floatingTextHSpeed;
    
    public float floatingTextVSpeed;
    
    public float floatingTextWaveSpeed;
    
    public float floatingTextOverAlpha;
    
    private FloatingText[] floatingTexts;
    
    private String lastLog;
    
    private String lastStackTrace;
    
    private Flickable logScroll;
    
    private int logSelected;
    
    [NonSerialized]
    public static Func<bool> guiFunction = null;
    
    [NonSerialized]
    public static Func<int,bool> guiFunctionAnswerValidator = null;
    
    [NonSerialized]
    public static Action<int> guiConfirm = null;
    
    [NonSerialized]
    public static bool guiIgnoreReturn = false;
    
    [NonSerialized]
    public static Item knowledgeItem = null;
    
    public GameObject fakeLightPrefab;
    
    public bool fakeLighting = false;
    
    private bool forceChatting = false;
    
    /// <summary>
    /// A list of ChatMessage entries that starts null until it is created.
    /// </summary>
    private List<ChatMessage> chatLog;
    
    private String chatMessage;
    
    private Flickable svChat;
    
    /// <summary>
    /// Private and not serialized, so it starts false whenever the component is created.
    /// </summary>
    private bool FPSChecked = false;
}
