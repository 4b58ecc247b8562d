/*
 * Holds the whole state of one game creature as a Unity component: inventory, identity,
 * experience, health and mana, spells, intrinsic conditions, stats, burden and speed tables,
 * movement and animation tuning, ragdoll and equipment data. The constructor creates the inventory
 * and one IntrinsicState per condition, all bound to this creature, then gathers them into index
 * arrays (intrinsic, attackFormResistance, stats) that let code reach a condition or stat by
 * position. SerializeTo walks that state into a TextTree. Some sections are written only when
 * needed: belief, the sticking details, ragdoll transforms for a dead creature, and randomized
 * colours. Many fields are NonSerialized, so Unity's serializer skips them and SerializeTo saves
 * what it chooses. Static fields such as creatureIndex, soundsDoneForAnimation and
 * lastNounCreature are shared by every creature.
 */
using UnityEngine;
using System.Collections.Generic;
using Random = UnityEngine.Random;

[System.Serializable]
public partial class Creature : MonoBehaviour, SimpleIndexable {
/// <summary>
/// Created in the constructor with this creature as owner. SerializeTo saves it through the
/// inventory's own SerializeTo, under an "inventory" child.
/// </summary>
[System.NonSerialized]
public Inventory inventory;
public static float sleepAnimSpeed = 0.10000000149f;
/// <summary>
/// Static, so one index is shared by every Creature instance rather than kept per creature.
/// </summary>
static SimpleIndex<Creature> creatureIndex = new SimpleIndex<Creature>();
int attackCycle = 0;
public Vector3 faceDirection = Vector3.zero;
/// <summary>
/// These three timers start at zero. When SerializeTo writes each of them, it passes
/// float.PositiveInfinity as the extra argument.
/// </summary>
float nextPolymorphTime = 0.0f;
float nextTeleportTime = 0.0f;
float nextLycanthropicTime = 0.0f;
/// <summary>
/// Starts at -1, the same value SerializeTo passes as the extra argument when writing this key.
/// </summary>
[
    System.NonSerialized]
    public int specialWallTriggerState = -1;
[
    System.NonSerialized]
    public string characterName;
[
    System.NonSerialized]
    public Sex sex = Sex.Neuter;
[
    System.NonSerialized]
    public Alignment alignment = Alignment.Neutral;
/// <summary>
/// Null until assigned. SerializeTo writes it only when it is set, and stores its position in
/// Belief.beliefs rather than the object; Array.IndexOf gives -1 if it is not in that array.
/// </summary>
[
    System.NonSerialized]
    public Belief belief = null;
[
    System.NonSerialized]
    public MonsterType monsterType = null;
[
    System.NonSerialized]
    MonsterType lycanthropeType = null;
/// <summary>
/// Like most NonSerialized fields here, Unity's own serializer skips it, and SerializeTo writes it
/// to the save tree explicitly.
/// </summary>
[
    System.NonSerialized]
    public double time = 0.0f;
[
    System.NonSerialized]
    public int xp = 0;
[
    System.NonSerialized]
    public int xpBest = 0;
[
    System.NonSerialized]
    public int xpLevel = 1;
[
    System.NonSerialized]
    public int xpLevelBest = 1;
/// <summary>
/// hp is a float against an int cap in hpMax, so it can hold fractions. SerializeTo treats any hp
/// at or below zero as dead and then also saves the ragdoll transforms.
/// </summary>
[
    System.NonSerialized]
    public float hp = 0;
[
    System.NonSerialized]
    public int hpMax = 0;
[
    System.NonSerialized]
    public float mana = 0;
[
    System.NonSerialized]
    public int manaMax = 0;
/// <summary>
/// Starts as an empty array rather than null, so SerializeTo can read spells.Length without a check
/// and writes a count of 0 for a creature with no spells.
/// </summary>
[
    System.NonSerialized]
    public LearnedSpell[] spells = new LearnedSpell[0];
[
    System.NonSerialized]
    public float nutrition = 1000.0f;
[
    System.NonSerialized]
    public int meatCount = 0;
[
    System.NonSerialized]
    public int revives = 0;
[
    System.NonSerialized]
    public RandomStream rnd;
[
    System.NonSerialized]
    public RandomStream invrnd;
/// <summary>
/// burdenAdj, burdenAdjPet, burdenInc, burdenDec, burdenSpeed, burdenTimeScale and burdenToHit all
/// have six entries, so one position is valid in each of them.
/// </summary>
static string[] burdenAdj = new string[] {
    "unencumbered",
    "burdened",
    "stressed",
    "strained",
    "overtaxed",
    "overloaded"
};
public static string[] burdenAdjPet = new string[] {
    "unencumbered",
    "burdened",
    "very burdened",
    "overloaded",
    "very overloaded",
    "totally overloaded"
};
string[] burdenInc = new string[] {
    "",
    "Your movements are slowed slightly because of your load.",
    "You rebalance your load. Movement is difficult.",
    "You stagger under your load. Movement is very hard.",
    "You can barely move a handspan with this load!",
    "You cannot move with your load."
};
string[] burdenDec = new string[] {
    "Your movements are now unencumbered.",
    "Your movements are only slowed slightly because of your load.",
    "You rebalance your load. Movement is still difficult.",
    "You stagger under your load. Movement is still very hard.",
    "You manage to barely stand. Movement is still extremely difficult.",
    ""
};
/// <summary>
/// speedSpeed and speedTimeScale both have four entries. As speedSpeed rises from 1.0 to 20.0,
/// speedTimeScale falls from 1.0 to 0.2.
/// </summary>
float[] speedSpeed = new float[] { 1.0f, 1.3333f, 1.6666f, 20.0f };
float maxEnemySpeed = 5.0f;
float[] speedTimeScale = new float[] { 1.0f, 0.875f, 0.8f, 0.2f };
/// <summary>
/// Across the six positions, burdenSpeed falls from 1.0 to 0.0 at the last one, burdenTimeScale
/// rises from 1.0 to 2.0, and burdenToHit drops from 0 to -20, with its last two entries equal.
/// </summary>
float[] burdenSpeed = new float[] { 1.0f, 0.85f, 0.5f, 0.25f, 0.125f, 0.0f };
float[] burdenTimeScale = new float[] { 1.0f, 1.08f, 1.4f, 1.6f, 1.8f, 2.0f };
int[] burdenToHit = new int[] { 0, -1, -3, -5, -20, -20 };
[
    System.NonSerialized]
    public Item[] tool = new Item[4];
[
    System.NonSerialized]
    public Shielding shielding = Shielding.None;
string stuckVerb;
string stickReleaseVerb;
Creature[]    stickers;
/// <summary>
/// SerializeTo always writes stuckTo. It writes stuckVerb, stickReleaseVerb and stickReleaseTime
/// only while stuckTo converts to true under Unity's object test, which is false for null or a
/// destroyed object.
/// </summary>
Creature stuckTo = null;
float stickReleaseTime = 0.0f;
int index = -1;
string idleAnim = "PC_Idle";
string idleTameAnim = "PC_Happy_Idle";
public string idlePeacefulAnim = "PC_Peaceful_Idle";
string sleepAnim = "KO_Fwd";
string paralysisAnim = "PC_Hit_Paralysis";
string walkAnim = "PC_Run";
string jumpAnim = "PC_Jump";
string fallAnim = "PC_Jump";
string landAnim = "PC_Landing";
string climbUpAnim = "PC_Climb_Up";
string climbDownAnim = "PC_Climb_Down";
string flyAnim = "PC_Fly";
[
    System.NonSerialized]
    public string mountAnim;
string dieAnim = "PC_Die_Back";
string zapSelfAnim = "PC_Attack_Zap_Self";
string zapCircleAnim = "PC_Attack_Zap_Circle";
string bowCircleAnim = "PC_Attack_Bow_Circle";
string currentAttackAnim;
public bool walkAnimationForLadderCrossing = false;
public float idleAnimationSpeed = 1.0f;
public float walkAnimationSpeed = 1.0f;
public float jumpAnimationSpeed = 1.14999999f;
public float landAnimationSpeed = 1.0f;
public float climbAnimationSpeed = 1.0f;
public float flyAnimationSpeed = 1.0f;
public float dieAnimationSpeed = 1.0f;
/// <summary>
/// Static bounds shared by all creatures, running from -0.1 to 1.8; maxCreatureZPassage, at 1.1,
/// sits below the overall maximum.
/// </summary>
public static float minCreatureZ = -0.1000000015f;
public static float maxCreatureZ = 1.79999995f;
public static float maxCreatureZPassage = 1.10000002f;
float attackAnimationSpeed;
public float pushPower = 2.0f;
UnityEngine.CharacterController controller;
UnityEngine.Animation _animation;
private CharacterState _characterState;
// These are settings for tweaking in the editor
public float  walkSpeed = 2.0f;
public float  climbSpeed = 2.0f;
// This is used to keep track of our current vertical speed (when falling)
float verticalSpeed;
float moveSpeed;
public float  inAirControlAcceleration = 3.0f;
// How high do we jump when pressing jump and letting go immediately
public float  jumpHeight = 0.5f;
// The gravity for the character
public float  gravity = 20.0f;
// Very short speed smoothing helps for better control in tight situations.
// It does feel too "locky" though
public float  speedSmoothing = 10.0f;
public float  rotateSpeed = 500.0f;
public bool canJump = true;
UnityEngine.Vector3 moveDirection =  Vector3.zero;
Vector3 faceDirectionTarget;
[
    System.NonSerialized]
    public float propel;
CollisionFlags collisionFlags;
private bool jumpInProgress = false;
private bool jumpReachedApex = false;
private float lastJumpButtonTime =  - 10.0f;
private float lastJumpTime =  - 1.0f;
private float lastJumpStartHeight;
private Vector3 inAirVelocity = Vector3.zero;
private float lastGroundedTime = 0.0f;
float jumpRepeatTime = 0.05000000075f;
float jumpTimeout = 0.15000000596f;
float groundedTimeout = 0.30000001192f;
/// <summary>
/// Static and keyed by animation clip, so the entries are shared across all creatures. It has no
/// initializer, so it stays null until some code assigns a dictionary.
/// </summary>
[
    System.NonSerialized]
    public static Dictionary<UnityEngine.AnimationClip, bool> soundsDoneForAnimation;
public float fixedZ = 0.25f;
public float climbZOffset = 0.0f;
[
    System.NonSerialized]
    public bool climbZone = false;
[
    System.NonSerialized]
    public Room climbZoneRoomAbove = null;
[
    System.NonSerialized]
    public Room climbZoneRoomBelow = null;
[
    System.NonSerialized]
    public float climbZoneX;
[
    System.NonSerialized]
    public bool climbZoneTop = false;
[
    System.NonSerialized]
    public bool climbZoneBottom = false;
float climbDir;
[
    System.NonSerialized]
    public SpecialWalls specialWalls;
bool atDoor;
[
    System.NonSerialized]
    public bool started = false;
public UnityEngine.Material sweepMaterial;
GameObject sweep = null;
[
    System.NonSerialized]
    static UnityEngine.Transform sweepParent = null;
/// <summary>
/// Each public controlAttack field below (controlAttack, controlAttackNumber, controlAttackItem,
/// controlAttackLauncher, controlAttackTarget) has a private partner of the same name without the
/// "control" prefix, declared next to it.
/// </summary>
[
    System.NonSerialized]
    public UnityEngine.Vector2 control = Vector2.zero;
[
    System.NonSerialized]
    public bool controlRest = true;
[
    System.NonSerialized]
    public bool controlJump;
[
    System.NonSerialized]
    public bool controlAttackReady;
[
    System.NonSerialized]
    public bool controlAttackNow;
[
    System.NonSerialized]
    public Attack controlAttack;
[
    System.NonSerialized]
    public int controlAttackNumber;
Attack attack;
int attackNumber;
[
    System.NonSerialized]
    public Item controlAttackItem;
Item attackItem;
[
    System.NonSerialized]
    public Item controlAttackLauncher;
Item attackLauncher;
[
    System.NonSerialized]
    public Creature controlAttackTarget;
Creature attackTarget;
[
    System.NonSerialized]
    public bool attacking;
[
    System.NonSerialized]
    public float attackTimeRemaining;
[
    System.NonSerialized]
    public float attackTimePoint;
UnityEngine.Vector2 stunDirection = new UnityEngine.Vector2(1,1);
Vector3 hitNormal;
public bool speciallyAnimated = false;
CreatureGUI gui;
Door nearbyDoor;
bool zapping;
[
    System.NonSerialized]
    public Hunger hungerStatus = Hunger.NotHungry;
public bool showHits;
[
    System.NonSerialized]
    public int flowFlag;
[
    System.NonSerialized]
    public GameObject standingOnObject;
partial class RagdollInfo {
/// <summary>
/// Holds the ragdoll references for one body part. SerializeTo reads gameObject to save that part's
/// transform, and reads the first entry's rigidbody to decide whether to write the "awake" flag.
/// </summary>
public GameObject gameObject;
public Rigidbody  rigidbody;
public Collider   collider;
public UnityEngine.ConfigurableJoint configurableJoint;
}

/// <summary>
/// Must be non-null whenever SerializeTo runs on a creature with hp at or below zero, because its
/// Length is read there without a null check. Null entries, and entries whose gameObject is gone,
/// are skipped.
/// </summary>
private RagdollInfo[]    ragdollInfo;
public GameObject deathReplacement;
public bool deathReplacementKeepChildren = true;
public GameObject killedEffect;
private float ragdolledTime = -100.0f;
public RagdollJointType ragdollJointType = RagdollJointType.Skeletal;
public int ragdollSwingLimit = 20;
public float ragdollSpringForce = 100.0f;
public Vector3 ragdollAxis = new Vector3(0, 1, 0);
public float ragdollDamper = 10.0f;
public float ragdollMaxDistance = 0.4f;
private bool ragdollKinematicized = false;
[
    System.NonSerialized]
    public string[] tags;
[
    System.NonSerialized]
    public Item[] equipmentSlots;
[
    System.NonSerialized]
    public Transform[] equipmentSlotTransform;
[
    System.NonSerialized]
    public SkinnedMeshRenderer[] equipmentSlotSMR;
[
    System.NonSerialized]
    public Mesh[] equipmentSlotMesh;
[
    System.NonSerialized]
    public Material[] equipmentSlotMaterial0;
[
    System.NonSerialized]
    public Material[] equipmentSlotMaterial1;
[
    System.NonSerialized]
    public Item equippedProjectiles;
public Mesh helmedHair;
[
    System.NonSerialized]
    public Mesh unhelmedHair;
[
    System.NonSerialized]
    public Transform helmedHairT;
Visibility roomVis = Visibility.Light;
AlternateMaterials[]    alternateMaterials;

private SpecialVisualization specialVisualization = SpecialVisualization.None;
Renderer[] otherRenderers;
Material[] otherRendererMaterials;
Material specialMaterial;
Material specialParticleMaterial;
bool doingTeleportVisual;
public GameObject[] activationOrder;
public bool activationOrderAddChildren = true;
public bool activationResetLocalTransform = true;
Vector3[]    initialPosition;
Quaternion[] initialRotation;
public GameObject[] optionalParts;
public Creature.CreatureCustomization[] customizations;
public Transform customScaleRoot;
/// <summary>
/// A public inspector array. SerializeTo reads its Length unconditionally and, when it is
/// non-empty, saves each element's result under the element's index.
/// </summary>
public RandomColorSpec[] randomizedColors;
[
    System.NonSerialized]
    public int randomMaterialIndex = 0;
public Renderer randomizedRenderer;
public partial struct NameAndMaterial {

public string name;
public Material material;
}

public NameAndMaterial[] randomizedMaterials;
[
    System.NonSerialized]
    public Creature faceEnemy;
public float faceEnemyRange = 7.0f;
public float faceEnemyMaxAngle = 30.0f;
public Transform faceEnemyWith;
public UnityEngine.Vector3 faceEnemyForward = new UnityEngine.Vector3(0, 0, 0);
public struct JiggleInfo {
public Transform  transform;
public Vector3 eulerAxis;
public Vector2 eulerMax;
public Vector2 freq;
public bool invert;
}

public bool jiggleParts = true;
/// <summary>
/// Defaults to an empty array rather than null, so a creature with no jiggle setup still has a
/// usable array.
/// </summary>
public JiggleInfo[] jiggleInfo = new JiggleInfo[0];
private float hitJiggle = 0.0f;
private float jiggleTime = 0.0f;
private DetectionType detectionType = DetectionType.None;
private ESP esp;
[
    System.NonSerialized]
    public GameObject carriedLight;
public Transform saddle;
public Transform riderSpine;
public Vector3 riderSpineUp = new Vector3(0, 0, -90);
[
    System.NonSerialized]
    public Creature mount = null;
[
    System.NonSerialized]
    public Creature rider = null;
public float riderHeightAdjust = 0.7f;
Interactive[]    nearbyInteractives;
[
    System.NonSerialized]
    public IntrinsicState sickness;
[
    System.NonSerialized]
    public IntrinsicState blindness;
[
    System.NonSerialized]
    public IntrinsicState hallucination;
[
    System.NonSerialized]
    public IntrinsicState confusion;
[
    System.NonSerialized]
    public IntrinsicState paralysis;
[
    System.NonSerialized]
    public IntrinsicState sleep;
[
    System.NonSerialized]
    public IntrinsicState alert;
[
    System.NonSerialized]
    public IntrinsicState petrification;
[
    System.NonSerialized]
    public IntrinsicState invisibility;
[
    System.NonSerialized]
    public IntrinsicState seeInvisible;
[
    System.NonSerialized]
    public IntrinsicState speed;
[
    System.NonSerialized]
    public IntrinsicState levitation;
[
    System.NonSerialized]
    public bool levitationStoppable = false;
[
    System.NonSerialized]
    public IntrinsicState polymorph;
[
    System.NonSerialized]
    public IntrinsicState stun;
[
    System.NonSerialized]
    public IntrinsicState fireResistance;
[
    System.NonSerialized]
    public IntrinsicState poisonResistance;
[
    System.NonSerialized]
    public IntrinsicState confusionResistance;
[
    System.NonSerialized]
    public IntrinsicState coldResistance;
[
    System.NonSerialized]
    public IntrinsicState shockResistance;
[
    System.NonSerialized]
    public IntrinsicState polymorphControl;
[
    System.NonSerialized]
    public IntrinsicState telepathy;
[
    System.NonSerialized]
    public IntrinsicState stealth;
[
    System.NonSerialized]
    public IntrinsicState jumping;
[
    System.NonSerialized]
    public IntrinsicState waterWalking;
[
    System.NonSerialized]
    public IntrinsicState fumbling;
[
    System.NonSerialized]
    public IntrinsicState reflection;
[
    System.NonSerialized]
    public IntrinsicState displacement;
[
    System.NonSerialized]
    public IntrinsicState lifeSaving;
[
    System.NonSerialized]
    public IntrinsicState magicalBreathing;
[
    System.NonSerialized]
    public IntrinsicState slowDigestion;
[
    System.NonSerialized]
    public IntrinsicState sleepiness;
[
    System.NonSerialized]
    public IntrinsicState polymorphPrevention;
[
    System.NonSerialized]
    public IntrinsicState burden;
[
    System.NonSerialized]
    public IntrinsicState foodConsumption;
[
    System.NonSerialized]
    public IntrinsicState peace;
[
    System.NonSerialized]
    public IntrinsicState protection;
[
    System.NonSerialized]
    public IntrinsicState flee;
[
    System.NonSerialized]
    public IntrinsicState sleepResistance;
[
    System.NonSerialized]
    public IntrinsicState teleportitis;
[
    System.NonSerialized]
    public IntrinsicState teleportControl;
[
    System.NonSerialized]
    public IntrinsicState tame;
[
    System.NonSerialized]
    public IntrinsicState strangulation;
[
    System.NonSerialized]
    public IntrinsicState reading;
[
    System.NonSerialized]
    public IntrinsicState infravision;
[
    System.NonSerialized]
    public IntrinsicState cancellation;
[
    System.NonSerialized]
    public IntrinsicState conflict;
[
    System.NonSerialized]
    public IntrinsicState dweomery;
[
    System.NonSerialized]
    public IntrinsicState frozen;
[
    System.NonSerialized]
    public IntrinsicState invulnerability;
/// <summary>
/// The constructor fills this with all 49 IntrinsicState fields, in an order that differs from
/// their declaration order. SerializeTo keys each entry by its position here, so the saved form
/// follows this order.
/// </summary>
[
    System.NonSerialized]
    public IntrinsicState[] intrinsic;
/// <summary>
/// Twelve entries, by position alongside attackFormWeaknessDescription and the attackFormResistance
/// array built in the constructor. Alternative verb forms appear in parentheses, as in "resist(s)"
/// or "(are|is)".
/// </summary>
static string[] attackFormResistanceDescription = new string[] {
    "(are|is) hardly affected by physical attacks",
    "resist(s) the fire",
    "resist(s) the cold",
    null,
    "ground(s) the shock",
    "neutralize(s) the poison",
    null,
    null,
    "stay(s) wide awake",
    "breathe(s) magically",
    "breathe(s) magically",
    "(do|does) not hear"
};
static string[] attackFormWeaknessDescription = new string[] {
    "brittle",
    "susceptible to fire",
    "susceptible to cold",
    "especially susceptible",
    "susceptible to shock",
    "susceptible to poison",
    "susceptible to magic",
    "susceptible to acid",
    "dreaming forever",
    "susceptible to water",
    "susceptible to suffocation",
    "susceptible to sound"
};
/// <summary>
/// Six entries, with a null at position 3.
/// </summary>
static string[] attackTypeWeaknessDescription = new string[] {
    "from weapons",
    "from body parts",
    "from magic",
    null,
    "from gazes",
    "in the air"
};
IntrinsicState[] attackFormResistance;
/// <summary>
/// Matches the first block of the stats array (STR through CHA) and the number of groups in
/// statTutes.
/// </summary>
public const int nNormalStats = 6;
/// <summary>
/// These are field initializers, so C# runs them before the constructor body; STR through
/// magicRegeneration therefore already exist when the constructor gathers them into stats.
/// </summary>
[
    System.NonSerialized]
    public Stat STR = new Stat(StatType.STR, "strength", "strong", "weak", 18);
[
    System.NonSerialized]
    public Stat DEX = new Stat(StatType.DEX, "dexterity", "agile", "clumsy", 18);
[
    System.NonSerialized]
    public Stat CON = new Stat(StatType.CON, "constitution", "tough", "fragile", 18);
[
    System.NonSerialized]
    public Stat INT = new Stat(StatType.INT, "intelligence", "smart", "stupid", 18);
[
    System.NonSerialized]
    public Stat WIS = new Stat(StatType.WIS, "wisdom", "wise", "foolish", 18);
[
    System.NonSerialized]
    public Stat CHA = new Stat(StatType.CHA, "charisma", "charismatic", "shy", 18);
[
    System.NonSerialized]
    public Stat toHit = new Stat(StatType.ToHit);
[
    System.NonSerialized]
    public Stat armour = new Stat(StatType.AC, "armour");
[
    System.NonSerialized]
    public Stat damageBonus = new Stat(StatType.DamageBonus);
[
    System.NonSerialized]
    public Stat magicRes = new Stat(StatType.MR, "magic resistance");
[
    System.NonSerialized]
    public Stat regeneration = new Stat(StatType.Regeneration, "regeneration");
[
    System.NonSerialized]
    public Stat magicRegeneration = new Stat(StatType.MagicRegeneration, "magic regeneration");
[
    System.NonSerialized]
    public Stat[] stats;
/// <summary>
/// The cap is well above the starting nutrition of 1000.
/// </summary>
public static float maxFoodStore = 3500;
/// <summary>
/// Sixty strictly increasing entries. They double from 40 up to 5120, then from 10000 up to
/// 5120000, then grow in fixed steps. The last, 2,100,000,000, stays under int.MaxValue
/// (2,147,483,647), so every value fits an int.
/// </summary>
public static int[] nextLevelXP = new int[] {
    0, 15, 40, 80, 160, 320, 640, 1280, 2560, 5120,
    10000, 20000, 40000, 80000, 160000, 320000, 640000, 1280000, 2560000, 5120000,
    10000000, 20000000, 30000000, 40000000, 50000000, 60000000, 70000000, 80000000, 90000000, 100000000,
    150000000, 200000000, 300000000, 400000000, 500000000, 600000000, 700000000, 800000000, 900000000, 1000000000,
    1100000000, 1200000000, 1300000000, 1400000000, 1500000000, 1600000000, 1700000000, 1800000000, 1900000000, 2000000000,
    2010000000, 2020000000, 2030000000, 2040000000, 2050000000, 2060000000, 2070000000, 2080000000, 2090000000, 2100000000
};
/// <summary>
/// Six groups in STR, DEX, CON, INT, WIS, CHA order, with 4, 3, 3, 3, 3 and 1 lines; the group
/// count equals nNormalStats.
/// </summary>
public static string[][] statTutes = new string[][] {
    new string[] {
        "Strength helps you carry stuff. Although I think muscles are overrated.",
        "Strength helps you hit with melee weapons.",
        "Strength helps you kick things open. If you like being noisy.",
        "Strength helps you throw heavy objects. Practice helps more."
    },
    new string[] {
        "Dexterity helps you land a hit in combat.",
        "Dexterity helps you land a hit with ranged weapons.",
        "Dexterity helps you pick locks."
    },
    new string[] {
        "Constitution helps you deal with poison and hunger. I wish I had a stomach.",
        "Constitution helps you carry heavy loads.",
        "Constitution improves your health as you gain levels."
    },
    new string[] {
        "Intelligence helps you learn spells.",
        "Intelligence helps you cast spells.",
        "Intelligence or wisdom improves your mana as you gain levels."
    },
    new string[] {
        "Wisdom helps you learn and remember spells.",
        "Wisdom helps you remember spells.",
        "Wisdom or intelligence improves your mana as you gain levels."
    },
    new string[] {
        "Charisma helps you interact well with other beings. But I discovered we are all ugly on the inside."
    }
};
public static float maxSpellKnowledgeTime = 7200.0f;
public static float spellKnowledgeIncrement = 4000.0f;
public Room currentRoom;
[
    System.NonSerialized]
    public static Creature lastNounCreature;
Item lastSkillMessageItem;
Item lastTwoHandPenaltyWeapon;
bool gaveStuckMessage;
Transform hsHead;
public Attitude attitude = Attitude.Normal;
[
    System.NonSerialized]
    public Item targetItem;
[
    System.NonSerialized]
    public Creature targetCreature;
[
    System.NonSerialized]
    public Vector3 targetLocation;
public float holdTargetUntil;
GameObject hallucinatedForm;
[
    System.NonSerialized]
    public CreatureLogger logger;
/// <summary>
/// Creates the inventory and every IntrinsicState bound to this creature, and only then builds the
/// lookup arrays. The arrays copy the field references at the moment they are built, so building
/// them earlier would capture nulls.
/// </summary>
public Creature() {
    inventory = new Inventory(this);
    sickness = new IntrinsicState(this, Intrinsic.Sickness);
    blindness = new IntrinsicState(this, Intrinsic.Blindness);
    hallucination = new IntrinsicState(this, Intrinsic.Hallucination);
    confusion = new IntrinsicState(this, Intrinsic.Confusion);
    paralysis = new IntrinsicState(this, Intrinsic.Paralysis);
    sleep = new IntrinsicState(this, Intrinsic.Sleep);
    alert = new IntrinsicState(this, Intrinsic.Alertness);
    petrification = new IntrinsicState(this, Intrinsic.Petrification);
    invisibility = new IntrinsicState(this, Intrinsic.Invisibility);
    seeInvisible = new IntrinsicState(this, Intrinsic.SeeInvisible);
    speed = new IntrinsicState(this, Intrinsic.Speed);
    levitation = new IntrinsicState(this, Intrinsic.Levitation);
    polymorph = new IntrinsicState(this, Intrinsic.Polymorph);
    stun = new IntrinsicState(this, Intrinsic.Stun);
    fireResistance = new IntrinsicState(this, Intrinsic.FireResistance);
    poisonResistance = new IntrinsicState(this, Intrinsic.PoisonResistance);
    confusionResistance = new IntrinsicState(this, Intrinsic.ConfusionResistance);
    coldResistance = new IntrinsicState(this, Intrinsic.ColdResistance);
    shockResistance = new IntrinsicState(this, Intrinsic.ShockResistance);
    polymorphControl = new IntrinsicState(this, Intrinsic.PolymorphControl);
    telepathy = new IntrinsicState(this, Intrinsic.Telepathy);
    stealth = new IntrinsicState(this, Intrinsic.Stealth);
    jumping = new IntrinsicState(this, Intrinsic.Jumping);
    waterWalking = new IntrinsicState(this, Intrinsic.WaterWalking);
    fumbling = new IntrinsicState(this, Intrinsic.Fumbling);
    reflection = new IntrinsicState(this, Intrinsic.Reflection);
    displacement = new IntrinsicState(this, Intrinsic.Displacement);
    lifeSaving = new IntrinsicState(this, Intrinsic.LifeSaving);
    magicalBreathing = new IntrinsicState(this, Intrinsic.MagicalBreathing);
    slowDigestion = new IntrinsicState(this, Intrinsic.SlowDigestion);
    sleepiness = new IntrinsicState(this, Intrinsic.Sleepiness);
    polymorphPrevention = new IntrinsicState(this, Intrinsic.PolymorphPrevention);
    burden = new IntrinsicState(this, Intrinsic.Burden);
    foodConsumption = new IntrinsicState(this, Intrinsic.FoodConsumption);
    peace = new IntrinsicState(this, Intrinsic.Peace);
    protection = new IntrinsicState(this, Intrinsic.Protection);
    flee = new IntrinsicState(this, Intrinsic.Flee);
    sleepResistance = new IntrinsicState(this, Intrinsic.SleepResistance);
    teleportitis = new IntrinsicState(this, Intrinsic.Teleportitis);
    teleportControl = new IntrinsicState(this, Intrinsic.TeleportControl);
    tame = new IntrinsicState(this, Intrinsic.Tameness);
    strangulation = new IntrinsicState(this, Intrinsic.Strangulation);
    reading = new IntrinsicState(this, Intrinsic.Reading);
    infravision = new IntrinsicState(this, Intrinsic.Infravision);
    cancellation = new IntrinsicState(this, Intrinsic.Cancellation);
    conflict = new IntrinsicState(this, Intrinsic.Conflict);
    dweomery = new IntrinsicState(this, Intrinsic.Dweomery);
    frozen = new IntrinsicState(this, Intrinsic.Frozen);
    invulnerability = new IntrinsicState(this, Intrinsic.Invulnerability);
    // Lists every IntrinsicState field created above, 49 in all, and alert sits at position 29.
    // The position of each entry becomes its key in SerializeTo, so moving an entry changes the
    // saved layout.
    intrinsic = new IntrinsicState[] {
        sickness, blindness, hallucination, confusion, paralysis, sleep,
        petrification, invisibility, seeInvisible, speed, levitation, fireResistance,
        polymorph, polymorphControl, stun, telepathy, poisonResistance, confusionResistance,
        stealth, jumping, waterWalking, fumbling, reflection, displacement,
        lifeSaving, magicalBreathing, slowDigestion, sleepiness, polymorphPrevention, alert,
        burden, foodConsumption, coldResistance, shockResistance, peace, protection,
        flee, sleepResistance, teleportitis, teleportControl, tame, strangulation,
        reading, infravision, cancellation, conflict, dweomery, frozen,
        invulnerability
    };
    // Runs position by position alongside attackFormResistanceDescription and
    // attackFormWeaknessDescription. It is null where no intrinsic is tied to that form, and
    // magicalBreathing appears twice, at 9 and 10, matching the two "breathe(s) magically"
    // descriptions.
    attackFormResistance = new IntrinsicState[] {
        null, fireResistance, coldResistance, null, shockResistance, poisonResistance,
        null, null, sleepResistance, magicalBreathing, magicalBreathing, null
    };
    // Fifteen slots with nulls at 6, 7 and 8. toHit therefore sits at 9 and magicRegeneration at
    // 14. SerializeTo skips the nulls, so its keys run 0 to 5 and then 9 to 14.
    stats = new Stat[] {
        STR, DEX, CON, INT, WIS, CHA,
        null, null, null,
        toHit, armour, damageBonus, magicRes, regeneration, magicRegeneration
    };
}
/// <summary>
/// Neutral returns false from IsLawful, IsChaotic, IsGood and IsEvil. Each of the four two-part
/// alignments answers true to exactly two of them; LawfulEvil, for example, is lawful and evil.
/// </summary>
public virtual bool IsLawful() => alignment == Alignment.LawfulGood || alignment == Alignment.LawfulEvil;
public virtual bool IsChaotic() => alignment == Alignment.ChaoticGood || alignment == Alignment.ChaoticEvil;
public virtual bool IsGood() => alignment == Alignment.LawfulGood || alignment == Alignment.ChaoticGood;
public virtual bool IsEvil() => alignment == Alignment.LawfulEvil || alignment == Alignment.ChaoticEvil;
public virtual bool IsNeutral() => alignment == Alignment.Neutral;
/// <summary>
/// Adds the creature's state as named children of t and returns the same tree, with LabelA() as its
/// comment. It needs the constructor's arrays, plus non-null randomizedColors, and also non-null
/// ragdollInfo when hp is at or below zero.
/// </summary>
public virtual TextTree SerializeTo(TextTree t) {
    t.SetComment(LabelA());
    t.Add("transform", transform);
    inventory.SerializeTo(t.Add("inventory"));
    t.Add("attackCycle", attackCycle);
    t.Add("faceDirection", faceDirection);
    t.Add("nextPolymorphTime", nextPolymorphTime, float.PositiveInfinity);
    t.Add("nextTeleportTime", nextTeleportTime, float.PositiveInfinity);
    t.Add("nextLycanthropicTime", nextLycanthropicTime, float.PositiveInfinity);
    t.Add("specialWallTriggerState", specialWallTriggerState, -1);
    t.Add("monsterType", monsterType);
    t.Add("characterName", characterName);
    // The enums are written as ints, so the saved values follow the enum numbering. Alignment
    // passes Neutral's int as the extra argument, and sex passes 0.
    t.Add("sex", (int) sex, 0);
    t.Add("alignment", (int) alignment, (int) Alignment.Neutral);
    // A null belief writes no "belief" key at all. A belief that is not in Belief.beliefs writes
    // -1, the same value passed as the extra argument.
    if (belief != null)
    t.Add("belief", System.Array.IndexOf(Belief.beliefs, belief), -1);
    t.AddCommaList("tags", tags);
    t.Add("levitationStoppable", levitationStoppable);
    t.Add("lycanthropeType", lycanthropeType);
    t.Add("time", time);
    t.Add("xp", xp);
    t.Add("xpBest", xpBest);
    t.Add("xpLevel", xpLevel);
    t.Add("xpLevelBest", xpLevelBest);
    {
        // Each intrinsic becomes a child named by its position in the intrinsic array, for example
        // "0" for sickness and "29" for alert.
        TextTree u = t.Add("intrinsics");
        for (int i = 0; i < intrinsic.Length; i++) {
              TextTree c = u.Add(i.ToString());
              intrinsic[i].SerializeTo(c);
        }
    }
    {
        // Null gaps are skipped, so no "6", "7" or "8" children appear under "stats".
        TextTree u = t.Add("stats");
        for (int i = 0; i < stats.Length; i++)
        if (stats[i] != null) {
              TextTree c = u.Add(i.ToString());
              stats[i].SerializeTo(c);
        }
    }
    t.Add("hp", hp);
    t.Add("hpMax", hpMax);
    t.Add("mana", mana);
    t.Add("manaMax", manaMax);
    {
        // The count is written before the entries. Zero spells still produce a "spells" node
        // holding only "count".
        TextTree u = t.Add("spells");
        u.Add("count", spells.Length);
        for (int i = 0; i < spells.Length; i++) {
              TextTree c = u.Add(i.ToString());
              spells[i].SerializeTo(c);
        }
    }
    t.Add("nutrition", nutrition);
    t.Add("meatCount", meatCount);
    t.Add("revives", revives);
    t.Add("rnd", rnd);
    t.Add("invrnd", invrnd);
    t.Add("stuckTo", stuckTo);
    t.Add("mount", mount);
    t.Add("targetItem", targetItem);
    t.Add("targetCreature", targetCreature);
    t.Add("targetLocation", targetLocation);
    t.Add("holdTargetUntil", holdTargetUntil);
    // The unconditional "stuckTo" line above already records the partner. The verbs and release
    // time are added only while that partner converts to true.
    if (stuckTo) {
        t.Add("stuckVerb", stuckVerb);
        t.Add("stickReleaseVerb", stickReleaseVerb);
        t.Add("stickReleaseTime", stickReleaseTime);
    }
    // A creature at or below zero hp saves its ragdoll pose, so the tree holds one transform per
    // body part.
    if (hp <= 0) {
        TextTree rb = t.Add("rigidbodies");
        // "awake" is written only when there is at least one entry, the first has a rigidbody, and
        // that rigidbody is not kinematic. Otherwise the key is absent.
        if (ragdollInfo.Length > 0 && ragdollInfo[0].rigidbody && !ragdollInfo[0].rigidbody.isKinematic)
        rb.Add("awake", true);
        foreach (RagdollInfo rbEntry in ragdollInfo) if (rbEntry != null && rbEntry.gameObject) {
              Transform tf = rbEntry.gameObject.transform;
              // Each key is the part's transform path relative to this creature, with spaces
              // turned into underscores. For example, a part at a path of "Hip Bone" under this
              // object would be keyed "Hip_Bone".
              rb.Add(Util.TransformPath(transform, tf).Replace(" ", "_"), tf);
        }
    }
    // Skipped when the array is empty. Otherwise each colour's result is written under its index.
    if (randomizedColors.Length > 0) {
        TextTree u = t.Add("randomizedColors");
        for (int i = 0; i < randomizedColors.Length; i++)
        u.Add(i.ToString(), randomizedColors[i].result);
    }
    t.Add("randomMaterialIndex", randomMaterialIndex);
    t.Add("detectionType", (int) detectionType, (int) DetectionType.None);
    return t;
}
}
