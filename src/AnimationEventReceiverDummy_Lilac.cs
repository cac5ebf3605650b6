/*
 * The sound, voice, soft-jump and projectile methods all have empty bodies, as does Start, so any
 * clip, string or animator controller passed in is ignored.
 */
using UnityEngine;

public class AnimationEventReceiverDummy_Lilac : MonoBehaviour 
{

	void Start () 
	{
	
	}

	public void Action_PlaySound (AudioClip sfxClip)
	{
		
	}

	public void Action_PlayVoice (AudioClip voiceClip)
	{
		
	}

	public void Action_PlayVoiceArray (string voiceArray)
	{
		
	}

	public void Action_SoftJump ()
	{
		
	}

	public void Action_LilacProjectile (RuntimeAnimatorController projectileAnimator)
	{

	}
}
