/*
 * Shows four assist settings, each stored in FPSaveManager as a byte that is either 0 or 1. Each
 * State_Main call first moves the selection, with wrap-around, then lets left and right change the
 * selected setting. It then redraws every slider bar and label from the saved values, so the
 * display always matches the save data. The menu closes only from the last entry of menuOptions:
 * prefs are saved, sourceMenu is moved back to its local origin and this object is destroyed.
 */
using UnityEngine;

public class MenuAssist : MonoBehaviour
{
	public FPObjectState state;

	[Header("Prefabs")]
	public MenuCursor cursor;
	public MenuOption[] menuOptions;
	public MenuText[] pfText;
	public GameObject[] pfSliderBar;
	public MenuText[] pfSliderText;

	[Header("Menus")]
	public MenuSettings sourceMenu;

	int menuSelection;
	int buttonCount;
	/// <summary>
	/// These indices select both the highlighted option and the matching entries of pfSliderBar and
	/// pfSliderText.
	/// </summary>
	const int OPTION_GUARD = 0;
	const int OPTION_KNOCKBACK = 1;
	const int OPTION_REVIVALS = 2;
	const int OPTION_CONTINUE = 3;

	/// <summary>
	/// Left at its default of 0, so closing is possible at once unless cancel has set a wait.
	/// </summary>
	float genericTimer;

	void Start() {
		buttonCount = menuOptions.Length;
		menuSelection = 0;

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
		for (int i = 0; i < buttonCount; i++) {
			if (i == menuSelection) {
				cursor.transform.position = new Vector3(menuOptions[i].transform.position.x - 32.0f, menuOptions[i].transform.position.y, menuOptions[i].transform.position.z);
				menuOptions[i].selected = true;
			}
			else {
				menuOptions[i].selected = false;
			}
		}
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
		// Up and down menu movement
		if (FPStage.menuInput.up) {
			menuSelection--;
			// Wrapping uses buttonCount: with 5 options, up from 0 gives 4 and down from 4 gives
			// 0.
			if (menuSelection < 0) { menuSelection += buttonCount; }
			FPAudio.PlayMenuSfx(FPAudio.SFX_MOVE);
		}
		else if (FPStage.menuInput.down) {
			menuSelection++;
			if (menuSelection >= buttonCount) { menuSelection -= buttonCount; }
			FPAudio.PlayMenuSfx(FPAudio.SFX_MOVE);
		}
		else if (FPStage.menuInput.cancel && menuSelection < buttonCount - 1) {
			// Cancel jumps to the last entry and sets a wait; without the wait, the same cancel
			// press would reach the close check below in this frame and shut the menu at once.
			menuSelection = buttonCount - 1;
			genericTimer = 10.0f;
			FPAudio.PlayMenuSfx(FPAudio.SFX_MOVE);
		}

		// Changing values
		if (FPStage.menuInput.right) {
			switch (menuSelection) {
				case OPTION_GUARD: { // Guard
					// Right raises the value, capped at 1, so repeated presses keep it at 1.
					FPSaveManager.assistGuard = (byte)Mathf.Min(FPSaveManager.assistGuard + 1, 1);
					FPAudio.PlayMenuSfx(FPAudio.SFX_SLIDER);
					cursor.Refresh(20.0f);
					break;
				}
				case OPTION_KNOCKBACK: { // Knockback
					FPSaveManager.assistKnockback = (byte)Mathf.Min(FPSaveManager.assistKnockback + 1, 1);
					FPAudio.PlayMenuSfx(FPAudio.SFX_SLIDER);
					cursor.Refresh(20.0f);
					break;
				}
				case OPTION_REVIVALS: { // Revivals
					FPSaveManager.assistRevive = (byte)Mathf.Min(FPSaveManager.assistRevive + 1, 1);
					FPAudio.PlayMenuSfx(FPAudio.SFX_SLIDER);
					cursor.Refresh(20.0f);
					break;
				}
				case OPTION_CONTINUE: { // Continue
					FPSaveManager.assistContinue = (byte)Mathf.Min(FPSaveManager.assistContinue + 1, 1);
					FPAudio.PlayMenuSfx(FPAudio.SFX_SLIDER);
					cursor.Refresh(20.0f);
					break;
				}
			}
		}
		else if (FPStage.menuInput.left) {
			switch (menuSelection) {
				case OPTION_GUARD: { // Guard
					// The byte is promoted to int before subtracting, so 0 - 1 gives -1, and Max
					// clamps it to 0 before the cast. Casting -1 straight to byte would give 255
					// instead.
					FPSaveManager.assistGuard = (byte)Mathf.Max(FPSaveManager.assistGuard - 1, 0);
					FPAudio.PlayMenuSfx(FPAudio.SFX_SLIDER);
					cursor.Refresh(20.0f);
					break;
				}
				case OPTION_KNOCKBACK: { // Knockback
					FPSaveManager.assistKnockback = (byte)Mathf.Max(FPSaveManager.assistKnockback - 1, 0);
					FPAudio.PlayMenuSfx(FPAudio.SFX_SLIDER);
					cursor.Refresh(20.0f);
					break;
				}
				case OPTION_REVIVALS: { // Revivals
					FPSaveManager.assistRevive = (byte)Mathf.Max(FPSaveManager.assistRevive - 1, 0);
					FPAudio.PlayMenuSfx(FPAudio.SFX_SLIDER);
					cursor.Refresh(20.0f);
					break;
				}
				case OPTION_CONTINUE: { // Continue
					FPSaveManager.assistContinue = (byte)Mathf.Max(FPSaveManager.assistContinue - 1, 0);
					FPAudio.PlayMenuSfx(FPAudio.SFX_SLIDER);
					cursor.Refresh(20.0f);
					break;
				}
			}
		}

		// The bar's x is 224 plus value times 96, so 0 places it at 224 and 1 places it at 320.
		pfSliderBar[OPTION_GUARD].transform.localPosition = new Vector3(224.0f + FPSaveManager.assistGuard * 96.0f, 0, -1.0f);
		pfSliderBar[OPTION_KNOCKBACK].transform.localPosition = new Vector3(224.0f + FPSaveManager.assistKnockback * 96.0f, 0, -1.0f);
		pfSliderBar[OPTION_REVIVALS].transform.localPosition = new Vector3(224.0f + FPSaveManager.assistRevive * 96.0f, 0, -1.0f);
		pfSliderBar[OPTION_CONTINUE].transform.localPosition = new Vector3(224.0f + FPSaveManager.assistContinue * 96.0f, 0, -1.0f);

		// Each label shows paragraph[value], so every paragraph array needs entries at index 0 and
		// 1.
		pfSliderText[OPTION_GUARD].textMesh.text = pfSliderText[OPTION_GUARD].paragraph[FPSaveManager.assistGuard];
		pfSliderText[OPTION_KNOCKBACK].textMesh.text = pfSliderText[OPTION_KNOCKBACK].paragraph[FPSaveManager.assistKnockback];
		pfSliderText[OPTION_REVIVALS].textMesh.text = pfSliderText[OPTION_REVIVALS].paragraph[FPSaveManager.assistRevive];
		pfSliderText[OPTION_CONTINUE].textMesh.text = pfSliderText[OPTION_CONTINUE].paragraph[FPSaveManager.assistContinue];

		// Close the menu
		if (genericTimer > 0.0f) { // Pause slightly before starting
			genericTimer -= FPStage.frame;
		}
		else if (menuSelection == buttonCount - 1) {
			// On the last entry, either confirm or cancel closes the menu.
			if (FPStage.menuInput.confirm || FPStage.menuInput.cancel) {
				FPSaveManager.SavePrefs();

				if (sourceMenu != null) {
					// Moves the menu that opened this one back to its local origin before this
					// object is removed.
					sourceMenu.transform.localPosition = new Vector3(0, 0, 0);
				}

				Destroy(gameObject);
				FPAudio.PlayMenuSfx(FPAudio.SFX_SELECT);
			}
		}

		UpdateMenuPosition();
	}
}
