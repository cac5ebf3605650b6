using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The debug and test screens through the host's scenes. The menus they lead to are built elsewhere: blank stand-ins here.</summary>
public class DebugMenuTests : GameTest
{
	static void Key(KeyCode key)
	{
		Tap(key);
		Engine.Run(3);
	}

	[Fact] // a faked result (time 10 s later, 10 more crystals) is kept as the stage's record and the stage cleared; on to the adventure results
	public void StageDebugSavesAFakedResultAndLeavesToTheAdventureMenu()
	{
		Engine.RegisterScene("AdventureMenu", () => { });
		FPSaveManager.gameMode = FPGameMode.ADVENTURE;
		FPSaveManager.debugStageName = Scenes.DemoStage;
		FPSaveManager.debugStageID = 1;
		FPSaveManager.totalCrystals = 1000;
		Engine.LoadScene("StageDebugMenu");
		Engine.Run(5);
		MenuStageDebug menu = Find<MenuStageDebug>();
		FPStage stage = FPStage.currentStage;
		int time = stage.milliSeconds + stage.seconds * 100 + stage.minutes * 6000;
		Key(KeyCode.RightArrow);
		Key(KeyCode.DownArrow);
		Key(KeyCode.RightArrow);
		string shown = menu.textCrystals.text;
		int crystals = int.Parse(shown.Substring(12, shown.Length - 14));
		Key(KeyCode.DownArrow);
		Key(KeyCode.Return);
		RunUntil(() => scenesLoaded.Contains("AdventureMenu"), 200);
		Assert.Equal(time + 1000, FPSaveManager.timeRecord[1]);
		Assert.Equal(1000 + crystals, FPSaveManager.totalCrystals);
		Assert.Equal(1, FPSaveManager.storyFlag[FPSaveManager.GetStoryFlag(1)]);
		Assert.Equal(4, FPSaveManager.menuToLoad);
		Assert.Empty(Errors);
	}

	[Fact] // the hub's first flag (4 for hub 2), one up, applied: raised to 9, and back to the adventure menu's main page
	public void HubDebugRaisesAStoryFlag()
	{
		Engine.RegisterScene("AdventureMenu", () => { });
		FPSaveManager.debugStageID = 2;
		Engine.LoadScene("MenuHubDebug");
		Engine.Run(5);
		MenuHubDebug menu = Find<MenuHubDebug>();
		Assert.Equal("Story Flag: < 4 >", menu.textStoryFlag.text);
		Key(KeyCode.RightArrow);
		Assert.Equal("Story Flag: < 5 >", menu.textStoryFlag.text);
		Key(KeyCode.DownArrow);
		Key(KeyCode.Return);
		RunUntil(() => scenesLoaded.Contains("AdventureMenu"), 200);
		Assert.Equal(9, FPSaveManager.storyFlag[5]);
		Assert.Equal(0, FPSaveManager.storyFlag[4]);
		Assert.Equal(0, FPSaveManager.menuToLoad);
		Assert.Empty(Errors);
	}

	[Fact] // cutscene 2 chosen with Carol: all story flags cleared, its preset written, its character forced, its start place set
	public void CutsceneDebugJumpsToTheSceneWithItsPresetFlags()
	{
		Engine.RegisterScene("Cutscene_RoyalPalace_Merga", () => { });
		FPSaveManager.storyFlag[3] = 7;
		FPSaveManager.character = FPCharacterID.MILLA;
		Engine.LoadScene("MenuCutsceneDebug");
		Engine.Run(5);
		MenuCutsceneDebug menu = Find<MenuCutsceneDebug>();
		foreach (KeyCode key in new[] { KeyCode.RightArrow, KeyCode.DownArrow, KeyCode.RightArrow, KeyCode.DownArrow, KeyCode.RightArrow }) Key(key);
		Assert.Equal("Carol", menu.textCharacter.textMesh.text);
		Assert.Equal("Scene 001", menu.textSceneID.textMesh.text);
		Assert.Equal("Royal Palace, Merga", menu.textSceneDescription.textMesh.text);
		Key(KeyCode.DownArrow);
		Key(KeyCode.Return);
		RunUntil(() => scenesLoaded.Contains("Cutscene_RoyalPalace_Merga"), 200);
		Assert.Equal(FPGameMode.CINEMATIC, FPSaveManager.gameMode);
		Assert.Equal(FPCharacterID.LILAC, FPSaveManager.character);
		Assert.Equal(new byte[] { 0, 3, 1, 1 }, new[] { FPSaveManager.storyFlag[3], FPSaveManager.storyFlag[18], FPSaveManager.storyFlag[21], FPSaveManager.storyFlag[22] });
		Assert.Equal(new Vector2(640, -320), FPStage.hubCheckpointPos);
		Assert.Empty(Errors);
	}

	[Fact] // the second line of the first scene is chosen and played in the dialog box (speaker's name, text); Close closes it
	public void DialogTestStepsThroughLinesAndPlaysThem()
	{
		Engine.LoadScene("MenuDialogTest");
		Engine.Run(5);
		MenuDialogTest menu = Find<MenuDialogTest>();
		PlayerDialog box = menu.dialogBox;
		Key(KeyCode.DownArrow);
		Key(KeyCode.RightArrow);
		Assert.Equal("Line 2/3", menu.currentLineText.textMesh.text);
		Assert.Equal("CAROL", menu.currentLineDescription.textMesh.text);
		Key(KeyCode.DownArrow);
		Key(KeyCode.Return);
		Assert.True(box.state == box.State_Open);
		Assert.Equal("CAROL", box.pfName.GetComponent<TextMesh>().text);
		Assert.Equal("Hi there.", box.pfText.GetComponent<SuperTextMesh>().text);
		Key(KeyCode.DownArrow);
		Key(KeyCode.DownArrow);
		Key(KeyCode.Return);
		Assert.False(box.state == box.State_Open);
		foreach (string line in new[] { "A", "B", "C", "D" }) box.Queue("CAROL", line); // a full queue plays every line once
		RunUntil(() => box.state == box.State_Open, 60);
		Assert.Equal(new[] { "B", "C", "D", "" }, box.queue.Select(q => q.text));
		Assert.Empty(Errors);
	}
}
