/*
 * Runs the display options submenu. Each frame State_Main reads menu input and moves the
 * highlighted row. It also steps the highlighted setting stored in FPSaveManager up or down within
 * that setting's own range, and applies the change at once through the matching camera,
 * resolution, vsync or frame-rate call. After handling input it repositions every slider knob and
 * swaps every label to match the current saved values, so the visuals follow FPSaveManager rather
 * than local state. The last row closes the menu: it saves preferences, moves the parent
 * MenuSettings back to the origin and destroys this object.
 */
using UnityEngine;

public class MenuDisplay : MonoBehaviour
{
    public FPObjectState state;
    [Header("Prefabs")]
    public MenuCursor cursor;
    /// <summary>
    /// Rows in display order; the OPTION_ constants index into this array, and the last element is
    /// treated as the exit row.
    /// </summary>
    public MenuOption[] menuOptions;
    public MenuText[] pfText;
    /// <summary>
    /// Filled in Start from each row's "slider" and "slidertext" children. State_Main writes to
    /// every OPTION_ slot each frame, so each of those rows needs both children.
    /// </summary>
    private GameObject[] pfSliderBar;
    private MenuText[] pfSliderText;

    [Header("Menus")]
    public MenuSettings sourceMenu;

    /// <summary>
    /// Index of the highlighted row, kept within 0..buttonCount-1 by the wrapping in State_Main.
    /// </summary>
    private int menuSelection;
    private int buttonCount;
    private const int OPTION_FILTER   = 0;
    private const int OPTION_SCREENSIZE = 1;
    private const int OPTION_AUTOZOOM = 2;
    private const int OPTION_GUIDE = 3;
    private const int OPTION_TEXT = 4;
    private const int OPTION_VSYNC = 5;
    private const int OPTION_FRAMERATE = 6;
    /// <summary>
    /// Countdown in FPStage.frame units. While it is above zero the exit row ignores confirm and
    /// cancel, so the cancel press that jumped to that row does not also close the menu.
    /// </summary>
    private float genericTimer;

    // Use this for initialization
    void Start()
    {
        // buttonCount includes rows hidden by consoleMode, so the OPTION_ indices stay the same
        // whether or not vsync and frame rate are shown.
        buttonCount = menuOptions.Length;
        menuSelection = 0;

        // With consoleMode set, vsync and frame rate rows are hidden; navigation skips
        // both rows to match.
        if (FPSaveManager.consoleMode != 0)
        {
            menuOptions[OPTION_VSYNC].gameObject.SetActive(false);
            menuOptions[OPTION_FRAMERATE].gameObject.SetActive(false);
        }

        // Both arrays have one slot fewer than there are rows; a row without the named child
        // leaves its slot null.
        pfSliderBar = new GameObject[menuOptions.Length - 1];
        pfSliderText = new MenuText[menuOptions.Length - 1];

        for (int i = 0; i < menuOptions.Length; i++)
        {
            Transform sliderOption = menuOptions[i].transform.Find("slider");
            if (sliderOption != null)
            { pfSliderBar[i] = sliderOption.gameObject; }

            Transform sliderText = menuOptions[i].transform.Find("slidertext");
            if (sliderText != null)
            { pfSliderText[i] = sliderText.GetComponent<MenuText>(); }
        }

        // State_Main is installed only after the slider references are found, because it reads
        // them on every call.
        state = new FPObjectState(State_Main);
    }

    /// <summary>
    /// Snaps every row, hidden ones included, back to its stored start x and y while keeping that
    /// row's current z.
    /// </summary>
    public void ResetMenuPosition()
    {
        for (int i = 0; i < buttonCount; i++)
        {
            float x = menuOptions[i].start.x;
            float y = menuOptions[i].start.y;
            float z = menuOptions[i].transform.position.z;

            menuOptions[i].transform.position = new Vector3(x, y, z);
        }
    }

    /// <summary>
    /// Places the cursor 32 units left of the highlighted row at the same height and depth, and
    /// sets the selected flag on that row while clearing it on all others.
    /// </summary>
    void UpdateMenuPosition()
    {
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
    }

    void Update()
    {
        // Menu input is refreshed only while the stage is not paused; otherwise menuInput keeps
        // whatever value it already holds.
        if (FPStage.state != FPStageState.STATE_PAUSED)
        {
            FPStage.UpdateMenuInput(false);
        }

        // The state delegate runs only once FPStage reports its objects registered.
        if (FPStage.objectsRegistered && state != null)
        { state(); }
    }

    void State_Main()
    {
        // Up and down wrap around the ends; with 8 rows, up from row 0 gives -1 + 8 = 7.
        if (FPStage.menuInput.up)
        {
            menuSelection--;
            if (menuSelection < 0)
            {
                menuSelection += buttonCount;
            }

            // Both hidden rows are skipped here, landing on the row above vsync.
            if (FPSaveManager.consoleMode != 0 && (menuSelection == OPTION_VSYNC || menuSelection == OPTION_FRAMERATE))
            {
                // Example: from row 7, up gives 6 (frame rate), which becomes 5 - 1 = 4, the text
                // row.
                menuSelection = OPTION_VSYNC - 1;
                if (menuSelection < 0)
                {
                    menuSelection += buttonCount;
                }
            }

            FPAudio.PlayMenuSfx(FPAudio.SFX_MOVE);
        }
        else if (FPStage.menuInput.down)
        {
            menuSelection++;
            if (menuSelection >= buttonCount)
            {
                menuSelection -= buttonCount;
            }

            if (FPSaveManager.consoleMode != 0 && (menuSelection == OPTION_VSYNC || menuSelection == OPTION_FRAMERATE))
            {
                // Example: from row 4, down gives 5 (vsync), which becomes 6 + 1 = 7; if frame
                // rate were the last row, 7 would wrap back to 0.
                menuSelection = OPTION_FRAMERATE + 1;
                if (menuSelection >= buttonCount)
                {
                    menuSelection -= buttonCount;
                }
            }

            FPAudio.PlayMenuSfx(FPAudio.SFX_MOVE);
        }
        else if (FPStage.menuInput.cancel && menuSelection < buttonCount - 1)
        {
            // Cancel on any row but the last only moves the highlight to the exit row; the timer
            // means a separate, later press is needed to leave.
            menuSelection = buttonCount - 1;
            genericTimer = 10f;

            FPAudio.PlayMenuSfx(FPAudio.SFX_MOVE);
        }

        // Right and left change only the highlighted setting, clamped to its range: filter, guide,
        // text and vsync 0..1, screen size 1..4, auto zoom 0..3, target fps 0..7. A press past
        // either end still plays the slider sound but leaves the value unchanged.
        if (FPStage.menuInput.right)
        {
            if (menuSelection == OPTION_FILTER)
            {
                FPSaveManager.screenFiltering = (byte)Mathf.Min(FPSaveManager.screenFiltering + 1, 1);

                FPAudio.PlayMenuSfx(FPAudio.SFX_SLIDER);
                cursor.Refresh(20);
                FPCamera.stageCamera.UpdateScreenFilter();
            }
            else if (menuSelection == OPTION_SCREENSIZE)
            {
                FPSaveManager.screenSize = (byte)Mathf.Min(FPSaveManager.screenSize + 1, 4);
                // SetResolution runs on every press, even when the clamp left the size unchanged.
                FPSaveManager.SetResolution(FPSaveManager.screenSize);

                FPAudio.PlayMenuSfx(FPAudio.SFX_SLIDER);
                cursor.Refresh(20);
            }
            else if (menuSelection == OPTION_AUTOZOOM)
            {
                FPSaveManager.autoZoom = (byte)Mathf.Min(FPSaveManager.autoZoom + 1, 3);

                FPAudio.PlayMenuSfx(FPAudio.SFX_SLIDER);
                cursor.Refresh(20);
            }
            else if (menuSelection == OPTION_GUIDE)
            {
                FPSaveManager.showGuide = (byte)Mathf.Min(FPSaveManager.showGuide + 1, 1);

                FPAudio.PlayMenuSfx(FPAudio.SFX_SLIDER);
                cursor.Refresh(20);
            }
            else if (menuSelection == OPTION_TEXT)
            {
                FPSaveManager.textAnimation = (byte)Mathf.Min(FPSaveManager.textAnimation + 1, 1);

                FPAudio.PlayMenuSfx(FPAudio.SFX_SLIDER);
                cursor.Refresh(20);
            }
            else if (menuSelection == OPTION_VSYNC)
            {
                FPSaveManager.vSync = (byte)Mathf.Min(FPSaveManager.vSync + 1, 1);
                // The saved value goes straight into QualitySettings.vSyncCount, where 0 disables
                // vsync and 1 syncs to every vertical blank.
                QualitySettings.vSyncCount = FPSaveManager.vSync;
                FPStage.SetVsync();

                FPAudio.PlayMenuSfx(FPAudio.SFX_SLIDER);
                cursor.Refresh(20);
            }
            else if (menuSelection == OPTION_FRAMERATE)
            {
                FPSaveManager.targetFPS = (byte)Mathf.Min(FPSaveManager.targetFPS + 1, 7);

                FPAudio.PlayMenuSfx(FPAudio.SFX_SLIDER);
                cursor.Refresh(20);
                FPSaveManager.SetTargetFPS();
            }
        }
        else if (FPStage.menuInput.left)
        {
            if (menuSelection == OPTION_FILTER)
            {
                FPSaveManager.screenFiltering = (byte)Mathf.Max(FPSaveManager.screenFiltering - 1, 0);

                FPAudio.PlayMenuSfx(FPAudio.SFX_SLIDER);
                cursor.Refresh(20);
                FPCamera.stageCamera.UpdateScreenFilter();
            }
            else if (menuSelection == OPTION_SCREENSIZE)
            {
                // Screen size bottoms out at 1, not 0, and the left step here also saves
                // preferences immediately.
                FPSaveManager.screenSize = (byte)Mathf.Max(FPSaveManager.screenSize - 1, 1);
                FPSaveManager.SetResolution(FPSaveManager.screenSize);
                FPSaveManager.SavePrefs();

                FPAudio.PlayMenuSfx(FPAudio.SFX_SLIDER);
                cursor.Refresh(20);
            }
            else if (menuSelection == OPTION_AUTOZOOM)
            {
                FPSaveManager.autoZoom = (byte)Mathf.Max(FPSaveManager.autoZoom - 1, 0);

                FPAudio.PlayMenuSfx(FPAudio.SFX_SLIDER);
                cursor.Refresh(20);
            }
            else if (menuSelection == OPTION_GUIDE)
            {
                FPSaveManager.showGuide = (byte)Mathf.Max(FPSaveManager.showGuide - 1, 0);

                FPAudio.PlayMenuSfx(FPAudio.SFX_SLIDER);
                cursor.Refresh(20);
            }
            else if (menuSelection == OPTION_TEXT)
            {
                FPSaveManager.textAnimation = (byte)Mathf.Max(FPSaveManager.textAnimation - 1, 0);

                FPAudio.PlayMenuSfx(FPAudio.SFX_SLIDER);
                cursor.Refresh(20);
            }
            else if (menuSelection == OPTION_VSYNC)
            {
                FPSaveManager.vSync = (byte)Mathf.Max(FPSaveManager.vSync - 1, 0);
                QualitySettings.vSyncCount = FPSaveManager.vSync;
                FPStage.SetVsync();

                FPAudio.PlayMenuSfx(FPAudio.SFX_SLIDER);
                cursor.Refresh(20);
            }
            else if (menuSelection == OPTION_FRAMERATE)
            {
                FPSaveManager.targetFPS = (byte)Mathf.Max(FPSaveManager.targetFPS - 1, 0);

                FPAudio.PlayMenuSfx(FPAudio.SFX_SLIDER);
                cursor.Refresh(20);
                FPSaveManager.SetTargetFPS();
            }
        }

        // Each knob's x runs from 224 at the lowest value to 320 at the highest. Two-step settings
        // move the full 96 units, screen size and auto zoom move a third of 96 per step, and frame
        // rate moves a seventh. Example: screenSize 3 gives 224 + 2 * 0.333 * 96 = 288.
        pfSliderBar[OPTION_FILTER].transform.localPosition = new Vector3(224 + FPSaveManager.screenFiltering * 96, 0, -1);
        pfSliderBar[OPTION_SCREENSIZE].transform.localPosition = new Vector3(224 + (FPSaveManager.screenSize - 1) * 0.33333333f * 96, 0, -1);
        pfSliderBar[OPTION_AUTOZOOM].transform.localPosition = new Vector3(224 + FPSaveManager.autoZoom * 0.33333333f * 96, 0, -1);
        pfSliderBar[OPTION_GUIDE].transform.localPosition = new Vector3(224 + FPSaveManager.showGuide * 96, 0, -1);
        pfSliderBar[OPTION_TEXT].transform.localPosition = new Vector3(224 + FPSaveManager.textAnimation * 96, 0, -1);
        pfSliderBar[OPTION_VSYNC].transform.localPosition = new Vector3(224 + FPSaveManager.vSync * 96, 0, -1);
        pfSliderBar[OPTION_FRAMERATE].transform.localPosition = new Vector3(224 + FPSaveManager.targetFPS * 0.14285715f * 96, 0, -1);

        // Each label shows the paragraph whose index equals the setting value. Screen size
        // subtracts 1 because it starts at 1, so size 1 shows paragraph 0.
        pfSliderText[OPTION_FILTER].textMesh.text = pfSliderText[OPTION_FILTER].paragraph[FPSaveManager.screenFiltering];
        pfSliderText[OPTION_SCREENSIZE].textMesh.text = pfSliderText[OPTION_SCREENSIZE].paragraph[FPSaveManager.screenSize - 1];
        pfSliderText[OPTION_AUTOZOOM].textMesh.text = pfSliderText[OPTION_AUTOZOOM].paragraph[FPSaveManager.autoZoom];
        pfSliderText[OPTION_GUIDE].textMesh.text = pfSliderText[OPTION_GUIDE].paragraph[FPSaveManager.showGuide];
        pfSliderText[OPTION_TEXT].textMesh.text = pfSliderText[OPTION_TEXT].paragraph[FPSaveManager.textAnimation];
        pfSliderText[OPTION_VSYNC].textMesh.text = pfSliderText[OPTION_VSYNC].paragraph[FPSaveManager.vSync];
        pfSliderText[OPTION_FRAMERATE].textMesh.text = pfSliderText[OPTION_FRAMERATE].paragraph[FPSaveManager.targetFPS];

        // Exit handling waits for the timer first. After that, confirm or cancel on the last row
        // saves preferences, returns the parent from its off-screen position and removes this
        // menu.
        if (genericTimer > 0)
        { genericTimer -= FPStage.frame; }
        else if (menuSelection == buttonCount - 1)
        {
            if (FPStage.menuInput.confirm || FPStage.menuInput.cancel)
            {
                FPSaveManager.SavePrefs();

                if (sourceMenu != null)
                {
                    sourceMenu.transform.localPosition = new Vector3(0, 0, 0);
                }

                // Destroy takes effect after this frame, so the sound below still plays; after
                // that, the parent's targetMenu reference compares equal to null.
                Destroy(this.gameObject);
                FPAudio.PlayMenuSfx(FPAudio.SFX_SELECT);
            }
        }

        // Cursor and highlight are refreshed after input each frame, so they reflect any
        // menuSelection change made above.
        UpdateMenuPosition();
    }
}
