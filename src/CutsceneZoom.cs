/*
 * Steps the stage camera's zoom toward a target value by a fixed amount each unpaused frame, with
 * high priority, and can also set the game speed. It registers itself and then deactivates, so it
 * only works once something re-enables it.
 */
using UnityEngine;

public class CutsceneZoom : FPBaseObject
{
	public static int classID = -1;
	
	//Public Vars
	[Header("Zoom Settings")]
	public float zoomAmount;
	public float zoomSpeed;

	[Header("Game Speed")]
	public bool setGameSpeed = false;
	private bool gs = false;
	public float newSpeed = 1f;
	
	private void Start()
	{
		base.Start();
		
		classID = FPStage.RegisterObjectType(this, base.GetType(), 0);
		objectID = classID;
		
		base.gameObject.SetActive(false);
	}
	
	public override void ResetStaticVars()
	{
		base.ResetStaticVars();
		classID = -1;
	}
	
	private void Update()
	{
		if (FPStage.state == FPStageState.STATE_PAUSED) return;
		
		// Clamping stops the zoom from overshooting: from 1.0 toward 1.5 at a speed of 0.2, the
		// zoom goes 1.2, then 1.4, then 1.5.
		if (FPCamera.stageCamera.GetZoom() < zoomAmount)
		{
			FPCamera.stageCamera.RequestZoom(Mathf.Min(FPCamera.stageCamera.GetZoom() + zoomSpeed, zoomAmount), FPCamera.ZoomPriority_High);
		}
		else if (FPCamera.stageCamera.GetZoom() > zoomAmount)
		{
			FPCamera.stageCamera.RequestZoom(Mathf.Max(FPCamera.stageCamera.GetZoom() - zoomSpeed, zoomAmount), FPCamera.ZoomPriority_High);
		}

		if(setGameSpeed && !gs){
			FPStage.SetGameSpeed(newSpeed);
		}

	}
}
