/*
 * Plays a timed sequence of sound effects, each with an optional camera shake, replaying it when
 * loop is set. Start registers the object and then deactivates it, so nothing plays until it is
 * activated again.
 */
using UnityEngine;

public class SoundGenerator : FPBaseObject
{
	public static int classID = -1;
	
	public AudioClip[] sounds;
	public float[] screenShake;
	public float[] soundTimestamps;
	public bool loop;
	
	private float timer;
	private int lastSound;
	
	void Start () 
	{
		base.Start();
		
		classID = FPStage.RegisterObjectType(this, GetType());
		this.objectID = classID;
		
		gameObject.SetActive(false);
	}
	
	public override void ResetStaticVars ()
	{
		base.ResetStaticVars();
		
		classID = -1;
	}
	
	void Update () 
	{
		if (FPStage.objectsRegistered && FPStage.state != FPStageState.STATE_PAUSED)
		{
			if (timer < soundTimestamps[soundTimestamps.Length - 1])
			{
				timer += FPStage.deltaTime;
				
				for (int i = 0; i < soundTimestamps.Length; i ++)
				{
					// lastSound counts sounds already played, so each fires once per pass; this
					// needs ascending timestamps and sounds and screenShake at least as long.
					if (lastSound <= i && timer >= soundTimestamps[i])
					{
						lastSound += 1;
						FPAudio.PlaySfx(sounds[i]);
						
						if (FPCamera.stageCamera.targetPlayer != null)
							FPCamera.stageCamera.screenShake = Mathf.Max(FPCamera.stageCamera.screenShake, screenShake[i]);
					}
				}
			}
			else if (loop)
			{
				lastSound = 0;
				timer = 0.0f;
			}
		}
	}
}
