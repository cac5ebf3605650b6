/*
 * Shows a start/no prompt for a stage taken from the parallel stageID and sceneToLoad arrays, with
 * the character portrait, the active item set and the saved best time. Start caches the button
 * positions, creates six time digits and two item icons as children of this object, and sets a
 * 30-unit input delay. Each frame State_Main refreshes that display from FPSaveManager and handles
 * two rows. Row 0 resets checkpoint data and switches to State_Transition, which waits, sets demo
 * mode and wipes to the stage scene; row 1 destroys the prompt.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class MenuStageSelect : MonoBehaviour
{
    public FPObjectState state;

    [HeaderAttribute("Prefabs")]
    public MenuCursor cursor;
    public GameObject[] pfButtons;
    public GameObject pfTextBox;
    public GameObject pfHudDigit;
    public GameObject pfTimePanel;
    public GameObject pfBlankTimeRecord;
    public FPHudDigit pfCharacterPortrait;
    public Sprite[] menuSpritesRegular;
    public Sprite[] menuSpritesSelected;
    public float xOffsetRegular;
    public float xOffsetSelected;

    [HeaderAttribute("Items")]
    public GameObject pfHudPowerup;
    /// <summary>
    /// Positions where the two item icons are created; powerups 0 and 1 of the active item set go
    /// to slots 0 and 1.
    /// </summary>
    public GameObject[] itemSlot;
    /// <summary>
    /// Labels for the two item names, in the same order as itemSlot.
    /// </summary>
    public MenuText[] pfText;

    [HeaderAttribute("Stage Loading")]
    public bool debugMode;
    /// <summary>
    /// stageID and sceneToLoad are read with the same selectedStage index, so entry n of each must
    /// describe the same stage.
    /// </summary>
    public int[] stageID;
    public string[] sceneToLoad;

    private int selectedStage;
    private int menuSelection;

    private SpriteRenderer[] menuButtons;
    private float[] startX;
    private float[] targetX;
    private int buttonCount;

    private float genericTimer;
    /// <summary>
    /// Six digits, filled in this order by State_Main: minute tens and ones, second tens and ones,
    /// hundredth tens and ones.
    /// </summary>
    private FPHudDigit[] hudTime = new FPHudDigit[6];
    private FPHudDigit[] hudItemIcon = new FPHudDigit[2];

    void Start ()
    {
        //Get stage editing data
        buttonCount = pfButtons.Length;
        startX = new float[pfButtons.Length];
        targetX = new float[pfButtons.Length];
        menuButtons = new SpriteRenderer[buttonCount];

        //Save button positions, give the buttons properties
        for (int i=0; i < buttonCount; i++)
        {
            menuButtons[i] = pfButtons[i].GetComponent<SpriteRenderer>();
            startX[i] = pfButtons[i].transform.position.x;
            targetX[i] = 320f + xOffsetRegular;
        }
        targetX[0] = 320f + xOffsetSelected;

        menuSelection = 0;
        genericTimer = 30f; //Way to avoid mashing menu OK/cancel

        //Give buttons default sprites
        for (int i=0; i < buttonCount; i++) { if (menuButtons[i] != null) { menuButtons[i].sprite = menuSpritesRegular[i]; } }
        menuButtons[menuSelection].sprite = menuSpritesSelected[menuSelection];

        //Create HUD Items
        GameObject temp;

        // The digits sit at fixed x offsets from the time panel with z one less than the panel's.
        // They are parented to this object, so they follow its movement and are destroyed with it.
        temp = Instantiate (pfHudDigit, new Vector3 (pfTimePanel.transform.position.x + 15f, pfTimePanel.transform.position.y, pfTimePanel.transform.position.z - 1f), default(Quaternion));
            temp.transform.parent = this.transform;
            hudTime [0] = temp.GetComponent<FPHudDigit>();
        temp = Instantiate (pfHudDigit, new Vector3 (pfTimePanel.transform.position.x + 29f, pfTimePanel.transform.position.y, pfTimePanel.transform.position.z - 1f), default(Quaternion));
            temp.transform.parent = this.transform;
            hudTime [1] = temp.GetComponent<FPHudDigit>();
        temp = Instantiate (pfHudDigit, new Vector3 (pfTimePanel.transform.position.x + 55f, pfTimePanel.transform.position.y, pfTimePanel.transform.position.z - 1f), default(Quaternion));
            temp.transform.parent = this.transform;
            hudTime [2] = temp.GetComponent<FPHudDigit>();
        temp = Instantiate (pfHudDigit, new Vector3 (pfTimePanel.transform.position.x + 69f, pfTimePanel.transform.position.y, pfTimePanel.transform.position.z - 1f), default(Quaternion));
            temp.transform.parent = this.transform;
            hudTime [3] = temp.GetComponent<FPHudDigit>();
        temp = Instantiate (pfHudDigit, new Vector3 (pfTimePanel.transform.position.x + 95f, pfTimePanel.transform.position.y, pfTimePanel.transform.position.z - 1f), default(Quaternion));
            temp.transform.parent = this.transform;
            hudTime [4] = temp.GetComponent<FPHudDigit>();
        temp = Instantiate (pfHudDigit, new Vector3 (pfTimePanel.transform.position.x + 109f, pfTimePanel.transform.position.y, pfTimePanel.transform.position.z - 1f), default(Quaternion));
            temp.transform.parent = this.transform;
            hudTime [5] = temp.GetComponent<FPHudDigit>();

        // The icons come from the pfHudPowerup prefab but are read as FPHudDigit, so each powerup
        // is shown by setting its numeric value as a digit.
        temp = Instantiate (pfHudPowerup, new Vector3 (itemSlot[0].transform.position.x, itemSlot[0].transform.position.y, 0f), default(Quaternion));
            temp.transform.parent = this.transform;
            hudItemIcon [0] = temp.GetComponent<FPHudDigit>();
        temp = Instantiate (pfHudPowerup, new Vector3 (itemSlot[1].transform.position.x, itemSlot[1].transform.position.y, 0f), default(Quaternion));
            temp.transform.parent = this.transform;
            hudItemIcon [1] = temp.GetComponent<FPHudDigit>();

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

        // Also eases this object's own y towards 0 by the same factor, so y = 100 with f = 5
        // becomes 80, and the child digits and icons move with it.
        transform.position = new Vector3 (transform.position.x, transform.position.y * (f-1f) / f, transform.position.z);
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
        // Only rows 0 and 1 can be selected, whatever buttonCount is; an arrayCount of 2 makes the
        // selection wrap 0 → 1 → 0.
        int minSelection = 0;
        int maxSelection = 1;
        int arrayCount = maxSelection - minSelection + 1;

        // The portrait, items, names and time are refreshed every frame, so changes to
        // FPSaveManager show up while the prompt is open.
        pfCharacterPortrait.SetDigitValue ((int)FPSaveManager.character);
        FPPowerup powerup = FPSaveManager.itemSets[FPSaveManager.activeItemSet].powerups[0];
        FPPowerup powerup2 = FPSaveManager.itemSets[FPSaveManager.activeItemSet].powerups[1];
        hudItemIcon[0].SetDigitValue ((int)powerup);
        hudItemIcon[1].SetDigitValue ((int)powerup2);
        pfText[0].textMesh.text = FPSaveManager.GetItemName (powerup);
        pfText[1].textMesh.text = FPSaveManager.GetItemName (powerup2);
        // An item whose name comes back empty is shown with a placeholder label.
        if (pfText[0].textMesh.text == string.Empty) { pfText[0].textMesh.text = " -No Item- "; }
        if (pfText[1].textMesh.text == string.Empty) { pfText[1].textMesh.text = " -No Item- "; }
        // The record is stored in hundredths of a second: 39245 splits into 6 minutes, 32 seconds
        // and 45 hundredths, shown as the digits 0 6 3 2 4 5.
        int minutes = FPSaveManager.timeRecord[stageID[selectedStage]] / 6000;
        int seconds = (FPSaveManager.timeRecord[stageID[selectedStage]] % 6000) / 100;
        int milliseconds = FPSaveManager.timeRecord[stageID[selectedStage]] % 100;
        hudTime[0].SetDigitValue (minutes / 10);
        hudTime[1].SetDigitValue (minutes % 10);
        hudTime[2].SetDigitValue (seconds / 10);
        hudTime[3].SetDigitValue (seconds % 10);
        hudTime[4].SetDigitValue (milliseconds / 10);
        hudTime[5].SetDigitValue (milliseconds % 10);
        // A record of 0 or less hides the digit renderers and shows the blank-record object
        // instead.
        if (FPSaveManager.timeRecord[stageID[selectedStage]] <= 0)
        {
            for (int i=0; i < hudTime.Length; i++) { hudTime[i].GetComponent<SpriteRenderer>().enabled = false; }
            pfBlankTimeRecord.SetActive (true);
        }
        else
        {
            for (int i=0; i < hudTime.Length; i++) { hudTime[i].GetComponent<SpriteRenderer>().enabled = true; }
            pfBlankTimeRecord.SetActive (false);
        }

        //Move the menu selection
        if (FPStage.menuInput.up)
        {
            menuSelection--;
            if (menuSelection < minSelection) { menuSelection += arrayCount; }
            FPAudio.PlayMenuSfx (FPAudio.SFX_MOVE);
        }
        else if (FPStage.menuInput.down) 
        {
            menuSelection++;
            if (menuSelection > maxSelection) { menuSelection -= arrayCount; }
            FPAudio.PlayMenuSfx (FPAudio.SFX_MOVE);
        }
        else if (FPStage.menuInput.cancel)
        {
            // Cancel on row 0 moves to row 1 with a 10-unit delay; once the delay ends, cancel or
            // confirm on row 1 closes the prompt.
            if (menuSelection < 1)
            {
                menuSelection = 1;
                genericTimer = 10f;
                FPAudio.PlayMenuSfx (FPAudio.SFX_MOVE);
            }
        }

        for (int i=0; i < buttonCount; i++) { if (menuButtons[i] != null) { menuButtons[i].sprite = menuSpritesRegular[i]; } }
        // The same null check as in Start, so buttons without a renderer are skipped.
        if (menuButtons[menuSelection] != null) { menuButtons[menuSelection].sprite = menuSpritesSelected[menuSelection]; }

        //Start stage at selected position
        if (genericTimer > 0f)
        {
            genericTimer -= FPStage.deltaTime;
        }
        else if (FPStage.menuInput.confirm && menuSelection == 0)
        {
            // Disables checkpoints, clears the checkpoint position and resets the ten stage door
            // flags before the transition.
            FPStage.checkpointEnabled = false;
            FPSaveManager.stageDoorFlags = new bool[10];
            FPStage.checkpointPos = new Vector2 (0, 0);
            genericTimer = 0f;
            state = new FPObjectState (State_Transition);
            cursor.optionSelected = true;
            FPAudio.PlayMenuSfx (FPAudio.SFX_SELECT);
            // Music starts fading now, during the 30-unit wait in State_Transition.
            FPAudio.FadeMusic (0.03f);
        }
        //"No"
        else if (menuSelection == 1)
        {
            if (FPStage.menuInput.confirm || FPStage.menuInput.cancel)
            {
                FPAudio.PlayMenuSfx (FPAudio.SFX_SELECT);
                // Destroying the game object also removes the HUD digits and icons that Start
                // created as its children.
                Destroy (this.gameObject);
            }
        }

        // debugMode is forced off on every frame that this state runs.
        debugMode = false;
        UpdateMenuPosition();
    }

    //"Loading Stage" and load the chosen zone
    void State_Transition ()
    {
        if (genericTimer < 30f)
        {
            genericTimer += FPStage.deltaTime;
            return;
        }

        // The stage is launched in demo mode with all ten dialog zone flags cleared.
        FPSaveManager.gameMode = FPGameMode.DEMO;
        FPSaveManager.activatedDialogZones = new bool[10];

        FPScreenTransition screenTransition = GameObject.Find ("Screen Transition").GetComponent<FPScreenTransition>();
            screenTransition.transitionType = FPTransitionTypes.WIPE;
            screenTransition.transitionSpeed = 48f;

        //Selected "Start"
        screenTransition.sceneToLoad = sceneToLoad[selectedStage];

        screenTransition.SetTransitionColor (0f, 0f, 0f); //Black screen
        screenTransition.BeginTransition();
        FPAudio.PlayMenuSfx (FPAudio.SFX_NEXT);
        // Disabling the component stops Update, so the load starts only once.
        this.enabled = false;
    }
}
