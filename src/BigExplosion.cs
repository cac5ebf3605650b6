/*
 * Plays a large explosion animation, flings shrapnel sprites outward in an arc under gravity and
 * leaves a trail of particle sprites behind each piece, then removes itself. Start sizes the
 * per-piece buffers and registers the pooled type. ObjectCreated relaunches the shrapnel and
 * clears any trail left from a previous use. Update first runs a particle phase, hurting touching
 * players unless isNonDamaging is set, then a decay phase that ends in destruction.
 */
using UnityEngine;
using System;


public class BigExplosion : FPBaseObject
{
	public static int classID = -1;
	
	[HideInInspector]
	public bool animationFinished;

	public FPChildSprite pfParticle;

	public FPChildSprite[] shrapnel;

	public Sprite[] shrapnelFrames;

	public FPHitBox hbTouch;

	public bool isNonDamaging;

	private Vector2[] shrapnelPosition;

	private Vector2[] shrapnelVelocity;

	/// <summary>
	/// Flat trail buffer: the j-th particle of piece i lives at index i * particleLength + j, so
	/// each piece owns a block of particleLength slots.
	/// </summary>
	private FPChildSprite[] particle;

	/// <summary>
	/// Number of trail particles per shrapnel piece; the particle phase ends when currentParticle
	/// reaches this count.
	/// </summary>
	private int particleLength = 16;

	private Animator animator;

	private float particleTimer;

	private float decayTimer;

	[HideInInspector]
	public int currentParticle;

	private void Start()
	{
		this.animator = base.GetComponent<Animator>();
		this.animationFinished = false;
		this.shrapnelPosition = new Vector2[this.shrapnel.Length];
		this.shrapnelVelocity = new Vector2[this.shrapnel.Length];
		this.particle = new FPChildSprite[this.shrapnel.Length * this.particleLength];
		base.Start();
		classID = FPStage.RegisterObjectType(this, base.GetType(), 16);
		base.objectID = classID;
		base.gameObject.SetActive(false);
	}

	public override void ResetStaticVars()
	{
		base.ResetStaticVars();
		classID = -1;
	}

	public override void ObjectCreated()
	{
		this.animationFinished = false;
		this.isNonDamaging = false;
		this.activationMode = FPActivationMode.ALWAYS_ACTIVE;
		this.animator.Play("ExplosionBig", -1, 0f);
		for (int i = 0; i < this.shrapnel.Length; i++)
		{
			// Spreads the pieces evenly over 150 degrees and adds up to 30 random degrees. With
			// five pieces the step is 150 / 4 = 37.5, so piece 2 launches between 75 and 105
			// degrees.
			float launchDegrees = UnityEngine.Random.Range(0f, 30f) + ((float)i * (150f / (float)(this.shrapnel.Length - 1)));
			float launchRadians = Mathf.Deg2Rad * launchDegrees;
			float launchSpeed = 16f;
			this.shrapnelVelocity[i] = new Vector2(Mathf.Cos(launchRadians) * launchSpeed, Mathf.Sin(launchRadians) * launchSpeed);
			// Each piece starts 20 units out along its launch direction rather than at the centre.
			this.shrapnelPosition[i] = new Vector2(Mathf.Cos(launchRadians) * 20f, Mathf.Sin(launchRadians) * 20f);
			for (int j = 0; j < this.particleLength; j++)
			{
				// A pooled instance may still hold particles from an earlier explosion, so they
				// are destroyed and their slots cleared before reuse.
				if (this.particle[i * this.particleLength + j] != null)
				{
					UnityEngine.Object.Destroy(this.particle[i * this.particleLength + j].gameObject);
					this.particle[i * this.particleLength + j] = null;
				}
			}
		}
		this.particleTimer = 0f;
		this.decayTimer = 0f;
		this.currentParticle = 0;
	}

	private void Update()
	{
		if (this.currentParticle < this.particleLength)
		{
			this.particleTimer += FPStage.deltaTime;
			for (int i = 0; i < this.shrapnel.Length; i++)
			{
				this.shrapnelPosition[i].x += this.shrapnelVelocity[i].x * FPStage.deltaTime;
				this.shrapnelPosition[i].y += this.shrapnelVelocity[i].y * FPStage.deltaTime;
				// A constant downward pull of 0.3 per time unit bends each piece's path into an
				// arc.
				this.shrapnelVelocity[i].y -= 0.3f * FPStage.deltaTime;
				this.shrapnel[i].xOffset = this.shrapnelPosition[i].x;
				this.shrapnel[i].yOffset = this.shrapnelPosition[i].y;
				this.shrapnel[i].zOffset = 1f;
				// Each time the timer passes 1, every piece drops a particle at its current offset
				// into its next slot.
				if (this.particleTimer >= 1f)
				{
					this.particle[i * this.particleLength + this.currentParticle] = 
						UnityEngine.Object.Instantiate<FPChildSprite>(this.pfParticle);
					this.particle[i * this.particleLength + this.currentParticle].parentObject = this;
					this.particle[i * this.particleLength + this.currentParticle].transform.SetParent(base.transform);
					this.particle[i * this.particleLength + this.currentParticle].xOffset = this.shrapnel[i].xOffset;
					this.particle[i * this.particleLength + this.currentParticle].yOffset = this.shrapnel[i].yOffset;
					this.particle[i * this.particleLength + this.currentParticle].zOffset = this.shrapnel[i].zOffset;
				}
			}
			// Subtracting 1 instead of zeroing keeps the leftover time, and the slot index
			// advances once for all pieces together.
			if (this.particleTimer >= 1f)
			{
				this.particleTimer -= 1f;
				this.currentParticle++;
			}
			// Players are only hurt during the particle phase; once every slot is filled, the
			// decay branch runs and deals no damage.
			if (!this.isNonDamaging)
			{
				FPBaseObject obj = null;
				while (FPStage.ForEach(FPPlayer.classID, ref obj))
				{
					FPPlayer fpplayer = (FPPlayer)obj;
					if (fpplayer.invincibilityTime <= 0f && FPCollision.CheckOOBB(this, this.hbTouch, obj, fpplayer.hbTouch, false, false, false))
					{
						fpplayer.healthDamage += 1;
						// Knockback points from the explosion centre to the player with magnitude
						// 12, so a player straight to the right gets (12, 0).
						float knockbackAngle = Mathf.Atan2(fpplayer.position.y - this.position.y, fpplayer.position.x - this.position.x);
						fpplayer.hurtKnockbackX = Mathf.Cos(knockbackAngle) * 12f;
						fpplayer.hurtKnockbackY = Mathf.Sin(knockbackAngle) * 12f;
					}
				}
				return;
			}
		}
		else
		{
			// After the last particle, the explosion waits until the decay timer exceeds 50 before
			// it is removed.
			this.decayTimer += FPStage.deltaTime;
			if (this.decayTimer > 50f)
			{
				FPStage.DestroyStageObject(this);
			}
		}
	}
}
