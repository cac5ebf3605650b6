/*
 * Runs a two-option menu that either restarts the current scene or returns to another scene.
 * Update refreshes the shared menu input unless the stage is paused, then calls whichever state
 * delegate is stored in state once stage objects are registered. State_Main moves the selection,
 * waits out genericTimer and, on confirm, clears the stage checkpoint and hands over to
 * State_Transition. State_Transition counts genericTimer back up to 30, then sets up the screen
 * wipe and target scene and disables this component.
 */
using UnityEngine;

public class ArenaRetryMenu : MonoBehaviour
{
	public FPObjectState state;

	[Header("Prefabs")]
	public MenuCursor cursor;
	public MenuOption[] menuOptions;

	int menuSelection;
	int buttonCount;

	float genericTimer;

	void Start() {
		buttonCount = menuOptions.Length;
		menuSelection = 0;
		// Starting at 30 means confirm is ignored until State_Main has counted genericTimer down
		// by FPStage.frame.
		genericTimer = 30.0f;

		state = State_Main;
	}

	public void ResetMenuPosition() {
		for (int i = 0; i < buttonCount; i++) {
			float newX = menuOptions[i].start.x;
			float newY = menuOptions[i].start.y;
			float newZ = menuOptions[i].transform.position.z;

			menuOptions[i].transform.position = new Vector3(newX, newY, newZ);
		}
	}

	void UpdateMenuPosition() {
		// Each call scales the menu's x by (ease - 1) / ease, so it slides toward 0; with ease 5
		// an x of 100 becomes 80, then 64.
		float ease = 5.0f * FPStage.frameScale;

		for (int i = 0; i < buttonCount; i++) {
			if (i == menuSelection) {
				// Puts the cursor 32 units left of the selected option, at the option's own height
				// and depth.
				cursor.transform.position = new Vector3(menuOptions[i].transform.position.x - 32.0f, menuOptions[i].transform.position.y, menuOptions[i].transform.position.z);
				menuOptions[i].selected = true;
			}
			else {
				menuOptions[i].selected = false;
			}
		}

		transform.position = new Vector3(transform.position.x * (ease - 1.0f) / ease, transform.position.y, transform.position.z);
	}

	void Update() {
		if (FPStage.state != FPStageState.STATE_PAUSED) {
			FPStage.UpdateMenuInput();
		}

		if (FPStage.objectsRegistered && state != null) {
			state();
		}
	}

	void State_Main() {
		// Wrapping uses these fixed bounds, not buttonCount: with two options, up from 0 gives -1,
		// and adding 2 gives 1.
		int optionMin = 0;
		int optionMax = 1;
		int optionCount = optionMax - optionMin + 1;

		if (FPStage.menuInput.up) {
			menuSelection--;
			if (menuSelection < optionMin) { menuSelection += optionCount; }
			FPAudio.PlayMenuSfx(FPAudio.SFX_MOVE);
		}
		else if (FPStage.menuInput.down) {
			menuSelection++;
			if (menuSelection > optionMax) { menuSelection -= optionCount; }
			FPAudio.PlayMenuSfx(FPAudio.SFX_MOVE);
		}
		else if (FPStage.menuInput.cancel && menuSelection < optionMax) {
			// Cancel only moves the selection to option 1; the 10-unit wait keeps a confirm from
			// acting straight away.
			menuSelection = optionMax;
			genericTimer = 10.0f;
			FPAudio.PlayMenuSfx(FPAudio.SFX_MOVE);
		}

		// Select an option
		if (genericTimer > 0.0f) { // Pause slightly before starting
			genericTimer -= FPStage.frame;
		}
		else if (FPStage.menuInput.confirm) {
			FPStage.checkpointEnabled = false;
			FPStage.checkpointPos = new Vector2(0, 0);
			// Zeroing the timer makes State_Transition count up from 0 to 30 before loading.
			genericTimer = 0.0f;
			state = State_Transition;
			cursor.optionSelected = true;
			FPAudio.PlayMenuSfx(FPAudio.SFX_SELECT);
		}

		UpdateMenuPosition();
	}

	void State_Transition() {
		if (genericTimer < 30.0f) {
			genericTimer += FPStage.frame;
		}
		else {
			bool[] emptyDialogChecklist = new bool[10];
			for (int i = 0; i < 10; i++) {
				emptyDialogChecklist[i] = false;
			}
			FPSaveManager.activatedDialogZones = emptyDialogChecklist;

			FPScreenTransition trans = GameObject.Find("Screen Transition").GetComponent<FPScreenTransition>();
			trans.transitionType = FPTransitionTypes.WIPE;
			trans.transitionSpeed = 48.0f;

			if (menuSelection == 1) { // Return to hub
				// An empty returnScene falls back to "ArenaMenu"; a hub checkpoint is restored
				// only when the saved hub x is above 0.
				if (FPStage.currentStage.returnScene != string.Empty) {
					trans.sceneToLoad = FPStage.currentStage.returnScene;
					if (FPStage.currentStage.returnSceneIsHub && FPStage.hubCheckpointPos.x > 0) {
						FPStage.checkpointEnabled = true;
						FPStage.checkpointPos = FPStage.hubCheckpointPos;
					}
				}
				else {
					trans.sceneToLoad = "ArenaMenu";
				}
			}
			else { // Retry level
				trans.sceneToLoad = UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;
			}

			trans.SetTransitionColor(0.0f, 0.0f, 0.0f);
			trans.BeginTransition();
			FPAudio.PlayMenuSfx(FPAudio.SFX_NEXT);
			// Disabling stops Update, so BeginTransition and the sound run once.
			enabled = false;
		}
	}
}
