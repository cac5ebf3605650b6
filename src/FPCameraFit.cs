using UnityEngine;

// This class was created to aid in the manual control of a camera's orthographic size, to keep a background image filling up the screen without going over.
// To that point, it also only works with orthographic cameras.

public class FPCameraFit : MonoBehaviour
{
	Camera cam;
	float resW, resH;

	void Start()
	{
		// Needs a Camera on this object; Start runs before the first LateUpdate.
		cam = GetComponent<Camera>();
	}


	//Late Update to acommodate conditional device resolution changes.
	void LateUpdate()
	{
		resW = FPStage.lastScreenWidth;
		resH = FPStage.lastScreenHeight;

		// At 4:3 this is 1.333, giving size 240; at 16:9 both branches give 180.
		float aspectRatio = resW / resH;
		//Avoid top/bottom clipping of background image. Ratio is 16:9. Size is based on 320 (320 / (16:9) = 180 units).
		if (aspectRatio <= 1.7777778f && cam.orthographicSize != 320f / aspectRatio)
			cam.orthographicSize = 320f / aspectRatio;
		//Avoid side cropping of background image. Ratio is 16:9. Size is set at base 360 (360 / 2 = 180 units).
		else if (aspectRatio > 1.7777778f)
			cam.orthographicSize = 180f;
	}
}
