/*
 * A homing missile pooled as a stage object and driven by a swappable state delegate. State_Launch
 * drifts under gravity and turns the nose toward target once trackTimer reaches 0. It switches to
 * State_Boost after verticalTargetTime, or earlier when the target falls within 5 degrees of the
 * nose. That switch detaches the head, starts the smoke trail and spawns a shaped explosion.
 * State_Boost accelerates along transform.up, steers only while the target stays inside
 * headGimbalLimit, and explodes on touching a player target. Update runs the state, keeps the
 * trail on the thruster, and explodes harmlessly on terrain contact or timeout once the missile
 * has travelled far enough.
 */
using UnityEngine;
using System.Collections.Generic;

public class VLSMissile : FPBaseObject
{
    public static int classID = -1;

    public float initialLaunchSpeed = 5;
    public float gravity = -2.5f;
    public float verticalTargetTime = 1;
    public float launchAngle = 5;
    public float trackSpeedVertical = 90;
    public float maxSpeed = 25;
    public float acceleration = 25;

    public float headGimbalLimit = 30;
    public float trackSpeedBooster = 30;

    public FPObjectState state;

    public Vector2 vel;

    public List<SpriteRenderer> sprites = new List<SpriteRenderer>();

    public GameObject thrusterMain;
    public GameObject thrusterTurnLeft;
    public GameObject thrusterTurnRight;
    public GameObject thrusterDetachHead;
    public GameObject wingLeft;
    public GameObject wingRight;
    public GameObject head;
    Vector3 headInit;

    public float lifeTimeMax;

    float trackTimer;
    float lifeTimer;
    float speed;

    public FPBaseObject target;

    public float launchedDistance;
    Vector2 initPos;

    public SmokeTrail t;
    public FPHitBox hbTouch;

    public AudioClip sfxBigExplode;
    public AudioClip sfxSmallExplode;

    public Material matMask;
    public Material matNormal;

    /// <summary>
    /// Draws the touch hitbox in the editor as a green rectangle, from the top, bottom, left and
    /// right offsets relative to the position.
    /// </summary>
    void OnDrawGizmos()
    {
        Vector3 p1;
        Vector3 p2;
        p1.z = 0;
        p2.z = 0;

        if (hbTouch.visible)
        {
            Gizmos.color = new Color(0f, 0.75f, 0f, 1.0f);
            p1.x = this.transform.position.x + hbTouch.left;
            p2.x = this.transform.position.x + hbTouch.right;
            p1.y = this.transform.position.y + hbTouch.top;
            p2.y = this.transform.position.y + hbTouch.top;
            Gizmos.DrawLine(p1, p2);
            p1.x = this.transform.position.x + hbTouch.left;
            p2.x = this.transform.position.x + hbTouch.right;
            p1.y = this.transform.position.y + hbTouch.bottom;
            p2.y = this.transform.position.y + hbTouch.bottom;
            Gizmos.DrawLine(p1, p2);

            p1.x = this.transform.position.x + hbTouch.left;
            p2.x = this.transform.position.x + hbTouch.left;
            p1.y = this.transform.position.y + hbTouch.top;
            p2.y = this.transform.position.y + hbTouch.bottom;
            Gizmos.DrawLine(p1, p2);
            p1.x = this.transform.position.x + hbTouch.right;
            p2.x = this.transform.position.x + hbTouch.right;
            p1.y = this.transform.position.y + hbTouch.top;
            p2.y = this.transform.position.y + hbTouch.bottom;
            Gizmos.DrawLine(p1, p2);
        }
    }

    void Start ()
    {
        sprites.Add(this.GetComponent<SpriteRenderer>());
        SpriteRenderer[] sp = this.GetComponentsInChildren<SpriteRenderer>();
        sprites.AddRange(sp);

        foreach (SpriteRenderer s in sprites)
        {
            s.material = matMask;
        }

        // The head's rest position is recorded before anything can detach it, so Setup can put it
        // back each time the object is reused.
        headInit = head.transform.localPosition;
        state = new FPObjectState(State_Launch);

        base.Start();

        classID = FPStage.RegisterObjectType(this, this.GetType(), 32);
        objectID = classID;
    }

    public override void ObjectCreated()
    {
        Setup();
    }

    /// <summary>
    /// Resets a pooled missile to its launch pose: thrusters off, head reattached, wings folded to
    /// ±90 degrees. It also clears target, so a target must be assigned after ObjectCreated runs.
    /// </summary>
    public void Setup()
    {
        thrusterMain.SetActive(false);
        thrusterTurnLeft.SetActive(false);
        thrusterTurnRight.SetActive(false);
        thrusterDetachHead.SetActive(false);

        head.SetActive(true);

        head.transform.parent = this.transform;
        head.transform.localPosition = headInit;
        head.transform.localEulerAngles = Vector3.zero;

        wingLeft.transform.localEulerAngles = new Vector3(0, 0, 90);
        wingRight.transform.localEulerAngles = new Vector3(0, 0, -90);

        // Starting at -0.5 delays steering until trackTimer climbs back to 0 in State_Launch.
        trackTimer = -0.5f;
        lifeTimer = 0;
        launchedDistance = 0;
        // initPos is the origin that launchedDistance is measured from, so it must be captured at
        // the spawn position.
        initPos = this.transform.position;

        target = null;
        speed = 0;

        foreach (SpriteRenderer s in sprites)
        {
            s.material = matMask;
        }

        state = new FPObjectState(State_Launch);

        this.activationMode = FPActivationMode.XY_RANGE;
        this.activationRange = new Vector2(1000, 1000);
    }

    /// <summary>
    /// The head may be unparented after boost, so it is hidden directly. The trail is cut and its
    /// reference dropped so Update stops moving it.
    /// </summary>
    public override void OnDeactivation()
    {
        trackTimer = -0.5f;
        state = new FPObjectState(State_Launch);
        head.SetActive(false);
        if (t != null)
        {
            t.CutTrail();
        }
        t = null;
    }

    public override void ResetStaticVars()
    {
        base.ResetStaticVars();
        classID = -1;
    }
	
	void Update ()
    {
        if (FPStage.objectsRegistered)
        {
            if (state != null)
            {
                state();
            }
        }

        if (t != null)
        {
            t.position = thrusterMain.transform.position;
        }

        // Lifetime and terrain checks start only beyond 72 units from launch, and the material
        // swap happens at 59. Both explosions here pass true, so timeouts and terrain hits deal no
        // damage.
        if (launchedDistance > 72)
        {
            lifeTimer += FPStage.deltaTime;
            if (FPCollision.CheckTerrainCircleThroughPlatforms(this, 16) || lifeTimer >= lifeTimeMax)
            {
                Explode(true);
            }
        }

        if (launchedDistance > 59 && sprites[0].material != matNormal) 
        {
            foreach (SpriteRenderer s in sprites)
            {
                s.material = matNormal;
            }
        }
    }

    void Explode (bool nodamage)
    {
        BigExplosion b = FPStage.CreateStageObject(BigExplosion.classID, position.x, position.y) as BigExplosion;
        b.isNonDamaging = nodamage;
        FPAudio.PlaySfx(sfxBigExplode);
        FPStage.DestroyStageObject(this);
    }

    /// <summary>
    /// vel is scaled by deltaTime / 60 when gravity is added but by the full deltaTime when applied
    /// to position. launchedDistance only ever grows, so it records the farthest point reached.
    /// </summary>
    void State_Launch ()
    {
        vel += Vector2.up * gravity * (FPStage.deltaTime / 60);
        trackTimer += FPStage.deltaTime / 60;

        float d = Vector2.Distance(initPos, this.transform.position);
        if (d > launchedDistance)
        {
            launchedDistance = d;
        }

        this.position += vel * FPStage.deltaTime;

        if (trackTimer >= 0 && target != null)
        {
            Vector3 last = this.transform.up;
            RotateTowardsRate(this.transform, target.transform, 90, trackSpeedVertical * FPStage.deltaTime / 60);
            Vector3 cross = Vector3.Cross(last, this.transform.up);
            
            // The z of the cross product between the old and new up vectors gives the turn
            // direction. Positive lights the left turn thruster, negative the right. Zero leaves
            // both as they were.
            if (cross.z > 0)
            {
                thrusterTurnLeft.SetActive(true);
                thrusterTurnRight.SetActive(false);
            }
            else if (cross.z < 0)
            {
                thrusterTurnLeft.SetActive(false);
                thrusterTurnRight.SetActive(true);
            }
        }

        if (trackTimer >= verticalTargetTime || (CheckViewCone(target.transform, 5) && trackTimer > 0))
        {
            state = new FPObjectState(State_Boost);
            // Unparenting the head lets State_Boost move it on its own. vel is zeroed because
            // boost moves by speed along transform.up instead.
            head.transform.parent = null;
            thrusterMain.SetActive(true);
            thrusterTurnLeft.SetActive(false);
            thrusterTurnRight.SetActive(false);
            thrusterDetachHead.SetActive(true);
            FPAudio.PlaySfx(sfxSmallExplode);

            t = FPStage.CreateStageObject(SmokeTrail.classID, thrusterMain.transform.position.x, thrusterMain.transform.position.y) as SmokeTrail;

            vel = Vector2.zero;

            ShapedExplosion e = FPStage.CreateStageObject(ShapedExplosion.classID, thrusterMain.transform.position.x, thrusterMain.transform.position.y) as ShapedExplosion;
            e.angle = thrusterMain.transform.eulerAngles.z;
            e.transform.eulerAngles = thrusterMain.transform.eulerAngles;
            // The explosion copies the thruster's rotation, then its transform is turned a further
            // 90 degrees. Its angle field keeps the unrotated value.
            Vector3 euler = e.transform.eulerAngles;
            euler.z += 90;
            e.transform.eulerAngles = euler;


            if (sprites[0].material != matNormal)
            {
                foreach (SpriteRenderer s in sprites)
                {
                    s.material = matNormal;
                }
            }
        }
    }

    void State_Boost ()
    {
        // speed ramps by acceleration each 60 deltaTime units and is clamped to maxSpeed.
        speed += (FPStage.deltaTime / 60) * acceleration;
        if (speed > maxSpeed)
        {
            speed = maxSpeed;
        }
        // Steering happens only while the target is inside the gimbal cone. Once the target leaves
        // it, the missile flies straight.
        if (CheckViewCone(target.transform, headGimbalLimit))
        {
            RotateTowardsRate(this.transform, target.transform, 90, (trackSpeedBooster * FPStage.deltaTime / 60));
        }

        this.position += (Vector2)this.transform.up * speed * (FPStage.deltaTime / 60);


        Vector3 euler;
        euler = wingLeft.transform.localEulerAngles;
        // Folds each wing toward 0 degrees at 6 degrees per deltaTime unit, so a wing at 90 closes
        // after 15 units.
        euler.z = Mathf.MoveTowardsAngle(euler.z, 0, 180 * FPStage.deltaTime / 30);
        wingLeft.transform.localEulerAngles = euler;

        euler = wingRight.transform.localEulerAngles;
        euler.z = Mathf.MoveTowardsAngle(euler.z, 0, 180 * FPStage.deltaTime / 30);
        wingRight.transform.localEulerAngles = euler;

        // Contact damage is checked only when the target is an FPPlayer, and then it explodes with
        // damage.
        FPPlayer p = target as FPPlayer;
        if (p != null)
        {
            if (FPCollision.CheckOOBB(this, hbTouch, p, p.hbTouch))
            {
                Explode(false);
            }
        }

        // The detached head falls by gravity per raw deltaTime and drifts along its frozen up
        // vector at maxSpeed.
        Vector3 hp = head.transform.position;
        hp.y += (FPStage.deltaTime * gravity);
        hp += head.transform.up * (maxSpeed * FPStage.deltaTime / 60);
        head.transform.position = hp;
    }

    /// <summary>
    /// Compares the dot product of the nose and the unit direction to the target against the cosine
    /// of the half-angle. With angle 5 the dot must exceed about 0.996. With 90 it must exceed 0,
    /// meaning anywhere in front.
    /// </summary>
    public bool CheckViewCone(Transform target, float angle)
    {
        float ca = Mathf.Cos(angle * Mathf.Deg2Rad);

        Vector2 t = (target.position - this.transform.position).normalized;
        if (Vector2.Dot(this.transform.up, t) > ca)
        {
            return true;
        }

        return false;
    }

    public void RotateTowardsRate (Transform a, Transform b, float offset, float rate)
    {
        Vector3 l3 = b.transform.position - a.transform.position;
        // atan2 measures from +x, and the offset of 90 aligns transform.up instead. A target
        // straight to the right gives -90, which turns up to point along +x.
        float targetAngle = Mathf.Atan2(l3.y, l3.x) * 180 / Mathf.PI - offset;
        Quaternion r0 = Quaternion.AngleAxis(targetAngle, Vector3.forward);
        float angleRatio = Quaternion.Angle(a.rotation, r0);
        // If the gap exceeds half the rate, the slerp fraction rate / gap turns about rate
        // degrees, for example a rate of 3 against a 30 degree gap gives 0.1. Smaller gaps snap
        // straight to the target.
        if (angleRatio > rate / 2)
        {
            angleRatio = rate / angleRatio;
        }
        else
        { 
            angleRatio = 1;
        }
        a.transform.rotation = Quaternion.Slerp(a.rotation, r0, angleRatio);
        // Copies the resulting z rotation of this object into angle. Both callers pass
        // this.transform as a.
        angle = this.transform.localEulerAngles.z;
    }
}
