/*
 * Each LateUpdate, every player that is on the ground on this object's Collider2D has its angle
 * set to 0. If the player uses rotation, its transform is turned to match. Running in LateUpdate
 * applies this after the frame's Update movement.
 */
using UnityEngine;

public class FixedPlatformAngle : MonoBehaviour
{
    private Collider2D colliderPlatform;

    void Start()
    {
        colliderPlatform = this.GetComponent<Collider2D>();
    }

    void LateUpdate()
    {
        if (colliderPlatform != null)
        {
            FPBaseObject curObject = null;
            while (FPStage.ForEach(FPPlayer.classID, ref curObject))
            {
                FPPlayer player = (FPPlayer)curObject;
                if (player.onGround == true && player.colliderGround == colliderPlatform)
                {
                    player.angle = 0;

                    //Add Rotation
                    if (player.useRotation == true)
                        player.transform.rotation = Quaternion.Euler(0f, 0f, player.angle);
                }
            }
        }
    }
}
