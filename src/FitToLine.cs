/*
 * Stretches an object vertically so it spans the gap between two parallax layers. Start looks up
 * the fore layer, the back layer and the FG_PLANE layer. Each frame, the object is pinned at y =
 * forePosition. Its y scale is then set so a layerHeight-tall graphic reaches from the fore line
 * to the rear line, with each line projected through its own layer camera.
 */
using UnityEngine;

public class FitToLine : MonoBehaviour {
	public float forePosition, rearPosition;
	public StageLayerIDs foreLayer;
	public StageLayerIDs backLayer;
	public float layerHeight = 32;

	[HideInInspector] public ParallaxLayer fore, back, mainCamLayer;
	[HideInInspector] public bool getPosOnScreen;

	void Start () {
		foreach(ParallaxLayer layer in FPCamera.stageCamera.parallaxLayers) {
			if(layer.layerMask == foreLayer) {
				fore = layer;
			}
			else if(layer.layerMask == backLayer) {
				back = layer;
			}

			if(layer.layerMask == StageLayerIDs.FG_PLANE) {
				mainCamLayer = layer;
			}
		}
	}

	void LateUpdate () {
		//Positiion
		Vector3 pos = Vector3.zero;
		pos.y = forePosition;
		transform.position = pos;

		//Scale
		float topPosition = GetPositionOnScreen(back.cam, rearPosition);
		float bottomPosition = GetPositionOnScreen(fore.cam, forePosition);
		Vector3 scale = transform.localScale;
		// With a top of 96, a bottom of 32 and a layerHeight of 32, the scale is 64 / 32 = 2.
		scale.y = (topPosition - bottomPosition) / layerHeight;
		transform.localScale = scale;

		// This one-shot debug flag is cleared here, after both projections above have logged their
		// steps, so it prints for a single frame.
		if(getPosOnScreen) {
			getPosOnScreen = false;

			Debug.Log(topPosition);
			Debug.Log(bottomPosition);
		}
	}

	/// <summary>
	/// Finds how far y sits above the bottom of camera c, as a fraction of its view height. It then
	/// rescales that fraction to the fore camera's height. For example, y 120, c at 100 and
	/// orthographicSize 90 give (20 + 90) / 180 ≈ 0.61.
	/// </summary>
	float GetPositionOnScreen(Camera c, float y) {
		float pos = y - c.transform.position.y;
		if(getPosOnScreen) {
			Debug.Log(c.name);
			Debug.Log("Pos Relative to Camera = " + pos);
		}
		pos+= c.orthographicSize;
		if(getPosOnScreen) {
			Debug.Log("Pos Relative to Camera base = " + pos);
		}
		pos /= (c.orthographicSize * 2);
		if(getPosOnScreen) {
			Debug.Log("Pos as % of cam Height  = " + pos);
		}
		pos *= (fore.cam.orthographicSize * 2);
		if(getPosOnScreen) {
			Debug.Log("Pos on main came  = " + pos);
		}

		return pos;
	}
}
