using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A scripted scene in a stage. It runs in State_Event from the start (the cutscene pause menu
/// only offers a skip while it does) and holds still while pauseEvent is set; Action_SkipScene
/// ends it. Its events play in array order once the event timer reaches their time; when all
/// have played, every move has arrived and the dialog box is idle, the scene goes to nextScene.
/// </summary>
public class FPEventSequence : MonoBehaviour
{
	public FPObjectState state;
	[HideInInspector] public bool pauseEvent;

	[Header("Events")]
	public FPDialogEvent[] events;

	[Header("Dialog")]
	public FPDialog dialogSystem;
	public PlayerDialog dialogBox;
	public int currentScene;

	[Header("Exit")]
	public string nextScene;

	private float eventTimer;
	private int currentEvent;
	private List<FPDialogEventWaypoint> waypoints = new List<FPDialogEventWaypoint>();

	void Start()
	{
		if (dialogSystem == null) dialogSystem = FPDialog.stageDialog;
		state = new FPObjectState(State_Event);
	}

	void Update()
	{
		if (FPStage.objectsRegistered && !pauseEvent && state != null) state();
	}

	public void State_Event()
	{
		if (FPStage.state == FPStageState.STATE_PAUSED) return;

		eventTimer += FPStage.deltaTime;
		while (currentEvent < events.Length && eventTimer >= events[currentEvent].time)
		{
			StartEvent(events[currentEvent]);
			currentEvent++;
		}

		for (int i = waypoints.Count - 1; i >= 0; i--)
		{
			if (UpdateWaypoint(waypoints[i])) waypoints.RemoveAt(i);
		}

		// The last line must have been read and its box closed before the scene moves on.
		if (currentEvent >= events.Length && waypoints.Count == 0
			&& (dialogBox == null || (dialogBox.state == new FPObjectState(dialogBox.State_Default) && !dialogBox.queue[0].active)))
		{
			Action_SkipScene();
		}
	}

	private void State_Done()
	{
	}

	public void Action_SkipScene()
	{
		state = new FPObjectState(State_Done);
		if (dialogBox != null) dialogBox.Close();

		if (!string.IsNullOrEmpty(nextScene))
		{
			FPScreenTransition s = GameObject.Find("Screen Transition").GetComponent<FPScreenTransition>();
			s.transitionType = FPTransitionTypes.WIPE;
			s.transitionSpeed = 48f;
			s.sceneToLoad = nextScene;
			s.SetTransitionColor(0f, 0f, 0f);
			s.BeginTransition();
		}
	}

	private void StartEvent(FPDialogEvent e)
	{
		if (e.audio != null) FPAudio.PlaySfx(e.audio);

		if (e.activateObject != null)
		{
			e.activateObject.activationMode = FPActivationMode.ALWAYS_ACTIVE;
			e.activateObject.gameObject.SetActive(true);
		}
		if (e.deactivateObject != null)
		{
			e.deactivateObject.activationMode = FPActivationMode.NEVER_ACTIVE;
			e.deactivateObject.gameObject.SetActive(false);
		}

		if (e.cameraTarget != null) FPCamera.SetCameraTarget(e.cameraTarget.gameObject);

		if (e.fade)
		{
			FPScreenTransition s = GameObject.Find("Screen Transition").GetComponent<FPScreenTransition>();
			s.transitionType = FPTransitionTypes.LOCAL_FADE;
			s.SetTransitionColor(0f, 0f, 0f);
			s.BeginTransition();
		}

		// Music, jingle and a music fade-out; a jingle plays the event's music clip.
		if (e.music != null)
		{
			if (e.jingle) FPAudio.PlayJingle(e.music);
			else FPAudio.PlayMusic(e.music);
		}
		if (e.fadeMusic) FPAudio.FadeMusic(e.fadeSpeed);

		// Line 0 of a cutscene is its title; a dialog line of 0 shows nothing.
		if (e.dialogLine > 0 && dialogBox != null && dialogSystem != null)
		{
			DialogLine line = dialogSystem.cutscenes[currentScene].dialogLines[e.dialogLine];
			dialogBox.targetObject = e.targetObject;
			dialogBox.Queue(dialogBox.pfName.paragraph[(int)line.character], line.text, line.portraitSprite, line.audio, line.lengthOffset);
		}

		if (e.targetObject == null) return;

		if (e.jumpStrength != 0) e.targetObject.velocity.y = e.jumpStrength;

		FPDialogEventWaypoint w = new FPDialogEventWaypoint();
		w.targetObject = e.targetObject;
		w.animator = e.targetObject.GetComponent<Animator>();
		w.pose = e.pose;
		w.movePose = e.animateDuringMovement ? e.movePose : string.Empty;
		w.resetPose = e.resetPose;
		w.start = e.targetObject.position;
		w.destination = e.destination;
		w.movementSpeed = e.movementSpeed;
		w.acceleration = e.acceleration;
		w.lineMovement = e.lineMovement;
		w.lockMoveDirection = e.lockMoveDirection;
		w.direction = e.direction;

		if (w.lockMoveDirection) e.targetObject.direction = e.direction;

		if (e.movementSpeed > 0)
		{
			SetPose(w.animator, w.movePose, w.resetPose);
			waypoints.Add(w);
		}
		else
		{
			SetPose(w.animator, w.pose, w.resetPose);
		}
	}

	/// <summary>
	/// Moves a waypoint's object one step toward its destination: straight along the line, or
	/// along x only (a jump arcs under gravity and lands at the destination's height). Speed builds
	/// up by acceleration to movementSpeed. On arrival the object takes its pose; returns true then.
	/// </summary>
	private bool UpdateWaypoint(FPDialogEventWaypoint w)
	{
		FPBaseObject obj = w.targetObject;
		if (obj == null) return true;

		w.movementTimer += FPStage.deltaTime;
		float speed = (w.acceleration > 0) ? Mathf.Min(w.acceleration * w.movementTimer, w.movementSpeed) : w.movementSpeed;
		float step = speed * FPStage.deltaTime;

		Vector2 target = w.destination;
		if (!w.lineMovement)
		{
			target.y = obj.position.y;
			if (obj.velocity.y != 0 || obj.position.y > w.destination.y)
			{
				obj.position.y += obj.velocity.y * FPStage.deltaTime;
				obj.velocity.y -= 0.25f * FPStage.deltaTime;
				if (obj.velocity.y < 0 && obj.position.y <= w.destination.y)
				{
					obj.position.y = w.destination.y;
					obj.velocity.y = 0;
				}
				target.y = obj.position.y;
			}
		}

		Vector2 delta = target - obj.position;
		if (!w.lockMoveDirection && delta.x != 0)
		{
			obj.direction = (delta.x > 0) ? FPDirection.FACING_RIGHT : FPDirection.FACING_LEFT;
		}

		if (delta.magnitude <= step) obj.position = target;
		else obj.position += delta.normalized * step;

		if (obj.position == w.destination || (!w.lineMovement && obj.position.x == w.destination.x && obj.velocity.y == 0 && obj.position.y <= w.destination.y))
		{
			SetPose(w.animator, w.pose, w.resetPose);
			return true;
		}
		return false;
	}

	private void SetPose(Animator animator, string pose, bool resetPose)
	{
		if (animator == null || string.IsNullOrEmpty(pose)) return;
		if (resetPose) animator.Play(pose, -1, 0f);
		else animator.Play(pose);
	}
}
