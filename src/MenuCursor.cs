using UnityEngine;

/// <summary>
/// Menu cursor. Menus place it beside the selected option themselves; the cursor only blinks.
/// Setting optionSelected starts a 30 frame flash and timer counts it down, so a menu can wait for
/// it (MenuMain acts at 10 or below, MenuCharacterSelect at 0). Refresh starts a flash of the given
/// length, e.g. after a setting changed. When a selection flash ends optionSelected clears itself,
/// ready for the next choice.
/// </summary>
public class MenuCursor : MonoBehaviour
{
	[HideInInspector] public bool optionSelected;
	[HideInInspector] public float timer;

	private bool selectionFlash;
	private SpriteRenderer spriteRenderer;

	void Start()
	{
		spriteRenderer = GetComponentInChildren<SpriteRenderer>();
	}

	void Update()
	{
		if (optionSelected && !selectionFlash)
		{
			selectionFlash = true;
			timer = 30f;
		}

		// Counted in unscaled frames, so the flash also runs in the pause menus.
		if (timer > 0f)
		{
			timer = Mathf.Max(timer - FPStage.frame, 0f);
		}
		else if (selectionFlash)
		{
			selectionFlash = false;
			optionSelected = false;
		}

		// Hidden for 2 frames out of every 4 while the timer runs.
		if (spriteRenderer != null)
		{
			spriteRenderer.enabled = (timer <= 0f || Mathf.Repeat(timer, 4f) >= 2f);
		}
	}

	public void Refresh(float value)
	{
		timer = value;
	}
}
