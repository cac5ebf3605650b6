/*
 * Runs a breakable item box as a small state machine. The state delegate moves from State_Idle (or
 * State_Countdown for a touched bomb box) to State_Open when BoxHit is called, and then to
 * State_Done. While idle, the box may be hidden when no player has the required powerup, and each
 * player's powerups can change which item it holds. It is opened by overlap with players' attack
 * boxes and with several projectile, explosion and ability objects. On opening it releases petals,
 * crystals, a gold gem, a crystal ring pulse, a shield orb, invincibility stars or an explosion,
 * usually with glass debris. targetObject records who broke the box, so that a shield or
 * invincibility can be given to that player.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Every instance shares the static classID. Each instance's Start overwrites it with the id from
/// FPStage.RegisterObjectType, and ResetStaticVars sets it back to -1.
/// </summary>
public class ItemBox : FPBaseObject {
	
	[Header("Item Box Settings")]
	public FPItemBoxTypes	itemType;
	public bool				isShield;
	public FPPowerup		requiredPowerup;
	/// <summary>
	/// Once this is true, CheckRequiredPowerups returns at once, so the powerup test runs only
	/// until it reaches a decision.
	/// </summary>
	private bool			requiredPowerupValidationPass;
	/// <summary>
	/// Holds the 1-based position of this box in the stage's itemList, or 0 when the box is not
	/// listed. A nonzero value switches off the item changes in State_Idle and is passed on to the
	/// released gold gem.
	/// </summary>
	private int				collectableID;

	[HideInInspector]
	public FPHitBox			hbAttack;
	
	private BoxCollider2D	boxCollider;
	private bool			animationSet;
	
	/// <summary>
	/// Holds the current state method. Update calls it once per frame, and assigning a new
	/// FPObjectState is how the box changes state.
	/// </summary>
	private FPObjectState	state;
	
	private FPPlayer		playerClassRef;

	private Animator		animator;

	[HideInInspector]
	public FPHitBox			hbSolid;

	/// <summary>
	/// Counts deltaTime from the moment of opening. State_Open uses it to delay petals, and
	/// State_Done uses it to delay the shield grant until 30, then sets it to 300 so the grant runs
	/// once.
	/// </summary>
	private float			timer;

	/// <summary>
	/// Drives the sparkle cycle of crystal boxes while idle, and the bomb countdown in
	/// State_Countdown.
	/// </summary>
	private float			effectTimer;

	[HideInInspector]
	public FPBaseObject		targetObject;
	
	/// <summary>
	/// Together with originY, stores the resting position that the crystal ring shake jitters
	/// around in State_Done.
	/// </summary>
	private float			originX;
	private float			originY;
	/// <summary>
	/// Remaining shake amplitude. Action_CrystalRing sets it to 15, and State_Done counts it down.
	/// </summary>
	private float			shakeTimer;
	
	[Header("Sfx Settings")]
	public AudioClip 	sfxItemBoxGet;
	public AudioClip 	sfxGlass;
	public AudioClip[] 	sfxShield;
	public AudioClip 	sfxBombActivate;
	public AudioClip	sfxExplode;
	public AudioClip[]	sfxExplodeChain;
	public AudioClip	bgmPowerup;
	
	[Header("Debris Sprites")]
	public Sprite		debrisSprites;

	public static int	classID = -1;
	
	void Start () {
		
		// Every box starts in State_Idle. State_Countdown is entered only from State_Idle, when a
		// player touches a bomb box.
		state = new FPObjectState(State_Idle);

		boxCollider = GetComponent<BoxCollider2D>();
		
		// Builds the solid hitbox from the collider, grown by 4 units on each side and moved by
		// the collider offset. For example, size 32x32 with offset (0,0) gives left -20, right 20,
		// top 20, bottom -20.
		if(boxCollider != null){
			hbSolid.left = boxCollider.size.x * -0.5f - 4 + boxCollider.offset.x;
			hbSolid.top = boxCollider.size.y * 0.5f + 4 + boxCollider.offset.y;
			hbSolid.right = boxCollider.size.x * 0.5f + 4 + boxCollider.offset.x;
			hbSolid.bottom = boxCollider.size.y * -0.5f - 4 + boxCollider.offset.y;
		}
		else{
			hbSolid.left = -20;
			hbSolid.top = 16;
			hbSolid.right = 20;
			hbSolid.bottom = -24;
		}

		hbSolid.enabled = true;
		
		animator = GetComponent<Animator>();

		requiredPowerupValidationPass = false;

		// Finds this object in the stage item list. Storing i + 1 keeps 0 free to mean "not
		// listed", so index 0 becomes collectableID 1.
		if(FPStage.currentStage.itemList.Length > 0){
			for(int i = 0; i < FPStage.currentStage.itemList.Length; i++){
				if(FPStage.currentStage.itemList[i].gameObject == this.gameObject){
					this.collectableID = i + 1;
					break;
				}
			}
		}

		// base.Start runs before registration. The returned pool id is then stored both in the
		// shared static and in this object's objectID.
		base.Start();
		classID = FPStage.RegisterObjectType(this, this.GetType(), 0);
		this.objectID = classID;
	}
	
	public override void ResetStaticVars(){

		base.ResetStaticVars();

		// Sets the shared id back to -1 so the next registration can assign a fresh value.
		classID = -1;

	}

	public override void OnActivation(){

		base.OnActivation();

		// Repeats the powerup test on activation, because players may not have existed when the
		// box was last checked.
		if(!requiredPowerupValidationPass){
			CheckRequiredPowerups();
			
			if(requiredPowerupValidationPass){
				if(!FPStage.GetActiveSelf(gameObject)){
					return;
				}
			}
		}
	}

	void Update () {

		// Does nothing until the stage reports that object types are registered, because the state
		// methods look up other pools by their classIDs.
		if(!FPStage.objectsRegistered){
			return;
		}

		if(state != null){
			state();
		}
		
	}

	/// <summary>
	/// Tests the solid hitbox against every pool that can break the box, calling BoxHit on each
	/// overlap. Each pool is iterated only after ConfirmClassWithPoolTypeID succeeds for its type
	/// and id. It is called from State_Idle and State_Countdown, but not after the box opens.
	/// </summary>
	void InteractWithObjects (){

		FPBaseObject otherObject = null;
		
		
		if(FPStage.ConfirmClassWithPoolTypeID(typeof(FPPlayer), FPPlayer.classID)){
			while(FPStage.ForEach(FPPlayer.classID, ref otherObject)){
				
				FPPlayer otherClass = (FPPlayer)otherObject;
				
				// Only the player's attack hitbox counts here. Plain touching only matters for the
				// bomb box, which State_Idle checks with hbTouch.
				if(FPCollision.CheckOOBB(this, hbSolid, otherObject, otherClass.hbAttack, false, false, false)){

					// Raises the player's hitStun to at least 4 and never lowers a larger value.
					otherClass.hitStun = Mathf.Max(otherClass.hitStun, 4);

					// Places the spark one third of the way from the box to the hitter, then adds
					// an integer offset from -20 to 19 on each axis. For example, a box at x = 0
					// and a hitter at x = 30 give x = 10 before the offset.
					FPStage.CreateStageObject(HitSpark.classID, (otherClass.position.x + (position.x * 2)) * 0.33333f + Random.Range(-20, 20), (otherClass.position.y + (position.y * 2)) * 0.33333f + Random.Range(-20, 20));

					targetObject = otherClass;
					BoxHit();
					
				}
				
			}
		}

		if(FPStage.ConfirmClassWithPoolTypeID(typeof(BoostExplosion), BoostExplosion.classID)){
			otherObject = null;
			
			while(FPStage.ForEach(BoostExplosion.classID, ref otherObject)){
				
				BoostExplosion otherClass = (BoostExplosion)otherObject;
				
				if(FPCollision.CheckOOBB(this, hbSolid, otherObject, otherClass.hbAttack, false, false, false)){

					FPStage.CreateStageObject(HitSpark.classID, (otherClass.position.x + (position.x * 2)) * 0.33333f + Random.Range(-20, 20), (otherClass.position.y + (position.y * 2)) * 0.33333f + Random.Range(-20, 20));

					// A boost explosion credits its parentObject, so a shield or invincibility
					// goes to the player who caused it.
					targetObject = otherClass.parentObject;
					BoxHit();
					
				}
				
			}
		}

		if(FPStage.ConfirmClassWithPoolTypeID(typeof(Explosion), Explosion.classID)){
			otherObject = null;
			
			while(FPStage.ForEach(Explosion.classID, ref otherObject)){
				
				Explosion otherClass = (Explosion)otherObject;
				
				// Explosions do not set targetObject, so GetPlayerFromTargetObject falls back to
				// the previous target or to the nearest player.
				if(FPCollision.CheckOOBB(this, hbSolid, otherObject, otherClass.hbTouch, false, false, false)){

					BoxHit();
					
				}
				
			}
		}

		if(FPStage.ConfirmClassWithPoolTypeID(typeof(BigExplosion), BigExplosion.classID)){
			otherObject = null;
			
			while(FPStage.ForEach(BigExplosion.classID, ref otherObject)){
				
				BigExplosion otherClass = (BigExplosion)otherObject;
				
				// Non-damaging big explosions are skipped entirely.
				if(otherClass.isNonDamaging){
					continue;
				}
				
				// A big explosion counts only once its currentParticle is past 6. Before that
				// point it cannot break the box.
				if(otherClass.currentParticle > 6){
					if(FPCollision.CheckOOBB(this, hbSolid, otherObject, otherClass.hbTouch, false, false, false)){

						BoxHit();
						
					}
				}
				
			}
		}

		if(FPStage.ConfirmClassWithPoolTypeID(typeof(SmallShockwave), SmallShockwave.classID)){
			otherObject = null;
			
			while(FPStage.ForEach(SmallShockwave.classID, ref otherObject)){
				
				SmallShockwave otherClass = (SmallShockwave)otherObject;
				
				if(FPCollision.CheckOOBB(this, hbSolid, otherObject, otherClass.hbTouch, false, false, false)){

					BoxHit();
					
				}
				
			}
		}

		if(FPStage.ConfirmClassWithPoolTypeID(typeof(CarolJumpDisc), CarolJumpDisc.classID)){
			otherObject = null;

			while(FPStage.ForEach(CarolJumpDisc.classID, ref otherObject)){
				
				CarolJumpDisc otherClass = (CarolJumpDisc)otherObject;
				
				if(FPCollision.CheckOOBB(this, hbSolid, otherObject, otherClass.hbTouch, false, false, false)){

					FPStage.CreateStageObject(HitSpark.classID, (otherClass.position.x + (position.x * 2)) * 0.33333f + Random.Range(-20, 20), (otherClass.position.y + (position.y * 2)) * 0.33333f + Random.Range(-20, 20));

					// Gives credit to the first owner that is set, the parent object first and
					// then the parent boss. With neither set, the target is cleared.
					if(otherClass.parentObject != null){
						targetObject = otherClass.parentObject;
					}
					else if(otherClass.parentBoss != null){
						targetObject = otherClass.parentBoss;
					}
					else{
						targetObject = null;
					}
					BoxHit();
					
				}
				
			}
		}

		if(FPStage.ConfirmClassWithPoolTypeID(typeof(MillaShield), MillaShield.classID)){
			otherObject = null;

			while(FPStage.ForEach(MillaShield.classID, ref otherObject)){
				
				MillaShield otherClass = (MillaShield)otherObject;
				
				if(FPCollision.CheckOOBB(this, hbSolid, otherObject, otherClass.hbAttack, false, false, false)){

					FPStage.CreateStageObject(HitSpark.classID, (otherClass.position.x + (position.x * 2)) * 0.33333f + Random.Range(-20, 20), (otherClass.position.y + (position.y * 2)) * 0.33333f + Random.Range(-20, 20));

					if(otherClass.parentObject != null){
						targetObject = otherClass.parentObject;
					}
					else if(otherClass.parentBoss != null){
						targetObject = otherClass.parentBoss;
					}
					else if(otherClass.parentShadow != null){
						targetObject = otherClass.parentShadow;
					}
					else{
						targetObject = null;
					}
					BoxHit();
					
				}
				
			}
		}

		if(FPStage.ConfirmClassWithPoolTypeID(typeof(MillaCube), MillaCube.classID)){
			otherObject = null;

			while(FPStage.ForEach(MillaCube.classID, ref otherObject)){
				
				MillaCube otherClass = (MillaCube)otherObject;
				
				if(FPCollision.CheckOOBB(this, hbSolid, otherObject, otherClass.hbTouch, false, false, false)){

					FPStage.CreateStageObject(HitSpark.classID, (otherClass.position.x + (position.x * 2)) * 0.33333f + Random.Range(-10, 10), (otherClass.position.y + (position.y * 2)) * 0.33333f + Random.Range(-10, 10));

					// Flags the cube as having collided, then credits its parent.
					otherClass.enemyCollision = true;
					targetObject = otherClass.parentObject;
					BoxHit();
					
				}
				
			}
		}

		if(FPStage.ConfirmClassWithPoolTypeID(typeof(NeeraFreeze), NeeraFreeze.classID)){
			otherObject = null;

			while(FPStage.ForEach(NeeraFreeze.classID, ref otherObject)){
				
				NeeraFreeze otherClass = (NeeraFreeze)otherObject;
				
				if(FPCollision.CheckOOBB(this, hbSolid, otherObject, otherClass.hbTouch, false, false, false)){

					FPStage.CreateStageObject(HitSpark.classID, (otherClass.position.x + (position.x * 2)) * 0.33333f + Random.Range(-20, 20), (otherClass.position.y + (position.y * 2)) * 0.33333f + Random.Range(-20, 20));

					targetObject = otherClass.parentObject;
					BoxHit();
					
				}
				
			}
		}

		if(FPStage.ConfirmClassWithPoolTypeID(typeof(ProjectileBasic), ProjectileBasic.classID)){
			otherObject = null;

			while(FPStage.ForEach(ProjectileBasic.classID, ref otherObject)){
				
				ProjectileBasic otherClass = (ProjectileBasic)otherObject;
				
				if(FPCollision.CheckOOBB(this, hbSolid, otherObject, otherClass.hbTouch, false, false, false)){

					FPStage.CreateStageObject(HitSpark.classID, (otherClass.position.x + (position.x * 2)) * 0.33333f + Random.Range(-10, 10), (otherClass.position.y + (position.y * 2)) * 0.33333f + Random.Range(-10, 10));

					// Marks the projectile as collided and credits the object that fired it.
					otherClass.collision = true;
					targetObject = otherClass.parentObject;
					BoxHit();
					
				}
				
			}
		}
	}

	/// <summary>
	/// Opens the box: plays the opening animation and sounds for the current itemType, resets
	/// timer, and switches to State_Open, which gives out the item on a later frame.
	/// </summary>
	public void BoxHit(){
		
		if(boxCollider != null){
			// Disables the 2D collider so the broken box no longer blocks anything.
			boxCollider.enabled = false;
		}
		
		// Keeps the box updating while it is off screen, so that its open and done states can
		// finish. State_Done, and State_Countdown after its BoxHit call, set the mode back to
		// XY_RANGE.
		activationMode = FPActivationMode.ALWAYS_ACTIVE;
		
		switch(itemType){
			
			case FPItemBoxTypes.BOX_PETALS:
						
						animator.Play("BoxPetals_Open", -1, 0);
						FPAudio.PlaySfx(sfxItemBoxGet);
						
					break;
					
			case FPItemBoxTypes.BOX_CRYSTALS:
			
						animator.Play("BoxCrystals_Open", -1, 0);
						FPAudio.PlaySfx(sfxGlass);
						FPAudio.PlaySfx(sfxItemBoxGet);
						
			
					break;
			
			case FPItemBoxTypes.BOX_CRYSTALRING:
					
						animator.Play("BoxCrystalRing_Open", 0, 0);
						FPAudio.PlaySfx(sfxGlass);
						FPAudio.PlaySfx(sfxItemBoxGet);
						
						break;
						
			case FPItemBoxTypes.BOX_CRATE:

						animator.Play("BoxCrate_Open", 0, 0);
						FPAudio.PlaySfx(sfxGlass);
						
					break;
					
			case FPItemBoxTypes.BOX_CRATE_PETALS:

						animator.Play("BoxCrate_Open", 0, 0);
						FPAudio.PlaySfx(sfxGlass);
						
					break;
					
			case FPItemBoxTypes.BOX_WOODSHIELD:

						animator.Play("BoxWoodShield_Open", 0, 0);
						FPAudio.PlaySfx(sfxGlass);
						FPAudio.PlaySfx(sfxItemBoxGet);
					
					break;
					
			case FPItemBoxTypes.BOX_EARTHSHIELD:
			
						animator.Play("BoxEarthShield_Open", 0, 0);
						FPAudio.PlaySfx(sfxGlass);
						FPAudio.PlaySfx(sfxItemBoxGet);
					
					break;
					
			case FPItemBoxTypes.BOX_WATERSHIELD:

						animator.Play("BoxWaterShield_Open", 0, 0);
						FPAudio.PlaySfx(sfxGlass);
						FPAudio.PlaySfx(sfxItemBoxGet);
					
					break;
					
			case FPItemBoxTypes.BOX_FIRESHIELD:
			
						animator.Play("BoxFireShield_Open", 0, 0);
						FPAudio.PlaySfx(sfxGlass);
						FPAudio.PlaySfx(sfxItemBoxGet);
					
					break;
					
			case FPItemBoxTypes.BOX_METALSHIELD:
			
						animator.Play("BoxMetalShield_Open", 0, 0);
						FPAudio.PlaySfx(sfxGlass);
						FPAudio.PlaySfx(sfxItemBoxGet);
					
					break;
					
			case FPItemBoxTypes.BOX_INVINCIBILITY:
			
						animator.Play("BoxInvincibility_Open", 0, 0);
						FPAudio.PlaySfx(sfxGlass);
						FPAudio.PlaySfx(sfxItemBoxGet);
					
					break;
					
			case FPItemBoxTypes.BOX_BOMB:
						
						animator.Play("BoxBomb_Open", 0, 0);
						FPAudio.PlaySfx(sfxExplode);
						
					break;

			case FPItemBoxTypes.BOX_REDCRYSTALS:
			
						animator.Play("BoxRedCrystals_Open", -1, 0);
						FPAudio.PlaySfx(sfxGlass);
						FPAudio.PlaySfx(sfxItemBoxGet);
						
			
					break;
			
			case FPItemBoxTypes.BOX_REDCRYSTALRING:
					
						animator.Play("BoxRedCrystalRing_Open", 0, 0);
						FPAudio.PlaySfx(sfxGlass);
						FPAudio.PlaySfx(sfxItemBoxGet);
						
						break;

			case FPItemBoxTypes.BOX_GOLDGEM:
						
						animator.Play("BoxGoldGem_Open", 0, 0);
						FPAudio.PlaySfx(sfxGlass);
						FPAudio.PlaySfx(FPAudio.SFX_ITEMGET);
						
						break;
						
		}

		// Restarts the delay that State_Open uses for petals and that State_Done uses for the
		// shield grant.
		timer = 0;
		
		state = new FPObjectState(State_Open);
		
	}

    
    /// <summary>
    /// Handles the idle box each frame, in this order: run the powerup gate, set the idle
    /// animation, run the crystal sparkles, apply each player's item changes or bomb trigger, and
    /// check for hits.
    /// </summary>
    void State_Idle (){

		if(!requiredPowerupValidationPass){
			CheckRequiredPowerups();
			
			if(requiredPowerupValidationPass){
				// Stops for this frame if the check has just deactivated the object.
				if(!FPStage.GetActiveSelf(gameObject)){
					return;
				}
			}
		}

		// Box_Start appears to be the animator's neutral entry clip. Leaving it for the clip that
		// matches itemType makes the visible box show the right contents.
		if(animator.GetCurrentAnimatorStateInfo(0).IsName("Box_Start")){
			Action_SetAnimation();
		}

		switch(itemType){
			case FPItemBoxTypes.BOX_CRYSTALS:

				// Wraps effectTimer into the range 0 to 8. A sparkle spawns while the value is
				// below 1, which gives about one sparkle per 8 units of deltaTime.
				effectTimer = (effectTimer + FPStage.deltaTime) % 8;

				if(Mathf.Repeat(effectTimer, 8.0f) < 1.0f){

					Sparkle effectObject = (Sparkle)FPStage.CreateStageObject(Sparkle.classID, position.x + Random.Range(-18, 18), position.y + Random.Range(-18, 18));
					// Clears the sprite before the SparkleSmall animation plays.
					effectObject.spriteRenderer.sprite = null;
					effectObject.animator.Play("SparkleSmall");
				}
			
				break;

			case FPItemBoxTypes.BOX_CRYSTALRING:

				effectTimer = (effectTimer + FPStage.deltaTime) % 8;

				if(Mathf.Repeat(effectTimer, 8.0f) < 1.0f){

					Sparkle effectObject = (Sparkle)FPStage.CreateStageObject(Sparkle.classID, position.x + Random.Range(-18, 18), position.y + Random.Range(-18, 18));
					effectObject.spriteRenderer.sprite = null;
					effectObject.animator.Play("SparkleSmall");
				}
			
				break;

		}

		FPBaseObject otherObject = null;

		// Runs once for each player. Each later player can change the box again, so the last
		// player processed decides the result when players differ.
		while(FPStage.ForEach(FPPlayer.classID, ref otherObject)){

			FPPlayer otherClass = (FPPlayer)otherObject;

			// Skips the remaining players once a state change, such as the bomb countdown, has
			// happened in this frame.
			if(this.state == State_Idle){ //Check if commands weren't executed

				if(itemType == FPItemBoxTypes.BOX_BOMB){
					
					// A bomb box reacts to plain touch through hbTouch, not just to attacks. It
					// enters State_Countdown, and effectTimer is reused there as the countdown.
					if(FPCollision.CheckOOBB(this, hbSolid, otherObject, otherClass.hbTouch, false, false, false)){
						
						effectTimer = 0;
						state = new FPObjectState(State_Countdown);
						animator.Play("BoxBomb_Active", -1, 0);
						FPAudio.PlaySfx(sfxBombActivate);
					}
				}


				//Check collectable status

				if(collectableID > 0){

					FPSaveManager.stageCollectables[FPStage.currentStage.stageID].status = FPSaveManager.ExpandByteArray(FPSaveManager.stageCollectables[FPStage.currentStage.stageID].status, collectableID + 1);

					if(FPSaveManager.stageCollectables[FPStage.currentStage.stageID].status[collectableID - 1] > 0){
						itemType = FPItemBoxTypes.BOX_CRYSTALS;
						animator.Play("BoxCrystals", -1, 0);
					}

				}
				else{

					//Check item alterations

					if(itemType == FPItemBoxTypes.BOX_CRYSTALRING){
						// A normal crystal ring becomes red only when both NO_PETALS and
						// MORE_PETALS are active. Because this branch comes first, a crystal ring
						// never reaches the bomb conversion below.
						if(otherClass.IsPowerupActive(FPPowerup.NO_PETALS) && otherClass.IsPowerupActive(FPPowerup.MORE_PETALS)){
							itemType = FPItemBoxTypes.BOX_REDCRYSTALRING;
							animator.Play("BoxRedCrystalRing", -1, 0);
						}
					}
					else if(otherClass.IsPowerupActive(FPPowerup.ITEMS_TO_BOMBS)){
						// ITEMS_TO_BOMBS turns any other item into a bomb, except crystal rings,
						// red crystal rings and boxes that are already bombs.
						if(itemType != FPItemBoxTypes.BOX_BOMB && itemType != FPItemBoxTypes.BOX_CRYSTALRING && itemType != FPItemBoxTypes.BOX_REDCRYSTALRING){
							itemType = FPItemBoxTypes.BOX_BOMB;
							animator.Play("BoxBomb", -1, 0);
						}
					}
					else if(itemType == FPItemBoxTypes.BOX_PETALS && otherClass.IsPowerupActive(FPPowerup.NO_PETALS)){
						// Petals under NO_PETALS become red crystals when MORE_PETALS is also
						// active, and plain crystals otherwise.
						if(otherClass.IsPowerupActive(FPPowerup.MORE_PETALS)){
							itemType = FPItemBoxTypes.BOX_REDCRYSTALS;
							animator.Play("BoxRedCrystals", -1, 0);
						}
						else{
							itemType = FPItemBoxTypes.BOX_CRYSTALS;
							animator.Play("BoxCrystals", -1, 0);
						}
					}
					else if(itemType == FPItemBoxTypes.BOX_CRYSTALS && otherClass.IsPowerupActive(FPPowerup.MORE_PETALS)){
						itemType = FPItemBoxTypes.BOX_PETALS;
						animator.Play("BoxPetals", -1, 0);
					}
					else if(itemType == FPItemBoxTypes.BOX_CRATE_PETALS && otherClass.IsPowerupActive(FPPowerup.NO_PETALS)){
						itemType = FPItemBoxTypes.BOX_CRATE;
						animator.Play("BoxCrate", -1, 0);
					}
					else if(itemType == FPItemBoxTypes.BOX_CRATE && otherClass.IsPowerupActive(FPPowerup.MORE_PETALS) && !otherClass.IsPowerupActive(FPPowerup.NO_PETALS)){
						itemType = FPItemBoxTypes.BOX_CRATE_PETALS;
						animator.Play("BoxCrate", -1, 0);
					}
					else if(isShield){

						if(otherClass.IsPowerupActive(FPPowerup.RAINBOW_CHARM)){

							// Random.Range with integer arguments excludes the maximum, so the
							// result is 0 to 5 and each of the six cases can be picked.
							switch(Random.Range(0, 6)){
								case 0:
									itemType = FPItemBoxTypes.BOX_WOODSHIELD;
									break;
								case 1:
									itemType = FPItemBoxTypes.BOX_EARTHSHIELD;
									break;
								case 2:
									itemType = FPItemBoxTypes.BOX_WATERSHIELD;
									break;
								case 3:
									itemType = FPItemBoxTypes.BOX_FIRESHIELD;
									break;
								case 4:
									itemType = FPItemBoxTypes.BOX_METALSHIELD;
									break;
								case 5:
									itemType = FPItemBoxTypes.BOX_INVINCIBILITY;
									break;
							}

							Action_SetAnimation();

						}
						else if(otherClass.IsPowerupActive(FPPowerup.WOOD_CHARM)){
							itemType = FPItemBoxTypes.BOX_WOODSHIELD;
							Action_SetAnimation();
						}
						else if(otherClass.IsPowerupActive(FPPowerup.EARTH_CHARM)){
							itemType = FPItemBoxTypes.BOX_EARTHSHIELD;
							Action_SetAnimation();
						}
						else if(otherClass.IsPowerupActive(FPPowerup.WATER_CHARM)){
							itemType = FPItemBoxTypes.BOX_WATERSHIELD;
							Action_SetAnimation();
						}
						else if(otherClass.IsPowerupActive(FPPowerup.FIRE_CHARM)){
							itemType = FPItemBoxTypes.BOX_FIRESHIELD;
							Action_SetAnimation();
						}
						else if(otherClass.IsPowerupActive(FPPowerup.METAL_CHARM)){
							itemType = FPItemBoxTypes.BOX_METALSHIELD;
							Action_SetAnimation();
						}

						// Clears the flag after the first evaluation, so the shield type is chosen
						// once and the rainbow roll is not repeated every frame. A shield box with
						// no charm active keeps its placed type.
						isShield = false;
					}

				}
			}
		}
		
		// Runs after the changes above, so a box that is hit in this frame opens with its updated
		// itemType.
		InteractWithObjects();
		
	}
    
	/// <summary>
	/// Gives out the contents on the frame after BoxHit. Most types move to State_Done at once.
	/// Petals wait until timer passes 4, and the bomb relies on Action_Bomb to change the state.
	/// </summary>
	void State_Open(){
		
		timer += FPStage.deltaTime;
		
		switch(itemType){
				
			case FPItemBoxTypes.BOX_PETALS:
								
							if(timer > 4){
								// Seven petals are spread over the 135-degree arc. The speed
								// argument only scales debris from crate boxes, so here it only
								// matters if that path runs.
								Action_ReleasePetals(7, 6);
								state = new FPObjectState(State_Done);
							}
						
						break;
									
			case FPItemBoxTypes.BOX_CRYSTALS:
			case FPItemBoxTypes.BOX_REDCRYSTALS:
				
						Action_ReleaseCrystals(7, 7);
						state = new FPObjectState(State_Done);
				
					break;
			
			case FPItemBoxTypes.BOX_CRYSTALRING:
			case FPItemBoxTypes.BOX_REDCRYSTALRING:
			
						Action_CrystalRing();
						state = new FPObjectState(State_Done);
						
						break;
						
			case FPItemBoxTypes.BOX_CRATE:
					
						// A crate gives 4 crystals at speed 10, at 22.5, 67.5, 112.5 and 157.5
						// degrees.
						Action_ReleaseCrystals(4, 10);
						state = new FPObjectState(State_Done);
					
					break;
					
			case FPItemBoxTypes.BOX_CRATE_PETALS:
					
						Action_ReleasePetals(4, 10);
						state = new FPObjectState(State_Done);
					
					break;
					
			case FPItemBoxTypes.BOX_WOODSHIELD:
			
							Action_Shield();
							state = new FPObjectState(State_Done);

					break;
					
			case FPItemBoxTypes.BOX_EARTHSHIELD:
			
							Action_Shield();
							state = new FPObjectState(State_Done);
						
						break;
					
			case FPItemBoxTypes.BOX_WATERSHIELD:

							Action_Shield();
							state = new FPObjectState(State_Done);

					break;
					
			case FPItemBoxTypes.BOX_FIRESHIELD:

							Action_Shield();
							state = new FPObjectState(State_Done);

						break;
						
			case FPItemBoxTypes.BOX_METALSHIELD:

							Action_Shield();
							state = new FPObjectState(State_Done);

						break;
						
			case FPItemBoxTypes.BOX_INVINCIBILITY:

							Action_Invincibility();
							state = new FPObjectState(State_Done);

						break;
						
			case FPItemBoxTypes.BOX_BOMB:
					
						// No state change is made here, because Action_Bomb switches to State_Done
						// itself.
						Action_Bomb();
						break;

			case FPItemBoxTypes.BOX_GOLDGEM:
			
						Action_ReleaseGoldGem();
						state = new FPObjectState(State_Done);
				
						break;
		}
	}
	
	/// <summary>
	/// Ramps effectTimer by 0.03 times deltaTime each frame. It reaches 2 after about 67 units of
	/// deltaTime, and the animator speed rises from 0.25 to about 2.25 over that time. Hits are
	/// still checked, so an attack can open the bomb before the countdown ends.
	/// </summary>
	void State_Countdown(){

		if(effectTimer > 2){
			animator.SetSpeed(1);
			BoxHit();
			// This comes after BoxHit, so it replaces the ALWAYS_ACTIVE mode that BoxHit just set.
			activationMode = FPActivationMode.XY_RANGE;
		}
		else{
			effectTimer += 0.03f * FPStage.deltaTime;
			animator.SetSpeed(0.25f + effectTimer);
		}

		InteractWithObjects();
	}
	
	void State_Done(){

		// After the box has opened, its mode returns to XY_RANGE once it is out of range and its
		// animation has finished, or once the animator is disabled.
		if(activationMode == FPActivationMode.ALWAYS_ACTIVE){
			if(!FPStage.IsStageObjectInRange(this)){
				if(!animator.enabled || (animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1.0f)){
					animator.enabled = false;
					activationMode = FPActivationMode.XY_RANGE;
				}
			}
		}

		if(shakeTimer > 0){
			shakeTimer -= FPStage.deltaTime;
			// Jitters the box around its stored origin by up to half the remaining shakeTimer. For
			// example, shakeTimer 10 gives offsets between -5 and 5.
			position.x = originX + Random.Range(shakeTimer * -0.5f, shakeTimer * 0.5f);
			position.y = originY + Random.Range(shakeTimer * -0.5f, shakeTimer * 0.5f);
		}

		// Only the five elemental shield types advance timer here. All other types stay below 30
		// and never reach the grant below.
		if(timer < 30){

			if(
				(
					itemType == FPItemBoxTypes.BOX_WOODSHIELD
					|| itemType == FPItemBoxTypes.BOX_EARTHSHIELD
					|| itemType == FPItemBoxTypes.BOX_WATERSHIELD
					|| itemType == FPItemBoxTypes.BOX_FIRESHIELD
					|| itemType == FPItemBoxTypes.BOX_METALSHIELD
				)
			){
				timer += FPStage.deltaTime;
			}

		}
		
		// Runs once: setting timer to 300 closes the window from 30 to 300 on the same frame.
		if(timer >= 30 && timer < 300){
			
			timer = 300;

			FPPlayer player = GetPlayerFromTargetObject();
			if(player != null){
				
				// Shield recovery is 2, plus the number of strong-shield potions, plus 3 with the
				// STRONG_SHIELDS powerup. The result is capped at twice healthMax. For example, 1
				// potion with the powerup gives 6, and with healthMax 7 a shield of 10 rises to
				// 14, the cap.
				int shieldRecovery = (2 + player.potions[FPSaveManager.POTION_STRONG_SHIELDS]);

				if(player.IsPowerupActive(FPPowerup.STRONG_SHIELDS)){
					shieldRecovery += 3;
				}

				player.shieldHealth = Mathf.Min(player.shieldHealth + shieldRecovery, (int)player.healthMax * 2);

				switch(itemType){
					
					case FPItemBoxTypes.BOX_WOODSHIELD:
						player.shieldID = 0;
						break;

					case FPItemBoxTypes.BOX_EARTHSHIELD:
						player.shieldID = 1;
						break;

					case FPItemBoxTypes.BOX_WATERSHIELD:
						player.shieldID = 2;
						break;

					case FPItemBoxTypes.BOX_FIRESHIELD:
						player.shieldID = 3;
						break;

					case FPItemBoxTypes.BOX_METALSHIELD:
						player.shieldID = 4;
						break;

				}
				
				ShieldHit shieldHitClass = (ShieldHit)FPStage.CreateStageObject(ShieldHit.classID, player.position.x, player.position.y);
				shieldHitClass.SetParentObject(player);
				shieldHitClass.remainingDuration = 15;
								
				// shieldID is 0 to 4 here, because only the five elemental types reach this code,
				// so sfxShield needs at least five clips.
				FPAudio.PlaySfx(sfxShield[player.shieldID]);
			}
		}
		
		return;
	}
	
	/// <summary>
	/// Plays the closed, idle animation for itemType. Red crystals and red crystal rings have no
	/// case here, so the animator is left unchanged for them.
	/// </summary>
	void Action_SetAnimation(){
		
		switch(itemType){

			case FPItemBoxTypes.BOX_PETALS:

						animator.Play("BoxPetals", -1, 0);
						return;

			case FPItemBoxTypes.BOX_CRYSTALS:

						animator.Play("BoxCrystals", -1, 0);
						return;

			case FPItemBoxTypes.BOX_CRYSTALRING:

						animator.Play("BoxCrystalRing", -1, 0);
						return;

			case FPItemBoxTypes.BOX_CRATE:

						animator.Play("BoxCrate", -1, 0);
						return;

			case FPItemBoxTypes.BOX_CRATE_PETALS:

						animator.Play("BoxCrate", -1, 0);
						return;

			case FPItemBoxTypes.BOX_WOODSHIELD:
			
						animator.Play("BoxWoodShield", -1, 0);
						return;

			case FPItemBoxTypes.BOX_EARTHSHIELD:
			
						animator.Play("BoxEarthShield", -1, 0);
						return;

			case FPItemBoxTypes.BOX_WATERSHIELD:
			
						animator.Play("BoxWaterShield", -1, 0);
						return;

			case FPItemBoxTypes.BOX_FIRESHIELD:
			
						animator.Play("BoxFireShield", -1, 0);
						return;

			case FPItemBoxTypes.BOX_METALSHIELD:
			
						animator.Play("BoxMetalShield", -1, 0);
						return;

			case FPItemBoxTypes.BOX_INVINCIBILITY:
			
						animator.Play("BoxInvincibility", -1, 0);
						return;

			case FPItemBoxTypes.BOX_BOMB:
			
						animator.Play("BoxBomb", -1, 0);
						return;

			case FPItemBoxTypes.BOX_GOLDGEM:
			
						animator.Play("BoxGoldGem", -1, 0);
						return;

		}
		
	}
	
	/// <summary>
	/// Spreads amount petals evenly from 22.5 to 157.5 degrees, offset by the box's z rotation.
	/// With amount 7 the step is 22.5, and with amount 4 it is 45. Petals always launch at speed 4.
	/// </summary>
	void Action_ReleasePetals(int amount, float speed){
		
		ItemPetal objectClass = null;

		float angle = 22.5f;

		while(angle <= 157.5f){

			objectClass = (ItemPetal)FPStage.CreateStageObject(ItemPetal.classID, position.x, position.y);
			// Puts each petal on the box's layer.
			objectClass.gameObject.layer = this.gameObject.layer;
			
			objectClass.state = new FPObjectState(objectClass.State_Released);
			
			objectClass.velocity.x = Mathf.Cos((base.transform.eulerAngles.z + angle) * (Mathf.PI/180)) * 4;
			objectClass.velocity.y = Mathf.Sin((base.transform.eulerAngles.z + angle) * (Mathf.PI/180)) * 4;
		
			angle += 135.0f/(amount - 1);
			
		}

		// Only a crate with petals adds glass: two pieces at each of 7 angles. The piece at radius
		// 4 moves at two thirds of speed, and the piece at radius 8 at four thirds, each with an
		// integer jitter from -3 to 2.
		if(itemType == FPItemBoxTypes.BOX_CRATE_PETALS){

			if(debrisSprites != null && debrisSprites.texture != null){

				Glass otherClass;

				for (angle = 22.5f; angle <= 157.5f; angle += 22.5f){

					otherClass = (Glass)FPStage.CreateStageObject(Glass.classID, position.x + Mathf.Cos((base.transform.eulerAngles.z + angle) * (Mathf.PI/180)) * 4, position.y + Mathf.Sin((base.transform.eulerAngles.z + angle) * (Mathf.PI/180)) * 4);

					otherClass.velocity.x = Mathf.Cos((base.transform.eulerAngles.z + angle) * (Mathf.PI/180)) * speed * .666666f + Random.Range(-3,3);
					otherClass.velocity.y = Mathf.Sin((base.transform.eulerAngles.z + angle) * (Mathf.PI/180)) * speed * .666666f + Random.Range(-3,3);
					otherClass.gravityStrength = -0.7f;
					otherClass.debrisSprite = debrisSprites;
			
					otherClass = (Glass)FPStage.CreateStageObject(Glass.classID, position.x + Mathf.Cos((base.transform.eulerAngles.z + angle) * (Mathf.PI/180)) * 8, position.y + Mathf.Sin((base.transform.eulerAngles.z + angle) * (Mathf.PI/180)) * 8);
					
					otherClass.velocity.x = Mathf.Cos((base.transform.eulerAngles.z + angle) * (Mathf.PI/180)) * speed * 1.333333f + Random.Range(-3,3);
					otherClass.velocity.y = Mathf.Sin((base.transform.eulerAngles.z + angle) * (Mathf.PI/180)) * speed * 1.333333f + Random.Range(-3,3);
					otherClass.gravityStrength = -0.7f;
					otherClass.debrisSprite = debrisSprites;

				}

			}

		}
		
	}
	
	/// <summary>
	/// Releases amount crystals over the same 22.5 to 157.5 degree arc, each spawned 6 units out
	/// and moving at speed. When debris sprites exist, each crystal angle adds two glass pieces,
	/// and a second pass adds 14 more pieces at fixed 22.5-degree steps. Crystals with amount 7
	/// therefore get 14 plus 14 pieces of glass.
	/// </summary>
	void Action_ReleaseCrystals(int amount, float speed){
		
		ItemCrystal objectClass = null;
		
		float angle = 22.5f;

		while(angle <= 157.5f){
			
			objectClass = (ItemCrystal)FPStage.CreateStageObject(ItemCrystal.classID, position.x + Mathf.Cos((base.transform.eulerAngles.z + angle) * (Mathf.PI/180)) * 6, position.y + Mathf.Sin((base.transform.eulerAngles.z + angle) * (Mathf.PI/180)) * 6);
			
			objectClass.state = new FPObjectState(objectClass.State_Released);
			
			objectClass.velocity.x = Mathf.Cos((base.transform.eulerAngles.z + angle) * (Mathf.PI/180)) * speed;
			objectClass.velocity.y = Mathf.Sin((base.transform.eulerAngles.z + angle) * (Mathf.PI/180)) * speed;

			if(debrisSprites != null && debrisSprites.texture != null){

				Glass otherClass;
				
				otherClass = (Glass)FPStage.CreateStageObject(Glass.classID, position.x + Mathf.Cos((base.transform.eulerAngles.z + angle) * (Mathf.PI/180)) * 4, position.y + Mathf.Sin((base.transform.eulerAngles.z + angle) * (Mathf.PI/180)) * 4);
				
				otherClass.velocity.x = Mathf.Cos((base.transform.eulerAngles.z + angle) * (Mathf.PI/180)) * speed * .666666f + Random.Range(-3,3);
				otherClass.velocity.y = Mathf.Sin((base.transform.eulerAngles.z + angle) * (Mathf.PI/180)) * speed * .666666f + Random.Range(-3,3);
				otherClass.gravityStrength = -0.7f;
				otherClass.debrisSprite = debrisSprites;
				
				otherClass = (Glass)FPStage.CreateStageObject(Glass.classID, position.x + Mathf.Cos((base.transform.eulerAngles.z + angle) * (Mathf.PI/180)) * 8, position.y + Mathf.Sin((base.transform.eulerAngles.z + angle) * (Mathf.PI/180)) * 8);
				
				otherClass.velocity.x = Mathf.Cos((base.transform.eulerAngles.z + angle) * (Mathf.PI/180)) * speed * 1.333333f + Random.Range(-3,3);
				otherClass.velocity.y = Mathf.Sin((base.transform.eulerAngles.z + angle) * (Mathf.PI/180)) * speed * 1.333333f + Random.Range(-3,3);
				otherClass.gravityStrength = -0.7f;
				otherClass.debrisSprite = debrisSprites;			

			}

			angle += 135.0f/(amount - 1);

		}
		
		// Resets the angle, which the first loop left past 157.5, before the fixed-step debris
		// pass.
		angle = 22.5f;

		if(debrisSprites != null && debrisSprites.texture != null){

			while(angle <= 157.5f){
							
				Glass otherClass;

				otherClass = (Glass)FPStage.CreateStageObject(Glass.classID, position.x + Mathf.Cos((base.transform.eulerAngles.z + angle) * (Mathf.PI/180)) * 4, position.y + Mathf.Sin((base.transform.eulerAngles.z + angle) * (Mathf.PI/180)) * 4);
				
				otherClass.velocity.x = Mathf.Cos((base.transform.eulerAngles.z + angle) * (Mathf.PI/180)) * speed * .666666f + Random.Range(-3,3);
				otherClass.velocity.y = Mathf.Sin((base.transform.eulerAngles.z + angle) * (Mathf.PI/180)) * speed * .666666f + Random.Range(-3,3);
				otherClass.gravityStrength = -0.7f;
				otherClass.debrisSprite = debrisSprites;
				
				otherClass = (Glass)FPStage.CreateStageObject(Glass.classID, position.x + Mathf.Cos((base.transform.eulerAngles.z + angle) * (Mathf.PI/180)) * 8, position.y + Mathf.Sin((base.transform.eulerAngles.z + angle) * (Mathf.PI/180)) * 8);
				
				otherClass.velocity.x = Mathf.Cos((base.transform.eulerAngles.z + angle) * (Mathf.PI/180)) * speed * 1.333333f + Random.Range(-3,3);
				otherClass.velocity.y = Mathf.Sin((base.transform.eulerAngles.z + angle) * (Mathf.PI/180)) * speed * 1.333333f + Random.Range(-3,3);
				otherClass.gravityStrength = -0.7f;
				otherClass.debrisSprite = debrisSprites;

				angle += 22.5f;
				
			}
		}
		
	}

	/// <summary>
	/// Launches a single gold gem straight up relative to the box's rotation, at speed 7 and 6
	/// units out, carrying this box's collectableID.
	/// </summary>
	void Action_ReleaseGoldGem(){

		ItemGoldGem objectClass = null;

		float angle = 90.0f;

		objectClass = (ItemGoldGem)FPStage.CreateStageObject(ItemGoldGem.classID, position.x + Mathf.Cos((base.transform.eulerAngles.z + angle) * (Mathf.PI/180)) * 6, position.y + Mathf.Sin((base.transform.eulerAngles.z + angle) * (Mathf.PI/180)) * 6);
			
		objectClass.state = new FPObjectState(objectClass.State_Released);
			
		objectClass.velocity.x = Mathf.Cos((base.transform.eulerAngles.z + angle) * (Mathf.PI/180)) * 7;
		objectClass.velocity.y = Mathf.Sin((base.transform.eulerAngles.z + angle) * (Mathf.PI/180)) * 7;

		objectClass.collectableID = collectableID;

		// Debris runs from 20 to 160 degrees in steps of 20, which gives 8 angles and 16 pieces,
		// each angle with a random base speed from 6 to 9.
		angle = 20;
		
		if(debrisSprites != null && debrisSprites.texture != null){

			while(angle <= 160.0f){
							
				Glass otherClass;

				float tmpSpeed = 6.0f + Random.Range(0.0f, 3.0f);

				otherClass = (Glass)FPStage.CreateStageObject(Glass.classID, position.x + Mathf.Cos((base.transform.eulerAngles.z + angle) * (Mathf.PI/180)) * 4, position.y + Mathf.Sin((base.transform.eulerAngles.z + angle) * (Mathf.PI/180)) * 4);
				
				otherClass.velocity.x = Mathf.Cos((base.transform.eulerAngles.z + angle) * (Mathf.PI/180)) * tmpSpeed * .666666f + Random.Range(-3,3);
				otherClass.velocity.y = Mathf.Sin((base.transform.eulerAngles.z + angle) * (Mathf.PI/180)) * tmpSpeed * .666666f + Random.Range(-3,3);
				otherClass.gravityStrength = -0.7f;
				otherClass.debrisSprite = debrisSprites;
				
				otherClass = (Glass)FPStage.CreateStageObject(Glass.classID, position.x + Mathf.Cos((base.transform.eulerAngles.z + angle) * (Mathf.PI/180)) * 8, position.y + Mathf.Sin((base.transform.eulerAngles.z + angle) * (Mathf.PI/180)) * 8);
				
				otherClass.velocity.x = Mathf.Cos((base.transform.eulerAngles.z + angle) * (Mathf.PI/180)) * tmpSpeed * 1.333333f + Random.Range(-3,3);
				otherClass.velocity.y = Mathf.Sin((base.transform.eulerAngles.z + angle) * (Mathf.PI/180)) * tmpSpeed * 1.333333f + Random.Range(-3,3);
				otherClass.gravityStrength = -0.7f;
				otherClass.debrisSprite = debrisSprites;

				angle += 20;
				
			}
		}
		
	}
	
	/// <summary>
	/// Spawns a line pulse that spawns crystals, with a maximum radius of 120 and a width of 12,
	/// then starts a shake of strength 15 that State_Done plays around the current position.
	/// </summary>
	void Action_CrystalRing(){
		
		LinePulse effectObject = (LinePulse)FPStage.CreateStageObject(LinePulse.classID, position.x, position.y);
		
		effectObject.spawnCrystals = true;
		effectObject.maxRadius = 120;
		effectObject.line.startWidth = 12;
		effectObject.line.endWidth = 12;
		
		originX = position.x;
		originY = position.y;
		
		shakeTimer = 15;
		
	}
	
	/// <summary>
	/// Gives the breaker a shield orb, spawned 60 units above the box and showing the element of
	/// itemType. The orb is skipped if no player is found, but the glass burst of 7 angles and 14
	/// pieces happens either way.
	/// </summary>
	void Action_Shield(){
		
		FPPlayer playerClass = GetPlayerFromTargetObject();
		
		if(playerClass != null){
			
			ShieldOrb objectClass = (ShieldOrb)FPStage.CreateStageObject(ShieldOrb.classID, position.x, position.y + 60);

			objectClass.spawnLocation = this;
			objectClass.parentObject = playerClass;
			
			switch(itemType){

				case FPItemBoxTypes.BOX_WOODSHIELD:

							objectClass.animator.Play("Wood", 0, 0);
							break;

				case FPItemBoxTypes.BOX_EARTHSHIELD:
				
							objectClass.animator.Play("Earth", 0, 0);
							break;

				case FPItemBoxTypes.BOX_WATERSHIELD:
				
							objectClass.animator.Play("Water", 0, 0);
							break;

				case FPItemBoxTypes.BOX_FIRESHIELD:
				
							objectClass.animator.Play("Fire", 0, 0);
							break;

				case FPItemBoxTypes.BOX_METALSHIELD:
				
							objectClass.animator.Play("Metal", 0, 0);
							break;
			}
            
		}


		Glass debrisClass;

		for (float angle = 22.5f; angle <= 157.5f; angle += 22.5f){

			if(debrisSprites != null && debrisSprites.texture != null){

				debrisClass = (Glass)FPStage.CreateStageObject(Glass.classID, position.x + Mathf.Cos((base.transform.eulerAngles.z + angle) * (Mathf.PI/180)) * 4, position.y + Mathf.Sin((base.transform.eulerAngles.z + angle) * (Mathf.PI/180)) * 4);
		
				debrisClass.velocity.x = Mathf.Cos((base.transform.eulerAngles.z + angle) * (Mathf.PI/180)) * 4 + Random.Range(-3,3);
				debrisClass.velocity.y = Mathf.Sin((base.transform.eulerAngles.z + angle) * (Mathf.PI/180)) * 4 + Random.Range(-3,3);
				debrisClass.gravityStrength = -0.7f;
				debrisClass.debrisSprite = debrisSprites;
	
				debrisClass = (Glass)FPStage.CreateStageObject(Glass.classID, position.x + Mathf.Cos((base.transform.eulerAngles.z + angle) * (Mathf.PI/180)) * 8, position.y + Mathf.Sin((base.transform.eulerAngles.z + angle) * (Mathf.PI/180)) * 8);
				
				debrisClass.velocity.x = Mathf.Cos((base.transform.eulerAngles.z + angle) * (Mathf.PI/180)) * 8 + Random.Range(-3,3);
				debrisClass.velocity.y = Mathf.Sin((base.transform.eulerAngles.z + angle) * (Mathf.PI/180)) * 8 + Random.Range(-3,3);
				debrisClass.gravityStrength = -0.7f;
				debrisClass.debrisSprite = debrisSprites;
	
			}

		}
		
		return;
	}
	
	/// <summary>
	/// Raises the player's invincibility and flash time to at least 1200, then adds two stars with
	/// rotations 0 and 180. The stars start at (-100, -100) and are parented to the player.
	/// </summary>
	void Action_Invincibility(){
		
		FPPlayer playerClass = GetPlayerFromTargetObject();
		
		if(playerClass != null){
			
			playerClass.invincibilityTime = Mathf.Max(playerClass.invincibilityTime, 1200);
			playerClass.flashTime = Mathf.Max(playerClass.flashTime, 1200);
			
			InvincibilityStar objectClass = (InvincibilityStar)FPStage.CreateStageObject(InvincibilityStar.classID, -100, -100);
			objectClass.parentObject = playerClass;
			
			
			objectClass = (InvincibilityStar)FPStage.CreateStageObject(InvincibilityStar.classID, -100, -100);
			objectClass.parentObject = playerClass;
			objectClass.rotation = 180;
			
		}

		return;
	}
	
	/// <summary>
	/// Creates a big explosion at the box, moves to State_Done, raises camera shake to at least 15,
	/// and releases 3 crystals at 45, 90 and 135 degrees, at speed 6, with glass.
	/// </summary>
	void Action_Bomb(){
		
		// This big explosion is a BigExplosion object, which InteractWithObjects treats as a hit
		// on other item boxes once its currentParticle passes 6, unless it is non-damaging.
		FPStage.CreateStageObject(BigExplosion.classID, position.x, position.y);
		
		effectTimer = 0;
		state = new FPObjectState(State_Done);

		FPCamera.stageCamera.screenShake = Mathf.Max(FPCamera.stageCamera.screenShake, 15);
		
		Glass debrisClass;

		for(float angle = 45.0f; angle <= 135.0f; angle += 45.0f){

			ItemCrystal objectClass = (ItemCrystal)FPStage.CreateStageObject(ItemCrystal.classID, position.x + Mathf.Cos((base.transform.eulerAngles.z + angle) * (Mathf.PI/180)) * 6, position.y + Mathf.Sin((base.transform.eulerAngles.z + angle) * (Mathf.PI/180)) * 6);
			
			objectClass.state = new FPObjectState(objectClass.State_Released);
			
			objectClass.velocity.x = Mathf.Cos((base.transform.eulerAngles.z + angle) * (Mathf.PI/180)) * 6;
			objectClass.velocity.y = Mathf.Sin((base.transform.eulerAngles.z + angle) * (Mathf.PI/180)) * 6;

			if(debrisSprites != null && debrisSprites.texture != null){

				debrisClass = (Glass)FPStage.CreateStageObject(Glass.classID, position.x + Mathf.Cos((base.transform.eulerAngles.z + angle) * (Mathf.PI/180)) * 4, position.y + Mathf.Sin((base.transform.eulerAngles.z + angle) * (Mathf.PI/180)) * 4);
				
				debrisClass.velocity.x = Mathf.Cos((base.transform.eulerAngles.z + angle) * (Mathf.PI/180)) * 4 + Random.Range(-3,3);
				debrisClass.velocity.y = Mathf.Sin((base.transform.eulerAngles.z + angle) * (Mathf.PI/180)) * 4 + Random.Range(-3,3);
				debrisClass.gravityStrength = -0.7f;
				debrisClass.debrisSprite = debrisSprites;
				
				debrisClass = (Glass)FPStage.CreateStageObject(Glass.classID, position.x + Mathf.Cos((base.transform.eulerAngles.z + angle) * (Mathf.PI/180)) * 8, position.y + Mathf.Sin((base.transform.eulerAngles.z + angle) * (Mathf.PI/180)) * 8);
				
				debrisClass.velocity.x = Mathf.Cos((base.transform.eulerAngles.z + angle) * (Mathf.PI/180)) * 8 + Random.Range(-3,3);
				debrisClass.velocity.y = Mathf.Sin((base.transform.eulerAngles.z + angle) * (Mathf.PI/180)) * 8 + Random.Range(-3,3);
				debrisClass.gravityStrength = -0.7f;
				debrisClass.debrisSprite = debrisSprites;

			}

		}
		
		return;
	}
    
    
	void Action_PlaySound(AudioClip sfx){
		
		FPAudio.PlaySfx(sfx);
		
		return;
	}
	
	/// <summary>
	/// Returns targetObject when it is a player. Otherwise it falls back to the nearest player
	/// within 1600 units, which may be null, so callers must check the result.
	/// </summary>
	FPPlayer GetPlayerFromTargetObject(){

		FPPlayer objectClass = targetObject as FPPlayer;

		if(objectClass != null){
			return objectClass;
		}
        objectClass = FPStage.FindNearestPlayer(this, 1600.0f);

		return objectClass;
	}


    /// <summary>
    /// Decides once whether the box may exist. With no required powerup, it passes. If any player
    /// found has the powerup, it passes and stays visible. If players were found but none has it,
    /// it passes, sets NEVER_ACTIVE and deactivates the object, calling OnDeactivation only if it
    /// was active.
    /// </summary>
    void CheckRequiredPowerups(){

    	if(requiredPowerupValidationPass){
    		return;
    	}

    	if(requiredPowerup != FPPowerup.NONE){

    		FPPlayer playerClass = null;

    		List<FPPlayer> players = FPStage.FindFPPlayers(true);
    		
    		// With no players found, playerClass stays null and the flag stays false, so the test
    		// is repeated on a later call.
    		if(players != null){
    			for(int i = 0; (!requiredPowerupValidationPass && (i < players.Count)); i++){
    				
    				playerClass = players[i];
    
    				if(playerClass.IsPowerupActive(requiredPowerup)){
    					requiredPowerupValidationPass = true;
    				}
    			}
    		}
    	
    		// playerClass is non-null exactly when at least one player was examined, so an empty
    		// list never hides the box.
    		if(playerClass != null && !requiredPowerupValidationPass){
				requiredPowerupValidationPass = true;

    			bool wasActive = FPStage.GetActiveSelf(gameObject);

    			activationMode = FPActivationMode.NEVER_ACTIVE;
    			FPStage.SetActiveSafe(gameObject, false);

    			if(wasActive){
    				OnDeactivation();
    			}

    		}

    	}
    	else{
    		requiredPowerupValidationPass = true;
    	}

    }

}
