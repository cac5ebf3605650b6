/*
 * Every 2 units of stage time the object fires a ring of four projectiles 90 degrees apart,
 * turning the ring 15 degrees per burst and shaking the camera. It destroys itself after duration.
 * ObjectCreated resets both timers for each reuse.
 */
using UnityEngine;

/*
 * An explosion effect that emits small shots in all directions
 */

public class WarheadExplosion : FPBaseObject {

    public static int classID = -1;

    public FPHitBox hbTouch;
    public string faction;
    public float shotVelocity = 10;
    public float duration;

    public RuntimeAnimatorController projectileAnimator;

    float particleTimer;
    float decayTimer;
    int projectilesFired;

    // Use this for initialization
    void Start() {
        base.Start();
        classID = FPStage.RegisterObjectType(this, GetType(), 4 * 4);
        objectID = classID;
        gameObject.SetActive(false);
    }

    public override void ResetStaticVars() {
        base.ResetStaticVars();
        classID = -1;
    }

    public override void ObjectCreated() {
        activationMode = FPActivationMode.ALWAYS_ACTIVE;
        particleTimer = 0;
        decayTimer = 0;
    }

    // Update is called once per frame
    void Update() {
        // Subtracting 2 rather than zeroing carries leftover time into the next burst; still, at
        // most one burst fires per frame even if deltaTime exceeds 2.
        particleTimer += FPStage.deltaTime;
        if (particleTimer >= 2) {
            particleTimer -= 2;
            for (int i = 0; i < 4; i++) {
                // Burst n fires at 15n, 15n+90, 15n+180 and 15n+270 degrees, e.g. burst 2 uses 30,
                // 120, 210 and 300. Each shot starts 10 to 50 units out along its angle, moves
                // outward at shotVelocity and has its angle set to a+180.
                float a = projectilesFired * 15 + i * 90;
                float d = Random.Range(10f, 50f);
                ProjectileBasic shot = (ProjectileBasic)FPStage.CreateStageObject(ProjectileBasic.classID,
                position.x + Mathf.Cos(Mathf.Deg2Rad * a) * d,
                position.y + Mathf.Sin(Mathf.Deg2Rad * a) * d);
                shot.animatorController = projectileAnimator;
                shot.animator = shot.GetComponent<Animator>();
                shot.animator.runtimeAnimatorController = shot.animatorController;
                shot.direction = direction;
                shot.angle = a + 180;
                shot.velocity.x = Mathf.Cos(Mathf.Deg2Rad * a) * shotVelocity;
                shot.velocity.y = Mathf.Sin(Mathf.Deg2Rad * a) * shotVelocity;
                // Shots burst with fire, ignore target invincibility and share this object's
                // faction.
                shot.explodeType = FPExplodeType.FIREBURST;
                shot.sfxExplode = null;
                shot.parentObject = this;
                shot.faction = faction;
                shot.ignoreInvincibility = true;
            }
            // Shake is raised to at least 15, never lowered.
            FPCamera.stageCamera.screenShake = Mathf.Max(FPCamera.stageCamera.screenShake, 15);
            projectilesFired++;
        }
        decayTimer += FPStage.deltaTime;
        // Removal is checked after bursting, so the final frame can still fire.
        if (decayTimer > duration) {
            FPStage.DestroyStageObject(this);
        }
    }
}
