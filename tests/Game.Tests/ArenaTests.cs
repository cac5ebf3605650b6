using System;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Classic map, arena menus, boss fights, continue and retry through the host's builders.</summary>
public class ArenaTests : GameTest
{
	static FPPlayer Player => GameObject.Find("Player 1")?.GetComponent<FPPlayer>();

	static FPPlayer Enter(string scene)
	{
		FPStage.checkpointEnabled = false;
		Engine.LoadScene(scene);
		Engine.Step();
		RunUntil(() => FPStage.timeEnabled, 400);
		return Player;
	}

	static void Hold(KeyCode key, Func<bool> until, int max = 600)
	{
		Engine.Press(key);
		RunUntil(until, max);
		Engine.Release(key);
	}

	static void Keys(params KeyCode[] keys)
	{
		foreach (KeyCode key in keys)
		{
			Tap(key);
			Engine.Run(6);
		}
	}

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

	[Theory] // J19: the alert zone warns and the boss HUD slides in; attacks lower the boss's health; its defeat drops the star card, whose results write the boss record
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
		RunUntil(() => Find<FPResultsMenu>() != null, 300);
		for (int i = 0; i < 20 && scenesLoaded.Last() != "ArenaMenu"; i++) { Tap(KeyCode.Z); Engine.Run(60); }
		Assert.True(FPSaveManager.challengeRecord[record] > 0);
		Assert.Empty(Errors);
	}
}
