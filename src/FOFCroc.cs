using UnityEngine;

[System.Serializable]
public class FOFCroc {
	public SpriteRenderer[] body;
	public float angle;
	public float radius;
	[HideInInspector]
	public float appearanceTimer;		// Time until fully activate
	[HideInInspector]
	public float jumpTimer;				// Time until jump attack
	[HideInInspector]
	public float deathTimer;			// Time until respawn after death
	[HideInInspector]
	public int state;					// Current state
	[HideInInspector]
	public float jumpTarget;
	[HideInInspector]
	public Vector3 velocity;			// Falling state movement speed
	/// <summary>
	/// Polar position at death, kept so the fall can start from it.
	/// </summary>
	[HideInInspector]
	public float startAngle;			// Initial angle upon death
	[HideInInspector]
	public float startRadius;			// Initial radius upon death
	[HideInInspector]
	public int moveDirection;
}
