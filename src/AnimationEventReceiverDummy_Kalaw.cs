/*
 * Sound and slam methods with empty bodies; calling them, or Start, does nothing.
 */
using UnityEngine;

public class AnimationEventReceiverDummy_Kalaw : MonoBehaviour 
{
	void Start () 
	{
	
	}

	public void Action_PlaySound (AudioClip sfxClip)
	{
		
	}
	
	public void Action_Slam ()
	{
		
	}
}
