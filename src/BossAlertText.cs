using System;
using UnityEngine;

// Token: 0x020002BC RID: 700
public class BossAlertText : FPBaseObject
{
	// Token: 0x060016DB RID: 5851 RVA: 0x000810FC File Offset: 0x0007F2FC
	private void Start()
	{
		// Components are cached before base.Start; Go re-fetches the animator if it is called
		// before Start.
		this.animator = base.GetComponent<Animator>();
		this.spriteRenderer = base.GetComponent<SpriteRenderer>();
		this.genericTimer = 0f;
		// The built-in empty handler keeps the event non-null, so the expiry event is always
		// raised before destruction.
		this.BossAlertTextExpired += this.OnBossAlertTextExpired_Self;
		base.Start();
		BossAlertText.classID = FPStage.RegisterObjectType(this, base.GetType(), 1);
		this.objectID = BossAlertText.classID;
	}

	// Token: 0x060016DC RID: 5852 RVA: 0x00081160 File Offset: 0x0007F360
	public override void ResetStaticVars()
	{
		base.ResetStaticVars();
		BossAlertText.classID = -1;
	}

	// Token: 0x060016DD RID: 5853 RVA: 0x00081170 File Offset: 0x0007F370
	public override void ObjectCreated()
	{
		this.genericTimer = 0f;
		this.activationMode = FPActivationMode.ALWAYS_ACTIVE;
		this.activated = false;
		this.destroy = false;
	}

	// Token: 0x060016DE RID: 5854 RVA: 0x00081194 File Offset: 0x0007F394
	private void Update()
	{
		// A text that was never activated only leaves through RequestDestroy, and it still reports
		// expiry on the way out.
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
		// The text expires earlier than the bar: it slides from 85 to 100, that is 15 units at 50
		// per unit, about 750 units of travel.
		if (this.destroy || this.genericTimer > 100f)
		{
			if (this.BossAlertTextExpired != null)
			{
				this.BossAlertTextExpired(this);
			}
			FPStage.DestroyStageObject(this);
			return;
		}
		if (this.genericTimer > 85f)
		{
			this.position.x = this.position.x + 50f * FPStage.deltaTime;
		}
	}

	// Token: 0x060016DF RID: 5855 RVA: 0x00081250 File Offset: 0x0007F450
	public void Go()
	{
		// A repeated Go is ignored so the animation is not restarted.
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
			this.animator.Play("BossAlertText", -1, 0f);
		}
	}

	// Token: 0x060016E0 RID: 5856 RVA: 0x000812AC File Offset: 0x0007F4AC
	public void RequestDestroy()
	{
		this.destroy = true;
	}

	// Token: 0x060016E1 RID: 5857 RVA: 0x000812B8 File Offset: 0x0007F4B8
	private void OnEnable()
	{
		if (this.spriteRenderer != null)
		{
			this.spriteRenderer.enabled = true;
		}
	}

	// Token: 0x060016E2 RID: 5858 RVA: 0x000812D8 File Offset: 0x0007F4D8
	private void OnDisable()
	{
		if (this.spriteRenderer != null)
		{
			this.spriteRenderer.enabled = false;
		}
	}

	// Token: 0x060016E3 RID: 5859 RVA: 0x000812F8 File Offset: 0x0007F4F8
	private void OnBossAlertTextExpired_Self(BossAlertText bossAlertText)
	{
	}

	// Token: 0x14000058 RID: 88
	// (add) Token: 0x060016E4 RID: 5860 RVA: 0x000812FC File Offset: 0x0007F4FC
	// (remove) Token: 0x060016E5 RID: 5861 RVA: 0x00081334 File Offset: 0x0007F534
	[field: HideInInspector]
	public event Action<BossAlertText> BossAlertTextExpired;

	// Token: 0x04000CDD RID: 3293
	public static int classID = -1;

	// Token: 0x04000CDE RID: 3294
	[HideInInspector]
	private float genericTimer;

	// Token: 0x04000CDF RID: 3295
	private bool activated;

	// Token: 0x04000CE0 RID: 3296
	private bool destroy;

	// Token: 0x04000CE1 RID: 3297
	private Animator animator;

	// Token: 0x04000CE2 RID: 3298
	private SpriteRenderer spriteRenderer;
}
