/*
 * Shows volume sliders for sound effects, music and voices, with the same navigation and closing
 * flow as the other settings submenus. Sound and music step by 0.05 within 0 to 0.5, and voices
 * step by 0.1 within 0 to 1, always through the FPSaveManager setters. After input is handled,
 * each bar position and percentage label is recomputed from the saved volumes. Closing from the
 * last option saves prefs, moves sourceMenu back to its local origin and destroys this object.
 */
using UnityEngine;

public class MenuAudio : MonoBehaviour
{
	public FPObjectState state;

	[Header("Prefabs")]
	public MenuCursor cursor;
	public MenuOption[] menuOptions;
	public GameObject[] pfSliderBar;
	public MenuText[] pfSliderText;
	
	[Header("Menus")]
	public MenuSettings sourceMenu;
	
	int menuSelection;
	int buttonCount;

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
			// Adding or subtracting buttonCount wraps the selection: with 4 options, up from 0
			// gives 3.
			if (menuSelection < 0) { menuSelection += buttonCount; }
			FPAudio.PlayMenuSfx(FPAudio.SFX_MOVE);
		}
		else if (FPStage.menuInput.down) {
			menuSelection++;
			if (menuSelection >= buttonCount) { menuSelection -= buttonCount; }
			FPAudio.PlayMenuSfx(FPAudio.SFX_MOVE);
		}
		else if (FPStage.menuInput.cancel && menuSelection < buttonCount - 1) {
			// A 10-unit wait stops this cancel press from also triggering the close check in the
			// same frame.
			menuSelection = buttonCount - 1;
			genericTimer = 10.0f;
			FPAudio.PlayMenuSfx(FPAudio.SFX_MOVE);
		}

		// Changing values
		if (FPStage.menuInput.right) {
			switch (menuSelection) {
				case 0: { // Sound volume
					// Each step adds 0.05 and is capped at 0.5, so 0.45 becomes 0.5 and stays
					// there.
					FPSaveManager.SetVolumeSfx(Mathf.Min(FPSaveManager.volumeSfx + 0.05f, 0.5f));
					FPAudio.PlayMenuSfx(FPAudio.SFX_SLIDER);
					cursor.Refresh(20.0f);
					break;
				}
				case 1: { // Music volume
					FPSaveManager.SetVolumeMusic(Mathf.Min(FPSaveManager.volumeMusic + 0.05f, 0.5f));
					FPAudio.PlayMenuSfx(FPAudio.SFX_SLIDER);
					cursor.Refresh(20.0f);
					break;
				}
				case 2: { // Voice volume
					// Voices use twice the step size and twice the cap of the other two sliders.
					FPSaveManager.SetVolumeVoices(Mathf.Min(FPSaveManager.volumeVoices + 0.1f, 1.0f));
					FPAudio.PlayMenuSfx(FPAudio.SFX_SLIDER);
					cursor.Refresh(20.0f);
					break;
				}
			}
		}
		else if (FPStage.menuInput.left) {
			switch (menuSelection) {
				case 0: { // Sound volume
					// Max keeps each volume from dropping below 0.
					FPSaveManager.SetVolumeSfx(Mathf.Max(FPSaveManager.volumeSfx - 0.05f, 0.0f));
					FPAudio.PlayMenuSfx(FPAudio.SFX_SLIDER);
					cursor.Refresh(20.0f);
					break;
				}
				case 1: { // Music volume
					FPSaveManager.SetVolumeMusic(Mathf.Max(FPSaveManager.volumeMusic - 0.05f, 0.0f));
					FPAudio.PlayMenuSfx(FPAudio.SFX_SLIDER);
					cursor.Refresh(20.0f);
					break;
				}
				case 2: { // Voice volume
					FPSaveManager.SetVolumeVoices(Mathf.Max(FPSaveManager.volumeVoices - 0.1f, 0.0f));
					FPAudio.PlayMenuSfx(FPAudio.SFX_SLIDER);
					cursor.Refresh(20.0f);
					break;
				}
			}
		}
		// Sound and music are doubled so their 0.5 cap fills the full 220 span, the same as voices
		// at 1.0. All bars run from x = 180 to x = 400, and music at 0.25 sits at 290.
		pfSliderBar[0].transform.localPosition = new Vector3(180.0f + FPSaveManager.volumeSfx * 2 * 220.0f, 0, -1.0f);
		pfSliderBar[1].transform.localPosition = new Vector3(180.0f + FPSaveManager.volumeMusic * 2 * 220.0f, 0, -1.0f);
		pfSliderBar[2].transform.localPosition = new Vector3(180.0f + FPSaveManager.volumeVoices * 220.0f, 0, -1.0f);

		// Rounds to whole tens before appending "0%": sound at 0.25 gives 5, shown as "50%", and
		// 0.5 shows "100%".
		pfSliderText[0].textMesh.text = Mathf.RoundToInt(FPSaveManager.volumeSfx * 20).ToString() + "0%";
		pfSliderText[1].textMesh.text = Mathf.RoundToInt(FPSaveManager.volumeMusic * 20).ToString() + "0%";
		// Voices scale by 10 rather than 20 because their range is already 0 to 1.
		pfSliderText[2].textMesh.text = Mathf.RoundToInt(FPSaveManager.volumeVoices * 10).ToString() + "0%";

		// Close the menu
		if (genericTimer > 0.0f) { // Pause slightly before starting
			// Counts down the wait set by cancel; closing is blocked until it reaches 0.
			genericTimer -= FPStage.frame;
		}
		else if (menuSelection == buttonCount - 1) {
			if (FPStage.menuInput.confirm || FPStage.menuInput.cancel) {
				FPSaveManager.SavePrefs();

				if (sourceMenu != null) {
					// Moves the menu that opened this one back to its local origin before this
					// object is destroyed.
					sourceMenu.transform.localPosition = new Vector3(0, 0, 0);
				}

				Destroy(gameObject);
				FPAudio.PlayMenuSfx(FPAudio.SFX_SELECT);
			}
		}

		UpdateMenuPosition();
	}
}
