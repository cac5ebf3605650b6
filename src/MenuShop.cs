/*
 * Runs a buy screen over a horizontal list of entries described by the parallel arrays
 * itemsForSale, itemCosts, musicID and starCardRequirements; an item value of 0 marks the entry as
 * a vinyl named by musicID. Start builds icons for each visible slot, moves owned entries to the
 * back with SortItems, and draws the list. Update polls input and runs the state delegate.
 * State_ItemSelect scrolls a window of detailSlots over the list, State_Options handles BUY and
 * DONE and spends crystals or gold gems through FPSaveManager, and State_Close slides the menu off
 * and destroys it. UpdateItemList refreshes icons, prices, description and canBuy after every move
 * or purchase.
 */
using UnityEngine;
using Rewired;

public class MenuShop : MonoBehaviour
{
	public FPObjectState state;

	//Shop settings
	[Header("Shop Settings")]
	public FPPowerup[] itemsForSale;
	/// <summary>
	/// itemCosts, musicID and starCardRequirements are read at the same index as itemsForSale and
	/// need at least its length; SortItems copies them by that index.
	/// </summary>
	public int[] itemCosts;
	public FPMusicTrack[] musicID;
	public int[] starCardRequirements;
	public bool payWithCrystals;
	public AudioClip sfxItemScroll;
	public AudioClip sfxBuy;

	//Prefabs
	[Header("Prefabs")]
	public GameObject pfCheckmark;
	public MenuItemGet pfItemBanner;
	public SpriteRenderer sellerSprite;
	public SpriteRenderer playerSprite;
	public Sprite[] playerIcons;
	public MenuText sellerName;
	public MenuText playerName;
	public MenuText playerCrystals;
	public MenuText playerGoldGems;
	public MenuText goldGemCost;
	public MenuText starCardCost;
	public GameObject locked;
	public GameObject notPurchased;
	public GameObject purchased;
	public FPHudDigit powerupIcon;
	public FPHudDigit musicIcon; //Vinyls
	public GameObject[] detailSlots;
	public MenuText[] detailName;
	public GameObject detailScrollbar;
	public float detailXOffsetRegular;
	public float detailXOffsetSelected;
	public MenuText itemDescription;
	public GameObject itemCursor;
	public Sprite starCardIcon;
	public SpriteRenderer currencyType;
	public Sprite[] currencySprites;

	//Button prefabs
	[Header("Button Prefabs")]
	public MenuCursor cursor;
	public GameObject[] pfButtons;
	public GameObject pfTextBox;
	public Sprite[] menuSpritesRegular;
	public Sprite[] menuSpritesSelected;
	public Sprite lockSprite;
	private SpriteRenderer[] itemIcons;
	private GameObject[] checkmarks;
	private Vector3 detailScrollbarStart;
	/// <summary>
	/// currentDetail is the slot within the visible window and detailListOffset is the number of
	/// entries scrolled past, so the entry in focus is currentDetail + detailListOffset.
	/// </summary>
	private int currentDetail;
    private int detailListOffset;
    private FPHudDigit[] powerups;
	private FPHudDigit[] vinyls;
	/// <summary>
	/// Set from itemsForSale.Length on each UpdateItemList call.
	/// </summary>
	private int detailListLength;
	SpriteRenderer[] menuButtons;
	float[] startX;
	float[] targetX;
	int buttonCount;
	SpriteRenderer textboxRenderer;
	private float genericTimer;

	//For debugging
	[Header("Debug")]
	public bool debugMode;
	public int debugCrystals = 0;
	public int debugGoldGems = 0;
	public byte[] debugInventory = new byte[50];

	private const int BUTTON_BUY = 0; //Buy selected item
	private const int BUTTON_DONE = 1; //Leave menu
	private int menuSelection;
	/// <summary>
	/// Only UpdateItemList with updateText true recomputes this; the BUY sprite and the purchase
	/// branch both read it.
	/// </summary>
	bool canBuy = false;
	private float scrollTimer;
	/// <summary>
	/// Set to 90 after a purchase; while it is positive, State_Options reads no input.
	/// </summary>
	private float inputLockTimer; //Disable input after buying items
	const string MUSIC_DESCRIPTION = "You can play this song through the Jukebox menu or by talking to a musician.";

    void Start()
    {
		debugMode = false;
		if (debugMode)
        {
			FPSaveManager.totalCrystals = debugCrystals;
			FPSaveManager.totalGoldGems = debugGoldGems;
			FPSaveManager.inventory = debugInventory;
        }

		// Pausing stays disabled until State_Close releases this same request before destroying
		// the menu.
		FPStage.currentStage.SetRequestDisablePausing(this);
		inputLockTimer = 0;
		buttonCount = pfButtons.Length;
		startX = new float[pfButtons.Length];
		targetX = new float[pfButtons.Length];
		//Get button renderers
		menuButtons = new SpriteRenderer[buttonCount];
		for (int i = 0; i < buttonCount; i++)
		{
			menuButtons[i] = pfButtons[i].GetComponent<SpriteRenderer>();
		}

		//Detail pane
		//Instantiate item icons
		detailScrollbarStart = detailScrollbar.transform.localPosition;
		// Each slot gets its own powerup icon, vinyl icon and checkmark, parented at the slot's
		// origin; UpdateItemList then chooses which of them shows.
		powerups = new FPHudDigit[detailSlots.Length];
		vinyls = new FPHudDigit[detailSlots.Length];
		checkmarks = new GameObject[detailSlots.Length];
		for (int i = 0; i < powerups.Length; i++)
		{
			powerups[i] = Instantiate(powerupIcon);
			powerups[i].transform.parent = detailSlots[i].transform;
			powerups[i].transform.localPosition = new Vector3(0, 0, 0);
			powerups[i].GetComponent<SpriteRenderer>().sortingOrder = 12;
			vinyls[i] = Instantiate(musicIcon);
			vinyls[i].transform.parent = detailSlots[i].transform;
			vinyls[i].transform.localPosition = new Vector3(0, 0, 0);
			vinyls[i].GetComponent<SpriteRenderer>().sortingOrder = 12;
			checkmarks[i] = Instantiate(pfCheckmark);
			checkmarks[i].transform.parent = detailSlots[i].transform;
			checkmarks[i].transform.localPosition = new Vector3(0, 0, 0);
		}

		// Characters not listed keep the prefab's name text and sprite.
		switch (FPSaveManager.character)
        {
			case FPCharacterID.LILAC:
				playerName.GetComponent<TextMesh>().text = "Lilac";
				playerSprite.sprite = playerIcons[0];
				break;

			case FPCharacterID.CAROL:
			case FPCharacterID.BIKECAROL:
				playerName.GetComponent<TextMesh>().text = "Carol";
				playerSprite.sprite = playerIcons[1];
				break;

			case FPCharacterID.MILLA:
				playerName.GetComponent<TextMesh>().text = "Milla";
				playerSprite.sprite = playerIcons[2];
				break;

			case FPCharacterID.NEERA:
				playerName.GetComponent<TextMesh>().text = "Neera";
				playerSprite.sprite = playerIcons[3];
				break;
        }

		// When paying with gold gems, the prefab's currency sprite is left as it is.
		if (payWithCrystals)
        {
			currencyType.sprite = currencySprites[1]; //"Crystals"
        }

		state = State_ItemSelect;

		//Reorders items to move purchased items to end of list
		SortItems();
		// Sorting must run before this first draw so that the shown indexes match the reordered
		// arrays.
		UpdateItemList(true);
    }

    void Update()
    {
		// Input is not polled while closing, so presses during the slide-out are not read.
		if (FPStage.state != FPStageState.STATE_PAUSED
	&& state != State_Close)
		{
			FPStage.UpdateMenuInput(false);
		}

		if (FPStage.objectsRegistered && state != null)
		{
			state();
		}
	}

	void UpdateMenuPosition()
	{
		float ratio = 5.0f * FPStage.frameScale;
		
		transform.localPosition = new Vector3(transform.localPosition.x,
	transform.localPosition.y * (ratio - 1.0f) / ratio,
	transform.localPosition.z);
	}

	void State_ItemSelect()
    {
		//Hold to scroll
		if((FPStage.menuInput.rightHold || FPStage.menuInput.leftHold) 
			&& !(FPStage.menuInput.rightHold && FPStage.menuInput.leftHold))
        {
			// Holding one direction grows scrollTimer by 0.025 per frame, up to 2.0. Adding it to
			// that side's nonzero autoTimer speeds up auto-repeat the longer the key is held;
			// after 40 frames, 1.0 is added each frame. Holding both directions or neither resets
			// it.
			scrollTimer = Mathf.Min(scrollTimer + (0.025f * FPStage.frame), 2.0f);
			
			if(FPStage.menuInput.leftHold && FPStage.menuInput.autoTimer[0] != 0)
            {
				FPStage.menuInput.autoTimer[0] += scrollTimer;
			}
			if (FPStage.menuInput.rightHold && FPStage.menuInput.autoTimer[1] != 0)
			{
				FPStage.menuInput.autoTimer[1] += scrollTimer;
			}
		}
        else
        {
			scrollTimer = 0;
        }

        //Show BUY as locked or regular
        if (!canBuy)
		{
			menuButtons[BUTTON_BUY].sprite = lockSprite;
		}
        else
        {
			menuButtons[BUTTON_BUY].sprite = menuSpritesRegular[BUTTON_BUY];
        }

		// The item cursor follows the focused slot every frame.
		Vector3 cursorTargetPos = detailSlots[currentDetail].transform.position;
		itemCursor.transform.position = cursorTargetPos;

		if (FPStage.menuInput.right)
		{
			// Moves within the window first, up to the last slot or the last entry, whichever is
			// smaller, then scrolls the list. With 5 slots and 8 entries, currentDetail stops at 4
			// and detailListOffset then rises to 3, reaching entry 7.
			if (currentDetail < Mathf.Min(detailSlots.Length - 1, detailListLength - 1))
			{
				currentDetail++;
				UpdateItemList(true);
				FPAudio.PlaySfx(sfxItemScroll);
			}
			else //Scroll the list forward if too far right
			{
				if (currentDetail + detailListOffset < detailListLength - 1)
				{
					detailListOffset++;
					UpdateItemList(true);
					FPAudio.PlaySfx(sfxItemScroll);
				}
			}
		}
		else if (FPStage.menuInput.left)
		{
			if (currentDetail > 0)
			{
				currentDetail--;
				UpdateItemList(true);
				FPAudio.PlaySfx(sfxItemScroll);
			}
			else //Scroll the list back if too far left
			{
				if (detailListOffset > 0)
				{
					detailListOffset--;
					UpdateItemList(true);
					FPAudio.PlaySfx(sfxItemScroll);
				}
			}
		}
		else if (FPStage.menuInput.down ||
				 FPStage.menuInput.confirm)
		{
			// Down or confirm enter the buttons and keep the last menuSelection; cancel jumps
			// straight to DONE.
			itemCursor.SetActive(false);
			state = State_Options;
			FPAudio.PlaySfx(FPAudio.SFX_MOVE);
		}
		else if (FPStage.menuInput.cancel)
		{
			itemCursor.SetActive(false);
			menuSelection = BUTTON_DONE;
			state = State_Options;
			FPAudio.PlaySfx(FPAudio.SFX_MOVE);
		}

		UpdateMenuPosition();
	}

	void State_Options()
    {
		//Menu selection highlighting
		for (int i = 0; i < buttonCount; i++)
		{
			if (i == menuSelection)
			{
				// The cursor is placed 32 units left of the highlighted button.
				cursor.transform.position = pfButtons[i].transform.position + new Vector3(-32, 0, 0);
				menuButtons[i].sprite = menuSpritesSelected[i];
			}
			else
			{
				menuButtons[i].sprite = menuSpritesRegular[i];
			}
		}

        // The lock sprite replaces the highlight whenever the focused entry cannot be bought.
        if (!canBuy)
		{
			menuButtons[BUTTON_BUY].sprite = lockSprite;
		}

        // After a purchase, input waits here. Badge checks run either when this countdown runs out
        // or through OnMenuItemGetTimerExpired, when the banner expires and zeroes the timer
        // first.
        if (inputLockTimer > 0)
        {
			inputLockTimer -= FPStage.frame;
			if(inputLockTimer <= 0)
            {
				FPSaveManager.BadgeCheck(FPSaveManager.BADGE_ALLCHARMS, 0);
				FPSaveManager.BadgeCheck(FPSaveManager.BADGE_ALLITEMS, 0);
				FPSaveManager.BadgeCheck(FPSaveManager.BADGE_ALLSTONES, 0);
				FPSaveManager.BadgeCheck(FPSaveManager.BADGE_MUSIC, 0);
            }
        }
        else
        {


            if (FPStage.menuInput.up)
            {
                if (menuSelection == BUTTON_BUY)
                {
                    //Hide menu buttons
                    for (int i = 0; i < buttonCount; i++)
                    {
                        menuButtons[i].sprite = menuSpritesRegular[i];
                    }
                    if (!canBuy)
                    {
                        menuButtons[BUTTON_BUY].sprite = lockSprite;
                    }
                    // Moves the button cursor off-screen to x -999 while the item cursor is shown.
                    cursor.transform.position = new Vector3(-999, 0, 0);
                    itemCursor.SetActive(true);

                    menuSelection = BUTTON_BUY;
                    state = State_ItemSelect;
                    FPAudio.PlaySfx(FPAudio.SFX_MOVE);
                }
                else
                {
                    menuSelection--;
                    FPAudio.PlaySfx(FPAudio.SFX_MOVE);
                }
            }
            else if (FPStage.menuInput.down && menuSelection == BUTTON_BUY)
            {
                // Down only moves from BUY to DONE, and up from DONE returns to BUY, so the two
                // buttons do not wrap.
                menuSelection++;
                FPAudio.PlaySfx(FPAudio.SFX_MOVE);
            }
            else if (FPStage.menuInput.confirm)
            {
                // All three values describe the focused entry at currentDetail + detailListOffset.
                int theItem = (int)itemsForSale[currentDetail + detailListOffset];
                int theTrack = (int)musicID[currentDetail + detailListOffset];
                int theCost = itemCosts[currentDetail + detailListOffset];
                if (menuSelection == BUTTON_BUY)
                {
                    //"BUY"
                    if (canBuy)
                    {
                        // buyItem only records whether the player can afford the entry. Ownership
                        // and the star card requirement are checked below, so a purchase needs all
                        // three plus canBuy.
                        bool buyItem = false;
                        if (payWithCrystals)
                        {
                            if (FPSaveManager.totalCrystals >= theCost)
                            {
                                buyItem = true;
                            }
                        }
                        else
                        {
                            if (FPSaveManager.totalGoldGems >= theCost)
                            {
                                buyItem = true;
                            }
                        }

                        //Check if item is a music track
                        if (theItem == 0)
                        {
                            //If not already unlocked and gems are enough
                            if (FPSaveManager.musicTracks[theTrack] == false
                                && buyItem
                                && starCardRequirements[currentDetail + detailListOffset] <= FPSaveManager.TotalStarCards())
                            {
                                // Marks the track owned and spends the cost in the chosen
                                // currency. UpdateItemList then sees the entry as owned, sets
                                // canBuy false and shows the owned panel; the list is not
                                // re-sorted.
                                FPSaveManager.musicTracks[theTrack] = true;
                                if (payWithCrystals)
                                {
                                    FPSaveManager.totalCrystals -= theCost;
                                }
                                else
                                {
                                    FPSaveManager.totalGoldGems -= theCost;
                                }
                                UpdateItemList(true);
                                FPAudio.PlaySfx(sfxBuy);
                                MenuItemGet itemGetHUD = Instantiate(pfItemBanner);
                                //Yes you can get BLANK vinyl
                                itemGetHUD.powerup = FPPowerup.NONE;
                                itemGetHUD.musicID = theTrack;
                                itemGetHUD.MenuItemGetTimerExpired += OnMenuItemGetTimerExpired;
                                // Input stays locked for 90 frames, or less if the banner's expiry
                                // callback fires first.
                                inputLockTimer = 90f;
                            }
                        }
                        else {
                            if (FPSaveManager.inventory[theItem] == 0
                        && buyItem
                        && starCardRequirements[currentDetail + detailListOffset] <= FPSaveManager.TotalStarCards())
                            {
                                // Items are marked owned by setting their inventory count to 1.
                                FPSaveManager.inventory[theItem] = 1;
                                if (payWithCrystals)
                                {
                                    FPSaveManager.totalCrystals -= theCost;
                                }
                                else
                                {
                                    FPSaveManager.totalGoldGems -= theCost;
                                }
                                UpdateItemList(true);
                                FPAudio.PlaySfx(sfxBuy);
                                MenuItemGet itemGetHUD = Instantiate(pfItemBanner);
                                itemGetHUD.powerup = itemsForSale[currentDetail + detailListOffset];
                                itemGetHUD.MenuItemGetTimerExpired += OnMenuItemGetTimerExpired;
                                inputLockTimer = 90f;
                            }
                        }
                    }
                }
                else if (menuSelection == BUTTON_DONE)
                {
                    //"DONE"
                    state = State_Close;
                    // Reset so that State_Close counts its 30 frames from zero.
                    genericTimer = 0;
                }
            }
        }

		UpdateMenuPosition();
	}

	void State_Close()
    {
		float ratio = 5.0f * FPStage.frameScale;
		// Eases y toward -360: y' = (y*(ratio-1)-360)/ratio, so from 0 with ratio 5 it reaches -72
		// on the first frame. The hub waits for this slide to pass y -100.
		transform.localPosition = new Vector3(transform.localPosition.x,
			(transform.localPosition.y * (ratio - 1.0f) - 360) / ratio,
			transform.localPosition.z);

		genericTimer += FPStage.frame;
		// At one frame per update this ends after 31 updates, releasing the pause request taken in
		// Start before the object is destroyed.
		if(genericTimer > 30)
        {
			FPStage.currentStage.ResetRequestDisablePausing(this);
			Destroy(gameObject);
		}
	}

	//Keeps track of which items in list need to be selectable
	//And purchased items are highlighted
	void UpdateItemList(bool updateText)
    {
		int starCardsGotten = FPSaveManager.TotalStarCards();

		//Update list
		detailListLength = itemsForSale.Length;
		// Slot i shows entry i + detailListOffset; slots past the end of the list are blanked.
		for (int i = 0; i < powerups.Length; i++)
        {
            int thePowerup = i + detailListOffset;
            if (thePowerup >= 0 && thePowerup < itemsForSale.Length)
			{
				//Set powerup and vinyl icons
				if (starCardsGotten >= 
					starCardRequirements[Mathf.Min(starCardRequirements.Length - 1, thePowerup)])
				{
					if ((int)itemsForSale[thePowerup] == 0)
					{
						//Black sprite
						powerups[i].SetDigitValue(0);
						//Vinyl icon
						vinyls[i].SetDigitValue(1);
					}
					else
					{
						//Equippable item
						powerups[i].SetDigitValue((int)itemsForSale[thePowerup]);
						//Not a vinyl
						vinyls[i].SetDigitValue(0);
					}
				}
				else
				{
					//Question mark
					powerups[i].SetDigitValue(1);
					//Not a vinyl
					vinyls[i].SetDigitValue(0);
				}

				//Find which items are owned
				checkmarks[i].SetActive(false);
				// The checkmark shows ownership even when the entry is locked: music checks
				// musicTracks by musicID, and items check for an inventory count above 0.
				if((int)itemsForSale[thePowerup] == 0)
                {
					if (FPSaveManager.musicTracks[(int)musicID[thePowerup]])
					{
						checkmarks[i].SetActive(true);
					}
				}
				else if (FPSaveManager.inventory[(int)itemsForSale[thePowerup]]
					> 0)
				{
					checkmarks[i].SetActive(true);
				}
				
			}
			else
			{
				//Null
				powerups[i].SetDigitValue(0);
				vinyls[i].SetDigitValue(0);
				checkmarks[i].SetActive(false);
			}
		}

		// Currency totals are refreshed on every call, including after purchases.
		playerCrystals.GetComponent<TextMesh>().text = FPSaveManager.totalCrystals.ToString();
		playerGoldGems.GetComponent<TextMesh>().text = FPSaveManager.totalGoldGems.ToString();

		if (updateText)
		{
			int theDetail = currentDetail + detailListOffset;
			// The price index is clamped to the last cost.
			int thePrice = itemCosts[Mathf.Min(itemCosts.Length - 1, theDetail)];

			bool isMusic = false;

			if((int)itemsForSale[theDetail] == 0)
            {
				isMusic = true;
            }

			bool itemBought = false;
			if(isMusic)
            {
				if (FPSaveManager.musicTracks[(int)musicID[theDetail]])
				{
					itemBought = true;
				}
			}
            else
            {
				if (FPSaveManager.inventory[(int)itemsForSale[theDetail]] > 0)
				{
					itemBought = true;
				}
			}

			// Picks one of three panels: owned, locked by star cards, or buyable. Only the buyable
			// case can leave canBuy true.
			if (itemBought)
            {
				//Show "owned" text
				locked.SetActive(false);
				notPurchased.SetActive(false);
				purchased.SetActive(true);

				canBuy = false; //Already bought

				//Update item description
				if (isMusic)
                {
					itemDescription.GetComponent<TextMesh>().text =
						FPStage.WrapText(MUSIC_DESCRIPTION, 40);
					//Music Name
					detailName[0].GetComponent<TextMesh>().text =
						"Vinyl (" + FPSaveManager.GetMusicTrackName((int)musicID[theDetail]) + ")";
				}
				else
                {
					string bonusText = string.Empty;
					float theBonus = FPSaveManager.GetItemBonus(itemsForSale[theDetail]);
					// Gem and bottle boosters get no bonus line. Other items with a bonus above 0
					// show it as a percentage, so 0.25 becomes "Bonus: 25%" above the wrapped
					// description.
					if (itemsForSale[theDetail] != FPPowerup.GEM_BOOSTER
						&& itemsForSale[theDetail] != FPPowerup.BOTTLE_BOOSTER
						&& theBonus > 0)
					{
						bonusText = "Bonus: " + (theBonus * 100).ToString() + "%\n";
					}

					itemDescription.GetComponent<TextMesh>().text =
						bonusText + FPStage.WrapText(
						FPSaveManager.GetItemDescription(itemsForSale[theDetail]), 40);
					//Item Name
					detailName[0].GetComponent<TextMesh>().text =
						FPSaveManager.GetItemName(itemsForSale[theDetail]);
				}
			}
			else
			{
				if (starCardsGotten < 
					starCardRequirements[Mathf.Min(starCardRequirements.Length - 1, theDetail)])
				{
					//Show "locked" text
					locked.SetActive(true);
					notPurchased.SetActive(false);
					purchased.SetActive(false);

					canBuy = false; //Not yet unlocked	

					// Shows progress as collected/required, for example 3/10.
					starCardCost.GetComponent<TextMesh>().text = 
						starCardsGotten.ToString() 
						+ "/" 
						+ starCardRequirements[theDetail].ToString();

					// Locked entries show the first paragraph of the description's own text in
					// place of the item's.
					itemDescription.GetComponent<TextMesh>().text =
						FPStage.WrapText(itemDescription.paragraph[0], 40);

					detailName[0].GetComponent<TextMesh>().text =
						"? ? ? ? ?";
				}
				else
				{
					//Show "buyable" text
					locked.SetActive(false);
					notPurchased.SetActive(true);
					purchased.SetActive(false);

					canBuy = true; //Can buy

					goldGemCost.GetComponent<TextMesh>().text = thePrice.ToString();

					// canBuy drops back to false when the price exceeds the player's total in the
					// chosen currency; an equal amount is enough.
					if (payWithCrystals)
					{
						if (thePrice > FPSaveManager.totalCrystals)
						{
							canBuy = false; //Not enough crystals
						}
					}
					else
					{
						if (thePrice > FPSaveManager.totalGoldGems)
						{
							canBuy = false; //Not enough gold gems
						}
					}
					if (isMusic)
					{
						itemDescription.GetComponent<TextMesh>().text =
							FPStage.WrapText(MUSIC_DESCRIPTION, 40);
						//Music Name
						detailName[0].GetComponent<TextMesh>().text =
							"Vinyl (" + FPSaveManager.GetMusicTrackName((int)musicID[theDetail]) + ")";
					}
					else
					{
						string bonusText = string.Empty;
						float theBonus = FPSaveManager.GetItemBonus(itemsForSale[theDetail]);
						if (itemsForSale[theDetail] != FPPowerup.GEM_BOOSTER
						&& itemsForSale[theDetail] != FPPowerup.BOTTLE_BOOSTER
						&& theBonus > 0)
						{
							bonusText = "Bonus: " + (theBonus * 100).ToString() + "%\n";
						}

						itemDescription.GetComponent<TextMesh>().text =
							bonusText + FPStage.WrapText(
							FPSaveManager.GetItemDescription(itemsForSale[theDetail]), 40);
						//Item Name
						detailName[0].GetComponent<TextMesh>().text =
							FPSaveManager.GetItemName(itemsForSale[theDetail]);
					}
				}
			}

			// Scrollbar x runs from 0 to 352 across the list: theDetail divided by the larger of
			// slots-1 and length-1. With 5 slots and 8 entries, entry 7 gives 352; with 5 slots
			// and 3 entries, entry 2 gives 176.
			detailScrollbar.transform.localPosition = detailScrollbarStart + new Vector3((float)theDetail / (float)Mathf.Max(detailSlots.Length - 1, detailListLength - 1) * 352, 0, 0);
		}
	}

	/// <summary>
	/// Stable partition: unowned entries come first in their old order, owned entries after. Owned
	/// entries get a star card requirement of 0, so they never show as locked. For example,
	/// A(owned), B, C(owned), D becomes B, D, A, C. The fields are replaced by new arrays, so
	/// arrays handed in by the creator are not written to.
	/// </summary>
	void SortItems()
    {
		//Find purchased items
		FPPowerup[] purchasedItems = new FPPowerup[itemsForSale.Length];
		int[] purchasedItemCosts = new int[itemCosts.Length];
		FPMusicTrack[] purchasedItemMusicIDs = new FPMusicTrack[musicID.Length];
		int[] purchasedItemStarCardReqs = new int[starCardRequirements.Length];
		int purchasedIndex = 0;
		for(int i = 0; i < itemsForSale.Length; i++)
        {
			if (((int)itemsForSale[i] != 0 && FPSaveManager.inventory[(int)itemsForSale[i]] > 0)
				|| ((int)itemsForSale[i] == 0 && FPSaveManager.musicTracks[(int)musicID[i]]))
			{
				purchasedItems[purchasedIndex] = itemsForSale[i];
				purchasedItemCosts[purchasedIndex] = itemCosts[i];
				purchasedItemMusicIDs[purchasedIndex] = musicID[i];
				purchasedItemStarCardReqs[purchasedIndex] = 0; //Already purchased
				purchasedIndex++;
			}
		}

		//Find unpurchased items and move them to the front of the lists
		FPPowerup[] unpurchasedItems = new FPPowerup[itemsForSale.Length];
		int[] unpurchasedItemCosts = new int[itemCosts.Length];
		FPMusicTrack[] unpurchasedItemMusicIDs = new FPMusicTrack[musicID.Length];
		int[] unpurchasedItemStarCardReqs = new int[starCardRequirements.Length];
		purchasedIndex = 0;
		// This pass tests the opposite ownership condition to the first, so each entry lands in
		// exactly one group.
		for (int i = 0; i < itemsForSale.Length; i++)
		{
			if (((int)itemsForSale[i] != 0 && FPSaveManager.inventory[(int)itemsForSale[i]] == 0)
				|| ((int)itemsForSale[i] == 0 && !FPSaveManager.musicTracks[(int)musicID[i]]))
			{
				unpurchasedItems[purchasedIndex] = itemsForSale[i];
				unpurchasedItemCosts[purchasedIndex] = itemCosts[i];
				unpurchasedItemMusicIDs[purchasedIndex] = musicID[i];
				unpurchasedItemStarCardReqs[purchasedIndex] = starCardRequirements[i];
				purchasedIndex++;
			}
		}

		//Put purchased items behind unpurchased items
		int splitPoint = purchasedIndex;
		// splitPoint is the unowned count; owned entries fill the indexes from splitPoint to the
		// end.
		for(; purchasedIndex < itemsForSale.Length; purchasedIndex++)
        {
			unpurchasedItems[purchasedIndex] = purchasedItems[purchasedIndex - splitPoint];
			unpurchasedItemCosts[purchasedIndex] = purchasedItemCosts[purchasedIndex - splitPoint];
			unpurchasedItemMusicIDs[purchasedIndex] = purchasedItemMusicIDs[purchasedIndex - splitPoint];
			unpurchasedItemStarCardReqs[purchasedIndex] = purchasedItemStarCardReqs[purchasedIndex - splitPoint];
        }

		itemsForSale = unpurchasedItems;
		itemCosts = unpurchasedItemCosts;
		musicID = unpurchasedItemMusicIDs;
		starCardRequirements = unpurchasedItemStarCardReqs;
	}

	/// <summary>
	/// Scans every entry, so with duplicates the last match decides. A match inside the window only
	/// moves currentDetail; one beyond it also changes detailListOffset.
	/// </summary>
	void FindItem(FPPowerup item)
	{
		//For moving to newly equipped item after purchase
		for (int i = 0; i < itemsForSale.Length; i++)
		{
			if (itemsForSale[i] == item)
			{
				if (i < detailSlots.Length + detailListOffset)
				{
					currentDetail = i - detailListOffset;
				}
				else
				{
					//Move item all the way to the right
					detailListOffset = i - detailSlots.Length;
					currentDetail = detailSlots.Length - 1;
				}
			}
		}
	}

	//Item get banner expired
	void OnMenuItemGetTimerExpired(MenuItemGet menuItemGet)
    {
		// Unsubscribes so the banner keeps no reference to this menu, then ends the input lock and
		// runs the same badge checks as the countdown in State_Options.
		menuItemGet.MenuItemGetTimerExpired -= OnMenuItemGetTimerExpired;
		inputLockTimer = 0f;

		FPSaveManager.BadgeCheck(FPSaveManager.BADGE_ALLCHARMS, 0);
		FPSaveManager.BadgeCheck(FPSaveManager.BADGE_ALLITEMS, 0);
		FPSaveManager.BadgeCheck(FPSaveManager.BADGE_ALLSTONES, 0);
		FPSaveManager.BadgeCheck(FPSaveManager.BADGE_MUSIC, 0);
	}
}
