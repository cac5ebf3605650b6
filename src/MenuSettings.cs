/*
 * Runs the top-level settings hub. State_Main moves a wrapping highlight and, on confirm, spawns
 * the controls, audio, display or assist submenu for rows 0 to 3. Opening a child links it back
 * through its sourceMenu field, parks this menu at y -9999 and switches to State_WaitForMenu,
 * which restores the hub once the child object is destroyed. The last row saves preferences and
 * either spawns the sourceMenu prefab or reactivates the stage pause menu, then destroys the hub.
 */
using UnityEngine;

public class MenuSettings : MonoBehaviour
{
    public FPObjectState state;
    [Header("Prefabs")]
    public MenuCursor cursor;
    public MenuOption[] menuOptions;
    public Sprite[] textboxSprites;

    [Header("Menus")]
    public MenuControls controlsMenu;
    public MenuAudio audioMenu;
    public MenuDisplay displayMenu;
    public MenuAssist assistMenu;
    /// <summary>
    /// Prefab spawned on leaving; when it is null, the stage pause menu is shown again instead.
    /// </summary>
    public GameObject sourceMenu;

    [HideInInspector] public int menuSelection;
    private int buttonCount;
    private float genericTimer;
    /// <summary>
    /// The open child's GameObject; once it is destroyed, Unity's null comparison returns true and
    /// State_WaitForMenu resumes.
    /// </summary>
    private GameObject targetMenu;

    // Use this for initialization
    void Start()
    {
        buttonCount = menuOptions.Length;

        state = new FPObjectState(State_Main);
    }

    /// <summary>
    /// Snaps every row back to its stored start x and y, keeping each row's current z.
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
        // Input is not polled here while a child is open, so the child's own Update does the
        // polling.
        if (FPStage.state != FPStageState.STATE_PAUSED && state != State_WaitForMenu)
        {
            FPStage.UpdateMenuInput(false);
        }

        if (FPStage.objectsRegistered && state != null)
        { state(); }
    }

    void State_Main()
    {
        if (FPStage.menuInput.up)
        {
            menuSelection--;
            if (menuSelection < 0)
            {
                menuSelection += buttonCount;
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

            FPAudio.PlayMenuSfx(FPAudio.SFX_MOVE);
        }
        else if (FPStage.menuInput.cancel && menuSelection < buttonCount - 1)
        {
            // Cancel jumps to the exit row and starts the timer, so the same press cannot also
            // leave the menu.
            menuSelection = buttonCount - 1;
            genericTimer = 10f;

            FPAudio.PlayMenuSfx(FPAudio.SFX_MOVE);
        }

        // While the timer runs, confirm is ignored on every row, not just the exit row.
        if (genericTimer > 0)
        { genericTimer -= FPStage.frame; }
        else if (FPStage.menuInput.confirm && menuSelection == 0)
        {
            MenuControls menu = Instantiate(controlsMenu);
            menu.sourceMenu = this;
            targetMenu = menu.gameObject;
            FPAudio.PlayMenuSfx(FPAudio.SFX_SELECT);

            state = State_WaitForMenu;
            // Moving far off-screen hides the hub without deactivating it, so Update keeps running
            // the wait state.
            transform.localPosition = new Vector3(0f, -9999f, 0f);
        }
        else if (FPStage.menuInput.confirm && menuSelection == 1)
        {
            MenuAudio menu = Instantiate(audioMenu);
            menu.sourceMenu = this;
            targetMenu = menu.gameObject;
            FPAudio.PlayMenuSfx(FPAudio.SFX_SELECT);

            state = State_WaitForMenu;
            transform.localPosition = new Vector3(0f, -9999f, 0f);
        }
        else if (FPStage.menuInput.confirm && menuSelection == 2)
        {
            MenuDisplay menu = Instantiate(displayMenu);
            menu.sourceMenu = this;
            targetMenu = menu.gameObject;
            FPAudio.PlayMenuSfx(FPAudio.SFX_SELECT);

            state = State_WaitForMenu;
            transform.localPosition = new Vector3(0f, -9999f, 0f);
        }
        else if (FPStage.menuInput.confirm && menuSelection == 3)
        {
            MenuAssist menu = Instantiate(assistMenu);
            menu.sourceMenu = this;
            targetMenu = menu.gameObject;
            FPAudio.PlayMenuSfx(FPAudio.SFX_SELECT);

            state = State_WaitForMenu;
            transform.localPosition = new Vector3(0f, -9999f, 0f);
        }
        else if (menuSelection == buttonCount - 1)
        {
            if (FPStage.menuInput.confirm || FPStage.menuInput.cancel)
            {
                FPSaveManager.SavePrefs();

                if (sourceMenu != null)
                {
                    FPAudio.PlayMenuSfx(FPAudio.SFX_SELECT);
                    Instantiate(sourceMenu);
                    Destroy(this.gameObject);
                }
                else
                {
                    if (FPStage.pauseMenuObj != null)
                    {
                        FPStage.pauseMenuObj.SetActive(true);
                        FPStage.pauseMenuObj.GetComponent<FPPauseMenu>().ResetMenuPosition();
                    }

                    Destroy(this.gameObject);
                    FPAudio.PlayMenuSfx(FPAudio.SFX_SELECT);
                }
            }
        }

        UpdateMenuPosition();
    }

    void State_WaitForMenu()
    {
        if (targetMenu == null)
        {
            // Returns the hub to the origin and re-enables State_Main; it does this regardless of
            // how the child closed.
            this.transform.localPosition = new Vector3(0, 0, 0);
            this.state = State_Main;
        }
    }
}
