/*
 * Draws an expanding elliptical ring with a LineRenderer in local space; both radii start at zero
 * and grow by moveSpeed per time unit. Once the x radius passes maxRadius, 120 after creation, the
 * ring is removed, first dropping crystals with white bursts around its edge if spawnCrystals is
 * set. segments must be set before Start, which sizes the line and the vertex buffer from it.
 */
using UnityEngine;

public class LinePulse : FPBaseObject {
    public static int classID = -1;

    public int segments;
    private Vector3[] lineRendererVertices;
    public float xRadius, yRadius;
    public float moveSpeed;
    [HideInInspector] public LineRenderer line;

    [HideInInspector] public bool spawnCrystals;
    [HideInInspector] public float maxRadius;

    void Start() {
        line = this.gameObject.GetComponent<LineRenderer>();
        line.positionCount = segments + 1;
        line.useWorldSpace = false;
        lineRendererVertices = new Vector3[segments + 1];

        base.Start();

        classID = FPStage.RegisterObjectType(this, this.GetType(), 16);
        objectID = classID;
    }

    public override void ResetStaticVars() {
        base.ResetStaticVars();

        classID = -1;
    }

    public override void ObjectCreated() {
        activationMode = FPActivationMode.ALWAYS_ACTIVE;

        xRadius = 0f;
        yRadius = 0f;

        spawnCrystals = false;
        maxRadius = 120f;

        line.startWidth = 12f;
        line.endWidth = 12f;

        // Drawing at once puts a zero-radius ring in place before the first Update.
        Action_DrawCircle();
    }

    void Update() {
        // Destroy if leaving screen on the left side
        if (position.x < 0f) {
            FPStage.DestroyStageObject(this);
        }

        Action_DrawCircle();

        xRadius += (FPStage.deltaTime * moveSpeed);
        yRadius += (FPStage.deltaTime * moveSpeed);

        if (xRadius > maxRadius) {
            if (spawnCrystals == true) {
                Action_SpawnCrystals();
            }
            FPStage.DestroyStageObject(this);
        }
    }

    void Action_DrawCircle() {
        float xx;
        float yy;
        float zz = -1f;
        float angle = 20f;

        // segments + 1 points close the loop: with 8 segments the angles run 20°, 65° and on to
        // 380°, so the last point lands on the first. Sin feeds x and cos feeds y, so 0° would be
        // the top.
        for (int i = 0; i < (segments + 1); i++) {
            xx = Mathf.Sin(Mathf.Deg2Rad * angle) * xRadius;
            yy = Mathf.Cos(Mathf.Deg2Rad * angle) * yRadius;

            line.SetPosition(i, new Vector3(xx, yy, zz) );
            lineRendererVertices[i] = new Vector3(xx, yy, zz);

            angle += (360f / segments);
        }
    }

    void Action_SpawnCrystals() {
        // Every second stored vertex gets a crystal, so 8 segments give 4 crystals at 20°, 110°,
        // 200° and 290°.
        for (int i = 0; i < (segments/2); i++) {
            ItemCrystal crystal = (ItemCrystal)FPStage.CreateStageObject(ItemCrystal.classID, position.x + lineRendererVertices[i * 2].x, position.y + lineRendererVertices[i * 2].y);
            crystal.state = crystal.State_ReleasedInAir;

            FPStage.CreateStageObject(WhiteBurst.classID, position.x + lineRendererVertices[i * 2].x, position.y + lineRendererVertices[i * 2].y);
        }
    }
}
