/*
 * Drives an equipment menu in which the player picks items for a row of equip slots and fills a
 * potion bottle. Update calls the `state` delegate every frame, and the states hand control
 * between them: the option buttons (State_OptionSelect), the folder row of equip slots plus the
 * bottle (State_FolderSelect), the item strip (State_ItemSelect or State_PotionSelect), and a
 * slide-out exit (State_Exit). Start reads the active item set and the owned items from
 * FPSaveManager, then builds the equip slots and places the bottle after them. One shared strip of
 * item slots is rebuilt by DrawItemSlots, holding amulets or potions. Only confirming option 0
 * writes `powerups` and `activePotions` back to the active item set.
 */
using UnityEngine;

public class MenuItemSelect : MonoBehaviour
{

	/// <summary>
	/// Current menu mode, run once per frame by Update after objects are registered; null stops all
	/// menu logic.
	/// </summary>
	public FPObjectState state;
	/// <summary>
	/// Fixed capacity of 99 strip entries. DrawItemSlots fills indices 0 to maxSlots-1, and every
	/// loop over these arrays skips null entries.
	/// </summary>
	private FPHudDigit[] itemIcons = new FPHudDigit[99];
	private FPHudDigit[] itemCounters = new FPHudDigit[99];
	private GameObject[] itemSlots = new GameObject[99];
	[Header("Item Info")]
	public Vector2 itemSlotSpacing = new Vector2(48, 0);

	[Header("Prefabs")]
	public MenuCursor cursor;
	public MenuOption[] menuOptions;
	public FPHudDigit pfPowerupIcon;
	public GameObject pfItemSlot, pfEquipSlot;
	public FPHudDigit pfHudDigit;

	public GameObject itemWindow;
	public SpriteRenderer itemFolder;
	public Sprite[] itemFolderSprite;
	public GameObject itemCursor, itemArrows;
	private FPHudDigit[] equipIcons;
	private GameObject[] equipSlots;
	public MenuText ItemName;
	public MenuText ItemBonus;
	public MenuText ItemDescription;

	public AudioClip sfxItemScroll, sfxItemSelect;
	public AudioClip sfxPotionScroll, sfxPotionSelect;

	[Header("Item Lists")]
	public bool loadFromFile;
	public FPPowerup[] potionList;
	/// <summary>
	/// Parallel flags for potionList and amuletList, matched by index. A true entry gets a slot in
	/// the strip.
	/// </summary>
	public bool[] potions;
	public FPPowerup[] amuletList;
	public bool[] amulets;

	private SpriteRenderer[] menuButtons;
	private int buttonCount;
	private float genericTimer;

	private int menuSelection;
	/// <summary>
	/// 0 to equipSlots.Length-1 selects an equip slot; exactly equipSlots.Length selects the
	/// bottle.
	/// </summary>
	private int currentFolder;
	private int maxSlots = 0;
	/// <summary>
	/// Index into the strip arrays, not into potionList or amuletList, because unowned entries are
	/// skipped when the strip is built.
	/// </summary>
	private int currentSlot = 0;
	private int currentItemCategory;
	private float flashTimer = 0;
	private float scrollTimer;
	private int currentList = 0;
	private int nextList = 1;

	[Header("Potion Slot")]
	public GameObject bottle;
	public SpriteRenderer[] potionSlot;
	public SpriteRenderer[] potionHighlight;
	public Sprite[] spriteBottom, spriteMiddle, spriteTop, spriteBottle;
	public SpriteRenderer bottleRenderer;
	/// <summary>
	/// Count of each potion in the bottle, indexed by FPSaveManager.GetPotionID. State_PotionSelect
	/// keeps the sum at or below ps.
	/// </summary>
	public byte[] activePotions;
	/// <summary>
	/// One equipped powerup per equip slot, indexed by currentFolder. Start reads one entry per
	/// slot, so it needs at least that many entries.
	/// </summary>
	public FPPowerup[] powerups;
	int ps; //potion slots


	[Header("Menus")]
	public GameObject sourceMenu;

	// Use this for initialization
	void Start()
	{
		// Sanitizes the saved sets before any of their arrays or slot counts are read below.
		FPSaveManager.SanitizeItemSets();
		ps = FPSaveManager.GetPotionSlots();
		buttonCount = menuOptions.Length;
		menuButtons = new SpriteRenderer[buttonCount];
		for (int i = 0; i < buttonCount; i++)
		{
			menuButtons[i] = menuOptions[i].GetComponent<SpriteRenderer>();
		}
		int slots = FPSaveManager.DEFAULT_ITEM_SLOTS;
		//Decide what items are available
		if (loadFromFile)
		{
			// Takes the set's arrays and its slot count, and sets the ownership flags from
			// inventory counts above zero. Flags are only ever set here, never cleared.
			activePotions = FPSaveManager.itemSets[FPSaveManager.activeItemSet].activePotions;
			powerups = FPSaveManager.itemSets[FPSaveManager.activeItemSet].powerups;
			slots = FPSaveManager.GetItemSlots();
			for (int i = 0; i < amuletList.Length; i++)
			{
				if (FPSaveManager.inventory[(int)amuletList[i]] > 0)
				{
					amulets[i] = true;
				}
			}
			for (int i = 0; i < potionList.Length; i++)
			{
				if (FPSaveManager.inventory[(int)potionList[i]] > 0)
				{
					potions[i] = true;
				}
			}
			CheckItems(potionList, potions);
			CheckItems(amuletList, amulets);
		}
		else
		{
			// Without the save file, the slot count is fixed at 4 and every item is flagged
			// available, so the inspector's `powerups` must have at least 4 entries.
			slots = 4;
			//Debug, all available
			for (int i = 0; i < amulets.Length; i++)
			{
				amulets[i] = true;
			}

			for (int i = 0; i < potions.Length; i++)
			{
				potions[i] = true;
			}
		}
		equipIcons = new FPHudDigit[slots];
		equipSlots = new GameObject[slots];

		//Draw Equip Slots
		for (int i = 0; i < equipSlots.Length; i++)
		{
			// Each slot is put at the bottle's current spot, then the bottle moves on by
			// itemSlotSpacing. With (48,0) and 4 slots, the slots sit at x0, x0+48, x0+96 and
			// x0+144, and the bottle ends at x0+192.
			equipSlots[i] = Instantiate(pfEquipSlot);
			equipSlots[i].transform.parent = itemWindow.transform;
			equipSlots[i].transform.localPosition = bottle.transform.localPosition;
			equipIcons[i] = Instantiate(pfPowerupIcon);
			equipIcons[i].SetDigitValue((int)powerups[i]);
			equipIcons[i].transform.parent = equipSlots[i].transform;
			equipIcons[i].transform.localPosition = new Vector3(0, 0, -1);
			bottle.transform.localPosition += new Vector3(itemSlotSpacing.x, itemSlotSpacing.y, 0);
		}
		// Half a spacing more gap before the bottle, so with the defaults it rests at x0+216.
		bottle.transform.localPosition += new Vector3(itemSlotSpacing.x * 0.5f, itemSlotSpacing.y * 0.5f, 0);
		itemFolder.transform.position = bottle.transform.position;
		//Draw slots for amulets
		DrawItemSlots(amuletList, amulets);
		// With currentFolder at 0, UpdateFolders rebuilds the amulet strip and fills the text for
		// the item in slot 0.
		DrawPotion();
		UpdateFolders();
		UpdateFolders();

		state = State_OptionSelect;
	}

	/// <summary>
	/// Flags each owned item in `list` as available, using the same index. It never clears a flag.
	/// </summary>
	void CheckItems(FPPowerup[] list, bool[] inventory)
	{
		for (int i = 0; i < list.Length; i++)
		{
			if (HasPowerup(list[i]) == true)
			{
				inventory[i] = true;
			}
		}
	}

	/// <summary>
	/// Rebuild happens only when currentList != nextList, and then currentList is overwritten with
	/// nextList. Callers set currentList to 0 or 2 first to force the rebuild. Index 0 of each list
	/// is taken to be the empty entry, so it never gets a counter.
	/// </summary>
	void DrawItemSlots(FPPowerup[] list, bool[] inventory)
	{
		// The index i > 0 test below is on the source list, so the counter also gets skipped for
		// an owned first entry that lands at a later strip index.
		if (currentList != nextList)
		{
			ClearItemSlots();
			currentList = nextList;
			maxSlots = 0;
			for (int i = 0; i < inventory.Length; i++)
			{
				if (inventory[i] == true)
				{
					itemSlots[maxSlots] = Instantiate(pfItemSlot);
					itemSlots[maxSlots].transform.parent = itemWindow.transform;
					itemIcons[maxSlots] = Instantiate(pfPowerupIcon);
					itemIcons[maxSlots].SetDigitValue((int)list[i]);
					itemIcons[maxSlots].transform.parent = itemSlots[maxSlots].transform;
					itemIcons[maxSlots].transform.localPosition = new Vector3(0, 0, -1);

					if (i > 0)
					{
						if (list == potionList)
						{
							itemCounters[maxSlots] = Instantiate(pfHudDigit);
							// The counter shows how many of this potion are in the bottle, looked
							// up by the icon's value through GetPotionID.
							itemCounters[maxSlots].SetDigitValue((int)activePotions[FPSaveManager.GetPotionID((FPPowerup)itemIcons[maxSlots].digitValue)]);
							itemCounters[maxSlots].transform.parent = itemSlots[maxSlots].transform;
							itemCounters[maxSlots].transform.localPosition = new Vector3(16, -16, -2);
							itemCounters[maxSlots].GetComponent<SpriteRenderer>().sortingOrder = 11;
						}
					}
					maxSlots++;
				}
			}
		}
		for (int i = 0; i < itemSlots.Length; i++)
		{
			if (itemSlots[i] != null)
			{
				// Centers the strip on x = 0. With maxSlots 3, i = 0, 1, 2 gives x = -48, 0, 48.
				itemSlots[i].transform.localPosition = new Vector3(i * 48 - maxSlots * 24 + 24, 24, -1);
				SpriteRenderer render = itemSlots[i].GetComponent<SpriteRenderer>();
				float opacity = 1;
				if (render != null)
				{
					render.color = new Color(1, 1, 1, opacity);
				}
				render = itemIcons[i].GetComponent<SpriteRenderer>();
				if (render != null)
				{
					render.color = new Color(1, 1, 1, opacity);
				}
			}
		}
	}

	/// <summary>
	/// Slides the strip so currentSlot sits at x = 0 and fades the entries by distance. With
	/// instant false, each call moves every slot a fraction of the way.
	/// </summary>
	void CenterItemSlots(bool instant = true)
	{

		// With currentSlot 2, slot 2 lands on 0 and slot 0 on -96.
		float offset = currentSlot * -48f;
		for (int i = 0; i < itemSlots.Length; i++)
		{
			if (itemSlots[i] != null)
			{
				Vector3 newPos = new Vector3(i * 48 + offset, 24, -1);
				if (instant == true)
				{
					itemSlots[i].transform.localPosition = newPos;
				}
				else
				{
					// An exponential ease: each call covers 1/t of the remaining x distance, which
					// is 20% when frameScale is 1.
					float t = 5 * FPStage.frameScale;
					itemSlots[i].transform.localPosition = new Vector3((itemSlots[i].transform.localPosition.x * (t - 1) + newPos.x) / t, newPos.y, newPos.z);
				}
				SpriteRenderer render = itemSlots[i].GetComponent<SpriteRenderer>();
				// Distance 0 gives 1.25, 1 gives 1.0, 2 gives 0.75, and 5 or more gives 0 or
				// below.
				float opacity = 1.25f - (Mathf.Abs(currentSlot - i) * 0.25f);
				if (render != null)
				{
					render.color = new Color(1, 1, 1, opacity);
				}
				render = itemIcons[i].GetComponent<SpriteRenderer>();
				if (render != null)
				{
					render.color = new Color(1, 1, 1, opacity);
				}
				//Show counter?
				if (i > 0 && itemCounters[i] != null)
				{
					render = itemCounters[i].GetComponent<SpriteRenderer>();
					if (render != null)
					{
						render.color = new Color(1, 1, 1, opacity);
					}
				}
			}
		}
	}

	/// <summary>
	/// The bottle drawing is done by FPSaveManager.DrawPotion; the highlight at ps-1 then gets the
	/// last top sprite, so ps must be at least 1.
	/// </summary>
	void DrawPotion()
	{
		FPSaveManager.DrawPotion(powerups, activePotions, potionSlot, bottleRenderer, spriteBottle, spriteBottom, spriteMiddle, spriteTop);
		potionHighlight[ps - 1].sprite = spriteTop[spriteTop.Length - 1];
	}

	/// <summary>
	/// Counts as owned when the inventory count for the item's enum value is above zero.
	/// </summary>
	bool HasPowerup(FPPowerup p)
	{
		return FPSaveManager.inventory[(int)p] > 0;
	}

	/// <summary>
	/// Linear search over the equip slots; an empty array gives false.
	/// </summary>
	public bool IsPowerupActive(FPPowerup p)
	{
		if (powerups.Length > 0)
		{
			for (int i = 0; i < powerups.Length; i++)
			{
				if (powerups[i] == p)
				{
					return true;
				}
			}
		}
		return false;
	}

	void ClearItemSlots()
	{
		for (int i = 0; i < itemSlots.Length; i++)
		{
			if (itemIcons[i] != null)
			{
				Destroy(itemIcons[i].gameObject);
			}

			if (itemSlots[i] != null)
			{
				Destroy(itemSlots[i].gameObject);
			}
		}
	}

	// Update is called once per frame
	void Update()
	{
		// Menu input is polled unless the stage is paused or this menu is exiting, so input stops
		// changing once exit starts.
		if (FPStage.state != FPStageState.STATE_PAUSED && state != State_Exit)
		{
			FPStage.UpdateMenuInput();
		}
		if (FPStage.objectsRegistered && state != null)
		{
			state();
		}
	}

	/// <summary>
	/// Returns the first strip index whose icon matches p. When nothing matches it returns 0, so
	/// the selection then falls on the first strip slot.
	/// </summary>
	int FindItem(FPPowerup p)
	{
		for (int i = 0; i < itemIcons.Length; i++)
		{
			if (itemIcons[i] != null)
			{
				if (itemIcons[i].digitValue == (int)p)
				{
					return i;
				}
			}
		}
		return 0;
	}

	void State_FolderSelect()
	{
		// Up picks the first option and cancel picks the last one.
		if (FPStage.menuInput.up == true || FPStage.menuInput.cancel == true)
		{
			FPAudio.PlayMenuSfx(FPAudio.SFX_MOVE);
			if (FPStage.menuInput.cancel == true)
			{
				menuSelection = buttonCount - 1;
			}
            else
            {
				menuSelection = 0;
            }
			GoTo_Options();
			return;
		}
		else
		{
			if (FPStage.menuInput.right == true)
			{
				currentFolder++;
				FPAudio.PlayMenuSfx(FPAudio.SFX_MOVE);
			}
			else if (FPStage.menuInput.left == true)
			{
				currentFolder--;
				FPAudio.PlayMenuSfx(FPAudio.SFX_MOVE);
			}
		}

		// currentFolder runs from 0 to equipSlots.Length. Going past either end leaves the folder
		// row to the options, at the first option on the right and the last on the left.
		if (currentFolder > equipSlots.Length)
		{
			menuSelection = 0;
			GoTo_Options();
			return;
		}

		if (currentFolder < 0)
		{
			menuSelection = buttonCount - 1;
			GoTo_Options();
			return;
		}

		UpdateFolders();

		//Change Cursor Position
		itemCursor.transform.position = itemFolder.transform.position + new Vector3(0, 0, -1);

		if (FPStage.menuInput.confirm == true)
		{
			// The bottle folder only opens when a potion strip was built, shown by itemSlots[0]
			// being non-null.
			if (currentFolder == equipSlots.Length)
			{
				if (itemSlots[0] != null)
				{
					state = State_PotionSelect;
					FPAudio.PlayMenuSfx(FPAudio.SFX_SELECT);
				}
			}
			else
			{
				state = State_ItemSelect;
				FPAudio.PlayMenuSfx(FPAudio.SFX_SELECT);
			}
		}
	}

	/// <summary>
	/// Moves the folder marker and rebuilds the strip to match currentFolder, then fills the name,
	/// bonus and description texts. An equip slot shows its equipped item, and the bottle shows a
	/// list of its potion effects.
	/// </summary>
	void UpdateFolders()
	{
		//Change Folder Sprite
		if (currentFolder < equipSlots.Length)
		{
			itemFolder.sprite = itemFolderSprite[0];
			//Change Folder Position
			itemFolder.transform.position = equipSlots[currentFolder].transform.position;


			// currentList is set to 0 before DrawItemSlots so that the amulet strip is rebuilt
			// every time the folder changes.
			currentList = 0;
			DrawItemSlots(amuletList, amulets);
			currentSlot = FindItem(powerups[currentFolder]);
			CenterItemSlots(true);

			// Strip index 0 is treated as the empty entry, so it gets the placeholder name from
			// paragraph[1].
			if (currentSlot > 0)
			{

				ItemName.textMesh.text = FPSaveManager.GetItemName((FPPowerup)itemIcons[currentSlot].digitValue);
				if (FPSaveManager.GetItemBonus((FPPowerup)itemIcons[currentSlot].digitValue) == 0)
				{
					ItemBonus.textMesh.text = "Bonus: None";
				}
				else
				{
					// The bonus is shown as a whole percent, truncated. A bonus of 0.15 prints
					// "Bonus: 15% ".
					ItemBonus.textMesh.text = "Bonus: " + ((int)(FPSaveManager.GetItemBonus((FPPowerup)itemIcons[currentSlot].digitValue) * 100)).ToString() + "% ";
				}
				string desc = FPSaveManager.GetItemDescription((FPPowerup)itemIcons[currentSlot].digitValue);
				ItemDescription.textMesh.text = FPStage.WrapText(desc, 44);
			}
			else
			{
				ItemName.textMesh.text = ItemName.paragraph[1];
				ItemBonus.textMesh.text = "Bonus: None";
				ItemDescription.textMesh.text = string.Empty;
			}
		}
		else
		{
			if (currentFolder >= equipSlots.Length)
			{
				// Sprite 0 is the equip folder, so bottle sprites start at 1 plus the clamped
				// expansion level. itemFolderSprite needs EXPANSION_LIMIT_POTION_SLOTS + 2
				// entries.
				int i = 1 + Mathf.Clamp(FPSaveManager.potionSlotExpansionLevel, 0, FPSaveManager.EXPANSION_LIMIT_POTION_SLOTS);
				itemFolder.sprite = itemFolderSprite[i];
				itemFolder.transform.position = bottle.transform.position;
				currentSlot = Mathf.Min(currentSlot, maxSlots - 1);
				currentList = 2;
				DrawItemSlots(potionList, potions);
				CenterItemSlots(true);
				ItemName.textMesh.text = ItemName.paragraph[0];
				if (itemSlots[0] != null)
				{
					ItemBonus.textMesh.text = ItemBonus.paragraph[0];
				}
				else
				{
					ItemBonus.textMesh.text = ItemBonus.paragraph[1];
				}

				string effects = string.Empty;
				if (itemSlots[0] != null)
				{
					// Joins one effect string per potion with a nonzero count, separated by ", ",
					// for example "A, B" for two potions.
					for (int j = 0; j < activePotions.Length; j++)
					{
						if (activePotions[j] > 0)
						{
							if (effects != string.Empty)
							{
								effects += ", ";
							}
							effects += FPSaveManager.GetPotionEffect(j, activePotions[j]);
						}
					}
				}
				ItemDescription.textMesh.text = FPStage.WrapText(effects, 44);
			}
		}
	}

	void GoTo_Options()
	{
		state = State_OptionSelect;

		// The option cursor and the item cursor are never shown together; GoTo_Options and
		// State_OptionSelect swap them.
		cursor.gameObject.SetActive(true);
		itemCursor.SetActive(false);
		UpdateMenuPosition();
	}

	void State_ItemSelect()
	{
		//Change Cursor Position
		itemCursor.transform.position = itemSlots[currentSlot].transform.position + new Vector3(0, 0, -1);

		if (FPStage.menuInput.right == true)
		{
			// A wrap snaps the strip with an instant center so it jumps instead of sliding the
			// full length. Ordinary steps ease through the CenterItemSlots(false) call below.
			currentSlot++;
			if (currentSlot >= maxSlots)
			{
				currentSlot = 0;
				CenterItemSlots();
			}
			FPAudio.PlayMenuSfx(sfxItemScroll);
		}
		else if (FPStage.menuInput.left == true)
		{
			currentSlot--;
			if (currentSlot < 0)
			{
				currentSlot = maxSlots - 1;
				CenterItemSlots();
			}
			FPAudio.PlayMenuSfx(sfxItemScroll);
		}

		// While exactly one direction is held, scrollTimer grows by 0.025 per deltaTime unit, up
		// to 2. It is added to that direction's running auto-repeat timer, index 0 for left and 1
		// for right, so repeats speed up the longer the key is held.
		if ((FPStage.menuInput.rightHold == true || FPStage.menuInput.leftHold == true) && (FPStage.menuInput.rightHold != FPStage.menuInput.leftHold))
		{
			scrollTimer = Mathf.Min(scrollTimer + (0.025f * FPStage.deltaTime), 2);

			if (FPStage.menuInput.leftHold == true)
			{
				if (FPStage.menuInput.autoTimer[0] != 0)
				{
					FPStage.menuInput.autoTimer[0] += scrollTimer;
				}
			}

			if (FPStage.menuInput.rightHold == true)
			{
				if (FPStage.menuInput.autoTimer[1] != 0)
				{
					FPStage.menuInput.autoTimer[1] += scrollTimer;
				}
			}
		}
		else
		{
			scrollTimer = 0;
		}

		CenterItemSlots(false);
		UpdateItems();

		if (FPStage.menuInput.cancel == true)
		{
			state = State_FolderSelect;
		}
	}

	/// <summary>
	/// Refreshes the texts for the highlighted strip item every frame. On confirm, it equips that
	/// item into the current folder.
	/// </summary>
	void UpdateItems()
	{
		ItemName.textMesh.text = FPSaveManager.GetItemName((FPPowerup)itemIcons[currentSlot].digitValue);
		if (FPSaveManager.GetItemBonus((FPPowerup)itemIcons[currentSlot].digitValue) == 0)
		{
			ItemBonus.textMesh.text = "Bonus: None";
		}
		else
		{
			ItemBonus.textMesh.text = "Bonus: " + ((int)(FPSaveManager.GetItemBonus((FPPowerup)itemIcons[currentSlot].digitValue) * 100)).ToString() + "% ";
		}
		string desc = FPSaveManager.GetItemDescription((FPPowerup)itemIcons[currentSlot].digitValue);
		ItemDescription.textMesh.text = FPStage.WrapText(desc, 44);
		if (ItemDescription.textMesh.text == string.Empty)
		{
			//string.Empty Description
			ItemDescription.textMesh.text = "Select this to leave the slot empty.";
		}

		if (FPStage.menuInput.confirm == true)
		{
			FPAudio.PlayMenuSfx(sfxItemSelect);
            //Adding permanent items like charms and rings unequips old ones
            if (itemIcons[currentSlot].digitValue > 0)
            {
                for (int i = 0; i < powerups.Length; i++)
                {
					if ((int)powerups[i] == itemIcons[currentSlot].digitValue)
                    {
						powerups[i] = FPPowerup.NONE;
						equipIcons[i].SetDigitValue((int)FPPowerup.NONE);
					}
					//Equipping a charm unequips any other charm
					if (itemIcons[currentSlot].digitValue == (int)FPPowerup.WOOD_CHARM || itemIcons[currentSlot].digitValue == (int)FPPowerup.EARTH_CHARM || itemIcons[currentSlot].digitValue == (int)FPPowerup.WATER_CHARM || itemIcons[currentSlot].digitValue == (int)FPPowerup.FIRE_CHARM || itemIcons[currentSlot].digitValue == (int)FPPowerup.METAL_CHARM)
					{
						// When the new item is one of the five charms, any charm in any slot is
						// cleared, so at most one charm stays equipped.
						if (powerups[i] == FPPowerup.WOOD_CHARM || powerups[i] == FPPowerup.EARTH_CHARM || powerups[i] == FPPowerup.WATER_CHARM || powerups[i] == FPPowerup.FIRE_CHARM || powerups[i] == FPPowerup.METAL_CHARM)
						{
							powerups[i] = FPPowerup.NONE;
							equipIcons[i].SetDigitValue((int)FPPowerup.NONE);
						}
					}
				}
            }

			// The assignment comes after the clearing loop, so it survives even if the loop
			// cleared this same folder.
			powerups[currentFolder] = (FPPowerup)itemIcons[currentSlot].digitValue;
			equipIcons[currentFolder].SetDigitValue((int)powerups[currentFolder]);
			DrawPotion();
			state = State_FolderSelect;
		}
	}

	void State_PotionSelect()
	{
		//Change Cursor Position
		itemCursor.transform.position = itemSlots[currentSlot].transform.position + new Vector3(0, 0, -1);
		itemArrows.transform.position = itemCursor.transform.position;
		// Strip index 0 has no counter, so the up/down arrows are hidden there.
		if (currentSlot == 0)
		{
			if (itemArrows.activeSelf == true)
			{
				itemArrows.SetActive(false);
			}
		}
		else
		{
			if (itemArrows.activeSelf == false)
			{
				itemArrows.SetActive(true);
			}
		}


		if (FPStage.menuInput.right == true)
		{
			currentSlot++;
			if (currentSlot >= maxSlots)
			{
				currentSlot = 0;
				CenterItemSlots();
			}
			FPAudio.PlayMenuSfx(sfxItemScroll);
		}
		else if (FPStage.menuInput.left == true)
		{
			currentSlot--;
			if (currentSlot < 0)
			{
				currentSlot = maxSlots - 1;
				CenterItemSlots();
			}
			FPAudio.PlayMenuSfx(sfxItemScroll);
		}

		if ((FPStage.menuInput.rightHold == true || FPStage.menuInput.leftHold == true) && (FPStage.menuInput.rightHold != FPStage.menuInput.leftHold))
		{
			scrollTimer = Mathf.Min(scrollTimer + (0.025f * FPStage.deltaTime), 2);

			if (FPStage.menuInput.leftHold == true)
			{
				if (FPStage.menuInput.autoTimer[0] != 0)
				{
					FPStage.menuInput.autoTimer[0] += scrollTimer;
				}
			}

			if (FPStage.menuInput.rightHold == true)
			{
				if (FPStage.menuInput.autoTimer[1] != 0)
				{
					FPStage.menuInput.autoTimer[1] += scrollTimer;
				}
			}
		}
		else
		{
			scrollTimer = 0;
		}

		CenterItemSlots(false);

		int totalPotions = 0;
		for (int i = 0; i < activePotions.Length; i++)
		{
			totalPotions += activePotions[i];
		}

		int slot = FPSaveManager.GetPotionID((FPPowerup)itemIcons[currentSlot].digitValue);
		// The currentSlot > 0 test comes first, so activePotions[slot] is never read for the empty
		// entry. Down removes one of this potion if any are in the bottle.
		if (currentSlot > 0 && FPStage.menuInput.down == true && activePotions[slot] > 0)
		{
			activePotions[slot]--;
			itemCounters[currentSlot].SetDigitValue((int)activePotions[slot]);
			DrawPotion();
			FPAudio.PlayMenuSfx(sfxPotionSelect);
		}
		else if (currentSlot > 0 && FPStage.menuInput.up == true && totalPotions < ps)
		{
			activePotions[slot]++;
			itemCounters[currentSlot].SetDigitValue((int)activePotions[slot]);
			DrawPotion();
			FPAudio.PlayMenuSfx(sfxPotionSelect);
		}

		UpdatePotions();

		if (FPStage.menuInput.confirm == true)
		{
			for (int i = 0; i < potionSlot.Length; i++)
			{
				potionHighlight[i].color = new Color(1, 1, 1, 0);
			}
			// Confirming on index 0 empties the bottle by zeroing every count; confirming
			// elsewhere keeps the counts already set.
			if (currentSlot == 0)
			{
				//Empty Vial
				for (int i = 0; i < activePotions.Length; i++)
				{
					activePotions[i] = 0;
				}
				DrawPotion();
			}
			flashTimer = 0;
			itemArrows.SetActive(false);
			FPAudio.PlayMenuSfx(sfxPotionScroll);
			state = State_FolderSelect;
		}

		// Cancel leaves the counts as edited; the bottle changes are not undone.
		if (FPStage.menuInput.cancel == true)
		{
			for (int i = 0; i < potionSlot.Length; i++)
			{
				potionHighlight[i].color = new Color(1, 1, 1, 0);
			}
			flashTimer = 0;
			itemArrows.SetActive(false);
			FPAudio.PlayMenuSfx(sfxPotionScroll);
			state = State_FolderSelect;
		}
	}

	void UpdatePotions()
	{
		ItemName.textMesh.text = FPSaveManager.GetItemName((FPPowerup)itemIcons[currentSlot].digitValue);
		ItemBonus.textMesh.text = string.Empty;
		string desc = FPSaveManager.GetPotionDescription((FPPowerup)itemIcons[currentSlot].digitValue);
		ItemDescription.textMesh.text = FPStage.WrapText(desc, 44);
		if (ItemDescription.textMesh.text == string.Empty)
		{
			//string.Empty Description
			ItemDescription.textMesh.text = "Select this to clear all ingredients.";
		}

		//Flashing
		flashTimer += 6 * FPStage.deltaTime;
		// flashTimer is a phase in degrees, advancing 6 per deltaTime unit and wrapping at 360, so
		// one flash cycle takes 60 units.
		if (flashTimer >= 360f)
		{
			flashTimer -= 360;
		}

		int unlockSlots = 1;
		if (currentItemCategory == 0)
		{
			// s counts the slots flashed so far. After the first potion slot with no sprite starts
			// flashing, s reaches unlockSlots and no later slot flashes.
			int s = 0;
			for (int i = 0; i < ps; i++)
			{
				potionHighlight[i].color = new Color(1, 1, 1, 0);
				//Cool Gradient effect
				if (s == 0 && i > ps - unlockSlots)
				{
					s += 10;
				}

				if (s < unlockSlots)
				{
					if (potionSlot[i].sprite == null)
					{
						//Flashing
						potionHighlight[i].color = new Color(1, 1, 1, 0.7f + (Mathf.Sin(Mathf.Deg2Rad * flashTimer) * 0.3f));
						s++;
					}
				}
			}
		}
	}

	void State_OptionSelect()
	{
		// Down enters the folder row at whatever currentFolder already holds.
		if (FPStage.menuInput.down == true)
		{
			state = State_FolderSelect;
			cursor.gameObject.SetActive(false);
			itemCursor.SetActive(true);
			FPAudio.PlayMenuSfx(FPAudio.SFX_MOVE);
		}
		else
		{
			if (FPStage.menuInput.left == true)
			{
				menuSelection--;
				FPAudio.PlayMenuSfx(FPAudio.SFX_MOVE);
				if (menuSelection < 0)
				{
					//Leave to the Rings
					state = State_FolderSelect;

					// Going left past the first option wraps to the bottle folder, placing the
					// folder marker and item cursor there at once.
					currentFolder = equipSlots.Length;
					cursor.gameObject.SetActive(false);
					itemCursor.SetActive(true);
					itemFolder.transform.position = bottle.transform.position;
					itemCursor.transform.position = itemFolder.transform.position + new Vector3(0, 0, -1);
					return;
				}
			}
			else if (FPStage.menuInput.right == true)
			{
				menuSelection++;
				FPAudio.PlayMenuSfx(FPAudio.SFX_MOVE);
				if (menuSelection >= buttonCount)
				{
					//Leave to the Amulet
					state = State_FolderSelect;
					// Going right past the last option wraps to equip slot 0.
					currentFolder = 0;
					cursor.gameObject.SetActive(false);
					itemCursor.SetActive(true);
					itemFolder.transform.position = equipSlots[currentFolder].transform.position;
					itemCursor.transform.position = itemFolder.transform.position + new Vector3(0, 0, -1);
					return;
				}
			}
			else if (FPStage.menuInput.cancel == true)
			{
				if (menuSelection < buttonCount - 1)
				{
					menuSelection = buttonCount - 1;
					// A 10-unit delay blocks the confirm/cancel check below, so the cancel that
					// jumps to the last option does not also trigger it.
					genericTimer = 10;
					FPAudio.PlayMenuSfx(FPAudio.SFX_MOVE);
				}
			}
		}

		UpdateMenuPosition();

		if (genericTimer > 0)
		{
			genericTimer -= FPStage.deltaTime;
		}
		else
		{
			// Confirm always acts; cancel also acts while option 1 is selected. Only option 0
			// saves to the active item set and destroys sourceMenu; every other choice exits
			// without saving.
			if (FPStage.menuInput.confirm == true || (FPStage.menuInput.cancel == true && menuSelection == 1))
			{
				if (menuSelection == 0)
				{
					FPSaveManager.itemSets[FPSaveManager.activeItemSet].activePotions = activePotions;
					FPSaveManager.itemSets[FPSaveManager.activeItemSet].powerups = powerups;
					if (sourceMenu != null)
					{
						Destroy(sourceMenu.gameObject);
					}
				}
				state = State_Exit;
				FPAudio.PlayMenuSfx(FPAudio.SFX_SELECT);
			}
		}
	}

	public void State_Exit()
	{
		// The menu eases down toward y = -360. Setting y = (y(t-1) - 360)/t and solving for a
		// fixed point gives y = -360.
		float tScale = 5 * FPStage.frameScale;
		//Reset the position
		transform.localPosition = new Vector3(transform.localPosition.x, (transform.localPosition.y * (tScale - 1) - 360f) / tScale, transform.localPosition.z);

		// genericTimer counts up from its value on leaving State_OptionSelect, which is 0 or
		// below, and the menu destroys itself once it passes 30.
		genericTimer += FPStage.deltaTime;
		if (genericTimer > 30f)
		{
			Destroy(gameObject);
		}
	}

	/// <summary>
	/// Marks the selected option, and only while in State_OptionSelect. It eases the menu's y
	/// toward 0 by the same 1/t step as State_Exit.
	/// </summary>
	void UpdateMenuPosition()
	{
		float tScale = 5 * FPStage.frameScale;
		for (int i = 0; i < buttonCount; i++)
		{
			if (state == State_OptionSelect && i == menuSelection)
			{
				cursor.transform.position = new Vector3(menuOptions[i].transform.position.x - 32, menuOptions[i].transform.position.y, menuOptions[i].transform.position.z);
				menuOptions[i].selected = true;
			}
			else
			{
				menuOptions[i].selected = false;
			}
		}

		//Reset the position
		transform.localPosition = new Vector3(transform.localPosition.x, (transform.localPosition.y * (tScale - 1)) / tScale, transform.localPosition.z);

		// The cursor stays 32 units left of the selected option in every state, keeping its own z.
		cursor.transform.position = new Vector3(menuOptions[menuSelection].transform.position.x - 32, menuOptions[menuSelection].transform.position.y, cursor.transform.position.z);
	}

}

/// <summary>
/// Groups references for a bottle, its potion slot renderers and an item strip's icons and slots.
/// It is marked serializable so Unity can store it in inspector fields.
/// </summary>
[System.Serializable]
public class MenuInventorySet
{
	public GameObject bottle;
	public SpriteRenderer[] potionSlot;
	public FPHudDigit[] itemIcons;
	public GameObject[] itemSlots;
}
