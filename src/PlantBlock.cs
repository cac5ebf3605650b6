/*
 * Runs a harmless plant block that dies when the base damage check reports KILLED or when a
 * LineCutter's attack box overlaps its weak point. On death it bursts into shuffled debris, a ring
 * of leaves and smoke, then stays dimmed with its collider off. If respawnEnabled is set, it
 * restores itself after the camera has moved well away and come back. FallCheck runs after the
 * state delegate every frame. It can drop the block by fallDistance once a linked
 * PlantBlockFallTrigger is active or a linked FallingLog is in State_TreeHit.
 */
using System;
using UnityEngine;
using System.Runtime.CompilerServices;

public class PlantBlock : FPBaseEnemy
{
    public PlantBlock()
    {
    }

    // Methods
    private void OnDrawGizmosSelected()
    {
        // Draws the weak-point hitbox as four edges in the editor, using left, right, top and
        // bottom as offsets from the transform position, with z kept at 0.
        Vector3 lineStart = default(Vector3);
        lineStart.z = 0f;
        Vector3 lineEnd = default(Vector3);
        lineEnd.z = 0f;
        if (this.hbWeakpoint.visible)
        {
            Gizmos.color = new Color(0.75f, 0f, 0f, 1f);
            lineStart.x = base.transform.position.x + this.hbWeakpoint.left;
            lineEnd.x = base.transform.position.x + this.hbWeakpoint.right;
            lineStart.y = base.transform.position.y + this.hbWeakpoint.top;
            lineEnd.y = base.transform.position.y + this.hbWeakpoint.top;
            Gizmos.DrawLine(lineStart, lineEnd);
            lineStart.x = base.transform.position.x + this.hbWeakpoint.left;
            lineEnd.x = base.transform.position.x + this.hbWeakpoint.right;
            lineStart.y = base.transform.position.y + this.hbWeakpoint.bottom;
            lineEnd.y = base.transform.position.y + this.hbWeakpoint.bottom;
            Gizmos.DrawLine(lineStart, lineEnd);
            lineStart.x = base.transform.position.x + this.hbWeakpoint.left;
            lineEnd.x = base.transform.position.x + this.hbWeakpoint.left;
            lineStart.y = base.transform.position.y + this.hbWeakpoint.top;
            lineEnd.y = base.transform.position.y + this.hbWeakpoint.bottom;
            Gizmos.DrawLine(lineStart, lineEnd);
            lineStart.x = base.transform.position.x + this.hbWeakpoint.right;
            lineEnd.x = base.transform.position.x + this.hbWeakpoint.right;
            lineStart.y = base.transform.position.y + this.hbWeakpoint.top;
            lineEnd.y = base.transform.position.y + this.hbWeakpoint.bottom;
            Gizmos.DrawLine(lineStart, lineEnd);
        }
    }

    private void OnDrawGizmos()
    {
        // Previews where the block comes to rest after a fall: a wire box the size of the
        // collider, shifted by fallDistance. Nothing is drawn when fallDistance is zero.
        if (this.fallDistance != 0f)
        {
            BoxCollider2D boxCollider = base.GetComponent<BoxCollider2D>();
            Gizmos.color = new Color(0.75f, 0.5f, 0f, 1f);
            Gizmos.DrawWireCube(base.transform.position + new Vector3(0f, this.fallDistance, 0f), new Vector3(boxCollider.size.x, boxCollider.size.y, 0f));
        }
    }
    private void Start()
    {
        // startY is the rest height that FallCheck compares against. A fall can start only while
        // position.y equals it exactly, so a block that has landed lower does not fall again.
        this.startY = base.transform.position.y;
        this.state = new FPObjectState(this.State_Default);
        this.isHarmless = true;
        base.Start();
        PlantBlock.classID = FPStage.RegisterObjectType(this, base.GetType(), 0);
        this.objectID = PlantBlock.classID;
    }

    public override void ResetStaticVars()
    {
        base.ResetStaticVars();
        PlantBlock.classID = -1;
    }

    private void Update()
    {
        if (this.invincibility > 0f)
        {
            this.invincibility -= FPStage.deltaTime;
        }
        // The state delegate runs only after objects are registered. FallCheck below runs
        // regardless, so a dead or inactive block can still finish a fall.
        if (FPStage.objectsRegistered && this.state != null)
        {
            this.state();
        }
        if (this.direction == FPDirection.FACING_LEFT)
        {
            this.scale.x = -1f;
        }
        else
        {
            this.scale.x = 1f;
        }
        this.FallCheck();
    }

    private void InteractWithObjects()
    {
        // A DAMAGED result needs no reaction; only KILLED leads into the death sequence.
        switch (this.DamageCheck())
        {
            case DAMAGED:
                break;
            case KILLED:
                FPAudio.PlayStaticSfx(this.sfxHit);
                // Moves the block 0.1 back in z while it is dead. State_Inactive subtracts the
                // same 0.1 on respawn, so the depth returns to its starting value.
                base.transform.position = new Vector3(base.transform.position.x, base.transform.position.y, base.transform.position.z + 0.1f);
                this.state = new FPObjectState(this.State_Death);
                break;
        }
    }

    private void State_Default()
    {
        // The LineCutter scan runs only when ConfirmClassWithPoolTypeID accepts its classID.
        if (FPStage.ConfirmClassWithPoolTypeID(typeof(LineCutter), LineCutter.classID))
        {
            FPBaseObject fpbaseObject = null;
            while (FPStage.ForEach(LineCutter.classID, ref fpbaseObject))
            {
                LineCutter lineCutter = (LineCutter)fpbaseObject;
                if (FPCollision.CheckOOBB(this, this.hbWeakpoint, fpbaseObject, lineCutter.hbAttack, false, false, false))
                {
                    FPAudio.PlayStaticSfx(this.sfxHit);
                    this.state = new FPObjectState(this.State_Death);
                    // Only the first overlapping cutter counts. ForEachBreak precedes the break
                    // here, as it does at each early exit from a ForEach loop in this code.
                    FPStage.ForEachBreak();
                    break;
                }
            }
        }
        // This runs even on the frame a cutter has just set State_Death. Whatever state is set
        // last is the one the next Update runs.
        this.InteractWithObjects();
    }

    private void State_Death()
    {
        // A Fisher–Yates shuffle of debrisSprites, so the sprite given to each debris lane changes
        // from one death to the next.
        for (int i = 0; i < this.debrisSprites.Length; i++)
        {
            Sprite sprite = this.debrisSprites[i];
            int swapIndex = UnityEngine.Random.Range(i, this.debrisSprites.Length);
            this.debrisSprites[i] = this.debrisSprites[swapIndex];
            this.debrisSprites[swapIndex] = sprite;
        }
        for (int j = 0; j < this.debrisSprites.Length; j++)
        {
            this.Action_Debris(j);
        }
        // Sixteen leaves start 12 units out at angles k*45+22.5, so k and k+8 share each of eight
        // directions. Speed grows from 2 at k=0 to 5.75 at k=15, so the second leaf in each
        // direction moves faster.
        for (int k = 0; k < 16; k++)
        {
            FallingLeaf fallingLeaf = (FallingLeaf)FPStage.CreateStageObject(FallingLeaf.classID, this.position.x + Mathf.Cos(Mathf.Deg2Rad * ((float)k * 45f + 22.5f)) * 12f, this.position.y + Mathf.Sin(Mathf.Deg2Rad * ((float)k * 45f + 22.5f)) * 12f);
            fallingLeaf.leafSprite = this.leafSprite;
            fallingLeaf.GetComponent<SpriteRenderer>().sprite = this.leafSprite;
            fallingLeaf.floatingSpeed = new Vector2(Mathf.Cos(Mathf.Deg2Rad * ((float)k * 45f + 22.5f)) * (2f + (float)k * 0.25f), Mathf.Sin(Mathf.Deg2Rad * ((float)k * 45f + 22.5f)) * (2f + (float)k * 0.25f));
            fallingLeaf.duration = UnityEngine.Random.Range(50f, 100f);
        }
        FPStage.CreateStageObject(SmokeBlast.classID, this.position.x, this.position.y);
        base.GetComponent<BoxCollider2D>().enabled = false;
        base.GetComponent<SpriteRenderer>().color = new Color(0.2f, 0.35f, 0.35f, 1f);
        // Uses ALWAYS_ACTIVE rather than XY_RANGE while dead, because State_Inactive must keep
        // running while the block is beyond the camera plus activationRange in order to set
        // readyToReset.
        this.activationMode = FPActivationMode.ALWAYS_ACTIVE;
        this.state = new FPObjectState(this.State_Inactive);
    }

    private void State_Inactive()
    {
        if (this.respawnEnabled)
        {
            float left = FPCamera.stageCamera.left;
            float right = FPCamera.stageCamera.right;
            float top = FPCamera.stageCamera.top;
            float bottom = FPCamera.stageCamera.bottom;
            // Out of range means more than activationRange plus a margin of 100 beyond any camera
            // edge. Because y grows upward, top is tested with greater-than.
            if (this.position.x < left - this.activationRange.x - 100f || this.position.x > right + this.activationRange.x + 100f || this.position.y > top + this.activationRange.y + 100f || this.position.y < bottom - this.activationRange.y - 100f)
            {
                this.readyToReset = true;
            }
            else if (this.readyToReset)
            {
                // Respawn happens only after the block has first been out of range and then comes
                // back within it, so a block that died in view does not reappear in place.
                this.readyToReset = false;
                this.activationMode = FPActivationMode.XY_RANGE;
                base.GetComponent<BoxCollider2D>().enabled = true;
                base.GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, 1f);
                // Health resets to 1, and the z offset added at death is removed before
                // State_Default resumes.
                this.health = 1f;
                base.transform.position = new Vector3(base.transform.position.x, base.transform.position.y, base.transform.position.z - 0.1f);
                this.state = new FPObjectState(this.State_Default);
            }
        }
    }

    private void Action_Debris(int debrisIndex)
    {
        Glass glass = (Glass)FPStage.CreateStageObject(Glass.classID, this.position.x, this.position.y);
        // Each piece's horizontal speed is centred on (index+0.5)*16/n - 8, with ±8 random jitter.
        // With 4 sprites the centres are -6, -2, 2 and 6, so the pieces fan out from left to
        // right.
        glass.velocity.x = UnityEngine.Random.Range(-8f, 8f) - 8f + ((float)debrisIndex + 0.5f) * (16f / (float)this.debrisSprites.Length);
        // Faster sideways pieces launch less steeply: vertical speed is 8 to 20 minus 0.75 times
        // the horizontal magnitude. For example, vx = 8 subtracts 6.
        glass.velocity.y = UnityEngine.Random.Range(8f, 20f) - Mathf.Abs(glass.velocity.x) * 0.75f;
        glass.gravityStrength = -0.7f;
        glass.debrisSprite = this.debrisSprites[debrisIndex];
    }

    private void FallCheck()
    {
        if (!this.isFalling)
        {
            // Comparing a fresh delegate with logTrigger.state is true when the log's current
            // state is State_TreeHit bound to that same log, because delegate equality compares
            // both the target and the method.
            if (this.position.y == this.startY && ((this.fallTrigger != null && this.fallTrigger.active) || (this.logTrigger != null && this.logTrigger.state == new FPObjectState(this.logTrigger.State_TreeHit))))
            {
                this.isFalling = true;
                // The collider stays off and the block stays ALWAYS_ACTIVE for the whole drop.
                base.GetComponent<BoxCollider2D>().enabled = false;
                this.activationMode = FPActivationMode.ALWAYS_ACTIVE;
            }
        }
        else if (this.fallDistance < 0f && this.position.y > this.startY + this.fallDistance)
        {
            // Downward speed grows by 0.3 per unit of frame time and is capped at -15, which a
            // block starting from rest reaches after 50 units. Only a negative fallDistance moves
            // the block.
            this.accel -= 0.3f * FPStage.deltaTime;
            if (this.accel < -15f)
            {
                this.accel = -15f;
            }
            // Max clamps the step so the block stops exactly on startY + fallDistance instead of
            // passing below it.
            this.position.y = Mathf.Max(this.position.y + this.accel, this.startY + this.fallDistance);
            if (this.position.y <= this.startY + this.fallDistance)
            {
                this.accel = 0f;
                FallingLeaf fallingLeaf = (FallingLeaf)FPStage.CreateStageObject(FallingLeaf.classID, this.position.x, this.position.y - 12f);
                // leafStep is a continuous value from 0 to 16 fed into the same angle and speed
                // formula as the death ring. It yields one leaf with a random direction.
                float leafStep = UnityEngine.Random.Range(0f, 16f);
                fallingLeaf.leafSprite = this.leafSprite;
                fallingLeaf.GetComponent<SpriteRenderer>().sprite = this.leafSprite;
                fallingLeaf.floatingSpeed = new Vector2(Mathf.Cos(Mathf.Deg2Rad * (leafStep * 45f + 22.5f)) * (2f + leafStep * 0.25f), Mathf.Sin(Mathf.Deg2Rad * (leafStep * 45f + 22.5f)) * (2f + leafStep * 0.25f));
                fallingLeaf.duration = UnityEngine.Random.Range(50f, 100f);
                this.isFalling = false;
                // The death and inactive states keep the collider disabled, so it is re-enabled
                // only for a live block.
                if (this.state != new FPObjectState(this.State_Death) && this.state != new FPObjectState(this.State_Inactive))
                {
                    base.GetComponent<BoxCollider2D>().enabled = true;
                }
                this.activationMode = FPActivationMode.XY_RANGE;
                FPBaseObject fpbaseObject = null;
                // If a player's touch box overlaps the weak point on landing, the block is
                // destroyed and plays the same sound as a cutter hit.
                while (FPStage.ForEach(FPPlayer.classID, ref fpbaseObject))
                {
                    FPPlayer fpplayer = (FPPlayer)fpbaseObject;
                    if (FPCollision.CheckOOBB(this, this.hbWeakpoint, fpbaseObject, fpplayer.hbTouch, false, false, false))
                    {
                        FPAudio.PlaySfx(this.sfxHit);
                        this.state = new FPObjectState(this.State_Death);
                        base.GetComponent<BoxCollider2D>().enabled = false;
                        FPStage.ForEachBreak();
                        break;
                    }
                }
            }
        }
    }

    [HeaderAttribute("Sfx Settings")]
    public AudioClip sfxHit;
    [HeaderAttribute("Debris Sprites")]
    public Sprite[] debrisSprites = new Sprite[4];
    public Sprite leafSprite;

    // Fields
    public static int classID = -1;
    public bool respawnEnabled;

    private bool readyToReset;
    public PlantBlockFallTrigger fallTrigger;
    public FallingLog logTrigger;
    public float fallDistance;
    private bool isFalling;
    private float startY;
    private float accel;
}
