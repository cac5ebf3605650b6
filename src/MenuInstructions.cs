/*
 * Replaces placeholder icon objects with spawned input-glyph buttons and shows the sprite set for
 * the saved character. It then runs a state delegate once stage objects are registered. Update
 * refreshes menu input while not paused and eases the page strip toward the current page.
 * State_Main turns pages and, on confirm or cancel, hands off to State_Go. State_Go either spawns
 * sourceMenu with menu music or reopens the pause menu, then destroys this object.
 */
using UnityEngine;

public class MenuInstructions : MonoBehaviour
{
	public FPObjectState state;
	public int numberOfPages;

	[Header("Prefabs")]
	public MenuText pfText;
	public MenuButtonGraphic pfButton;
	public float buttonXOffset;
	public GameObject instructionPages;
	public MenuText pageLabel;

	[Header("Button Icons")]
	public GameObject[] buttonUp;
	public GameObject[] buttonDown;
	public GameObject[] buttonLeft;
	public GameObject[] buttonRight;
	public GameObject[] buttonJump;
	public GameObject[] buttonAttack;
	public GameObject[] buttonSpecial;
	public GameObject[] buttonGuard;
	public GameObject[] buttonConfirm;
	[Header("Character Sprites")]
	public GameObject[] spritesLilac;
	public GameObject[] spritesCarol;
	public GameObject[] spritesMilla;
	public GameObject[] spritesNeera;

	[Header("Audio")]
	public AudioClip sfxPage;
	public AudioClip bgmMenu;

	[Header("Next Menu")]
	public GameObject sourceMenu;

	private MenuButtonGraphic[] pfButtonIcons;
	private KeyMapping[] keyMapping;

	private float genericTimer;
	private int totalButtons;
	private int currentButton;
	private int currentPage;

	private void Start()
	{
		// Counts every placeholder across all nine arrays so the icon array has exactly one slot
		// per placeholder. The count is held in a local, not the field.
		int totalButtons = buttonUp.Length + buttonDown.Length + buttonLeft.Length + buttonRight.Length + buttonJump.Length + buttonAttack.Length + buttonSpecial.Length + buttonGuard.Length + buttonConfirm.Length;
		pfButtonIcons = new MenuButtonGraphic[totalButtons];
		// currentButton is the shared write index that SpawnButtons advances. It must be zero
		// before the first call, and the calls below fill the array in this order.
		currentButton = 0;

		SpawnButtons(buttonUp, WhichInput.UP);
		SpawnButtons(buttonDown, WhichInput.DOWN);
		SpawnButtons(buttonLeft, WhichInput.LEFT);
		SpawnButtons(buttonRight, WhichInput.RIGHT);
		SpawnButtons(buttonJump, WhichInput.JUMP);
		SpawnButtons(buttonAttack, WhichInput.ATTACK);
		SpawnButtons(buttonSpecial, WhichInput.SPECIAL);
		SpawnButtons(buttonGuard, WhichInput.GUARD);
		// The confirm placeholders are bound to the PAUSE input.
		SpawnButtons(buttonConfirm, WhichInput.PAUSE);

		// Which character sprites to use?
		switch (FPSaveManager.character)
		{
			// Characters without a case here leave every sprite set inactive. Null entries in a
			// set are skipped.
			case FPCharacterID.LILAC:
				for (int i = 0; i < spritesLilac.Length; i++)
				{
					if (spritesLilac[i] != null)
					{
						spritesLilac[i].SetActive(true);
					}
				}
				break;
			case FPCharacterID.CAROL:
			// The bike variant reuses Carol's sprites.
			case FPCharacterID.BIKECAROL:
				for (int i = 0; i < spritesCarol.Length; i++)
				{
					if (spritesCarol[i] != null)
					{
						spritesCarol[i].SetActive(true);
					}
				}
				break;
			case FPCharacterID.MILLA:
				for (int i = 0; i < spritesMilla.Length; i++)
				{
					if (spritesMilla[i] != null)
					{
						spritesMilla[i].SetActive(true);
					}
				}
				break;
			case FPCharacterID.NEERA:
				for (int i = 0; i < spritesNeera.Length; i++)
				{
					if (spritesNeera[i] != null)
					{
						spritesNeera[i].SetActive(true);
					}
				}
				break;
		}

		// The state is assigned only after setup, so State_Main never runs against an unfilled
		// icon array.
		state = State_Main;
	}

	private void SpawnButtons(GameObject[] b, WhichInput key)
	{
		for (int i = 0; i < b.Length; i++)
		{
			// Each spawned button takes the placeholder's parent and local position, then the
			// placeholder is destroyed. Any placeholder array containing a null element would
			// throw here.
			pfButtonIcons[currentButton] = Instantiate(pfButton);
			pfButtonIcons[currentButton].transform.parent = b[i].transform.parent;
			pfButtonIcons[currentButton].transform.localPosition = b[i].transform.localPosition;
			pfButtonIcons[currentButton].input = key;
			Destroy(b[i].gameObject);
			currentButton++;
		}
	}

	private void Update()
	{
		// Menu input is left untouched while the stage is paused.
		if (FPStage.state != FPStageState.STATE_PAUSED)
		{
			FPStage.UpdateMenuInput(false);
		}

		// Can the code run?
		if (FPStage.objectsRegistered)
		{
			if (state != null)
			{
				state();
			}
		}

		// Update page position
		float pageSpeed = 5f * FPStage.frameScale;
		// This is an exponential ease toward -currentPage × 640. For example, with frameScale 1
		// (speed 5), starting at x 0 and on page 1: (0×4 − 640)/5 = −128, then (−128×4 − 640)/5 =
		// −230.4.
		float x = (instructionPages.transform.localPosition.x * (pageSpeed - 1f) - currentPage * 640f) / pageSpeed;

		// Y and Z are forced to 0 every frame.
		instructionPages.transform.localPosition = new Vector3(x, 0f, 0f);
	}

	private void State_Main()
	{
		// Previous / Next page
		if (FPStage.menuInput.right && currentPage < numberOfPages - 1)
		{
			// The bounds keep currentPage within 0 to numberOfPages−1, so no sound plays at either
			// end.
			currentPage++;
			FPAudio.PlaySfx(sfxPage);
		}
		if (FPStage.menuInput.left && currentPage > 0)
		{
			currentPage--;
			FPAudio.PlaySfx(sfxPage);
		}

		// Update label
		pageLabel.textMesh.text = "Page " + (currentPage + 1).ToString() + "/" + numberOfPages.ToString();

		// Confirm function
		if (FPStage.menuInput.confirm || FPStage.menuInput.cancel)
		{
			// Cancel exits the same way as confirm.
			state = State_Go;
			genericTimer = 0f;
		}
	}

	private void State_Go()
	{
		// The timer starts at 0 and gains FPStage.frame, so this exits on the first frame with a
		// positive frame step.
		genericTimer += FPStage.frame;
		if (genericTimer > 0f)
		{
			// With sourceMenu set, this returns to that menu with menu music. Otherwise it
			// reactivates the stage's pause menu, if there is one, and resets its cursor position.
			if (sourceMenu != null)
			{
				Instantiate(sourceMenu);
				FPAudio.PlayMusic(bgmMenu, 0f);
				Destroy(this.gameObject);
			}
			else
			{
				if (FPStage.pauseMenuObj != null)
				{
					FPStage.pauseMenuObj.SetActive(true);
					FPStage.pauseMenuObj.GetComponent<FPPauseMenu>().ResetMenuPosition();
				}
				Destroy(this.gameObject);
				FPAudio.PlayMenuSfx(FPAudio.SFX_SELECT);
			}
		}
	}
}
