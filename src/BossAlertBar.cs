using System;
using UnityEngine;

// Token: 0x020002BB RID: 699
public class BossAlertBar : FPBaseObject
{
	// Token: 0x060016CE RID: 5838 RVA: 0x00080E58 File Offset: 0x0007F058
	private void Start()
	{
		// Start caches components before base.Start so Go can play the animation; Go re-fetches
		// the animator anyway in case it is called before Start has run.
		this.animator = base.GetComponent<Animator>();
		this.spriteRenderer = base.GetComponent<SpriteRenderer>();
		this.genericTimer = 0f;
		// The expiry event always has this empty handler subscribed, so the null check before
		// raising it never skips the call.
		this.BossAlertBarExpired += this.OnBossAlertBarExpired_Self;
		base.Start();
		// The class ID is shared by every bar; ResetStaticVars puts it back to -1 so the next
		// stage registers the type afresh.
		BossAlertBar.classID = FPStage.RegisterObjectType(this, base.GetType(), 1);
		this.objectID = BossAlertBar.classID;
	}

	// Token: 0x060016CF RID: 5839 RVA: 0x00080EBC File Offset: 0x0007F0BC
	public override void ResetStaticVars()
	{
		base.ResetStaticVars();
		BossAlertBar.classID = -1;
	}

	// Token: 0x060016D0 RID: 5840 RVA: 0x00080ECC File Offset: 0x0007F0CC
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

	// Token: 0x060016D1 RID: 5841 RVA: 0x00080F44 File Offset: 0x0007F144
	private void Update()
	{
		// Until Go is called the timer does not run, so an inactive bar can only leave through
		// RequestDestroy, which still raises the expiry event first.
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
		// The timer counts in FPStage.deltaTime units: the bar slides right after 100 and is
		// destroyed after 113, giving 13 units of slide at 50 per unit, about 650 units of travel.
		if (this.destroy || this.genericTimer > 113f)
		{
			if (this.BossAlertBarExpired != null)
			{
				this.BossAlertBarExpired(this);
			}
			FPStage.DestroyStageObject(this);
			return;
		}
		if (this.genericTimer > 100f)
		{
			this.position.x = this.position.x + 50f * FPStage.deltaTime;
		}
	}

	// Token: 0x060016D2 RID: 5842 RVA: 0x00080FF8 File Offset: 0x0007F1F8
	public void Go()
	{
		if (this.activated)
		{
			// Go is idempotent, so a repeated call does not restart the animation from frame zero.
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

	// Token: 0x060016D3 RID: 5843 RVA: 0x00081054 File Offset: 0x0007F254
	public void RequestDestroy()
	{
		this.destroy = true;
	}

	// Token: 0x060016D4 RID: 5844 RVA: 0x00081060 File Offset: 0x0007F260
	private void OnEnable()
	{
		if (this.spriteRenderer != null)
		{
			this.spriteRenderer.enabled = true;
		}
	}

	// Token: 0x060016D5 RID: 5845 RVA: 0x00081080 File Offset: 0x0007F280
	private void OnDisable()
	{
		if (this.spriteRenderer != null)
		{
			this.spriteRenderer.enabled = false;
		}
	}

	// Token: 0x060016D6 RID: 5846 RVA: 0x000810A0 File Offset: 0x0007F2A0
	private void OnBossAlertBarExpired_Self(BossAlertBar bossAlertBar)
	{
	}

	// Token: 0x14000057 RID: 87
	// (add) Token: 0x060016D7 RID: 5847 RVA: 0x000810A4 File Offset: 0x0007F2A4
	// (remove) Token: 0x060016D8 RID: 5848 RVA: 0x000810DC File Offset: 0x0007F2DC
	[field: HideInInspector]
	public event Action<BossAlertBar> BossAlertBarExpired;

	// Token: 0x04000CD7 RID: 3287
	public static int classID = -1;

	// Token: 0x04000CD8 RID: 3288
	[HideInInspector]
	private float genericTimer;

	// Token: 0x04000CD9 RID: 3289
	private bool activated;

	// Token: 0x04000CDA RID: 3290
	private bool destroy;

	// Token: 0x04000CDB RID: 3291
	private Animator animator;

	// Token: 0x04000CDC RID: 3292
	private SpriteRenderer spriteRenderer;
}
