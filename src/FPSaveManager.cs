/*
 * Holds the game's shared state in static fields and saves it to disk. Each save slot's progress
 * goes to a numbered JSON file under Application.persistentDataPath, badges go to global.json, and
 * options go to a settings file through IniFile. Awake loads the settings and badges, allocates
 * any arrays that are still null, and keeps the first manager alive across scene loads; later
 * copies destroy themselves. Stage code saves player and clock values through the Local_* methods
 * and gets them back through StageStart. BadgeCheck reads records, flags and the active item set,
 * and BadgeMessage records a badge, shows a popup and syncs achievements online.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Rewired;

public class FPSaveManager : MonoBehaviour
{
	/// <summary>
	/// Set by the first Awake that runs. Any later FPSaveManager sees it already set, so it
	/// destroys its own game object and only the first manager survives scene loads.
	/// </summary>
	public static FPSaveManager currentSave;

	/* Options */
	public static FPPlayer targetPlayer = null;
	/// <summary>
	/// LoadPrefs in Awake overwrites these defaults. It uses the same values (0.5, 0.5, 1.0) as
	/// fallbacks when the settings file lacks a key, so a fresh install gets the values shown here.
	/// </summary>
	public static float volumeSfx = 0.5f;
	public static float volumeMusic = 0.5f;
	public static float volumeVoices = 1.0f;
	/// <summary>
	/// Passed to SetResolution. 1 to 3 open a window of that many multiples of 640x360 (2 gives
	/// 1280x720), 4 switches to fullscreen at the current size, and any other value leaves the
	/// resolution unchanged.
	/// </summary>
	public static byte screenSize = 2;
	public static byte screenFiltering = 0;
	public static byte autoZoom = 1;
	/// <summary>
	/// Choice index for SetTargetFPS. 1 to 7 pick a fixed rate from its table, and 0 or anything
	/// else uses the monitor's refresh rate.
	/// </summary>
	public static int targetFPS = 0;
	public static byte textAnimation = 1;
	public static byte vSync = 1;
	public static byte buttonType = 0;
	public static byte timerType = 0;
	public static byte showGuide = 1;
	/// <summary>
	/// NewGame sets this. SaveToFile and LoadFromFile take their slot as an argument instead, and
	/// SaveToFile never writes slot 0.
	/// </summary>
	public static byte fileSlot = 1;

	/* Global Variables */
	public static bool demoMode = true;
	public static FPConsoleMode consoleMode = FPConsoleMode.PC;
	[Header("Global Variables")] public static int currentLanguage;
	public static bool playTimeRunning = false;
	public static bool enableDebugOptions = false;
	public static byte inputSystem = 1;
	/// <summary>
	/// Popups still on screen. BadgeMessage adds each one it spawns, and OnBadgeTimerExpired
	/// removes it when that message raises its timer event.
	/// </summary>
	public static List<BadgeMessage> currentBadgeMessages;
	public static int currentArenaChallenge;
	public static int tutorialTarget;

	/* File Variables */ [Header("File Variables")]
	public static float versionID;
	public const float CURRENT_VERSION = 1.0f;
	public static FPGameMode gameMode;
	public static int totalCrystals;
	public static int totalGoldGems;
	public static int totalCores;
	public static int totalTiks;
	public static int totalShades;
	public static int totalFlowers;
	/// <summary>
	/// Updated by BadgeMessage only the first time a badge is earned, and reset to 0 by every
	/// LoadFromFile.
	/// </summary>
	public static int lastBadgeObtained;

	/* Challenge Mode Assists */
	public static byte assistGuard;
	/// <summary>
	/// The four assist bytes are saved per file with the rest of the progress and reset to 0 by
	/// NewGame.
	/// </summary>
	public static byte assistKnockback;
	public static byte assistRevive;
	public static byte assistContinue;

	/* Boss Rush Mode Variables */
	public static int bossIntroLine;
	public static int bossRushId = 0;

	/* Array Sizes */
	public const int MAX_TIME_CAPSULES = 13;
	/// <summary>
	/// These sizes are the lengths given to new arrays, and also the lengths loaded arrays are
	/// padded up to. An array loaded from a file that is already longer keeps its extra entries.
	/// </summary>
	public const int MAX_MUSIC_TRACKS = 90;
	public const int MAX_MAP_TILES = 99;
	public const int MAX_STAGES = 40;
	public const int MAX_CHALLENGES = 99;
	public const int MAX_BADGES = 99;
	public const int MAX_ITEMS = 50;
	public const int MAX_SLOT_UPGRADES = 2;		//	Maximum expansion attainable for the player's save file.
	public const int MAX_POTION_UPGRADES = 2;	//	Maximum expansion attainable for the player's save file.
	public const int MAX_STORY_FLAGS = 51;
	/// <summary>
	/// NewGame and LoadFromFile size npcFlag and npcDialogHistory by this value, while the fallback
	/// in Awake sizes them from npcNames.Length.
	/// </summary>
	public const int MAX_NPCS = 118;
	/// <summary>
	/// One byte per capsule, with non-zero meaning found. TotalLogs and the capsule badges count
	/// entries above 0.
	/// </summary>
	public static byte[] timeCapsules = new byte[MAX_TIME_CAPSULES];
	public static bool[] musicTracks = new bool[MAX_MUSIC_TRACKS];
	public static bool[] mapTileReveal = new bool[MAX_MAP_TILES];
	public static double playTime;
	/// <summary>
	/// Best time per stage id, in the same unit as the stage clock and GetStageParTime
	/// (minutes*6000 + seconds*100 + milliSeconds). A value of 0 means no record, and
	/// TotalStarCards and the badge checks read that as not cleared.
	/// </summary>
	public static int[] timeRecord = new int[MAX_STAGES];
	/// <summary>
	/// Rank per stage id. BADGE_PERFECTION counts a stage as done when its rank is 4 or higher.
	/// </summary>
	public static byte[] timeRank = new byte[MAX_STAGES];
	/// <summary>
	/// Badge checks read fixed ranges of this array: 21 to 23 for the dojo, 31 to 36 for sparring,
	/// 37 to 79 for the boss arena and 81 to 83 for the baseball maps. TotalStarCards also counts
	/// entry 4.
	/// </summary>
	public static int[] challengeRecord = new int[MAX_CHALLENGES];
	public static byte[] challengeRank = new byte[MAX_CHALLENGES];
	/// <summary>
	/// Each entry starts with length 1 and a one-byte status array (set in Awake and NewGame).
	/// LoadFromFile takes the stored array as is, without padding it.
	/// </summary>
	public static FPStageCollectables[] stageCollectables;
	/// <summary>
	/// Shared by all save slots. Awake allocates it before LoadGlobalData, and only SaveGlobalData
	/// writes it to disk.
	/// </summary>
	public static byte[] badges;

	/* Items and Potions */
	public static byte[] inventory = new byte[MAX_ITEMS];
	/// <summary>
	/// Every reader clamps these levels to 0..2 (GetItemSlots, GetPotionSlots, DrawPotion), so any
	/// larger stored value acts as 2.
	/// </summary>
	public static byte itemSlotExpansionLevel;
	public static byte potionSlotExpansionLevel;
	public const int MAX_ARENA_UNLOCK = 30;
	public const int MAX_GALLERY_UNLOCK = 150;
	public const int MAX_ITEM_SETS = 4;
	public static bool[] arenaUnlock = new bool[MAX_ARENA_UNLOCK];
	public static bool[] galleryUnlock = new bool[MAX_GALLERY_UNLOCK];

	/* The Adventure */
	public static int lastMap;
	public static int lastMapLocation;
	public static string lastEventScene;		//	Relaunch event on these types of scenes.
	/// <summary>
	/// Indexed by the values GetStoryFlag returns and by TrimStoryFlags. BadgeCheck also reads the
	/// entries at index 46 and 47 through badge constants.
	/// </summary>
	public static byte[] storyFlag = new byte[MAX_STORY_FLAGS];

	/* NPCs */
	public static byte[] npcFlag = new byte[MAX_NPCS];
	[Header("NPCs")] public static FPDialogHistory[] npcDialogHistory;
	/// <summary>
	/// Each entry is split by position. Characters 0-1 are parsed as the species number, characters
	/// 3-4 as the home number, and everything from character 6 on is the name. GetNPCSpecies and
	/// GetNPCHome call int.Parse on those slices, so every entry must keep this layout.
	/// </summary>
	private static string[] npcNames = new string[] { "00 00 " };

	/* Local Variables */
	public static bool[] collectedPowerups = new bool[MAX_ITEMS];
	public static bool[] activatedDialogZones = new bool[10];
	public static bool[] stageDoorFlags = new bool[10];

	/* Player Variables */ [Header("Player Variables")]
	public static FPCharacterID character;
	/// <summary>
	/// -1 means no health is stored. StageStart copies health onto the player only when it is 0 or
	/// above, and Local_Restart, Local_KO and Local_SceneChange overwrite it.
	/// </summary>
	public static float health = -1f;
	public static float energy;
	public static int stageCrystals;
	public static int stageTotalCrystals;
	public static int stageCores;
	public static byte lives;
	public static byte shieldID;
	public static int shieldHealth;
	public static bool hasSpecialItem;
	/// <summary>
	/// Stage clock snapshot, copied to and from FPStage.currentStage. BadgeCheck combines the three
	/// parts as minutes*6000 + seconds*100 + milliSeconds.
	/// </summary>
	public static byte milliSeconds;
	public static byte seconds;
	public static byte minutes;
	/// <summary>
	/// StageStart sets this and guardlessRun to true and KOs to 0 whenever a stage starts without
	/// an active checkpoint.
	/// </summary>
	public static bool perfectRun;
	public static bool guardlessRun;
	public static byte KOs;

	/* Item and Potion Loadout */
	public static readonly int DEFAULT_ITEM_SLOTS = 2;
	/// <summary>
	/// Potion capacity is 5 slots at level 0, 5 + 2 = 7 at level 1 and 5 + 5 = 10 at level 2;
	/// GetPotionSlots applies this.
	/// </summary>
	public static readonly int DEFAULT_POTION_SLOTS = 5;
	public static readonly int EXPANSION_LIMIT_ITEM_SLOTS = 2;
	public static readonly int EXPANSION_LIMIT_POTION_SLOTS = 2;
	public static readonly int EXTRA_POTION_SLOTS_LEVEL1 = 2;
	public static readonly int EXTRA_POTION_SLOTS_LEVEL2 = 5;
	/// <summary>
	/// Up to MAX_ITEM_SETS loadouts. Each has four powerup entries and nine potion counts indexed
	/// by potion id. activeItemSet picks the loadout that PowerupEquipped, the bonus methods and
	/// several badge checks read, so these arrays must be allocated before any of them run.
	/// </summary>
	public static FPItemSet[] itemSets;
	public static int activeItemSet;
	public string nextScene;

	/* Potion References */ [Header("Potion References")]
	public const byte POTION_EXTRA_STOCK = 0;
	/// <summary>
	/// Potion ids index activePotions. GetPotionID and GetPotionInventoryID convert between these
	/// ids and FPPowerup values.
	/// </summary>
	public const byte POTION_STRONG_REVIVALS = 1;
	public const byte POTION_CHEAPER_STOCKS = 2;
	public const byte POTION_REGENERATION = 3;
	public const byte POTION_ATTACK_UP = 4;
	public const byte POTION_STRONG_SHIELDS = 5;
	public const byte POTION_SPEED_UP = 6;
	public const byte POTION_JUMP_UP = 7;

	/* Game Over Variables */ [Header("Game Over Variables")]
	public static string previousStage;
	public static Vector2 previousCheckpointPos;
	public static string previousBoss;

	/* Debug And Warp Variables */ [Header("Debug Variables")]
	public static string debugStageName;
	public static int debugStageID;

	/* Menu System Variables */ [Header("Menu System Variables")]
	public static int menuToLoad;
	public const byte MENU_BOOTUP = 0;
	public const byte MENU_CONTINUE = 1;
	public const byte MENU_MAIN = 2;
	public const byte MENU_MAIN_NOMUSIC = 3;
	public const byte MENU_TITLE = 4;
	public const byte MENU_WORLDMAP = 4;
	public const byte MENU_CLASSIC = 5;
	public const byte MENU_DEBUG = 6;
	public const byte MENU_ARENA = 0;
	public const byte MENU_ARENA_CHALLENGE = 1;
	public const byte MENU_ARENA_BOSS = 2;
	public const byte MENU_ARENA_HOMERUN = 3;
	public const byte MENU_ARENA_RACE = 4;
	public const byte HOMERUN_CHALLENGE_OFFSET = 80;
	public const int MAX_HOMERUN_MAPS = 3;
	public const int REQUIRED_HUB_CHALLENGE = 4;
	public const int INTERMISSION_STAR_CARDS = 11;
	public const int INTERMISSION_STAR_CARDS_2 = 23;
	public const int INTERMISSION_STORY_FLAG = 18;
	public const int INTERMISSION_STORY_FLAG_2 = 37;
	public const int INTERMISSION_STAGE_ID = 11;

	/* Badge References */ [Header("Badge References")]
	public const int BADGE_LILAC = 0;
	/// <summary>
	/// Each badge id is an index into badges. BadgeOnlineSync also turns it into the achievement
	/// name BADGE_&lt;id&gt;.
	/// </summary>
	public const int BADGE_CAROL = 1;
	public const int BADGE_MILLA = 2;
	public const int BADGE_NEERA = 3;
	public const int BADGE_PERFECTION = 4;
	public const int BADGE_PURIST = 5;
	public const int BADGE_GEMS = 6;
	public const int BADGE_BRAVESTONE = 7;
	public const int BADGE_TIMELIMIT = 8;
	public const int BADGE_SPEEDGATE = 9;
	public const int BADGE_ALLPOTIONS = 10;
	public const int BADGE_ALLCHARMS = 11;
	public const int BADGE_ALLSTONES = 12;
	public const int BADGE_SPARRING = 13;
	public const int BADGE_REDGEM = 14;
	public const int BADGE_BAKUNAWA = 15;
	public const int BADGE_ALLITEMS = 16;
	public const int BADGE_TRADEGEM = 17;
	public const int BADGE_TRADECORE = 18;
	public const int BADGE_GALLERY = 19;
	public const int BADGE_NOINPUT = 20;
	public const int BADGE_DOJO = 21;
	public const int BADGE_NOGUARD = 22;
	public const int BADGE_NOHURT = 23;
	public const int BADGE_LILACFINISH = 24;
	public const int BADGE_LILACSKILL = 25;
	public const int BADGE_CAROLFINISH = 26;
	public const int BADGE_CAROLSKILL = 27;
	public const int BADGE_MILLAFINISH = 28;
	public const int BADGE_MILLASKILL = 29;
	public const int BADGE_NEERAFINISH = 30;
	public const int BADGE_NEERASKILL = 31;
	public const int BADGE_PHOTO = 32;
	public const int BADGE_GROUPHOTO = 33;
	public const int BADGE_ARENABASEBALLALL = 34;
	public const int BADGE_NPC = 35;
	public const int BADGE_NPCMORE = 36;
	public const int BADGE_NPCALL = 37;
	public const int BADGE_FROG = 38;
	public const int BADGE_MUSIC = 39;
	public const int BADGE_CORDELIA = 40;
	public const int BADGE_ARENABASEBALL = 41;
	public const int BADGE_ARENABOSS = 42;
	public const int BADGE_ARENACHAMPION = 43;
	public const int BADGE_ARENALEGEND = 44;
	public const int BADGE_MUSEUM = 45;
	public const int BADGE_GAMESPEEDRUN = 46;
	public const int BADGE_LILACADEPT = 47;
	public const int BADGE_LILACSPEEDRUNNER = 48;
	public const int BADGE_LILACMASTER = 49;
	public const int BADGE_CAROLADEPT = 50;
	public const int BADGE_CAROLSPEEDRUNNER = 51;
	public const int BADGE_CAROLMASTER = 52;
	public const int BADGE_MILLAADEPT = 53;
	public const int BADGE_MILLASPEEDRUNNER = 54;
	public const int BADGE_MILLAMASTER = 55;
	public const int BADGE_NEERAADEPT = 56;
	public const int BADGE_NEERASPEEDRUNNER = 57;
	public const int BADGE_NEERAMASTER = 58;
	public const int BADGE_MIRRORFIGHT = 59;
	public const int BADGE_TRUE_ENDING = 60;
	public const int BADGE_GOODSPORT = 61;
	public const int BADGE_GLOBEOPERA = 62;
	public const int BADGE_CLASSICUNLOCK = 63;
	public const int BADGE_MERGA = 64;

	/// <summary>
	/// Draws a 48x48 black box at the manager's position in the editor scene view, so the otherwise
	/// invisible object can be found and selected.
	/// </summary>
	private void OnDrawGizmos()
	{
		Gizmos.color = new Color(0, 0, 0);
		Gizmos.DrawCube(transform.position, new Vector3(48, 48, 1));
	}

	/// <summary>
	/// Called when a stage begins, with the spawned player. With a checkpoint active it restores
	/// what Local_Restart or Local_KO stored: player stats and the stage clock. Without one it
	/// starts fresh tracking for the run instead. targetPlayer is assigned only on the checkpoint
	/// branch.
	/// </summary>
	public static void StageStart(FPPlayer p)
	{
		if (FPStage.checkpointEnabled)
		{
			targetPlayer = p;
			if (targetPlayer != null)
			{
				// A negative stored health (the -1 default) means nothing was saved, so the player
				// keeps the health it spawned with.
				if (health >= 0) { targetPlayer.health = health; }
				targetPlayer.energy = energy;
				targetPlayer.crystals = stageCrystals;
				targetPlayer.totalCrystals = stageTotalCrystals;
				targetPlayer.cores = stageCores;
				targetPlayer.lives = lives;
				targetPlayer.shieldID = shieldID;
				targetPlayer.shieldHealth = shieldHealth;
				targetPlayer.hasSpecialItem = hasSpecialItem;
			}
			// The clock is restored even when p is null, so resuming from a checkpoint continues
			// the timer instead of starting it at zero.
			FPStage.currentStage.milliSeconds = milliSeconds;
			FPStage.currentStage.seconds = seconds;
			FPStage.currentStage.minutes = minutes;
		}
		else
		{
			// A run without a checkpoint starts with both run flags set and the KO count at zero.
			perfectRun = true;
			guardlessRun = true;
			KOs = 0;
		}
	}

	/// <summary>
	/// Runs on every instance, including duplicates destroyed at the end. LoadPrefs and
	/// SetResolution run each time, while the badge load and the array allocations are guarded by
	/// null checks and so happen only while those statics are still empty.
	/// </summary>
	private void Awake ()
	{
		LoadPrefs();

		// Starts with room for four popups; the list grows if more are queued.
		if (currentBadgeMessages == null) { currentBadgeMessages = new List<BadgeMessage>(4); }

		// badges is null only before the first Awake. Allocating a zeroed array before the load
		// means that if global.json is missing or fails to parse, every badge reads as not earned.
		if (badges == null)
		{
			badges = new byte[MAX_BADGES];
			LoadGlobalData();
		}

		// Applies the window size just loaded by LoadPrefs and hides the mouse cursor for the
		// whole session.
		SetResolution(screenSize);
		Cursor.visible = false;

		if (timeRecord == null) { timeRecord = new int[MAX_STAGES]; }
		if (challengeRecord == null) { challengeRecord = new int[MAX_CHALLENGES]; }
		// itemSets has no field initializer, so this builds MAX_ITEM_SETS empty loadouts. Each
		// gets four powerup entries and nine potion counts, the shapes NewGame also creates and
		// the rest of the class indexes into.
		if (itemSets == null)
		{
			itemSets = new FPItemSet[FPSaveManager.MAX_ITEM_SETS];
			for (int i = 0; i < itemSets.Length; i++)
			{
				itemSets[i].powerups = new FPPowerup[4];
				itemSets[i].activePotions = new byte[9];
			}
		}
		// Sized from npcNames here, while NewGame and LoadFromFile use MAX_NPCS.
		if (npcFlag == null) { npcFlag = new byte[npcNames.Length]; }
		if (npcDialogHistory == null) { npcDialogHistory = new FPDialogHistory[npcNames.Length]; }
		// Every stage starts with one status byte, matching NewGame.
		if (stageCollectables == null)
		{
			stageCollectables = new FPStageCollectables[MAX_STAGES];
			for (int i = 0; i < stageCollectables.Length; i++)
			{
				stageCollectables[i].length = 1;
				stageCollectables[i].status = new byte[1];
			}
		}

		if (currentSave == null)
		{
			// Keeps the first manager across scene changes. A copy in a later scene destroys only
			// its own game object; the static fields it may have reloaded stay in place.
			DontDestroyOnLoad(gameObject);
			currentSave = this;
		}
		else if (currentSave != this)
		{
			Destroy(gameObject);
		}
	}

	/// <summary>
	/// Raises earlier story flags when a later flag shows they must already have been passed; for
	/// example, storyFlag[4] at 1 or more lifts flags 1, 2 and 3 to at least 1. Mathf.Max keeps any
	/// higher value already stored, so this method never lowers a flag.
	/// </summary>
	private static void TrimStoryFlags()
	{
		if (storyFlag[4] >= 1)
		{
			storyFlag[1] = (byte)Mathf.Max(storyFlag[1], 1);
			storyFlag[2] = (byte)Mathf.Max(storyFlag[2], 1);
			storyFlag[3] = (byte)Mathf.Max(storyFlag[3], 1);
		}

		if (storyFlag[9] >= 3)
		{
			storyFlag[5] = (byte)Mathf.Max(storyFlag[5], 1);
			storyFlag[8] = (byte)Mathf.Max(storyFlag[8], 1);
		}

		if (storyFlag[12] >= 3)
		{
			storyFlag[6] = (byte)Mathf.Max(storyFlag[6], 1);
			storyFlag[10] = (byte)Mathf.Max(storyFlag[10], 1);
			storyFlag[11] = (byte)Mathf.Max(storyFlag[11], 1);
			// Flag 48 is raised to at least 3, not 1, when flag 12 reaches 3.
			storyFlag[48] = (byte)Mathf.Max(storyFlag[48], 3);
		}
	}

	/// <summary>
	/// These setters only store the value. Nothing here clamps it, and it reaches disk only when
	/// SavePrefs runs.
	/// </summary>
	public static void SetVolumeSfx(float v) { volumeSfx = v; }
	public static void SetVolumeMusic(float v) { volumeMusic = v; }
	public static void SetVolumeVoices(float v) { volumeVoices = v; }

	/// <summary>
	/// For r from 1 to 3 it opens a window of r times 640x360 (r = 3 gives 1920x1080). r = 4
	/// switches to fullscreen at the current size, and other values change nothing. The current
	/// Screen size is copied to FPStage.lastScreenWidth and lastScreenHeight in every case.
	/// </summary>
	public static void SetResolution(int r)
	{
		if (r > 0 && r < 4)
		{
			Screen.SetResolution(r * 640, r * 360, false);
		}
		else if (r == 4)
		{
			Screen.SetResolution(Screen.width, Screen.height, true);
		}
        FPStage.lastScreenWidth = Screen.width;
        FPStage.lastScreenHeight = Screen.height;
    }

	/// <summary>
	/// Opens a window of any width and height, outside the 640x360 multiples, and records the size
	/// on FPStage the same way.
	/// </summary>
	public static void SetResolution(int width, int height)
	{
		Screen.SetResolution(width, height, false);
	    FPStage.lastScreenWidth = Screen.width;
	    FPStage.lastScreenHeight = Screen.height;
	}

	/// <summary>
	/// Starts from the monitor's refresh rate and replaces it for targetFPS 1 to 7; for example, 2
	/// gives 60 and 5 gives 144. 0 and any other value keep the refresh rate.
	/// </summary>
	public static void SetTargetFPS()
	{
		int frameRate = Screen.currentResolution.refreshRate;

		switch (targetFPS)
		{
		case 1: { frameRate = 30; break; }
		case 2: { frameRate = 60; break; }
		case 3: { frameRate = 75; break; }
		case 4: { frameRate = 120; break; }
		case 5: { frameRate = 144; break; }
		case 6: { frameRate = 240; break; }
		case 7: { frameRate = 288; break; }
		}

		Application.targetFrameRate = frameRate;
	}

	/// <summary>
	/// Display name for each powerup; some differ from the enum name, such as REGENERATION shown as
	/// Healing Strike and SPEED_UP as Accelerator. NONE gives an empty string, and any value not
	/// listed gives No Item.
	/// </summary>
	public static string GetItemName(FPPowerup item)
	{
		switch (item)
		{
		case FPPowerup.NONE:			{ return string.Empty; }
		case FPPowerup.RANDOM:			{ return "Alchemical Burst"; }
		case FPPowerup.EXTRA_STOCK:		{ return "Extra Stock"; }
		case FPPowerup.CHEAPER_STOCKS:	{ return "Cheaper Stocks"; }
		case FPPowerup.REGENERATION:	{ return "Healing Strike"; }
		case FPPowerup.STRONG_REVIVALS:	{ return "Strong Revivals"; }
		case FPPowerup.ELEMENT_BURST:	{ return "Element Burst"; }
		case FPPowerup.MAX_LIFE_UP:		{ return "Max Life Up"; }
		case FPPowerup.MINUS_STOCK:		{ return "Minus Stock"; }
		case FPPowerup.PRICY_STOCKS:	{ return "Pricy Stocks"; }
		case FPPowerup.MAX_LIFE_DOWN:	{ return "Max Life Down"; }
		case FPPowerup.MORE_PETALS:		{ return "Crystals To Petals"; }
		case FPPowerup.POWERUP_START:	{ return "Powerup Start"; }
		case FPPowerup.WOOD_CHARM:		{ return "Wood Charm"; }
		case FPPowerup.EARTH_CHARM:		{ return "Earth Charm"; }
		case FPPowerup.WATER_CHARM:		{ return "Water Charm"; }
		case FPPowerup.FIRE_CHARM:		{ return "Fire Charm"; }
		case FPPowerup.METAL_CHARM:		{ return "Metal Charm"; }
		case FPPowerup.MIRROR_LENS:		{ return "Mirror Lens"; }
		case FPPowerup.PAYBACK_RING:	{ return "Payback Ring"; }
		case FPPowerup.STOCK_DRAIN:		{ return "No Stocks"; }
		case FPPowerup.EXPENSIVE_STOCKS:	{ return "Expensive Stocks"; }
		case FPPowerup.DOUBLE_DAMAGE:	{ return "Double Damage"; }
		case FPPowerup.NO_REVIVALS:		{ return "No Revivals"; }
		case FPPowerup.NO_GUARDING:		{ return "No Guarding"; }
		case FPPowerup.NO_PETALS:		{ return "No Petals"; }
		case FPPowerup.TIME_LIMIT:		{ return "Time Limit"; }
		case FPPowerup.ONE_HIT_KO:		{ return "One Hit KO"; }
		case FPPowerup.ENEMY_ARMOR:		{ return "Enemy Armor"; }
		case FPPowerup.ITEMS_TO_BOMBS:	{ return "Items To Bombs"; }
		case FPPowerup.GEM_BOOSTER:		{ return "Gem Booster"; }
		case FPPowerup.STRONG_SHIELDS:	{ return "Strong Shields"; }
		case FPPowerup.BOTTLE_BOOSTER:	{ return "Bottle Booster"; }
		case FPPowerup.ATTACK_UP:		{ return "Attack Up"; }
		case FPPowerup.SPEED_UP:		{ return "Accelerator"; }
		case FPPowerup.JUMP_UP:			{ return "Super Feather"; }
		case FPPowerup.LONG_SPECIALS:	{ return "Star Fragment"; }
		case FPPowerup.SHADOW_GUARD:	{ return "Shadow Guard"; }
		case FPPowerup.RAINBOW_CHARM:	{ return "Rainbow Charm"; }
		case FPPowerup.BIPOLAR_LIFE:	{ return "Life Oscillation"; }
		}
		return "No Item";
	}

	/// <summary>
	/// Help text for each powerup. ELEMENT_BURST, POWERUP_START and LONG_SPECIALS read the static
	/// character field, so their text follows whichever character was last stored. BIKECAROL shares
	/// CAROL's text, and unlisted characters get a generic line. Powerups not listed give an empty
	/// string.
	/// </summary>
	public static string GetItemDescription(FPPowerup item)
	{
		switch (item)
		{
		case FPPowerup.NONE:				{ return string.Empty; }
		case FPPowerup.RANDOM:				{ return "Increases your crystal bonus by 10%. It has a random side effect that can be good, bad, or nothing."; }
		case FPPowerup.EXTRA_STOCK:			{ return "(Potion) You begin the stage with additional stocks."; }
		case FPPowerup.CHEAPER_STOCKS:		{ return "(Potion) Reduces the number of crystals you need for a stock."; }
		case FPPowerup.REGENERATION:		{ return "(Potion) Your physical attacks absorb life from enemies."; }
		case FPPowerup.STRONG_REVIVALS:		{ return "(Potion) You recover more life petals when reviving."; }
		// Every branch of the inner switch returns, including default, so control never falls
		// through to the next case.
		case FPPowerup.ELEMENT_BURST:		{
			switch (character)
			{
			case FPCharacterID.LILAC:		{ return "Your attacks cause lingering water damage to enemies."; }
			case FPCharacterID.CAROL:		{ return "Your attacks cause lingering metal damage to enemies."; }
			case FPCharacterID.BIKECAROL:	{ return "Your attacks cause lingering metal damage to enemies."; }
			case FPCharacterID.MILLA:		{ return "Your attacks cause lingering wood damage to enemies."; }
			case FPCharacterID.NEERA:		{ return "Your attacks cause lingering earth damage to enemies."; }
			default:						{ return "Your attacks cause lingering fire damage to enemies."; }
			}
		}
		case FPPowerup.MAX_LIFE_UP:			{ return "Increases your maximum number of life petals by one."; }
		case FPPowerup.MINUS_STOCK:			{ return "Reduces your number of stocks by one."; }
		case FPPowerup.PRICY_STOCKS:		{ return "You need an extra 100 crystals for each stock."; }
		case FPPowerup.MAX_LIFE_DOWN:		{ return "Reduces your maximum number of life petals by one."; }
		case FPPowerup.MORE_PETALS:			{ return "Transforms all crystal flowers in the stage into life flowers."; }
		case FPPowerup.POWERUP_START:		{
			switch (character)
			{
			case FPCharacterID.LILAC:		{ return "You begin the stage with an Energizer Sphere."; }
			case FPCharacterID.CAROL:		{ return "You begin the stage with a Fuel Tank."; }
			case FPCharacterID.BIKECAROL:	{ return "You begin the stage with a Fuel Tank."; }
			case FPCharacterID.MILLA:		{ return "You begin the stage with a Multi Cube."; }
			case FPCharacterID.NEERA:		{ return "You begin the stage with Speed Skates."; }
			default:						{ return "You begin the stage with your character's unique powerup."; }
			}
		}
		case FPPowerup.WOOD_CHARM:			{ return "Transforms all shield crystals into Wood. You also start with a Wood shield."; }
		case FPPowerup.EARTH_CHARM:			{ return "Transforms all shield crystals into Earth. You also start with an Earth shield."; }
		case FPPowerup.WATER_CHARM:			{ return "Transforms all shield crystals into Water. You also start with a Water shield."; }
		case FPPowerup.FIRE_CHARM:			{ return "Transforms all shield crystals into Fire. You also start with a Fire shield."; }
		case FPPowerup.METAL_CHARM:			{ return "Transforms all shield crystals into Metal. You also start with a Metal shield."; }
		case FPPowerup.MIRROR_LENS:			{ return "The entire stage is flipped from right to left."; }
		case FPPowerup.PAYBACK_RING:		{ return "Your attack power increases when you have no stocks left."; }
		case FPPowerup.STOCK_DRAIN:			{ return "You begin the stage with no stocks."; }
		case FPPowerup.EXPENSIVE_STOCKS:	{ return "Increases the number of crystals you need for a stock by 250."; }
		case FPPowerup.DOUBLE_DAMAGE:		{ return "You take double damage from attacks."; }
		case FPPowerup.NO_REVIVALS:			{ return "You cannot revive after being knocked down."; }
		case FPPowerup.NO_GUARDING:			{ return "Guarding does not protect you from harm."; }
		case FPPowerup.NO_PETALS:			{ return "All life petals are transformed into crystals, making it much harder to heal damage."; }
		case FPPowerup.TIME_LIMIT:			{ return "A countdown timer appears. If it runs out, you receive no crystal bonus."; }
		case FPPowerup.ONE_HIT_KO:			{ return "You always have an empty life meter."; }
		case FPPowerup.ENEMY_ARMOR:			{ return "Your melee attacks are half as effective."; }
		case FPPowerup.ITEMS_TO_BOMBS:		{ return "All item containers are transformed into bombs."; }
		case FPPowerup.GEM_BOOSTER:			{ return "Increases your crystal bonus by 10%."; }
		case FPPowerup.STRONG_SHIELDS:		{ return "(Potion) Increases the number of hits that elemental shields can absorb."; }
		case FPPowerup.BOTTLE_BOOSTER:		{ return "Increases your crystal bonus by 2% for every empty potion slot."; }
		case FPPowerup.ATTACK_UP:			{ return "(Potion) Increases the damage of your physical attacks."; }
		case FPPowerup.SPEED_UP:			{ return "(Potion) Increases your maximum running speed on flat ground."; }
		case FPPowerup.JUMP_UP:				{ return "(Potion) Increases your jumping power."; }
		case FPPowerup.LONG_SPECIALS:		{
			switch (character)
			{
			case FPCharacterID.LILAC:		{ return "Lilac's Boost Breaker explosion lasts longer."; }
			case FPCharacterID.CAROL:		{ return "Carol's Jump Disc lasts longer."; }
			case FPCharacterID.BIKECAROL:	{ return "Carol's Jump Disc lasts longer."; }
			case FPCharacterID.MILLA:		{ return "Milla's Cube Blaster drains less Phantom Cube energy."; }
			case FPCharacterID.NEERA:		{ return "Neera's Ice Lasso and Spike Traps last longer."; }
			default:						{ return "A mysterious star fragment with unknown properties."; }
			}
		}
		case FPPowerup.SHADOW_GUARD:	{ return "Press Guard to create a shadow clone of your character that copies your attacks."; }
		case FPPowerup.RAINBOW_CHARM:	{ return "Randomizes all shield crystals. Rainbow invincibility crystals may appear."; }
		case FPPowerup.BIPOLAR_LIFE:	{ return "Every 30 seconds, your life meter alternates between fully restored and completely drained."; }
		}
		return string.Empty;
	}

	public static string GetCollectableDescription(int item)
	{
		return string.Empty;
	}

	/// <summary>
	/// Ids 0 to 12 match the MAX_TIME_CAPSULES entries of timeCapsules; any other id gives an empty
	/// string.
	/// </summary>
	public static string GetTimeCapsuleName(int item)
	{
		switch (item)
		{
		case 0:		{ return "Golden Pouch"; }
		case 1:		{ return "Pearl Necklace"; }
		case 2:		{ return "Pen and Ink"; }
		case 3:		{ return "Royal Passport"; }
		case 4:		{ return "Throwing Knife"; }
		case 5:		{ return "Dragontooth Bracelet"; }
		case 6:		{ return "Siopao Bun"; }
		case 7:		{ return "Homemade Doll"; }
		case 8:		{ return "Ancient Tonic"; }
		case 9:		{ return "Solflower"; }
		case 10:	{ return "Moonflower"; }
		case 11:	{ return "Seashell"; }
		case 12:	{ return "Olive Branch"; }
		}
		return string.Empty;
	}

	/// <summary>
	/// Maps the powerup to its potion id and defers to the int overload, so both overloads share
	/// one text table. Powerups that are not potions give an empty string.
	/// </summary>
	public static string GetPotionDescription(FPPowerup item)
	{
		switch (item)
		{
		case FPPowerup.EXTRA_STOCK:		{ return GetPotionDescription((int)POTION_EXTRA_STOCK); }
		case FPPowerup.STRONG_REVIVALS:	{ return GetPotionDescription(POTION_STRONG_REVIVALS); }
		case FPPowerup.CHEAPER_STOCKS:	{ return GetPotionDescription(POTION_CHEAPER_STOCKS); }
		case FPPowerup.REGENERATION:	{ return GetPotionDescription(POTION_REGENERATION); }
		case FPPowerup.ATTACK_UP:		{ return GetPotionDescription(POTION_ATTACK_UP); }
		case FPPowerup.STRONG_SHIELDS:	{ return GetPotionDescription(POTION_STRONG_SHIELDS); }
		case FPPowerup.SPEED_UP:		{ return GetPotionDescription(POTION_SPEED_UP); }
		case FPPowerup.JUMP_UP:			{ return GetPotionDescription(POTION_JUMP_UP); }
		}
		return string.Empty;
	}

	/// <summary>
	/// Describes one unit of each potion, by id 0 to 7. GetPotionEffect scales the same per-unit
	/// figures by a unit count.
	/// </summary>
	public static string GetPotionDescription(int item)
	{
		switch (item)
		{
		case 0:	{ return "You begin the stage with 25% towards your next stock. 4 units gives you an extra stock."; }
		case 1:	{ return "Increases the number of life petals you recover when reviving by 0.5."; }
		case 2:	{ return "Reduces the number of crystals you need for a stock by 15."; }
		case 3:	{ return "Your physical attacks absorb 10% more life."; }
		case 4:	{ return "Increases the damage of your physical attacks by 4%."; }
		case 5:	{ return "Increases shield durability by 1 hit."; }
		case 6:	{ return "Increases your maximum running speed on flat ground by 5%."; }
		case 7:	{ return "Increases your jumping power by 4%."; }
		}
		return string.Empty;
	}

	/// <summary>
	/// Builds the summary text for a given number of units of one potion. Id 0 splits the count
	/// into whole stocks of 4 units plus a remainder in 25% steps. Other ids multiply their
	/// per-unit value, so id 4 with 3 units gives +12% attack power and id 1 with 3 units gives
	/// +1.5 life. Unknown ids give an empty string.
	/// </summary>
	public static string GetPotionEffect(int item, float amount)
	{
		switch (item)
		{
		// With amount 6, s = 1 and i = 2, giving "+1 stocks, +50% to next stock"; amount 4 gives
		// "+1 stocks" alone. With amount 0 both parts are skipped and the result is empty.
		case 0: { int s = (int)Mathf.Floor(amount / 4); int i = ((int)amount % 4); string d = string.Empty; if (s >= 1) { d += "+" + s + " stocks"; } if (i > 0) { if (d != string.Empty) { d += ", "; } d += "+" + (i * 25) + "% to next stock"; } return d; }
		case 1: return "+" + (amount * 0.5f) + " life when reviving";
		case 2: return "-" + (amount * 15) + " stock cost";
		case 3: return "+" + (amount * 10) + "% life absorb";
		case 4: return "+" + (amount * 4) + "% attack power";
		case 5: return "+" + amount + " shield points";
		case 6: return "+" + (amount * 5) + "% ground speed";
		case 7: return "+" + (amount * 4) + "% jump power";
		}
		return string.Empty;
	}

	/// <summary>
	/// 2% per unit: an amount of 3 gives +6% crystal bonus.
	/// </summary>
	public static string GetBottleBoosterEffect(float amount)
	{
		return "+" + (amount * 2) + "% crystal bonus";
	}

	/// <summary>
	/// Returns -1 for any powerup that is not a potion, so a caller must check the result before
	/// using it as an activePotions index.
	/// </summary>
	public static int GetPotionID(FPPowerup item)
	{
		switch (item)
		{
		case FPPowerup.EXTRA_STOCK:		{ return POTION_EXTRA_STOCK; }
		case FPPowerup.STRONG_REVIVALS:	{ return POTION_STRONG_REVIVALS; }
		case FPPowerup.CHEAPER_STOCKS:	{ return POTION_CHEAPER_STOCKS; }
		case FPPowerup.REGENERATION:	{ return POTION_REGENERATION; }
		case FPPowerup.ATTACK_UP:		{ return POTION_ATTACK_UP; }
		case FPPowerup.STRONG_SHIELDS:	{ return POTION_STRONG_SHIELDS; }
		case FPPowerup.SPEED_UP:		{ return POTION_SPEED_UP; }
		case FPPowerup.JUMP_UP:			{ return POTION_JUMP_UP; }
		}
		return -1;
	}

	/// <summary>
	/// Inverse of GetPotionID. Ids outside 0 to 7 give NONE, which SanitizeItemSets uses to zero
	/// potion counts that have no matching potion.
	/// </summary>
	public static FPPowerup GetPotionInventoryID(int id)
	{
		switch (id)
		{
		case POTION_EXTRA_STOCK:		{ return FPPowerup.EXTRA_STOCK; }
		case POTION_STRONG_REVIVALS:	{ return FPPowerup.STRONG_REVIVALS; }
		case POTION_CHEAPER_STOCKS:		{ return FPPowerup.CHEAPER_STOCKS; }
		case POTION_REGENERATION:		{ return FPPowerup.REGENERATION; }
		case POTION_ATTACK_UP:			{ return FPPowerup.ATTACK_UP; }
		case POTION_STRONG_SHIELDS:		{ return FPPowerup.STRONG_SHIELDS; }
		case POTION_SPEED_UP:			{ return FPPowerup.SPEED_UP; }
		case POTION_JUMP_UP:			{ return FPPowerup.JUMP_UP; }
		}
		return FPPowerup.NONE;
	}

	/// <summary>
	/// Crystal bonus fraction for one item. NONE itself yields 0.1. Some items cancel when paired:
	/// DOUBLE_DAMAGE gives 0 when ONE_HIT_KO is also equipped, and NO_PETALS gives 0 alongside
	/// ONE_HIT_KO or MORE_PETALS. Items not listed give 0.
	/// </summary>
	public static float GetItemBonus(FPPowerup item)
	{
		switch (item)
		{
		case FPPowerup.NONE:				{ return 0.1f; }
		case FPPowerup.MIRROR_LENS:			{ return 0.1f; }
		case FPPowerup.BIPOLAR_LIFE:		{ return 0.2f; }
		case FPPowerup.STOCK_DRAIN:			{ return 0.25f; }
		case FPPowerup.EXPENSIVE_STOCKS:	{ return 0.25f; }
		case FPPowerup.DOUBLE_DAMAGE:		{ if (PowerupEquipped(FPPowerup.ONE_HIT_KO)) { return 0; } else { return 0.25f; } }
		case FPPowerup.NO_REVIVALS:			{ return 0.25f; }
		case FPPowerup.NO_GUARDING:			{ return 0.20f; }
		case FPPowerup.NO_PETALS:			{ if (PowerupEquipped(FPPowerup.ONE_HIT_KO) || PowerupEquipped(FPPowerup.MORE_PETALS)) { return 0; } else { return 0.20f; } }
		case FPPowerup.TIME_LIMIT:			{ return 0.25f; }
		case FPPowerup.ONE_HIT_KO:			{ return 0.75f; }
		case FPPowerup.ENEMY_ARMOR:			{ return 0.25f; }
		case FPPowerup.ITEMS_TO_BOMBS:		{ return 0.25f; }
		case FPPowerup.GEM_BOOSTER:			{ return 0.10f; }
		// Starts at 0.20 and loses 0.02 for each potion unit in the active set, never going below
		// 0; 4 units give 0.20 - 0.08 = 0.12, and 10 or more give 0. Reads
		// itemSets[activeItemSet], so the item sets must already be allocated.
		case FPPowerup.BOTTLE_BOOSTER:		{
			float f = 0.20f;
			for (int i = 0; i < itemSets[activeItemSet].activePotions.Length; i++) { f -= itemSets[activeItemSet].activePotions[i] * 0.02f; }
			return Mathf.Max(f, 0);
		}
		}
		return 0;
	}

	/// <summary>
	/// 0.10 minus 0.01 for each potion unit in the active set, never below 0: 3 units give 0.07,
	/// and 10 or more give 0.
	/// </summary>
	public static float GetPotionBonus()
	{
		float f = 0.10f;
		for (int i = 0; i < itemSets[activeItemSet].activePotions.Length; i++) { f -= itemSets[activeItemSet].activePotions[i] * 0.01f; }
		return Mathf.Max(f, 0);
	}

	/// <summary>
	/// Maps a stage id to its storyFlag index. Stages 0 and 29, stage 31 and any id above 32 all
	/// give 0.
	/// </summary>
	public static int GetStoryFlag(int stage)
	{
		switch (stage)
		{
		case 0:		{ return 0; }
		case 1:		{ return 1; }
		case 2:		{ return 3; }
		case 3:		{ return 8; }
		case 4:		{ return 9; }
		case 5:		{ return 13; }
		case 6:		{ return 15; }
		case 7:		{ return 16; }
		case 8:		{ return 17; }
		case 9:		{ return 10; }
		case 10:	{ return 11; }
		case 11:	{ return 19; }
		case 12:	{ return 20; }
		case 13:	{ return 21; }
		case 14:	{ return 22; }
		case 15:	{ return 24; }
		case 16:	{ return 29; }
		case 17:	{ return 30; }
		case 18:	{ return 31; }
		case 19:	{ return 33; }
		case 20:	{ return 34; }
		case 21:	{ return 35; }
		case 22:	{ return 36; }
		case 23:	{ return 38; }
		case 24:	{ return 40; }
		case 25:	{ return 42; }
		case 26:	{ return 43; }
		case 27:	{ return 44; }
		case 28:	{ return 45; }
		case 29:	{ return 0; }
		case 30:	{ return 46; }
		case 32:	{ return 39; }
		}
		return 0;
	}

	/// <summary>
	/// Par time per stage id, in the same hundredths unit as the stage clock, so 60000 is 10
	/// minutes (60000 / 6000) and 6000 is one minute. Ids not listed fall back to 60000.
	/// </summary>
	public static int GetStageParTime(int stage)
	{
		switch (stage)
		{
		case 0:		{ return 60000; }
		case 1:		{ return 30000; }
		case 2:		{ return 36000; }
		case 3:		{ return 42000; }
		case 4:		{ return 45000; }
		case 5:		{ return 45000; }
		case 6:		{ return 30000; }
		case 7:		{ return 48000; }
		case 8:		{ return 18000; }
		case 9:		{ return 33000; }
		case 10:	{ return 39000; }
		case 11:	{ return 36000; }
		case 12:	{ return 60000; }
		case 13:	{ return 27000; }
		case 14:	{ return 24000; }
		case 15:	{ return 36000; }
		case 16:	{ return 36000; }
		case 17:	{ return 30000; }
		case 18:	{ return 45000; }
		case 19:	{ return 60000; }
		case 20:	{ return 90000; }
		case 21:	{ return 42000; }
		case 22:	{ return 18000; }
		case 23:	{ return 45000; }
		case 24:	{ return 48000; }
		case 25:	{ return 24000; }
		case 26:	{ return 60000; }
		case 27:	{ return 60000; }
		case 28:	{ return 42000; }
		case 29:	{ return 36000; }
		case 30:	{ return 48000; }
		case 31:	{ return 6000; }
		case 32:	{ return 18000; }
		}
		return 60000;
	}

	/// <summary>
	/// Only stage 1 returns a name; every other id gives an empty string.
	/// </summary>
	public static string GetStageName(int stage)
	{
		switch (stage)
		{
		case 0:		{ return string.Empty; }
		case 1:		{ return "Dragon Valley"; }
		default: return string.Empty;
		}
	}

	public static string GetChallengeName(int challenge)
	{
		return string.Empty;
	}

	/// <summary>
	/// Hub 0 gives an empty string and every other hub id gives the text "0".
	/// </summary>
	public static string GetHubName(int hub)
	{
		switch (hub)
		{
		case 0:		{ return string.Empty; }
		}
		return "0";
	}

	/// <summary>
	/// Reward for each challenge id. Ids not listed, such as 0, 29 and 76 or higher, give 0.
	/// </summary>
	public static int GetChallengeReward(int challenge)
	{
		switch (challenge)
		{
		case 1:		{ return 200; }
		case 2:		{ return 200; }
		case 3:		{ return 200; }
		case 4:		{ return 200; }
		case 5:		{ return 200; }
		case 6:		{ return 300; }
		case 7:		{ return 500; }
		case 8:		{ return 400; }
		case 9:		{ return 400; }
		case 10:	{ return 400; }
		case 11:	{ return 500; }
		case 12:	{ return 500; }
		case 13:	{ return 500; }
		case 14:	{ return 500; }
		case 15:	{ return 800; }
		case 16:	{ return 600; }
		case 17:	{ return 600; }
		case 18:	{ return 600; }
		case 19:	{ return 2000; }
		case 20:	{ return 4000; }
		case 21:	{ return 80; }
		case 22:	{ return 80; }
		case 23:	{ return 80; }
		case 24:	{ return 80; }
		case 25:	{ return 5000; }
		case 26:	{ return 200; }
		case 27:	{ return 200; }
		case 28:	{ return 200; }
		case 30:	{ return 40; }
		case 31:	{ return 160; }
		case 32:	{ return 100; }
		case 33:	{ return 80; }
		case 34:	{ return 80; }
		case 35:	{ return 100; }
		case 36:	{ return 160; }
		case 37:	{ return 100; }
		case 38:	{ return 100; }
		case 39:	{ return 100; }
		case 40:	{ return 100; }
		case 41:	{ return 100; }
		case 42:	{ return 100; }
		case 43:	{ return 100; }
		case 44:	{ return 100; }
		case 45:	{ return 100; }
		case 46:	{ return 100; }
		case 47:	{ return 100; }
		case 48:	{ return 100; }
		case 49:	{ return 100; }
		case 50:	{ return 100; }
		case 51:	{ return 100; }
		case 52:	{ return 100; }
		case 53:	{ return 100; }
		case 54:	{ return 100; }
		case 55:	{ return 100; }
		case 56:	{ return 100; }
		case 57:	{ return 100; }
		case 58:	{ return 100; }
		case 59:	{ return 100; }
		case 60:	{ return 100; }
		case 61:	{ return 100; }
		case 62:	{ return 100; }
		case 63:	{ return 200; }
		case 64:	{ return 200; }
		case 65:	{ return 200; }
		case 66:	{ return 200; }
		case 67:	{ return 200; }
		case 68:	{ return 200; }
		case 69:	{ return 200; }
		case 70:	{ return 200; }
		case 71:	{ return 200; }
		case 72:	{ return 200; }
		case 73:	{ return 200; }
		case 74:	{ return 500; }
		case 75:	{ return 200; }
		}
		return 0;
	}

	/// <summary>
	/// Finds the location text for boss challenges 31 to 75 through GetHubName or GetStageName, so
	/// its output changes with those two tables. Other ids give an empty string.
	/// </summary>
	public static string GetBossHome(int challenge)
	{
		switch (challenge)
		{
		case 31:	{ return GetHubName(2); }
		case 32:	{ return GetHubName(2); }
		case 33:	{ return GetHubName(2); }
		case 34:	{ return GetHubName(2); }
		case 35:	{ return GetHubName(2); }
		case 36:	{ return GetHubName(2); }
		case 37:	{ return GetStageName(1); }
		case 38:	{ return GetStageName(2); }
		case 39:	{ return GetStageName(3); }
		case 40:	{ return GetStageName(4); }
		case 41:	{ return GetStageName(4); }
		case 42:	{ return GetStageName(9); }
		case 43:	{ return GetStageName(10); }
		case 44:	{ return GetHubName(4); }
		case 45:	{ return GetStageName(5); }
		case 46:	{ return GetStageName(6); }
		case 47:	{ return GetStageName(7); }
		case 48:	{ return GetStageName(8); }
		case 49:	{ return GetStageName(8); }
		case 50:	{ return GetStageName(11); }
		case 51:	{ return GetStageName(12); }
		case 52:	{ return GetStageName(13); }
		case 53:	{ return GetStageName(13); }
		case 54:	{ return GetStageName(14); }
		case 55:	{ return GetStageName(15); }
		case 56:	{ return GetStageName(16); }
		case 57:	{ return GetStageName(17); }
		case 58:	{ return GetStageName(20); }
		case 59:	{ return GetStageName(21); }
		case 60:	{ return GetStageName(22); }
		case 61:	{ return GetStageName(18); }
		case 62:	{ return GetStageName(19); }
		case 63:	{ return GetStageName(24); }
		case 64:	{ return GetStageName(25); }
		case 65:	{ return GetStageName(26); }
		case 66:	{ return GetStageName(27); }
		case 67:	{ return GetHubName(4); }
		case 68:	{ return GetStageName(29); }
		case 69:	{ return GetStageName(29); }
		case 70:	{ return GetStageName(29); }
		case 71:	{ return GetStageName(29); }
		case 72:	{ return GetStageName(29); }
		case 73:	{ return GetStageName(29); }
		case 74:	{ return GetStageName(30); }
		case 75:	{ return GetStageName(28); }
		}
		return string.Empty;
	}

	/// <summary>
	/// The name is everything from character 6 of the entry. Ids at or past npcNames.Length give an
	/// empty string.
	/// </summary>
	public static string GetNPCName(int id)
	{
		if (id < npcNames.Length)
		{
			return npcNames[id].Substring(6);
		}
		return string.Empty;
	}

	/// <summary>
	/// Parses characters 0-1 of the entry as an int. Ids past the end of the table return 0.
	/// </summary>
	public static int GetNPCSpecies(int id)
	{
		if (id < npcNames.Length)
		{
			return int.Parse(npcNames[id].Substring(0,2));
		}
		return 0;
	}

	/// <summary>
	/// Parses characters 3-4 of the entry as an int; ids past the end of the table return 0.
	/// </summary>
	public static int GetNPCHome(int id)
	{
		if (id < npcNames.Length)
		{
			return int.Parse(npcNames[id].Substring(3,2));
		}
		return 0;
	}

	/// <summary>
	/// Linear search on the name part, returning the first matching index. A name that matches
	/// nothing also returns 0, the same as a match at index 0.
	/// </summary>
	public static int GetNPCNumber(string name)
	{
		for (int i = 0; i < npcNames.Length; i++)
		{
			if (npcNames[i].Substring(6) == name)
			{
				return i;
			}
		}
		return 0;
	}

	public static int GetNPCLength()
	{
		return npcNames.Length;
	}

	public static string GetMusicTrackName(int id)
	{
		return string.Empty;
	}

	public static string GetBadgeName(int id)
	{
		return string.Empty;
	}

	public static string GetBadgeDescription(int id)
	{
		return string.Empty;
	}

	/// <summary>
	/// The two groups of cases share one return, so every listed badge gives 0 and any other id
	/// gives 1.
	/// </summary>
	public static int GetBadgeCategory(int id)
	{
		switch (id)
		{
		case BADGE_ARENABASEBALLALL:
		case BADGE_NPCALL:
		case BADGE_MUSIC:
		case BADGE_CORDELIA:
		case BADGE_ARENABOSS:
		case BADGE_ARENACHAMPION:
		case BADGE_ARENALEGEND:
		case BADGE_MUSEUM:
		case BADGE_GAMESPEEDRUN:
		case BADGE_LILACMASTER:
		case BADGE_CAROLMASTER:
		case BADGE_MILLAMASTER:
		case BADGE_NEERAMASTER:
		case BADGE_TRUE_ENDING:
		case BADGE_CLASSICUNLOCK:

		case BADGE_LILAC:
		case BADGE_CAROL:
		case BADGE_MILLA:
		case BADGE_NEERA:
		case BADGE_PERFECTION:
		case BADGE_PURIST:
		case BADGE_SPARRING:
		case BADGE_ALLITEMS:
			return 0;
		}
		return 1;
	}

	/// <summary>
	/// The five listed badges give 0 and every other id gives 1.
	/// </summary>
	public static int GetBadgeVisibility(int id)
	{
		switch (id)
		{
		case BADGE_GLOBEOPERA:
		case BADGE_CLASSICUNLOCK:
		case BADGE_MERGA:

		case BADGE_REDGEM:
		case BADGE_BAKUNAWA:
			return 0;
		}
		return 1;
	}

	/// <summary>
	/// Skips every condition in BadgeCheck, including the demoMode and already-earned tests, so a
	/// popup and an online sync happen even for a badge already held. BadgeMessage records the
	/// badge only the first time.
	/// </summary>
	public static void ForceBadgeUnlock(int badgeID)
	{
		BadgeMessage(badgeID);
	}

	/// <summary>
	/// Checks one badge's condition and calls BadgeMessage when it is met. Nothing happens in demo
	/// mode or when badges[badgeID] is already non-zero, and ids without a case do nothing.
	/// variable carries a value from the caller for the badges that use it: a score, a count, or a
	/// yes/no read as greater than 0. Several cases read FPStage.currentStage and
	/// itemSets[activeItemSet], so they must run during a stage with the item sets allocated.
	/// </summary>
	public static void BadgeCheck(int badgeID, int variable = 0)
	{
		if (badges[badgeID] == 0 && !demoMode)
		{
			switch (badgeID)
			{
			case BADGE_GEMS:
				// Needs a passed value of 1000 or more.
				if (variable >= 1000) { BadgeMessage(badgeID); }
				break;
			// Counts equipped stone items. TIME_LIMIT counts only when the current stage time is
			// at or under par, and a single counted stone is enough.
			case BADGE_BRAVESTONE:
				int equippedStones = 0;
				if (PowerupEquipped(FPPowerup.STOCK_DRAIN)) { equippedStones += 1; }
				if (PowerupEquipped(FPPowerup.EXPENSIVE_STOCKS)) { equippedStones += 1; }
				if (PowerupEquipped(FPPowerup.DOUBLE_DAMAGE)) { equippedStones += 1; }
				if (PowerupEquipped(FPPowerup.NO_REVIVALS)) { equippedStones += 1; }
				if (PowerupEquipped(FPPowerup.NO_GUARDING)) { equippedStones += 1; }
				if (PowerupEquipped(FPPowerup.NO_PETALS)) { equippedStones += 1; }
				if (PowerupEquipped(FPPowerup.TIME_LIMIT))
				{
					// Elapsed time in hundredths: 2 min 5.50 s is 2*6000 + 5*100 + 50 = 12550,
					// compared with the par for the current stage id.
					int t = FPStage.currentStage.minutes * 6000 + FPStage.currentStage.seconds * 100 + FPStage.currentStage.milliSeconds;
					if (GetStageParTime(FPStage.currentStage.stageID) >= t) { equippedStones += 1; }
				}
				if (PowerupEquipped(FPPowerup.ONE_HIT_KO)) { equippedStones += 1; }
				if (PowerupEquipped(FPPowerup.ENEMY_ARMOR)) { equippedStones += 1; }
				if (PowerupEquipped(FPPowerup.ITEMS_TO_BOMBS)) { equippedStones += 1; }
				if (equippedStones > 0) { BadgeMessage(badgeID); }
				break;
			// Uses the same stone count as BADGE_BRAVESTONE but needs at least two stones. Any
			// potion unit in the active set, or a stage id outside 24 to 30, sets the count back
			// to zero.
			case BADGE_BAKUNAWA:
				int stones = 0;
				if (PowerupEquipped(FPPowerup.STOCK_DRAIN)) { stones += 1; }
				if (PowerupEquipped(FPPowerup.EXPENSIVE_STOCKS)) { stones += 1; }
				if (PowerupEquipped(FPPowerup.DOUBLE_DAMAGE)) { stones += 1; }
				if (PowerupEquipped(FPPowerup.NO_REVIVALS)) { stones += 1; }
				if (PowerupEquipped(FPPowerup.NO_GUARDING)) { stones += 1; }
				if (PowerupEquipped(FPPowerup.NO_PETALS)) { stones += 1; }
				if (PowerupEquipped(FPPowerup.TIME_LIMIT))
				{
					int t = FPStage.currentStage.minutes * 6000 + FPStage.currentStage.seconds * 100 + FPStage.currentStage.milliSeconds;
					if (GetStageParTime(FPStage.currentStage.stageID) >= t) { stones += 1; }
				}
				if (PowerupEquipped(FPPowerup.ONE_HIT_KO)) { stones += 1; }
				if (PowerupEquipped(FPPowerup.ENEMY_ARMOR)) { stones += 1; }
				if (PowerupEquipped(FPPowerup.ITEMS_TO_BOMBS)) { stones += 1; }
				for (int i = 0; i < itemSets[activeItemSet].activePotions.Length; i++)
				{
					if (itemSets[activeItemSet].activePotions[i] > 0) { stones = 0; break; }
				}
				int[] jewels = new int[]{ 24, 25, 26, 27, 28, 29, 30 };
				bool isJewelStage = false;
				for (int i = 0; i < jewels.Length; i++) { if (FPStage.currentStage.stageID == jewels[i]) { isJewelStage = true; break; } }
				if (!isJewelStage) { stones = 0; }
				if (stones > 1) { BadgeMessage(badgeID); }
				break;
			// Needs a passed value of 300 or more, TIME_LIMIT equipped, and the current stage
			// finished at or under par.
			case BADGE_TIMELIMIT:
				if (variable >= 300 && PowerupEquipped(FPPowerup.TIME_LIMIT))
				{
					int t = FPStage.currentStage.minutes * 6000 + FPStage.currentStage.seconds * 100 + FPStage.currentStage.milliSeconds;
					if (GetStageParTime(FPStage.currentStage.stageID) >= t) { BadgeMessage(badgeID); }
				}
				break;
			case BADGE_SPEEDGATE:
				if (variable >= 75) { BadgeMessage(badgeID); }
				break;
			// Counts how many potion types have any units, not the total units: 5 of the set's
			// nine entries must be non-zero.
			case BADGE_ALLPOTIONS:
				int buffs = 0;
				for (int i = 0; i < itemSets[activeItemSet].activePotions.Length; i++) { if (itemSets[activeItemSet].activePotions[i] > 0) { buffs += 1; } }
				if (buffs >= 5) { BadgeMessage(badgeID); }
				break;
			case BADGE_ALLCHARMS:
				int charmCount = 0;
				if (inventory[(int)FPPowerup.WOOD_CHARM] > 0) { charmCount += 1; }
				if (inventory[(int)FPPowerup.EARTH_CHARM] > 0) { charmCount += 1; }
				if (inventory[(int)FPPowerup.WATER_CHARM] > 0) { charmCount += 1; }
				if (inventory[(int)FPPowerup.FIRE_CHARM] > 0) { charmCount += 1; }
				if (inventory[(int)FPPowerup.METAL_CHARM] > 0) { charmCount += 1; }
				if (inventory[(int)FPPowerup.RAINBOW_CHARM] > 0) { charmCount += 1; }
				// Counts the five elemental charms plus the rainbow charm. Any five of the six are enough.
				if (charmCount >= 5) { BadgeMessage(badgeID); }
				break;
			// 9 of the 10 stone items must be owned (an inventory count above 0).
			case BADGE_ALLSTONES:
				int stoneCount = 0;
				if (inventory[(int)FPPowerup.STOCK_DRAIN] > 0) { stoneCount += 1; }
				if (inventory[(int)FPPowerup.EXPENSIVE_STOCKS] > 0) { stoneCount += 1; }
				if (inventory[(int)FPPowerup.DOUBLE_DAMAGE] > 0) { stoneCount += 1; }
				if (inventory[(int)FPPowerup.NO_REVIVALS] > 0) { stoneCount += 1; }
				if (inventory[(int)FPPowerup.NO_GUARDING] > 0) { stoneCount += 1; }
				if (inventory[(int)FPPowerup.NO_PETALS] > 0) { stoneCount += 1; }
				if (inventory[(int)FPPowerup.TIME_LIMIT] > 0) { stoneCount += 1; }
				if (inventory[(int)FPPowerup.ONE_HIT_KO] > 0) { stoneCount += 1; }
				if (inventory[(int)FPPowerup.ENEMY_ARMOR] > 0) { stoneCount += 1; }
				if (inventory[(int)FPPowerup.ITEMS_TO_BOMBS] > 0) { stoneCount += 1; }
				if (stoneCount >= 9) { BadgeMessage(badgeID); }
				break;
			// Both NO_PETALS and MORE_PETALS must be equipped at once.
			case BADGE_REDGEM:
				int petalItemCount = 0;
				if (PowerupEquipped(FPPowerup.NO_PETALS)) { petalItemCount += 1; }
				if (PowerupEquipped(FPPowerup.MORE_PETALS)) { petalItemCount += 1; }
				if (petalItemCount >= 2) { BadgeMessage(badgeID); }
				break;
			// Needs 30 inventory entries with a count above 0, out of MAX_ITEMS entries.
			case BADGE_ALLITEMS:
				int itemCount = 0;
				for (int i = 0; i < inventory.Length; i++) { if (inventory[i] > 0) { itemCount += 1; } }
				if (itemCount >= 30) { BadgeMessage(badgeID); }
				break;
			case BADGE_NOGUARD:
				if (variable > 0) { BadgeMessage(badgeID); }
				break;
			case BADGE_NOHURT:
				if (variable > 0) { BadgeMessage(badgeID); }
				break;
			// Counts NPC flags above 0: 40 are needed for this badge and 80 for BADGE_NPCALL
			// below.
			case BADGE_NPCMORE:
				int npcMoreCount = 0;
				for (int i = 0; i < npcFlag.Length; i++) { if (npcFlag[i] > 0) { npcMoreCount += 1; } }
				if (npcMoreCount >= 40) { BadgeMessage(badgeID); }
				break;
			case BADGE_NPCALL:
				int npcAllCount = 0;
				for (int i = 0; i < npcFlag.Length; i++) { if (npcFlag[i] > 0) { npcAllCount += 1; } }
				if (npcAllCount >= 80) { BadgeMessage(badgeID); }
				break;
			// 88 of the 90 music track entries must be unlocked.
			case BADGE_MUSIC:
				int trackCount = 0;
				for (int i = 0; i < musicTracks.Length; i++) { if (musicTracks[i] == true) { trackCount += 1; } }
				if (trackCount >= 88) { BadgeMessage(badgeID); }
				break;
			// Both badges need all 13 capsule entries found. BADGE_TRUE_ENDING also needs a record
			// for stage 30; without it the count is set to zero.
			case BADGE_CORDELIA:
			case BADGE_TRUE_ENDING:
				int capsuleCount = 0;
				for (int i = 0; i < timeCapsules.Length; i++) { if (timeCapsules[i] > 0) { capsuleCount += 1; } }
				if (badgeID == BADGE_TRUE_ENDING && timeRecord[30] <= 0) { capsuleCount = 0; }
				if (capsuleCount >= 13) { BadgeMessage(badgeID); }
				break;
			// 138 of the 150 gallery entries must be unlocked.
			case BADGE_MUSEUM:
				int galleryCount = 0;
				for (int i = 0; i < galleryUnlock.Length; i++) { if (galleryUnlock[i] == true) { galleryCount += 1; } }
				if (galleryCount >= 138) { BadgeMessage(badgeID); }
				break;
			// The value must be strictly above 10000, so exactly 10000 does not count.
			case BADGE_ARENABASEBALL:
				if (variable > 10000) { BadgeMessage(badgeID); }
				break;
			// Challenges 81 to 83 each need a record of 10000 or more, and all three are required.
			case BADGE_ARENABASEBALLALL:
				int baseballMapsCleared = 0;
				for (int i = 81; i < 84; i++)
				{
					if (challengeRecord[i] >= 10000) { baseballMapsCleared++; }
				}
				if (baseballMapsCleared >= 3) { BadgeMessage(badgeID); }
				break;
			// Counts cleared challenges 37 to 79 and needs 37. A stage 30 record subtracts one and
			// playing as Carol (either form) adds one, so with both conditions true the stored
			// clears must still reach 37.
			case BADGE_ARENABOSS:
				int bossClears = 0;
				if (timeRecord[30] > 0) { bossClears -= 1; }
				if (character == FPCharacterID.CAROL || character == FPCharacterID.BIKECAROL) { bossClears += 1; }
				for (int i = 37; i < 80; i++)
				{
					if (challengeRecord[i] > 0) { bossClears += 1; }
				}
				if (bossClears >= 37) { BadgeMessage(badgeID); }
				break;
			// Counts challenges 0 to 18 with any record (the loop stops at BADGE_GALLERY, which is
			// 19); 18 are needed.
			case BADGE_ARENACHAMPION:
				int challengesCleared = 0;
				for (int i = 0; i < BADGE_GALLERY; i++)
				{
					if (challengeRecord[i] > 0) { challengesCleared += 1; }
				}
				if (challengesCleared >= 18) { BadgeMessage(badgeID); }
				break;
			// Same range of challenges as above, counting ranks of 4 or more; 18 are needed.
			case BADGE_ARENALEGEND:
				int legend = 0;
				for (int i = 0; i < BADGE_GALLERY; i++)
				{
					if (challengeRank[i] >= 4) { legend += 1; }
				}
				if (legend >= 18) { BadgeMessage(badgeID); }
				break;
			// Skipped unless storyFlag[46] is set. Sums every stage record, where uncleared stages
			// add 0, and needs the total under 1440000 hundredths, which is 4 hours (1440000 /
			// 6000 = 240 minutes).
			case BADGE_GAMESPEEDRUN:
				if (storyFlag[BADGE_GAMESPEEDRUN] <= 0) { break; }
				int speedrun = 0;
				for (int i = 0; i < timeRecord.Length; i++)
				{
					speedrun += timeRecord[i];
				}
				if (speedrun < 1440000) { BadgeMessage(badgeID); }
				break;
			// For these badges, any passed value above 0 is enough.
			case BADGE_LILACFINISH:
			case BADGE_LILACSKILL:
			case BADGE_CAROLFINISH:
			case BADGE_CAROLSKILL:
			case BADGE_MILLAFINISH:
			case BADGE_NEERAFINISH:
			case BADGE_NEERASKILL:
			case BADGE_GOODSPORT:
				if (variable > 0) { BadgeMessage(badgeID); }
				break;
			// The current stage time must be above 0 and strictly under par. For example, a par of
			// 36000 (6 minutes) needs 35999 or less.
			case BADGE_LILACADEPT:
			case BADGE_CAROLADEPT:
			case BADGE_MILLAADEPT:
			case BADGE_NEERAADEPT:
				bool underPar = false;
				int adeptTime = FPStage.currentStage.milliSeconds + FPStage.currentStage.seconds * 100 + FPStage.currentStage.minutes * 6000;
				if (adeptTime > 0 && adeptTime < GetStageParTime(FPStage.currentStage.stageID)) { underPar = true; }
				if (underPar) { BadgeMessage(badgeID); }
				break;
			// Needs the time under half of par, using integer division: a par of 45000 needs a
			// time under 22500.
			case BADGE_LILACSPEEDRUNNER:
			case BADGE_CAROLSPEEDRUNNER:
			case BADGE_MILLASPEEDRUNNER:
			case BADGE_NEERASPEEDRUNNER:
				bool underHalfPar = false;
				int speedrunnerTime = FPStage.currentStage.milliSeconds + FPStage.currentStage.seconds * 100 + FPStage.currentStage.minutes * 6000;
				if (speedrunnerTime > 0 && speedrunnerTime < GetStageParTime(FPStage.currentStage.stageID) / 2) { underHalfPar = true; }
				if (underHalfPar) { BadgeMessage(badgeID); }
				break;
			// Counts stages 1 to 32 whose record is under par, skipping stage 31 (the value of
			// BADGE_NEERASKILL), and needs 30. A stage 30 record or a set storyFlag[47] subtracts
			// one from the count.
			case BADGE_LILACMASTER:
			case BADGE_CAROLMASTER:
			case BADGE_MILLAMASTER:
			case BADGE_NEERAMASTER:
				int stagesUnderPar = 0;
				if (timeRecord[30] > 0 || storyFlag[BADGE_LILACADEPT] > 0) { stagesUnderPar -= 1; }
				for (int i = 1; i < timeRecord.Length && i <= 32; i++)
				{
					if (i == BADGE_NEERASKILL) { continue; }
					if (timeRecord[i] > 0 && timeRecord[i] < GetStageParTime(i)) { stagesUnderPar += 1; }
				}
				if (stagesUnderPar >= 30) { BadgeMessage(badgeID); }
				break;
			// Any one of the four character clear badges unlocks this one.
			case BADGE_CLASSICUNLOCK:
				if (badges[BADGE_LILAC] > 0 || badges[BADGE_CAROL] > 0 || badges[BADGE_MILLA] > 0 || badges[BADGE_NEERA] > 0) { BadgeMessage(badgeID); }
				break;
			// Starts with 30 stages still needed, or 31 if stage 30 has a record. Each stage from
			// 1 to 32, except 31, with a rank of 4 or more takes one away, and the badge is earned
			// when the count reaches zero or below.
			case BADGE_PERFECTION:
				int remainingRanks = 30;
				if (timeRecord[30] > 0) { remainingRanks += 1; }
				for (int i = 1; i < timeRank.Length && i <= 32; i++)
				{
					if (i == 31) { continue; }
					if (timeRank[i] >= 4) { remainingRanks -= 1; }
				}
				if (remainingRanks <= 0) { BadgeMessage(badgeID); }
				break;
			// Challenges 21, 22 and 23 must all have a record.
			case BADGE_DOJO:
				bool dojoCleared = false;
				if (challengeRecord[21] > 0 && challengeRecord[22] > 0 && challengeRecord[23] > 0) { dojoCleared = true; }
				if (dojoCleared) { BadgeMessage(badgeID); }
				break;
			// Walks challenge ids 31 to 36 and skips the one tied to the current character: 32 for
			// Lilac, 33 for Carol, 34 for Milla and 35 for Neera. The badge needs 5 clears among
			// the ids that remain.
			case BADGE_SPARRING:
				int sparringCleared = 0;
				for (int i = BADGE_NEERASKILL; i <= BADGE_NPCMORE; i++)
				{
					if (i == BADGE_PHOTO && character == FPCharacterID.LILAC) { continue; }
					if (i == BADGE_GROUPHOTO && (character == FPCharacterID.CAROL || character == FPCharacterID.BIKECAROL)) { continue; }
					if (i == BADGE_ARENABASEBALLALL && character == FPCharacterID.MILLA) { continue; }
					if (i == BADGE_NPC && character == FPCharacterID.NEERA) { continue; }
					if (challengeRecord[i] > 0) { sparringCleared += 1; }
				}
				if (sparringCleared >= 5) { BadgeMessage(badgeID); }
				break;
			// These badges have no condition here; the caller decides when they are earned.
			case BADGE_LILAC:
			case BADGE_CAROL:
			case BADGE_MILLA:
			case BADGE_NEERA:
			case BADGE_TRADEGEM:
			case BADGE_TRADECORE:
			case BADGE_GALLERY:
			case BADGE_MILLASKILL:
			case BADGE_PHOTO:
			case BADGE_GROUPHOTO:
			case BADGE_FROG:
			case BADGE_MIRRORFIGHT:
			case BADGE_GLOBEOPERA:
			case BADGE_MERGA:
				BadgeMessage(badgeID);
				break;
			}
		}
	}

	/// <summary>
	/// Sends every earned badge as achievement BADGE_&lt;index&gt; each time, not only the newest,
	/// then stores the stats. Returns at once when SteamManager is not initialized, and the local
	/// badges array is unaffected either way.
	/// </summary>
	public static void BadgeOnlineSync()
	{
		if (!SteamManager.Initialized) { return; }

		for (int i = 0; i < badges.Length; i++)
		{
			if (badges[i] > 0)
			{
				Steamworks.SteamUserStats.SetAchievement("BADGE_" + i.ToString());
			}
		}
		Steamworks.SteamUserStats.StoreStats();
	}

	/// <summary>
	/// Runs at game clear. It checks the character badge first (BIKECAROL counts as CAROL) and then
	/// four more. BadgeMessage sets badges[] immediately, so BADGE_CLASSICUNLOCK, checked after the
	/// character badge, can unlock in the same call as a first clear.
	/// </summary>
	public static void GameClearBadgeCheck()
	{
		switch (character)
		{
		case FPCharacterID.LILAC:		{ BadgeCheck(BADGE_LILAC); break; }
		case FPCharacterID.CAROL:		{ BadgeCheck(BADGE_CAROL); break; }
		case FPCharacterID.BIKECAROL:	{ BadgeCheck(BADGE_CAROL); break; }
		case FPCharacterID.MILLA:		{ BadgeCheck(BADGE_MILLA); break; }
		case FPCharacterID.NEERA:		{ BadgeCheck(BADGE_NEERA); break; }
		}
		BadgeCheck(BADGE_PERFECTION);
		BadgeCheck(BADGE_CLASSICUNLOCK);
		BadgeCheck(BADGE_GAMESPEEDRUN);
		BadgeCheck(BADGE_TRUE_ENDING);
	}

	/// <summary>
	/// Spawns a popup from the current stage's prefab, staggers its timing and position, records
	/// the badge the first time, and syncs online. Every call adds 100 to
	/// FPStage.badgeDisplayOffset, so several badges in a row wait in turn instead of overlapping.
	/// </summary>
	private static void BadgeMessage(int badgeID)
	{
		BadgeMessage obj = Instantiate(FPStage.currentStage.badgeMessage);
		obj.id = badgeID;
		obj.timer = -FPStage.badgeDisplayOffset;
		// Row height cycles through three positions. Offsets 0, 100, 200 and 300 give Ceil(offset
		// / 100) % 3 = 0, 1, 2, 0, which raises the popup by 0, 64, 128 and then 0 pixels again.
		obj.transform.localPosition += new Vector3(0, Mathf.Ceil(FPStage.badgeDisplayOffset / 100) % 3 * 64, 0);
		FPStage.badgeDisplayOffset += 100; 
		// A popup is shown even for a badge already held (through ForceBadgeUnlock), but only the
		// first award changes badges and lastBadgeObtained.
		if (badges[badgeID] == 0)
		{
			badges[badgeID] = 1;
			lastBadgeObtained = badgeID;
		}
		currentBadgeMessages.Add(obj);
		// Subscribing here lets OnBadgeTimerExpired remove the popup from currentBadgeMessages
		// when its timer event fires.
		obj.BadgeTimerExpired += OnBadgeTimerExpired;
		BadgeOnlineSync();
	}

	/// <summary>
	/// Unsubscribes first so the static handler stops holding a reference to the finished message,
	/// then removes it from the list.
	/// </summary>
	private static void OnBadgeTimerExpired(BadgeMessage badgeMessage)
	{
		badgeMessage.BadgeTimerExpired -= OnBadgeTimerExpired;
		currentBadgeMessages.Remove(badgeMessage);
	}

	/// <summary>
	/// One card for each stage from id 1 up with any record (stage 0 is not counted), plus one for
	/// challenge 4.
	/// </summary>
	public static int TotalStarCards()
	{
		int total = 0;

		for (int i = 1; i < timeRecord.Length; i++)
		{
			if (timeRecord[i] > 0) { total += 1; }
		}
		if (challengeRecord[4] > 0) { total += 1; }
		return total;
	}

	/// <summary>
	/// Counts the time capsule entries above 0.
	/// </summary>
	public static int TotalLogs()
	{
		int total = 0;

		for (int i = 0; i < timeCapsules.Length; i++)
		{
			if (timeCapsules[i] > 0) { total += 1; }
		}
		return total;
	}


	/// <summary>
	/// Returns a new array padded with zeros up to newLength, or the same array when it is already
	/// long enough; it never shrinks. LoadFromFile uses these helpers so files with shorter arrays
	/// load with the new entries at their defaults.
	/// </summary>
	public static byte[] ExpandByteArray(byte[] array, int newLength)
	{
		if (newLength > array.Length)
		{
			byte[] temp = new byte[newLength];
			for (int i = 0; i < array.Length; i++) { temp[i] = array[i]; }
			array = temp;
		}
		return array;
	}

	public static int[] ExpandIntArray(int[] array, int newLength)
	{
		if (newLength > array.Length)
		{
			int[] temp = new int[newLength];
			for (int i = 0; i < array.Length; i++) { temp[i] = array[i]; }
			array = temp;
		}
		return array;
	}

	public static bool[] ExpandBoolArray(bool[] array, int newLength)
	{
		if (newLength > array.Length)
		{
			bool[] temp = new bool[newLength];
			for (int i = 0; i < array.Length; i++) { temp[i] = array[i]; }
			return temp;
		}
		return array;
	}

	/// <summary>
	/// Same padding as the other Expand helpers; new entries get the default FPDialogHistory value.
	/// </summary>
	public static FPDialogHistory[] ExpandNPCDialogHistory(FPDialogHistory[] array, int newLength)
	{
		if (newLength > array.Length)
		{
			FPDialogHistory[] temp = new FPDialogHistory[newLength];
			for (int i = 0; i < array.Length; i++) { temp[i] = array[i]; }
			return temp;
		}
		return array;
	}

	/// <summary>
	/// Adds one picked-up crystal. crystals counts down toward the next stock and grants a life
	/// when it drops below 1, while totalCrystals counts up to at most 9999. Energy gains five
	/// times the player's recovery rate. The parameter hides the static targetPlayer, so only the
	/// passed player is changed.
	/// </summary>
	public static void AddCrystal(FPPlayer targetPlayer)
	{
		targetPlayer.crystals -= 1;
		if (targetPlayer.totalCrystals < 9999) { targetPlayer.totalCrystals += 1; }
		targetPlayer.energy += targetPlayer.energyRecoverRate * 5;
		// While shield 3 is up with health left, every 20th crystal drops a life petal above the
		// player. Any crystal picked up without that shield resets the count to 0.
		if (targetPlayer.shieldID == 3 && targetPlayer.shieldHealth > 0)
		{
			targetPlayer.crystalsToPetalDrop += 1;
		}
		else
		{
			targetPlayer.crystalsToPetalDrop = 0;
		}
		if (targetPlayer.crystalsToPetalDrop >= 20)
		{
			targetPlayer.crystalsToPetalDrop = 0;
			ItemPetal petalObject = (ItemPetal)FPStage.CreateStageObject(ItemPetal.classID, targetPlayer.position.x, targetPlayer.position.y);
			petalObject.gameObject.layer = targetPlayer.gameObject.layer;
			petalObject.state = petalObject.State_Released;
			petalObject.velocity.y = 4;
		}
		// Reaching the stock resets the countdown to extraLifeCost, so an extra life costs that
		// many crystals each time.
		if (targetPlayer.crystals < 1)
		{
			targetPlayer.crystals = targetPlayer.extraLifeCost;
			// Lives stop at 9, but the HUD effect, stars and jingle below still play at 9.
			if (targetPlayer.lives < 9) { targetPlayer.lives += 1; }
			
			// Spawns the HUD effect and two invincibility stars half a turn apart (rotation 0 and
			// 180) that orbit the player at distance 320 and move inward.
			CrystalBonus crystalBonus = (CrystalBonus)FPStage.CreateStageObject(CrystalBonus.classID, 292, -64);
			crystalBonus.animator.Play("HUD_Add");
			crystalBonus.duration = 40;

			InvincibilityStar star1 = (InvincibilityStar)FPStage.CreateStageObject(InvincibilityStar.classID, -100, -100);
			star1.parentObject = targetPlayer;
			star1.distance = 320;
			star1.descend = true;

			InvincibilityStar star2 = (InvincibilityStar)FPStage.CreateStageObject(InvincibilityStar.classID, -100, -100);
			star2.parentObject = targetPlayer;
			star2.rotation = 180;
			star2.distance = 320;
			star2.descend = true;

			FPAudio.PlayJingle(FPAudio.JINGLE_1UP);
		}
	}

	/// <summary>
	/// Draws the potion bottle from the bottom up. A potion id i with n units takes n slots in a
	/// row, drawn with sprite index i + 1; index 0 is the empty-slot look. The first slot uses the
	/// bottom sprite, slot slots - 1 uses the top sprite, and the rest use the middle one. With 7
	/// slots and counts {2, 0, 1}, slots 0-1 show id 0 and slot 2 shows id 2.
	/// </summary>
	public static void DrawPotion(FPPowerup[] powerups, byte[] activePotions, SpriteRenderer[] potionSlot, SpriteRenderer bottleRenderer, Sprite[] spriteBottle, Sprite[] spriteBottom, Sprite[] spriteMiddle, Sprite[] spriteTop)
	{
		int slots = GetPotionSlots();

		bottleRenderer.sprite = spriteBottle[Mathf.Clamp(potionSlotExpansionLevel,0,EXPANSION_LIMIT_POTION_SLOTS)];
		int j = 0;
		for (int i = 0; i < activePotions.Length; i++)
		{
			// Stops taking new potion ids once every slot is filled.
			if (j > slots - 1) { break; }
			if (activePotions[i] > 0)
			{
				for (int p = 0; p < activePotions[i]; p++)
				{
					if (j == 0) { potionSlot[j].sprite = spriteBottom[i+1]; }
					else if (j >= slots - 1) { potionSlot[j].sprite = spriteTop[i+1]; }
					else { potionSlot[j].sprite = spriteMiddle[i+1]; }
					j += 1;
				}
			}
		}

		// Leftover slots show the empty-slot sprites when BOTTLE_BOOSTER is in the loadout;
		// otherwise their sprites are cleared so nothing is drawn.
		bool hasBottle = false;
		for (int i = 0; i < powerups.Length; i++)
		{
			if (powerups[i] == FPPowerup.BOTTLE_BOOSTER)
			{
				hasBottle = true;
				break;
			}
		}
		for (int i = j; i < slots; i++)
		{
			if (hasBottle)
			{
				if (i == 0) { potionSlot[i].sprite = spriteBottom[0]; }
				else if (i >= 9) { potionSlot[i].sprite = spriteTop[0]; }
				else { potionSlot[i].sprite = spriteMiddle[0]; }
			}
			else
			{
				potionSlot[i].sprite = null;
			}
		}
	}

	/// <summary>
	/// Same layout as the sprite version but as HUD digit values: 0 for a blank slot, 1 for an
	/// empty slot with the bottle booster equipped, and i + 2 for potion id i. The bottle digit is
	/// the expansion level clamped to 0..2.
	/// </summary>
	public static void DrawPotion(FPPowerup[] powerups, byte[] activePotions, FPHudDigit bottle, FPHudDigit[] potionSlot)
	{
		int slots = GetPotionSlots();

		bottle.SetDigitValue(Mathf.Clamp(potionSlotExpansionLevel,0,EXPANSION_LIMIT_POTION_SLOTS));
		int j = 0;
		for (int i = 0; i < activePotions.Length; i++)
		{
			if (j > slots - 1) { break; }
			if (activePotions[i] > 0)
			{
				for (int p = 0; p < activePotions[i]; p++)
				{
					// The + 2 keeps potion values clear of 0 and 1, which mean blank and
					// booster-empty.
					potionSlot[j].SetDigitValue(i+2);
					j += 1;
				}
			}
		}

		bool hasBottle = false;
		for (int i = 0; i < powerups.Length; i++)
		{
			if (powerups[i] == FPPowerup.BOTTLE_BOOSTER)
			{
				hasBottle = true;
				break;
			}
		}
		for (int i = j; i < slots; i++)
		{
			if (hasBottle)
			{
				potionSlot[i].SetDigitValue(1);
			}
			else
			{
				potionSlot[i].SetDigitValue(0);
			}
		}
	}

	/// <summary>
	/// Stores the "Player 1" object's state for a checkpoint restart, which StageStart reads back.
	/// The crystal total and cores come from FPStage's checkpoint values rather than the player,
	/// the shield is cleared, and the stage clock is stored. It also clears the event and
	/// final-boss flags on FPStage.
	/// </summary>
	public void Local_Restart()
	{
		targetPlayer = GameObject.Find("Player 1").GetComponent<FPPlayer>();
		if (targetPlayer != null)
		{
			character = targetPlayer.characterID;
			// BIKECAROL is stored as CAROL, so the restart spawns the base character.
			if (character == FPCharacterID.BIKECAROL) { character = FPCharacterID.CAROL; }
			health = targetPlayer.health;
			energy = targetPlayer.energy;
			stageCrystals = targetPlayer.crystals;
			// The checkpoint totals are used because crystals and cores collected after the
			// checkpoint do not carry over into the restart.
			stageTotalCrystals = FPStage.checkpointTotalCrystals;
			stageCores = FPStage.checkpointCores;
			lives = targetPlayer.lives;
			shieldID = 0;
			shieldHealth = 0;
			hasSpecialItem = targetPlayer.hasSpecialItem;
		}
		milliSeconds = FPStage.currentStage.milliSeconds;
		seconds = FPStage.currentStage.seconds;
		minutes = FPStage.currentStage.minutes;
		FPStage.eventIsActive = false;
		FPStage.onFinalBoss = false;
		FPStage.finalBossPhase2 = false;
	}

	/// <summary>
	/// Stores the player's state after a KO: full health (healthMax), zero energy and no shield,
	/// with crystals, totals and cores as the player has them now.
	/// </summary>
	public void Local_KO()
	{
		targetPlayer = GameObject.Find("Player 1").GetComponent<FPPlayer>();
		if (targetPlayer != null)
		{
			character = targetPlayer.characterID;
			health = targetPlayer.healthMax;
			energy = 0;
			stageCrystals = targetPlayer.crystals;
			stageTotalCrystals = targetPlayer.totalCrystals;
			stageCores = targetPlayer.cores;
			lives = targetPlayer.lives;
			shieldID = 0;
			shieldHealth = 0;
			hasSpecialItem = targetPlayer.hasSpecialItem;
		}
		milliSeconds = FPStage.currentStage.milliSeconds;
		seconds = FPStage.currentStage.seconds;
		minutes = FPStage.currentStage.minutes;
	}

	/// <summary>
	/// Full snapshot for a scene change. Unlike the restart and KO versions, it keeps the current
	/// health, energy and shield.
	/// </summary>
	public void Local_SceneChange() // Saves incoming values as Temp values
	{
		targetPlayer = GameObject.Find("Player 1").GetComponent<FPPlayer>();
		if (targetPlayer != null)
		{
			character = targetPlayer.characterID;
			health = targetPlayer.health;
			energy = targetPlayer.energy;
			stageCrystals = targetPlayer.crystals;
			stageTotalCrystals = targetPlayer.totalCrystals;
			stageCores = targetPlayer.cores;
			lives = targetPlayer.lives;
			shieldID = targetPlayer.shieldID;
			shieldHealth = targetPlayer.shieldHealth;
			hasSpecialItem = targetPlayer.hasSpecialItem;
		}
		milliSeconds = FPStage.currentStage.milliSeconds;
		seconds = FPStage.currentStage.seconds;
		minutes = FPStage.currentStage.minutes;
	}

	/// <summary>
	/// 2 base slots plus the expansion level clamped to 0..2, giving 2 to 4 slots, which fits the
	/// four powerup entries in each item set.
	/// </summary>
	public static int GetItemSlots()
	{
		return GetItemSlots((int)itemSlotExpansionLevel);
	}

	public static int GetItemSlots(int itemCapacityUpgradeLevel)
	{
		itemCapacityUpgradeLevel = Mathf.Clamp(itemCapacityUpgradeLevel,0,EXPANSION_LIMIT_ITEM_SLOTS);
		return DEFAULT_ITEM_SLOTS + itemCapacityUpgradeLevel;
	}

	public static int GetPotionSlots()
	{
		return GetPotionSlots((int)potionSlotExpansionLevel);
	}
	
	/// <summary>
	/// Level 0 gives 5 slots, 1 gives 7, and 2 or higher gives 10. Negative levels clamp to 0.
	/// </summary>
	public static int GetPotionSlots(int potionCapacityUpgradeLevel)
	{
		potionCapacityUpgradeLevel = Mathf.Clamp(potionCapacityUpgradeLevel,0,EXPANSION_LIMIT_POTION_SLOTS);
		if(potionCapacityUpgradeLevel == 1) return DEFAULT_POTION_SLOTS + EXTRA_POTION_SLOTS_LEVEL1;
		else if (potionCapacityUpgradeLevel >= 2) return DEFAULT_POTION_SLOTS + EXTRA_POTION_SLOTS_LEVEL2;
		else return DEFAULT_POTION_SLOTS;
	}

	/// <summary>
	/// Makes every item set match the inventory and the current capacity. Powerups that are not
	/// owned or sit past the slot count become NONE, and repeats of an earlier powerup within the
	/// slot range are cleared. Potion counts are zeroed when the potion is not owned, and trimmed
	/// so the running total stays within the potion slots: with 5 slots and counts {3, 0, 4}, id 0
	/// keeps 3 and id 2 is cut to 2.
	/// </summary>
	public static void SanitizeItemSets()
	{
		if (inventory == null || itemSets == null) { return; }

		int itemSlots = GetItemSlots();
		int potionSlots = GetPotionSlots();

		for (int a = 0; a < itemSets.Length; a++)
		{
			if (itemSets[a].powerups != null)
			{
				for (int i = 0; i < itemSets[a].powerups.Length; i++)
				{
					if (itemSets[a].powerups[i] != FPPowerup.NONE)
					{
						// inventory is indexed by the powerup's enum value, so every powerup in a
						// set must have a value below inventory.Length.
						if (inventory[(int)itemSets[a].powerups[i]] <= 0 || i >= itemSlots)
						{
							itemSets[a].powerups[i] = FPPowerup.NONE;
						}
					}
				}
				// Keeps the first copy of a powerup: slots {A, B, A, NONE} become {A, B, NONE,
				// NONE}.
				for (int i = 0; i < Mathf.Min(itemSets[a].powerups.Length, itemSlots) - 1; i++)
				{
					if (itemSets[a].powerups[i] == FPPowerup.NONE) { continue; }
					for (int j = i + 1; j < Mathf.Min(itemSets[a].powerups.Length, itemSlots); j++)
					{
						if (itemSets[a].powerups[i] == itemSets[a].powerups[j]) { itemSets[a].powerups[j] = FPPowerup.NONE; }
					}
				}
			}
			// potionCount adds up the units kept so far in slot order, so earlier potion ids keep
			// their units first when space runs out.
			int potionCount = 0;
			for (int i = 0; i < itemSets[a].activePotions.Length; i++)
			{
				if (itemSets[a].activePotions[i] > 0)
				{
					if (GetPotionInventoryID(i) == FPPowerup.NONE || inventory[(int)GetPotionInventoryID(i)] <= 0)
					{
						itemSets[a].activePotions[i] = 0;
					}
					else
					{
						if (potionCount + itemSets[a].activePotions[i] > potionSlots)
						{
							// When earlier potions already fill every slot this becomes 0, and the
							// clamp keeps the byte cast in range.
							itemSets[a].activePotions[i] = (byte)(Mathf.Clamp(potionSlots - potionCount,0,255));
						}
						potionCount += itemSets[a].activePotions[i];
					}
				}
			}
		}
	}

	/// <summary>
	/// Looks through every entry of the active set's powerups array, including entries past the
	/// current slot count, and needs itemSets to be allocated.
	/// </summary>
	public static bool PowerupEquipped(FPPowerup powerup)
	{
		for (int i = 0; i < itemSets[activeItemSet].powerups.Length; i++)
		{
			if (itemSets[activeItemSet].powerups[i] == powerup) { return true; }
		}
		return false;
	}

	/// <summary>
	/// Formats the date from FPCommon.GetCurrentDateTime as year/month/day, adding zero-padded
	/// hours, minutes and seconds only when the 24-hour flag is set. Returns a placeholder of
	/// question marks when no date is available. Month and day are not zero-padded.
	/// </summary>
	public static string CurrentDate()
	{
		bool isDateTimeAvailable = false;
		bool isTwentyFourHourClock = false;
		DateTime dateTime = FPCommon.GetCurrentDateTime(out isDateTimeAvailable, out isTwentyFourHourClock);

		if (isDateTimeAvailable)
		{
			if (isTwentyFourHourClock)
			{
				return string.Format("{0}/{1}/{2} {3}:{4}'{5}",	dateTime.Year.ToString(),
																dateTime.Month.ToString(),
																dateTime.Day.ToString(),
																dateTime.Hour.ToString("00"),
																dateTime.Minute.ToString("00"),
																dateTime.Second.ToString("00"));
			}
			else
			{
				return string.Format("{0}/{1}/{2}", (dateTime.Year.ToString()),
													(dateTime.Month.ToString()),
													(dateTime.Day.ToString()));
			}
		}
		else
		{
			return "????/??/??";
		}
	}

	/// <summary>
	/// Resets every per-slot field to a fresh adventure with Lilac in slot f; nothing is written
	/// until SaveToFile runs. Badges and options are not reset, because they are shared across
	/// slots. The item set and collectable shapes match the ones Awake builds.
	/// </summary>
	public static void NewGame(byte f)
	{
		fileSlot = f;

		// A versionID above 0 lets SaveToFile write this slot.
		versionID = 1;
		gameMode = FPGameMode.ADVENTURE;
		character = FPCharacterID.LILAC;
		totalCrystals = 0;
		totalCores = 0;
		totalGoldGems = 0;
		totalTiks = 0;
		totalShades = 0;
		totalFlowers = 0;
		timeCapsules = new byte[MAX_TIME_CAPSULES];
		musicTracks = new bool[MAX_MUSIC_TRACKS];
		playTime = 0;
		mapTileReveal = new bool[MAX_MAP_TILES];
		timeRecord = new int[MAX_STAGES];
		timeRank = new byte[MAX_STAGES];
		challengeRecord = new int[MAX_CHALLENGES];
		challengeRank = new byte[MAX_CHALLENGES];
		stageCollectables = new FPStageCollectables[MAX_STAGES];
		for (int i = 0; i < stageCollectables.Length; i++)
		{
			stageCollectables[i].length = 1;
			stageCollectables[i].status = new byte[1];
		}
		inventory = new byte[MAX_ITEMS];
		itemSlotExpansionLevel = 0;
		potionSlotExpansionLevel = 0;
		lastMap = 0;
		lastMapLocation = 0;
		lastEventScene = string.Empty;
		storyFlag = new byte[MAX_STORY_FLAGS];
		npcFlag = new byte[MAX_NPCS];
		npcDialogHistory = new FPDialogHistory[MAX_NPCS];
		arenaUnlock = new bool[MAX_ARENA_UNLOCK];
		galleryUnlock = new bool[MAX_GALLERY_UNLOCK];
		itemSets = new FPItemSet[FPSaveManager.MAX_ITEM_SETS];
		for (int i = 0; i < itemSets.Length; i++)
		{
			itemSets[i].powerups = new FPPowerup[4];
			itemSets[i].activePotions = new byte[9];
		}
		activeItemSet = 0;
		assistGuard = 0;
		assistKnockback = 0;
		assistRevive = 0;
		assistContinue = 0;
	}

	/// <summary>
	/// Writes the per-slot fields to &lt;persistentDataPath&gt;/&lt;f&gt;.json through JsonUtility,
	/// then saves the shared badges. Nothing at all is written, badges included, in cinematic mode,
	/// in demo mode during an adventure, or for slot 0.
	/// </summary>
	public static void SaveToFile(int f)
	{
		// && binds tighter than ||, so this returns for cinematic mode, for demo mode during an
		// adventure, or for slot 0.
		if (gameMode == FPGameMode.CINEMATIC || (demoMode && gameMode == FPGameMode.ADVENTURE || f == 0)) { return; }

		try
		{
			if (versionID > 0)
			{
				PlayerData data = new PlayerData();
				data.versionID = versionID;
				data.gameMode = gameMode;
				data.character = character;
				data.totalCrystals = totalCrystals;
				data.totalCores = totalCores;
				data.totalGoldGems = totalGoldGems;
				data.totalTiks = totalTiks;
				data.totalShades = totalShades;
				data.totalFlowers = totalFlowers;
				data.timeCapsules = timeCapsules;
				data.musicTracks = musicTracks;
				data.playTime = playTime;
				data.mapTileReveal = mapTileReveal;
				data.timeRecord = timeRecord;
				data.timeRank = timeRank;
				data.challengeRecord = challengeRecord;
				data.challengeRank = challengeRank;
				data.stageCollectables = stageCollectables;
				data.inventory = inventory;
				data.itemSlotExpansionLevel = itemSlotExpansionLevel;
				data.potionSlotExpansionLevel = potionSlotExpansionLevel;
				data.lastMap = lastMap;
				data.lastMapLocation = lastMapLocation;
				data.lastEventScene = lastEventScene;
				data.storyFlag = storyFlag;
				data.npcFlag = npcFlag;
				data.npcDialogHistory = npcDialogHistory;
				data.arenaUnlock = arenaUnlock;
				data.galleryUnlock = galleryUnlock;
				data.itemSets = itemSets;
				data.activeItemSet = activeItemSet;
				data.assistGuard = assistGuard;
				data.assistKnockback = assistKnockback;
				data.assistRevive = assistRevive;
				data.assistContinue = assistContinue;

				bool isDateTimeAvailable = false;
				bool isTwentyFourHourClock = false;
				DateTime dateTime = FPCommon.GetCurrentDateTime(out isDateTimeAvailable, out isTwentyFourHourClock);
				// Date parts are -1 when no date is available. The hour, minute and second are
				// also -1 when the 24-hour flag is off.
				data.fileDateYear = isDateTimeAvailable ? dateTime.Year : -1;
				data.fileDateMonth = isDateTimeAvailable ? dateTime.Month : -1;
				data.fileDateDay = isDateTimeAvailable ? dateTime.Day : -1;
				data.fileDateHour = isDateTimeAvailable && isTwentyFourHourClock ? dateTime.Hour : -1;
				data.fileDateMinute = isDateTimeAvailable && isTwentyFourHourClock ? dateTime.Minute : -1;
				data.fileDateSecond = isDateTimeAvailable && isTwentyFourHourClock ? dateTime.Second : -1;

				string saveStr = JsonUtility.ToJson(data);
				byte[] saveByte = new System.Text.UTF8Encoding().GetBytes(saveStr);
				// FileMode.Create truncates any existing file, and the buffer is sized to the
				// whole payload so one Write covers it. WriteThrough and the Flush push the bytes
				// out before the stream closes.
				using (System.IO.FileStream fileSS = new System.IO.FileStream(Application.persistentDataPath + "/" + f + ".json", System.IO.FileMode.Create, System.IO.FileAccess.Write, System.IO.FileShare.Read, saveByte.Length, System.IO.FileOptions.WriteThrough))
				{
					fileSS.Write(saveByte, 0, saveByte.Length);
					fileSS.Flush();
				}
			}
		}
		catch (Exception e)
		{
			// Errors are logged but not rethrown, so a failed slot save still reaches
			// SaveGlobalData below.
			Debug.LogError(string.Format("An exception of type '{0}' has been caught when saving data into savefile {3}!" + '\n' + "Message: {1}" + '\n' + "Stack Trace: {2}", e.GetType().Name, e.Message, e.StackTrace, f));
		}

		// Badges are saved after every non-skipped slot save, even when the slot write failed or
		// versionID was 0.
		SaveGlobalData();
	}

	/// <summary>
	/// Replaces the per-slot fields from &lt;f&gt;.json when that file exists; a missing file
	/// leaves the current state as it is. A failure partway through is logged, and fields assigned
	/// before the error keep their new values while the rest keep their old ones.
	/// </summary>
	public static void LoadFromFile(int f)
	{
		if (System.IO.File.Exists(Application.persistentDataPath + "/" + f + ".json"))
		{
			try
			{
				string saveStr = string.Empty;
				using (System.IO.StreamReader sr = new System.IO.StreamReader(Application.persistentDataPath + "/" + f + ".json", System.Text.Encoding.UTF8))
				{
					saveStr = sr.ReadToEnd();
				}
				PlayerData data = JsonUtility.FromJson<PlayerData>(saveStr);

				versionID = data.versionID;
				gameMode = data.gameMode;
				character = data.character;
				totalCrystals = data.totalCrystals;
				totalCores = data.totalCores;
				totalGoldGems = data.totalGoldGems;
				totalTiks = data.totalTiks;
				totalShades = data.totalShades;
				totalFlowers = data.totalFlowers;
				// Arrays are padded to the current MAX_* sizes, so a file saved with shorter
				// arrays loads with the new entries zeroed.
				timeCapsules = ExpandByteArray(data.timeCapsules, MAX_TIME_CAPSULES);
				musicTracks = ExpandBoolArray(data.musicTracks, MAX_MUSIC_TRACKS);
				playTime = data.playTime;
				mapTileReveal = ExpandBoolArray(data.mapTileReveal, MAX_MAP_TILES);
				timeRecord = ExpandIntArray(data.timeRecord, MAX_STAGES);
				timeRank = ExpandByteArray(data.timeRank, MAX_STAGES);
				challengeRecord = ExpandIntArray(data.challengeRecord, MAX_CHALLENGES);
				challengeRank = ExpandByteArray(data.challengeRank, MAX_CHALLENGES);
				// stageCollectables and itemSets are taken as stored, without padding or checks.
				stageCollectables = data.stageCollectables;
				inventory = ExpandByteArray(data.inventory, MAX_ITEMS);
				itemSlotExpansionLevel = data.itemSlotExpansionLevel;
				potionSlotExpansionLevel = data.potionSlotExpansionLevel;
				lastMap = data.lastMap;
				lastMapLocation = data.lastMapLocation;
				lastEventScene = data.lastEventScene;
				storyFlag = ExpandByteArray(data.storyFlag, MAX_STORY_FLAGS);
				npcFlag = ExpandByteArray(data.npcFlag, MAX_NPCS);
				npcDialogHistory = ExpandNPCDialogHistory(data.npcDialogHistory, MAX_NPCS);
				arenaUnlock = ExpandBoolArray(data.arenaUnlock, MAX_ARENA_UNLOCK);
				galleryUnlock = ExpandBoolArray(data.galleryUnlock, MAX_GALLERY_UNLOCK);
				itemSets = data.itemSets;
				activeItemSet = data.activeItemSet;
				assistGuard = data.assistGuard;
				assistKnockback = data.assistKnockback;
				assistRevive = data.assistRevive;
				assistContinue = data.assistContinue;
				// lastBadgeObtained resets on every load instead of being read from the file.
				lastBadgeObtained = 0;
			}
			catch (Exception e)
			{
				Debug.LogError(string.Format("An exception of type '{0}' has been caught when loading savefile {3} data!" + '\n' + "Message: {1}" + '\n' + "Stack Trace: {2}", e.GetType().Name, e.Message, e.StackTrace, f));
			}
		}
	}

	/// <summary>
	/// Removes only the slot's file; the badges in global.json remain.
	/// </summary>
	public static void DeleteFile(int f)
	{
		if (System.IO.File.Exists(Application.persistentDataPath + "/" + f + ".json"))
		{
			System.IO.File.Delete(Application.persistentDataPath + "/" + f + ".json");
		}
	}

	/// <summary>
	/// Writes only the badges array to global.json, replacing the whole file. All slots share it.
	/// </summary>
	public static void SaveGlobalData()
	{
		// Badges are written to global.json except in cinematic mode.
		if (gameMode != FPGameMode.CINEMATIC)
		{
			try
			{
				GlobalData data = new GlobalData();
				data.badges = badges;

				string saveStr = JsonUtility.ToJson(data);
				byte[] saveByte = new System.Text.UTF8Encoding().GetBytes(saveStr);
				using (System.IO.FileStream fileSS = new System.IO.FileStream(Application.persistentDataPath + "/global.json", System.IO.FileMode.Create, System.IO.FileAccess.Write, System.IO.FileShare.Read, saveByte.Length, System.IO.FileOptions.WriteThrough))
				{
					fileSS.Write(saveByte, 0, saveByte.Length);
					fileSS.Flush();
				}
			}
			catch (Exception e)
			{
				Debug.LogError(string.Format("An exception of type '{0}' has been caught when saving global data!" + '\n' + "Message: {1}" + '\n' + "Stack Trace: {2}", e.GetType().Name, e.Message, e.StackTrace));
			}
		}
	}

	/// <summary>
	/// Replaces badges only when the file reads and parses without error, padding it to MAX_BADGES;
	/// otherwise the array allocated in Awake stays.
	/// </summary>
	public static void LoadGlobalData()
	{
		if (System.IO.File.Exists(Application.persistentDataPath + "/global.json"))
		{
			try
			{
				string saveStr = string.Empty;
				using (System.IO.StreamReader sr = new System.IO.StreamReader(Application.persistentDataPath + "/global.json", System.Text.Encoding.UTF8))
				{
					saveStr = sr.ReadToEnd();
				}
				GlobalData data = JsonUtility.FromJson<GlobalData>(saveStr);

				// A file with fewer badge entries loads with the newer badges zeroed, meaning not
				// earned.
				badges = ExpandByteArray(data.badges, MAX_BADGES);
			}
			catch (Exception e)
			{
				Debug.LogError(string.Format("An exception of type '{0}' has been caught when loading global data!" + '\n' + "Message: {1}" + '\n' + "Stack Trace: {2}", e.GetType().Name, e.Message, e.StackTrace));
			}
		}
	}

	/// <summary>
	/// Writes the options under fixed key names that LoadPrefs reads back, storing the byte options
	/// as ints.
	/// </summary>
	public static void SavePrefs()
	{
		IniFile o = new IniFile("settings");
		o.Set("Volume SFX", volumeSfx);
		o.Set("Volume Music", volumeMusic);
		o.Set("Volume Voices", volumeVoices);
		o.Set("Screen Size", (int)screenSize);
		o.Set("Screen Filtering", (int)screenFiltering);
		o.Set("Auto Zoom", (int)autoZoom);
		o.Set("Text Animation", (int)textAnimation);
		o.Set("VSync", (int)vSync);
		o.Set("Target FPS", targetFPS);
		o.Set("Show Guide", (int)showGuide);
		o.Set("Button Type", (int)buttonType);
		o.Save("settings");
	}

	/// <summary>
	/// Each Get takes a fallback used when the key is missing; the fallbacks match the field
	/// defaults. Results are cast to byte, including targetFPS before it is stored back as an int.
	/// </summary>
	public static void LoadPrefs()
	{
		IniFile o = new IniFile("settings");
		o.Load("settings");
		volumeSfx = o.Get("Volume SFX", 0.50f);
		volumeMusic = o.Get("Volume Music", 0.50f);
		volumeVoices = o.Get("Volume Voices", 1.00f);
		screenSize = (byte)o.Get("Screen Size", 2);
		screenFiltering = (byte)o.Get("Screen Filtering", 0);
		autoZoom = (byte)o.Get("Auto Zoom", 1);
		textAnimation = (byte)o.Get("Text Animation", 1);
		vSync = (byte)o.Get("VSync", 1);
		targetFPS = (byte)o.Get("Target FPS", 0);
		showGuide = (byte)o.Get("Show Guide", 1);
		buttonType = (byte)o.Get("Button Type", 0);
	}
}
