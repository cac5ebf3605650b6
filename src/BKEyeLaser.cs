/*
 * Runs a charged eye-laser beam that stays idle until Activate is called. State_Charging fades and
 * scales the warning and star sprites along a 0-to-1 timer and spawns charge particles. When the
 * timer reaches 1 it starts the "Fire" animation. State_Fire spins the star and sizes the attack
 * hitbox from beamWidth. It damages overlapping players each frame until animationFinished is set,
 * then resets every sprite and the hitbox and destroys the object. The sprites, the animator and
 * hbAttack are shared across the states and are set back to the same idle values by ObjectCreated
 * and by the end of State_Fire.
 */
using UnityEngine;

public class BKEyeLaser : FPBaseObject
{
    //New State Machine
    public FPObjectState state;
    public static int classID = -1;
    //Variables
    public Animator anim;

    public SpriteRenderer star, warn1, warn2, beam, burst;
    public bool animationFinished;
    public FPHitBox hbAttack;
    /// <summary>
    /// Draws the outline of hbAttack in the editor, as four edges offset from the transform
    /// position.
    /// </summary>
    private void OnDrawGizmos()
    {
        Vector3 p1 = new Vector3();
        Vector3 p2 = new Vector3();
        p1.z = 0;
        p2.z = 0;

        if (hbAttack.visible)
        {
            Gizmos.color = new Color(0.75f, 0.0f, 0f, 1.0f);

            p1.x = transform.position.x + hbAttack.left;
            p2.x = transform.position.x + hbAttack.right;
            p1.y = transform.position.y + hbAttack.top;
            p2.y = transform.position.y + hbAttack.top;
            Gizmos.DrawLine(p1, p2);

            p1.x = transform.position.x + hbAttack.left;
            p2.x = transform.position.x + hbAttack.right;
            p1.y = transform.position.y + hbAttack.bottom;
            p2.y = transform.position.y + hbAttack.bottom;
            Gizmos.DrawLine(p1, p2);

            p1.x = transform.position.x + hbAttack.left;
            p2.x = transform.position.x + hbAttack.left;
            p1.y = transform.position.y + hbAttack.top;
            p2.y = transform.position.y + hbAttack.bottom;
            Gizmos.DrawLine(p1, p2);

            p1.x = transform.position.x + hbAttack.right;
            p2.x = transform.position.x + hbAttack.right;
            p1.y = transform.position.y + hbAttack.top;
            p2.y = transform.position.y + hbAttack.bottom;
            Gizmos.DrawLine(p1, p2);
        }
    }

    /// <summary>
    /// All effect sprites and the animator start disabled so nothing shows before Activate.
    /// </summary>
    void Start()
    {
        timer = 0;
        state = State_Idle;
        burst.enabled = false;
        beam.enabled = false;
        star.enabled = false;
        warn1.enabled = false;
        warn2.enabled = false;
        anim = GetComponent<Animator>();
        anim.enabled = false;
        base.Start();
        classID = FPStage.RegisterObjectType(this, GetType(), 32);
        objectID = classID;
    }

    public override void ResetStaticVars()
    {
        base.ResetStaticVars();
        classID = -1;
    }

    public override void ObjectCreated()
    {
        anim.enabled = false;
        state = State_Idle;
        star.color = Color.white;
        timer = 0;
        particleTimer = 0;
        burst.enabled = false;
        beam.enabled = false;
        star.enabled = false;
        warn1.enabled = false;
        warn2.enabled = false;
        hbAttack.enabled = false;
        hbAttack.top = 0;
        hbAttack.bottom = 0;
    }

    void Update()
    {
        if (state != null)
        {
            state();
        }
    }
    //Action Methods
    public void Activate()
    {
        state = State_Charging;
        warn1.enabled = true;
        warn1.gameObject.SetActive(true);
        warn2.gameObject.SetActive(true);
        warn2.enabled = true;
        warn2.color = new Color(0, 0.5f, 1, 0f);
        star.enabled = true;
        star.gameObject.SetActive(true);
        activationMode = FPActivationMode.ALWAYS_ACTIVE;
    }
    void State_Idle()
    {
    }
    public float chargeTime = .5f;
    public float beamWidth = 166;
    public float timer;
    public float particleTimer;
    public AudioClip sfxFire;
    void State_Charging()
    {
        // The timer rises by deltaTime/60/chargeTime. With chargeTime 0.5 it gains deltaTime/30,
        // so it reaches 1 once deltaTime has added up to 30.
        timer += FPStage.deltaTime / 60 * (1 / chargeTime);
        particleTimer += FPStage.deltaTime / 60;
        // Because particleTimer is reset to 0 rather than reduced, at most one particle spawns per
        // Update, whatever the frame length.
        if (particleTimer >= 0.01f)
        {
            SpawnChargeParticle(transform.position, 150);
            particleTimer = 0;
        }

        // As the timer goes from 0 to 1, warn2 shrinks vertically from full height to zero while
        // it fades in. The star fades out while it grows to twice its size.
        warn2.transform.localScale = new Vector3(1, 1 - timer, 1);
        warn2.color = Color.Lerp(new Color(0, 0.5f, 1, 0f), new Color(0, 0.5f, 1, 1f), timer);

        star.color = Color.Lerp(new Color(1, 1, 1, 0f), Color.white, 1 - timer);
        star.transform.localScale = Vector2.Lerp(Vector2.zero, new Vector2(2f, 2f), timer);


        // The charge visuals are traded for the beam and burst sprites. The animator is enabled
        // only now, because it was kept off while idle and charging.
        if (timer >= 1)
        {
            warn1.enabled = false;
            warn2.enabled = false;
            state = State_Fire;
            anim.enabled = true;
            star.enabled = true;
            beam.enabled = true;
            burst.enabled = true;
            anim.Play("Fire");
            FPAudio.PlaySfx(sfxFire);
        }
    }
    void State_Fire()
    {
        //Actions
        if (animationFinished)
        {
            // This teardown matches ObjectCreated, so a pooled instance leaves in the same idle
            // condition it starts in.
            Debug.Log("ANIMATION FINISHED");
            anim.enabled = false;
            state = State_Idle;
            star.color = Color.white;
            timer = 0;
            particleTimer = 0;
            burst.enabled = false;
            beam.enabled = false;
            star.enabled = false;
            warn1.enabled = false;
            warn2.enabled = false;
            hbAttack.enabled = false;
            hbAttack.top = 0;
            hbAttack.bottom = 0;
            FPStage.DestroyStageObject(this);
        }
        else
        {
            Vector3 starAngles = star.transform.eulerAngles;
            // The star turns 720 degrees for every 60 units of deltaTime.
            starAngles.z += FPStage.deltaTime / 60 * 720;
            star.transform.eulerAngles = starAngles;

            // Only the vertical extent is set here: with beamWidth 166 it spans +83 to -83. The
            // left and right edges keep whatever values they already have.
            hbAttack.top = beamWidth / 2;
            hbAttack.bottom = -hbAttack.top;

            FPBaseObject anyPlayer = null;
            if (FPStage.ConfirmClassWithPoolTypeID(typeof(FPPlayer), FPPlayer.classID))
            {
                while (FPStage.ForEach(FPPlayer.classID, ref anyPlayer))
                {
                    FPPlayer player = (FPPlayer)anyPlayer;
                    if (FPCollision.CheckOOBB(this, hbAttack, anyPlayer, player.hbTouch))
                    {
                        // A player who is not invincible loses super armor and takes at least 1
                        // damage. Knockback and hitstun apply only when guardTime is 15 or less,
                        // and the knockback is half the laser's own velocity.
                        if (player.invincibilityTime <= 0)
                        {
                            player.superArmor = false;
                            player.superArmorTimer = 0;
                            if (player.guardTime <= 15)
                            {
                                player.hitStun = 4;
                                player.velocity.x = this.velocity.x * 0.5f;
                                player.velocity.y = this.velocity.y * 0.5f;
                            }
                            player.healthDamage = Mathf.Max(player.healthDamage, 1f);
                            player.Action_HitSpark(this);
                        }
                        else if (player.state == player.State_Hurt || player.state == player.State_Ground || player.state == player.State_InAir)
                        {
                            if (player.invincibilityTime <= 57)
                            {
                                if (player.health <= 0)
                                {
                                    continue;
                                }
                                player.superArmor = false;
                                player.superArmorTimer = 0;
                                if (player.guardTime <= 15)
                                {
                                    player.hitStun = 4;
                                    player.velocity.x = this.velocity.x * 0.5f;
                                    player.velocity.y = this.velocity.y * 0.5f;
                                }
                                player.healthDamage += 0.1f;
                                player.invincibilityTime = 0;
                                player.Action_HitSpark(this);
                            }
                        }
                    }
                }
            }
        }
    }
    /// <summary>
    /// Picks a random whole-degree angle and spawns a ChargeParticle on a circle of the given
    /// radius. The particle is set to travel from that point to pos at speed 640.
    /// </summary>
    public void SpawnChargeParticle(Vector2 pos, float radius)
    {
        float angle = Random.Range(0, 360);
        angle *= Mathf.Deg2Rad;
        float x = radius * Mathf.Cos(angle) + pos.x;
        float y = radius * Mathf.Sin(angle) + pos.y;

        ChargeParticle particle = (ChargeParticle)FPStage.CreateStageObject(ChargeParticle.classID, x, y);
        particle.toPos = pos;
        particle.fromPos = new Vector2(x, y);
        particle.speed = 640;
    }
    /// <summary>
    /// Raises the camera shake to at least 30 and never lowers a stronger shake already running.
    /// </summary>
    public void ShakeScreen()
    {
        FPCamera.stageCamera.screenShake = Mathf.Max(FPCamera.stageCamera.screenShake, 30);
    }
}
