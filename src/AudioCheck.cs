/*
 * Pauses this object's AudioSource while the stage is paused, and unpauses it whenever the stage
 * runs and the source is not playing.
 */
using UnityEngine;

public class AudioCheck : MonoBehaviour 
{
	private AudioSource audioChannel;
		
	void Start () 
	{
		audioChannel = GetComponent<AudioSource>();
	}
	
	// Update is called once per frame
	void Update () 
	{
		if (FPStage.state == FPStageState.STATE_PAUSED && audioChannel.isPlaying)
			audioChannel.Pause();
		
		if (FPStage.state != FPStageState.STATE_PAUSED && !audioChannel.isPlaying)
			audioChannel.UnPause();
	}
}
