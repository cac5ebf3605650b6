/*
 * Stretches the sprite each unpaused frame: its width pulses on a sine and shrinks once duration
 * passes, its height grows steadily, and the object is destroyed 20 time units after duration.
 */
using UnityEngine;

public class BossExplosion : MonoBehaviour
{
    [Header("Explosion Settings")]
    public float duration;

    private float scale;
    private float genericTimer;
    private float fade = 1f;

    private SpriteRenderer spriteRenderer;

    void Start()
    {
        spriteRenderer = GetComponent<SpriteRenderer>();
    }

    void Update()
    {
        if (FPStage.state != FPStageState.STATE_PAUSED)
        {
            transform.localScale = new Vector3(
				fade * (2.0f + Mathf.Sin(genericTimer * 2.0f) * 0.2f),
                scale,
                transform.localScale.z);

			spriteRenderer.color = new Color (1f, 1f, 1f, 1f);

            genericTimer += FPStage.deltaTime;

            if (genericTimer > duration)
            {
                // Fade drops 0.05 per time unit, so it reaches 0 at duration + 20, when the object
                // is destroyed.
                fade = Mathf.Max(fade - 0.05f * FPStage.deltaTime, 0.0f);
                if (genericTimer > duration + 20.0f)
                {
                    Destroy(gameObject);
                }
            }

            // The height growth rate rises from 0.1 to a cap of 0.5 once genericTimer reaches 10.
            scale += (0.1f + Mathf.Min(genericTimer * 0.04f, 0.4f)) * FPStage.deltaTime;
        }
    }
}
