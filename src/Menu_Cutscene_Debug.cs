/*
 * Debug menu that chooses a character, a category (stages or cutscenes) and a scene index, then
 * loads that scene through a black wipe. FPStoryFlagChange holds per-cutscene story flag overrides
 * and an optional forced character. Update polls input and runs `state`. State_Main changes values
 * and handles confirm, UpdateMenuPosition redraws the cursor and labels each frame, and
 * State_Transition waits 30 units before handing sceneToLoad to the screen transition. By the
 * switch cases, buttons 0 to 4 are character, category, scene, start and close.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

[System.Serializable]
public class FPStoryFlagChange
{
	/// <summary>
	/// Parallel to newValues: entry j of flagsToChange receives newValues[j], so newValues needs at
	/// least as many entries.
	/// </summary>
	public int[] flagsToChange;
	public byte[] newValues;

	public bool forceCharacter;
	public FPCharacterID character;
}

public class MenuCutsceneDebug : MonoBehaviour
{
	//State
	public FPObjectState state;

	//Menu Objects
	[Header("Prefabs")]
	public MenuCursor cursor;
	public MenuOption[] pfButtons;
	public MenuText textCharacter;
	public MenuText textCategory;
	public MenuText textSceneID;
	public MenuText textSceneDescription;

	public MenuMain mainMenu;
	public AudioClip bgmMenu;

	//Scene Variables
	int menuSelection;
	SpriteRenderer[] menuButtons;
	int buttonCount;
	float genericTimer;

	/// <summary>
	/// Ranges over 0–3 and maps on start to LILAC, CAROL, MILLA and NEERA. It also indexes
	/// textCharacter.paragraph.
	/// </summary>
	byte currentCharacter;
	bool cutsceneMode;
	/// <summary>
	/// Indexes stageNames or cutsceneNames depending on cutsceneMode, and is reset to 0 whenever
	/// the category changes.
	/// </summary>
	int currentSceneID;

	[Header("Scene Settings")]
	public int cutsceneNameOffset;
	public string[] stageNames;
	public string[] cutsceneNames;

	/// <summary>
	/// Both arrays are indexed by the cutscene ID. A position of (0,0) means no checkpoint is set.
	/// </summary>
	public Vector2[] cutscenePlayerPosition;
	public FPStoryFlagChange[] changeStoryFlags;

	int storyFlagToEdit;

	//Scene String
	string sceneToLoad;

	//Initialize
	void Start()
	{
		buttonCount = pfButtons.Length;
		state = State_Main;
	}

	//Update
	void Update()
	{
		//Update Input If Not Paused
		if (FPStage.state != FPStageState.STATE_PAUSED)
		{
			FPStage.UpdateMenuInput();
		}

		if (FPStage.objectsRegistered && state != null)
		{
			state();
		}
	}

	void UpdateMenuPosition()
	{
		//Move Cursor
		for (int i = 0; i < buttonCount; i++)
		{
			float scrollX = pfButtons[i].transform.position.x;
			float scrollY = pfButtons[i].transform.position.y;
			float scrollZ = pfButtons[i].transform.position.z;

			if (i == menuSelection)
			{
				pfButtons[i].selected = true;
				cursor.transform.position = new Vector3(scrollX - 32, scrollY, scrollZ);
			}

			else
			{
				pfButtons[i].selected = false;
			}
		}

		textCharacter.textMesh.text = textCharacter.paragraph[currentCharacter];

		if(cutsceneMode)
		{
			textCategory.textMesh.text = textCategory.paragraph[1];
			textSceneDescription.textMesh.text = textSceneDescription.paragraph[cutsceneNameOffset + currentSceneID];
		}
		else
		{
			textCategory.textMesh.text = textCategory.paragraph[0];
			textSceneDescription.textMesh.text = textSceneDescription.paragraph[currentSceneID];
		}
		

		// Pads the ID to three digits between paragraph[0] and paragraph[1]: 7 gives "007", 42
		// gives "042", 123 gives "123".
		if (currentSceneID > 99)
			textSceneID.textMesh.text = textSceneID.paragraph[0] + currentSceneID.ToString() + textSceneID.paragraph[1];
		else if (currentSceneID > 9)
			textSceneID.textMesh.text = textSceneID.paragraph[0] + "0" + currentSceneID.ToString() + textSceneID.paragraph[1];
		else
			textSceneID.textMesh.text = textSceneID.paragraph[0] + "00" + currentSceneID.ToString() + textSceneID.paragraph[1];
	}

	void State_Main()
	{		
		//Scroll menu up and down
		if (FPStage.menuInput.up)
		{
			// Wraps across all buttons; up from 0 goes to buttonCount - 1.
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

		//Want to cancel
		else if (FPStage.menuInput.cancel && menuSelection < buttonCount - 1)
		{
			// Moves to the close button with a 10-unit lockout, so the same cancel press cannot
			// also act.
			menuSelection = buttonCount - 1;
			genericTimer = 10f;
			FPAudio.PlayMenuSfx(FPAudio.SFX_MOVE);
		}

		//I want to see...
		if (FPStage.menuInput.right)
		{
			switch(menuSelection)
			{
				case 0:
					// currentCharacter is a byte, so the left case checks for 0 explicitly instead
					// of decrementing below it.
					currentCharacter++;
			
					if(currentCharacter > 3)
					{
						currentCharacter = 0;
					}
					break;

				case 1:
					// Left and right both toggle the category, and the scene ID resets so it stays
					// inside the new list.
					if (!cutsceneMode)
						cutsceneMode = true;
					else
						cutsceneMode = false;

					currentSceneID = 0;
					break;

				case 2:
					// Wraps within the length of the list for the current category.
					currentSceneID++;

					int numScenes = stageNames.Length;
					if (cutsceneMode)
						numScenes = cutsceneNames.Length;

					if (currentSceneID >= numScenes)
						currentSceneID = 0;
					break;
			}


			FPAudio.PlayMenuSfx(FPAudio.SFX_SLIDER);
		}

		else if (FPStage.menuInput.left)
		{
			switch(menuSelection)
			{
				case 0:
					if (currentCharacter == 0)
						currentCharacter = 3;
					else
						currentCharacter--;
					break;

				case 1:
					if (!cutsceneMode)
						cutsceneMode = true;
					else
						cutsceneMode = false;

					currentSceneID = 0;
					break;

				case 2:
					currentSceneID--;

					int numScenes = stageNames.Length;
					if (cutsceneMode)
						numScenes = cutsceneNames.Length;

					if (currentSceneID < 0)
						currentSceneID = numScenes - 1;
					break;
			}			

			FPAudio.PlayMenuSfx(FPAudio.SFX_SLIDER);
		}
		

		//Determine button function
		if (genericTimer > 0)
		{
			genericTimer -= FPStage.deltaTime;
		}

		else
		{
			//Start
			if (FPStage.menuInput.confirm && (menuSelection == 3))
			{
				// Nothing happens unless the named scene can be loaded from the build.
				if (cutsceneMode)
					sceneToLoad = cutsceneNames[currentSceneID];
				else
					sceneToLoad = stageNames[currentSceneID];

				//If level exists
				if (Application.CanStreamedLevelBeLoaded(sceneToLoad))
				{
					//Set character ID
					switch (currentCharacter)
					{
						case 0: FPSaveManager.character = FPCharacterID.LILAC; break;
						case 1: FPSaveManager.character = FPCharacterID.CAROL; break;
						case 2: FPSaveManager.character = FPCharacterID.MILLA; break;
						case 3: FPSaveManager.character = FPCharacterID.NEERA; break;
					}

					if (cutsceneMode == true)
					{
						// Cutscenes run in cinematic mode. Every story flag is zeroed, then this
						// cutscene's overrides are applied. The forced character is applied only
						// when at least one flag is listed.
						FPSaveManager.gameMode = FPGameMode.CINEMATIC;

						//Change Start Position if not zero
						if (cutscenePlayerPosition[currentSceneID].x != 0f || cutscenePlayerPosition[currentSceneID].y != 0f)
						{
							FPStage.checkpointEnabled = true;
							FPStage.checkpointPos = cutscenePlayerPosition[currentSceneID];
							FPStage.hubCheckpointPos = cutscenePlayerPosition[currentSceneID];
						}
						else
						{
							FPStage.checkpointEnabled = false;
							FPStage.checkpointPos = new Vector2(0f, 0f);
						}

						//Set all story flags to 0
						for (int i = 0; i < FPSaveManager.storyFlag.Length; i++)
						{
							FPSaveManager.storyFlag[i] = 0;
						}

						//Change story flags as needed
						if (changeStoryFlags[currentSceneID].flagsToChange.Length > 0)
						{
							for (int j = 0; j < changeStoryFlags[currentSceneID].flagsToChange.Length; j++)
							{
								FPSaveManager.storyFlag[changeStoryFlags[currentSceneID].flagsToChange[j]] = changeStoryFlags[currentSceneID].newValues[j];
							}

							//Change character as needed
							if (changeStoryFlags[currentSceneID].forceCharacter)
								FPSaveManager.character = changeStoryFlags[currentSceneID].character;
						}
					}
					else
					{
						// Stages run in demo mode with the chosen character.
						FPSaveManager.gameMode = FPGameMode.DEMO;
					}

					//Bump to neutral file 0
					FPSaveManager.fileSlot = 0;

					//Go To Transition
					genericTimer = 0;
					state = State_Transition;
					cursor.optionSelected = true;
					FPAudio.PlayMenuSfx(FPAudio.SFX_SELECT);
				}
			}
			
			//Close
			else if (FPStage.menuInput.confirm && (menuSelection == 4))
			{
				//Set music back
				FPAudio.PlayMenuSfx(FPAudio.SFX_SELECT);
				// Restores the menu music and replaces this menu with a new main menu.
				FPAudio.PlayMusic(bgmMenu, 0f);

				//Blast Away
				Destroy(gameObject);

				//Spawn main menu
				Instantiate(mainMenu.gameObject);
			}
		}

		UpdateMenuPosition();
	}

	void State_Transition()
	{
		if (genericTimer < 30f)
		{
			genericTimer += FPStage.deltaTime;
		}

		else
		{
			// Stages clear the checkpoint here. Cutscenes keep the checkpoint set on confirm.
			FPSaveManager.activatedDialogZones = new bool[10];
			if (!cutsceneMode)
			{
				FPStage.checkpointEnabled = false;
				FPStage.checkpointPos = new Vector2(0f, 0f);
			}

			//Helper Class
			FPScreenTransition transition = GameObject.Find("Screen Transition").GetComponent<FPScreenTransition>();

			transition.transitionType = FPTransitionTypes.WIPE;
			transition.transitionSpeed = 48f;

			transition.sceneToLoad = sceneToLoad;

			//Black transition
			transition.SetTransitionColor(0f, 0f, 0f);

			transition.BeginTransition();
			FPAudio.PlayMenuSfx(FPAudio.SFX_NEXT);

			//Disable menu
			this.enabled = false;
		}
	}
}
