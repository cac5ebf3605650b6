/*
 * A rising bubble that sways sideways on a sine wave around its spawn x. It is removed when it
 * reaches waterSurfaceY or after duration.
 */
using UnityEngine;


public class Bubble : FPBaseObject
{
	public static int classID = -1;

	/// <summary>
	/// Sway amplitude: x moves up to this far to either side of initialX.
	/// </summary>
	public float width = 10f;

	public float xSpeed = 2f;

	public float ySpeed = 4f;

	public float duration = 200f;

	[HideInInspector]
	private float initialX;

	[HideInInspector]
	public float offset;

	public float waterSurfaceY;

	public bool splashBubble;

	public Sprite sprite;

	private float timer;

	private SpriteRenderer spriteRenderer;

	private void Start()
	{
		this.spriteRenderer = base.GetComponent<SpriteRenderer>();
		base.Start();
		classID = FPStage.RegisterObjectType(this, base.GetType(), 128);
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
		this.splashBubble = false;
		this.offset = 0f;
		this.activationMode = FPActivationMode.ALWAYS_ACTIVE;
		// The sway centre is the position at the moment ObjectCreated runs.
		this.initialX = this.position.x;
		this.duration = 200f;
		this.timer = 0f;
		this.SetSprite(this.sprite);
	}

	private void Update()
	{
		// offset is a phase in degrees, wrapped to stay within 0 to 360, and xSpeed is its rate.
		this.offset += this.xSpeed * FPStage.deltaTime;
		if (this.offset >= 360f)
		{
			this.offset -= 360f;
		}
		// Splash bubbles speed up their rise by 0.2 per time unit until ySpeed reaches 4.
		if (this.splashBubble && this.ySpeed < 4f)
		{
			this.ySpeed += 0.2f * FPStage.deltaTime;
		}
		this.position.y = this.position.y + this.ySpeed * FPStage.deltaTime;
		this.position.x = this.initialX + Mathf.Sin(Mathf.Deg2Rad * this.offset) * this.width;
		if (this.position.y >= this.waterSurfaceY)
		{
			FPStage.DestroyStageObject(this);
		}
		this.timer += FPStage.deltaTime;
		if (this.timer >= this.duration)
		{
			FPStage.DestroyStageObject(this);
		}
	}

	public void SetSprite(Sprite s)
	{
		// A null sprite leaves the current sprite in place.
		if (s == null)
		{
			return;
		}
		this.spriteRenderer.sprite = s;
	}
}
