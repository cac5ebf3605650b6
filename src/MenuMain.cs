/*
 * Drives the main menu as a state machine. Update reads menu input unless the stage is paused or a
 * submenu is open, then calls the current state delegate once objects are registered. State_Main
 * and State_Gallery move the selection through two ranges of menuOptions: the four main entries
 * first, then the gallery entries after them. Each state toggles which set is active when
 * switching. Confirming leads to State_ModeSelected, which instantiates a submenu prefab or starts
 * a scene transition. State_WaitForMenu slides the panels away until that submenu object is gone,
 * then returns to the state the choice came from.
 */
using UnityEngine;
#pragma warning disable 0618

public class MenuMain : MonoBehaviour
{
    /// <summary>
    /// Current state delegate; Update calls it every frame and the states reassign it to change
    /// screens.
    /// </summary>
    public FPObjectState state;
    /// <summary>
    /// Read only in State_Main, where true also locks option 3 in demo mode.
    /// </summary>
    private bool lockQuitInDemo;

    [Header("Prefabs")]
    public MenuCursor cursor;
    public MenuOption[] menuOptions;
    public MenuText description;
    public GameObject[] panels;
    /// <summary>
    /// Indices into panels; State_WaitForMenu moves the top and bottom panels by these names.
    /// </summary>
    public const int PANEL_TOP = 0;
    public const int PANEL_BOTTOM = 1;
    public const int PANEL_LEFT = 2;
    public const int PANEL_RIGHT = 3;

    [Header("Menus")]
    public GameObject characterMenu;
    public GameObject fileMenu;
    public GameObject settingsMenu;
    public GameObject albumMenu;
    public GameObject badgesMenu;
    public GameObject titleMenu;

    /// <summary>
    /// Indexes both menuOptions and description.paragraph: 0 to 3 on the main screen, 4 upward on
    /// the gallery screen.
    /// </summary>
    [HideInInspector] public int menuSelection;
    private int buttonCount;
    /// <summary>
    /// Main entries occupy indices 0 to 3 and gallery entries follow, so with these counts the
    /// gallery range is 4 to 6.
    /// </summary>
    private const int BUTTONS_MAINMENU = 4;
    private const int BUTTONS_GALLERY = 3;
    private float genericTimer;
    
    /// <summary>
    /// Submenu instance from State_ModeSelected; State_WaitForMenu polls it until Unity's equality
    /// reports it null once destroyed.
    /// </summary>
    private GameObject targetMenu;

    void Start()
    {
        buttonCount = menuOptions.Length;
        FPSaveManager.BadgeCheck(FPSaveManager.BADGE_CLASSICUNLOCK, 0);

        state = State_Main;
        // Only the paragraph for the starting selection gets <br> turned into newlines; later
        // selections show paragraphs as stored.
        description.paragraph[menuSelection] = description.paragraph[menuSelection].Replace("<br>", "\n");
        description.GetComponent<SuperTextMesh>().text = description.paragraph[menuSelection];
    }

    public void ResetMenuPosition()
    {
        for (int i = 0; i < buttonCount; i++)
        {
            float newX = menuOptions[i].start.x;
            float newY = menuOptions[i].start.y;
            float newZ =  menuOptions[i].transform.position.z;
            menuOptions[i].transform.position = new Vector3(newX, newY, newZ);
        }
    }

    /// <summary>
    /// Called at the end of each input state: marks only the selected option and puts the cursor 32
    /// units left of it at the same y and z.
    /// </summary>
    void UpdateMenuPosition()
    {
        // A larger frameScale gives a larger ease, so each frame removes a smaller fraction
        // (1/ease) of a panel's offset.
        float ease = 5f * FPStage.frameScale;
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

        for (int i = 0; i < panels.Length; i++)
        {
            // Each frame moves every panel 1/ease of the way back toward local origin. With
            // ease 5 a panel at x=100 goes to 80, then 64, easing in without overshoot.
            panels[i].transform.localPosition = new Vector3(panels[i].transform.localPosition.x * (ease - 1)/ ease,
                 panels[i].transform.localPosition.y * (ease - 1) / ease, panels[i].transform.localPosition.z);
        }
    }
    
    void Update()
    {
        // Menu input is refreshed only when the stage isn't paused and no submenu is open; the
        // state runs only after FPStage reports objects registered.
        if (FPStage.state != FPStageState.STATE_PAUSED && state != State_WaitForMenu)
            FPStage.UpdateMenuInput(false);

        if(FPStage.objectsRegistered && state != null)
            state();
    }

    void State_Main()
    {
        // Demo mode locks gallery (1) and, if lockQuitInDemo is set, quit (3); outside demo both
        // are unlocked again every frame.
        if(FPSaveManager.demoMode)
        {
            menuOptions[1].locked = true;

            if (lockQuitInDemo)
                menuOptions[3].locked = true;
        }
        else
        {
            menuOptions[1].locked = false;
            menuOptions[3].locked = false;
        }

        // Cancel while already on Quit (3) goes back to the MainMenu scene with the title menu
        // requested, rather than quitting as confirm does.
        if(FPStage.menuInput.cancel && menuSelection == 3)
        {
            FPAudio.FadeMusic(0.03f);
            FPScreenTransition transition = GameObject.Find("Screen Transition").GetComponent<FPScreenTransition>();
            transition.transitionType = FPTransitionTypes.WIPE;
            transition.transitionSpeed = 48f;
            transition.sceneToLoad = "MainMenu";
            transition.SetTransitionColor(0f, 0f, 0f);
            transition.BeginTransition();

            FPSaveManager.menuToLoad = FPSaveManager.MENU_TITLE;
            FPAudio.PlayMenuSfx(FPAudio.SFX_NEXT);
            genericTimer = 0f;
            state = State_Quit;
            return;
        }
        else if (FPStage.menuInput.up)
        {
            // Wraps within the four main entries: up from 0 gives -1 + 4 = 3.
            menuSelection--;
            if (menuSelection < 0)
                menuSelection += BUTTONS_MAINMENU;

            description.GetComponent<SuperTextMesh>().text = description.paragraph[menuSelection];
            FPAudio.PlayMenuSfx(FPAudio.SFX_MOVE);
        }
        else if (FPStage.menuInput.down)
        {
            // Down from 3 gives 4 - 4 = 0.
            menuSelection++;
            if (menuSelection >= BUTTONS_MAINMENU)
                menuSelection -= BUTTONS_MAINMENU;

            description.GetComponent<SuperTextMesh>().text = description.paragraph[menuSelection];
            FPAudio.PlayMenuSfx(FPAudio.SFX_MOVE);
        }
        else if(FPStage.menuInput.cancel)
        {
            // Cancel elsewhere jumps to the last main entry; the test against buttonCount - 1
            // holds for every main index when menuOptions has more than four entries.
            if(menuSelection < buttonCount - 1)
            {
                menuSelection = BUTTONS_MAINMENU - 1;
                genericTimer = 10f;
                description.GetComponent<SuperTextMesh>().text = description.paragraph[menuSelection];
                FPAudio.PlayMenuSfx(FPAudio.SFX_MOVE);
            }
        }

        // A separate if rather than an else-if, so confirm acts on the selection as updated this
        // frame; locked options ignore it.
        if (FPStage.menuInput.confirm && !menuOptions[menuSelection].locked)
        {
            // Music fades here for Quit; State_ModeSelected then starts the quit transition.
            if (menuSelection == BUTTONS_MAINMENU - 1)
            {
                FPAudio.FadeMusic(0.03f);
            }
            // Gallery hides indices below 4, shows the rest, and selects 4, the first gallery
            // entry, without passing through State_ModeSelected.
            if(menuSelection == 1) //GALLERY
            {
                genericTimer = 0f;
                for (int i = 0; i < buttonCount; i++)
                {
                    if (i < BUTTONS_MAINMENU)
                    {
                        menuOptions[i].gameObject.SetActive(false);
                    }
                    else
                    {
                        menuOptions[i].gameObject.SetActive(true);
                    }
                }
                menuSelection = BUTTONS_MAINMENU;
                description.GetComponent<SuperTextMesh>().text = description.paragraph[menuSelection];
                state = State_Gallery;
            }
            else
            {
                // Other entries flag the cursor and wait in State_ModeSelected for its timer.
                cursor.optionSelected = true;
                state = State_ModeSelected;
            }
            
            FPAudio.PlayMenuSfx(FPAudio.SFX_SELECT);
        }

        UpdateMenuPosition();
    }

    void State_Gallery()
    {
        if (FPStage.menuInput.up)
        {
            // Same wrapping over 4 to 6: up from 4 gives 3 + 3 = 6, and down from 6 gives 7 - 3 =
            // 4.
            menuSelection--;
            if (menuSelection < BUTTONS_MAINMENU)
                menuSelection += BUTTONS_GALLERY;

            description.GetComponent<SuperTextMesh>().text = description.paragraph[menuSelection];
            FPAudio.PlayMenuSfx(FPAudio.SFX_MOVE);
        }
        else if (FPStage.menuInput.down)
        {
            menuSelection++;
            if (menuSelection >= BUTTONS_MAINMENU + BUTTONS_GALLERY)
                menuSelection -= BUTTONS_GALLERY;

            description.GetComponent<SuperTextMesh>().text = description.paragraph[menuSelection];
            FPAudio.PlayMenuSfx(FPAudio.SFX_MOVE);
        }
        else if (FPStage.menuInput.cancel)
        {
            // Cancel jumps to entry 6; when menuOptions has seven entries that is also buttonCount
            // - 1, which confirm below treats as going back.
            if (menuSelection < buttonCount - 1)
            {
                menuSelection = BUTTONS_MAINMENU + BUTTONS_GALLERY - 1;
                genericTimer = 10f;
                description.GetComponent<SuperTextMesh>().text = description.paragraph[menuSelection];
                FPAudio.PlayMenuSfx(FPAudio.SFX_MOVE);
            }
        }

        if (FPStage.menuInput.confirm && !menuOptions[menuSelection].locked)
        {
            // The last option reverses the swap made in State_Main and reselects 1, the gallery
            // entry the user came from.
            if (menuSelection == buttonCount - 1)
            {
                genericTimer = 0f;
                for (int i = 0; i < buttonCount; i++)
                {
                    if (i < BUTTONS_MAINMENU)
                    {
                        menuOptions[i].gameObject.SetActive(true);
                    }
                    else
                    {
                        menuOptions[i].gameObject.SetActive(false);
                    }
                }
                menuSelection = 1;
                description.GetComponent<SuperTextMesh>().text = description.paragraph[menuSelection];
                state = State_Main;
            }
            else
            {
                cursor.optionSelected = true;
                state = State_ModeSelected;
            }

            FPAudio.PlayMenuSfx(FPAudio.SFX_SELECT);
        }

        UpdateMenuPosition();
    }

    void State_ModeSelected()
    {
        genericTimer += FPStage.deltaTime;
        // Nothing happens until cursor.timer is 10 or less. Selection 1 never reaches here because
        // State_Main handles it directly.
        if (cursor.timer <= 10f)
        {
            switch (menuSelection)
            {
                //PLAY GAME!
                case 0:
                    // Demo mode opens the character menu directly; otherwise the file menu is
                    // opened.
                    if (FPSaveManager.demoMode)
                        targetMenu = Instantiate(characterMenu.gameObject);
                    else
                        targetMenu = Instantiate(fileMenu.gameObject);

                    genericTimer = 0f;
                    state = State_WaitForMenu;
                    break;

                //SETTINGS!
                case 2:
                    targetMenu = Instantiate(settingsMenu.gameObject);
                    genericTimer = 0f;
                    state = State_WaitForMenu;
                    break;

                //QUIT GAME!
                case 3:
                    // Quit loads the scene named Quit through a black wipe and moves to the empty
                    // State_Quit.
                    FPScreenTransition transition = GameObject.Find("Screen Transition").GetComponent<FPScreenTransition>();
                    transition.transitionType = FPTransitionTypes.WIPE;
                    transition.transitionSpeed = 48f;
                    transition.sceneToLoad = "Quit";
                    transition.SetTransitionColor(0f, 0f, 0f);
                    transition.BeginTransition();

                    FPAudio.PlayMenuSfx(FPAudio.SFX_NEXT);
                    genericTimer = 0f;
                    state = State_Quit;
                    break;

                //BADGES
                case 4:
                    // Indices 4 and 5 are the first two gallery entries, opening the badges and
                    // album menus.
                    targetMenu = Instantiate(badgesMenu.gameObject);
                    genericTimer = 0f;
                    state = State_WaitForMenu;
                    break;

                //GALLERY
                case 5:
                    targetMenu = Instantiate(albumMenu.gameObject);
                    genericTimer = 0f;
                    state = State_WaitForMenu;
                    break;
            }
        }
        UpdateMenuPosition();
    }

    //WAITS FOR THE OPENED MENU TO CLOSE, THEN RETURNS TO THE PREVIOUS MENU
    void State_WaitForMenu()
    {
        //UPDATE THE TRANSITION!
        float ease = 10f * FPStage.frameScale;
        // Each frame sets y = (y*(ease-1) + target)/ease, with target 360 for top and -240 for
        // bottom, while x eases to 0; with ease 10, top y goes from 0 to 36.
        panels[PANEL_TOP].transform.localPosition = new Vector3(panels[PANEL_TOP].transform.localPosition.x * (ease - 1) / ease,
            (panels[PANEL_TOP].transform.localPosition.y * (ease - 1) + 360f) / ease, panels[PANEL_TOP].transform.localPosition.z);
        panels[PANEL_BOTTOM].transform.localPosition = new Vector3(panels[PANEL_BOTTOM].transform.localPosition.x * (ease - 1) / ease,
             (panels[PANEL_BOTTOM].transform.localPosition.y * (ease - 1) - 240f) / ease, panels[PANEL_BOTTOM].transform.localPosition.z);

        //LEAVE ONCE THE TARGET MENU HAS CLOSED!
        if (targetMenu == null)
        {
            // Indices 4 and up are gallery entries, so the menu returns to the screen the choice
            // came from, and UpdateMenuPosition there pulls the panels back in.
            if (menuSelection >= BUTTONS_MAINMENU)
            {
                state = State_Gallery;
            }
            else
            {
                state = State_Main;
            }
        }
    }

    /// <summary>
    /// Does nothing, so no menu input is handled while the transition started before entering this
    /// state plays out.
    /// </summary>
    void State_Quit()
    {

    }
}
