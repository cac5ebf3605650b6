/*
 * Traces a fixed-length path from the object's angle in 8-unit steps, optionally bouncing off
 * terrain, and draws it once as a LineRenderer polyline in local space. Points are recorded only
 * at the start, at each bounce and at the end, up to 32 in all. The object is removed after
 * duration time units or once it is left of x -40.
 */
using UnityEngine;

public class LineTracer : FPBaseObject {
    public static int classID = -1;
    Vector3[] lineRendererVertices;
    [HideInInspector] public LineRenderer line;
    int segments;
    float timer;
    Vector2 offset;

    public FPHitBox hbTouch;

    public float thickness;
    public float length;
    public bool destroyOnContact;
    public bool reboundOffWalls;
    public float duration;

    void Start() {
        line = this.gameObject.GetComponent<LineRenderer>();
        line.useWorldSpace = false;
        lineRendererVertices = new Vector3[32];

        base.Start();

        classID = FPStage.RegisterObjectType(this, this.GetType(), 18);
        objectID = classID;
    }

    public override void ResetStaticVars() {
        base.ResetStaticVars();

        classID = -1;
    }

    public override void ObjectCreated() {
        activationMode = FPActivationMode.ALWAYS_ACTIVE;

        line.startWidth = thickness;
        line.endWidth = thickness;
        line.positionCount = 0;

        offset = new Vector2(0f, 0f);

        segments = 0;
        timer = 0f;
    }

    void Update() {
        // Destroy if leaving screen on the left side
        if (position.x < -40f) {
            FPStage.DestroyStageObject(this);
        }

        // timer is zero only until the first deltaTime is added, so with a nonzero deltaTime the
        // path is built once.
        if (timer == 0f) {
            Action_DrawLine();
        }

        timer += FPStage.deltaTime;

        if (timer > duration) {
            FPStage.DestroyStageObject(this);
        }
    }

    float terrainDelay;
    void Action_DrawLine() {
        velocity.x = Mathf.Cos(Mathf.Deg2Rad * angle) * 8f;
        velocity.y = Mathf.Sin(Mathf.Deg2Rad * angle) * 8f;
        angle = 0f;

        AddSegment();
        // length / 8 is truncated, so length 60 gives 7 steps and 56 units of path.
        for (int i = 0; i < (int)(length / 8f); i++) {
            offset.x += velocity.x;
            offset.y += velocity.y;

            if (reboundOffWalls == true) {
                if (terrainDelay >= 0) {
                    // Terrain is probed with radius-2 circles 8 units above and below, then left
                    // and right, of the current point; a hit flips that velocity component and
                    // records a corner.
                    if (FPCollision.CheckTerrainCircle(position + offset + new Vector2(0f, 8f), collisionLayer, 2) ||
                    FPCollision.CheckTerrainCircle(position + offset + new Vector2(0f, -8f), collisionLayer, 2)) {
                        velocity.y *= -1f;
                        // terrainDelay -2 skips the horizontal test in the same step and both
                        // tests on the next step, since it climbs back by 1 per step to 0.
                        terrainDelay = -2;
                        AddSegment();
                    }
                }
                if (terrainDelay >= 0) {
                    if (FPCollision.CheckTerrainCircle(position + offset + new Vector2(8f, 0f), collisionLayer, 2) ||
                    FPCollision.CheckTerrainCircle(position + offset + new Vector2(-8f, 0f), collisionLayer, 2)) {
                        velocity.x *= -1f;
                        terrainDelay = -2;
                        AddSegment();
                    }
                }
            }

            if (terrainDelay < 0) {
                terrainDelay = Mathf.Min(terrainDelay + 1f, 0f);
            }
        }
        AddSegment();
    }

    void AddSegment() {
        // Points past the 32nd are dropped, matching the vertex array size.
        if (segments < 32) {
            line.positionCount += 1;
            float zz = -1f;

            line.SetPosition(segments, new Vector3(offset.x, offset.y, zz));
            lineRendererVertices[segments] = new Vector3(offset.x, offset.y, zz);

            segments++;
        }
    }

    void Action_SpawnCrystals() {
        // A crystal and a white burst go at every second recorded point, offset by the object's
        // position, as in LinePulse's crystal drop.
        for (int i = 0; i < (segments / 2); i++) {
            ItemCrystal crystal = (ItemCrystal)FPStage.CreateStageObject(ItemCrystal.classID, position.x + lineRendererVertices[i * 2].x, position.y + lineRendererVertices[i * 2].y);
            crystal.state = crystal.State_ReleasedInAir;

            FPStage.CreateStageObject(WhiteBurst.classID, position.x + lineRendererVertices[i * 2].x, position.y + lineRendererVertices[i * 2].y);
        }
    }
}
