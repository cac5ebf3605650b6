/*
 * Runs a short impact effect with an attack hitbox that hurts overlapping players of another
 * faction. The hitbox stays enabled for hitboxDurationDefault time units, and the object is
 * removed only when the clip has played through and that time is used up. Start and ObjectCreated
 * set the same timer and hitbox state, so every creation begins alike.
 */
using UnityEngine;

public class JumpDiscWarpImpact : FPBaseObject {
    public static int classID = -1;

    [HideInInspector] public bool animationFinished;

    public Animator animator;

    public FPHitBox hbAttack;
    public float attackPower;
    public float hitboxDurationDefault;
    [HideInInspector] public float hitboxDurationRemaining;

    [HideInInspector] public float attackEnemyInvTime;

    [HideInInspector] public Vector2 attackKnockback;

    [HideInInspector] public string faction;

    [HideInInspector] public FPPlayer parentPlayer;
    [HideInInspector] public FPBaseEnemy parentBoss;
    public FPBaseObject parentGeneric;

    void Start() {
        animator = GetComponent<Animator>();

        animationFinished = false;
        hitboxDurationRemaining = hitboxDurationDefault;
        // One time unit longer than the hitbox lasts.
        attackEnemyInvTime = hitboxDurationDefault + 1f;
        hbAttack.enabled = true;

        base.Start();

        classID = FPStage.RegisterObjectType(this, this.GetType(), 8);
        objectID = classID;
    }

    public override void ResetStaticVars() {
        base.ResetStaticVars();

        classID = -1;
    }

    

    // Called when object is created
    public override void ObjectCreated() {
        animationFinished = false;
        hitboxDurationRemaining = hitboxDurationDefault;
        attackEnemyInvTime = hitboxDurationDefault + 1f;
        hbAttack.enabled = true;

        parentPlayer = null;
        parentBoss = null;
        parentGeneric = null;

        // Knockback is reset to straight up at 4.5 on each creation.
        attackKnockback.x = 0f;
        attackKnockback.y = 4.5f;

        activationMode = FPActivationMode.ALWAYS_ACTIVE;

        animator.Play("JumpDiscWarpImpact", -1, 0f);
    }



    void Update() {
        // normalizedTime reaches 1 once the clip has played through; the flag then stays set.
        if (animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1f) {
            animationFinished = true;
        }

        // The hitbox is switched off on the first frame after the countdown reaches zero or below.
        if (hitboxDurationRemaining > 0f) {
            hitboxDurationRemaining -= FPStage.deltaTime;
        }
        else {
            hbAttack.enabled = false;
        }

        if (animationFinished == true && hitboxDurationRemaining <= 0f) {
            FPStage.DestroyStageObject(this);
        }
        else {
            // Collect player
            if (FPStage.ConfirmClassWithPoolTypeID(typeof(FPPlayer), FPPlayer.classID) == true) {
                FPBaseObject colGeneric = null;
                while (FPStage.ForEach(FPPlayer.classID, ref colGeneric) == true) {
                    FPPlayer colPlayer = (FPPlayer)colGeneric;

                    // Players sharing this object's faction are skipped before any overlap test.
                    if (faction != colPlayer.faction && FPCollision.CheckOOBB(this, hbAttack, colGeneric, colPlayer.hbTouch, false, false, false) == true) {
                        // A player without invincibility takes attackPower * 0.1, so 20 adds 2,
                        // with knockback (0, 4.5); hit stun of 4 applies only while guardTime is
                        // at most 15.
                        if (colPlayer.invincibilityTime <= 0f) {
                            if (colPlayer.guardTime <= 15f) {
                                colPlayer.hitStun = 4f;
                            }
                            colPlayer.healthDamage += attackPower * 0.1f;
                            colPlayer.hurtKnockbackX = attackKnockback.x;
                            colPlayer.hurtKnockbackY = attackKnockback.y;
                            colPlayer.Action_HitSpark(this);
                        }
                        else if (colPlayer.state == colPlayer.State_Hurt || colPlayer.state == colPlayer.State_Ground || colPlayer.state == colPlayer.State_InAir) {
                            if (colPlayer.invincibilityTime <= 54f) {
                                if (colPlayer.guardTime <= 15f) {
                                    colPlayer.hitStun = 4f;
                                }
                                colPlayer.healthDamage += attackPower * 0.05f;
                                colPlayer.invincibilityTime = 0f;
                                colPlayer.hurtKnockbackX = attackKnockback.x;
                                colPlayer.hurtKnockbackY = attackKnockback.y;
                                colPlayer.Action_HitSpark(this);
                            }
                        }
                    }
                }
            }
        }
    }
}
