/*
 * A particle that circles its spawn point at radius 12, starting at a random angle and moving 4
 * degrees per time unit. Its scale stays 1 until the timer reaches 30, then shrinks by 0.02 per
 * unit, reaching 0.4 at 60, when it is destroyed.
 */
using UnityEngine;

public class ShadeTrail : FPBaseObject
{
	public static int classID = -1;

	Vector2 start;
	float genericTimer;
	float angleOffset;
	
	Animator animator;

	void Start()
	{

		start.x = this.transform.position.x;
		start.y = this.transform.position.y;
		angleOffset = Random.Range(0f, 360f);

		base.Start();

		classID = FPStage.RegisterObjectType(this, this.GetType(), 128);
		this.objectID = classID;
	}

	public override void ResetStaticVars()
   {
      base.ResetStaticVars();

      classID = -1;
   }

	public override void ObjectCreated()
	{

		// The centre of the circle is the position at creation, recorded again here as well as in
		// Start.
		start.x = this.transform.position.x;
		start.y = this.transform.position.y;
		angleOffset = Random.Range(0f, 360f);
		genericTimer = 0;
		scale = new Vector3(1, 1, 1);

		activationMode = FPActivationMode.ALWAYS_ACTIVE;
	}

	void Update()
	{
		genericTimer += FPStage.deltaTime;
		// Example: at timer 45, -0.6 + 0.9 = 0.3, so the scale is 0.7.
		float tempScale = 1 - Mathf.Max(0, -0.6f + genericTimer * 0.02f);
		scale = new Vector3(tempScale, tempScale, 1);
		float tempAngle = (genericTimer * 4) + angleOffset;
		position = new Vector2(start.x + (Mathf.Cos(Mathf.Deg2Rad * tempAngle) * 12), start.y + (Mathf.Sin(Mathf.Deg2Rad * tempAngle) * 12));

		if (genericTimer > 60)
		{
			FPStage.DestroyStageObject(this);
		}
	}
}
