/*
 * Simulates a sagging rope bridge. Start clones the segment sprites and spaces them across the
 * span. Each Update finds a grounded player inside the touch box, builds a sag curve that is
 * deepest under that player and zero at both ends, and eases each segment's vertical offset toward
 * it. With animateOnStep, segment sprites also step toward frames chosen by their distance from
 * the player's segment.
 */
using UnityEngine;

public class BridgeSpawner : FPBaseObject
{
	public static int classID = -1;

	public FPObjectState state;

	[Header("Bridge Settings")]
	public FPChildSprite[] segments;
	/// <summary>
	/// Half the span: segments run from -width to +width around the object's x.
	/// </summary>
	public float width;
	public float maxTension;

	[Header("Bridge Animation")]
	public bool animateOnStep;
	public Sprite[] frames;

	private float[] height;
    private int[] animFrame;
    private float frameTimer;
    private bool frameTimerReset;

    private FPHitBox hbTouch;

    private void OnDrawGizmos()
    {
        Gizmos.color = new Color(1f, 1f, 1f, 1f);
        Vector3 pos;
        pos.z = 0f;
        Vector3 size;
        size.z = 1;
        size.y = 32;
        size.x = width*2;
        pos.y = transform.position.y;
        pos.x = transform.position.x;
        Gizmos.DrawWireCube(pos, size);
        if(segments.Length > 0) {
            for(int i = 0; i < segments.Length; i++) {
                if(segments[i] != null && segments[i].GetComponent<BoxCollider2D>() != null) {
                     float radius = segments[i].GetComponent<BoxCollider2D>().size.x * .5f;
                     Gizmos.DrawWireSphere(new Vector3(transform.position.x - width + ((float)i / (float)(segments.Length - 1)) * width * 2, transform.position.y, transform.position.z), radius);
                }
            }
        }
    }

    // Use this for initialization
    void Start()
    {
		hbTouch.left = -width;
		hbTouch.top = 100;
		hbTouch.right = width;
		hbTouch.bottom = -20;
		hbTouch.enabled = true;
        height = new float[segments.Length];
        animFrame = new int[segments.Length];
        for(int i = 0; i< segments.Length; i++) {
            segments[i] = Instantiate(segments[i]);
            segments[i].parentObject = this;
            // Spacing is even: 5 segments with width 64 get offsets -64, -32, 0, 32 and 64.
            segments[i].xOffset = -width + ((float)i / (float)(segments.Length - 1)) * width * 2;
        }

        base.Start();
        classID = FPStage.RegisterObjectType(this, GetType(), 0);
        objectID = classID;
    }

    public override void ResetStaticVars()
    {
        base.ResetStaticVars();
        classID = -1;
    }

    // Update is called once per frame
    void Update()
    {
        for (int i = 0; i < segments.Length; i++)
        {
            height[i] = 0f;
        }        
        float seg0width = segments[0].GetComponent<BoxCollider2D>().size.x;
        // Sentinel far off the bridge. When no grounded player touches it, the tension below works
        // out to zero, so every height stays flat.
        float playerX = -9999f;

        FPBaseObject obj = null;
        // If several grounded players overlap, the last one visited sets playerX.
        while (FPStage.ForEach(FPPlayer.classID, ref obj))
        {
            FPPlayer p = (FPPlayer)obj;
            if (FPCollision.CheckOOBB( this, hbTouch, obj, p.hbTouch, false, false, false ))
            {
                if (p.onGround)
                {
                    playerX = p.position.x;
                }
            }
        }
        // The player's segment is counted from the right end: the distance to the right edge
        // divided by the segment width, clamped and truncated. Example: width 64, segment width 16
        // and a player at the centre give |0 - 64| / 16 = 4.
        int playerSegment = (int)Mathf.Max(Mathf.Min((Mathf.Abs((playerX - position.x) - width) / seg0width), width*2), 0f);
                // Sag strength falls linearly from maxTension at the centre to zero at either end.
                float tensionMultiplier = maxTension * Mathf.Max((1f - Mathf.Abs(Mathf.Floor((playerX - position.x)) / width)), 0f);
                float fangle = 0f;
                float angle = 180;
                float anglestep1 = 90f / playerSegment;
                float anglestep2 = 90f / (segments.Length - playerSegment);
                // Left part: the angle walks from 180 toward 90 degrees, so heights go from 0 at
                // the left end toward -tension beside the player. With 9 segments and
                // playerSegment 4, the angles 180, 162 ... 108 give sines from 0 up to .95.
                for (int i = 0; i < (segments.Length - playerSegment); i++)
                {
                    height[i] = Mathf.Sin(Mathf.Deg2Rad * angle) * -tensionMultiplier;
                    angle -= anglestep2;
                }
                // The right part is filled from the right end inward, where sin(180 - fangle)
                // starts at 0 and rises toward 1.
                for (int i = 0; i < playerSegment; i++)
                {
                    height[Mathf.Max(segments.Length - i - 1, 0)] = Mathf.Sin(Mathf.Deg2Rad * (180f - fangle)) * -tensionMultiplier;
                    fangle += anglestep1;
                }
        
        // The timer climbs to 5 and holds there; it only resets on the Update after the frame loop
        // has flagged it.
        if(frameTimer < 5f) {
            frameTimer += FPStage.deltaTime;
        } else if(frameTimerReset) {
            frameTimer = 0f;
        }
        for (int o = 0; o < segments.Length; o++) {
            // Each offset moves 20% of its remaining gap per Update.
            segments[o].yOffset += (height[o] - segments[o].yOffset) * 0.2f;
            if(animateOnStep) {
                // The target frame is highest at the player's segment and drops by one per segment
                // away from it, clamped to the frames array.
                int frame = (int)Mathf.Max(Mathf.Min((frames.Length - 1) - Mathf.Abs(segments.Length - o - playerSegment - 1), frames.Length - 1), 0);
                if(frameTimer >= 5f) {
                    frameTimerReset = true;
                    if(animFrame[o] > frame) {
                        animFrame[o]--;
                    } else if(animFrame[o] < frame) {
                        animFrame[o]++;
                    }
                }
                if(segments[o].childSprite != null) {
                    segments[o].childSprite.sprite = frames[animFrame[o]];
                }
            }
        }
    }
}
