/*
 * Serializable pair of loop start and end points, stored under a name.
 */
using UnityEngine;

[System.Serializable]
public class FPAudioLoopData {
	public string name;
	public float loopStart;
	public float loopEnd;

	public FPAudioLoopData() {//--Constructor
		
	}
}
