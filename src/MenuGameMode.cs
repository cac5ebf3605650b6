/*
 * Game mode menu listing Adventure, Classic and a final Back option. State_Main tracks a hidden
 * input sequence, moves the wrapping selection and shows the matching description. After a confirm
 * it sets FPSaveManager.gameMode and opens the next menu, keeping it in targetMenu.
 * State_WaitForMenu then slides this menu upward until targetMenu is destroyed, and State_Main
 * eases it back down through UpdateMenuPosition.
 */
using UnityEngine;

public class MenuGameMode : MonoBehaviour {

    public FPObjectState state;

    [Header("Prefabs")]
    public MenuCursor cursor;
    public MenuOption[] menuOptions;
    public MenuText description;

    [Header("Menus")]
    public MenuCharacterSelect characterMenu;
    public MenuClassicPrompt warningMenu;

    [HideInInspector]
    public int menuSelection;
    private int buttonCount;
    private float genericTimer;
    public GameObject targetMenu;

    int debugStep;
    [HideInInspector]
    public bool secretGameMode;

    void Start () {
        buttonCount = menuOptions.Length;
        state = new FPObjectState(State_Main);
    }

    /// <summary>
    /// Puts every option back at its recorded start x and y, keeping its current z.
    /// </summary>
    public void ResetMenuPosition() {
        for(int i = 0; i < buttonCount; i++) {
            float x = menuOptions[i].start.x,
                  y = menuOptions[i].start.y,
                  z = menuOptions[i].transform.position.z;
            menuOptions[i].transform.position = new Vector3(x, y, z);
        }
    }

    void UpdateMenuPosition() {
        float ease = 5 * FPStage.frameScale;
        for(int i = 0; i < buttonCount; i++) {
            if(i == menuSelection) {
                cursor.transform.position = new Vector3(menuOptions[i].transform.position.x - 32, menuOptions[i].transform.position.y, menuOptions[i].transform.position.z);
                menuOptions[i].selected = true;
            }
            else
                menuOptions[i].selected = false;
        }
        // Eases local y toward 0 by keeping (ease - 1) / ease of it each frame; ease is 5 when
        // frameScale is 1.
        transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y * (ease - 1) / ease, transform.localPosition.z);
    }
	
	void Update () {

	    // Input is not polled while State_WaitForMenu runs, leaving it to the prompt or the
	    // character menu.
	    if(FPStage.state != FPStageState.STATE_PAUSED && state != State_WaitForMenu) FPStage.UpdateMenuInput(false);
        if(FPStage.objectsRegistered && state != null) state();
	}

    void State_Main() {

        // Debug Keys
        switch(debugStep) {
            // Counts the sequence up, down, down, down, left, right, with a checkpoint sound on
            // the final press. From step 1 on, a wrong direction resets the count to 0. Step 6
            // matches no case, so it stays reached. These presses also move the selection below.
            case 0:
                if(FPStage.menuInput.up) debugStep++;
                break;
            case 1:
                if(FPStage.menuInput.up) debugStep = 0;
                if(FPStage.menuInput.down) debugStep++;
                if(FPStage.menuInput.left) debugStep = 0;
                if(FPStage.menuInput.right) debugStep = 0;
                break;
            case 2:
                if(FPStage.menuInput.up) debugStep = 0;
                if(FPStage.menuInput.down) debugStep++;
                if(FPStage.menuInput.left) debugStep = 0;
                if(FPStage.menuInput.right) debugStep = 0;
                break;
            case 3:
                if(FPStage.menuInput.up) debugStep = 0;
                if(FPStage.menuInput.down) debugStep++;
                if(FPStage.menuInput.left) debugStep = 0;
                if(FPStage.menuInput.right) debugStep = 0;
                break;
            case 4:
                if(FPStage.menuInput.up) debugStep = 0;
                if(FPStage.menuInput.down) debugStep = 0;
                if(FPStage.menuInput.left) debugStep++;
                if(FPStage.menuInput.right) debugStep = 0;
                break;
            case 5:
                if(FPStage.menuInput.up) debugStep = 0;
                if(FPStage.menuInput.down) debugStep = 0;
                if(FPStage.menuInput.left) debugStep = 0;
                if(FPStage.menuInput.right) {
                    debugStep++;
                    FPAudio.PlaySfx(FPAudio.SFX_CHECKPOINT);
                }
                break;
        }

        // Read input
        if(FPStage.menuInput.up) {
            menuSelection--;
            // Wraps from the top: at 0 with three options, up gives -1 + 3 = 2.
            if(menuSelection < 0) menuSelection += buttonCount;
            FPAudio.PlayMenuSfx(FPAudio.SFX_MOVE);
        }
        else if(FPStage.menuInput.down) {
            menuSelection++;
            if(menuSelection >= buttonCount) menuSelection -= buttonCount;
            FPAudio.PlayMenuSfx(FPAudio.SFX_MOVE);
        }
        else if(FPStage.menuInput.cancel && menuSelection < buttonCount - 1) {
            // Cancel moves to Back and sets the timer, so the confirm and Back handling below is
            // skipped that frame, and a second press is needed to leave.
            menuSelection = buttonCount - 1;
            genericTimer = 10;
            FPAudio.PlayMenuSfx(FPAudio.SFX_MOVE);
        }

        // With the hidden mode unlocked, both play options show paragraph 4 instead of their own.
        if(secretGameMode && menuSelection <= 1)
            description.textMesh.text = FPStage.WrapText(description.paragraph[4], 40);
        else
            description.textMesh.text = FPStage.WrapText(description.paragraph[menuSelection], 40);

        if(genericTimer > 0)
            genericTimer -= FPStage.deltaTime;
        else {
            // Adventure / Classic
            if(FPStage.menuInput.confirm && (menuSelection <= 1)) {
                switch(menuSelection) {
                    case 0:
                        FPSaveManager.gameMode = FPGameMode.ADVENTURE;
                        break;
                    case 1:
                        FPSaveManager.gameMode = FPGameMode.CLASSIC;
                        break;
                }

                // Holding right while confirming after the full sequence sets secretGameMode,
                // which nothing here clears.
                if(FPStage.menuInput.rightHold && debugStep == 6)
                    secretGameMode = true;

                FPAudio.PlayMenuSfx(FPAudio.SFX_SELECT);
                // Classic asks first; its prompt hands the character menu on to this menu.
                if(menuSelection == 1) {
                    MenuClassicPrompt prompt = Instantiate(warningMenu);
                    prompt.previousMenu = this;
                    targetMenu = prompt.gameObject;
                }
                else
                    targetMenu = Instantiate(characterMenu.gameObject);
                // Input and this state stop until the prompt and the character menu are destroyed.
                state = new FPObjectState(State_WaitForMenu);
            }
            // Back
            else if(menuSelection == buttonCount - 1){
                if(FPStage.menuInput.confirm || FPStage.menuInput.cancel) {
                    FPAudio.PlayMenuSfx(FPAudio.SFX_SELECT);
                    Destroy(this.gameObject);
                }
            }
        }

        // Scroll
        UpdateMenuPosition();
    }

    void State_WaitForMenu() {

        // Scroll
        float ease            = 5 * FPStage.frameScale;
        // Pulls local y toward 360 by 1 / ease of the gap each frame: from 0 with ease 5 it goes
        // to 72, then 129.6.
        float currentPosition = (transform.localPosition.y * (ease - 1) + 360) / ease;
        transform.localPosition = new Vector3(transform.localPosition.x, currentPosition, transform.localPosition.z);

        // Return to main state
        if(targetMenu == null) {
            // A destroyed GameObject compares equal to null in Unity, which is what ends the wait.
            state = new FPObjectState(State_Main);
        }
    }
}
