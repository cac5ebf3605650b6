/*
 * Runs the in-stage pause menu as a three-state machine. Start caches button renderers, labels and
 * positions, highlights Resume, spawns item icons and fills the potion display from the current
 * player. Each Update handles input for the current state, then UpdateMenuPosition eases the
 * buttons toward their targets, moves the cursor and text box, and fades buttons far from the
 * selection. Return, Restart and Quit open a Yes/No question that reuses the first three button
 * slots by hiding the rest and swapping their sprites. A Yes waits about 30 frames and then hands
 * sceneToLoad to the scene's screen transition.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class FPPauseMenu : MonoBehaviour
{
	public MenuCursor cursor;
	public GameObject[] pfButtons;
	/// <summary>
	/// One label per button: paragraph[0] is the normal text, paragraph[1] is used during the
	/// question and for Restart and Quit on retry-menu stages, and paragraph[2] is used in demo
	/// mode and some tutorials.
	/// </summary>
	MenuText[] pfText;
	public GameObject pfTextBox;
	public MenuText pfPlayerInfo;
	public FPHudDigit pfCharacterPortrait;
	
	public GameObject[] pfItemBox;
	public FPHudDigit[] itemIcon;
	
	// Display sprites
	[Header("Sprites")]
	public Sprite lockSprite;
	public Sprite[] menuSpritesRegular;
	public Sprite[] menuSpritesSelected;
	public float xOffsetRegular;
	public float xOffsetSelected;
	
	// Updates the potion slot.
	[Header("Potion Slot")]
	public SpriteRenderer[] potionSlot;
	public Sprite[] spriteBottom;
	public Sprite[] spriteMiddle;
	public Sprite[] spriteTop;
	
	// The bottle sprite directly renders the sprite image. It displaces the empty bottle to show the correct result.
	public Sprite[] spriteBottle;
	public SpriteRenderer bottleRenderer;
	
	// Instantiated menus in the pause menu.
	[Header("Menus")]
	public MenuSettings settingsMenu;
	public MenuInstructions guideMenu;
	public MenuPhoto cameraMenu;
	
	SpriteRenderer[] menuButtons;
	/// <summary>
	/// Captured once in Start. Each frame the y positions are eased toward startY plus yOffset, and
	/// ResetMenuPosition snaps x back to startX.
	/// </summary>
	float[] startX, startY;
	float yOffset;
	/// <summary>
	/// Per-button x goal: 320 + xOffsetRegular, or 320 + xOffsetSelected for the highlighted
	/// button, rewritten every frame.
	/// </summary>
	float[] targetX;
	
	string textToDisplay;
	int currentLetter;
	float[] letterDisplayTimer;
	int buttonCount;
	
	FPPlayer targetPlayer;
	
	int menuSelection = 0;
	int confirmSelection = 0;
	
	string sceneToLoad;
	
	/// <summary>
	/// Frame counter advanced by FPStage.frame. In navigate it blocks input until it reaches 4, and
	/// in the transition state it delays the wipe until 30.
	/// </summary>
	float timer;
	
	////////////////////////////////////////////////
	// Pause Menu State
	
	int state;
	
	/// <summary>
	/// state selects the Update branch and also changes the scroll offset, fading and cursor target
	/// in UpdateMenuPosition.
	/// </summary>
	const int STATE_NAVIGATE = 0;
	const int STATE_OPTION_CONFIRM = 1;
	const int STATE_TRANSITION_READY = 2;
	
	// Menu Options
	
	const int MENU_CAMERA = 0;
	/// <summary>
	/// Each option value is also an index into pfButtons, menuButtons and both sprite arrays, so
	/// the button order in the scene must match.
	/// </summary>
	const int MENU_GUIDE = 1;
	const int MENU_SETTINGS = 2;
	const int MENU_RESUME = 3;
	const int MENU_RETURN = 4;
	const int MENU_RESTART = 5;
	const int MENU_QUIT = 6;
	
	/// <summary>
	/// These name sprite slots that QuestionIcons swaps into slots 0 to 2, so the question shows a
	/// blank, OK (Yes, confirmSelection 1) and Cancel (No, confirmSelection 2).
	/// </summary>
	const int MENU_OK = 7;
	const int MENU_CANCEL = 8;
	const int MENU_BLANK = 9;
	
	const int TEXTBOX_SMALL = 0;
	const int TEXTBOX_MEDIUM = 1;
	const int TEXTBOX_LARGE = 2;

	////////////////////////////////////////////////
	// Pause Menu Process
	
	void Start()
	{
		buttonCount = pfButtons.Length;
		startX = new float[pfButtons.Length];
		startY = new float[pfButtons.Length];
		targetX = new float[pfButtons.Length];
		pfText = new MenuText[pfButtons.Length];
		for(int i = 0; i < buttonCount; i++)
		{
			pfText[i] = pfButtons[i].GetComponentInChildren<MenuText>();
		}
		
		// The pause menu is drawn on/around this location.
		transform.position = new Vector3(320, -180, 0);
		
		menuButtons = new SpriteRenderer[buttonCount];
		for(int i = 0; i < buttonCount; i++)
		{
			menuButtons[i] = pfButtons[i].GetComponent<SpriteRenderer>();
			
			startX[i] = pfButtons[i].transform.position.x;
			startY[i] = pfButtons[i].transform.position.y;
			// Every button starts with the unselected target; UpdateMenuPosition grants the
			// selected offset to the current choice each frame.
			targetX[i] = 320 + xOffsetRegular;
		}
		targetX[0] = 320 + xOffsetSelected;
		
		// Default display is the 4th button highlighted (the "Resume" selection.)
		menuSelection = MENU_RESUME;
		for(int i = 0; i < buttonCount; i++)
		{
			menuButtons[i].sprite = menuSpritesRegular[i];
		}
		
		menuButtons[menuSelection].sprite = menuSpritesSelected[menuSelection];
		
		targetPlayer = FPStage.currentStage.GetPlayerInstance_FPPlayer();
		
		// Set up the existing item icons to display.
		for(int i = 0; i < itemIcon.Length; i++)
		{
			// Replaces each prefab reference with a live instance parented to the menu, placed
			// over the matching item box and one unit nearer the camera. It needs pfItemBox to
			// have at least as many entries as itemIcon. With no player, the prefab's own
			// digitValue chooses the frame.
			itemIcon[i] = Instantiate(itemIcon[i]);
			itemIcon[i].transform.parent = transform;
			Vector3 offset = new Vector3(0, 0, -1);
			itemIcon[i].transform.position = pfItemBox[i].transform.position + offset;
			if(targetPlayer != null) {itemIcon[i].SetDigitValue((int)targetPlayer.powerups[i]);}
			itemIcon[i].GetRenderer().sprite = itemIcon[i].digitFrames[itemIcon[i].digitValue];
			itemIcon[i].GetRenderer().sortingOrder = 10;
		}
		
		if(targetPlayer != null)
		{
			DrawPotion();
		}
		
		// Default target is a reload of the current scene; Quit can overwrite it with another
		// scene.
		sceneToLoad = SceneManager.GetActiveScene().name;
		
		state = STATE_NAVIGATE;
	}
	
	private void DrawPotion()
	{
		FPSaveManager.DrawPotion(targetPlayer.powerups, targetPlayer.potions, potionSlot, bottleRenderer, spriteBottle, spriteBottom, spriteMiddle, spriteTop);
	}
	
	/// <summary>
	/// Moves only x back to the captured start and keeps the current y, so the eased slide-in
	/// restarts when the question opens or closes.
	/// </summary>
	public void ResetMenuPosition()
	{
		for(int i = 0; i < buttonCount; i++)
		{
			float xx = startX[i];
			float yy = pfButtons[i].transform.position.y;
			float zz = pfButtons[i].transform.position.z;
			pfButtons[i].transform.position = new Vector3(xx, yy, zz);	
		}
	}
	
	private void UpdateMenuPosition()
	{
		float ease = 5;
		// Alpha by distance from the selection: distances 0 and 1 are opaque, 2 is half and 3 and
		// beyond are invisible. There is no wrap-around, so with 7 buttons and selection 0,
		// indices 0 to 3 get 1, 1, 0.5, 0 and the rest stay 0.
		float[] trueAlpha = {1, 1, 0.5f, 0};
		float[] currentAlpha = new float[buttonCount];
		
		int j = menuSelection;
		for(int i = 0; i < trueAlpha.Length; i++)
		{
			currentAlpha[j] = trueAlpha[i];
			
			j++;
			if(j >= buttonCount)
			{
				break;
			}
		}
		
		j = menuSelection;
		for(int i = 0; i < trueAlpha.Length; i++)
		{
			currentAlpha[j] = trueAlpha[i];
			
			j--;
			if(j < 0)
			{
				break;
			}
		}
		
		if(state == STATE_NAVIGATE)
		{
			// Scrolls the list so the selection stays at one height: selection 3 gives 0,
			// selection 5 gives 64 and selection 0 gives -96. In the question with 7 buttons the
			// offset is 7 × -8 + 16 = -40.
			yOffset = (menuSelection - 4 + 1) * 32;
		}
		else
		{
			yOffset = ((buttonCount * -8) + 16);
		}
		
		for(int i = 0; i < buttonCount; i++)
		{
			// Each frame closes one fifth of the remaining distance, e.g. x at 300 with target 350
			// becomes (300 × 4 + 350) / 5 = 310.
			float xx = ((pfButtons[i].transform.position.x * (ease - 1)) + targetX[i]) / ease;
			float yy = ((pfButtons[i].transform.position.y * (ease - 1)) + startY[i] + yOffset) / ease;
			float zz = pfButtons[i].transform.position.z;
			pfButtons[i].transform.position = new Vector3(xx, yy, zz);
			
			// && binds tighter than ||, so the cursor sits 32 units left of the selected button in
			// navigate and of the confirm choice in the question.
			if(state == STATE_NAVIGATE && i == menuSelection || state != STATE_NAVIGATE && i == confirmSelection)
			{
				cursor.transform.position = new Vector3(xx - 32, yy, zz);
			}
			
			targetX[i] = 320 + xOffsetRegular;
			
			if(state == STATE_NAVIGATE)
			{
				// Restart and Quit labels: retry-menu stages use paragraph[1], demo mode
				// paragraph[2], otherwise paragraph[0]. A "Tutorial Manager" object in the scene
				// with tutorialTarget 0 or 2 overrides this with paragraph[2].
				if(i == MENU_RESTART || i == MENU_QUIT)
				{
					if(FPStage.currentStage.showRetryMenu)
					{
						pfText[i].textMesh.text = pfText[i].paragraph[1];
					}
					else if (FPSaveManager.demoMode)
					{
						pfText[i].textMesh.text = pfText[i].paragraph[2];
					}
					else
					{
						pfText[i].textMesh.text = pfText[i].paragraph[0];
					}
					
					if(GameObject.Find("Tutorial Manager") != null)
					{
						if(FPSaveManager.tutorialTarget == 0 || FPSaveManager.tutorialTarget == 2)
						{
							pfText[i].textMesh.text = pfText[i].paragraph[2];
						}
					}
				}
				else {pfText[i].textMesh.text = pfText[i].paragraph[0];}
			
				if(i == menuSelection)
				{
					// The description box rides 152 units right of the selected button here and
					// 144 units right during the question.
					pfTextBox.transform.position = new Vector3(pfButtons[i].transform.position.x + 152, pfButtons[i].transform.position.y, pfTextBox.transform.position.z);
					targetX[menuSelection] = 320 + xOffsetSelected;
				}
			}
			else if(state != STATE_NAVIGATE && i == confirmSelection)
			{
				pfTextBox.transform.position = new Vector3(pfButtons[i].transform.position.x + 144, pfButtons[i].transform.position.y, pfTextBox.transform.position.z);
				targetX[confirmSelection] = 320 + xOffsetSelected;
			}
			
			if(state == STATE_NAVIGATE)
			{
				pfButtons[i].GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, currentAlpha[i]);
				pfText[i].GetComponent<TextMesh>().color = new Color(1, 1, 1, currentAlpha[i]);
			}
			else
			{
				pfButtons[i].GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 1);
				pfText[i].GetComponent<TextMesh>().color = new Color(1, 1, 1, 1);
			}
		}
	}
	
	/// <summary>
	/// Snaps the buttons straight to their targets with no easing. It is used on wrap-around so the
	/// list does not sweep its whole length, and when the question opens or closes.
	/// </summary>
	private void ResetY()
	{
		if(state == STATE_NAVIGATE)
		{
			yOffset = (menuSelection - 4 + 1) * 32;
		}
		else
		{
			yOffset = ((buttonCount * -8) + 16);
		}
		
		for(int i = 0; i < buttonCount; i++)
		{
			float xx = targetX[i];
			float yy = startY[i] + yOffset;
			float zz = pfButtons[i].transform.position.z;
			pfButtons[i].transform.position = new Vector3(xx, yy, zz);
		}
	}
	
	private void ShowQuestion()
	{
		// Leaves only slots 0 to 2 visible and switches every label to its question text.
		// HideQuestion reactivates the buttons, and the navigate branch of UpdateMenuPosition
		// restores the labels.
		for(int i = 3; i < pfButtons.Length; i++)
		{
			pfButtons[i].SetActive(false);
		}
		
		for(int i = 0; i < buttonCount; i++)
		{
			pfText[i].textMesh.text = pfText[i].paragraph[1];
		}
		
		QuestionIcons();
		ResetY();
	}
	
	private void HideQuestion()
	{
		for(int i = 3; i < pfButtons.Length; i++)
		{
			pfButtons[i].SetActive(true);
		}
		
		ResetY();
	}
	
	/// <summary>
	/// Swaps slots 0, 1 and 2 with 9, 7 and 8 in both sprite arrays. Calling it a second time
	/// restores the originals, so every return to navigate from the question calls it again.
	/// </summary>
	private void QuestionIcons()
	{
		Sprite[] temp = new Sprite[3];
		
		temp[0] = menuSpritesRegular[MENU_CAMERA];
		temp[1] = menuSpritesRegular[MENU_GUIDE];
		temp[2] = menuSpritesRegular[MENU_SETTINGS];
		
		menuSpritesRegular[MENU_CAMERA] = menuSpritesRegular[MENU_BLANK];
		menuSpritesRegular[MENU_GUIDE] = menuSpritesRegular[MENU_OK];
		menuSpritesRegular[MENU_SETTINGS] = menuSpritesRegular[MENU_CANCEL];
		
		menuSpritesRegular[MENU_BLANK] = temp[0];
		menuSpritesRegular[MENU_OK] = temp[1];
		menuSpritesRegular[MENU_CANCEL] = temp[2];
		
		temp[0] = menuSpritesSelected[MENU_CAMERA];
		temp[1] = menuSpritesSelected[MENU_GUIDE];
		temp[2] = menuSpritesSelected[MENU_SETTINGS];
		
		menuSpritesSelected[MENU_CAMERA] = menuSpritesSelected[MENU_BLANK];
		menuSpritesSelected[MENU_GUIDE] = menuSpritesSelected[MENU_OK];
		menuSpritesSelected[MENU_SETTINGS] = menuSpritesSelected[MENU_CANCEL];
		
		menuSpritesSelected[MENU_BLANK] = temp[0];
		menuSpritesSelected[MENU_OK] = temp[1];
		menuSpritesSelected[MENU_CANCEL] = temp[2];
	}

	void Update()
	{
		switch(state)
		{
			case STATE_NAVIGATE:
				
				// The stage name and portrait are refreshed every frame; the portrait falls back
				// to the saved character when there is no player instance.
				pfPlayerInfo.textMesh.text = FPStage.stageNameString;
				if(FPStage.currentStage.GetPlayerInstance_FPPlayer() != null)
				{
					pfCharacterPortrait.SetDigitValue((int)FPStage.currentStage.GetPlayerInstance_FPPlayer().characterID);
				}
				else
				{
					pfCharacterPortrait.SetDigitValue((int)FPSaveManager.character);
				}
				
				// Brief delay at the start of the game, before the menu input is active.
				if(timer < 4)
				{
					// Confirm resets the timer, so returning from the question also waits this
					// short delay before input is accepted.
					timer += FPStage.frame;
				}
				else
				{
					// Move the cursor up...
					if(FPStage.menuInput.up)
					{
						menuSelection--;
						if(menuSelection < 0)
						{
							// Going up from 0 wraps to the last button, and going down from the
							// last wraps to 0; ResetY snaps the list instead of letting it scroll
							// the full length.
							menuSelection += (buttonCount);
							ResetY();
						}
						FPAudio.PlayMenuSfx(FPAudio.SFX_MOVE);
					}
					// Move the cursor down...
					else if(FPStage.menuInput.down)
					{
						menuSelection++;
						if(menuSelection >= (buttonCount))
						{
							menuSelection -= (buttonCount);
							ResetY();
						}
						FPAudio.PlayMenuSfx(FPAudio.SFX_MOVE);
					}
				}
				
				// All sprites go back to regular each frame; the selection is highlighted after
				// input, and Return may be overridden with the lock sprite.
				for(int i = 0; i < buttonCount; i++)
				{
					menuButtons[i].sprite = menuSpritesRegular[i];
				}
				
				// Brief delay at the start of the game, before the menu input is active.
				if(timer < 4)
				{
					
				}
				// Close the pause menu if we press cancel...
				else if(FPStage.menuInput.cancel || InputControl.GetButtonDown(Controls.buttons.pause, false))
				{
					// Closing resets the selection, so the next pause opens on Resume. A jingle
					// resumes if one is active, otherwise the music.
					menuSelection = MENU_RESUME;
					
					FPStage.SetStageRunning(true, true);
					FPAudio.ResumeSfx();
					
					if(FPAudio.currentJingle > 0)
					{
						FPAudio.ResumeJingle();
					}
					else
					{
						FPAudio.ResumeMusic();
					}
					
					HideQuestion();
					
					FPAudio.PlayMenuSfx(FPAudio.SFX_SELECT);
				}
				// If we press confirm, open the menu that is currently highlighted...
				else if(FPStage.menuInput.confirm)
				{
					timer = 0;
					
					switch(menuSelection)
					{
						// Close the pause menu...
						case MENU_RESUME:
							FPStage.SetStageRunning(true, true);
							FPAudio.ResumeSfx();
							
							if(FPAudio.currentJingle > 0)
							{
								FPAudio.ResumeJingle();
							}
							else
							{
								FPAudio.ResumeMusic();
							}
							
							HideQuestion();
							
							FPAudio.PlayMenuSfx(FPAudio.SFX_SELECT);
							
							break;
						
						// Retry from last checkpoint (only if we have one in progress and the player is alive...)...
						case MENU_RETURN:
							// Retry works only with an active checkpoint and a player who is not
							// knocked out; otherwise confirm does nothing.
							if(FPStage.checkpointEnabled && FPStage.currentStage.GetPlayerInstance_FPPlayer() != null && FPStage.currentStage.GetPlayerInstance_FPPlayer().state != FPStage.currentStage.GetPlayerInstance_FPPlayer().State_KO)
							{
								// Retry reloads the active scene; the checkpoint flags are left
								// intact so the reload can use them.
								sceneToLoad = SceneManager.GetActiveScene().name;
								state = STATE_OPTION_CONFIRM;
								ResetMenuPosition();
								ShowQuestion();
								confirmSelection = 2;
								
								FPAudio.PlayMenuSfx(FPAudio.SFX_SELECT);
							}
							
							break;
						
						// Reset current stage from the beginning (A confirmation menu appears first...)...
						case MENU_RESTART:
							sceneToLoad = SceneManager.GetActiveScene().name;
							state = STATE_OPTION_CONFIRM;
							ResetMenuPosition();
							ShowQuestion();
							confirmSelection = 2;
							
							FPAudio.PlayMenuSfx(FPAudio.SFX_SELECT);
							
							break;
						
						// Leave the stage (A confirmation menu appears first...)...
						case MENU_QUIT:
							// Quit destination in order: the stage's non-empty returnScene on
							// retry-menu stages, restoring the hub checkpoint when it returns to a
							// hub with hubCheckpointPos.x above 0; else the arena menu if
							// challengeRecord[4] is above 0; else a menu by game mode, with
							// MainMenu forced for tutorial targets 0 and 2.
							if(FPStage.currentStage.showRetryMenu && FPStage.currentStage.returnScene != string.Empty)
							{
								sceneToLoad = FPStage.currentStage.returnScene;
								if(FPStage.currentStage.returnSceneIsHub && FPStage.hubCheckpointPos.x > 0)
								{
									FPStage.checkpointEnabled = true;
									FPStage.checkpointPos = FPStage.hubCheckpointPos;
								}
							}
							else if(FPStage.currentStage.showRetryMenu && FPSaveManager.challengeRecord[4] > 0)
							{
								sceneToLoad = "ArenaMenu";
								FPSaveManager.menuToLoad = FPSaveManager.MENU_ARENA;
							}
							else
							{
								switch(FPSaveManager.gameMode)
								{
									case FPGameMode.ADVENTURE:
										sceneToLoad = "AdventureMenu";
										break;
										
									case FPGameMode.CLASSIC:
										sceneToLoad = "ClassicMenu";
										break;
										
									case FPGameMode.DEMO:
										sceneToLoad = "MainMenu";
										break;
								}
								
								if(GameObject.Find("Tutorial Manager") != null)
								{
									if(FPSaveManager.tutorialTarget == 0 || FPSaveManager.tutorialTarget == 2)
									{
										sceneToLoad = "MainMenu";
									}
								}
								
								FPSaveManager.menuToLoad = 2;
							}
							
							// These flags are cleared as soon as Quit is chosen, before the Yes/No
							// answer.
							FPStage.onFinalBoss = false;
							FPStage.finalBossPhase2 = false;
							
							state = STATE_OPTION_CONFIRM;
							ResetMenuPosition();
							ShowQuestion();
							confirmSelection = 2;
							
							FPAudio.PlayMenuSfx(FPAudio.SFX_SELECT);
							
							break;
						
						// Open the Settings menu...
						case MENU_SETTINGS:
							// Deactivating this object stops its Update while the spawned submenu
							// runs.
							gameObject.SetActive(false);
							Instantiate(settingsMenu);
							
							FPAudio.PlayMenuSfx(FPAudio.SFX_SELECT);
							break;
						
						// Open the Instructions & Guide menu...
						case MENU_GUIDE:
							gameObject.SetActive(false);
							Instantiate(guideMenu);
							
							FPAudio.PlayMenuSfx(FPAudio.SFX_SELECT);
							break;
						
						// Open the Photo Menu...
						case MENU_CAMERA:
							gameObject.SetActive(false);
							Instantiate(cameraMenu);
							
							FPAudio.PlayMenuSfx(FPAudio.SFX_SELECT);
							break;
					}
				}
				
				menuButtons[menuSelection].sprite = menuSpritesSelected[menuSelection];
				
				// Same condition as the Return case in reverse, so a locked button is exactly one
				// whose confirm does nothing.
				if(FPStage.checkpointEnabled == false || FPStage.currentStage.GetPlayerInstance_FPPlayer() == null || FPStage.currentStage.GetPlayerInstance_FPPlayer().state == FPStage.currentStage.GetPlayerInstance_FPPlayer().State_KO)
				{
					menuButtons[MENU_RETURN].sprite = lockSprite;
				}
				
				break;
				
			case STATE_OPTION_CONFIRM:
				// Move the cursor up...
				if(FPStage.menuInput.up)
				{
					confirmSelection--;
					// The choice cycles between 1 (Yes) and 2 (No); slot 0 holds the blank sprite
					// and is never selectable. Opening the question sets it to 2, so No is
					// highlighted first.
					if(confirmSelection < 1)
					{
						confirmSelection = 2;
					}
					FPAudio.PlayMenuSfx(FPAudio.SFX_MOVE);
				}
				// Move the cursor down...
				else if(FPStage.menuInput.down)
				{
					confirmSelection++;
					if(confirmSelection > 2)
					{
						confirmSelection = 1;
					}
					FPAudio.PlayMenuSfx(FPAudio.SFX_MOVE);
				}
				
				for(int i = 0; i < buttonCount; i++)
				{
					menuButtons[i].sprite = menuSpritesRegular[i];
				}
				
				// If we press confirm...
				if(FPStage.menuInput.confirm)
				{
					// If we confirm on Yes...
					if(confirmSelection == 1)
					{
						// Yes switches to the transition state; only Restart also clears the
						// checkpoint, door and dialog flags and the boss rush index.
						cursor.optionSelected = true;
						
						// Don't reset the player after this, as the solidobjs need to be properly removed first.
						FPAudio.PlayMenuSfx(FPAudio.SFX_SELECT);
						timer = 0;
						state = STATE_TRANSITION_READY;
						FPSaveManager.currentSave.Local_Restart();
						
						if(menuSelection == MENU_RESTART)
						{
							FPStage.checkpointEnabled = false;
							FPStage.checkpointPos = new Vector2(0, 0);
							
							FPSaveManager.stageDoorFlags = new bool[10];
							FPSaveManager.activatedDialogZones = new bool[10];
							FPSaveManager.bossRushId = 0; // Reset the boss rush.
						}
					}
					else
					{
						// No behaves like cancel: back to navigate, buttons restored, sprites
						// swapped back and the choice reset.
						state = STATE_NAVIGATE;
						ResetMenuPosition();
						HideQuestion();
						QuestionIcons();
						confirmSelection = 1;
					}
				}
				// If we press cancel...
				else if(FPStage.menuInput.cancel)
				{
					state = STATE_NAVIGATE;
					ResetMenuPosition();
					HideQuestion();
					QuestionIcons();
					confirmSelection = 1;
				}
				
				menuButtons[confirmSelection].sprite = menuSpritesSelected[confirmSelection];
				
				break;
				
			case STATE_TRANSITION_READY:
				// Allows the player to stand around for a moment.
				
				if(timer < 30)
				{
					// After 30 frames a black wipe at speed 48 starts toward sceneToLoad. It needs
					// an object named "Screen Transition" in the scene, and disabling this
					// component keeps the transition from starting twice.
					timer += FPStage.frame;
				}
				else
				{
					FPScreenTransition transition = GameObject.Find("Screen Transition").GetComponent<FPScreenTransition>();
					transition.transitionType = FPTransitionTypes.WIPE;
					transition.transitionSpeed = 48;
					transition.sceneToLoad = sceneToLoad;
					transition.SetTransitionColor(0, 0, 0);
					transition.BeginTransition();
					
					FPAudio.PlayMenuSfx(FPAudio.SFX_NEXT);
					
					enabled = false;
				}
				
				break;
		}
		
		// Runs after input in every state, including the transition wait, so positions and alpha
		// keep easing.
		UpdateMenuPosition();
	}
}
