/*
 * A Yes/No confirmation that the game mode menu opens before Classic mode starts. Each frame,
 * Update refreshes the shared menu input unless the stage is paused, then runs the state delegate.
 * State_Default moves the cursor, reads input and eases the popup toward y 0. Choosing the first
 * option opens the character select and stores it in the previous menu's targetMenu, so that menu
 * keeps waiting. Any confirm destroys the popup.
 */
using UnityEngine;

public class MenuClassicPrompt : MonoBehaviour {

    public FPObjectState state;

    [Header("Prefabs")]
    public MenuCursor    cursor;
    public MenuText      pfText;
    public MenuOption[]  menuOptions;

    public MenuGameMode  previousMenu;
    public MenuCharacterSelect nextMenu;

    private int          menuSelection;
    private bool         goingToTutorial;
    private int          buttonCount;
    /// <summary>
    /// Starts above zero, so confirm is ignored until 10 units of FPStage.deltaTime have run down
    /// after the popup appears.
    /// </summary>
    private float        genericTimer = 10;

	void Start () {
        buttonCount = menuOptions.Length;
        state = new FPObjectState(State_Default);
    }

    void Update () {
        if(FPStage.state != FPStageState.STATE_PAUSED) FPStage.UpdateMenuInput(false);
        if(FPStage.objectsRegistered && state != null) state();
    }

    void UpdateMenuPosition() {
        for(int i = 0; i < buttonCount; i++) {
            if(i == menuSelection) {
                // The cursor sits 32 units left of the highlighted option, at its height, and
                // every other option is deselected.
                cursor.transform.position = new Vector3(menuOptions[i].transform.position.x - 32, menuOptions[i].transform.position.y, menuOptions[i].transform.position.z);
                menuOptions[i].selected = true;
            }
            else
                menuOptions[i].selected = false;
        }
    }

    void State_Default() {
        UpdateMenuPosition();

        // Read input
        if(FPStage.menuInput.up && menuSelection > 0) {
            menuSelection--;
            if(menuSelection < 0) {
                menuSelection = menuOptions.Length - 1;
            }
            FPAudio.PlayMenuSfx(FPAudio.SFX_MOVE);
        }
        else if(FPStage.menuInput.down) {
            menuSelection++;
            if(menuSelection > menuOptions.Length - 1) {
                menuSelection = 0;
            }
            FPAudio.PlayMenuSfx(FPAudio.SFX_MOVE);
        }
        else if(FPStage.menuInput.cancel && menuSelection < buttonCount - 1) {
            // Cancel only jumps to the last option and restarts the timer, so the same press
            // cannot also confirm; a later confirm then closes the popup without opening anything.
            menuSelection = buttonCount - 1;
            genericTimer = 10;
            FPAudio.PlayMenuSfx(FPAudio.SFX_MOVE);
        }

        if(genericTimer > 0)
            genericTimer -= FPStage.deltaTime;
        else {
            if(FPStage.menuInput.confirm) {

                // Yes
                if(menuSelection == 0) {
                    previousMenu.targetMenu = Instantiate(nextMenu.gameObject);
                    FPAudio.PlaySfx(FPAudio.SFX_SELECT);
                }

                Destroy(this.gameObject);
            }
        }

        // Each frame keeps (ease - 1) / ease of the height: with frameScale 1, ease is 5 and y 100
        // becomes 80, approaching 0.
        float ease      = 5 * FPStage.frameScale;
        float currentPosition = transform.position.y * (ease - 1) / ease;
        transform.position = new Vector3(transform.position.x, currentPosition, transform.position.z);
    }

    void State_Move() {
        float ease      = 5 * FPStage.frameScale;
        float currentPosition = (transform.position.y * (ease - 1) + 360) / ease;
        transform.position = new Vector3(transform.position.x, currentPosition, transform.position.z);
    }
}
