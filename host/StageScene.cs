// The demo stage as the engine's scene data would hold it: terrain boxes, the player prefabs, spawn point,
// HUD, pause menu, checkpoint, enemies, a pit to fall in and a crush zone. What happens there is the game's own code.
using UnityEngine;

public static partial class Scenes
{
	/// <summary>Ground top (player stands with its centre 32 above), the platform's top, the pit (no floor) and the checkpoint.</summary>
	public const float GroundY = -480, PlatformY = -400, PlatformX = 480, PitLeft = 1600, PitRight = 1800, CheckpointX = 1000;

	static void DemoStage_Build()
	{
		FPStage stage = Scaffold(FPTransitionTypes.TITLECARD, FPSaveManager.GetStageName(1));
		stage.stageID = 1;
		stage.playerList = new FPPlayer[5];
		for (int i = 0; i < 5; i++) stage.playerList[i] = PlayerPrefab((FPCharacterID)i);
		FPCamera cam = GameObject.Find("Stage Camera").GetComponent<FPCamera>();
		cam.parallaxLayers = new[] { new ParallaxLayer { layerMask = StageLayerIDs.FG_PLANE, xSize = 3000, ySize = 800, xFactor = 1, yFactor = 1 } };
		cam.xBoundaryR = cam.newXboundaryR = 3000;
		cam.yBoundaryB = cam.newYboundaryB = -800;
		cam.enableFallingKO = true;

		// Terrain: ground with a pit, walls at both ends, one platform to jump on.
		Terrain("Terrain Solid", PitLeft / 2, GroundY - 200, PitLeft, 400);
		Terrain("Terrain Solid", (PitRight + 3000) / 2, GroundY - 200, 3000 - PitRight, 400);
		Terrain("Terrain Solid", -32, -400, 64, 800);
		Terrain("Terrain Solid", 3032, -400, 64, 800);
		Terrain("Terrain Platform", PlatformX, PlatformY - 8, 160, 16);

		PlayerSpawnPoint spawn = Build.Obj<PlayerSpawnPoint>("Player Spawn Point");
		Build.Fill(spawn, "playerName", "Player 1", "characterMusic", 5);
		spawn.transform.position = new Vector3(160, GroundY + 32, 0);

		// The pooled objects the player and the enemies spawn.
		Effect<HitSpark>();
		Effect<GuardFlash>();
		for (int i = 0; i < 2; i++) Enemy(new Vector3(760 + i * 500, GroundY + 64, 0));
		FPCrushZone crush = Build.Obj<FPCrushZone>("Crush Zone");
		crush.hbTouch = new FPHitBox { left = -(PitRight - PitLeft) / 2, right = (PitRight - PitLeft) / 2, top = 64, bottom = -32, enabled = true };
		crush.transform.position = new Vector3(2400, GroundY + 32, 0);
		FPCheckpoint checkpoint = Build.Obj<FPCheckpoint>("Checkpoint");
		Build.Fill(checkpoint, "range", new Vector2(64, 128), "deleteObjects", 0, "enableObjects", 0);
		checkpoint.transform.position = new Vector3(CheckpointX, GroundY + 32, 0);

		FPHudMaster hud = Hud();
		FPScreenTransition transition = GameObject.Find("Screen Transition").GetComponent<FPScreenTransition>();
		transition.stageHud = hud;
		transition.transitionSpeed = 16;
		PauseMenu();
		PlayerMoves();
	}

	static FPPlayer PlayerPrefab(FPCharacterID id)
	{
		GameObject go = Engine.CreatePrefab("Player " + id);
		go.AddComponent<SpriteRenderer>();
		go.AddComponent<Animator>();
		FPPlayer p = go.AddComponent<FPPlayer>();
		Build.Fill(p, "characterID", id, "enablePhysics", true, "halfWidth", 10f, "halfHeight", 32f,
			"animator", go.GetComponent<Animator>(), "spriteRenderer", go.GetComponent<SpriteRenderer>());
		return p;
	}

	/// <summary>A scene instance of a pooled effect, so its type registers and can be spawned.</summary>
	static void Effect<T>() where T : FPBaseObject
	{
		Build.Obj<Animator>(typeof(T).Name).gameObject.AddComponent<SpriteRenderer>().gameObject.AddComponent<T>();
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
