/*
 * Shows a debug screen for a hub stage where a story flag index can be picked and raised before
 * returning to the adventure menu. Start copies the debug stage name and ID into the current
 * stage, caches the button renderers and positions, and picks the hub's starting flag. Every frame
 * Update refreshes menu input and calls the state delegate. State_Main handles navigation, flag
 * editing and confirm, and then hands over to State_Transition. State_Transition waits, writes the
 * flag if the apply row was chosen, starts a wipe and disables the component. State_Main also
 * calls UpdateMenuPosition each frame to ease the buttons, cursor and text box.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class MenuHubDebug : MonoBehaviour
{
    /// <summary>
    /// Delegate that Update runs once per frame; swapping it changes the menu's behaviour, and
    /// while it is null no per-frame logic runs.
    /// </summary>
    public FPObjectState state;

    [HeaderAttribute("Prefabs")]
    public MenuCursor cursor;
    /// <summary>
    /// Buttons and both sprite arrays share the same index, so each sprite array needs at least as
    /// many entries as there are buttons; row 0 edits the flag, row 1 applies it, and cancel jumps
    /// to the last row.
    /// </summary>
    public GameObject[] pfButtons;
    public TextMesh textStoryFlag;
    public TextMesh textDescription;
    public GameObject pfTextBox;
    public Sprite[] menuSpritesRegular;
    public Sprite[] menuSpritesSelected;
    /// <summary>
    /// Each button's target x is 320 plus one of these offsets, depending on whether it is the
    /// current selection.
    /// </summary>
    public float xOffsetRegular;
    public float xOffsetSelected;

    /// <summary>
    /// Index into FPSaveManager.storyFlag, changed with left and right on row 0 and never taken
    /// below 0.
    /// </summary>
    private int storyFlagToEdit;
    private int menuSelection;

    private SpriteRenderer[] menuButtons;
    /// <summary>
    /// startX keeps each button's scene x for ResetMenuPosition; targetX is the x each button eases
    /// towards and is rewritten on every UpdateMenuPosition call.
    /// </summary>
    private float[] startX;
    private float[] targetX;
    private int buttonCount;
    private SpriteRenderer textboxRenderer;

    /// <summary>
    /// Counts down in State_Main to block confirm after a cancel jump, and counts up in
    /// State_Transition as the wait before the scene change.
    /// </summary>
    private float genericTimer;

    void Start ()
    {
        // The stage ID set here is the one GetHubStoryFlag reads further down, so these two
        // assignments must come first.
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
        // menuSelection starts at 0, so the first button gets the selected target before the first
        // UpdateMenuPosition call.
        targetX[0] = 320f + xOffsetSelected;

        //Give buttons default sprites
        for (int i=0; i < buttonCount; i++) { menuButtons[i].sprite = menuSpritesRegular[i]; }
        menuButtons[menuSelection].sprite = menuSpritesSelected[menuSelection];

        //Get the story flag for the current hub
        storyFlagToEdit = GetHubStoryFlag(FPStage.currentStage.stageID);

        //Init state
        state = new FPObjectState (State_Main);
    }

    /// <summary>
    /// Maps a stage ID to the flag index the editor starts on; IDs 1 to 9 have entries, and any
    /// other ID, including 0 and negatives, yields 0.
    /// </summary>
    int GetHubStoryFlag (int id)
    {
        switch (id)
        {
            default: return 0;
            case 1: return 2;
            case 2: return 4;
            case 3: return 14;
            case 4: return 12;
            case 5: return 23;
            case 6: return 25;
            case 7: return 32;
            case 8: return 39;
            case 9: return 41;
        }
    }

    /// <summary>
    /// Returns the label shown under the flag number; any index outside 1 to 50 gives an empty
    /// string, so the description is blank.
    /// </summary>
    string GetStoryFlagDescription (int id)
    {
        switch (id)
        {
            default: return string.Empty;
            case 1: return "Valley cleared";
            case 2: return "Temple, heroines recuited";
            case 3: return "Park cleared";
            case 4: return "Palace, mission briefing";

            case 5: return "Palace, museum path selected (8)";
            case 6: return "Palace, Battlesphere path selected (10)";
            case 7: return "Palace, Shuigang path selected (13)";

            case 8: return "Museum cleared (opens paths to Gallery and Sigwada)";
            case 9: return "Sigwada cleared (activates cutscene at Palace which sets this to 3)";
            case 10: return "Highway cleared";
            case 11: return "Zaoland cleared";
            case 12: return "Battlesphere, Monday Circuit cleared (activates cutscene at Palace which sets this to 3)";
            case 13: return "Falls cleared";
            case 14: return "Shuigang, talked to King Dail";
            case 15: return "Graveyard cleared";
            case 16: return "Armory cleared";
            case 17: return "Snowfields cleared (activates cutscene at Palace which sets this to 3)";
            case 18: return "Royal Palace, Opera briefing";
            case 19: return "Opera 1 cleared";
            case 20: return "Opera 2 cleared";
            case 21: return "Auditorium cleared (locks Palace until 39 is cleared)";
            case 22: return "Courtyard cleared";
            case 23: return "City Hall dinner";
            case 24: return "Gate cleared";
            case 25: return "Square, Spade met";

            case 26: return "Square, jungle path selected (29)";
            case 27: return "Square, beacon path selected (31)";
            case 28: return "Square, volcano path selected (34)";

            case 29: return "Jungle cleared";
            case 30: return "Lake cleared (activates cutscene at Square which sets this to 3)";
            case 31: return "Bridge cleared";
            case 32: return "Paradise Prime, unlock Tower";
            case 33: return "Tower cleared (activates cutscene at Square which sets this to 3)";
            case 34: return "Forge cleared";
            case 35: return "Starscape cleared";
            case 36: return "Diamond cleared (activates cutscene at Square which sets this to 3)";
            case 37: return "Square, meeting discussion";
            case 38: return "Bubble cleared";
            case 39: return "Meeting Point, schmup section cleared (will automatically warp player to Palace)";
            case 40: return "Finale 1 cleared";
            case 41: return "Rest Area visited";
            case 42: return "Refinery Room cleared";
            case 43: return "Finale 2 cleared";
            case 44: return "Engineering cleared (will automatically warp player to Rest Area if Carol)";
            case 45: return "Finale 3 cleared";
            case 46: return "Ending achieved";
            case 47: return "Weapon's Core unlocked";
            case 48: return "Battlesphere, Mayhem Monday circuit opened";
            case 49: return "Ship ready to fly to Bakunawa";
            case 50: return "4th time capsule found";
        }
    }

    /// <summary>
    /// Snaps each button back to the x recorded in Start and keeps its current y and z; easing then
    /// starts over from there on the next UpdateMenuPosition call.
    /// </summary>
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
        // Divisor for the easing, scaled by FPStage.frameScale; at a scale of 1 each call moves a
        // button a fifth of the way to its target.
        float f = 5f * FPStage.frameScale; //@60fps

        for (int i=0; i < buttonCount; i++)
        {
            // Weighted average of the current x and the target: with f = 5, x = 400 and target
            // 330, the new x is (400*4 + 330)/5 = 386, and each later call closes another fifth of
            // the gap.
            float x = (pfButtons[i].transform.position.x * (f-1f) + targetX[i]) / f;
            float y = pfButtons[i].transform.position.y;
            float z = pfButtons[i].transform.position.z;

            if (i == menuSelection)
            {
                // The cursor follows the selected button 32 units to its left, using the x eased
                // in this call.
                cursor.transform.position = new Vector3 (x-32f, y, z);
            }

            pfButtons[i].transform.position = new Vector3 (x, y, z);
            // Every target is reset to the regular offset and only the current selection then gets
            // the selected offset, so a button slides back as soon as it loses selection.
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

        // No state logic runs until FPStage reports its objects registered.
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
            // Wraps around: up from row 0 lands on the last row, and down past the last row
            // returns to row 0.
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
            // Cancel does not leave the screen; it moves to the last row and sets a 10-unit delay
            // that keeps confirm from being read. On the last row cancel does nothing.
            if (menuSelection < buttonCount-1)
            {
                menuSelection = buttonCount-1;
                genericTimer = 10f;
                FPAudio.PlayMenuSfx (FPAudio.SFX_MOVE);
            }
        }

        // All sprites are reset and then the selected one is swapped in, so the highlight always
        // matches menuSelection after navigation.
        for (int i=0; i < buttonCount; i++) { menuButtons[i].sprite = menuSpritesRegular[i]; }
        menuButtons[menuSelection].sprite = menuSpritesSelected[menuSelection];

        textStoryFlag.text = "Story Flag: < " + storyFlagToEdit.ToString() + " >";
        // The description comes from GetStoryFlagDescription and is passed to FPStage.WrapText
        // with a width argument of 36.
        textDescription.text = FPStage.WrapText (GetStoryFlagDescription (storyFlagToEdit), 36);

        //Edit the story flag
        if (FPStage.menuInput.right)
        {
            // Only row 0 changes the flag, but left or right plays the move sound on any row; left
            // stops at 0.
            if (menuSelection == 0)
            {
                storyFlagToEdit++;
            }
            FPAudio.PlayMenuSfx (FPAudio.SFX_MOVE);
        }
        else if (FPStage.menuInput.left)
        {
            if (menuSelection == 0 && storyFlagToEdit > 0)
            {
                storyFlagToEdit--;
            }
            FPAudio.PlayMenuSfx (FPAudio.SFX_MOVE);
        }

        //Button delay
        if (genericTimer > 0f)
        {
            // While the delay runs, confirm is not read at all.
            genericTimer -= FPStage.deltaTime;
        }
        //Pressed the action button
        else if (FPStage.menuInput.confirm)
        {
            // Row 0 is the editor, so confirm there does nothing; any other row starts the
            // transition, and genericTimer is reset to 0 so State_Transition waits the full 30
            // units.
            if (menuSelection > 0)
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
        // Returns early each frame until genericTimer has gathered 30 units of FPStage.deltaTime.
        if (genericTimer < 30f)
        {
            genericTimer += FPStage.deltaTime;
            return;
        }

        // The scene must contain an object named "Screen Transition" that has an
        // FPScreenTransition component.
        FPScreenTransition screenTransition = GameObject.Find ("Screen Transition").GetComponent<FPScreenTransition>();
            screenTransition.transitionType = FPTransitionTypes.WIPE;
            screenTransition.transitionSpeed = 48f;

        //Apply the story flag
        if (menuSelection == 1)
        {
            // Only row 1 writes the flag; the stored value becomes at least 9 and a higher value
            // is kept, so 3 becomes 9 and 12 stays 12.
            FPSaveManager.storyFlag[storyFlagToEdit] = (byte)Mathf.Max (9, FPSaveManager.storyFlag[storyFlagToEdit]);
        }

        screenTransition.sceneToLoad = "AdventureMenu";
        FPSaveManager.menuToLoad = 0; //"Main Menu"

        screenTransition.SetTransitionColor (0f, 0f, 0f);
        screenTransition.BeginTransition();
        FPAudio.PlayMenuSfx (FPAudio.SFX_NEXT);
        // Disabling the component stops Update, so the transition begins only once.
        this.enabled = false;
    }
}
