/*
 * Runs a tutorial barrier that stays put until its numbered flag on the tutorial manager turns
 * true. It then plays a one-time break effect and shrinks horizontally until it removes itself.
 * Start builds a solid hitbox from the collider, registers the class with the stage and
 * deactivates the object. Update keys both the burst and the shrinking off that flag. When a
 * damage check reports a block, the block sound plays.
 */
using System;
using UnityEngine;

public class TutorialBarrier : FPBaseEnemy
{
	[Header("Barrier Settings")]
	public TutorialManager tutMan;

	public int barrierFlag;

	public Material flashMat;

	[Header("Sfx Settings")]
	public AudioClip sfxBlock;

	public AudioClip sfxDestroy;

	public static int classID = -1;

	private BoxCollider2D collider;

	private SpriteRenderer spriteRenderer;

	private float animTimer;

	private int currentFrame;

	private FPHitBox hbSolid;

	private bool soundState = false;

	private void Start()
	{
		spriteRenderer = GetComponent<SpriteRenderer>();
		collider = GetComponent<BoxCollider2D>();
		if (collider != null)
		{
			// Pads the collider box by 4 on each side. For example, size 32 wide with offset 0
			// gives left -20 and right 20.
			hbSolid.left = collider.size.x * -0.5f - 4f + collider.offset.x;
			hbSolid.top = collider.size.y * 0.5f + 4f + collider.offset.y;
			hbSolid.right = collider.size.x * 0.5f + 4f + collider.offset.x;
			hbSolid.bottom = collider.size.y * -0.5f - 4f + collider.offset.y;
		}
		else
		{
			// With no collider, a fixed 48 by 48 box centred on the object is used.
			hbSolid.left = -24f;
			hbSolid.top = 24f;
			hbSolid.right = 24f;
			hbSolid.bottom = -24f;
		}
		hbSolid.enabled = true;
		base.Start();
		classID = FPStage.RegisterObjectType(this, GetType());
		objectID = classID;
		base.gameObject.SetActive(value: false);
	}

	public override void ResetStaticVars()
	{
		base.ResetStaticVars();
		classID = -1;
	}

	private void InteractWithObjects()
	{
		switch (DamageCheck())
		{
		case DAMAGED:
			break;
		case KILLED:
			break;
		case BLOCKED:
			FPAudio.PlaySfx(sfxBlock);
			break;
		case FROZEN:
			break;
		}
	}

	private void Update()
	{
		// A barrierFlag of -1 or below keeps the barrier permanent. Otherwise it indexes
		// tutMan.barrierFlags.
		if (barrierFlag > -1 && tutMan.barrierFlags[barrierFlag])
		{
			// collider.enabled (or, with no collider, !soundState) is true only on the first frame
			// of the burst, so the effects fire once.
			if (collider != null ? collider.enabled : !soundState)
			{
				for (int i = 0; i < 5; i++)
				{
					float offsetX = UnityEngine.Random.Range(-16f, 16f);
					float offsetY = UnityEngine.Random.Range(-16f, 16f);
					Sparkle sparkle = (Sparkle)FPStage.CreateStageObject(Sparkle.classID, position.x + offsetX, position.y + offsetY);
					sparkle.xOffset = offsetX;
					sparkle.yOffset = offsetY;
					sparkle.velocity.x = UnityEngine.Random.Range(-6f, 6f);
					sparkle.decel = 0.1f;
				}
				FPStage.CreateStageObject(ItemCrystal.classID, position.x, position.y);
				FPAudio.PlayStaticSfx(sfxDestroy);
				soundState = true;
			}
			if (collider != null)
			{
				// Disabling the collider is what stops the burst from repeating on later frames.
				collider.enabled = false;
			}
			spriteRenderer.material = flashMat;
			// Scale x falls by 0.1 per deltaTime unit, so from scale 1 the barrier is destroyed
			// after 10 units of deltaTime.
			base.transform.localScale = new Vector3(base.transform.localScale.x - 0.1f * FPStage.deltaTime, base.transform.localScale.y, base.transform.localScale.z);
			if (base.transform.localScale.x <= 0f)
			{
				FPStage.DestroyStageObject(this);
			}
		}
	}
}
