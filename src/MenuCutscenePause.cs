/*
 * Runs a pause menu for cutscenes that sits parked at x -9999. State_Default arms it only while
 * some target event sequence is running its State_Event state. When pause or Escape is pressed, it
 * stops the stage and all audio and moves the menu to x 0. State_Main then runs a two-row menu in
 * which any confirm-style button resumes play. Row 1 also skips the current event's scene, after
 * which the menu parks again.
 */
using UnityEngine;
using Rewired;

public class MenuCutscenePause : MonoBehaviour {
	public FPObjectState	state;
	
	[Header("Prefabs")]
	public MenuCursor 	cursor;
	public MenuOption[]	menuOptions;
	public FPEventSequence[] targetEvents;

	private int 			menuSelection;
	private int 			buttonCount;
	private float			genericTimer;
	private int				currentEvent;
	
	private Player rewiredMenuInput;
	
	void Start () {
		buttonCount = menuOptions.Length;
		menuSelection = 0;
		// Set only here, so confirm is ignored for the first 30 frames of the first pause only.
		genericTimer = 30;

		state = new FPObjectState(State_Default);

		transform.position = new Vector3(-9999, transform.position.y, transform.position.z);

		rewiredMenuInput = ReInput.players.GetPlayer (0);
	}
	
	// State Reset Functions
	public void ResetMenuPosition () {
		for (int i = 0; i < buttonCount; i++) {
			float posX = menuOptions[i].start.x;
			float posY = menuOptions[i].start.y;
			float posZ = menuOptions[i].transform.position.z;
			menuOptions[i].transform.position = new Vector3 (posX, posY, posZ);
		}
	}
	
	// State Update Functions
	void UpdateMenuPosition () {
		for (int i = 0; i < buttonCount; i++) {
			if (i == menuSelection) {
				cursor.transform.position = new Vector3 (menuOptions[i].transform.position.x - 32.0f, menuOptions[i].transform.position.y, menuOptions[i].transform.position.z);
				menuOptions[i].selected = true;
			} else {
				menuOptions[i].selected = false;
			}
		}
	}


	
	void Update () {
		if (FPStage.objectsRegistered && state != null) state ();
	}
	
	// State Functions
	void State_Default () {
		bool canPause = false;

		if (targetEvents.Length > 0) {
			for (int i = 0; i < targetEvents.Length; i++) {
				// Delegate equality holds when the event's state points at its own State_Event
				// method. The first running event found becomes currentEvent.
				if (targetEvents[i] != null && targetEvents[i].state == new FPObjectState(targetEvents[i].State_Event)) {
					canPause = true;
					currentEvent = i;
					break;
				}
			}
		}

		bool pauseButtonPressed = false;
		// Input system 0 reads InputControl; any other value reads Rewired player 0. Escape works
		// with both.
		if (FPSaveManager.inputSystem == 0) {
			if (canPause && (InputControl.GetButtonDown(Controls.buttons.pause) | Input.GetKeyDown(KeyCode.Escape))) {
				pauseButtonPressed = true;
			}
		} else {
			if (canPause && (rewiredMenuInput.GetButtonDown("Pause") | Input.GetKeyDown(KeyCode.Escape))) {
				pauseButtonPressed = true;
			}
		}
		if (pauseButtonPressed) {
			FPStage.SetStageRunning(false, true);
			FPAudio.PlayMenuSfx(FPAudio.SFX_PAUSE);

			FPAudio.PauseSfx();
			FPAudio.PauseMusic();
			FPAudio.PauseJingle();
			state = new FPObjectState(State_Main);
			transform.position = new Vector3(0, transform.position.y, transform.position.z);
		}
	}
	
	void State_Main () {
		if (FPStage.state != FPStageState.STATE_PAUSED) FPStage.UpdateMenuInput ();
		int menuScrollMin = 0;
		int menuScrollMax = 1;

		int menuScrollLength = menuScrollMax - menuScrollMin + 1;
	
		if (FPStage.menuInput.up) {
			menuSelection--;
			if (menuSelection < menuScrollMin) menuSelection += menuScrollLength;
			FPAudio.PlayMenuSfx(FPAudio.SFX_MOVE);
		} else if (FPStage.menuInput.down) {
			menuSelection++;
			if (menuSelection > menuScrollMax) menuSelection -= menuScrollLength;
			FPAudio.PlayMenuSfx(FPAudio.SFX_MOVE);
		}
		if (genericTimer > 0.0f) {
			// Counts down by FPStage.frame rather than deltaTime.
			genericTimer -= FPStage.frame;
		} else {
			// Confirm, Pause, Jump or Return all close the menu. Row 0 just resumes play.
			if (FPStage.menuInput.confirm || rewiredMenuInput.GetButtonDown("Pause") || rewiredMenuInput.GetButtonDown("Jump") || Input.GetKeyDown(KeyCode.Return)) {
				if (menuSelection == 1 && targetEvents.Length > 0) {
					targetEvents[currentEvent].Action_SkipScene();
				}
				FPStage.SetStageRunning(true, true);

				FPAudio.ResumeSfx();

				// Resumes the jingle if one is active, and otherwise the music.
				if (FPAudio.currentJingle > 0) FPAudio.ResumeJingle();
				else FPAudio.ResumeMusic();
				state = new FPObjectState(State_Default);
				// The selection resets to row 0 so the next pause opens on the first row.
				menuSelection = 0;
				transform.position = new Vector3(-9999, transform.position.y, transform.position.z);
			}
		}

		UpdateMenuPosition();

	}
}
