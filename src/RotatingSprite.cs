/*
 * Spins or rocks an object about one axis (x if xAxis, else y if yAxis, else z) by advancing an
 * angle at rotationSpeed each unpaused frame. Plain spinning sets the world rotation to the angle
 * itself; sine mode swings the local rotation around the starting angle by amplitude.
 */
using UnityEngine;

public class RotatingSprite : MonoBehaviour 
{
	[Header ("Rotation Settings")]
	
	public float rotationSpeed;
	public float angleOffset;
	public bool disableChildRotation;
	public bool xAxis;
	public bool yAxis;
	
	[Header ("Sine Settings")]
	
	public bool sineMovement;
	public float amplitude;
	
	private float startAngle;
	private float angle;
	private Transform child;
	
	void OnDrawGizmos ()
	{
		
	}
	
	void Start () 
	{
		// The local Euler angle of the chosen axis is read here.
		startAngle = xAxis ? transform.localEulerAngles.x : (yAxis ? transform.localEulerAngles.y : transform.localEulerAngles.z);
		// angleOffset sets the starting phase of the spin or swing.
		angle = angleOffset;
		
		if (transform.childCount > 0)
			child = transform.GetChild(0);
	}
	
	void Update () 
	{
		if (FPStage.state == FPStageState.STATE_PAUSED)
			return;
		
		Rotate();
	}
	
	private void Rotate ()
	{
		angle += rotationSpeed * FPStage.deltaTime;
		
		// A single wrap keeps angle in 0..360 as long as one frame's step stays under 360 degrees.
		if (angle >= 360.0f)
			angle -= 360.0f;
		else if (angle < 0.0f)
			angle += 360.0f;
		
		// Sine example: startAngle 10, amplitude 15 and angle 90 give 25 degrees.
		if (xAxis)
		{
			if (sineMovement)
				transform.localRotation = Quaternion.Euler(startAngle + Mathf.Sin(Mathf.Deg2Rad * angle) * amplitude, 0.0f, 0.0f);
			else
				transform.rotation = Quaternion.Euler(angle, 0.0f, 0.0f);
			
			// The first child gets -angle locally, which in plain spinning cancels the parent's
			// turn.
			if (disableChildRotation && child != null)
				child.localRotation = Quaternion.Euler(-angle, 0.0f, 0.0f);
		}
		else if (yAxis)
		{
			if (sineMovement)
				transform.localRotation = Quaternion.Euler(0.0f, startAngle + Mathf.Sin(Mathf.Deg2Rad * angle) * amplitude, 0.0f);
			else
				transform.rotation = Quaternion.Euler(0.0f, angle, 0.0f);
			
			if (disableChildRotation && child != null)
				child.localRotation = Quaternion.Euler(0.0f, -angle, 0.0f);
		}
		else
		{
			if (sineMovement)
				transform.localRotation = Quaternion.Euler(0.0f, 0.0f, startAngle + Mathf.Sin(Mathf.Deg2Rad * angle) * amplitude);
			else
				transform.rotation = Quaternion.Euler(0.0f, 0.0f, angle);
			
			if (disableChildRotation && child != null)
				child.localRotation = Quaternion.Euler(0.0f, 0.0f, -angle);
		}
	}
}
