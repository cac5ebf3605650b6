/*
 * Watches a rectangle of half-size range around its position. The first time a player or a
 * ProtoPincerBall is strictly inside it, the trigger sets active, plays sfxTrigger and shakes the
 * camera for 60 units of frame time. PlantBlock reads active to begin its fall, and nothing here
 * clears it again.
 */
using UnityEngine;
using System.Runtime.CompilerServices;
public class PlantBlockFallTrigger : FPBaseObject
{
	// Methods
	private void OnDrawGizmos()
	{
		// An editor marker: a translucent 48-unit square for the object and a green wire box
		// showing the trigger area.
		Gizmos.color = new Color(0f, 0f, 0f, 0.5f);
		Gizmos.DrawCube(base.transform.position, new Vector3(48f, 48f, 1f));
		Gizmos.color = new Color(0f, 1f, 0f, 0.5f);
		Gizmos.DrawWireCube(base.transform.position, new Vector3(this.range.x * 2f, this.range.y * 2f, 1f));
	}

	private void Start()
	{
		// The edges are fixed in Start, so moving the object afterwards does not move the trigger
		// area.
		this.edgeLeft = base.transform.position.x - this.range.x;
		this.edgeRight = base.transform.position.x + this.range.x;
		this.edgeBottom = base.transform.position.y - this.range.y;
		this.edgeTop = base.transform.position.y + this.range.y;
		base.Start();
		PlantBlockFallTrigger.classID = FPStage.RegisterObjectType(this, base.GetType(), 0);
		base.objectID = PlantBlockFallTrigger.classID;
	}

	public override void ResetStaticVars()
	{
		base.ResetStaticVars();
		PlantBlockFallTrigger.classID = -1;
	}

	private void Update()
	{
		if (!this.active)
		{
			FPBaseObject val = null;
			val = null;
			while (FPStage.ForEach(FPPlayer.classID, ref val))
			{
				FPPlayer player = (FPPlayer)val;
				// The comparisons are strict, so an object exactly on an edge does not trigger.
				if (player.position.x > this.edgeLeft && player.position.x < this.edgeRight && player.position.y > this.edgeBottom && player.position.y < this.edgeTop)
				{
					this.active = true;
					this.shakeTimer = 60f;
					FPAudio.PlaySfx(this.sfxTrigger);
				}
			}
			// Without a confirmed ProtoPincerBall class, the ball scan is skipped by returning
			// early.
			if (!FPStage.ConfirmClassWithPoolTypeID(typeof(ProtoPincerBall), ProtoPincerBall.classID))
			{
				return;
			}
			val = null;
			while (FPStage.ForEach(ProtoPincerBall.classID, ref val))
			{
				ProtoPincerBall ball = (ProtoPincerBall)val;
				if (ball.position.x > this.edgeLeft && ball.position.x < this.edgeRight && ball.position.y > this.edgeBottom && ball.position.y < this.edgeTop)
				{
					this.active = true;
					this.shakeTimer = 60f;
					FPAudio.PlaySfx(this.sfxTrigger);
				}
			}
		}
		else
		{
			if (!(this.shakeTimer > 0f))
			{
				return;
			}
			this.shakeTimer -= FPStage.deltaTime;
			// While the timer runs, each frame raises screenShake to at least 10 and keeps any
			// stronger shake that is already set.
			FPCamera.stageCamera.screenShake = Mathf.Max(FPCamera.stageCamera.screenShake, 10f);
		}
	}

	// Fields
	public static int classID = -1;
	[HeaderAttribute("Trigger Settings")]
	public Vector2 range;
	public AudioClip sfxTrigger;
	[HideInInspector]
	public bool active;

	private float shakeTimer;
	private float edgeLeft;
	private float edgeRight;
	private float edgeTop;
	private float edgeBottom;
}
