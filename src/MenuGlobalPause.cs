/*
 * Runs the pause screen as a small state machine: Update calls whichever method is stored in state
 * each frame, and those methods reassign state to move between picking a folder, browsing
 * inventory, logs, badges or misc options, waiting on a spawned submenu, and fading out to the
 * title. Start reads FPSaveManager totals, inventory, records, NPC flags and badges into counters
 * and lists, captures each scrollbar's resting position and creates the detail-slot powerup icons.
 * The list screens share one pattern: a cursor inside the visible slots plus a scroll offset into
 * a longer list, redrawn by an Update method that also slides a scrollbar. Window and slot
 * positions ease toward targets each frame rather than jumping.
 */
using UnityEngine;

public class MenuGlobalPause : MonoBehaviour
{
    /// <summary>
    /// Current state method. Update invokes it every frame once FPStage.objectsRegistered is set,
    /// and each state method reassigns it to switch screens.
    /// </summary>
    public FPObjectState state;
    
    [Header("Folders")]
	public MenuFolder[]	folder;
    public GameObject windows;
	public Sprite  		tabOn;
	public Sprite  		tabOff;
	/// <summary>
	/// Index of the highlighted folder. It also sets the target height of windows at 360 units per
	/// folder, so folder 2 eases the windows object toward y = 720.
	/// </summary>
	byte	currentWindow = 0;
	byte	currentTab    = 0;
	
	//Inventory stuff
    [Header("Inventory Menu")]
    public SpriteRenderer playerInfoSprite;
    public MenuText  playerInfoName;
    public Sprite[] playerSprites;
    public FPHudDigit powerupIcon;
    public GameObject[] detailSlots;
    public MenuText[] detailName;
    public GameObject detailScrollbar;
    /// <summary>
    /// Local x targets for the detail slots; the slot under the cursor eases toward the selected
    /// value and every other slot toward the regular one.
    /// </summary>
    public float     detailXOffsetRegular;
    public float     detailXOffsetSelected;
    public GameObject[] overviewCounters;
    public GameObject[] itemCounters;
    public GameObject[] timeCapsules;
    public Sprite[] timeCapsuleSprites;
    public MenuText  itemDescription;
    public FPPowerup[]   powerupSortingOrder;
    /// <summary>
    /// Scroll state for the inventory details tab. currentDetail is the highlighted visible slot,
    /// detailListOffset counts the entries scrolled past above it, and detailListLength is the
    /// total entry count rebuilt by UpdateItemList, so the selected entry is currentDetail +
    /// detailListOffset.
    /// </summary>
    Vector3       detailScrollbarStart;
    int           currentDetail = 0;
    int           detailListOffset = 0;
    /// <summary>
    /// One icon per detail slot, created at the end of Start. It is null until then, and
    /// UpdateItemList checks for that.
    /// </summary>
    FPHudDigit[]  powerups;
    int           detailListLength;
    
    [Header("Record Menu")]
    public SpriteRenderer[] recordTabs;
    public Sprite[] recordTabSprites;
    public MenuText[] recordNames;
    public MenuText[] recordTimes;
    public SpriteRenderer[] recordRanks;
    public Sprite[] recordRankSprites;
    public GameObject recordScrollbar;
    public MenuText  stageName;
    public SpriteRenderer stageIcon;
    public Sprite[] stageIconSprites;
    public MenuText  stageTime;
    public MenuText  stageParTime;
    public SpriteRenderer[] hudCollectibles;
    public Sprite[] hudCollectibleSprites;
    public FPMusicTrack[] hudVinylID;
    public FPPowerup[]    hudChestItem;
    
    [Header("Citizens Menu")]
    public SpriteRenderer[] npcTabs;
    public Sprite[] npcTabSprites;
    public MenuText[] npcNames;
    public GameObject npcScrollbar;
    public MenuText  npcNameHeader;
    public MenuText  npcSpecies;
    public MenuText  npcHome;
    public SpriteRenderer npcPreviewSprite;
    public float npcPreviewFloorY;
    /// <summary>
    /// These use the same cursor-plus-offset scheme as the details tab, for the records list and
    /// the citizens list. UpdateRecordsList and UpdateNPCList recount the lengths on every call.
    /// </summary>
    Vector3       recordScrollbarStart;
    int           currentRecord = 0;
    int           recordListOffset = 0;
    int           recordListLength;
    Vector3       npcScrollbarStart;
    int           currentNPC = 0;
    int           npcListOffset = 0;
    int           npcListLength;
    
    [Header("Badges Menu")]
    public GameObject badgeCursor;
    /// <summary>
    /// Badge IDs in display order. Grid position p (row-major, 7 per row) shows badge
    /// badgeOrder[p], and that ID indexes FPSaveManager.badges and badgeSprites.
    /// </summary>
    public int[]         badgeOrder;
    public SpriteRenderer[] badges;
    public Sprite[] badgeBlankSprites;
    public Sprite[] badgeSprites;
    public GameObject badgeScrollbar;
    public MenuText  badgeName;
    public MenuText  badgeDescription;
    Vector3       badgeScrollbarStart;
    /// <summary>
    /// Cursor within the 7-column, 3-row visible badge grid, plus how many whole rows are scrolled
    /// past. The absolute grid position is column + (row + offset) * 7.
    /// </summary>
    int           currentBadgeColumn;
    int           currentBadgeRow;
    int           currentBadgeRowOffset;

    [Header("Misc Menu")]
	public MenuCursor 	cursor;
    public MenuOption[]	menuOptions;
    
    //Debug
    [Header("Debug")]
    public bool debugMode;
    public int  debugCrystals;
    public int  debugGoldGems;
    public int  debugCores;
    public int  debugTiks;
    public int  debugShades;
    public int  debugFlowers;
	
	//Misc Stuff
    int   buttonCount;
    SpriteRenderer textboxRenderer;
    float genericTimer;
    /// <summary>
    /// Highlighted misc button. A value equal to buttonCount matches no button, so
    /// UpdateMenuPosition deselects all of them.
    /// </summary>
    int   menuSelection;
    /// <summary>
    /// Hold acceleration built up by EnhanceScrolling, kept between 0 and 4.
    /// </summary>
    float scrollTimer;
    
    [Header("Menus")]
    public MenuJukebox        menuJukebox;
    public MenuAlbum          menuAlbum;
    public MenuInstructions   menuGuide;
    public MenuSettings       menuSettings;
    public GameObject         sourceMenu;
    /// <summary>
    /// Submenu spawned from the misc folder. State_WaitForMenu polls it until it is destroyed.
    /// </summary>
    GameObject    			  targetMenu;
    
    //Likely permanent
    const int FOLDER_INVENTORY   = 0;
    const int FOLDER_LOG         = 1;
    const int FOLDER_MISC        = 2;
    const int TAB_OVERVIEW       = 0;
    const int TAB_DETAILS        = 1;
    const int TAB_RECORDS        = 0;
    const int TAB_NPCS           = 1;
    const int TAB_BADGES         = 0;
    /// <summary>
    /// Positions in both itemCounters and overviewCounters, so the same index picks the same
    /// collectible in each panel.
    /// </summary>
    const int COUNTER_CRYSTALS   = 0;
    const int COUNTER_GOLDGEMS   = 1;
    const int COUNTER_STARCARDS  = 2;
    const int COUNTER_CORES      = 3;
    const int COUNTER_TIKS       = 4;
    const int COUNTER_SHADES     = 5;
    const int COUNTER_FLOWERS    = 6;
    const int COUNTER_LOGS       = 7;
    /// <summary>
    /// Codes returned by FPSaveManager.GetNPCSpecies, turned into display text in UpdateNPCList.
    /// Any code without a case there shows "Unknown".
    /// </summary>
    const int SPECIES_UNKOWN     = 0;   
    const int SPECIES_CAT        = 1;   
    const int SPECIES_BIRD       = 2;   
    const int SPECIES_BEAR       = 3;   
    const int SPECIES_PANDA      = 4;   
    const int SPECIES_REDPANDA   = 5;   
    const int SPECIES_MONKEY     = 6;   
    const int SPECIES_DOG        = 7;   
    const int SPECIES_DEER       = 8;   
    const int SPECIES_FOX        = 9;   
    const int SPECIES_RABBIT     = 10;  
    const int SPECIES_DRAGON     = 11;  
    const int SPECIES_BAT        = 12;  
    const int SPECIES_BOAR       = 13;  
    const int SPECIES_OTTER      = 14;  
    const int SPECIES_RACCOON    = 15;  
    const int SPECIES_GOAT       = 16;  
    const int SPECIES_HEDGEHOG   = 17;  
    const int SPECIES_REPTILIAN  = 18;  
    const int SPECIES_MOUSE      = 20;  
    const int SPECIES_FERRET     = 21;  
    const int SPECIES_PLANT      = 22;  
    const int SPECIES_ROBOT      = 23;  
    const int SPECIES_PANGOLIN   = 24;
    /// <summary>
    /// Codes returned by FPSaveManager.GetNPCHome. As with species, a code without a case displays
    /// "Unknown".
    /// </summary>
    const int HOME_UNKOWN        = 0;   
    const int HOME_SHANGTU       = 1;   
    const int HOME_SHANGMU       = 2;   
    const int HOME_SHUIGANG      = 3;   
    const int HOME_PARUSA        = 4;   
    /// <summary>
    /// Per-badge values in FPSaveManager.badges. Only BADGE_HIDDEN is tested here, so any other
    /// value shows the badge art and name.
    /// </summary>
    const byte BADGE_HIDDEN      = 0;
    const byte BADGE_SHOWN       = 1;
    const byte BADGE_COLLECTED   = 2;
    
    public byte[]         debugLogs = new byte[13];
    public byte[]         debugInventory = new byte[50];
    public int[]          debugTimeRecord = new int[40];
    public byte[]         debugNpcFlag = new byte[117];
    public byte[]         debugBadges = new byte[61];

	void Start ()
	{
	    //Debug
	    debugMode = false;
        if (debugMode)
		{
            FPSaveManager.totalCrystals   = debugCrystals;
            FPSaveManager.totalGoldGems   = debugGoldGems;
            FPSaveManager.totalCores      = debugCores;
            FPSaveManager.totalTiks       = debugTiks;
            FPSaveManager.totalShades     = debugShades;
            FPSaveManager.totalFlowers    = debugFlowers;
            FPSaveManager.timeCapsules    = debugLogs;
            FPSaveManager.inventory       = debugInventory;
            FPSaveManager.timeRecord      = debugTimeRecord;
            FPSaveManager.npcFlag         = debugNpcFlag;
            FPSaveManager.badges          = debugBadges;
		}
        
        // Fill the details-tab and overview counters from the save totals. The star card counter
        // in itemCounters is filled later, by CreateOverviewList.
        itemCounters[COUNTER_CRYSTALS].GetComponent<TextMesh>().text  = FPSaveManager.totalCrystals.ToString();
        itemCounters[COUNTER_GOLDGEMS].GetComponent<TextMesh>().text  = FPSaveManager.totalGoldGems.ToString();
        itemCounters[COUNTER_CORES].GetComponent<TextMesh>().text     = FPSaveManager.totalCores.ToString();
        itemCounters[COUNTER_LOGS].GetComponent<TextMesh>().text      = FPSaveManager.TotalLogs().ToString();
        
        overviewCounters[COUNTER_CRYSTALS].GetComponent<TextMesh>().text  = FPSaveManager.totalCrystals.ToString();
        overviewCounters[COUNTER_GOLDGEMS].GetComponent<TextMesh>().text  = FPSaveManager.totalGoldGems.ToString();
        overviewCounters[COUNTER_STARCARDS].GetComponent<TextMesh>().text = FPSaveManager.TotalStarCards().ToString();
        overviewCounters[COUNTER_CORES].GetComponent<TextMesh>().text     = FPSaveManager.totalCores.ToString();
        overviewCounters[COUNTER_TIKS].GetComponent<TextMesh>().text      = FPSaveManager.totalTiks.ToString();
        overviewCounters[COUNTER_SHADES].GetComponent<TextMesh>().text    = FPSaveManager.totalShades.ToString();
        overviewCounters[COUNTER_FLOWERS].GetComponent<TextMesh>().text   = FPSaveManager.totalFlowers.ToString();
        overviewCounters[COUNTER_LOGS].GetComponent<TextMesh>().text      = FPSaveManager.TotalLogs().ToString();
        
	    //Get initial states
		buttonCount    = menuOptions.Length;
		// menuSelection starts past the last button, so no misc option is highlighted until
		// entering the misc folder sets it to 0.
		menuSelection  = buttonCount;
        // Scrollbar start positions are captured once. Each update method offsets its bar downward
        // from this point, not from the bar's current position.
        detailScrollbarStart = detailScrollbar.transform.localPosition;
        recordScrollbarStart = recordScrollbar.transform.localPosition;
        npcScrollbarStart = npcScrollbar.transform.localPosition;
        badgeScrollbarStart = badgeScrollbar.transform.localPosition;

        //Set initial favourite badge cursor position
        int lastBadgeIndex = 0;
        for (int i = 0; i < badgeOrder.Length; i++)
        {
            if (badgeOrder[i] == FPSaveManager.lastBadgeObtained)
            {
                lastBadgeIndex = i;
                break;
            }
        }
        // Keep the cursor on at most the lowest of the three visible rows and push the remaining
        // rows into the scroll offset. Example: position 30 is in grid row 4, which gives column
        // 2, row 2 and offset 2.
        currentBadgeColumn = lastBadgeIndex % 7;
        currentBadgeRow = Mathf.Min(lastBadgeIndex / 7, 2);
        currentBadgeRowOffset = Mathf.Max((lastBadgeIndex / 7) - 2, 0);
        badgeCursor.transform.position = badges[currentBadgeColumn + (currentBadgeRow * 7)].transform.position;

        //Create the overview panel's list of powerups
        CreateOverviewList();

        //Update records
        UpdateRecordsList();

        //Update badges
        UpdateBadges();
        
        //Update the inventory item list
        UpdateItemList(false);
        

	    state = State_FolderSelect;

        // One icon per detail slot, parented to its slot so it follows the slot's easing x
        // position. The local offset (16, 1) places it inside the slot, and sorting order 12 draws
        // it over the slot art.
        powerups = new FPHudDigit[detailSlots.Length];
        for (int i = 0; i < powerups.Length; i++)
        {
            powerups[i]                 = Instantiate(powerupIcon);
            powerups[i].transform.parent = detailSlots[i].transform;
            powerups[i].transform.localPosition = new Vector3(16, 1, 0);
            powerups[i].GetComponent<SpriteRenderer>().sortingOrder = 12;
        }

        //Set player
        int npcIndex = 0;
        switch (FPSaveManager.character)
        {
        	case FPCharacterID.LILAC:
		        npcIndex = FPSaveManager.GetNPCNumber("Lilac");
		        FPSaveManager.npcFlag[npcIndex] = (byte)Mathf.Max(1, FPSaveManager.npcFlag[npcIndex]);
		        playerInfoSprite.sprite = playerSprites[0];
        		playerInfoName.GetComponent<TextMesh>().text = playerInfoName.paragraph[0];
		        break;
		    case FPCharacterID.CAROL: case FPCharacterID.BIKECAROL:
		        npcIndex = FPSaveManager.GetNPCNumber("Carol");
		        FPSaveManager.npcFlag[npcIndex] = (byte)Mathf.Max(1, FPSaveManager.npcFlag[npcIndex]);
		        playerInfoSprite.sprite = playerSprites[1];
        		playerInfoName.GetComponent<TextMesh>().text = playerInfoName.paragraph[1];
		        break;
		    case FPCharacterID.MILLA:
		        npcIndex = FPSaveManager.GetNPCNumber("Milla");
		        FPSaveManager.npcFlag[npcIndex] = (byte)Mathf.Max(1, FPSaveManager.npcFlag[npcIndex]);
		        playerInfoSprite.sprite = playerSprites[2];
        		playerInfoName.GetComponent<TextMesh>().text = playerInfoName.paragraph[2];
		        break;
		    case FPCharacterID.NEERA:
		        npcIndex = FPSaveManager.GetNPCNumber("Neera");
		        FPSaveManager.npcFlag[npcIndex] = (byte)Mathf.Max(1, FPSaveManager.npcFlag[npcIndex]);
		        playerInfoSprite.sprite = playerSprites[3];
        		playerInfoName.GetComponent<TextMesh>().text = playerInfoName.paragraph[3];
		        break;
        }
        
        //if classic mode, deactivate log's final tab
        if (FPSaveManager.gameMode == FPGameMode.CLASSIC)
        {
            folder[FOLDER_LOG].folderTabs[TAB_NPCS].gameObject.SetActive(false);
        }
	}

    void Update()
    {
        // Menu input is refreshed here only when the stage is not in its paused state and no
        // submenu is open. Otherwise this object reads FPStage.menuInput as it already stands.
        if (FPStage.state != FPStageState.STATE_PAUSED && state != State_WaitForMenu)
        {
            FPStage.UpdateMenuInput(false);
        }

        // States run only after FPStage reports that its objects are registered.
        if (FPStage.objectsRegistered && state != null)
        {
            state();
        }

        // Ease the windows object toward currentWindow * 360. Each frame covers 1/(frameScale*5)
        // of the remaining gap. Example: at frameScale 1, moving from 0 toward 360 reaches 72 on
        // the first frame and 129.6 on the next.
        float window_speed = FPStage.frameScale * 5f;
        float window_y = (windows.transform.localPosition.y * (window_speed - 1) + (currentWindow * 360)) / window_speed;
        windows.transform.localPosition = new Vector3(0, window_y, 0);

        // Runs every frame, so the misc buttons' highlight follows menuSelection in every state.
        UpdateMenuPosition();
    }

    void LateUpdate()
    {
        // LateUpdate runs after Update and the Animator, so it sees the sprite chosen this frame.
        // The preview's y is set to npcPreviewFloorY plus that sprite's pivot.y, which Unity gives
        // in pixels; x and z stay as they are.
        if (npcPreviewSprite.sprite != null)
        {
            npcPreviewSprite.gameObject.transform.localPosition = new Vector3(npcPreviewSprite.gameObject.transform.localPosition.x, npcPreviewFloorY + npcPreviewSprite.sprite.pivot.y, npcPreviewSprite.gameObject.transform.localPosition.z);
        }
    }

    //Update pause menu buttons
    void UpdateMenuPosition()
	{
        // Put the menu cursor 32 units left of the selected button and set selected on that button
        // only. When menuSelection is out of range, every button is deselected and the cursor
        // stays where it was.
        for (int i = 0; i < buttonCount; i++)
        {
            if (i == menuSelection)
            {
                cursor.transform.position = new Vector3(menuOptions[i].transform.position.x - 32, menuOptions[i].transform.position.y, menuOptions[i].transform.position.z);
                menuOptions[i].selected = true;
            }
            else
            {
                menuOptions[i].selected = false;
            }
        }
    }


    //Folder selection state
	void State_FolderSelect()
	{
        if (currentTab == 0)
        {
            currentTab = 1;
        }

        // Up and down move between folders, clamped to 0 through folder.Length - 1, with a move
        // sound only when the index changes.
        if (FPStage.menuInput.down && currentWindow < folder.Length - 1)
        {
            currentWindow += 1;
            FPAudio.PlaySfx(FPAudio.SFX_MOVE);
        }

        if (FPStage.menuInput.up && currentWindow > 0)
        {
            currentWindow -= 1;
            FPAudio.PlaySfx(FPAudio.SFX_MOVE);
        }

        // Only the highlighted folder shows its lit icon.
        for (int i = 0; i < folder.Length; i++)
        {
            if (i == currentWindow)
            {
                folder[i].icon.sprite = folder[i].iconOn;
            }
            else
            {
                folder[i].icon.sprite = folder[i].iconOff;
            }
        }

        // Confirm on folder index 4 closes the pause menu by destroying this object. Cancel or
        // pause closes it from any folder. Both checks come before the enter branch, so confirm on
        // index 4 never reaches the switch.
        if (currentWindow == 4 && FPStage.menuInput.confirm)
        {
            Destroy(gameObject);
            FPAudio.PlaySfx(FPAudio.SFX_SELECT);
        }
        else if (FPStage.menuInput.cancel || FPStage.menuInput.pause)
        {
            Destroy(gameObject);
        }
        else if (FPStage.menuInput.right || FPStage.menuInput.confirm)
        {
            // Entering a folder darkens its icon and opens tab 1 when currentFolder is 0. Tab
            // numbers are 1-based, with 0 meaning the folder is not entered. Each case sets its
            // state and turns on the cursor that folder uses.
            switch (currentWindow)
            {
                case 0:
                    folder[currentWindow].icon.sprite = folder[currentWindow].iconOff;

                    if (folder[currentWindow].currentFolder == 0)
                    {
                        folder[currentWindow].currentFolder = 1;
                    }

                    state = State_Inventory;
                    // Refresh the item description and scrollbar for the current selection as the
                    // folder opens.
                    UpdateItemList(true);
                    cursor.gameObject.SetActive(true);
                    FPAudio.PlaySfx(FPAudio.SFX_SELECT);
                    break;
                case 1:
                    folder[currentWindow].icon.sprite = folder[currentWindow].iconOff;

                    if (folder[currentWindow].currentFolder == 0)
                    {
                        folder[currentWindow].currentFolder = 1;
                    }

                    state = State_Log;

                    FPAudio.PlaySfx(FPAudio.SFX_SELECT);
                    break;
                case 2:
                    folder[currentWindow].icon.sprite = folder[currentWindow].iconOff;

                    if (folder[currentWindow].currentFolder == 0)
                    {
                        folder[currentWindow].currentFolder = 1;
                    }

                    state = State_Badges;
                    badgeCursor.SetActive(true);

                    FPAudio.PlaySfx(FPAudio.SFX_SELECT);
                    break;
                case 3:
                    folder[currentWindow].icon.sprite = folder[currentWindow].iconOff;

                    if (folder[currentWindow].currentFolder == 0)
                    {
                        folder[currentWindow].currentFolder = 1;
                    }

                    state = State_Misc;
                    cursor.gameObject.SetActive(true);
                    menuSelection = 0;

                    FPAudio.PlaySfx(FPAudio.SFX_SELECT);
                    break;
            }
        }
	}

    void EnhanceScrolling()
	{
        // This runs only while exactly one of up and down is held. scrollTimer grows by 0.025 per
        // unit of deltaTime, up to 4, and is added to the held direction's autoTimer entry (2 for
        // up, 3 for down), but only if that entry is already nonzero. Example: after 40 units
        // held, scrollTimer is 1. Releasing both, or holding both, resets it to 0.
        if ((FPStage.menuInput.downHold && !FPStage.menuInput.upHold) ||
            (FPStage.menuInput.upHold && !FPStage.menuInput.downHold))
        {
            scrollTimer = Mathf.Min(scrollTimer + (0.025f * FPStage.deltaTime), 4);

            if (FPStage.menuInput.upHold && FPStage.menuInput.autoTimer[2] != 0)
            {
                FPStage.menuInput.autoTimer[2] += scrollTimer;
            }

            if (FPStage.menuInput.downHold && FPStage.menuInput.autoTimer[3] != 0)
            {
                FPStage.menuInput.autoTimer[3] += scrollTimer;
            }
        }
        else
        {
            scrollTimer = 0;
        }
	}

    //Inventory menu
    void State_Inventory()
	{
        //Adjust cursor position
        if (FPStage.menuInput.left)
        {
            // Left lowers the open tab with no floor; reaching 0 sends the menu back to folder
            // select further down. Right is capped at the tab count.
            folder[currentWindow].currentFolder -= 1;
            FPAudio.PlaySfx(FPAudio.SFX_MOVE);
        }
        else if (FPStage.menuInput.right && folder[currentWindow].currentFolder < folder[currentWindow].folderTabs.Length)
        {
            folder[currentWindow].currentFolder += 1;
            FPAudio.PlaySfx(FPAudio.SFX_MOVE);
        }

        EnhanceScrolling();

        //Equalise active tab
        for (int i = 0; i < folder[currentWindow].folderTabs.Length; i++)
        {
            // Tab i is open when i == currentFolder - 1: its sprite lights up, its content is
            // enabled and the menu cursor is parked off view. Other tabs are darkened and disabled
            // only while some tab is open, so at 0 they keep their current look.
            if (i == folder[currentWindow].currentFolder - 1)
            {
                folder[currentWindow].folderTabs[i].sprite = tabOn;
                cursor.transform.position = new Vector3(-999, 0, 0);

                if (!folder[currentWindow].content[i].activeSelf)
                {
                    folder[currentWindow].content[i].SetActive(true);
                }
            }
            else
            {
                if (folder[currentWindow].currentFolder > 0)
                {
                    folder[currentWindow].folderTabs[i].sprite = tabOff;
                    
                    //Disable orphaned tabs
                    if (folder[currentWindow].content[i].activeSelf)
                    {
                        folder[currentWindow].content[i].SetActive(false);
                    }
                }
            }
        }

        // The star card and log totals are rewritten every frame while the inventory is open.
        overviewCounters[COUNTER_STARCARDS].GetComponent<TextMesh>().text = FPSaveManager.TotalStarCards().ToString();
        overviewCounters[COUNTER_LOGS].GetComponent<TextMesh>().text      = FPSaveManager.TotalLogs().ToString();
        
        // Outside the details tab the cursor is parked off view at x = -999. Inside it, the cursor
        // sits 12 units left of and 1 above the selected slot.
        if (folder[currentWindow].currentFolder != TAB_DETAILS + 1)
        {
            cursor.transform.position = new Vector3(-999, 0, 0);
        }
        else
        {
            Vector3 slotPosition = detailSlots[currentDetail].transform.position;
            cursor.transform.position = new Vector3(slotPosition.x - 12, slotPosition.y + 1, 0);

            //Cursor movement
            if (FPStage.menuInput.down)
            {
                // Down moves the cursor through the visible slots, then scrolls while entries
                // remain. Example: with 6 slots and 10 entries, the cursor stops at slot 5 and the
                // offset rises to 4, selecting entry 9. Each move refreshes the description and
                // scrollbar.
                if (currentDetail < detailSlots.Length - 1)
                {
                    currentDetail++;
                    UpdateItemList(true);
                    FPAudio.PlaySfx(FPAudio.SFX_SLIDER);
                }
                else if (currentDetail + detailListOffset < detailListLength - 1)
                {
                    detailListOffset++;
                    UpdateItemList(true);
                    FPAudio.PlaySfx(FPAudio.SFX_SLIDER);
                }
            }
            if (FPStage.menuInput.up)
            {
                // Up mirrors down: the cursor moves to the top slot first, then the offset scrolls
                // back to 0.
                if (currentDetail > 0)
                {
                    currentDetail--;
                    UpdateItemList(true);
                    FPAudio.PlaySfx(FPAudio.SFX_SLIDER);
                }
                else if (detailListOffset > 0)
                {
                    detailListOffset--;
                    UpdateItemList(true);
                    FPAudio.PlaySfx(FPAudio.SFX_SLIDER);
                }
            }
        }

        //Return to folder select state if folder tab changes
        if (folder[currentWindow].currentFolder == 0 || FPStage.menuInput.cancel)
        {
            // currentFolder 0 (after pressing left past the first tab) or cancel returns to folder
            // select and hides the menu cursor.
            state = new FPObjectState(State_FolderSelect);
            cursor.gameObject.SetActive(false);
        }

        //Update items
        UpdateItemList(false);

        // Each slot eases its local x toward detailXOffsetSelected if it holds the cursor,
        // otherwise toward detailXOffsetRegular, using the same 1/(frameScale*5) step as the
        // windows; y and z are kept.
        float detail_speed = FPStage.frameScale * 5f;
		for (int i = 0; i < detailSlots.Length; i++)
		{
            float detail_x = detailXOffsetRegular;
			if (i == currentDetail)
			{
				detail_x = detailXOffsetSelected;
			}
            detail_x = (detailSlots[i].transform.localPosition.x * (detail_speed - 1) + detail_x) / detail_speed;
			float detail_y = detailSlots[i].transform.localPosition.y;
            float detail_z = detailSlots[i].transform.localPosition.z;
            detailSlots[i].transform.localPosition = new Vector3(detail_x, detail_y, detail_z);
		}
	}

    
    //Create a list of all powerups retrieved
    void CreateOverviewList()
    {
        int[] detailSlotListIndex = new int[detailSlots.Length];

        //Star cards
        itemCounters[COUNTER_STARCARDS].GetComponent<TextMesh>().text = FPSaveManager.TotalStarCards().ToString();

        //Time capsules
        int totalTimeCapsules = 0;
        // Each collected time capsule fills the next free display slot with its own sprite, so
        // gaps in the collection leave no gaps on screen.
        for (int i = 0; i < 13; i++)
        {
            if (FPSaveManager.timeCapsules[i] > 0)
            {
                timeCapsules[totalTimeCapsules].SetActive(true);
                timeCapsules[totalTimeCapsules].transform.Find("sprite").GetComponent<SpriteRenderer>().sprite = timeCapsuleSprites[i];
                totalTimeCapsules++;
            }
        }

        //Powerups
        int totalPowerups = 0;
        // Collect owned powerups in powerupSortingOrder order, skipping entries whose value is 0.
        int[] powerupList = new int[50];
        for (int i = 0; i < powerupSortingOrder.Length; i++)
        {
            int item_index = (int)powerupSortingOrder[i];

            if (item_index > 0 && FPSaveManager.inventory[item_index] > 0)
            {
                powerupList[totalPowerups] = item_index;
                totalPowerups++;
            }
        }
        // Icons sit in rows of 8, spaced 32 apart. The start y rises 16 per extra row, half the
        // row spacing, so the block stays centred on y = -232. Example: 10 icons give a start y of
        // -216, with rows at -216 and -248.
        Vector3 powerups_initial_pos = new Vector3(296, -232 + ((totalPowerups - 1) / 8) * 16, 0);
        for (int i = 0; i < totalPowerups; i++)
        {
            FPHudDigit newItem = Instantiate(powerupIcon);
            // Icons are parented to the overview tab's content, so they show and hide with that
            // tab.
            newItem.transform.parent = folder[FOLDER_INVENTORY].content[TAB_OVERVIEW].transform;
            newItem.GetComponent<SpriteRenderer>().sortingOrder = 12;
            
            // Full rows start at x 168 (296 - 128), which centres them on x 280. The last partial
            // row is shifted to stay centred on 280. Example: with 10 icons, the two in the last
            // row land at x 264 and 296. When the count is a multiple of 8, every icon takes the
            // full-row branch.
            if (i > (totalPowerups / 8) * 8 - 1)
            {
                newItem.transform.localPosition = powerups_initial_pos + new Vector3((totalPowerups % 8) * -16 + (i % 8) * 32, (i / 8) * -32, 0);
            }
            else
            {
                newItem.transform.localPosition = powerups_initial_pos + new Vector3(-128 + (i % 8) * 32, (i / 8) * -32, 0);
            }
            
            newItem.SetDigitValue(powerupList[i]);
        }
    }
    
    
    //Update shown items
    void UpdateItemList(bool updateText)
    {
        //Get collectibles
        int[] detailSlotListIndex = new int[detailSlots.Length];
        // The details list is the collectible counters first, then the owned powerups.
        // detailListLength counts both and is rebuilt on every call.
        detailListLength = 0;

        // Three counters are always listed. A fourth, for logs, is added as soon as any time
        // capsule is collected.
        int totalCollectibles = 3; //crystals, gold rings, star cards
        bool logsFound        = false;

        //Check if any logs have been collected
        for (int i = 0; i < FPSaveManager.timeCapsules.Length; i++)
        {
            if (FPSaveManager.timeCapsules[i] > 0)
            {
                logsFound = true;
                totalCollectibles += 1;
                break;
            }
        }

        //Arrange possible inventory item counters
        GameObject[] visibleCounter  = new GameObject[totalCollectibles];
        int[] collectibleIndex = new int[totalCollectibles];

        int counter_index = 0;
        visibleCounter[counter_index] = itemCounters[COUNTER_CRYSTALS];
        collectibleIndex[counter_index] = COUNTER_CRYSTALS;
        detailListLength++;
        counter_index++;
        
        visibleCounter[counter_index] = itemCounters[COUNTER_GOLDGEMS];
        collectibleIndex[counter_index] = COUNTER_GOLDGEMS;
        detailListLength++;
        counter_index++;
        
        visibleCounter[counter_index] = itemCounters[COUNTER_STARCARDS];
        collectibleIndex[counter_index] = COUNTER_STARCARDS;
        detailListLength++;
        counter_index++;
        
        if (logsFound)
        {
            visibleCounter[counter_index]   = itemCounters[COUNTER_LOGS];
            collectibleIndex[counter_index] = COUNTER_LOGS;
            detailListLength++;
            counter_index++;
        }

        //Check powerups
        int totalPowerups = 0;
        int[] powerupList = new int[50];

        for (int i = 0; i < powerupSortingOrder.Length; i++)
        {
            int item_index = (int)powerupSortingOrder[i];

            if (item_index > 0 && FPSaveManager.inventory[item_index] > 0)
            {
                powerupList[totalPowerups] = item_index;
                detailListLength++;
                totalPowerups++;
            }
        }

        //Move panel
        for (int i = 0; i < visibleCounter.Length; i++)
        {
            // Counter i sits at list position i, so it shows in slot i - detailListOffset, placed
            // 64 units right of that slot. Counters scrolled out of the slots are moved off view
            // at x = -999. detailSlotListIndex records which counter each slot received.
            int list_index = i - detailListOffset;

            if (list_index >= 0 && list_index < detailSlots.Length)
            {
                visibleCounter[i].transform.position = detailSlots[list_index].transform.position + new Vector3(64, 0, 0);
                detailSlotListIndex[list_index] = i;
            }
            else
            {
                visibleCounter[i].transform.position = new Vector3(-999, 0, 0);
            }
        }

        //Assign powerups to panels if any found
        if (powerups != null)
        {
            for (int i = 0; i < powerups.Length; i++)
            {
                // Powerups follow the counters, so slot i shows list entry i + offset minus the
                // counter count. Example: with 4 counters and offset 1, slot 3 shows
                // powerupList[0], while slots 0 to 2 get a negative index and are cleared. Slots
                // past the owned powerups read the zero-filled tail of powerupList.
                int list_index = i + detailListOffset - totalCollectibles;

                if (list_index >= 0 && list_index < powerupList.Length)
                {
                    powerups[i].SetDigitValue(powerupList[list_index]);
                    detailName[i].GetComponent<TextMesh>().text = FPSaveManager.GetItemName((FPPowerup)powerupList[list_index]);
                }
                else
                {
                    powerups[i].SetDigitValue(0);
                    detailName[i].GetComponent<TextMesh>().text = "";
                }
            }
        }

        //Update description + scrollbar if an update was requested
        if (updateText)
        {
            // The selected list position decides the text. Positions below the counter count
            // describe that counter's collectible; later positions describe the powerup at
            // position minus counter count, wrapped at 40 characters. Example: 4 counters, offset
            // 2 and cursor 3 select entry 5, which is powerupList[1].
            int currentSelectedIndex = currentDetail + detailListOffset;
            itemDescription.textMesh = itemDescription.GetComponent<TextMesh>();

            if (detailSlotListIndex[currentDetail] < totalCollectibles && currentSelectedIndex < collectibleIndex.Length)
            {
                itemDescription.textMesh.text = FPStage.WrapText(FPSaveManager.GetCollectableDescription(collectibleIndex[currentSelectedIndex]), 40);
            }
            else
            {
                itemDescription.textMesh.text = FPStage.WrapText(FPSaveManager.GetItemDescription((FPPowerup)powerupList[currentSelectedIndex - totalCollectibles]), 40);
            }

            // The scrollbar moves down by the selected position divided by the larger of the last
            // slot index and the last entry index, times 112. Example: 6 slots and 11 entries put
            // entry 5 at 5/10 * 112 = 56 below the start.
            detailScrollbar.transform.localPosition = detailScrollbarStart - new Vector3(0, ((float)currentSelectedIndex / Mathf.Max(detailSlots.Length - 1, detailListLength - 1)) * 112, 0);
        }
    }
    
    
    //Log Menu
    void State_Log()
	{
        //Adjust cursor position
        if (FPStage.menuInput.left)
        {
            // Right is allowed only in adventure mode and is capped at the tab count. Left has no
            // floor, and 0 returns to folder select further down.
            folder[currentWindow].currentFolder -= 1;
            FPAudio.PlaySfx(FPAudio.SFX_MOVE);
        }
        else if (FPSaveManager.gameMode == FPGameMode.ADVENTURE && FPStage.menuInput.right && folder[currentWindow].currentFolder < folder[currentWindow].folderTabs.Length)
        {
            folder[currentWindow].currentFolder += 1;
            FPAudio.PlaySfx(FPAudio.SFX_MOVE);
        }

        EnhanceScrolling();

        //Equalise active tab
        for (int i = 0; i < folder[currentWindow].folderTabs.Length; i++)
        {
            if (i == folder[currentWindow].currentFolder - 1)
            {
                folder[currentWindow].folderTabs[i].sprite = tabOn;
                cursor.transform.position = new Vector3(-999, 0, 0);

                if (!folder[currentWindow].content[i].activeSelf)
                {
                    folder[currentWindow].content[i].SetActive(true);
                }
            }
            else
            {
                if (folder[currentWindow].currentFolder > 0)
                {
                    folder[currentWindow].folderTabs[i].sprite = tabOff;
                    
                    //Disable orphaned tabs
                    if (folder[currentWindow].content[i].activeSelf)
                    {
                        folder[currentWindow].content[i].SetActive(false);
                    }
                }
            }
        }

        //Cursor movement for tabs
        if (folder[currentWindow].currentFolder == TAB_RECORDS + 1)
        {
            // Records tab: down moves the cursor over the visible rows, then scrolls until the
            // last listed stage is selected; up reverses that. The list is redrawn every frame
            // while the tab is open.
            if (FPStage.menuInput.down)
            {
                if (currentRecord < recordNames.Length - 1)
                {
                    currentRecord++;
                    FPAudio.PlaySfx(FPAudio.SFX_SLIDER);
                }
                else if (currentRecord + recordListOffset < recordListLength - 1)
                {
                    recordListOffset++;
                    FPAudio.PlaySfx(FPAudio.SFX_SLIDER);
                }
            }
            if (FPStage.menuInput.up)
            {
                if (currentRecord > 0)
                {
                    currentRecord--;
                    FPAudio.PlaySfx(FPAudio.SFX_SLIDER);
                }
                else if (recordListOffset > 0)
                {
                    recordListOffset--;
                    FPAudio.PlaySfx(FPAudio.SFX_SLIDER);
                }
            }

            //Update records
            UpdateRecordsList();
        }
        else if (folder[currentWindow].currentFolder == TAB_NPCS + 1)
        {
            // The citizens tab uses the same cursor-then-scroll rule, over the npcNames slots and
            // the count of met NPCs, and redraws every frame.
            if (FPStage.menuInput.down)
            {
                if (currentNPC < npcNames.Length - 1)
                {
                    currentNPC++;
                    FPAudio.PlaySfx(FPAudio.SFX_SLIDER);
                }
                else if (currentNPC + npcListOffset < npcListLength - 1)
                {
                    npcListOffset++;
                    FPAudio.PlaySfx(FPAudio.SFX_SLIDER);
                }
            }
            if (FPStage.menuInput.up)
            {
                if (currentNPC > 0)
                {
                    currentNPC--;
                    FPAudio.PlaySfx(FPAudio.SFX_SLIDER);
                }
                else if (npcListOffset > 0)
                {
                    npcListOffset--;
                    FPAudio.PlaySfx(FPAudio.SFX_SLIDER);
                }
            }

            //Update NPCs
            UpdateNPCList();
        }

        //Return to folder select state if folder tab changes
        if (folder[currentWindow].currentFolder == 0 || FPStage.menuInput.cancel)
        {
            state = new FPObjectState(State_FolderSelect);
            // Leaving the log folder parks the cursor off view rather than hiding it.
            cursor.transform.position = new Vector3(-999, 0, 0);
        }
	}


    void UpdateRecordsList()
    {
        int[] recordSlotListIndex = new int[FPSaveManager.timeRecord.Length];

        //Find which slots need to be shown
        recordListLength = 0;

        // Build the list of stage IDs to show, starting at 1. Stage 1 is always listed; other
        // stages only with a recorded time above 0. The unused tail of recordSlotListIndex stays
        // 0.
        for (int i = 1; i < FPSaveManager.timeRecord.Length; i++)
        {
            if (i == 1 || FPSaveManager.timeRecord[i] > 0)
            {
                recordSlotListIndex[recordListLength] = i;
                recordListLength++;
            }
        }

        //Move panel
        for (int i = 0; i < recordNames.Length; i++)
        {
            // Slot i shows list entry i + recordListOffset with its name, time and rank sprite.
            // Rows past the list read the zero tail and then test timeRecord[0], and are blanked
            // when that value is not above 0.
            if (recordSlotListIndex[i + recordListOffset] == 1 || FPSaveManager.timeRecord[recordSlotListIndex[i + recordListOffset]] > 0)
            {
                recordNames[i].GetComponent<TextMesh>().text = FPSaveManager.GetStageName(recordSlotListIndex[i + recordListOffset]);
                recordTimes[i].GetComponent<TextMesh>().text = FPStage.TimeToString(FPSaveManager.timeRecord[recordSlotListIndex[i + recordListOffset]]);
                recordRanks[i].sprite = recordRankSprites[(int)FPSaveManager.timeRank[recordSlotListIndex[i + recordListOffset]]];
            }
            else
            {
                recordNames[i].GetComponent<TextMesh>().text = "";
                recordTimes[i].GetComponent<TextMesh>().text = "";
                recordRanks[i].sprite = null;
            }

            // Only the cursor's row uses the selected tab sprite.
            if (currentRecord == i)
            {
                recordTabs[i].sprite = recordTabSprites[1];
            }
            else
            {
                recordTabs[i].sprite = recordTabSprites[0];
            }
        }


        // Same scrollbar rule as the details list, with a travel of 72. Example: 5 rows and 9
        // stages put entry 4 at 4/8 * 72 = 36 below the start.
        recordScrollbar.transform.localPosition = recordScrollbarStart - new Vector3(0, ((float)(currentRecord + recordListOffset) / Mathf.Max(recordNames.Length - 1, recordListLength - 1)) * 72, 0);

        //Preview stage on HUD data
        stageIcon.sprite = stageIconSprites[recordSlotListIndex[currentRecord + recordListOffset]];
        stageTime.GetComponent<TextMesh>().text = FPStage.TimeToString(FPSaveManager.timeRecord[recordSlotListIndex[currentRecord + recordListOffset]]);
        stageName.GetComponent<TextMesh>().text = FPSaveManager.GetStageName(recordSlotListIndex[currentRecord + recordListOffset]);
        stageParTime.GetComponent<TextMesh>().text = FPStage.TimeToString(FPSaveManager.GetStageParTime(recordSlotListIndex[currentRecord + recordListOffset]));
        // hudVinylID and hudChestItem are indexed by stage ID, not by list position. A vinyl or
        // chest of 0 means the stage has none, so the icon is cleared. Otherwise the sprite pair
        // shows missing at the even index and collected at the odd one.
        int previewStage = recordSlotListIndex[currentRecord + recordListOffset];
        if ((int)hudVinylID[previewStage] == 0)
        {
            hudCollectibles[0].sprite = null;
        }
        else if ((int)hudVinylID[previewStage] != 0 && FPSaveManager.musicTracks[(int)hudVinylID[previewStage]] == true)
        {
            hudCollectibles[0].sprite = hudCollectibleSprites[1];
        }
        else
        {
            hudCollectibles[0].sprite = hudCollectibleSprites[0];
        }

        if ((int)hudChestItem[previewStage] == 0)
        {
            hudCollectibles[1].sprite = null;
        }
        else if ((int)hudChestItem[previewStage] != 0 && FPSaveManager.inventory[(int)hudChestItem[previewStage]] > 0)
        {
            hudCollectibles[1].sprite = hudCollectibleSprites[3];
        }
        else
        {
            hudCollectibles[1].sprite = hudCollectibleSprites[2];
        }

    }


    void UpdateNPCList()
    {
        int[] npcSlotListIndex = new int[FPSaveManager.npcFlag.Length];

        //Find which slots need to be shown
        npcListLength = 0;

        // List NPC IDs from 1 upward whose flag is above 0; index 0 is never listed.
        for (int i = 1; i < FPSaveManager.npcFlag.Length; i++)
        {
            if (FPSaveManager.npcFlag[i] > 0)
            {
                npcSlotListIndex[npcListLength] = i;
                npcListLength++;
            }
        }

        //Move panel
        for (int i = 0; i < npcNames.Length; i++)
        {
            // Rows past the met list read the zero tail and test npcFlag[0]. A row shows a name
            // only when the flag it reads is above 0.
            if (FPSaveManager.npcFlag[npcSlotListIndex[i + npcListOffset]] > 0)
            {
                npcNames[i].GetComponent<TextMesh>().text = FPSaveManager.GetNPCName(npcSlotListIndex[i + npcListOffset]);
            }
            else
            {
                npcNames[i].GetComponent<TextMesh>().text = "";
            }

            // Only the cursor's row refreshes the detail panel: the name header, the species and
            // home text, and the preview animation.
            if (currentNPC == i)
            {
                //Change tab sprite
                npcTabs[i].sprite = npcTabSprites[1];

                //Display character info and models
                int npcIndex = npcSlotListIndex[i + npcListOffset];

                npcNameHeader.GetComponent<TextMesh>().text = FPSaveManager.GetNPCName(npcIndex);
                int speciesIndex = FPSaveManager.GetNPCSpecies(npcIndex);
                string speciesText = "Unknown";

                switch (speciesIndex)
                {
                    case SPECIES_CAT:        speciesText = "Cat";       break;
                    case SPECIES_BIRD:       speciesText = "Bird";      break;
                    case SPECIES_BEAR:       speciesText = "Bear";      break;
                    case SPECIES_PANDA:      speciesText = "Panda";     break;
                    case SPECIES_REDPANDA:   speciesText = "Red Panda"; break;
                    case SPECIES_MONKEY:     speciesText = "Monkey";    break;
                    case SPECIES_DOG:        speciesText = "Dog";       break;
                    case SPECIES_DEER:       speciesText = "Deer";      break;
                    case SPECIES_FOX:        speciesText = "Fox";       break;
                    case SPECIES_RABBIT:     speciesText = "Rabbit";    break;
                    case SPECIES_DRAGON:     speciesText = "Dragon";    break;
                    case SPECIES_BAT:        speciesText = "Bat";       break;
                    case SPECIES_BOAR:       speciesText = "Boar";      break;
                    case SPECIES_OTTER:      speciesText = "Otter";     break;
                    case SPECIES_RACCOON:    speciesText = "Raccoon";   break;
                    case SPECIES_GOAT:       speciesText = "Goat";      break;
                    case SPECIES_HEDGEHOG:   speciesText = "Hedgehog";  break;
                    case SPECIES_REPTILIAN:  speciesText = "Reptilian"; break;
                    case SPECIES_MOUSE:      speciesText = "Mouse";     break;
                    case SPECIES_FERRET:     speciesText = "Ferret";    break;
                    case SPECIES_PLANT:      speciesText = "Plant";     break;
                    case SPECIES_ROBOT:      speciesText = "Robot";     break;
                    case SPECIES_PANGOLIN:   speciesText = "Pangolin";  break;
                }

                int homeIndex = FPSaveManager.GetNPCHome(npcIndex);
                string homeText = "Unknown";

                switch (homeIndex)
                {
                    case HOME_SHANGTU:      homeText = "Shang Tu";  break;
                    case HOME_SHANGMU:      homeText = "Shang Mu";  break;
                    case HOME_SHUIGANG:     homeText = "Shuigang";  break;
                    case HOME_PARUSA:       homeText = "Parusa";    break;
                }
                
                npcSpecies.GetComponent<TextMesh>().text = speciesText;
                npcHome.GetComponent<TextMesh>().text = homeText;

                Animator animator = npcPreviewSprite.gameObject.GetComponent<Animator>();

                //Handle faults when npc animation does not exist
                if (animator.HasState(0, Animator.StringToHash(FPSaveManager.GetNPCName(npcIndex))))
                {
                    animator.Play(FPSaveManager.GetNPCName(npcIndex), 0);
                }
                else
                {
                    animator.Play("null", 0);
                }
            }
            else
            {
                npcTabs[i].sprite = npcTabSprites[0];
            }
        }


        // The citizens scrollbar travels 208, using the same ratio as the other lists: selected
        // entry over the larger last index.
        npcScrollbar.transform.localPosition = npcScrollbarStart - new Vector3(0, ((float)(currentNPC + npcListOffset) / Mathf.Max(npcNames.Length - 1, npcListLength - 1)) * 208, 0);
    }


    //Badge Menu
    void State_Badges()
    {
        //Go back to main menu
        if ((FPStage.menuInput.left && currentBadgeColumn == 0) || FPStage.menuInput.cancel)
        {
            badgeCursor.SetActive(false);
            state = new FPObjectState(State_FolderSelect);
            return;
        }
        //Adjust cursor position
        if (FPStage.menuInput.right)
        {
            // Right at column 6 wraps to column 0 and sets menuInput.down, so the down branch
            // below moves to the next row in the same frame. The wrap is refused on the last grid
            // row.
            if (currentBadgeColumn < 6)
            {
                currentBadgeColumn += 1;
                FPAudio.PlaySfx(FPAudio.SFX_SLIDER);
            }
            else if (currentBadgeRow + currentBadgeRowOffset < (int)Mathf.Ceil(badgeOrder.Length / 7f) - 1)
            {
                currentBadgeColumn = 0;
                FPStage.menuInput.down = true;
            }
        }
        else if (FPStage.menuInput.left && currentBadgeColumn > 0)
        {
            currentBadgeColumn -= 1;
            FPAudio.PlaySfx(FPAudio.SFX_SLIDER);
        }
        
        if (FPStage.menuInput.down)
        {
            // Down moves within the 3 visible rows, then scrolls. The offset is capped at total
            // rows minus 3, where total rows = ceil(badgeOrder.Length / 7). Example: 61 badges
            // make 9 rows, so the offset stops at 6.
            if (currentBadgeRow < 2)
            {
                currentBadgeRow += 1;
                FPAudio.PlaySfx(FPAudio.SFX_SLIDER);
            }
            else if (currentBadgeRowOffset < (int)Mathf.Ceil(badgeOrder.Length / 7f) - 3)
            {
                currentBadgeRowOffset += 1;
                FPAudio.PlaySfx(FPAudio.SFX_SLIDER);
            }
        }
        else if (FPStage.menuInput.up)
        {
            if (currentBadgeRow > 0)
            {
                currentBadgeRow -= 1;
                FPAudio.PlaySfx(FPAudio.SFX_SLIDER);
            }
            else if (currentBadgeRowOffset > 0)
            {
                currentBadgeRowOffset -= 1;
                FPAudio.PlaySfx(FPAudio.SFX_SLIDER);
            }
        }
        
        // The cursor snaps to the visible badge it points at, using a row-major index over 7
        // columns.
        badgeCursor.transform.position = badges[currentBadgeColumn + (currentBadgeRow * 7)].transform.position;
        
        // The grid and its texts are redrawn every frame while the badge folder is open.
        UpdateBadges();
        
    }


    void UpdateBadges()
    {
        //Display badge sprites and texts
        for (int i = 0; i < badges.Length; i++)
        {
            // Visible slot i shows grid position i + offset * 7. The slot is blank when that
            // position is past badgeOrder or the badge ID has no sprite. A hidden badge shows the
            // blank sprite for its category, and any other badge shows its own sprite.
            int badgeIndex = i + (currentBadgeRowOffset * 7);
            
            if (badgeIndex >= badgeOrder.Length)
            {
                badges[i].sprite = null;
            }
            else if (badgeOrder[badgeIndex] >= badgeSprites.Length)
            {
                badges[i].sprite = null;
            }
            else if (FPSaveManager.badges[badgeOrder[badgeIndex]] == BADGE_HIDDEN)
            {
                //Display blank badge
                badges[i].sprite = badgeBlankSprites[FPSaveManager.GetBadgeCategory(badgeOrder[badgeIndex])];
            }
            else
            {
                //Display actual badge
                badges[i].sprite = badgeSprites[badgeOrder[badgeIndex]];
            }
        }

        //Display badge sprite and info for current cursor position
        int badgeCursorIndex = currentBadgeColumn + ((currentBadgeRow + currentBadgeRowOffset) * 7);
        
        // Turn the cursor's grid position into a badge ID, or into -1 when the position is past
        // badgeOrder.
        if (badgeCursorIndex < badgeOrder.Length)
        {
            badgeCursorIndex = badgeOrder[badgeCursorIndex];
        }
        else
        {
            badgeCursorIndex = -1;
        }

        if (badgeCursorIndex > -1 && badgeCursorIndex < badgeSprites.Length)
        {
            //Display badge info
            if (FPSaveManager.badges[badgeCursorIndex] != BADGE_HIDDEN)
            {
                badgeName.GetComponent<TextMesh>().text = FPSaveManager.GetBadgeName(badgeCursorIndex);
            }
            else
            {
                badgeName.GetComponent<TextMesh>().text = "? ? ?";
            }


            if (FPSaveManager.GetBadgeVisibility(badgeCursorIndex) > 0 || FPSaveManager.badges[badgeCursorIndex] != BADGE_HIDDEN)
            {
                badgeDescription.GetComponent<TextMesh>().text = FPStage.WrapText(FPSaveManager.GetBadgeDescription(badgeCursorIndex), 40);
            }
            else
            {
                badgeDescription.GetComponent<TextMesh>().text = "? ? ? ?";
            }
        }
        else
        {
            badgeName.GetComponent<TextMesh>().text = "";
            badgeDescription.GetComponent<TextMesh>().text = "";
        }

        // The scrollbar uses the absolute row over the last row index, times 112. Example: 9 rows
        // and absolute row 4 give 4/8 * 112 = 56.
        badgeScrollbar.transform.localPosition = badgeScrollbarStart - new Vector3(0, ((float)(currentBadgeRow + currentBadgeRowOffset) / (Mathf.Ceil(badgeOrder.Length / 7f) - 1)) * 112, 0);
    }

    
    //Miscellaneous menu choices
    void State_Misc()
	{
        //Select menu buttons
        if (FPStage.menuInput.up)
        {
            // Up and down wrap around the buttons. Example: with 5 buttons, up from 0 goes to 4
            // and down from 4 goes to 0.
            menuSelection -= 1;
            if (menuSelection < 0)
            {
                menuSelection += buttonCount;
            }
            FPAudio.PlayMenuSfx(FPAudio.SFX_MOVE);
        }
        else if (FPStage.menuInput.down)
        {
            menuSelection += 1;
            if (menuSelection >= buttonCount)
            {
                menuSelection -= buttonCount;
            }
            FPAudio.PlayMenuSfx(FPAudio.SFX_MOVE);
        }
        else if (FPStage.menuInput.cancel && menuSelection < buttonCount - 1)
        {
            menuSelection = buttonCount - 1;
            genericTimer  = 10;
            
            FPAudio.PlayMenuSfx(FPAudio.SFX_MOVE);
        }

        // Buttons 0 to 3 each spawn a submenu, move this object to y = -9999 out of view and wait
        // in State_WaitForMenu. Any higher button saves to the current file slot, fades the music
        // and starts the exit transition.
        if (FPStage.menuInput.confirm)
        {
            if (menuSelection == 0)
            {
                targetMenu = Instantiate(menuJukebox.gameObject);
                state = new FPObjectState(State_WaitForMenu);
                this.transform.localPosition = new Vector3(0, -9999, 0);
                FPAudio.PlayMenuSfx(FPAudio.SFX_SELECT);
            }
	        else if (menuSelection == 1)
	        {
                targetMenu = Instantiate(menuAlbum.gameObject);
                state = new FPObjectState(State_WaitForMenu);
                this.transform.localPosition = new Vector3(0, -9999, 0);
                FPAudio.PlayMenuSfx(FPAudio.SFX_SELECT);
	        }
	        else if (menuSelection == 2)
	        {
                targetMenu = Instantiate(menuGuide.gameObject);
                state = new FPObjectState(State_WaitForMenu);
                this.transform.localPosition = new Vector3(0, -9999, 0);
                FPAudio.PlayMenuSfx(FPAudio.SFX_SELECT);
	        }
	        else if (menuSelection == 3)
	        {
                targetMenu = Instantiate(menuSettings.gameObject);
                state = new FPObjectState(State_WaitForMenu);
                this.transform.localPosition = new Vector3(0, -9999, 0);
                FPAudio.PlayMenuSfx(FPAudio.SFX_SELECT);
	        }
	        else
	        {
                FPSaveManager.SaveToFile(FPSaveManager.fileSlot);
                genericTimer = 0;
                state = new FPObjectState(State_Transition);
                cursor.optionSelected = true;
                FPAudio.PlayMenuSfx(FPAudio.SFX_SELECT);
                FPAudio.FadeMusic(0.03f);
	        }
        }

        // Left or cancel returns to folder select and sets menuSelection past the last button
        // again, so no button stays highlighted.
        if(FPStage.menuInput.left || FPStage.menuInput.cancel)
        {
            state = new FPObjectState(State_FolderSelect);
            menuSelection = buttonCount;
            cursor.gameObject.SetActive(false);
        }
	}


    //Close the menu and go back to title screen
    void State_Transition()
    {
        // Wait 30 units of deltaTime, keeping the buttons updated. Then start a black wipe to the
        // main menu scene at speed 48, set FPSaveManager.menuToLoad to the main menu, and disable
        // this component so Update stops running states.
        if (genericTimer < 30)
        {
            genericTimer += FPStage.deltaTime;
            UpdateMenuPosition();
        }
        else
        {
            FPScreenTransition screenFade;
            screenFade                  = GameObject.Find("Screen Transition").GetComponent<FPScreenTransition>();
            screenFade.transitionType   = FPTransitionTypes.WIPE;
            screenFade.transitionSpeed  = 48;
            screenFade.sceneToLoad      = "MainMenu";
            
            FPSaveManager.menuToLoad   = FPSaveManager.MENU_MAIN;
            
            screenFade.SetTransitionColor(0, 0, 0);
            screenFade.BeginTransition();
            FPAudio.PlayMenuSfx(FPAudio.SFX_NEXT);
            
            this.enabled = false;
        }
    }
    
    
    //Wait for certain menu windows to close
    void State_WaitForMenu()
    {
        // Unity's overloaded null check treats a destroyed object as null, so this fires once the
        // submenu has been destroyed. The pause menu then moves back to y = 0 and resumes the misc
        // folder.
        if (targetMenu == null)
        {
            this.transform.localPosition = new Vector3(0, 0, 0);
            state = State_Misc;
        }
    }
}
