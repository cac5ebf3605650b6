/*
 * Draws a pulsing flame sprite attached beside a parent, which is a player, a boss or a particle
 * emitter, checked in that order. Each Update it advances a looping scale counter and mirrors and
 * stretches the sprite by the parent's facing. It then places itself at the parent's position plus
 * an offset rotated by the parent's angle, and removes itself when the parent leaves the states or
 * animations it belongs to. With no parent set it destroys itself; ObjectCreated clears the player
 * and boss links, so the spawner assigns one after creation.
 */
using UnityEngine;


public class BoostFlame : FPBaseObject
{
	public static int classID = -1;

	[Header("Sprites")]
	public Sprite defaultSprite;

	public Sprite chargedSprite;

	[HideInInspector]
	public float relativeX;

	/// <summary>
	/// Horizontal distance from the parent; it is negated into relativeX when the parent faces
	/// left.
	/// </summary>
	public float xOffset = 48f;

	public float yOffset;

	public float zOffset;

	[HideInInspector]
	public bool animationFinished;

	[HideInInspector]
	public FPPlayer parentObject;

	[HideInInspector]
	public FPBaseObject parentBoss;

	[HideInInspector]
	public FPParticleEmitter parentEmitter;

	/// <summary>
	/// Counts from 0 up to 10 and wraps, driving the flame's pulse.
	/// </summary>
	[HideInInspector]
	private float spriteScale;

	[HideInInspector]
	private float rotation;

	[HideInInspector]
	public SpriteRenderer spriteRenderer;

	private void Start()
	{
		this.spriteRenderer = base.GetComponent<SpriteRenderer>();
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
		this.activationMode = FPActivationMode.ALWAYS_ACTIVE;
		this.parentObject = null;
		this.parentBoss = null;
	}

	private void Update()
	{
		Vector3 lhs = new Vector3(0f, 0f, 0f);
		if (this.parentObject != null)
		{
			// This is checked before any positioning, so a crushed player's flame is removed
			// without being moved this frame.
			if (this.parentObject.state == new FPObjectState(this.parentObject.State_CrushKO))
			{
				FPStage.DestroyStageObject(this);
				return;
			}
			if (this.parentObject.useRotation)
			{
				base.transform.rotation = Quaternion.Euler(0f, 0f, this.parentObject.angle + this.angle);
			}
			// Grows by 2 per time unit and wraps at 10, so the pulse repeats every 5 time units.
			this.spriteScale += 2f * FPStage.deltaTime;
			this.spriteScale %= 10f;
			if (this.parentObject.direction == FPDirection.FACING_LEFT)
			{
				// A negative x scale mirrors the sprite. The width runs from 0.5 to 1.5 as
				// spriteScale goes from 0 to 10, so spriteScale 5 gives -1.0 when facing left.
				lhs.x = -0.5f - this.spriteScale * 0.1f;
				this.relativeX = this.xOffset * -1f;
			}
			else
			{
				lhs.x = 0.5f + this.spriteScale * 0.1f;
				this.relativeX = this.xOffset;
			}
			// The height shrinks while the width grows, from 0.6 at spriteScale 0 to nearly 0.35
			// near 10, for example 0.475 at 5.
			lhs.y = 0.6f - this.spriteScale * 0.025f;
			base.transform.localScale = lhs;
			// With a tilted parent the offset is rotated too: an xOffset of 48 facing right at
			// angle 90 becomes about (0, 48), so the flame keeps its place relative to the
			// parent's body.
			if (this.parentObject.useRotation && this.parentObject.angle != 0f)
			{
				Quaternion rotation = Quaternion.Euler(0f, 0f, this.parentObject.angle);
				Vector2 v = new Vector2(this.relativeX, this.yOffset);
				v = rotation * v;
				// Flooring snaps the flame to whole units.
				lhs.x = Mathf.Floor(this.parentObject.position.x + v.x);
				lhs.y = Mathf.Floor(this.parentObject.position.y + v.y);
			}
			else
			{
				lhs.x = Mathf.Floor(this.parentObject.position.x + this.relativeX);
				lhs.y = Mathf.Floor(this.parentObject.position.y + this.yOffset);
			}
			// Depth is taken from the parent's transform plus zOffset.
			lhs.z = this.parentObject.transform.position.z + this.zOffset;
			this.position = lhs;
			base.transform.position = lhs;
			base.gameObject.layer = this.parentObject.gameObject.layer;
			// The flame survives only while the player plays one of these three animations.
			// Rolling also needs at least 100 energy, and the ball state or deactivation ends it
			// as well. These checks run after positioning, so the flame is placed once more on the
			// frame it is removed.
			if (this.parentObject.currentAnimation != "Dragonboost" && this.parentObject.currentAnimation != "Wings_Loop" && this.parentObject.currentAnimation != "Rolling")
			{
				FPStage.DestroyStageObject(this);
				return;
			}
			if (this.parentObject.currentAnimation == "Rolling" && this.parentObject.energy < 100f)
			{
				FPStage.DestroyStageObject(this);
				return;
			}
			if (this.parentObject.state == new FPObjectState(this.parentObject.State_Ball))
			{
				FPStage.DestroyStageObject(this);
				return;
			}
			if (this.parentObject.activationMode == FPActivationMode.NEVER_ACTIVE)
			{
				FPStage.DestroyStageObject(this);
				return;
			}
		}
		else if (this.parentBoss != null)
		{
			if (this.parentBoss.useRotation)
			{
				base.transform.rotation = Quaternion.Euler(0f, 0f, this.parentBoss.angle + this.angle);
			}
			this.spriteScale += 2f * FPStage.deltaTime;
			this.spriteScale %= 10f;
			if (this.parentBoss.direction == FPDirection.FACING_LEFT)
			{
				lhs.x = -0.5f - this.spriteScale * 0.1f;
				this.relativeX = this.xOffset * -1f;
			}
			else
			{
				lhs.x = 0.5f + this.spriteScale * 0.1f;
				this.relativeX = this.xOffset;
			}
			lhs.y = 0.6f - this.spriteScale * 0.025f;
			base.transform.localScale = lhs;
			if (this.parentBoss.useRotation && this.parentBoss.angle != 0f)
			{
				Quaternion rotation2 = Quaternion.Euler(0f, 0f, this.parentBoss.angle);
				Vector2 v2 = new Vector2(this.relativeX, this.yOffset);
				v2 = rotation2 * v2;
				lhs.x = Mathf.Floor(this.parentBoss.position.x + v2.x);
				lhs.y = Mathf.Floor(this.parentBoss.position.y + v2.y);
			}
			else
			{
				lhs.x = Mathf.Floor(this.parentBoss.position.x + this.relativeX);
				lhs.y = Mathf.Floor(this.parentBoss.position.y + this.yOffset);
			}
			lhs.z = this.parentBoss.transform.position.z + this.zOffset;
			this.position = lhs;
			base.transform.position = lhs;
			base.gameObject.layer = this.parentBoss.gameObject.layer;
			// Animation and energy checks apply only when the boss is a PlayerBoss; this branch
			// never ends the flame for other boss types.
			PlayerBoss playerBoss = this.parentBoss as PlayerBoss;
			if (playerBoss != null)
			{
				if (playerBoss.currentAnimation != "Dragonboost" && playerBoss.currentAnimation != "Wings_Loop" && playerBoss.currentAnimation != "Rolling")
				{
					FPStage.DestroyStageObject(this);
					return;
				}
				if (playerBoss.currentAnimation == "Rolling" && playerBoss.energy < 100f)
				{
					FPStage.DestroyStageObject(this);
					return;
				}
			}
		}
		else if (this.parentEmitter != null)
		{
			// The emitter branch sets only scale and position, with no rotation or layer.
			this.spriteScale += 2f * FPStage.deltaTime;
			this.spriteScale %= 10f;
			if (this.parentEmitter.direction == FPDirection.FACING_LEFT)
			{
				lhs.x = -0.5f - this.spriteScale * 0.1f;
				this.relativeX = this.xOffset * -1f;
			}
			else
			{
				lhs.x = 0.5f + this.spriteScale * 0.1f;
				this.relativeX = this.xOffset;
			}
			lhs.y = 0.6f - this.spriteScale * 0.025f;
			base.transform.localScale = lhs;
			if (this.parentEmitter.useRotation && this.parentEmitter.angle != 0f)
			{
				Quaternion rotation3 = Quaternion.Euler(0f, 0f, this.parentEmitter.angle);
				Vector2 v3 = new Vector2(this.relativeX, this.yOffset);
				v3 = rotation3 * v3;
				lhs.x = Mathf.Floor(this.parentEmitter.position.x + v3.x);
				lhs.y = Mathf.Floor(this.parentEmitter.position.y + v3.y);
			}
			else
			{
				lhs.x = Mathf.Floor(this.parentEmitter.position.x + this.relativeX);
				lhs.y = Mathf.Floor(this.parentEmitter.position.y + this.yOffset);
			}
			lhs.z = this.parentEmitter.transform.position.z + this.zOffset;
			this.position = lhs;
			base.transform.position = lhs;
			// Clearing the link means the next Update finds no parent and destroys the flame.
			if (this.parentEmitter.activationMode == FPActivationMode.NEVER_ACTIVE)
			{
				this.parentEmitter = null;
				return;
			}
		}
		else
		{
			FPStage.DestroyStageObject(this);
		}
	}
}
