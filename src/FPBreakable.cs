/*
 * Breaks a block when attacks reach it. Unless scriptedBreakOnly is set, each Update tests hbSolid
 * against a series of attack sources and calls Hit on any overlap. The sources are rolling or
 * dragon-boosting players, boost explosions, explosions, shockwaves, jump discs, cubes, super
 * shields, freezes and ball-chain balls. Hit either dismantles the object through the boss routine
 * or throws one debris piece per debris sprite; it then releases crystals, removes the object,
 * plays the break sound and sets broken. Hit is public, so other code can break the block
 * directly.
 */
using UnityEngine;

public class FPBreakable : FPBaseObject
{
    public static int classID = -1;

	[Header("Breakable Settings")]
	public bool scriptedBreakOnly;
	public FPHitBox hbSolid;
	/// <summary>
	/// Number of crystals released in a fan when the block breaks; 0 releases none.
	/// </summary>
	public int crystals;
	public bool useBossDismantleCode;
	[HideInInspector]
	public bool broken;

	[Header("Sfx Settings")]
	public AudioClip sfxBreak;

	[Header("Debris Sprites")]
	public Sprite[] debrisSprites = new Sprite[4];

    private void OnDrawGizmosSelected()
    {
        Vector3 pointA;
        pointA.z = 0;

        Vector3 pointB;
        pointB.z = 0;
        if (hbSolid.visible)
        {
            Gizmos.color = new Color(0.75f, 0, 0, 1);
            pointA.x = transform.position.x + hbSolid.left;
            pointB.x = transform.position.x + hbSolid.right;
            pointA.y = transform.position.y + hbSolid.top;
            pointB.y = transform.position.y + hbSolid.top;
            Gizmos.DrawLine(pointA, pointB);
            pointA.x = transform.position.x + hbSolid.left;
            pointB.x = transform.position.x + hbSolid.right;
            pointA.y = transform.position.y + hbSolid.bottom;
            pointB.y = transform.position.y + hbSolid.bottom;
            Gizmos.DrawLine(pointA, pointB);
            pointA.x = transform.position.x + hbSolid.left;
            pointB.x = transform.position.x + hbSolid.left;
            pointA.y = transform.position.y + hbSolid.top;
            pointB.y = transform.position.y + hbSolid.bottom;
            Gizmos.DrawLine(pointA, pointB);
            pointA.x = transform.position.x + hbSolid.right;
            pointB.x = transform.position.x + hbSolid.right;
            pointA.y = transform.position.y + hbSolid.top;
            pointB.y = transform.position.y + hbSolid.bottom;
            Gizmos.DrawLine(pointA, pointB);
        }
    }

    // Use this for initialization
    void Start()
    {
        base.Start();
        classID = FPStage.RegisterObjectType(this, GetType(), 0);
        objectID = classID;
    }
    public override void ResetStaticVars()
    {
        base.ResetStaticVars();
        classID = -1;
    }

    // Update is called once per frame
    void Update()
    {
		// With scriptedBreakOnly, no contact breaks the block; only a direct call to Hit does.
		if(!scriptedBreakOnly) {
			CollisionCheck();
		}
    }

	void CollisionCheck()
	{
        FPBaseObject obj = null;
        obj = null;
        while (FPStage.ForEach(FPPlayer.classID, ref obj))
        {
            FPPlayer p = (FPPlayer)obj;
            if (FPCollision.CheckOOBB(this, hbSolid, obj, p.hbAttack, false, false, false))
            {
				// Player contact breaks the block only during the second part of the dragon boost,
				// or during a Rolling animation outside Carol's roll. The player then takes its
				// attack hitstun.
				if(p.state == p.State_Lilac_DragonBoostPt2 || (p.currentAnimation == "Rolling" && p.state != p.State_Carol_Roll)) {
					// The spark sits two thirds of the way from the attacker toward the block,
					// jittered by up to 20. Example: player x 300 and block x 0 give (300 + 0) / 3
					// = 100.
					FPStage.CreateStageObject(HitSpark.classID, ((p.position.x + position.x*2) * 0.33333334f) + Random.Range(-20f, 20f),  ((p.position.y + position.y*2) * 0.33333334f) + Random.Range(-20f, 20f));
					Hit(0f);
					p.hitStun = p.attackHitstun;
				}
            }
        }

        // Get player attacks
        obj = null;
        while (FPStage.ForEach(BoostExplosion.classID, ref obj))
        {
            BoostExplosion bo = (BoostExplosion)obj;
            if (FPCollision.CheckOOBB(this, hbSolid, obj, bo.hbAttack, false, false, false))
            {
                FPStage.CreateStageObject(HitSpark.classID, ((bo.position.x + position.x*2) * 0.33333334f) + Random.Range(-20f, 20f), ((bo.position.y + position.y*2) * 0.33333334f) + Random.Range(-20f, 20f));
                Hit(0f);
            }
        }

        // Get explosions
        obj = null;
        while (FPStage.ForEach(Explosion.classID, ref obj))
        {
            Explosion ex = (Explosion)obj;
            if (FPCollision.CheckOOBB(this, hbSolid, obj, ex.hbTouch, false, false, false))
            {
                Hit(0f);
            }
        }

        // Shockwaves
        obj = null;
        while (FPStage.ForEach(SmallShockwave.classID, ref obj))
        {
            SmallShockwave sw = (SmallShockwave)obj;
            if (FPCollision.CheckOOBB(this, hbSolid, obj, sw.hbTouch, false, false, false))
            {
                Hit(0f);
            }
        }

        // Get Carol discs
        obj = null;
        while (FPStage.ForEach(CarolJumpDisc.classID, ref obj))
        {
            CarolJumpDisc cc = (CarolJumpDisc)obj;
            if (FPCollision.CheckOOBB(this, hbSolid, obj, cc.hbTouch, false, false, false))
            {
                FPStage.CreateStageObject(HitSpark.classID, ((cc.position.x + position.x*2) * 0.33333334f) + Random.Range(-20f, 20f), ((cc.position.y + position.y*2) * 0.33333334f) + Random.Range(-20f, 20f));
                Hit(0f);
            }
        }

        // Milla cube action
        obj = null;
        while (FPStage.ForEach(MillaCube.classID, ref obj))
        {
            MillaCube mc = (MillaCube)obj;
            if (FPCollision.CheckOOBB(this, hbSolid, obj, mc.hbTouch, false, false, false))
            {
                FPStage.CreateStageObject(HitSpark.classID, ((mc.position.x + position.x*2) * 0.33333334f) + Random.Range(-10f, 10f), ((mc.position.y + position.y*2) * 0.33333334f) + Random.Range(-10f, 10f));
                // Flags the cube as having hit something.
                mc.enemyCollision = true;
                Hit(0f);
            }
        }
        
        // Milla shield
        obj = null;
        while (FPStage.ForEach(MillaShield.classID, ref obj))
        {
            MillaShield ms = (MillaShield)obj;
            // A shield breaks the block only while its superShield is set.
            if (FPCollision.CheckOOBB(this, hbSolid, obj, ms.hbAttack, false, false, false) && ms.superShield)
            {
                FPStage.CreateStageObject(HitSpark.classID, ((ms.position.x + position.x*2) * 0.33333334f) + Random.Range(-10f, 10f), ((ms.position.y + position.y*2) * 0.33333334f) + Random.Range(-10f, 10f));
                Hit(0f);
            }
        }

        // Get freezes
        obj = null;
        while (FPStage.ForEach(NeeraFreeze.classID, ref obj))
        {
            NeeraFreeze ef = (NeeraFreeze)obj;
            if (FPCollision.CheckOOBB(this, hbSolid, obj, ef.hbTouch, false, false, false))
            {
                FPStage.CreateStageObject(HitSpark.classID, ((ef.position.x + position.x*2) * 0.33333334f) + Random.Range(-20f, 20f), ((ef.position.y + position.y*2) * 0.33333334f) + Random.Range(-20f, 20f));
                Hit(0f);
            }
        }

        // Get ball chain balls
        if (FPStage.ConfirmClassWithPoolTypeID(typeof(MacerBall), MacerBall.classID))
        {
            obj = null;
            while (FPStage.ForEach(MacerBall.classID, ref obj))
            {
                MacerBall mb = (MacerBall)obj;
                // Balls are tested with their hbBlock box, and only after the pool type check
                // above confirms MacerBall.
                if (FPCollision.CheckOOBB(this, hbSolid, obj, mb.hbBlock, false, false, false))
                {
                    FPStage.CreateStageObject(HitSpark.classID, ((mb.position.x + position.x*2) * 0.33333334f) + Random.Range(-10f, 10f), ((mb.position.y + position.y*2) * 0.33333334f) + Random.Range(-10f, 10f));
                    Hit(0f);
                }
            }
        }
	}

	public void Hit(float xSpeedAdd = 0f)
	{
		// The boss dismantle path hands the GameObject to FPStage.DismantleBoss and disables any
		// Collider2D; otherwise debris is spawned once per sprite.
		if(useBossDismantleCode) {
			FPStage.DismantleBoss(gameObject, null);
			Collider2D col = GetComponent<Collider2D>();
			if(col != null) {
				col.enabled = false;
			}
		} else {
			for(int i = 0; i < debrisSprites.Length; i++) {
				Action_Debris(i, xSpeedAdd);
			}
		}

		// Crystals are released from the block's position before the object is removed.
		if(crystals > 0) {
			Action_ReleaseCrystals(crystals, 10f);
		}
		FPStage.DestroyStageObject(this);
		FPAudio.PlaySfx(sfxBreak);
        broken = true;
	}

    void Action_Debris(int sprite, float xSpeedAdd = 0f)
    {
        Debris debris = (Debris)FPStage.CreateStageObject(Debris.classID, position.x, position.y);

        if(FPCamera.stageCamera.targetPlayer != null) {
        	// Shakes only when the camera follows a player, raising the current shake to at least
        	// 10 and never lowering it.
        	FPCamera.stageCamera.screenShake = Mathf.Max(FPCamera.stageCamera.screenShake, 10);
        }
        // The base x speed spreads pieces evenly across -8..8 by index, plus a random ±8 and
        // xSpeedAdd. With 4 sprites the bases are -6, -2, 2 and 6.
        debris.velocity.x = Random.Range(-8f, 8f) - 8f + ((sprite + 0.5f) * (16f / debrisSprites.Length)) + xSpeedAdd;
        // Upward speed is 8..20, reduced by three quarters of the sideways speed, so wide pieces
        // fly lower.
        debris.velocity.y = Random.Range(8f, 20f) - (Mathf.Abs(debris.velocity.x) * 0.75f);
        debris.gravityStrength = -0.7f;
        debris.debrisSprite = debrisSprites[sprite];
        debris.playSound = false;
    }

	void Action_ReleaseCrystals(int amount, float speed)
	{
		// Fans crystals from 22.5 to 157.5 degrees, offset by the object's z rotation, each
		// starting 6 units out along its direction. Example: amount 4 gives a step of 45, so the
		// angles are 22.5, 67.5, 112.5 and 157.5. Amount 1 divides by zero to an infinite step, so
		// the loop runs once, at 22.5.
		for(float i = 22.5f; i <= 157.5f; i += 135f/(amount-1)) {
			ItemCrystal cr = (ItemCrystal)FPStage.CreateStageObject(ItemCrystal.classID, position.x + (Mathf.Cos((transform.eulerAngles.z + i) * Mathf.Deg2Rad) * 6), position.y + (Mathf.Sin((transform.eulerAngles.z + i) * Mathf.Deg2Rad) * 6));
			cr.state = new FPObjectState(cr.State_Released);
			cr.velocity.x = (Mathf.Cos((transform.eulerAngles.z + i) * Mathf.Deg2Rad) * speed);
        	cr.velocity.y = (Mathf.Sin((transform.eulerAngles.z + i) * Mathf.Deg2Rad) * speed);
		}
	}
}
