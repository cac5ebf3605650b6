// Menu-handling methods for the game's victory menu.
public class FPVictoryMenu : UnityEngine.MonoBehaviour
{
	/// <summary>
	/// When true, confirming the menu loads the arena menu scene instead of the main menu.
	/// </summary>
	[UnityEngine.HeaderAttribute("Menu Prefabs")]
	public bool challengeMode;
	public MenuCursor cursor;
	/// <summary>
	/// Each button needs a SpriteRenderer, and menuSpritesRegular and menuSpritesSelected are
	/// indexed by button, so they need at least as many entries as this array.
	/// </summary>
	public UnityEngine.GameObject[] pfButtons = null;
	public UnityEngine.GameObject pfTextBox = null;

	//Menu display
	public UnityEngine.Sprite[] menuSpritesRegular = null;
	public UnityEngine.Sprite[] menuSpritesSelected = null;
	public float xOffsetRegular = 0;
	public float xOffsetSelected = 0;
	/// <summary>
	/// Kept within 0 to buttonCount - 1 by wrapping in step 1.
	/// </summary>
	private int menuSelection;
	private UnityEngine.SpriteRenderer[] menuButtons;
	/// <summary>
	/// Each button's x destination; UpdateMenuPosition rebuilds these values every frame.
	/// </summary>
	private float[] targetX;
	private int buttonCount = 0;

	//Timing
	private int animationStep;
	private float genericTimer;
	private int tallyTimer;

	//Misc
	private float[] startX;
	private bool[] isActive;

	private void Start()
	{
	}

	void Update()
	{
		//Save time
		genericTimer += FPStage.deltaTime;

		//Animation
		switch (animationStep)
		{
			//##############################
			case 0: //Initialize pause menu

				//Get buttons
				buttonCount = pfButtons.Length;
				// Step 0 runs only on the first frame, sizing these arrays from pfButtons before
				// advancing to step 1.
				targetX = new float[pfButtons.Length];
				startX = new float[pfButtons.Length];
				menuButtons = new UnityEngine.SpriteRenderer[buttonCount];

				for (int b = 0; b < buttonCount; b++)
				{
					menuButtons[b] = pfButtons[b].GetComponent<UnityEngine.SpriteRenderer>();
					startX[b] = pfButtons[b].transform.position.x;
					targetX[b] = 320 + xOffsetRegular;
				}
				// The first button starts selected, so it aims at the selected offset. For
				// example, with xOffsetRegular 0 and xOffsetSelected 16, it targets 336 while the
				// others target 320.
				targetX[0] = 320 + xOffsetSelected;

				menuSelection = 0;

				//Init menu animation
				for (int i = 0; i < buttonCount; i++)
					menuButtons[i].sprite = menuSpritesRegular[i];

				menuButtons[menuSelection].sprite = menuSpritesSelected[menuSelection];

				//Done
				genericTimer = 0;
				animationStep++;

				break;

			//##############################
			case 1: //Print and select from menu options

				//Update position
				UpdateMenuPosition();

				//Input
				FPStage.UpdateMenuInput(false);

				// Movement is ignored with one or no buttons. Going up from 0 gives -1, which
				// wraps to buttonCount - 1.
				if (buttonCount > 1 && FPStage.menuInput.up)
				{
					menuSelection--;
					if (menuSelection < 0)
						menuSelection += buttonCount;

					FPAudio.PlayMenuSfx(FPAudio.SFX_MOVE);
				}
				else if (buttonCount > 1 && FPStage.menuInput.down)
				{
					menuSelection++;
					if (menuSelection >= buttonCount)
						menuSelection -= buttonCount;

					FPAudio.PlayMenuSfx(FPAudio.SFX_MOVE);
				}
				else if (FPStage.menuInput.confirm)
				{
					// There is no cancel path, so confirming is the only way to reach step 2.
					cursor.optionSelected = true;
					genericTimer = 0;
					animationStep++;
					FPAudio.PlayMenuSfx(FPAudio.SFX_SELECT);
				}

				for (int i = 0; i < buttonCount; i++)
					menuButtons[i].sprite = menuSpritesRegular[i];

				menuButtons[menuSelection].sprite = menuSpritesSelected[menuSelection];

				break;

			//##############################
			case 2: //Transition back to main menu

				// Waits until genericTimer reaches 50 before starting the scene transition.
				if (genericTimer < 50)
					genericTimer += FPStage.deltaTime;
				else
				{
					FPScreenTransition screenTransition = UnityEngine.GameObject.Find("Screen Transition").GetComponent<FPScreenTransition>();
					screenTransition.transitionType = FPTransitionTypes.WIPE;
					screenTransition.transitionSpeed = 48;

					if (challengeMode)
					{
						screenTransition.sceneToLoad = "ArenaMenu";
						FPSaveManager.menuToLoad = FPSaveManager.MENU_ARENA;
					}
					else
					{
						screenTransition.sceneToLoad = "MainMenu";
						FPSaveManager.menuToLoad = FPSaveManager.MENU_MAIN;
					}

					screenTransition.SetTransitionColor(0, 0, 0);
					screenTransition.BeginTransition();

					// Clears the stage checkpoint before leaving, so it is not carried into the
					// next scene.
					FPStage.checkpointEnabled = false;
					FPStage.checkpointPos = new UnityEngine.Vector2(0, 0);

					//Reset dialog zones
					FPSaveManager.activatedDialogZones = new bool[10];

					FPAudio.PlayMenuSfx(FPAudio.SFX_NEXT);

					// No case handles step 3, so Update only advances the timer after the
					// transition has begun.
					animationStep++;
				}
				break;
		}
	}

	//Move to new position
	private void UpdateMenuPosition()
	{
		// Each button eases a fifth of the way toward its target every frame, since x = (4·x +
		// target)·0.2. For example, x 300 with target 320 gives 304.
		for (int i = 0; i < buttonCount; i++)
		{
			//Get current position and target position, then modify it to scroll towards the target

			//Driving x
			float x = (pfButtons[i].transform.position.x * 4 + targetX[i]) * 0.2f;
			float y = pfButtons[i].transform.position.y;
			float z = pfButtons[i].transform.position.z;

			if (i == menuSelection)
				cursor.transform.position = new UnityEngine.Vector3(x - 32, y, z);

			//Driving x
			pfButtons[i].transform.position = new UnityEngine.Vector3(x, y, z);
			// Every target is reset to the regular offset first, so a button that loses the
			// selection drifts back out.
			targetX[i] = 320 + xOffsetRegular;

			//If we are the selected one, we want the box on.
			if (i == menuSelection)
			{
				// The text box follows the selected button, 96 units to its right, and keeps its
				// own z.
				pfTextBox.transform.position = new UnityEngine.Vector3(pfButtons[i].transform.position.x + 96, pfButtons[i].transform.position.y, pfTextBox.transform.position.z);
				targetX[menuSelection] = 320 + xOffsetSelected;
			}
		}
	}
}
