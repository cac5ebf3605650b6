/*
 * A door that a player enters by pressing up while grounded inside its hitbox. The door swings its
 * hinge sprites, walks the player to a set spot, starts a screen wipe, and moves the player to a
 * linked door. State_Default polls players and moves animStep toward 180 (open) or back to 0.
 * State_Open holds the chosen player, runs animStep on to 360, then waits on timer before
 * teleporting and returning control. UpdateAnimation turns animStep into hinge and depth-block
 * scales and positions; hinges and depthBlocks are parallel arrays indexed together.
 */
using UnityEngine;

public class FPDoor : FPBaseObject
{
    public FPObjectState state;

    [Header("Door Settings")]
    public FPHitBox hbTouch;
    public SpriteRenderer[] hinges;
    public SpriteRenderer[] depthBlocks;
    /// <summary>
    /// Offset from a door's position where the player is walked to, and also where the player lands
    /// relative to targetDoor.
    /// </summary>
    public Vector2 playerOffset = default(Vector2);
    /// <summary>
    /// Degrees of animStep added per unit of FPStage.deltaTime.
    /// </summary>
    public float openSpeed = 10f;
    /// <summary>
    /// Share of each hinge that swings; the remaining 1 - openScale stays fixed.
    /// </summary>
    public float openScale = 0.5f;
    public FPDoor targetDoor;
    public bool locked;
    public bool alwaysOpen;
    public AudioClip sfxOpen;
    public AudioClip sfxClose;
    [HideInInspector]
    public float resetTimer;
    public bool neverOpen;
    /// <summary>
    /// +1 or -1 per hinge, taken from the sign of its initial x scale, so mirrored hinges stay
    /// mirrored.
    /// </summary>
    private int[] scaleDirection;
    /// <summary>
    /// Animation angle in degrees: 0 is closed, 180 fully open, and 360 closed again behind the
    /// player.
    /// </summary>
    private float animStep;
    private FPPlayer targetPlayer;
    private float timer;
    /// <summary>
    /// Makes the close sound play only once for each entry.
    /// </summary>
    private bool soundFlag;
    public static int classID = -1;

    private void OnDrawGizmosSelected()
    {
        Vector3 from = default(Vector3);
        from.z = 0f;
        Vector3 to = default(Vector3);
        to.z = 0f;
        if (hbTouch.visible)
        {
            Gizmos.color = new Color(0f, 1f, 0f, 1f);
            from.x = base.transform.position.x + hbTouch.left;
            to.x = base.transform.position.x + hbTouch.right;
            from.y = base.transform.position.y + hbTouch.top;
            to.y = base.transform.position.y + hbTouch.top;
            Gizmos.DrawLine(from, to);
            from.x = base.transform.position.x + hbTouch.left;
            to.x = base.transform.position.x + hbTouch.right;
            from.y = base.transform.position.y + hbTouch.bottom;
            to.y = base.transform.position.y + hbTouch.bottom;
            Gizmos.DrawLine(from, to);
            from.x = base.transform.position.x + hbTouch.left;
            to.x = base.transform.position.x + hbTouch.left;
            from.y = base.transform.position.y + hbTouch.top;
            to.y = base.transform.position.y + hbTouch.bottom;
            Gizmos.DrawLine(from, to);
            from.x = base.transform.position.x + hbTouch.right;
            to.x = base.transform.position.x + hbTouch.right;
            from.y = base.transform.position.y + hbTouch.top;
            to.y = base.transform.position.y + hbTouch.bottom;
            Gizmos.DrawLine(from, to);
        }
    }

    private void Start()
    {
        if (hinges.Length > 0)
        {
            scaleDirection = new int[hinges.Length];
            for (int i = 0; i < hinges.Length; i++)
            {
                if (hinges[i].transform.localScale.x < 0f)
                {
                    scaleDirection[i] = -1;
                }
                else
                {
                    scaleDirection[i] = 1;
                }
                // Hinges start at full width and depth blocks at zero width; depthBlocks needs at
                // least as many entries as hinges.
                hinges[i].transform.localScale = new Vector3(scaleDirection[i], 1f, 1f);
                depthBlocks[i].transform.localScale = new Vector3(0f, 1f, 1f);
            }
        }
        state = State_Default;
        base.Start();
        classID = FPStage.RegisterObjectType(this, GetType());
        objectID = classID;
    }

    public override void ResetStaticVars()
    {
        base.ResetStaticVars();
        classID = -1;
    }

    private void Update()
    {
        if (!FPStage.objectsRegistered)
        {
            return;
        }
        if (state != null)
        {
            state();
        }
    }

    public void State_Default()
    {
        bool playerAtDoor = false;
        if (resetTimer > 0f)
        {
            FPCamera.stageCamera.SetSlack(0f, 0f);
            resetTimer -= FPStage.deltaTime;
        }
        else if (!locked && !neverOpen)
        {
            FPBaseObject fPBaseObject = null;
            while (FPStage.ForEach(FPPlayer.classID, ref fPBaseObject))
            {
                FPPlayer fPPlayer = (FPPlayer)fPBaseObject;
                if (!FPCollision.CheckOOBB(this, hbTouch, fPBaseObject, fPPlayer.hbTouch))
                {
                    continue;
                }
                playerAtDoor = true;
                // The prompt timer is zeroed on every frame of overlap, which keeps the "Enter"
                // prompt refreshed above the door.
                fPPlayer.buttonPromptAction = "Enter";
                fPPlayer.buttonPromptLocation = base.transform.position + new Vector3(0f, 80f, 0f);
                fPPlayer.buttonPromptTimer = 0f;
                // The loop keeps going after a match, so if two players press up in the same frame
                // the last one becomes targetPlayer.
                if (fPPlayer.onGround && fPPlayer.input.up)
                {
                    targetPlayer = fPPlayer;
                    targetPlayer.velocity = new Vector2(0f, 0f);
                    targetPlayer.groundVel = 0f;
                    targetPlayer.angle = 0f;
                    state = State_Open;
                }
            }
        }
        if (playerAtDoor || alwaysOpen)
        {
            // The open sound plays only when opening starts from fully closed.
            if (animStep <= 0f)
            {
                FPAudio.PlaySfx(sfxOpen);
            }
            // With openSpeed 10 and deltaTime 1, the door reaches 180 in 18 frames.
            animStep = Mathf.Min(animStep + openSpeed * FPStage.deltaTime, 180f);
            UpdateAnimation();
            return;
        }
        if (animStep > 0f)
        {
            // With no player in range and alwaysOpen off, the door swings shut again toward 0.
            animStep = Mathf.Max(animStep - openSpeed * FPStage.deltaTime, 0f);
            UpdateAnimation();
        }
    }

    public void State_Open()
    {
        // A null targetPlayer means the transfer finished on the previous frame, so the code falls
        // through to the reset below.
        if (targetPlayer != null)
        {
            targetPlayer.state = targetPlayer.State_Ball;
            targetPlayer.velocity = new Vector2(0f, 0f);
            targetPlayer.groundVel = 0f;
            if (animStep < 360f)
            {
                // The player walks 4 units per deltaTime toward the door position plus
                // playerOffset.x, clamped so it stops exactly there, and then switches to the Chat
                // animation.
                if (targetPlayer.position.x < position.x + playerOffset.x)
                {
                    targetPlayer.SetPlayerAnimation("Walking", 0f, 0f, false);
                    FPExtensions.SetSpeed(targetPlayer.animator, 2f);
                    targetPlayer.direction = FPDirection.FACING_RIGHT;
                    targetPlayer.position.x = Mathf.Min(targetPlayer.position.x + 4f * FPStage.deltaTime, position.x + playerOffset.x);
                }
                else if (targetPlayer.position.x > position.x + playerOffset.x)
                {
                    targetPlayer.SetPlayerAnimation("Walking", 0f, 0f, false);
                    FPExtensions.SetSpeed(targetPlayer.animator, 2f);
                    targetPlayer.direction = FPDirection.FACING_LEFT;
                    targetPlayer.position.x = Mathf.Max(targetPlayer.position.x - 4f * FPStage.deltaTime, position.x + playerOffset.x);
                }
                else
                {
                    targetPlayer.SetPlayerAnimation("Chat", 0f, 0f, false);
                }
                // animStep continues from wherever opening left it, up to 360; at openSpeed 10
                // that is 18 more frames from 180, with the close sound past 300.
                animStep = Mathf.Min(animStep + openSpeed * FPStage.deltaTime, 360f);
                if (!soundFlag && animStep > 300f)
                {
                    FPAudio.PlaySfx(sfxClose);
                    soundFlag = true;
                }
                // On the frame animStep hits 360 the wipe starts, and every later frame takes the
                // else branch below.
                if (animStep >= 360f)
                {
                    FPScreenTransition screenTransition = GameObject.Find("Screen Transition").GetComponent<FPScreenTransition>();
                    screenTransition.transitionType = FPTransitionTypes.LOCAL_WIPE;
                    screenTransition.transitionSpeed = 32f;
                    screenTransition.SetTransitionColor(0f, 0f, 0f);
                    screenTransition.BeginTransition();
                    FPAudio.PlayMenuSfx(FPAudio.SFX_NEXT);
                }
            }
            else
            {
                timer += FPStage.deltaTime;
                // The player is moved 42 units of deltaTime after the door closes.
                if (timer >= 42f)
                {
                    if (targetDoor != null)
                    {
                        // The player is placed at the target door's position plus this door's own
                        // playerOffset, and resetTimer keeps the target door from accepting
                        // players for 3 units of deltaTime.
                        targetPlayer.position = targetDoor.position + playerOffset;
                        targetDoor.resetTimer = 3f;
                    }
                    for (int i = 0; i < hinges.Length; i++)
                    {
                        hinges[i].sortingOrder = 0;
                        depthBlocks[i].sortingOrder = 0;
                    }
                    targetPlayer.state = targetPlayer.State_Ground;
                    targetPlayer = null;
                    timer = 0f;
                    // animStep returns to 0 before the UpdateAnimation call below, so the hinges
                    // redraw closed. On the next frame the null-target branch resets them fully
                    // and returns to State_Default.
                    animStep = 0f;
                }
            }
            UpdateAnimation();
            return;
        }
        for (int j = 0; j < hinges.Length; j++)
        {
            hinges[j].transform.localScale = new Vector3(scaleDirection[j], 1f, 1f);
            depthBlocks[j].transform.localScale = new Vector3(0f, 1f, 1f);
            hinges[j].sortingOrder = 0;
            depthBlocks[j].sortingOrder = 0;
        }
        soundFlag = false;
        state = State_Default;
    }

    /// <summary>
    /// Hinge x scale is dir·(openScale·cos(animStep) + 1 - openScale). With openScale 0.5, this
    /// gives 1 at 0°, 0.5 at 90° and 0 at 180°. The depth block uses the sine of half the angle, so
    /// it peaks at 180°.
    /// </summary>
    private void UpdateAnimation()
    {
        for (int i = 0; i < hinges.Length; i++)
        {
            hinges[i].transform.localScale = new Vector3(Mathf.Cos(Mathf.Deg2Rad * animStep) * (float)scaleDirection[i] * openScale + ((float)scaleDirection[i] * (1f - openScale)), 1f, 1f);
            depthBlocks[i].transform.localScale = new Vector3(Mathf.Sin(Mathf.Deg2Rad * animStep * 0.5f) * (float)scaleDirection[i] * openScale + ((float)scaleDirection[i] * (1f - openScale)), 1f, 1f);
            float x = hinges[i].transform.position.x;
            // The depth block's x is the hinge position plus dir × sprite rect width ×
            // (openScale·cos + 1 - openScale), which places it at the far edge of the scaled
            // hinge.
            float hingeEdgeX = x + Mathf.Cos(Mathf.Deg2Rad * animStep) * (float)scaleDirection[i] * openScale * hinges[i].sprite.rect.width;
            float depthBlockX = hingeEdgeX + (float)scaleDirection[i] * (1f - openScale) * hinges[i].sprite.rect.width;
            depthBlocks[i].transform.position = new Vector3(depthBlockX, depthBlocks[i].transform.position.y, depthBlocks[i].transform.position.z);
            // Past 180 degrees both sprites move to sorting order 4; the teleport and reset
            // branches set it back to 0.
            if (animStep > 180f)
            {
                hinges[i].sortingOrder = 4;
                depthBlocks[i].sortingOrder = 4;
            }
        }
    }

    /// <summary>
    /// Returns the player currently being taken through this door, or null when none is.
    /// </summary>
    public FPPlayer GetTargetPlayer()
    {
        return targetPlayer;
    }
}
