using UnityEngine;

/// <summary>
/// Root of the "ArenaMenu" scene. FPSaveManager.menuToLoad picks what opens: MENU_ARENA_CHALLENGE the
/// challenge list, MENU_ARENA_BOSS the boss list, anything else this menu's own list (0 challenges,
/// 1 bosses, 2 back). A list destroys itself when closed and this menu takes over again; Back
/// leaves to the main menu.
/// </summary>
public class MenuArena : MonoBehaviour
{
	public FPObjectState state;

	[Header("Prefabs")]
	public MenuCursor cursor;
	public MenuOption[] menuOptions;

	[Header("Menus")]
	public MenuArenaChallengeSelect challengeMenu;
	public MenuArenaBossSelect bossMenu;
	public AudioClip bgmArena;

	int menuSelection;
	int buttonCount;
	float genericTimer;
	GameObject targetMenu;

	void Start()
	{
		buttonCount = menuOptions.Length;
		menuSelection = 0;

		if (bgmArena != null)
			FPAudio.PlayMusic(bgmArena);

		switch (FPSaveManager.menuToLoad)
		{
			case FPSaveManager.MENU_ARENA_CHALLENGE:
				OpenMenu(challengeMenu.gameObject);
				break;
			case FPSaveManager.MENU_ARENA_BOSS:
				menuSelection = 1;
				OpenMenu(bossMenu.gameObject);
				break;
			default:
				state = State_Main;
				break;
		}
		// Read once, like MenuStartup: a later plain load of the scene shows the arena list.
		FPSaveManager.menuToLoad = FPSaveManager.MENU_ARENA;
	}

	void Update()
	{
		if (FPStage.state != FPStageState.STATE_PAUSED && state != State_WaitForMenu)
			FPStage.UpdateMenuInput();

		if (FPStage.objectsRegistered && state != null)
			state();
	}

	void OpenMenu(GameObject menu)
	{
		targetMenu = Instantiate(menu);
		state = State_WaitForMenu;
	}

	void UpdateMenuPosition()
	{
		for (int i = 0; i < buttonCount; i++)
		{
			menuOptions[i].selected = (i == menuSelection);
			if (i == menuSelection)
				cursor.transform.position = new Vector3(menuOptions[i].transform.position.x - 32f, menuOptions[i].transform.position.y, menuOptions[i].transform.position.z);
		}
	}

	void State_Main()
	{
		if (FPStage.menuInput.up)
		{
			menuSelection--;
			if (menuSelection < 0) menuSelection += buttonCount;
			FPAudio.PlayMenuSfx(FPAudio.SFX_MOVE);
		}
		else if (FPStage.menuInput.down)
		{
			menuSelection++;
			if (menuSelection >= buttonCount) menuSelection -= buttonCount;
			FPAudio.PlayMenuSfx(FPAudio.SFX_MOVE);
		}
		else if (FPStage.menuInput.cancel && menuSelection != buttonCount - 1)
		{
			menuSelection = buttonCount - 1;
			FPAudio.PlayMenuSfx(FPAudio.SFX_MOVE);
		}
		else if (FPStage.menuInput.confirm)
		{
			FPAudio.PlayMenuSfx(FPAudio.SFX_SELECT);
			switch (menuSelection)
			{
				case 0: OpenMenu(challengeMenu.gameObject); break;
				case 1: OpenMenu(bossMenu.gameObject); break;
				default:
					cursor.optionSelected = true;
					genericTimer = 0;
					state = State_Exit;
					break;
			}
		}

		UpdateMenuPosition();
	}

	void State_WaitForMenu()
	{
		// The list destroys itself when closed; the engine's null check then ends the wait.
		if (targetMenu == null)
			state = State_Main;
	}

	void State_Exit()
	{
		if (genericTimer < 30)
		{
			genericTimer += FPStage.deltaTime;
		}
		else
		{
			FPScreenTransition transition = GameObject.Find("Screen Transition").GetComponent<FPScreenTransition>();
			transition.transitionType = FPTransitionTypes.WIPE;
			transition.transitionSpeed = 48;
			transition.sceneToLoad = "MainMenu";
			FPSaveManager.menuToLoad = FPSaveManager.MENU_MAIN;
			transition.SetTransitionColor(0, 0, 0);
			transition.BeginTransition();
			FPAudio.PlayMenuSfx(FPAudio.SFX_NEXT);
			// Disabling stops Update, so the transition is begun only once.
			enabled = false;
		}
	}
}
