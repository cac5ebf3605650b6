/*
 * A test menu for stepping through the cutscenes held by dialogSystem and showing any one line in
 * dialogBox. Update polls menu input while the stage is not paused, then runs the state delegate
 * once FPStage reports objects registered. State_Main redraws the scene and line labels, moves the
 * highlight with up and down, and uses left and right to change the scene or line index depending
 * on the highlighted button. Confirm then opens or closes the dialog box with the chosen line's
 * name, text, portrait, audio and length offset.
 */
using UnityEngine;
using System.IO.Compression;

public class MenuDialogTest : MonoBehaviour
{
	/// <summary>
	/// Delegate run once per frame by Update; Start sets it to State_Main, and nothing runs while
	/// it is null.
	/// </summary>
	public FPObjectState state;                // This object's state

	private float genericTimer;

	public FPDialog dialogSystem;
	public Sprite[] portraitSprites;

	public MenuText currentSceneText;
	public MenuText currentLineText;

	public MenuText currentSceneDescription;
	public MenuText currentLineDescription;

	/// <summary>
	/// Zero-based indexes into dialogSystem.cutscenes and that scene's dialogLines; the labels show
	/// them plus one.
	/// </summary>
	private int currentScene;
	private int currentLine;

	[Header ("Prefabs")]
	public GameObject[] pfButtons;
	public Sprite[] menuSpritesRegular;
	public Sprite[] menuSpritesSelected;

	public PlayerDialog dialogBox;

	// Internal
	private SpriteRenderer[] menuButtons;
	
	private int menuSelection;
	private int buttonCount;

	/*==============================================================
	/* Built-in (Start | Update )
	/*============================================================*/
	
	void Start ()
	{
		// Determine button count
		buttonCount = pfButtons.Length;
		// One cached SpriteRenderer per button, matched by index to menuSpritesRegular and
		// menuSpritesSelected, so both sprite arrays need at least buttonCount entries.
		menuButtons = new SpriteRenderer[buttonCount];

		for (int i = 0; i < buttonCount; i++)
		{
			menuButtons[i] = pfButtons[i].GetComponent <SpriteRenderer> ();
		}

		// Reset sprites
		for (int i = 0; i < buttonCount; i++)
		{
			menuButtons[i].sprite = menuSpritesRegular[i];
		}

		// Set up initial selection
		menuButtons[menuSelection].sprite = menuSpritesSelected[menuSelection];

		state = State_Main;
	}
	// Update
	void Update () 
	{	
		// Input
		if (FPStage.state != FPStageState.STATE_PAUSED)
		{
			FPStage.UpdateMenuInput (false);
		}

		// State execution
		if (FPStage.objectsRegistered && state != null)
		{
			state ();
		}
	}

	/*==============================================================
	/* States
	/*============================================================*/

	private void State_Main ()
	{
		// Example: currentScene 0 with five cutscenes gives "Scene 1/5".
		currentSceneText.textMesh.text = "Scene " + (currentScene + 1).ToString() 
			+ "/" + dialogSystem.cutscenes.Length.ToString();

		currentLineText.textMesh.text = "Line " + (currentLine + 1).ToString() 
			+ "/" + dialogSystem.cutscenes [currentScene].dialogLines.Length.ToString();

		currentSceneDescription.textMesh.text = dialogSystem.cutscenes [currentScene].sceneTitle;
		currentLineDescription.textMesh.text = dialogSystem.cutscenes [currentScene].dialogLines [currentLine].character.ToString();

		if (FPStage.menuInput.up)
		{
			menuSelection--;
			
			if (menuSelection < 0) 
			{
				// Wraps around: with five buttons, up from 0 gives -1 and then 4.
				menuSelection += buttonCount;
			}
		}
		else if (FPStage.menuInput.down)
		{
			menuSelection++;
			
			if (menuSelection >= buttonCount) 
			{
				menuSelection -= buttonCount;
			}
		}
		else if (FPStage.menuInput.left)
		{
			// Left and right act only on button 0 (scene) and button 1 (line); other buttons
			// ignore them.
			if (menuSelection == 0)
			{
				currentScene--;
				if (currentScene < 0)
				{
					currentScene = dialogSystem.cutscenes.Length - 1;
				}
				// The line resets on every scene change because the new scene may have fewer
				// lines, and currentLine must stay in range for the lookups above.
				currentLine = 0;
			}
			else if (menuSelection == 1)
			{
				currentLine--;
				if (currentLine < 0)
				{
					currentLine = dialogSystem.cutscenes [currentScene].dialogLines.Length - 1;
				}
			}
		}
		else if (FPStage.menuInput.right)
		{
			if (menuSelection == 0)
			{
				currentScene++;
				if (currentScene >= dialogSystem.cutscenes.Length)
				{
					currentScene = 0;
				}
				currentLine = 0;
			}
			else if (menuSelection == 1)
			{
				currentLine++;
				if (currentLine >= dialogSystem.cutscenes [currentScene].dialogLines.Length)
				{
					currentLine = 0;
				}
			}
		}

		// Reset sprites
		for (int i = 0; i < buttonCount; i++)
		{
			// Each frame every button is first set to its regular sprite, so only the current
			// selection ends up highlighted.
			menuButtons[i].sprite = menuSpritesRegular[i];
		}

		// Set up initial selection
		menuButtons[menuSelection].sprite = menuSpritesSelected[menuSelection];


		if (genericTimer > 0)
		{
			genericTimer -= FPStage.deltaTime;
		}
		else
		{
			// Confirm
			if (FPStage.menuInput.confirm)
			{
				if (menuSelection == 2)
				{
					// The line's character value, cast to int, indexes both the name paragraphs
					// and portraitSprites, so both arrays must follow the same order as that enum.
					string charName = dialogBox.pfName.paragraph [(int)dialogSystem.cutscenes [currentScene].dialogLines [currentLine].character];
					string charText = dialogSystem.cutscenes [currentScene].dialogLines [currentLine].text;
					Sprite charPortrait = portraitSprites [(int)dialogSystem.cutscenes [currentScene].dialogLines [currentLine].character];
					AudioClip charAudio = dialogSystem.cutscenes [currentScene].dialogLines [currentLine].audio;
					float lengthOffset = dialogSystem.cutscenes [currentScene].dialogLines [currentLine].lengthOffset;

					dialogBox.Open (charName, charText, charPortrait, charAudio, lengthOffset);

				}
				else if (menuSelection == 4)
				{
					// Only buttons 2 and 4 react to confirm; other selections do nothing.
					dialogBox.Close ();
				}
			}
		}
	}
}
