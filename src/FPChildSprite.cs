/*
 * Makes a sprite follow a parent object each LateUpdate. It is placed at an offset that turns with
 * the parent's angle, snapped down to whole units, and given the parent's layer and rotation. With
 * no parent and detachFromParent set, it instead falls under its own velocity and gravity while
 * the stage runs, and deletes itself once well below the camera.
 */
using UnityEngine;

public class FPChildSprite : MonoBehaviour
{
    [Header("Child Sprite Settings")]
    public FPBaseObject parentObject;
    public float xOffset = 0, yOffset = 0;
    public float zOffset = 0;
    public float angle = 0;

    [HideInInspector] public SpriteRenderer childSprite;

    [HideInInspector] public bool detachFromParent;
    /// <summary>
    /// Used only after detaching, scaled by FPStage.deltaTime each frame.
    /// </summary>
    [HideInInspector] public Vector2 velocity;

    private void Start()
    {
        childSprite = GetComponent<SpriteRenderer>();

    }

    protected void LateUpdate()
    {

        if (parentObject != null)
        {
            if (this.transform.parent == null)
            {
                this.transform.parent = parentObject.transform;
            }

            Vector3 pos;

            // Example: offset (10, 0) with parent angle 90 rotates to (0, 10), so a parent at
            // (5.7, 3.2) puts the sprite at (5, 13) after flooring.
            if (parentObject.useRotation && parentObject.angle != 0)
            {
                Quaternion quat = Quaternion.Euler(0f, 0f, parentObject.angle);
                Vector2 offsetRot = new Vector2(xOffset, yOffset);
                offsetRot = quat * offsetRot;

                pos.x = Mathf.Floor(parentObject.position.x + offsetRot.x);
                pos.y = Mathf.Floor(parentObject.position.y + offsetRot.y);
            }
            else
            {
                pos.x = Mathf.Floor(parentObject.position.x + xOffset);
                pos.y = Mathf.Floor(parentObject.position.y + yOffset);
            }



            // Depth is not floored and follows the parent's transform z rather than its position
            // field.
            pos.z = parentObject.transform.position.z + zOffset;
            this.transform.position = pos;

            this.gameObject.layer = parentObject.gameObject.layer;

            if (parentObject.useRotation)
            {
                transform.rotation = Quaternion.Euler(0f, 0f, parentObject.angle + angle);
            }
            else
            {
                transform.rotation = Quaternion.Euler(0f, 0f, angle);
            }
        }
        else
        {
            if (detachFromParent && FPStage.state == FPStageState.STATE_RUNNING)
            {
                if (transform.parent != null)
                {
                    this.transform.parent = null;
                }

                transform.position = new Vector3(transform.position.x + (velocity.x * FPStage.deltaTime), transform.position.y + (velocity.y * FPStage.deltaTime), transform.position.z);

                // Gravity is added only while the fall speed is above -20. With deltaTime 1, -19.8
                // becomes -20.175 and then stays there.
                if (velocity.y > -20f)
                    velocity.y -= 0.375f * FPStage.deltaTime;

                // Removed once 200 units below the camera's bottom edge.
                if (transform.position.y < FPCamera.stageCamera.bottom - 200)
                {
                    Destroy(this.gameObject);
                }
            }
        }
    }

    void Delete()
    {
        Destroy(this.gameObject);
    }
}
