// The story scenes as the engine's scene data would hold them: the hub AdventureSquare (NPCs, a partner, a
// dialog zone, a chair), the two palace cutscenes, the time-capsule scene, the audio-log player and the credits.
// What happens there is the game's own code.
using System;
using System.Linq;
using UnityEngine;

public static partial class Scenes
{
	public const string Hub = "AdventureSquare", CutsceneGlobe = "Cutscene_RoyalPalace_Globe", CutsceneMerga = "Cutscene_RoyalPalace_Merga",
		TimeCapsule = "TimeCapsule", AudioLogs = "AudioLogs", Credits = "Credits";
	/// <summary>Where the hub's NPC, its dialog zone and its chair stand.</summary>
	public const float NpcX = 600, ZoneX = 1000, ChairX = 1400;

	static void RegisterStory()
	{
		Engine.RegisterScene(Hub, AdventureSquare);
		Engine.RegisterScene(CutsceneGlobe, () => PalaceCutscene(true));
		Engine.RegisterScene(CutsceneMerga, () => PalaceCutscene(false));
		Engine.RegisterScene(TimeCapsule, TimeCapsuleScene);
		Engine.RegisterScene(AudioLogs, AudioLogScene);
		Engine.RegisterScene(Credits, CreditsScene);
	}

	static void AdventureSquare()
	{
		foreach (string name in new[] { "TalkBubble", "TalkNew" })
		{
			Engine.RegisterResource(name, Build.Prefab<SpriteRenderer>(name).gameObject.AddComponent<FPChildSprite>());
		}
		Stage(FPTransitionTypes.FADE_IN, Hub, 2000);
		Hud();
		PauseMenu();

		// The dialog box: background, tail (its second sprite), name and text.
		GameObject box = Engine.CreatePrefab("NPC Dialog Box");
		box.AddComponent<SpriteRenderer>();
		Build.Child<SpriteRenderer>(box.transform, "Tail");
		Build.Child<MenuText>(box.transform, "Name");
		Build.Child<MenuText>(box.transform, "Text");
		NPCController npcs = Build.Obj<NPCController>("NPC Controller");
		Build.Fill(npcs, "pfDialogBox", box, "stageHud", GameObject.Find("Stage HUD").GetComponent<FPHudMaster>(),
			"pfDialogOption", Build.Prefab<TextMesh>("Dialog Option").gameObject.AddComponent<MenuText>());

		NPCDialogOption[] options =
		{
			new NPCDialogOption { text = "Shop", nextLine = -2, dialogID = -1 },
			new NPCDialogOption { text = "Open the gate", nextLine = -1, dialogID = -1, doorFlag = 1 },
			new NPCDialogOption { text = "Bye", nextLine = -1, dialogID = -1 },
		};
		// Once the valley is cleared (story flag 1) the gatekeeper talks of it first and lists its topic, whose dialog
		// (priority -1: only the topic plays it) follows.
		FPHubNPC npc = Npc("Gatekeeper", NpcX, new NPCDialog
		{
			description = "Greeting", priority = 1,
			lines = new[] { Line("Welcome to the square."), Line("The gate stays shut at night."), new NPCDialogLine { text = "Anything else?", options = options } },
		}, new NPCDialog
		{
			description = "Valley news", priority = 2, enableAtStoryFlag = ClearFlag,
			lines = new[] { Line("You came back from the valley!"), new NPCDialogLine { text = "Want to hear about it?", options = new NPCDialogOption[0], showTopics = true } },
		}, new NPCDialog
		{
			description = "The valley", priority = -1,
			lines = new[] { Line("Dragons once lived in that valley."), Line("Their road leads past the gate.") },
		});
		npc.dialogTopics = new[] { new NPCDialogTopic { description = "The valley", enableAtStoryFlag = ClearFlag, dialogID = 2 } };
		npc.shopMenu = new[] { ShopMenu() };
		npc.itemsForSale = new[] { FPPowerup.EXTRA_STOCK };
		npc.itemCosts = new[] { 100 };
		npc.starCardRequirements = new int[1];
		npc.musicID = new FPMusicTrack[1];
		npc.payWithCrystals = true;
		FPHubNPCPartner partner = Build.Child<Animator>(npc, "Partner").gameObject.AddComponent<FPHubNPCPartner>();
		partner.gameObject.AddComponent<SpriteRenderer>();
		Build.Fill(partner, "parent", npc, "jumpSpeed", 2f, "enablePhysics", true, "halfWidth", 8f, "halfHeight", 8f);
		partner.activationMode = FPActivationMode.ALWAYS_ACTIVE;

		PlayerDialogZone zone = Build.Obj<PlayerDialogZone>("Dialog Zone");
		Build.Fill(zone, "range", new Vector2(64, 128), "dialogBox", DialogBox("Zone Dialog Box"),
			"dialogSystem", Story("Square", "Lilac", "This must be the old square.", "Lilac", "I should look around."),
			"dialogSequence", Calls(1, 2));
		zone.transform.position = new Vector3(ZoneX, GroundY + 32, 0);
		Chair chair = Build.Obj<Chair>("Chair");
		chair.hbTouch = new FPHitBox { left = -32, right = 32, top = 32, bottom = -32, enabled = true };
		chair.transform.position = new Vector3(ChairX, GroundY + 32, 0);
	}

	static NPCDialogLine Line(string text) => new NPCDialogLine { text = text, options = new NPCDialogOption[0] };

	static FPHubNPC Npc(string name, float x, params NPCDialog[] dialog)
	{
		GameObject go = new GameObject(name);
		go.AddComponent<SpriteRenderer>();
		go.AddComponent<Animator>();
		FPHubNPC npc = go.AddComponent<FPHubNPC>();
		Build.Fill(npc, "NPCName", name, "canTalk", true, "dialog", dialog, "dialogTopics", new NPCDialogTopic[0], "animateOnPlayerApproach", new string[0],
			"shopMenu", new GameObject[0], "perchLocations", new FPHubNPCPerch[0], "maxDistToPlayer", 200f, "halfWidth", 16f, "halfHeight", 32f);
		go.transform.position = new Vector3(x, GroundY + 32, 0);
		return npc;
	}

	static GameObject ShopMenu()
	{
		MenuShop shop = Build.Prefab<MenuShop>("MenuShop", "pfButtons", 2, "detailSlots", 3, "detailName", 3, "playerIcons", 4, "currencySprites", 2,
			"menuSpritesRegular", 2, "menuSpritesSelected", 2);
		return shop.gameObject;
	}

	/// <summary>A dialog box (a scene object, or a prefab): its name paragraphs are the speakers' names.</summary>
	static PlayerDialog DialogBox(string name, bool prefab = false)
	{
		PlayerDialog box = prefab ? Build.Prefab<PlayerDialog>(name) : Build.Obj<PlayerDialog>(name);
		Build.Fill(box, "queue", Enumerable.Range(0, 16).Select(_ => new DialogQueue()).ToArray());
		box.pfName.paragraph = Enum.GetNames(typeof(DialogCharacter)).Select(n => n[0] + n.Substring(1).ToLower()).ToArray();
		return box;
	}

	/// <summary>A dialog system with one cutscene: its title (line 0), then (speaker, text) pairs of 2 seconds each.</summary>
	static FPDialog Story(string title, params string[] lines) => Stories(new[] { title }.Concat(lines).ToArray());

	static FPDialog Stories(params string[][] scenes)
	{
		FPDialog d = Build.Obj<FPDialog>("Dialog System");
		d.cutscenes = scenes.Select(s => new Cutscene
		{
			sceneTitle = s[0],
			dialogLines = new[] { new DialogLine { text = s[0] } }.Concat(Enumerable.Range(0, s.Length / 2).Select(i => new DialogLine
			{
				character = Enum.Parse<DialogCharacter>(s[1 + 2 * i], true), text = s[2 + 2 * i], lengthOffset = 2,
			})).ToArray(),
		}).ToArray();
		return d;
	}

	/// <summary>Dialog calls for the given lines, heard by every character.</summary>
	static DialogCall[] Calls(params int[] ids) => ids.Select(id => new DialogCall { ID = id, characters = new[] { true, true, true, true } }).ToArray();

	/// <summary>A cast member of a scripted scene: an object with an animator.</summary>
	static FPBaseObject Actor(string name, float x, float y = GroundY + 32)
	{
		FPBaseObject a = Build.Obj<Animator>(name).gameObject.AddComponent<FPBaseObject>();
		a.gameObject.AddComponent<SpriteRenderer>();
		a.transform.position = new Vector3(x, y, 0);
		return a;
	}

	static void PalaceCutscene(bool globe)
	{
		Scaffold(FPTransitionTypes.FADE_IN);
		FPDialog story = globe
			? Story("Globe", "Lilac", "The palace looks different tonight.", "Carol", "Look, the globe is on again!", "Lilac", "Let's watch.")
			: Story("Merga", "Lilac", "Something is wrong in the throne room.", "Carol", "Stay close.", "Lilac", "Here we go.");
		PlayerDialog box = DialogBox("Dialog Box");
		FPBaseObject lilac = Actor("Lilac", 100), carol = Actor("Carol", 500);
		FPEventSequence seq = Build.Obj<FPEventSequence>("Event Sequence");
		var events = new[]
		{
			new FPDialogEvent { description = "Lilac walks in", time = 0, targetObject = lilac, destination = new Vector2(300, GroundY + 32),
				movementSpeed = 2, acceleration = 0.1f, movePose = "Walking", animateDuringMovement = true, pose = "Idle", music = new AudioClip { name = "Palace" } },
			new FPDialogEvent { description = "Lilac speaks", time = 30, targetObject = lilac, dialogLine = 1 },
			new FPDialogEvent { description = "Carol hops over", time = 60, targetObject = carol, cameraTarget = carol, destination = new Vector2(380, GroundY + 32),
				movementSpeed = 3, jumpStrength = 4, movePose = "Jump", animateDuringMovement = true, pose = "Idle", dialogLine = 2 },
			new FPDialogEvent { description = "Lilac answers", time = 240, targetObject = lilac, dialogLine = 3, pose = "Point", resetPose = true, fadeMusic = true, fadeSpeed = 0.01f },
		}.ToList();
		if (globe)
		{
			// The camera zooms in on the globe's broadcast while the last line plays; the stage keeps it off until its event.
			CutsceneZoom zoom = Build.Obj<CutsceneZoom>("Cutscene Zoom");
			zoom.zoomAmount = 1.5f;
			zoom.zoomSpeed = 0.02f;
			zoom.activationMode = FPActivationMode.NEVER_ACTIVE;
			events.Add(new FPDialogEvent { description = "Zoom on the globe", time = 250, activateObject = zoom });
			MenuGlobeCommercial commercial = Build.Obj<MenuGlobeCommercial>("MenuGlobeCommercial");
			Build.Fill(commercial, "dialogBox", box, "dialogSystem", story);
			commercial.scene.SetActive(false);
		}
		else
		{
			// The screen fades out and back in as the scene changes place.
			events.Add(new FPDialogEvent { description = "Fade", time = 250, fade = true });
		}
		Build.Fill(seq, "events", events.ToArray(), "dialogSystem", story, "dialogBox", box, "nextScene", "AdventureMenu");
		MenuCutscenePause pause = Build.Obj<MenuCutscenePause>("MenuCutscenePause");
		Build.Fill(pause, "menuOptions", 2, "targetEvents", new[] { seq });
	}

	static void TimeCapsuleScene()
	{
		Scaffold(FPTransitionTypes.FADE_IN);
		// The found capsule's picture (read before the menu places the capsule).
		Build.Fill(Build.Obj<SpriteRenderer>("Capsule Picture").gameObject.AddComponent<MenuTimeCapsuleSprite>(), "capsuleSprites", FPSaveManager.MAX_TIME_CAPSULES);
		// The capsule machine's scene waits while the capsule menu is open, then its events lead on: to the world map, or,
		// in classic mode (reached from an arena challenge), where the adventure part is off, back to the arena. The only
		// switch on game mode is ParentActivator's off-in-classic one, so the adventure part's first event switches the
		// arena exit off (time 2) before that exit's own event (time 10) ends the scene.
		FPBaseObject machine = Actor("Capsule Machine", 320, -180);
		ParentActivator adventure = Build.Obj<ParentActivator>("Adventure Only"), classic = Build.Obj<ParentActivator>("Classic Exit");
		Build.Fill(adventure, "disableInClassicMode", true, "activationMode", FPActivationMode.ALWAYS_ACTIVE);
		classic.activationMode = FPActivationMode.ALWAYS_ACTIVE;
		FPEventSequence seq = Build.Child<FPEventSequence>(adventure, "Event Sequence"), toArena = Build.Child<FPEventSequence>(classic, "Event Sequence");
		Build.Fill(seq, "events", new[] { new FPDialogEvent { description = "No arena", time = 2, deactivateObject = classic },
			new FPDialogEvent { description = "Machine opens", time = 3, targetObject = machine, pose = "Open" } }, "nextScene", "AdventureMenu");
		Build.Fill(toArena, "events", new[] { new FPDialogEvent { description = "Machine opens", time = 10, targetObject = machine, pose = "Open" } }, "nextScene", "ArenaMenu");
		FPBaseObject capsule = Actor("Capsule", 320, -180);
		MenuTimeCapsule menu = Build.Obj<MenuTimeCapsule>("MenuTimeCapsule");
		Build.Fill(menu, "capsuleList", FPSaveManager.MAX_TIME_CAPSULES, "capsuleSprites", FPSaveManager.MAX_TIME_CAPSULES,
			"capsuleSlots", FPSaveManager.MAX_TIME_CAPSULES, "targetCapsule", capsule, "eventSequence", new[] { seq, toArena }, "nextScene", "");
		menu.nextMenu = null;
		// The slots stay hidden until the save's capsules fill them.
		for (int i = 0; i < menu.capsuleList.Length; i++)
		{
			menu.capsuleList[i].transform.localPosition = new Vector3(-240 + 40 * i, -40, 0);
			menu.capsuleSlots[i].SetActive(false);
		}
	}

	static void AudioLogScene()
	{
		Scaffold(FPTransitionTypes.FADE_IN);
		// The welcome, then a log for each capsule.
		FPDialog logs = Stories(new[] { new[] { "Welcome", "Cordelia", "Welcome to the archive." },
			new[] { "First log", "Cordelia", "This is the first record.", "Cordelia", "Keep it safe." } }
			.Concat(Enumerable.Range(2, FPSaveManager.MAX_TIME_CAPSULES - 1).Select(i => new[] { "Log " + i, "Cordelia", "This is record " + i + "." })).ToArray());
		MenuPangu menu = Build.Obj<MenuPangu>("MenuPangu");
		GameObject footer = Build.Child<SuperTextMesh>(menu, "Footer").gameObject;
		// The root options as State_Main's grid moves over them: rows 0-4, 5-10 and 11-15.
		Build.Fill(menu, "rootOptions", 16, "logOptions", 0, "playbackOptions", 0, "talkSprites", 4, "capsuleFolderFooter", footer,
			"characterSprite", Build.Child<Animator>(menu, "Speaker").gameObject.AddComponent<SpriteRenderer>(), "characterTalkSprites", Build.Child<FPDialogSprites>(menu, "Talk Sprites"),
			"pfDialogBox", DialogBox("Log Dialog Box", true), "dialogSystem", logs, "menuDialog", new FPMapDialog[0],
			"audioLogs", Enumerable.Range(0, logs.cutscenes.Length).Select(i => new FPAudioLog
			{
				name = logs.cutscenes[i].sceneTitle, audio = new AudioClip { name = "Log " + i }, music = new AudioClip { name = "Log Music" },
				lines = new[] { new FPAudioLogLine { pose = "Talk" }, new FPAudioLogLine { time = 1, pose = "Nod" } },
			}).ToArray());
		// Option 0 (the welcome) is always open; capsule t opens option t + 1; those past the logs stay locked; the last is Back.
		for (int i = 1; i < menu.rootOptions.Length - 1; i++) menu.rootOptions[i].locked = true;
	}

	static void CreditsScene()
	{
		Scaffold(FPTransitionTypes.FADE_IN);
		GameObject entry = Engine.CreatePrefab("Stage Entry"), arenaEntry = Engine.CreatePrefab("Arena Entry");
		foreach (GameObject e in new[] { entry, arenaEntry })
		{
			Build.Child<SpriteRenderer>(e.transform, "icon");
			Build.Child<TextMesh>(e.transform, "name");
			Build.Child<TextMesh>(e.transform, "time");
			Build.Child<FPHudDigit>(e.transform, "rank");
		}
		FPBaseObject target = Actor("Credits Camera", 320, 2000), lilac = Actor("Lilac", 320, 1200);
		ParentActivator bg = Build.Obj<ParentActivator>("Credits Background");
		MenuCredits credits = Build.Obj<MenuCredits>("MenuCredits");
		Build.Fill(credits, "stageOrder", new[] { 1, 2 }, "spriteStageIcon", 2, "pfStageEntry", entry, "pfArena", Engine.CreatePrefab("Arena"), "pfArenaEntry", arenaEntry,
			"characterSprites", 5, "timeCapsules", FPSaveManager.MAX_TIME_CAPSULES, "timeCapsuleSprites", FPSaveManager.MAX_TIME_CAPSULES,
			"activateOnEnd", new FPBaseObject[0], "cast", new[] { lilac }, "castYOffset", new[] { 0f }, "castStartAnimation", new[] { "Idle" },
			"castAnimation", new[] { "Wave" }, "castVoice", 1, "castVoiceDelay", new[] { 10f }, "cameraTarget", target, "bgScroll", bg, "bgScrollMaxY", 400f,
			"normalSpeed", -4f, "fastForwardSpeed", -16f, "bgmCredits", 5, "nextScene", "MainMenu");
	}
}
