/*
 * Trigger zone that, when the player first enters it, hides one set of objects and shows another.
 * It can also move a water surface to a new height and shift the listed distortion objects by the
 * same amount. Start turns range into cached axis-aligned edges; LateUpdate tests the player
 * against them, or against an oriented box through FPCollision.CheckOOBB when angle is nonzero.
 * playerInRange makes the swap fire once per entry, and leaving the zone only clears that flag and
 * reverts nothing.
 */
using UnityEngine;

// ============================= Background Transition ===========================

public class FPBackgroundTransition : MonoBehaviour
{
    [HeaderAttribute("Transition Settings")]
    public Vector2 range;
    public float angle;
    public GameObject[] spritesToHide;
    public GameObject[] spritesToShow;

    public FPWaterSurface waterSurface;
    public Distortion[] waterDistortion;
    /// <summary>
    /// World y the water surface is moved to on entry.
    /// </summary>
    public float newWaterHeight;


    /// <summary>
    /// Filled by Start from range and used only by the unrotated test; moving the object afterwards
    /// does not update them.
    /// </summary>
    [HideInInspector]
    public float edgeLeft;
    [HideInInspector]
    public float edgeRight;
    [HideInInspector]
    public float edgeTop;
    [HideInInspector]
    public float edgeBottom;

    /// <summary>
    /// Holds the previous frame's result, so the swap runs on the frame of entry rather than on
    /// every frame inside.
    /// </summary>
    private bool playerInRange;
    private bool enforceBoundaryL;
    private bool enforceBoundaryR;
    private bool enforceBoundaryT;
    private bool enforceBoundaryB;

    private FPHitBox hbTouch;

    void OnDrawGizmos()
    {
        Vector3 pos1;
        pos1.z = 0;

        Vector3 pos2;
        pos2.z = 0;

        Gizmos.color = new Color(1, 1, 0, 1);

        // Mathf.Deg2Rad converts degrees to radians. The four lines draw the trigger box rotated by
        // angle around the object.
        float cosA = Mathf.Cos(Mathf.Deg2Rad * angle);
        float sinA = Mathf.Sin(Mathf.Deg2Rad * angle);
        float xL = -range.x;
        float xR = range.x;
        float yT = -range.y;
        float yB = range.y;

        pos1.x = transform.position.x + (cosA * xL) + (sinA * yT);
        pos2.x = transform.position.x + (cosA * xR) + (sinA * yT);
        pos1.y = transform.position.y + (cosA * yB) + (sinA * xL);
        pos2.y = transform.position.y + (cosA * yB) + (sinA * xR);
        Gizmos.DrawLine(pos1, pos2);

        pos1.x = transform.position.x + (cosA * xL) + (sinA * yB);
        pos2.x = transform.position.x + (cosA * xR) + (sinA * yB);
        pos1.y = transform.position.y + (cosA * yT) + (sinA * xL);
        pos2.y = transform.position.y + (cosA * yT) + (sinA * xR);
        Gizmos.DrawLine(pos1, pos2);

        pos1.x = transform.position.x + (cosA * xL) + (sinA * yT);
        pos2.x = transform.position.x + (cosA * xL) + (sinA * yB);
        pos1.y = transform.position.y + (cosA * yB) + (sinA * xL);
        pos2.y = transform.position.y + (cosA * yT) + (sinA * xL);
        Gizmos.DrawLine(pos1, pos2);

        pos1.x = transform.position.x + (cosA * xR) + (sinA * yT);
        pos2.x = transform.position.x + (cosA * xR) + (sinA * yB);
        pos1.y = transform.position.y + (cosA * yB) + (sinA * xR);
        pos2.y = transform.position.y + (cosA * yT) + (sinA * xR);
        Gizmos.DrawLine(pos1, pos2);
    }

    void Start()
    {
        edgeLeft = transform.position.x - range.x;
        edgeRight = transform.position.x + range.x;
        edgeBottom = transform.position.y - range.y;
        edgeTop = transform.position.y + range.y;

        // Hitbox in local offsets around the centre, passed to CheckOOBB for the rotated test.
        hbTouch.top = range.y;
        hbTouch.bottom = -range.y;
        hbTouch.left = -range.x;
        hbTouch.right = range.x;

        hbTouch.enabled = true;
    }

    void LateUpdate()
    {
        bool isInRange = false;

        // Angle 0 uses strict comparisons with the cached edges, so a player exactly on an edge
        // counts as outside.
        if (angle == 0)
        {
            FPPlayer player = FPStage.currentStage.GetPlayerInstance_FPPlayer();

            if ((player != null) &&
                (player.position.x > edgeLeft) && (player.position.x < edgeRight) &&
                (player.position.y > edgeBottom) && (player.position.y < edgeTop))
            {
                isInRange = true;
            }
        }
        else
        {
            FPPlayer player = FPStage.currentStage.GetPlayerInstance_FPPlayer();

            if (player != null)
            {
                // The oriented box is given its full width and height, twice range, as its size.
                if (FPCollision.CheckOOBB(player, player.hbTouch, new Vector2(transform.position.x, transform.position.y), angle,
                          true, new Vector3(range.x*2.0f, range.y*2.0f, 1.0f), player.collisionLayer, hbTouch,
                          false, false, false))
                {
                    isInRange = true;
                }
            }
        }

        if (isInRange)
        {
            // hide/show sprites
            if (!playerInRange)
            {
                playerInRange = true;

                for (int i = 0; i < spritesToHide.Length; i++)
                {
                    spritesToHide[i].gameObject.SetActive(false);
                }
                for (int i = 0; i < spritesToShow.Length; i++)
                {
                    spritesToShow[i].gameObject.SetActive(true);
                }

                if (waterSurface != null)
                {
                    // offsetY is the old height minus the new one: a surface at 100 moved to 80
                    // gives 20, and each distortion moves down 20 to stay with it; on a second
                    // entry the surface is already at 80, so offsetY is 0.
                    float offsetY = waterSurface.position.y;
                    waterSurface.position.y = newWaterHeight;
                    offsetY -= newWaterHeight;

                    waterSurface.transform.position = new Vector3(waterSurface.transform.position.x, newWaterHeight, waterSurface.transform.position.z);

                    if (waterDistortion.Length > 0)
                    {
                        for (int i = 0; i < waterDistortion.Length; i++)
                        {
                            waterDistortion[i].transform.position -= new Vector3(0, offsetY, 0);
                        }
                    }
                }
            }
        }
        else
        {
            if (playerInRange)
            {
                playerInRange = false;
            }
        }
    }
}
