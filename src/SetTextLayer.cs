/*
 * Copies layer into the renderer's sorting order once, then disables itself, in edit mode too.
 */
using UnityEngine;

[ExecuteInEditMode]
public class SetTextLayer : MonoBehaviour {

	public int layer = 16;

	void Update () {
		GetComponent<Renderer>().sortingOrder = layer;
		enabled = false;
	}
}
