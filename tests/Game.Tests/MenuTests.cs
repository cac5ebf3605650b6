using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Menu tests start the host's MainMenu scene at a given menu and press keys.</summary>
public abstract class MenuTest : GameTest
{
	/// <summary>Loads MainMenu with FPSaveManager.menuToLoad = menu and runs until the menus take input.</summary>
	protected static void StartAt(byte menu)
	{
		FPSaveManager.menuToLoad = menu;
		Engine.LoadScene("MainMenu");
		Engine.Run(10);
	}

	/// <summary>Taps a key, then lets the menus' input delays pass.</summary>
	protected static void Key(KeyCode key)
	{
		Tap(key);
		Engine.Run(20);
	}

	/// <summary>Waits for menu T, then 40 frames: until then the menu that opened it still reads the same input.</summary>
	protected static T Open<T>() where T : Object
	{
		RunUntil(() => Find<T>() != null, 120);
		Engine.Run(40);
		return Find<T>();
	}

	protected static MenuCharacterSelect OpenCharacterSelect()
	{
		StartAt(FPSaveManager.MENU_MAIN);
		Key(KeyCode.Return);
		return Open<MenuCharacterSelect>();
	}

	protected static MenuDifficulty OpenDifficulty()
	{
		OpenCharacterSelect();
		Key(KeyCode.Return);
		Key(KeyCode.Return);
		return Open<MenuDifficulty>();
	}
}

public class MenuTests : MenuTest
{
	[Fact] // one press skips the studio logo only, a second one the logo scene
	public void SplashSkipsToTitle()
	{
		StartAt(FPSaveManager.MENU_BOOTUP);
		Engine.Run(50);
		Key(KeyCode.Return);
		Engine.Run(130);
		Assert.NotNull(Find<MenuSplashScreen>());
		Assert.Null(Find<MenuTitleScreen>());
		Key(KeyCode.Return);
		Open<MenuTitleScreen>();
		Assert.Null(Find<MenuSplashScreen>());
		Assert.Empty(Errors);
	}

	[Fact] // cancel starts as confirm does
	public void TitleOpensMainMenu()
	{
		StartAt(FPSaveManager.MENU_TITLE);
		Key(KeyCode.Escape);
		Open<MenuMain>();
		Assert.Null(Find<MenuTitleScreen>());
		Assert.Empty(Errors);
	}

	[Fact] // the gallery is locked in the demo; cancel jumps to Quit
	public void MainMenuQuitEndsTheGame()
	{
		StartAt(FPSaveManager.MENU_MAIN);
		MenuMain main = Find<MenuMain>();
		Key(KeyCode.DownArrow);
		Key(KeyCode.Return);
		Assert.Equal(1, main.menuSelection);
		Assert.False(main.menuOptions[4].gameObject.activeSelf);
		Key(KeyCode.Escape);
		Assert.Equal(3, main.menuSelection);
		Key(KeyCode.Return);
		RunUntil(() => Engine.QuitRequested, 200);
		Assert.Empty(Errors);
	}

	[Fact] // Left wraps from the first character to the last; No in the confirm box sets nothing
	public void CharacterSelectSetsTheCharacter()
	{
		FPSaveManager.character = FPCharacterID.LILAC;
		OpenCharacterSelect();
		Key(KeyCode.LeftArrow);
		Key(KeyCode.Return);
		Key(KeyCode.Escape);
		Assert.Equal(FPCharacterID.LILAC, FPSaveManager.character);
		Key(KeyCode.Return);
		Key(KeyCode.Return);
		Assert.Equal(FPCharacterID.NEERA, FPSaveManager.character);
		Open<MenuDifficulty>();
		Assert.Empty(Errors);
	}

	[Fact] // Easy sets its items and potions in the item set and turns the assists on
	public void EasyTurnsAssistsOnAndOpensStageSelect()
	{
		FPSaveManager.assistGuard = 0;
		FPSaveManager.assistContinue = 0;
		OpenDifficulty();
		Key(KeyCode.UpArrow);
		Key(KeyCode.Return);
		Open<MenuStageSelect>();
		Assert.Equal(1, FPSaveManager.assistGuard);
		Assert.Equal(1, FPSaveManager.assistContinue);
		Assert.Equal(new[] { FPPowerup.MAX_LIFE_UP, FPPowerup.MORE_PETALS }, FPSaveManager.itemSets[0].powerups.Take(2));
		Assert.Equal(2, FPSaveManager.inventory[(int)FPPowerup.STRONG_REVIVALS]); // its potion is owned
		Assert.Empty(Errors);
	}

	[Fact] // cancel moves to Back first, then closes; the menu below takes input again
	public void CancelGoesBackThroughTheMenus()
	{
		OpenDifficulty();
		Key(KeyCode.Escape);
		Assert.NotNull(Find<MenuDifficulty>());
		Key(KeyCode.Escape);
		Assert.Null(Find<MenuDifficulty>());
		MenuCharacterSelect select = Find<MenuCharacterSelect>();
		Key(KeyCode.RightArrow);
		Assert.Equal(1, select.character);
		Key(KeyCode.Escape);
		Assert.Null(Find<MenuCharacterSelect>());
		Key(KeyCode.DownArrow);
		Assert.Equal(1, Find<MenuMain>().menuSelection);
		Assert.Empty(Errors);
	}

	[Fact] // Start wipes to the stage through the Loading scene
	public void StageSelectStartLoadsTheStageThroughLoading()
	{
		// A blank stand-in: the stage's own scene is built elsewhere.
		Engine.RegisterScene(Scenes.DemoStage, () => { });
		FPStage.checkpointEnabled = true;
		FPSaveManager.gameMode = FPGameMode.ADVENTURE;
		OpenDifficulty();
		Key(KeyCode.Return);
		Open<MenuStageSelect>();
		Key(KeyCode.Escape); // moves to "No" and stays
		Assert.NotNull(Find<MenuStageSelect>());
		Key(KeyCode.UpArrow);
		Key(KeyCode.Return);
		RunUntil(() => scenesLoaded.Count == 3, 300);
		Assert.Equal(new[] { "MainMenu", "Loading", Scenes.DemoStage }, scenesLoaded);
		Assert.Equal(FPGameMode.DEMO, FPSaveManager.gameMode);
		Assert.False(FPStage.checkpointEnabled);
		Assert.Empty(Errors);
	}

	[Fact] // cancel on Quit reloads the menu scene at the title
	public void CancelOnQuitReloadsTheMenuScene()
	{
		StartAt(FPSaveManager.MENU_MAIN);
		Key(KeyCode.Escape);
		Key(KeyCode.Escape);
		RunUntil(() => scenesLoaded.Count == 3, 300);
		Assert.Equal(new[] { "MainMenu", "Loading", "MainMenu" }, scenesLoaded);
		Open<MenuTitleScreen>();
		Assert.Null(Find<MenuSplashScreen>());
		Assert.Empty(Errors);
	}

	[Fact] // a scene not in the build is not loaded; ErrorMenu (not in the build either) is asked for
	public void UnknownSceneIsNotLoaded()
	{
		StartAt(FPSaveManager.MENU_MAIN);
		FPScreenTransition transition = GameObject.Find("Screen Transition").GetComponent<FPScreenTransition>();
		transition.transitionType = FPTransitionTypes.WIPE;
		transition.transitionSpeed = 48f;
		transition.sceneToLoad = "NoSuchStage";
		transition.BeginTransition();
		RunUntil(() => log.Any(l => l.Contains("'ErrorMenu' couldn't be loaded")), 200);
		Assert.Equal(new[] { "MainMenu" }, scenesLoaded);
		Assert.NotNull(Find<MenuMain>());
	}
}
