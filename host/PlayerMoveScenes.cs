// The pooled objects the four characters' moves spawn (FPPlayer's Special, Attack and Guard moves), as the
// scene data of every stage with a player would hold them: one scene instance each registers its pool. Blank placeholder art.
using UnityEngine;

public static partial class Scenes
{
	/// <summary>Registers the move objects' pools (the effects they spawn are the stage's).</summary>
	static void PlayerMoves()
	{
		Effect<BoostFlame>();
		Effect<BoostFlameTrail>("duration", 30f, "sprites", 3);
		Effect<BoostFireball>("hbTouch", Box(12, 12), "attackPower", 3f);
		Effect<BoostExplosion>("hbAttack", Box(64, 64));
		Effect<CarolJumpDisc>("travelSpeed", 12f, "travelTime", 30f, "hangTime", 60f, "maxDistanceFromParent", 300f, "hbTouch", Box(16, 16),
			"attackPower", 2f, "attackHitStun", 4f, "attackEnemyInvTime", 10f, "targetDetachDistance", new Vector2(64, 64),
			"enablePhysics", true, "halfWidth", 12f, "halfHeight", 12f);
		Effect<JumpDiscWarpImpact>("hbAttack", Box(48, 48), "attackPower", 4f, "hitboxDurationDefault", 10f);
		Effect<CarolSpin>("rotationSpeed", 10f);
		Effect<MillaCube>("hbTouch", Box(12, 12), "damage", 4f);
		Effect<MillaMasterCube>();
		Effect<MillaShield>("hbAttack", Box(24, 24), "hbBlock", Box(32, 32), "shotVelocity", 12f).gameObject.AddComponent<SpriteOutline>();
		Effect<NeeraFreeze>("hbTouch", Box(16, 16), "attackPower", 3f, "freezeTime", 180f, "enablePhysics", true, "halfWidth", 12f, "halfHeight", 12f);
		Effect<NeeraIceWall>("hbTouch", Box(24, 24), "attackPower", 2f, "gravityStrength", -0.375f, "enablePhysics", true, "halfWidth", 16f, "halfHeight", 24f);
		Effect<IceFloor>("halfWidth", 16f, "halfHeight", 4f);
		Effect<ProjectileBasic>("hbTouch", Box(8, 8), "destroyOnHit", true); // Neera's shot and shards (and the stage's other shots)
		Effect<PlayerShadow>("hbAttack", Box(32, 32)); // Shadow Guard's clone
		// The ice a frozen enemy shows (FPResources loads it by name).
		foreach (string ice in new[] { "IceBlock", "IceBlockBack" }) Engine.RegisterResource(ice, Build.Prefab<SpriteRenderer>(ice).gameObject.AddComponent<FPChildSprite>().gameObject);
	}
}
