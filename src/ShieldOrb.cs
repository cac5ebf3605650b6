/*
 * An orb follows a player (parentObject), or an NPC (parentNPC) when no player is set, and it
 * removes itself when it has neither. For its first 30 time units (returnTimer) it eases toward a
 * point 60 above spawnLocation, or toward its parent when there is no spawn location. After that
 * it settles into a bobbing hover 40 units behind whichever way the parent faces. With a player
 * parent, it bursts and destroys itself once the player's shieldHealth is zero or another orb with
 * the same player is on stage. The burst type is picked from the orb's current animator state.
 */
using UnityEngine;


public class ShieldOrb : FPBaseObject {

	public static int classID = -1;

	// HideInInspector Public Instance Variables
	[HideInInspector] public int shotsLeft;
	[HideInInspector] public FPBaseObject spawnLocation;

	// Public Instance Variables
	[HideInInspector] public FPPlayer parentObject;
	public FPBaseObject parentNPC;
	public string startAnimation;

	// Private Instance Variables
	private float targetX;
	private float targetY;
	private float floatStep;

	private Vector3 projectileOrigin;
	private bool shotFired;

	private float returnTimer;
	private float energy;


	// HideInInspector Instance Variables
	[HideInInspector] public Animator animator;


	// Methods
	private void Start () {
		animator = GetComponent<Animator>();
		
		// *** Required ***
		base.Start();
		// The ID returned here is the one Update later passes to FPStage.ForEach to find other
		// orbs.
		classID = FPStage.RegisterObjectType(this, GetType(), FPObjectLayer.OBJECTS);
		this.objectID = classID;
	}
	
	public override void ResetStaticVars () {
		base.ResetStaticVars();
		classID = -1;
	}
	
	public override void ObjectCreated () {
		activationMode = FPActivationMode.ALWAYS_ACTIVE;
		// While returnTimer is positive, the orb aims at the return point, and the shield-empty
		// and duplicate-orb checks in Update are skipped.
		returnTimer = 30;
	}
	

	private void Update () {
		
		if (parentObject != null) {
			// Do Intro Stuff
			float returnX;
			float returnY;
			
			// The intro target is 60 units above spawnLocation when one is set, otherwise the
			// parent's own position.
			if (spawnLocation != null) {
				returnX = spawnLocation.position.x;
				returnY = spawnLocation.position.y + 60;
			}
			else {
				returnX = parentObject.position.x;
				returnY = parentObject.position.y;
			}
			
			// The sprite is mirrored so it faces the parent: scale.x is -1 whenever the orb is to
			// the parent's right.
			if (position.x > parentObject.position.x) {
				scale.x = -1;
			}
 			else {
				scale.x = 1;
			}
			
			if (returnTimer > 0) {
				returnTimer -= FPStage.deltaTime;
				targetX = returnX;
				targetY = returnY;
			}
			else if (parentObject.direction == FPDirection.FACING_LEFT) {
				if (parentObject.currentAnimation == "Rolling") {
					targetX = parentObject.position.x;
				}
				else {
					targetX = parentObject.position.x + 40;
				}
				
				
				targetY = parentObject.position.y + 16 + Mathf.Sin(Mathf.Deg2Rad * floatStep) * 4;
			}
			else {
				if (parentObject.currentAnimation == "Rolling") {
					targetX = parentObject.position.x;
				}
				else {
					targetX = parentObject.position.x - 40;
				}
				
				targetY = parentObject.position.y + 24 + Mathf.Sin(Mathf.Deg2Rad * floatStep) * 4;
			}
			
			// floatStep gains 2 degrees per unit of deltaTime and wraps into [0, 360), so at
			// deltaTime 1 one bob cycle of ±4 units takes 180 units.
			floatStep = (floatStep + FPStage.deltaTime * 2) % 360;
			
			
			// Each update closes one fifth of the gap: new = (4 * old + target) / 5. For example,
			// x 0 with target 100 gives 20, then 36, then 48.8.
			position.x = (position.x * 4 + targetX) * 0.2f;
			position.y = (position.y * 4 + targetY) * 0.2f;
			
			// If the orb is more than 1000 units from the player, it jumps straight to the target
			// instead of easing across the stage.
			float distance = Vector3.Distance(parentObject.position, transform.position);
			
			if (distance > 1000) {
				position.x = targetX;
				position.y = targetY;
			}
			
			// Parent's shield has run out
			if (returnTimer <= 0 && parentObject.shieldHealth <= 0) {
				
				// White burst and destory self
				WhiteBurst b = (WhiteBurst)FPStage.CreateStageObject(WhiteBurst.classID, position.x, position.y);
				
				// Set Explosion Color based on animation frame
				if (animator != null) {
					
					// Only animator layer 0 is inspected. A state other than the five named pairs
					// leaves the burst at whatever type WhiteBurst starts with.
					AnimatorStateInfo currentState = animator.GetCurrentAnimatorStateInfo(0);
					if (currentState.IsName("Wood_Loop") || currentState.IsName("Wood")) {
						b.SetType(FPExplodeType.WOODBURST);
					}
					else if (currentState.IsName("Earth_Loop") || currentState.IsName("Earth")) {
						b.SetType(FPExplodeType.EARTHBURST);
					}
					else if (currentState.IsName("Water_Loop") || currentState.IsName("Water")) {
						b.SetType(FPExplodeType.WATERBURST);
					}
					else if (currentState.IsName("Fire_Loop") || currentState.IsName("Fire")) {
						b.SetType(FPExplodeType.FIREBURST);
					}
					else if (currentState.IsName("Metal_Loop") || currentState.IsName("Metal")) {
						b.SetType(FPExplodeType.METALBURST);
					}
				}
				
				b.scale.x = 1;
				b.scale.y = 1;
				FPStage.DestroyStageObject(this); 
				return;
			}
			
			// Check if another orb with the same parent is in stage
			if (returnTimer <= 0) {
				FPBaseObject obj = null;
				
				// The scan visits every registered ShieldOrb. ForEachBreak is called to end the
				// iteration before this orb destroys itself.
				while (FPStage.ForEach(classID, ref obj)) {
					ShieldOrb o = (ShieldOrb)obj;
					
					if (o != this && o.parentObject == this.parentObject) {
						// White burst and destory self
						WhiteBurst b = (WhiteBurst)FPStage.CreateStageObject(WhiteBurst.classID, position.x, position.y);
						b.scale.x = 1;
						b.scale.y = 1;
						FPStage.ForEachBreak();
						FPStage.DestroyStageObject(this);
						return;
					}
					
				}
			}
		}
		else if (parentNPC != null) {
			// Do Intro Stuff
			float returnX;
			float returnY;
			
			if (spawnLocation != null) {
				returnX = spawnLocation.position.x;
				returnY = spawnLocation.position.y + 60;
			}
			else {
				returnX = parentNPC.position.x;
				returnY = parentNPC.position.y;
				// Without a spawn location, startAnimation is played again on every update that
				// takes this branch.
				animator.Play(startAnimation);
			}
			
			if (position.x > parentNPC.position.x) {
				scale.x = -1;
			}
 			else {
				scale.x = 1;
			}
			
			if (returnTimer > 0) {
				returnTimer -= FPStage.deltaTime;
				targetX = returnX;
				targetY = returnY;
			}
			else if (parentNPC.direction == FPDirection.FACING_LEFT) {
				// NPC parents get the same 40-unit offsets and bob as players, but with no
				// "Rolling" case and without the shield-empty or duplicate checks.
				targetX = parentNPC.position.x + 40;
				targetY = parentNPC.position.y + 16 + Mathf.Sin(Mathf.Deg2Rad * floatStep) * 4;
			}
			else {
				targetX = parentNPC.position.x - 40;
				targetY = parentNPC.position.y + 24 + Mathf.Sin(Mathf.Deg2Rad * floatStep) * 4;
			}
			
			floatStep = (floatStep + FPStage.deltaTime * 2) % 360;
			
			
			position.x = (position.x * 4 + targetX) * 0.2f;
			position.y = (position.y * 4 + targetY) * 0.2f;
		}
		else {
			// An orb with neither a player nor an NPC parent is removed on its first update.
			FPStage.DestroyStageObject(this);
		}
	}
}
