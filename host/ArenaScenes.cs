// Classic mode's map, the arena menus, an arena challenge, the boss stages and a stage holding Pangu as the
// engine's scene data would hold them, with blank placeholder art. What happens there is the game's own code.
using System;
using System.Linq;
using UnityEngine;

public static partial class Scenes
{
	/// <summary>MenuArenaBossSelect's bossScenes: boss record 31 + index; the four rivals share one builder.</summary>
	public static readonly string[] BossScenes = { "BossProtoPincer", "BossLilac", "BossCarol", "BossMilla", "BossNeera", "BossBlankBoss" };
	/// <summary>A stage holding Pangu to ride (no code starts its boss mode, so it is no boss stage).</summary>
	public const string PanguStage = "Pangu";
	/// <summary>MenuArenaChallengeSelect's challengeScene (challenge record 1): reach the star card.</summary>
	public const string ChallengeScene = "ArenaChallenge";
	/// <summary>The time capsule the challenge holds (reward sprite ChallengeCapsule + 1; capsule 0 is the classic map's).</summary>
	public const int ChallengeCapsule = 1;
	/// <summary>MenuClassic's tiles: 0 the demo stage, 1 a stage shown once tile 0 is cleared, 2 a hub.</summary>
	public static readonly Vector2[] ClassicTiles = { new Vector2(0, 0), new Vector2(96, 0), new Vector2(0, 96) };
	/// <summary>The vinyls of the classic shop hub's music shop (300 crystals each).</summary>
	public static readonly FPMusicTrack[] ClassicVinyls = { FPMusicTrack.STAGE_VALLEY, FPMusicTrack.STAGE_PARK };

	static void RegisterArenaScenes()
	{
		Engine.RegisterScene("ClassicMenu", ClassicMenu);
		Engine.RegisterScene("ArenaMenu", ArenaMenu);
		Engine.RegisterScene(ChallengeScene, () => Arena(ChallengeScene, 1, null));
		Engine.RegisterScene(BossScenes[0], () => Arena(BossScenes[0], 31, ProtoPincerBoss));
		for (int i = 0; i < 4; i++)
		{
			int rival = i;
			Engine.RegisterScene(BossScenes[1 + i], () => Arena(BossScenes[1 + rival], 32 + rival, at => RivalBoss(rival, at)));
		}
		Engine.RegisterScene(BossScenes[5], () => Arena(BossScenes[5], 36, BlankBossBoss));
		Engine.RegisterScene(PanguStage, PanguStage_Build);
	}

	/// <summary>A menu option list: n options, a cursor.</summary>
	static T OptionMenu<T>(string name, int options, params object[] spec) where T : MonoBehaviour
	{
		T menu = Build.Prefab<T>(name, spec.Concat(new object[] { "menuOptions", options }).ToArray());
		for (int i = 0; i < options; i++) Build.Child<MenuText>(((MenuOption[])menu.GetType().GetField("menuOptions").GetValue(menu))[i], "Text");
		return menu;
	}

	static void ArenaMenu()
	{
		Scaffold(FPTransitionTypes.FADE_IN);
		MenuArenaChallengeSelect challenges = Build.Prefab<MenuArenaChallengeSelect>("MenuArenaChallengeSelect", "graphicPanels", 0, "objectsToHide", 0,
			"menuOptions", 2, "rewardSprites", ChallengeCapsule + 2, "challengeRewards", new[] { 500 }, "challengeUnlockRequirement", new[] { -1 },
			"challengeScene", new[] { ChallengeScene }, "challengeSpawnID", new[] { 1 }, "timeCapsuleID", new[] { ChallengeCapsule });
		challenges.textDescription.paragraph = new string[21].Select(_ => "").ToArray();
		challenges.textRecordLocal = null;
		challenges.pfChallengeLabel = Build.Prefab<MenuText>("Challenge Label");
		challenges.pfChallengeLabel.gameObject.AddComponent<TextMesh>();
		int bosses = BossScenes.Length;
		MenuArenaBossSelect bossSelect = Build.Prefab<MenuArenaBossSelect>("MenuArenaBossSelect", "menuOptions", 2,
			"bossUnlockRequirement", Enumerable.Repeat(-1, bosses).ToArray(), "bossScenes", BossScenes, "bossSpawnID", Enumerable.Range(1, bosses).ToArray());
		bossSelect.pfBossLabel = Build.Child<FPHudDigit>(bossSelect, "Boss Label");
		Build.Fill(bossSelect.pfBossLabel, "digitFrames", bosses + 1);
		bossSelect.bossNames.paragraph = new string[bosses + 1].Select(_ => "").ToArray();
		bossSelect.pfAdditionalText = Build.Prefab<MenuText>("Boss Counter");
		Build.Fill(Build.Obj<MenuArena>("MenuArena"), "menuOptions", 3, "challengeMenu", challenges, "bossMenu", bossSelect);
	}

	static void ClassicMenu()
	{
		Scaffold(FPTransitionTypes.FADE_IN);
		Build.Obj<LineRenderer>("Line Pulse").gameObject.AddComponent<LinePulse>().segments = 16; // reveals tiles
		Effect<WhiteBurst>(); // a finished trade
		MenuExchange exchange = Build.Prefab<MenuExchange>("MenuExchange", "menuOptions", 6, "itemCounter", 5, "itemRequirements", new[] { 1000, 100, 50, 50, 50 },
			"particleSprites", 5);
		for (int i = 2; i < 5; i++) exchange.menuOptions[i].gameObject.SetActive(false); // tiks, shades, flowers: shown once found
		MenuShop shop = Build.Prefab<MenuShop>("MenuShop", "playerIcons", 5, "detailSlots", 6, "detailName", 6, "currencySprites", 2,
			"pfButtons", 2, "menuSpritesRegular", 2, "menuSpritesSelected", 2);
		shop.pfItemBanner = Build.Prefab<MenuItemGet>("MenuItemGet");
		// The last option closes the hub (its type is not read).
		MenuClassicShopHub shopHub = Build.Prefab<MenuClassicShopHub>("MenuClassicShopHub", "menuOptions", 4,
			"shopTypes", new[] { FPShopType.SHOP_CLASSIC, FPShopType.EXCHANGE, FPShopType.MUSIC, FPShopType.SHOP_CLASSIC }, "shopkeepers", new FPHubNPC[4],
			"shopMenu", shop, "exchangeMenu", exchange, "partsMenu", Build.Prefab<MenuParts>("MenuParts", "menuOptions", 1));
		shopHub.description.paragraph = new string[4].Select(_ => "").ToArray();
		MenuWorldMapConfirm confirm = Build.Prefab<MenuWorldMapConfirm>("MenuWorldMapConfirm", "menuOptions", 4, "pfItemBox", 2, "itemIcon", new[] { ItemIcon(), ItemIcon() },
			"potionSlot", 10, "spriteBottom", 10, "spriteMiddle", 10, "spriteTop", 10, "spriteBottle", 3, "stageIcon", 3, "hubIcon", 3,
			"sceneToLoad", new[] { "", DemoStage, "" }, "cutsceneToLoad", new[] { "", "", "" }, "hubSceneToLoad", new[] { "", "ArenaMenu", "" },
			"arenaID", 1, "arenaSceneClassic", "ArenaMenu", "arenaSceneClassicIncomplete", "ArenaMenu", "menuItems", ItemSetMenu(),
			"shopMenus", new GameObject[3], "shopkeepers", new FPHubNPC[3], "shopStoryFlagRequirement", new int[3]);
		confirm.dialogBox = null;
		confirm.pfCharacterPortrait = Build.Child<FPHudDigit>(confirm, "Portrait");
		confirm.stageName.gameObject.AddComponent<TextMesh>();
		MenuReminder reminder = Build.Prefab<MenuReminder>("MenuReminder");

		MenuClassic map = Build.Obj<MenuClassic>("MenuClassic");
		map.stages = new MenuClassicTile[ClassicTiles.Length];
		for (int i = 0; i < map.stages.Length; i++)
		{
			var tile = new MenuClassicTile { stageID = i == 2 ? 1 : i + 1, hub = i == 2, stageRequirement = i == 0 ? new int[0] : new[] { 0 },
				icon = Build.Child<SpriteRenderer>(map, "Tile " + i), background = Build.Child<Transform>(map, "Background " + i),
				bgm = new AudioClip { name = "Tile Music " + i }, hudVinylID = -1 };
			tile.icon.transform.position = ClassicTiles[i];
			tile.background.gameObject.SetActive(false);
			map.stages[i] = tile;
		}
		map.stages[0].right = 1;
		map.stages[1].left = 0;
		map.stages[0].up = 2;
		map.stages[2].down = 0;
		Build.Fill(map, "buttonIcons", 3, "hudCollectibles", 3, "hudCollectibleSprites", 6, "playerWalkSpeed", 5f,
			"menuConfirm", confirm, "menuShop", shopHub, "menuTimeCapsule", reminder, "menuPause", GlobalPause(),
			"itemsForSale", new[] { FPPowerup.EXTRA_STOCK }, "itemCosts", new[] { 1 }, "starCardRequirements", new[] { 0 },
			"musicForSale", ClassicVinyls, "musicStarCardRequirements", new int[ClassicVinyls.Length]);
		map.pfButton = Build.Prefab<MenuButtonGraphic>("Button Prompt");
		// The background swap's fades: a sprite that darkens (out) or clears (in) once.
		map.fadeIn = Build.Child<SpriteRenderer>(map, "Fade In").gameObject.AddComponent<ColorShifter>();
		map.fadeOut = Build.Child<SpriteRenderer>(map, "Fade Out").gameObject.AddComponent<ColorShifter>();
		Build.Fill(map.fadeIn, "firstColor", Color.black, "secondColor", Color.clear, "speed", 18f, "once", true);
		Build.Fill(map.fadeOut, "firstColor", Color.clear, "secondColor", Color.black, "speed", 18f, "once", true);
		map.fadeIn.gameObject.SetActive(false);
		map.fadeOut.gameObject.SetActive(false);
		map.playerIconAnimator = map.playerIcon.AddComponent<Animator>();
	}

	/// <summary>
	/// An arena stage: floor and walls, the player, HUD with the retry menu (showRetryMenu), pause menu, the star card
	/// with the results menu for record challengeID; with a boss, its HUD and the alert zone in front of it,
	/// else (a challenge) the card waits at the far end.
	/// </summary>
	static void Arena(string name, int challengeID, Func<Vector3, FPBaseEnemy> boss)
	{
		FPStage stage = Stage(FPTransitionTypes.TITLECARD, name, 1280);
		stage.showRetryMenu = true;
		stage.returnScene = ""; // none: leaving goes to the arena menu
		if (boss == null) stage.timeCapsuleID = ChallengeCapsule;
		Terrain("Terrain Solid", 640, 32, 1280, 64);
		Effect<HitSpark>();
		Effect<GuardFlash>();
		Effect<Dust>();
		Effect<WhiteBurst>();
		Effect<HitBlock>();

		FPHudMaster hud = Hud();
		hud.pfHudRetry = OptionMenu<ArenaRetryMenu>("ArenaRetryMenu", 2);
		FPScreenTransition transition = GameObject.Find("Screen Transition").GetComponent<FPScreenTransition>();
		transition.stageHud = hud;
		transition.transitionSpeed = 16;
		PauseMenu();

		FPResultsMenu results = ResultsMenu("pfButtons", 2, "menuSpritesRegular", 2, "menuSpritesSelected", 2, "challengeMode", true, "challengeID", challengeID,
			"timeCapsuleScene", TimeCapsule);
		ItemStarCard card = Place<ItemStarCard>(0, 0, "resultsMenu", results, "stageHud", hud);
		card.transform.position = boss == null ? new Vector3(1100, GroundY + 48, 0) : new Vector3(-4000, 4000, 0);
		if (boss == null)
		{
			Enemy(new Vector3(640, GroundY + 64, 0));
			return;
		}

		// What a boss leaves when it falls apart.
		Effect<Debris>("sfxDebris", 1);
		Effect<Explosion>("childParticles", 0);
		Effect<SmokeBlast>();
		Effect<Shade>();
		Effect<ShadeTrail>();
		FPBaseEnemy b = boss(new Vector3(900, GroundY + 32, 0));
		FPBossHud bossHud = b.gameObject.AddComponent<FPBossHud>();
		GameObject bar = Engine.CreatePrefab("Boss Bar");
		bar.AddComponent<SpriteRenderer>();
		Build.Fill(bossHud, "pfHudBase", bar, "pfHudLifePetal", Digit("Boss Petal", 5), "maxHealth", b.health, "maxPetals", 4, "dialogKO", 0, "targetBoss", b);
		Effect<BossAlertBar>();
		Effect<BossAlertText>();
		FPBossAlertZone alert = Build.Obj<FPBossAlertZone>("Boss Alert Zone");
		Build.Fill(alert, "range", new Vector2(200, 200), "displayWarning", true, "doNotAlert", new FPCharacterID[0], "objectsToReactTo", new FPBaseObject[0]);
		alert.transform.position = new Vector3(640, GroundY + 32, 0);
	}

	static FPChildSprite ChildSprite() => Build.Prefab<SpriteRenderer>("Child Sprite").gameObject.AddComponent<FPChildSprite>();

	static T BossObject<T>(Vector3 at, params object[] spec) where T : FPBaseEnemy => (T)BossObject(typeof(T), at, spec);

	/// <summary>A boss of the given type at the arena's far side, awake anywhere in the arena (1280 wide).</summary>
	static FPBaseEnemy BossObject(Type type, Vector3 at, params object[] spec)
	{
		GameObject go = new GameObject(type.Name);
		go.AddComponent<SpriteRenderer>();
		go.AddComponent<Animator>();
		var boss = (FPBaseEnemy)go.AddComponent(type);
		FPHitBox box = new FPHitBox { left = -24, right = 24, top = 32, bottom = -32, enabled = true };
		Build.Fill(boss, new object[] { "hbWeakpoint", box, "hbBlock", box, "enablePhysics", true, "halfWidth", 24f, "halfHeight", 32f, "activationRange", new Vector2(1280, 800) }.Concat(spec).ToArray());
		go.transform.position = at;
		return boss;
	}

	/// <summary>Rival i (record 32 + i): Lilac, Carol, Milla, Neera.</summary>
	static FPBaseEnemy RivalBoss(int i, Vector3 at)
	{
		BossCharacterID rival = new[] { BossCharacterID.LILAC, BossCharacterID.CAROL, BossCharacterID.MILLA, BossCharacterID.NEERA }[i];
		// The move objects it shares with the player are the stage's (PlayerMoves).
		Effect<Spark>("sprites", 1, "spriteAngle", new float[1]);
		Type type = new[] { typeof(PlayerBossLilac), typeof(PlayerBossCarol), typeof(PlayerBossMilla), typeof(PlayerBossNeera) }[i];
		var boss = (PlayerBoss)BossObject(type, at, "characterID", rival, "health", 100f, "hasStarCard", true,
			"enablePhysics", true, "halfWidth", 10f, "halfHeight", 32f, "topSpeed", 8f, "acceleration", 0.1f, "deceleration", 0.2f, "airAceleration", 0.1f,
			"gravityStrength", -0.375f, "jumpStrength", 7f, "bossActivation", new Vector2(300, 200),
			"vaAttack", 1, "vaHardAttack", 1, "vaSpecialA", 1, "vaSpecialB", 1, "vaHit", 1, "vaRevive", 1, "vaStart", 1, "vaClear", 1, "vaExtra", 1, "debrisSprites", 4,
			"hbHurt", new FPHitBox { left = -12, right = 12, top = 28, bottom = -32, enabled = true },
			"hbTouch", new FPHitBox { left = -12, right = 12, top = 28, bottom = -32, enabled = true });
		boss.childSprite = null;
		if (rival == BossCharacterID.LILAC)
		{
			boss.childSprite = ChildSprite(); // the tail
			boss.childSprite.gameObject.AddComponent<Animator>();
		}
		return boss;
	}

	static FPBaseEnemy BlankBossBoss(Vector3 at)
	{
		BlankBoss boss = BossObject<BlankBoss>(at, "health", 40f, "parts", new Renderer[0], "debrisSprites", 4);
		boss.childWeakpoint = Weakpoint(boss, 0);
		return boss;
	}

	static FPBaseEnemy ProtoPincerBoss(Vector3 at)
	{
		ProtoPincer boss = BossObject<ProtoPincer>(at, "health", 60f, "hbWeakpoint", new FPHitBox(), "leftBoundary", -500f, "rightBoundary", 300f, "debrisSprites", 4,
			"engageRange", new FPHitBox { left = -400, right = 400, top = 200, bottom = -200, enabled = true });
		Effect<StingerBomb>();
		Effect<SmallShockwave>();
		Effect<Warning>();
		boss.childLeftEye = Weakpoint(boss, -16);
		boss.childRightEye = Weakpoint(boss, 16);
		return boss;
	}

	/// <summary>An eye of the boss: damage to it goes to the boss.</summary>
	static BossWeakpoint Weakpoint(FPBaseEnemy boss, float x)
	{
		BossWeakpoint eye = Build.Child<BossWeakpoint>(boss, "Weakpoint");
		eye.gameObject.AddComponent<SpriteRenderer>();
		eye.transform.localPosition = new Vector3(x, 24, 0);
		eye.parentObject = boss;
		eye.allowFloatPositions = true; // follows the boss
		eye.health = boss.health;
		eye.hbWeakpoint = new FPHitBox { left = -16, right = 16, top = 16, bottom = -96, enabled = true };
		return eye;
	}

	/// <summary>Where Pangu hovers: its bottom a jump above the player's head.</summary>
	public const float PanguX = 480, PanguY = GroundY + 112;

	/// <summary>Pangu hovering over the floor, flying back there when left (returnToStart): the player jumps up under it to
	/// hang on, steers it and lets go by jumping.</summary>
	static void PanguStage_Build()
	{
		Stage(FPTransitionTypes.FADE_IN, PanguStage, 1280);
		Hud();
		PauseMenu();
		Pangu pangu = Place<Pangu>(PanguX, PanguY, "hbBlock", Box(24, 32), "enablePhysics", true, "halfWidth", 24f, "halfHeight", 32f, "returnToStart", true,
			"leftArm", 0, "rightArm", 0, "leftArmSprite", 0, "rightArmSprite", 0, "parts", new Renderer[0]);
		pangu.flameObject.AddComponent<Animator>();
	}
}
