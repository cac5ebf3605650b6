// The scenes of the game as the engine's scene data would hold them: the objects each scene's code
// looks up or instantiates, with blank placeholder art. What a screen does is the game's own code.
using UnityEngine;

public static partial class Scenes
{
	public const string DemoStage = "DragonValley";

	public static void RegisterAll()
	{
		Engine.RegisterScene("MainMenu", MainMenu);
		Engine.RegisterScene("Loading", Loading);
		Engine.RegisterScene(DemoStage, DemoStage_Build);
		Engine.RegisterScene("AdventureMenu", AdventureMenu);
		Engine.RegisterScene("Gallery", Gallery);
		RegisterDebugScenes();
		RegisterFileScenes();
		RegisterStory();
		RegisterArenaScenes();
	}

	/// <summary>The objects every scene has: save manager, stage, camera, audio, resources, transition, a sparkle.</summary>
	public static FPStage Scaffold(FPTransitionTypes transition, string stageName = "")
	{
		Build.Obj<FPSaveManager>("Save Manager");
		FPStage stage = Build.Obj<FPStage>("Stage");
		stage.stageName = stageName;
		stage.disablePausing = stageName == "";
		stage.playerList = new FPPlayer[0];
		stage.badgeMessage = Build.Prefab<BadgeMessage>("Badge Message");
		FPCamera cam = Build.Obj<FPCamera>("Stage Camera");
		cam.parallaxLayers = new ParallaxLayer[0];
		Build.Fill(cam);
		FPAudio audio = Build.Obj<FPAudio>("Audio");
		Build.Fill(audio, "sfxList", 23);
		audio.musicLoopPoints = new FPAudioLoopData[0];
		Build.Obj<FPResources>("Resources");
		FPScreenTransition transitionObj = Build.Obj<SpriteRenderer>("Screen Transition").gameObject.AddComponent<FPScreenTransition>();
		transitionObj.transitionType = transition;
		Build.Fill(transitionObj);
		Sparkle sparkle = Build.Obj<Animator>("Sparkle").gameObject.AddComponent<Sparkle>();
		sparkle.gameObject.AddComponent<SpriteRenderer>();
		Build.Fill(sparkle);
		return stage;
	}

	static void MainMenu()
	{
		Scaffold(FPTransitionTypes.FADE_IN);
		MenuSettings settings = SettingsMenu();
		GameObject gallery = Build.Prefab<MenuGallery>("MenuGallery", BadgeGrid).gameObject;
		MenuStageSelect stageSelect = Build.Prefab<MenuStageSelect>("MenuStageSelect", "pfButtons", 2, "menuSpritesRegular", 2, "menuSpritesSelected", 2,
			"itemSlot", 2, "pfText", 2, "stageID", new[] { 1 }, "sceneToLoad", new[] { DemoStage });
		stageSelect.pfHudDigit = Build.Child<FPHudDigit>(stageSelect, "Time Digit").gameObject;
		stageSelect.pfHudPowerup = Build.Child<FPHudDigit>(stageSelect, "Item Icon").gameObject;
		MenuDifficulty difficulty = Build.Prefab<MenuDifficulty>("MenuDifficulty", "menuOptions", 9, "pfText", 2, "potions", 9, "itemIcon", 2,
			"easyItems", Items(FPPowerup.MAX_LIFE_UP, FPPowerup.MORE_PETALS, (FPSaveManager.POTION_EXTRA_STOCK, 2), (FPSaveManager.POTION_STRONG_REVIVALS, 2)),
			"normalItems", Items(FPPowerup.ELEMENT_BURST, FPPowerup.NONE), "hardItems", Items(FPPowerup.DOUBLE_DAMAGE, FPPowerup.NO_PETALS),
			"customItems", new[] { 1, 3 }, "customItemList", CustomItems, "customItemIconList", CustomItems.Length, "nextMenu", stageSelect.gameObject);
		MenuCharacterSelect character = Build.Prefab<MenuCharacterSelect>("MenuCharacterSelect", "nameLabelSprites", 4,
			"ring", 2, "infoText", 2, "buttonPlaceholders", 4, "confirmationLabels", 2, "nextMenu", difficulty.gameObject);
		character.characterSprites = new MenuCharacterWheel[4];
		for (int i = 0; i < 4; i++)
		{
			// Portrait i turns to the front (angle 180) when character i is chosen.
			MenuCharacterWheel wheel = Build.Child<SpriteRenderer>(character, "Portrait " + i).gameObject.AddComponent<MenuCharacterWheel>();
			wheel.parentObject = character;
			wheel.rotationOffset = 180 - 90 * i;
			wheel.distance = new Vector2(128, 32);
			character.characterSprites[i] = wheel;
		}
		MenuMain main = Build.Prefab<MenuMain>("MenuMain", "menuOptions", 7, "panels", 4, "characterMenu", character.gameObject,
			"settingsMenu", settings.gameObject, "badgesMenu", gallery, "albumMenu", AlbumMenu().gameObject);
		for (int i = 4; i < 7; i++) main.menuOptions[i].gameObject.SetActive(false); // the gallery's options
		MenuTitleScreen title = Build.Prefab<MenuTitleScreen>("MenuTitleScreen", "background", 3, "logo", 7, "nextMenu", main.gameObject);
		MenuSplashScreen splash = Build.Prefab<MenuSplashScreen>("MenuSplashScreen", "nextMenu", title.gameObject);
		// Punch, continue, restart, quit; the last option's label has a second paragraph for the classic mode. The continue
		// costs up to 500 crystals (50 with the assist, as the difficulty screen says); the bag pays up to 100, the lowest price.
		MenuContinue continueMenu = Build.Prefab<MenuContinue>("MenuContinue", "menuOptions", 4, "pfText", 3, "pfBagChain", 4, "bagSprites", 4,
			"priceRestart", 500, "crystalsToCollect", 100, "mainMenu", main.gameObject);
		Build.Child<MenuText>(continueMenu.menuOptions[3], "Label");
		Effect<HitSpark>(); // the punches' sparks and the crystals they pay
		Effect<ItemCrystal>();
		Build.Fill(Build.Obj<MenuStartup>("Menu Startup"), "splashMenu", splash.gameObject, "titleMenu", title.gameObject,
			"mainMenu", main.gameObject, "continueMenu", continueMenu.gameObject);
	}

	/// <summary>A difficulty's starting items: two items and units of potions (by potion number). Easy helps, Hard handicaps for a
	/// crystal bonus.</summary>
	static FPItemSet Items(FPPowerup first, FPPowerup second, params (byte potion, byte units)[] potions)
	{
		var set = new FPItemSet { powerups = new[] { first, second }, activePotions = new byte[9] };
		foreach (var (potion, units) in potions) set.activePotions[potion] = units;
		return set;
	}

	/// <summary>The items Custom picks from (entry 0 leaves a slot empty): those of the presets.</summary>
	static readonly FPPowerup[] CustomItems = { FPPowerup.NONE, FPPowerup.MAX_LIFE_UP, FPPowerup.MORE_PETALS, FPPowerup.ELEMENT_BURST,
		FPPowerup.DOUBLE_DAMAGE, FPPowerup.NO_PETALS };

	/// <summary>MenuSettings and its sub-menus (audio, display, assist, controls).</summary>
	public static MenuSettings SettingsMenu()
	{
		MenuAudio audio = Build.Prefab<MenuAudio>("MenuAudio", "menuOptions", 4, "pfSliderBar", 3, "pfSliderText", 3);
		MenuDisplay display = Build.Prefab<MenuDisplay>("MenuDisplay", "menuOptions", 8, "pfText", 7);
		for (int i = 0; i < 7; i++)
		{
			// MenuDisplay finds each row's slider and value text by child name.
			Build.Child<SpriteRenderer>(display.menuOptions[i], "slider");
			Build.Child<MenuText>(display.menuOptions[i], "slidertext");
		}
		MenuAssist assist = Build.Prefab<MenuAssist>("MenuAssist", "menuOptions", 5, "pfText", 4, "pfSliderBar", 4, "pfSliderText", 4);
		MenuDuplicateBinding duplicate = Build.Prefab<MenuDuplicateBinding>("MenuDuplicateBinding", "optionButtons", 3);
		MenuControls controls = Build.Prefab<MenuControls>("MenuControls", "menuOptions", 10, "bindingText", 9, "duplicateBindingMenu", duplicate);
		MenuSettings settings = Build.Prefab<MenuSettings>("MenuSettings", "menuOptions", 5, "textboxSprites", 2, "controlsMenu", controls,
			"audioMenu", audio, "displayMenu", display, "assistMenu", assist);
		// No source menu: opened from MenuMain, which waits for it to close (in a stage, the pause menu comes back).
		settings.sourceMenu = null;
		return settings;
	}

	static void Loading()
	{
		Scaffold(FPTransitionTypes.FADE_IN);
		Build.Obj<LoadingScreen>("Loading Screen");
	}
}
