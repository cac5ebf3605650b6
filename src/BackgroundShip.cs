/*
 * Sends a ship across the background once, when the player is inside a 200-unit band that starts
 * at activationX. The ship then moves right at flightSpeed and destroys itself after it passes the
 * camera's right edge.
 */
using UnityEngine;

public class BackgroundShip : FPBaseObject
{
	public FPCamera targetCamera;

	public float flightSpeed;
	public float activationX;
	public float originYPosition;
	public float scrollFactor;
    bool isFlying;

	void Start() {

		base.Start();
		classID = FPStage.RegisterObjectType(this, GetType(), 0);
		objectID = classID;
	}

	public override void ResetStaticVars()
	{
		base.ResetStaticVars();
		classID = -1;
	}

	public override void ObjectCreated(){

		activationMode = FPActivationMode.ALWAYS_ACTIVE;
	}
	
	void Update() {

		if (targetCamera != null && isFlying == false)
		{
			if (FPStage.currentStage.GetPlayerInstance() != null &&
			FPStage.currentStage.GetPlayerInstance().position.x > activationX && FPStage.currentStage.GetPlayerInstance().position.x < (activationX + 200)) {
				isFlying = true;
				// The ship starts 100 units left of the camera's left edge, and that position is
				// scaled by scrollFactor.
				position.x = (targetCamera.left - 100) * scrollFactor;
				position.y = originYPosition;
			}
		}
		else
		{
		    position.x += flightSpeed * FPStage.deltaTime;
		    if(position.x >  targetCamera.right) {
		        FPStage.DestroyStageObject(this);
		    }
		}
	}

	public static int classID = -1;
}
