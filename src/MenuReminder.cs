using UnityEngine;

/// <summary>
/// Reminder box the classic map opens after a time capsule was found (MenuClassic records the
/// capsule and saves before opening it): it slides in and, on confirm or cancel, slides out and
/// destroys itself, which hands control back to the map.
/// </summary>
public class MenuReminder : MonoBehaviour
{
	public FPObjectState state;

	[Header("Prefabs")]
	public MenuCursor cursor;

	float genericTimer;
	Vector2 menuPosition;

	void Start()
	{
		// Enters from below the screen and eases up to its place.
		menuPosition = transform.position;
		transform.position = new Vector3(menuPosition.x, menuPosition.y - 360f, transform.position.z);
		genericTimer = 0f;
		state = State_Main;
	}

	void Update()
	{
		if (FPStage.state != FPStageState.STATE_PAUSED)
			FPStage.UpdateMenuInput();

		if (FPStage.objectsRegistered && state != null)
			state();

		float temp = 5 * FPStage.frameScale;
		transform.position = new Vector3(transform.position.x, ((transform.position.y * (temp - 1)) + menuPosition.y) / temp, transform.position.z);
	}

	void State_Main()
	{
		// Input is ignored for the first 30 ticks so the press that ended the capsule scene does
		// not also close the box.
		if (genericTimer < 30f)
		{
			genericTimer += FPStage.deltaTime;
		}
		else if (FPStage.menuInput.confirm || FPStage.menuInput.cancel)
		{
			cursor.optionSelected = true;
			genericTimer = 0f;
			menuPosition.y -= 360f;
			state = State_Exit;
			FPAudio.PlayMenuSfx(FPAudio.SFX_SELECT);
		}
	}

	void State_Exit()
	{
		genericTimer += FPStage.deltaTime;
		if (genericTimer > 30f)
			Destroy(gameObject);
	}
}
