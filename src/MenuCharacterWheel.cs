/*
 * Places one character sprite on an ellipse around startPosition from its rotation angle, sets its
 * z and tint from that angle, and eases rotation toward the parent's character times 90 degrees
 * plus rotationOffset.
 */
using UnityEngine;

public class MenuCharacterWheel : MonoBehaviour
{
    public MenuCharacterSelect parentObject;
    public Vector2 startPosition;
    public Vector2 distance;
    [HideInInspector]
    public float rotation;

    public float rotationOffset;

    private SpriteRenderer spriteRenderer;

    // Use this for initialization
    private void Start()
    {
        spriteRenderer = GetComponent<SpriteRenderer>();
        rotation += rotationOffset;
    }

    // Update is called once per frame
    private void Update()
    {
        float f = 5 * FPStage.frameScale;

        transform.position = new Vector3(startPosition.x + Mathf.Sin(Mathf.Deg2Rad * rotation) * distance.x, startPosition.y + Mathf.Cos(Mathf.Deg2Rad * rotation) * distance.y, Mathf.Cos(Mathf.Deg2Rad * rotation) * 5.0f + 5.0f);

        float z = transform.position.z;

        // z runs from 0 to 10, so a sprite at z 10 gets color (0, 0, 0.5).
        spriteRenderer.color = new Color(1 - z * 0.1f, 1 - z * 0.1f, 1 - z * 0.05f, 1);

        if (parentObject != null)
        {
            // With f = 5 each frame closes a fifth of the gap, e.g. 0 toward 90 gives 18.
            rotation = (rotation * (f - 1) + parentObject.character * 90.0f + rotationOffset) / f;
        }
    }
}
