// The file screen (as MainMenu's Play opens it outside the demo) and the tutorial stages, as the engine's
// scene data would hold them. What happens there is the game's own code.
using UnityEngine;

public static partial class Scenes
{
	public const string FileScene = "FileMenu";
	/// <summary>The tutorial's lessons: the first zone's centre, then one every LessonSpacing; each barrier stands past its zone.</summary>
	public const float LessonX = 600, LessonSpacing = 600, BarrierOffset = 160;

	static void RegisterFileScenes()
	{
		Engine.RegisterScene(FileScene, FileMenu);
		Engine.RegisterScene("Tutorial1", () => Tutorial(FPCharacterID.LILAC));
		Engine.RegisterScene("Tutorial1Carol", () => Tutorial(FPCharacterID.CAROL));
		Engine.RegisterScene("Tutorial1Milla", () => Tutorial(FPCharacterID.MILLA));
		Engine.RegisterScene("Tutorial1Neera", () => Tutorial(FPCharacterID.NEERA));
	}

	/// <summary>The menu scene, opening the file screen in place of the splash screen.</summary>
	static void FileMenu()
	{
		MainMenu();
		GameObject startup = GameObject.Find("Menu Startup");
		MenuMain main = startup.GetComponent<MenuStartup>().mainMenu.GetComponent<MenuMain>();
		Object.DestroyImmediate(startup);
		MenuCharacterSelect character = main.characterMenu.GetComponent<MenuCharacterSelect>();
		MenuClassicPrompt classic = Build.Prefab<MenuClassicPrompt>("MenuClassicPrompt", "menuOptions", 2, "nextMenu", character);
		MenuGameMode mode = Build.Prefab<MenuGameMode>("MenuGameMode", "menuOptions", 3, "characterMenu", character, "warningMenu", classic);
		MenuTutorialPrompt tutorial = Build.Prefab<MenuTutorialPrompt>("MenuTutorialPrompt", "menuOptions", 3);

		const int slots = 3;
		MenuFile file = Build.Prefab<MenuFile>("MenuFile", "menuOptions", 3, "characterIcons", slots, "clearIcons", slots, "pfPowerupIcon", ItemIcon(),
			"gameModeMenu", mode, "characterMenu", character, "tutorialPromptMenu", tutorial);
		file.files = new MenuFilePanel[slots];
		for (int i = 0; i < slots; i++)
		{
			MenuFilePanel panel = Build.Child<SpriteRenderer>(file.fileParent.transform, "File " + (i + 1)).gameObject.AddComponent<MenuFilePanel>();
			Build.Fill(panel, "pfItemBox", 4, "itemIcon", 2, "potionSlot", 10, "spriteBottom", 10, "spriteMiddle", 10, "spriteTop", 10, "spriteBottle", 3);
			panel.on.SetActive(false);
			panel.error.SetActive(false);
			file.files[i] = panel;
		}
		main.fileMenu = file.gameObject; // Play's menu outside the demo
		Object.Instantiate(file.gameObject);
	}

	/// <summary>
	/// A tutorial stage: ground, the character's lessons (a zone asking for a move and the barrier it bursts),
	/// what a lesson needs (the fuel, a shooter), a TV showing the first lesson and a turret. The last lesson's flag clears the stage.
	/// </summary>
	static void Tutorial(FPCharacterID who)
	{
		PlayerStates[] lessons = who switch
		{
			FPCharacterID.CAROL => new[] { PlayerStates.CAROL_HASBIKE, PlayerStates.CAROL_NOBIKE, PlayerStates.CAROL_BIKERECALL },
			FPCharacterID.MILLA => new[] { PlayerStates.MILLA_REFLECT },
			FPCharacterID.NEERA => new[] { PlayerStates.NEERA_FREEZE, PlayerStates.NEERA_FOCUS },
			_ => new[] { PlayerStates.NEERA_FOCUS }, // Lilac's fuel powers her up as Neera's does
		};
		float width = LessonX + lessons.Length * LessonSpacing;
		FPStage stage = Stage(FPTransitionTypes.TITLECARD, "Tutorial", width);
		// Each tutorial holds its own character, whoever the file's character is.
		FPPlayer player = stage.playerList[(int)who];
		stage.playerList = new[] { player, player, player, player, player };
		Effect<HitSpark>();
		Effect<GuardFlash>();
		Effect<Explosion>("childParticles", new FPChildSprite[0]);
		Effect<WhiteBurst>();
		Effect<ItemCrystal>();
		Effect<HitBlock>();

		TutorialManager manager = Build.Obj<TutorialManager>("Tutorial Manager");
		Build.Fill(manager, "noDamage", true, "clearFlag", lessons.Length - 1, "nextScene", "MainMenu",
			"vaClearLilac", 1, "vaClearCarol", 1, "vaClearMilla", 1, "vaClearNeera", 1);
		for (int i = 0; i < lessons.Length; i++)
		{
			float x = LessonX + i * LessonSpacing;
			TutorialZone zone = Build.Obj<TutorialZone>("Tutorial Zone " + i);
			Build.Fill(zone, "range", new Vector2(256, 192), "barrierFlag", i, "tutMan", manager, "requiredState", lessons[i]);
			zone.transform.position = new Vector3(x, GroundY + 64, 0);
			BoxCollider2D wall = Build.Obj<BoxCollider2D>("Tutorial Barrier " + i);
			wall.tag = "Terrain Solid";
			wall.size = new Vector2(32, 192);
			wall.gameObject.AddComponent<SpriteRenderer>();
			Build.Fill(wall.gameObject.AddComponent<TutorialBarrier>(), "tutMan", manager, "barrierFlag", i);
			wall.transform.position = new Vector3(x + BarrierOffset, GroundY + 96, 0);
			if (lessons[i] == PlayerStates.NEERA_FOCUS || lessons[i] == PlayerStates.CAROL_HASBIKE) Fuel(new Vector3(x, GroundY + 32, 0));
			if (lessons[i] == PlayerStates.MILLA_REFLECT) Shooter(new Vector3(x + BarrierOffset - 48, GroundY + 40, 0));
		}

		// The turret stands in the first lesson (Neera freezes it there), of the shooter's faction, so its shots pass it; the TV shows that lesson.
		Turretus turret = Build.Obj<Animator>("Turretus").gameObject.AddComponent<SpriteRenderer>().gameObject.AddComponent<Turretus>();
		FPHitBox box = new FPHitBox { left = -16, right = 16, top = 16, bottom = -16, enabled = true };
		Build.Fill(turret, "faction", "Enemy", "health", 3f, "halfWidth", 16f, "halfHeight", 16f, "hbWeakpoint", box, "hbBlock", box);
		turret.transform.position = new Vector3(LessonX + 64, GroundY + 16, 0);
		TutorialTV tv = Build.Obj<TutorialTV>("Tutorial TV");
		Build.Fill(tv, "tutorialAnimation", who switch
		{
			FPCharacterID.MILLA => WhichAnimation.MILLA_SHIELD,
			FPCharacterID.NEERA => WhichAnimation.NEERA_LASSO,
			_ => WhichAnimation.ANY_RUN,
		}, "tutorialButton", who == FPCharacterID.MILLA || who == FPCharacterID.NEERA ? WhichInput.SPECIAL : WhichInput.RIGHT);
		tv.transform.position = new Vector3(LessonX - 96, GroundY + 96, 0);

		FPScreenTransition transition = GameObject.Find("Screen Transition").GetComponent<FPScreenTransition>();
		transition.stageHud = Hud();
		transition.transitionSpeed = 16;
		PauseMenu();
	}

	/// <summary>A fuel item placed in the stage (it shows the nearest player's icon).</summary>
	static void Fuel(Vector3 at)
	{
		ItemFuel fuel = Build.Obj<ItemFuel>("Item Fuel");
		Build.Fill(fuel, "iconSprite", 5);
		fuel.transform.position = at;
	}

	/// <summary>An emitter shooting left at the player, for Milla's shield to send a shot back.</summary>
	static void Shooter(Vector3 at)
	{
		ProjectileEmitter emitter = Build.Obj<ProjectileEmitter>("Projectile Emitter");
		Build.Fill(emitter, "faction", "Enemy", "startSpeed", new Vector2(-4, 0), "delay", 120f, "distanceToFire", 400f);
		emitter.transform.position = at;
	}
}
