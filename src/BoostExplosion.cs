/*
 * A short-lived hitbox explosion. Each frame it hurts any player of another faction who touches
 * hbAttack, dealing a fraction of attackPower and applying the knockback set by the spawner, and
 * it removes itself once animationFinished becomes true.
 */
using UnityEngine;


public class BoostExplosion : FPBaseObject
{
	public static int classID = -1;

	[HideInInspector]
	public bool animationFinished;

	public Animator animator;

	public RuntimeAnimatorController animatorController;

	public FPHitBox hbAttack;

	/// <summary>
	/// Applied unchanged as the hurt player's knockback. ObjectCreated does not reset it, so the
	/// spawner supplies it.
	/// </summary>
	[HideInInspector]
	public Vector2 attackKnockback;

	[HideInInspector]
	public string faction;

	[HideInInspector]
	public FPBaseObject parentObject;

	[HideInInspector]
	public bool firstHit;

	public float firstHitPower = 5f;

	public float attackPower = 2f;

	[HideInInspector]
	public float attackEnemyInvTime = 5f;

	private void Start()
	{
		this.animator = base.GetComponent<Animator>();
		this.animationFinished = false;
		base.Start();
		classID = FPStage.RegisterObjectType(this, base.GetType(), 32);
		base.objectID = classID;
	}

	public override void ResetStaticVars()
	{
		base.ResetStaticVars();
		classID = -1;
	}

	public override void ObjectCreated()
	{
		this.animationFinished = false;
		this.firstHit = false;
		this.parentObject = null;
		this.activationMode = FPActivationMode.ALWAYS_ACTIVE;
		this.animator.Play("BoostExplosion", -1, 0f);
	}

	private void Update()
	{
		if (this.animationFinished)
		{
			FPStage.DestroyStageObject(this);
			return;
		}
		// Skips the player scan when the player type is not registered with the pool under
		// FPPlayer.classID.
		if (FPStage.ConfirmClassWithPoolTypeID(typeof(FPPlayer), FPPlayer.classID))
		{
			FPBaseObject obj = null;
			while (FPStage.ForEach(FPPlayer.classID, ref obj))
			{
				FPPlayer fpplayer = (FPPlayer)obj;
				// Players of the same faction, and players still invincible, are ignored.
				if (this.faction != fpplayer.faction && fpplayer.invincibilityTime <= 0f)
				{
					if (FPCollision.CheckOOBB(this, this.hbAttack, obj, fpplayer.hbTouch, false, false, false))
					{
						// Damage is scaled by 0.1, so the default attackPower of 2 adds 0.2 on
						// each frame the explosion overlaps an eligible player.
						fpplayer.healthDamage += this.attackPower * 0.1f;
						fpplayer.hurtKnockbackX = this.attackKnockback.x;
						fpplayer.hurtKnockbackY = this.attackKnockback.y;
					}
				}
			}
		}
	}
}
