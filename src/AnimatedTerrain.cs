/*
 * Animates a set of sprites in lockstep. Update advances one shared frame index on a timer that
 * stops while the stage is paused, then hands that frame to each renderer near the camera. Start
 * picks the renderers: this object's own, or all of its children's.
 */
using UnityEngine;

public class AnimatedTerrain : MonoBehaviour 
{
	public Sprite[] frames;
	public Vector2 activationRange = new Vector2(320f, 320f);
	public float speed;
	private SpriteRenderer[] activationQueue;
	private float timer;
	public bool thisObjectOnly;
	[HideInInspector]
	public int currentFrame;
	
	void Start() 
	{
		if (thisObjectOnly)
		{
			activationQueue = new SpriteRenderer[1];
			activationQueue[0] = GetComponent<SpriteRenderer>();
		}
		else activationQueue = GetComponentsInChildren<SpriteRenderer>();
	}
	
	void Update () 
	{
		if (FPStage.state != FPStageState.STATE_PAUSED)
		{
			timer += FPStage.deltaTime;
			
			if (timer >= speed)
			{
				// Drains any extra whole periods so a long frame still advances only one frame;
				// with speed 2 and timer 5.5 the timer ends at 1.5 and currentFrame moves by one.
				timer -= speed;
			
				while (timer >= speed)
				{
					timer -= speed;
				}
				
				currentFrame++;
				if (currentFrame >= frames.Length)
					currentFrame = 0;
			}
			
			for (int i = 0; i < activationQueue.Length; i++)
			{
				GameObject terrain = activationQueue[i].gameObject;
				
				bool active = false;
				
				float camLeft = FPCamera.stageCamera.left;
				float camRight = FPCamera.stageCamera.right;
				float camTop = FPCamera.stageCamera.top;
				float camBottom = FPCamera.stageCamera.bottom;
					
				if (terrain.transform.position.x > camLeft - activationRange.x)
					if (terrain.transform.position.x < camRight + activationRange.x)
						if (terrain.transform.position.y < camTop + activationRange.y)
							if (terrain.transform.position.y > camBottom - activationRange.y)
								active = true;
				
				// Renderers outside the widened camera bounds keep their last sprite.
				if (active)
				{
					activationQueue[i].sprite = frames[currentFrame];
				}
			}
		}
	}
}
