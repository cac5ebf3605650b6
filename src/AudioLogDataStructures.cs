/*
 * Serializable records for one audio log: its clips, floor sprite, fadeout time and timed
 * character poses.
 */
using System;
using UnityEngine;

[Serializable]
public class FPAudioLog {
	public string name;
	public AudioClip audio;
	public AudioClip music;
	public Sprite floorSprite;
	public FPAudioLogLine[] lines;
	public float fadeoutTime;
}

[Serializable]
public class FPAudioLogLine {
	public float time;
	public string pose;
}
