/*
 * Shows an editable clear time and crystal count for the current debug stage, then either records
 * them as a stage result or returns to the main menu. Start copies the debug stage name and ID
 * into the current stage and randomises the starting time and crystals, and Update drives the
 * state delegate each frame. State_Main handles navigation and the ±10 edits on rows 0 and 1.
 * Confirm on row 2 or 3 switches to State_Transition, which after a delay writes to FPSaveManager
 * and wipes to the chosen scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class MenuStageDebug : MonoBehaviour
{
    public FPObjectState state;

    [HeaderAttribute("Prefabs")]
    public MenuCursor cursor;
    /// <summary>
    /// Rows: 0 edits time, 1 edits crystals, 2 saves the result and 3 cancels; both sprite arrays
    /// are indexed by the same row.
    /// </summary>
    public GameObject[] pfButtons;
    public TextMesh textTime;
    public TextMesh textCrystals;
    public GameObject pfTextBox;
    public Sprite[] menuSpritesRegular;
    public Sprite[] menuSpritesSelected;
    public float xOffsetRegular;
    public float xOffsetSelected;

    /// <summary>
    /// Added to FPSaveManager.totalCrystals on both save and cancel.
    /// </summary>
    private int crystalsToAdd;
    private int menuSelection;

    private SpriteRenderer[] menuButtons;
    private float[] startX;
    private float[] targetX;
    private int buttonCount;
    private SpriteRenderer textboxRenderer;

    private float genericTimer;

    void Start ()
    {
        FPStage.currentStage.stageName = FPSaveManager.debugStageName;
        FPStage.currentStage.stageID = FPSaveManager.debugStageID;

        //Get stage editing data
        buttonCount = pfButtons.Length;
        startX = new float[pfButtons.Length];
        targetX = new float[pfButtons.Length];
        textboxRenderer = pfTextBox.GetComponent<SpriteRenderer>();
        menuButtons = new SpriteRenderer[buttonCount];

        //Save button positions, give the buttons properties
        for (int i=0; i < buttonCount; i++)
        {
            menuButtons[i] = pfButtons[i].GetComponent<SpriteRenderer>();
            startX[i] = pfButtons[i].transform.position.x;
            targetX[i] = 320f + xOffsetRegular;
        }
        targetX[0] = 320f + xOffsetSelected;

        //Give buttons default sprites
        for (int i=0; i < buttonCount; i++) { menuButtons[i].sprite = menuSpritesRegular[i]; }
        menuButtons[menuSelection].sprite = menuSpritesSelected[menuSelection];

        FPStage.currentStage.minutes = (byte)Random.Range (5, 8); //5 ~ 7
        FPStage.currentStage.seconds = (byte)Random.Range (0, 60); //0 ~ 59
        FPStage.currentStage.milliSeconds = (byte)Random.Range (0, 100); //0 ~ 99
        crystalsToAdd = Random.Range (269, 340); //269 ~ 339

        //Init state
        state = new FPObjectState (State_Main);
    }

    public void ResetMenuPosition ()
    {
        for (int i=0; i < buttonCount; i++)
        {
            float x = startX[i];
            float y = pfButtons[i].transform.position.y;
            float z = pfButtons[i].transform.position.z;

            pfButtons[i].transform.position = new Vector3 (x, y, z);
        }
    }

    void UpdateMenuPosition ()
    {
        float f = 5f * FPStage.frameScale; //@60fps

        for (int i=0; i < buttonCount; i++)
        {
            // Moves each button 1/f of its remaining gap to targetX per call; with f = 5, an x of
            // 500 heading for 340 becomes (500*4 + 340)/5 = 468.
            float x = (pfButtons[i].transform.position.x * (f-1f) + targetX[i]) / f;
            float y = pfButtons[i].transform.position.y;
            float z = pfButtons[i].transform.position.z;

            if (i == menuSelection)
            {
                cursor.transform.position = new Vector3 (x-32f, y, z);
            }

            pfButtons[i].transform.position = new Vector3 (x, y, z);
            targetX[i] = 320f + xOffsetRegular;

            if (i == menuSelection)
            {
                pfTextBox.transform.position = new Vector3 (pfButtons[i].transform.position.x + 144f, pfButtons[i].transform.position.y, pfTextBox.transform.position.z);
                targetX[menuSelection] = 320f + xOffsetSelected;
            }
        }
    }
	
	void Update ()
    {
        if (FPStage.state != FPStageState.STATE_PAUSED)
        {
            FPStage.UpdateMenuInput (false);
        }

        if (FPStage.objectsRegistered && state != null)
        {
            state();
        }
	}

    //Options before the stage begins
    void State_Main ()
    {
        //Move the menu selection
        if (FPStage.menuInput.up)
        {
            menuSelection--;
            // Up from row 0 wraps to the last row, and down past the last row wraps to row 0.
            if (menuSelection < 0) { menuSelection += buttonCount; }
            FPAudio.PlayMenuSfx (FPAudio.SFX_MOVE);
        }
        else if (FPStage.menuInput.down) 
        {
            menuSelection++;
            if (menuSelection >= buttonCount) { menuSelection -= buttonCount; }
            FPAudio.PlayMenuSfx (FPAudio.SFX_MOVE);
        }
        else if (FPStage.menuInput.cancel)
        {
            // Cancel jumps to the last row, which is the cancel row, and sets a 10-unit delay
            // before confirm is read again.
            if (menuSelection < buttonCount-1)
            {
                menuSelection = buttonCount-1;
                genericTimer = 10f;
                FPAudio.PlayMenuSfx (FPAudio.SFX_MOVE);
            }
        }

        for (int i=0; i < buttonCount; i++) { menuButtons[i].sprite = menuSpritesRegular[i]; }
        menuButtons[menuSelection].sprite = menuSpritesSelected[menuSelection];

        // Both labels are rebuilt every frame from the current values, so an edit shows on the
        // same frame.
        textTime.text = "Time: < " + FPStage.TimeToString (FPStage.currentStage.minutes, FPStage.currentStage.seconds, FPStage.currentStage.milliSeconds) + " >";
        textCrystals.text = "Crystals: < " + crystalsToAdd.ToString() + " >";

        //Edit time and crystals
        if (FPStage.menuInput.right)
        {
            if (menuSelection == 0)
            {
                //Time
                FPStage.currentStage.seconds += 10;
                // Adding 10 seconds carries into minutes: 55 becomes 65, then 5 with one more
                // minute.
                if (FPStage.currentStage.seconds >= 60)
                {
                    FPStage.currentStage.seconds -= 60;
                    FPStage.currentStage.minutes += 1;
                }
            }
            else if (menuSelection == 1)
            {
                //Crystals
                crystalsToAdd += 10;
            }
            FPAudio.PlayMenuSfx (FPAudio.SFX_MOVE);
        }
        else if (FPStage.menuInput.left)
        {
            if (menuSelection == 0)
            {
                if (FPStage.currentStage.seconds >= 10)
                {
                    FPStage.currentStage.seconds -= 10;
                }
                else
                {
                    // Borrows a minute: for s below 10, (s + 50) % 60 equals s - 10 + 60, so 4
                    // seconds becomes 54 and a minute is taken off.
                    FPStage.currentStage.seconds = (byte)((FPStage.currentStage.seconds + 50) % 60);
                    FPStage.currentStage.minutes -= 1;
                }
            }
            else if (menuSelection == 1)
            {
                crystalsToAdd -= 10;
            }
            FPAudio.PlayMenuSfx (FPAudio.SFX_MOVE);
        }

        //Button delay
        if (genericTimer > 0f)
        {
            // While the delay runs, confirm is ignored.
            genericTimer -= FPStage.deltaTime;
        }
        //Pressed the action button
        else if (FPStage.menuInput.confirm)
        {
            // Rows 0 and 1 are editors, so only later rows start the transition.
            if (menuSelection > 1)
            {
                genericTimer = 0f;
                state = new FPObjectState (State_Transition);
                cursor.optionSelected = true;
                FPAudio.PlayMenuSfx (FPAudio.SFX_SELECT);
            }
        }

        UpdateMenuPosition();
    }

    void State_Transition ()
    {
        if (genericTimer < 30f)
        {
            genericTimer += FPStage.deltaTime;
            return;
        }

        FPScreenTransition screenTransition = GameObject.Find ("Screen Transition").GetComponent<FPScreenTransition>();
            screenTransition.transitionType = FPTransitionTypes.WIPE;
            screenTransition.transitionSpeed = 48f;

        //Save results
        if (menuSelection == 2)
        {
            // Converts the time to hundredths of a second: 6:32.45 gives 45 + 32*100 + 6*6000 =
            // 39245.
            int recordedTime = FPStage.currentStage.milliSeconds + (FPStage.currentStage.seconds*100) + (FPStage.currentStage.minutes*6000);
            int savedRecordedTime = FPSaveManager.timeRecord[FPStage.currentStage.stageID];

            // A stored record of 100 or less is always overwritten; otherwise the new time must be
            // strictly faster, so a tie keeps the old record.
            if (savedRecordedTime <= 100 || recordedTime < savedRecordedTime)
            {
                //Override Time Record
                FPSaveManager.timeRecord[FPStage.currentStage.stageID] = recordedTime;
            }

            FPSaveManager.totalCrystals += crystalsToAdd;
            // Raises the stage's story flag to at least 1 without lowering a higher value.
            FPSaveManager.storyFlag [FPSaveManager.GetStoryFlag (FPStage.currentStage.stageID)] = (byte)Mathf.Max (1, FPSaveManager.storyFlag [FPSaveManager.GetStoryFlag (FPStage.currentStage.stageID)]);

            // Adventure mode goes to the adventure results menu and classic mode to the classic
            // results menu.
            if (FPSaveManager.gameMode == FPGameMode.ADVENTURE)
            {
                screenTransition.sceneToLoad = "AdventureMenu";
                FPSaveManager.menuToLoad = 4; //"Adventure Results"
            }
            else if (FPSaveManager.gameMode == FPGameMode.CLASSIC)
            {
                screenTransition.sceneToLoad = "ClassicMenu";
                FPSaveManager.menuToLoad = 5; //"Classic Results"
            }
        }
        //Cancel
        else if (menuSelection == 3)
        {
            // Cancelling still adds the crystals but leaves the time record and story flag
            // untouched, and stores this scene's name in previousStage.
            FPSaveManager.totalCrystals += crystalsToAdd;

            FPSaveManager.previousStage = SceneManager.GetActiveScene().name;

            screenTransition.sceneToLoad = "MainMenu";
            FPSaveManager.menuToLoad = 1; //"Select Game Mode"
        }

        screenTransition.SetTransitionColor (0f, 0f, 0f);
        screenTransition.BeginTransition();
        FPAudio.PlayMenuSfx (FPAudio.SFX_NEXT);
        // Disabling the component stops Update, so the transition is started only once.
        this.enabled = false;
    }
}
