using UnityEngine;

public class ItemCrystal : FPBaseObject {

	//Misc. object vars
	public FPObjectState state;
	public static int classID = -1;
	private FPHitBox hbItem;

	[Header("Sfx Settings")]
	public AudioClip sfxCollect;

	// Use this for initialization
	void Start () {
		state = new FPObjectState(State_Idle);
		hbItem.left = -12f;
		hbItem.top = 12f;
		hbItem.right = 12f;
		hbItem.bottom = -12f;
		hbItem.enabled = true;
		//Do not remove this. This will register the object.
		base.Start();
		classID = FPStage.RegisterObjectType(this, this.GetType(), 64);
		objectID = classID;
	}

	/// <summary>
	/// Resets all static variables.
	/// </summary>
	public override void ResetStaticVars(){
		base.ResetStaticVars();
		classID = -1;
	}

	/// <summary>
	/// A crystal from the pool starts idle and still; callers that throw it set velocity and
	/// State_Released or State_ReleasedInAir after this runs.
	/// </summary>
	public override void ObjectCreated(){
		base.ObjectCreated();
		state = new FPObjectState(State_Idle);
		velocity = Vector2.zero;
	}

	// Update is called once per frame
	void Update () {
		if(FPStage.objectsRegistered){
			if(state != null){state();}
		}
	}

	/// <summary>
	/// Waiting to be collected by the player.
	/// </summary>
	private void State_Idle(){
		CollisionCheck();
	}

	/// <summary>
	/// Thrown out of a box or an enemy: falls, bounces on terrain and settles.
	/// </summary>
	public void State_Released(){
		velocity.y -= 0.5f * FPStage.deltaTime;
		Action_Bounce();
		CollisionCheck();
	}

	/// <summary>
	/// Appears in mid-air (bumpers, line pulses) and floats there, slowing to a stop if it was
	/// given any speed.
	/// </summary>
	public void State_ReleasedInAir(){
		velocity *= 0.9f;
		position.x += velocity.x * FPStage.deltaTime;
		position.y += velocity.y * FPStage.deltaTime;
		CollisionCheck();
	}

	/// <summary>
	/// Collect effect only: sparkle, sound and removal. The crystal count is the caller's job
	/// (CollisionCheck adds it to the player; MenuContinue adds it to the save itself).
	/// </summary>
	public void Action_Get(){
		if(FPStage.ConfirmClassWithPoolTypeID(typeof(Sparkle), Sparkle.classID)){
			FPStage.CreateStageObject(Sparkle.classID, position.x, position.y);
		}
		FPAudio.PlayCollectibleSfx(sfxCollect);
		FPStage.DestroyStageObject(this);
	}

	/// <summary>
	/// Moves by velocity. On terrain the step is undone: a wall sends it back at half speed, a
	/// floor or ceiling bounces it at half speed, and bounces slower than 2 come to rest.
	/// </summary>
	private void Action_Bounce(){
		position.x += velocity.x * FPStage.deltaTime;
		position.y += velocity.y * FPStage.deltaTime;

		if(FPCollision.CheckTerrainCircleThroughPlatforms(this, 8f)){
			position.y -= velocity.y * FPStage.deltaTime;
			if(FPCollision.CheckTerrainCircleThroughPlatforms(this, 8f)){
				// Still touching with the vertical step undone, so the contact is a wall.
				position.x -= velocity.x * FPStage.deltaTime;
				velocity.x = -velocity.x * 0.5f;
			} else {
				velocity.y = (Mathf.Abs(velocity.y) > 2f) ? -velocity.y * 0.5f : 0f;
				velocity.x *= 0.9f;
			}
		}
	}

	/// <summary>
	/// Check for player collision.
	/// </summary>
	private void CollisionCheck(){
		FPBaseObject baseObject = null;
		while(FPStage.ForEach(FPPlayer.classID, ref baseObject)){
			FPPlayer player = (FPPlayer)baseObject;
			// Knocked-out or crushed players cannot collect the crystal.
			if(player.state != new FPObjectState(player.State_KO) && player.state != new FPObjectState(player.State_CrushKO) && FPCollision.CheckOOBB(this, hbItem, baseObject, player.hbTouch, false, false, false)){
				FPSaveManager.AddCrystal(player);
				FPStage.ForEachBreak();
				Action_Get();
				return;
			}
		}
	}
}
