/*
 * Registers a conveyor object type with the stage and then deactivates its own GameObject in
 * Start, while its Update body is empty. The class keeps a touch hitbox, a push speed and a chase
 * flag as public data; within this class only the gizmo code reads any of them, drawing hbTouch
 * tilted by the object's angle.
 */
using UnityEngine;

public class FPConveyor : FPBaseObject
{
    public FPHitBox hbTouch;
    public float pushSpeed;
    public bool chaseMode;
    public static int classID = -1;

    /// <summary>
    /// Each corner mixes the hbTouch edges weighted by the cosine and sine of angle. At angle 0,
    /// sin is 0 and this reduces to the plain box drawn by other objects. At 90, cos is 0, so the
    /// first line runs from (x+bottom, y+left) to (x+bottom, y+right).
    /// </summary>
    private void OnDrawGizmos()
    {
        Vector3 from = default(Vector3);
        from.z = 0f;
        Vector3 to = default(Vector3);
        to.z = 0f;
        if (hbTouch.visible)
        {
            Gizmos.color = new Color(1f, 1f, 1f, 1f);
            // angle is taken in degrees and converted to radians for Mathf.
            float cosA = Mathf.Cos(Mathf.Deg2Rad * angle);
            float sinA = Mathf.Sin(Mathf.Deg2Rad * angle);
            from.x = base.transform.position.x + cosA * hbTouch.left + sinA * hbTouch.bottom;
            to.x = base.transform.position.x + cosA * hbTouch.right + sinA * hbTouch.bottom;
            from.y = base.transform.position.y + cosA * hbTouch.top + sinA * hbTouch.left;
            to.y = base.transform.position.y + cosA * hbTouch.top + sinA * hbTouch.right;
            Gizmos.DrawLine(from, to);
            from.x = base.transform.position.x + cosA * hbTouch.left + sinA * hbTouch.top;
            to.x = base.transform.position.x + cosA * hbTouch.right + sinA * hbTouch.top;
            from.y = base.transform.position.y + cosA * hbTouch.bottom + sinA * hbTouch.left;
            to.y = base.transform.position.y + cosA * hbTouch.bottom + sinA * hbTouch.right;
            Gizmos.DrawLine(from, to);
            from.x = base.transform.position.x + cosA * hbTouch.left + sinA * hbTouch.bottom;
            to.x = base.transform.position.x + cosA * hbTouch.left + sinA * hbTouch.top;
            from.y = base.transform.position.y + cosA * hbTouch.top + sinA * hbTouch.left;
            to.y = base.transform.position.y + cosA * hbTouch.bottom + sinA * hbTouch.left;
            Gizmos.DrawLine(from, to);
            from.x = base.transform.position.x + cosA * hbTouch.right + sinA * hbTouch.bottom;
            to.x = base.transform.position.x + cosA * hbTouch.right + sinA * hbTouch.top;
            from.y = base.transform.position.y + cosA * hbTouch.top + sinA * hbTouch.right;
            to.y = base.transform.position.y + cosA * hbTouch.bottom + sinA * hbTouch.right;
            Gizmos.DrawLine(from, to);
        }
    }

    private void Start()
    {
        base.Start();
        // The static type ID is shared by all conveyors and also stored as this object's objectID.
        classID = FPStage.RegisterObjectType(this, GetType());
        objectID = classID;
        // Once the GameObject is inactive, Unity stops calling its Update.
        base.gameObject.SetActive(value: false);
    }

    public override void ResetStaticVars()
    {
        base.ResetStaticVars();
        // Puts the shared type ID back to -1 so the next registration assigns it again.
        classID = -1;
    }

    private void Update()
    {
    }
}
