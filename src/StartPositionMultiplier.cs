/*
 * At start, moves each listed transform once to position × multiplier + offset, keeping z. For
 * example, x 10 with multiplier 2 and offset 5 becomes 25.
 */
using UnityEngine;

public class StartPositionMultiplier : MonoBehaviour {
	public Transform[] transforms;
	public Vector2 multiplier, offset;

	void Start () {
		for(int i = 0; i < transforms.Length; i++) {
			transforms[i].position = new Vector3((transforms[i].position.x * multiplier.x) + offset.x, (transforms[i].position.y * multiplier.y) + offset.y, transforms[i].position.z);
		}

		enabled = false;
	}
}
