/*
 * Runs a collectible gate drawn as a ring of orbs circling on an ellipse; the first player to
 * touch it triggers a sound, a jingle and a bonus timer. Update runs the state delegate before
 * laying out the orbs from spinTimer, so clones made on State_Idle's first call are placed that
 * same frame. State_Collected shrinks the ring and after 40 units removes the orbs and the gate.
 */
using UnityEngine;

public class SpeedGate : FPBaseObject{
	public FPObjectState state;
	public float gateWidth;
	public float gateHeight;
	public FPChildSprite[] childOrbs;
	public Sprite[] orbSprites;
	public Sprite flashSprite;
	/// <summary>
	/// Set once the orb prefabs have been replaced by clones.
	/// </summary>
	bool createObjects;
	float spinTimer;
	float genericTimer;
	public FPHitBox hbTouch;

	[Header ("Sfx Settings")]
	public AudioClip sfxGate;
	public AudioClip bgmSpeedGate;

	public static int classID = -1;

	/// <summary>
	/// Outlines hbTouch as four edges while the object is selected and the hitbox is marked
	/// visible.
	/// </summary>
	void OnDrawGizmosSelected(){
		Vector3 start;
		start.z = 0;
		Vector3 end;
		end.z = 0;
		if (hbTouch.visible) {
			Gizmos.color = new Color (0.75f, 0, 0, 1);
			start.x = transform.position.x + hbTouch.left;
			end.x = transform.position.x + hbTouch.right;
			start.y = transform.position.y + hbTouch.top;
			end.y = transform.position.y + hbTouch.top;
			Gizmos.DrawLine (start, end);
			start.x = transform.position.x + hbTouch.left;
			end.x = transform.position.x + hbTouch.right;
			start.y = transform.position.y + hbTouch.bottom;
			end.y = transform.position.y + hbTouch.bottom;
			Gizmos.DrawLine (start, end);
			start.x = transform.position.x + hbTouch.left;
			end.x = transform.position.x + hbTouch.left;
			start.y = transform.position.y + hbTouch.top;
			end.y = transform.position.y + hbTouch.bottom;
			Gizmos.DrawLine (start, end);
			start.x = transform.position.x + hbTouch.right;
			end.x = transform.position.x + hbTouch.right;
			start.y = transform.position.y + hbTouch.top;
			end.y = transform.position.y + hbTouch.bottom;
			Gizmos.DrawLine (start, end);
		}
	}

	void Start () {

		// Clears the gate's own sprite so only the orbs show.
		GetComponent<SpriteRenderer> ().sprite = null;
		state = State_Idle;

		base.Start ();
		classID = FPStage.RegisterObjectType (this, GetType (), 0);
		objectID = classID;
	}
	
	public override void ResetStaticVars(){
		base.ResetStaticVars ();
		classID = -1;
	}

	void Update () {
		if (state != null) {
			state (); 
		}
		for (int i = 0; i < childOrbs.Length; i++) {
			// Orbs are spaced 360/count degrees apart on a gateWidth by gateHeight ellipse; the
			// cosine doubles as depth, scaling 0.5 to 1 and sorting 0 to 4. With four orbs at
			// spinTimer 0, orb 0 sits at (gateWidth, 0) full size at order 4, orb 2 at
			// (-gateWidth, 0) half size at order 0. orbSprites needs an entry per orb.
			childOrbs [i].xOffset = Mathf.Cos (Mathf.Deg2Rad * (spinTimer + ((360.0f / childOrbs.Length) * i))) * gateWidth;
			childOrbs [i].yOffset = Mathf.Sin (Mathf.Deg2Rad * (spinTimer + ((360.0f / childOrbs.Length) * i))) * gateHeight;
			childOrbs[i].transform.localScale = new Vector3(Mathf.Cos (Mathf.Deg2Rad * (spinTimer + ((360.0f / childOrbs.Length) * i))) * 0.25f + 0.75f, Mathf.Cos (Mathf.Deg2Rad * (spinTimer + ((360.0f / childOrbs.Length) * i))) * 0.25f + 0.75f, 1);
			SpriteRenderer tempRend = childOrbs [i].GetComponent<SpriteRenderer> ();
			tempRend.sortingOrder = (int)(Mathf.Cos (Mathf.Deg2Rad * (spinTimer + ((360.0f / childOrbs.Length) * i))) * 2 + 2);
			tempRend.sprite = orbSprites [i];
		}
		// Spins 2 degrees per deltaTime unit, wrapped under 360.
		spinTimer += FPStage.deltaTime * 2;
		if (spinTimer >= 360) {
			spinTimer -= 360;
		}
	}

	void State_Idle () {
		if (!createObjects) {
			for (int i = 0; i < childOrbs.Length; i++) {
				childOrbs [i] = Instantiate (childOrbs [i]);
				childOrbs [i].parentObject = this;
			}
			createObjects = true;
		}
		FPBaseObject tempObject = null;
		while(FPStage.ForEach (FPPlayer.classID, ref tempObject)) {
			FPPlayer player = (FPPlayer)tempObject;
			// Rechecking the state stops a second overlapping player from collecting in the same
			// frame.
			if (state == State_Idle) {
				if (FPCollision.CheckOOBB (this, hbTouch, tempObject, (player).hbTouch, false, false, false)) {
					for (int i = 0; i < childOrbs.Length; i++) {
						SpriteRenderer tempRend = childOrbs [i].GetComponent<SpriteRenderer> ();
						tempRend.sprite = flashSprite;
					}
					FPAudio.PlaySfx (sfxGate);
					FPAudio.PlayJingle (bgmSpeedGate);
					FPAudio.currentJingle = FPAudio.JINGLE_SPEEDGATE;
					state = State_Collected;
					player.bonusBarTimer = 100;
				}
			}
		}
	}

	void State_Collected () {
		// Height shrinks twice as fast as width.
		gateWidth -= 6 * FPStage.deltaTime;
		gateHeight -= 12 * FPStage.deltaTime;
		genericTimer += FPStage.deltaTime;
		// After 40 units the orb clones are destroyed, then the gate itself.
		if (genericTimer > 40) {
			for (int i = 0; i < childOrbs.Length; i++) {
				Destroy (childOrbs [i].gameObject);
			}
			FPStage.DestroyStageObject (this);
		}
	}
}
