/*
 * Makes stage parallax layers sway in a sine wave. Each frame that the stage is not paused, it
 * advances an x and a y phase angle, in degrees, by sinwaveSpeed times the stage delta time. It
 * then writes the resulting offsets into every camera parallax layer whose mask is listed in
 * layersToAnimate. On each axis, a layer that has a nonzero move speed of its own is left alone.
 */
using UnityEngine;

public class FPAnimatedBackground : MonoBehaviour {
	public StageLayerIDs[] layersToAnimate;
	public Vector2 sinwaveSpeed;
	public Vector2 sinwaveMagnitude;
	private Vector2 movePos;

	public FPAnimatedBackground() {//--Constructor
		
	}

	void OnDrawGizmos() {
		Gizmos.color = new Color(0, 0, 0);
		Gizmos.DrawCube (transform.position, new Vector3 (48, 48, 1));
	}

	void LateUpdate () {
		if(FPStage.state != FPStageState.STATE_PAUSED) {
			//Anim Position
			movePos.x += sinwaveSpeed.x * FPStage.deltaTime;
			movePos.y += sinwaveSpeed.y * FPStage.deltaTime;
			// Wraps the phase back by a full turn so a positive speed never lets it grow without
			// bound; the sine repeats every 360 degrees, so the wrap causes no visible jump.
			if(movePos.x >= 360) { movePos.x-=360; }
			if(movePos.y >= 360) { movePos.y-=360; }
			
			for(int i = 0; i < FPCamera.stageCamera.parallaxLayers.Length; i++) {
				for(int l = 0; l < layersToAnimate.Length; l++) {
					if(FPCamera.stageCamera.parallaxLayers[i].layerMask == layersToAnimate[l]) {
						ParallaxLayer layer = FPCamera.stageCamera.parallaxLayers[i];
						if(layer.xMoveSpeed == 0) {
								// Offset is sin(phase) times magnitude times the layer's own
								// factor; for example, phase 90, magnitude 10 and xFactor 0.5 give
								// 1 × 10 × 0.5 = 5.
								layer.xMovePos = Mathf.Sin(Mathf.Deg2Rad * movePos.x) * sinwaveMagnitude.x * layer.xFactor;
						}
						if(layer.yMoveSpeed == 0) {
								layer.yMovePos = Mathf.Sin(Mathf.Deg2Rad * movePos.y) * sinwaveMagnitude.y * layer.yFactor;
						}
					}
				}
			}
		}
	}
}
