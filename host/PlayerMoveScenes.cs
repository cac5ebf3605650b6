// The pooled objects the four characters' moves spawn (FPPlayer's Special, Attack and Guard moves), as the
// demo stage's scene data would hold them: one scene instance each registers its pool. Blank placeholder art.
using UnityEngine;

public static partial class Scenes
{
	/// <summary>Registers the move objects' pools, and the effects they spawn where the stage has none yet.</summary>
	static void PlayerMoves()
	{
		FPHitBox Box(float r) => new FPHitBox { left = -r, right = r, top = r, bottom = -r, enabled = true };
		MoveObject<BoostFlame>();
		MoveObject<BoostFlameTrail>("duration", 30f, "sprites", 3);
		MoveObject<BoostFireball>("hbTouch", Box(12), "attackPower", 3f);
		MoveObject<BoostExplosion>("hbAttack", Box(64));
		MoveObject<CarolJumpDisc>("travelSpeed", 12f, "travelTime", 30f, "hangTime", 60f, "maxDistanceFromParent", 300f, "hbTouch", Box(16),
			"attackPower", 2f, "attackHitStun", 4f, "attackEnemyInvTime", 10f, "targetDetachDistance", new Vector2(64, 64),
			"enablePhysics", true, "halfWidth", 12f, "halfHeight", 12f);
		MoveObject<JumpDiscWarpImpact>("hbAttack", Box(48), "attackPower", 4f, "hitboxDurationDefault", 10f);
		MoveObject<CarolSpin>("rotationSpeed", 10f);
		MoveObject<MillaCube>("hbTouch", Box(12), "damage", 4f);
		MoveObject<MillaMasterCube>();
		MoveObject<MillaShield>("hbAttack", Box(24), "hbBlock", Box(32), "shotVelocity", 12f)?.gameObject.AddComponent<SpriteOutline>();
		MoveObject<NeeraFreeze>("hbTouch", Box(16), "attackPower", 3f, "freezeTime", 180f, "enablePhysics", true, "halfWidth", 12f, "halfHeight", 12f);
		MoveObject<NeeraIceWall>("hbTouch", Box(24), "attackPower", 2f, "gravityStrength", -0.375f, "enablePhysics", true, "halfWidth", 16f, "halfHeight", 24f);
		MoveObject<IceFloor>("halfWidth", 16f, "halfHeight", 4f);
		MoveObject<ProjectileBasic>("hbTouch", Box(8), "destroyOnHit", true);
		MoveObject<WhiteBurst>();
		MoveObject<Spark>("sprites", 1, "spriteAngle", new float[1]);
		MoveObject<HitBlock>();
		MoveObject<Debris>("sfxDebris", 1);
		// The ice a frozen enemy shows (FPResources loads it by name).
		foreach (string ice in new[] { "IceBlock", "IceBlockBack" }) Engine.RegisterResource(ice, Build.Prefab<SpriteRenderer>(ice).gameObject.AddComponent<FPChildSprite>().gameObject);
	}

	/// <summary>A scene instance of a pooled object with its inspector values, kept out of the play area; none if the stage already has one.</summary>
	static T MoveObject<T>(params object[] spec) where T : FPBaseObject
	{
		if (Object.FindObjectOfType(typeof(T)) != null) return null;
		GameObject go = new GameObject(typeof(T).Name);
		go.AddComponent<SpriteRenderer>();
		go.AddComponent<Animator>();
		T obj = go.AddComponent<T>();
		Build.Fill(obj, spec);
		go.transform.position = new Vector3(-2000, 2000, 0);
		return obj;
	}
}
