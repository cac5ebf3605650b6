/*
 * Drives a charged beam that damages players it touches. The object first charges: its sprite
 * shrinks for about 30 frame units while it optionally shows a charge laser and follows a parent
 * object. It then switches to firing: it plays the beam animation, spawns a Warning marker
 * attached to itself, grows along its length, and finally travels at a fixed velocity until a
 * timer runs out. Update runs the current state and then checks contact with every player, so the
 * hitbox can hurt players during the charge as well as the shot. lunarCommandMode keeps the beam
 * alive when its parent dies, uses a larger animation and removes the beam after a minute off
 * screen.
 */
using UnityEngine;

//Description: A Mad Agent charged beam that damages the player on contact.

public class ChargeBeam : FPBaseObject
{
    /// <summary>
    /// Holds the behaviour for the current frame: State_Default while charging, then State_Fire
    /// after the charge runs out.
    /// </summary>
    public FPObjectState state;
    public float speed;
    public FPHitBox hbTouch;
    public string faction;
    public bool showLaser;
    public GameObject chargeLaser;
    /// <summary>
    /// When true, the beam outlives a dead parent enemy, plays "Charge Beam HUGE" and is destroyed
    /// after 60 frame units off screen.
    /// </summary>
    public bool lunarCommandMode = false;

    public static int classID = -1;

    [Header("Projectile Settings")]
    public float explodeTimer = 200f;
    /// <summary>
    /// Has two uses. While charging it counts down from 1 to 0. While firing it counts back up from
    /// 0 to 1 and sets how far the beam has extended.
    /// </summary>
    private float chargeTime = 1.0f;

    /// <summary>
    /// Counts the time spent off screen in lunarCommandMode. It is reset to 0 whenever the beam is
    /// visible again.
    /// </summary>
    private float offScreenTimer = 0;

    [Header("Sfx Settings")]
    public AudioClip sfxBeam;

    //Hidden
    [HideInInspector]   
    public GameObject parentObject;
    /// <summary>
    /// Added to the parent's transform position each charging frame to place the beam.
    /// </summary>
    public Vector2 parentOffset;
    [HideInInspector]
    public Animator animator;
    private Renderer render;

	/// <summary>
	/// Draws hbTouch rotated by the object's angle, so the outline matches the oriented box used in
	/// the contact check.
	/// </summary>
	private void OnDrawGizmosSelected()
	{
		Vector3 gizpos1 = new Vector3();
		gizpos1.z = 0;
		Vector3 gizpos2 = new Vector3();
		gizpos2.z = 0;

		if(hbTouch.visible)
		{
			Gizmos.color = new Color(1, 0.5f, 0, 1);
			// Each corner (x, y) of the hitbox is rotated by angle to (x·cos − y·sin, x·sin +
			// y·cos) around the object's position.
			float sin, cos; FPCommon.GetCleanSinCos(angle * FPCommon.deg2Rad, out sin, out cos);
			gizpos1.x = base.transform.position.x + hbTouch.left * cos + hbTouch.top * -sin;
			gizpos2.x = base.transform.position.x + hbTouch.right * cos + hbTouch.top * -sin;
			gizpos1.y = base.transform.position.y + hbTouch.left * sin + hbTouch.top * cos;
			gizpos2.y = base.transform.position.y + hbTouch.right * sin + hbTouch.top * cos;
			Gizmos.DrawLine(gizpos1, gizpos2);
			gizpos1.x = base.transform.position.x + hbTouch.left * cos + hbTouch.bottom * -sin;
			gizpos2.x = base.transform.position.x + hbTouch.right * cos + hbTouch.bottom * -sin;
			gizpos1.y = base.transform.position.y + hbTouch.left * sin + hbTouch.bottom * cos;
			gizpos2.y = base.transform.position.y + hbTouch.right * sin + hbTouch.bottom * cos;
			Gizmos.DrawLine(gizpos1, gizpos2);
			gizpos1.x = base.transform.position.x + hbTouch.left * cos + hbTouch.top * -sin;
			gizpos2.x = base.transform.position.x + hbTouch.left * cos + hbTouch.bottom * -sin;
			gizpos1.y = base.transform.position.y + hbTouch.left * sin + hbTouch.top * cos;
			gizpos2.y = base.transform.position.y + hbTouch.left * sin + hbTouch.bottom * cos;
			Gizmos.DrawLine(gizpos1, gizpos2);
			gizpos1.x = base.transform.position.x + hbTouch.right * cos + hbTouch.top * -sin;
			gizpos2.x = base.transform.position.x + hbTouch.right * cos + hbTouch.bottom * -sin;
			gizpos1.y = base.transform.position.y + hbTouch.right * sin + hbTouch.top * cos;
			gizpos2.y = base.transform.position.y + hbTouch.right * sin + hbTouch.bottom * cos;
			Gizmos.DrawLine(gizpos1, gizpos2);
		}
	}

    // Use this for initialization
    void Start()
    {
        state = new FPObjectState(State_Default);

        animator = GetComponent<Animator>();

        render = GetComponentInParent<Renderer>();

        base.Start();
        // classID is static, so every ChargeBeam shares one registered type ID, which
        // ResetStaticVars sets back to -1.
        classID = FPStage.RegisterObjectType(this, GetType(), 32);
        objectID = classID;
    }

    public override void ResetStaticVars()
    {
        base.ResetStaticVars();
        classID = -1;
    }

    /// <summary>
    /// Runs on each spawn. It sets parentObject, parentOffset and faction back to empty values, so
    /// a spawner must assign them after creation. speed, angle and direction are not reset here.
    /// </summary>
    public override void ObjectCreated()
    {
        activationMode = FPActivationMode.ALWAYS_ACTIVE;
        chargeTime = 1;

        state = new FPObjectState(State_Default);

        showLaser = false;

        offScreenTimer = 0;

        // Gives 200 frame units of lifetime. The countdown only starts once the beam is firing.
        explodeTimer = 200;

        // The renderer is looked up again in case it is still null at spawn time.
        if (render == null)
        { render = GetComponentInParent<Renderer>(); }
        // Additive material while charging; State_Default swaps to MATERIAL_DEFAULT when
        // the beam fires.
        if (render != null)
        { render.material = Resources.Load<Material>("MatAdd"); }


        parentObject = null;
        parentOffset = new Vector2(0, 0);
        faction = string.Empty;
    }

    // Update is called once per frame
    void Update()
    {
        // Does nothing until the stage has registered its object types.
        if (FPStage.objectsRegistered == false) { return; }

        //Execute state
        if (state != null)
        {
            state();
        }

        // Runs in both states, so a charging beam also damages players it overlaps.
        FPBaseObject obj = null;
        FPPlayer plr;
        while (FPStage.ForEach(FPPlayer.classID, ref obj))
        {
            plr = obj as FPPlayer;
            if (plr.invincibilityTime <= 0 && FPCollision.CheckOOBB(this, hbTouch, obj, plr.hbTouch))
            {
                // Raises the pending damage to at least 1 without adding to it, so overlapping
                // this beam over several frames in a row doesn't stack damage beyond 1.
                plr.healthDamage = Mathf.Max(plr.healthDamage, 1);

                // Knockback and the hit spark are applied only when the player's guardTime is 15
                // or less.
                if (plr.guardTime <= 15)
                {
                    plr.hurtKnockbackX = velocity.x * 0.6f;
                    float sin, cos; FPCommon.GetCleanSinCos(angle * FPCommon.deg2Rad, out sin, out cos);
                    // Places the spark halfway between the player and the centre of the rotated
                    // hitbox, then adds a random ±20 offset on each axis.
                    FPStage.CreateStageObject(HitSpark.classID,
                        ((plr.position.x + position.x + ((hbTouch.left + hbTouch.right) * cos * 0.5f) + ((hbTouch.top + hbTouch.bottom) * -sin * 0.5f)) * 0.5f) + UnityEngine.Random.Range(-20f, 20f),
                        ((plr.position.y + position.y + ((hbTouch.left + hbTouch.right) * sin * 0.5f) + ((hbTouch.top + hbTouch.bottom) * cos * 0.5f)) * 0.5f) + UnityEngine.Random.Range(-20f, 20f)
                    );
                }

            }
        }
    }

    void State_Default()
    {
        // Charging phase. With chargeTime starting at 1 and dropping 0.033 per frame unit, it
        // lasts about 30 frame units.
        if (chargeTime > 0)
        {
            if (showLaser)
            { chargeLaser.SetActive(true); }
            chargeTime -= 0.033f * FPStage.deltaTime;
            // The sprite shrinks as the charge runs down; for example, at chargeTime 0.5 the scale
            // is 0.55 wide and 0.5 tall when facing right.
            scale.x = chargeTime + 0.05f;
            if (direction == FPDirection.FACING_LEFT)
            { scale.x = -chargeTime; }
            scale.y = chargeTime;

            //If parentObject, follow it
            if (parentObject != null)
            {
                // Follows the parent each charging frame. A parent FPBaseEnemy with no health left
                // removes the beam unless lunarCommandMode is set.
                position.x = parentObject.transform.position.x + parentOffset.x;
                position.y = parentObject.transform.position.y + parentOffset.y;
                FPBaseEnemy parentEnemy = parentObject.GetComponent<FPBaseEnemy>();
                if (parentEnemy != null)
                {
                    if (parentEnemy.health <= 0 && !lunarCommandMode)
                    {
                        FPStage.DestroyStageObject(this);
                        return;
                    }
                }
            }
        }
        else
        {
            // The transition to firing runs once, because state is switched to State_Fire here.
            if (!lunarCommandMode)
            { animator.Play("Charge Beam"); }
            else
            { animator.Play("Charge Beam HUGE"); }
            state = new FPObjectState(State_Fire);
            chargeLaser.SetActive(false);

            scale.y = 1;

            // Starts the extension counter at 0 for State_Fire.
            chargeTime = 0;

            render.material = FPResources.material[FPResources.MATERIAL_DEFAULT];

            // The Warning is created off to one side and then snapped to this beam with a 64 by 64
            // box for 200 frame units.
            Warning warning = FPStage.CreateStageObject(Warning.classID, -200f, 200f) as Warning;
            warning.parentObject = gameObject;
            warning.warningBoxSize.x = 64;
            warning.warningBoxSize.y = 64;
            warning.top = false;
            warning.left = false;
            warning.right = false;
            warning.bottom = false;
            warning.duration = 200;
            warning.snapToParent = true;
            warning.parentOffset.x = 0;
            warning.parentOffset.y = 0;

            // Facing left adds 180 degrees, so a beam at angle 0 fires toward negative x with
            // velocity (−speed, 0).
            float sin, cos; FPCommon.GetCleanSinCos((direction == FPDirection.FACING_RIGHT ? angle : angle + 180) * FPCommon.deg2Rad, out sin, out cos);
            velocity.x = cos * speed;
            velocity.y = sin * speed;
            // One horizontal edge flag is set from the facing direction, and one vertical edge
            // flag from the sign of the vertical velocity. A velocity.y of zero sets neither
            // vertical flag.
            if (direction == FPDirection.FACING_RIGHT)
            { warning.left = true; }
            else
            { warning.right = true; }
            if (velocity.y < 0)
            { warning.top = true; }
            else if (velocity.y > 0)
            { warning.bottom = true; }

            FPAudio.PlaySfx(sfxBeam);
        }
    }

    void State_Fire()
    {
        // The beam stays in place until it has fully extended (chargeTime reaches 1) and only then
        // moves.
        if (chargeTime >= 1.0f)
        {
            position.x += velocity.x * FPStage.deltaTime;
            position.y += velocity.y * FPStage.deltaTime;
        }
        else
        {
            // Extension grows by 1% of the speed per frame unit. At speed 10 it takes 10 frame
            // units to reach full length, with hbTouch.right at 100. At speed 0 it never extends
            // or moves, and only the timer removes it.
            chargeTime = Mathf.Min(chargeTime + (velocity.magnitude * 0.01f) * FPStage.deltaTime, 1f);
            scale.x = chargeTime;
            hbTouch.right = chargeTime * 100;
            if (direction == FPDirection.FACING_LEFT)
            { scale.x *= -1; }
        }

        // A timer at or below -1 turns off timed removal.
        if (explodeTimer > -1)
        {
            explodeTimer -= FPStage.deltaTime;
            if (explodeTimer < 0)
            {
                FPStage.DestroyStageObject(this);
                return;
            }
        }

        if (lunarCommandMode == true)
        {
            //While we are on screen, allow the beam to... beable
            if (OnScreen(64, 64, 64, 64))
            {
                offScreenTimer = 0;
            }

            //Otherwise...
            else
            {
                offScreenTimer += FPStage.deltaTime;
                // Removal happens once the beam has been continuously off screen for 60 frame
                // units. Visibility uses OnScreen with 64 on each side.
                if (offScreenTimer >= 60)
                {
                    FPStage.DestroyStageObject(this);
                }
            }
        }
    }
}
