/*
 * Declares the inspector settings and shared state of the partial Dungeon MonoBehaviour: debug
 * switches, class, race, monster and item data, appearance pools, rendering materials and shaders,
 * effect prefabs and attacks, map size, and per-column stat basis tables. Instance fields without
 * [System.NonSerialized] are saved by Unity with the component, so their initializers only set the
 * values a newly added component starts with. Static fields are shared by every Dungeon and hold
 * process-wide values such as the singleton reference, save identifiers and progress counters.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
[System.Serializable]

public partial class Dungeon : MonoBehaviour {



	    /// <summary>
	    /// The three multipliers default to 1.0, and the boolean switches below default to false.
	    /// </summary>
	    [Header("Debugging")]
	public float debugItemMultiplier=1.0f;

		public float debugMonsterMultiplier=1.0f;

		public float debugRateMultiplier=1.0f;

		public bool debugAllActive;

		public bool debugProfileDungeonBuild;

		public bool debugFitting;

		public bool debugCreatureTargeting;

		/// <summary>
		/// These index fields default to -1, the same value passed as the attribute's second
		/// argument, so a new component does not start on entry 0 of the named list.
		/// </summary>
		[GUIContentIndex("TrapsNameList", -1)]
	public int debugTrapIndex=-0x1;

		[GUIContentIndex("SpecialWallsNameList", -1)]
	public int debugSpecialWallIndex=-0x1;

		public bool debugTrain;

		public int debugGameSeed;

		public bool debugEffects;

		public bool debugBees;

		public bool debugCreatureGUI;

		public bool debugAllSleep;

		public bool debugRoomSpawns;

		public bool debugNoLightBlockers;

		[GUIContentIndex("MonsterNameList", -1)]
	public int debugCreature=-0x1;

		[GUIContentIndex("ItemTypeNameList", -1)]
	public int debugGenerateItemType=-0x1;

		public bool debugNoDim;

		public bool debugSuperScreenshots;

		public Vector3 debugSuperScreenshotsOffset=new Vector3(0f, 3f, -35f);

		/// <summary>
		/// Private and not marked serializable, so the value 4 comes from the initializer on every
		/// construction.
		/// </summary>
		private int debugImageXscale=4;

		private Texture2D debugImage;

		public bool debugResurrectPlayerInEditor;

		public bool debugForceEaster;

		public bool debugBeliefs;

		public bool debugBeliefsForceGood;

		public bool debugEditorInvariants;

		/// <summary>
		/// Allocated with eight slots; the inspector can resize it, and the saved length replaces
		/// this one.
		/// </summary>
		[UnityEngine.Header("Classes")]
	public ClassInfo[] classes=new ClassInfo[8];

		/// <summary>
		/// Static fields belong to the type, so Unity's serializer never saves them; the attribute
		/// does not change that.
		/// </summary>
		[System.NonSerialized]
	public static string gameSaveID;

		[System.NonSerialized]
	private static GameInfo[] savedGames;

		[System.NonSerialized]
	public static bool applicationIsQuitting;

		private bool failedDeserializeEarly;

		/// <summary>
		/// A const is fixed at compile time, so changing it needs a rebuild of every assembly that
		/// reads it.
		/// </summary>
		[System.NonSerialized]
	public const int maxSavedGames=0x3;

		[System.NonSerialized]
	public static bool cheat;

		private bool savingForInsurance;

		public TextAsset loadFromFile;

		[System.NonSerialized]
	public static string loadFromString;

		[System.NonSerialized]
	public static bool reloadingGame;

		[System.NonSerialized]
	public const int saveVersion=0xde;

		[System.NonSerialized]
	private static string lastGameSave;

		[System.NonSerialized]
	public static string lastLoadedUserID;

		[System.NonSerialized]
	public const int nBranch=0x7;

		[Header("Branches")]
	public DungeonParts dungeonParts;

		public BranchInfo fortLudios;

		public BranchInfoGnomishMines gnomishMines;

		private BranchInfo dungeonBranchInfo;

		public BeeHiveSettings beeHives;

		public SpecialWallsSettings specialWalls;

		public MushroomInfo mushrooms;

		public Room dragonsLairPrefab;

		public GameObject winAmuletParticles;

		public GameObject winObject;

		public Vector2 spacing;

		public float creatureZ;

		/// <summary>
		/// Defaults are 300 wide and 150 high, with 30 as the height used in the editor.
		/// </summary>
		public int mapWidth=0x12c;

		public int mapHeight=0x96;

		public int mapHeightInEditor=0x1e;

		[System.NonSerialized]
	public static int prefabGenCount;

		/// <summary>
		/// Allocated with 38 slots, which the saved inspector array may override.
		/// </summary>
		[Header("Creatures")]
	public RaceData[] races=new RaceData[38];

		public MonsterType[] monsterTypes;

		/// <summary>
		/// Fields marked NonSerialized with no initializer stay null until code assigns them, even
		/// when the component was loaded from a scene.
		/// </summary>
		[System.NonSerialized]
	public MonsterType[] eggHatchlingTypes;

		[System.NonSerialized]
	public Dictionary<string, MonsterType> monsterTypeDict;

		[UnityEngine.Header("Items")]
	public Material eggColourfulMaterial;

		public Material[] eggMaterials;

		[System.NonSerialized]
	public Material[] eggMaterialsAll;

		public Appearance[] potionAppearances;

		public Appearance[] scrollAppearances;

		public Appearance[] spellbookLightAppearances;

		public Appearance[] spellbookDarkAppearances;

		public Appearance[] spellbookLifeAppearances;

		public Appearance[] spellbookDeathAppearances;

		public Appearance[] wandAppearances;

		public Appearance[] ringAppearances;

		public Appearance[] amuletAppearances;

		public Appearance[] collarAppearances;

		public Appearance[] helmAppearances;

		public Appearance[] cloakAppearances;

		public Appearance[] bootsAppearances;

		public Appearance[] gauntletsAppearances;

		public ItemType[] itemTypes;

		[System.NonSerialized]
	public ItemType keyItemType;

		[System.NonSerialized]
	public ItemType lockPickItemType;

		/// <summary>
		/// Starts as an empty array rather than null, so a loop over it before assignment sees zero
		/// elements.
		/// </summary>
		[System.NonSerialized]
	public PortalStone[] allPortalStones=new PortalStone[0];

		public Camera renderCamera;

		public Shader alphaOnlyShader;

		public Shader alphaOnlyTransparentShader;

		public Shader particleRGBA_Shader;

		public Material creatureCompletelyInvisible;

		public Material creatureCompletelyInvisibleParticle;

		public Material creatureSemiInvisible;

		public Material creatureSemiInvisibleParticle;

		public Material creatureInfravisible;

		public Material creatureInfravisibleParticle;

		public Texture brokenIcon;

		public float portraitNear=1f;

		public float portraitFar=2f;

		[System.NonSerialized]
	public static bool renderingIcon;

		public Vector3 iconAdjust=Vector3.zero;

		public float iconAdjustOffsetY;

		public float iconAdjustOffsetZ;

		public float iconAdjustMagnification;

		public bool rerenderIcons;

		public ExtraGeneratedTextures[] extraGeneratedTextures;

		private RoomConnection[] debugConnection;

		[System.NonSerialized]
	public static Dictionary<string, Texture> extraIcon;

		private Hashtable itemTypeNameHash;

		[System.NonSerialized]
	public static Hashtable editorItemTypeNameHash;

		public GameObject genericWandVisual;

		public ThrownAttack genericThrowEffect;

		public GameObject genericCreatureThrowEffect;

		public GameObject genericFrozenDeathPrefab;

		public float fallbackThrowPower=1f;

		public GameObject shatteredPotionPrefab;

		public GameObject potionGasOnlyPrefab;

		public GameObject magicLightPrefab;

		public GameObject hallucinatedFormPrefab;

		public ESP espPrefab;

		public GameObject teleportOutVisual;

		public GameObject teleportInVisual;

		public ParticleSystem teleportPreventionCrackle;

		public Attack spreadingFire;

		public Attack larcenyAttack;

		public Attack animalFormAttack;

		public Attack animalUnformAttack;

		public Attack storytellingAttack;

		public Attack weaponPoisonAttack;

		/// <summary>
		/// Private and therefore not saved by Unity, so every construction starts with an empty
		/// array.
		/// </summary>
		private Component[] serializedComponents=new Component[0x0];

		private Room[] roomIndex;

		private MapLayer[] mapLayer;

		/// <summary>
		/// A single static slot, so a second Dungeon assigned to it replaces the first for every
		/// reader.
		/// </summary>
		[System.NonSerialized]
	public static Dungeon instance;

		private RandomStream rnd;

		/// <summary>
		/// NonSerialized, so every construction starts from the value 1234 in the initializer
		/// rather than from a saved value.
		/// </summary>
		[System.NonSerialized]
	public int seed=0x4d2;

		[System.NonSerialized]
	public static int loadGameSeed;

		private Coroutine generating;

		[System.NonSerialized]
	public static bool testNoLoader;

		[System.NonSerialized]
	public static bool forceLoadPlayerAlive;

		[System.NonSerialized]
	private static BranchInfo[] branchArray;

		[System.NonSerialized]
	public static GeneratedIcons generatedIcons;

		private bool generationGood;

		[System.NonSerialized]
	private static float generationProgress;

		[System.NonSerialized]
	public Room startRoom;

		[System.NonSerialized]
	public Room startRoomBelow;

		private bool generationBad;

		public float trapRate=0.001f;

		public GameObject playerCarriedLight;

		public PhysicMaterial creaturePieceMaterial;

		[System.NonSerialized]
	public static int totalMoney;

		private ItemType ee;

		/// <summary>
		/// Each of these thirteen arrays holds nine entries, so index i lines up across the total,
		/// minimum and maximum rows. For index 0 every minimum is 8, which sums to 48, every
		/// maximum is 25, and the total is 75.
		/// </summary>
		public int[] statBasisTotal=new int[]{0x4b,0x4b,0x28,0x32,0x32,0x3c,0x46,0x3c,0x50};

		public int[] statBasisSTRmin=new int[]{0x8,0x5,0xb,0x3,0xa,0xe,0x10,0x8,0xa};

		public int[] statBasisCONmin=new int[]{0x8,0x6,0xb,0xe,0xa,0xe,0x10,0x9,0x6};

		public int[] statBasisDEXmin=new int[]{0x8,0x5,0x7,0x10,0x6,0x6,0xc,0x10,0x5};

		public int[] statBasisINTmin=new int[]{0x8,0x10,0x3,0x7,0x7,0x9,0xa,0xb,0x10};

		public int[] statBasisWISmin=new int[]{0x8,0x10,0x3,0x4,0x4,0x6,0x7,0x7,0x10};

		public int[] statBasisCHAmin=new int[]{0x8,0xa,0x3,0x5,0xa,0x5,0x3,0x6,0xa};

		public int[] statBasisSTRmax=new int[]{0x19,0x12,0x12,0x12,0x12,0x12,0x12,0x12,0x19};

		public int[] statBasisCONmax=new int[]{0x19,0x12,0x12,0x12,0x12,0x12,0x12,0x12,0x12};

		public int[] statBasisDEXmax=new int[]{0x19,0x12,0x12,0x12,0x12,0x12,0x12,0x12,0x12};

		/// <summary>
		/// At index 2 the INT and WIS maxima are 3, the same as their minima, so both stats are
		/// held at exactly 3 for that column.
		/// </summary>
		public int[] statBasisINTmax=new int[]{0x19,0x12,0x3,0x12,0xa,0x10,0x12,0x12,0x12};

		public int[] statBasisWISmax=new int[]{0x19,0x12,0x3,0x12,0xa,0x10,0x10,0x12,0x12};

		public int[] statBasisCHAmax=new int[]{0x19,0x12,0x12,0x7,0x12,0xe,0xc,0x12,0x12};

		/// <summary>
		/// The four private statics have no initializer, so they start at zero.
		/// </summary>
		[System.NonSerialized]
	private static float prewarmingProgress;

		[System.NonSerialized]
	private static int tMonsters;

		[System.NonSerialized]
	private static int tItems;

		/// <summary>
		/// Holds a text asset that is assigned in the inspector and saved with the component.
		/// </summary>
		public TextAsset rumours;

}
