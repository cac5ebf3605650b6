/*
 * Shows the time capsule collection after a pickup. It builds the row of owned capsules from
 * `FPSaveManager.timeCapsules`, flies the newly acquired capsule object into the next free slot,
 * then waits for confirm or cancel before leaving. The `state` delegate holds the current step and
 * is called each Update once `FPStage.objectsRegistered` is set. The steps run Check, Intro,
 * Intro2, Main, optionally Message, then Exit and possibly Wait. A save value of 1 marks a newly
 * acquired capsule and a value above 1 one already shown. Pausing is blocked, and the listed event
 * sequences are paused, from Check until Exit.
 */
using UnityEngine;
using Rewired;

public class MenuTimeCapsule : MonoBehaviour
{
	public FPObjectState state;
	
	[Header ("Prefabs")]
	public SpriteRenderer[] capsuleList;
	public Sprite[] capsuleSprites;
	public GameObject[] capsuleSlots;
	public FPBaseObject targetCapsule;
	public GameObject capsuleOverlay;
	public MenuCursor cursor;
	public MenuCursor messageCursor;
	public GameObject menuOption;
	public AudioClip sfxShine;
	public FPEventSequence[] eventSequence;
	
	public GameObject nextMenu;
	public string nextScene;
	[Header ("Menus")]
	public int autoAddCapsule = -1;
	
	public bool moveOnExit = true;
	public bool destroyOnExit = true;

	[Header ("Debug")]
	public bool debugMode;
	public byte[] debugTimeCapsules = new byte[13];
	
	int menuSelection;
	/// <summary>
	/// The Intro countdown. The capsule starts moving only once this drops to 30, so the first 50
	/// units hold still.
	/// </summary>
	float genericTimer = 80;
	
	SpriteRenderer[] menuButtons;
	
	float[] startX;
	float[] targetX;
	
	int buttonCount;
	
	int currentSlot;
	int acquiredCapsuleID;
	
	Vector2 menuOptionStart;
	
	// Use this for initialization
	void Start () {
		debugMode = false;
		
		if (debugMode)
		{
			FPSaveManager.timeCapsules = debugTimeCapsules;
		}
		
		if (menuOption != null)
		{
			menuOption.SetActive(false);
			menuOptionStart.x = menuOption.transform.localPosition.x;
		}
		
		state = State_Check;	
	}
	
	void Update()
	{		
		if (FPStage.state != FPStageState.STATE_PAUSED) {FPStage.UpdateMenuInput();}
		
		if (FPStage.objectsRegistered)
		{
			if (state != null) {state();}
			
			if (state != State_Message)
			{
				float temp = 5 * FPStage.frameScale;
				// Eases x one fifth of the way to 320 each frame at frameScale 1. For example,
				// from 0 it moves to 64, then 115.2.
				transform.localPosition = new Vector3(((transform.localPosition.x * (temp-1)) + 320f)/temp, transform.localPosition.y, transform.localPosition.z);
			}
			else
			{
				float temp = 5 * FPStage.frameScale;
				transform.localPosition = new Vector3(((transform.localPosition.x * (temp-1)) + 320f)/temp, ((transform.localPosition.y * (temp-1)) + 180f)/temp, transform.localPosition.z);
			}
		}
	}
	
	void UpdateMenuPosition()
	{
		float temp = 5 * FPStage.frameScale;
		menuOption.transform.localPosition = new Vector3(((menuOption.transform.localPosition.x * (temp-1)) + menuOptionStart.x + 400f)/temp, menuOption.transform.localPosition.y, menuOption.transform.localPosition.z);
	}
	
	void UpdateCapsulePosition(int slotID)
	{
		// Moves the capsule a tenth of the remaining distance to the slot's world position each
		// frame at frameScale 1.
		float temp = 10 * FPStage.frameScale;
		if (targetCapsule != null)
		{
			targetCapsule.position = new Vector2(((targetCapsule.position.x * (temp-1)) + capsuleList[slotID].transform.position.x)/temp,((targetCapsule.position.y * (temp-1)) + capsuleList[slotID].transform.position.y)/temp);
		}
	}
	
	void State_Check()
	{
		if (FPStage.objectsRegistered)
		{
			if (autoAddCapsule > -1)
			{
				// Raises the chosen capsule to at least 1, and leaves a value of 2 unchanged.
				FPSaveManager.timeCapsules[autoAddCapsule] = (byte)(Mathf.Max((int)FPSaveManager.timeCapsules[autoAddCapsule], 1));
			}
			
			// Each capsule above 1 fills the next slot in save order, so `currentSlot` ends at the
			// first free slot. If several entries equal 1, the last one wins. If none does,
			// `acquiredCapsuleID` stays 0.
			for (int i = 0; i < FPSaveManager.timeCapsules.Length; i++)
			{
				if (FPSaveManager.timeCapsules[i] > 1)
				{
					capsuleList[currentSlot].sprite = capsuleSprites[i];
					capsuleSlots[currentSlot].SetActive(true);
					
					currentSlot++;
				}
				else if (FPSaveManager.timeCapsules[i] == 1)
				{
					acquiredCapsuleID = i;
				}
			}
			if (targetCapsule != null)
			{
				targetCapsule.GetComponent<SpriteRenderer>().sprite = capsuleSprites[acquiredCapsuleID];
				// Storing 2 and saving means the capsule is shown as owned, not new, the next time
				// this runs.
				FPSaveManager.timeCapsules[acquiredCapsuleID] = 2;
				FPSaveManager.SaveToFile(FPSaveManager.fileSlot);
			}
			
			if (eventSequence.Length > 0)
			{
				for (int i = 0; i < eventSequence.Length; i++)
				{
					eventSequence[i].pauseEvent = true;
				}
			}
			
			FPStage.currentStage.SetRequestDisablePausing(this);
			state = State_Intro;
		}
	}
	
	void State_Intro()
	{
		if (genericTimer > 0f)
		{
			genericTimer -= FPStage.deltaTime;
			
			if (genericTimer <= 30f)
			{
				// Runs once, moving the capsule onto this menu's layer and subtracting the
				// camera's left and top edges from its stage position.
				if (targetCapsule.gameObject.layer != gameObject.layer)
				{
					targetCapsule.gameObject.layer = gameObject.layer;
					targetCapsule.position-= new Vector2(FPCamera.stageCamera.left, FPCamera.stageCamera.top);
				}
				UpdateCapsulePosition (currentSlot);
				FPSaveManager.BadgeCheck(FPSaveManager.BADGE_CORDELIA, 0);
			}
		}
		else
		{
			genericTimer = 60;
			capsuleOverlay.transform.position = capsuleList[currentSlot].transform.position;
			// Snaps the capsule one unit right of the overlay in its slot and starts a 60-unit
			// pause before the menu appears.
			targetCapsule.position = capsuleOverlay.transform.position + new Vector3(1f,0f,0f);
			capsuleOverlay.SetActive(true);
			capsuleList[currentSlot].sprite = capsuleSprites[acquiredCapsuleID];
			capsuleSlots[currentSlot].gameObject.SetActive(true);
			state = State_Intro2;
			FPAudio.PlaySfx(sfxShine);
		}
	}
	
	void State_Intro2()
	{
		if (genericTimer > 0f)
		{
			genericTimer -= FPStage.deltaTime;
		}
		else
		{
			menuOption.SetActive(true);
			state = State_Main;
		}
	}
	
	void State_Main()
	{
		UpdateMenuPosition();
		
		if (FPStage.menuInput.confirm || FPStage.menuInput.cancel)
		{
			cursor.optionSelected = true;
			genericTimer = 0f;
			
			int capsuleCount = 0;
			
			// Counts owned capsules among the first 13 entries. With one or none, the message step
			// runs before exiting.
			for (int i = 0; i < 13; i++)
			{
				if (FPSaveManager.timeCapsules[i] > 0)
				{
					capsuleCount++;
				}
			}
			
			if (capsuleCount <= 1)
			{
				state = State_Message;
			}
			else
			{
				state = State_Exit;
			}
			
			FPAudio.PlayMenuSfx(FPAudio.SFX_SELECT);
		}
	}
	
	public void State_Message()
	{
		// Input is ignored for the first 60 units after entering, since Main reset `genericTimer`
		// to zero.
		if (genericTimer < 60f)
		{
			genericTimer += FPStage.deltaTime;
		}
		else
		{
			if (FPStage.menuInput.confirm || FPStage.menuInput.cancel)
			{
				messageCursor.optionSelected = true;
				genericTimer = 0f;
				state = State_Exit;
				
				FPAudio.PlayMenuSfx(FPAudio.SFX_SELECT);
			}
		}
	}
	
	public void State_Exit()
	{
		if (moveOnExit)
		{
			float temp = 5 * FPStage.frameScale;
			// Eases y toward -360, sliding the menu off screen while the exit delay runs.
			transform.localPosition = new Vector3(transform.localPosition.x, ((transform.localPosition.y * (temp-1)) -360f)/temp, transform.localPosition.z);
		}
		
		genericTimer+= FPStage.deltaTime;
		
		if (genericTimer > 30f)
		{
			FPStage.currentStage.ResetRequestDisablePausing(this);
			
			if (eventSequence != null)
			{
				for (int i = 0; i < eventSequence.Length; i++)
				{
					eventSequence[i].pauseEvent = false;
				}
			}
			
			// `nextMenu` takes priority. `nextScene` is used only when no menu prefab is set.
			if (nextMenu != null)
			{
				Instantiate(nextMenu);
			}
			else if (nextScene != string.Empty)
			{
				FPScreenTransition s = GameObject.Find ("Screen Transition").GetComponent<FPScreenTransition>();
		    	s.transitionType = FPTransitionTypes.WIPE;
				s.transitionSpeed = 48f;
				s.sceneToLoad =  nextScene;
				s.SetTransitionColor(0f,0f,0f);
				s.BeginTransition();
				FPAudio.PlayMenuSfx(FPAudio.SFX_NEXT);
			}
			
			if (destroyOnExit)
			{
				if (targetCapsule != null)
				{
					Destroy (targetCapsule.gameObject);
				}
				Destroy (gameObject);
			}
			else
			{
				// Wait does nothing, so the object stays in place without further steps.
				state = State_Wait;
			}
		}
	}
	
	public void State_Wait()
	{
		
	}
}
