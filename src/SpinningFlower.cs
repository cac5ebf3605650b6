/*
 * A flower spins at a rate that eases toward a randomly chosen resting speed, rerolled over time,
 * and is kicked faster when a player touching it moves quicker than it spins, up to 15.
 */
using UnityEngine;

public class SpinningFlower : FPBaseObject {
	public static int classID = -1;

	public FPHitBox hbTouch;

	private float spinSpeed;
	private float minSpeed;

	private float speedChangeTimer;

	void Start () {
		minSpeed = Random.Range (1.0f, 3.0f);
		speedChangeTimer = Random.Range (0.0f, 30.0f);

		base.Start ();

		classID = FPStage.RegisterObjectType (this, GetType ());
		objectID = classID;
	}

	public override void ResetStaticVars () {
		base.ResetStaticVars ();
		
		classID = -1;
	}
	
	void Update () {
		speedChangeTimer += FPStage.deltaTime;

		// Rerolling restarts the timer at 0–30, so flowers change speed at staggered times.
		if (speedChangeTimer > 90.0f) {
			speedChangeTimer = Random.Range (0.0f, 30.0f);
			minSpeed = Random.Range (1.0f, 3.0f);
		}

		if (spinSpeed > minSpeed) {
			// Eases by 0.05 per deltaTime and clamps at minSpeed so it never overshoots.
			spinSpeed = Mathf.Max (spinSpeed - 0.05f * FPStage.deltaTime, minSpeed);
		}  else if (spinSpeed < minSpeed) {
			spinSpeed = Mathf.Min (spinSpeed + 0.05f * FPStage.deltaTime, minSpeed);
		}

		angle += spinSpeed * FPStage.deltaTime;

		FPBaseObject obj = null;
		while (FPStage.ForEach (FPPlayer.classID, ref obj)) {
			FPPlayer player = (FPPlayer)obj;
			
			if (FPCollision.CheckOOBB (this, hbTouch, obj, player.hbTouch, false, false, false)) {
				if (spinSpeed < Mathf.Abs (player.velocity.x) + Mathf.Abs (player.velocity.y)) {
					// Example: spin 2 and player velocity (6, 0) gives min(2 + 1 + 3, 15) = 6.
					spinSpeed = Mathf.Min (spinSpeed + 1.0f + ((Mathf.Abs (player.velocity.x) + Mathf.Abs (player.velocity.y)) * 0.5f), 15.0f);
				}
			}
		}
		if (useRotation) {
			transform.rotation = Quaternion.Euler (0, 0, angle);
		}
	}
}
