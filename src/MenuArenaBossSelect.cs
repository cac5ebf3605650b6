/*
 * Builds and runs an arena boss picker. Start walks the configured boss entries, keeps those whose
 * unlock rule passes, and packs them into consecutive slots on a three-column grid; each slot's
 * record index, spawn ID and scene go into parallel arrays indexed by slot. Each frame, Update
 * polls menu input and calls the current state delegate. State_Boss moves over the grid and fills
 * the info panel, State_Options chooses between the side options, State_Transition waits and then
 * starts a wipe to the chosen scene, and State_Exit slides the menu away before destroying it. The
 * states shift the panels' easing targets by 16 units on entering or leaving the options.
 */
using UnityEngine;

public class MenuArenaBossSelect : MonoBehaviour 
{
	public FPObjectState state;
	/// <summary>
	/// Subtracted from a challenge ID to give the label digit, e.g. ID 34 shows 4; that digit also
	/// picks the boss name paragraph in State_Boss.
	/// </summary>
	const int GLOBAL_BOSS_OFFSET = 30;
	
	public GameObject bossListPanel;
	public GameObject infoPanel;
	
	[Header("Prefabs")]
	public FPHudDigit pfBossLabel;
	public GameObject pfCheckmark;
	public MenuOption[] menuOptions;
	public MenuText pfAdditionalText;
	
	[Header("Info Panel")]
	public MenuText bossNames;
	public MenuText textDescription;
	public MenuText textReward;
	public MenuText textRecord;
	
	[Header("Boss Settings")]
	public bool debug = false;
	public int[] debugChallengeRecord;
	public bool dontAffectRecordOrder = false;
	public bool disableScrolling = false;
	/// <summary>
	/// These three arrays are parallel with bossSpawnID, whose length sets how many entries are
	/// scanned, so each must be at least that long. An unlock value of -1 always shows the entry;
	/// any other value indexes FPSaveManager.timeRecord.
	/// </summary>
	public int[] bossUnlockRequirement;
	public string[] bossScenes;
	public int[] bossSpawnID;
	/// <summary>
	/// Entry index i plus this offset is the challenge ID tested by the special cases below. It
	/// also indexes challengeRecord unless dontAffectRecordOrder is set. With 31, entry 0 is ID 31.
	/// </summary>
	public int challengeIDOffset = 31;
	
	int menuSelection;
	int buttonCount;
	
	public float bossPanelYOffset = -160;
	/// <summary>
	/// These arrays are sized to the entry count but filled only up to totalSlots. They are indexed
	/// by shown slot, not by config entry.
	/// </summary>
	FPHudDigit[] bossList;
	int[] slotID;
	int[] internalSpawnID;
	bool[] bossForeshadowed;
	string[] bossSlotSceneList;
	int totalSlots;
	int bossSelection;
	
	float listTargetX;
	float infoTargetX;
	
	float genericTimer;
	Vector2 menuPosition;
	
	void Start()
	{
		// Forcing this off means every debug branch below behaves as if debug were false.
		debug = false;
		
		if (debug) {
			FPSaveManager.challengeRecord = debugChallengeRecord;
		}
		
		bossList = new FPHudDigit[bossSpawnID.Length];
		slotID = new int[bossSpawnID.Length];
		internalSpawnID = new int[bossSpawnID.Length];
		bossForeshadowed = new bool[bossSpawnID.Length];
		bossSlotSceneList = new string[bossSpawnID.Length];
		for (int i = 0; i < bossList.Length; i++) {
			bool showSlot = false;
			if (bossUnlockRequirement[i] == -1 || debug) { 
				showSlot = true;
			} else if (FPSaveManager.timeRecord[bossUnlockRequirement[i]] > 0) { 
				showSlot = true;
			}
			
			// ID 41 stays hidden for Carol and bike Carol even when unlocked.
			if (i+challengeIDOffset == 41) {
				if (FPSaveManager.character == FPCharacterID.CAROL || FPSaveManager.character == FPCharacterID.BIKECAROL) {
					showSlot = false;
				}
			}
			
			// Each of IDs 32 to 35 is tied to one character. When playing that character while
			// timeRecord[4] is not positive, the shown slot becomes a silhouette that cannot be
			// chosen.
			if (showSlot && i+challengeIDOffset == 32 && FPSaveManager.character == FPCharacterID.LILAC && FPSaveManager.timeRecord[4] <= 0) {
				bossForeshadowed[totalSlots] = true;
			} else if (showSlot && i+challengeIDOffset == 33 && (FPSaveManager.character == FPCharacterID.CAROL || FPSaveManager.character == FPCharacterID.BIKECAROL) && FPSaveManager.timeRecord[4] <= 0) {
				bossForeshadowed[totalSlots] = true;
			} else if (showSlot && i+challengeIDOffset == 34 && FPSaveManager.character == FPCharacterID.MILLA && FPSaveManager.timeRecord[4] <= 0) {
				bossForeshadowed[totalSlots] = true;
			} else if (showSlot && i+challengeIDOffset == 35 && FPSaveManager.character == FPCharacterID.NEERA && FPSaveManager.timeRecord[4] <= 0) {
				bossForeshadowed[totalSlots] = true;
			}
			
			if (showSlot) {
				bossList[totalSlots] = Instantiate(pfBossLabel);
				bossList[totalSlots].transform.parent = bossListPanel.transform;
				float staggerY = 0;
				// Column is totalSlots % 3 (x 84, 164, 244) and row is totalSlots / 3 (80 lower
				// per row), with the middle column dropped 40. For example, slot 4 is column 1,
				// row 1, so x = 164 and y = -160 - 80 - 40 = -280.
				if (totalSlots % 3 == 1) { staggerY = -40; } 
				bossList[totalSlots].transform.localPosition = new Vector3(84 + ((totalSlots % 3)*80), bossPanelYOffset  - ((totalSlots / 3) * 80) + staggerY, 0);
				
				bossList[totalSlots].SetDigitValue(i+challengeIDOffset-GLOBAL_BOSS_OFFSET);
				// The current character's own ID shows digit 0 instead, so it also takes name
				// paragraph 0.
				if (i+challengeIDOffset == 32 && FPSaveManager.character == FPCharacterID.LILAC) {
					bossList[totalSlots].SetDigitValue(0);
				} else if (i+challengeIDOffset == 33 && (FPSaveManager.character == FPCharacterID.CAROL || FPSaveManager.character == FPCharacterID.BIKECAROL)) {
					bossList[totalSlots].SetDigitValue(0);
				} else if (i+challengeIDOffset == 34 && FPSaveManager.character == FPCharacterID.MILLA) {
					bossList[totalSlots].SetDigitValue(0);
				} else if (i+challengeIDOffset == 35 && FPSaveManager.character == FPCharacterID.NEERA) {
					bossList[totalSlots].SetDigitValue(0);
				}
				
				// Silhouettes are tinted black and get a blue outline at size 0;
				// UpdateBossListPosition shows the outline only while the slot is selected.
				if (bossForeshadowed[totalSlots] == true) {
					bossList[totalSlots].GetRenderer().color = new Color(0,0,0);
					bossList[totalSlots].GetRenderer().material = FPResources.material[FPResources.MATERIAL_OUTLINE];		
					SpriteOutline s = bossList[totalSlots].gameObject.AddComponent<SpriteOutline>();
					s.color = new Color(0/255f, 139/255f, 255/255f);
					s.outlineSize = 0;
				}
				
				// Until ID 36's requirement is met, a progress label is added under it.
				if (i+challengeIDOffset == 36 && !CheckAdditionalBossRequirements(36) && pfAdditionalText != null) {
					MenuText countdown = Instantiate(pfAdditionalText);
					countdown.transform.parent = bossList[totalSlots].transform;
					countdown.transform.localPosition = new Vector3(16, -18, 0);
					// This counts the same clears CheckAdditionalBossRequirements tests and skips
					// the entry tied to the current character. For Lilac, Carol, Milla or Neera
					// the count therefore tops out at 4.
					int cleared = 0;
					if (FPSaveManager.challengeRecord[31] > 0) { cleared++; }
					if (FPSaveManager.character != FPCharacterID.LILAC && FPSaveManager.challengeRecord[32] > 0) { cleared++; }
					if (FPSaveManager.character != FPCharacterID.CAROL && FPSaveManager.character != FPCharacterID.BIKECAROL && FPSaveManager.challengeRecord[33] > 0) { cleared++; }
					if (FPSaveManager.character != FPCharacterID.MILLA && FPSaveManager.challengeRecord[34] > 0) { cleared++; }
					if (FPSaveManager.character != FPCharacterID.NEERA && FPSaveManager.challengeRecord[35] > 0) { cleared++; }
					countdown.textMesh.text = (cleared.ToString())+"/4";
				}
				
				// Every shown slot gets a checkmark, but this code turns it on only when the
				// record for its index is positive.
				GameObject check = Instantiate(pfCheckmark);
				check.transform.parent = bossList[totalSlots].transform;
				check.transform.localPosition = new Vector3(12, -12, 0);
				// This index is stored in slotID, so reward, record and requirement lookups later
				// use the same entry it checks here.
				int recordID = i+challengeIDOffset;
				if (dontAffectRecordOrder == true) {
					recordID = bossSpawnID[i];
				}
				if (FPSaveManager.challengeRecord[recordID] > 0) {
					check.SetActive(true);
				}
				
				internalSpawnID[totalSlots] = bossSpawnID[i];
				bossSlotSceneList[totalSlots] = bossScenes[i];
				slotID[totalSlots] = recordID;
				
				totalSlots++;
			}
		}
		
		// The targets start at the panels' placed positions, and the options state shifts them by
		// 16.
		listTargetX = bossListPanel.transform.localPosition.x;
		infoTargetX = infoPanel.transform.localPosition.x;
		
		buttonCount = menuOptions.Length;
		menuSelection = 0;
		
		// State_Boss reads slot 0 right away, so at least one slot is expected to be shown.
		state = State_Boss;
	}
	
	void Update()
	{
		// Input is not polled while paused or during exit, so presses made while the menu leaves
		// are ignored.
		if (FPStage.state != FPStageState.STATE_PAUSED && state != State_Exit) {
			FPStage.UpdateMenuInput();
		}
		
		if (FPStage.objectsRegistered && state != null) {
			state();
		}
	}
	
	void UpdateMenuPosition()
	{
		// Each call covers 1/lerpDiv of the remaining gap. With frameScale 1, going from x 0
		// toward 100 moves to 20, then 36, and so on.
		float lerpDiv = 5 * FPStage.frameScale;
		
		for (int i = 0; i < buttonCount; i++) {
			// Options are highlighted only while in State_Options.
			if (state == State_Options && i == menuSelection) {
				menuOptions[i].selected = true;
			} else {
				menuOptions[i].selected = false;
			}
		}
		
		transform.position = new Vector3((transform.position.x*(lerpDiv-1)+menuPosition.x)/lerpDiv, (transform.position.y*(lerpDiv-1)+menuPosition.y)/lerpDiv, transform.position.z);
	}
	
	void UpdateBossListPosition()
	{
		float lerpDiv = 5 * FPStage.frameScale;
		
		// The list scrolls up 80 per grid row of the selection, e.g. selection 7 is row 2, giving
		// 160. Exit eases it back to 0.
		float targetY = 0;
		if (state == State_Exit) {
			targetY = 0;
		} else {
			if (disableScrolling == false) {
				targetY = (bossSelection / 3) * 80;
			}
		}
		
		bossListPanel.transform.localPosition = new Vector3((bossListPanel.transform.localPosition.x*(lerpDiv-1)+listTargetX)/lerpDiv, (bossListPanel.transform.localPosition.y*(lerpDiv-1)+targetY)/lerpDiv, bossListPanel.transform.localPosition.z);		
		infoPanel.transform.localPosition = new Vector3((infoPanel.transform.localPosition.x*(lerpDiv-1)+infoTargetX)/lerpDiv, infoPanel.transform.localPosition.y, infoPanel.transform.localPosition.z);
		
		// The selected slot is white when enterable and pale blue when its extra requirement
		// fails. Unselected slots are dimmer. Silhouettes keep their tint and only toggle the
		// outline.
		for (int i = 0; i < bossList.Length; i++) {
			if (bossList[i] != null) {
				if (bossSelection == i) {
					if (bossForeshadowed[i] == false) {
						if (CheckAdditionalBossRequirements(slotID[bossSelection])) {
							bossList[i].GetRenderer().color = new Color(1,1,1);
						} else {
							bossList[i].GetRenderer().color = new Color(0.75f,0.75f,1);
						}
					} else {
						bossList[i].GetComponent<SpriteOutline>().outlineSize = 1;
					}
				}
				else {
					if (bossForeshadowed[i] == false) {
						bossList[i].GetRenderer().color = new Color(0.5f,0.5f,0.75f);
					} else {						
						bossList[i].GetComponent<SpriteOutline>().outlineSize = 0;
					}
				}
			}
		}
	}	
	
	void State_Boss()
	{
		UpdateBossListPosition();
		
		if (bossForeshadowed[bossSelection] == false) {
			// The label digit is used as the name index, so the character's own slot reads
			// paragraph 0.
			int nameIndex = bossList[bossSelection].digitValue;
			bossNames.textMesh.text = FPStage.WrapText(bossNames.paragraph[nameIndex], 26);		
			textDescription.textMesh.text = textDescription.paragraph[0] + System.Environment.NewLine + FPSaveManager.GetBossHome(internalSpawnID[bossSelection]);
			// The full reward is shown before the first clear and a quarter after it, using
			// integer division: 1000 shows 250, 10 shows 2.
			if (FPSaveManager.challengeRecord[slotID[bossSelection]] <= 0) {
				textReward.textMesh.text = FPSaveManager.GetChallengeReward(slotID[bossSelection]).ToString();
			} else {
				textReward.textMesh.text = (FPSaveManager.GetChallengeReward(slotID[bossSelection])/4).ToString();
			}
		} else {
			bossNames.textMesh.text = FPStage.WrapText("? ? ?", 26);		
			textDescription.textMesh.text = string.Empty;
			textReward.textMesh.text = "???";
		}
		// The record is shown even for silhouettes.
		textRecord.textMesh.text = FPStage.TimeToString(FPSaveManager.challengeRecord[slotID[bossSelection]]);
		
		// Vertical moves apply only when there is more than one row.
		if (FPStage.menuInput.up && totalSlots > 3) {
			if (bossSelection >= 3) {
				bossSelection -= 3;
			} else {
				// Going up from the top row jumps to the last row, one column left. With 8 slots,
				// selection 2 gives 7. With 7 slots, selection 2 gives 7, which is out of range,
				// so it steps back a row to 4.
				bossSelection = ((totalSlots / 3) * 3) + (bossSelection - 1);
				if (bossSelection >= totalSlots) {
					bossSelection -= 3;
				}
			}
			FPAudio.PlayMenuSfx(FPAudio.SFX_MOVE);
		} else if (FPStage.menuInput.down && totalSlots > 3) {
			if (bossSelection < totalSlots-3) {
				bossSelection += 3;
			} else {
				// Going down from the last row lands on the top row, one column right: selection 7
				// gives 2, and 8 gives 0.
				bossSelection = (bossSelection + 1) % 3;
			}
			FPAudio.PlayMenuSfx(FPAudio.SFX_MOVE);
		} else if (FPStage.menuInput.right) {
			// Left and right step through slots in order and wrap across the whole list.
			bossSelection ++;
			if (bossSelection >= totalSlots) {
				bossSelection -= totalSlots;
			}
			FPAudio.PlayMenuSfx(FPAudio.SFX_MOVE);
		} else if (FPStage.menuInput.left) {
			bossSelection --;
			if (bossSelection < 0) {
				bossSelection += totalSlots;
			}
			FPAudio.PlayMenuSfx(FPAudio.SFX_MOVE);
		} else if (FPStage.menuInput.confirm && bossForeshadowed[bossSelection] == false && CheckAdditionalBossRequirements(slotID[bossSelection])) {
			state = State_Options;
			menuSelection = 0;
			listTargetX -= 16;
			infoTargetX -= 16;
			FPAudio.PlayMenuSfx(FPAudio.SFX_SELECT);
		} else if (FPStage.menuInput.cancel) {
			// The whole menu eases down toward y -360 while State_Exit counts down.
			menuPosition = new Vector2(0,-360);
			genericTimer = 0;
			state = State_Exit;
		}
		
		// Checked only if this frame did not change state, so the lock follows the slot now
		// selected.
		if (state == State_Boss) {
			if (bossForeshadowed[bossSelection] == false && CheckAdditionalBossRequirements(slotID[bossSelection])) {
				if (menuOptions[0].locked == true) { menuOptions[0].locked = false; }
			} else {
				if (menuOptions[0].locked == false) { menuOptions[0].locked = true; }
			}
		}
		
		UpdateMenuPosition();
	}
	
	void State_Options()
	{
		UpdateBossListPosition();
		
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
			state = State_Boss;
			listTargetX += 16;
			infoTargetX += 16;
			FPAudio.PlayMenuSfx(FPAudio.SFX_MOVE);
		} else if (menuSelection == 0 && FPStage.menuInput.confirm) {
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
		// Waits 30 units of FPStage.deltaTime, clearing the stage checkpoint each frame, before
		// loading.
		if (genericTimer < 30) {
			genericTimer += FPStage.deltaTime;
			FPStage.checkpointEnabled = false;
			FPStage.checkpointPos = new Vector2(0,0);
		} else {
			FPScreenTransition st = GameObject.Find("Screen Transition").GetComponent<FPScreenTransition>();
			st.transitionType = FPTransitionTypes.WIPE;
			st.transitionSpeed = 48;
			st.sceneToLoad = bossSlotSceneList[bossSelection];
			st.SetTransitionColor(0,0,0);
			st.BeginTransition();
			
			FPAudio.PlayMenuSfx(FPAudio.SFX_NEXT);
			// The arena challenge is set from the slot's spawn ID, not its record index.
			FPSaveManager.currentArenaChallenge = internalSpawnID[bossSelection];
			
			// Disabling the component stops Update, so the transition begins only once.
			enabled = false;
		}

		UpdateMenuPosition();
	}
	
	void State_Exit()
	{
		genericTimer += FPStage.deltaTime;
		// The menu keeps easing away until the timer passes 30, then the object is destroyed.
		if (genericTimer > 30) {
			Destroy(gameObject);
		}
		
		UpdateMenuPosition();
		UpdateBossListPosition();
	}
	
	/// <summary>
	/// Only ID 36 has an extra rule: ID 31 must be cleared, plus each of 32 to 35 except the one
	/// tied to the current character. Every other ID passes.
	/// </summary>
	bool CheckAdditionalBossRequirements(int bossSlotID)
	{		
		if (bossSlotID == 36) {
			if ((FPSaveManager.challengeRecord[31] > 0) 
			&& (FPSaveManager.character == FPCharacterID.LILAC || FPSaveManager.challengeRecord[32] > 0) 
			&& (FPSaveManager.character == FPCharacterID.CAROL || FPSaveManager.character == FPCharacterID.BIKECAROL || FPSaveManager.challengeRecord[33] > 0) 
			&& (FPSaveManager.character == FPCharacterID.MILLA || FPSaveManager.challengeRecord[34] > 0) 
			&& (FPSaveManager.character == FPCharacterID.NEERA || FPSaveManager.challengeRecord[35] > 0)) {
				return true;
			} else {
				return false;
			}
		}
		
		return true;
	}
}
