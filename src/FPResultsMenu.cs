/*
 * Runs the end-of-stage results screen. Start places digit and item icons beside a set of panels,
 * then works out a bonus multiplier from items, potions and lives, and a rank, in one pass. Update
 * then drives a numbered step machine. The steps slide the header and panels in on staggered
 * timers, save new time and rank records, count the crystal total up to the target that includes
 * the bonuses, show a menu, and finally pick the next scene and save. LateUpdate redraws the
 * crystal, core, item and total digits every frame from the player's HUD and the running tally, so
 * the counting done in Update shows on screen.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class FPResultsMenu : MonoBehaviour {
	
	/// <summary>
	/// Scene loaded when a challenge run exits without a cutscene or a time-capsule override.
	/// </summary>
	public string sourceScene = "ArenaMenu";

    [Header("Results Settings")]
    public FPHudMaster stageHud;
    public GameObject pfHudDigit;
    public GameObject pfHudPowerup;
    /// <summary>
    /// Panels indexed by the PF_ constants below. Start records each one's x so the slides know
    /// where they began.
    /// </summary>
    public GameObject[] objectList;
    public GameObject itemSlot;
    public GameObject potionSlot;
    public GameObject potionSprite;
    public TextMesh livesText;
    public TextMesh livesBonusText;
    public TextMesh itemBonusText;
    /// <summary>
    /// Shows the rank as a digit. Once its value is above zero, Update shrinks it from
    /// rankIconScale toward 1.
    /// </summary>
    public FPHudDigit rankIcon;

    [Header("Challenge Mode Settings")]
    public bool challengeMode;
    public Sprite[] headerSprite;
    public int challengeID;
    /// <summary>
    /// When true in a challenge, and the hub checkpoint's x is above zero, leaving by the first
    /// option restores that hub checkpoint.
    /// </summary>
    public bool sourceIsHub;
    /// <summary>
    /// When false, only the first of pfButtons is used as a menu option.
    /// </summary>
    public bool showExtraOptions;

    [HideInInspector]
    public PlayerDialogZone newRecordDialog;

    [Header("Cutscene Settings")]
    public FPResultsMenuSceneChange[] adventureCutscene;
    /// <summary>
    /// Lets an entry's scene play for a matching character even when the story flag is above the
    /// entry's storyFlagValue.
    /// </summary>
    public bool forceCutscene;
    /// <summary>
    /// Replaces sourceScene when the stage's time capsule entry is below 2.
    /// </summary>
    public string timeCapsuleScene;

    [Header("Menu Prefabs")]
    public MenuCursor cursor;
    public GameObject[] pfButtons;
    public GameObject pfTextBox;

    /// <summary>
    /// Indexed by button: entry i is shown for button i when it is not selected, and
    /// menuSpritesSelected[i] when it is.
    /// </summary>
    public Sprite[] menuSpritesRegular;
    public Sprite[] menuSpritesSelected;
    /// <summary>
    /// Added to 320 to give each button's resting x. The selected button rests at 320 plus
    /// xOffsetSelected instead.
    /// </summary>
    public float xOffsetRegular;
    public float xOffsetSelected;
    /// <summary>
    /// Index of the chosen option: 1 retries the current scene, and any other value leaves through
    /// the exit for the current mode.
    /// </summary>
    private int menuSelection;
    private SpriteRenderer[] menuButtons;
    /// <summary>
    /// Per-button resting x that UpdateMenuPosition eases toward. It is sized to pfButtons even
    /// when fewer buttons are used.
    /// </summary>
    private float[] targetX;
    int buttonCount;

    /// <summary>
    /// Sum of the item, potion and lives multipliers from SetBonuses. The perfect-run bonus counts
    /// toward the rank but not toward itemBonus.
    /// </summary>
    float bonusMultiplier;
    /// <summary>
    /// Added to the tally target and to the base that itemBonus is computed from.
    /// </summary>
    int livesBonus;
    /// <summary>
    /// Extra crystals: bonusMultiplier applied to collected crystals plus livesBonus.
    /// </summary>
    int itemBonus;

    /// <summary>
    /// Rank from 1 to 5 set in SetBonuses. It is written to the record tables only if it is higher
    /// than the stored value.
    /// </summary>
    byte rank;
    /// <summary>
    /// Counts up to 60 a single time, so the badge checks in Update run once.
    /// </summary>
    float badgeCheckTimer;
    /// <summary>
    /// Running tally shown by the total digits. It starts at -1 so the tally always runs at least
    /// one step: with a target of 0 it steps to 0, and the rank then appears.
    /// </summary>
    private int totalCrystals = -1;

    private GameObject[] hudItemSlot;
    private FPHudDigit[] hudItemIcon;
    /// <summary>
    /// Three core digits, from hundreds to units.
    /// </summary>
    private FPHudDigit[] hudCores = new FPHudDigit[3];
    /// <summary>
    /// Four crystal digits, from thousands to units.
    /// </summary>
    private FPHudDigit[] hudCrystals = new FPHudDigit[4];

    /// <summary>
    /// Only the first four entries are created and drawn.
    /// </summary>
    private FPHudDigit[] hudTotalCrystals = new FPHudDigit[6];
    /// <summary>
    /// Starts at 2 and shrinks to 1 after the rank appears.
    /// </summary>
    private float rankIconScale = 2f;
    private FPHudDigit hudBottle;
    private FPHudDigit[] hudBottleSlot;
    /// <summary>
    /// Current step of the sequence: 0 is the header and records, 1 the panels, 2 the tally, 3 the
    /// menu and 4 the scene load. Step 5 and above do nothing.
    /// </summary>
    private int animationStep;
    /// <summary>
    /// Timer scaled by frame time, compared against each step's thresholds. It is reset to 0 when
    /// some steps advance.
    /// </summary>
    private float genericTimer;
    /// <summary>
    /// Adds up tally increments so the tally sound plays once the count passes 5, rather than on
    /// every frame.
    /// </summary>
    private int tallyTimer = 0;

    /// <summary>
    /// Indices into objectList and isActive for each element of the results panel.
    /// </summary>
    public const int PF_HEADER = 0;
    public const int PF_TIMETEXT = 1;
    public const int PF_TIMEPANEL = 2;
    public const int PF_NEWTIMERECORD = 3;
    public const int PF_GEMSTEXT = 4;
    public const int PF_GEMSPANEL = 5;
    public const int PF_LIVESPANEL = 6;
    public const int PF_LIVESBONUS = 7;
    public const int PF_ITEMBONUS = 8;
    public const int PF_TOTALTEXT = 9;
    public const int PF_TOTALPANEL = 10;
    /// <summary>
    /// The x each objectList entry had at Start; its slide ends at this value minus the camera's
    /// xSize. The menu step later overwrites the first entries with button x values.
    /// </summary>
    private float[] startX;
    /// <summary>
    /// Set per panel once its timer threshold has passed; active panels slide left each frame.
    /// </summary>
    private bool[] isActive;

	// Use this for initialization
	void Start () {
        // Both arrays match objectList in length, so any PF_ index is valid in them.
        startX = new float[objectList.Length];
        isActive = new bool[objectList.Length];
        // One item slot and one icon are made for each item slot in the save file.
        int itemSlots = FPSaveManager.GetItemSlots();
        hudItemSlot = new GameObject[itemSlots];
        hudItemIcon = new FPHudDigit[itemSlots];
		
        // Captures each start x before any panel has moved.
        for (int i = 0; i < objectList.Length; i++) {
            startX[i] = objectList[i].transform.position.x;
        }

        GameObject temp;

        // Core digits sit 14 units apart, centred on the gems panel. Crystal digits start 66 units
        // to its right, also 14 apart. All of them are parented to this object rather than to the
        // panel, so Update re-pins them while the panel slides.
        temp = Instantiate<GameObject>(pfHudDigit, new Vector3(objectList[PF_GEMSPANEL].transform.position.x - 14.0f, objectList[PF_GEMSPANEL].transform.position.y, 0.0f), new Quaternion());
        temp.transform.parent = transform;
        hudCores[0] = temp.GetComponent<FPHudDigit>();

        temp = Instantiate<GameObject>(pfHudDigit, new Vector3(objectList[PF_GEMSPANEL].transform.position.x, objectList[PF_GEMSPANEL].transform.position.y, 0.0f), new Quaternion());
        temp.transform.parent = transform;
        hudCores[1] = temp.GetComponent<FPHudDigit>();

        temp = Instantiate<GameObject>(pfHudDigit, new Vector3(objectList[PF_GEMSPANEL].transform.position.x + 14.0f, objectList[PF_GEMSPANEL].transform.position.y, 0.0f), new Quaternion());
        temp.transform.parent = transform;
        hudCores[2] = temp.GetComponent<FPHudDigit>();

        temp = Instantiate<GameObject>(pfHudDigit, new Vector3(objectList[PF_GEMSPANEL].transform.position.x + 66.0f, objectList[PF_GEMSPANEL].transform.position.y, 0.0f), new Quaternion());
        temp.transform.parent = transform;
        hudCrystals[0] = temp.GetComponent<FPHudDigit>();

        temp = Instantiate<GameObject>(pfHudDigit, new Vector3(objectList[PF_GEMSPANEL].transform.position.x + 80.0f, objectList[PF_GEMSPANEL].transform.position.y, 0.0f), new Quaternion());
        temp.transform.parent = transform;
        hudCrystals[1] = temp.GetComponent<FPHudDigit>();

        temp = Instantiate<GameObject>(pfHudDigit, new Vector3(objectList[PF_GEMSPANEL].transform.position.x + 94.0f, objectList[PF_GEMSPANEL].transform.position.y, 0.0f), new Quaternion());
        temp.transform.parent = transform;
        hudCrystals[2] = temp.GetComponent<FPHudDigit>();

        temp = Instantiate<GameObject>(pfHudDigit, new Vector3(objectList[PF_GEMSPANEL].transform.position.x + 108.0f, objectList[PF_GEMSPANEL].transform.position.y, 0.0f), new Quaternion());
        temp.transform.parent = transform;
        hudCrystals[3] = temp.GetComponent<FPHudDigit>();

        // Item slots run leftward from 80 units left of the item bonus panel, 40 units apart; with
        // 3 slots they sit at -80, -120 and -160. They are parented to the panel, so they slide
        // with it.
        for (int i = 0; i < hudItemSlot.Length; i++)
        {
            temp = Instantiate<GameObject>(itemSlot, new Vector3(objectList[PF_ITEMBONUS].transform.position.x - 80.0f - (i * 40.0f), objectList[PF_ITEMBONUS].transform.position.y, 0.0f), new Quaternion());
            temp.transform.parent = objectList[PF_ITEMBONUS].transform;
            hudItemSlot[i] = temp;

            temp = Instantiate<GameObject>(pfHudPowerup, new Vector3(objectList[PF_ITEMBONUS].transform.position.x - 80.0f - (i * 40.0f), objectList[PF_ITEMBONUS].transform.position.y, 0.0f), new Quaternion());
            temp.transform.parent = objectList[PF_ITEMBONUS].transform;
            hudItemIcon[i] = temp.GetComponent<FPHudDigit>();
        }

        // The potion bottle sits just past the last slot, at -64 minus 40 for each slot (-184 with
        // 3 slots). It holds ten potion sprites 8 units apart, the first 9 units to its left.
        temp = Instantiate<GameObject>(potionSlot, new Vector3(objectList[PF_ITEMBONUS].transform.position.x - 64.0f - (hudItemSlot.Length * 40.0f), objectList[PF_ITEMBONUS].transform.position.y, 0.0f), new Quaternion());
        temp.transform.parent = objectList[PF_ITEMBONUS].transform;
        hudBottle = temp.GetComponent<FPHudDigit>();
        hudBottleSlot = new FPHudDigit[10];
        for (int i = 0; i < hudBottleSlot.Length; i++)
        {
            temp = Instantiate<GameObject>(potionSprite);
            temp.transform.parent = hudBottle.transform;
            temp.transform.localPosition = new Vector3(-9.0f - (i * 8), 0.0f, 0.0f);
            hudBottleSlot[i] = temp.GetComponent<FPHudDigit>();
        }

        // Fills the bottle slots from the player's powerups and potions.
        FPSaveManager.DrawPotion(stageHud.targetPlayer.powerups, stageHud.targetPlayer.potions, hudBottle, hudBottleSlot);

        // Total digits use the same offsets, 66 to 108, measured from the total panel.
        temp = Instantiate<GameObject>(pfHudDigit, new Vector3(objectList[PF_TOTALPANEL].transform.position.x + 66.0f, objectList[PF_TOTALPANEL].transform.position.y, 0.0f), new Quaternion());
        temp.transform.parent = transform;
        hudTotalCrystals[0] = temp.GetComponent<FPHudDigit>();

        temp = Instantiate<GameObject>(pfHudDigit, new Vector3(objectList[PF_TOTALPANEL].transform.position.x + 80.0f, objectList[PF_TOTALPANEL].transform.position.y, 0.0f), new Quaternion());
        temp.transform.parent = transform;
        hudTotalCrystals[1] = temp.GetComponent<FPHudDigit>();

        temp = Instantiate<GameObject>(pfHudDigit, new Vector3(objectList[PF_TOTALPANEL].transform.position.x + 94.0f, objectList[PF_TOTALPANEL].transform.position.y, 0.0f), new Quaternion());
        temp.transform.parent = transform;
        hudTotalCrystals[2] = temp.GetComponent<FPHudDigit>();

        temp = Instantiate<GameObject>(pfHudDigit, new Vector3(objectList[PF_TOTALPANEL].transform.position.x + 108.0f, objectList[PF_TOTALPANEL].transform.position.y, 0.0f), new Quaternion());
        temp.transform.parent = transform;
        hudTotalCrystals[3] = temp.GetComponent<FPHudDigit>();
        
        // Must run after the item slots and icons exist, because it dims the ones belonging to a
        // failed time-limit item.
        SetBonuses();

        if (challengeMode)
        {
            objectList[PF_HEADER].GetComponent<SpriteRenderer>().sprite = headerSprite[1];
        }

        // Raises the stage's story flag to at least 1 and leaves higher values alone. An ID of 0
        // or less is skipped.
        int storyFlagID = FPSaveManager.GetStoryFlag(FPStage.currentStage.stageID);
        if (storyFlagID > 0)
        {
            FPSaveManager.storyFlag[storyFlagID] = (byte)Mathf.Max(1, (int)FPSaveManager.storyFlag[storyFlagID]);
        }

        FPStage.SetGameSpeed(1f);
    }

    void Update()
    {
        // Nothing advances, including timers and the tally, while the stage is paused.
        if (FPStage.state != FPStageState.STATE_PAUSED)
        {
            // The badge checks run on the one frame the timer first reaches 60, unless the stage
            // turns them off.
            if (badgeCheckTimer < 60.0f && FPStage.currentStage.disableBadgeChecks == false)
            {
                badgeCheckTimer += FPStage.deltaTime;
                if (badgeCheckTimer >= 60.0f)
                {
                    // The gem badge is given the same total that the tally will reach.
                    FPSaveManager.BadgeCheck(FPSaveManager.BADGE_GEMS, stageHud.targetPlayer.totalCrystals + livesBonus + itemBonus);
                    FPSaveManager.BadgeCheck(FPSaveManager.BADGE_BRAVESTONE, 0);
                    FPSaveManager.BadgeCheck(FPSaveManager.BADGE_TIMELIMIT, stageHud.targetPlayer.totalCrystals);
                    FPSaveManager.BadgeCheck(FPSaveManager.BADGE_ALLPOTIONS, 0);
                    FPSaveManager.BadgeCheck(FPSaveManager.BADGE_REDGEM, 0);
                    FPSaveManager.BadgeCheck(FPSaveManager.BADGE_BAKUNAWA, 0);
                    FPSaveManager.BadgeCheck(FPSaveManager.BADGE_NOGUARD, FPSaveManager.guardlessRun ? 1 : 0);
                    FPSaveManager.BadgeCheck(FPSaveManager.BADGE_NOHURT, FPSaveManager.perfectRun ? 1 : 0);
                    FPSaveManager.BadgeCheck(FPSaveManager.BADGE_ALLCHARMS, 0);
                    FPSaveManager.BadgeCheck(FPSaveManager.BADGE_ALLITEMS, 0);
                    FPSaveManager.BadgeCheck(FPSaveManager.BADGE_ALLSTONES, 0);
                    FPSaveManager.BadgeCheck(FPSaveManager.BADGE_MUSIC, 0);

                    // Character badges; Carol and BIKECAROL share one set, and other characters
                    // get none here.
                    switch (stageHud.targetPlayer.characterID)
                    {
                        case FPCharacterID.LILAC:
                            FPSaveManager.BadgeCheck(FPSaveManager.BADGE_LILACADEPT, 0);
                            FPSaveManager.BadgeCheck(FPSaveManager.BADGE_LILACSPEEDRUNNER, 0);
                            FPSaveManager.BadgeCheck(FPSaveManager.BADGE_LILACMASTER, 0);
                            break;
                        case FPCharacterID.CAROL:
                        case FPCharacterID.BIKECAROL:
                            FPSaveManager.BadgeCheck(FPSaveManager.BADGE_CAROLADEPT, 0);
                            FPSaveManager.BadgeCheck(FPSaveManager.BADGE_CAROLSPEEDRUNNER, 0);
                            FPSaveManager.BadgeCheck(FPSaveManager.BADGE_CAROLMASTER, 0);
                            break;
                        case FPCharacterID.MILLA:
                            FPSaveManager.BadgeCheck(FPSaveManager.BADGE_MILLAADEPT, 0);
                            FPSaveManager.BadgeCheck(FPSaveManager.BADGE_MILLASPEEDRUNNER, 0);
                            FPSaveManager.BadgeCheck(FPSaveManager.BADGE_MILLAMASTER, 0);
                            break;
                        case FPCharacterID.NEERA:
                            FPSaveManager.BadgeCheck(FPSaveManager.BADGE_NEERAADEPT, 0);
                            FPSaveManager.BadgeCheck(FPSaveManager.BADGE_NEERASPEEDRUNNER, 0);
                            FPSaveManager.BadgeCheck(FPSaveManager.BADGE_NEERAMASTER, 0);
                            break;
                    }
                }
            }
            genericTimer += FPStage.deltaTime;

            switch (animationStep)
            {
                case 0: //Panel title
                    // Pausing is blocked from the first frame of the results.
                    FPStage.currentStage.SetRequestDisablePausing(this);

                    // After 30, the header moves 20% of the remaining distance each frame toward
                    // its start x minus the camera width. From 100 toward 0 it goes to 80, then
                    // 64, then 51.2.
                    if (genericTimer > 30f)
                    {
                        float targetX = startX[PF_HEADER] - FPCamera.stageCamera.xSize;
                        Vector3 tempPos = objectList[PF_HEADER].transform.position;
                        tempPos.x = (tempPos.x * 4f + targetX) * 0.20f;
                        objectList[PF_HEADER].transform.position = tempPos;
                    }
                    // At 80 the records are compared and saved in a single frame, and then the
                    // step advances.
                    if (genericTimer > 80f)
                    {
                        //Get match time
                        int matchTime = FPStage.currentStage.milliSeconds + (FPStage.currentStage.seconds * 100) + (FPStage.currentStage.minutes * 6000);
                        // Times are counted in hundredths of a second: 6000 per minute and 100 per
                        // second.
                        int recordTime;
                        if (challengeMode)
                        {
                            recordTime = FPSaveManager.challengeRecord[challengeID];
                        }
                        else
                        {
                            recordTime = FPSaveManager.timeRecord[FPStage.currentStage.stageID];
                        }
                        //Time Panel
                        string timeText;
                        string recordM = "0";
                        string recordS = "0";
                        string recordMS = "0";
                        // A stored record of 0 means there is none, and it is shown as dashes.
                        if (recordTime == 0)
                        {
                            recordM = "--";
                            recordS = "--";
                            recordMS = "--";
                        }
                        else
                        {
                            // Each field is padded to two digits. For 12345: minutes are
                            // 12345/6000 = 2, giving 02; seconds are 123 % 60 = 3, giving 03;
                            // hundredths are 45. The result reads 02'03"45. The division is
                            // integer division, done before Mathf.Floor.
                            if (Mathf.Floor(recordTime / 6000) < 10f)
                            {
                                recordM = recordM + Mathf.Floor(recordTime / 6000).ToString();
                            }
                            else
                            {
                                recordM = Mathf.Floor(recordTime / 6000).ToString();
                            }

                            if (Mathf.Floor(recordTime / 100) % 60f < 10f)
                            {
                                recordS = recordS + (Mathf.Floor(recordTime / 100) % 60f).ToString();
                            }
                            else
                            {
                                recordS = (Mathf.Floor(recordTime / 100) % 60f).ToString();
                            }

                            if (recordTime % 100 < 10)
                            {
                                recordMS = recordMS + (recordTime % 100).ToString();
                            }
                            else
                            {
                                recordMS = (recordTime % 100).ToString();
                            }
                        }
                        timeText = "TIME\n\nRecord:     " + recordM + "'" + recordS + "\"" + recordMS;
                        objectList[PF_TIMETEXT].GetComponent<TextMesh>().text = timeText;

                        if (challengeMode)
                        {
                            // The new-record marker is hidden for a time of 100 or less, or for
                            // one that is not faster than an existing record. Otherwise the time
                            // is stored; with no stored record, any time above 100 counts as new.
                            if ((matchTime <= 100) || ((matchTime >= recordTime) && (recordTime > 0)))
                            {
                                objectList[PF_NEWTIMERECORD].GetComponent<SpriteRenderer>().enabled = false;
                            }
                            else
                            {
                                FPSaveManager.challengeRecord[challengeID] = matchTime;

                                if (newRecordDialog != null)
                                {
                                    newRecordDialog.SetRange(new Vector2(9999f, 9999f));
                                }
                            }

                            //Save record rank
                            if (rank > FPSaveManager.challengeRank[challengeID])
                            {
                                // The stored rank only ever rises.
                                FPSaveManager.challengeRank[challengeID] = rank;
                            }
                        }
                        else
                        {
                            if ((matchTime <= 100) || ((matchTime >= recordTime) && (recordTime > 0)))
                            {
                                objectList[PF_NEWTIMERECORD].GetComponent<SpriteRenderer>().enabled = false;
                            }
                            else
                            {
                                FPSaveManager.timeRecord[FPStage.currentStage.stageID] = matchTime;
                            }

                            //Save record rank
                            if (rank > FPSaveManager.timeRank[FPStage.currentStage.stageID])
                            {
                                // Same rule as for challenges, but keyed by stage ID.
                                FPSaveManager.timeRank[FPStage.currentStage.stageID] = rank;
                            }
                        }

                        //Gems Panel
                        if (challengeMode)
                        {
                            // Challenges relabel the gems panel; other modes keep its existing
                            // text.
                            timeText = "REWARD";
                            objectList[PF_GEMSTEXT].GetComponent<TextMesh>().text = timeText;
                        }

                        // Challenge and arena badges are checked on the same frame the records are
                        // written.
                        FPSaveManager.BadgeCheck(FPSaveManager.BADGE_DOJO, 0);
                        FPSaveManager.BadgeCheck(FPSaveManager.BADGE_SPARRING, 0);
                        FPSaveManager.BadgeCheck(FPSaveManager.BADGE_ARENABOSS, 0);
                        FPSaveManager.BadgeCheck(FPSaveManager.BADGE_ARENACHAMPION, 0);
                        FPSaveManager.BadgeCheck(FPSaveManager.BADGE_ARENALEGEND, 0);
                        FPSaveManager.BadgeCheck(FPSaveManager.BADGE_PERFECTION, 0);

                        animationStep += 1;
                    }
                    break;
                case 1: //Panels
                    // Each active panel moves left by 50 units per unit of deltaTime and stops at
                    // its start x minus the camera width.
                    for (int i = 0; i < isActive.Length; i++)
                    {
                        if (isActive[i] == true)
                        {
                            float targetX = startX[i] - FPCamera.stageCamera.xSize;
                            Vector3 tempPos = objectList[i].transform.position;
                            tempPos.x = Mathf.Max(tempPos.x - (50 * FPStage.deltaTime), targetX);
                            objectList[i].transform.position = tempPos;
                        }
                    }

                    // Panels join in steps of 10: time at 80, gems at 90, lives at 100, items at
                    // 110 and total at 120. The checks repeat every frame, so flags stay set and
                    // icons are re-pinned to their sliding panels each frame.
                    if (genericTimer > 80) //Time panel
                    {
                        isActive[PF_TIMETEXT] = true;
                        isActive[PF_TIMEPANEL] = true;
                        isActive[PF_NEWTIMERECORD] = true;

                        //Sync existing icons
                        if (stageHud != null)
                        {
                            // The stage HUD's own time digits are moved onto the time panel in
                            // three pairs, one unit nearer the camera.
                            stageHud.hudTime[0].transform.position = new Vector3(objectList[PF_TIMEPANEL].transform.position.x + 15, objectList[PF_TIMEPANEL].transform.position.y, objectList[PF_TIMEPANEL].transform.position.z - 1);
                            stageHud.hudTime[1].transform.position = new Vector3(objectList[PF_TIMEPANEL].transform.position.x + 29, objectList[PF_TIMEPANEL].transform.position.y, objectList[PF_TIMEPANEL].transform.position.z - 1);
                            stageHud.hudTime[2].transform.position = new Vector3(objectList[PF_TIMEPANEL].transform.position.x + 55, objectList[PF_TIMEPANEL].transform.position.y, objectList[PF_TIMEPANEL].transform.position.z - 1);
                            stageHud.hudTime[3].transform.position = new Vector3(objectList[PF_TIMEPANEL].transform.position.x + 69, objectList[PF_TIMEPANEL].transform.position.y, objectList[PF_TIMEPANEL].transform.position.z - 1);
                            stageHud.hudTime[4].transform.position = new Vector3(objectList[PF_TIMEPANEL].transform.position.x + 95, objectList[PF_TIMEPANEL].transform.position.y, objectList[PF_TIMEPANEL].transform.position.z - 1);
                            stageHud.hudTime[5].transform.position = new Vector3(objectList[PF_TIMEPANEL].transform.position.x + 109, objectList[PF_TIMEPANEL].transform.position.y, objectList[PF_TIMEPANEL].transform.position.z - 1);
                        }
                    }

                    if (genericTimer > 90f) //Gems item
                    {
                        // Cores and crystals are re-pinned at the same offsets Start used, one
                        // unit nearer the camera.
                        isActive[PF_GEMSTEXT] = true;
                        isActive[PF_GEMSPANEL] = true;

                        //Sync existing icons
                        hudCores[0].transform.position = new Vector3(objectList[PF_GEMSPANEL].transform.position.x - 14.0f, objectList[PF_GEMSPANEL].transform.position.y, objectList[PF_GEMSPANEL].transform.position.z - 1.0f);
                        hudCores[1].transform.position = new Vector3(objectList[PF_GEMSPANEL].transform.position.x, objectList[PF_GEMSPANEL].transform.position.y, objectList[PF_GEMSPANEL].transform.position.z - 1.0f);
                        hudCores[2].transform.position = new Vector3(objectList[PF_GEMSPANEL].transform.position.x + 14.0f, objectList[PF_GEMSPANEL].transform.position.y, objectList[PF_GEMSPANEL].transform.position.z - 1.0f);
                        hudCrystals[0].transform.position = new Vector3(objectList[PF_GEMSPANEL].transform.position.x + 66.0f, objectList[PF_GEMSPANEL].transform.position.y, objectList[PF_GEMSPANEL].transform.position.z - 1.0f);
                        hudCrystals[1].transform.position = new Vector3(objectList[PF_GEMSPANEL].transform.position.x + 80.0f, objectList[PF_GEMSPANEL].transform.position.y, objectList[PF_GEMSPANEL].transform.position.z - 1.0f);
                        hudCrystals[2].transform.position = new Vector3(objectList[PF_GEMSPANEL].transform.position.x + 94.0f, objectList[PF_GEMSPANEL].transform.position.y, objectList[PF_GEMSPANEL].transform.position.z - 1.0f);
                        hudCrystals[3].transform.position = new Vector3(objectList[PF_GEMSPANEL].transform.position.x + 108.0f, objectList[PF_GEMSPANEL].transform.position.y, objectList[PF_GEMSPANEL].transform.position.z - 1.0f);
                    }
                    if (genericTimer > 100f)//Lives item
                    {
                        isActive[PF_LIVESPANEL] = true;
                        isActive[PF_LIVESBONUS] = true;

                        //Sync existing icons
                        if (stageHud != null)
                        {
                            // Only the first life icon is moved, to 50 units left of the lives
                            // panel and 1 unit lower.
                            stageHud.hudLifeIcon[0].transform.position = new Vector3(objectList[PF_LIVESPANEL].transform.position.x - 50.0f, objectList[PF_LIVESPANEL].transform.position.y - 1.0f, objectList[PF_LIVESPANEL].transform.position.z - 1.0f);
                        }
                    }

                    if (genericTimer > 110f)//Items item
                    {
                        // The item slots and icons are children of this panel, so no re-pinning is
                        // needed.
                        isActive[PF_ITEMBONUS] = true;
                    }

                    if (genericTimer > 120f)//Total item
                    {
                        isActive[PF_TOTALTEXT] = true;
                        isActive[PF_TOTALPANEL] = true;

                        //Sync existing icons
                        hudTotalCrystals[0].transform.position = new Vector3(objectList[PF_TOTALPANEL].transform.position.x + 66.0f, objectList[PF_TOTALPANEL].transform.position.y, objectList[PF_TOTALPANEL].transform.position.z - 1.0f);
                        hudTotalCrystals[1].transform.position = new Vector3(objectList[PF_TOTALPANEL].transform.position.x + 80.0f, objectList[PF_TOTALPANEL].transform.position.y, objectList[PF_TOTALPANEL].transform.position.z - 1.0f);
                        hudTotalCrystals[2].transform.position = new Vector3(objectList[PF_TOTALPANEL].transform.position.x + 94.0f, objectList[PF_TOTALPANEL].transform.position.y, objectList[PF_TOTALPANEL].transform.position.z - 1.0f);
                        hudTotalCrystals[3].transform.position = new Vector3(objectList[PF_TOTALPANEL].transform.position.x + 108.0f, objectList[PF_TOTALPANEL].transform.position.y, objectList[PF_TOTALPANEL].transform.position.z - 1.0f);

                        // Challenge runs jump to 240, leaving 30 units before the step ends at
                        // 270.
                        if (challengeMode)
                        {
                            genericTimer = Mathf.Max(genericTimer, 240);
                        }
                    }

                    // The timer is reset so the tally step starts counting from 0.
                    if (genericTimer > 270)
                    {
                        genericTimer = 0.0f;
                        animationStep += 1;
                    }
                    break;
                case 2: //Total
                    int targetTotal = 0;
                    if (stageHud != null)
                    {
                        // With no HUD the target stays 0, and the tally still steps from -1 to 0.
                        targetTotal = stageHud.targetPlayer.totalCrystals + livesBonus + itemBonus;
                    }
                    // Each frame adds a twentieth of the remaining gap, at least 1, without
                    // passing the target. From -1 toward 500 the first step is 501/20 = 25,
                    // reaching 24. genericTimer is above 0 from the first frame, because Update
                    // adds deltaTime before the switch.
                    if ((totalCrystals < targetTotal) && genericTimer > 0)
                    {
                        int tempTotal = Mathf.Max((targetTotal - totalCrystals) / 20, 1);
                        totalCrystals = Mathf.Min(totalCrystals + tempTotal, targetTotal);
                        tallyTimer += tempTotal;
                        // With a step of 25 the sound plays every frame; near the end, with steps
                        // of 1, it plays every sixth frame.
                        if (tallyTimer > 5)
                        {
                            tallyTimer = 0;
                            FPAudio.PlaySfx(FPAudio.SFX_TALLY);
                        }

                        //Rank display
                        if (totalCrystals == targetTotal)
                        {
                            // Reached once only, on the frame the tally lands on the target,
                            // because the outer check fails after that.
                            rankIcon.SetDigitValue(rank);
                            FPAudio.PlaySfx(FPAudio.SFX_TALLYEND);
                        }
                    }

                    // In this step the timer gains deltaTime twice per frame until it reaches 300.
                    if (genericTimer < 300f)
                    {
                        genericTimer += FPStage.deltaTime;
                    }

                    // The jump to 330 means the music resumes only once.
                    if (genericTimer >= 300f && genericTimer < 330f)
                    {
                        genericTimer = 330f;
                        FPAudio.ResumeMusic();
                    }

                    //Setup menu options
                    if (genericTimer > 350)
                    {
                        // After 350 the menu is built once: with every button when extra options
                        // are on, and with only the first button otherwise.
                        if (showExtraOptions)
                        {
                            buttonCount = pfButtons.Length;
                        }
                        else
                        {
                            buttonCount = 1;
                        }
                        // Button start x values go into startX; its panel entries are no longer
                        // read after the panel step.
                        targetX = new float[pfButtons.Length];
                        menuButtons = new SpriteRenderer[buttonCount];
                        for (int i = 0; i < buttonCount; i += 1)
                        {
                            menuButtons[i] = pfButtons[i].GetComponent<SpriteRenderer>();
                            startX[i] = pfButtons[i].transform.position.x;
                            targetX[i] = 320.0f + xOffsetRegular;
                        }
                        // Option 0 starts selected and rests further out, at its selected offset.
                        targetX[0] = 320.0f + xOffsetSelected;
                        menuSelection = 0;
                        for (int i = 0; i < buttonCount; i += 1)
                        {
                            menuButtons[i].sprite = menuSpritesRegular[i];
                        }
                        menuButtons[menuSelection].sprite = menuSpritesSelected[menuSelection];
                        genericTimer = 0.0f;
                        animationStep += 1;
                    }
                    break;
                case 3: //Menu options
                    // Buttons keep easing every frame, so a change of selection slides the offsets
                    // over smoothly.
                    UpdateMenuPosition();

                    FPStage.UpdateMenuInput(false);

                    // Up raises the index and down lowers it, each kept within the option range. A
                    // frame that moves the selection ignores confirm.
                    if ((buttonCount > 1) && (menuSelection < buttonCount - 1) && FPStage.menuInput.up)
                    {
                        menuSelection += 1;
                        FPAudio.PlayMenuSfx(FPAudio.SFX_MOVE);
                    }
                    else if ((buttonCount > 1) && (menuSelection > 0) && FPStage.menuInput.down)
                    {
                        menuSelection -= 1;
                        FPAudio.PlayMenuSfx(FPAudio.SFX_MOVE);
                    }
                    else
                    {
                        if (FPStage.menuInput.confirm)
                        {
                            // On confirm, the tally is added to the save totals, capped at 99999
                            // crystals and 999 cores. The tally's current value is used as it
                            // stands at that moment.
                            FPSaveManager.totalCrystals = Mathf.Min(FPSaveManager.totalCrystals + totalCrystals, 99999);
                            FPSaveManager.totalCores = Mathf.Min(FPSaveManager.totalCores + stageHud.targetPlayer.cores, 999);
                            cursor.optionSelected = true;
                            genericTimer = 0.0f;
                            animationStep += 1;
                            FPAudio.PlayMenuSfx(FPAudio.SFX_SELECT);
                        }
                    }

                    // Sprites are reset every frame so that only the current selection shows its
                    // selected art.
                    for (int i = 0; i < buttonCount; i += 1)
                    {
                        menuButtons[i].sprite = menuSpritesRegular[i];
                    }
                    menuButtons[menuSelection].sprite = menuSpritesSelected[menuSelection];
                    break;
                case 4: //Load menu
                    // Waits 50 units after confirm before starting the transition.
                    if (genericTimer < 50.0f)
                    {
                        genericTimer += FPStage.deltaTime;
                    }
                    else
                    {
                        // Needs a scene object named Screen Transition that carries
                        // FPScreenTransition.
                        FPScreenTransition transition = GameObject.Find("Screen Transition").GetComponent<FPScreenTransition>();
                        transition.transitionType = FPTransitionTypes.WIPE;
                        transition.transitionSpeed = 48f;

                        if (menuSelection == 1)
                        {
                            //Retry the current scene
							transition.sceneToLoad = SceneManager.GetActiveScene().name;
                        }
                        else
                        {
                            // Demo mode goes back to the main menu scene, opening the title screen.
                            if (FPSaveManager.gameMode == FPGameMode.DEMO)
                            {
                                transition.sceneToLoad = "MainMenu";
                                FPSaveManager.menuToLoad = FPSaveManager.MENU_TITLE;
                            }
                            else if (FPSaveManager.gameMode == FPGameMode.ADVENTURE || FPStage.currentStage.alwaysForceCutscene == true)
                            {
                                // Records whether any cutscene entry matched.
                                bool result = false;
                                if (adventureCutscene.Length > 0)
                                {
                                    // The loop does not stop at a match, so the last matching
                                    // entry decides the scene.
                                    for (int i = 0; i < adventureCutscene.Length; i += 1)
                                    {
                                        if (FPSaveManager.character == adventureCutscene[i].character && FPSaveManager.storyFlag[adventureCutscene[i].storyFlag] <= adventureCutscene[i].storyFlagValue)
                                        {
                                            transition.sceneToLoad = adventureCutscene[i].scene;
                                            FPSaveManager.lastEventScene = adventureCutscene[i].scene;
                                            result = true;
                                        }
                                        else if (forceCutscene == true && FPSaveManager.character == adventureCutscene[i].character)
                                        {
                                            transition.sceneToLoad = adventureCutscene[i].scene;
                                            FPSaveManager.lastEventScene = adventureCutscene[i].scene;
                                            result = true;
                                        }
                                    }
                                }
                                // With no matching cutscene, challenges return to sourceScene, and
                                // adventure runs go to the adventure menu with menu 4.
                                if (result == false)
                                {
                                    if (challengeMode)
                                    {
                                        transition.sceneToLoad = sourceScene;
                                        FPSaveManager.menuToLoad = 0;
                                        // A time capsule entry below 2 is set to 1, and the
                                        // capsule scene replaces sourceScene. A capsule ID below 0
                                        // means the stage has none.
                                        if (FPStage.currentStage.timeCapsuleID >= 0 && FPSaveManager.timeCapsules[FPStage.currentStage.timeCapsuleID] < 2)
                                        {
                                            FPSaveManager.timeCapsules[FPStage.currentStage.timeCapsuleID] = 1;
                                            transition.sceneToLoad = timeCapsuleScene;
                                        }
                                    }
                                    else
                                    {
                                        transition.sceneToLoad = "AdventureMenu";
                                        FPSaveManager.menuToLoad = 4;
                                    }
                                }
                            }
                            else
                            {
                                // Outside adventure, challenges use the same return and capsule
                                // rule. Classic runs go to the classic menu with menu 5. In any
                                // other mode sceneToLoad keeps the value the transition already
                                // holds.
                                if (challengeMode)
                                {
                                    transition.sceneToLoad = sourceScene;
                                    FPSaveManager.menuToLoad = 0;
                                    if (FPStage.currentStage.timeCapsuleID >= 0 && FPSaveManager.timeCapsules[FPStage.currentStage.timeCapsuleID] < 2)
                                    {
                                        FPSaveManager.timeCapsules[FPStage.currentStage.timeCapsuleID] = 1;
                                        transition.sceneToLoad = timeCapsuleScene;
                                    }
                                }
                                else if (FPSaveManager.gameMode == FPGameMode.CLASSIC)
                                {
                                    transition.sceneToLoad = "ClassicMenu";
                                    FPSaveManager.menuToLoad = 5;
                                }
                            }
                        }

                        transition.SetTransitionColor(0.0f, 0.0f, 0.0f);
                        transition.BeginTransition();

                        // Checkpoints are cleared, unless the player leaves a challenge that
                        // started from the hub by the first option while the hub checkpoint's x is
                        // above zero; then the hub position is restored.
                        FPStage.checkpointEnabled = false;
                        FPStage.checkpointPos = new Vector2(0, 0);
                        if (menuSelection == 0 && challengeMode && sourceIsHub && FPStage.hubCheckpointPos.x > 0.0f)
                        {
                            FPStage.checkpointEnabled = true;
                            FPStage.checkpointPos = FPStage.hubCheckpointPos;
                        }
                        else
                        {
                            FPStage.checkpointPos = new Vector2(0, 0);
                        }

                        //Save
                        FPSaveManager.SaveToFile(FPSaveManager.fileSlot);


                        // The step moves to 5, where nothing runs, so the transition and the save
                        // happen once.
                        FPAudio.PlayMenuSfx(FPAudio.SFX_NEXT);
                        animationStep += 1;
                    }
                    break;
                default:
                    break;
            }

            // Once a rank is shown, its icon shrinks by 0.1 per unit of deltaTime, from 2 down to
            // 1.
            if (rankIcon.digitValue > 0)
            {
                rankIcon.transform.localScale = new Vector3(rankIconScale, rankIconScale, 1);
                rankIconScale = Mathf.Max(rankIconScale - (0.1f * FPStage.deltaTime), 1f);
            }
        }
    }

    /// <summary>
    /// Eases each used button 20% of the way toward its targetX every frame. It then places the
    /// cursor 32 units left of the selected button and the text box 96 units right of it. Targets
    /// are rewritten on every call, so a new menuSelection moves the selected offset to the new
    /// button.
    /// </summary>
    void UpdateMenuPosition()
    {
        for (int i = 0; i < buttonCount; i += 1)
        {
            float tempX = pfButtons[i].transform.position.x;
            tempX = (tempX * 4.0f + targetX[i]) * 0.2f;
            float tempY = pfButtons[i].transform.position.y;
            float tempZ = pfButtons[i].transform.position.z;

            if (i == menuSelection)
            {
                // The cursor takes the button's new, eased x on the same frame.
                cursor.transform.position = new Vector3(tempX - (128.0f / 4.0f), tempY, tempZ);
            }
            pfButtons[i].transform.position = new Vector3(tempX, tempY, tempZ);
            targetX[i] = 320.0f + xOffsetRegular;

            if (i == menuSelection)
            {
                pfTextBox.transform.position = new Vector3(pfButtons[i].transform.position.x + 96.0f, pfButtons[i].transform.position.y, pfTextBox.transform.position.z);

                targetX[menuSelection] = 320.0f + xOffsetSelected;
            }
        }
    }

    /// <summary>
    /// Redraws the digits every frame after Update. Crystals split as 1234 into 1, 2, 3 and 4, and
    /// cores use their lower three digits. With no stage HUD, both show 0.
    /// </summary>
    void LateUpdate()
    {
        //Always update CORE DISPLAY
        int tempCrystals = 0;
        int tempCores = 0;
        if (stageHud != null)
        {
            tempCrystals = stageHud.targetPlayer.totalCrystals;
            tempCores = stageHud.targetPlayer.cores;
        }
        hudCrystals[0].SetDigitValue(tempCrystals / 1000);
        hudCrystals[1].SetDigitValue((tempCrystals / 100) % 10);
        hudCrystals[2].SetDigitValue((tempCrystals / 10) % 10);
        hudCrystals[3].SetDigitValue(tempCrystals % 10);
        hudCores[0].SetDigitValue((tempCores / 100) % 10);
        hudCores[1].SetDigitValue((tempCores / 10) % 10);
        hudCores[2].SetDigitValue(tempCores % 10);

        if (stageHud != null)
        {
            // Icon i shows powerup i's enum value as its digit value, so the powerups array must
            // be at least as long as the number of item slots.
            for (int i = 0; i < hudItemIcon.Length; i++)
            {
                hudItemIcon[i].SetDigitValue((int)stageHud.targetPlayer.powerups[i]);
            }
        }

        // Total digits follow the running tally from Update, so they climb as it counts.
        hudTotalCrystals[0].SetDigitValue(totalCrystals / 1000);
        hudTotalCrystals[1].SetDigitValue((totalCrystals / 100) % 10);
        hudTotalCrystals[2].SetDigitValue((totalCrystals / 10) % 10);
        hudTotalCrystals[3].SetDigitValue(totalCrystals % 10);

    }

    /// <summary>
    /// Works out the multiplier, the shown percentages, the rank and itemBonus in one pass, from
    /// the player's powerups, potions, lives and KOs. It does nothing when stageHud is null,
    /// leaving rank and both bonuses at 0.
    /// </summary>
    void SetBonuses()
    {
        if (stageHud != null)
        {
            bonusMultiplier = 0.0f;
            for (int i = 0; i < stageHud.targetPlayer.powerups.Length; i += 1)
            {
                // The time-limit item pays its bonus only if the finish time, in hundredths, is at
                // or under the stage's par time. Otherwise its slot is dimmed to half brightness
                // and its icon to a quarter. Powerup i is matched to slot i.
                if (stageHud.targetPlayer.powerups[i] == FPPowerup.TIME_LIMIT)
                {
                    int matchTime = (FPStage.currentStage.minutes * 6000) +
                        (FPStage.currentStage.seconds * 100) +
                        (FPStage.currentStage.milliSeconds);
                    if (FPSaveManager.GetStageParTime(FPStage.currentStage.stageID) >= matchTime)
                    {
                        bonusMultiplier += FPSaveManager.GetItemBonus(stageHud.targetPlayer.powerups[i]);
                    }
                    else
                    {
                        // These bounds checks stop a powerup list longer than the slot count from
                        // reading past the end of the slot arrays.
                        if (i < hudItemSlot.Length && hudItemSlot[i] != null)
                        {
                            SpriteRenderer tempRenderer = hudItemSlot[i].GetComponent<SpriteRenderer>();
                            if (tempRenderer != null)
                            {
                                tempRenderer.color = new Color(0.5f, 0.5f, 0.5f);
                            }
                        }

                        if (i < hudItemIcon.Length && hudItemIcon[i] != null)
                        {
                            SpriteRenderer tempRenderer = hudItemIcon[i].GetComponent<SpriteRenderer>();
                            if (tempRenderer != null)
                            {
                                tempRenderer.color = new Color(0.25f, 0.25f, 0.25f);
                            }
                        }
                    }
                }
                else
                {
                    bonusMultiplier += FPSaveManager.GetItemBonus(stageHud.targetPlayer.powerups[i]);
                }
            }
            bonusMultiplier += FPSaveManager.GetPotionBonus();
            // The item percentage is shown before the lives bonus is added: a multiplier of 0.75
            // shows as 75%.
            itemBonusText.text = (int)(bonusMultiplier * 100f) + "%";

            // Shows remaining lives over remaining lives plus KOs, for example 2/3 after one KO.
            livesText.text = stageHud.targetPlayer.lives + "/" + (stageHud.targetPlayer.lives + FPSaveManager.KOs);
            float tempLivesMultiplier;
            // The lives bonus is 50% with no KOs, 25% with one, and 0 with two or more.
            tempLivesMultiplier = Mathf.Max(0.5f - (FPSaveManager.KOs * 0.25f), 0.0f);
            livesBonusText.text = (int)(tempLivesMultiplier * 100f) + "%";
            bonusMultiplier += tempLivesMultiplier;

            // A perfect run adds 0.25 toward the rank only.
            float tempPerfectBonus = 0.0f;
            if (FPSaveManager.perfectRun)
            {
                tempPerfectBonus = 0.25f;
            }

            // Rank thresholds on the sum are 2.00 for 5, 1.25 for 4, 1.00 for 3 and 0.75 for 2;
            // anything lower is 1. For example, items at 0.5 with no KOs (0.5 more) give a sum of
            // 1.0, which is rank 3, or rank 4 with a perfect run at 1.25.
            if ((bonusMultiplier + tempPerfectBonus) >= 2.00f)
            {
                rank = 5;
            } else if ((bonusMultiplier + tempPerfectBonus) >= 1.25f)
            {
                rank = 4;
            } else if ((bonusMultiplier + tempPerfectBonus) >= 1.00f)
            {
                rank = 3;
            } else if ((bonusMultiplier + tempPerfectBonus) >= 0.75f)
            {
                rank = 2;
            } else
            {
                rank = 1;
            }

            // itemBonus is the multiplier times collected crystals plus livesBonus, truncated. For
            // example, 200 crystals at 1.0 give 200, so the tally target becomes 400 plus
            // livesBonus.
            int lifeTotal = stageHud.targetPlayer.totalCrystals + livesBonus;
            itemBonus = (int)(lifeTotal * bonusMultiplier);
        }
    }

}
