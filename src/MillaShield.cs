/*
 * A shield object that follows one parent (player, boss, shadow or a generic object) at an offset
 * rotated by the parent's aim, and fires once when that parent enters a release or attack state.
 * Each Update picks the first parent set, in the order player, boss, shadow, generic, and destroys
 * the shield if none applies. Until it fires it copies the parent's aim into angle, originAngle
 * and attackKnockback. isShooting then latches true and freezes them. Firing is a super burst that
 * recoils the parent, or a MillaCube shot made by ShootCube.
 */
using UnityEngine;

public class MillaShield : FPBaseObject
{
	//=====================================

	public static int classID = -1;

	/// <summary>
	/// setPos rotates xOffset and yOffset together by originAngle; zOffset is added to depth
	/// without rotation.
	/// </summary>
	public float yOffset;
	public float zOffset;
	public FPHitBox hbAttack;
	public FPHitBox hbBlock;

	/// <summary>
	/// Becomes the damage of laser shots from ShootCube, and the boss shield deals 0.2 of it as
	/// contact damage.
	/// </summary>
	[HideInInspector] public float attackPower;
	public float xOffset = 48;
	/// <summary>
	/// Speed of shots made by ShootCube, split into x and y along angle.
	/// </summary>
	public float shotVelocity;
	public bool superShield;

	public AudioClip sfxCube;
	public AudioClip sfxBurst;
	public AudioClip sfxBlock;

	[HideInInspector] public float relativeX; // for Character Sheet
	[HideInInspector] public bool animationFinished; // for Character Sheet
	/// <summary>
	/// Update checks these four parent fields in order and uses only the first one set; a shadow
	/// whose GameObject is inactive is passed over.
	/// </summary>
	[HideInInspector] public FPPlayer parentObject;
	[HideInInspector] public PlayerBossMilla parentBoss;
	public FPBaseObject parentGeneric;
	[HideInInspector] public PlayerShadow parentShadow;
	/// <summary>
	/// Copied onto each shot; the boss shield also skips players whose faction matches this one.
	/// </summary>
	[HideInInspector] public string faction;
	/// <summary>
	/// A player shield fires on the next Update when this is set, whatever the player's state;
	/// firing clears it again.
	/// </summary>
	[HideInInspector] public bool burst;
	[HideInInspector] public float attackEnemyInvTime = 5;

	/// <summary>
	/// The parent's position raised by 8, reset each Update just before setPos.
	/// </summary>
	Vector3 origin;
	float originAngle;
	/// <summary>
	/// Once true, the aiming and firing block is skipped, so angle and knockback keep the values
	/// they had when the shield fired.
	/// </summary>
	bool isShooting = false;
	/// <summary>
	/// A vector of length 8 along angle: at 0 degrees it is (8, 0).
	/// </summary>
	[HideInInspector] public Vector2 attackKnockback;

	[HideInInspector] public Animator animator;
	SpriteRenderer spriteRenderer;
	SpriteOutline spriteOutline;

	//=====================================

	void OnDrawGizmosSelected()
	{
		// Each visible hitbox is outlined with four lines (top, bottom, left, right), using
		// offsets relative to the transform position.
		Vector3 vecSt = new Vector3();
		vecSt.z = 0;
		Vector3 vecEd = new Vector3();
		vecEd.z = 0;

		if (hbAttack.visible == true)
		{
			Gizmos.color = new Color(0.75f, 0.0f, 0.0f, 1.0f); 

			vecSt.x = transform.position.x + hbAttack.left;
			vecEd.x = transform.position.x + hbAttack.right;
			vecSt.y = transform.position.y + hbAttack.top;
			vecEd.y = transform.position.y + hbAttack.top;
			Gizmos.DrawLine(vecSt, vecEd);

			vecSt.x = transform.position.x + hbAttack.left;
			vecEd.x = transform.position.x + hbAttack.right;
			vecSt.y = transform.position.y + hbAttack.bottom;
			vecEd.y = transform.position.y + hbAttack.bottom;
			Gizmos.DrawLine(vecSt, vecEd);

			vecSt.x = transform.position.x + hbAttack.left;
			vecEd.x = transform.position.x + hbAttack.left;
			vecSt.y = transform.position.y + hbAttack.top;
			vecEd.y = transform.position.y + hbAttack.bottom;
			Gizmos.DrawLine(vecSt, vecEd);

			vecSt.x = transform.position.x + hbAttack.right;
			vecEd.x = transform.position.x + hbAttack.right;
			vecSt.y = transform.position.y + hbAttack.top;
			vecEd.y = transform.position.y + hbAttack.bottom;
			Gizmos.DrawLine(vecSt, vecEd);
		}

		if (hbBlock.visible == true)
		{
			Gizmos.color = new Color(0.75f, 0.0f, 0.0f, 1.0f);

			vecSt.x = transform.position.x + hbBlock.left;
			vecEd.x = transform.position.x + hbBlock.right;
			vecSt.y = transform.position.y + hbBlock.top;
			vecEd.y = transform.position.y + hbBlock.top;
			Gizmos.DrawLine(vecSt, vecEd);

			vecSt.x = transform.position.x + hbBlock.left;
			vecEd.x = transform.position.x + hbBlock.right;
			vecSt.y = transform.position.y + hbBlock.bottom;
			vecEd.y = transform.position.y + hbBlock.bottom;
			Gizmos.DrawLine(vecSt, vecEd);

			vecSt.x = transform.position.x + hbBlock.left;
			vecEd.x = transform.position.x + hbBlock.left;
			vecSt.y = transform.position.y + hbBlock.top;
			vecEd.y = transform.position.y + hbBlock.bottom;
			Gizmos.DrawLine(vecSt, vecEd);

			vecSt.x = transform.position.x + hbBlock.right;
			vecEd.x = transform.position.x + hbBlock.right;
			vecSt.y = transform.position.y + hbBlock.top;
			vecEd.y = transform.position.y + hbBlock.bottom;
			Gizmos.DrawLine(vecSt, vecEd);
		}
	}

	//==========
	// Use this for initialization
	//==========

	void Start()
	{

		// ObjectCreated and Update use these cached components.
		animator = GetComponent<Animator>();
		spriteRenderer = GetComponent<SpriteRenderer>();
		spriteOutline = GetComponent<SpriteOutline>();

		animationFinished = false;

		base.Start();

		// The returned ID is kept in the static classID and in this object's objectID.
		classID = FPStage.RegisterObjectType(this, this.GetType(), 16);
		this.objectID = classID;
	}


	//==========
	// Reset static vars when game is ended.
	//==========

	public override void ResetStaticVars()
	{
		base.ResetStaticVars();

		classID = -1;
	}


	//==========
	// Just created selector calls this to set default vars.
	//==========

	public override void ObjectCreated()
	{
		// All parents are cleared, so the creator must assign one after creation, or the next
		// Update destroys the shield. The outline and the black tint set by the shadow branch are
		// undone here.
		activationMode = FPActivationMode.ALWAYS_ACTIVE;

		parentObject = null;
		parentBoss = null;
		parentShadow = null;
		parentGeneric = null;
		isShooting = false;
		burst = false;
		animationFinished = false;

		spriteOutline.enabled = false;
		spriteRenderer.color = new Color(1, 1, 1);
	}

	//==========
	// Sets position based on ring rotation and origin
	//==========

	public void setPos()
	{
		Vector3 pos;

		// Example: with offset (48, 0) and originAngle 0, an origin of (100.6, 50.3) gives (148.6,
		// 50.3), which is floored to (148, 50).
		Quaternion rot = Quaternion.Euler(0, 0, originAngle);
		Vector2 newPos = new Vector2();
		newPos.x = xOffset;
		newPos.y = yOffset;
		newPos = rot * newPos;

		pos.x = Mathf.Floor(origin.x + newPos.x);
		pos.y = Mathf.Floor(origin.y + newPos.y);
		pos.z = origin.z + zOffset;

		// origin is built from a Vector2, so origin.z is 0 and the depth ends up equal to zOffset.
		position = pos;
	}


	//==========
	// Selector called by animation to play a sound
	//==========
	public void Action_PlaySound(AudioClip sfxClip)
	{
		// Unity's overloaded equality makes this == null true once the object is destroyed, so no
		// sound plays after that.
		if (sfxClip == null) return;

		if (this == null) return;
		FPAudio.PlaySfx(sfxClip);
		return;
	}

	//==========
	// Update is called once per frame.
	//==========

	void Update()
	{

		// player shield
		if (parentObject != null)
		{
			if (isShooting == false)
			{
				// Facing right adds specialAttackDirection to the parent angle. Facing left
				// mirrors it: parent angle 0 and direction 30 give 150. The sprite is then flipped
				// with scale.y -1.
				if (parentObject.direction == FPDirection.FACING_RIGHT)
				{
					originAngle = parentObject.angle + parentObject.specialAttackDirection;
					angle = parentObject.angle + parentObject.specialAttackDirection;
					scale.y = 1;
				}
				else
				{
					originAngle = parentObject.angle + (180 - parentObject.specialAttackDirection);
					angle = parentObject.angle + (180 - parentObject.specialAttackDirection);
					scale.y = -1;
				}

				// Used only to size the super burst: energy 25 or less gives 0.5, 26 to 50 gives
				// 0.75, above 50 gives 1. Energy 40 gives 0.75.
				float scaleY = 1f;
				if (parentObject.millaCubeEnergy <= 25) { scaleY = 0.5f; }
				else if (parentObject.millaCubeEnergy <= 50) { scaleY = 0.75f; }

				// At angle 0 the knockback is (8, 0); at
				// 90 it is about (0, 8).
				attackKnockback.x = Mathf.Cos(Mathf.Deg2Rad * angle) * 8;
				attackKnockback.y = Mathf.Sin(Mathf.Deg2Rad * angle) * 8;

				// Fires on either of the player's release or attack states, or on a pending burst
				// request.
				if (parentObject.state == parentObject.State_Milla_ShieldRelease || parentObject.state == parentObject.State_Milla_Attack || burst)
				{
					burst = false;
					isShooting = true;

					if (superShield == true)
					{
						animator.Play("SuperShieldBurst");
						scale = new Vector3(scaleY, scaleY, 1);

						FPAudio.PlaySfx(sfxBurst);

						// Subtracting the knockback pushes the player opposite to the aim. On the
						// ground the horizontal part goes into groundVel, in the air into
						// velocity.x; the vertical part always goes into velocity.y.
						if (parentObject.onGround) parentObject.groundVel -= attackKnockback.x;
						else parentObject.velocity.x -= attackKnockback.x;
						parentObject.velocity.y -= attackKnockback.y;

						parentObject.millaCubeEnergy = 0;
					}
					else
					{
						// Any positive energy allows a cube, which costs 10, or 5 with
						// LONG_SPECIALS. At energy 3 the cost of 10 leaves -7, and the next shot
						// takes the empty branch.
						if (parentObject.millaCubeEnergy > 0)
						{
							animator.Play("ShootBlaster");

							if (parentObject.IsPowerupActive(FPPowerup.LONG_SPECIALS))
							{
								parentObject.millaCubeEnergy -= 5;
							}
							else
							{
								parentObject.millaCubeEnergy -= 10;
							}
							ShootCube(parentObject);

							FPAudio.PlaySfx(sfxCube);
						}
						else
						{
							// With no energy the shot is a laser: its damage is this shield's
							// attackPower, and it uses falloff damage.
							ShootCube(parentObject, false);
							animator.Play("Shoot");
						}
					}
				}
				else
				{
					// While the animator is in SuperShieldBurst, the shield stays until the parent
					// is hurt or KO. Otherwise it is removed as soon as the parent leaves the
					// shield state.
					if (superShield == true && animator.GetCurrentAnimatorStateInfo(0).IsName("SuperShieldBurst"))
					{
						if (parentObject.state == parentObject.State_Hurt || parentObject.state == parentObject.State_KO)
						{
							FPStage.DestroyStageObject(this);
						}
					}
					else if (parentObject.state != parentObject.State_Milla_Shield)
					{
						FPStage.DestroyStageObject(this);
					}
				}
			}

			// Runs whether or not the shield has fired, so it keeps following the parent.
			origin = new Vector2(parentObject.position.x, parentObject.position.y + 8);
			setPos();
		}

		// boss shield
		else if (parentBoss != null)
		{
			if (isShooting == false)
			{
				if (parentBoss.direction == FPDirection.FACING_RIGHT)
				{
					originAngle = parentBoss.angle + parentBoss.specialAttackDirection;
					angle = parentBoss.angle + parentBoss.specialAttackDirection;
					scale.y = 1;
				}
				else
				{
					originAngle = parentBoss.angle + (180 - parentBoss.specialAttackDirection);
					angle = parentBoss.angle + (180 - parentBoss.specialAttackDirection);
					scale.y = -1;
				}

				attackKnockback.x = Mathf.Cos(Mathf.Deg2Rad * angle) * 8;
				attackKnockback.y = Mathf.Sin(Mathf.Deg2Rad * angle) * 8;

				// The boss fires on ShieldRelease or Combo. Unlike the player branch, it has no
				// burst flag, no burst scaling and no energy reset, and a cube always costs 10.
				if (parentBoss.state == parentBoss.State_ShieldRelease || parentBoss.state == parentBoss.State_Combo)
				{
					isShooting = true;
					if (superShield == true)
					{
						animator.Play("SuperShieldBurst");

						FPAudio.PlaySfx(sfxBurst);

						if (parentBoss.onGround) parentBoss.groundVel -= attackKnockback.x;
						else parentBoss.velocity.x -= attackKnockback.x;
						parentBoss.velocity.y -= attackKnockback.y;
					}
					else
					{
						if (parentBoss.millaCubeEnergy > 0)
						{
							animator.Play("ShootBlaster");

							parentBoss.millaCubeEnergy -= 10;
							ShootCube(parentBoss);

							FPAudio.PlaySfx(sfxCube);
						}
						else
						{
							ShootCube(parentBoss, false);
							animator.Play("Shoot");
						}
					}
				}
				else
				{
					if (superShield == true && animator.GetCurrentAnimatorStateInfo(0).IsName("SuperShieldBurst"))
					{
						if (parentBoss.state == parentBoss.State_Hurt || parentBoss.state == parentBoss.State_KO)
						{
							FPStage.DestroyStageObject(this);
						}
					}

					else if (parentBoss.state != parentBoss.State_Shield)
					{
						FPStage.DestroyStageObject(this);
					}
				}
			}
			else
			{
				// After a boss shield fires, each Update checks every player whose hbTouch
				// overlaps hbAttack.
				FPBaseObject currentStageObject = null;

				while (FPStage.ForEach(FPPlayer.classID, ref currentStageObject) == true)
				{
					FPPlayer currentPlayerObject = (FPPlayer)currentStageObject;

					if (FPCollision.CheckOOBB(this, this.hbAttack, currentStageObject, currentPlayerObject.hbTouch, false, false, false) == false)
						continue;

					// Invincible players and players of the same faction take no damage.
					if (currentPlayerObject.invincibilityTime > 0 || currentPlayerObject.faction == this.faction)
						continue;

					// With attackPower 10 this adds 2 on each Update that the overlap lasts while
					// the player is not invincible.
					currentPlayerObject.healthDamage += this.attackPower * 0.2f;

					currentPlayerObject.hurtKnockbackX = this.attackKnockback.x;
					currentPlayerObject.hurtKnockbackY = this.attackKnockback.y;

				}
			}

			origin = new Vector2(parentBoss.position.x, parentBoss.position.y + 8);
			setPos();
		}

		// shadow shield
		else if (parentShadow != null && parentShadow.gameObject.activeSelf)
		{
			// Runs only on the first shadow frame: the outline is enabled and the sprite tinted
			// black.
			if (spriteOutline.enabled == false)
			{
				spriteOutline.enabled = true;
				spriteRenderer.color = new Color(0, 0, 0);
			}
			if (isShooting == false)
			{
				// Aim and state come from the shadow's parentObject, while the position comes from
				// the shadow itself.
				if (parentShadow.parentObject.direction == FPDirection.FACING_RIGHT)
				{
					originAngle = parentShadow.parentObject.angle + parentShadow.parentObject.specialAttackDirection;
					angle = parentShadow.parentObject.angle + parentShadow.parentObject.specialAttackDirection;
					scale.y = 1;
				}
				else
				{
					originAngle = parentShadow.parentObject.angle + (180 - parentShadow.parentObject.specialAttackDirection);
					angle = parentShadow.parentObject.angle + (180 - parentShadow.parentObject.specialAttackDirection);
					scale.y = -1;
				}

				attackKnockback.x = Mathf.Cos(Mathf.Deg2Rad * angle) * 8;
				attackKnockback.y = Mathf.Sin(Mathf.Deg2Rad * angle) * 8;

				// The shadow only plays the animation; it makes no shot, sound, recoil or energy
				// change.
				if (parentShadow.parentObject.state == parentShadow.parentObject.State_Milla_ShieldRelease || parentShadow.parentObject.state == parentShadow.parentObject.State_Milla_Attack)
				{
					isShooting = true;
					if (superShield == true) animator.Play("SuperShieldBurst");
					else animator.Play("Shoot");
				}
				else
				{
					if (superShield == true && animator.GetCurrentAnimatorStateInfo(0).IsName("SuperShieldBurst"))
					{
						if (parentShadow.parentObject.state == parentShadow.parentObject.State_Hurt || parentShadow.parentObject.state == parentShadow.parentObject.State_KO)
						{
							FPStage.DestroyStageObject(this);
						}
					}

					else if (parentShadow.parentObject.state != parentShadow.parentObject.State_Milla_Shield)
					{
						FPStage.DestroyStageObject(this);
					}
				}
			}
			origin = new Vector2(parentShadow.position.x, parentShadow.position.y + 8);
			setPos();
		}
		else if (parentGeneric != null)
		{
			// Knockback is computed before angle is set to 90. On the first Update it therefore
			// uses the earlier angle; after that it is about (0, 8).
			attackKnockback.x = Mathf.Cos(Mathf.Deg2Rad * angle) * 8;
			attackKnockback.y = Mathf.Sin(Mathf.Deg2Rad * angle) * 8;
			origin = new Vector2(parentGeneric.position.x, parentGeneric.position.y + 8);
			originAngle = 90;
			angle = 90;
			setPos();
		}

		// invalid settings
		else
		{
			// Reached when no parent is set, or when only an inactive shadow is set.
			FPStage.DestroyStageObject(this);
		}

		// Destroyed once animationFinished is set and layer 0 is at least 95% through its current
		// state.
		if (animationFinished)
		{
			if (animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 0.95f)
			{
				FPStage.DestroyStageObject(this);
			}
		}
    }
    /// <summary>
    /// Creates a MillaCube at the shield's position and sends it along angle. At angle 90 with
    /// shotVelocity 10, its velocity is about (0, 10).
    /// </summary>
    private void ShootCube(FPBaseObject parent, bool cube = true)
    {
        MillaCube shot = (MillaCube)FPStage.CreateStageObject(MillaCube.classID, position.x, position.y);
        shot.parentObject = parent;
        // The shot's vertical flip is the opposite of the shield's: -1 when the parent faces
        // right.
        if (parent.direction == FPDirection.FACING_RIGHT)
        {
            shot.scale = new Vector3(1f, -1f, 1f);
        }
        else
        {
            shot.scale = new Vector3(1f, 1f, 1f);
        }
        shot.angle = angle;
        shot.faction = faction;
        shot.velocity.x = Mathf.Cos(Mathf.Deg2Rad * angle) * shotVelocity;
        shot.velocity.y = Mathf.Sin(Mathf.Deg2Rad * angle) * shotVelocity;
        // A cube keeps the shot's own damage value with no falloff; a laser takes attackPower with
        // falloff.
        if (cube)
        {
            shot.attackPower = shot.damage;
            shot.animator.Play("Cube");
            shot.falloffDamage = false;
        }
        else
        {
            shot.attackPower = attackPower;
            shot.animator.Play("Laser");
            shot.falloffDamage = true;
        }
	}
}
