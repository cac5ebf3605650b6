/*
 * Every method, Start included, has an empty body, so calling any of them has no effect.
 */
using UnityEngine;

public class AnimationEventReceiverDummy_BikeCarol : MonoBehaviour 
{

	void Start () 
	{
	
	}
	
	public void Action_PlaySoundUninterruptable (AudioClip sfxClip)
	{
		
	}
	
	public void Action_PlaySoundCarolAttack ()
	{
		
	}
	
	public void Action_Carol_BikeThrow ()
	{
		
	}
}
