/*
 * Moves a decorative object along a looping path around its placed position. Start seeds the
 * loop's size and phase from the sine and cosine of that position, so copies placed at different
 * spots move out of step. Update runs the motion only once stage objects are registered and the
 * stage is not paused.
 */
using UnityEngine;
using System.Runtime.CompilerServices;
public class Firefly : FPBaseObject
{
    public Firefly()
    {
    }

    // Methods
    private void Start()
    {
        this.start.x = base.transform.position.x;
        this.start.y = base.transform.position.y;
        // The horizontal radius falls between 100 and 260 and the vertical radius between 100 and
        // 200. For example, start.x = 0 gives sin 0 = 0, so range.x = 100.
        this.range.x = Mathf.Abs(Mathf.Sin(this.start.x)) * 160f + 100f;
        this.range.y = Mathf.Abs(Mathf.Sin(this.start.y)) * 100f + 100f;
        this.offset.x = Mathf.Abs(Mathf.Cos(this.start.x)) * 360f;
        this.offset.y = Mathf.Abs(Mathf.Cos(this.start.y)) * 360f;
        base.GetComponent<Animator>().Play("DV_firefly", -1, Mathf.Abs(Mathf.Sin(this.start.x + this.start.y)));
        base.Start();
        Firefly.classID = FPStage.RegisterObjectType(this, base.GetType(), 0);
        this.objectID = Firefly.classID;
    }

    public override void ResetStaticVars()
    {
        base.ResetStaticVars();
        Firefly.classID = -1;
    }

    private void Update()
    {
        if (FPStage.objectsRegistered && FPStage.state != FPStageState.STATE_PAUSED)
        {
            // The position is computed from the current phase before the phase advances, so each
            // frame shows the previous phase.
            this.position.x = this.start.x + Mathf.Cos(Mathf.Deg2Rad * this.offset.x) * this.range.x;
            this.position.y = this.start.y + Mathf.Sin(Mathf.Deg2Rad * this.offset.y) * this.range.y;
            this.offset.x = this.offset.x + FPStage.deltaTime;
            // The vertical phase advances at half the horizontal rate, which traces a figure-eight
            // style path rather than a plain ellipse.
            this.offset.y = this.offset.y + 0.5f * FPStage.deltaTime;
            // Each phase wraps by subtracting 360 once, so values stay near the 0 to 360 range
            // used by Deg2Rad.
            if (this.offset.x >= 360f)
            {
                this.offset.x = this.offset.x - 360f;
            }
            if (this.offset.y >= 360f)
            {
                this.offset.y = this.offset.y - 360f;
            }
        }
    }

    // Fields
    public static int classID = -1;

    private Vector2 range;
    private Vector2 offset;
    private Vector2 start;
}
