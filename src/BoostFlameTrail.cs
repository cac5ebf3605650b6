/*
 * Leaves a drifting flame sprite that moves by its velocity, fades out over the last 20 time units
 * of duration and then removes itself. Movement pauses while a linked player is in hit stun.
 */
using UnityEngine;
using System;


public class BoostFlameTrail : FPBaseObject
{
	public static int classID = -1;

	public float duration;

	[Header("Sprites")]
	public Sprite[] sprites;

	[HideInInspector]
	public FPPlayer parentObject;

	[HideInInspector]
	public FPPlayer parentBoss;

	private float fadeTimer;

	[HideInInspector]
	public SpriteRenderer spriteRenderer;

	private void Start()
	{
		this.fadeTimer = 0f;
		this.spriteRenderer = base.GetComponent<SpriteRenderer>();
		base.Start();
		classID = FPStage.RegisterObjectType(this, base.GetType(), 16);
		base.objectID = classID;
	}

	public override void ResetStaticVars()
	{
		base.ResetStaticVars();
		classID = -1;
	}

	public override void ObjectCreated()
	{
		// A pooled copy may have been left faded, so ObjectCreated restores full opacity and picks
		// a random sprite from sprites.
		this.fadeTimer = 0f;
		this.activationMode = FPActivationMode.ALWAYS_ACTIVE;
		this.spriteRenderer.color = new Color(1f, 1f, 1f, 1f);
		this.spriteRenderer.sprite = this.sprites[UnityEngine.Random.Range(0, this.sprites.Length)];
		this.parentObject = null;
		this.parentBoss = null;
	}

	private void Update()
	{
		// With a linked player, drifting halts during hitStun; with no link it always drifts.
		if (this.parentObject != null && this.parentObject.hitStun <= 0f)
		{
			this.position.x = this.position.x + this.velocity.x * FPStage.deltaTime;
			this.position.y = this.position.y + this.velocity.y * FPStage.deltaTime;
		}
		else if (this.parentObject == null)
		{
			this.position.x = this.position.x + this.velocity.x * FPStage.deltaTime;
			this.position.y = this.position.y + this.velocity.y * FPStage.deltaTime;
		}
		this.fadeTimer += FPStage.deltaTime;
		if (this.fadeTimer > this.duration - 20f)
		{
			// Alpha falls linearly from 1 at duration - 20 to 0 at duration, so it is 0.5 ten
			// units before the end.
			this.spriteRenderer.color = new Color(1f, 1f, 1f, (this.duration - this.fadeTimer) * 0.05f);
		}
		if (this.fadeTimer > this.duration)
		{
			FPStage.DestroyStageObject(this);
		}
	}
}
