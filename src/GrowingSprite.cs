/*
 * Eases x and y scale from startScale toward endScale at a per-axis rate; with a positive
 * duration, the ends swap once the timer passes it, sending the sprite back toward its start.
 */
using UnityEngine;

public class GrowingSprite : MonoBehaviour 
{
	[Header ("Growth Settings")]
	
	public Vector2 startScale;
	public Vector2 endScale;
	public Vector2 speed;
	public float duration;
	private float timer;
	
	void Start ()
	{
		transform.localScale = new Vector3(startScale.x, startScale.y, transform.localScale.z);
	}
	
	void Update () 
	{
		if (!FPStage.objectsRegistered)
			return;
		
		if (FPStage.state != FPStageState.STATE_PAUSED)
		{
			float x = 0.0f, y = 0.0f, z = 1.0f;
				
			// speed is a magnitude: start 1, end 2 and speed 0.1 reach 2 after 10 units of
			// deltaTime and then stay clamped there.
			if (endScale.x > startScale.x)
				x = Mathf.Min(transform.localScale.x + speed.x * FPStage.deltaTime, endScale.x);
			else
				x = Mathf.Max(transform.localScale.x - speed.x * FPStage.deltaTime, endScale.x);
				
			if (endScale.y > startScale.y)
				y = Mathf.Min(transform.localScale.y + speed.y * FPStage.deltaTime, endScale.y);
			else
				y = Mathf.Max(transform.localScale.y - speed.y * FPStage.deltaTime, endScale.y);
			
			transform.localScale = new Vector3(x, y, z);
			
			// The swap happens once, since the timer then stays at or above duration.
			if (duration > 0.0f && timer < duration)
			{
				timer += FPStage.deltaTime;
				
				if (timer >= duration)
				{
					Vector2 swap = startScale;
					startScale = endScale;
					endScale = swap;
				}
			}
		}
	}
}
