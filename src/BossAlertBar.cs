/*
 * Runs a stage object that does nothing until Go starts its animation. After that it counts frame
 * time, drifts right late in its life and then removes itself. Start caches the Animator and
 * SpriteRenderer and registers the type with the stage, and ObjectCreated resets the timer and
 * both flags. Either a timeout or RequestDestroy ends the object, and BossAlertBarExpired is
 * raised just before FPStage.DestroyStageObject.
 */
using System;
using UnityEngine;

public class BossAlertBar : FPBaseObject
{
	private void Start()
	{
		this.animator = base.GetComponent<Animator>();
		this.spriteRenderer = base.GetComponent<SpriteRenderer>();
		this.genericTimer = 0f;
		this.BossAlertBarExpired += this.OnBossAlertBarExpired_Self;
		base.Start();
		// The registered ID goes into the static classID, which all instances share, and is copied
		// to objectID.
		BossAlertBar.classID = FPStage.RegisterObjectType(this, base.GetType(), 1);
		this.objectID = BossAlertBar.classID;
	}

	public override void ResetStaticVars()
	{
		base.ResetStaticVars();
		BossAlertBar.classID = -1;
	}

	public override void ObjectCreated()
	{
		this.genericTimer = 0f;
		this.activationMode = FPActivationMode.ALWAYS_ACTIVE;
		this.scale = new Vector3(1f, 1f, 1f);
		base.transform.localScale = new Vector3(1f, 1f, 1f);
		this.UpdateTransform();
		this.activated = false;
		this.destroy = false;
	}

	private void Update()
	{
		// The timer does not run before Go, so a dormant bar can only end through RequestDestroy.
		if (!this.activated)
		{
			if (this.destroy)
			{
				if (this.BossAlertBarExpired != null)
				{
					this.BossAlertBarExpired(this);
				}
				FPStage.DestroyStageObject(this);
			}
			return;
		}
		this.genericTimer += FPStage.deltaTime;
		if (this.destroy || this.genericTimer > 113f)
		{
			if (this.BossAlertBarExpired != null)
			{
				this.BossAlertBarExpired(this);
			}
			FPStage.DestroyStageObject(this);
			return;
		}
		// Example: the timer runs from 100 to 113, which is about 13 units, and at 50 per unit
		// that adds roughly 650 to position.x before removal.
		if (this.genericTimer > 100f)
		{
			this.position.x = this.position.x + 50f * FPStage.deltaTime;
		}
	}

	public void Go()
	{
		if (this.activated)
		{
			return;
		}
		this.activated = true;
		if (this.animator == null)
		{
			this.animator = base.GetComponent<Animator>();
		}
		if (this.animator != null)
		{
			this.animator.Play("BossAlertBar", -1, 0f);
		}
	}

	public void RequestDestroy()
	{
		this.destroy = true;
	}

	private void OnEnable()
	{
		if (this.spriteRenderer != null)
		{
			this.spriteRenderer.enabled = true;
		}
	}

	private void OnDisable()
	{
		if (this.spriteRenderer != null)
		{
			this.spriteRenderer.enabled = false;
		}
	}

	private void OnBossAlertBarExpired_Self(BossAlertBar bossAlertBar)
	{
	}

	[field: HideInInspector]
	public event Action<BossAlertBar> BossAlertBarExpired;

	public static int classID = -1;

	[HideInInspector]
	private float genericTimer;

	private bool activated;

	private bool destroy;

	private Animator animator;

	private SpriteRenderer spriteRenderer;
}
