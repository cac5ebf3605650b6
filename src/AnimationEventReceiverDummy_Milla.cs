/*
 * Sound and voice methods plus Start, all with empty bodies, so every call ignores its clip or
 * string.
 */
using UnityEngine;

public class AnimationEventReceiverDummy_Milla : MonoBehaviour 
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
	
	
	public void Action_PlayVoice (AudioClip voiceClip)
	{
		
	}
	
	public void Action_PlayVoiceArray (string voiceArray)
	{
		
	}
}
