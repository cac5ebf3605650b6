/*
 * Runs an orb projectile that rides along with a parent object at a fixed offset or flies freely
 * by its own velocity. `Update` calls the current state delegate, which is always `State_Default`
 * here. A free orb moves and builds up `decay` until it bursts. In both modes it checks players
 * and terrain. Each path that bursts goes through `CreateExplosion`, which spawns the burst effect
 * and returns the orb to the stage, and the state returns straight after.
 */
using UnityEngine;
using System;
using System.Linq;

public class BubblorbiterOrb : FPBaseObject
{
	public static int classID = -1;

	public FPObjectState state;

	[Header("Projectile Settings")]
	public string faction;
	public FPHitBox hbTouch;
	public FPBaseObject parentObject;
	public float xOffset;
	public float yOffset;
	public float zOffset;
	public Sprite debrisSprite;
	public bool ignoreTerrain;

	float decay;
	[HideInInspector] public bool collision;

	[Header("Sfx Settings")]
	public AudioClip[] sfxExplode;

	void Start()
	{
		state = State_Default;
		base.Start();

		classID = FPStage.RegisterObjectType(this, GetType(), 64);
		objectID = classID;
	}

	public override void ResetStaticVars()
	{
		base.ResetStaticVars();

		classID = -1;
	}

	public override void ObjectCreated()
	{
		activationMode = FPActivationMode.ALWAYS_ACTIVE;

		collision = false;
		decay = 0;

		state = State_Default;
	}

	void Update()
	{
		// Nothing runs until the stage has finished registering object types.
		if(FPStage.objectsRegistered == false) return;

		if(state != null) state();
	}

	void State_Default()
	{
		if(parentObject != null)
		{
			position.x = parentObject.position.x + xOffset;
			position.y = parentObject.position.y + yOffset;
			// The z offset is added to the parent's depth so that the orb draws in front of or
			// behind it.
			transform.position = new UnityEngine.Vector3(position.x, position.y, parentObject.transform.position.z + zOffset);
		}
		else
		{
			position.x += velocity.x * FPStage.deltaTime;
			position.y += velocity.y * FPStage.deltaTime;

			// Faster orbs decay sooner. At velocity.x of 4, decay grows by 3 per unit of delta and
			// passes 400 after about 134 units.
			decay += (1 + Mathf.Abs(velocity.x) * 0.5f) * FPStage.deltaTime;
			if(decay > 400)
			{
				FPAudio.PlaySfx(sfxExplode[UnityEngine.Random.Range(0, sfxExplode.Length)]);
				CreateExplosion();
				return;
			}
		}

		FPBaseObject tempFpObject = null;
		while(FPStage.ForEach(FPPlayer.classID, ref tempFpObject) == true)
		{
			FPPlayer tempPlayer = (FPPlayer)tempFpObject;

			if(tempPlayer.invincibilityTime <= 0 && faction != tempPlayer.faction && FPCollision.CheckOOBB(this, hbTouch, tempFpObject, tempPlayer.hbTouch) == true)
			{
				tempPlayer.damageType = 2;
				// `Max` keeps any larger damage already pending rather than adding to it.
				tempPlayer.healthDamage = Mathf.Max(tempPlayer.healthDamage, 0.5f);
				tempPlayer.hurtKnockbackX = this.velocity.x * 0.6f;

				CreateExplosion();
				FPAudio.PlaySfx(sfxExplode[UnityEngine.Random.Range(0, sfxExplode.Length)]);
				// The player loop is broken off before returning, because the orb no longer exists
				// once it has exploded.
				FPStage.ForEachBreak();
				return;
			}
		}

		// Attached orbs also burst on terrain within a radius of 12 unless `ignoreTerrain` is set.
		if(ignoreTerrain == false && FPCollision.CheckTerrainCircleThroughPlatforms(this, 12) == true)
		{
			CreateExplosion();
			FPAudio.PlaySfx(sfxExplode[UnityEngine.Random.Range(0, sfxExplode.Length)]);
			return;
		}
	}

	public void CreateExplosion()
	{
		FPStage.CreateStageObject(WhiteBurst.classID, position.x, position.y);
		FPStage.DestroyStageObject(this);
	}
}
