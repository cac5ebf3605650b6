/*
 * A spinning sprite that rides on a parent and follows it every frame. It picks a player, a
 * PlayerBoss, an enemy or a generic object in that order, and destroys itself when none is set. It
 * turns at rotationSpeed in a direction set by the parent's facing, sits at the parent's position
 * plus an offset rotated by the parent's angle, copies the parent's layer and sorting order, and
 * scatters Sparkle objects around itself. Player and boss parents also end it when they leave
 * their rolling animations; ObjectCreated clears all four links, so the spawner sets one after
 * creation.
 */
using UnityEngine;
using System;


public class CarolSpin : FPBaseObject
{
	public static int classID = -1;

	public float xOffset;

	public float yOffset;

	public float zOffset;

	public float rotationSpeed;

	/// <summary>
	/// Horizontal offset from the parent. Update reads it but never sets it, so it is assigned from
	/// outside.
	/// </summary>
	[HideInInspector]
	public float relativeX;

	[HideInInspector]
	public bool animationFinished;

	[HideInInspector]
	public FPPlayer parentObject;

	/// <summary>
	/// The lowest-priority parent, used only when the other three links are null.
	/// </summary>
	public FPBaseObject parentGeneric;

	[HideInInspector]
	public PlayerBoss parentBoss;

	[HideInInspector]
	public FPBaseEnemy parent;

	/// <summary>
	/// Accumulates time for the sparkle cycle and is not reset in ObjectCreated.
	/// </summary>
	private float genericTimer;

	private SpriteRenderer spriteRenderer;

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
		this.parentGeneric = null;
		this.parent = null;
	}

	private void Update()
	{
		// The whole frame is skipped, following and sparkles included, until
		// FPStage.objectsRegistered is set.
		if (!FPStage.objectsRegistered)
		{
			return;
		}
		Vector3 newPosition;
		if (this.parentObject != null)
		{
			// This is checked before positioning, so a crushed player's spin is removed without
			// being moved.
			if (this.parentObject.state == new FPObjectState(this.parentObject.State_CrushKO))
			{
				FPStage.DestroyStageObject(this);
				return;
			}
			// Facing left mirrors the sprite and makes the angle rise; facing right makes it fall.
			// During hitStun neither branch runs, so the spin and the mirroring freeze.
			if (this.parentObject.direction == FPDirection.FACING_LEFT && this.parentObject.hitStun <= 0f)
			{
				this.scale.x = -1f;
				this.angle += FPStage.deltaTime * this.rotationSpeed;
			}
			else if (this.parentObject.hitStun <= 0f)
			{
				this.scale.x = 1f;
				this.angle -= FPStage.deltaTime * this.rotationSpeed;
			}
			// The spin angle reaches the transform only when the parent uses rotation; otherwise
			// this.angle still changes but is not applied here.
			if (this.parentObject.useRotation)
			{
				base.transform.rotation = Quaternion.Euler(0f, 0f, this.parentObject.angle + this.angle);
			}
			// With a tilted parent the offset is rotated too: relativeX 0 and yOffset 16 at angle
			// 90 give about (-16, 0).
			if (this.parentObject.useRotation && this.parentObject.angle != 0f)
			{
				Quaternion rotation = Quaternion.Euler(0f, 0f, this.parentObject.angle);
				Vector2 v = new Vector2(this.relativeX, this.yOffset);
				v = rotation * v;
				newPosition.x = Mathf.Floor(this.parentObject.position.x + v.x);
				newPosition.y = Mathf.Floor(this.parentObject.position.y + v.y);
			}
			else
			{
				newPosition.x = Mathf.Floor(this.parentObject.position.x + this.relativeX);
				newPosition.y = Mathf.Floor(this.parentObject.position.y + this.yOffset);
			}
			newPosition.z = this.parentObject.transform.position.z + this.zOffset;
			this.position = newPosition;
			base.transform.position = newPosition;
			base.gameObject.layer = this.parentObject.gameObject.layer;
			if (this.spriteRenderer != null)
			{
				// Copying the parent's sorting order keeps the spin in the same draw-order slot as
				// the parent sprite.
				this.spriteRenderer.sortingOrder = this.parentObject.GetComponent<SpriteRenderer>().sortingOrder;
			}
			// Any animation other than Rolling, or a deactivated player, ends the spin. This exit
			// does not return, so the sparkle step below still runs this frame.
			if (this.parentObject.currentAnimation != "Rolling" || this.parentObject.activationMode == FPActivationMode.NEVER_ACTIVE)
			{
				FPStage.DestroyStageObject(this);
			}
		}
		else if (this.parentBoss != null)
		{
			if (this.parentBoss.direction == FPDirection.FACING_LEFT && this.parentBoss.hitStun <= 0f)
			{
				this.scale.x = -1f;
				this.angle += FPStage.deltaTime * this.rotationSpeed;
			}
			else if (this.parentBoss.hitStun <= 0f)
			{
				this.scale.x = 1f;
				this.angle -= FPStage.deltaTime * this.rotationSpeed;
			}
			if (this.parentBoss.useRotation)
			{
				base.transform.rotation = Quaternion.Euler(0f, 0f, this.parentBoss.angle + this.angle);
			}
			if (this.parentBoss.useRotation && this.parentBoss.angle != 0f)
			{
				Quaternion rotation2 = Quaternion.Euler(0f, 0f, this.parentBoss.angle);
				Vector2 v2 = new Vector2(this.relativeX, this.yOffset);
				v2 = rotation2 * v2;
				newPosition.x = Mathf.Floor(this.parentBoss.position.x + v2.x);
				newPosition.y = Mathf.Floor(this.parentBoss.position.y + v2.y);
			}
			else
			{
				newPosition.x = Mathf.Floor(this.parentBoss.position.x + this.relativeX);
				newPosition.y = Mathf.Floor(this.parentBoss.position.y + this.yOffset);
			}
			newPosition.z = this.parentBoss.transform.position.z + this.zOffset;
			this.position = newPosition;
			base.transform.position = newPosition;
			base.gameObject.layer = this.parentBoss.gameObject.layer;
			if (this.spriteRenderer != null)
			{
				this.spriteRenderer.sortingOrder = this.parentBoss.GetComponent<SpriteRenderer>().sortingOrder;
			}
			// A boss keeps the spin through either Rolling or ShieldRolling.
			if (this.parentBoss.currentAnimation != "Rolling" && this.parentBoss.currentAnimation != "ShieldRolling")
			{
				FPStage.DestroyStageObject(this);
			}
		}
		else if (this.parent != null)
		{
			// Enemy and generic parents have no hitStun check, so their spin never pauses.
			if (this.parent.direction == FPDirection.FACING_LEFT)
			{
				this.scale.x = -1f;
				this.angle += FPStage.deltaTime * this.rotationSpeed;
			}
			else
			{
				this.scale.x = 1f;
				this.angle -= FPStage.deltaTime * this.rotationSpeed;
			}
			if (this.parent.useRotation)
			{
				base.transform.rotation = Quaternion.Euler(0f, 0f, this.parent.angle + this.angle);
			}
			if (this.parent.useRotation && this.parent.angle != 0f)
			{
				Quaternion rotation3 = Quaternion.Euler(0f, 0f, this.parent.angle);
				Vector2 v3 = new Vector2(this.relativeX, this.yOffset);
				v3 = rotation3 * v3;
				newPosition.x = Mathf.Floor(this.parent.position.x + v3.x);
				newPosition.y = Mathf.Floor(this.parent.position.y + v3.y);
			}
			else
			{
				newPosition.x = Mathf.Floor(this.parent.position.x + this.relativeX);
				newPosition.y = Mathf.Floor(this.parent.position.y + this.yOffset);
			}
			newPosition.z = this.parent.transform.position.z + this.zOffset;
			this.position = newPosition;
			base.transform.position = newPosition;
			base.gameObject.layer = this.parent.gameObject.layer;
			if (this.spriteRenderer != null)
			{
				this.spriteRenderer.sortingOrder = this.parent.GetComponent<SpriteRenderer>().sortingOrder;
			}
			if (this.parent == null)
			{
				FPStage.DestroyStageObject(this);
			}
		}
		else if (this.parentGeneric != null)
		{
			if (this.parentGeneric.direction == FPDirection.FACING_LEFT)
			{
				this.scale.x = -1f;
				this.angle += FPStage.deltaTime * this.rotationSpeed;
			}
			else
			{
				this.scale.x = 1f;
				this.angle -= FPStage.deltaTime * this.rotationSpeed;
			}
			if (this.parentGeneric.useRotation)
			{
				base.transform.rotation = Quaternion.Euler(0f, 0f, this.parentGeneric.angle + this.angle);
			}
			if (this.parentGeneric.useRotation && this.parentGeneric.angle != 0f)
			{
				Quaternion rotation4 = Quaternion.Euler(0f, 0f, this.parentGeneric.angle);
				Vector2 v4 = new Vector2(this.relativeX, this.yOffset);
				v4 = rotation4 * v4;
				newPosition.x = Mathf.Floor(this.parentGeneric.position.x + v4.x);
				newPosition.y = Mathf.Floor(this.parentGeneric.position.y + v4.y);
			}
			else
			{
				newPosition.x = Mathf.Floor(this.parentGeneric.position.x + this.relativeX);
				newPosition.y = Mathf.Floor(this.parentGeneric.position.y + this.yOffset);
			}
			newPosition.z = this.parentGeneric.transform.position.z + this.zOffset;
			this.position = newPosition;
			base.transform.position = newPosition;
			base.gameObject.layer = this.parentGeneric.gameObject.layer;
			// This branch has no end condition, so it never destroys the spin itself.
			if (this.spriteRenderer != null)
			{
				this.spriteRenderer.sortingOrder = this.parentGeneric.GetComponent<SpriteRenderer>().sortingOrder;
			}
		}
		else
		{
			FPStage.DestroyStageObject(this);
		}
		// Reached on every registered frame, including one where a branch above has just destroyed
		// the spin.
		this.genericTimer += FPStage.deltaTime;
		// Spawns a sparkle on each frame whose timer falls in the first third of every 3-unit
		// cycle, at a random point within 24 units of the spin in x and y.
		if (Mathf.Repeat(this.genericTimer, 3f) < 1f)
		{
			FPStage.CreateStageObject(Sparkle.classID, this.position.x + UnityEngine.Random.Range(-24f, 24f), this.position.y + UnityEngine.Random.Range(-24f, 24f));
		}
	}
}
