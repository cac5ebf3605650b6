/*
 * A platform built from segments that fall one after another once a player stands on it or
 * overlaps its touch hitbox, or right away when collapseAtStart is set. Update runs the current
 * state delegate only after the stage has registered its objects. State_Default waits for a
 * trigger, and State_Collapse then drops the segments and switches off their colliders. Once every
 * segment has been released, State_Collapse restores the platform when it lies far enough outside
 * the camera view. Start must record each segment's starting local y and its collider before any
 * state runs, because respawn restores from those arrays.
 */
using UnityEngine;

public class FPCollapsingPlatform : FPBaseObject
{
    public FPObjectState state;

    [Header("Platform Settings")]
    public FPHitBox hbTouch;
    public bool collapseAtStart;
    public float segmentFallTime = 3f;
    public float segmentFallDistance = 600f;
    public GameObject[] segments;
    public int collisionDisablePoint = 5;
    public bool respawnEnabled = true;
    public AudioClip sfxCollapse;
    /// <summary>
    /// Local y of each segment, captured in Start; respawn puts every segment back at these
    /// heights.
    /// </summary>
    private float[] segmentStartPosition;
    /// <summary>
    /// Vertical speed of each segment, negative while falling and limited to -30 per unit of
    /// FPStage.deltaTime.
    /// </summary>
    private float[] segmentSpeed;
    private Collider2D colliderPlatform;
    private Collider2D[] colliderSegment;
    /// <summary>
    /// Highest released segment index; segments 0 through currentSegment fall. It counts up to
    /// segments.Length, one past the last index, which means every segment has been released.
    /// </summary>
    private int currentSegment;
    /// <summary>
    /// Builds up deltaTime until it reaches segmentFallTime, then releases the next segment and
    /// restarts from zero.
    /// </summary>
    private float collapseTimer;
    public static int classID = -1;

    /// <summary>
    /// Draws hbTouch as four blue lines around the object's position while the object is selected
    /// in the editor and the hitbox is flagged visible.
    /// </summary>
    private void OnDrawGizmosSelected()
    {
        Vector3 from = default(Vector3);
        from.z = 0f;
        Vector3 to = default(Vector3);
        to.z = 0f;
        if (!hbTouch.visible)
        {
            return;
        }
        Gizmos.color = new Color(0f, 0f, 0.75f, 1f);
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

    private void Start()
    {
        colliderPlatform = GetComponent<Collider2D>();
        // All per-segment arrays are sized from segments, so index i refers to the same segment in
        // each of them.
        colliderSegment = new Collider2D[segments.Length];
        state = State_Default;
        segmentStartPosition = new float[segments.Length];
        segmentSpeed = new float[segments.Length];
        for (int i = 0; i < segments.Length; i++)
        {
            segmentStartPosition[i] = segments[i].transform.localPosition.y;
            colliderSegment[i] = segments[i].GetComponent<Collider2D>();
        }
        base.Start();
        // classID is static and shared by every instance; registration returns the type ID, which
        // also becomes this object's objectID.
        classID = FPStage.RegisterObjectType(this, GetType());
        objectID = classID;
    }

    public override void ResetStaticVars()
    {
        base.ResetStaticVars();
        // Puts the shared type ID back to -1 so the next registration assigns it again.
        classID = -1;
    }

    private void Update()
    {
        // No state logic runs until FPStage reports its objects registered, since State_Default
        // walks the registered players.
        if (FPStage.objectsRegistered && state != null)
        {
            state();
        }
    }

    private void State_Default()
    {
        // A platform with no Collider2D of its own never leaves this state.
        if (colliderPlatform != null)
        {
            // collapseAtStart only fires when activationMode is not NEVER_ACTIVE; the platform
            // is then kept always active so it finishes falling even off screen.
            if (collapseAtStart && activationMode != FPActivationMode.NEVER_ACTIVE)
            {
                activationMode = FPActivationMode.ALWAYS_ACTIVE;
                state = State_Collapse;
                FPAudio.PlaySfx(sfxCollapse);
                return;
            }
            FPBaseObject fPBaseObject = null;
            // FPStage.ForEach steps through registered players of FPPlayer.classID, carrying its
            // position in the ref variable, which starts at null.
            while (FPStage.ForEach(FPPlayer.classID, ref fPBaseObject))
            {
                FPPlayer fPPlayer = (FPPlayer)fPBaseObject;
                // A player triggers the collapse either by standing on this collider or by
                // overlapping the two touch hitboxes.
                if (fPPlayer.colliderGround == colliderPlatform || FPCollision.CheckOOBB(this, hbTouch, fPBaseObject, fPPlayer.hbTouch))
                {
                    activationMode = FPActivationMode.ALWAYS_ACTIVE;
                    state = State_Collapse;
                    FPAudio.PlaySfx(sfxCollapse);
                }
            }
        }
    }

    private void State_Collapse()
    {
        for (int i = 0; i < segments.Length; i++)
        {
            // Only released segments move; on the first collapse frame currentSegment is 0, so
            // segment 0 starts falling immediately.
            if (i <= currentSegment)
            {
                if (colliderSegment[i] != null)
                {
                    colliderSegment[i].enabled = false;
                }
                // Each step subtracts 0.4 times deltaTime down to -30. With deltaTime 1, the speed
                // is -4 after 10 frames, and the segment has moved 0.4×(1+…+10) = 22 units down.
                segmentSpeed[i] = Mathf.Max(segmentSpeed[i] - 0.4f * FPStage.deltaTime, -30f);
                segments[i].transform.localPosition += new Vector3(0f, segmentSpeed[i] * FPStage.deltaTime, 0f);
                // The test uses -segmentFallDistance as an absolute local height, not one relative
                // to the start. With the default 600, a segment is hidden once it drops below
                // local y -600, and activeSelf makes the smoke spawn once per segment.
                if (segments[i].activeSelf && segments[i].transform.localPosition.y < 0f - segmentFallDistance)
                {
                    FPStage.CreateStageObject(SmokeBlast.classID, segments[i].transform.position.x, segments[i].transform.position.y);
                    segments[i].SetActive(value: false);
                }
            }
        }
        // While segments remain to release, the timer advances. With segmentFallTime 3 and 4
        // segments, the index reaches 4 after 12 units of deltaTime, and the respawn check starts
        // on the next frame.
        if (currentSegment < segments.Length)
        {
            collapseTimer += FPStage.deltaTime;
            if (collapseTimer >= segmentFallTime)
            {
                collapseTimer = 0f;
                currentSegment++;
            }
            // If segments has fewer entries than collisionDisablePoint (default 5), currentSegment
            // never reaches it and the platform collider stays enabled.
            if (currentSegment >= collisionDisablePoint)
            {
                colliderPlatform.enabled = false;
            }
            return;
        }
        if (respawnEnabled)
        {
            float left = FPCamera.stageCamera.left;
            float right = FPCamera.stageCamera.right;
            float top = FPCamera.stageCamera.top;
            float bottom = FPCamera.stageCamera.bottom;
            // Respawn waits until the platform position lies outside the camera rectangle widened
            // by activationRange less a 40-unit margin on each side.
            if (position.x < left - activationRange.x + 40f || position.x > right + activationRange.x - 40f || position.y > top + activationRange.y - 40f || position.y < bottom - activationRange.y + 40f)
            {
                for (int j = 0; j < segments.Length; j++)
                {
                    segments[j].SetActive(value: true);
                    Vector3 localPosition = segments[j].transform.localPosition;
                    segments[j].transform.localPosition = new Vector3(localPosition.x, segmentStartPosition[j], localPosition.z);
                    segmentSpeed[j] = 0f;
                }
                currentSegment = 0;
                colliderPlatform.enabled = true;
                state = State_Default;
                // The ALWAYS_ACTIVE mode set when the collapse began is replaced by XY_RANGE.
                activationMode = FPActivationMode.XY_RANGE;
            }
        }
        else
        {
            // Without respawn the platform stays in State_Collapse with every segment released,
            // and activation is set back to XY_RANGE on each frame.
            activationMode = FPActivationMode.XY_RANGE;
        }
    }
}
