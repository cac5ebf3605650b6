/*
 * One pending dialog box message; active marks a filled slot.
 */
using System;
using UnityEngine;

[Serializable]
public class DialogQueue
{
	public bool active;

	public string name;

	public string text;

	public Sprite portrait;

	public AudioClip audio;

	public float lengthOffset;
}
