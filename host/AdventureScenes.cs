// The Adventure mode scenes as the engine's scene data would hold them: the world map (AdventureMenu) with its map
// data and the menus it opens, and "Gallery", a host scene that starts at the badge gallery (locked in the demo's
// main menu). What happens there is the game's own code.
using System.Linq;
using UnityEngine;

public static partial class Scenes
{
	/// <summary>The start map's locations: the demo stage, the hub left of it, the mission prompt right of it, and past the
	/// mission an exit to the second map, whose road the map event opens once the demo stage is cleared.</summary>
	public const int MapStage = 0, MapHub = 1, MapMission = 2, MapShortcut = 3;
	/// <summary>The demo stage's story flag (its clear raises it to 1): it opens the shortcut's road and plays the map's
	/// cutscene, which the next stage's flag puts away.</summary>
	public static readonly int ClearFlag = FPSaveManager.GetStoryFlag(1), CutsceneEndFlag = FPSaveManager.GetStoryFlag(2);
	/// <summary>Where the hub and the mission lead (scenes built elsewhere).</summary>
	public const string HubScene = "AdventureSquare", MissionScene = "Cutscene_RoyalPalace_Globe";
	/// <summary>The story flag that opens the map's roads: MenuWorldMap sets it to 3 (walkable) each time it starts.</summary>
	const int RoadFlag = (int)FPStoryFlagList.WorldStarter;
	/// <summary>The mission's story flag (18, the palace's opera briefing, whose cutscene is the mission scene): below 9 the
	/// mission prompt offers the mission, from 9 (MenuHubDebug raises a flag to 9) it leads on to the second map.</summary>
	public const int MissionFlag = 18;

	/// <summary>What the shop sells (the vinyl is an item 0 entry) and for how many crystals.</summary>
	public static readonly FPPowerup[] ShopItems = { FPPowerup.MAX_LIFE_UP, FPPowerup.ELEMENT_BURST, FPPowerup.MORE_PETALS, FPPowerup.NONE };
	public static readonly int[] ShopCosts = { 300, 100, 200, 50 };

	/// <summary>The badge grid of MenuGallery and of MenuGlobalPause's badge folder (same field names): 7 columns, 3 rows shown.</summary>
	public static readonly object[] BadgeGrid = { "badgeOrder", Enumerable.Range(0, FPSaveManager.BADGE_MERGA + 1).ToArray(), "badges", 21,
		"badgeBlankSprites", 2, "badgeSprites", FPSaveManager.BADGE_MERGA + 1 };

	static void AdventureMenu()
	{
		Scaffold(FPTransitionTypes.FADE_IN);
		Effect<Dust>(); // the walk's dust puffs
		MenuWorldMap map = Build.Obj<MenuWorldMap>("MenuWorldMap");
		map.playerIcon = Build.Child<Transform>(map, "Player Icon").gameObject;
		Build.Child<SpriteRenderer>(map.playerIcon.transform, "Sprite");
		Build.Child<SpriteRenderer>(map.playerIcon.transform, "Shadow");
		// Map 0 lies beyond the mission (its exit leads back); map 1 is where a file starts. Both play the same music.
		AudioClip music = new AudioClip { name = "Map Music" };
		FPMapScreen beyond = MapScreen(map, 0, music, Location("", FPMapLocationType.EXIT, 320, new FPMapRequirement(), new FPMapPointer { mapID = 1, locationID = MapMission }));
		FPMapScreen start = MapScreen(map, 1, music,
			Location(FPSaveManager.GetStageName(1), FPMapLocationType.STAGE, 320, new FPMapRequirement { left = RoadFlag, right = RoadFlag },
				new FPMapPointer { stageID = 1 }, left: MapHub, right: MapMission),
			Location("", FPMapLocationType.HUB, 192, new FPMapRequirement { right = RoadFlag }, new FPMapPointer(), right: MapStage),
			Location("", FPMapLocationType.EXIT_PROMPT, 448, new FPMapRequirement { self = MissionFlag, left = RoadFlag },
				new FPMapPointer { mapID = 0 }, left: MapStage, right: MapShortcut),
			Location("", FPMapLocationType.EXIT, 576, new FPMapRequirement { left = RoadFlag }, new FPMapPointer { mapID = 0 }, left: MapMission));
		beyond.gameObject.SetActive(false);
		MenuMission missions = Build.Prefab<MenuMission>("MenuMission", "missionSprites", 3, "clearStamps", 3,
			"missionStoryFlag", new[] { (int)FPStoryFlagList.Player_DragonValley_1, (int)FPStoryFlagList.Player_BrevonShame_1, (int)FPStoryFlagList.Player_NeonJungle_1 },
			"missionEndingFlag", new[] { (int)FPStoryFlagList.DragonValley_1, (int)FPStoryFlagList.BrevonShame_1, (int)FPStoryFlagList.NeonJungle_1 },
			"missionScene", new[] { DemoStage, DemoStage, DemoStage }, // the demo has one stage
			"ring", 2, "showIfLocked", 0, "hideIfLocked", 0, "confirmationLabels", 2);
		// The map's dialogs, a line for each character that shows half a second before the box takes input (scene 0 the demo
		// stage's, 1 the hub's), and its cutscene (scene 2), whose lines last 2 seconds each unless Confirm skips them.
		FPDialog story = Stories(
			new[] { "Dragon Valley", "Lilac", "The valley is just ahead.", "Carol", "Race you to the valley!", "Milla", "The valley looks so pretty.", "Neera", "On to the valley." },
			new[] { "Square", "Lilac", "Let's stop by the square.", "Carol", "Shopping time!", "Milla", "Can we see the square?", "Neera", "Report to the square." },
			new[] { "Valley cleared", "Lilac", "We made it through the valley.", "Carol", "The road ahead is open now.", "Milla", "Let's keep going!" });
		foreach (DialogLine line in story.cutscenes.Take(2).SelectMany(c => c.dialogLines)) line.lengthOffset = 0.5f;
		DialogCall[] eachCharacter = Enumerable.Range(0, 4).Select(c => new DialogCall { ID = c + 1, characters = Enumerable.Range(0, 4).Select(k => k == c).ToArray() }).ToArray();
		CutsceneDialog cutscene = Build.Prefab<CutsceneDialog>("CutsceneDialog", "pfDialogBox", DialogBox("Cutscene Dialog Box", true), "playOnStart", true, "yIncrement", -100f);
		Build.Child<TextMesh>(cutscene.optionOkay, "Label").text = "Okay";
		cutscene.optionOkay.gameObject.SetActive(false);
		cutscene.scrollbarGroup.SetActive(false);
		Build.Fill(map, "mapScreens", new[] { beyond, start }, "playerSprite", 64, "pfRoad", 2, "pfRoadLine", 0, "playerWalkSpeed", 4f,
			"mapEvent", new[] { new FPMapRequirementChanger { name = "Road past the mission", storyFlag = ClearFlag, storyFlagValue = 1, mapToChange = 1,
				locationToChange = MapMission, newRequirements = new FPMapRequirement { self = MissionFlag, left = RoadFlag, right = RoadFlag } } }, "mapSprites", 6,
			"missionConfirmScenes", Enumerable.Range(0, MissionFlag + 1).Select(f => f == MissionFlag ? MissionScene : "").ToArray(), // by flag
			"hudCollectibles", 3, "hudCollectibleSprites", 6, "menuConfirm", LocationBox(), "menuPause", GlobalPause(),
			"menuMissionSelectA", missions, "menuMissionSelectB", missions, "menuMissionConfirm", Build.Prefab<MenuBasic>("MenuBasic"),
			"dialogSystem", story, "dialogBox", DialogBox("Map Dialog Box"), "menuCutscene", cutscene,
			"menuDialog", new[] { new FPMapDialog { dialogSequence = new DialogCall[0] }, new FPMapDialog { sceneID = 0, dialogSequence = eachCharacter } }, // by stage ID
			"hubDialog", new[] { new FPMapDialog { sceneID = 1, dialogSequence = eachCharacter } },
			"cutscenes", new[] { new FPCutscene { name = "Valley cleared", sceneID = 2, dialogSequence = Calls(1, 2, 3), requiredStoryFlags = new[] { ClearFlag },
				deactivateAtFlag = new[] { CutsceneEndFlag }, requiredMap = -1, requiredLocation = -1 } },
			"timeCapsuleMaps", new[] { 1 }, "timeCapsuleLocations", new[] { MapHub });
		map.cameraBorder.SetActive(false);
	}

	/// <summary>A map view: its object holds the location icons (placed at y -200) and is shown while the player is on it.</summary>
	static FPMapScreen MapScreen(MenuWorldMap owner, int id, AudioClip music, params (string name, float x, FPMapLocation location)[] locations)
	{
		FPMapScreen screen = Build.Obj<FPMapScreen>("Map " + id);
		screen.parentMenu = owner;
		screen.parentID = id;
		foreach (var l in locations)
		{
			l.location.icon = Build.Child<MenuText>(screen, "Location " + l.x);
			l.location.icon.paragraph[0] = l.name;
			l.location.icon.transform.position = new Vector3(l.x, -200, 0);
		}
		screen.map = new FPMap { mapObj = screen.gameObject, mapHeight = 360, music = music,
			locations = locations.Select(l => l.location).ToArray(), vehicle = new Sprite[2], vehicleLocations = new int[0],
			sfxVehicle = new AudioClip(), unparentIfActive = new GameObject[0] };
		return screen;
	}

	static (string, float, FPMapLocation) Location(string name, FPMapLocationType type, float x, FPMapRequirement requirements,
		FPMapPointer pointers, int left = -1, int right = -1)
		=> (name, x, new FPMapLocation { type = type, requirements = requirements, pointers = pointers, left = left, right = right });

	/// <summary>The location box with its item set and quick shop menus: stage 1 is the demo stage, hub 0 leads to the hub scene.</summary>
	static MenuWorldMapConfirm LocationBox()
	{
		MenuShop shop = Shop();
		return Build.Prefab<MenuWorldMapConfirm>("MenuWorldMapConfirm", "menuOptions", 4, "pfItemBox", 2, "itemIcon", new[] { ItemIcon(), ItemIcon() },
			"potionSlot", 10, "spriteBottom", 10, "spriteMiddle", 10, "spriteTop", 10, "spriteBottle", 3, "stageIcon", 2,
			"sceneToLoad", new[] { "", DemoStage }, "cutsceneToLoad", new[] { "", "" }, "hubIcon", 1, "hubSceneToLoad", new[] { HubScene },
			"arenaID", -1, "menuItems", ItemSetMenu(), "menuShop", shop, "shopMenus", new[] { shop.gameObject }, "shopkeepers", new FPHubNPC[1],
			"shopStoryFlagRequirement", new[] { RoadFlag });
	}

	static MenuItemSet ItemSetMenu()
	{
		FPPowerup[] potions = { FPPowerup.NONE, FPPowerup.EXTRA_STOCK, FPPowerup.STRONG_REVIVALS, FPPowerup.CHEAPER_STOCKS, FPPowerup.REGENERATION,
			FPPowerup.ATTACK_UP, FPPowerup.STRONG_SHIELDS, FPPowerup.SPEED_UP, FPPowerup.JUMP_UP };
		FPPowerup[] items = { FPPowerup.NONE, FPPowerup.ELEMENT_BURST, FPPowerup.MAX_LIFE_UP, FPPowerup.MORE_PETALS, FPPowerup.POWERUP_START,
			FPPowerup.WOOD_CHARM, FPPowerup.EARTH_CHARM, FPPowerup.WATER_CHARM, FPPowerup.FIRE_CHARM, FPPowerup.METAL_CHARM };
		// Entry 0 of each list (leave empty / clear the bottle) is always there.
		MenuItemSelect select = Build.Prefab<MenuItemSelect>("MenuItemSelect", "menuOptions", 2, "pfPowerupIcon", ItemIcon(),
			"pfHudDigit", Digit("Potion Count", 10).GetComponent<FPHudDigit>(), "itemFolderSprite", FPSaveManager.EXPANSION_LIMIT_POTION_SLOTS + 2,
			"loadFromFile", true, "potionList", potions, "potions", potions.Select(p => p == FPPowerup.NONE).ToArray(),
			"amuletList", items, "amulets", items.Select(p => p == FPPowerup.NONE).ToArray(), "potionSlot", 10, "potionHighlight", 10,
			"spriteBottom", 10, "spriteMiddle", 10, "spriteTop", 10, "spriteBottle", 3);
		MenuItemSet sets = Build.Prefab<MenuItemSet>("MenuItemSet", "menuOptions", 5, "pfPowerupIcon", ItemIcon(),
			"spriteBottom", 10, "spriteMiddle", 10, "spriteTop", 10, "spriteBottle", 3, "menuItemSelect", select);
		// One row per item set (options 0-3): its bottle, whose potion slots it draws.
		sets.inventorySet = sets.menuOptions.Take(4).Select(o => new MenuInventorySet { bottle = Build.Child<SpriteRenderer>(o, "Bottle").gameObject }).ToArray();
		foreach (MenuInventorySet set in sets.inventorySet) set.potionSlot = Sprites(set.bottle.transform, "Potion", 10);
		sets.bottle = sets.inventorySet.Select(s => s.bottle.GetComponent<SpriteRenderer>()).ToArray();
		return sets;
	}

	static SpriteRenderer[] Sprites(Transform parent, string name, int n) =>
		Enumerable.Range(0, n).Select(i => Build.Child<SpriteRenderer>(parent, name + " " + i)).ToArray();

	static MenuShop Shop()
	{
		MenuItemGet banner = Build.Prefab<MenuItemGet>("MenuItemGet", "pfPowerupIcon", ItemIcon(), "pfMusicIcon", Digit("Vinyl Icon", 2).GetComponent<FPHudDigit>());
		return Build.Prefab<MenuShop>("MenuShop", "itemsForSale", ShopItems, "itemCosts", ShopCosts,
			"musicID", new[] { FPMusicTrack.NONE, FPMusicTrack.NONE, FPMusicTrack.NONE, FPMusicTrack.STAGE_VALLEY }, "starCardRequirements", new int[4],
			"payWithCrystals", true, "pfItemBanner", banner, "playerIcons", 4, "powerupIcon", ItemIcon(), "musicIcon", Digit("Vinyl Icon", 2).GetComponent<FPHudDigit>(),
			"detailSlots", 4, "detailName", 1, "currencySprites", 2, "pfButtons", 2, "menuSpritesRegular", 2, "menuSpritesSelected", 2);
	}

	/// <summary>The world map's pause: inventory, log (records, citizens), badges and misc folders with their sub-menus.</summary>
	static MenuGlobalPause GlobalPause()
	{
		GameObject trackIcon = Digit("Track Icon");
		Build.Child<TextMesh>(trackIcon.transform, "Number");
		MenuJukebox jukebox = Build.Prefab<MenuJukebox>("MenuJukebox", "pfTrackIcon", trackIcon.GetComponent<FPHudDigit>(), "soundwave", 8,
			"music", FPSaveManager.MAX_MUSIC_TRACKS, "soundtrackOrder", Enumerable.Range(0, FPSaveManager.MAX_MUSIC_TRACKS).ToArray());
		MenuInstructions guide = Build.Prefab<MenuInstructions>("MenuInstructions", "numberOfPages", 2, "buttonUp", 0, "buttonDown", 0, "buttonLeft", 0,
			"buttonRight", 0, "buttonJump", 0, "buttonAttack", 0, "buttonSpecial", 0, "buttonGuard", 0, "buttonConfirm", 0,
			"spritesLilac", 0, "spritesCarol", 0, "spritesMilla", 0, "spritesNeera", 0);
		guide.sourceMenu = null; // closing hands control back to the pause
		int stages = FPSaveManager.MAX_STAGES;
		MenuGlobalPause pause = Build.Prefab<MenuGlobalPause>("MenuGlobalPause", BadgeGrid.Concat(new object[] {
			"playerSprites", 4, "powerupIcon", ItemIcon(), "detailSlots", 6, "detailName", 6, "timeCapsuleSprites", FPSaveManager.MAX_TIME_CAPSULES,
			"powerupSortingOrder", Enumerable.Range(2, (int)FPPowerup.MUSIC - 2).Select(i => (FPPowerup)i).ToArray(),
			"recordTabs", 5, "recordTabSprites", 2, "recordNames", 5, "recordTimes", 5, "recordRanks", 5, "recordRankSprites", 6,
			"stageIconSprites", stages, "hudCollectibles", 2, "hudCollectibleSprites", 4, "hudVinylID", new FPMusicTrack[stages],
			"hudChestItem", new FPPowerup[stages], "npcTabs", 5, "npcTabSprites", 2, "npcNames", 5, "menuOptions", 5,
			"menuJukebox", jukebox, "menuAlbum", AlbumMenu(), "menuGuide", guide,
			"menuSettings", SettingsMenu() }).ToArray());
		pause.npcPreviewSprite.gameObject.AddComponent<Animator>();
		// Folder tabs are numbered from 1: inventory (overview, details), log (records, citizens), badges, misc.
		pause.folder = new[] { 2, 2, 1, 1 }.Select((tabs, f) => new MenuFolder { icon = Build.Child<SpriteRenderer>(pause, "Folder " + f),
			iconOn = new Sprite(), iconOff = new Sprite(), folderTabs = Sprites(pause.transform, "Tab " + f, tabs),
			content = Sprites(pause.windows.transform, "Content " + f, tabs).Select(s => s.gameObject).ToArray() }).ToArray();
		pause.overviewCounters = Enumerable.Range(0, 8).Select(i => Build.Child<TextMesh>(pause, "Overview " + i).gameObject).ToArray();
		pause.itemCounters = Enumerable.Range(0, 8).Select(i => Build.Child<TextMesh>(pause, "Count " + i).gameObject).ToArray();
		pause.timeCapsules = Enumerable.Range(0, FPSaveManager.MAX_TIME_CAPSULES).Select(i => Build.Child<Transform>(pause, "Capsule " + i).gameObject).ToArray();
		foreach (GameObject capsule in pause.timeCapsules)
		{
			Build.Child<SpriteRenderer>(capsule.transform, "sprite");
			capsule.SetActive(false);
		}
		return pause;
	}

	/// <summary>The album of gallery pictures (blank placeholders), opened by MenuGlobalPause and MenuMain's gallery.</summary>
	public static MenuAlbum AlbumMenu() => Build.Prefab<MenuAlbum>("MenuAlbum", "pictures", 8);

	/// <summary>A try that starts at the badge gallery, which the demo's main menu keeps locked.</summary>
	static void Gallery()
	{
		Scaffold(FPTransitionTypes.FADE_IN);
		Build.Fill(Build.Obj<MenuGallery>("MenuGallery"), BadgeGrid);
	}
}
