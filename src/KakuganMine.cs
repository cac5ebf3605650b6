/*
 * Drives a mine that waits until a player enters its detection box and then homes in on the
 * nearest player. While homing, it turns toward the target at most turnSpeed degrees per frame
 * unit and accelerates up to maxSpeed. It beeps and flashes at a rate that rises once 140 frame
 * units have passed since it was triggered. It explodes on touching the player, on hitting
 * terrain, or once that time passes 200 frame units. The explosion shakes the camera, plays a
 * sound and spawns a BigExplosion before removing the mine.
 */
using UnityEngine;

//Description: A mine that will chase the player. Upon hitting the player, it releases a grid of painful sparks

public class KakuganMine : FPBaseObject
{
    /// <summary>
    /// Holds the behaviour for the current frame: State_Default while waiting, State_Follow after a
    /// player is detected.
    /// </summary>
    FPObjectState state;

    [Header("Mine Settings")]
    public FPHitBox hbDetect;
    public FPHitBox hbTouch;
    public float turnSpeed;
    public float maxSpeed;
    /// <summary>
    /// When false, players with invincibility time left don't trigger the mine.
    /// </summary>
    public bool detectInvinciblePlayers = true;

    //Hidden
    [HideInInspector]
    public Animator animator;

    public static int classID = -1;
    private float beepTimer;
    private FPPlayer targetPlayer;

    [Header("Sfx Settings")]
    public float soundRange;
    /// <summary>
    /// A dedicated child AudioSource, so the beep's pitch can vary without affecting other sounds.
    /// </summary>
    private AudioSource audioChannel;
    public AudioClip sfxTrigger;
    public AudioClip sfxBeep;
    public AudioClip sfxExplode;
    private bool playSounds;

    /// <summary>
    /// Heading in degrees. It is turned gradually toward targetAngle.
    /// </summary>
    private float moveAngle;
    private float targetAngle;
    private float moveSpeed;
    /// <summary>
    /// Time since the mine was triggered. It speeds up the beeping and the animation and forces an
    /// explosion after 200 frame units.
    /// </summary>
    private float decayTimer;
    private float flashTime;
    /// <summary>
    /// Tracks which material is applied, so the renderer's material is replaced only when the flash
    /// starts or ends.
    /// </summary>
    private bool flashing;

	private void OnDrawGizmosSelected()
	{
		Vector3 gizpos1 = new Vector3();
		gizpos1.z = 0;
		Vector3 gizpos2 = new Vector3();
		gizpos2.z = 0;

		if(hbTouch.visible)
		{
			Gizmos.color = new Color(0.75f, 0, 0, 1);
			gizpos1.x = base.transform.position.x + hbTouch.left;
			gizpos2.x = base.transform.position.x + hbTouch.right;
			gizpos1.y = base.transform.position.y + hbTouch.top;
			gizpos2.y = base.transform.position.y + hbTouch.top;
			Gizmos.DrawLine(gizpos1, gizpos2);
			gizpos1.x = base.transform.position.x + hbTouch.left;
			gizpos2.x = base.transform.position.x + hbTouch.right;
			gizpos1.y = base.transform.position.y + hbTouch.bottom;
			gizpos2.y = base.transform.position.y + hbTouch.bottom;
			Gizmos.DrawLine(gizpos1, gizpos2);
			gizpos1.x = base.transform.position.x + hbTouch.left;
			gizpos2.x = base.transform.position.x + hbTouch.left;
			gizpos1.y = base.transform.position.y + hbTouch.top;
			gizpos2.y = base.transform.position.y + hbTouch.bottom;
			Gizmos.DrawLine(gizpos1, gizpos2);
			gizpos1.x = base.transform.position.x + hbTouch.right;
			gizpos2.x = base.transform.position.x + hbTouch.right;
			gizpos1.y = base.transform.position.y + hbTouch.top;
			gizpos2.y = base.transform.position.y + hbTouch.bottom;
			Gizmos.DrawLine(gizpos1, gizpos2);
		}

		if(hbDetect.visible)
		{
			Gizmos.color = new Color(1, 1, 1, 1.00f);
			gizpos1.x = base.transform.position.x + hbDetect.left;
			gizpos2.x = base.transform.position.x + hbDetect.right;
			gizpos1.y = base.transform.position.y + hbDetect.top;
			gizpos2.y = base.transform.position.y + hbDetect.top;
			Gizmos.DrawLine(gizpos1, gizpos2);
			gizpos1.x = base.transform.position.x + hbDetect.left;
			gizpos2.x = base.transform.position.x + hbDetect.right;
			gizpos1.y = base.transform.position.y + hbDetect.bottom;
			gizpos2.y = base.transform.position.y + hbDetect.bottom;
			Gizmos.DrawLine(gizpos1, gizpos2);
			gizpos1.x = base.transform.position.x + hbDetect.left;
			gizpos2.x = base.transform.position.x + hbDetect.left;
			gizpos1.y = base.transform.position.y + hbDetect.top;
			gizpos2.y = base.transform.position.y + hbDetect.bottom;
			Gizmos.DrawLine(gizpos1, gizpos2);
			gizpos1.x = base.transform.position.x + hbDetect.right;
			gizpos2.x = base.transform.position.x + hbDetect.right;
			gizpos1.y = base.transform.position.y + hbDetect.top;
			gizpos2.y = base.transform.position.y + hbDetect.bottom;
			Gizmos.DrawLine(gizpos1, gizpos2);
		}
	}

    /// <summary>
    /// Builds the beep channel under this object and registers the type, then deactivates the
    /// GameObject.
    /// </summary>
    void Start()
    {
        GameObject tempAudioObj = new GameObject("KakuganMineAudioSource");
        tempAudioObj.transform.parent = gameObject.transform;

        audioChannel = tempAudioObj.AddComponent<AudioSource>();
        audioChannel.clip = sfxBeep;
        audioChannel.playOnAwake = false;

        state = new FPObjectState(this.State_Default);

        animator = GetComponent<Animator>();

        base.Start();
        classID = FPStage.RegisterObjectType(this, GetType(), 64);
        objectID = classID;

        this.gameObject.SetActive(false);
    }

    public override void ResetStaticVars()
    {
        base.ResetStaticVars();
        classID = -1;
    }

    public override void ObjectCreated()
    {
        // Activates only within range while idle. Triggering switches to ALWAYS_ACTIVE, so a chase
        // continues out of range.
        activationMode = FPActivationMode.XY_RANGE;
        state = new FPObjectState(this.State_Default);
        moveSpeed = 0;
        decayTimer = 0;
        beepTimer = 0;


    }

    // Update is called once per frame
    void Update()
    {
        // The volume is kept in step with the saved SFX setting every frame, before the
        // registration check.
        audioChannel.volume = FPSaveManager.volumeSfx;

        if (position.x >= FPCamera.stageCamera.left - soundRange && position.x <= FPCamera.stageCamera.right + soundRange && position.y <= FPCamera.stageCamera.top + soundRange && position.y >= FPCamera.stageCamera.bottom - soundRange)
        {
            playSounds = true;
        }
        else
        {
            playSounds = false;
        }

        //Execute state
        if (FPStage.objectsRegistered == false) { return; }
        if (state != null)
        {
            state();
        }
    }


    void State_Default()
    {
        animator.SetSpeed(1f);

        FPBaseObject obj = null;
        FPPlayer plr;

        while (FPStage.ForEach(FPPlayer.classID, ref obj))
        {
            plr = obj as FPPlayer;
            // Detection uses hbDetect, while the chase's contact check uses hbTouch.
            if (FPCollision.CheckOOBB(this, hbDetect, obj, plr.hbTouch))
            {
                if (detectInvinciblePlayers || plr.invincibilityTime <= 0)
                {
                    // The first heading points straight at the detecting player. Its speed starts
                    // at 0.
                    moveAngle = Mathf.Atan2(plr.position.y - position.y, plr.position.x - position.x) * FPCommon.rad2Deg;
                    state = new FPObjectState(State_Follow);
                    FPAudio.PlaySfx(sfxTrigger);
                    activationMode = FPActivationMode.ALWAYS_ACTIVE;
                }
            }
        }
    }

    void State_Follow()
    {
        //Determine closest player
        targetPlayer = FPStage.FindNearestPlayer(this, 10000);
        if (targetPlayer != null)
        {
            targetAngle = Mathf.Atan2(targetPlayer.position.y - position.y, targetPlayer.position.x - position.x) * FPCommon.rad2Deg;
            // Touching explodes the mine regardless of the player's invincibility.
            if (FPCollision.CheckOOBB(this, hbTouch, targetPlayer, targetPlayer.hbTouch))
            {
                Explode();
                return;
            }
        }

        //Update angle
        moveAngle += Mathf.Max(Mathf.Min((targetAngle - moveAngle + 540) % 360 - 180, turnSpeed), -1 * turnSpeed) * FPStage.deltaTime;

        //Update velocity/speed
        moveSpeed = Mathf.Min(moveSpeed + (0.25f) * FPStage.deltaTime, maxSpeed);

        //Use X-Velocity/Y-Velocity to move object
        position.x += Mathf.Cos(FPCommon.deg2Rad * moveAngle) * moveSpeed * FPStage.deltaTime;
        position.y += Mathf.Sin(FPCommon.deg2Rad * moveAngle) * moveSpeed * FPStage.deltaTime;


        //Play a random sfx every so often to give off a beeping effect
        if (decayTimer > 140)
        {
            beepTimer += (1 + (decayTimer * 0.01f)) * FPStage.deltaTime;
        }
        else
        {
            beepTimer += FPStage.deltaTime;
        }
        if (beepTimer >= 20)
        {

            beepTimer = 0;
            // Each beep starts a flash 3 frame units long, even when the beep is out of sound
            // range.
            flashTime = 3;
            if (playSounds == true)
            {
                audioChannel.pitch = Random.Range(0.95f, 1.05f);
                audioChannel.Play();
            }
        }

        if (this != null)
        {
            if (flashTime > 0)
            {
                flashTime -= FPStage.deltaTime;
                if (flashing == false)
                {

                    GetComponentInChildren<Renderer>().material = FPResources.material[FPResources.MATERIAL_LOWFLASH];
                    flashing = true;
                }
            }
            else
            {
                if (flashing == true)
                {

                    GetComponentInChildren<Renderer>().material = FPResources.material[FPResources.MATERIAL_DEFAULT];
                    flashing = false;
                }
            }
        }

        decayTimer += FPStage.deltaTime;
        // The animation speeds up with the timer and reaches double speed at 200 frame units.
        animator.SetSpeed(1f + (decayTimer * 0.005f));
        // Terrain contact is tested with a 32-unit circle that includes platforms.
        if (decayTimer > 200 || FPCollision.CheckTerrainCircleThroughPlatforms(this, 32))
        {
            Explode();
        }
    }

    void Explode()
    {
        // Screen shake is raised to at least 15 and never lowered.
        FPCamera.stageCamera.screenShake = Mathf.Max(FPCamera.stageCamera.screenShake, 15);
        FPAudio.PlaySfx(sfxExplode);
        FPStage.CreateStageObject(BigExplosion.classID, position.x, position.y);
        FPStage.DestroyStageObject(this);
    }

}
