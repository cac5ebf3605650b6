using UnityEngine;

/// <summary>
/// Controls screen opened from the settings. It lists the keyboard binding of each command in
/// Controls (options 0-8: up, down, left, right, jump, attack, special, guard, pause; the last
/// option is Back). Confirming a command waits for a key; a key already used by another command
/// opens MenuDuplicateBinding, whose answer comes back through SetDuplicateBindingResult. Back
/// saves the bindings and closes the screen, which returns to sourceMenu.
/// </summary>
public class MenuControls : MonoBehaviour
{
	public FPObjectState state;
	[Header("Prefabs")]
	public MenuCursor cursor;
	public MenuOption[] menuOptions;
	/// <summary>
	/// One text per command, in the option order, showing its key.
	/// </summary>
	public MenuText[] bindingText;

	[Header("Menus")]
	public MenuDuplicateBinding duplicateBindingMenu;
	[HideInInspector] public MenuSettings sourceMenu;

	[HideInInspector] public int menuSelection;
	private int buttonCount;
	private float genericTimer;
	private KeyMapping[] keys;
	private CustomInput newInput;
	private KeyMapping contestedKey;
	private int contestedSlot;

	void Start()
	{
		keys = new KeyMapping[] { Controls.buttons.up, Controls.buttons.down, Controls.buttons.left, Controls.buttons.right, Controls.buttons.jump, Controls.buttons.attack, Controls.buttons.special, Controls.buttons.guard, Controls.buttons.pause };
		buttonCount = menuOptions.Length;
		// Input is ignored for the first frames so the press that opened the menu does not act here.
		genericTimer = 10f;

		UpdateBindingText();
		state = new FPObjectState(State_Main);
	}

	void Update()
	{
		if (FPStage.state != FPStageState.STATE_PAUSED && state != State_WaitForMenu)
		{
			FPStage.UpdateMenuInput(false);
		}

		if (FPStage.objectsRegistered && state != null)
		{ state(); }
	}

	void UpdateMenuPosition()
	{
		for (int i = 0; i < buttonCount; i++)
		{
			if (i == menuSelection)
			{
				cursor.transform.position = new Vector3(menuOptions[i].transform.position.x - 32f, menuOptions[i].transform.position.y, menuOptions[i].transform.position.z);
				menuOptions[i].selected = true;
			}
			else
			{
				menuOptions[i].selected = false;
			}
		}
	}

	void UpdateBindingText()
	{
		for (int i = 0; i < bindingText.Length && i < keys.Length; i++)
		{
			if (bindingText[i] != null && bindingText[i].textMesh != null)
			{
				bindingText[i].textMesh.text = keys[i].primaryInput.ToString();
			}
		}
	}

	void State_Main()
	{
		if (FPStage.menuInput.up)
		{
			menuSelection--;
			if (menuSelection < 0)
			{
				menuSelection += buttonCount;
			}
			FPAudio.PlayMenuSfx(FPAudio.SFX_MOVE);
		}
		else if (FPStage.menuInput.down)
		{
			menuSelection++;
			if (menuSelection >= buttonCount)
			{
				menuSelection -= buttonCount;
			}
			FPAudio.PlayMenuSfx(FPAudio.SFX_MOVE);
		}
		else if (FPStage.menuInput.cancel && menuSelection < buttonCount - 1)
		{
			menuSelection = buttonCount - 1;
			genericTimer = 10f;
			FPAudio.PlayMenuSfx(FPAudio.SFX_MOVE);
		}

		// UpdateBindingText fills the texts late when a MenuText started after this menu.
		UpdateBindingText();

		if (genericTimer > 0)
		{ genericTimer -= FPStage.frame; }
		else if (menuSelection == buttonCount - 1)
		{
			if (FPStage.menuInput.confirm || FPStage.menuInput.cancel)
			{
				Controls.save();
				FPAudio.PlayMenuSfx(FPAudio.SFX_SELECT);
				Destroy(this.gameObject);
			}
		}
		else if (FPStage.menuInput.confirm && menuSelection < keys.Length)
		{
			if (menuSelection < bindingText.Length && bindingText[menuSelection] != null && bindingText[menuSelection].textMesh != null)
			{
				bindingText[menuSelection].textMesh.text = "...";
			}
			cursor.optionSelected = true;
			FPAudio.PlayMenuSfx(FPAudio.SFX_SELECT);
			genericTimer = 10f;
			state = State_WaitForKey;
		}

		UpdateMenuPosition();
	}

	/// <summary>
	/// Takes the next key pressed as the command's new binding; Escape gives up.
	/// </summary>
	void State_WaitForKey()
	{
		if (genericTimer > 0)
		{
			genericTimer -= FPStage.frame;
			return;
		}

		if (Input.GetKeyDown(KeyCode.Escape))
		{
			UpdateBindingText();
			genericTimer = 10f;
			state = State_Main;
			return;
		}

		foreach (KeyCode k in System.Enum.GetValues(typeof(KeyCode)))
		{
			if (k != KeyCode.None && Input.GetKeyDown(k))
			{
				Action_Bind(new KeyboardInput(k));
				return;
			}
		}
	}

	/// <summary>
	/// Waits while MenuDuplicateBinding is open; SetDuplicateBindingResult ends the wait.
	/// </summary>
	void State_WaitForMenu()
	{
	}

	/// <summary>
	/// Binds input to the selected command, or hands the choice to MenuDuplicateBinding when other
	/// commands already use it.
	/// </summary>
	void Action_Bind(CustomInput input)
	{
		KeyMapping target = keys[menuSelection];
		newInput = input;
		contestedKey = null;
		int duplicates = 0;

		for (int i = 0; i < keys.Length; i++)
		{
			if (i == menuSelection) continue;
			for (int slot = 0; slot < 3; slot++)
			{
				if (input.Equals(GetInput(keys[i], slot)))
				{
					if (duplicates == 0)
					{
						contestedKey = keys[i];
						contestedSlot = slot;
					}
					duplicates++;
				}
			}
		}

		if (duplicates == 0 || duplicateBindingMenu == null)
		{
			target.primaryInput = input;
			UpdateBindingText();
			genericTimer = 10f;
			state = State_Main;
			return;
		}

		MenuDuplicateBinding menu = Instantiate(duplicateBindingMenu);
		menu.sourceMenu = this;
		menu.SetDisplayedInput(input);
		menu.SetTargetBindCommand(target.name);
		menu.SetContestedCommand(contestedKey.name);
		if (duplicates > 1)
		{ menu.SetDuplicationCountMultiple(); }
		else
		{ menu.SetDuplicationCountSingle(); }

		state = State_WaitForMenu;
		// Moved off screen while the prompt is open; the prompt moves it back when it closes.
		transform.localPosition = new Vector3(0f, -9999f, 0f);
	}

	/// <summary>
	/// Answer from MenuDuplicateBinding, one of its SelectedResult values. Swap gives the other
	/// command this command's old key; Bind keeps the key on both; Cancel changes nothing.
	/// </summary>
	public void SetDuplicateBindingResult(int result)
	{
		KeyMapping target = keys[menuSelection];

		if (result == MenuDuplicateBinding.SelectedResult_Swap && contestedKey != null)
		{
			SetInput(contestedKey, contestedSlot, target.primaryInput);
			target.primaryInput = newInput;
		}
		else if (result == MenuDuplicateBinding.SelectedResult_Bind)
		{
			target.primaryInput = newInput;
		}

		UpdateBindingText();
		genericTimer = 10f;
		state = State_Main;
	}

	private static CustomInput GetInput(KeyMapping key, int slot)
	{
		switch (slot)
		{
			case 0: return key.primaryInput;
			case 1: return key.secondaryInput;
			default: return key.thirdInput;
		}
	}

	private static void SetInput(KeyMapping key, int slot, CustomInput input)
	{
		switch (slot)
		{
			case 0: key.primaryInput = input; break;
			case 1: key.secondaryInput = input; break;
			default: key.thirdInput = input; break;
		}
	}
}
