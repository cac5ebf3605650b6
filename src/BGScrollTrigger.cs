/*
 * Eases parallax layer speeds once the player passes this object. While activated, each
 * non-excluded layer from index 1 moves toward scrollSpeed times its factor; after Deactivate,
 * every such layer moves back to the speed recorded in Start. These steps run in LateUpdate each
 * frame. While active, an optional water surface and all Splash objects also follow the horizontal
 * scroll.
 */
using UnityEngine;

public class BGScrollTrigger : MonoBehaviour 
{
	[Header("Hotspot Settings")]
	public Vector2 scrollSpeed;
	/// <summary>
	/// Only a positive range caps how far right of the trigger the player may stand.
	/// </summary>
	public float range = -1f;
	public float transitionSpeed;
	public bool enterFromRight;
	public bool enterFromTop;
	public StageLayerIDs[] excludeLayers;
	public FPWaterSurface chaseWater;
	private Vector2[] startingScrollSpeed;
	private bool activated;
	private float genericTimer;
	private bool deactivated;
	private bool[] layerExclusions;
	
	void OnDrawGizmos()
	{
		Gizmos.color = new Color(0f, 0f, 0f, 0.5f);
		Gizmos.DrawCube(transform.position, new Vector3(48f, 48f, 1f));
	}
	
	void Start () 
	{
		layerExclusions = new bool[FPCamera.stageCamera.parallaxLayers.Length];
		startingScrollSpeed = new Vector2[FPCamera.stageCamera.parallaxLayers.Length];
	
		// Index 0 is skipped here and in LateUpdate, so that layer is never recorded or changed.
		for (int i = 1; i < FPCamera.stageCamera.parallaxLayers.Length; i++)
		{
			startingScrollSpeed[i].x = FPCamera.stageCamera.parallaxLayers[i].xMoveSpeed;
			startingScrollSpeed[i].y = FPCamera.stageCamera.parallaxLayers[i].yMoveSpeed;
		
			if (excludeLayers.Length > 0)
			{
				for (int j = 0; j < excludeLayers.Length; j++)
				{
					if (FPCamera.stageCamera.parallaxLayers[i].layerMask == excludeLayers[j])
						layerExclusions[i] = true;
				}
			}
		}
	}
	
	void LateUpdate () 
	{
		if (FPStage.currentStage.GetPlayerInstance() != null)
		{
			// Active when the player is right of the trigger, or left of it with enterFromRight;
			// enterFromTop then rejects a player above it, and a positive range rejects one more
			// than range to its right.
			if ((!enterFromRight && 
				FPStage.currentStage.GetPlayerInstance().position.x > transform.position.x) ||
				(enterFromRight && FPStage.currentStage.GetPlayerInstance().position.x < transform.position.x))
			{

				activated = true;
				
				if (enterFromTop)
				{
					if (FPStage.currentStage.GetPlayerInstance().position.y > transform.position.y)
						activated = false;
				}
				
				if (range > 0f)
				{
					if (FPStage.currentStage.GetPlayerInstance().position.x > transform.position.x + range)
						activated = false;
				}
			}
			else
				activated = false;
		}
		else
			activated = false;
		
		// Deactivation outranks activation and also restores excluded layers; when neither holds,
		// speeds stay where they are rather than reverting.
		if (deactivated)
		{
			for (int i = 1; i < FPCamera.stageCamera.parallaxLayers.Length; i++)
			{
				float currentSpeedX = FPCamera.stageCamera.parallaxLayers[i].xMoveSpeed;
				float currentSpeedY = FPCamera.stageCamera.parallaxLayers[i].yMoveSpeed;
				float factorX = FPCamera.stageCamera.parallaxLayers[i].xFactor;
				float factorY = FPCamera.stageCamera.parallaxLayers[i].yFactor;
				
				if (currentSpeedX < startingScrollSpeed[i].x)
				{
					// Each step moves at most transitionSpeed × |factor| × deltaTime and is
					// clamped at the target, so it never overshoots; for example, transitionSpeed
					// 10, factor 0.5 and deltaTime 1 move 5 per frame.
					FPCamera.stageCamera.parallaxLayers[i].xMoveSpeed = Mathf.Min(currentSpeedX + transitionSpeed * Mathf.Abs(factorX) * FPStage.deltaTime, startingScrollSpeed[i].x);
				}
				else if (currentSpeedX > startingScrollSpeed[i].x)
				{
					FPCamera.stageCamera.parallaxLayers[i].xMoveSpeed = Mathf.Max(currentSpeedX - transitionSpeed * Mathf.Abs(factorX) * FPStage.deltaTime, startingScrollSpeed[i].x);
				}
				
				if (currentSpeedY < startingScrollSpeed[i].y)
				{
					FPCamera.stageCamera.parallaxLayers[i].yMoveSpeed = Mathf.Min(currentSpeedY + transitionSpeed * Mathf.Abs(factorY) * FPStage.deltaTime, startingScrollSpeed[i].y);
				}
				else if (currentSpeedY > startingScrollSpeed[i].y)
				{
					FPCamera.stageCamera.parallaxLayers[i].yMoveSpeed = Mathf.Max(currentSpeedY - transitionSpeed * Mathf.Abs(factorY) * FPStage.deltaTime, startingScrollSpeed[i].y);
				}
			}
		}
		else if (activated)
		{
			for (int i = 1; i < FPCamera.stageCamera.parallaxLayers.Length; i++)
			{
				// Skips excluded layers, which keep their speed.
				if (layerExclusions[i])
					continue;
				
				float currentSpeedX = FPCamera.stageCamera.parallaxLayers[i].xMoveSpeed;
				float currentSpeedY = FPCamera.stageCamera.parallaxLayers[i].yMoveSpeed;
				float factorX = FPCamera.stageCamera.parallaxLayers[i].xFactor;
				float factorY = FPCamera.stageCamera.parallaxLayers[i].yFactor;
				
				// The target scales with the layer's factor: scrollSpeed.x 20 and xFactor 0.5
				// settle at 10, reached from 0 in two such steps.
				if (currentSpeedX < scrollSpeed.x * factorX)
				{
					FPCamera.stageCamera.parallaxLayers[i].xMoveSpeed = Mathf.Min(currentSpeedX + transitionSpeed * Mathf.Abs(factorX) * FPStage.deltaTime, scrollSpeed.x * factorX);
				}
				else if (currentSpeedX > scrollSpeed.x * factorX)
				{
					FPCamera.stageCamera.parallaxLayers[i].xMoveSpeed = Mathf.Max(currentSpeedX - transitionSpeed * Mathf.Abs(factorX) * FPStage.deltaTime, scrollSpeed.x * factorX);
				}
				
				if (currentSpeedY < scrollSpeed.y * factorY)
				{
					FPCamera.stageCamera.parallaxLayers[i].yMoveSpeed = Mathf.Min(currentSpeedY + transitionSpeed * Mathf.Abs(factorY) * FPStage.deltaTime, scrollSpeed.y * factorY);
				}
				else if (currentSpeedY > scrollSpeed.y * factorY)
				{
					FPCamera.stageCamera.parallaxLayers[i].yMoveSpeed = Mathf.Max(currentSpeedY - transitionSpeed * Mathf.Abs(factorY) * FPStage.deltaTime, scrollSpeed.y * factorY);
				}
			}
			
			if (chaseWater != null)
			{
				// The offset grows, and each Splash moves left, by scrollSpeed.x per unit of time,
				// at full speed rather than eased by transitionSpeed.
				chaseWater.surfaceScrollOffset += scrollSpeed.x * FPStage.deltaTime;
				
				FPBaseObject i = null;
				while (FPStage.ForEach(Splash.classID, ref i))
				{
					i.position.x -= scrollSpeed.x * FPStage.deltaTime;
				}
			}
		}
	}
	
	public void Deactivate ()
	{
		// Nothing here clears it, so the restore branch runs on every later frame.
		deactivated = true;
	}
}
