using UnityEngine;

/// <summary>
/// Conveyor zone: only holds hbTouch, pushSpeed and chaseMode as data; it has no per-frame
/// behaviour of its own.
/// </summary>
public class FPConveyor : FPBaseObject
{
    public FPHitBox hbTouch;
    public float pushSpeed;
    public bool chaseMode;
    public static int classID = -1;

    private void OnDrawGizmos()
    {
        Vector3 from = default(Vector3);
        from.z = 0f;
        Vector3 to = default(Vector3);
        to.z = 0f;
        if (hbTouch.visible)
        {
            Gizmos.color = new Color(1f, 1f, 1f, 1f);
            // Degrees to radians; the gizmo rotates hbTouch by angle to draw the zone as it is
            // tilted.
            float num = Mathf.Cos(0.0174532924f * angle);
            float num2 = Mathf.Sin(0.0174532924f * angle);
            from.x = base.transform.position.x + num * hbTouch.left + num2 * hbTouch.bottom;
            to.x = base.transform.position.x + num * hbTouch.right + num2 * hbTouch.bottom;
            from.y = base.transform.position.y + num * hbTouch.top + num2 * hbTouch.left;
            to.y = base.transform.position.y + num * hbTouch.top + num2 * hbTouch.right;
            Gizmos.DrawLine(from, to);
            from.x = base.transform.position.x + num * hbTouch.left + num2 * hbTouch.top;
            to.x = base.transform.position.x + num * hbTouch.right + num2 * hbTouch.top;
            from.y = base.transform.position.y + num * hbTouch.bottom + num2 * hbTouch.left;
            to.y = base.transform.position.y + num * hbTouch.bottom + num2 * hbTouch.right;
            Gizmos.DrawLine(from, to);
            from.x = base.transform.position.x + num * hbTouch.left + num2 * hbTouch.bottom;
            to.x = base.transform.position.x + num * hbTouch.left + num2 * hbTouch.top;
            from.y = base.transform.position.y + num * hbTouch.top + num2 * hbTouch.left;
            to.y = base.transform.position.y + num * hbTouch.bottom + num2 * hbTouch.left;
            Gizmos.DrawLine(from, to);
            from.x = base.transform.position.x + num * hbTouch.right + num2 * hbTouch.bottom;
            to.x = base.transform.position.x + num * hbTouch.right + num2 * hbTouch.top;
            from.y = base.transform.position.y + num * hbTouch.top + num2 * hbTouch.right;
            to.y = base.transform.position.y + num * hbTouch.bottom + num2 * hbTouch.right;
            Gizmos.DrawLine(from, to);
        }
    }

    private void Start()
    {
        base.Start();
        classID = FPStage.RegisterObjectType(this, GetType());
        objectID = classID;
        // The object registers itself and then deactivates its GameObject, so Update never does
        // work; the zone only lives on as registered data.
        base.gameObject.SetActive(value: false);
    }

    public override void ResetStaticVars()
    {
        base.ResetStaticVars();
        classID = -1;
    }

    private void Update()
    {
    }
}
