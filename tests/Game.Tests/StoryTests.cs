using System;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The story scenes through the host's builders: hub NPCs, cutscenes, time capsules and audio logs, credits.</summary>
public class StoryTests : GameTest
{
	/// <summary>Loads a scene and runs until its objects are registered.</summary>
	static void Open(string scene)
	{
		Engine.LoadScene(scene);
		RunUntil(() => FPStage.objectsRegistered, 20);
	}

	/// <summary>Holds key until the condition holds, then releases it and steps once.</summary>
	static void HoldThenStep(KeyCode key, Func<bool> until, int max = 600)
	{
		Hold(key, until, max);
		Engine.Step();
	}

	/// <summary>Taps a key, then lets the input delays pass.</summary>
	static void Key(KeyCode key, int wait = 20)
	{
		Tap(key);
		Engine.Run(wait);
	}

	/// <summary>A blank scene standing for one another helper builds, so a test sees that the game asked for it.</summary>
	static void Placeholder(string scene) => Engine.RegisterScene(scene, () => Scenes.Scaffold(FPTransitionTypes.FADE_IN));

	static string NpcText => NPCController.stage.dialogBox.GetComponentsInChildren<MenuText>()[1].GetComponent<SuperTextMesh>().text;

	[Fact] // Up beside the NPC opens its dialog, Confirm steps through it, topics and options lead on, set flags and open the shop; the zone plays once; the chair
	public void HubNpcTalksSetsFlagsOpensTheShopAndTheZonePlaysOnce()
	{
		FPSaveManager.storyFlag[Scenes.ClearFlag] = 1; // the valley cleared: the flag's dialog comes first and lists the topic
		Open(Scenes.Hub);
		RunUntil(() => Player != null && Player.inputMethod != null, 100);
		FPHubNPC npc = Find<FPHubNPC>();
		FPHubNPCPartner partner = npc.GetComponentInChildren<FPHubNPCPartner>();
		HoldThenStep(KeyCode.RightArrow, () => Player.position.x > Scenes.NpcX - 90);
		RunUntil(() => Player.groundVel == 0, 60);
		Tap(KeyCode.UpArrow);
		RunUntil(() => NpcText == npc.dialog[1].lines[0].text, 60);
		Key(KeyCode.Return);
		Key(KeyCode.Return);
		Assert.Equal(new[] { "Bye", "The valley" }, NPCController.stage.dialogBox.GetComponentsInChildren<TextMesh>()
			.Where(t => t.name.StartsWith("Dialog Option")).Select(t => t.text));
		Key(KeyCode.DownArrow);
		Key(KeyCode.Return);
		Assert.Equal(npc.dialog[2].lines[0].text, NpcText);
		Key(KeyCode.Return);
		Key(KeyCode.Return, 60);
		Assert.Equal("", NpcText);

		// The next talk is the greeting.
		Tap(KeyCode.UpArrow);
		RunUntil(() => NpcText == npc.dialog[0].lines[0].text, 60);
		Assert.Equal(1, FPSaveManager.npcFlag[FPSaveManager.GetNPCNumber(npc.NPCName)]);
		Assert.Null(partner.transform.parent);
		Key(KeyCode.Return);
		Assert.Equal(npc.dialog[0].lines[1].text, NpcText);
		Key(KeyCode.Return);
		Key(KeyCode.Return);
		// Options: Shop, Open the gate, Bye.
		Key(KeyCode.DownArrow);
		Key(KeyCode.Return, 60);
		Assert.True(FPSaveManager.stageDoorFlags[1]);
		Assert.Equal("", NpcText);
		Assert.True(partner.onGround);

		// The zone's lines play as the player walks in, and not again on the way back; down on the chair sits.
		PlayerDialog zoneBox = GameObject.Find("Zone Dialog Box").GetComponent<PlayerDialog>();
		HoldThenStep(KeyCode.RightArrow, () => FPSaveManager.activatedDialogZones[0]);
		RunUntil(() => zoneBox.pfText.GetComponent<SuperTextMesh>().text == "This must be the old square.", 30);
		HoldThenStep(KeyCode.RightArrow, () => Player.position.x > Scenes.ChairX - 10);
		RunUntil(() => Player.groundVel == 0, 60);
		HoldThenStep(KeyCode.DownArrow, () => Player.currentAnimation == "Sit", 30);
		RunUntil(() => zoneBox.state == zoneBox.State_Default, 400);
		Assert.Equal("I should look around.", zoneBox.pfText.GetComponent<SuperTextMesh>().text);
		HoldThenStep(KeyCode.LeftArrow, () => Player.position.x < Scenes.NpcX + 90);
		RunUntil(() => Player.groundVel == 0, 60);
		Assert.True(zoneBox.state == zoneBox.State_Default);

		Tap(KeyCode.UpArrow);
		RunUntil(() => NpcText == npc.dialog[0].lines[0].text, 60);
		Key(KeyCode.Return);
		Key(KeyCode.Return);
		Key(KeyCode.Return);
		Key(KeyCode.Return);
		Assert.NotNull(Find<MenuShop>());
		Assert.Empty(Errors);
	}

	[Fact] // the cutscene's events run in order (a walk, a line, a hop); pause opens its menu, Resume goes on, Skip leaves for the next scene
	public void CutsceneRunsItsEventsPausesResumesAndSkips()
	{
		Placeholder("AdventureMenu");
		Open(Scenes.CutsceneMerga);
		FPEventSequence seq = Find<FPEventSequence>();
		FPBaseObject lilac = GameObject.Find("Lilac").GetComponent<FPBaseObject>(), carol = GameObject.Find("Carol").GetComponent<FPBaseObject>();
		PlayerDialog box = GameObject.Find("Dialog Box").GetComponent<PlayerDialog>();
		Func<string> line = () => box.pfText.GetComponent<SuperTextMesh>().text;
		Engine.Run(20);
		Assert.True(lilac.position.x > 100 && lilac.position.x < 300);
		Assert.True(lilac.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("Walking"));
		RunUntil(() => line() == "Something is wrong in the throne room.", 40);
		RunUntil(() => carol.position.y > Scenes.GroundY + 40, 60);
		Assert.Equal(FPDirection.FACING_LEFT, carol.direction);

		MenuCutscenePause pause = Find<MenuCutscenePause>();
		Key(KeyCode.Escape, 40);
		Assert.Equal(0, pause.transform.position.x);
		Assert.Equal(FPStageState.STATE_PAUSED, FPStage.state);
		float x = carol.position.x;
		Key(KeyCode.Return);
		Assert.Equal(FPStageState.STATE_RUNNING, FPStage.state);
		RunUntil(() => carol.position.x < x, 5);
		RunUntil(() => line() == "Stay close.", 200);
		Assert.Equal(new Vector2(380, Scenes.GroundY + 32), carol.position);
		Assert.Equal(300, lilac.position.x);
		Assert.True(lilac.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("Idle"));

		Key(KeyCode.Escape, 40);
		Key(KeyCode.DownArrow);
		Key(KeyCode.Return);
		Assert.True(seq.state != seq.State_Event);
		RunUntil(() => scenesLoaded.Last() == "AdventureMenu", 120);
		Assert.Empty(Errors);
	}

	[Fact] // an object the events switch on stays off until its event (the globe's zoom), then runs; the end leads on
	public void CutsceneObjectWaitsForItsEvent()
	{
		Placeholder("AdventureMenu");
		Open(Scenes.CutsceneGlobe);
		FPBaseObject zoom = Find<FPEventSequence>().events.Last().activateObject;
		PlayerDialog box = GameObject.Find("Dialog Box").GetComponent<PlayerDialog>();
		RunUntil(() => box.pfText.GetComponent<SuperTextMesh>().text == "Look, the globe is on again!", 200);
		Assert.False(zoom.gameObject.activeSelf);
		Assert.Equal(1f, FPCamera.stageCamera.GetZoom());
		RunUntil(() => zoom.gameObject.activeSelf, 200);
		Engine.Run(10);
		Assert.True(FPCamera.stageCamera.GetZoom() > 1f);
		RunUntil(() => scenesLoaded.Last() == "AdventureMenu", 400);
		Assert.Empty(Errors);
	}

	[Fact] // the capsule found in a stage is placed (2) and saved while the scene's events wait, and its slot appears; its log then plays with subtitles
	public void TimeCapsuleIsRecordedAndItsLogPlaysWithSubtitles()
	{
		try
		{
			FPSaveManager.demoMode = false;
			FPSaveManager.NewGame(1);
			FPSaveManager.gameMode = FPGameMode.ADVENTURE;
			FPSaveManager.timeCapsules[0] = 1;
			Placeholder("AdventureMenu");
			Open(Scenes.TimeCapsule);
			Engine.Run(5);
			Assert.Equal(2, FPSaveManager.timeCapsules[0]);
			Assert.True(System.IO.File.Exists(System.IO.Path.Combine(dataPath, "1.json")));
			Animator machine = GameObject.Find("Capsule Machine").GetComponent<Animator>();
			MenuTimeCapsule menu = Find<MenuTimeCapsule>();
			Assert.DoesNotContain(menu.capsuleSlots, s => s.activeSelf);
			Engine.Run(150);
			Assert.False(machine.GetCurrentAnimatorStateInfo(0).IsName("Open"));
			Assert.Equal(new[] { true, false }, menu.capsuleSlots.Take(2).Select(s => s.activeSelf));
			Key(KeyCode.Return, 80);
			Key(KeyCode.Return, 60);
			Assert.True(machine.GetCurrentAnimatorStateInfo(0).IsName("Open"));
			RunUntil(() => scenesLoaded.Last() == "AdventureMenu", 120);
		}
		finally
		{
			FPSaveManager.demoMode = true;
		}

		Open(Scenes.AudioLogs);
		Engine.Run(5);
		Key(KeyCode.RightArrow);
		Key(KeyCode.Return);
		PlayerDialog box = Engine.AllComponents<PlayerDialog>().First(b => b.isActiveAndEnabled);
		RunUntil(() => box.pfText.GetComponent<SuperTextMesh>().text == "This is the first record.", 200);
		Assert.Contains(Engine.AllComponents<AudioSource>(), a => a.isPlaying && a.clip?.name == "Log 1");
		Assert.Contains(Engine.AllComponents<AudioSource>(), a => a.isPlaying && a.clip?.name == "Log Music");
		RunUntil(() => box.pfText.GetComponent<SuperTextMesh>().text == "Keep it safe.", 200);
		// Back on the grid (rows 0-4, 5-10, 11-15): Down from option 10 reaches Back, Up returns, Up again reaches 4.
		MenuPangu logs = Find<MenuPangu>();
		Key(KeyCode.Return);
		Keys(Enumerable.Repeat(KeyCode.RightArrow, 9).ToArray());
		Assert.True(logs.rootOptions[10].selected);
		foreach (int option in new[] { 15, 10, 4 })
		{
			Keys(option == 15 ? KeyCode.DownArrow : KeyCode.UpArrow);
			Assert.True(logs.rootOptions[option].selected);
		}
		Assert.Empty(Errors);
	}

	[Fact] // the credits list the cleared stage, run faster while a button is held, and leave for the next scene
	public void CreditsRunAndLeaveForTheNextScene()
	{
		FPSaveManager.timeRecord[1] = 12345;
		FPSaveManager.lastEventScene = "AdventureSquare";
		Open(Scenes.Credits);
		Engine.Run(5);
		Assert.Contains(Engine.AllComponents<TextMesh>(), t => t.text == FPStage.TimeToString(12345));
		Assert.Null(FPSaveManager.lastEventScene);
		MenuCredits credits = Find<MenuCredits>();
		FPBaseObject view = GameObject.Find("Credits Camera").GetComponent<FPBaseObject>();
		float y = view.position.y;
		Engine.Run(10);
		float normal = y - view.position.y;
		Engine.Press(KeyCode.Z);
		Engine.Run(60);
		y = view.position.y;
		Engine.Run(10);
		Assert.True(y - view.position.y > 2 * normal);
		RunUntil(() => credits.option.selected, 400);
		Engine.Release(KeyCode.Z);
		Assert.True(GameObject.Find("Lilac").GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("Wave"));
		Key(KeyCode.Return);
		RunUntil(() => scenesLoaded.Last() == "MainMenu", 120);
		Assert.Equal(4, FPSaveManager.menuToLoad);
		Assert.Empty(Errors);
	}
}
