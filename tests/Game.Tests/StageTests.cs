using System;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The demo stage through the host's builder: the player under keys, HUD, checkpoint, death, pause.</summary>
public class StageTests : GameTest
{
	/// <summary>Runs right into the pit: falling out of the view knocks the player out.</summary>
	static void RunIntoPit()
	{
		Hold(KeyCode.RightArrow, () => Player.state == Player.State_CrushKO);
	}

	[Fact] // from the menus into the stage; the player spawns locked until the title card ends, then the timer runs
	public void MenusLeadIntoTheStageAndTheTitleCardHandsOverThePlayer()
	{
		Engine.LoadScene("MainMenu");
		for (int i = 0; !scenesLoaded.Contains(Scenes.DemoStage); i++)
		{
			Assert.True(i < 40, "stage not reached");
			Tap(KeyCode.Return);
			Engine.Run(60);
		}
		RunUntil(() => Player != null, 10);
		Assert.Equal(new Vector2(160, Scenes.GroundY + 32), Player.position);
		Assert.Null(Player.inputMethod);
		RunUntil(() => FPStage.timeEnabled, 400);
		Engine.Run(90);
		Assert.NotNull(Player.inputMethod);
		Assert.Equal(1, FPStage.currentStage.seconds);
		Assert.Equal(FPSaveManager.character, Player.characterID);
		Assert.Empty(Errors);
	}

	[Fact] // run, jump up through the platform onto it, crouch, look up, guard; an attack lowers an enemy's health
	public void PlayerRunsJumpsOntoThePlatformAndAttacks()
	{
		FPPlayer p = Enter();
		Hold(KeyCode.RightArrow, () => p.position.x > Scenes.PlatformX - 40);
		RunUntil(() => p.groundVel == 0, 60);
		Hold(KeyCode.Z, () => p.velocity.y < 0);
		RunUntil(() => p.onGround, 60);
		Assert.Equal(Scenes.PlatformY + 32, p.position.y);
		Engine.Press(KeyCode.DownArrow);
		Engine.Run(2);
		Assert.True(p.state == p.State_Crouching);
		Engine.Release(KeyCode.DownArrow);
		Engine.Press(KeyCode.UpArrow);
		Engine.Run(2);
		Assert.True(p.state == p.State_LookUp);
		Engine.Release(KeyCode.UpArrow);
		Engine.Step();
		Tap(KeyCode.Space);
		Assert.True(p.state == p.State_Guard);

		MacerBall ball = Engine.AllComponents<MacerBall>().First(b => b.isActiveAndEnabled);
		Hold(KeyCode.RightArrow, () => p.position.x > ball.position.x - 100);
		Tap(KeyCode.X);
		Engine.Run(16);
		Assert.True(ball.health < 6);
		Assert.Equal(7, p.health);
		Assert.Empty(Errors);
	}

	[Fact] // the HUD shows the timer and lives; an enemy's touch costs a petal, which the HUD shows
	public void HudShowsTimerLivesAndTheHealthAnEnemyTakes()
	{
		FPPlayer p = Enter();
		FPHudMaster hud = Find<FPHudMaster>();
		FPHudDigit lastPetal = hud.GetComponentsInChildren<FPHudDigit>().Last(d => d.name.StartsWith("HUD Petal"));
		Engine.Run(130);
		Assert.Equal(2, hud.hudTime[3].digitValue);
		Assert.Equal(p.lives, hud.hudLives[0].digitValue);
		Assert.Equal(10, lastPetal.digitValue);
		Hold(KeyCode.RightArrow, () => p.state == p.State_Hurt);
		Assert.Equal(6, p.health);
		Engine.Run(20);
		Assert.Equal(0, lastPetal.digitValue);
		Assert.Empty(Errors);
	}

	[Fact] // a checkpoint passed, a fall out of the view costs a life and the stage restarts at the checkpoint
	public void FallCostsALifeAndRespawnsAtTheCheckpoint()
	{
		Enter();
		RunIntoPit();
		Assert.True(FPStage.checkpointEnabled);
		RunUntil(() => scenesLoaded.Count(s => s == Scenes.DemoStage) == 2, 400);
		RunUntil(() => FPStage.timeEnabled, 400);
		Assert.Equal(1, Player.lives);
		Assert.Equal(new Vector2(Scenes.CheckpointX, Scenes.GroundY + 32), Player.position);
		Assert.Empty(Errors);
	}

	[Theory] // with no life left the game goes back to the menu scene: the title in the demo, the continue menu outside it
	[InlineData(true, typeof(MenuTitleScreen))]
	[InlineData(false, typeof(MenuContinue))]
	public void LastLifeLeadsBackToTheMenu(bool demo, Type menu)
	{
		try
		{
			FPSaveManager.demoMode = demo;
			Enter().lives = 0;
			RunIntoPit();
			RunUntil(() => scenesLoaded.Last() == "MainMenu" && UnityEngine.Object.FindObjectOfType(menu) != null, 500);
			Assert.Empty(Errors);
		}
		finally
		{
			FPSaveManager.demoMode = true;
		}
	}

	[Fact] // pause, resume; the camera option moves the view and comes back; restart reloads; quit goes to the menu
	public void PauseMenuResumesShowsTheViewRestartsAndQuits()
	{
		Enter();
		Keys(KeyCode.Return);
		Assert.Equal(FPStageState.STATE_PAUSED, FPStage.state);
		Keys(KeyCode.Z);
		Assert.Equal(FPStageState.STATE_RUNNING, FPStage.state);

		Keys(KeyCode.Escape, KeyCode.UpArrow, KeyCode.UpArrow, KeyCode.UpArrow, KeyCode.Z);
		Transform view = FPCamera.stageCamera.parallaxLayers[0].cam.transform;
		float x = view.position.x;
		Engine.Press(KeyCode.RightArrow);
		Engine.Run(10);
		Engine.Release(KeyCode.RightArrow);
		Assert.True(view.position.x > x + 30);
		Keys(KeyCode.X);
		Assert.Null(Find<MenuPhoto>());
		Assert.True(FPStage.pauseMenuObj.activeSelf);
		Assert.Equal(x, view.position.x);

		Keys(KeyCode.DownArrow, KeyCode.DownArrow, KeyCode.DownArrow, KeyCode.DownArrow, KeyCode.DownArrow, KeyCode.Z, KeyCode.UpArrow, KeyCode.Z);
		RunUntil(() => scenesLoaded.Count(s => s == Scenes.DemoStage) == 2, 200);
		RunUntil(() => FPStage.timeEnabled, 400);
		Engine.Run(50);
		Keys(KeyCode.Return, KeyCode.DownArrow, KeyCode.DownArrow, KeyCode.DownArrow, KeyCode.Z, KeyCode.UpArrow, KeyCode.Z);
		RunUntil(() => scenesLoaded.Last() == "MainMenu", 200);
		Assert.Empty(Errors);
	}

	/// <summary>Puts the player on the ground at x, standing still, and lets the camera and objects there catch up.</summary>
	static FPPlayer Teleport(float x, float y = Scenes.Floor)
	{
		FPPlayer p = Player;
		p.position = new Vector2(x, y);
		p.velocity = Vector2.zero;
		p.groundVel = 0;
		p.direction = FPDirection.FACING_RIGHT;
		Engine.Run(30);
		return p;
	}

	static T Nearest<T>(float x) where T : Component => Engine.AllComponents<T>().OrderBy(c => Mathf.Abs(c.transform.position.x - x)).First();

	[Fact] // crystals count on the HUD and toward a life, a petal heals, a box breaks under an attack and gives the stage's gold gem
	public void ItemsAreCollectedCountedAndReleased()
	{
		FPPlayer p = Enter();
		p.health = 5;
		p.crystals = 3; // three crystals short of the next life
		Hold(KeyCode.RightArrow, () => p.position.x > Scenes.CoreX + 20);
		Engine.Release(KeyCode.RightArrow);
		Engine.Run(10);
		Assert.Equal(5, p.totalCrystals);
		Assert.Equal(3, p.lives);
		Assert.Equal(p.extraLifeCost - 2, p.crystals);
		Assert.Equal(6, p.health);
		Assert.Equal(1, p.cores);
		Hold(KeyCode.LeftArrow, () => p.position.x < Scenes.CrystalX - 20);
		Assert.Equal(5, p.totalCrystals); // taken crystals are gone

		Teleport(Scenes.ItemBoxX - 50);
		Tap(KeyCode.X);
		Engine.Run(20);
		Assert.Single(Engine.AllComponents<ItemGoldGem>(), g => g.isActiveAndEnabled && g.state == g.State_Released);
		Hold(KeyCode.RightArrow, () => FPSaveManager.totalGoldGems == 1, 60);
		Assert.Equal(1, FPSaveManager.stageCollectables[1].status[0]);
		Assert.Empty(Errors);
	}

	[Fact] // spring, doors, moving platform, push block, water, breakable wall, bumper and the exit zone act on the player
	public void GadgetsMoveThePlayer()
	{
		FPPlayer p = Enter();
		Teleport(Scenes.SpringX - 60);
		Hold(KeyCode.RightArrow, () => p.velocity.y > 10, 60);

		Teleport(Scenes.DoorX);
		Engine.Press(KeyCode.UpArrow);
		RunUntil(() => Mathf.Abs(p.position.x - Scenes.TargetDoorX) < 1, 300);
		Engine.Release(KeyCode.UpArrow);

		Teleport(Scenes.MovingPlatformX, Scenes.GroundY + 96 + 8 + 32);
		Collider2D platform = Nearest<FPMovingPlatform>(Scenes.MovingPlatformX).GetComponent<Collider2D>();
		Assert.Equal(platform, p.colliderGround);
		float x = p.position.x;
		Engine.Run(20);
		Assert.NotEqual(x, p.position.x);
		Assert.Equal(platform, p.colliderGround);

		Teleport(Scenes.PushBlockX - 80);
		FPPushBlock block = Nearest<FPPushBlock>(Scenes.PushBlockX);
		x = block.position.x;
		Hold(KeyCode.RightArrow, () => block.position.x > x + 16, 120);

		Teleport(Scenes.WaterX);
		Assert.NotNull(p.targetWaterSurface);
		float top = p.position.y;
		Engine.Press(KeyCode.Z);
		for (int i = 0; i < 90; i++, Engine.Step()) top = Mathf.Max(top, p.position.y);
		Engine.Release(KeyCode.Z);
		Assert.True(top > Scenes.Floor + 150, "water halves gravity: a jump rises higher"); // on land about 108

		Teleport(Scenes.BreakableX - 100);
		FPBreakable wall = Nearest<FPBreakable>(Scenes.BreakableX);
		RunUntil(() => wall.broken, 300);

		Teleport(Scenes.ExitZoneX - 80);
		Hold(KeyCode.RightArrow, () => p.position.x > Scenes.ExitTargetX - 1, 200);
		Assert.Empty(Errors);
	}

	[Fact] // the emitter fires, its shot hurts the player; an enemy hit by attacks loses health and is destroyed, dropping its core
	public void ProjectilesHurtThePlayerAndAttacksDestroyEnemies()
	{
		FPPlayer p = Enter();
		Teleport(Scenes.EmitterX - 150);
		RunUntil(() => Engine.AllComponents<ProjectileBasic>().Any(s => s.isActiveAndEnabled && s.position.x < Scenes.EmitterX), 120);
		RunUntil(() => p.state == p.State_Hurt, 120);
		Assert.True(p.health < p.healthMax);

		Teleport(Scenes.DrakeFlyX - 150);
		DrakeFly drake = Nearest<DrakeFly>(Scenes.DrakeFlyX);
		float health = drake.health;
		int cores = p.cores;
		for (int i = 0; i < 12 && drake.health > 0; i++)
		{
			p.invincibilityTime = 60; // hits taken in the fight do not matter here
			p.position = new Vector2(drake.position.x - 40, Scenes.Floor);
			p.direction = FPDirection.FACING_RIGHT;
			Tap(KeyCode.X);
			Engine.Run(20);
			Assert.True(drake.health < health || drake.health <= 0);
		}
		RunUntil(() => !drake.isActiveAndEnabled, 200);
		Hold(KeyCode.RightArrow, () => p.cores > cores, 200); // its core, thrown where it fell
		Assert.Empty(Errors);
	}

	[Theory] // the star card stops the clock, the player wins, the results tally time and crystals, keep the faster time and lead on:
	// the demo back to the menu, an Adventure first clear (the stage's flag not past 1) to its cutscene, a later one to the map
	[InlineData(999999, false, FPGameMode.DEMO, 0, "MainMenu")]
	[InlineData(101, true, FPGameMode.ADVENTURE, 0, Scenes.CutsceneMerga)]
	[InlineData(101, true, FPGameMode.ADVENTURE, 2, "AdventureMenu")]
	public void StarCardClearsTheStageAndTheResultsSaveIt(int record, bool recordKept, FPGameMode mode, byte stageFlag, string next)
	{
		FPSaveManager.timeRecord[1] = record;
		FPSaveManager.totalCrystals = 10;
		FPSaveManager.gameMode = mode;
		FPSaveManager.storyFlag[Scenes.ClearFlag] = stageFlag;
		FPPlayer p = Enter();
		Hold(KeyCode.RightArrow, () => p.totalCrystals == 5);
		Engine.Release(KeyCode.RightArrow);
		Teleport(Scenes.StarCardX - 100);
		Hold(KeyCode.RightArrow, () => p.state == p.State_Victory, 60);
		Assert.False(FPStage.timeEnabled);
		int time = FPStage.currentStage.milliSeconds + FPStage.currentStage.seconds * 100 + FPStage.currentStage.minutes * 6000;
		RunUntil(() => Find<FPResultsMenu>() != null, 200);
		Engine.Run(800); // header, panels, tally
		Assert.Equal(recordKept ? record : time, FPSaveManager.timeRecord[1]);
		Tap(KeyCode.Return);
		RunUntil(() => scenesLoaded.Last() == next, 300);
		Assert.True(FPSaveManager.totalCrystals > 10 + 5, "the 5 crystals and a bonus on them are added");
		if (next == Scenes.CutsceneMerga) Assert.Equal(next, FPSaveManager.lastEventScene);
		else Assert.Equal(4, FPSaveManager.menuToLoad);
		Assert.Empty(Errors);
	}
}
