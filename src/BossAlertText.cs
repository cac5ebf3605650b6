/*
 * Follows the same cycle as the bar variant, with shorter limits: dormant, then animating after
 * Go, drifting right once the timer passes 85 and destroyed once it passes 100. Start caches
 * components and stores the type ID the stage registered. ObjectCreated clears the timer and both
 * flags, so the object waits for Go again. RequestDestroy only sets a flag, and Update acts on it
 * at its next call, raising BossAlertTextExpired before destruction.
 */
using System;
using UnityEngine;

public class BossAlertText : FPBaseObject
{
	private void Start()
	{
		this.animator = base.GetComponent<Animator>();
		this.spriteRenderer = base.GetComponent<SpriteRenderer>();
		this.genericTimer = 0f;
		this.BossAlertTextExpired += this.OnBossAlertTextExpired_Self;
		base.Start();
		BossAlertText.classID = FPStage.RegisterObjectType(this, base.GetType(), 1);
		this.objectID = BossAlertText.classID;
	}

	public override void ResetStaticVars()
	{
		base.ResetStaticVars();
		BossAlertText.classID = -1;
	}

	public override void ObjectCreated()
	{
		this.genericTimer = 0f;
		this.activationMode = FPActivationMode.ALWAYS_ACTIVE;
		this.activated = false;
		this.destroy = false;
	}

	private void Update()
	{
		if (!this.activated)
		{
			if (this.destroy)
			{
				if (this.BossAlertTextExpired != null)
				{
					this.BossAlertTextExpired(this);
				}
				FPStage.DestroyStageObject(this);
			}
			return;
		}
		this.genericTimer += FPStage.deltaTime;
		if (this.destroy || this.genericTimer > 100f)
		{
			if (this.BossAlertTextExpired != null)
			{
				this.BossAlertTextExpired(this);
			}
			FPStage.DestroyStageObject(this);
			return;
		}
		// Example: between timer 85 and 100 about 15 × 50 = 750 is added to position.x.
		if (this.genericTimer > 85f)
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
		// The Animator is looked up again here because Go can be called before Start has cached
		// it.
		if (this.animator == null)
		{
			this.animator = base.GetComponent<Animator>();
		}
		if (this.animator != null)
		{
			this.animator.Play("BossAlertText", -1, 0f);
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

	private void OnBossAlertTextExpired_Self(BossAlertText bossAlertText)
	{
	}

	[field: HideInInspector]
	public event Action<BossAlertText> BossAlertTextExpired;

	public static int classID = -1;

	[HideInInspector]
	private float genericTimer;

	private bool activated;

	private bool destroy;

	private Animator animator;

	private SpriteRenderer spriteRenderer;
}
