// The minigames (Fists of Frog, the card game, mahjong) and the debug and test screens, each as the root of
// its own scene with blank placeholder art. What they do is the game's own code.
using System;
using System.Linq;
using UnityEngine;

public static partial class Scenes
{
	public static void RegisterDebugScenes()
	{
		Engine.RegisterScene("FistsOfFrog", FistsOfFrog_Build);
		Engine.RegisterScene("MenuCards", MenuCards_Build);
		Engine.RegisterScene("MenuMahjong", MenuMahjong_Build);
		Engine.RegisterScene("StageDebugMenu", StageDebugMenu_Build);
		Engine.RegisterScene("MenuHubDebug", MenuHubDebug_Build);
		Engine.RegisterScene("MenuCutsceneDebug", MenuCutsceneDebug_Build);
		Engine.RegisterScene("MenuDialogTest", MenuDialogTest_Build);
	}

	/// <summary>The pond (centre at the origin) with four flies on its inner ring and four crocs in it.</summary>
	static void FistsOfFrog_Build()
	{
		Scaffold(FPTransitionTypes.FADE_IN);
		GameObject body = Engine.CreatePrefab("Croc Body");
		body.AddComponent<SpriteRenderer>();
		FistsOfFrog game = new GameObject("Fists Of Frog").AddComponent<FistsOfFrog>();
		Build.Fill(game, "flies", 4, "hudLives", 2, "spritePlayer", 4, "spritePlayerUnarmed", 4, "spriteSplash", 4, "spritePoints", 4,
			"spriteCrocHead", 4, "spriteGreenCrocHead", 4, "pfSplash", Build.Prefab<SpriteRenderer>("Splash").gameObject, "pfCrocBody", body);
		foreach (GameObject screen in new[] { game.screenDemo, game.screenGameplay, game.screenPause, game.hudReady, game.hudGameOver }) screen.SetActive(false);
		game.player.transform.position = new Vector3(0, -96, 0);
		game.lilyPad.transform.position = new Vector3(0, 96, 0);
		for (int i = 0; i < game.flies.Length; i++)
		{
			game.flies[i].sprite = game.spriteFly;
			game.flies[i].transform.position = new Vector3(Mathf.Cos(i * Mathf.PI / 2) * 48, Mathf.Sin(i * Mathf.PI / 2) * 48, 0);
		}
		game.crocs = Enumerable.Range(0, 4).Select(i => new FOFCroc { body = new SpriteRenderer[4], angle = 45 + i * 90, radius = 72 }).ToArray();
	}

	/// <summary>Two hands (bottom, and top turned over) and the five element rows; earth is the centre pile.</summary>
	static void MenuCards_Build()
	{
		Scaffold(FPTransitionTypes.FADE_IN);
		MenuCards cards = new GameObject("Menu Cards").AddComponent<MenuCards>();
		Build.Fill(cards, "pfCard", Build.Prefab<SpriteRenderer>("Card").gameObject, "cardSprites", 46);
		cards.players = new[]
		{
			new CardStack { position = new Vector2(-168, -160), spacing = new Vector2(16, 0) },
			new CardStack { position = new Vector2(168, 160), spacing = new Vector2(-16, 0), rotation = 180 },
		};
		// Wood, earth (the centre pile, room for every earth card), water, fire, metal: a slot per rank.
		var rows = new[] { new Vector2(-200, 48), Vector2.zero, new Vector2(40, 48), new Vector2(-200, -48), new Vector2(40, -48) };
		cards.elementStacks = rows.Select((at, s) => new CardStack
		{
			cardID = new int[s == 1 ? 10 : 9], cardObj = new GameObject[s == 1 ? 10 : 9], position = at, spacing = s == 1 ? new Vector2(0, 2) : new Vector2(20, 0),
		}).ToArray();
	}

	/// <summary>A row of five tiles 40 apart; the fourth is a stack of two.</summary>
	static void MenuMahjong_Build()
	{
		Scaffold(FPTransitionTypes.FADE_IN);
		var heights = new[] { 1, 1, 1, 2, 1 };
		FPBaseObject[] tiles = heights.Select((h, i) =>
		{
			FPBaseObject tile = Build.Obj<SpriteRenderer>("Tile " + i).gameObject.AddComponent<FPBaseObject>();
			tile.transform.position = new Vector3(-80 + 40 * i, 0, 0);
			return tile;
		}).ToArray();
		MenuMahjong mahjong = new GameObject("Menu Mahjong").AddComponent<MenuMahjong>();
		Build.Fill(mahjong, "tileSprites", 9, "stackedTile", Build.Prefab<SpriteRenderer>("Stacked Tile").gameObject.AddComponent<FPChildSprite>());
		mahjong.tiles = tiles;
		mahjong.tileStack = heights;
		mahjong.stack = tiles.Select(_ => new MahjongStack()).ToArray();
	}

	/// <summary>Time, crystals, save, cancel.</summary>
	static void StageDebugMenu_Build()
	{
		Scaffold(FPTransitionTypes.FADE_IN);
		Build.Fill(new GameObject("Menu Stage Debug").AddComponent<MenuStageDebug>(), "pfButtons", 4, "menuSpritesRegular", 4, "menuSpritesSelected", 4);
	}

	/// <summary>Story flag, apply, back.</summary>
	static void MenuHubDebug_Build()
	{
		Scaffold(FPTransitionTypes.FADE_IN);
		Build.Fill(new GameObject("Menu Hub Debug").AddComponent<MenuHubDebug>(), "pfButtons", 3, "menuSpritesRegular", 3, "menuSpritesSelected", 3);
	}

	/// <summary>The demo stage and the two palace cutscenes, each cutscene with its story flag preset.</summary>
	static void MenuCutsceneDebug_Build()
	{
		Scaffold(FPTransitionTypes.FADE_IN);
		MenuCutsceneDebug debug = new GameObject("Menu Cutscene Debug").AddComponent<MenuCutsceneDebug>();
		Build.Fill(debug, "pfButtons", 5, "mainMenu", Build.Prefab<MenuMain>("MenuMain", "menuOptions", 7, "panels", 4),
			"cutsceneNameOffset", 1, "stageNames", new[] { DemoStage }, "cutsceneNames", new[] { "Cutscene_RoyalPalace_Globe", "Cutscene_RoyalPalace_Merga" },
			"cutscenePlayerPosition", new[] { Vector2.zero, new Vector2(640, -320) });
		for (int i = 0; i < 5; i++) debug.pfButtons[i].transform.localPosition = new Vector3(0, -32 * i, 0);
		debug.changeStoryFlags = new[]
		{
			new FPStoryFlagChange { flagsToChange = new[] { 18 }, newValues = new byte[] { 1 } },
			new FPStoryFlagChange { flagsToChange = new[] { 18, 21, 22 }, newValues = new byte[] { 3, 1, 1 }, forceCharacter = true, character = FPCharacterID.LILAC },
		};
		debug.textCharacter.paragraph = new[] { "Lilac", "Carol", "Milla", "Neera" };
		debug.textCategory.paragraph = new[] { "Stages", "Cutscenes" };
		debug.textSceneID.paragraph = new[] { "Scene ", "" };
		debug.textSceneDescription.paragraph = new[] { FPSaveManager.GetStageName(1), "Royal Palace, globe", "Royal Palace, Merga" };
	}

	/// <summary>Scene, line, play, (a spare button), close; a dialog holder of two cutscenes and a dialog box.</summary>
	static void MenuDialogTest_Build()
	{
		Scaffold(FPTransitionTypes.FADE_IN);
		FPDialog dialog = Build.Obj<FPDialog>("Dialog");
		dialog.cutscenes = new[]
		{
			new Cutscene { sceneTitle = "Greeting", dialogLines = new[] { Line(DialogCharacter.LILAC, "Hello!"), Line(DialogCharacter.CAROL, "Hi there."), Line(DialogCharacter.MILLA, "Good morning!") } },
			new Cutscene { sceneTitle = "Farewell", dialogLines = new[] { Line(DialogCharacter.NEERA, "Goodbye.") } },
		};
		PlayerDialog box = Build.Obj<PlayerDialog>("Dialog Box");
		Build.Fill(box);
		box.pfName.paragraph = Enum.GetNames(typeof(DialogCharacter));
		box.queue = new DialogQueue[4].Select(_ => new DialogQueue()).ToArray();
		int characters = Enum.GetValues(typeof(DialogCharacter)).Length;
		Build.Fill(new GameObject("Menu Dialog Test").AddComponent<MenuDialogTest>(), "dialogSystem", dialog, "dialogBox", box,
			"portraitSprites", characters, "pfButtons", 5, "menuSpritesRegular", 5, "menuSpritesSelected", 5);
	}

	static DialogLine Line(DialogCharacter who, string text) => new DialogLine { character = who, text = text, lengthOffset = 2 };
}
