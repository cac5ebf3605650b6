/*
 * Runs the hub dialog box as a state machine: Update calls whichever FPObjectState delegate state
 * holds. Dialog opens the box through State_Open, which eases it wide and then fills the name and
 * body text for State_Dialog; ShowOptions adds sliding choices for State_OptionSelect; CloseDialog
 * clears the text and eases the box shut through State_Close. Start must run first, since it sets
 * the static stage and instantiates the box, arrow, talk bubble and cursor every state uses.
 * Opening blocks pausing, released when the close finishes or at once if no close runs.
 */
using UnityEngine;
using System;

public class NPCController : MonoBehaviour 
{
	public FPObjectState state;
	
	public Font dialogFont;
	public int lineWidth = 58;
	
//	PREFABS
	
	[Header ("Prefabs")]
	
	public FPHudMaster stageHud;
	public GameObject pfDialogBox;
	public MenuText pfText;
	public GameObject pfArrow;
	public FPHudDigit pfButton;
	public GameObject pfButtonPrompt;
	public GameObject pfTalkBubble;
	public MenuText pfDialogOption;
	public MenuCursor cursor;
	
	[Header ("Dialog Settings")]
	
	public string shopText;
	public bool tutorialMode;
	
	[HideInInspector] 
	public GameObject dialogBox;
	[HideInInspector] 
	public GameObject arrow;
	[HideInInspector] 
	public GameObject talkBubble;
	/// <summary>
	/// Shared by State_Open and State_Close, each counting to 15 and resetting it.
	/// </summary>
	private float openTimer;
	[HideInInspector] 
	public FPHubNPC targetNPC;
	private string textToDisplay;
	private string nameToDisplay;
	private float arrowTimer;
	private GameObject tail;
	private MenuText[] currentOptions;
	[HideInInspector] 
	public int selectedOption;
	[HideInInspector] 
	public GameObject targetMenu;
	[HideInInspector] 
	public FPPlayer targetPlayer;
	
	void OnDrawGizmos ()
	{
		Gizmos.color = new Color(0.0f, 0.0f, 0.0f);
		Gizmos.DrawCube(transform.position, new Vector3(48.0f, 48.0f, 1.0f));
	}
	
	/// <summary>
	/// Set in Start; Start, Dialog and CloseDialog reach the HUD or box through it.
	/// </summary>
	public static NPCController stage;
	
	void Start ()
	{
		stage = this;
		openTimer = 0.0f;
		state = State_Default;
		
		targetPlayer = GameObject.Find("Player 1").GetComponent<FPPlayer>();
		
		dialogBox = Instantiate(pfDialogBox);
		// openTimer is 0 here, so the box starts at zero width.
		dialogBox.transform.localScale = new Vector3(openTimer, 1.0f, 1.0f);
		
		arrow = Instantiate(pfArrow);
		arrow.transform.parent = dialogBox.transform;
		arrow.transform.localPosition = new Vector3(264.0f, -64.0f, 0.0f);
		arrow.gameObject.layer = dialogBox.layer;
		
		if (tutorialMode)
		{
			Transform t = dialogBox.transform.Find("Tail");
			t.GetComponent<SpriteRenderer>().enabled = false;
			arrow.SetActive(false);
		}
		
		talkBubble = Instantiate(pfTalkBubble);
		talkBubble.transform.parent = transform;
		
		if (dialogFont != null)
			dialogFont.material.mainTexture.filterMode = FilterMode.Point;
		
		// Takes the second SpriteRenderer under the box as the tail, so the prefab's child order
		// matters.
		tail = stage.dialogBox.GetComponentsInChildren<SpriteRenderer>()[1].gameObject;
		
		cursor = Instantiate(cursor);
		// Parked at x -999 while no options are shown.
		cursor.transform.position = new Vector3(-999.0f, 0.0f, 0.0f);
		cursor.gameObject.layer = dialogBox.layer;
	}
	
	void Update () 
	{
		if (state != null)
			state();
	}
	
	public void State_Default ()
	{
		
	}
	
	public void State_Open ()
	{
		openTimer += FPStage.deltaTime;
		float t = 5.0f * FPStage.frameScale;
		
		// Eases width toward 1, closing a fifth of the gap per step at t = 5: 0, 0.2, 0.36, 0.488.
		dialogBox.transform.localScale = new Vector3((dialogBox.transform.localScale.x * (t - 1.0f) + 1.0f) / t, 1.0f, 1.0f);
		arrow.transform.localScale = new Vector3(0.0f, 0.0f, 0.0f);
		
		// Input is read here too, so a confirm left from the last talk's option cannot skip the
		// first line of the next one.
		if (FPStage.state != FPStageState.STATE_PAUSED)
			FPStage.UpdateMenuInput(false);
		
		if (openTimer >= 15.0f)
		{
			openTimer = 0.0f;
			dialogBox.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
			
			// Index 0 is the name TextMesh and index 1 the SuperTextMesh body in every lookup
			// here.
			MenuText[] texts = dialogBox.GetComponentsInChildren<MenuText>();
			
			if (FPSaveManager.textAnimation == 0)
				texts[1].GetComponent<SuperTextMesh>().disableAnimatedText = true;
			else
				texts[1].GetComponent<SuperTextMesh>().disableAnimatedText = false;
			
			texts[0].GetComponent<TextMesh>().text = nameToDisplay;
			texts[1].GetComponent<SuperTextMesh>().text = textToDisplay;
			
			state = State_Dialog;
		}
	}
	
	public void State_Dialog ()
	{
		MenuText[] texts = dialogBox.GetComponentsInChildren<MenuText>();
		
		// The bobbing arrow shows only after the body text has finished reading.
		if (!texts[1].GetComponent<SuperTextMesh>().reading)
		{
			arrow.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
			
			arrowTimer += FPStage.deltaTime;
			
			// A 40-unit cycle: down to y -68 at 20, back to -62 at 40.
			if (arrowTimer >= 40.0f)
			{
				arrow.transform.localPosition = new Vector3(264.0f, -62.0f, 0.0f);
				arrowTimer = 0.0f;
			}
			else if (arrowTimer >= 20.0f)
			{
				arrow.transform.localPosition = new Vector3(264.0f, -68.0f, 0.0f);
			}
		}
		else
			arrow.transform.localScale = new Vector3(0.0f, 0.0f, 0.0f);
		
		if (FPStage.state != FPStageState.STATE_PAUSED)
			FPStage.UpdateMenuInput(false);
	}
	
	public void State_OptionSelect ()
	{
		if (currentOptions.Length > 0)
		{
			arrow.transform.localScale = new Vector3(0.0f, 0.0f, 0.0f);
			
			float t = 5.0f * FPStage.frameScale;
			float targetX = -144.0f;
			
			for (int i = 0; i < currentOptions.Length; i++)
			{
				// Slides each option from -640 toward -144 with the same fifth-of-the-gap easing
				// as the box.
				float x = (currentOptions[i].transform.localPosition.x * (t - 1.0f) + targetX) / t;
				float y = currentOptions[i].transform.localPosition.y;
				float z = currentOptions[i].transform.localPosition.z;
				currentOptions[i].transform.localPosition = new Vector3(x, y, z);
				
				if (i == selectedOption)
					cursor.transform.position = currentOptions[i].transform.position + new Vector3(-96.0f, -10.0f, 0.0f);
			}
			
			if (FPStage.state != FPStageState.STATE_PAUSED)
				FPStage.UpdateMenuInput(false);
			
			if (FPStage.menuInput.up && selectedOption > 0)
			{
				selectedOption -= 1;
				FPAudio.PlaySfx(FPAudio.SFX_MOVE);
			}
			else if (FPStage.menuInput.down && selectedOption < currentOptions.Length - 1)
			{
				selectedOption += 1;
				FPAudio.PlaySfx(FPAudio.SFX_MOVE);
			}
			else if (FPStage.menuInput.cancel && selectedOption != currentOptions.Length - 1)
			{
				selectedOption = currentOptions.Length - 1;
			}
			else if (FPStage.menuInput.confirm)
			{
				// Options are destroyed here, but selectedOption keeps the chosen index.
				for (int i = 0; i < currentOptions.Length; i ++)
					Destroy(currentOptions[i].gameObject);
				
				cursor.transform.position = new Vector3(-999.0f, 0.0f, 0.0f);
				FPAudio.PlaySfx(FPAudio.SFX_SELECT);
				
				state = State_WaitForCommand;
			}
		}
		else
			state = State_Dialog;
	}
	
	public void State_WaitForCommand ()
	{
		
	}
	
	public void State_WaitForMenu ()
	{
		// Unity's null check also counts a destroyed menu, so closing the menu returns to
		// State_Default.
		if (targetMenu == null)
			state = State_Default;
		
	}
	
	private void State_Close ()
	{
		openTimer += FPStage.deltaTime;
		float t = 5.0f * FPStage.frameScale;
		
		// Shrinks width by a fifth per step at t = 5: 1, 0.8, 0.64.
		dialogBox.transform.localScale = new Vector3(dialogBox.transform.localScale.x * (t - 1.0f) / t, 1.0f, 1.0f);
		arrow.transform.localScale = new Vector3(0.0f, 0.0f, 0.0f);
		
		if (openTimer >= 15.0f)
		{
			openTimer = 0.0f;
			dialogBox.transform.localScale = new Vector3(0.0f, 1.0f, 1.0f);
			state = State_Default;
			FPStage.currentStage.ResetRequestDisablePausing(this);
		}
	}
	
	public void Dialog (string t, string n)
	{
		textToDisplay = t;
		nameToDisplay = n;
		
		// While in State_Dialog, new text replaces the old in place without reopening or a second
		// pause request.
		if (state != State_Dialog)
		{
			state = State_Open;
			tail.gameObject.SetActive(true);
			FPStage.currentStage.SetRequestDisablePausing(this);
		}
		else
		{
			MenuText[] texts = dialogBox.GetComponentsInChildren<MenuText>();
			
			if (FPSaveManager.textAnimation == 0)
				texts[1].GetComponent<SuperTextMesh>().disableAnimatedText = true;
			else
				texts[1].GetComponent<SuperTextMesh>().disableAnimatedText = false;
			
			texts[0].GetComponent<TextMesh>().text = nameToDisplay;
			texts[1].GetComponent<SuperTextMesh>().text = textToDisplay;
		}
		
		selectedOption = 0;
		
		if (!tutorialMode)
			stage.stageHud.state = FPHudMaster.STATE_MOVE_OUT;
	}
	
	public void SetTailPosition (float xpos)
	{
		// Clamps xpos to 40..600, then divides by camera zoom: xpos 700 at zoom 2 gives x 300.
		tail.transform.position = new Vector3(Mathf.Max(40.0f, Mathf.Min(xpos, 600.0f)) / FPCamera.stageCamera.GetZoom(), tail.transform.position.y, tail.transform.position.z);
	}
	
	public void CloseDialog ()
	{
		textToDisplay = "";
		nameToDisplay = "";
		
		MenuText[] texts = dialogBox.GetComponentsInChildren<MenuText>();
		texts[0].GetComponent<TextMesh>().text = "";
		texts[1].GetComponent<SuperTextMesh>().text = "";
		tail.gameObject.SetActive(false);
		
		talkBubble.transform.position = new Vector3(0.0f, 800.0f, 0.0f);
		
		// Only the showing states get a close animation; otherwise the pause block is released at
		// once.
		if (state == State_Dialog || state == State_WaitForCommand)
			state = State_Close;
		else
			FPStage.currentStage.ResetRequestDisablePausing(this);
		
		// After a menu took over, the HUD stays out and the box collapses instantly.
		if (state != State_WaitForMenu)
			stage.stageHud.state = FPHudMaster.STATE_MOVE_IN;
		else
		{
			dialogBox.transform.localScale = new Vector3(0.0f, 1.0f, 1.0f);
		}
	}
	
	public void ShowOptions (NPCDialogOption[] o)
	{
		currentOptions = new MenuText[o.Length];
		
		for (int i = 0; i < currentOptions.Length; i++)
		{
			currentOptions[i] = Instantiate(pfDialogOption);
			currentOptions[i].transform.parent = dialogBox.transform;
			// Rows are 24 apart, first option highest: three options sit at y 88, 64 and 40.
			currentOptions[i].transform.localPosition = new Vector3(-640.0f, o.Length * 24.0f - i * 24.0f + 16.0f, 0.0f);
			currentOptions[i].GetComponent<TextMesh>().text = o[i].text;
		}
		
		state = State_OptionSelect;
	}
	
	public bool IsReading ()
	{
		MenuText[] texts = dialogBox.GetComponentsInChildren<MenuText>();
		return texts[1].GetComponent<SuperTextMesh>().reading;
	}
	
	public void SkipToEnd ()
	{
		MenuText[] texts = dialogBox.GetComponentsInChildren<MenuText>();
		texts[1].GetComponent<SuperTextMesh>().SkipToEnd();
	}
	
	private string WordWrap (string input, int lineLength)
	{
		string[] words = input.Split(" "[0]);
		string result = string.Empty;
		string line = string.Empty;
		
		foreach (string word in words)
		{
			// line starts empty, so the first line gets a leading space that counts toward
			// lineLength.
			string test = line + " " + word;
			
			if (test.Length > lineLength)
			{
				result = result + line + "\n";
				// A word longer than lineLength is not split; it gets a line to itself.
				line = word;
			}
			else
				line = test;
		}
		
		result += line;
		
		// Drops the leading space, or a leading newline if the first word alone overflowed: with
		// lineLength 10, "aa bb cc dd" becomes "aa bb cc", a newline, then "dd", and empty input
		// gives an empty string.
		return result.Substring(1, result.Length - 1);
	}
}
