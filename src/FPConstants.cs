using UnityEngine;

/// <summary>
/// Delegate FPObjectState
/// </summary>
public delegate void FPObjectState ();

/// <summary>
/// Enum FPCharacterID
/// </summary>
public enum FPCharacterID
{
	/// <summary>
	/// Values are LILAC 0, CAROL 1, BIKECAROL 2, MILLA 3, NEERA 4. Unity stores enums as ints, so
	/// inserting a member changes saved values.
	/// </summary>
	LILAC,
	CAROL,
	BIKECAROL,
	MILLA,
	NEERA
}

public enum BossCharacterID
{
	/// <summary>
	/// The first five names match FPCharacterID in order, so playable ids share int values across
	/// both enums.
	/// </summary>
	LILAC,
	CAROL,
	BIKECAROL,
	MILLA,
	NEERA,
	ASKAL,
	CORAZON,
	GONG,
	KALAW,
	MERGA,
	SERPENTINE,
	SPADE
}


public enum FPDialogCharacterID
{
	/// <summary>
	/// ALL takes 0, so LILAC is 1 here but 0 in FPCharacterID. This enum also has no BIKECAROL, so
	/// casting between the two is off by one.
	/// </summary>
	ALL,
	LILAC,
	CAROL,
	MILLA,
	NEERA
}

/// <summary>
/// Enum FPConsoleMode
/// </summary>
public enum FPConsoleMode
{
	PC,
	MICROSOFT,
	NINTENDO,
	SONY
}

/// <summary>
/// Enum FPGameMode
/// </summary>
public enum FPGameMode
{
	DEMO,
	ADVENTURE,
	CLASSIC,
	CINEMATIC
}

/// <summary>
/// Enum FPMapLocationType
/// </summary>
public enum FPMapLocationType
{
	NONE,
	EXIT,
	HUB,
	STAGE,
	BATTLE,
	EXIT_PROMPT
}

/// <summary>
/// Enum FPPowerup
/// </summary>
public enum FPPowerup
{
	/// <summary>
	/// NONE is 0, so zero-filled powerup arrays read as empty.
	/// </summary>
	NONE,
	RANDOM,
	EXTRA_STOCK,
	CHEAPER_STOCKS,
	REGENERATION,
	STRONG_REVIVALS,
	ELEMENT_BURST,
	MAX_LIFE_UP,
	MINUS_STOCK,
	PRICY_STOCKS,
	MAX_LIFE_DOWN,
	MORE_PETALS,
	POWERUP_START,
	WOOD_CHARM,
	EARTH_CHARM,
	WATER_CHARM,
	FIRE_CHARM,
	METAL_CHARM,
	MIRROR_LENS,
	PAYBACK_RING,
	STOCK_DRAIN,
	EXPENSIVE_STOCKS,
	DOUBLE_DAMAGE,
	NO_REVIVALS,
	NO_GUARDING,
	NO_PETALS,
	TIME_LIMIT,
	ONE_HIT_KO,
	ENEMY_ARMOR,
	ITEMS_TO_BOMBS,
	GEM_BOOSTER,
	STORY_MODE,
	STRONG_SHIELDS,
	BOTTLE_BOOSTER,
	ATTACK_UP,
	SPEED_UP,
	JUMP_UP,
	LONG_SPECIALS,
	SHADOW_GUARD,
	RAINBOW_CHARM,
	BIPOLAR_LIFE,
	SPEED_ARMOR,
	MUSIC
}

/// <summary>
/// Enum FPShopType
/// </summary>
public enum FPShopType
{
	SHOP_CLASSIC,
	SHOP_NPC,
	MUSIC,
	EXCHANGE
}

/// <summary>
/// Enum FPItemChestTypes
/// </summary>
public enum FPItemChestTypes
{
	CHEST_COMMON,
	CHEST_FANCY,
	CHEST_OLD
}

/// <summary>
/// Enum FPItemBoxTypes
/// </summary>
public enum FPItemBoxTypes
{
	BOX_PETALS,
	BOX_CRYSTALS,
	BOX_CRYSTALRING,
	BOX_CRATE,
	BOX_CRATE_PETALS,
	BOX_WOODSHIELD,
	BOX_EARTHSHIELD,
	BOX_WATERSHIELD,
	BOX_FIRESHIELD,
	BOX_METALSHIELD,
	BOX_INVINCIBILITY,
	BOX_1UP,
	BOX_BOMB,
	BOX_REDCRYSTALS,
	BOX_REDCRYSTALRING,
	BOX_GOLDGEM
}

/// <summary>
/// Enum FPItemFloatingBoxTypes
/// </summary>
public enum FPItemFloatingBoxTypes
{
	BOX_PETALS,
	BOX_CRYSTALS,
	BOX_CRYSTALRING,
	BOX_CRATE,
	BOX_WOODSHIELD,
	BOX_EARTHSHIELD,
	BOX_WATERSHIELD,
	BOX_FIRESHIELD,
	BOX_METALSHIELD,
	BOX_1UP
}

/// <summary>
/// Enum FPItemChestContent
/// </summary>
public enum FPItemChestContent
{
	CRYSTALS,
	PETALS,
	GOLD_GEM,
	POWERUP,
	MUSIC,
	CORES,
	RANDOM,
	TRAIL_MIX
}

/// <summary>
/// Enum MetronomeTypes
/// </summary>
public enum MetronomeTypes
{
	FREE,
	LEFT,
	RIGHT
}

/// <summary>
/// Enum NPCType
/// </summary>
public enum NPCType
{
	AVERAGE,
	SHORT,
	TALL,
	BACKGROUND,
	TUTORIAL
}

public enum DialogCharacter
{
	NONE,
	AAA,
	ANNOUNCER,
	ASKAL,
	CAROL,
	CORDELIA,
	CORY,
	DAIL,
	GONG,
	KALAW,
	LILAC,
	MAGISTER,
	MERGA,
	MILLA,
	NEERA,
	NPC_NEWS,
	NPC_PARK,
	PANGU,
	SERPENTINE,
	SPADE,
	SYNTAX,
	ZAO
}

/// <summary>
/// Enum DialogBoxType
/// </summary>
public enum DialogBoxType
{
	NO_PORTRAIT,
	PORTRAIT,
	TEXT_ONLY
}

/// <summary>
/// Enum WhichInput
/// </summary>
public enum WhichInput
{
	NONE,
	UP,
	DOWN,
	LEFT,
	RIGHT,
	JUMP,
	ATTACK,
	SPECIAL,
	GUARD,
	PAUSE
}

/// <summary>
/// Enum WireTreeTypes
/// </summary>
public enum WireTreeTypes
{
	BALL,
	BAR_SWING
}

public enum AndOr
{
	AND,
	OR,
	THEN
}

/// <summary>
/// Enum FPParticleEmitterType
/// </summary>
public enum FPParticleEmitterType
{
	DEBRIS,
	DEBRIS_SOLID,
	EMBER,
	EXPLOSION,
	GLASS,
	GUARDFLASH,
	HEART,
	SHADETRAIL,
	SMOKEBLAST,
	SPARK,
	SPARKLE,
	WHITEBURST,
	/// <summary>
	/// NONE is 12, not 0, so default(FPParticleEmitterType) is DEBRIS.
	/// </summary>
	NONE,
	BOOSTFLAME,
	FALLINGLEAF,
	SPARKLESMALL,
	SPLASH,
	BUBBLE,
	TARGET_RETICLE,
	TITAN_HOMING_MISSILE,
	DUST,
	BIGEXPLOSION,
	CHARGE,
	CHARGEPARTICLE
}

/// <summary>
/// Enum StingerBombType
/// </summary>
public enum StingerBombType
{
	SHOCKWAVE,
	BOSSICICLE
}

/// <summary>
/// TutorialManager hides its UI only on STATE_PAUSED; STATE_INIT and STATE_RUNNING both show it.
/// </summary>
public enum FPStageState
{
	STATE_INIT,
	STATE_RUNNING,
	STATE_PAUSED
}

/// <summary>
/// Enum FPTransitionTypes
/// </summary>
public enum FPTransitionTypes
{
	FADE_IN,
	FADE_OUT,
	WIPE,
	WIPE_2,
	TITLECARD,
	TITLECARD_2,
	LOCAL_WIPE,
	LOCAL_WIPE_2,
	LOCAL_FADE
}

/// <summary>
/// Enum FPActivationMode
/// </summary>
public enum FPActivationMode
{
	NEVER_ACTIVE,
	ALWAYS_ACTIVE,
	XY_RANGE,
	X_RANGE,
	Y_RANGE,
	XY_INVERT,
	SKIP
}

/// <summary>
/// Enum FPCheckpointTypes
/// </summary>
public enum FPCheckpointType
{
	RIGHT,
	LEFT,
	ANY,
	HUB
}

/// <summary>
/// Enum FPDirection
/// </summary>
public enum FPDirection
{
	/// <summary>
	/// FACING_LEFT is 0, so an unset direction faces left.
	/// </summary>
	FACING_LEFT,
	FACING_RIGHT
}

/// <summary>
/// Enum FPExplodeType
/// </summary>
public enum FPExplodeType
{
	/// <summary>
	/// Unlike FPParticleEmitterType, NONE here is 0 and is the default.
	/// </summary>
	NONE,
	EXPLOSION,
	SMOKEBLAST,
	WHITEBURST,
	WOODBURST,
	EARTHBURST,
	WATERBURST,
	FIREBURST,
	METALBURST,
	EGGBOMB,
	ICEWALL,
	BIGEXPLOSION,
	WARHEADEXPLOSION,
	SPLASHBOMB
}

/// <summary>
/// Enum FPPlatformTypes
/// </summary>
public enum FPPlatformTypes
{
	LINEAR,
	CIRCULAR,
	PENDULUM,
	LINEAR_HARD,
	BOUNCE
}

/// <summary>
/// Enum FPMusicTrack
/// </summary>
public enum FPMusicTrack
{
	/// <summary>
	/// Values run in declaration order, so any insertion before the end changes every later stored
	/// track id.
	/// </summary>
	NONE,
	TITLE,
	MENU,
	STAGE_VALLEY,
	STAGE_PARK,
	STAGE_MUSEUM,
	STAGE_SIGWADA,
	STAGE_HIGHWAY,
	STAGE_ZAOLAND,
	STAGE_FALLS,
	STAGE_GRAVEYARD,
	STAGE_ARMORY,
	STAGE_OPERA1,
	STAGE_OPERA2A,
	STAGE_OPERA2B,
	STAGE_COURTYARD,
	STAGE_GATE,
	STAGE_JUNGLE,
	STAGE_LAKE,
	STAGE_BRIDGE,
	STAGE_TOWER,
	STAGE_FORGE,
	STAGE_STARSCAPE,
	STAGE_BUBBLE,
	STAGE_FINALE1,
	STAGE_FINALE2,
	STAGE_FINALE3,
	STAGE_FINALE4,
	STAGE_LASTBOSS,
	BOSS_MAJOR,
	BOSS_MINOR,
	BOSS_AAA,
	BOSS_HIGHWAY,
	BOSS_ZAOLAND,
	BOSS_ARENA,
	BOSS_KALAW,
	BOSS_ALIEN1,
	BOSS_ALIEN2,
	BOSS_OPERA1,
	BOSS_OPERA2,
	BOSS_OPERA3,
	BOSS_STARSCAPE,
	BOSS_CORAZON,
	BOSS_MERGA,
	BOSS_LAST,
	CLEAR,
	CLEAR_LILAC,
	CLEAR_CAROL,
	CLEAR_MILLA,
	CLEAR_NEERA,
	BONUS,
	SPEEDGATE,
	SHOP,
	MAP_VALLEY,
	MAP_SHANGMU,
	MAP_SHUIGANG,
	MAP_OPERA,
	MAP_PARUSA,
	MAP_FLOATING,
	MAP_VOLCANO,
	MAP_BAKU,
	HUB_TEMPLE,	// Syntax
	HUB_SHANGTU,	// Cordelia
	ARENA_COMMERCIAL,
	ARENA_LOBBY,
	ARENA_COURSE,
	SCENE_KALAW,
	HUB_SHUIGANG,	// Gong
	HUB_PARUSA,	// Dail 
	HUB_PARADISE, 	// AAA
	SCENE_GENERIC,
	SCENE_MARCH,
	SCENE_BIGMOOD1,
	SCENE_BIGMOOD2,
	THEME_LILAC,
	THEME_CAROL,
	THEME_MILLA,
	THEME_NEERA,
	THEME_CORY,
	THEME_MERGA,
	SCENE_AUDIOLOG1,
	SCENE_AUDIOLOG2,
	SCENE_AUDIOLOG3,
	TUTORIAL_BASIC,
	BOSS_MERGA_PINCH,
	SCENE_HEROIC,
	SCENE_PREPARATION,
	SCENE_BAKUNAWA,
	HUB_GALLERY,
	THEME_SERPENTINE
}

/// <summary>
/// Enum PlayerStates
/// </summary>
public enum PlayerStates
{
	CAROL_HASBIKE,
	CAROL_BIKERECALL,
	CAROL_NOBIKE,
	MILLA_REFLECT,
	NEERA_FREEZE,
	NEERA_FOCUS
}

/// <summary>
/// Enum FPWeather
/// </summary>
public enum FPWeather
{
	CLEAR,
	HOT,
	UNDERWATER,
	SPACE
}

/// <summary>
/// Enum FPDistortionType
/// </summary>
public enum FPDistortionType
{
	PLANE,
	SPHERE,
	CYLINDER,
	CYLINDER_SIDE,
	PLANE_FIXED
}

/// <summary>
/// Enum FPRocketType
/// </summary>
public enum FPRocketType
{
	NORMAL,
	DROP,
	SMOOTH
}

/// <summary>
/// Enum WhichAnimation
/// </summary>

public enum WhichAnimation
{
	// Generic Animations
	ANY_RUN,
	/// <summary>
	/// ANY_RUN is 0 and ANY_PAUSE is 4. Groups start at 6, 15, 24 and 32, leaving 5, 13–14, 22–23
	/// and 30–31 unused, so a group can grow into its gap without shifting later values.
	/// NEERA_FOCUS ends at 41.
	/// </summary>
	ANY_JUMP,
	ANY_ATTACK,
	ANY_GUARD,
	ANY_PAUSE,
	
	// Lilac Anims
	LILAC_CYCLONE = 6,
	LILAC_BOOST,
	LILAC_BOOSTUP,
	LILAC_UPPERCUT,
	LILAC_DIVEKICK,
	LILAC_BREAKER,
	LILAC_BLINK,
	
	// Carol Anims
	CAROL_ROLL = 15,
	CAROL_POUNCE,
	CAROL_WALLJUMP,
	CAROL_JUMPDISC,
	CAROL_JUMPDISCWARP,
	CAROL_BIKESUMMON,
	CAROL_WILDCLAW,
	
	// Milla Anims
	MILLA_FLOAT = 24,
	MILLA_SHIELD,
	MILLA_SHIELDREFLECT,
	MILLA_BURST,
	MILLA_BLASTER,
	MILLA_BURSTJUMP,
	
	// Neera Anims
	NEERA_DOUBLEJUMP = 32,
	NEERA_SNIPER,
	NEERA_SPEAR,
	NEERA_BATON,
	NEERA_HAMMER,
	NEERA_LASSO,
	NEERA_RAY,
	NEERA_SPIKE,
	NEERA_SPIKEJUMP,
	NEERA_FOCUS
}

/// <summary>
/// Enum StageLayerIDs
/// </summary>
public enum StageLayerIDs
{
	/// <summary>
	/// Each value is a bit mask. FG_PLANE is 3840, bits 8 to 11, the union of all PlaneLayerIDs. BG
	/// layers use one bit each, from 4096 (bit 12) to 134217728 (bit 27).
	/// </summary>
	FG_PLANE = 			256 + 512 + 1024 + 2048,	// Moving Foreground Plane.
	BG_LAYER_0 = 		4096,	// Static Background Layers
	BG_LAYER_1 = 		8192,
	BG_LAYER_2 = 		16384,
	BG_LAYER_3 = 		32768,
	BG_LAYER_4 = 		65536,
	BG_LAYER_5 = 		131072,
	BG_LAYER_6 = 		262144,
	BG_LAYER_7 = 		524288,
	BG_LAYER_8 = 		1048576,
	BG_LAYER_9 = 		2097152,
	BG_LAYER_10 = 		4194304,
	BG_LAYER_11 = 		8388608,
	BG_LAYER_12 = 		16777216,
	BG_LAYER_13 = 		33554432,
	BG_LAYER_14 = 		67108864,
	BG_LAYER_15 = 		134217728,
	/// <summary>
	/// Bits 28 and 29 together give 805306368. Bit 31 is left unused, so every value stays positive
	/// as an int.
	/// </summary>
	LIGHTING = 			268435456 + 536870912,	// Light sources render above their planes.
	LAYER_3D = 			1,	// part of scene 3D
	UI = 				32	// bit 5, Unity's built-in UI layer
}

public enum PlaneLayerIDs
{
	/// <summary>
	/// One bit each, bits 8 to 11. OR-ing all four gives 3840, which equals StageLayerIDs.FG_PLANE.
	/// </summary>
	FG_PLANE_A = 256,
	FG_PLANE_B = 512,
	FG_PLANE_C = 1024,
	FG_PLANE_D = 2048
}
