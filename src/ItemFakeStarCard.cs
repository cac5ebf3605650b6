/*
 * A decoy stage-clear card that stages a fake clear when a player touches it and then hands
 * control back. Touching it in State_Idle stops stage time, moves the HUD out and puts the player
 * in the victory pose. State_Collected then follows genericTimer through fixed thresholds: the
 * card vanishes in smoke, an alarm plays, the camera shakes, and finally time and the HUD are
 * restored. If the current player's character is listed in replaceWithRealCard, the object swaps
 * itself for an ItemStarCard instead. Update runs the state delegate only once stage objects are
 * registered.
 */
using UnityEngine;

public class ItemFakeStarCard : FPBaseObject {

	//Misc. object vars
	public FPObjectState state;
	/// <summary>
	/// Shared by every instance; Start sets it when registering and ResetStaticVars puts it back to
	/// -1.
	/// </summary>
	public static int classID = -1;
	private float genericTimer = 0f;
	private float sparkleTimer = 0f;

	//Misc. object memory
	private Animator animator;
	private FPBaseObject parentObject;
	private FPHitBox hbItem;

	[Header("Stage Completion")]
	public FPHudMaster stageHud;
	public FPCharacterID[] replaceWithRealCard;
	
	[Header("Sfx Settings")]
	public AudioClip sfxCardGet;
	public AudioClip sfxVanish;
	public AudioClip sfxAlarm;

	private FPPlayer targetPlayer;
	private float spinSpeed = 1f;

	// Use this for initialization
	void Start () {
		state = new FPObjectState(State_Idle);
		// Box is 32 wide and 48 tall, centred on the card.
		hbItem.left = -16f;
		hbItem.top = 24f;
		hbItem.right = 16f;
		hbItem.bottom = -24f;
		hbItem.enabled = true;
		animator = GetComponent<Animator>();
		//Do not remove this. This will register the object.
		base.Start();
		classID = FPStage.RegisterObjectType(this, this.GetType(), FPObjectDrawOrder.ITEM_1);
		objectID = classID;
	}

	/// <summary>
	/// Resets all static variables.
	/// </summary>
	public override void ResetStaticVars(){
		base.ResetStaticVars ();
		classID = -1;
	}
	
	// Update is called once per frame
	void Update () {
		if(FPStage.objectsRegistered){
			if(state != null){state();}
		}

		// Applied every frame, even before registration. It is 3 after collection and eases back
		// to 1.
		animator.SetSpeed (spinSpeed);
	}

	/// <summary>
	/// Waiting to be collected by the player.
	/// </summary>
	private void State_Idle(){
		sparkleTimer += FPStage.deltaTime;
		// One sparkle roughly every 12 units of stage time.
		if(sparkleTimer > 12f){
			sparkleTimer = 0f;
			Sparkle s = (Sparkle)FPStage.CreateStageObject(Sparkle.classID, position.x+Random.Range (-12f, 12f), position.y+Random.Range (-16f, 16f));
			s.spriteRenderer.sprite = null;
			s.animator.Play ("SparkleSmall");
		}

		//Check for player interaction.
		FPBaseObject baseObject = null;
		while(FPStage.ForEach(FPPlayer.classID, ref baseObject)){
			FPPlayer player = (FPPlayer)baseObject;
			// The destroyed object must leave the ForEach loop at once, which is why ForEachBreak
			// and return follow the swap.
			if(replaceWithRealCard.Length > 0 && FPStage.currentStage.GetPlayerInstance_FPPlayer() != null){
				for(int i=0;i<replaceWithRealCard.Length;i++){
					if(FPStage.currentStage.GetPlayerInstance_FPPlayer().characterID == replaceWithRealCard[i]){
						FPStage.CreateStageObject(ItemStarCard.classID, this.transform.position.x, this.transform.position.y);
						FPStage.DestroyStageObject(this);
						FPStage.ForEachBreak();
						return;
					}
				}
			}
			// The state check stops a second player in the same loop pass from triggering it
			// again. Players in State_KO are ignored.
			if(state == new FPObjectState(State_Idle) && FPCollision.CheckOOBB(this, hbItem, player, player.hbTouch, false, false, false) && player.state != new FPObjectState(player.State_KO)){
				FPStage.timeEnabled = false;
				// The HUD moves out for the fake clear and back in when the alarm ends.
				stageHud.state = FPHudMaster.STATE_MOVE_OUT;
				// Keeps falling speed but cancels any upward motion.
				player.velocity.y = Mathf.Min (player.velocity.y, 0);
				player.state = new FPObjectState(player.State_Victory);
				parentObject = player;
				// Keeps the card updating off screen for the whole sequence.
				activationMode = FPActivationMode.ALWAYS_ACTIVE;
				FPStage.CreateStageObject(Sparkle.classID, position.x, position.y);
				spinSpeed = 3f;
				//Play SFX
				FPAudio.PlaySfx(sfxCardGet);
				FPAudio.PlayMusic(player.bgmResults, 0f);
				FPAudio.PlayJingle(FPAudio.JINGLE_STAGE_COMPLETE);
				FPAudio.currentJingle = FPAudio.JINGLE_STAGE_COMPLETE;
				//Change state.
				state = new FPObjectState(State_Collected);
				targetPlayer = player;
			}
		}
	}

	/// <summary>
	/// Falls at 0.5 per time unit squared and goes back to idle once it touches terrain, platforms
	/// included.
	/// </summary>
	public void State_Released(){
		velocity.y -= 0.5f * FPStage.deltaTime;
		position.x += (velocity.x * FPStage.deltaTime);
		position.y += (velocity.y * FPStage.deltaTime); 
		
		if(FPCollision.CheckTerrainCircleThroughPlatforms(this, 12f, false)){
			state = new FPObjectState(State_Idle);
		}
	}

	private void State_Collected(){
		sparkleTimer += FPStage.deltaTime;
		if(sparkleTimer > 12f){
			sparkleTimer = 0f;
			Sparkle s = (Sparkle)FPStage.CreateStageObject(Sparkle.classID, position.x+Random.Range (-12f, 12f), position.y+Random.Range (-16f, 16f));
			s.spriteRenderer.sprite = null;
			s.animator.Play ("SparkleSmall");
		}

		// Timeline: up to 50 the card rises with the player. At over 120 it vanishes and the timer
		// jumps to 200. At over 240 the alarm plays and it jumps to 300. From 300 the camera
		// shakes until the timer passes 400.
		if(genericTimer < 50f){
			genericTimer += FPStage.deltaTime;
			//Wait during the victory animation.
		} else {
			//Linger in the sky after the music has oop-ap's
			if(spinSpeed > 1f){
				// Steps per frame rather than per deltaTime, so 3 down to 1 takes 80 frames.
				spinSpeed = Mathf.Max(spinSpeed - 0.025f, 1f);
			}
			genericTimer += FPStage.deltaTime;
			if(genericTimer > 120f && genericTimer < 200f){
				//Disappear from sight.
				FPStage.CreateStageObject(SmokeBlast.classID, position.x, position.y);
				activationMode = FPActivationMode.ALWAYS_ACTIVE;
				// Parked off screen rather than destroyed. Clearing parentObject stops the
				// following below.
				position.x = -999f;
				parentObject = null;
				FPAudio.StopMusic();
				FPAudio.StopJingle();
				FPAudio.PlaySfx(sfxVanish);
				genericTimer = 200f;
			} else if(genericTimer > 240f && genericTimer < 300f){
				//Return to player.
				targetPlayer.state = new FPObjectState(targetPlayer.State_Ball);
				targetPlayer.SetPlayerAnimation("LookUp", 0, 0, false);
				genericTimer = 300f;
				FPAudio.PlaySfx(sfxAlarm);
			} else if(genericTimer >= 300f){
				FPCamera.stageCamera.lookOffsetY = 60f;
				FPCamera.stageCamera.screenShake = Mathf.Max(FPCamera.stageCamera.screenShake, 6f);
				if(genericTimer > 400f){
					targetPlayer.state = new FPObjectState(targetPlayer.State_Ground);
					genericTimer = 0f;
					FPStage.timeEnabled = true;
					stageHud.state = FPHudMaster.STATE_MOVE_IN;
					state = new FPObjectState(State_Faked);
					activationMode = FPActivationMode.XY_RANGE;
				}
			}
		}

		//Correct spawn position, if still following the player.
		if(parentObject != null){
			// Moves 10% toward the target each frame. With x=0 and the parent at 100, x becomes
			// 10. The target height grows with genericTimer: at 50 it is 60+25=85 above the
			// player.
			position.x = (position.x * 9f + parentObject.position.x) * 0.1f;
			position.y = (position.y * 9f + (parentObject.position.y + 60f + (genericTimer * 0.5f))) * 0.1f;
		}
	}

	/// <summary>
	/// Terminal state with no behaviour, so the card stays parked at x=-999.
	/// </summary>
	public void State_Faked(){

	}
}
