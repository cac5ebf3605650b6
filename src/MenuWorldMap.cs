/*
 * Runs an overworld map screen in which a player icon walks between linked locations, opens stage,
 * pause, mission and cutscene menus, and moves between several map screens. Start builds the map
 * arrays, applies story-flag requirement changes, draws roads and "new" markers for every map,
 * picks the character sprite set and music, and may start a fade to a story scene. Each frame,
 * Update calls whichever State_ method is stored in state: State_Default reads input,
 * State_Walking moves the icon, State_MapTransition swaps maps, State_Camera scrolls freely and
 * State_WaitForMenu idles until a spawned menu is destroyed. currentMap and currentLocation index
 * renderedMap throughout and are written to FPSaveManager before any menu opens. Locks are read
 * from FPSaveManager.storyFlag, where most checks need a value above 1 to treat a path or location
 * as open.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MenuWorldMap : MonoBehaviour {
	//Main Variables
	public FPObjectState state;
	
	//Map(Screens) To Load
	[Header("Map Settings")]
	public FPMapScreen[] mapScreens;
	/// <summary>
	/// Filled in Start from each mapScreens entry; renderedMap later points at this same array, so
	/// edits made through either name are seen through both.
	/// </summary>
	private FPMap[] maps;
	
	//Player's icon on map
	public GameObject playerIcon;
	
	/// <summary>
	/// Laid out as frame * 4 + playerSpriteSet, so the four character sets are interleaved; frames
	/// 0 to 11 are the idle cycle and frames 12 to 15 the walk cycle.
	/// </summary>
	public Sprite[] playerSprite;
	
	//prefab for road path
	public GameObject[] pfRoad;
	/// <summary>
	/// Each prefab here is instantiated once for every road drawn by DrawRoadDots.
	/// </summary>
	public LineRenderer[] pfRoadLine;
	
	//Speed of Player walking on map
	public float playerWalkSpeed;
	
	//Text stuff
	public GameObject textHeader;
	/// <summary>
	/// Shows the name of the location under the icon, or nothing while that location's requirement
	/// is unmet.
	/// </summary>
	public MenuText textLocation;
	/// <summary>
	/// Shows the time record for stage and battle locations, "Hub" for hubs, or nothing.
	/// </summary>
	public MenuText textRecord;
	public GameObject cameraBorder;
	
	//Map for use in gameplay
	private FPMap[] renderedMap;
	
	[Header("Map Events")]
	public FPMapRequirementChanger[] mapEvent;
	/// <summary>
	/// Indexed by an EXIT_PROMPT location's own requirement flag index, so it needs an entry at
	/// every such index.
	/// </summary>
	public string[] missionConfirmScenes;
	
	[Header("Map Sprites")]
	//Sprites to be applied to locations on map per stage type
	public Sprite[] mapSprites;
	/// <summary>
	/// Base index of each location type's sprite pair in mapSprites; ChangeIconSprite adds 0 for
	/// the normal sprite and 1 for the selected one, so a selected hub uses mapSprites[3].
	/// </summary>
	private const int SPRITE_STAGE = 0;
	private const int SPRITE_HUB = 2;
	private const int SPRITE_BATTLE = 4;
	
	//Extra icons
	public GameObject newIcon;
	
	/// <summary>
	/// Three HUD slots, filled by State_Default in order: time record, music disc, chest item.
	/// </summary>
	public SpriteRenderer[] hudCollectibles;
	/// <summary>
	/// Used in pairs of unearned and earned: 0 and 1 for the time record, 2 and 3 for the disc, 4
	/// and 5 for the chest.
	/// </summary>
	public Sprite[] hudCollectibleSprites;
	
	
	//Menu stuff
	[Header("Menu Settings")]
	public MenuWorldMapConfirm menuConfirm;
	public MenuGlobalPause menuPause;
	public CutsceneDialog menuCutscene;
	public MenuMission menuMissionSelectA;
	public MenuMission menuMissionSelectB;
	public MenuBasic menuMissionConfirm;
	
	//Dialog stuff
	[Header("Dialog Settings")]
	public FPDialog dialogSystem;
	public PlayerDialog dialogBox;
	/// <summary>
	/// Both arrays are indexed by a location's stageID in SearchForDialog; locations whose stageID
	/// is past the end get no dialog.
	/// </summary>
	public FPMapDialog[] menuDialog;
	public FPMapDialog[] hubDialog;
	/// <summary>
	/// Scanned once per scene load by CutsceneCheck.
	/// </summary>
	public FPCutscene[] cutscenes;
	
	/// <summary>
	/// Column indices into each DialogCall's characters array; BIKECAROL shares the D_CAROL column.
	/// </summary>
	private const int D_LILAC = 0;
	private const int D_CAROL = 1;
	private const int D_MILLA = 2;
	private const int D_NEERA = 3;
	
	//Time Capsule stuff
	
	[Header("Time Capsules")]
	public int[] timeCapsuleMaps;
	public int[] timeCapsuleLocations;
	
	//Audio stuff
	[Header("Sfx Settings")]
	public AudioClip sfxWalk;
	public AudioClip sfxStage;
	
	//Debug stuff
	[Header("Debug")]
	public bool debugMode;
	public int debugLastMap;
	public int debugLastMapLocation;
	public byte[] debugStoryFlag;
	public int[] debugTimeRecord;
	public byte[] debugTimeRank;
	public bool[] debugMusicTracks;
	public byte[] debugTimeCapsules;
	public FPCharacterID character;
	public int crystals;
	public int goldGems;
	public bool muteMusic;
	/// <summary>
	/// Runs in Start regardless of debugMode: every story flag equal to 1 is raised to 2, which
	/// opens every path and location gated on a value above 1.
	/// </summary>
	public bool skipPathCreation;
	
	/// <summary>
	/// Stored in lastDirection so that, on reaching a skipIfLocked location, State_Walking knows
	/// which skip target to continue to.
	/// </summary>
	const int DIR_UP = 0;
	const int DIR_DOWN = 1;
	const int DIR_LEFT = 2;
	const int DIR_RIGHT = 3;
	
	/// <summary>
	/// Indices into pfRoad.
	/// </summary>
	const int ROAD_CORNER = 0;
	const int ROAD_DOT = 1;
	
	
	//Player stuff
	private int playerSpriteSet = 4;
	private SpriteRenderer playerSpriteRenderer;
	private SpriteRenderer playerShadowRenderer;
	/// <summary>
	/// Fractional frame counter: it grows without limit while idle, where SetPlayerSprite wraps it
	/// with % 12, and wraps at 4 while walking.
	/// </summary>
	private float animTimer = 0;
	/// <summary>
	/// Grows by playerWalkSpeed each walking frame; every 15 units one dust object is spawned.
	/// </summary>
	private float dustTimer = 0;
	
	//Current location
	private int currentMap = 1;
	/// <summary>
	/// Index into renderedMap[currentMap].locations; walking changes it at once, before the icon
	/// arrives.
	/// </summary>
	private int currentLocation;
	
	//Flags
	private bool vehicleMode = false;
	/// <summary>
	/// These two flags keep the start sound of a leg from playing again when skipIfLocked chains
	/// legs; both are cleared on arrival.
	/// </summary>
	private bool flightSound =false;
	private bool walkSound =false;
	
	/// <summary>
	/// Stays -1 until the first move; Walk skips its vehicle test while it is -1.
	/// </summary>
	private int previousLocation = -1;
	
	//movement info
	private Vector3 startPoint;
	private Vector3 endPoint;
	/// <summary>
	/// Reused by several states: progress from 0 to 1 while walking, elapsed frame units up to 24
	/// in a map transition, and scroll speed up to 5 in camera mode.
	/// </summary>
	private float movementTimer = 0;
	
	//badge check mini timer
	private float badgeCheckTimer = 0;
	
	private AudioClip currentBGM;
	
	private int lastDirection;
	
	//Road Map
	private GameObject[] roadMap;
	
	/// <summary>
	/// Lifts the player icon 12 units above the location icon it stands on.
	/// </summary>
	Vector3 playerOffset = new Vector3(0, 12, 0);
	
	bool skipLocation;
	/// <summary>
	/// Set once CutsceneCheck has run, or when StoryFlagCheck opens a mission menu, which skips the
	/// cutscene check for this scene.
	/// </summary>
	bool cutsceneCheck;
	/// <summary>
	/// State_WaitForMenu returns to State_Default once this becomes null; Unity's == null is true
	/// for a destroyed object, so the menu ending itself is the signal.
	/// </summary>
	GameObject targetMenu;
	
	//=====
	
	void Start () {
		
		debugMode = false;//disable debug on release
		
		if(FPSaveManager.gameMode == FPGameMode.ADVENTURE) {
			debugMode = false; 
		}
		
		// Copies each screen's map so the rest of the code can index maps by screen number.
		maps = new FPMap[mapScreens.Length];
		
		//Configure a map array for the spawner to use, this can be configured in the inspector.
		for(int i = 0; i < mapScreens.Length; i++) {
			maps[i] = mapScreens[i].map;
		}
		
		// Filled by Draw_Roads, one entry per map screen.
		roadMap = new GameObject[mapScreens.Length];
		
		// Set before StoryFlagCheck so a mission menu opened there can replace it with
		// State_WaitForMenu.
		state = State_Default;
		
		//sloppy debug thing
		if(debugMode == true && FPSaveManager.debugStageID == 0) {
			currentMap = debugLastMap;
			currentLocation = debugLastMapLocation;
			
			FPSaveManager.lastMap = debugLastMap;
			FPSaveManager.lastMapLocation = debugLastMapLocation;
			FPSaveManager.storyFlag = debugStoryFlag;
			
			FPSaveManager.character = character;
			
			FPSaveManager.timeRecord = debugTimeRecord;
			FPSaveManager.timeRank = debugTimeRank;
			
			for(int i = 0; i < Mathf.Min(FPSaveManager.musicTracks.Length, debugMusicTracks.Length); i++) {
				FPSaveManager.musicTracks[i] = debugMusicTracks[i];
			}
			
			FPSaveManager.totalCrystals = crystals;
			FPSaveManager.totalGoldGems = goldGems;
			
			FPSaveManager.timeCapsules = debugTimeCapsules;
		}else{
			// A saved map index of 0 or less is raised to 1, so the map at index 0 is never
			// entered from a save.
			currentMap = Mathf.Max(FPSaveManager.lastMap, 1);
			currentLocation = FPSaveManager.lastMapLocation;
			
			//Make sure we reset this.
			FPSaveManager.lastEventScene = string.Empty;
			FPSaveManager.SaveToFile(FPSaveManager.fileSlot);
		}
		
		// Same array reference as maps, not a copy.
		renderedMap = maps;
		
		// Events are applied in array order, so when two events target the same location the later
		// one's requirements win. This has to run before Draw_Roads, which reads the requirements.
		if(mapEvent.Length > 0) {
			for(int i = 0; i < mapEvent.Length; i++) {
				if(FPSaveManager.storyFlag[mapEvent[i].storyFlag] >= mapEvent[i].storyFlagValue) {
					renderedMap[mapEvent[i].mapToChange].locations[mapEvent[i].locationToChange].requirements = mapEvent[i].newRequirements;
				}
			}
		}
		
		// Runs before roads are drawn and before the character sprite is chosen; it may already
		// put the map into State_WaitForMenu.
		StoryFlagCheck();
		
		//unlocks EVERYTHING, only use for debug!
		if(skipPathCreation) {
			for(int i = 0; i < FPSaveManager.storyFlag.Length; i++) {
				if(FPSaveManager.storyFlag[i] == 1) {
					FPSaveManager.storyFlag[i] = 2;
				}
			}
		}
		
		// Relies on the icon having at least two SpriteRenderers in child order: the first draws
		// the character and the second its shadow.
		playerSpriteRenderer = playerIcon.GetComponentsInChildren<SpriteRenderer>()[0];
		playerShadowRenderer = playerIcon.GetComponentsInChildren<SpriteRenderer>()[1];
		
		
		// Maps each character to its column in playerSprite; BIKECAROL uses CAROL's set, and
		// characters not listed keep 4.
		switch(FPSaveManager.character) {
			default :
				playerSpriteSet = 4;
				break;
				
			case FPCharacterID.LILAC :
				playerSpriteSet = 0;
				break;
				
			case FPCharacterID.CAROL :
				playerSpriteSet = 1;
				break;
			
			case FPCharacterID.BIKECAROL :
				playerSpriteSet = 1;
				break;
				
			case FPCharacterID.MILLA :
				playerSpriteSet = 2;
				break;
				
			case FPCharacterID.NEERA :
				playerSpriteSet = 3;
				break;
		}
		
		// Starting on a listed vehicle location shows the vehicle sprite from the first frame.
		for(int i = 0; i < renderedMap[currentMap].vehicleLocations.Length; i++) {
			if(renderedMap[currentMap].vehicleLocations[i] == currentLocation) {
				vehicleMode = true;
				break;
			}
		}
		
		// Only the current map's object is switched on here; State_MapTransition switches maps
		// later.
		renderedMap[currentMap].mapObj.SetActive(true);
		
		// Remembered so later map changes restart the music only when the new map's track differs.
		currentBGM = renderedMap[currentMap].music;
		
		if(!muteMusic) {
			FPAudio.PlayMusic(currentBGM);
		}
		
		//Draw roads
		for(int i = 0; i < maps.Length; i++) {
			Draw_Roads(i);
		}
		
		// Add in the pipis.
		if(FPSaveManager.storyFlag[47] == 0 && FPSaveManager.storyFlag[46] > 0)
		{
			int pipisCount = 0;
			
			for (int i = 0; i < FPSaveManager.timeCapsules.Length; ++i)
			{
				if (FPSaveManager.timeCapsules[i] > 0)
				{
					pipisCount += 1;
				}
			}

			if(pipisCount >= 13)
			{
				for(int i = 0; i < timeCapsuleMaps.Length; i++) {
					GameObject newIconObject = Instantiate(newIcon);
					newIconObject.transform.parent = mapScreens[timeCapsuleMaps[i]].map.locations[timeCapsuleLocations[i]].icon.transform;
					newIconObject.transform.localPosition = new Vector3(0, 0, -1);
				}
			}
		}
		
		
		//Always set the gameMode variable to Adventure when a player has finally entered Adventure mode.
		FPSaveManager.gameMode = FPGameMode.ADVENTURE;
		
		// While flag 18 is unset, 11 star cards start a fade to one story scene; once flag 18 is
		// set and while flag 37 is unset, 23 cards start a fade to another. Each fade happens only
		// if the checked scene can be loaded, and it records the scene in lastEventScene.
		if(FPSaveManager.storyFlag[18] <= 0) {
			// We are playing a story arc.
			
			// If we're at the end of a story arc, play the Globe Opera cutscene.
			if(FPSaveManager.TotalStarCards() == 11 &&
				Application.CanStreamedLevelBeLoaded("GlobeOpera1")) {
					FPScreenTransition transition = GameObject.Find("Screen Transition").GetComponent<FPScreenTransition>();
				
				transition.transitionType = FPTransitionTypes.FADE_OUT;
				transition.transitionSpeed = 1;
				transition.sceneToLoad = "Cutscene_RoyalPalace_Globe";
				transition.SetTransitionColor(0, 0, 0);
				transition.BeginTransition();
				
				FPAudio.StopMusic();
				
				FPSaveManager.lastEventScene = transition.sceneToLoad;
			}
		} else if (FPSaveManager.storyFlag[37] <= 0) {
			if (FPSaveManager.TotalStarCards() == 23 && Application.CanStreamedLevelBeLoaded("GravityBubble")) {
				FPScreenTransition transition = GameObject.Find("Screen Transition").GetComponent<FPScreenTransition>();
				
				transition.transitionType = FPTransitionTypes.FADE_OUT;
				transition.transitionSpeed = 1;
				transition.sceneToLoad = "AdventureSquare";
				transition.SetTransitionColor(0, 0, 0);
				transition.BeginTransition();
				
				FPAudio.StopMusic();
				
				FPSaveManager.lastEventScene = transition.sceneToLoad;
			}
		}
		
		FPSaveManager.BadgeOnlineSync();
	}
	
	//=====
	
	void Update () {
		//Allow the menu to update input.
		if(FPStage.state != FPStageState.STATE_PAUSED && state != State_WaitForMenu) {
			// Input is not polled while the stage is paused or while a spawned menu is active.
			FPStage.UpdateMenuInput();
		}
		
		//Updates the current object's object state function.
		if (FPStage.objectsRegistered && state != null)
			state();
		
		// Camera follow outside camera mode, clamped between -yCenter at the top and -mapHeight +
		// ySize/2 at the bottom. With yCenter 120, ySize 240 and mapHeight 720, an icon at y -50
		// gives max(-50, -600) = -50, then min(-120, -50) = -120; an icon at -700 gives -600.
		if(state != State_Camera) {
			FPCamera.stageCamera.ypos = Mathf.Min(-FPCamera.stageCamera.yCenter, Mathf.Max(playerIcon.transform.position.y, -renderedMap[currentMap].mapHeight + FPCamera.stageCamera.ySize * 0.5f));
		}
	}
	
	/// <summary>
	/// Chooses the icon sprite from vehicleMode, the walking flag and animTimer, and sets the
	/// shadow and bob offset that go with it.
	/// </summary>
	void SetPlayerSprite(bool walking = false) {
		if(vehicleMode) {
			// Vehicle sprite 1 is used for both Carol IDs and sprite 0 for every other character.
			switch(FPSaveManager.character) {
				default :
					playerSpriteRenderer.sprite = renderedMap[currentMap].vehicle[0];
					break;
					
				case FPCharacterID.CAROL :
				case FPCharacterID.BIKECAROL :
					playerSpriteRenderer.sprite = renderedMap[currentMap].vehicle[1];
					break;
			}
			
			// A water vehicle has no shadow; any other vehicle bobs 4 units up and down with the
			// platform timer and copies its sprite into the shadow.
			if(renderedMap[currentMap].waterVehicle) {
				playerShadowRenderer.sprite = null;
				playerSpriteRenderer.transform.localPosition = new Vector3(0, 0, 0);
			}else{
				playerShadowRenderer.sprite = playerSpriteRenderer.sprite;
				playerSpriteRenderer.transform.localPosition = new Vector3(0, Mathf.Sin(Mathf.PI / 180 * FPStage.platformTimer * 2) * 4, 0);
			}
			
		}else{
			if(walking) {//12 is the first frame of the walking animation
				// State_Walking wraps animTimer below 4, so this covers frames 12 to 15; for Carol
				// (set 1) with animTimer 2.7, (int)14.7 is 14 and the index is 14 * 4 + 1 = 57.
				playerSpriteRenderer.sprite = playerSprite[(int)(12 + animTimer) * 4 + playerSpriteSet];//index of Lilac walking right is 48 + walk animation frame with 4 total frames
				playerShadowRenderer.sprite = null;
				playerSpriteRenderer.transform.localPosition = new Vector3(0, 0, 0);
			}else{
				// Idle frames cycle through 0 to 11; Lilac (set 0) with animTimer 13.5 gives 13.5
				// % 12 = 1.5, frame 1, index 4.
				playerSpriteRenderer.sprite = playerSprite[(int)(animTimer % 12) * 4 + playerSpriteSet];
				playerShadowRenderer.sprite = null;
				playerSpriteRenderer.transform.localPosition = new Vector3(0, 0, 0);
			}
		}
	}
	
	void State_Default() {
		// The icon is snapped to its location every frame, so any leftover position from walking
		// is corrected.
		playerIcon.transform.position = renderedMap[currentMap].locations[currentLocation].icon.transform.position + playerOffset;
		
		animTimer += 0.15f * FPStage.deltaTime;
		SetPlayerSprite();
		
		FPMapLocation current = renderedMap[currentMap].locations[currentLocation];
		
		// A negative self requirement always hides the name, a positive one hides it until that
		// flag exceeds 1, and 0 always shows it.
		if(current.requirements.self < 0) {
			textLocation.textMesh.text = string.Empty;
		}else if(current.requirements.self > 0 && FPSaveManager.storyFlag[current.requirements.self] <= 1) {
			textLocation.textMesh.text = string.Empty;
		}else{
			textLocation.textMesh.text = current.icon.paragraph[0];
		}
		
		if(current.type == FPMapLocationType.STAGE || current.type == FPMapLocationType.BATTLE && (current.requirements.self == 0 || FPSaveManager.storyFlag[current.requirements.self] > 1)) {
			//HUD - time record
			textRecord.textMesh.text = FPStage.TimeToString(FPSaveManager.timeRecord[current.pointers.stageID]);
			// Any recorded time above 0 counts as earned.
			if(FPSaveManager.timeRecord[current.pointers.stageID] > 0) {
				hudCollectibles[0].sprite = hudCollectibleSprites[1];
			}else{
				hudCollectibles[0].sprite = hudCollectibleSprites[0];
			}
			
			//HUD - secret disc record
			if(current.pointers.hudVinylID <= -1) {
				hudCollectibles[1].sprite = null;
			}else if(current.pointers.hudVinylID > -1 && FPSaveManager.musicTracks[current.pointers.hudVinylID + 1] == true) {
				hudCollectibles[1].sprite = hudCollectibleSprites[3];
			}else{
				hudCollectibles[1].sprite = hudCollectibleSprites[2];
			}
			
			//HUD - chest record
			if(current.pointers.hudChestItem == FPPowerup.NONE) {
				hudCollectibles[2].sprite = null;
			}else if(current.pointers.hudChestItem != FPPowerup.NONE && FPSaveManager.inventory[(int)current.pointers.hudChestItem] > 0) {
				hudCollectibles[2].sprite = hudCollectibleSprites[5];
			}else{
				hudCollectibles[2].sprite = hudCollectibleSprites[4];
			}
		}else if(current.type == FPMapLocationType.HUB) {
			textRecord.textMesh.text = "Hub";
			
			// Only a hub with stageID 4 shows a record, read from challengeRecord[4]; other hubs
			// show nothing in that slot.
			if(current.pointers.stageID != 4) {
				hudCollectibles[0].sprite = null;
			}else if(current.pointers.stageID == 4 && FPSaveManager.challengeRecord[4] > 0) {
				hudCollectibles[0].sprite = hudCollectibleSprites[1];
			}else{
				hudCollectibles[0].sprite = hudCollectibleSprites[0];
			}
			
			hudCollectibles[1].sprite = null;
			hudCollectibles[2].sprite = null;
		}else{
			textRecord.textMesh.text = string.Empty;
			
			hudCollectibles[0].sprite = null;
			hudCollectibles[1].sprite = null;
			hudCollectibles[2].sprite = null;
		}
		
		// The standing location gets its selected sprite every frame; moving away puts back the
		// normal sprite with offset 0.
		ChangeIconSprite(current, 1);
		
		// Cutscene check
		if(!cutsceneCheck)
		{
			CutsceneCheck();
		}
		else if (badgeCheckTimer > 0 && badgeCheckTimer < 25)
		{
			badgeCheckTimer += FPStage.deltaTime;
			
			// Crossing 25 runs every badge check once; the timer then stays at or above 25, so the
			// block does not repeat.
			if (badgeCheckTimer >= 25)
			{
				FPSaveManager.BadgeCheck(FPSaveManager.BADGE_CLASSICUNLOCK);
				
				FPSaveManager.BadgeCheck(FPSaveManager.BADGE_ALLCHARMS);
				FPSaveManager.BadgeCheck(FPSaveManager.BADGE_ALLITEMS);
				FPSaveManager.BadgeCheck(FPSaveManager.BADGE_ALLSTONES);
				FPSaveManager.BadgeCheck(FPSaveManager.BADGE_MUSIC);
				FPSaveManager.BadgeCheck(FPSaveManager.BADGE_CORDELIA);
				

				switch(FPSaveManager.character)
				{
					case FPCharacterID.LILAC:
						FPSaveManager.BadgeCheck(FPSaveManager.BADGE_LILACMASTER);
						break;
					case FPCharacterID.CAROL:
					case FPCharacterID.BIKECAROL:
						FPSaveManager.BadgeCheck(FPSaveManager.BADGE_CAROLMASTER);
						break;
					case FPCharacterID.MILLA:
						FPSaveManager.BadgeCheck(FPSaveManager.BADGE_MILLAMASTER);
						break;
					case FPCharacterID.NEERA:
						FPSaveManager.BadgeCheck(FPSaveManager.BADGE_NEERAMASTER);
						break;
				}

				FPSaveManager.BadgeCheck(FPSaveManager.BADGE_PERFECTION);
				FPSaveManager.BadgeCheck(FPSaveManager.BADGE_ARENABOSS);
				FPSaveManager.BadgeCheck(FPSaveManager.BADGE_ARENACHAMPION);
				FPSaveManager.BadgeCheck(FPSaveManager.BADGE_ARENALEGEND);
				// The game-clear badge check also needs flag 46 to be set.
				if (FPSaveManager.storyFlag[46] > 0)
				{
					FPSaveManager.GameClearBadgeCheck();
				}
			}
		}
		
		//Walk on map
		if(FPStage.menuInput.up) {
			if(current.up > -1 && current.requirements.up > -1 && FPSaveManager.storyFlag[current.requirements.up] > 1) {
				ChangeIconSprite(current, 0);
				// previousLocation is saved before currentLocation changes because Walk tests both
				// ends of the leg; returning skips the menu input below for this frame.
				previousLocation = currentLocation;
				currentLocation = current.up;
				lastDirection = DIR_UP;
				animTimer = 0;
				Walk();
				return;
			}
		}else if(FPStage.menuInput.down) {
			if(current.down > -1 && current.requirements.down > -1 && FPSaveManager.storyFlag[current.requirements.down] > 1) {
				ChangeIconSprite(current, 0);
				previousLocation = currentLocation;
				currentLocation = current.down;
				lastDirection = DIR_DOWN;
					animTimer = 0;
				Walk();
				return;
			}
		}else if(FPStage.menuInput.left) {
			if(current.left > -1 && current.requirements.left > -1 && FPSaveManager.storyFlag[current.requirements.left] > 1) {
				ChangeIconSprite(current, 0);
				previousLocation = currentLocation;
				currentLocation = current.left;
				lastDirection = DIR_LEFT;
					animTimer = 0;
				Walk();
				return;
			}
		}else if(FPStage.menuInput.right) {
			if(current.right > -1 && current.requirements.right > -1 && FPSaveManager.storyFlag[current.requirements.right] > 1) {
				ChangeIconSprite(current, 0);
				previousLocation = currentLocation;
				currentLocation = current.right;
				lastDirection = DIR_RIGHT;
				animTimer = 0;
				Walk();
				return;
			}
		}
		
		
		//Open pause menu
		if(FPStage.menuInput.pause || FPStage.menuInput.cancel) {
			// Saving the position first lets the pause menu, or a scene it loads, resume the map
			// at this spot.
			FPSaveManager.lastMap = currentMap;
			FPSaveManager.lastMapLocation = currentLocation;
			
			targetMenu = Instantiate(menuPause.gameObject);
			textHeader.SetActive(false);
			
			state = State_WaitForMenu;
			
			FPAudio.PlayMenuSfx(FPAudio.SFX_PAUSE);
		//Confirm selection
		}else if(FPStage.menuInput.confirm) {
			switch(current.type) {
			case FPMapLocationType.HUB:
			case FPMapLocationType.STAGE:
			case FPMapLocationType.BATTLE:
					// Uses the same rule that hides the location name: with a positive self
					// requirement whose flag is 1 or less, confirm does nothing.
					if(current.requirements.self > 0 && FPSaveManager.storyFlag[current.requirements.self] <= 1) {
						break;
					}
					
					// The confirm menu gets the location's icon, type, stageID and the name
					// already on screen, and shares the map's dialog box.
					MenuWorldMapConfirm confirmObject = Instantiate(menuConfirm);
					confirmObject.targetLocation = current.icon;
					confirmObject.selectedStageType = current.type;
					confirmObject.selectedStageID = current.pointers.stageID;
					confirmObject.stageName.GetComponent<TextMesh>().text = textLocation.textMesh.text;
					confirmObject.dialogBox = dialogBox;
					targetMenu = confirmObject.gameObject;
					
					textHeader.SetActive(false);
					
					FPSaveManager.lastMap = currentMap;
					FPSaveManager.lastMapLocation = currentLocation;
					
					state = State_WaitForMenu;
					
					FPAudio.PlayMenuSfx(FPAudio.SFX_SELECT);
				
					// Hubs read their dialog from hubDialog and stages and battles from
					// menuDialog, both indexed by stageID.
					if(current.type == FPMapLocationType.HUB) {
						SearchForDialog(current, hubDialog);
					}else{
						SearchForDialog(current, menuDialog);
					}
				break;
				case FPMapLocationType.EXIT:
				case FPMapLocationType.EXIT_PROMPT:
					// An EXIT_PROMPT whose positive requirement flag is below 9 asks through a
					// mission menu that loads missionConfirmScenes[flag index]; any other exit
					// wipes straight to the linked map.
					if(current.type == FPMapLocationType.EXIT_PROMPT && current.requirements.self > 0 && FPSaveManager.storyFlag[current.requirements.self] < 9) {
						MenuBasic missionConfirm = Instantiate(menuMissionConfirm);
						missionConfirm.nextScene = missionConfirmScenes[current.requirements.self];
						targetMenu = missionConfirm.gameObject;
						
						textHeader.SetActive(false);
					
						FPSaveManager.lastMap = currentMap;
						FPSaveManager.lastMapLocation = currentLocation;
						
						state = State_WaitForMenu;
						
						FPAudio.PlayMenuSfx(FPAudio.SFX_SELECT);
					}else{
						FPScreenTransition transition = GameObject.Find("Screen Transition").GetComponent<FPScreenTransition>();
						transition.transitionType = FPTransitionTypes.LOCAL_WIPE;
						transition.transitionSpeed = 48;
						transition.SetTransitionColor(0, 0, 0);
						transition.BeginTransition();
						
						FPAudio.PlayMenuSfx(FPAudio.SFX_NEXT);
						
						int targetMap = renderedMap[currentMap].locations[currentLocation].pointers.mapID;
						
						// Music only fades out when the target map plays a different track;
						// State_MapTransition starts the new one.
						if(renderedMap[targetMap].music != currentBGM) {
							FPAudio.FadeMusic(0.03f);
						}
						
						movementTimer = 0;
						
						state = State_MapTransition;
					}
					
					break;
			}

		}else if(FPStage.menuInput.guardPress) {
			// Camera mode hides the header and this map's roadMap, which holds both the roads and
			// the location icons, and shows the border.
			textHeader.SetActive(false);
			roadMap[currentMap].SetActive(false);
			
			cameraBorder.SetActive(true);
			state = State_Camera;
			movementTimer = 0;
			
			FPAudio.PlaySfx(FPAudio.SFX_CHECKPOINT);
		}
	}
	
	/// <summary>
	/// Free vertical scroll driven by held input, using movementTimer as speed; Update stops
	/// following the icon while this state is active.
	/// </summary>
	void State_Camera() {
		animTimer += 0.15f * FPStage.deltaTime;
		SetPlayerSprite();
		
		if(FPStage.menuInput.downHold) {
			// Speed grows by 0.15 per frame unit up to 5, and the position is clamped to the same
			// bottom bound Update uses.
			movementTimer = Mathf.Min(movementTimer + 0.15f * FPStage.deltaTime, 5);
			FPCamera.stageCamera.ypos = Mathf.Max(FPCamera.stageCamera.ypos - movementTimer * FPStage.deltaTime, -renderedMap[currentMap].mapHeight + FPCamera.stageCamera.ySize * 0.5f);
		}
		
		if(FPStage.menuInput.upHold) {
			movementTimer = Mathf.Min(movementTimer + 0.15f * FPStage.deltaTime, 5);
			FPCamera.stageCamera.ypos = Mathf.Min(FPCamera.stageCamera.ypos + movementTimer * FPStage.deltaTime, -FPCamera.stageCamera.yCenter);
		}
		
		// Holding both directions or neither resets the speed, so each new scroll starts slowly.
		if((FPStage.menuInput.downHold && FPStage.menuInput.upHold) || (!FPStage.menuInput.downHold && !FPStage.menuInput.upHold)) {
			movementTimer = 0;
		}
		
		// Leaving restores the header, roads and icons; Update resumes following the icon on the
		// next frame.
		if(FPStage.menuInput.guardPress || FPStage.menuInput.confirm || FPStage.menuInput.cancel) {
			textHeader.SetActive(true);
			roadMap[currentMap].SetActive(true);
			
			cameraBorder.SetActive(false);
			state = State_Default;
			movementTimer = 0;
		}
	}
	
	/// <summary>
	/// Queues map dialog for the selected location. A location passes the lock when its stage story
	/// flag is 1 or less and it has dialog lines, and every hub passes; a set disableAtStoryFlag
	/// whose flag has reached storyFlagValue cancels the pass. For the current character, the first
	/// DialogCall marked for them is queued, followed by every later one marked for them, so with
	/// calls marked Lilac, Carol, Lilac, Lilac gets calls 0 and 2.
	/// </summary>
	void SearchForDialog(FPMapLocation current, FPMapDialog[] dialogArray) {
		
		if(dialogArray.Length > current.pointers.stageID) {
			bool passedDialogLockCheck = false;
			DialogCall[] sequence = dialogArray[current.pointers.stageID].dialogSequence;
			int sceneID = dialogArray[current.pointers.stageID].sceneID;
			
			if(FPSaveManager.storyFlag[FPSaveManager.GetStoryFlag(current.pointers.stageID)] <= 1
				&& sequence.Length > 0) {
				
				passedDialogLockCheck = true;
			}
			
			if(current.type == FPMapLocationType.HUB) {
				passedDialogLockCheck = true;
			}
			
			if(dialogArray[current.pointers.stageID].disableAtStoryFlag > 0 && FPSaveManager.storyFlag[dialogArray[current.pointers.stageID].disableAtStoryFlag] >= dialogArray[current.pointers.stageID].storyFlagValue) {
				passedDialogLockCheck = false;
			}
			
			if(passedDialogLockCheck) {
				for(int i = 0; i < sequence.Length; i++) {
					if(FPSaveManager.character == FPCharacterID.LILAC && sequence[i].characters[D_LILAC]) {
						Dialog(sceneID, sequence[i].ID);
						
						for(int j = i + 1; j < sequence.Length; j++) {
							if(FPSaveManager.character == FPCharacterID.LILAC && sequence[j].characters[D_LILAC]) {
								Dialog(sceneID, sequence[j].ID);
							}
						}
						
						break;
					}else if(FPSaveManager.character == FPCharacterID.CAROL && sequence[i].characters[D_CAROL]) {
						Dialog(sceneID, sequence[i].ID);
						
						for(int j = i + 1; j < sequence.Length; j++) {
							if(FPSaveManager.character == FPCharacterID.CAROL && sequence[j].characters[D_CAROL]) {
								Dialog(sceneID, sequence[j].ID);
							}
						}
						break;
					}else if(FPSaveManager.character == FPCharacterID.BIKECAROL && sequence[i].characters[D_CAROL]) {
						Dialog(sceneID, sequence[i].ID);
						
						for(int j = i + 1; j < sequence.Length; j++) {
							if(FPSaveManager.character == FPCharacterID.BIKECAROL && sequence[j].characters[D_CAROL]) {
								Dialog(sceneID, sequence[j].ID);
							}
						}
						break;
					}else if(FPSaveManager.character == FPCharacterID.MILLA && sequence[i].characters[D_MILLA]) {
						Dialog(sceneID, sequence[i].ID);
						
						for(int j = i + 1; j < sequence.Length; j++) {
							if(FPSaveManager.character == FPCharacterID.MILLA && sequence[j].characters[D_MILLA]) {
								Dialog(sceneID, sequence[j].ID);
							}
						}
						break;
					}else if(FPSaveManager.character == FPCharacterID.NEERA && sequence[i].characters[D_NEERA]) {
						Dialog(sceneID, sequence[i].ID);
						
						for(int j = i + 1; j < sequence.Length; j++) {
							if(FPSaveManager.character == FPCharacterID.NEERA && sequence[j].characters[D_NEERA]) {
								Dialog(sceneID, sequence[j].ID);
							}
						}
						break;
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Writes the normal (offset 0) or selected (offset 1) sprite into the icon for stage, hub and
	/// battle locations; other types are left unchanged.
	/// </summary>
	void ChangeIconSprite(FPMapLocation current, int offset) {
		switch(current.type) {
		case FPMapLocationType.STAGE :
			current.icon.GetComponent<SpriteRenderer>().sprite = mapSprites[SPRITE_STAGE + offset];
			break;
		case FPMapLocationType.HUB :
			current.icon.GetComponent<SpriteRenderer>().sprite = mapSprites[SPRITE_HUB + offset];
			break;
		case FPMapLocationType.BATTLE :
			current.icon.GetComponent<SpriteRenderer>().sprite = mapSprites[SPRITE_BATTLE + offset];
			break;
		}
	}
	
	/// <summary>
	/// Starts a leg from the icon's position toward currentLocation. Matches of either end in
	/// vehicleLocations are counted and two or more turn vehicle mode on: with vehicleLocations {3,
	/// 5}, going 3 to 5 counts 2 and uses the vehicle, while 3 to 4 counts 1 and walks.
	/// </summary>
	void Walk() {
		int check = 0;
		if(previousLocation > -1) {
			for(int i = 0; i < renderedMap[currentMap].vehicleLocations.Length; i++) {
				if(renderedMap[currentMap].vehicleLocations[i] == currentLocation || renderedMap[currentMap].vehicleLocations[i] == previousLocation) {
					check++;
				}
			}
		}
		
		if(check > 1) {
			vehicleMode = true;
		}else{
			vehicleMode = false;
		}
		
		// The leg's start sound plays only if none has played since the last arrival, so chained
		// skip legs stay quiet.
		if(vehicleMode) {
			if(!flightSound) {
				FPAudio.PlaySfx(renderedMap[currentMap].sfxVehicle);
				flightSound = true;
			}
		}else{
			if(!walkSound) {
				FPAudio.PlaySfx(sfxWalk);
				walkSound = true;
			}
		}
		
		startPoint = playerIcon.transform.position;
		// The icon is aimed above the target location by playerOffset, the same spot State_Default
		// snaps it to.
		endPoint = renderedMap[currentMap].locations[currentLocation].icon.transform.position + playerOffset;
		
		
		
		movementTimer = 0;
		
		state = State_Walking;
	}
	
	/// <summary>
	/// Moves the icon along the leg at a speed that does not depend on the leg's length and handles
	/// arrival. Progress per frame unit is playerWalkSpeed / distance: with speed 4 over 80 units
	/// that is 0.05, so the leg takes about 20 frame units.
	/// </summary>
	void State_Walking() {
		float distance = Vector2.Distance(startPoint, endPoint);	
		float progressPerFrame = playerWalkSpeed / distance;
		
		Vector3 targetPosition = new Vector3(0, 0, 0);
		
		float walkDirection = playerIcon.transform.position.x;
		
		// Progress is clamped to the range 0 to 1 so the last frame lands exactly on endPoint.
		movementTimer = Mathf.Min(Mathf.Max(movementTimer + progressPerFrame * FPStage.deltaTime, 0), 1);
		
		// Only x and y are interpolated; z becomes 0 while moving.
		targetPosition.x = startPoint.x * (1 - movementTimer) + endPoint.x * movementTimer;
		targetPosition.y = startPoint.y * (1 - movementTimer) + endPoint.y * movementTimer;
		
		playerIcon.transform.position = targetPosition;
		
		// Old x minus new x: a positive result means the icon moved left, so it is mirrored; no
		// horizontal movement keeps the previous facing.
		walkDirection -= playerIcon.transform.position.x;
		
		if(walkDirection > 0) {
			playerIcon.transform.localScale = new Vector3(-1, 1, 1);
		}else if(walkDirection < 0) {
			playerIcon.transform.localScale = new Vector3(1, 1, 1);
		}
		
		if(!vehicleMode) {
			// dustTimer grows by the speed per frame, not per frame unit, and only on foot, so a
			// vehicle leg neither raises dust nor advances the walk frames.
			dustTimer += playerWalkSpeed;
			animTimer += 0.25f * FPStage.deltaTime;
		}
		
		if(dustTimer >= 15) {
			dustTimer -= 15;
			
			// Each dust puff is spawned 12 units below the icon's centre at half size.
			Dust dObj = (Dust)FPStage.CreateStageObject(Dust.classID, playerIcon.transform.position.x, playerIcon.transform.position.y - 12);
			dObj.scale = new Vector2(0.5f, 0.5f);
		}
		
		if(movementTimer >= 1) {
			FPMapLocation current = renderedMap[currentMap].locations[currentLocation];
			// A skipIfLocked location is not a stop: the walk continues at once to the skip target
			// for the direction the player came from, and previousLocation moves on with it.
			if(current.requirements.skipIfLocked) {
				previousLocation = currentLocation;
				
				switch(lastDirection) {
					case DIR_UP:
						currentLocation = current.requirements.skipUp;
						break;
					case DIR_DOWN:
						currentLocation = current.requirements.skipDown;
						break;
					case DIR_LEFT:
						currentLocation = current.requirements.skipLeft;
						break;
					case DIR_RIGHT:
						currentLocation = current.requirements.skipRight;
						break;
				}
				
				Walk();
				return;
			}
			// On arrival vehicleMode depends only on whether the location itself is listed, which
			// decides the idle sprite.
			vehicleMode = false;
			
			for(int i = 0; i < renderedMap[currentMap].vehicleLocations.Length; i++) {
				if(renderedMap[currentMap].vehicleLocations[i] == currentLocation) {
					vehicleMode = true;
					break;
				}
			}
		
			animTimer = 0;
			
			movementTimer = 0;
			
			// Clearing both flags lets the next leg play its start sound.
			flightSound = false;
			walkSound = false;
			
			state = State_Default;
			
			FPAudio.PlaySfx(sfxStage);
		}
		
		// Wrapping at 4 keeps the walk frames inside 12 to 15 and plays a step sound once per
		// cycle.
		if(animTimer >= 4) {
			animTimer -= 4;
			
			FPAudio.PlaySfx(sfxWalk);
		}
		
		SetPlayerSprite(true);
	}
	
	/// <summary>
	/// Waits 24 frame units while the wipe transition plays, then switches to the map and location
	/// that the current location points to.
	/// </summary>
	void State_MapTransition() {
		animTimer += 0.15f * FPStage.deltaTime;
		SetPlayerSprite();
		
		if(movementTimer < 24) {
			movementTimer += FPStage.deltaTime;
		}else{
			renderedMap[currentMap].mapObj.SetActive(false);
			
			// Both targets are read before currentMap and currentLocation change, because they
			// come from the location being left.
			int newId = renderedMap[currentMap].locations[currentLocation].pointers.mapID;
			
			int newLocation = renderedMap[currentMap].locations[currentLocation].pointers.locationID;
			
			currentMap = newId;
			currentLocation = newLocation;
			
			renderedMap[currentMap].mapObj.SetActive(true);
			
			movementTimer = 0;
			
			state = State_Default;
			
			// A different track starts right away, after the fade begun in State_Default; a
			// matching track keeps playing.
			if(renderedMap[newId].music != currentBGM) {
				currentBGM = renderedMap[currentMap].music;
				
				if(!muteMusic) {
					FPAudio.PlayMusic(currentBGM);
				}
			}
		}
	}
	
	/// <summary>
	/// Keeps the icon placed and animated while a menu or cutscene object exists.
	/// </summary>
	void State_WaitForMenu() {
		playerIcon.transform.position = renderedMap[currentMap].locations[currentLocation].icon.transform.position + playerOffset;
		
		animTimer += 0.15f * FPStage.deltaTime;
		SetPlayerSprite();
		
		if(targetMenu == null) {
			textHeader.SetActive(true);
			// Arms the badge countdown: from 0 it jumps to 10 and fires 15 frame units later in
			// State_Default, while a value already at 25 or more stays there.
			badgeCheckTimer = Mathf.Max(badgeCheckTimer, 10);
			state = State_Default;
		}
	}
	
	/// <summary>
	/// Builds map m's RoadMap container and, for each location, sets icon visibility, detaches
	/// unparentIfActive objects, draws roads to open neighbours and adds "new" markers.
	/// </summary>
	void Draw_Roads(int m) {
		//start with creating a dummy gameobject to hold all of the roads in order to seperate the roads into different scenes + transition more seamlessly.
		roadMap[m] = new GameObject("RoadMap");
		
		roadMap[m].transform.parent = renderedMap[m].mapObj.transform;
		
		for (int i = 0; i < renderedMap[m].locations.Length; ++i) {
			//also, seperate the locations into the same scene.
			renderedMap[m].locations[i].icon.transform.parent = roadMap[m].transform;
			
			// Determines whether prompt-locations are to be disabled.
			if (renderedMap[m].locations[i].type == FPMapLocationType.EXIT || renderedMap[m].locations[i].type == FPMapLocationType.EXIT_PROMPT)
			{
				// An exit with a positive requirement stays hidden until that flag is above 1.
				if (renderedMap[m].locations[i].requirements.self > 0)
				{
					bool setActive = true;
					
					if (FPSaveManager.storyFlag[renderedMap[m].locations[i].requirements.self] > 1)
					{
						setActive = false;
					}
					
					if (setActive)
					{
						renderedMap[m].locations[i].icon.gameObject.SetActive(false);
					}
				}
			}
			
			// Determines whether stage-options are to be disabled.
			if (renderedMap[m].locations[i].type == FPMapLocationType.STAGE || renderedMap[m].locations[i].type == FPMapLocationType.HUB || renderedMap[m].locations[i].type == FPMapLocationType.BATTLE)
			{
				// A stage, hub or battle with a positive requirement is hidden only while that
				// flag is 0, so at 1 the icon shows but State_Default still hides its name and
				// blocks confirm.
				if (renderedMap[m].locations[i].requirements.self > 0)
				{
					bool setActive = true;

					if (FPSaveManager.storyFlag[renderedMap[m].locations[i].requirements.self] > 0)
					{
						setActive = false;
					}
					
					if (setActive)
					{
						renderedMap[m].locations[i].icon.gameObject.SetActive(false);
					}
				}
			}
			
			// A requirement of -1 always hides the icon. A battle whose flag is above 1 is shown
			// again and loses skipIfLocked, so walking stops there.
			if(renderedMap[m].locations[i].requirements.self == -1) {
				renderedMap[m].locations[i].icon.gameObject.SetActive(false);
			}else if(renderedMap[m].locations[i].type == FPMapLocationType.BATTLE && FPSaveManager.storyFlag[renderedMap[m].locations[i].requirements.self] > 1) {
				renderedMap[m].locations[i].icon.gameObject.SetActive(true);
				renderedMap[m].locations[i].requirements.skipIfLocked = false;
			}
			
			// Objects in unparentIfActive that are the active icon or its children move up to the
			// map object, so they stay visible when camera mode hides roadMap.
			if(renderedMap[m].locations[i].icon.gameObject.activeSelf) {
				for(int j = 0; j < renderedMap[m].unparentIfActive.Length; j++) {
					if(renderedMap[m].unparentIfActive[j].transform.parent == renderedMap[m].locations[i].icon.transform || renderedMap[m].unparentIfActive[j].gameObject == renderedMap[m].locations[i].icon.gameObject) {
						renderedMap[m].unparentIfActive[j].transform.parent = renderedMap[m].mapObj.transform;
					}
				}
			}
			
			//draw paths to other locations
			if(renderedMap[m].locations[i].up > -1 && renderedMap[m].locations[i].requirements.up > 0 && FPSaveManager.storyFlag[renderedMap[m].locations[i].requirements.up] > 1) {
				DrawRoadDots(m, renderedMap[m].locations[i].icon.transform.position, renderedMap[m].locations[renderedMap[m].locations[i].up].icon.transform.position, renderedMap[m].locations[i].type, renderedMap[m].locations[renderedMap[m].locations[i].up].type, !renderedMap[m].locations[i].requirements.dontDrawCorners);
			}
			if(renderedMap[m].locations[i].down > -1 && renderedMap[m].locations[i].requirements.down > 0 && FPSaveManager.storyFlag[renderedMap[m].locations[i].requirements.down] > 1) {
				DrawRoadDots(m, renderedMap[m].locations[i].icon.transform.position, renderedMap[m].locations[renderedMap[m].locations[i].down].icon.transform.position, renderedMap[m].locations[i].type, renderedMap[m].locations[renderedMap[m].locations[i].down].type, !renderedMap[m].locations[i].requirements.dontDrawCorners);
			}
			if(renderedMap[m].locations[i].left > -1 && renderedMap[m].locations[i].left != renderedMap[m].locations[i].up && renderedMap[m].locations[i].left != renderedMap[m].locations[i].down && renderedMap[m].locations[i].requirements.left > 0  && FPSaveManager.storyFlag[renderedMap[m].locations[i].requirements.left] > 1) {
				DrawRoadDots(m, renderedMap[m].locations[i].icon.transform.position, renderedMap[m].locations[renderedMap[m].locations[i].left].icon.transform.position, renderedMap[m].locations[i].type, renderedMap[m].locations[renderedMap[m].locations[i].left].type, !renderedMap[m].locations[i].requirements.dontDrawCorners);
			}
			if(renderedMap[m].locations[i].right > -1 && renderedMap[m].locations[i].right != renderedMap[m].locations[i].up && renderedMap[m].locations[i].right != renderedMap[m].locations[i].down && renderedMap[m].locations[i].requirements.right > 0  && FPSaveManager.storyFlag[renderedMap[m].locations[i].requirements.right] > 1) {
				DrawRoadDots(m, renderedMap[m].locations[i].icon.transform.position, renderedMap[m].locations[renderedMap[m].locations[i].right].icon.transform.position, renderedMap[m].locations[i].type, renderedMap[m].locations[renderedMap[m].locations[i].right].type, !renderedMap[m].locations[i].requirements.dontDrawCorners);
			}
			
			//if this location is a stage icon and has never been cleared.
			if(renderedMap[m].locations[i].type == FPMapLocationType.STAGE || renderedMap[m].locations[i].type == FPMapLocationType.BATTLE) {
				if(renderedMap[m].locations[i].pointers.stageID < FPSaveManager.timeRecord.Length && FPSaveManager.timeRecord[renderedMap[m].locations[i].pointers.stageID] <= 0) {
					GameObject newIconObject = Instantiate(newIcon);
					newIconObject.transform.parent = renderedMap[m].locations[i].icon.transform;
					newIconObject.transform.localPosition = new Vector3(0, 0, -1);
				}
			}
			
			if(renderedMap[m].locations[i].icon.gameObject.activeSelf && renderedMap[m].locations[i].type == FPMapLocationType.EXIT || renderedMap[m].locations[i].type == FPMapLocationType.EXIT_PROMPT) {
				bool hasNewLevels = false;
				
				// The exit's target map is scanned for a location that counts as new: a stage or
				// battle with stageID from 1 to the last time record index, a positive requirement
				// whose flag is above 0, and no recorded time yet. One such location is enough for
				// a marker.
				FPMapLocation[] locations = mapScreens[renderedMap[m].locations[i].pointers.mapID].map.locations;
				
				for(int j = 0; j < locations.Length; j++) {
					bool hasNewLevel = true;
				
					if(locations[j].type != FPMapLocationType.STAGE && locations[j].type != FPMapLocationType.BATTLE) {
						hasNewLevel = false;
					}else if(locations[j].pointers.stageID >= FPSaveManager.timeRecord.Length) {
						hasNewLevel = false;
					}else if(locations[j].pointers.stageID <= 0) {
						hasNewLevel = false;	
					}else if(locations[j].requirements.self < 0) {
						hasNewLevel = false;
					}else if(FPSaveManager.storyFlag[locations[j].requirements.self] <= 0) {
						hasNewLevel = false;
					}else if(locations[j].requirements.self <= 0) {
						hasNewLevel = false;
					}else if(FPSaveManager.timeRecord[locations[j].pointers.stageID] > 0) {
						hasNewLevel = false;
					}
					
					if(hasNewLevel) {
						hasNewLevels = true;
						break;
					}
				}
				
				if(hasNewLevels) {
					GameObject newIconObject = Instantiate(newIcon);
					newIconObject.transform.parent = renderedMap[m].locations[i].icon.transform;
					newIconObject.transform.localPosition = new Vector3(0, 0, -1);
				}
			}
		}
	}	
	
	/// <summary>
	/// Lays out one road for map m from startPos to endPos: dots, optional corner pieces at both
	/// ends and one line per pfRoadLine prefab, all placed under roadMap[m].
	/// </summary>
	void DrawRoadDots(int m, Vector3 startPos, Vector3 endPos, FPMapLocationType startType, FPMapLocationType endType, bool drawCorners) {
		float d = Vector3.Distance(startPos, endPos);
		
		// The step d / (d / 8) comes to 8 units, so dots sit at 8, 16, ... up to d; a 30-unit road
		// gets dots at 8, 16 and 24.
		for(float i = d / (d / 8); i <= d; i += d / (d / 8)) {
			GameObject roadObject;
			if((i == 0 && startType == FPMapLocationType.BATTLE) || (i >= d / (d / 8) && endType == FPMapLocationType.BATTLE)) {
				//spawn road dot on first loop if starting point is a battle
				//spawn road dot on last loop if ending point
				
				roadObject = Instantiate(pfRoad[ROAD_DOT]);
				// A map-specific dot or corner sprite replaces the prefab's sprite when one is
				// set.
				if(renderedMap[m].roadDot != null) {
					roadObject.GetComponent<SpriteRenderer>().sprite = renderedMap[m].roadDot;
				}
				roadObject.transform.position = Vector3.Lerp(startPos, endPos, i / d);
				
				
			}else{
				roadObject = Instantiate(pfRoad[ROAD_DOT]);
				if(renderedMap[m].roadDot != null) {
					roadObject.GetComponent<SpriteRenderer>().sprite = renderedMap[m].roadDot;
				}
				roadObject.transform.position = Vector3.Lerp(startPos, endPos, i / d);
			}
			roadObject.transform.parent = roadMap[m].transform;
		}
		
		if(drawCorners) {	
			GameObject roadCorner = Instantiate(pfRoad[ROAD_CORNER]);
			if(renderedMap[m].roadCorner != null) {
				roadCorner.GetComponent<SpriteRenderer>().sprite = renderedMap[m].roadCorner;
			}
			roadCorner.transform.position = startPos;
			roadCorner.transform.parent = roadMap[m].transform;
			
			roadCorner = Instantiate(pfRoad[ROAD_CORNER]);
			if(renderedMap[m].roadCorner != null) {
				roadCorner.GetComponent<SpriteRenderer>().sprite = renderedMap[m].roadCorner;
			}
			roadCorner.transform.position = endPos;	
			roadCorner.transform.parent = roadMap[m].transform;
		}
		
		// Point 0 is the end and point 1 the start; each line object is placed at z 1.
		for(int i = 0; i < pfRoadLine.Length; i++) {
			LineRenderer lineObject = Instantiate(pfRoadLine[i]);
			lineObject.gameObject.transform.position = new Vector3(0, 0, 1);
			lineObject.SetPosition(1, startPos);
			lineObject.SetPosition(0, endPos);
			
			lineObject.transform.parent = roadMap[m].transform;
		}
	}
	
	/// <summary>
	/// Looks up one line of a dialog-system cutscene and queues it on the map's dialog box; the
	/// speaker name comes from the box's name paragraphs, indexed by the line's character value.
	/// </summary>
	void Dialog(int scene, int line) {
		string name = dialogBox.pfName.paragraph[(int)dialogSystem.cutscenes[scene].dialogLines[line].character];
		
		string text = dialogSystem.cutscenes[scene].dialogLines[line].text;
		Sprite portrait = dialogSystem.cutscenes[scene].dialogLines[line].portraitSprite;
		AudioClip clip = dialogSystem.cutscenes[scene].dialogLines[line].audio;
		float offset = dialogSystem.cutscenes[scene].dialogLines[line].lengthOffset;
		
		dialogBox.Queue(name, text, portrait, clip, offset);
	}
	
	/// <summary>
	/// Runs once per scene load and starts each cutscene whose conditions all hold. Cutscenes with
	/// no required flags are skipped. flagCount starts at the number of required flags and drops by
	/// one for each set flag, so with flags {5, 9}, flag 5 at 2 and flag 9 at 0 it ends at 1 and
	/// nothing runs. A set deactivate flag, the wrong saved map or location (a negative value
	/// matches any) or no line for the current character forces it to int.MaxValue.
	/// </summary>
	void CutsceneCheck() {
		// Check if any cutscenes can play currently.
		if(cutscenes.Length > 0) {
			for(int i = 0; i < cutscenes.Length; ++i) {
				// Most cutscenes require certain story flags first.
				if(cutscenes[i].requiredStoryFlags.Length > 0) {
					int flagCount = cutscenes[i].requiredStoryFlags.Length;
					
					for(int j = 0; j < cutscenes[i].requiredStoryFlags.Length; ++j) {
						if(FPSaveManager.storyFlag[cutscenes[i].requiredStoryFlags[j]] > 0) {
							flagCount -= 1;
						}
					}
					
					//Some cutscenes are supposed to be removed if a story flag has already been reached.
					for(int j = 0; j < cutscenes[i].deactivateAtFlag.Length; ++j)
					{
						if(FPSaveManager.storyFlag[cutscenes[i].deactivateAtFlag[j]] > 0) {
							flagCount = int.MaxValue;
						}
					}
					
					//Check if the player is on that map.
					if(cutscenes[i].requiredMap >= 0 && FPSaveManager.lastMap != cutscenes[i].requiredMap) {
						flagCount = int.MaxValue;
					}

					//Check if the player is in that location.
					if(cutscenes[i].requiredLocation >= 0 && FPSaveManager.lastMapLocation != cutscenes[i].requiredLocation) {
						flagCount = int.MaxValue;
					}
					
					// Check if at least one playable character has dialog for this cutscene
					bool passedCharacterCheck = false;
					for (int j = 0; j < cutscenes[i].dialogSequence.Length; ++j)
					{
						if(FPSaveManager.character == FPCharacterID.LILAC && cutscenes[i].dialogSequence[j].characters[D_LILAC]) {
							passedCharacterCheck = true;
							break;
						}else if(FPSaveManager.character == FPCharacterID.CAROL && cutscenes[i].dialogSequence[j].characters[D_CAROL]) {
							passedCharacterCheck = true;
							break;
						}else if(FPSaveManager.character == FPCharacterID.BIKECAROL && cutscenes[i].dialogSequence[j].characters[D_CAROL]) {
							passedCharacterCheck = true;
							break;
						}else if(FPSaveManager.character == FPCharacterID.MILLA && cutscenes[i].dialogSequence[j].characters[D_MILLA]) {
							passedCharacterCheck = true;
							break;
						}else if(FPSaveManager.character == FPCharacterID.NEERA && cutscenes[i].dialogSequence[j].characters[D_NEERA]) {
							passedCharacterCheck = true;
							break;
						}
					}
					if (!passedCharacterCheck)
					{
						flagCount = int.MaxValue;
					}
					
					// Run cutscene if all flag requirements are met.
					if(flagCount <= 0) {
						CutsceneDialog menuObject = Instantiate(menuCutscene);
						
						menuObject.currentScene = cutscenes[i].sceneID;
						menuObject.dialogSystem = dialogSystem;
						menuObject.dialogSequence = cutscenes[i].dialogSequence;
						targetMenu = menuObject.gameObject;
						
						state = State_WaitForMenu;
					}else{
						// A failed cutscene arms the badge countdown at 1.
						badgeCheckTimer = 1;
					}
				}
			}
		}
		
		// Keeps State_Default from calling this check again.
		cutsceneCheck = true;
	}
	
	/// <summary>
	/// Opens a mission-select menu when a story arc is waiting for the player to choose its next
	/// stage, and sets WorldStarter to 3 on every load.
	/// </summary>
	void StoryFlagCheck() {
		//check arc 1
		//World Starter - This particular story flag sets the main characters to be story-playable in FPSaveManager.cs.
		FPSaveManager.storyFlag[(int)FPStoryFlagList.WorldStarter] = 3;
		
		// Each stage counts as fine when its Player_ flag is 0 or the stage itself is done;
		// confirm3 is true only when all three stages are done. So Player_DragonValley_1 at 1 with
		// DragonValley_1 at 0 makes confirmo false and no prompt opens.
		bool confirmo = FPSaveManager.storyFlag[(int)FPStoryFlagList.Player_DragonValley_1] == 0 || FPSaveManager.storyFlag[(int)FPStoryFlagList.DragonValley_1] > 0 ? true : false;
		bool confirm1 = FPSaveManager.storyFlag[(int)FPStoryFlagList.Player_BrevonShame_1] == 0 || FPSaveManager.storyFlag[(int)FPStoryFlagList.BrevonShame_1] > 0 ? true : false;
		bool confirm2 = FPSaveManager.storyFlag[(int)FPStoryFlagList.Player_NeonJungle_1] == 0 || FPSaveManager.storyFlag[(int)FPStoryFlagList.NeonJungle_1] > 0 ? true : false;
		bool confirm3 = FPSaveManager.storyFlag[(int)FPStoryFlagList.DragonValley_1] > 0 && FPSaveManager.storyFlag[(int)FPStoryFlagList.BrevonShame_1] > 0 && FPSaveManager.storyFlag[(int)FPStoryFlagList.NeonJungle_1] > 0 ? true : false;
		bool prompt = false;
		
		if(confirmo && confirm1 && confirm2 && !confirm3 && FPSaveManager.storyFlag[(int)FPStoryFlagList.Arc2_LilacIntro] == 0) {
			prompt = true;
		}
		
		// The arc 1 menu also needs Arc1_Intro set; it sets cutsceneCheck so no map cutscene
		// starts on top of it.
		if(FPSaveManager.storyFlag[(int)FPStoryFlagList.Arc1_Intro] > 0 && prompt == true) {
			cutsceneCheck = true;
			textHeader.SetActive(false);

			MenuMission missionObject = Instantiate(menuMissionSelectA);
			targetMenu = missionObject.gameObject;
			state = State_WaitForMenu;
		}
		
		//Check arc 2
		confirmo = FPSaveManager.storyFlag[(int)FPStoryFlagList.Player_RoyalColiseum_2] == 0 || FPSaveManager.storyFlag[(int)FPStoryFlagList.RoyalColiseum_2] > 0 ? true : false;
		confirm1 = FPSaveManager.storyFlag[(int)FPStoryFlagList.Player_RobotFactory_2] == 0 || FPSaveManager.storyFlag[(int)FPStoryFlagList.RobotFactory_2] > 0 ? true : false;
		confirm2 = FPSaveManager.storyFlag[(int)FPStoryFlagList.Player_AirCarrier_2] == 0 || FPSaveManager.storyFlag[(int)FPStoryFlagList.AirCarrier_2] > 0 ? true : false;
		confirm3 = FPSaveManager.storyFlag[(int)FPStoryFlagList.RoyalColiseum_2] > 0 && FPSaveManager.storyFlag[(int)FPStoryFlagList.RobotFactory_2] > 0 && FPSaveManager.storyFlag[(int)FPStoryFlagList.AirCarrier_2] > 0 ? true : false;
		prompt = false;
		
		if(confirmo && confirm1 && confirm2 && !confirm3 && FPSaveManager.storyFlag[(int)FPStoryFlagList.CarolCutscene_RoyalColiseum_1] == 0) {
			prompt = true;
		}
		
		if(FPSaveManager.storyFlag[(int)FPStoryFlagList.Arc2_LilacIntro] > 0 && prompt == true) {
			cutsceneCheck = true;
			textHeader.SetActive(false);
			
			MenuMission missionObject = Instantiate(menuMissionSelectB);
			targetMenu = missionObject.gameObject;
			state = State_WaitForMenu;
		}
	}
	
	//Use to clear out story arcs if a requirement has been cleared (cutscene) that has to block a second location.
	void RestrictStoryArc() {
		bool clear1On = false;
		bool clear1Off = false;
		bool clear2On = false;
		bool clear2Off = false;
		bool clear3On = false;
		bool clear3Off = false;
		
		
		if(FPSaveManager.storyFlag[(int)FPStoryFlagList.Clear_DragonValley_1] > 0 && FPSaveManager.storyFlag[(int)FPStoryFlagList.DragonValley_1] <= 0) {
			clear1On = true;
		}else if(FPSaveManager.storyFlag[(int)FPStoryFlagList.DragonValley_1] > 0) {
			clear1Off = true;
		}
		
		if(FPSaveManager.storyFlag[(int)FPStoryFlagList.Clear_BrevonShame_1] > 0 && FPSaveManager.storyFlag[(int)FPStoryFlagList.BrevonShame_1] <= 0) {
			clear2On = true;
		}else if(FPSaveManager.storyFlag[(int)FPStoryFlagList.BrevonShame_1] > 0) {
			clear2Off = true;
		}
		
		if(FPSaveManager.storyFlag[(int)FPStoryFlagList.Clear_NeonJungle_1] > 0 && FPSaveManager.storyFlag[(int)FPStoryFlagList.NeonJungle_1] <= 0) {
			clear3On = true;
		}else if(FPSaveManager.storyFlag[(int)FPStoryFlagList.NeonJungle_1] > 0) {
			clear3Off = true;
		}
		
		// Only the first On stage, in the order listed, is used; it zeroes the Player_ flags of
		// the other two unless they are Off. With Clear_BrevonShame_1 set, BrevonShame_1 at 0,
		// DragonValley_1 at 1 and NeonJungle_1 at 0, only Player_NeonJungle_1 is zeroed.
		if(clear1On) {
			if(!clear2Off) {
				FPSaveManager.storyFlag[(int)FPStoryFlagList.Player_BrevonShame_1] = 0;
			}
			if(!clear3Off) {
				FPSaveManager.storyFlag[(int)FPStoryFlagList.Player_NeonJungle_1] = 0;
			}
		}else if(clear2On) {
			if(!clear1Off) {
				FPSaveManager.storyFlag[(int)FPStoryFlagList.Player_DragonValley_1] = 0;
			}
			if(!clear3Off) {
				FPSaveManager.storyFlag[(int)FPStoryFlagList.Player_NeonJungle_1] = 0;
			}
		}else if(clear3On) {
			if(!clear1Off) {
				FPSaveManager.storyFlag[(int)FPStoryFlagList.Player_DragonValley_1] = 0;
			}
			if(!clear2Off) {
				FPSaveManager.storyFlag[(int)FPStoryFlagList.Player_BrevonShame_1] = 0;
			}
		}
	}
}
