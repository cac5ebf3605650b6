using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Items and potions of the active item set acting on the player in the demo stage, as their descriptions say.</summary>
public class ItemTests : GameTest
{
	/// <summary>Owns and equips the items and potion units (by potion index) in item set 0, with four item slots.</summary>
	static void Equip(FPPowerup[] items, params (byte potion, byte units)[] potions)
	{
		byte[] units = new byte[9];
		foreach (var (potion, n) in potions) units[potion] = n;
		foreach (FPPowerup owned in items.Concat(Enumerable.Range(0, 9).Select(i => FPSaveManager.GetPotionInventoryID(i)))) FPSaveManager.inventory[(int)owned] = 1;
		FPSaveManager.itemSlotExpansionLevel = 2;
		FPSaveManager.itemSets = new[] { new FPItemSet { powerups = items, activePotions = units } };
	}

	[Fact] // Items and potions in the stage: stock cost, stocks, petals, speed, jump and attack follow the set; Guard with Shadow Guard spawns a shadow
	public void EquippedItemsAndPotionsActOnThePlayer()
	{
		Equip(new[] { FPPowerup.MAX_LIFE_UP, FPPowerup.EXPENSIVE_STOCKS, FPPowerup.SHADOW_GUARD, FPPowerup.PAYBACK_RING }, (FPSaveManager.POTION_EXTRA_STOCK, 1),
			(FPSaveManager.POTION_CHEAPER_STOCKS, 1), (FPSaveManager.POTION_ATTACK_UP, 1), (FPSaveManager.POTION_SPEED_UP, 1), (FPSaveManager.POTION_JUMP_UP, 1));
		FPPlayer p = Enter();
		Assert.Equal(100 + 250 - 15, p.extraLifeCost);
		Assert.Equal(335 - 335 / 4, p.crystals); // a quarter of the way to the next stock
		Assert.Equal(2, p.lives);
		Assert.Equal(8, p.healthMax);
		Assert.Equal(8, p.health);
		Assert.Equal(8, Find<FPHudMaster>().GetComponentsInChildren<FPHudDigit>().Count(d => d.name.StartsWith("HUD Petal")));

		Hold(KeyCode.RightArrow, () => p.position.x > Scenes.PlatformX - 40);
		Assert.InRange(p.groundVel, p.topSpeed * 1.05f, p.topSpeed * 1.05f + p.acceleration); // the last step may pass the top
		RunUntil(() => p.groundVel == 0, 60);
		Engine.Press(KeyCode.Z);
		Engine.Step();
		Assert.Equal(p.jumpStrength * 1.04f, p.velocity.y, 3);
		Engine.Release(KeyCode.Z);
		RunUntil(() => p.onGround, 90);

		// One hit of the first ball takes 4% more than the attack's 2; with no stocks left the Payback Ring doubles it on the second.
		for (int i = 0; i < 2; i++)
		{
			p.lives = (byte)(1 - i);
			MacerBall ball = null;
			Hold(KeyCode.RightArrow, () => (ball = Engine.AllComponents<MacerBall>().FirstOrDefault(b => b.isActiveAndEnabled && b.health == 6)) != null
				&& p.position.x > ball.position.x - 100);
			RunUntil(() => p.groundVel == 0, 60);
			Tap(KeyCode.X);
			RunUntil(() => ball.health < 6, 20);
			Assert.Equal(6 - 2 * 1.04f * (i + 1), ball.health, 3);
			Engine.Run(40);
		}

		Tap(KeyCode.Space);
		PlayerShadow shadow = Engine.AllComponents<PlayerShadow>().Single(s => s.parentObject != null);
		Assert.Same(p, shadow.parentObject);
		Engine.Run(10);
		Assert.True(shadow.position.x > p.position.x + 32);
		Assert.Empty(Errors);
	}

	[Fact] // Stocks follow the items in their order (No Stocks after Extra Stock leaves none) plus a stock per 4 potion units;
	       // a charm starts its shield; Life Oscillation drains the meter at 30 seconds and fills it at 60
	public void StocksShieldAndLifeOscillationFollowTheItems()
	{
		Equip(new[] { FPPowerup.EXTRA_STOCK, FPPowerup.STOCK_DRAIN, FPPowerup.FIRE_CHARM, FPPowerup.BIPOLAR_LIFE },
			(FPSaveManager.POTION_EXTRA_STOCK, 4), (FPSaveManager.POTION_STRONG_SHIELDS, 1));
		FPPlayer p = Enter();
		Assert.Equal(1, p.lives);
		Assert.Equal(p.extraLifeCost, p.crystals);
		Assert.Equal(3, p.shieldID);
		Assert.Equal(3, p.shieldHealth);
		Engine.Run(1790);
		Assert.Equal(7, p.health);
		Engine.Run(20);
		Assert.Equal(0, p.health);
		Engine.Run(1800);
		Assert.Equal(7, p.health);
		Assert.Empty(Errors);
	}
}
