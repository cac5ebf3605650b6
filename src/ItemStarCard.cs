using UnityEngine;

public class ItemStarCard : FPBaseObject {

	//Misc. object vars
	public FPObjectState state;
	public static int classID = -1;
	[HideInInspector] public Vector2 targetPosition;
	private float genericTimer = 0f;

	//Misc. object memory
	private FPHitBox hbItem;
	private FPPlayer targetPlayer;

	[Header("Stage Completion")]
	public FPHudMaster stageHud;
	public FPResultsMenu resultsMenu;

	[Header("Sfx Settings")]
	public AudioClip sfxCardGet;

	// Use this for initialization
	void Start () {
		state = new FPObjectState(State_Idle);
		hbItem.left = -16f;
		hbItem.top = 24f;
		hbItem.right = 16f;
		hbItem.bottom = -24f;
		hbItem.enabled = true;
		// A card spawned by a boss is a copy of the one placed in the stage, so it also needs a
		// HUD when none was set in the inspector.
		if(stageHud == null){
			stageHud = (FPHudMaster)FindObjectOfType(typeof(FPHudMaster));
		}
		//Do not remove this. This will register the object.
		base.Start();
		classID = FPStage.RegisterObjectType(this, this.GetType(), 1);
		objectID = classID;
		targetPosition = position;
	}

	/// <summary>
	/// Resets all static variables.
	/// </summary>
	public override void ResetStaticVars(){
		base.ResetStaticVars();
		classID = -1;
	}

	/// <summary>
	/// A card from the pool stays where it was created unless the caller sets targetPosition
	/// afterwards (bosses send it to the middle of their arena).
	/// </summary>
	public override void ObjectCreated(){
		base.ObjectCreated();
		activationMode = FPActivationMode.ALWAYS_ACTIVE;
		state = new FPObjectState(State_Idle);
		targetPosition = position;
		genericTimer = 0f;
	}

	// Update is called once per frame
	void Update () {
		if(FPStage.objectsRegistered){
			if(state != null){state();}
		}
	}

	/// <summary>
	/// Glides to targetPosition and waits to be collected by the player.
	/// </summary>
	private void State_Idle(){
		// Moves a tenth of the way to the target each frame.
		position.x = (position.x * 9f + targetPosition.x) * 0.1f;
		position.y = (position.y * 9f + targetPosition.y) * 0.1f;

		//Check for player interaction.
		FPBaseObject baseObject = null;
		while(FPStage.ForEach(FPPlayer.classID, ref baseObject)){
			FPPlayer player = (FPPlayer)baseObject;
			if(FPCollision.CheckOOBB(this, hbItem, baseObject, player.hbTouch, false, false, false) && player.state != new FPObjectState(player.State_KO) && player.state != new FPObjectState(player.State_CrushKO)){
				// The clock stops and the HUD slides out for the results.
				FPStage.timeEnabled = false;
				if(stageHud != null){stageHud.state = FPHudMaster.STATE_MOVE_OUT;}
				// Upward speed is cut so the victory pose starts without rising further.
				player.velocity.y = Mathf.Min(player.velocity.y, 0);
				player.state = new FPObjectState(player.State_Victory);
				activationMode = FPActivationMode.ALWAYS_ACTIVE;
				if(FPStage.ConfirmClassWithPoolTypeID(typeof(Sparkle), Sparkle.classID)){
					FPStage.CreateStageObject(Sparkle.classID, position.x, position.y);
				}
				//Play SFX
				FPAudio.PlaySfx(sfxCardGet);
				FPAudio.PlayMusic(player.bgmResults, 0f);
				FPAudio.PlayJingle(FPAudio.JINGLE_STAGE_COMPLETE);
				FPAudio.currentJingle = FPAudio.JINGLE_STAGE_COMPLETE;
				//Change state.
				genericTimer = 0f;
				targetPlayer = player;
				state = new FPObjectState(State_Collected);
				FPStage.ForEachBreak();
				return;
			}
		}
	}

	/// <summary>
	/// Rises above the player during the victory pose; after 120 frames the results screen opens
	/// and the card is put away.
	/// </summary>
	private void State_Collected(){
		genericTimer += FPStage.deltaTime;

		// The height target rises by half the timer, so at timer 50 it sits 85 above the player.
		position.x = (position.x * 9f + targetPlayer.position.x) * 0.1f;
		position.y = (position.y * 9f + (targetPlayer.position.y + 60f + (genericTimer * 0.5f))) * 0.1f;

		if(genericTimer > 120f){
			if(resultsMenu != null){
				FPResultsMenu results = Instantiate(resultsMenu);
				results.stageHud = stageHud;
			}
			FPStage.DestroyStageObject(this);
		}
	}
}
