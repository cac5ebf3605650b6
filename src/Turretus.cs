using UnityEngine;

/// <summary>
/// Stationary turret. It stands still facing the nearest player and does not fire; it can be hit,
/// destroyed and frozen, which is what the tutorial checks it for.
/// </summary>
public class Turretus : FPBaseEnemy {
	public static int classID = -1;

	[Header("Sfx Settings")]
	public AudioClip sfxExplode;

	// Use this for initialization
	void Start () {
		this.state = State_Default;

		base.Start();

		Turretus.classID = FPStage.RegisterObjectType(this, this.GetType(), 0);
		this.objectID = Turretus.classID;
	}

	public override void ResetStaticVars() {
		base.ResetStaticVars();

		Turretus.classID = -1;
	}

	// Update is called once per frame
	void Update () {
		if (this.invincibility > 0f) {
			this.invincibility -= FPStage.deltaTime;
		}

		if (FPStage.objectsRegistered) {
			if (this.state != null) {
				this.state();
			}
		}
	}

	// Interact with player and attack objects
	private void InteractWithObjects() {
		int damageResult = DamageCheck();

		// DamageCheck results: KILLED is a knockout, FROZEN is freezing; hits that only damage
		// need no reaction from a turret.
		if (damageResult == KILLED) {
			this.DestroyIceBlock();
			FPStage.CreateStageObject(Explosion.classID, this.position.x, this.position.y);
			FPStage.DestroyStageObject(this);
			FPAudio.PlaySfx(this.sfxExplode);
		} else if (damageResult == FROZEN) {
			// Health is set to 1 while frozen so the turret survives to be hit again.
			this.health = 1f;
			this.state = this.State_Frozen;
		}
	}

	private void State_Default() {
		FPPlayer target = FPStage.FindNearestPlayer(this, 10000f);
		if (target != null) {
			this.direction = (target.position.x < this.position.x) ? FPDirection.FACING_LEFT : FPDirection.FACING_RIGHT;
		}
		this.scale.x = (this.direction == FPDirection.FACING_LEFT) ? -1f : 1f;

		InteractWithObjects();
	}

	public void State_Frozen() {
		// The ice sprites are created once, on the first frozen frame; the frozen flag prevents
		// duplicates.
		if (!this.frozen && this.freezeTimer > 0f) {
			this.iceBlockBack = Instantiate(FPResources.childSprite[FPResources.CHILDSPRITE_ICEBLOCKBACK]);
			this.iceBlockBack.parentObject = this;
			this.iceBlockBack.GetComponent<SpriteRenderer>().sortingOrder = -2;

			this.iceBlock = Instantiate(FPResources.childSprite[FPResources.CHILDSPRITE_ICEBLOCK]);
			this.iceBlock.parentObject = this;

			this.frozen = true;
		}

		InteractWithObjects();
	}
}
