/// <summary>
/// Collects the game's shared named constants: enumerations for items, creatures, combat, skills,
/// menus, shops, dungeon rooms and servers, plus two one-method interfaces for logging and extra
/// message drawing. Most enums number their members implicitly from zero, so a value is its
/// position, and inserting or reordering members shifts every later value. Several enums pin values
/// explicitly, keep placeholder members to hold later values in place, or set a sentinel such as
/// None at 100 or 10000 outside the sequential range. Vore and SpecialButtons use bit values that
/// can be combined with bitwise OR.
/// </summary>
public enum BUC
{
	None = 0,
	Blessed,
	Uncursed,
	Cursed,
};

public enum ConfirmCancelState
{
	/// <summary>
	/// Waiting is value 0, so a ConfirmCancelState field that has not been assigned reads as
	/// Waiting.
	/// </summary>
	Waiting,
	Confirm,
	Cancel,
};

public enum DetectionType
{
	None,
	Telepathic,
	Permanent,
};

public enum Speech
{
	Mute,
	Click,
	Hiss,
	Squark,
	Growl,
	Grunt,
	Orcish,
	Dwarvish,
	Human,
	Elvish,
};

public enum ItemCategory
{
	Coin,
	Gem,
	Potion,
	Scroll,
	Spellbook,
	Wand,
	Ring,
	Amulet,
	Helm,
	Cloak,
	Boots,
	Gauntlets,
	Suit,
	Shield,
	Weapon,
	Robe,
	Container,
	Tool,
	Food,
	Clothes,
	EyeWear
};

/// <summary>
/// The placeholder members fix each group's range: metals take 1 to 8, minerals 9 to 16, other
/// organics 17 to 24, and edibles start at 25 with FoodPlant.
/// </summary>
public enum ItemMaterialType
{
	Unknown,

	/*Metals*/
	Iron,
	Bronze,
	Silver,
	Gold,
	Mithril,
	Mercury,
	/// <summary>
	/// Placeholder that keeps Glass at 9 however many real metals are listed above.
	/// </summary>
	___Metal7,
	___Metal8,
	
	/*More minerals*/
	Glass,
	Crystal,
	Stone,
	___Mineral4, /*Leave space for expansion*/
	___Mineral5,
	___Mineral6,
	___Mineral7,
	___Mineral8,
	
	/*Non-minerals, other organics*/
	Wood,
	Leather,
	FoodProcessed,
	Cloth,
	Paper,
	Bone,
	Feather,
	Oil,
	
	/*Edibles*/
	FoodPlant,
	FoodMeat
};

public enum VisualizedPosition
{
	Foot,
	Center
}

public enum EditorHost
{
	LocalServer = 0,
	ProductionServer = 1,
	PreviewServer = 2,
	BetaServer = 3,
};

public enum MenuAlign
{
	Top,
	Bottom,
	Center,
	CenterVFull,
	Full,
	IconList
};

public enum Mode
{
	LookAtTarget,
};

public enum GameMode
{
	Single,
	CoOp,
	Compete
};

public enum StatTextMode
{
	WithShortNames,
	WithoutShortNames,
	Edit,
	EditNoInc
};

/// <summary>
/// Unset is pinned to 0, so a Visibility field that has not been assigned reads as Unset rather
/// than as a real state.
/// </summary>
public enum Visibility
{
	Unset = 0,
	Unknown,
	Disabled,
	Dark,
	Light,
}

public enum Units
{
	YeOlde,
	Imperial,
	Metric
};

public enum Shielding
{
	None,
	Front
};

/// <summary>
/// None is value 0 and so is the default mode of a UIMode field that has not been assigned.
/// </summary>
public enum UIMode
{
	None,
	Message,
	Function,
	ChooseButton,
	Inventory,
	Location,
	Target,
	Direction,
	DirectionAndPower,
	VisualEffect,
	Ending,
	Object,
	Menus,
	Generating,
	Loading,
	List,
	InformationPanel,
	FadeTo,
	NewGame,
	LoadingFile
};

public enum ImageUrlType
{
	Custom,
	GravatarOrWavatar,
	Identicon,
	MonsterID,
	Wavatar,
	Retro
};

public enum Alignment
{
	LawfulGood,
	ChaoticGood,
	Neutral,
	LawfulEvil,
	ChaoticEvil
};

/// <summary>
/// None is value 0, so an unassigned WMenu field means no menu.
/// </summary>
public enum WMenu
{
	None,
	Main,
	Starting,
	Loading,
	Help,
	Options,
	OptionsVideo,
	OptionsAudio,
	OptionsGame,
	OptionsControls,
	OptionsGamePets,
	ShowPreviewLevel,
	News,
	QuitConfirm,
	ChooseGame,
	Multiplayer,
	MultiplayerSetup,
	Error,
	DeleteGame,
	VersionError,
	SendGame,
	BugReport,
	Networking,
	AdvancedNetworkSetup,
	Achievements,
	HighScores,
	GuildHighScores,
	GuildFriendHighScores,
	UserHighScores,
	GuildHall,
	GuildNews,
	GuildWishCouncil,
	GuildFriends,
	AddFriend,
	EditFriend,
	FriendInteractLive,
	JoinGuild,
	JoinGuildFriend,
	JoinGuildFromMiterenCreature,
	Store,
	StoreHistory,
	PayToProceed,
	Purchasing,
	CDKey,
	WaitingForPaypal,
	EnterGuildInfo,
	EnterGuildInfoFromMiterenCreature,
	Credits
};

/// <summary>
/// With None at 0 and the placeholder at the end, the members run 0 through 15, sixteen values in
/// all, which fits in four bits.
/// </summary>
public enum Skill
{
	None,
	LifeSpells,
	DeathSpells,
	LightSpells,
	DarkSpells,
	Knives,
	Swords,
	Greatswords,
	Backswords,
	Axes,
	Clubs,
	Polearms,
	Bows,
	Throwing,
	Music,
	___Skill15 /*For padding/bitfield purposes*/
};

/// <summary>
/// Members run from Unlearnable at 0 up to GrandMaster at 6, so a larger value means a higher
/// level.
/// </summary>
public enum SkillLevel
{
	Unlearnable,
	Unskilled,
	Basic,
	Skilled,
	Expert,
	Master,
	GrandMaster,
};

public enum Talent
{
	None,
	Gastronomy,
	BattleMagery,
	DualWielding,
	FirstAid,
	MagicPrecision,
	ShieldParry,
	WeaponKnowledge,
	WeaponPrecision,
	Commerce,
	BeastMastery,
	Dweomery,
	Wizardry,
	Courage,
	Fury,
	Mycology,
	Literacy,
	Silence,
	Trapping,
	Larceny,
	Acrobatics,
	AnimalForms,
	MightyBlows,
	Inspiration,
	Storytelling,
	_Reserved4, /*Do not reuse: 25-28 are reserved.*/
	_Reserved3,
	_Reserved2,
	_Reserved1,
	/// <summary>
	/// NightmareMode is 29 only while the four reserved members stay in place before it.
	/// </summary>
	NightmareMode
};

public enum TalentLevel
{
	None,
	Basic,
	Skilled,
	Expert,
};

/// <summary>
/// The six core stats take values 0 to 5, so None at 6 marks where they end.
/// </summary>
public enum StatType
{
	STR,
	DEX,
	CON,
	INT,
	WIS,
	CHA,
	/// <summary>
	/// Any and All follow at 7 and 8; the combat stats begin at ToHit, value 9.
	/// </summary>
	None,	/*Non-enumerated version*/
	Any,
	All,

	/*Combat stats*/
	ToHit,
	AC,
	DamageBonus,
	MR,			/* Magic Resistance */
	Regeneration,
	MagicRegeneration,

	Skill,	/*Weapon or magic skills*/
	Talent,
	Belief
};

public enum UpgradePanel
{
	None,
	Skills,
	Talents
}

public enum ButtonBarType
{
	Normal,
	Inventory, /*Inventory actions only*/
	ConfirmCancel,
	ChooseButton,
	RedOnly,
};

public enum BarButtonUsage
{
	Never,
	Always,
	InInventory,
	OutsideInventory,
	ConfirmCancel,
};

public enum ItemTypeLimits
{
	None,
	Achieved,
};

public enum Intrinsic
{
	Sickness,
	Blindness,
	Hallucination,
	Confusion,
	Paralysis,
	Sleep,
	Petrification,
	Invisibility,
	SeeInvisible,
	Speed,
	Levitation,
	FireResistance,
	Polymorph,
	PolymorphControl,
	Stun,
	Telepathy,
	PoisonResistance,
	ConfusionResistance,	//Not "Unconfuse"; resistance to becoming.
	Stealth,
	Jumping,
	WaterWalking,
	Fumbling,
	Reflection,
	Displacement,
	LifeSaving,
	MagicalBreathing,
	SlowDigestion,
	Sleepiness,
	PolymorphPrevention,
	Alertness,
	Burden,
	FoodConsumption,
	ColdResistance,
	ShockResistance,
	Peace,
	Protection,
	Flee,
	SleepResistance,
	Teleportitis,
	TeleportControl,
	Tameness,
	Strangulation,
	Reading,
	Infravision,
	Cancellation,
	Conflict,
	Dweomery,
	Frozen,
	Invulnerability
};

public enum ItemUse
{
	Useful, /*Either*/
	HarmOther,
	HelpSelf,
	SaveSelf,
	EmergencySaveSelf,
	EmergencySuicide,
	HelpOther,
};

public enum AttackType
{
	Weapon,
	Bodily,
	Magic,
	Irresistable,
	Gaze,
	AirBorn,
	/// <summary>
	/// Pinned at 100 so that it sits apart from the sequential attack types, which end at AirBorn
	/// with value 5.
	/// </summary>
	None = 100,
};

public enum AttackForm
{
	Physical,
	Fire,
	Cold,
	Irresistable, /*For passive effects, mostly*/
	Shock,
	Poison,
	Magic,
	Acid,
	Sleep,
	Drown,
	Suffocate, /*Poison gas, mostly*/
	Auditory, /*Scream, mostly*/
	
	/// <summary>
	/// Pinned at 100, well past Auditory at 11, so that new forms can be added without reaching it.
	/// </summary>
	None = 100
};

public enum CastSty
{
	Self,
	Direction,
	Target,
};

/// <summary>
/// Ordered from most full at 0 to Starved at 6, so a larger value means hungrier.
/// </summary>
public enum Hunger
{
	Oversatiated,
	Satiated,
	NotHungry,
	Hungry,
	Weak,
	Fainting,
	Starved,
};

public enum Race
{
	Amoeboid,
	Aquator,
	Arachnid,
	Bat,
	Bird,
	Canine,
	Construct,
	Deity,
	Dragon,
	Dwarf,
	Elemental,
	Fairy,
	Feline,
	Fungus,
	Gargoyle,
	Giant,
	Gnome,
	Goblin,
	Human,
	Insect,
	Kobold,
	Leprechaun,
	Machine,
	MajorDemon,
	Mimic,
	MindFlayer,
	MinorDemon,
	Mold,
	Nymph,
	Ogre,
	Orc,
	Primate,
	Quadruped,
	Rodent,
	Snake,
	Spheroid,
	Troll,
	Vortex,
	/// <summary>
	/// Follows the last race, so its value, 38, equals the number of races listed above it.
	/// </summary>
	NRaces,

	/// <summary>
	/// Placed at 10000, far outside the range of 0 to NRaces, so it is never taken for a real race.
	/// </summary>
	None = 10000, /*For discrimination checks and other such things.*/
};

public enum ArmourSize
{
	Regular, /*Regular is no bonus nor penalty*/
	Small,
	Large,
	Tiny,
	Huge,
	/// <summary>
	/// Same is at 100 and sits apart from the actual sizes, which run from 0 to 4.
	/// </summary>
	Same = 100
};

public enum Sex
{
	Neuter,
	Male,
	Female,
	Either,
	Plural
};

public enum WeaponClass
{
	None,
	Bow,
	Crossbow,
	Pistol,
	TwoHanded, /*No shield*/
	PartOfOwner,
	Throwing,

	/// <summary>
	/// Each value from ForBow on is 100 more than its launcher: ForBow 101 matches Bow 1,
	/// ForCrossbow 102 matches Crossbow 2, and ForPistol 103 matches Pistol 3.
	/// </summary>
	AnyProjectile = 100,
	ForBow,
	ForCrossbow,
	ForPistol,
};

public enum StatBasis
{
	/* Never change this enumeration! */
	Human,
	Wizard,
	Mindless,
	Insect,
	Animal,
	Beast,
	Monster,
	Nimble,
	Barbarian,

	/// <summary>
	/// Count is 9, the number of bases above it, and stays right only if it remains the last
	/// member.
	/// </summary>
	Count /*Number of elements*/
};

public enum Phylum
{
	Mammal,
	Sauro,
	Fish,
	Bug,
	Blob,
	Plant,
	Magic
};

/// <summary>
/// The values are bit masks: Omni 3 is Herbi 1 together with Carni 2, and MeatOrProcessed 6 is
/// Carni 2 together with Processed 4.
/// </summary>
public enum Vore
{
	None = 0,
	Herbi = 1,
	Carni = 2,
	Omni = 3,
	Processed = 4,
	MeatOrProcessed = 6,
	/// <summary>
	/// Normal 15 sets the four low bits, including 8, which no member names.
	/// </summary>
	Normal = 15,
	Metali = 16,
	Litho = 32,
	/// <summary>
	/// 65535 sets the sixteen low bits, which covers every other member of this enum.
	/// </summary>
	Anything = 65535,
};

public enum Sprog
{
	None,
	Egg,
	Split,
};

public enum FocusMode
{
	AutoOn, //Focus is turned on automatically during actions
	AutoOnThenStayOn, //Focus is set on automatically, but remains on after action is complete
	AlwaysOn,
};

public enum ShopMode
{
	None, //Can "buy" anything
	Buy, //Purchases from a shop
	Sell, //Sells to a shop for below value
	Take, //A specialized shop function- sell something and get paid to take it.
	Services, //This means we're using it just for its services- no selling either way.
	NoShopKeeper,
};

public enum ShopBuyType
{
	Nothing,
	SameTypes,
	Anything,
};

public enum CustomerStatus
{
	Unmet,
	Neutral,
	Good,
	Bad
};

public enum SoundEffectPosition
{
	Activator,
	Target,
	Item
};

public enum SelectedPlayerFunctions
{
	Identify,
	Wish,
	Charge,
	ControlledTeleport,
	RevealMap,
	ForgetMap,
	AnimalForm,
	AnimalUnform,
	ReapplySpecialKnowledge,
	ControlledCreateMonster
};

public enum SelectionType
{
	None,
	Single,
	Multiple,
	MultipleWithCounts,
};

public enum PickUpMode
{
	Instant,
	Quick,
	Full,
};

public enum TeleportPrevention
{
	None,
	This,
	HorizontallyVisible,
};

public enum VisualEffectLocation
{
	AtTargetUnrotated,
	AtAttackerTowardsTarget,
	FromAttackerToTarget,
};

/// <summary>
/// Logging contract with one method to append a string and one to clear what has been logged.
/// </summary>
public interface CreatureLogger
{
	void Log (string s);
	void ClearLog ();
};

/// <summary>
/// One-method contract for an extra part of a message that draws its own GUI.
/// </summary>
public interface MessageExtra
{
	void DoGUI ();
};

public enum RoomConnectionConstraint
{
	Any,
	LeftOnly,
	RightOnly,
	LeftRightOnly,
};

public enum SpecialRoomFeatureType
{
	/*In format code*/
	Creature,
	Item,
	LeftDoor,
	RightDoor,
	LeftDoorLocked,
	RightDoorLocked,
	HoleUp,
	HoleDown,
	LadderUp,
	LadderDown,
};

public enum DoorBypass
{
	None,
	Open,
	PassThrough,
	OozeThrough,
	SlitherUnder,
};

public enum ServerVersion
{
	Unknown,
	Stable,
	Beta,
	Next,
	Old,
	OldSave,
	Emergency,
};

/// <summary>
/// Each value is a separate bit, so several buttons can be combined into one mask; ToggleAll
/// together with Cancel, for example, gives 0x11.
/// </summary>
public enum SpecialButtons
{
	ToggleAll = 0x01,
	WeightSort = 0x02,
	EquipSets = 0x04,
	Select = 0x08,
	Cancel = 0x10,
};

public enum EquipmentSlotSpecial
{
	NotSpecial,
	Secondary,
	AnyHand /*Used in swap-weapon commands instead of no hand*/
};

/// <summary>
/// None is placed at 100 so that the real slots start at 0 with Lamp and Count comes out as 4, the
/// number of slot types.
/// </summary>
public enum ToolSlotType
{
	None = 100,

	Lamp = 0,
	Container,
	MusicalInstrument,
	Scales,

	Count,
};

public enum RiderScale
{
	Never,
	Goblin,
	Human,
	Giant
};

public enum BillingAvailability
{
	Unknown,
	NotAvailable,
	Available,
};

public enum LevitationFreeWill
{
	Unchanged,
	Yes,
	No,
};

public enum RiderRequirement
{
	NotNeeded,
	InactiveWithout,
};

public enum Branch
{
	None,
	All, /*Including "Main" requires this idea, for stairways*/

	Main,
	GnomishMines,
	CrystalCaves,
	FortLudios,
	Ufo,
};

public enum VersusChoice
{
	None,
	Plants,
	Amoeboids,
	Rodents,
	Gnomes,
	Undead,
	TheConfused,
	Manxome,
	Golems,
};

public enum RoomLighting
{
	None,
	Original,
	MagicLight,
	MagicDark,
};

public enum EffectRestrictions
{
	None,
	PlayerOnly,
	NonPlayerOnly
};

public enum EnchantStyle
{
	None, /*No effect at all, really*/
	EquipTime,
	Charge,
	Bonus,
	Freshness
};

/// <summary>
/// CreaturesAndItems is value 0 and so is the default of an unassigned field.
/// </summary>
public enum EnchantAffectWhat
{
	CreaturesAndItems, /*Swapped this one, for reverse compatibility with versions pre-4.2.022*/
	ItemsOnly, /*Allows you to do things such as make a Detect-Evil mirror, or cloak of displacment.*/
};

public enum EquipResult
{
	Success,
	NoSlot,
	FullSlot,
	FullSlots, /*You need two free slots.*/
	TooHeavy,
	LauncherBlocked,
	RobeTangle,
	WrongSize,
	TwoHanded,
	OnlyForCustoff,
};
