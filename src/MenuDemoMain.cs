/*
 * Runs a title-style menu as a chain of per-frame state delegates. State_Main moves a cursor and
 * highlight over the labels and shows each label's description. Confirming hands over to
 * State_ModeSelected, which waits for the cursor's selection animation, then spawns the character
 * select or settings menu or starts a black wipe to the Quit scene. State_Go holds for 30 time
 * units. State_WaitForMenu then slides this menu upward until the spawned menu is gone, snaps it
 * back to the origin and returns to State_Main.
 */
using UnityEngine;
using Rewired;

public class MenuDemoMain : MonoBehaviour
{
    public FPObjectState state;

    float genericTimer;

    public MenuCursor cursor;
    public GameObject pfPreviewImage;

    [Header("Labels")]
    public GameObject highlight;
    public GameObject[] labels;
    public MenuText description;

    int selectedOption;

    [Header("Menus")]
    public GameObject charSelectMenu;
    public GameObject settingsMenu;
    GameObject targetMenu;

    void Start()
    {
        state = State_Main;
    }

    // Update is called once per frame
    void Update()
    {
        // This object stops refreshing the shared menu input while paused or while it waits on a
        // spawned menu.
        if (FPStage.state != FPStageState.STATE_PAUSED && state != State_WaitForMenu)
        {
            FPStage.UpdateMenuInput(false);
        }

        if (FPStage.objectsRegistered && state != null) state.Invoke();
    }

    void UpdateMenuPosition()
    {
        cursor.transform.position = new Vector3(labels[selectedOption].transform.position.x - 136, labels[selectedOption].transform.position.y, cursor.transform.position.z);
        highlight.transform.position = new Vector3(labels[selectedOption].transform.position.x, labels[selectedOption].transform.position.y, highlight.transform.position.z);
    }

    void State_Main()
    {
        if (FPStage.menuInput.down)
        {
            selectedOption = (selectedOption + 1) % labels.Length;
            FPAudio.PlayMenuSfx(FPAudio.SFX_MOVE);
        }
        else if (FPStage.menuInput.up)
        {
            // Adding labels.Length before subtracting keeps the operand non-negative; with 3
            // labels, going up from 0 gives (0+3-1)%3 = 2.
            selectedOption = (selectedOption + labels.Length - 1) % labels.Length;
            FPAudio.PlayMenuSfx(FPAudio.SFX_MOVE);
        }

        // The paragraph is rewritten in place each frame, turning "<br>" markers into line breaks;
        // after the first pass nothing is left to replace.
        description.paragraph[selectedOption] = description.paragraph[selectedOption].Replace("<br>", "\n");
        description.textMesh.text = description.paragraph[selectedOption];

        if (FPStage.menuInput.confirm)
        {
            // Option 2 is quit, so the music starts fading the moment it is confirmed.
            if (selectedOption == 2)
            {
                FPAudio.FadeMusic(0.03f);
            }
            cursor.optionSelected = true;
            state = State_ModeSelected;
            FPAudio.PlayMenuSfx(FPAudio.SFX_SELECT);
        }

        UpdateMenuPosition();
    }

    void State_ModeSelected()
    {
        genericTimer += FPStage.deltaTime;

        // The choice is acted on only once the cursor's own timer has come down to 10 or less;
        // until then the highlight pulses.
        if (cursor.timer <= 10)
        {
            switch (selectedOption)
            {
                case 0: // character select
                    targetMenu = Instantiate(charSelectMenu.gameObject);
                    break;
                case 1: // settings
                    targetMenu = Instantiate(settingsMenu.gameObject);
                    break;
                case 2: // quit
                    FPScreenTransition transition = GameObject.Find("Screen Transition").GetComponent<FPScreenTransition>();
                    transition.transitionType = FPTransitionTypes.WIPE;
                    transition.transitionSpeed = 48.0f;
                    transition.sceneToLoad = "Quit";
                    transition.SetTransitionColor(0, 0, 0);
                    transition.BeginTransition();
                    FPAudio.PlayMenuSfx(FPAudio.SFX_NEXT);
                    break;
            }

            genericTimer = 0;

            state = State_Go;
        }
        else
        {
            // Highlight pulses between blue and white, turning 120 degrees per time unit,
            // so one cycle takes 3 time units.
            highlight.GetComponent<SpriteRenderer>().color = new Color(0.5f + Mathf.Sin(Mathf.Deg2Rad * genericTimer * 120.0f) * 0.5f, 0.5f + Mathf.Sin(Mathf.Deg2Rad * genericTimer * 120.0f) * 0.5f, 1, 1);
        }
    }

    void State_Go()
    {
        genericTimer += FPStage.deltaTime;

        // After 30 time units in this state, the menu starts sliding away.
        if (genericTimer > 30)
        {
            state = State_WaitForMenu;
        }

        UpdateMenuPosition();
    }

    void State_WaitForMenu()
    {
        float div = 5;

        div *= FPStage.frameScale;

        // At frame scale 1, this moves y a fifth of the way toward 360 each frame, so y 0 becomes
        // (0*4+360)/5 = 72. A larger frameScale enlarges div and makes each step smaller.
        transform.localPosition = new Vector3(transform.localPosition.x, (transform.localPosition.y * (div - 1) + 360) / div, transform.localPosition.z);

        // Unity's overloaded null check is also true once the spawned menu has been destroyed,
        // which ends the wait.
        if (targetMenu == null)
        {
            transform.localPosition = new Vector3(0, 0, 0);
            state = State_Main;
        }
    }
}
