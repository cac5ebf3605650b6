/*
 * Sound, voice, dash, screen-shake, freeze and projectile methods whose bodies, like Start's, are
 * empty, so every call does nothing.
 */
using UnityEngine;

public class AnimationEventReceiverDummy_Neera : MonoBehaviour 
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
	
	public void Action_ForwardDash (float dashSpeed)
	{
		
	}

	public void Action_ScreenShake (float intensity)
	{
		
	}
	
	public void Action_NeeraFreeze (AudioClip sound)
	{
		
	}

	/// <summary>
	/// The freeze-ray, projectile and slam methods each take an animator controller and discard it,
	/// just as the dash speed and shake intensity are discarded.
	/// </summary>
	public void Action_NeeraFreezeRay (RuntimeAnimatorController projectileAnimator)
	{
		
	}
	
	public void Action_NeeraProjectile (RuntimeAnimatorController projectileAnimator)
	{
		
	}
	
	public void Action_NeeraSlam (RuntimeAnimatorController projectileAnimator)
	{
		
	}
}
