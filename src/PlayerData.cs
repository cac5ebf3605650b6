using UnityEngine;

/// <summary>
/// Fixed array sizes are part of the saved layout; resizing one changes what older files contain,
/// so versionID is the only stored value available for telling layouts apart.
/// </summary>
[System.Serializable] // We need this line so that we can later transform the data.
class PlayerData
{
	public float versionID = 0; // This serves no purpose but to offer a check to see if the game data is out-of-date.

	public FPGameMode		gameMode;
	public FPCharacterID	character;

	//Stage Data
	public byte[]					timeCapsules				= new byte[13]; //13 Collectable crystals at the end of levels
	public int						totalCrystals;						//Amount of AP crystals collected
	public int 						totalCores;							//Amount of core energy collected
	public int 						totalGoldGems;						//Amount of gold gems collected
	public int						totalTiks;							//Amount of Tik tiks collected
	public int						totalShades;						//Amount of Shade guns collected
	public int						totalFlowers;						//Amount of mission flowers collected
	public double 					playTime;							//Total play-time of the save game in seconds
	/// <summary>
	/// Not initialised here, so this stays null until something assigns it.
	/// </summary>
	public FPStageCollectables[]	stageCollectables;					//All of the collectable-related globals, stored in a single array
	public bool[]					musicTracks					= new bool[90];
	public bool[]					mapTileReveal				= new bool[99];	//Only reveals the map as the player progresses

	public byte	itemSlotExpansionLevel;		//Increases the potion capacity of the Item Box
	public byte	potionSlotExpansionLevel;	//Gains additional potion slots as the player expands their amount of item slots

	public int	lastMap;		//Indicates the map that this save was last used on
	public int	lastMapLocation;//Indicates the point on the overworld map where this file was last saved
	/// <summary>
	/// May be null on a freshly created file, since no default is given.
	/// </summary>
	public string lastEventScene; // The event the player was on before quitting. This is used when the player accesses the Pause Sub-Menu

	//Records
	public int[]	timeRecord		= new int[40];		//Used to store the player best times for each time trial
	public byte[]	timeRank		= new byte[40];		//Stores the ranks achieved for each time trial
	public int[] 	challengeRecord	= new int[99];		//Stores the highest scores achieved for EXP values
	public byte[]	challengeRank	= new byte[99];		//Stores the ranks achieved for each challenge mission

	//Inventory Items
	public byte[]		inventory	= new byte[50];		//Stores item stock

	//Assist Options
	public byte	assistGuard;
	public byte	assistKnockback;
	public byte	assistRevive;
	public byte	assistContinue;

	//Flags
	public byte[]	storyFlag		= new byte[51];		//Used to store event specific flags
	public byte[]	npcFlag			= new byte[118];	//Used to store character-specific flags which this character will check when interacting with a player
	/// <summary>
	/// The 118 entries start as default values, not created objects; keep the length matched with
	/// npcFlag, which is indexed per character the same way.
	/// </summary>
	public FPDialogHistory[]	npcDialogHistory		= new FPDialogHistory[118];	//Used to store dialog-specific flags which this character will check when interacting with a player

	//Gallery
	public bool[]		arenaUnlock		= new bool[30];		//A boolean array which tells the player whether an enemy has been unlocked or not
	public bool[]		galleryUnlock	= new bool[150];	//A boolean array which tells the player whether an item has been unlocked or not

	//Item Sets
	public int	activeItemSet;		//Determines which of the item sets will be used as the player's starting inventory

	/// <summary>
	/// The four slots start as default values; activeItemSet should stay within 0 to 3 to index
	/// this array.
	/// </summary>
	public FPItemSet[]	itemSets	= new FPItemSet[4];	//An array of 4 item sets which the player can save for use at any point.
	
	//File Info
	public int	fileDateYear;
	public int	fileDateMonth;
	public int	fileDateDay;
	public int	fileDateHour;
	public int	fileDateMinute;
	public int	fileDateSecond;
}
