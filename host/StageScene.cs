// The demo stage as the engine's scene data would hold it: terrain boxes, the player prefabs, spawn point,
// HUD, pause menu, checkpoint, pickups, gadgets, enemies, a pit to fall in, a crush zone and the star card with
// its results screen. What happens there is the game's own code.
using System.Linq;
using System.Reflection;
using UnityEngine;

public static partial class Scenes
{
	/// <summary>Ground top (player stands with its centre 32 above), the platform's top, the pit (no floor) and the checkpoint.</summary>
	public const float GroundY = -480, PlatformY = -400, PlatformX = 480, PitLeft = 1600, PitRight = 1800, CheckpointX = 1000;
	/// <summary>The stage's right end; past the pit and a drake an exit zone moves the player on to the star card.</summary>
	public const float StageRight = 10000, ExitZoneX = 2250, StarCardX = 9800;

	static void DemoStage_Build()
	{
		FPStage stage = Stage(FPTransitionTypes.TITLECARD, FPSaveManager.GetStageName(1), StageRight, false);
		stage.stageID = 1;
		GameObject.Find("Stage Camera").GetComponent<FPCamera>().enableFallingKO = true;

		// Terrain: ground with a pit, one platform to jump on.
		Terrain("Terrain Solid", PitLeft / 2, GroundY - 200, PitLeft, 400);
		Terrain("Terrain Solid", (PitRight + StageRight) / 2, GroundY - 200, StageRight - PitRight, 400);
		Terrain("Terrain Platform", PlatformX, PlatformY - 8, 160, 16);

		// The pooled objects the player, the items and the enemies spawn.
		Effect<HitSpark>();
		Effect<GuardFlash>();
		Effect<Spark>("sprites", 1, "spriteAngle", new float[1]);
		Effect<Glass>();
		Effect<Debris>("sfxDebris", 1);
		Effect<Dust>();
		Effect<SmokeBlast>();
		Effect<WhiteBurst>();
		Effect<HitBlock>();
		Effect<Splash>();
		Effect<Shade>();
		Effect<ShadeTrail>();
		Effect<Explosion>("childParticles", new FPChildSprite[0], "hbTouch", Box(32, 32));
		Effect<BigExplosion>("shrapnel", new FPChildSprite[0], "shrapnelFrames", 1);
		Effect<Warning>();
		Effect<CrystalBonus>();
		Effect<InvincibilityStar>();
		Effect<ShieldHit>();
		Effect<ShieldOrb>();
		Effect<LinePulse>().gameObject.AddComponent<LineRenderer>();
		for (int i = 0; i < 2; i++) Enemy(new Vector3(760 + i * 500, GroundY + 64, 0));
		FPCrushZone crush = Build.Obj<FPCrushZone>("Crush Zone");
		crush.hbTouch = new FPHitBox { left = -(PitRight - PitLeft) / 2, right = (PitRight - PitLeft) / 2, top = 64, bottom = -32, enabled = true };
		crush.transform.position = new Vector3(CrushX, GroundY + 32, 0);
		FPCheckpoint checkpoint = Build.Obj<FPCheckpoint>("Checkpoint");
		Build.Fill(checkpoint, "range", new Vector2(64, 128), "deleteObjects", 0, "enableObjects", 0);
		checkpoint.transform.position = new Vector3(CheckpointX, GroundY + 32, 0);

		Pickups(stage);
		Gadgets();
		Enemies();

		FPHudMaster hud = Hud();
		FPScreenTransition transition = GameObject.Find("Screen Transition").GetComponent<FPScreenTransition>();
		transition.stageHud = hud;
		transition.transitionSpeed = 16;
		PauseMenu();
		// In Adventure mode each character's first clear (the stage's story flag 1, which the results raise to 1, not yet
		// past 1) leads to a cutscene, which goes on to the map.
		Place<ItemStarCard>(StarCardX, GroundY + 48, "stageHud", hud, "resultsMenu", ResultsMenu("adventureCutscene",
			new[] { FPCharacterID.LILAC, FPCharacterID.CAROL, FPCharacterID.MILLA, FPCharacterID.NEERA }
				.Select(c => new FPResultsMenuSceneChange { character = c, scene = CutsceneMerga, storyFlag = ClearFlag, storyFlagValue = 1 }).ToArray()));
	}

	/// <summary>A stage of the given width: the scene's scaffold, the five player prefabs and their moves' pools, the camera's view
	/// and bounds, walls at both ends with the ground between them (unless the stage lays its own), and the player's spawn point.</summary>
	static FPStage Stage(FPTransitionTypes transition, string name, float width, bool ground = true)
	{
		FPStage stage = Scaffold(transition, name);
		stage.playerList = new FPPlayer[5];
		for (int i = 0; i < 5; i++) stage.playerList[i] = PlayerPrefab((FPCharacterID)i);
		FPCamera cam = GameObject.Find("Stage Camera").GetComponent<FPCamera>();
		cam.parallaxLayers = new[] { new ParallaxLayer { layerMask = StageLayerIDs.FG_PLANE, xSize = width, ySize = 800, xFactor = 1, yFactor = 1 } };
		cam.xBoundaryR = cam.newXboundaryR = width;
		cam.yBoundaryB = cam.newYboundaryB = -800;
		if (ground) Terrain("Terrain Solid", width / 2, GroundY - 200, width, 400);
		Terrain("Terrain Solid", -32, -400, 64, 800);
		Terrain("Terrain Solid", width + 32, -400, 64, 800);
		PlayerSpawnPoint spawn = Build.Obj<PlayerSpawnPoint>("Player Spawn Point");
		Build.Fill(spawn, "playerName", "Player 1", "characterMusic", 5, "powerup", Build.Prefab<ItemFuel>("Item Fuel", "iconSprite", 5));
		spawn.transform.position = new Vector3(160, GroundY + 32, 0);
		PlayerMoves();
		return stage;
	}

	/// <summary>Where each item, gadget and enemy stands (the player's centre height on the ground is Floor).</summary>
	public const float Floor = GroundY + 32, CrystalX = 240, PetalX = 380, CoreX = 600, ItemBoxX = 2650, FloatingBoxX = 2750,
		SpeedGateX = 2900, SpringX = 3100, DoorX = 3400, TargetDoorX = 3700, MovingPlatformX = 4000, CollapsingPlatformX = 4350,
		PushBlockX = 4700, WaterX = 5100, BreakableX = 5500, EmitterX = 5800, BumperX = 6100, BladeBombX = 6700, DrakeFlyX = 2000,
		KakuganX = 7700, KeonX = 8200, SpikeX = 8700, CrushX = 9000, ExitTargetX = 9300;

	/// <summary>A row of crystals, a petal and a core on the way to the first enemy; past the pit a box holding the
	/// stage's gold gem (listed in the stage's items), a floating box of crystals and a speed gate.</summary>
	static void Pickups(FPStage stage)
	{
		for (int i = 0; i < 5; i++) Place<ItemCrystal>(CrystalX + i * 24, Floor);
		Place<ItemPetal>(PetalX, Floor);
		Place<ItemCore>(CoreX, Floor);
		Place<ItemGoldGem>(-200, -200); // the pool the box throws the gem from
		ItemBox box = Place<ItemBox>(ItemBoxX, GroundY + 24, "itemType", FPItemBoxTypes.BOX_GOLDGEM, "sfxShield", 0, "sfxExplodeChain", 0);
		Solid(box, "Terrain Solid", 40, 48);
		stage.itemList = new[] { box.gameObject };
		Place<ItemFloatingBox>(FloatingBoxX, GroundY + 96, "itemType", FPItemFloatingBoxTypes.BOX_CRYSTALS);
		SpeedGate gate = Place<SpeedGate>(SpeedGateX, GroundY + 64, "gateWidth", 32f, "gateHeight", 64f, "orbSprites", 4,
			"hbTouch", Box(16, 64));
		gate.childOrbs = new[] { ChildSprite() };
	}

	/// <summary>A spring, two doors leading to each other, moving, collapsing and pushed platforms, a pool of water,
	/// a breakable wall with an emitter firing explosive shots at it, a bumper and the exit zone past the pit.</summary>
	static void Gadgets()
	{
		Solid(Place<Spring>(SpringX, GroundY + 8, "springStrength", 16f, "springFrames", 6), "Terrain Solid", 32, 16);
		FPDoor door = Place<FPDoor>(DoorX, Floor, "hbTouch", Box(24, 32), "hinges", 2, "depthBlocks", 2);
		FPDoor target = Place<FPDoor>(TargetDoorX, Floor, "hbTouch", Box(24, 32), "hinges", 2, "depthBlocks", 2, "targetDoor", door);
		door.targetDoor = target;
		foreach (SpriteRenderer hinge in door.hinges.Concat(target.hinges)) hinge.sprite = new Sprite { rect = new Rect(0, 0, 32, 96) };
		Solid(Place<FPMovingPlatform>(MovingPlatformX, GroundY + 96, "amplitudeX", 96f, "platformSpeed", 1f), "Terrain Platform", 96, 16);
		FPCollapsingPlatform collapsing = Place<FPCollapsingPlatform>(CollapsingPlatformX, GroundY + 96, "hbTouch", Box(48, 24), "segments", 8);
		Solid(collapsing, "Terrain Platform", 96, 16);
		Solid(Place<FPPushBlock>(PushBlockX, GroundY + 32, "enablePhysics", true, "halfWidth", 32f, "halfHeight", 32f), "Terrain Solid", 64, 64);
		Place<FPWaterSquare>(WaterX, GroundY + 200, "hbTouch", Box(150, 200));
		Solid(Place<FPBreakable>(BreakableX, GroundY + 64, "hbSolid", Box(20, 64), "debrisSprites", 4), "Terrain Solid", 32, 128);
		ProjectileEmitter emitter = Build.Obj<ProjectileEmitter>("Projectile Emitter");
		Build.Fill(emitter, "startSpeed", new Vector2(-4, 0), "delay", 90f, "faction", "Enemy", "explodeType", FPExplodeType.EXPLOSION);
		emitter.transform.position = new Vector3(EmitterX, Floor, 0);
		Solid(Place<FPBumper>(BumperX, GroundY + 16, "strength", 12f), "Terrain Solid", 48, 32);
		Transform exitTarget = new GameObject("Exit Target").transform;
		exitTarget.position = new Vector3(ExitTargetX, Floor, 0);
		FPExitZone exit = Build.Obj<FPExitZone>("Exit Zone");
		Build.Fill(exit, "range", new Vector2(40, 64), "targetLocation", exitTarget, "nextScene", "");
		exit.transform.position = new Vector3(ExitZoneX, Floor, 0);
	}

	/// <summary>The enemies and hazards, each far enough from the next to be met alone: a drake that shoots just past
	/// the pit, then a homing blade bomb, a chasing mine, a burrowing enemy and a strip of spikes.</summary>
	static void Enemies()
	{
		Place<BladeBomb>(BladeBombX, GroundY + 96, "health", 1f, "hbWeakpoint", Box(16, 16), "detectionRange", 200f, "maxSpeed", 4f, "enablePhysics", true,
			"halfWidth", 16f, "halfHeight", 16f);
		DrakeFly drake = Place<DrakeFly>(DrakeFlyX, Floor, "health", 3f, "hbWeakpoint", Box(20, 16), "flySpeed", 1f, "flyHeight", 16f,
			"flyRange", 64f, "bodySpacing", 20f, "shotVelocityX", -4f, "debrisSprites", 4);
		drake.body = new[] { ChildSprite() };
		Place<KakuganMine>(KakuganX, GroundY + 96, "hbTouch", Box(12, 12), "hbDetect", Box(160, 160), "turnSpeed", 4f, "maxSpeed", 3f);
		Place<Keon>(KeonX, Floor, "health", 2f, "hbWeakpoint", Box(16, 24), "hbAttack", Box(16, 24), "detectRange", new Vector2(200, 100),
			"enablePhysics", true, "halfWidth", 16f, "halfHeight", 24f, "debrisSprites", 4);
		SpikeTerrain spikes = Build.Obj<SpikeTerrain>("Spikes");
		Build.Fill(spikes, "hbTouch", new FPHitBox { left = -64, right = 64, top = 16, bottom = -8, enabled = true }, "textureMaterial", 0);
		spikes.transform.position = new Vector3(SpikeX, GroundY, 0);
	}

	/// <summary>A hitbox of the given half width and half height around the object.</summary>
	public static FPHitBox Box(float halfWidth, float halfHeight) => new FPHitBox { left = -halfWidth, right = halfWidth, top = halfHeight, bottom = -halfHeight, enabled = true };

	/// <summary>A stage object at (x, y): a sprite with an animator and T, with fields as Build.Fill sets them.</summary>
	public static T Place<T>(float x, float y, params object[] spec) where T : Component
	{
		GameObject go = new GameObject(typeof(T).Name);
		go.AddComponent<SpriteRenderer>();
		go.AddComponent<Animator>();
		T c = go.AddComponent<T>();
		Build.Fill(c, spec);
		go.transform.position = new Vector3(x, y, 0);
		return c;
	}

	/// <summary>Gives a stage object a box collider of terrain that the player stands on or runs into.</summary>
	static void Solid(Component c, string tag, float w, float h)
	{
		c.gameObject.tag = tag;
		c.gameObject.AddComponent<BoxCollider2D>().size = new Vector2(w, h);
	}

	/// <summary>The results screen's prefab: header, time, crystals, lives, items and total panels, one button (or as spec says).</summary>
	static FPResultsMenu ResultsMenu(params object[] spec)
	{
		FPResultsMenu results = Build.Prefab<FPResultsMenu>("Results Menu", new object[] { "objectList", 11, "pfButtons", 1, "menuSpritesRegular", 1,
			"menuSpritesSelected", 1, "headerSprite", 2, "adventureCutscene", new FPResultsMenuSceneChange[0], "pfHudDigit", Digit("Results Digit"),
			"pfHudPowerup", ItemIcon().gameObject, "potionSlot", Digit("Results Bottle"), "potionSprite", Digit("Results Potion") }.Concat(spec).ToArray());
		foreach (int text in new[] { FPResultsMenu.PF_TIMETEXT, FPResultsMenu.PF_GEMSTEXT }) results.objectList[text].AddComponent<TextMesh>();
		Build.Fill(results.rankIcon, "digitFrames", 6);
		return results;
	}

	static FPPlayer PlayerPrefab(FPCharacterID id)
	{
		GameObject go = Engine.CreatePrefab("Player " + id);
		go.AddComponent<SpriteRenderer>();
		go.AddComponent<Animator>();
		FPPlayer p = go.AddComponent<FPPlayer>();
		Build.Fill(p, "characterID", id, "enablePhysics", true, "halfWidth", 10f, "halfHeight", 32f,
			"animator", go.GetComponent<Animator>(), "spriteRenderer", go.GetComponent<SpriteRenderer>());
		p.childAnimator = null; // the code takes it from childSprite, which these prefabs lack
		return p;
	}

	/// <summary>A scene instance of a pooled object, kept out of the play area, so its type registers and can be spawned;
	/// a child sprite it makes copies of is a blank one.</summary>
	static T Effect<T>(params object[] spec) where T : FPBaseObject
	{
		T obj = Place<T>(-2000, 2000, spec);
		foreach (FieldInfo f in typeof(T).GetFields().Where(f => f.FieldType == typeof(FPChildSprite) && f.GetValue(obj) == null)) f.SetValue(obj, ChildSprite());
		return obj;
	}

	static void Terrain(string tag, float x, float y, float w, float h)
	{
		BoxCollider2D box = Build.Obj<BoxCollider2D>(tag);
		box.tag = tag;
		box.size = new Vector2(w, h);
		box.transform.position = new Vector3(x, y, 0);
	}

	static void Enemy(Vector3 at)
	{
		GameObject go = new GameObject("Macer Ball");
		go.AddComponent<SpriteRenderer>();
		go.AddComponent<Animator>();
		MacerBall ball = go.AddComponent<MacerBall>();
		FPHitBox box = new FPHitBox { left = -16, right = 16, top = 16, bottom = -16, enabled = true };
		Build.Fill(ball, "health", 6f, "enablePhysics", true, "halfWidth", 16f, "halfHeight", 16f, "gravityStrength", -0.25f,
			"hbWeakpoint", box, "hbBlock", box);
		go.transform.position = at;
	}

	/// <summary>A HUD digit prefab: a sprite with frames for the values it shows.</summary>
	static GameObject Digit(string name, int frames = 12)
	{
		FPHudDigit d = Build.Prefab<SpriteRenderer>(name).gameObject.AddComponent<FPHudDigit>();
		Build.Fill(d, "digitFrames", frames);
		return d.gameObject;
	}

	static FPHudMaster Hud()
	{
		GameObject water = Digit("HUD Water Meter");
		Build.Child<SpriteRenderer>(water.transform, "Meter");
		FPHudDigit revive = Digit("HUD Revive").GetComponent<FPHudDigit>();
		for (int i = 1; i < 6; i++) Build.Child<FPHudDigit>(revive, "Digit " + i);
		GameObject prompt = Engine.CreatePrefab("HUD Button Prompt");
		Build.Child<TextMesh>(prompt.transform, "Text");
		GameObject gameOver = Digit("HUD Game Over", 2);
		gameOver.SetActive(false);
		FPHudMaster hud = Build.Obj<FPHudMaster>("Stage HUD");
		Build.Fill(hud, "pfHudDigit", Digit("HUD Digit"), "pfHudTimeLimitDigit", Digit("HUD Small Digit"), "pfHudLifeIcon", Digit("HUD Life Icon"),
			"pfHudBike", Digit("HUD Bike"), "pfHudEnergyIcon", Digit("HUD Energy Icon"), "pfHudLifePetal", Digit("HUD Petal"),
			"pfHudShield", Digit("HUD Shield"), "pfHudGameOver", gameOver, "pfHudWaterMeter", water, "pfHudRevive", revive,
			"pfButtonPrompt", prompt, "pfHudGuide", Build.Prefab<SuperTextMesh>("HUD Guide"));
		return hud;
	}

	static void PauseMenu()
	{
		MenuInstructions guide = Build.Prefab<MenuInstructions>("MenuInstructions", "numberOfPages", 2, "buttonUp", 0, "buttonDown", 0, "buttonLeft", 0,
			"buttonRight", 0, "buttonJump", 0, "buttonAttack", 0, "buttonSpecial", 0, "buttonGuard", 0, "buttonConfirm", 0,
			"spritesLilac", 0, "spritesCarol", 0, "spritesMilla", 0, "spritesNeera", 0);
		guide.sourceMenu = null; // back to the pause menu
		FPPauseMenu pause = Build.Obj<FPPauseMenu>("Hud Pause Menu");
		Build.Fill(pause, "pfButtons", 7, "pfItemBox", 2, "menuSpritesRegular", 10, "menuSpritesSelected", 10, "potionSlot", 10,
			"spriteBottom", 10, "spriteMiddle", 10, "spriteTop", 10, "spriteBottle", 3, "settingsMenu", SettingsMenu(), "guideMenu", guide,
			"cameraMenu", Build.Prefab<MenuPhoto>("MenuPhoto"), "itemIcon", new[] { ItemIcon(), ItemIcon() });
		foreach (GameObject button in pause.pfButtons) Build.Child<MenuText>(button.transform, "Text");
	}

	static FPHudDigit ItemIcon() => Digit("Item Icon", 60).GetComponent<FPHudDigit>();
}
