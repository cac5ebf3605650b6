/*
 * A companion cube that follows an FPPlayer or a PlayerBoss owner, sweeping in after it spawns and
 * then hovering behind the owner with a small bob. While returnTimer runs, it traces an arc from
 * beside the owner up to 60 units above; after that, it eases toward a point 32 units behind the
 * owner's facing, or onto the owner while Rolling. Guarding for longer than 25 replays the sweep.
 * The owner's millaCubeEnergy sets the cube's scale, and at zero the cube is destroyed. For a
 * player owner, cubes stack by cubeSpawnID, and the lowest one tracks energy and moves the others
 * down.
 */
using UnityEngine;

public class MillaMasterCube : FPBaseObject
{
    public static int classID = -1;

    [HideInInspector] public int shotsLeft;
    [HideInInspector] public FPPlayer parentObject;
    [HideInInspector] public PlayerBoss parentBoss;
    /// <summary>
    /// Position in a player owner's stack: each step adds 24 units of height and lowers the z by 1;
    /// only the cube at 0 or below tracks energy.
    /// </summary>
    [HideInInspector] public int cubeSpawnID;
    private float targetX;
    private float targetY;
    /// <summary>
    /// Bob phase in degrees, advanced by 2 per unit of frame time and wrapped at 360.
    /// </summary>
    [HideInInspector] public float floatStep;
    private Vector3 projectileOrigin;
    private bool shotFired;
    /// <summary>
    /// Counts down from 30 during the sweep-in; zero or below means the cube is hovering.
    /// </summary>
    private float returnTimer;
    private float energy;

    private void Start()
    {
        base.Start();
        classID = FPStage.RegisterObjectType(this, GetType(), 32);
        objectID = classID;
    }

    public override void ResetStaticVars()
    {
        base.ResetStaticVars();
        classID = -1;
    }

    public override void ObjectCreated()
    {
        activationMode = FPActivationMode.ALWAYS_ACTIVE;
        // Each spawn begins with the sweep-in and no owner, and Update does nothing while both
        // parentObject and parentBoss stay null.
        returnTimer = 30f;
        parentObject = null;
        parentBoss = null;
        cubeSpawnID = 0;
        floatStep = 0;
    }

    private void Update()
    {
        if(parentObject != null)
        {
            if(returnTimer > 0)
            {
                returnTimer -= FPStage.deltaTime;

                if(parentObject.direction == FPDirection.FACING_RIGHT)
                {
                    // At returnTimer 30 the angle is
                    // 300-90=210°, giving x offset -20; the offset settles at 0 once returnTimer
                    // is 9 or less.
                    targetX = parentObject.position.x + Mathf.Sin(Mathf.Deg2Rad * Mathf.Max((returnTimer * 10f) - 90f, 0f)) * 40;
                }
                else
                {
                    targetX = parentObject.position.x - Mathf.Sin(Mathf.Deg2Rad * Mathf.Max((returnTimer * 10f) - 90f, 0f)) * 40;
                }

                // During the sweep the position is pulled a fifth of the way to the target here
                // and again by the eased step below, so the cube closes in faster than while
                // hovering.
                position.x = ((position.x * 4) + targetX) * 0.2f;
                // Height above the owner is min(60, 80 - 3·returnTimer) plus the stack offset: -10
                // at returnTimer 30, 35 at 15, and 60 from about 6.7 down.
                targetY = parentObject.position.y + Mathf.Min(60f, (80f - returnTimer * 3f)) + (cubeSpawnID * 24);
                position.y = ((position.y * 4) + targetY) * 0.2f;
                // z is 10 - cubeSpawnID, so higher cubes in the stack get a smaller z.
                transform.position = new Vector3(transform.position.x, transform.position.y, 10 - cubeSpawnID);
            }
            else
            {
                // Hovering puts the cube on the side away from the facing: 32 units right when the
                // owner faces left and 32 left when it faces right, or directly over the owner
                // while its animation is Rolling.
                if (parentObject.direction == FPDirection.FACING_LEFT)
                {
                    if(parentObject.currentAnimation == "Rolling")
                    {
                        targetX = parentObject.position.x;
                    }
                    else
                    {
                        targetX = parentObject.position.x + 32f;
                    }
                    
                    targetY = parentObject.position.y + (Mathf.Sin(Mathf.Deg2Rad * floatStep) * 4f) + (cubeSpawnID * 24);
                    transform.position = new Vector3(transform.position.x, transform.position.y, 10 - cubeSpawnID);
                }
                else
                {
                    if (parentObject.currentAnimation == "Rolling")
                    {
                        targetX = parentObject.position.x;
                    }
                    else
                    {
                        targetX = parentObject.position.x - 32f;
                    }

                    targetY = parentObject.position.y + (Mathf.Sin(Mathf.Deg2Rad * floatStep) * 4f) + (cubeSpawnID * 24);
                    transform.position = new Vector3(transform.position.x, transform.position.y, 10 - cubeSpawnID);
                }
            }
            floatStep = (floatStep + FPStage.deltaTime * 2f) % 360;

            float ease = 5f * FPStage.frameScale;

            // Eases 1/ease of the way to the target. At frameScale 1 that is 4/5 old plus 1/5
            // target, so the cube moves more slowly at a higher frameScale.
            position.x = ((position.x * (ease - 1)) + targetX) / ease;
            position.y = ((position.y * (ease - 1)) + targetY) / ease;

            // If the transform ends up more than 1000 units from the owner, the cube jumps
            // straight to its target instead of easing.
            if (Vector3.Distance(parentObject.position, transform.position) > 1000f)
            {
                position.x = targetX;
                position.y = targetY;
            }

            if(returnTimer <= 0f)
            {
                // Holding guard for more than 25 restarts the 30-unit sweep; the check runs only
                // while hovering, so a sweep is never restarted while it is still running.
                if(parentObject.state == parentObject.State_Guard)
                {
                    if (parentObject.guardTime > 25f)
                    {
                        returnTimer = 30f;
                    }
                }
            }

            // The bottom cube maps energy to scale: 25 or less gives half size, above 25 up to 50
            // gives three quarters, above 50 gives full size, so energy 40 gives 0.75; the other
            // cubes stay full size.
            if(cubeSpawnID <= 0)
            {
                // When energy runs out, the bottom cube marks cubeSpawned false, then for each
                // other cube of the same owner sets it back to true, refills energy to 100 and
                // lowers that cube's cubeSpawnID by one, so IDs 1 and 2 become 0 and 1. The bottom
                // cube then destroys itself.
                if (parentObject.millaCubeEnergy <= 0)
                {
                    parentObject.cubeSpawned = false;
                    FPBaseObject cube1 = null;

                    while (FPStage.ForEach(MillaMasterCube.classID, ref cube1))
                    {
                        var cubeObject = cube1 as MillaMasterCube;

                        if (cube1 != this && cubeObject.parentObject == parentObject)
                        {
                            parentObject.cubeSpawned = true;
                            parentObject.millaCubeEnergy = 100f;

                            cubeObject.cubeSpawnID--;
                        }
                    }

                    FPStage.DestroyStageObject(this);
                }
                else if (parentObject.millaCubeEnergy <= 25)
                {
                    transform.localScale = new Vector3(.5f, .5f, 1);
                }
                else if (parentObject.millaCubeEnergy <= 50)
                {
                    transform.localScale = new Vector3(.75f, .75f, 1);
                }
                else if (parentObject.millaCubeEnergy > 50)
                {
                    transform.localScale = new Vector3(1, 1, 1);
                }
            }
            else
            {
                transform.localScale = new Vector3(1, 1, 1);
            }
        }
        else if (parentBoss != null)
        {
            // The boss path uses the same sweep and hover with no stack offset or z. It eases a
            // fixed fifth per update whatever the frameScale, and it has no 1000-unit jump.
            if (returnTimer > 0)
            {
                returnTimer -= FPStage.deltaTime;

                if (parentBoss.direction == FPDirection.FACING_RIGHT)
                {
                    targetX = parentBoss.position.x + Mathf.Sin(Mathf.Deg2Rad * Mathf.Max((returnTimer * 10f) - 90f, 0f)) * 40;
                }
                else
                {
                    targetX = parentBoss.position.x - Mathf.Sin(Mathf.Deg2Rad * Mathf.Max((returnTimer * 10f) - 90f, 0f)) * 40;
                }

                position.x = ((position.x * 4) + targetX) * 0.2f;
                targetY = parentBoss.position.y + Mathf.Min(60f, (80f - returnTimer * 3f));
                position.y = ((position.y * 4) + targetY) * 0.2f;
            }
            else
            {
                if (parentBoss.direction == FPDirection.FACING_LEFT)
                {
                    if (parentBoss.currentAnimation == "Rolling")
                    {
                        targetX = parentBoss.position.x;
                    }
                    else
                    {
                        targetX = parentBoss.position.x + 32f;
                    }

                    targetY = parentBoss.position.y + (Mathf.Sin(Mathf.Deg2Rad * floatStep) * 4f);
                }
                else
                {
                    if(parentBoss.currentAnimation == "Rolling")
                    {
                        targetX = parentBoss.position.x;
                    }
                    else
                    {
                        targetX = parentBoss.position.x - 32f;
                    }

                    targetY = parentBoss.position.y + (Mathf.Sin(Mathf.Deg2Rad * floatStep) * 4f);
                }
            }

            floatStep = (floatStep + FPStage.deltaTime * 2f) % 360;

            position.x = (position.x * 4 + targetX) * 0.2f;
            position.y = (position.y * 4 + targetY) * 0.2f;

            if (returnTimer <= 0f)
            {
                if (parentBoss.state == parentBoss.State_Guard)
                {
                    if (parentBoss.guardTime > 25f)
                    {
                        returnTimer = 30f;
                    }
                }
            }

            // At zero energy the boss's cube clears cubeSpawned and is removed; otherwise it
            // scales by the same 25 and 50 thresholds.
            if (parentBoss.millaCubeEnergy <= 0)
            {
                parentBoss.cubeSpawned = false;
                FPStage.DestroyStageObject(this);
            }
            else if (parentBoss.millaCubeEnergy <= 25)
            {
                transform.localScale = new Vector3(.5f, .5f, 1);
            }
            else if (parentBoss.millaCubeEnergy <= 50)
            {
                transform.localScale = new Vector3(.75f, .75f, 1);
            }
            else if (parentBoss.millaCubeEnergy > 50)
            {
                transform.localScale = new Vector3(1, 1, 1);
            }
        }
    }
}
