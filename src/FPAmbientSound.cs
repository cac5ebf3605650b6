/*
 * Plays a looping ambience whose volume depends on how far the source sits outside the camera
 * view. The AudioSource is created lazily on a child object once the stage reports its objects
 * registered. After that, each Update ramps its volume toward a target.
 */
using UnityEngine;

public class FPAmbientSound : MonoBehaviour {
	public float range = 400;
	public float volume = 1.0f;
	[Header("Ambience Settings")]
	public AudioClip sfxAmbience;

	private AudioSource audioChannel;
	private float targetVolume;

	void OnDrawGizmos() {
		Gizmos.color = new Color(0, 0, 0, 0.5f);
		Gizmos.DrawCube(transform.position, new Vector3(48, 48, 1));
		Gizmos.color = new Color(1, 0.8f, 0, 0.5f);
		Gizmos.DrawWireCube(transform.position, new Vector3(range * 2, range * 2, 1));
	}

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
		if(audioChannel != null) {
			// Distance beyond the nearest camera edge, minus half the range, and 0 while within
			// that margin. Example: range 400 with the source 500 past the right edge gives 300,
			// so targetVolume = (1 - 300/400) = 0.25 times the sfx volume setting.
			float screenDist = Mathf.Max(new float[]{FPCamera.stageCamera.left - transform.position.x - (range / 2), transform.position.x - FPCamera.stageCamera.right - (range / 2), FPCamera.stageCamera.bottom - transform.position.y - (range / 2), transform.position.y - FPCamera.stageCamera.top - (range / 2), 0f });
			targetVolume = Mathf.Max(volume - (screenDist / range), 0) * FPSaveManager.volumeSfx;
			if(audioChannel.volume < targetVolume) {
				// Volume moves at most 0.05 per time unit, scaled by the sfx setting, so changes
				// fade in and out.
				audioChannel.volume = Mathf.Min(audioChannel.volume + 0.05f * FPSaveManager.volumeSfx * FPStage.deltaTime, targetVolume);
			} else if(audioChannel.volume > targetVolume) {
				audioChannel.volume = Mathf.Max(audioChannel.volume - 0.05f * FPSaveManager.volumeSfx * FPStage.deltaTime, targetVolume);
			}
		} else if(FPStage.objectsRegistered) {
			GameObject anch = new GameObject("AmbientAudioSource");
			anch.transform.parent = gameObject.transform;
			audioChannel = anch.AddComponent<AudioSource>();
			audioChannel.clip = sfxAmbience;
			audioChannel.playOnAwake = true;
			audioChannel.loop = true;
			audioChannel.volume = 0;
			audioChannel.Play();
			anch.AddComponent<AudioCheck>();
		}
	}
}
