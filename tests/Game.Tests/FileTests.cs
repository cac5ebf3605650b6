using System;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>The file screen through the host's FileMenu scene; its saving lies behind the demo switch.</summary>
public class FileTests : MenuTest
{
	string SlotFile(int slot) => Path.Combine(dataPath, slot + ".json");

	/// <summary>Runs body with the demo switch off, as a full build has it.</summary>
	static void OutsideDemo(Action body)
	{
		FPSaveManager.demoMode = false;
		try { body(); }
		finally { FPSaveManager.demoMode = true; }
	}

	static MenuFile OpenFiles()
	{
		Engine.LoadScene(Scenes.FileScene);
		Engine.Run(10);
		return Find<MenuFile>();
	}

	/// <summary>A slot file as the game writes it: Carol with 321 crystals, then the statics are cleared again.</summary>
	static void WriteSlot(int slot, FPGameMode mode, int stageOneTime)
	{
		FPSaveManager.NewGame((byte)slot);
		FPSaveManager.gameMode = mode;
		FPSaveManager.character = FPCharacterID.CAROL;
		FPSaveManager.totalCrystals = 321;
		FPSaveManager.timeRecord[1] = stageOneTime;
		FPSaveManager.SaveToFile(slot);
		FPSaveManager.NewGame(1);
	}

	[Fact] // a new game on an empty slot is saved after the difficulty screen and the slot shows it
	public void NewGameWritesTheSlotFile() => OutsideDemo(() =>
	{
		MenuFile menu = OpenFiles();
		Key(KeyCode.RightArrow);
		Key(KeyCode.Return);
		Open<MenuCharacterSelect>();
		Key(KeyCode.Return);
		Key(KeyCode.Return);
		Open<MenuDifficulty>();
		Assert.False(File.Exists(SlotFile(2)));
		Key(KeyCode.Return);
		RunUntil(() => Find<MenuDifficulty>() == null, 200);
		Assert.True(File.Exists(SlotFile(2)));
		Assert.Null(Find<MenuCharacterSelect>());
		Assert.True(menu.files[1].on.activeSelf);
		Assert.Equal("Adventure", menu.files[1].gameMode.GetComponent<TextMesh>().text);
		Assert.False(menu.files[0].on.activeSelf);
		Assert.Empty(Errors);
	});

	[Fact] // loading fills the save manager from the file and wipes to the file's mode menu
	public void LoadingASlotMovesOnToItsMode() => OutsideDemo(() =>
	{
		Engine.RegisterScene("ClassicMenu", () => { }); // built elsewhere
		WriteSlot(1, FPGameMode.CLASSIC, 5000);
		MenuFile menu = OpenFiles();
		Assert.Equal("321", menu.files[0].crystals.GetComponent<TextMesh>().text);
		Key(KeyCode.Return);
		RunUntil(() => scenesLoaded.Contains("ClassicMenu"), 300);
		Assert.Equal(FPGameMode.CLASSIC, FPSaveManager.gameMode);
		Assert.Equal(FPCharacterID.CAROL, FPSaveManager.character);
		Assert.Equal(321, FPSaveManager.totalCrystals);
		Assert.Equal(1, FPSaveManager.fileSlot);
		Assert.Empty(Errors);
	});

	[Fact] // with no time on the first stage the tutorial is offered; back returns to the slots, yes plays it
	public void LoadingANewFileOffersTheTutorial() => OutsideDemo(() =>
	{
		WriteSlot(1, FPGameMode.ADVENTURE, 0);
		MenuFile menu = OpenFiles();
		Key(KeyCode.Return);
		Open<MenuTutorialPrompt>();
		Key(KeyCode.Escape);
		Key(KeyCode.Escape);
		Assert.Null(Find<MenuTutorialPrompt>());
		Key(KeyCode.RightArrow);
		Key(KeyCode.LeftArrow);
		Assert.Equal("File 1", menu.pfSliderText.textMesh.text);
		Key(KeyCode.Return);
		Open<MenuTutorialPrompt>();
		Key(KeyCode.Return);
		RunUntil(() => scenesLoaded.Contains("Tutorial1Carol"), 300);
		Assert.Equal(1, FPSaveManager.tutorialTarget);
		Assert.Empty(Errors);
	});

	[Fact] // a damaged file shows the error panel and cannot be played; delete marks it and Back removes it
	public void DamagedSlotIsShownAndDeleted()
	{
		File.WriteAllText(SlotFile(1), "{ damaged");
		MenuFile menu = OpenFiles();
		Assert.True(menu.files[0].error.activeSelf);
		log.Clear();
		Key(KeyCode.Return);
		Engine.Run(60);
		Assert.Null(Find<MenuCharacterSelect>());
		Key(KeyCode.DownArrow);
		Key(KeyCode.Return);
		Assert.True(menu.files[0].off.activeSelf);
		Assert.True(File.Exists(SlotFile(1)));
		Key(KeyCode.DownArrow);
		Key(KeyCode.Return);
		Assert.False(File.Exists(SlotFile(1)));
		Assert.Null(Find<MenuFile>());
		Assert.Empty(Errors);
	}

	[Fact] // with the mode unlocked, Classic asks first; No goes back to the modes, cancel closes them, Yes opens the character menu
	public void ModeMenuSetsClassicThroughItsPrompt()
	{
		OpenFiles();
		FPSaveManager.badges[FPSaveManager.BADGE_CLASSICUNLOCK] = 1;
		Key(KeyCode.Return);
		Open<MenuGameMode>();
		Key(KeyCode.DownArrow);
		Key(KeyCode.Return);
		Assert.Equal(FPGameMode.CLASSIC, FPSaveManager.gameMode);
		Open<MenuClassicPrompt>();
		Key(KeyCode.DownArrow);
		Key(KeyCode.Return);
		Assert.Null(Find<MenuClassicPrompt>());
		Key(KeyCode.Escape);
		Key(KeyCode.Escape);
		Assert.Null(Find<MenuGameMode>());
		Key(KeyCode.Return);
		Open<MenuGameMode>();
		Key(KeyCode.DownArrow);
		Key(KeyCode.Return);
		Open<MenuClassicPrompt>();
		Key(KeyCode.Return);
		Open<MenuCharacterSelect>();
		Assert.Equal(FPGameMode.CLASSIC, FPSaveManager.gameMode);
		Assert.Empty(Errors);
	}

	[Fact] // cancel backs out of character select to the slots (nothing saved), then closes the file screen
	public void CancelBacksOutOfTheNewGame() => OutsideDemo(() =>
	{
		MenuFile menu = OpenFiles();
		Key(KeyCode.Return);
		Open<MenuCharacterSelect>();
		Key(KeyCode.Escape);
		Assert.Null(Find<MenuCharacterSelect>());
		Assert.False(File.Exists(SlotFile(1)));
		Assert.True(menu.files[0].off.activeSelf); // still an empty slot
		Key(KeyCode.Escape);
		Assert.NotNull(Find<MenuFile>());
		Key(KeyCode.Escape);
		Assert.Null(Find<MenuFile>());
		Assert.Empty(Errors);
	});
}
