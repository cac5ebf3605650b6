using UnityEngine;

/// <summary>
/// Photo mode opened from the pause menu: the directions move the view, and confirm or cancel puts
/// the view back and returns to the pause menu.
/// </summary>
public class MenuPhoto : MonoBehaviour
{
	public float scrollSpeed = 4f;

	private Vector2 startMovement;

	private void Start()
	{
		startMovement = new Vector2(FPCamera.stageCamera.movementX, FPCamera.stageCamera.movementY);
	}

	private void Update()
	{
		if (FPStage.menuInput.confirm || FPStage.menuInput.cancel)
		{
			MoveView(startMovement.x, startMovement.y);
			if (FPStage.pauseMenuObj != null)
			{
				FPStage.pauseMenuObj.SetActive(true);
				FPStage.pauseMenuObj.GetComponent<FPPauseMenu>().ResetMenuPosition();
			}
			FPAudio.PlayMenuSfx(FPAudio.SFX_SELECT);
			Destroy(gameObject);
			return;
		}

		// The stage is paused, so the view is moved here; the camera itself is disabled.
		float x = FPCamera.stageCamera.movementX, y = FPCamera.stageCamera.movementY;
		if (FPStage.menuInput.leftHold) x -= scrollSpeed * FPStage.frame;
		if (FPStage.menuInput.rightHold) x += scrollSpeed * FPStage.frame;
		if (FPStage.menuInput.upHold) y += scrollSpeed * FPStage.frame;
		if (FPStage.menuInput.downHold) y -= scrollSpeed * FPStage.frame;
		MoveView(x, y);
	}

	private void MoveView(float x, float y)
	{
		FPCamera.stageCamera.movementX = x;
		FPCamera.stageCamera.movementY = y;
		FPCamera.stageCamera.UpdateCamera();
	}
}
