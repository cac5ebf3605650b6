/*
 * Offers sound, attack-sound and voice methods whose bodies, like Start's, are empty, so each call
 * does nothing whatever clip or string it passes.
 */
using UnityEngine;

public class AnimationEventReceiverDummy_Carol : MonoBehaviour 
{
	

	void Start () 
	{
	
	}

	public void Action_PlaySound (AudioClip sfxClip)
	{
		
	}

	public void Action_PlaySoundUninterruptable (AudioClip sfxClip)
	{
		
	}

	public void Action_PlaySoundCarolAttack ()
	{
		
	}

	public void Action_PlayVoice (AudioClip voiceClip)
	{
		
	}

	public void Action_PlayVoiceArray (string voiceArray)
	{
		
	}
}
