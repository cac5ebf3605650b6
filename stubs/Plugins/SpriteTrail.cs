// Stand-in for the SpriteTrail component (draws an after-image trail behind a sprite): holds whether it is on.
using UnityEngine;

public class SpriteTrail : MonoBehaviour
{
	public bool trailEnabled;

	public void EnableTrail() { trailEnabled = true; }

	public void DisableTrail() { trailEnabled = false; }
}
