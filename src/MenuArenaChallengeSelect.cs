/*
 * Builds and runs a vertical arena challenge list. Start adds a label for each configured entry
 * whose spawn ID is not -1, stacking them challengeSpacing apart below the highlight, and writes
 * names only on unlocked entries; slotID maps each list position back to its entry index. Each
 * frame, Update polls input and runs the current state delegate. State_Challenge moves the
 * highlight and fills description, reward and record; State_Options chooses play or leave;
 * State_Transition starts a wipe to the entry's scene; State_Exit resets the selection and slides
 * the menu away before destroying it.
 */
using UnityEngine;

public class MenuArenaChallengeSelect : MonoBehaviour 
{
	public FPObjectState state;
	public GameObject challengeListPanel;
	public GameObject highlight;
	public GameObject infoPanel;
	public GameObject[] graphicPanels;
	
	[Header("Prefabs")]
	public GameObject pfCheckmark;
	public MenuOption[] menuOptions;
	public SpriteRenderer rewardItem;
	public Sprite[] rewardSprites;
	
	[Header("Info Panel")]
	public GameObject[] objectsToHide;
	public GameObject rewardStarCard;
	public MenuText textDescription;
	public MenuText textReward;
	public MenuText textRecord;
	public MenuText textRecordLocal;
	public GameObject rewardCheckmark;
	
	[Header("Challenge Settings")]
		public bool debug = false;
	public MenuText pfChallengeLabel, challengeNames;
	public int[] challengeRewards;
	/// <summary>
	/// These arrays are parallel with challengeRewards, whose length sets the entry count. An
	/// unlock value of -1 always unlocks; any other value indexes FPSaveManager.timeRecord.
	/// </summary>
	public int[] challengeUnlockRequirement;
	public string[] challengeScene;
	public int[] challengeSpawnID;
	/// <summary>
	/// This array is read with the list position (challengeSelection), not the entry index, in
	/// State_Challenge.
	/// </summary>
	public int[] timeCapsuleID;
	/// <summary>
	/// Entry i reads challengeRecord[i + offset] and its name from GetChallengeName(i + offset -
	/// 1).
	/// </summary>
	public int challengeIDOffset = 1;
	public float challengeSpacing = 32;
	public bool scrolling = true;

	[Header("Menus")]
	public MenuArena arenaMenu;
	
	int menuSelection;
	int buttonCount;
	
	MenuText[] challengeList;
	int[] slotID;
	/// <summary>
	/// challengeList and challengeUnlocked are indexed by entry; slotID is indexed by list
	/// position.
	/// </summary>
	bool[] challengeUnlocked;
	int totalSlots;
	int challengeSelection;
	
	float highlightStartY;
	float listTargetX;
	float infoTargetX;
	
	float genericTimer;
	Vector2 menuPosition;
	
	void Start()
	{
		debug = false;
		
		challengeList = new MenuText[challengeRewards.Length];
		slotID = new int[challengeRewards.Length];
		challengeUnlocked = new bool[challengeRewards.Length];
		
		for (int i = 0; i < challengeList.Length; i++) {
			bool showSlot = true;
			
			bool isUnlocked = false;
			// Being shown and being unlocked are separate: a locked entry still gets a label, but
			// its text is left as the prefab's.
			if (challengeUnlockRequirement[i] == -1 || debug) { 
				isUnlocked = true;
			} else if (FPSaveManager.timeRecord[challengeUnlockRequirement[i]] > 0) { 
				isUnlocked = true;
			}
			
			//if disabled, remove the slot
			if (challengeSpawnID[i] == -1) {
				showSlot = false;
			}
			
			if (showSlot) {
				challengeList[i] = Instantiate(pfChallengeLabel);
				challengeList[i].transform.parent = challengeListPanel.transform;
				// Each label sits at highlight y - totalSlots * spacing + 10. With spacing 32, the
				// third shown label is 54 below the highlight's start.
				challengeList[i].transform.localPosition = new Vector3(highlight.transform.localPosition.x, highlight.transform.localPosition.y + (totalSlots*-challengeSpacing) + 10, 0);
					
				// The label prefab may carry a TextMesh, a SuperTextMesh or a digit, and each one
				// found is filled.
				TextMesh t = challengeList[i].GetComponent<TextMesh>();
				SuperTextMesh stm = challengeList[i].GetComponent<SuperTextMesh>();
				FPHudDigit d = challengeList[i].GetComponentInChildren<FPHudDigit>();
				
				if (isUnlocked) {
					challengeUnlocked[i] = true;
					if (t != null) {
						t.text = FPSaveManager.GetChallengeName(i+challengeIDOffset-1);
					}
					if (stm != null) {
						stm.text = FPSaveManager.GetChallengeName(i+challengeIDOffset-1);
					}
					if (d != null) {
						d.SetDigitValue(i);
					}
				}
				
				GameObject check = Instantiate(pfCheckmark);
				check.transform.parent = challengeList[i].transform;
				check.transform.localPosition = new Vector3(106, 0, 0);
				// The checkmark turns on once the entry's record is positive.
				if (FPSaveManager.challengeRecord[i+challengeIDOffset] > 0) {
					check.SetActive(true);
				}
					
				slotID[totalSlots] = i;
				
				totalSlots++;
			}
		}
		
		// The highlight's start height is kept so that UpdateChallengeListPosition can offset it
		// from there.
		highlightStartY = highlight.transform.localPosition.y;
		listTargetX = challengeListPanel.transform.localPosition.x;
		infoTargetX = infoPanel.transform.localPosition.x;
		
		buttonCount = menuOptions.Length;
		menuSelection = 0;
		
		state = State_Challenge;
	}
	
	void Update()
	{
		if (FPStage.state != FPStageState.STATE_PAUSED && state != State_Exit) {
			FPStage.UpdateMenuInput();
		}
		
		if (FPStage.objectsRegistered && state != null) {
			state();
		}
	}
	
	void UpdateMenuPosition()
	{
		float lerpDiv = 5 * FPStage.frameScale;
		
		for (int i = 0; i < buttonCount; i++) {
			if (state == State_Options && i == menuSelection) {
				menuOptions[i].selected = true;
			} else {
				menuOptions[i].selected = false;
			}
		}
		
		transform.position = new Vector3((transform.position.x*(lerpDiv-1)+menuPosition.x)/lerpDiv, (transform.position.y*(lerpDiv-1)+menuPosition.y)/lerpDiv, transform.position.z);
	}
	
	void UpdateChallengeListPosition()
	{
		float lerpDiv = 5 * FPStage.frameScale;
		
		// Both the highlight and the list are offset by selection * spacing, e.g. selection 3 at
		// spacing 32 gives 96. The highlight jumps there while the list eases.
		float targetY = challengeSelection * challengeSpacing;
		
		if (scrolling) {
			challengeListPanel.transform.localPosition = new Vector3((challengeListPanel.transform.localPosition.x*(lerpDiv-1)+listTargetX)/lerpDiv, (challengeListPanel.transform.localPosition.y*(lerpDiv-1)+targetY)/lerpDiv, challengeListPanel.transform.localPosition.z);
		} else {
			challengeListPanel.transform.localPosition = new Vector3((challengeListPanel.transform.localPosition.x*(lerpDiv-1)+listTargetX)/lerpDiv, challengeListPanel.transform.localPosition.y, challengeListPanel.transform.localPosition.z);
		}
		highlight.transform.localPosition = new Vector3(highlight.transform.localPosition.x, highlightStartY-(challengeSelection*challengeSpacing), highlight.transform.localPosition.z);
		
		infoPanel.transform.localPosition = new Vector3((infoPanel.transform.localPosition.x*(lerpDiv-1)+infoTargetX)/lerpDiv, infoPanel.transform.localPosition.y, infoPanel.transform.localPosition.z);
		
		// The graphic panel whose index equals the selection is shown, and all others are hidden.
		if (graphicPanels.Length > 0) {
			for (int i = 0; i < graphicPanels.Length; i++) {
				if (challengeSelection == i) {
					graphicPanels[i].SetActive(true);
				} else {
					graphicPanels[i].SetActive(false);
				}
			}
		}
	}	
	
	void State_Challenge()
	{
		UpdateChallengeListPosition();
		
		// Locked entries show paragraph 20 and hide the first two options.
		if (challengeUnlocked[slotID[challengeSelection]]) {
			textDescription.textMesh.text = FPStage.WrapText(textDescription.paragraph[slotID[challengeSelection]], 26);
			menuOptions[0].gameObject.SetActive(true);
			menuOptions[1].gameObject.SetActive(true);
		} else {
			textDescription.textMesh.text = FPStage.WrapText(textDescription.paragraph[20], 26);
			menuOptions[0].gameObject.SetActive(false);
			menuOptions[1].gameObject.SetActive(false);
		}
		
		// The entry whose record ID is 4 always shows reward sprite 0, its full reward and no
		// checkmark.
		if (slotID[challengeSelection] == 4 - challengeIDOffset) {
			if (rewardItem != null) { rewardItem.sprite = rewardSprites[0]; }
			if (textReward.textMesh != null) { textReward.textMesh.text = challengeRewards[slotID[challengeSelection]].ToString();	}
			rewardCheckmark.SetActive(false);
		} else {
			// Not cleared yet: the full reward is shown. Cleared: a quarter of it, by integer
			// division. Capsule sprites are offset by 1 because sprite 0 is used above, and the
			// capsule checkmark shows once timeCapsules for that ID is above 1.
			if (FPSaveManager.challengeRecord[slotID[challengeSelection]+challengeIDOffset] <= 0) {
				int c = challengeSelection;
				if (timeCapsuleID[c] > -1) {
					if (rewardItem != null) { 
						rewardItem.sprite = rewardSprites[timeCapsuleID[c]+1]; 
						if (FPSaveManager.timeCapsules[timeCapsuleID[c]] > 1) {
							rewardCheckmark.SetActive(true);
						} else {
							rewardCheckmark.SetActive(false);
						}
					}
				} else {
					if (rewardItem != null) { rewardItem.sprite = null; rewardCheckmark.SetActive(false);}
				}
				if (textReward.textMesh != null) { textReward.textMesh.text = challengeRewards[slotID[challengeSelection]].ToString();	}
			} else {
				int c = challengeSelection;
				if (timeCapsuleID[c] > -1) {
					if (rewardItem != null) { 
						rewardItem.sprite = rewardSprites[timeCapsuleID[c]+1]; 
						if (FPSaveManager.timeCapsules[timeCapsuleID[c]] > 1) {
							rewardCheckmark.SetActive(true);
						} else {
							rewardCheckmark.SetActive(false);
						}
					}
				} else {
					if (rewardItem != null) { rewardItem.sprite = null; rewardCheckmark.SetActive(false);}
				}
				if (textReward.textMesh != null) { textReward.textMesh.text = (challengeRewards[slotID[challengeSelection]]/4).ToString(); }
			}
		}
		
		// With a local record label, two raw record values are shown, the second from three
		// entries further on. Otherwise the single record is formatted as a time.
		if (textRecordLocal != null) {
			textRecord.textMesh.text = FPSaveManager.challengeRecord[slotID[challengeSelection]+challengeIDOffset].ToString();
			textRecordLocal.textMesh.text = FPSaveManager.challengeRecord[slotID[challengeSelection]+challengeIDOffset+3].ToString();
		} else {
			textRecord.textMesh.text = FPStage.TimeToString(FPSaveManager.challengeRecord[slotID[challengeSelection]+challengeIDOffset]);
		}
		
		// Up and down wrap around the shown entries.
		if (FPStage.menuInput.up) {
			challengeSelection--;
			if (challengeSelection < 0) {
				challengeSelection += totalSlots;
			}
			FPAudio.PlayMenuSfx(FPAudio.SFX_MOVE);
		} else if (FPStage.menuInput.down) {
			challengeSelection++;
			if (challengeSelection >= totalSlots) {
				challengeSelection -= totalSlots;
			}
			FPAudio.PlayMenuSfx(FPAudio.SFX_MOVE);
		} else if (FPStage.menuInput.right) {
			// Right enters the options only for unlocked entries and hides objectsToHide. Confirm
			// below also enters, but leaves them visible.
			if (challengeUnlocked[slotID[challengeSelection]]) {
				for (int i = 0; i < objectsToHide.Length; i++) {
					objectsToHide[i].SetActive(false);
				}
				state = State_Options;
				menuSelection = 0;
				listTargetX -= 16;
				infoTargetX -= 16;
				FPAudio.PlayMenuSfx(FPAudio.SFX_MOVE);
			}
		} else if (FPStage.menuInput.confirm) {
			if (challengeUnlocked[slotID[challengeSelection]]) {
				state = State_Options;
				menuSelection = 0;
				listTargetX -= 16;
				infoTargetX -= 16;
				FPAudio.PlayMenuSfx(FPAudio.SFX_SELECT);
			}
		} else if (FPStage.menuInput.cancel) {
			menuPosition = new Vector2(0,-360);
			genericTimer = 0;
			state = State_Exit;
		}
		
		UpdateMenuPosition();
	}
	
	void State_Options()
	{
		UpdateChallengeListPosition();
		
		if (FPStage.menuInput.up) {
			menuSelection--;
			if (menuSelection < 0)
				menuSelection += buttonCount;
			FPAudio.PlayMenuSfx(FPAudio.SFX_MOVE);
		} else if (FPStage.menuInput.down) {
			menuSelection++;
			if (menuSelection >= buttonCount)
				menuSelection -= buttonCount;
			FPAudio.PlayMenuSfx(FPAudio.SFX_MOVE);
		} else if (FPStage.menuInput.left || FPStage.menuInput.cancel) {
			// Going back re-shows objectsToHide, whichever way the options were entered.
			for (int i = 0; i < objectsToHide.Length; i++) {
				objectsToHide[i].SetActive(true);
			}
			state = State_Challenge;
			listTargetX += 16;
			infoTargetX += 16;
			FPAudio.PlayMenuSfx(FPAudio.SFX_MOVE);
		} else if (menuSelection == 0 && FPStage.menuInput.confirm) {
			// Option 0 starts the countdown to load the challenge; option 1 leaves the menu the
			// same way cancel does.
			genericTimer = 0;
			state = State_Transition;
			FPAudio.PlayMenuSfx(FPAudio.SFX_SELECT);
			FPAudio.FadeMusic(0.03f);
		} else if (menuSelection == 1 && FPStage.menuInput.confirm) {
			FPAudio.PlayMenuSfx(FPAudio.SFX_SELECT);
			menuPosition = new Vector2(0,-360);
			genericTimer = 0;
			state = State_Exit;
		}
		
		UpdateMenuPosition();
	}
	
	void State_Transition()
	{
		// Waits 30 units of FPStage.deltaTime, clearing the checkpoint each frame, then wipes to
		// the entry's scene and disables the component so the load starts only once.
		if (genericTimer < 30) {
			genericTimer += FPStage.deltaTime;
			FPStage.checkpointEnabled = false;
			FPStage.checkpointPos = new Vector2(0,0);
		} else {
			FPScreenTransition st = GameObject.Find("Screen Transition").GetComponent<FPScreenTransition>();
			st.transitionType = FPTransitionTypes.WIPE;
			st.transitionSpeed = 48;
			st.sceneToLoad = challengeScene[slotID[challengeSelection]];
			st.SetTransitionColor(0,0,0);
			st.BeginTransition();
			
			FPAudio.PlayMenuSfx(FPAudio.SFX_NEXT);
			FPSaveManager.currentArenaChallenge = challengeSpawnID[slotID[challengeSelection]];
			
			enabled = false;
		}

		UpdateMenuPosition();
	}
	
	void State_Exit()
	{
		// The selection is reset so the list and highlight ease back to the top while the menu
		// slides off, and the object is destroyed once the timer passes 30.
		challengeSelection = 0;
		UpdateChallengeListPosition();
		
		genericTimer += FPStage.deltaTime;
		if (genericTimer > 30) {
			Destroy(gameObject);
		}
		
		UpdateMenuPosition();
	}
}
