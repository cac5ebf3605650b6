using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Adventure mode: the world map scene, its location box, item sets, shop, pause, jukebox, album, missions, badges.</summary>
public class AdventureTests : MenuTest
{
	/// <summary>Loads the world map and runs until it takes input (Z confirms there: Return is also Pause).</summary>
	static MenuWorldMap StartMap()
	{
		Engine.LoadScene("AdventureMenu");
		Engine.Run(10);
		return Find<MenuWorldMap>();
	}

	/// <summary>Taps a direction and lets the player icon walk the road.</summary>
	static void Walk(KeyCode direction)
	{
		Tap(direction);
		Engine.Run(60);
	}

	/// <summary>Opens the global pause and enters folder n (0 inventory, 1 log, 2 badges, 3 misc).</summary>
	static MenuGlobalPause OpenFolder(int n)
	{
		Key(KeyCode.Escape);
		MenuGlobalPause pause = Open<MenuGlobalPause>();
		for (int i = 0; i < n; i++) Key(KeyCode.DownArrow);
		Key(KeyCode.RightArrow);
		return pause;
	}

	static string StateOf(MenuGlobalPause pause) => pause.state.Method.Name;

	[Fact] // a joined location is reached and kept when a menu opens; nothing is joined left of the hub; its box plays the
	// hub's dialog line for the character; with the game cleared and 13 capsules, the hub shows the new icon
	public void WalkingReachesJoinedLocationsOnly()
	{
		FPSaveManager.storyFlag[46] = 1;
		for (int i = 0; i < FPSaveManager.MAX_TIME_CAPSULES; i++) FPSaveManager.timeCapsules[i] = 1;
		MenuWorldMap map = StartMap();
		Assert.NotNull(map.mapScreens[1].map.locations[Scenes.MapHub].icon.transform.Find(map.newIcon.name + "(Clone)"));
		Walk(KeyCode.LeftArrow);
		Key(KeyCode.Escape);
		Open<MenuGlobalPause>();
		Assert.Equal(1, FPSaveManager.lastMap);
		Assert.Equal(Scenes.MapHub, FPSaveManager.lastMapLocation);
		Key(KeyCode.Escape);
		Assert.Null(Find<MenuGlobalPause>());
		Walk(KeyCode.LeftArrow);
		Key(KeyCode.Z);
		Assert.Equal("Lilac", map.dialogBox.pfName.GetComponent<TextMesh>().text);
		Assert.Equal("Let's stop by the square.", map.dialogBox.pfText.GetComponent<SuperTextMesh>().text);
		Open<MenuWorldMapConfirm>();
		Assert.Equal(Scenes.MapHub, FPSaveManager.lastMapLocation);
		Assert.Empty(Errors);
	}

	[Fact] // the demo stage's clear opens the road past the mission and plays the map's cutscene, a box per line, until
	// the next stage's flag; the stage's box plays its dialog while the flag is at most 1
	public void StageClearOpensTheRoadAndPlaysTheCutscene()
	{
		GameObject icon = StartMap().playerIcon;
		Walk(KeyCode.RightArrow);
		Walk(KeyCode.RightArrow);
		Assert.Equal(448, icon.transform.position.x); // still at the mission
		Assert.Null(Find<CutsceneDialog>());
		FPSaveManager.storyFlag[Scenes.ClearFlag] = 1;
		FPSaveManager.character = FPCharacterID.CAROL;
		MenuWorldMap map = StartMap();
		CutsceneDialog cutscene = Find<CutsceneDialog>();
		int Shown() => cutscene.panel.GetComponentsInChildren<SuperTextMesh>().Count(t => t.text != ""); // boxes with a line
		RunUntil(() => Shown() == 1, 60);
		Key(KeyCode.Z); // skips the first line
		Assert.Equal(2, Shown());
		Key(KeyCode.Z);
		Assert.Equal(3, Shown());
		Assert.True(cutscene.scrollbarGroup.activeSelf);
		Key(KeyCode.Z);
		Assert.True(cutscene.optionOkay.gameObject.activeSelf);
		float scrolled = cutscene.panel.transform.localPosition.y;
		Key(KeyCode.UpArrow);
		Engine.Run(20);
		Assert.True(cutscene.panel.transform.localPosition.y < scrolled - 50);
		Key(KeyCode.Z);
		Assert.Null(Find<CutsceneDialog>());
		Walk(KeyCode.RightArrow);
		Walk(KeyCode.RightArrow);
		Assert.Equal(576, map.playerIcon.transform.position.x); // the shortcut
		Walk(KeyCode.LeftArrow);
		Walk(KeyCode.LeftArrow);
		Key(KeyCode.Z);
		Assert.Equal("Race you to the valley!", map.dialogBox.pfText.GetComponent<SuperTextMesh>().text);
		FPSaveManager.storyFlag[Scenes.CutsceneEndFlag] = 1;
		StartMap();
		Engine.Run(60);
		Assert.Null(Find<CutsceneDialog>());
		Assert.Empty(Errors);
	}

	[Fact] // Start in the location box wipes to the demo stage through Loading
	public void LocationBoxStartsTheDemoStage()
	{
		Engine.RegisterScene(Scenes.DemoStage, () => { });
		FPStage.checkpointEnabled = true;
		StartMap();
		Key(KeyCode.Z);
		Open<MenuWorldMapConfirm>();
		Key(KeyCode.Z);
		RunUntil(() => scenesLoaded.Count == 3, 300);
		Assert.Equal(new[] { "AdventureMenu", "Loading", Scenes.DemoStage }, scenesLoaded);
		Assert.Equal(Scenes.DemoStage, FPSaveManager.debugStageName);
		Assert.False(FPStage.checkpointEnabled);
		Assert.Empty(Errors);
	}

	[Fact] // the second set gets the owned item in its first slot and becomes the active set
	public void ItemSetChangeIsKept()
	{
		FPSaveManager.inventory[(int)FPPowerup.ELEMENT_BURST] = 1;
		StartMap();
		Key(KeyCode.Z);
		Open<MenuWorldMapConfirm>();
		Key(KeyCode.DownArrow);
		Key(KeyCode.Z);
		Open<MenuItemSet>();
		Key(KeyCode.DownArrow);
		Key(KeyCode.Z);
		Open<MenuItemSelect>();
		Key(KeyCode.DownArrow); // the first item slot
		Key(KeyCode.RightArrow); // the second slot, then the bottle: Down on its clear vial changes nothing
		Key(KeyCode.RightArrow);
		Key(KeyCode.Z);
		Key(KeyCode.DownArrow);
		Key(KeyCode.Z);
		Key(KeyCode.LeftArrow); // back to the first slot, whose strip lists items again, not potions
		Key(KeyCode.LeftArrow);
		Key(KeyCode.Z);
		Key(KeyCode.RightArrow); // past "empty" to the owned item
		Key(KeyCode.Z);
		Key(KeyCode.UpArrow); // back to the options row: accept
		Key(KeyCode.Z);
		RunUntil(() => Find<MenuItemSelect>() == null, 120);
		Assert.Null(Find<MenuItemSet>());
		Assert.Equal(1, FPSaveManager.activeItemSet);
		Assert.Equal(FPPowerup.ELEMENT_BURST, FPSaveManager.itemSets[1].powerups[0]);
		Assert.Equal(FPPowerup.NONE, FPSaveManager.itemSets[0].powerups[0]);
		Assert.Empty(Errors);
	}

	[Fact] // the hub's quick shop refuses an item dearer than the crystals held, then sells a cheaper one; the classic shop hub's music shop sells a vinyl for 300 crystals, then refuses one
	public void ShopSpendsCrystalsOnlyWhenEnough()
	{
		FPSaveManager.totalCrystals = 150;
		StartMap();
		Walk(KeyCode.LeftArrow);
		Key(KeyCode.Z);
		Open<MenuWorldMapConfirm>();
		Key(KeyCode.RightArrow);
		Key(KeyCode.Z);
		Open<MenuShop>();
		Key(KeyCode.Z); // to BUY, on the first item (300)
		Key(KeyCode.Z);
		Assert.Equal(150, FPSaveManager.totalCrystals);
		Assert.Equal(0, FPSaveManager.inventory[(int)Scenes.ShopItems[0]]);
		Assert.Null(Find<MenuItemGet>());
		Key(KeyCode.UpArrow);
		Key(KeyCode.RightArrow); // the second item (100)
		Key(KeyCode.Z);
		Key(KeyCode.Z);
		Assert.Equal(150 - Scenes.ShopCosts[1], FPSaveManager.totalCrystals);
		Assert.Equal(1, FPSaveManager.inventory[(int)Scenes.ShopItems[1]]);
		Assert.NotNull(Find<MenuItemGet>());

		FPSaveManager.totalCrystals = 400;
		Engine.LoadScene("ClassicMenu");
		Engine.Run(60);
		Key(KeyCode.Space);
		Open<MenuClassicShopHub>();
		Key(KeyCode.DownArrow);
		Key(KeyCode.DownArrow); // the music shop
		Key(KeyCode.Z);
		Open<MenuShop>();
		Key(KeyCode.Z);
		Key(KeyCode.Z); // BUY the first vinyl
		Assert.True(FPSaveManager.musicTracks[(int)Scenes.ClassicVinyls[0]]);
		Assert.Equal(100, FPSaveManager.totalCrystals);
		Engine.Run(90); // the banner holds input
		foreach (KeyCode key in new[] { KeyCode.UpArrow, KeyCode.RightArrow, KeyCode.Z, KeyCode.Z }) Key(key); // the second: 300 > 100
		Assert.False(FPSaveManager.musicTracks[(int)Scenes.ClassicVinyls[1]]);
		Assert.Equal(100, FPSaveManager.totalCrystals);
		Assert.Empty(Errors);
	}

	[Fact] // each folder opens and cancel comes back; Save & Quit writes the slot and wipes to MainMenu
	public void GlobalPauseOpensFoldersAndSavesAndQuits()
	{
		FPSaveManager.NewGame(1);
		StartMap();
		MenuGlobalPause pause = OpenFolder(0);
		string[] states = { "State_Inventory", "State_Log", "State_Badges", "State_Misc" };
		for (int f = 0; f < 4; f++)
		{
			if (f > 0)
			{
				Key(KeyCode.DownArrow);
				Key(KeyCode.RightArrow);
			}
			Assert.Equal(states[f], StateOf(pause));
			if (f == 3) break;
			Key(KeyCode.Escape);
			Assert.Equal("State_FolderSelect", StateOf(pause));
		}
		for (int i = 0; i < 4; i++) Key(KeyCode.DownArrow); // Save & Quit
		string slot = Path.Combine(dataPath, "1.json");
		Assert.False(File.Exists(slot)); // the demo writes no Adventure slot
		FPSaveManager.demoMode = false;
		try
		{
			Key(KeyCode.Z);
			Assert.True(File.Exists(slot));
		}
		finally
		{
			FPSaveManager.demoMode = true;
		}
		RunUntil(() => scenesLoaded.Count == 3, 300);
		Assert.Equal(new[] { "AdventureMenu", "Loading", "MainMenu" }, scenesLoaded);
		Assert.Equal(FPSaveManager.MENU_MAIN, FPSaveManager.menuToLoad);
		Assert.Empty(Errors);
	}

	[Fact] // the jukebox plays the chosen track; Done puts the map's song back
	public void JukeboxPlaysTheTrackAndRestoresTheSong()
	{
		FPSaveManager.musicTracks[1] = true;
		StartMap();
		Assert.Equal("Map Music", FPAudio.GetCurrentMusic().name);
		OpenFolder(3);
		Key(KeyCode.Z);
		MenuJukebox jukebox = Open<MenuJukebox>();
		Key(KeyCode.Z);
		Assert.Same(jukebox.music[1], FPAudio.GetCurrentMusic());
		for (int i = 0; i < 3; i++) Key(KeyCode.DownArrow); // Done
		Key(KeyCode.Z);
		Assert.Equal("Map Music", FPAudio.GetCurrentMusic().name);
		RunUntil(() => Find<MenuJukebox>() == null, 120);
		Engine.Run(2);
		Assert.Equal("State_Misc", StateOf(Find<MenuGlobalPause>()));
		Assert.Empty(Errors);
	}

	[Fact] // the mission location's prompt closes on cancel and on confirm wipes to the mission's scene
	public void MissionPromptLoadsItsScene()
	{
		Engine.RegisterScene(Scenes.MissionScene, () => { });
		StartMap();
		Walk(KeyCode.RightArrow);
		Key(KeyCode.Z);
		Open<MenuBasic>();
		Key(KeyCode.Escape);
		Assert.Null(Find<MenuBasic>());
		Key(KeyCode.Z);
		Open<MenuBasic>();
		Key(KeyCode.Z);
		RunUntil(() => scenesLoaded.Count == 3, 300);
		Assert.Equal(new[] { "AdventureMenu", "Loading", Scenes.MissionScene }, scenesLoaded);
		Assert.Empty(Errors);
	}

	[Fact] // from its story flag 9 on, the mission location's exit leads to the other map, whose exit leads back
	public void MissionExitLeadsToTheOtherMapAndBack()
	{
		FPSaveManager.storyFlag[Scenes.MissionFlag] = 9;
		StartMap();
		Walk(KeyCode.RightArrow);
		Key(KeyCode.Z);
		Engine.Run(30);
		Assert.Null(Find<MenuBasic>());
		Assert.Null(GameObject.Find("Map 1"));
		Assert.NotNull(GameObject.Find("Map 0"));
		Key(KeyCode.Z);
		Engine.Run(30);
		Assert.NotNull(GameObject.Find("Map 1"));
		Assert.Empty(Errors);
	}

	[Fact] // with the arc started, the map opens on the mission cards; Go marks the card's path and wipes to its scene
	public void MissionCardLoadsItsScene()
	{
		Engine.RegisterScene(Scenes.DemoStage, () => { });
		FPSaveManager.storyFlag[(int)FPStoryFlagList.Arc1_Intro] = 1;
		StartMap();
		Open<MenuMission>();
		Key(KeyCode.RightArrow);
		Key(KeyCode.Z);
		Key(KeyCode.Z);
		RunUntil(() => scenesLoaded.Count == 3, 300);
		Assert.Equal(1, FPSaveManager.storyFlag[(int)FPStoryFlagList.Player_BrevonShame_1]);
		Assert.Equal(0, FPSaveManager.storyFlag[(int)FPStoryFlagList.Player_DragonValley_1]);
		Assert.Equal(new[] { "AdventureMenu", "Loading", Scenes.DemoStage }, scenesLoaded);
		Assert.Empty(Errors);
	}

	[Fact] // back on the map after a menu, a badge whose condition holds unlocks with its message; the gallery shows it
	public void BadgeUnlocksAndTheGalleryShowsIt()
	{
		for (int i = (int)FPPowerup.WOOD_CHARM; i <= (int)FPPowerup.METAL_CHARM; i++) FPSaveManager.inventory[i] = 1;
		FPSaveManager.demoMode = false;
		try
		{
			StartMap();
			Key(KeyCode.Z);
			Open<MenuWorldMapConfirm>();
			Key(KeyCode.Escape);
			Key(KeyCode.Escape);
			Assert.Null(Find<MenuWorldMapConfirm>());
			RunUntil(() => FPSaveManager.badges[FPSaveManager.BADGE_ALLCHARMS] == 1, 60);
			Assert.Equal(FPSaveManager.BADGE_ALLCHARMS, Find<BadgeMessage>().id);
		}
		finally
		{
			FPSaveManager.demoMode = true;
		}
		Engine.LoadScene("Gallery");
		Engine.Run(10);
		MenuGallery gallery = Find<MenuGallery>();
		Assert.Same(gallery.badgeSprites[FPSaveManager.BADGE_ALLCHARMS], gallery.badges[FPSaveManager.BADGE_ALLCHARMS].sprite);
		Assert.Same(gallery.badgeBlankSprites[1], gallery.badges[FPSaveManager.BADGE_ALLSTONES].sprite);
		Assert.Empty(Errors);
	}

	[Fact] // the album shows only unlocked pictures, steps and wraps; cancel hands back to the pause
	public void AlbumStepsThroughUnlockedPictures()
	{
		FPSaveManager.galleryUnlock[2] = true;
		FPSaveManager.galleryUnlock[5] = true;
		StartMap();
		OpenFolder(3);
		Key(KeyCode.DownArrow);
		Key(KeyCode.Z);
		MenuAlbum album = Open<MenuAlbum>();
		Assert.Same(album.pictures[2], album.picture.sprite);
		Key(KeyCode.RightArrow);
		Assert.Same(album.pictures[5], album.picture.sprite);
		Key(KeyCode.RightArrow);
		Assert.Same(album.pictures[2], album.picture.sprite);
		Key(KeyCode.Escape);
		RunUntil(() => Find<MenuAlbum>() == null, 60);
		Engine.Run(2);
		Assert.Equal("State_Misc", StateOf(Find<MenuGlobalPause>()));
		Assert.Empty(Errors);
	}
}
