using UnityEngine;

/// <summary>
/// What the small pickups (crystal, petal, core, gold gem) share: they wait or are thrown out,
/// bounce on terrain, and are collected by a player who touches them. Each pickup registers its
/// own pool and says in Collect what it gives.
/// </summary>
public abstract class ItemPickup : FPBaseObject {

	//Misc. object vars
	public FPObjectState state;
	private FPHitBox hbItem;

	[Header("Sfx Settings")]
	public AudioClip sfxCollect;

	/// <summary>
	/// Sets up the idle state and hitbox; the pickup's Start then registers its pool.
	/// </summary>
	protected void SetUpPickup () {
		state = new FPObjectState(State_Idle);
		hbItem.left = -12f;
		hbItem.top = 12f;
		hbItem.right = 12f;
		hbItem.bottom = -12f;
		hbItem.enabled = true;
		//Do not remove this. This will register the object.
		base.Start();
	}

	/// <summary>
	/// A pickup from the pool starts idle and still; callers that throw it set velocity and
	/// State_Released after this runs.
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
	/// What the pickup gives the player who touches it.
	/// </summary>
	protected abstract void Collect(FPPlayer player);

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
	/// Collect effect only: sparkle, sound and removal.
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
			// Knocked-out or crushed players cannot collect it.
			if(player.state != new FPObjectState(player.State_KO) && player.state != new FPObjectState(player.State_CrushKO) && FPCollision.CheckOOBB(this, hbItem, baseObject, player.hbTouch, false, false, false)){
				Collect(player);
				FPStage.ForEachBreak();
				Action_Get();
				return;
			}
		}
	}
}
