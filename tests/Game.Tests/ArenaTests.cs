using System;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Classic map, arena menus, boss fights, continue and retry through the host's builders.</summary>
public class ArenaTests : MenuTest
{
	/// <summary>Runs toward target until within distance (at most a second).</summary>
	static void Approach(FPPlayer p, FPBaseObject target, float distance)
	{
		KeyCode toward = p.position.x < target.position.x ? KeyCode.RightArrow : KeyCode.LeftArrow;
		Engine.Press(toward);
		for (int f = 0; f < 60 && Mathf.Abs(p.position.x - target.position.x) > distance; f++) Engine.Step();
		Engine.Release(toward);
	}

	/// <summary>Runs up to the boss and attacks.</summary>
	static void Attack(FPPlayer p, FPBaseEnemy boss)
	{
		Approach(p, boss, 40);
		Tap(KeyCode.X);
		Engine.Run(10);
	}

	[Theory] // the alert zone warns and the boss HUD slides in; attacks lower the boss's health; its defeat drops the star card, whose results write the boss record
	[InlineData("BossProtoPincer", 31)]
	[InlineData("BossLilac", 32)]
	[InlineData("BossCarol", 33)]
	[InlineData("BossMilla", 34)]
	[InlineData("BossNeera", 35)]
	[InlineData("BossBlankBoss", 36)]
	public void BossFightWarnsHitsAndEndsWithTheStarCard(string scene, int record)
	{
		FPSaveManager.gameMode = FPGameMode.CLASSIC;
		FPPlayer p = Enter(scene);
		Hold(KeyCode.RightArrow, () => Find<BossAlertText>() != null);
		FPBossHud hud = Find<FPBossHud>();
		FPBaseEnemy boss = hud.targetBoss;
		float full = boss.health;
		Hold(KeyCode.RightArrow, () => hud.GetState() == FPBossHud.STATE_NORMAL);
		for (int i = 0; i < 60 && boss.health >= full; i++)
			Attack(p, boss);
		Assert.True(boss.health < full);
		boss.health = 1;
		for (int i = 0; i < 60 && boss.health > 0; i++)
			Attack(p, boss);
		ItemStarCard card = null;
		RunUntil(() => (card = Engine.AllComponents<ItemStarCard>().FirstOrDefault(c => c.isActiveAndEnabled && c.position.x > 0)) != null, 600);
		Engine.Run(60);
		for (int i = 0; i < 10 && p.state != p.State_Victory; i++)
		{
			Approach(p, card, 60);
			KeyCode toward = p.position.x < card.position.x ? KeyCode.RightArrow : KeyCode.LeftArrow;
			Engine.Press(toward);
			Tap(KeyCode.Z, 15);
			Engine.Release(toward);
			Engine.Run(60);
		}
		LeaveResults();
		Assert.True(FPSaveManager.challengeRecord[record] > 0);
		Assert.Empty(Errors);
	}

	[Fact] // Neera's chained attack fires her shot, which hits a boss out of melee reach
	public void NeeraShotHitsABossFromAfar()
	{
		FPSaveManager.character = FPCharacterID.NEERA;
		FPPlayer p = Enter("BossBlankBoss");
		FPBossHud hud = Find<FPBossHud>();
		Hold(KeyCode.RightArrow, () => hud.GetState() != FPBossHud.STATE_HIDDEN); // the boss wakes 200 away
		RunUntil(() => hud.GetState() == FPBossHud.STATE_NORMAL, 300);
		FPBaseEnemy boss = hud.targetBoss;
		float full = boss.health;
		Assert.True(Mathf.Abs(boss.position.x - p.position.x) > 100); // her attack box reaches 40 ahead
		Tap(KeyCode.X);
		Engine.Run(8);
		Tap(KeyCode.X);
		Assert.Contains(Engine.AllComponents<ProjectileBasic>(), s => s.isActiveAndEnabled && s.parentObject == p);
		RunUntil(() => boss.health < full, 40);
		Assert.True(Mathf.Abs(boss.position.x - p.position.x) > 100);
		Assert.Empty(Errors);
	}

	/// <summary>Confirms through the results until the arena menu loads.</summary>
	void LeaveResults()
	{
		RunUntil(() => Find<FPResultsMenu>() != null, 300);
		ConfirmUntil("ArenaMenu");
	}

	/// <summary>Confirms every second until the scene loads.</summary>
	void ConfirmUntil(string scene)
	{
		for (int i = 0; i < 20 && scenesLoaded.Last() != scene; i++)
		{
			Tap(KeyCode.Z);
			Engine.Run(60);
		}
		Assert.Equal(scene, scenesLoaded.Last());
	}

	[Fact] // the arena's challenge list starts the challenge scene with currentArenaChallenge set; its results write challengeRecord; the first win finds the challenge's time capsule (its picture shown, placed) and leads back to the arena (the classic file stays classic), whose list checks the capsule off; a second win goes straight back; Back leaves to the main menu
	public void ArenaChallengeStartsWithItsIdAndItsResultWritesTheRecord()
	{
		FPSaveManager.gameMode = FPGameMode.CLASSIC;
		Engine.LoadScene("ArenaMenu");
		Engine.Run(30);
		Keys(KeyCode.Z);
		Engine.Run(30);
		Assert.False(Find<MenuArenaChallengeSelect>().rewardCheckmark.activeSelf);
		for (int run = 0; run < 2; run++)
		{
			Keys(KeyCode.Z, KeyCode.Z);
			RunUntil(() => scenesLoaded.Last() == Scenes.ChallengeScene, 300);
			Assert.Equal(1, FPSaveManager.currentArenaChallenge);
			RunUntil(() => FPStage.timeEnabled, 400);
			FPPlayer p = Player;
			Engine.Press(KeyCode.RightArrow);
			for (int i = 0; i < 20 && p.state != p.State_Victory; i++)
			{
				if (p.position.x < 900) Tap(KeyCode.Z, 15); // over the ball, then run on to the card
				Engine.Run(15);
			}
			Engine.Release(KeyCode.RightArrow);
			RunUntil(() => Find<FPResultsMenu>() != null, 300);
			if (run == 0)
			{
				ConfirmUntil(Scenes.TimeCapsule);
				Engine.Run(5);
				Assert.Equal("capsuleSprites " + Scenes.ChallengeCapsule, Find<MenuTimeCapsuleSprite>().GetComponent<SpriteRenderer>().sprite.name);
				Assert.Equal(2, FPSaveManager.timeCapsules[Scenes.ChallengeCapsule]);
			}
			ConfirmUntil("ArenaMenu");
			Assert.Single(scenesLoaded, Scenes.TimeCapsule);
			Assert.Equal(FPGameMode.CLASSIC, FPSaveManager.gameMode);
			Assert.True(FPSaveManager.challengeRecord[1] > 0);
			Engine.Run(30);
			Keys(KeyCode.Z);
			Engine.Run(30);
			Assert.True(Find<MenuArenaChallengeSelect>().rewardCheckmark.activeSelf);
		}
		Keys(KeyCode.X);
		Engine.Run(30);
		Keys(KeyCode.UpArrow, KeyCode.Z);
		RunUntil(() => scenesLoaded.Last() == "MainMenu", 300);
		Assert.Empty(Errors);
	}

	[Theory] // a knock-out in an arena stage pauses it under the retry menu: retry reloads the same scene, the other option leaves to the arena menu
	[InlineData(false, Scenes.ChallengeScene)]
	[InlineData(true, "ArenaMenu")]
	public void ArenaRetryMenuRetriesOrLeaves(bool leave, string scene)
	{
		FPPlayer p = Enter(Scenes.ChallengeScene);
		p.healthDamage = 99;
		RunUntil(() => Find<ArenaRetryMenu>() != null, 600);
		Assert.Equal(FPStageState.STATE_PAUSED, FPStage.state);
		Engine.Run(40);
		if (leave) Keys(KeyCode.DownArrow);
		Keys(KeyCode.Z);
		RunUntil(() => scenesLoaded.Count > 1 && scenesLoaded.Last() == scene, 300);
		Assert.Empty(Errors);
	}

	[Theory] // out of lives after a checkpoint, the continue menu spends its price (at most 500 crystals) and returns to the stage at its checkpoint with two lives; too few crystals: refused
	[InlineData(1250, 750, true)] // 600 for 1250 crystals, at most 500
	[InlineData(50, 50, false)]
	public void ContinueSpendsCrystalsAndReturnsToTheCheckpoint(int crystals, int left, bool continues)
	{
		try
		{
			FPSaveManager.demoMode = false;
			FPSaveManager.totalCrystals = crystals;
			FPPlayer p = Enter(Scenes.DemoStage);
			p.lives = 0;
			Hold(KeyCode.RightArrow, () => p.state == p.State_CrushKO);
			int collected = p.totalCrystals; // the continue menu adds the stage's crystals first
			RunUntil(() => Find<MenuContinue>() != null, 500);
			Engine.Run(30);
			Keys(KeyCode.Z);
			Engine.Run(200); // the tally rolls down first
			Assert.Equal(left + collected, FPSaveManager.totalCrystals);
			Assert.Equal(continues, scenesLoaded.Last() != "MainMenu");
			if (continues)
			{
				RunUntil(() => FPStage.timeEnabled && Player != null, 600);
				Assert.Equal(Scenes.DemoStage, scenesLoaded.Last());
				Assert.Equal(new Vector2(Scenes.CheckpointX, Scenes.GroundY + 32), Player.position);
				Assert.Equal(2, Player.lives);
			}
			Assert.Empty(Errors);
		}
		finally
		{
			FPSaveManager.demoMode = true;
		}
	}

	[Fact] // on the continue screen, punches at the bag pay crystals
	public void PunchingBagPaysCrystals()
	{
		FPSaveManager.menuToLoad = FPSaveManager.MENU_CONTINUE;
		Engine.LoadScene("MainMenu");
		Engine.Run(30);
		Keys(KeyCode.UpArrow, KeyCode.Z, KeyCode.Z, KeyCode.Z);
		Engine.Run(30);
		Assert.True(FPSaveManager.totalCrystals > 0);
		Assert.Empty(Errors);
	}

	/// <summary>Cancel moves to the menu's last option (close), confirm closes it.</summary>
	static void Close<T>() where T : MonoBehaviour
	{
		Keys(KeyCode.X);
		Engine.Run(10);
		Keys(KeyCode.Z);
		RunUntil(() => Find<T>() == null, 60);
	}

	[Fact] // the classic map saves, shows a found capsule's reminder, reveals the tiles a cleared stage opens, moves between them; the exchange trades crystals for a gold gem (too few: refused); a stage tile's box equips an item set and starts its stage
	public void ClassicMapRevealsTilesExchangesCrystalsAndStartsAStage()
	{
		FPSaveManager.NewGame(1);
		FPSaveManager.timeRecord[1] = 6000;
		FPSaveManager.totalCrystals = 1500;
		Engine.LoadScene("ClassicMenu");
		RunUntil(() => Find<MenuReminder>() != null, 600);
		FPSaveManager.timeCapsules[0] = 0;
		FPSaveManager.gameMode = FPGameMode.DEMO;
		FPSaveManager.LoadFromFile(1);
		Assert.Equal(FPGameMode.CLASSIC, FPSaveManager.gameMode);
		Assert.Equal(2, FPSaveManager.timeCapsules[0]);
		Engine.Run(40);
		Keys(KeyCode.Z);
		RunUntil(() => Find<MenuReminder>() == null, 60);

		MenuClassic map = Find<MenuClassic>();
		RunUntil(() => FPSaveManager.mapTileReveal[1] && FPSaveManager.mapTileReveal[2], 600);
		Engine.Run(60);
		Keys(KeyCode.RightArrow);
		Assert.NotEqual((Vector3)Scenes.ClassicTiles[1], map.playerIcon.transform.position); // walks there
		RunUntil(() => map.playerIcon.transform.position == (Vector3)Scenes.ClassicTiles[1], 60);
		RunUntil(() => map.stages[1].background.gameObject.activeSelf, 120); // the fade swaps the background
		Keys(KeyCode.Escape);
		Assert.NotNull(Find<MenuGlobalPause>());
		Keys(KeyCode.Escape);
		RunUntil(() => Find<MenuGlobalPause>() == null, 60);
		Keys(KeyCode.LeftArrow);
		RunUntil(() => map.playerIcon.transform.position == (Vector3)Scenes.ClassicTiles[0], 60);

		Keys(KeyCode.Space, KeyCode.DownArrow, KeyCode.Z);
		RunUntil(() => Find<MenuExchange>() != null, 60);
		Keys(KeyCode.Z);
		RunUntil(() => FPSaveManager.totalGoldGems == 1, 300);
		Assert.Equal(500, FPSaveManager.totalCrystals);
		Keys(KeyCode.Z);
		Engine.Run(60);
		Assert.Equal(1, FPSaveManager.totalGoldGems);
		Assert.Equal(500, FPSaveManager.totalCrystals);
		FPSaveManager.totalGoldGems = 99; // at the cap the trade is refused and the crystals stay
		FPSaveManager.totalCrystals = 1000;
		Keys(KeyCode.Z);
		Engine.Run(60);
		Assert.Equal(99, FPSaveManager.totalGoldGems);
		Assert.Equal(1000, FPSaveManager.totalCrystals);
		Close<MenuExchange>();
		Close<MenuClassicShopHub>();

		Engine.Run(20);
		Keys(KeyCode.Z);
		Open<MenuWorldMapConfirm>();
		FPSaveManager.inventory[(int)FPPowerup.ELEMENT_BURST] = 1;
		Key(KeyCode.DownArrow); // Items
		Key(KeyCode.Z);
		Open<MenuItemSet>();
		Key(KeyCode.DownArrow); // the second set
		Key(KeyCode.Z);
		Open<MenuItemSelect>();
		foreach (KeyCode key in new[] { KeyCode.DownArrow, KeyCode.Z, KeyCode.RightArrow, KeyCode.Z, KeyCode.UpArrow, KeyCode.Z }) Key(key);
		RunUntil(() => Find<MenuItemSet>() == null, 120);
		Assert.Equal(1, FPSaveManager.activeItemSet);
		Assert.Equal(FPPowerup.ELEMENT_BURST, FPSaveManager.itemSets[1].powerups[0]);
		Assert.NotNull(Find<MenuWorldMapConfirm>());
		Key(KeyCode.UpArrow); // Start
		Key(KeyCode.Z);
		RunUntil(() => scenesLoaded.Last() == Scenes.DemoStage, 300);
		Assert.Empty(Errors);
	}

	[Fact] // Pangu: a player falling onto it from below hangs on and steers it; let go, it flies back to its start and stops there
	public void PanguCarriesThePlayerAndFliesHome()
	{
		Engine.LoadScene(Scenes.PanguStage);
		Pangu pangu = null;
		RunUntil(() => Player?.inputMethod != null && (pangu = Find<Pangu>()) != null, 100);
		FPPlayer p = Player;
		Hold(KeyCode.RightArrow, () => p.position.x > Scenes.PanguX - 60);
		RunUntil(() => p.groundVel == 0, 60);
		Hold(KeyCode.Z, () => p.state == p.State_Hanging, 120);
		Hold(KeyCode.RightArrow, () => pangu.position.x > Scenes.PanguX + 60, 120);
		Assert.Equal(p.State_Hanging, p.state);
		Engine.Press(KeyCode.RightArrow);
		Tap(KeyCode.Z, 20);
		Engine.Run(40);
		Engine.Release(KeyCode.RightArrow);
		Assert.NotEqual(p.State_Hanging, p.state);
		RunUntil(() => pangu.velocity == Vector2.zero && Mathf.Abs(pangu.position.x - Scenes.PanguX) < 40 && Mathf.Abs(pangu.position.y - Scenes.PanguY) < 40, 600);
		Assert.Empty(Errors);
	}
}
