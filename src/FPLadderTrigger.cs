/*
 * Each frame, Update tests every registered player against the ladder box and a thin strip above
 * its top. A player in one of the listed movement states who presses up below the top is snapped
 * onto the ladder and put in State_LadderClimb. While climbing, the player is held to the ladder's
 * x or clamped inside its box, and leaves at the top, at the bottom or on touching a wall. A
 * grounded or crouching player on the top strip who presses down is placed at the ladder top,
 * climbing down. A player whose barTimer is positive is skipped entirely.
 */
using UnityEngine;

public class FPLadderTrigger : FPBaseObject
{
    [Header("Ladder Settings")]
    public FPHitBox ladderDimensions;
    public bool allowXMovement;
    /// <summary>
    /// A strip 16 wide centred on the ladder and 8 tall resting on its top; with top 64 it spans
    /// local y 64 to 72.
    /// </summary>
    private FPHitBox ladderTop;
    public static int classID = -1;

    private void Start()
    {
        ladderTop.left = -8f;
        ladderTop.right = 8f;
        ladderTop.top = ladderDimensions.top + 8f;
        ladderTop.bottom = ladderDimensions.top;
        ladderTop.enabled = true;
        ladderDimensions.enabled = true;
        base.Start();
        classID = FPStage.RegisterObjectType(this, GetType());
        objectID = classID;
    }

    public override void ResetStaticVars()
    {
        base.ResetStaticVars();
        classID = -1;
    }

    private void OnDrawGizmos()
    {
        Gizmos.color = new Color(0f, 0f, 0.75f, 0.5f);
        // Draws the ladder box centred on its midpoint. With left -8, right 8, top 64 and bottom
        // 0, the cube sits at (x, y+32) and is 16 by 64.
        Gizmos.DrawCube(new Vector3((ladderDimensions.right + ladderDimensions.left) * 0.5f + base.transform.position.x, (ladderDimensions.top + ladderDimensions.bottom) * 0.5f + base.transform.position.y, base.transform.position.z), new Vector3(ladderDimensions.right - ladderDimensions.left, ladderDimensions.top - ladderDimensions.bottom, 1f));
    }

    private void Update()
    {
        FPBaseObject fPBaseObject = null;
        while (FPStage.ForEach(FPPlayer.classID, ref fPBaseObject))
        {
            FPPlayer fPPlayer = (FPPlayer)fPBaseObject;
            if (fPPlayer.barTimer > 0f)
            {
                continue;
            }
            if (FPCollision.CheckAABB(this, ladderDimensions, fPBaseObject, fPPlayer.hbTouch))
            {
                // Entry needs one of the listed states, up held, and the player below the ladder
                // top.
                if ((fPPlayer.state == fPPlayer.State_Ground || fPPlayer.state == fPPlayer.State_LookUp || fPPlayer.state == fPPlayer.State_InAir || fPPlayer.state == fPPlayer.State_Lilac_DragonBoostPt2 || fPPlayer.state == fPPlayer.State_Lilac_Cyclone || fPPlayer.state == fPPlayer.State_Lilac_DivekickPt2 || fPPlayer.state == fPPlayer.State_Neera_AttackForward) && (fPPlayer.input.up && fPPlayer.position.y < position.y + ladderDimensions.top))
                {
                    if (!allowXMovement)
                    {
                        fPPlayer.position.x = position.x;
                    }
                    fPPlayer.state = fPPlayer.State_LadderClimb;
                    // targetGimmick ties the player to this ladder; on a fixed ladder, a climbing
                    // player is snapped to this x only while that link holds.
                    fPPlayer.targetGimmick = this;
                    fPPlayer.onGround = false;
                    fPPlayer.allowLadderXMovement = allowXMovement;
                    fPPlayer.Action_StopSound();
                    // Camera offsets are cleared only when the camera is following this player.
                    if (FPCamera.stageCamera.targetPlayer == fPPlayer)
                    {
                        FPCamera.stageCamera.lookOffsetX = 0f;
                        FPCamera.stageCamera.ySlack = 0f;
                    }
                }
                else if (fPPlayer.state == fPPlayer.State_LadderClimb)
                {
                    if (fPPlayer.targetGimmick == this && !allowXMovement)
                    {
                        fPPlayer.position.x = position.x;
                    }
                    if (allowXMovement)
                    {
                        // On a ladder that allows sideways movement, x is clamped to the box edges
                        // and horizontal speed is zeroed at each edge.
                        if (fPPlayer.position.x > position.x + ladderDimensions.right)
                        {
                            fPPlayer.position.x = position.x + ladderDimensions.right;
                            fPPlayer.velocity.x = 0f;
                        }
                        else if (fPPlayer.position.x < position.x + ladderDimensions.left)
                        {
                            fPPlayer.position.x = position.x + ladderDimensions.left;
                            fPPlayer.velocity.x = 0f;
                        }
                    }
                    // Above the top, a fixed ladder hands the player to State_LadderTop and drops
                    // the link, while a free ladder just clamps the player to the top.
                    if (fPPlayer.position.y > position.y + ladderDimensions.top)
                    {
                        if (!allowXMovement)
                        {
                            fPPlayer.state = fPPlayer.State_LadderTop;
                            fPPlayer.genericTimer = 0f;
                            fPPlayer.targetGimmick = null;
                            fPPlayer.barTimer = 10f;
                            // continue skips the climbing-animation choice for a player who has
                            // just left the ladder.
                            continue;
                        }
                        else
                        {
                            fPPlayer.position.y = position.y + ladderDimensions.top;
                            fPPlayer.velocity.y = 0f;
                        }
                    }
                    else if (fPPlayer.input.down && fPPlayer.position.y < position.y + ladderDimensions.bottom)
                    {
                        // Below the bottom with down held, a fixed ladder drops the player into
                        // State_InAir with the jump flags and boostCount cleared; a free ladder
                        // clamps the player to the bottom instead.
                        if (!allowXMovement)
                        {
                            fPPlayer.genericTimer = 0f;
                            fPPlayer.state = fPPlayer.State_InAir;
                            fPPlayer.velocity.y = 0f;
                            fPPlayer.SetPlayerAnimation("Jumping", 0.5f, 0.5f, false);
                            fPPlayer.targetGimmick = null;
                            fPPlayer.barTimer = 10f;
                            fPPlayer.jumpReleaseFlag = false;
                            fPPlayer.jumpAbilityFlag = false;
                            fPPlayer.boostCount = 0;
                            continue;
                        }
                        else
                        {
                            fPPlayer.position.y = position.y + ladderDimensions.bottom;
                            fPPlayer.velocity.y = 0f;
                        }
                    }
                    else if (fPPlayer.colliderWall != null)
                    {
                        // Wall contact ends climbing; there is no continue, so the animation
                        // choice below still runs this frame.
                        fPPlayer.genericTimer = 0f;
                        fPPlayer.state = fPPlayer.State_InAir;
                        fPPlayer.velocity.y = 0f;
                        fPPlayer.SetPlayerAnimation("Jumping", 0.5f, 0.5f, false);
                        fPPlayer.targetGimmick = null;
                        fPPlayer.barTimer = 10f;
                    }
                    // Sideways movement uses the ClimbingUp animation too; only a downward speed
                    // selects ClimbingDown.
                    if (fPPlayer.velocity.y > 0f || fPPlayer.velocity.x != 0f)
                    {
                        fPPlayer.SetPlayerAnimation("ClimbingUp", 0f, 0f, false);
                    }
                    else if (fPPlayer.velocity.y < 0f)
                    {
                        fPPlayer.SetPlayerAnimation("ClimbingDown", 0f, 0f, false);
                    }
                    else
                    {
                        fPPlayer.SetPlayerAnimation("ClimbingIdle", 0f, 0f, false);
                    }
                }
            }
            else
            {
                // The top strip is only tested when the player is outside the main box, and needs
                // a grounded or crouching player holding down.
                if (!FPCollision.CheckAABB(this, ladderTop, fPBaseObject, fPPlayer.hbTouch) || (fPPlayer.state != fPPlayer.State_Ground && fPPlayer.state != fPPlayer.State_Crouching) || !fPPlayer.input.down)
                {
                    continue;
                }
                fPPlayer.position.x = position.x;
                // Camera slack grows by the distance the player is moved: a player at y 80 with
                // the ladder top at 64 adds 16.
                FPCamera.stageCamera.AddSlack(0f, Mathf.Abs(position.y + ladderDimensions.top - fPPlayer.position.y));
                fPPlayer.position.y = position.y + ladderDimensions.top;
                fPPlayer.groundVel = 0f;
                fPPlayer.onGround = false;
                fPPlayer.SetPlayerAnimation("ClimbingDown", 0f, 0f, false);
                fPPlayer.state = fPPlayer.State_LadderClimb;
                fPPlayer.targetGimmick = this;
                if (FPCamera.stageCamera.targetPlayer == fPPlayer)
                {
                    FPCamera.stageCamera.lookOffsetX = 0f;
                    FPCamera.stageCamera.ySlack = 0f;
                }
            }
        }
    }
}
