/*
 * Defines serializable dialog data with no behaviour. A dialog has a priority, a story-flag window
 * and lines. Each line names a speaker, pose, sound, jump target and options. Options carry event,
 * next-line, dialog and door values, and topics map a story-flag window to a dialog ID.
 */
using UnityEngine;
using Rewired;

[System.Serializable]
public class NPCDialog 
{
	public string description;
	public int priority;
	public int enableAtStoryFlag;
	public int disableAtStoryFlag;
	public NPCDialogLine[] lines;
}

[System.Serializable]
public class NPCDialogLine 
{
	public string text;
	public FPDialogCharacterID character;
	public AudioClip sound;
	public string pose;
	public bool playerIsSpeaking;
	public FPHubNPC otherSpeaker;
	public int jumpToLine;
	public bool showTopics;
	public NPCDialogOption[] options;
}

[System.Serializable]
public class NPCDialogOption
{
	public string text;
	public int eventFlag;
	public int nextLine;
	public int dialogID;
	public int doorFlag;
	public bool hideObject;
}

[System.Serializable]
public class NPCDialogTopic
{
	public string description;
	public int enableAtStoryFlag;
	public int disableAtStoryFlag;
	public int dialogID;
}
