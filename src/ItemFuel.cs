/*
 * A respawning hover pickup that shows the icon of the nearest player's character. On touch it
 * gives a character-specific effect, then hides and comes back 600 time units later. Start
 * registers the type and then deactivates its own GameObject; ObjectCreated makes each created
 * copy always active. CollisionCheck runs only from State_Idle, and collecting switches to
 * State_Collected, which counts down the respawn.
 */
using UnityEngine;

public class ItemFuel : FPBaseObject {

	//Misc. object vars
	public FPObjectState state;
	public static int classID = -1;
	private Vector2 start;
	private FPHitBox hbItem;
	private float hover;

	//Misc. object memory
	private SpriteRenderer renderer;
	private float respawnTimer;

	[Header("Item Settings")]
	public SpriteRenderer light;
	public GameObject itemIcon;
	public Sprite[] iconSprite;
	
	[Header("Sfx Settings")]
	public AudioClip sfxCollect;

	void Start(){
		renderer = itemIcon.GetComponent<SpriteRenderer>();
		state = new FPObjectState(State_Idle);
		hbItem.left = -24f;
		hbItem.top = 16f;
		hbItem.right = 24f;
		hbItem.bottom = -32f;
		hbItem.enabled = true;
		//Do not remove this. This will register the object.
		base.Start();
		classID = FPStage.RegisterObjectType(this, this.GetType(), FPObjectDrawOrder.ITEM_0);
		objectID = classID;
		this.gameObject.SetActive (false);
	}

	/// <summary>
	/// Resets all static variables.
	/// </summary>
	public override void ResetStaticVars(){
		base.ResetStaticVars();
		classID = -1;
	}

	public override void ObjectCreated(){
		activationMode = FPActivationMode.ALWAYS_ACTIVE;
	}
	
	void Update () {
		if(state != null){state();}
	}

	private void State_Idle(){
		//Hovering effect and appearance.
		hover += 3f * FPStage.deltaTime;
		if(hover >= 360){hover -= 360;}
		light.color = new Color(1f, 1f, 1f, 0.75f + (Mathf.Sin(Mathf.Deg2Rad*hover)*0.25f));
		itemIcon.transform.localPosition = new Vector3(0f, 20f + (Mathf.Sin(Mathf.Deg2Rad*hover)*4f), 1f);

		// Searches within 1000 units. With no player found, the icon keeps its last sprite.
		FPPlayer player = FPStage.FindNearestPlayer (this, 1000);
		if (player != null) {
			// Indexed by the integer value of characterID, so iconSprite needs an entry at each id
			// that can appear.
			renderer.sprite = iconSprite [(int)player.characterID];
		}

		//Collision detection using AABB.
		CollisionCheck();
	}

	/// <summary>
	/// Same fall as the card: gravity 0.5, back to idle on touching terrain.
	/// </summary>
	public void State_Released(){
		velocity.y -= (0.5f * FPStage.deltaTime);
		position.x += (velocity.x * FPStage.deltaTime);
		position.y += (velocity.y * FPStage.deltaTime); 
		
		if(FPCollision.CheckTerrainCircleThroughPlatforms(this, 12f)){
			state = new FPObjectState(State_Idle);
		}
	}

	private void State_Collected(){
		respawnTimer += FPStage.deltaTime;
		// Reappears with a burst at the icon and returns to range-based activation.
		if(respawnTimer > 600f){
			respawnTimer = 0f;
			FPStage.CreateStageObject(WhiteBurst.classID, itemIcon.transform.position.x, itemIcon.transform.position.y);
			light.gameObject.SetActive(true);
			itemIcon.SetActive(true);
			state = new FPObjectState(State_Idle);
			activationMode = FPActivationMode.XY_RANGE;
		}
	}

	/// <summary>
	/// Check for player collision.
	/// </summary>
	private void CollisionCheck(){
		FPBaseObject baseObject = null;
		while(FPStage.ForEach(FPPlayer.classID, ref baseObject)){
			FPPlayer player = (FPPlayer)baseObject;
			// No pickup while knocked out, recovering, crushed or in the victory pose.
			if(state == new FPObjectState(State_Idle) && player.state != new FPObjectState(player.State_KO) && player.state != new FPObjectState(player.State_KO_Recover) && player.state != new FPObjectState(player.State_CrushKO) && player.state != new FPObjectState(player.State_Victory)){
				//Touch check.
				if(FPCollision.CheckOOBB(this, hbItem, baseObject, player.hbTouch, false, false, false)){
					switch(player.characterID){
						case FPCharacterID.LILAC:
							// Max keeps a longer running timer from being shortened.
							player.powerupTimer = Mathf.Max(player.powerupTimer, 600f);
							player.flashTime = Mathf.Max(player.flashTime, 600f);
							FPAudio.PlaySfx(sfxCollect);
						break;
						case FPCharacterID.CAROL:
							// Carol on a grind rail is jumped off the rail before the bike is
							// added.
							if(player.state == new FPObjectState(player.State_GrindRail)){
								player.barTimer = 0f;
								player.Action_Jump();
							}
							player.Action_Carol_AddBike();
						break;
						case FPCharacterID.BIKECAROL:
							player.invincibilityTime = Mathf.Max(player.invincibilityTime, 240f);
							player.flashTime = Mathf.Max(player.flashTime, 240f);
							FPAudio.PlaySfx(16);
						break;
						case FPCharacterID.MILLA:
							player.Action_MillaMultiCube();
							FPAudio.PlaySfx(sfxCollect);
						break;
						case FPCharacterID.NEERA:
							player.powerupTimer = Mathf.Max(player.powerupTimer, 600f);
							player.flashTime = Mathf.Max(player.flashTime, 600f);
							player.Action_SpeedShoes(1.5f);
							FPAudio.PlaySfx(sfxCollect);
						break;
					}
					FPStage.CreateStageObject(WhiteBurst.classID, itemIcon.transform.position.x, itemIcon.transform.position.y);
					light.gameObject.SetActive(false);
					itemIcon.SetActive(false);
					state = new FPObjectState(State_Collected);
					// Keeps the respawn timer running off screen.
					activationMode = FPActivationMode.ALWAYS_ACTIVE;
					FPAudio.PlaySfx(sfxCollect);
					// Ends the loop, so only one player can collect per pickup.
					FPStage.ForEachBreak();
					return;
				}
			}
		}
	}
}
