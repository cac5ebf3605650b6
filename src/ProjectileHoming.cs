/*
 * Runs a hazard that hovers at start + offset while in State_Default, which snaps it there every
 * frame. Once State_Fall is assigned from outside, it moves from the hover point back toward its
 * start at a steady moveSpeed. It explodes when it arrives or when it touches a player who is not
 * invincible, then returns to hovering. Update also works out whether it is close enough to the
 * camera to play sound, resets it when it drops too far below the camera, and, when not falling,
 * moves offset.y to follow the player's height.
 */
using UnityEngine;

public class ProjectileHoming : FPBaseObject
{	
	public FPObjectState state;

	[Header("Projectile Settings")]
	public string faction;
	public FPHitBox hbTouch;
	public Vector2 offset;
	public float despawnBelow;
	public float trackOffsetY;
	public Vector2 offsetMax;
	public float moveSpeed = 4;

	public static int classID = -1;

	[Header("Sfx Settings")]
	public float soundRange;
	private bool playSounds;

	public AudioClip sfxExplode;

	private float movementTimer;

	[HideInInspector]public Vector2 start;

	private void OnDrawGizmos()
	{
		Gizmos.DrawWireSphere(new Vector3(transform.position.x + offset.x, transform.position.y + offset.y, transform.position.z), 16);
	}

	private void Start()
	{
		// All movement is measured from this spawn point, which is captured once.
		start.x = transform.position.x;
		start.y = transform.position.y;

		state = State_Default;
		base.Start();

		classID = FPStage.RegisterObjectType(this, GetType(), 32);
		objectID = classID;
	}

	public override void ResetStaticVars()
	{
		base.ResetStaticVars();
		classID = -1;
	}

	private void Update()
	{
		if (state != null) state();
		// Sounds count as audible only inside the camera rectangle widened by soundRange on every
		// side.
		if (position.x >= FPCamera.stageCamera.left - soundRange && position.x <= FPCamera.stageCamera.right + soundRange && position.y <= FPCamera.stageCamera.top + soundRange && position.y >= FPCamera.stageCamera.bottom - soundRange) playSounds = true;
		else playSounds = false;

		// A despawnBelow of zero or less turns this check off. Past the limit, the object returns
		// to its hover state instead of being removed.
		if (despawnBelow > 0)
		{
			float bottom = FPCamera.stageCamera.bottom;
			if (position.y < bottom - despawnBelow)
			{
				state = State_Default;
			}
		}

		if (state != State_Fall)
		{
			if (trackOffsetY != 0)
			{
				FPBaseObject iObj = null;
				while (FPStage.ForEach(FPPlayer.classID, ref iObj))
				{
					FPPlayer player = (FPPlayer) iObj;
					// Keeps the hover trackOffsetY above the player, but never more than
					// offsetMax.y above start. Example: start.y 100, player y 60 and trackOffsetY
					// 40 give offset.y 0. With several players, the last one iterated wins.
					offset.y = Mathf.Min(player.position.y - start.y + trackOffsetY, offsetMax.y);
				}
			}
		}
	}

	private void State_Default()
	{
		position = start + offset;
		movementTimer = 0;
	}

	public void State_Fall()
	{
		Vector2 hoverPoint = start + offset;
		Vector2 origin = start;
		
		float distance = Vector2.Distance(hoverPoint, origin);
		// Dividing by the distance turns moveSpeed into a fraction of the path per unit time, so
		// the speed stays constant. Example: distance 80 and moveSpeed 4 give 0.05 per deltaTime,
		// which is 20 units of time for the whole trip. With zero distance and a positive
		// moveSpeed, the rate is infinite, so the clamp reaches 1 on the first frame with a
		// positive deltaTime.
		float interpolation = moveSpeed / distance;
		movementTimer = Mathf.Min(Mathf.Max(movementTimer + interpolation * FPStage.deltaTime, 0f), 1f);
		Vector2 oldPos = position;
		// Linear blend where 0 means at the hover point and 1 means back at start.
		position.x = hoverPoint.x * (1 - movementTimer) + origin.x * movementTimer;
		position.y = hoverPoint.y * (1 - movementTimer) + origin.y * movementTimer;

		bool doExplosion = false;

		if (movementTimer >= 1) doExplosion = true;
		else
		{
			FPBaseObject iObj = null;
			while (FPStage.ForEach(FPPlayer.classID, ref iObj))
			{
				FPPlayer player = (FPPlayer) iObj;
				// Invincible players pass through without setting off the explosion.
				if (FPCollision.CheckOOBB(this, hbTouch, player, player.hbTouch) == true && player.invincibilityTime <= 0)
				{
					doExplosion = true;
				}
			}
		}

		if (doExplosion == true)
		{
			FPStage.CreateStageObject(BigExplosion.classID, position.x, position.y);
			// Sound and screen shake happen only when the camera check in Update marked the object
			// as audible. The explosion itself always spawns.
			if (playSounds == true)
			{
				FPAudio.PlaySfx(sfxExplode);
				FPCamera.stageCamera.screenShake = Mathf.Max(FPCamera.stageCamera.screenShake, 8f);
			}
			state = State_Default;
			// Resets progress so the next State_Fall starts again from the hover point.
			movementTimer = 0f;
			activationMode = FPActivationMode.XY_RANGE;
		}
	}
}
