using System;
using System.IO;
using UnityEngine;
using Rewired;

public class MenuFile : MonoBehaviour {
	public FPObjectState state;
	
	[Header ("Prefabs")]
	public MenuCursor cursor;					// Menu cursor object
	public MenuOption[] menuOptions;			// The menu buttons
	public MenuText deleteText;
	public GameObject pfSliderBar;
	public MenuText pfSliderText;
	public GameObject fileParent;				// Parent object for file display
	public MenuFilePanel[] files;				// The file display panels
	public FPHudDigit[] characterIcons;
	public GameObject[] clearIcons;
	public FPHudDigit pfPowerupIcon;
	bool[] setForDeletion;
	
	[Header ("Menus")]
	public MenuGameMode gameModeMenu;
	public MenuCharacterSelect characterMenu;
	public MenuTutorialPrompt tutorialPromptMenu;
	
	[HideInInspector]
	public GameObject targetMenu;				// Menu to spawn after confirming an option
	
	// Debug variables
	[Header ("Debug")]
	public bool debug = false;
	public float debugVersionID;
	public FPGameMode debugGameMode;
	public FPCharacterID debugCharacter;
	public int debugTotalCrystals = 0;
	public int debugTotalGoldGems = 0;
	public int[] debugTimeRecord;
	public int[] debugChallengeRecord;
	public byte[] debugTimeCapsules;
	public float debugPlayTime = 0.0f;
	public byte debugItemSlotExpansionLevel = 0x00;
	public byte debugPotionSlotExpansionLevel = 0x00;
	public FPItemSet[] debugItemSets;
	public int debugActiveItemSet = 0;
	public byte debugGameClear = 0;
	
	int menuSelection;					// Current menu selection index
	int buttonCount;					// Number of buttons in the menu
	float genericTimer;					// Generic timer variable
	int fileSelection = 1;				// Current file selection index
	bool newGameMenu = false;			// Switch to true if coming back from an interrupted new game
	
	void Start () {
		// Get button count
		buttonCount = menuOptions.Length;
		
		// Reset variables
		menuSelection = 0;
		
		// Setup file array
		setForDeletion = new bool[files.Length];
		
		// Iterate through clear icons
		for (int i = 0; i < clearIcons.Length; i++) {
			// Get the gameobject's SuperTextMesh component
			SuperTextMesh thisSTM = clearIcons [i].GetComponent <SuperTextMesh> ();
			if (thisSTM != null) {
				// Set main superTextMesh's sorting order
				thisSTM.r.sortingOrder = 11;
				
				// Set sorting order of all childed superTextMeshes
				for (int j = 0; j < clearIcons [i].transform.childCount; j++) {
					// Get the SuperTextMesh from the childed gameobject
					Transform child = clearIcons [i].transform.GetChild (j);
					thisSTM = child.GetComponent <SuperTextMesh> ();
					if (thisSTM != null) {
						thisSTM.r.sortingOrder = 11;
					}
				}
			}
		}
		
		// Load basic file information from save files
		LoadFiles ();
		
		// Start current state
		state = State_Main;
	}
	
	void LoadFiles () {
		// Check all file slots
		for (int i = 0; i < files.Length; i++) {
			// Make sure the file element is not empty
			if (files [i] != null) {
				// Get Information from the save file
				GetFileInfo (i + 1);
			}
		}
	}
	
	public void GetFileInfo (int fileSlot) {
		// Reset local variables
		float versionID = 0.0f;
		FPGameMode gameMode = FPGameMode.ADVENTURE;
		// Defaults used when no save exists or loading throws; only shown when retrievedValues is
		// set.
		FPCharacterID character = FPCharacterID.LILAC;
		int totalCrystals = 0;
		int totalGoldGems = 0;
		int[] timeRecord = new int[40];
		int[] challengeRecord = new int[40];
		byte[] timeCapsules = new byte[13];
		double playTime = 0;
		byte itemSlotExpansionLevel = 0;					// Number of expanded item slots
		byte potionSlotExpansionLevel = 0;					// Number of expanded potion slots
		FPItemSet[] itemSets = new FPItemSet[4];			// Sets of equipped item configs
		int activeItemSet = 0;								// Current item set
		byte gameClear = 0;
		
		// Current date and time (used as the file date for debug data)
		DateTime currentDateTime;
		bool gotDateTime;
		bool gotLocalTimeZone;
		// Both out flags are tested true before the date parts are used; when a flag is false the
		// matching parts stay -1 and the panel shows "????/??/??" or omits the time.
		currentDateTime = FPCommon.GetCurrentDateTime (out gotDateTime, out gotLocalTimeZone);
		
		// Create Y/M/D variables for references in display
		int int_Y = gotDateTime? currentDateTime.Year : -1;
		int int_M = gotDateTime? currentDateTime.Month : -1;
		int int_D = gotDateTime? currentDateTime.Day : -1;
		// Hour, minute and second need both flags; the date alone needs only gotDateTime.
		int int_H = (gotDateTime && gotLocalTimeZone)? currentDateTime.Hour : -1;
		int int_m = (gotDateTime && gotLocalTimeZone)? currentDateTime.Minute : -1;
		int int_s = (gotDateTime && gotLocalTimeZone)? currentDateTime.Second : -1;
		
		// Load method retrievers
		bool useErrorIndicator = false;
		bool retrievedValues = false;
		
		// These variables shouldn't need to be reset
		if (debug) {
			// The debug flag is cleared on the first call, so debug values can fill slot 1 at most
			// once per menu, and LoadFiles reaches slot 1 before any other slot.
			debug = false;
		}
		
		// Slot numbers are 1-based, so slot 1 reads "<persistentDataPath>/1.json".
		if (File.Exists (Application.persistentDataPath + "/" + fileSlot + ".json")) {
			// Attempt to load the file normally
			try {
				string data = string.Empty;
				using (StreamReader sr = new StreamReader (Application.persistentDataPath + "/" + fileSlot + ".json")) {
					data = sr.ReadToEnd ();
				}
				// Fields absent from the JSON keep the PlayerData defaults; a null array here
				// would throw further down, outside this try block.
				PlayerData playerData = JsonUtility.FromJson <PlayerData> (data);
				
				// Version ID
				versionID = playerData.versionID;
				// Game mode
				gameMode = playerData.gameMode;
				// Character
				character = playerData.character;
				// Total number of collected crystals
				totalCrystals = playerData.totalCrystals;
				// Total number of collected gold gems
				totalGoldGems = playerData.totalGoldGems;
				// Unlocked time capsules
				timeCapsules = playerData.timeCapsules;
				// Stage clear time record
				timeRecord = playerData.timeRecord;
				// Stage challenge mode time record
				challengeRecord = playerData.challengeRecord;
				// File play time
				playTime = playerData.playTime;
				// Item slot expansion level
				itemSlotExpansionLevel = playerData.itemSlotExpansionLevel;
				// Potion slot expansion level
				potionSlotExpansionLevel = playerData.potionSlotExpansionLevel;
				// Sets of equipped item configs
				itemSets = playerData.itemSets;
				activeItemSet = playerData.activeItemSet;
				// File date (if it doesn't exist, int_Y, int_M and int_D will get read as -1)
				int_Y = playerData.fileDateYear;
				int_M = playerData.fileDateMonth;
				int_D = playerData.fileDateDay;
				int_H = playerData.fileDateHour;
				int_m = playerData.fileDateMinute;
				int_s = playerData.fileDateSecond;
				
				// Game clear flag
				gameClear = playerData.storyFlag [0x2E];
				
				// Set load status
				retrievedValues = true;
			} catch (Exception e) {
				Debug.LogError (String.Format ("An exception of type '{0}' has been caught!\nMessage: {1}\nStack Trace: {2}", e.GetType ().Name, e.Message, e.StackTrace));
				// An exception was caught! Check for error indicator file anyway, just in case
				retrievedValues = false;
				// On an exception the panel is switched to the error display rather than left as
				// an empty slot.
				useErrorIndicator = true;
			}
		} else if (fileSlot == 1 && debug) {
			// Set load status
			retrievedValues = true;
			
			// Assume default debug values
			versionID = debugVersionID;
			gameMode = debugGameMode;
			character = debugCharacter;
			totalCrystals = debugTotalCrystals;
			totalGoldGems = debugTotalGoldGems;
			timeRecord = debugTimeRecord;
			challengeRecord = debugChallengeRecord;
			timeCapsules = debugTimeCapsules;
			playTime = debugPlayTime;
			itemSlotExpansionLevel = debugItemSlotExpansionLevel;
			potionSlotExpansionLevel = debugPotionSlotExpansionLevel;
			itemSets = debugItemSets;
			activeItemSet = debugActiveItemSet;
			// Debug data has no stored file date, so the current date and time are used, under the
			// same flag rules as above.
			int_Y = gotDateTime? currentDateTime.Year : -1;
			int_M = gotDateTime? currentDateTime.Month : -1;
			int_D = gotDateTime? currentDateTime.Day : -1;
			int_H = (gotDateTime && gotLocalTimeZone)? currentDateTime.Hour : -1;
			int_m = (gotDateTime && gotLocalTimeZone)? currentDateTime.Minute : -1;
			int_s = (gotDateTime && gotLocalTimeZone)? currentDateTime.Second : -1;
			gameClear = debugGameClear;
		}
		
		// Check if values were successfully loaded
		if (retrievedValues) {
			// Get file panel set
			MenuFilePanel thisFile = files [fileSlot - 1];
			
			// Convert 'OFF' to file
			thisFile.off.SetActive (false);
			thisFile.on.SetActive (true);
			
			// Game mode text
			thisFile.mode = gameMode;
			if (gameMode == FPGameMode.ADVENTURE) {
				thisFile.gameMode.GetComponent <TextMesh> ().text = "Adventure";
			} else if (gameMode == FPGameMode.CLASSIC) {
				thisFile.gameMode.GetComponent <TextMesh> ().text = "Classic";
			}
			
			// Character portrait
			thisFile.pfCharacterPortrait.SetDigitValue ((int) character);
			
			// Play time
			thisFile.playTime.GetComponent <TextMesh> ().text = PlayTimeToString (playTime);
			
			// Crystals
			thisFile.crystals.GetComponent <TextMesh> ().text = totalCrystals.ToString ();
			
			// Gold Gems
			thisFile.goldGems.GetComponent <TextMesh> ().text = totalGoldGems.ToString ();
			
			// Star Cards
			int starCards = 0;
			// Starts at 1, so timeRecord[0] never counts toward star cards.
			for (int i = 1; i < timeRecord.Length; i++) {
				if (timeRecord [i] > 0) {
					starCards ++;
				}
			}
			// challengeRecord[4] counts for one extra card, so it needs at least 5 entries.
			if (challengeRecord [4] > 0) {
				starCards ++;
			}
			thisFile.starCards.GetComponent <TextMesh> ().text = starCards.ToString ();
			
			// Time Capsules
			int capsules = 0;
			for (int i = 0; i < timeCapsules.Length; i++) {
				if (timeCapsules [i] > 0) {
					capsules ++;
				}
			}
			thisFile.timeCapsules.GetComponent <TextMesh> ().text = capsules.ToString ();
			
			// Show item boxes in use
			int slots = FPSaveManager.GetItemSlots(itemSlotExpansionLevel);
			// The first two item boxes are always visible; this only turns on the expanded ones,
			// up to the slot count for this expansion level.
			for (int i = 2; i < slots; i++) {
				thisFile.pfItemBox [i].SetActive (true);
			}
			
			// Equipped items
			// Get the current item set
			for (int i = 0; i < thisFile.itemIcon.Length; i++) {
				// Set positioning and other attributes
				thisFile.itemIcon [i] = Instantiate (pfPowerupIcon);
				thisFile.itemIcon [i].transform.parent = files [fileSlot - 1].transform;
				// The z offset of -1 places the icon in front of its box.
				Vector3 itemOffset = new Vector3 (0, 0, -1f);
				thisFile.itemIcon [i].transform.position = thisFile.pfItemBox [i].transform.position + itemOffset;
				thisFile.itemIcon [i].SetDigitValue ((int) itemSets [activeItemSet].powerups [i]);
				// The sprite is set straight from digitFrames so it shows at once, without waiting
				// for the digit to refresh.
				thisFile.itemIcon [i].GetComponent <SpriteRenderer> ().sprite = thisFile.itemIcon [i].digitFrames [thisFile.itemIcon [i].digitValue];
				thisFile.itemIcon [i].GetComponent <SpriteRenderer> ().sortingOrder = 10;
			}
			
			// Active potions
			DrawPotion (thisFile, itemSets [activeItemSet].activePotions, itemSets, activeItemSet);
			
			// File date
			bool validDate = int_Y >= 0 && int_M >= 0 && int_D >= 0;
			bool validTime = int_H >= 0 && int_m >= 0 && int_s >= 0;
			if (validDate) {
				if (validTime) {
					// Example: 2019/3/7 4:05'09. Only the time parts are zero-padded.
					thisFile.fileDate.GetComponent <TextMesh> ().text = String.Format ("{0}/{1}/{2} {3}:{4}'{5}",
						int_Y.ToString (),
						int_M.ToString (),
						int_D.ToString (),
						
						int_H.ToString ("00"),
						int_m.ToString ("00"),
						int_s.ToString ("00")
					);
				} else {
					thisFile.fileDate.GetComponent <TextMesh> ().text = String.Format ("{0}/{1}/{2}",
						int_Y.ToString (),
						int_M.ToString (),
						int_D.ToString ()
					);
				}
			} else {
				thisFile.fileDate.GetComponent <TextMesh> ().text = "????/??/??";
			}
			
			// Character icons in the bottom-right
			characterIcons [fileSlot - 1].SetDigitValue ((int) character + 1);
			
			// Clear icon
			if (gameClear > 0) {
				clearIcons [fileSlot - 1].SetActive (true);
			} else {
				clearIcons [fileSlot - 1].SetActive (false);
			}
		} else if (useErrorIndicator) {
			// Get file panel set
			MenuFilePanel thisFile = files [fileSlot - 1];
			
			// Turn the save file into an error indicator
			thisFile.off.SetActive (false);
			thisFile.error.SetActive (true);
		}
	}
	
	public string PlayTimeToString (double t) {
		// 215999999 s is just under 60000 hours; the display caps at 999:59'59+.
		if (t >= 215999999d) {
			return "999:59'59+";
		}
		// t is in 1/60 units. Example: t = 226800 gives 226800/216000 = 1 h, 226800/3600 = 63 % 60
		// = 03 min, 226800/60 = 3780 % 60 = 00 s, so "1:03'00".
		return ((int) (t / (60d * 3600))) + ":" + (((int) (t / (60d * 60))) % 60).ToString ("00") + "'"  + (((int) (t / 60d)) % 60).ToString ("00");
	}
	
	/// <summary>
	/// The bottle argument is unused; the potions are read again from itemSets[activeItemSet].
	/// </summary>
	void DrawPotion (MenuFilePanel f, byte[] bottle, FPItemSet[] itemSets, int activeItemSet) {
		// Draw potion using common method
		FPSaveManager.DrawPotion (itemSets [activeItemSet].powerups, itemSets [activeItemSet].activePotions, f.potionSlot, f.bottleRenderer, f.spriteBottle, f.spriteBottom, f.spriteMiddle, f.spriteTop);
	}
	
	public void ResetMenuPosition () {
		for (int i = 0; i < buttonCount; i++) {
			// Calculate original (unscrolled) position
			float x = menuOptions [i].start.x;
			float y = menuOptions [i].start.y;
			float z = menuOptions [i].transform.position.z;
			menuOptions [i].transform.position = new Vector3 (x, y, z);
		}
	}
	
	void UpdateMenuPosition () {
		// Each frame moves 1/frameSmoothing of the remaining distance toward the target, an
		// exponential ease scaled by the frame rate.
		float frameSmoothing = 5f * FPStage.frameScale;
		// Iterate through menu buttons
		for (int i = 0; i < buttonCount; i ++) {
			if (i == menuSelection) {
				// SLIDE OPTION
				cursor.transform.position = new Vector3 (menuOptions [i].transform.position.x - 32f, menuOptions [i].transform.position.y, menuOptions [i].transform.position.z);
				menuOptions [i].selected = true;
			} else {
				menuOptions [i].selected = false;
			}
		}
		
		// Update file slider
		fileParent.transform.position = new Vector3 (((fileParent.transform.position.x * (frameSmoothing - 1)) + ((fileSelection - 1) * -496)) / frameSmoothing, fileParent.transform.position.y, fileParent.transform.position.z);
		
		// Scroll menu towards neutral position
		transform.position = new Vector3 (transform.position.x, transform.position.y * (frameSmoothing - 1) / frameSmoothing, transform.position.z);
	}
	
	public void Undo () {
		// Sorting order 8 is the normal panel layer; 18 is used while the panel is marked for
		// deletion.
		setForDeletion [fileSelection - 1] = false;
		files [fileSelection - 1].off.SetActive (false);
		files [fileSelection - 1].GetComponent <SpriteRenderer> ().sortingOrder = 8;
		// Called once the new game has started, so its file is kept.
		newGameMenu = false;
	}
	
	// Update is called once per frame
	void Update () {
		// Check if the game isn't paused, and if another menu isn't open
		if (FPStage.state != FPStageState.STATE_PAUSED && state != State_WaitForMenu) {
			// Get Menu Input
			FPStage.UpdateMenuInput (false);
		}
		
		// State machine
		if (FPStage.objectsRegistered && state != null) {
			state ();
		}
	}
	
	void State_Main () {
		// Get SLIDE input
		if (FPStage.menuInput.up) {
			menuSelection --;
			if (menuSelection < 0) {
				menuSelection += buttonCount;
			}
			FPAudio.PlayMenuSfx (FPAudio.SFX_MOVE);
		} else if (FPStage.menuInput.down) {
			menuSelection ++;
			if (menuSelection >= buttonCount) {
				menuSelection -= buttonCount;
			}
			FPAudio.PlayMenuSfx (FPAudio.SFX_MOVE);
		} else if (FPStage.menuInput.cancel && menuSelection < buttonCount - 1) {
			menuSelection = buttonCount - 1;
			genericTimer = 10f;
			FPAudio.PlayMenuSfx (FPAudio.SFX_MOVE);
		}
		
		if (menuSelection == 0) {
			if (FPStage.menuInput.left) {
				fileSelection --;
				if (fileSelection < 1) {
					fileSelection = files.Length;
				}
				FPAudio.PlayMenuSfx (FPAudio.SFX_MOVE);
				cursor.Refresh (20f);
			} else if (FPStage.menuInput.right) {
				fileSelection ++;
				if (fileSelection > files.Length) {
					fileSelection = 1;
				}
				FPAudio.PlayMenuSfx (FPAudio.SFX_MOVE);
				cursor.Refresh (20f);
			}
		}
		
		// Update button lock states
		menuOptions [0].locked = files [fileSelection - 1].error.activeSelf;
		if (!files [fileSelection - 1].on.activeSelf && !files [fileSelection - 1].error.activeSelf) {
			menuOptions [1].locked = true;
		} else {
			menuOptions [1].locked = false;
		}
		
		// Update delete text
		if (setForDeletion [fileSelection - 1]) {
			deleteText.textMesh.text = deleteText.paragraph [1];
		} else {
			deleteText.textMesh.text = deleteText.paragraph [0];
		}
		
		// Update slider
		pfSliderBar.transform.localPosition = new Vector3 (128f + (fileSelection * 24f), 0, -1f);
		pfSliderText.textMesh.text = "File " + fileSelection;
		
		// Timer
		if (genericTimer > 0) {
			genericTimer -= FPStage.deltaTime;
		}
		else if (FPStage.menuInput.confirm && menuSelection == 0) {
			// "off" is the empty or marked-for-deletion look, so a slot marked for deletion starts
			// a new game instead of loading.
			if (!files [fileSelection - 1].off.activeSelf && !files [fileSelection - 1].error.activeSelf) {
				// INITIATE SLIDE TOWARDS START
				FPSaveManager.fileSlot = (byte) fileSelection;
				// fileSlot is set before loading so later saves go to the same slot.
				FPSaveManager.LoadFromFile (fileSelection);
				
				// Go on to launch the game
				genericTimer = 0.0f;
				state = State_Transition;
				cursor.optionSelected = true;
				FPAudio.PlayMenuSfx (FPAudio.SFX_SELECT);
				FPAudio.FadeMusic (0.03f);
			} else if (!files [fileSelection - 1].error.activeSelf) {
				// Create clean save file
				FPSaveManager.NewGame ((byte) fileSelection);
				// Tells State_WaitForMenu to delete the fresh file if the spawned menu closes
				// without starting the game.
				newGameMenu = true;
				
				// Show game mode window if the badge is unlocked, otherwise go straight to character select
				genericTimer = 0.0f;
				if (FPSaveManager.badges [FPSaveManager.BADGE_CLASSICUNLOCK] > 0) {
					targetMenu = Instantiate (gameModeMenu.gameObject);
				} else {
					targetMenu = Instantiate (characterMenu.gameObject);
				}
				
				// Proceed into character select
				state = State_WaitForMenu;
				cursor.optionSelected = true;
				
				// Play confirm SFX
				FPAudio.PlayMenuSfx (FPAudio.SFX_SELECT);
			}
		} else if (FPStage.menuInput.confirm && menuSelection == 1 && !menuOptions [1].locked) {
			if (!setForDeletion [fileSelection - 1]) {
				// CONVERT FILE TO DELETION
				setForDeletion [fileSelection - 1] = true;
				files [fileSelection - 1].off.SetActive (true);
				files [fileSelection - 1].GetComponent <SpriteRenderer> ().sortingOrder = 18;
			} else {
				// INITIATE SLIDE BACK TO DEFAULT
				setForDeletion [fileSelection - 1] = false;
				files [fileSelection - 1].off.SetActive (false);
				files [fileSelection - 1].GetComponent <SpriteRenderer> ().sortingOrder = 8;
			}
			FPAudio.PlayMenuSfx (FPAudio.SFX_SELECT);
		} else if (menuSelection == buttonCount - 1) {	// Return to title
			if (FPStage.menuInput.confirm || FPStage.menuInput.cancel) {
				// Iterate through setForDeletion array
				for (int i = 0; i < setForDeletion.Length; i++) {
					if (setForDeletion [i]) {
						FPSaveManager.DeleteFile (i + 1);
					}
				}
				
				// Destroy this menu object
				Destroy (gameObject);
				
				// Play confirm SFX
				FPAudio.PlayMenuSfx (FPAudio.SFX_SELECT);
			}
		}
		
		// Update menu positioning
		UpdateMenuPosition ();
	}
	
	void State_Transition () {
		// About 30 frames of easing before the scene change, while the music fades.
		if (genericTimer < 30f) {
			genericTimer += FPStage.deltaTime;
			UpdateMenuPosition ();
		} else {
			// Get target action
			if (FPSaveManager.timeRecord [1] <= 0) {
				// Reset timer
				genericTimer = 0;
				// The first stage has no time record, so assume the player hasn't completed it yet
				targetMenu = Instantiate (tutorialPromptMenu.gameObject);
				state = State_WaitForMenu;
			} else {
				// Prepare transition reference
				FPScreenTransition sTrans = GameObject.Find ("Screen Transition").GetComponent <FPScreenTransition> ();
				sTrans.transitionType = FPTransitionTypes.WIPE;
				sTrans.transitionSpeed = 48;
				if (files [fileSelection - 1].mode == FPGameMode.ADVENTURE) {
					// Check if the cutscene directly leading is unlocked to save time
					if (FPSaveManager.storyFlag [0x12] == 1 && FPSaveManager.timeRecord [0x0B] <= 0 && Application.CanStreamedLevelBeLoaded ("GlobeOpera1")) {
						FPSaveManager.lastEventScene = "Cutscene_RoyalPalace_Globe";
					}
					// Take into account continuing the event cutscene
					if (FPSaveManager.lastEventScene != string.Empty && Application.CanStreamedLevelBeLoaded (FPSaveManager.lastEventScene)) {
						sTrans.sceneToLoad = FPSaveManager.lastEventScene;
					} else {
						sTrans.sceneToLoad = "AdventureMenu";
					}
				} else {
					sTrans.sceneToLoad = "ClassicMenu";
				}
				// Just in case
				FPSaveManager.menuToLoad = 0;
				// Load scene!
				sTrans.SetTransitionColor (0, 0, 0);
				sTrans.BeginTransition ();
				FPAudio.PlayMenuSfx (FPAudio.SFX_NEXT);
				// Disabling stops Update, so the transition cannot begin a second time.
				this.enabled = false;
			}
		}
	}
	
	void State_WaitForMenu () {
		// Update menu movement
		float frameSmoothing = 5f * FPStage.frameScale;
		// Eases the menu toward y = 360, off screen, while the child menu is open.
		transform.position = new Vector3 (transform.position.x, ((transform.position.y * (frameSmoothing - 1)) + 360) / frameSmoothing, transform.position.z);
		
		// Wait for next menu to be destroyed
		if (targetMenu == null) {
			// Delete created save file if spawned menu is interrupted
			if (newGameMenu) {
				FPSaveManager.DeleteFile ((byte) fileSelection);
				files [fileSelection - 1].off.SetActive (true);
			} else {
				files [fileSelection - 1].off.SetActive (false);
			}
			
			// Re-Load files
			LoadFiles ();
			
			// Conclude process
			setForDeletion [fileSelection - 1] = false;
			files [fileSelection - 1].GetComponent <SpriteRenderer> ().sortingOrder = 8;
			state = State_Main;
			
			// Reset new game flag
			newGameMenu = false;
		}
	}
}

/// <summary>
/// One file slot's display. off, on and error are switched so that only one is shown at a time.
/// </summary>
public class MenuFilePanel : MonoBehaviour {
	
	[Header ("File Info")]
	public GameObject off;
	public GameObject on;				// File panel
	public GameObject error;			// Error message
	public MenuText gameMode;						// Game mode
	public MenuText playTime;						// Play time
	public MenuText crystals;						// Crystals
	public MenuText goldGems;						// Gold gems
	public MenuText starCards;						// Star cards
	public MenuText timeCapsules;					// Time Capsules
	public MenuText fileDate;
	
	[HideInInspector]
	public FPGameMode mode;
	
	[Header ("Items")]
	public FPHudDigit pfCharacterPortrait;
	public GameObject[] pfItemBox;
	/// <summary>
	/// Filled at runtime by MenuFile; its length sets how many equipped-item icons are drawn.
	/// </summary>
	public FPHudDigit[] itemIcon;
	
	[Header ("Potion Slot")]
	public SpriteRenderer[] potionSlot;
	public Sprite[] spriteBottom;
	public Sprite[] spriteMiddle;
	public Sprite[] spriteTop;
	public Sprite[] spriteBottle;
	public SpriteRenderer bottleRenderer;
}
