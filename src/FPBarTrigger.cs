/*
 * Makes a horizontal bar that the player can grab while falling. Start builds 20-wide edge boxes
 * at each end of barDimensions. Update snaps an overlapping falling player onto the bar in the
 * Hanging state and records its offset. When allowSliding is set, the edge boxes clamp that offset
 * so the player stops at the ends.
 */
using UnityEngine;

public class FPBarTrigger : FPBaseObject {
	public static int classID = -1;

	[Header("Bar Settings")]
	public FPHitBox barDimensions;
	private FPHitBox barEdgeLeft;
	private FPHitBox barEdgeRight;
	public bool allowSliding;
	public AudioClip sfxBar;

    // Use this for initialization
    void Start()
    {
		// Edge boxes are 20 wide at each inner end and reach 20 beyond the bar above and below.
		barEdgeLeft.bottom = barDimensions.bottom - 20;
		barEdgeLeft.top = barDimensions.top + 20;
		barEdgeLeft.right = barDimensions.left + 20;
		barEdgeLeft.left = barDimensions.left;
		barEdgeLeft.enabled = true;
		barEdgeRight.bottom = barDimensions.bottom - 20;
		barEdgeRight.top = barDimensions.top + 20;
		barEdgeRight.right = barDimensions.right;
		barEdgeRight.left = barDimensions.right - 20;
		barEdgeRight.enabled = true;
		barDimensions.enabled = true;

        base.Start();
        classID = FPStage.RegisterObjectType(this, GetType(), 0);
        objectID = classID;
    }
    public override void ResetStaticVars()
    {
        base.ResetStaticVars();
        classID = -1;
    }

	void OnDrawGizmos() {
		Gizmos.color = new Color(0, 0, 0.75f, 0.5f);
		Gizmos.DrawCube(new Vector3(((barDimensions.right + barDimensions.left) * 0.5f) + transform.position.x, ((barDimensions.top + barDimensions.bottom) * 0.5f) + transform.position.y, transform.position.z), new Vector3(barDimensions.right - barDimensions.left, barDimensions.top - barDimensions.bottom, 1));
	}

    // Update is called once per frame
    void Update()
    {
		FPBaseObject obj = null;
		while (FPStage.ForEach(FPPlayer.classID, ref obj))
		{
			FPPlayer p = (FPPlayer)obj;
			// Holding down lets a player pass through the bar.
			if (!p.input.down && FPCollision.CheckAABB(this, barDimensions, obj, p.hbTouch, false, false, false))
			{
				// The bar can only be grabbed when the player is not hurt or knocked out and
				// barTimer has run out; FPBumper sets barTimer to 10 when it launches a player.
				if (p.state != p.State_Hurt && p.state != p.State_KO && p.barTimer <= 0) {
					float yVal = 0;
					// Milla's position is checked 12 units lower than other characters'.
					if(p.characterID == FPCharacterID.MILLA) {
						yVal = p.position.y - 12;
					} else {
						yVal = p.position.y;
					}
					// The grab happens only while the player moves down with the checked point at
					// or below 32 under the bar; the player then snaps to exactly that height.
					if (p.velocity.y < 0 && yVal <= position.y - 32) {
						p.position.y = position.y - 32;
						// Without sliding, both edge flags are set and the player is centred on
						// the bar's x, which fixes them in place.
						if(!allowSliding) {
							p.hangingLeftEdge = true;
							p.hangingRightEdge = true;
							p.position.x = position.x;
						} else {
							p.hangingLeftEdge = false;
							p.hangingRightEdge = false;
						}
						// The offset is stored relative to the bar, in the same local units as the
						// edge boxes.
						p.gimmickOffset.x = p.position.x - position.x;
						p.gimmickOffset.y = p.position.y - position.y;
						p.targetGimmick = this;
						p.state = new FPObjectState(p.State_Hanging);
						p.SetPlayerAnimation("Hanging");
						p.onGround = false;
						p.jumpAbilityFlag = false;
						p.boostCount = 0;
						p.angle = 0;
						p.groundAngle = 0;
						if(p.childAnimator != null) {
							p.childSprite.angle = 0;
						}
                        FPAudio.PlaySfx(sfxBar);
                        p.Action_StopSound();
                    }
				} else if(p.state == p.State_Hanging) {
					// A hanging player found outside the bar's x range re-enters Hanging with
					// genericTimer reset.
					if (p.position.x > position.x + barDimensions.right || p.position.x < position.x + barDimensions.left) {
						p.state = new FPObjectState(p.State_Hanging);
						p.genericTimer = 0;
					}
				}
			}
			if(allowSliding) {
				if (FPCollision.CheckAABB(this, barEdgeRight, obj, p.hbTouch, false, false, false))
				{
					// The right edge is checked first; the left edge is only tested when the right
					// box does not overlap.
					if (p.state == p.State_Hanging && p.gimmickOffset.x > barEdgeRight.left) {
						p.gimmickOffset.x = barEdgeRight.left;
						p.hangingRightEdge = true;
					}
				} else if (FPCollision.CheckAABB(this, barEdgeLeft, obj, p.hbTouch, false, false, false))
				{
					if (p.state == p.State_Hanging && p.gimmickOffset.x < barEdgeLeft.right) {
						p.gimmickOffset.x = barEdgeLeft.right;
						p.hangingLeftEdge = true;
					}
				}
			}
			// A hurt player is released from this bar.
			if(p.targetGimmick == this && p.state == p.State_Hurt) {
				p.targetGimmick = null;
			}
		}
    }
}
