/*
 * Pulses a sprite's scale between a minimum and maximum radius over time, where radius 180 maps to
 * scale 1. SetUpLight resets colour, range and pulse phase.
 */
using UnityEngine;
public class FPLight : MonoBehaviour {

	public SpriteRenderer sprite;

	public float minRadius;
	public float maxRadius;
	public float currRadius;
	public float pulseSpeed;

	float timer;

	private void Start()
	{
		sprite = GetComponent<SpriteRenderer>();
	}

	private void Update()
	{
		// A pulse speed of zero or below freezes the light at its last scale.
		if (pulseSpeed <= 0)
			return;
		timer += FPStage.deltaTime / 60.0f * pulseSpeed;

		// PingPong runs 0 to 1 and back, so one full pulse takes the timer advancing by 2.
		currRadius = Mathf.Lerp(minRadius, maxRadius, Mathf.PingPong(timer,1));

		// For example, a radius of 90 gives scale 0.5.
		float sca = currRadius / 180f;
		transform.localScale = new Vector3(sca,sca,1);
	}

    public void SetUpLight(Color col, float _minRadius, float _maxRadius, float _pulseSpeed)
    {
		Vector3 s = Vector3.zero;

		float sca = _minRadius / 180f;
		s = new Vector3(sca, sca, 1f);

		minRadius = _minRadius;
		maxRadius = _maxRadius;
		pulseSpeed = _pulseSpeed;

		currRadius = minRadius;
		timer = 0f;

		transform.localScale = s;

		// Start may not have run yet, so the renderer is fetched here if needed.
		if (sprite == null) {
			sprite = GetComponent<SpriteRenderer>();
		}
		if (sprite != null) {
			sprite.color = col;
		}
    }

    public void SetUpLight(FPLightData data)
    {
        SetUpLight(data.colour, data.minRadius, data.maxRadius, data.pulseSpeed);
    }
}
