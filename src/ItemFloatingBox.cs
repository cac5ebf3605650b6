/*
 * A floating item box that blocks players as a solid until it is hit by a player's attack hitbox,
 * a BoostExplosion or an Explosion. BoxHit plays the opening animation and sounds for itemType and
 * switches to State_Open. State_Open releases the contents once: a petal fan after a short delay,
 * or a crystal fan with glass debris at once, or a crystal-spawning LinePulse ring. State_Done
 * then returns the box to range-based activation. Crystal and ring boxes sparkle while idle.
 */
using UnityEngine;

public class ItemFloatingBox : FPBaseObject {

	[Header("Item Box Settings")]
	public FPItemFloatingBoxTypes itemType;

	//Misc. object vars
	private FPObjectState state;
	public static int classID = -1;

	//Misc. object memory
	private Animator animator;
	private FPHitBox hbTouch;
	private float timer;
	private float effectTimer;

	[Header("Sfx Settings")]
	public AudioClip sfxItemFloatingBoxGet;
	public AudioClip sfxGlass;

	[Header("Debris Sprites")]
	public Sprite debrisSprites;

	void Start () {
		state = new FPObjectState(State_Idle);
		// Box is 40 wide and 40 tall, reaching 4 units further below centre than above.
		hbTouch.left = -20;
		hbTouch.top = 16;
		hbTouch.right = 20;
		hbTouch.bottom = -24;
		hbTouch.enabled = true;
		animator = GetComponent<Animator>();
		//Do not remove this. This will register the object.
		base.Start();
		classID = FPStage.RegisterObjectType(this, this.GetType(), FPObjectDrawOrder.ITEM_0);
		objectID = classID;
	}

	/// <summary>
	/// Resets all static variables.
	/// </summary>
	public override void ResetStaticVars(){
		base.ResetStaticVars();
		classID = -1;
	}
	
	// Update is called once per frame
	void Update () {
		if(state != null){state();}
	}

	/// <summary>
	/// ALWAYS_ACTIVE lets the opening animation and the release finish off screen; State_Done
	/// undoes it. A type not in the switch plays no animation or sound but still opens.
	/// </summary>
	private void BoxHit(){
		activationMode = FPActivationMode.ALWAYS_ACTIVE;
		switch(itemType){
			case FPItemFloatingBoxTypes.BOX_PETALS:
				animator.Play("BoxPetals_Open", -1, 0f);
				FPAudio.PlaySfx(sfxItemFloatingBoxGet);
			break;
			
			case FPItemFloatingBoxTypes.BOX_CRYSTALS:
				animator.Play("BoxCrystals_Open", -1, 0f);
				FPAudio.PlaySfx(sfxGlass);
				FPAudio.PlaySfx(sfxItemFloatingBoxGet);
			break;
			
			case FPItemFloatingBoxTypes.BOX_CRYSTALRING:
				animator.Play("BoxCrystalRing_Open", 0, 0f);
				FPAudio.PlaySfx(sfxGlass);
				FPAudio.PlaySfx(sfxItemFloatingBoxGet);
			break;
		}
		//Set state to Open.
		timer = 0f; //Reset timer.
		// State_Open measures the petal delay from this reset.
		state = new FPObjectState(State_Open);
	}

	/// <summary>
	/// Waiting for the player to tap it.
	/// </summary>
	private void State_Idle(){
		switch(itemType){
			case FPItemFloatingBoxTypes.BOX_CRYSTALS:
				// effectTimer wraps at 8, so a sparkle spawns only while it is below 1. At a
				// deltaTime of 1 that is one frame in every 8.
				effectTimer = (effectTimer + FPStage.deltaTime) % 8f;
				if(Mathf.Repeat(effectTimer, 8f) < 1f){
					Sparkle s = (Sparkle)FPStage.CreateStageObject(Sparkle.classID, position.x+Random.Range (-18f, 18f), position.y+Random.Range (-18f, 18f));
					s.spriteRenderer.sprite = null;
					s.animator.Play ("SparkleSmall");
				}
			break;
			case FPItemFloatingBoxTypes.BOX_CRYSTALRING:
				effectTimer = (effectTimer + FPStage.deltaTime) % 8f;
				if(Mathf.Repeat(effectTimer, 8f) < 1f){
					Sparkle s = (Sparkle)FPStage.CreateStageObject(Sparkle.classID, position.x+Random.Range (-18f, 18f), position.y+Random.Range (-18f, 18f));
					s.spriteRenderer.sprite = null;
					s.animator.Play ("SparkleSmall");
				}
			break;
		}
		//Check for player interaction.
		FPBaseObject baseObject = null;
		while(FPStage.ForEach(FPPlayer.classID, ref baseObject)){
			FPPlayer player = (FPPlayer)baseObject;
			// Once BoxHit changes state, later players in the same pass no longer hit or collide
			// with the box.
			if(state == new FPObjectState(State_Idle)){
				//Attack check.
				if(FPCollision.CheckOOBB(this, hbTouch, player, player.hbAttack, false, false, false)){
					BoxHit();
				} else {
					//Solid check.
					bool enableEffects = player.state != new FPObjectState(player.State_Lilac_DragonBoostPt2);
					switch(FPCollision.SolidAABB(this, hbTouch, player, player.hbTouch, true, enableEffects, false, false)){
						case FPCollision.SIDE_TOP:
							// Landing: only while falling or at rest. The player is put on a flat
							// ground with vertical speed zeroed.
							if(enableEffects && player.velocity.y <= 0f){
								player.onGround = true;
								player.groundAngle = 0f;
								player.mustRotate = true;
								player.velocity.y = 0f;
							}
						break;
						case FPCollision.SIDE_LEFT:
							// Walking into the left face while moving right stops horizontal
							// motion, and ground speed too if grounded.
							if(enableEffects && player.velocity.x > 0f){
								player.velocity.x = 0f;
								if(player.onGround){
									player.groundVel = 0f;
								}
							}
						break;
						case FPCollision.SIDE_RIGHT:
							if(enableEffects && player.velocity.x < 0f){
								player.velocity.x = 0f;
								if(player.onGround){
									player.groundVel = 0f;
								}
							}
						break;
						case FPCollision.SIDE_BOTTOM:
							// Head bump: only upward motion is cancelled.
							if(enableEffects && player.velocity.y > 0f){
								player.velocity.y = 0f;
							}
						break;
					}
				}
			}
		}
		//Check for boost explosion.
		baseObject = null;
		// Explosion checks do not look at state, so they run in every state that calls this
		// method.
		while(FPStage.ForEach(BoostExplosion.classID, ref baseObject)){
			BoostExplosion boostExplosion = (BoostExplosion)baseObject;
			if(FPCollision.CheckOOBB(this, hbTouch, baseObject, boostExplosion.hbAttack, false, false, false)){
			BoxHit();
			}
		}
		//Check for explosion.
		baseObject = null;
		while(FPStage.ForEach(Explosion.classID, ref baseObject)){
			Explosion explosion = (Explosion)baseObject;
			if(FPCollision.CheckOOBB(this, hbTouch, baseObject, explosion.hbTouch, false, false, false)){
			BoxHit();
			}
		}
	}

	/// <summary>
	/// Break Open and give the item.
	/// </summary>
	private void State_Open(){
		timer += FPStage.deltaTime;
		switch(itemType){
			case FPItemFloatingBoxTypes.BOX_PETALS:
				// Petals wait until timer passes 4. The other types release on the first Open
				// frame.
				if(timer > 4f){
					Action_ReleasePetals();
					state = new FPObjectState(State_Done);
				}
			break;
			case FPItemFloatingBoxTypes.BOX_CRYSTALS:
				Action_ReleaseCrystals();
				state = new FPObjectState(State_Done);
			break;
			case FPItemFloatingBoxTypes.BOX_CRYSTALRING:
				Action_CrystalRing();
				state = new FPObjectState(State_Done);
			break;
		}
	}

	private void State_Done(){
		//Disable animator when out of view.
		if(activationMode == FPActivationMode.ALWAYS_ACTIVE && !FPStage.IsStageObjectInRange(this)){
			animator.enabled = false;
			activationMode = FPActivationMode.XY_RANGE;
		}
	}

	/// <summary>
	/// Releases the petals.
	/// </summary>
	private void Action_ReleasePetals(){
		// i takes 22.5, 45 … 157.5, giving 7 petals across the upper half-circle relative to the
		// box's z rotation. At z=0 and i=90 the velocity is (0,4), straight up.
		for(float i=22.5f;i<=157.5f;i+=22.5f){
			ItemPetal p = (ItemPetal)FPStage.CreateStageObject(ItemPetal.classID, position.x, position.y);
			// Petals take the box's layer.
			p.gameObject.layer = this.gameObject.layer;
			p.state = new FPObjectState(p.State_Released);
			p.velocity.x = Mathf.Cos((this.transform.eulerAngles.z+i)*Mathf.Deg2Rad)*4f;
			p.velocity.y = Mathf.Sin((this.transform.eulerAngles.z+i)*Mathf.Deg2Rad)*4f;
		}
	}
	/// <summary>
	/// Releases the crystals.
	/// </summary>
	private void Action_ReleaseCrystals(){
for(float i=22.5f;i<=157.5f;i+=22.5f){
	// Each crystal starts 6 units out along its angle at speed 6. The glass piece moves at speed 3
	// plus up to ±3 of random jitter per axis.
	ItemCrystal c = (ItemCrystal)FPStage.CreateStageObject(ItemCrystal.classID, position.x+(Mathf.Cos((this.transform.eulerAngles.z+i)*Mathf.Deg2Rad)*6f), position.y+(Mathf.Sin((this.transform.eulerAngles.z+i)*Mathf.Deg2Rad)*6f));
	c.state = new FPObjectState(c.State_Released);
	c.velocity.x = Mathf.Cos((this.transform.eulerAngles.z+i)*Mathf.Deg2Rad)*6f;
	c.velocity.y = Mathf.Sin((this.transform.eulerAngles.z+i)*Mathf.Deg2Rad)*6f;

	Glass gl = (Glass)FPStage.CreateStageObject(Glass.classID, position.x, position.y);
	gl.velocity.x = Mathf.Cos((this.transform.eulerAngles.z+i)*Mathf.Deg2Rad)*3f+Random.Range(-3f, 3f);
	gl.velocity.y = Mathf.Sin((this.transform.eulerAngles.z+i)*Mathf.Deg2Rad)*3f+Random.Range(-3f, 3f);
	gl.gravityStrength = -0.7f;
	gl.debrisSprite = debrisSprites;
}
	}

	/// <summary>
	/// One pulse of radius 120 and width 12, with spawnCrystals set, replaces direct crystal
	/// spawning.
	/// </summary>
	private void Action_CrystalRing(){
		LinePulse p = (LinePulse)FPStage.CreateStageObject(LinePulse.classID, position.x, position.y);
		p.spawnCrystals = true;
		p.maxRadius = 120f;
		p.line.startWidth = 12f;
		p.line.endWidth = 12f;
	}
}
