using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The four characters' own moves in the demo stage: the input enters the move, its object spawns and does its work.</summary>
public class CharacterTests : GameTest
{
	/// <summary>Loads the demo stage with the character chosen and runs until the player is handed over.</summary>
	static FPPlayer Enter(FPCharacterID character)
	{
		FPSaveManager.character = character;
		FPPlayer p = Enter();
		Tap(KeyCode.RightArrow);
		Engine.Run(10);
		return p;
	}

	static T Active<T>() where T : FPBaseObject => Engine.AllComponents<T>().FirstOrDefault(o => o.isActiveAndEnabled && o.transform.position.x > -1000);

	[Fact] // Lilac: Special charges the dragon boost (its flame follows her), the boost breaks a block in its way
	public void LilacDragonBoostBreaksABlock()
	{
		FPPlayer p = Enter(FPCharacterID.LILAC);
		FPBreakable block = Scenes.Place<FPBreakable>(p.position.x + 300, p.position.y, "hbSolid", Scenes.Box(32, 32), "debrisSprites", 4);
		Engine.Step();
		Tap(KeyCode.C);
		Assert.True(p.state == p.State_Lilac_DragonBoostPt1);
		Assert.Same(p, Active<BoostFlame>().parentObject);
		Engine.Press(KeyCode.RightArrow);
		RunUntil(() => p.state == p.State_Lilac_DragonBoostPt2, 40);
		Engine.Release(KeyCode.RightArrow);
		RunUntil(() => block.broken, 40);
		RunUntil(() => p.energy < 100, 20); // the boost burns energy (the crystals on the way gave some back)
		Assert.Empty(Errors);
	}

	[Fact] // Carol: Special throws the jump disc; Special again while it is in reach warps her to it with an impact
	public void CarolWarpsToHerThrownJumpDisc()
	{
		FPPlayer p = Enter(FPCharacterID.CAROL);
		Tap(KeyCode.C);
		CarolJumpDisc disc = p.carolJumpDisc;
		Assert.NotNull(disc);
		Assert.Same(p, disc.parentObject);
		Engine.Run(20);
		Assert.True(disc.position.x > p.position.x + 100);
		Assert.True(p.canWarp);
		Tap(KeyCode.C);
		Assert.True(p.state == p.State_Carol_JumpDiscWarp);
		RunUntil(() => p.state != p.State_Carol_JumpDiscWarp, 60);
		Assert.True(Vector2.Distance(p.position, disc.position) < 24);
		Assert.NotNull(Active<JumpDiscWarpImpact>());
		Assert.Empty(Errors);
	}

	[Fact] // Milla: holding Special raises her shield, which sends an enemy shot back
	public void MillaShieldBlocksAProjectile()
	{
		FPPlayer p = Enter(FPCharacterID.MILLA);
		Engine.Press(KeyCode.C);
		Engine.Run(2);
		Assert.True(p.state == p.State_Milla_Shield);
		Assert.Same(p, Active<MillaShield>().parentObject);
		ProjectileBasic shot = Scenes.Place<ProjectileBasic>(p.position.x + 200, p.position.y + 8, "hbTouch", Scenes.Box(8, 8), "faction", "Enemy", "destroyOnHit", true);
		shot.velocity = new Vector2(-6, 0);
		RunUntil(() => shot.faction == p.faction, 60);
		Engine.Release(KeyCode.C);
		Assert.True(shot.velocity.x > 0);
		Engine.Run(20);
		Assert.Equal(p.healthMax, p.health);
		Assert.Empty(Errors);
	}

	[Fact] // Neera: Special throws the freeze ahead, which freezes an enemy it reaches
	public void NeeraFreezeFreezesAnEnemy()
	{
		FPPlayer p = Enter(FPCharacterID.NEERA);
		Turretus turret = Scenes.Place<Turretus>(p.position.x + 150, p.position.y, "health", 10f, "hbWeakpoint", Scenes.Box(16, 16), "hbBlock", Scenes.Box(16, 16));
		Engine.Step();
		Tap(KeyCode.C);
		Assert.True(p.state == p.State_Neera_Freeze);
		RunUntil(() => Active<NeeraFreeze>() != null, 20);
		Assert.Same(p, Active<NeeraFreeze>().parentObject);
		RunUntil(() => turret.frozen, 60);
		Assert.True(p.energy < 100);
		Assert.Empty(Errors);
	}

	[Fact] // a knockout launches the player in slow motion (quarter speed), then the game runs at full speed again
	public void KnockOutPlaysInSlowMotion()
	{
		FPPlayer p = Enter(FPCharacterID.LILAC);
		p.health = 0.5f;
		Engine.Press(KeyCode.RightArrow);
		RunUntil(() => p.state == p.State_KO, 300);
		Engine.Release(KeyCode.RightArrow);
		Engine.Step();
		Assert.Equal(0.25f, Time.timeScale);
		RunUntil(() => p.genericTimer > 0, 200);
		Assert.Equal(1f, Time.timeScale);
		Assert.Empty(Errors);
	}
}
