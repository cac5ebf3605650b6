/*
 * Decorates a scene-placed ice block with a sparkle every 15 time units while the block is near
 * the camera view. It is a plain MonoBehaviour rather than a registered stage object, and it reads
 * the stage camera's edges each frame to decide whether to run.
 */
using UnityEngine;

public class IceBlock : MonoBehaviour {
    [Header("Object Activation Settings")]
    public Vector2 activationRange = new Vector2(160f, 320f);

    float sparkleTimer;
    bool smallSparkle;

    void Start() {
        
    }

    void Update() {
        float screenBoundsLeft = FPCamera.stageCamera.left;
        float screenBoundsRight = FPCamera.stageCamera.right;
        float screenBoundsTop = FPCamera.stageCamera.top;
        float screenBoundsBottom = FPCamera.stageCamera.bottom;

        // With the default range, x must be within 160 units beyond the left and right edges and y
        // within 320 units above or below the view; outside it the timer does not advance.
        if (transform.position.x >= screenBoundsLeft - activationRange.x) {
            if (transform.position.x <= screenBoundsRight + activationRange.x) {
                if (transform.position.y <= screenBoundsTop + activationRange.y) {
                    if (transform.position.y >= screenBoundsBottom - activationRange.y) {
                        // In range, process sparkles
                        if (FPStage.state != FPStageState.STATE_PAUSED) {
                            sparkleTimer += FPStage.deltaTime;
                        }

                        // The timer restarts at zero, so any overshoot past 15 is dropped.
                        if (sparkleTimer > 15f) {
                            sparkleTimer = 0f;
                            Sparkle newSparkle = (Sparkle)FPStage.CreateStageObject(Sparkle.classID, transform.position.x + Random.Range(-32f, 32f), transform.position.y + Random.Range(-32f, 32f));
                            // Every sparkle gets its sprite cleared; smallSparkle alternates so
                            // every second spawn, starting with the second, also plays
                            // SparkleSmall.
                            newSparkle.spriteRenderer.sprite = null;
                            if (smallSparkle == true) {
                                newSparkle.animator.Play("SparkleSmall");
                                smallSparkle = false;
                            }
                            else {
                                smallSparkle = true;
                            }
                        }
                    }   
                }
            }
        }
    }
}
