/*
 * A difficulty menu that chooses an Easy, Normal or Hard preset or a custom two-item loadout,
 * writes it into FPSaveManager's active item set and inventory, and then hands off to the game or,
 * in demo mode, to nextMenu. Update polls input and runs the state delegate. State_Main covers
 * options 0 to 4; shifting the options' start positions leads to State_ItemSelect for options 5 to
 * 8, which opens State_ItemPanel to pick items. UpdateMenuPosition sets the highlight and the
 * loadout that confirm later saves. genericTimer serves as an input lockout and as the delay
 * counter in State_Go and State_Exit.
 */
using UnityEngine;
using System;
using System.IO;
using System.IO.Compression;

public class MenuDifficulty : MonoBehaviour
{
	public FPObjectState state;                // This object's state

	/// <summary>
	/// Set whenever demo mode is off; it hides option 3 and decides where State_WaitForMenu
	/// returns.
	/// </summary>
	private bool disableCustomItems;

	[Header ("Prefabs")]
	public MenuCursor cursor;              // Cursor
	public GameObject pfHeader;            // Header
	public MenuOption[] menuOptions;       // Array of menu options
	public MenuText[] pfText;              // List of Text

	public GameObject itemPanel;           // Item panel
	public GameObject itemPanelSlot;       // Item panel model
	public GameObject pfItemPanelCursor;   // Item panel cursor

	public MenuOption potionPanel;         // Menu option
	public GameObject[] potions;
	public MenuText potionEffects;


	[Header ("Items")]
	public FPHudDigit[] itemIcon;
	public FPItemSet easyItems;
	public FPItemSet normalItems;
	public FPItemSet hardItems;
	/// <summary>
	/// Two indexes into customItemList, one per custom slot; State_ItemPanel swaps them when
	/// needed, so a confirm never leaves both slots on the same item.
	/// </summary>
	public int[] customItems;
	public FPPowerup[] customItemList;
	public Sprite[] customItemIconList;

	/// <summary>
	/// Loadout for the current selection, filled by UpdateMenuPosition and copied into save data on
	/// confirm.
	/// </summary>
	FPPowerup firstItem;
	FPPowerup secondItem;
	byte[] activePotions;

	/// <summary>
	/// The panel rests at itemPanelStart; itemPanelEnd is 160 units higher and is the easing target
	/// while State_ItemPanel runs.
	/// </summary>
	Vector2 itemPanelStart;
	Vector2 itemPanelEnd;

	[Header ("Item Info")]
	public MenuText ItemName;
	public MenuText ItemBonus;
	public MenuText ItemDescription;

	[Header ("Menus")]
	public GameObject nextMenu;

	// Internal
	private int menuSelection;
	private int itemSelection;
	private int buttonCount;
	private float genericTimer;

	private GameObject targetMenu;

	/*==============================================================
	/* Built-in (Start | Update )
	/*============================================================*/
	
	void Start()
	{
		// Init
		if (!FPSaveManager.demoMode)
		{
			disableCustomItems = true;
		}

		buttonCount = menuOptions.Length;

		// By default, select the potions.
		menuSelection = 1;

		// Panel positions
		itemPanelStart = new Vector2(itemPanel.transform.localPosition.x, itemPanel.transform.localPosition.y);
		itemPanelEnd = new Vector2(itemPanel.transform.localPosition.x, itemPanel.transform.localPosition.y + 160);

		// Build item panel
		for (int i = 0; i < customItemList.Length; i++)
		{
			GameObject slot = Instantiate(itemPanelSlot);
			slot.transform.parent = itemPanel.transform;
			// Slot x is i*32 - 216, the same formula the panel cursor uses: slot 0 sits at -216
			// and slot 3 at -120.
			slot.transform.localPosition = new Vector3(i * 32 - 216, -32, 0);

			// A null icon leaves that slot empty instead of adding a sprite child.
			if (customItemIconList[i] != null)
			{
				GameObject icon = new GameObject("ItemIcon");
				icon.transform.parent = slot.transform;
				icon.transform.localPosition = new Vector3(0, 0, 0);
				icon.layer = slot.layer;
				
				// Image
				SpriteRenderer r = icon.AddComponent <SpriteRenderer>();
				r.sprite = customItemIconList[i];
				r.sortingOrder = 3;
			}
		}

		// Begin object state
		state = State_Main;
	}

	// Reset positions of menu options
	public void ResetMenuPosition()
	{
		// Snaps every option to its stored start x and y and keeps its current z.
		for (int i = 0; i < buttonCount; i++)
		{
			// Store start positions
			float x = menuOptions[i].start.x;
			float y = menuOptions[i].start.y;
			float z = menuOptions[i].transform.position.z;
			
			// Reset position
			menuOptions[i].transform.position = new Vector3(x, y, z);
		}
	}

	// Update menu positions
	private void UpdateMenuPosition()
	{
		// ease sets the easing divisor; each call moves 1/ease of the remaining
		// distance, about a fifth per frame at frameScale 1.
		float ease = 5 * FPStage.frameScale;

		// Highlight the selected option
		for (int i = 0; i < buttonCount; i++)
		{
			if (i == menuSelection)
			{
				// The cursor sits 32 units left of the selected option at the same depth.
				cursor.transform.position = new Vector3 (menuOptions[i].transform.position.x - 32, menuOptions[i].transform.position.y, menuOptions[i].transform.position.z);
				menuOptions[i].selected = true;
			}
			else
			{
				menuOptions[i].selected = false;
			}
		}

		// Cleared on every call so the appended lines below do not pile up across frames.
		potionEffects.textMesh.text = string.Empty;

		switch (menuSelection)
		{
		case 0: // Easy
			firstItem = easyItems.powerups[0];
			secondItem = easyItems.powerups[1];
			activePotions = easyItems.activePotions;

			// Adds one line for each potion whose level is above zero, using
			// GetPotionEffect(index, level).
			for (int i = 0; i < easyItems.activePotions.Length; i++)
			{
				if (easyItems.activePotions[i] > 0)
				{
					potionEffects.textMesh.text += FPSaveManager.GetPotionEffect(i, easyItems.activePotions[i]) + "\n";
				}
			}

			potionEffects.textMesh.text += "Auto Guard is ON\nContinue cost: 50";

			break;
		
		case 1: // Normal
			firstItem = normalItems.powerups[0];
			secondItem = normalItems.powerups[1];
			activePotions = normalItems.activePotions;

			for (int i = 0; i < normalItems.activePotions.Length; i++)
			{
				if (normalItems.activePotions[i] > 0)
				{
					potionEffects.textMesh.text += FPSaveManager.GetPotionEffect(i, normalItems.activePotions[i]) + "\n";
				}
			}

			potionEffects.textMesh.text += "Auto Guard is OFF\nContinue cost: 500";
			break;
		
		case 2: // Hard
			firstItem = hardItems.powerups[0];
			secondItem = hardItems.powerups[1];
			activePotions = hardItems.activePotions;

			for (int i = 0; i < hardItems.activePotions.Length; i++)
			{
				if (hardItems.activePotions[i] > 0)
				{
					potionEffects.textMesh.text += FPSaveManager.GetPotionEffect(i, hardItems.activePotions[i]) + "\n";
				}
			}

			potionEffects.textMesh.text += "Auto Guard is OFF\nContinue cost: 500";
			break;
		
		// Custom options read both slots through GetItemFromList; activePotions is not set here,
		// so it keeps the value from the last preset shown.
		case 3: // Custom
		case 5:
		case 6:

			firstItem = GetItemFromList(customItems[0]);
			secondItem = GetItemFromList(customItems[1]);
			
			break;

		case 4: // Exit
			firstItem = FPPowerup.NONE;
			secondItem = FPPowerup.NONE;
			break;
		}

		// Selections 7 and 8 match no case above, so these icons keep whatever firstItem and
		// secondItem held from the previous call.
		itemIcon[0].SetDigitValue((int)firstItem);
		itemIcon[1].SetDigitValue((int)secondItem);

		pfText[0].textMesh.text = FPSaveManager.GetItemName(firstItem);
		pfText[1].textMesh.text = FPSaveManager.GetItemName(secondItem);

		// "No Item" replaces the name only for selections 0 to 3 and only when the powerup casts
		// to 0.
		if (menuSelection < 4)
		{
			if ((int)firstItem == 0)
			{
				pfText[0].textMesh.text = "No Item";
			}
			if ((int)secondItem == 0)
			{
				pfText[1].textMesh.text = "No Item";
			}
		}

		// Eases the panel back to its start, moving 1/ease of the gap: with ease 5, a panel 160
		// units above start moves to 128 above.
		itemPanel.transform.localPosition = new Vector2((itemPanel.transform.localPosition.x * (ease - 1) + itemPanelStart.x) / ease, (itemPanel.transform.localPosition.y * (ease - 1) + itemPanelStart.y) / ease);
	}

	/// <summary>
	/// Returns the item's index in customItemList, or 0 when it is absent, so an absent item reads
	/// the same as the first entry.
	/// </summary>
	private int GetItemPos(FPPowerup item)
	{
		for (int i = 0; i < customItemList.Length; i++)
		{
			if (customItemList[i] == item)
			{
				return i;
			}
		}
		return 0;
	}

	/// <summary>
	/// Equivalent to a bounds-checked index: returns customItemList[id] when 0 &lt;= id &lt; Length
	/// and FPPowerup.NONE otherwise.
	/// </summary>
	private FPPowerup GetItemFromList(int id)
	{
		for (int i = 0; i < customItemList.Length; i++)
		{
			if (i == id)
			{
				return customItemList[i];
			}
		}
		return FPPowerup.NONE;
	}

	/// <summary>
	/// Returns the icon paired with the item in customItemIconList, or null when the item is not in
	/// the list.
	/// </summary>
	private Sprite GetItemIcon(FPPowerup item)
	{
		for (int i = 0; i < customItemList.Length; i++)
		{
			if (customItemList[i] == item)
			{
				return customItemIconList[i];
			}
		}
		return null;
	}

	// Update
	void Update ()
	{	
		// Input
		if (FPStage.state != FPStageState.STATE_PAUSED && state != State_WaitForMenu && state != State_Exit)
		{
			FPStage.UpdateMenuInput (false);
		}

		// If we have a state, run it
		if (FPStage.objectsRegistered && state != null)
		{
			state ();
		}
	}

	/*==============================================================
	/* States
	/*============================================================*/
	
	// Normal state
	private void State_Main ()
	{
		float ease = 5 * FPStage.frameScale;

		// Shift into position
		transform.position = new Vector3(transform.position.x, transform.position.y * (ease - 1) / ease, transform.position.z);

		int itemSelectionStart = 0;
		int itemSelectionEnd = 4;
		// Five main options, 0 to 4; up from 0 gives -1 + 5 = 4.
		int itemSelectionCount = itemSelectionEnd - itemSelectionStart + 1;

		if (FPStage.menuInput.up)
		{
			menuSelection--;
			
			if (menuSelection < itemSelectionStart) 
			{
				menuSelection += itemSelectionCount;
			}
			
			FPAudio.PlayMenuSfx (FPAudio.SFX_MOVE);
		}
		else if (FPStage.menuInput.down)
		{
			menuSelection++;
			
			if (menuSelection > itemSelectionEnd) 
			{
				menuSelection -= itemSelectionCount;
			}
			
			FPAudio.PlayMenuSfx (FPAudio.SFX_MOVE);
		}
		else if (FPStage.menuInput.cancel)
		{
			if (menuSelection < itemSelectionEnd)
			{
				menuSelection = itemSelectionEnd;
				// Cancel jumps to the exit option and starts a 10-unit lockout; the confirm block
				// below is skipped until it runs out, so the same press cannot also close the
				// menu. A later cancel on exit closes it.
				genericTimer = 10;
				FPAudio.PlayMenuSfx (FPAudio.SFX_MOVE);
			}
		}

		// Disable Custom X and Custom Y if that option is unavailable
		if (disableCustomItems)
		{
			menuOptions[3].gameObject.SetActive(false);
			// Skips the hidden option 3 after wrapping: up from 4 lands on 3 and goes on to 2,
			// down from 2 goes on to 4.
			if (menuSelection == 3 && FPStage.menuInput.up)
			{
				menuSelection--;
			}
			if (menuSelection == 3 && FPStage.menuInput.down)
			{
				menuSelection++;
			}
		}

		if (genericTimer > 0)
		{
			genericTimer -= FPStage.deltaTime;
		}
		else
		{
			// Confirm, or back out from the exit option
			if (FPStage.menuInput.confirm || (FPStage.menuInput.cancel && menuSelection == 4))
			{
				if (menuSelection < 3)
				{
					if (menuSelection == 0)
					{
						// Easy: Use assists by default
						FPSaveManager.assistGuard = 1;
						FPSaveManager.assistContinue = 1;
					}

					// Presets 0 to 2 write both powerups and the potion levels into the active
					// item set.
					FPSaveManager.itemSets[FPSaveManager.activeItemSet].powerups[0] = firstItem;
					FPSaveManager.itemSets[FPSaveManager.activeItemSet].powerups[1] = secondItem;
					FPSaveManager.itemSets[FPSaveManager.activeItemSet].activePotions = activePotions;

					// Both chosen items get inventory value 2; a powerup that casts to 0 also
					// writes to index 0.
					FPSaveManager.inventory[(int)firstItem] = 2;
					FPSaveManager.inventory[(int)secondItem] = 2;

					for (int i = 0; i < activePotions.Length; i++)
					{
						if (activePotions[i] > 0)
						{
							// Active potions force advanced inventory
							byte potionInventoryId = (byte)FPSaveManager.GetPotionInventoryID(i);

							FPSaveManager.inventory[potionInventoryId] = 2;
						}
					}

					FPAudio.PlayMenuSfx (FPAudio.SFX_SELECT);
					cursor.optionSelected = true;
					
					state = State_Go;
				}
				else if (menuSelection == 3)
				{
					// Flip everything over
					for (int o = 0; o < buttonCount; o++)
					{
						// Options 0 to 4 shift left by 640, 5 and 6 by 128 and the rest by 528;
						// State_ItemSelect adds the same amounts back, so the two loops must stay
						// matched or the options drift on each round trip.
						if (o <= 4)
						{
							menuOptions[o].start.x -= 640;
						}
						else if (o <= 6)
						{
							menuOptions[o].start.x -= 128;
						}
						else
						{
							menuOptions[o].start.x -= 528;
						}
					}

					// Switch to item screen
					state = State_ItemSelect;

					// Lands on the first custom slot, which is the start of State_ItemSelect's 5
					// to 8 range.
					menuSelection = 5;

					FPAudio.PlayMenuSfx (FPAudio.SFX_SELECT);
				}
				else if (menuSelection == 4)
				{
					FPAudio.PlayMenuSfx (FPAudio.SFX_SELECT);

					// Close
					Destroy(this.gameObject);
				}
			}
		}

		// Update menu positions
		UpdateMenuPosition();
	}

	private void State_ItemSelect()
	{
		float ease = 5 * FPStage.frameScale;

		// Shift into position
		transform.position = new Vector3(transform.position.x, transform.position.y * (ease - 1) / ease, transform.position.z);
		
		int itemSelectionStart = 5;
		int itemSelectionEnd = 8;
		// Four options, 5 to 8: down from 8 gives 9 - 4 = 5.
		int itemSelectionCount = itemSelectionEnd - itemSelectionStart + 1;
		
		if (FPStage.menuInput.up)
		{
			menuSelection--;
			
			if (menuSelection < itemSelectionStart) 
			{
				menuSelection += itemSelectionCount;
			}
			
			FPAudio.PlayMenuSfx (FPAudio.SFX_MOVE);
		}
		else if (FPStage.menuInput.down)
		{
			menuSelection++;
			
			if (menuSelection > itemSelectionEnd) 
			{
				menuSelection -= itemSelectionCount;
			}
			
			FPAudio.PlayMenuSfx (FPAudio.SFX_MOVE);
		}
		else if (FPStage.menuInput.cancel)
		{
			if (menuSelection < itemSelectionEnd)
			{
				menuSelection = itemSelectionEnd;
				genericTimer = 10;
				FPAudio.PlayMenuSfx (FPAudio.SFX_MOVE);
			}
		}

		if (genericTimer > 0)
		{
			genericTimer -= FPStage.deltaTime;
		}
		else
		{
			if (menuSelection == 5)
			{
				// Confirm
				if (FPStage.menuInput.confirm || FPStage.menuInput.cancel)
				{
					// Switch to item panel
					state = State_ItemPanel;
					// The panel opens with its cursor on the item already in that slot.
					itemSelection = customItems[0];

					FPAudio.PlayMenuSfx (FPAudio.SFX_SELECT);
				}
				
			}
			if (menuSelection == 6)
			{
				// Confirm
				if (FPStage.menuInput.confirm || FPStage.menuInput.cancel)
				{
					// Switch to item panel
					state = State_ItemPanel;
					itemSelection = customItems[1];

					FPAudio.PlayMenuSfx (FPAudio.SFX_SELECT);
				}
			}
			if (menuSelection == 7)
			{
				// Confirm
				if (FPStage.menuInput.confirm)
				{
					// Option 7 commits the custom loadout; unlike the presets, it does not write
					// activePotions.
					FPSaveManager.itemSets[FPSaveManager.activeItemSet].powerups[0] = firstItem;
					FPSaveManager.itemSets[FPSaveManager.activeItemSet].powerups[1] = secondItem;

					FPSaveManager.inventory[(int)firstItem] = 2;
					FPSaveManager.inventory[(int)secondItem] = 2;

					FPAudio.PlayMenuSfx (FPAudio.SFX_SELECT);

					// Switch to game start state
					state = State_Go;
				}
			}
			if (menuSelection == 8)
			{
				// Confirm
				if (FPStage.menuInput.confirm || FPStage.menuInput.cancel)
				{
					// Flip everything back over
					for (int o = 0; o < buttonCount; o++)
					{
						// Reverses the offsets applied when the custom screen opened.
						if (o <= 4)
						{
							menuOptions[o].start.x += 640;
						}
						else if (o <= 6)
						{
							menuOptions[o].start.x += 128;
						}
						else
						{
							menuOptions[o].start.x += 528;
						}
					}

					// Switch to main panel
					state = State_Main;

					// Returns to the main list with option 3 selected.
					menuSelection = 3;

					FPAudio.PlayMenuSfx (FPAudio.SFX_SELECT);
				}
				
			}
		}

		// Update menu positions
		UpdateMenuPosition();
	}

	private void State_ItemPanel()
	{
		float ease = 5 * FPStage.frameScale;

		// Item panel
		itemPanel.transform.localPosition = new Vector2((itemPanel.transform.localPosition.x * (ease - 1) + itemPanelEnd.x) / ease, (itemPanel.transform.localPosition.y * (ease - 1) + itemPanelEnd.y) / ease);

		// Set cursor position
		pfItemPanelCursor.transform.localPosition = new Vector3(itemSelection * 32 - 216, -32, -1);
		
		// Update info and description
		ItemName.textMesh.text = FPSaveManager.GetItemName (GetItemFromList(itemSelection));
		
		if (FPSaveManager.GetItemBonus (GetItemFromList(itemSelection)) == 0)
		{
			ItemBonus.textMesh.text = "Bonus: None";
		}
		else
		{
			// The bonus fraction is scaled by 100 and truncated: 0.25 shows "Bonus: 25% ".
			ItemBonus.textMesh.text = "Bonus: " + ((int)(FPSaveManager.GetItemBonus (GetItemFromList(itemSelection)) * 100)).ToString () + "% ";
		}
		
		string desc = FPSaveManager.GetItemDescription (GetItemFromList (itemSelection));
		
		ItemDescription.textMesh.text = FPStage.WrapText(desc, 48);

		// An empty wrapped description is replaced with a prompt about leaving the slot empty.
		if (ItemDescription.textMesh.text == string.Empty)
		{
			ItemDescription.textMesh.text = "Select this to leave the slot empty.";
		}
		
		if (FPStage.menuInput.left)
		{
			itemSelection--;
			
			if (itemSelection < 0) 
			{
				// Wraps around: left from 0 moves to the last item.
				itemSelection += customItemList.Length;
			}
			
			FPAudio.PlayMenuSfx (FPAudio.SFX_MOVE);
		}
		else if (FPStage.menuInput.right)
		{
			itemSelection++;
			
			if (itemSelection >= customItemList.Length) 
			{
				itemSelection -= customItemList.Length;
			}
			
			FPAudio.PlayMenuSfx (FPAudio.SFX_MOVE);
		}
		
		// Confirm
		if (FPStage.menuInput.confirm)
		{
			// Index
			int i = menuSelection - 5;
			// i is the slot being edited and iAlt the other one: selection 5 gives i 0 and iAlt 1,
			// and selection 6 gives i 1 and iAlt 0.
			int iAlt = (menuSelection - 5) * -1 + 1;

			// Swaps when the other slot already holds the chosen item: if slot 0 holds 2 and slot
			// 1 holds 4, choosing 4 for slot 0 leaves slot 1 with 2 and slot 0 with 4.
			if (customItems[iAlt] == itemSelection)
			{
				customItems[iAlt] = customItems[i];
			}
			customItems[i] = itemSelection;
			
			FPAudio.PlayMenuSfx (FPAudio.SFX_SELECT);

			// Switch to main panel
			state = State_ItemSelect;
		}
		else if (FPStage.menuInput.cancel)
		{
			// Switch to main panel
			state = State_ItemSelect;
		}
	}

	// Waiting to exit
	private void State_Go()
	{
		// Cursor timer
		genericTimer += FPStage.deltaTime;

		if (genericTimer > 30)
		{
			if (FPSaveManager.demoMode)
			{
				// The instance is kept so State_WaitForMenu can tell when that menu has gone.
				targetMenu = Instantiate(nextMenu);
				
				// Shift to waiting until demo is started
				state = State_WaitForMenu;
			}
			else
			{
				// Set time
				FPSaveManager.playTime = 0;
				// Play time is reset and saved before the other menus are torn down.
				FPSaveManager.SaveToFile (FPSaveManager.fileSlot);
				
				// Open game
				MenuCharacterSelect charSelect = (MenuCharacterSelect)GameObject.FindObjectOfType(typeof(MenuCharacterSelect));
				MenuGameMode gameMode =	(MenuGameMode)GameObject.FindObjectOfType(typeof(MenuGameMode));
				MenuFile fileMenu = (MenuFile)GameObject.FindObjectOfType(typeof(MenuFile));
				
				// Character select menu
				if (charSelect != null)
				{
					Destroy(charSelect.gameObject);
				}
				
				// Game mode menu
				if (gameMode != null)
				{
					// Secret game mode: Activate everything IMMEDIATELY
					if (gameMode.secretGameMode)
					{
						FPSaveManager.playTime = 216000; // 1 hour
						
						// Cutscenes are all done
						for (int i = 0; i < 23; i++)
						{
							// Sets story flags 0 to 22 to 5.
							FPSaveManager.storyFlag[i] = 5;
						}
						
						// Records at 100%
						for (int i = 0; i < 15; i++)
						{
							// Record = par time + 6000 + Random.Range(0, 2000), whose integer
							// upper bound is exclusive, so it adds 0 to 1999; play time then grows
							// by 0.6 of each record.
							FPSaveManager.timeRecord[i] = FPSaveManager.GetStageParTime (i) + 6000 + UnityEngine.Random.Range(0, 2000);
							FPSaveManager.playTime += FPSaveManager.timeRecord[i] * 0.6f;
						}
						
						for (int i = 0; i < 4; i++)
						{
							FPSaveManager.challengeRecord[i] = 24000 + UnityEngine.Random.Range(0, 2000);
						}
						
						// Resources on hand
						FPSaveManager.totalCrystals = 3000;
						FPSaveManager.totalGoldGems = 30;
						FPSaveManager.totalCores = 30;

						FPSaveManager.lastEventScene = "Cutscene_RoyalPalace_Merga";
						
						// NPCs in scene that were saved
						FPSaveManager.npcFlag[FPSaveManager.GetNPCNumber("Lilac")] = 1;
						FPSaveManager.npcFlag[FPSaveManager.GetNPCNumber("Carol")] = 1;
						FPSaveManager.npcFlag[FPSaveManager.GetNPCNumber("Milla")] = 1;
						FPSaveManager.npcFlag[FPSaveManager.GetNPCNumber("Neera")] = 1;
						FPSaveManager.npcFlag[FPSaveManager.GetNPCNumber("General Gong")] = 1;
						FPSaveManager.npcFlag[FPSaveManager.GetNPCNumber("Magister")] = 1;
						FPSaveManager.npcFlag[FPSaveManager.GetNPCNumber("Askal")] = 1;
						
						FPSaveManager.npcFlag[FPSaveManager.GetNPCNumber("Mei")] = 1;
						FPSaveManager.npcFlag[FPSaveManager.GetNPCNumber("Du Zhi")] = 1;
						FPSaveManager.npcFlag[FPSaveManager.GetNPCNumber("Plano")] = 1;
						
						FPSaveManager.npcFlag[FPSaveManager.GetNPCNumber("Erin")] = 1;
						FPSaveManager.npcFlag[FPSaveManager.GetNPCNumber("Leone")] = 1;
						
						FPSaveManager.npcFlag[FPSaveManager.GetNPCNumber("Bird")] = 1;
						FPSaveManager.npcFlag[FPSaveManager.GetNPCNumber("Duck")] = 1;
						
						FPSaveManager.npcFlag[FPSaveManager.GetNPCNumber("Guang")] = 1;
						FPSaveManager.npcFlag[FPSaveManager.GetNPCNumber("Doug")] = 1;
						FPSaveManager.npcFlag[FPSaveManager.GetNPCNumber("Jade")] = 1;
						
						FPSaveManager.npcFlag[FPSaveManager.GetNPCNumber("Dr. Tuvluv")] = 1;
						FPSaveManager.npcFlag[FPSaveManager.GetNPCNumber("Julie")] = 1;
						FPSaveManager.npcFlag[FPSaveManager.GetNPCNumber("Kiara")] = 1;
						
						FPSaveManager.npcFlag[FPSaveManager.GetNPCNumber("King Dail")] = 1;
						FPSaveManager.npcFlag[FPSaveManager.GetNPCNumber("Babsi")] = 1;
						FPSaveManager.npcFlag[FPSaveManager.GetNPCNumber("Feng")] = 1;
						
						FPSaveManager.npcFlag[FPSaveManager.GetNPCNumber("Sailor Asul")] = 1;
						FPSaveManager.npcFlag[FPSaveManager.GetNPCNumber("Sailor Berd")] = 1;
						FPSaveManager.npcFlag[FPSaveManager.GetNPCNumber("Sailor Dan")] = 1;
						FPSaveManager.npcFlag[FPSaveManager.GetNPCNumber("Sailor Haba")] = 1;
						
						FPSaveManager.npcFlag[FPSaveManager.GetNPCNumber("Candice")] = 1;
						FPSaveManager.npcFlag[FPSaveManager.GetNPCNumber("Gordo")] = 1;
						FPSaveManager.npcFlag[FPSaveManager.GetNPCNumber("Judy")] = 1;

						FPSaveManager.npcFlag[FPSaveManager.GetNPCNumber("Han")] = 1;

						// A second save stores these values, since the save above ran before they
						// were set.
						FPSaveManager.SaveToFile (FPSaveManager.fileSlot);
					}
					
					Destroy(gameMode.gameObject);
				}
				
				// File menu
				if (fileMenu != null)
				{
					// The file menu is told to Undo rather than being destroyed.
					fileMenu.Undo();
				}
				
				// Reset so State_Exit counts up from 0.
				genericTimer = 0;
				// End state
				state = State_Exit;
			}
			
			// Update menu positions
			UpdateMenuPosition();
		}
	}
	
	// Wait for level select to open before disappearing
	private void State_WaitForMenu ()
	{
		float ease = 5 * FPStage.frameScale;

		// Shift down
		transform.position = new Vector3(transform.position.x, (transform.position.y * (ease - 1) - 360) / ease, transform.position.z);
		
		// A destroyed Unity object compares equal to null, so this waits until the next menu has
		// closed.
		if (targetMenu == null)
		{
			if (disableCustomItems)
			{
				state = State_Main;
			}
			else
			{
				// Switch to item panel
				state = State_ItemSelect;
				
				menuSelection = 5;
			}
		}
	}
	
	// End menu
	private void State_Exit()
	{
		float ease = 5 * FPStage.frameScale;

		// Shift down
		transform.position = new Vector3(transform.position.x, (transform.position.y * (ease - 1) - 360) / ease, transform.position.z);
		
		// Counts in frameScale units and destroys the menu once past 30.
		genericTimer += FPStage.frameScale;
		if (genericTimer > 30)
		{
			Destroy(this.gameObject);
		}
	}
}
