/*
 * Serializable data classes that describe cutscenes: timed dialog events that pose, move, activate
 * or camera-target objects, movement waypoints, animation queue and transition records, and dialog
 * lines grouped under a scene title. DebuggerDisplay attributes show key fields in the debugger.
 * FPDialog is a scene component holding the cutscene array and a static stageDialog field. Its
 * Start and Update are empty, so at runtime it only stores data, and in the editor it draws a
 * black 48x48 marker.
 */
using UnityEngine;
using System.Diagnostics;

[DebuggerDisplay("FPDialogEvent {description}; time = {time}; applied to {targetObject}")]
[System.Serializable]
public class FPDialogEvent {
	public string				description;
	public AudioClip			audio;
	public float				time;
	public FPBaseObject			targetObject;
	public string				pose;
	public string				movePose;
	public bool					resetPose			= false;
	public bool					ignorePoseTransition = false;
	/// <summary>
	/// Defaults to 8 unless another value is serialized.
	/// </summary>
	public float				poseTransitionTime	= 8;
	public Vector2				destination;
	public float				movementSpeed;
	public float				acceleration;
	public float				jumpStrength;
	public bool					lineMovement;
	public bool					animateDuringMovement;
	public bool					lockMoveDirection;
	public FPDirection			direction;
	public FPBaseObject			cameraTarget;
	public int					dialogLine;
	public FPBaseObject			activateObject;
	public FPBaseObject			deactivateObject;
	public bool					fade;
	public AudioClip			music;
	public bool					fadeMusic;
	public float				fadeSpeed;
	public bool					jingle;
}

[DebuggerDisplay("FPDialogEventWaypoint applied to {targetObject}; pose = {pose}; movePose = {movePose}")]
[System.Serializable]
public class FPDialogEventWaypoint {
	public FPBaseObject				targetObject;
	public Animator					animator;
	public string					pose;
	public string					movePose;
	public bool						resetPose			= false;
	public Vector2					start;
	public Vector2					destination;
	public float					movementSpeed;
	public float					acceleration;
	public bool						lineMovement;
	public bool						lockMoveDirection;
	public FPDirection				direction;
	public float					movementTimer;
}

[DebuggerDisplay("FPDialogPoseQueueAnimationData with animationName = {animationName}")]
[System.Serializable]
public class FPDialogPoseQueueAnimationData {
	public string			animationName;
	public bool				resetPose;
	public bool				assumePoseImmediately;
}

[DebuggerDisplay("FPDialogTransitionAnimationData with animationName = {animationName}")]
[System.Serializable]
public class FPDialogTransitionAnimationData {
	public string			animationName;
	public float			transitionTime;
	public float			nextAnimationStartingNormalizedTime;
}

[System.Serializable]
public class DialogLine {
	[HeaderAttribute("Line Settings")]
	public string			text;
	public DialogCharacter	character;
	public DialogBoxType	dialogBox;
	public Sprite			portraitSprite;
	public AudioClip		audio;
	public float			lengthOffset;
}

[System.Serializable]
public class Cutscene {
	public string			sceneTitle;
	/// <summary>
	/// Lines are kept in array order within one titled scene.
	/// </summary>
	public DialogLine[]		dialogLines;
}

public class FPDialog : MonoBehaviour {
	/// <summary>
	/// Not assigned in this class, so it stays null until something sets it.
	/// </summary>
	public static FPDialog	stageDialog;

	[HeaderAttribute("Cutscene Settings")]
	public Cutscene[]		cutscenes;

	void OnDrawGizmos() {
		Gizmos.color = new Color(0.0f, 0.0f, 0.0f);
		// A fixed black 48x48 cube, unrelated to any hitbox, marks where the component sits in the
		// editor.
		Gizmos.DrawCube(transform.position, new Vector3(48, 48, 1));
	}

	/// <summary>
	/// Start and Update are empty, so the component does nothing per frame.
	/// </summary>
	void Start () {
	
	}
	
	void Update () {
	
	}
}
