/*
 * Confirmation panel for a selected world map location: it offers a quick shop, starting the
 * location, editing the equipped item set, and closing. Start creates item icons from the active
 * item set and draws the potion. Update polls menu input and then runs the delegate held in
 * `state`. State_Main handles the cursor and choices, State_Dialog waits out an open dialog box,
 * and State_WaitForMenu parks until a spawned shop or item menu is destroyed. State_Transition
 * counts up, chooses a scene and starts a wipe. selectedStageID indexes every per-location array
 * here, so each must cover every ID the map can set.
 */
using System.Collections.Generic;
using Rewired;
using UnityEngine;
using UnityEngine.SceneManagement;

public class MenuWorldMapConfirm : MonoBehaviour
{
	public FPObjectState state;

	//Menu Objects
	public const int OPTION_QUICKSHOP = 0;
	/// <summary>
	/// Indices into menuOptions. Up/down cycles only from OPTION_START to the last option, leaving
	/// the quick shop at 0 reachable only with right. The last option, whatever buttonCount is,
	/// acts as the close entry.
	/// </summary>
	public const int OPTION_START = 1;
	public const int OPTION_ITEMS = 2;
	public const int OPTION_CANCEL = 3;
	[Header("Prefabs")]
	public MenuCursor cursor;
	public MenuOption[] menuOptions;
	/// <summary>
	/// Set from menuOptions.Length in Start; buttonCount - 1 is treated as the close option.
	/// </summary>
	int buttonCount;
	public PlayerDialog dialogBox;
	public GameObject hideFromDialog;

	/// <summary>
	/// Shared by two states. State_Main counts it down from 10 as an input lockout after cancel,
	/// and State_Transition counts it up to 30 before loading.
	/// </summary>
	float genericTimer;

	//Info
	[Header("Menu Info")]
	public GameObject stageInfo;
	public GameObject hubInfo;
	public MenuText stageName;
	public MenuText stageRecord;
	public MenuText stageDescription;
	public SpriteRenderer stageSprite;
	public MenuText hubName;


	//Items
	[Header("Items")]
	public FPHudDigit pfCharacterPortrait;
	public GameObject[] pfItemBox;
	public FPHudDigit[] itemIcon;

	//Potion
	[Header("Potion Slot")]
	public SpriteRenderer[] potionSlot;
	public Sprite[] spriteBottom;
	public Sprite[] spriteMiddle;
	public Sprite[] spriteTop;
	public Sprite[] spriteBottle;
	public SpriteRenderer bottleRenderer;

	//Stage List
	[Header("Stage List")]
	public Sprite[] stageIcon;
	/// <summary>
	/// Indexed by selectedStageID for stage locations. On a first visit outside classic mode, a
	/// non-empty cutsceneToLoad entry is loaded instead.
	/// </summary>
	public string[] sceneToLoad;
	public string[] cutsceneToLoad;

	//Hub List
	[Header("Hub List")]
	public Sprite[] hubIcon;
	/// <summary>
	/// An entry equal to "Tutorial1" is replaced at load time by a per-character tutorial scene.
	/// </summary>
	public string[] hubSceneToLoad;

	/// <summary>
	/// The hub ID that loads one of the three arena scenes below, chosen by game mode and
	/// challengeRecord[4].
	/// </summary>
	public int arenaID;
	public string arenaSceneAdventure;
	public string arenaSceneClassic;
	public string arenaSceneClassicIncomplete;

	//Debug
	[Header("Debug")]
	public bool debugItems = false;
	public bool debugStages = false;

	/// <summary>
	/// Written into the active item set only when debugItems is true.
	/// </summary>
	public FPPowerup[] powerups;
	public byte[] potions;
	public int selectedStageID;
	public int selectedStageStoryFlag;

	public FPMapLocationType selectedStageType;

	[HideInInspector]
	public int menuSelection = OPTION_START;
	/// <summary>
	/// Remembers the option held before jumping right to the quick shop, so pressing left returns
	/// there.
	/// </summary>
	int lastOption = OPTION_START;


	[Header("Menus")]
	public MenuItemSet menuItems;
	public MenuShop menuShop;

	/// <summary>
	/// Menu spawned from this one. State_WaitForMenu polls it and resumes State_Main once it has
	/// been destroyed.
	/// </summary>
	[HideInInspector]
	public GameObject targetMenu;

	[HideInInspector]
	public MenuText targetLocation;
	/// <summary>
	/// When assigned, choosing Start sets its newMusic to false and its swapTimer to 120.
	/// </summary>
	[HideInInspector]
	public MenuClassic classicMenu;

	[Header("Shopkeepers")]
	public GameObject[] shopMenus;
	public FPHubNPC[] shopkeepers;
	/// <summary>
	/// Per hub ID, an index into FPSaveManager.storyFlag. That flag must be above zero for the
	/// quick shop to open.
	/// </summary>
	public int[] shopStoryFlagRequirement;

	//Initialize
	void Start()
	{
		//Debug
		debugItems = false;
		debugStages = false;

		FPSaveManager.SanitizeItemSets();

		if (debugItems)
		{
			FPSaveManager.itemSets[FPSaveManager.activeItemSet].powerups = powerups;
			FPSaveManager.itemSets[FPSaveManager.activeItemSet].activePotions = potions;
		}
		
		//Count Buttons
		buttonCount = menuOptions.Length;

		//Create Items
		for (int i = 0; i < itemIcon.Length; i++)
		{
			// Replaces each prefab reference with a new instance parented to this menu, so
			// DrawItems later updates the instances. Each one sits 1 unit nearer the camera on z
			// than its matching item box. pfItemBox and the active powerups array need at least
			// itemIcon.Length entries.
			itemIcon[i] = GameObject.Instantiate(itemIcon[i]);
			itemIcon[i].transform.parent = transform;
			Vector3 vectorItem = new Vector3(0f, 0f, -1f);
			itemIcon[i].transform.position = pfItemBox[i].transform.position + vectorItem;			
			
			// The powerup enum value, cast to int, selects the frame in digitFrames that is shown.
			itemIcon[i].SetDigitValue((int)FPSaveManager.itemSets[FPSaveManager.activeItemSet].powerups[i]);
			itemIcon[i].GetComponent<SpriteRenderer>().sprite = itemIcon[i].digitFrames[itemIcon[i].digitValue];
			// A sorting order of 10 draws the icon over sprites with lower orders in the same
			// layer.
			itemIcon[i].GetComponent<SpriteRenderer>().sortingOrder = 10;			
		}

		//Initialize Potion
		DrawPotion(FPSaveManager.itemSets[FPSaveManager.activeItemSet].activePotions);

		//If the dialog box is open already
		if (hideFromDialog.activeSelf)
		{			
			// Start enters State_Main itself only when hideFromDialog is already active; otherwise
			// state keeps its existing value.
			state = State_Main;
		}
	}

	//Draw Items
	void DrawItems()
	{
		// Re-reads the active set's powerups into the icons created in Start, so Start must have
		// run first. Used after the item menu closes.
		for (int i = 0; i < itemIcon.Length; i++)
		{
			itemIcon[i].SetDigitValue((int)FPSaveManager.itemSets[FPSaveManager.activeItemSet].powerups[i]);
			itemIcon[i].GetComponent<SpriteRenderer>().sprite = itemIcon[i].digitFrames[itemIcon[i].digitValue];
		}
	}

	//Draw Potions
	void DrawPotion(byte[] bottle)
	{
		// Passes the active set's powerups and potions, plus this menu's renderers and sprite
		// tables, to FPSaveManager.DrawPotion, which does the drawing.
		FPSaveManager.DrawPotion(FPSaveManager.itemSets[FPSaveManager.activeItemSet].powerups, FPSaveManager.itemSets[FPSaveManager.activeItemSet].activePotions, potionSlot, bottleRenderer, spriteBottle, spriteBottom, spriteMiddle, spriteTop);
	}

	//Are we holding a power-up?
	public bool IsPowerupActive(FPPowerup p)
	{
		// Linear search of the active set; an empty powerup array returns false.
		if (FPSaveManager.itemSets[FPSaveManager.activeItemSet].powerups.Length > 0)
		{
			for (int i = 0; i < FPSaveManager.itemSets[FPSaveManager.activeItemSet].powerups.Length; i++)
			{
				if (FPSaveManager.itemSets[FPSaveManager.activeItemSet].powerups[i] == p)
				{
					return true;
				}
			}
		}

		//I guess not
		return false;
	}

	/// <summary>
	/// Places the cursor 32 units left of the selected option and eases the panel's y toward 0.
	/// With ease = 5, y goes 100 → 80 → 64, moving a fifth of the remaining distance each call.
	/// </summary>
	void UpdateMenuPosition()
	{
		//Get reference for clip
		float ease = 5f * FPStage.frameScale;

		//Move Cursor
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

		//Slide back into place
		transform.position = new Vector3(transform.position.x, transform.position.y * (ease - 1f) / ease, transform.position.z);
	}

	//Update
	void Update()
	{
		//Update Input If Not Paused
		if (FPStage.state != FPStageState.STATE_PAUSED && state != State_WaitForMenu)
		{
			// Menu input is not polled while a spawned submenu is open.
			FPStage.UpdateMenuInput();
		}


		// No state runs until FPStage reports that objects are registered.
		if (FPStage.objectsRegistered && state != null)
		{
			state();
		}
	}

	void State_Dialog()
	{
		// Confirm or cancel closes the dialog and shows the hidden UI again. The same return to
		// State_Main happens if the dialog leaves its open state by itself.
		if (FPStage.menuInput.confirm || FPStage.menuInput.cancel)
		{
			if (dialogBox != null)
				dialogBox.Close();

			if (hideFromDialog != null)
				hideFromDialog.SetActive(true);

			state = State_Main;
		}
		else
		{
			if (dialogBox != null)
			{
				//If the dialog box has ended
				if(dialogBox.state != dialogBox.State_Open)
				{
					if (hideFromDialog != null)
					hideFromDialog.SetActive(true);
						
					state = State_Main;
				}
			}			
		}
		
		UpdateMenuPosition();
	}

	void State_Main()
	{
		//Scroll menu up or down
		const int OptionTopLimit = 1;
		int OptionBottomLimit = buttonCount - 1;

		pfCharacterPortrait.SetDigitValue((int)FPSaveManager.character);

		//If we're in a stage,
		if (selectedStageType != FPMapLocationType.HUB)
		{
			// Stages show their icon and best time from timeRecord; hubs show hubIcon, indexed by
			// the same selectedStageID.
			stageInfo.SetActive(true);
			hubInfo.SetActive(false);
			stageSprite.sprite = stageIcon[selectedStageID];
			stageRecord.textMesh.text = FPStage.TimeToString(FPSaveManager.timeRecord[selectedStageID]);
		}
		else
		{
			stageInfo.SetActive(false);
			hubInfo.SetActive(true);
			stageSprite.sprite = hubIcon[selectedStageID];
		}

		//If the dialog box is open already
		if (dialogBox != null && dialogBox.state == dialogBox.State_Open)
		{
			// While a dialog is open, the panel's hidden part is switched off and control passes
			// to State_Dialog. The return skips input handling this frame.
			hideFromDialog.SetActive(false);
			state = State_Dialog;
			return;
		}

		else
		{
			//Is the Quick Shop open?
			if (selectedStageType == FPMapLocationType.HUB)
			{
				// Quick shop availability is re-evaluated every frame for hubs. It is hidden in
				// classic mode, and locked when the hub has neither a shop menu nor a shopkeeper,
				// or when its required story flag is zero.
				if (FPSaveManager.gameMode == FPGameMode.CLASSIC)
				{
					menuOptions[OPTION_QUICKSHOP].locked = true;
					menuOptions[OPTION_QUICKSHOP].gameObject.SetActive(false);
				}

				else if((shopkeepers[selectedStageID] == null && shopMenus[selectedStageID] == null) || FPSaveManager.storyFlag[shopStoryFlagRequirement[selectedStageID]] <= 0)
				{
					menuOptions[OPTION_QUICKSHOP].locked = true;
				}

				else
				{
					menuOptions[OPTION_QUICKSHOP].locked = false;
				}
			}

			//Scroll right to go to the Quick Shop
			if (FPStage.menuInput.right && (FPSaveManager.gameMode != FPGameMode.CLASSIC) && (selectedStageType == FPMapLocationType.HUB) && (menuSelection != OPTION_QUICKSHOP))
			{
				// Right works only in non-classic hubs and saves the current option for the left
				// press that comes back.
				lastOption = menuSelection;
				menuSelection = OPTION_QUICKSHOP;
				FPAudio.PlayMenuSfx(FPAudio.SFX_MOVE);
			}

			//Scroll left again to go back
			else if (FPStage.menuInput.left && (selectedStageType == FPMapLocationType.HUB) && (menuSelection == OPTION_QUICKSHOP))
			{
				menuSelection = lastOption;
				FPAudio.PlayMenuSfx(FPAudio.SFX_MOVE);
			}

			//Scroll up
			else if (FPStage.menuInput.up && (menuSelection != OPTION_QUICKSHOP))
			{
				// Wraps within OPTION_START..buttonCount-1. With 4 options, up from 1 gives 3 and
				// down from 3 gives 1. Neither direction works while the quick shop is selected.
				menuSelection--;

				if (menuSelection < OptionTopLimit)
				{
					menuSelection = OptionBottomLimit;
				}

				FPAudio.PlayMenuSfx(FPAudio.SFX_MOVE);
			}

			///Scroll down
			else if (FPStage.menuInput.down && (menuSelection != OPTION_QUICKSHOP))
			{
				menuSelection++;
				if (menuSelection >= buttonCount)
				{
					menuSelection = OptionTopLimit;
				}

				FPAudio.PlayMenuSfx(FPAudio.SFX_MOVE);
			}

			//Want to cancel
			else if (FPStage.menuInput.cancel && menuSelection < buttonCount - 1)
			{
				// Jumps the cursor to the close option and starts a 10-unit lockout, so the same
				// cancel press cannot also close the menu.
				menuSelection = buttonCount - 1;
				genericTimer = 10f;
				FPAudio.PlayMenuSfx(FPAudio.SFX_MOVE);
			}

			// While the lockout runs, no confirm or cancel is acted on.
			if (genericTimer > 0)
			{
				genericTimer -= FPStage.deltaTime;
			}

			else
			{
				//Select Quick Shop
				if (FPStage.menuInput.confirm && (menuSelection == OPTION_QUICKSHOP))
				{
					// The story flag is checked again on confirm. A shop menu prefab takes
					// priority over a shopkeeper; if the hub has neither, nothing happens.
					if(FPSaveManager.storyFlag[shopStoryFlagRequirement[selectedStageID]] > 0)
					{
						//NPC Shops for stages
						if(shopMenus[selectedStageID] != null)
						{
							targetMenu = Instantiate(shopMenus[selectedStageID]);
							state = State_WaitForMenu;
							FPAudio.PlayMenuSfx(FPAudio.SFX_SELECT);
						}
						
						else if(shopkeepers[selectedStageID] != null)
						{
							// Builds a generic shop from the hub NPC's stock, costs, star card
							// requirements, music, name and sprite.
							MenuShop mn = Instantiate(menuShop);
							mn.itemsForSale = shopkeepers[selectedStageID].itemsForSale;
							mn.musicID = shopkeepers[selectedStageID].musicID;
							mn.itemCosts = shopkeepers[selectedStageID].itemCosts;
							mn.starCardRequirements = shopkeepers[selectedStageID].starCardRequirements;

							mn.sellerName.GetComponent<TextMesh>().text = shopkeepers[selectedStageID].NPCName;
							mn.sellerSprite.sprite = shopkeepers[selectedStageID].NPCSprite;
							targetMenu = mn.gameObject;

							state = State_WaitForMenu;
							FPAudio.PlayMenuSfx(FPAudio.SFX_SELECT);
						}
					}
				}
				
				///Start
				else if (FPStage.menuInput.confirm && (menuSelection == OPTION_START))
				{
					//Store Checkpoint Status
					FPStage.checkpointEnabled = false;
					// Clears checkpoint state and door flags so the location starts fresh, then
					// fades the music and moves to State_Transition with the timer reset.
					FPSaveManager.stageDoorFlags = new bool[10];
					FPStage.checkpointPos = new Vector2(0f, 0f);

					//Go To Transition
					genericTimer = 0;
					debugStages = false;
					state = State_Transition;
					cursor.optionSelected = true;
					FPAudio.PlayMenuSfx(FPAudio.SFX_SELECT);

					FPAudio.FadeMusic(0.03f);

				if (classicMenu != null)
				{
					classicMenu.newMusic = false;
					classicMenu.swapTimer = 120;
					print(classicMenu.newMusic);
				}
			}
				
				///Select Items
				else if ((menuSelection == OPTION_ITEMS) && (FPStage.menuInput.confirm || FPStage.menuInput.cancel))
				{
					// Opened by confirm or cancel. sourceMenu hands this menu to the item set
					// screen.
					MenuItemSet mn = Instantiate(menuItems);
					mn.sourceMenu = this;

					//Set For Later
					targetMenu = mn.gameObject;
					state = State_WaitForMenu;
					FPAudio.PlayMenuSfx(FPAudio.SFX_SELECT);
				}
				
				///Close
				else if ((menuSelection == buttonCount - 1) && (FPStage.menuInput.confirm || FPStage.menuInput.cancel))
				{
					//Close dialog box if open
					if (dialogBox != null)
						dialogBox.Close();

					// Unity delays the actual destruction until the end of the frame, so the sound
					// call below still runs.
					Destroy(gameObject);

					//Play sound
					FPAudio.PlayMenuSfx(FPAudio.SFX_SELECT);
				}
			}
		}
		
		UpdateMenuPosition();
	}

	void State_Transition()
	{
		// The panel keeps easing for 30 units of time before the scene is chosen.
		if (genericTimer < 30f)
		{
			genericTimer += FPStage.deltaTime;
			UpdateMenuPosition();
		}

		else
		{
			//Determine Is Hub
			if (selectedStageType == FPMapLocationType.HUB)
			{
				// debugStageName records the scene name; a hub entry of "Tutorial1" is swapped for
				// the current character's tutorial.
				if (hubSceneToLoad[selectedStageID] != "Tutorial1")
					FPSaveManager.debugStageName = hubSceneToLoad[selectedStageID];

				//Tutorial
				else
				{
					switch (FPSaveManager.character)
					{
						case FPCharacterID.LILAC:
							FPSaveManager.debugStageName = "Tutorial1";
							break;

						case FPCharacterID.CAROL:
							FPSaveManager.debugStageName = "Tutorial1Carol";
							break;

						case FPCharacterID.MILLA:
							FPSaveManager.debugStageName = "Tutorial1Milla";
							break;

						case FPCharacterID.NEERA:
							FPSaveManager.debugStageName = "Tutorial1Neera";
							break;
					}
				}
					
			}
			else
			{
				FPSaveManager.debugStageName = sceneToLoad[selectedStageID];
			}

			// Records the chosen ID and resets the 10 dialog zone flags before loading.
			FPSaveManager.debugStageID = selectedStageID;
			FPSaveManager.activatedDialogZones = new bool[10];

			//Helper Class
			FPScreenTransition transition = GameObject.Find("Screen Transition").GetComponent<FPScreenTransition>();

			// The transition object is looked up by the name "Screen Transition", so that object
			// must exist in the scene.
			transition.transitionType = FPTransitionTypes.WIPE;
			transition.transitionSpeed = 48f;

			//Go to Debug Menu
			if (debugStages)
			{
				// The debug route returns menuToLoad 1 for hubs and 0 for stages.
				transition.sceneToLoad = "StageDebugMenu";

				if (selectedStageType == FPMapLocationType.HUB)
				{
					FPSaveManager.menuToLoad = 1;
				}

				else
				{
					FPSaveManager.menuToLoad = 0;
				}
				
			}

			//Else Go to Stage
			else
			{
				//HUB
				if (selectedStageType == FPMapLocationType.HUB)
				{
					//Arena
					if (selectedStageID == arenaID)
					{
						// Adventure mode gets the adventure arena. Other modes get the classic
						// arena only if challengeRecord[4] is above zero, and the incomplete
						// variant otherwise.
						if(FPSaveManager.gameMode == FPGameMode.ADVENTURE)
						{
							transition.sceneToLoad = arenaSceneAdventure;
						}

						else
						{
							if (FPSaveManager.challengeRecord[4] > 0)
							{
								transition.sceneToLoad = arenaSceneClassic;
							}
							else
							{
								transition.sceneToLoad = arenaSceneClassicIncomplete;
							}
						}
						
					}

					//Hub
					else if(hubSceneToLoad[selectedStageID] != "Tutorial1")
						transition.sceneToLoad = hubSceneToLoad[selectedStageID];

					//Tutorial
					else
					{
						// tutorialTarget is 1 in adventure mode and 3 otherwise.
						if (FPSaveManager.gameMode == FPGameMode.ADVENTURE)
							FPSaveManager.tutorialTarget = 1;
						else
							FPSaveManager.tutorialTarget = 3;

						switch (FPSaveManager.character)
						{
							case FPCharacterID.LILAC:
								transition.sceneToLoad = "Tutorial1";
								break;

							case FPCharacterID.CAROL:
								transition.sceneToLoad = "Tutorial1Carol";
								break;

							case FPCharacterID.MILLA:
								transition.sceneToLoad = "Tutorial1Milla";
								break;

							case FPCharacterID.NEERA:
								transition.sceneToLoad = "Tutorial1Neera";
								break;
						}
					}
					
					FPSaveManager.menuToLoad = 0;
				}

				//Stage
				else
				{
					// A stage with no recorded time (timeRecord ≤ 0), outside classic mode and
					// with a non-empty cutscene entry, loads that cutscene first.
					if(FPSaveManager.gameMode != FPGameMode.CLASSIC && FPSaveManager.timeRecord[selectedStageID] <= 0 && cutsceneToLoad[selectedStageID] != string.Empty)
						transition.sceneToLoad = cutsceneToLoad[selectedStageID];

					else
						transition.sceneToLoad = sceneToLoad[selectedStageID];

					FPSaveManager.menuToLoad = 0;
				}
			}

			//Black transition
			transition.SetTransitionColor(0f, 0f, 0f);

			transition.BeginTransition();
			FPAudio.PlayMenuSfx(FPAudio.SFX_NEXT);

			// Disabling the component stops Update, so no state runs again after the wipe begins.
			this.enabled = false;
		}
	}

	void State_WaitForMenu()
	{
		//Get reference for clip
		float ease = 5f * FPStage.frameScale;

		//Refresh
		transform.localPosition = new Vector3(transform.localPosition.x, (transform.localPosition.y * (ease - 1f) + 360f) / ease, transform.localPosition.z);

		// A destroyed Unity object compares equal to null, so this fires once the submenu is gone.
		// Items and the potion are redrawn because that menu may have changed them.
		if(targetMenu == null)
		{
			DrawItems();
			DrawPotion(FPSaveManager.itemSets[FPSaveManager.activeItemSet].activePotions);
			state = State_Main;
		}
	}
}
