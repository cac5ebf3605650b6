/*
 * A short-lived shockwave damages each player whose touch box overlaps its hbTouch box, and
 * removes itself once animationFinished is set. ObjectCreated prepares a reused instance: it
 * clears faction, restarts the "SmallShockwave" animation from frame zero and enables the hitbox.
 * OnDrawGizmosSelected outlines the same hitbox in the editor.
 */
using UnityEngine;


public class SmallShockwave : FPBaseObject {

	public static int classID = -1;

	// HideInInspector Public Instance Variables
	[HideInInspector] public bool animationFinished;

	// Public Instance Variables
	public string faction;
	public FPHitBox hbTouch;

	// Private Instance Variables
	private Animator animator;
	
	// Public Instance Variables
	public bool instantKill;


	/// <summary>
	/// The four hitbox edges are drawn as lines offset from transform.position by
	/// hbTouch.left/right/top/bottom, and only when hbTouch.visible is set.
	/// </summary>
	private void OnDrawGizmosSelected () {
		Vector3 p1;
		Vector3 p2;
		
		p1.z = 0;
		p2.z = 0;
		
		if (hbTouch.visible) {
			Gizmos.color = new Color(0.75f, 0, 0, 1);
			
			p1.x = transform.position.x + hbTouch.left;
			p2.x = transform.position.x + hbTouch.right;
			p1.y = transform.position.y + hbTouch.top;
			p2.y = transform.position.y + hbTouch.top;
			
			Gizmos.DrawLine(p1, p2);
			
			
			p1.x = transform.position.x + hbTouch.left;
			p2.x = transform.position.x + hbTouch.right;
			p1.y = transform.position.y + hbTouch.bottom;
			p2.y = transform.position.y + hbTouch.bottom;
			
			Gizmos.DrawLine(p1, p2);
			
			p1.x = transform.position.x + hbTouch.left;
			p2.x = transform.position.x + hbTouch.left;
			p1.y = transform.position.y + hbTouch.top;
			p2.y = transform.position.y + hbTouch.bottom;
			
			Gizmos.DrawLine(p1, p2);
			
			p1.x = transform.position.x + hbTouch.right;
			p2.x = transform.position.x + hbTouch.right;
			p1.y = transform.position.y + hbTouch.top;
			p2.y = transform.position.y + hbTouch.bottom;
			
			Gizmos.DrawLine(p1, p2);
		}
	}
	
	
	private void Start () {
		animator = GetComponent<Animator>();
		animationFinished = false;
		
		// *** Required ***
		base.Start();
		classID = FPStage.RegisterObjectType(this, GetType(), FPObjectLayer.EFFECTS);
		this.objectID = classID;
	}
	
	public override void ResetStaticVars () {
		base.ResetStaticVars();
		classID = -1;
	}
	
	public override void ObjectCreated () {
		// With faction empty, Update skips only players whose faction is also empty and can hit
		// every other player.
		faction = string.Empty;
		animationFinished = false;
		activationMode = FPActivationMode.ALWAYS_ACTIVE;
		animator.Play("SmallShockwave", -1, 0f);
		hbTouch.enabled = true;
	}

	private void Update () {
		// Check for player damage
		if (FPStage.ConfirmClassWithPoolTypeID(typeof(FPPlayer), FPPlayer.classID)) {
			FPBaseObject obj = null;
			
			while (FPStage.ForEach(FPPlayer.classID, ref obj)) {
				FPPlayer p = (FPPlayer)obj;
				
				if (p.faction != faction && p.invincibilityTime <= 0) {
					if (FPCollision.CheckOOBB(this, hbTouch, p, p.hbTouch)) {
						// 0.5 is added on every update in which the boxes overlap and the player
						// has no invincibility time left, so contact lasting several updates does
						// repeated damage. The spark appears one third of the way from the
						// shockwave to the player, (p + 2 * self) / 3, jittered by up to 20 units;
						// for example, player x 90 and shockwave x 0 gives about 30.
						p.healthDamage += 0.5f;
						FPStage.CreateStageObject(HitSpark.classID, (p.position.x + (position.x * 2)) * 0.33333334f + Random.Range(-20f, 20f), (p.position.y + (position.y * 2)) * 0.33333334f + Random.Range(-20f, 20f));
					}
				}
			}
		}
		
		if (animationFinished) {
			// ObjectCreated does not reset instantKill, so it is cleared here before the instance
			// goes back to the stage.
			instantKill = false;
			FPStage.DestroyStageObject(this);
		}
	}
}
