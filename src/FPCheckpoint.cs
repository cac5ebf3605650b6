/*
 * Stores a respawn point for the stage when a player enters a rectangle around it. For its first
 * unpaused frames, Update checks whether the stage's saved checkpoint is already this one, and if
 * so removes or enables the listed objects. If this is not the current checkpoint, Update applies
 * the stage's progression rule and calls PlayerCheck, which calls Set_Checkpoint for a player
 * inside the rectangle. Set_Checkpoint copies the position and the player's crystals, cores, lives
 * and special item into FPStage's static checkpoint fields.
 */
using UnityEngine;
using Rewired;
using UnityEngine.SceneManagement;

public class FPCheckpoint : MonoBehaviour
{
    [Header("Checkpoint Settings")]
    public Vector2 range;
    public Vector2 offset;
    public bool faceLeft;

    /// <summary>
    /// Acted on only during the start-of-stage window, when the saved checkpoint matches this one
    /// and FPStage.timeEnabled is off; null entries are skipped.
    /// </summary>
    public FPBaseObject[] deleteObjects;
    public FPBaseObject[] enableObjects;
    public bool removeOnActivation;

    /// <summary>
    /// Decreased by 1 per unpaused Update, not by deltaTime, so it covers the first ten running
    /// frames. While it is positive, Set_Checkpoint does not raise the HUD flag.
    /// </summary>
    [HideInInspector] public float startOfStageCheck = 10f;

    void OnDrawGizmos()
    {
        Gizmos.color = new Color(0f, 0.7f, 0f, 0.4f);

        Gizmos.DrawCube(
            this.transform.position + new Vector3(offset.x, offset.y, this.transform.position.z),
            new Vector3(range.x, range.y, 1.2f)
        );

        Gizmos.color = new Color(0f, 0.0f, 0f);
        Gizmos.DrawCube(this.transform.position, new Vector3(32f, 64f, 1f));
    }

    void Start()
    {

    }

    void Update()
    {
        if (FPStage.state == FPStageState.STATE_PAUSED)
        {
            return;
        }

        if (startOfStageCheck > 0)
        {
            startOfStageCheck --;
            FPBaseObject obj = null;

            while (FPStage.ForEach(FPPlayer.classID, ref obj))
            {
                FPPlayer pl = (FPPlayer)obj;

                if (pl != null)
                {
                    // Exact float comparison: it matches when checkpointPos holds this transform's
                    // x and y, as Set_Checkpoint writes them.
                    if (FPStage.checkpointPos.x == this.transform.position.x)
                    {
                        if (FPStage.checkpointPos.y == this.transform.position.y)
                        {
                            if (deleteObjects.Length > 0 && !FPStage.timeEnabled)
                            {
                                for (int i = 0; i < deleteObjects.Length; i++)
                                {
                                    if (deleteObjects[i] != null)
                                    {
                                        FPStage.DestroyStageObject(deleteObjects[i]);
                                    }
                                }
                            }

                            if (enableObjects.Length > 0 && !FPStage.timeEnabled)
                            {
                                for (int i = 0; i < enableObjects.Length; i++)
                                {
                                    if (enableObjects[i] != null)
                                    {
                                        // Only the activation mode is changed here; the objects
                                        // are not otherwise touched.
                                        enableObjects[i].activationMode = FPActivationMode.XY_RANGE;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        // A checkpoint that already holds the saved position is not triggered again.
        if (FPStage.checkpointPos.x != this.transform.position.x || FPStage.checkpointPos.y != this.transform.position.y)
        {
            // ANY and HUB accept any checkpoint, RIGHT only one further right than the saved
            // position, and LEFT only one further left; other values do nothing. For example,
            // under RIGHT with a saved x of 500, a checkpoint at x 400 is ignored.
            switch (FPStage.currentStage.checkpointProgression)
            {
                case FPCheckpointType.ANY:
                case FPCheckpointType.HUB:
                    PlayerCheck();
                    break;

                case FPCheckpointType.RIGHT:
                    if (this.transform.position.x > FPStage.checkpointPos.x)
                    {
                        PlayerCheck();
                    }

                    break;


                case FPCheckpointType.LEFT:
                    if (this.transform.position.x < FPStage.checkpointPos.x)
                    {
                        PlayerCheck();
                    }

                    break;
            }
        }
    }

    private void PlayerCheck()
    {
        FPBaseObject obj = null;

        while (FPStage.ForEach(FPPlayer.classID, ref obj))
        {
            FPPlayer pl = (FPPlayer)obj;

            // Strict bounds around position plus offset. With position (100, 50), zero offset and
            // range (64, 128), a player needs x between 68 and 132 and y between -14 and 114,
            // exclusive.
            if (pl.position.x > this.transform.position.x + offset.x - (range.x/2))
                if (pl.position.x < this.transform.position.x + offset.x + (range.x/2))
                    if (pl.position.y > this.transform.position.y + offset.y - (range.y/2))
                        if (pl.position.y < this.transform.position.y + offset.y + (range.y/2))
                            Set_Checkpoint();
        }
    }

    public void Set_Checkpoint()
    {
        FPBaseObject obj = null;

        // Each player is written in turn, so with several players the last one iterated supplies
        // the saved counts, whichever one entered the rectangle.
        while (FPStage.ForEach(FPPlayer.classID, ref obj))
        {
            FPPlayer pl = (FPPlayer)obj;

            FPStage.checkpointPos.x = this.transform.position.x;
            FPStage.checkpointPos.y = this.transform.position.y;

            pl.lastGround = FPStage.checkpointPos;

            FPStage.checkpointCrystals = pl.crystals;
            FPStage.checkpointTotalCrystals = pl.totalCrystals;
            FPStage.checkpointCores = pl.cores;
            FPStage.checkpointLives = pl.lives;

            FPStage.checkpointEnabled = true;
            FPStage.checkpointHasSpecialItem = pl.hasSpecialItem;

            FPStage.checkpointFaceLeft = false;

            if (faceLeft)
            {
                FPStage.checkpointFaceLeft = true;
            }

            // HUB stages also record the hub position. Other stages set checkpointHudUpdate, but
            // not while startOfStageCheck is still positive.
            if (FPStage.currentStage.checkpointProgression == FPCheckpointType.HUB)
            {
                FPStage.hubCheckpointPos.x = this.transform.position.x;
                FPStage.hubCheckpointPos.y = this.transform.position.y;
            }
            else
            {
                if (startOfStageCheck <= 0)
                {
                    FPStage.checkpointHudUpdate = true;
                }
            }

            if (removeOnActivation)
            {
                // Unity's Destroy takes effect at the end of the frame, so this loop still
                // finishes for the remaining players.
                Destroy(gameObject);
            }
        }
    }
}
