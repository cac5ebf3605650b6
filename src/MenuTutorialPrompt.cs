using UnityEngine;

/// <summary>
/// Prompt offering the tutorial when a file without a record on the first stage is loaded. Option 0
/// plays the character's tutorial, option 1 skips it, the last option closes the prompt and the file
/// menu goes back to its slots. tutorialTarget is set so that the tutorial's end leads where the file
/// goes without it: the world map of its game mode.
/// </summary>
public class MenuTutorialPrompt : MonoBehaviour {

    public FPObjectState state;

    [Header("Prefabs")]
    public MenuCursor    cursor;
    public MenuOption[]  menuOptions;

    private int          menuSelection;
    private int          buttonCount;
    /// <summary>
    /// Starts at 10 so the press that loaded the file does not answer the prompt at once.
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
        if(FPStage.menuInput.up) {
            menuSelection--;
            if(menuSelection < 0) menuSelection += buttonCount;
            FPAudio.PlayMenuSfx(FPAudio.SFX_MOVE);
        }
        else if(FPStage.menuInput.down) {
            menuSelection++;
            if(menuSelection >= buttonCount) menuSelection -= buttonCount;
            FPAudio.PlayMenuSfx(FPAudio.SFX_MOVE);
        }
        else if(FPStage.menuInput.cancel && menuSelection < buttonCount - 1) {
            menuSelection = buttonCount - 1;
            genericTimer = 10;
            FPAudio.PlayMenuSfx(FPAudio.SFX_MOVE);
        }

        if(genericTimer > 0)
            genericTimer -= FPStage.deltaTime;
        // Back
        else if(menuSelection == buttonCount - 1) {
            if(FPStage.menuInput.confirm || FPStage.menuInput.cancel) {
                FPAudio.PlayMenuSfx(FPAudio.SFX_SELECT);
                Destroy(this.gameObject);
            }
        }
        // Tutorial / Skip
        else if(FPStage.menuInput.confirm) {
            // The same targets as a tutorial entered from the world map.
            if(FPSaveManager.gameMode == FPGameMode.CLASSIC)
                FPSaveManager.tutorialTarget = 3;
            else
                FPSaveManager.tutorialTarget = 1;

            FPScreenTransition transition = GameObject.Find("Screen Transition").GetComponent<FPScreenTransition>();
            transition.transitionType = FPTransitionTypes.WIPE;
            transition.transitionSpeed = 48f;
            if(menuSelection == 0) {
                switch(FPSaveManager.character) {
                    case FPCharacterID.CAROL:
                    case FPCharacterID.BIKECAROL:
                        transition.sceneToLoad = "Tutorial1Carol";
                        break;
                    case FPCharacterID.MILLA:
                        transition.sceneToLoad = "Tutorial1Milla";
                        break;
                    case FPCharacterID.NEERA:
                        transition.sceneToLoad = "Tutorial1Neera";
                        break;
                    default:
                        transition.sceneToLoad = "Tutorial1";
                        break;
                }
            }
            // Skipped: straight to where the tutorial would lead.
            else if(FPSaveManager.tutorialTarget == 3)
                transition.sceneToLoad = "ClassicMenu";
            else
                transition.sceneToLoad = "AdventureMenu";

            FPSaveManager.menuToLoad = 0;
            transition.SetTransitionColor(0f, 0f, 0f);
            transition.BeginTransition();
            cursor.optionSelected = true;
            FPAudio.PlayMenuSfx(FPAudio.SFX_NEXT);
            // Stays open until the scene changes, so the file menu keeps waiting.
            state = new FPObjectState(State_Move);
        }

        float ease            = 5 * FPStage.frameScale;
        float currentPosition = transform.position.y * (ease - 1) / ease;
        transform.position = new Vector3(transform.position.x, currentPosition, transform.position.z);
    }

    void State_Move() {
        float ease            = 5 * FPStage.frameScale;
        // Eases the prompt towards y = 360, moving it off screen.
        float currentPosition = (transform.position.y * (ease - 1) + 360) / ease;
        transform.position = new Vector3(transform.position.x, currentPosition, transform.position.z);
    }
}
