/*
 * Presents a prompt built from an input and two command names, and lets the player choose one of
 * three rows, reporting the choice to a MenuControls as a result code. Setters store their value
 * and rebuild the prompt and row layout through UpdateMenuStructure; calls made before Start only
 * raise a flag, and Start then performs the rebuild. State_Main moves the highlight and keeps it
 * off the first row while that row is hidden in multiple mode. On confirm, or on cancel from the
 * last row, it sends a result to sourceMenu, moves that menu back to the origin and destroys
 * itself.
 */
using UnityEngine;
using System.Text;
using System.Collections.Generic;
using Rewired;

public class MenuDuplicateBinding : MonoBehaviour
{
    /// <summary>
    /// Result codes sent to MenuControls.SetDuplicateBindingResult. SelectedResult_None (0) is also
    /// compared against the row index to detect the hidden first row.
    /// </summary>
    public static readonly int SelectedResult_None = 0;
    public static readonly int SelectedResult_Swap = 1;
    public static readonly int SelectedResult_Bind = 2;
    public static readonly int SelectedResult_Cancel = 3;
    private static readonly Vector3 VECTOR3_ButtonIconPosition = new Vector3(213, -149, -4);
    /// <summary>
    /// Upward offset added to every row after the first while the first row is hidden.
    /// </summary>
    private static readonly float SINGLE_MultipleModeOptionsYShift = 20f;

    public FPObjectState state;
    [Header("Prefabs")]
    public MenuText pfText;
    public FPHudDigit pfButton;
    public MenuOption[] optionButtons;
    public MenuText textAfterInput, textOptionDescription;

    [Header("Menus")]
    public MenuControls sourceMenu;

    /// <summary>
    /// False until Start finishes setup; while it is false, UpdateMenuStructure defers instead of
    /// reading fields that are not yet set.
    /// </summary>
    private bool initialized;
    private bool requiresUpdatingMenuStructure;
    private float genericTimer;

    private string targetBindCommand = "<COMMAND>";
    private string contestedCommand = "<COMMAND>";
    /// <summary>
    /// Each row's authored start.y, captured in Start so that switching modes sets an absolute
    /// position rather than stacking shifts.
    /// </summary>
    private float[] optionButtonOriginalStartY;
    private bool duplicationCountMultiple;
    private CustomInput duplicatedInput;
    private FPHudDigit buttonIcon;
    private MenuText buttonIconLabel;
    /// <summary>
    /// A row index, not a result code; the result sent on confirm is this value plus one.
    /// </summary>
    private int selectedOption;

    // Use this for initialization
    void Start()
    {
        // The icon and its label are created under this object at the same fixed point.
        buttonIcon = Instantiate(pfButton);
        buttonIcon.transform.parent = this.transform;
        buttonIcon.transform.position = VECTOR3_ButtonIconPosition;

        buttonIconLabel = Instantiate(pfText);
        buttonIconLabel.transform.parent = this.transform;
        buttonIconLabel.transform.position = VECTOR3_ButtonIconPosition;

        optionButtonOriginalStartY = new float[optionButtons.Length];
        for (int i = 0; i < optionButtons.Length; i++)
        {
            optionButtonOriginalStartY[i] = optionButtons[i].start.y;
        }

        // Input is ignored until this timer runs out, so a press from the previous screen is not
        // taken as a choice.
        genericTimer = 10f;
        for (int i = 0; i < optionButtons.Length; i++)
        {
            optionButtons[i].selected = (i == selectedOption);
        }

        state = new FPObjectState(State_Main);
        initialized = true;

        // Runs now that initialized is set, which also covers any setter calls made before Start.
        UpdateMenuStructure();
    }


    void Update()
    {
        if (FPStage.state != FPStageState.STATE_PAUSED)
        {
            FPStage.UpdateMenuInput(false);
        }


        if (requiresUpdatingMenuStructure)
        {
            UpdateMenuStructure();
            requiresUpdatingMenuStructure = false;
        }

        if (FPStage.objectsRegistered && state != null)
        { state(); }
    }

    void State_Main()
    {
        // While the timer is above zero, every input is ignored.
        if (genericTimer > 0)
        { genericTimer -= FPStage.frame; }
        else if (FPStage.menuInput.down)
        {
            optionButtons[selectedOption].selected = false;
            // Down wraps with modulo; with three rows and the first hidden, (2 + 1) % 3 = 0 is
            // bumped to 1.
            selectedOption = (selectedOption + 1) % optionButtons.Length;

            if (duplicationCountMultiple && selectedOption == SelectedResult_None)
            {
                selectedOption += 1;
            }
            optionButtons[selectedOption].selected = true;
            FPAudio.PlayMenuSfx(FPAudio.SFX_MOVE);
        }
        else if (FPStage.menuInput.up)
        {
            optionButtons[selectedOption].selected = false;
            // Adding Length - 1 before the modulo keeps the index non-negative: with three rows, 1
            // becomes (1 + 2) % 3 = 0, which in multiple mode is replaced by the last row, 2.
            selectedOption = (selectedOption + optionButtons.Length - 1) % optionButtons.Length;

            if (duplicationCountMultiple && selectedOption == SelectedResult_None)
            {
                selectedOption = optionButtons.Length - 1;
            }
            optionButtons[selectedOption].selected = true;
            FPAudio.PlayMenuSfx(FPAudio.SFX_MOVE);
        }
        else if (FPStage.menuInput.confirm)
        {
            if (sourceMenu != null)
            {
                // Row 0 sends Swap (1), row 1 sends Bind (2) and row 2 sends Cancel (3).
                sourceMenu.SetDuplicateBindingResult(selectedOption + 1);
                sourceMenu.transform.localPosition = new Vector3(0, 0, 0);
            }
            FPAudio.PlayMenuSfx(FPAudio.SFX_SELECT);
            Destroy(this.gameObject);
        }
        else if (FPStage.menuInput.cancel)
        {
            if (selectedOption == 2) //if already on last option.
            {
                if (sourceMenu != null)
                {
                    sourceMenu.SetDuplicateBindingResult(SelectedResult_Cancel);
                    sourceMenu.transform.localPosition = new Vector3(0, 0, 0);
                }
                FPAudio.PlayMenuSfx(FPAudio.SFX_SELECT);
                Destroy(this.gameObject);
            }
            else
            {
                // The first cancel only moves the highlight to the cancel row and restarts the
                // timer; a second cancel there closes the dialog with SelectedResult_Cancel.
                genericTimer = 10f;
                optionButtons[selectedOption].selected = false;
                selectedOption = 2; //pressing cancel will always select the last option, which is to cancel.
                optionButtons[selectedOption].selected = true;
            }
        }

        // The description text follows the highlighted row every frame.
        textOptionDescription.textMesh.text = textOptionDescription.paragraph[selectedOption];
    }


    /// <summary>
    /// Shows or hides the first row, sets the other rows' Y from the captured values, then rebuilds
    /// the prompt from textAfterInput paragraphs with the command names inserted.
    /// </summary>
    private void UpdateMenuStructure()
    {
        if (!initialized)
        {
            requiresUpdatingMenuStructure = true;
            return;
        }

        StringBuilder promptText = new StringBuilder();
        // In multiple mode the prompt leaves out the contested command, using paragraphs 5 and 6
        // in place of 3, 4 and 6.
        if (duplicationCountMultiple) //hide first option
        {
            optionButtons[0].selected = false; //you cannot select a hidden option.
            optionButtons[0].gameObject.SetActive(false);
            // If the now-hidden row was highlighted, the highlight moves to row 1.
            if (selectedOption == SelectedResult_None)
            {
                selectedOption = 1;
                optionButtons[selectedOption].selected = true;
            }

            for (int i = 1; i < optionButtons.Length; i++)
            {
                // Both the stored start and the current local position are moved, so they agree
                // after the shift.
                optionButtons[i].start = new Vector2(optionButtons[i].start.x, optionButtonOriginalStartY[i] + SINGLE_MultipleModeOptionsYShift);
                optionButtons[i].gameObject.transform.localPosition = new Vector3(optionButtons[i].gameObject.transform.localPosition.x, optionButtonOriginalStartY[i] + SINGLE_MultipleModeOptionsYShift, optionButtons[i].gameObject.transform.localPosition.z);
            }
            promptText.AppendLine(textAfterInput.paragraph[0]);
            promptText.Append(textAfterInput.paragraph[1]);
            promptText.AppendLine(targetBindCommand);
            promptText.AppendLine(textAfterInput.paragraph[2]);
            promptText.AppendLine(textAfterInput.paragraph[5]);
            promptText.AppendLine(textAfterInput.paragraph[6]);
            textAfterInput.textMesh.text = promptText.ToString();
            promptText.Remove(0, promptText.Length);
        }
        else
        {
            // Single mode shows the first row again and returns every row to its captured Y.
            optionButtons[0].gameObject.SetActive(true);
            for (int i = 0; i < optionButtons.Length; i++)
            {
                optionButtons[i].start = new Vector2(optionButtons[i].start.x, optionButtonOriginalStartY[i]);
                optionButtons[i].gameObject.transform.localPosition = new Vector3(optionButtons[i].gameObject.transform.localPosition.x, optionButtonOriginalStartY[i], optionButtons[i].gameObject.transform.localPosition.z);
            }
            promptText.AppendLine(textAfterInput.paragraph[0]);
            promptText.Append(textAfterInput.paragraph[1]);
            promptText.AppendLine(targetBindCommand);
            promptText.AppendLine(textAfterInput.paragraph[2]);
            promptText.Append(textAfterInput.paragraph[3]);
            promptText.Append(contestedCommand);
            promptText.AppendLine(textAfterInput.paragraph[4]);
            promptText.AppendLine(textAfterInput.paragraph[6]);
            textAfterInput.textMesh.text = promptText.ToString();
            promptText.Remove(0, promptText.Length);
        }

        textOptionDescription.textMesh.text = textOptionDescription.paragraph[selectedOption];

        // The button graphic is redrawn on every rebuild from the string form of the current
        // duplicatedInput.
        FPStage.ButtonGraphic(buttonIcon, buttonIconLabel, buttonIconLabel.GetComponent<TextMesh>(), duplicatedInput.ToString(), 0);

        requiresUpdatingMenuStructure = false;
    }


    /// <summary>
    /// Each setter stores its value and rebuilds immediately, or defers if Start has not yet run.
    /// Every rebuild reads all current values, so the order in which the setters are called does
    /// not change the final result.
    /// </summary>
    public void SetDuplicationCountSingle()
    {
        duplicationCountMultiple = false;
        UpdateMenuStructure();
    }

    public void SetDuplicationCountMultiple()
    {
        duplicationCountMultiple = true;
        UpdateMenuStructure();
    }

    public void SetDisplayedInput(CustomInput input)
    {
        this.duplicatedInput = input;
        UpdateMenuStructure();
    }

    public void SetTargetBindCommand(string targetCommand)
    {
        this.targetBindCommand = targetCommand;
        UpdateMenuStructure();
    }

    public void SetContestedCommand(string contestedCommand)
    {
        this.contestedCommand = contestedCommand;
        UpdateMenuStructure();
    }
}
