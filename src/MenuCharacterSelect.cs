/*
 * Runs a four-character select menu as a state machine driven from Update. State_SelectCharacter
 * eases the wheel, ring, name label and info panel into place and changes the character index that
 * each MenuCharacterWheel reads; State_CharacterConfirm slides in the info panel through
 * Action_ShowInfoPanel and offers two options. Confirming stores the character in FPSaveManager,
 * and State_Go animates out, spawns nextMenu and hands over to State_WaitForMenu, which resumes
 * selection once that menu is gone. genericTimer is reset on most transitions, so confirm and
 * cancel wait for 15 time units in each state.
 */
using UnityEngine;

public class MenuCharacterSelect : MonoBehaviour
{
    public FPObjectState state;

    /// <summary>
    /// Index 0-3 of the highlighted character; MenuCharacterWheel reads it to turn the wheel, and
    /// it also indexes nameLabelSprites and each infoText paragraph.
    /// </summary>
    public int character;

    public MenuCharacterWheel[] characterSprites;

    //name label
    [Header("Character Name Label")]

    public GameObject nameLabel;
    public Sprite[] nameLabelSprites;
    /// <summary>
    /// Positions captured in Start that the easing animations return to.
    /// </summary>
    private Vector3 nameLabelOrigin;
    private Renderer nameLabelRenderer;

    [Header("Ring")]
    public GameObject[] ring;
    private Renderer[] ringRenderer;
    private Vector3[] ringOrigin;

    [Header("Arrows")]
    public GameObject rightArrow;
    private Vector3 rightArrowOrigin;
    public GameObject leftArrow;
    private Vector3 leftArrowOrigin;

    /// <summary>
    /// Time accumulated with FPStage.deltaTime in the current state.
    /// </summary>
    private float genericTimer;

    [Header("Info Panel")]
    public GameObject infoPanel;

    public FPHudDigit characterIcon;

    /// <summary>
    /// Drives the life icon frame in State_CharacterConfirm; negative values hold the base frame.
    /// </summary>
    private float lifeIconBlinkTimer;

    public MenuText[] infoText;

    [Header("Info Panel Buttons")]
    public MenuText pfText;

    public MenuButtonGraphic pfButton;

    public GameObject[] buttonPlaceholders;
    private MenuButtonGraphic[] pfButtonIcons;
    private MenuText[] pfButtonIconLabel;
    private string[] pfButtonType;

    [Header("Confirmation Box")]
    public MenuCursor cursor;
    public GameObject highlight;

    public GameObject[] confirmationLabels;
    /// <summary>
    /// 0 or 1, indexing confirmationLabels; 0 confirms the character.
    /// </summary>
    private int selectedOption;

    [Header("Menus")]
    public GameObject nextMenu;
    /// <summary>
    /// The spawned copy of nextMenu; State_WaitForMenu waits until it is destroyed.
    /// </summary>
    private GameObject targetMenu;

    // Use this for initialization
    private void Start()
    {
        pfButtonIcons = new MenuButtonGraphic[buttonPlaceholders.Length];
        pfButtonIconLabel = new MenuText[buttonPlaceholders.Length];
        pfButtonType = new string[buttonPlaceholders.Length];

        // Indices 0-3 are written directly, so buttonPlaceholders needs at least four entries.
        pfButtonType[0] = Controls.buttons.jump.lastInputDevice.ToString();
        pfButtonType[1] = Controls.buttons.attack.lastInputDevice.ToString();
        pfButtonType[2] = Controls.buttons.special.lastInputDevice.ToString();
        pfButtonType[3] = Controls.buttons.guard.lastInputDevice.ToString();

        for (int i = 0; i < buttonPlaceholders.Length; i++)
        {
            // Each placeholder is replaced by a button graphic parented to the info panel, so it
            // moves with the panel, and bound by index to jump, attack, special and guard; entries
            // past 3 get no input.
            pfButtonIcons[i] = Instantiate(pfButton);
            pfButtonIcons[i].transform.parent = infoPanel.transform;
            pfButtonIcons[i].transform.position = new Vector3(buttonPlaceholders[i].transform.position.x, buttonPlaceholders[i].transform.position.y, 0); ;

            switch (i)
            {
                case 0:
                    pfButtonIcons[i].input = WhichInput.JUMP;
                    break;
                case 1:
                    pfButtonIcons[i].input = WhichInput.ATTACK;
                    break;
                case 2:
                    pfButtonIcons[i].input = WhichInput.SPECIAL;
                    break;
                case 3:
                    pfButtonIcons[i].input = WhichInput.GUARD;
                    break;
            }

            buttonPlaceholders[i].SetActive(false);
        }

        nameLabelOrigin = nameLabel.transform.position;
        rightArrowOrigin = rightArrow.transform.position;
        leftArrowOrigin = leftArrow.transform.position;

        ringOrigin = new Vector3[ring.Length];
        ringRenderer = new Renderer[ring.Length];
        for (int r = 0; r < ring.Length; r++)
        {
            // Origins are taken before each ring drops 200 units, so State_SelectCharacter eases
            // the rings up into place.
            ringOrigin[r] = ring[r].transform.position;
            ring[r].transform.position += new Vector3(0, -200, 0);
            ringRenderer[r] = ring[r].GetComponentInParent<Renderer>();
        }

        nameLabelRenderer = nameLabel.GetComponentInParent<Renderer>();

        state = new FPObjectState(State_SelectCharacter);
    }

    // Update is called once per frame
    private void Update()
    {
        if (FPStage.state != FPStageState.STATE_PAUSED)
        {
            // Delegates compare by target and method, so this is false only while
            // State_WaitForMenu runs; this object then doesn't refresh menu input.
            if (state != new FPObjectState(State_WaitForMenu))
                FPStage.UpdateMenuInput(false);
        }

        if (FPStage.objectsRegistered && state != null)
            state();
    }

    private void State_SelectCharacter()
    {
        genericTimer += FPStage.deltaTime;
        // Each value moves 1/f of the way to its target per frame: wheel centres toward (320,
        // -160), rings to their origin heights, the name label to its origin and the info panel to
        // x 704.
        float f = 5 * FPStage.frameScale;
        for (int i = 0; i < characterSprites.Length; i++)
        {
            characterSprites[i].startPosition.y = (characterSprites[i].startPosition.y * (f - 1) - 160) / f;
            characterSprites[i].startPosition.x = (characterSprites[i].startPosition.x * (f - 1) + 320) / f;
        }

        for (int r = 0; r < ring.Length; r++)
        {
            ring[r].transform.position = new Vector3(ring[r].transform.position.x, (ring[r].transform.position.y * (f - 1) + ringOrigin[r].y) / f, ring[r].transform.position.z);
        }

        nameLabel.transform.position = new Vector3((nameLabel.transform.position.x * (f - 1) + nameLabelOrigin.x) / f, (nameLabel.transform.position.y * (f - 1) + nameLabelOrigin.y) / f, nameLabel.transform.position.z);
        infoPanel.transform.position = new Vector3((infoPanel.transform.position.x * (f - 1) + 704) / f, infoPanel.transform.position.y, infoPanel.transform.position.z);

        // An arrow kicked 32 units outward by a press drifts back 2 units per deltaTime and stops
        // at its origin.
        if (rightArrow.transform.position.x > rightArrowOrigin.x)
        {
            rightArrow.transform.position = new Vector3(Mathf.Max(rightArrow.transform.position.x - 2 * FPStage.deltaTime, rightArrowOrigin.x), rightArrowOrigin.y, rightArrowOrigin.z);
        }

        if (leftArrow.transform.position.x < leftArrowOrigin.x)
        {
            leftArrow.transform.position = new Vector3(Mathf.Min(leftArrow.transform.position.x + 2 * FPStage.deltaTime, leftArrowOrigin.x), leftArrowOrigin.y, leftArrowOrigin.z);
        }

        if (FPStage.menuInput.right)
        {
            rightArrow.transform.position = new Vector3(rightArrowOrigin.x + 32, rightArrowOrigin.y, rightArrowOrigin.z);

            character++;
            // Wrapping from 3 to 0 subtracts 360 from each wheel's rotation so it keeps turning
            // the same way: a wheel near 270 + offset now heads for 0 + offset, and from -90 +
            // offset it turns 90 degrees forward instead of 270 back. Going left from 0 to 3 adds
            // 360 likewise.
            if (character > 3)
            {
                character = 0;
                for (int i = 0; i < characterSprites.Length; i++)
                {
                    characterSprites[i].rotation -= 360;
                }
            }

            FPAudio.PlayMenuSfx(FPAudio.SFX_MOVE);
        }
        else if (FPStage.menuInput.left)
        {
            leftArrow.transform.position = new Vector3(leftArrowOrigin.x - 32, leftArrowOrigin.y, leftArrowOrigin.z);

            character--;
            if (character < 0)
            {
                character = 3;
                for (int i = 0; i < characterSprites.Length; i++)
                {
                    characterSprites[i].rotation += 360;
                }
            }

            FPAudio.PlayMenuSfx(FPAudio.SFX_MOVE);
        }

        nameLabel.GetComponent<SpriteRenderer>().sprite = nameLabelSprites[character];

        // Confirm resets the arrows and timer and defaults the confirmation to option 0; cancel
        // destroys this whole menu.
        if (genericTimer > 15 && FPStage.menuInput.confirm)
        {
            genericTimer = 0;

            rightArrow.transform.position = rightArrowOrigin;
            leftArrow.transform.position = leftArrowOrigin;

            selectedOption = 0;
            state = new FPObjectState(State_CharacterConfirm);

            FPAudio.PlayMenuSfx(FPAudio.SFX_SELECT);
        }
        else if (genericTimer > 15 && FPStage.menuInput.cancel)
        {
            FPAudio.PlayMenuSfx(FPAudio.SFX_SELECT);
            Destroy(gameObject);
        }
    }

    private void State_CharacterConfirm()
    {
        genericTimer += FPStage.deltaTime;

        // Arrows stay hidden until the player backs out or the next menu is gone.
        rightArrow.GetComponent<SpriteRenderer>().enabled = false;
        leftArrow.GetComponent<SpriteRenderer>().enabled = false;

        Action_ShowInfoPanel();

        for (int i = 0; i < infoText.Length; i++)
        {
            string txt = infoText[i].paragraph[character];
            txt = txt.Replace("<br>", "\n"); // replace <br> in configuration to line break

            infoText[i].textMesh.text = txt;
        }

        // The blink timer gains 0.5 per deltaTime and, on reaching 6, restarts at a random value
        // from -150 to -60.
        lifeIconBlinkTimer += 0.5f * FPStage.deltaTime;

        if (lifeIconBlinkTimer >= 6)
        {
            lifeIconBlinkTimer = Random.Range(-150f, -60f);
        }

        // The cast binds before %, so the offset is ((int)timer) % 3, which is 0 or negative while
        // the timer is below zero; Max with the base then holds cases 1-3 on frames 3, 6 or 9, and
        // from 0 to 6 the offset steps 0, 1, 2 twice.
        switch (character)
        {
            case (0):

                characterIcon.SetDigitValue(Mathf.Max(new int[]
                        {
                            (int) lifeIconBlinkTimer % 3,
                        }));

                break;

            case (1):

                characterIcon.SetDigitValue(Mathf.Max(new int[]
                        {
                            3,
                            3 + (int) lifeIconBlinkTimer % 3,
                        }));

                break;
            case (2):

                characterIcon.SetDigitValue(Mathf.Max(new int[]
                        {
                            6,
                            6 + (int) lifeIconBlinkTimer % 3,
                        }));

                break;
            case (3):

                characterIcon.SetDigitValue(Mathf.Max(new int[]
                        {
                            9,
                            9 + (int) lifeIconBlinkTimer % 3,
                        }));

                break;
        }

        if (FPStage.menuInput.up || FPStage.menuInput.down)
        {
            // With two options, up and down both toggle between 0 and 1.
            selectedOption = (selectedOption + 1) % 2;
            FPAudio.PlayMenuSfx(FPAudio.SFX_MOVE);
        }

        cursor.transform.position = new Vector3(cursor.transform.position.x, confirmationLabels[selectedOption].transform.position.y, cursor.transform.position.z);
        highlight.transform.position = new Vector3(highlight.transform.position.x, confirmationLabels[selectedOption].transform.position.y, highlight.transform.position.z);

        // Option 0 marks the cursor as selected, maps 0-3 to the FPCharacterID values LILAC,
        // CAROL, MILLA and NEERA and starts State_Go; option 1 or cancel restores the arrows and
        // returns to selection.
        if (genericTimer > 15 && FPStage.menuInput.confirm)
        {
            switch (selectedOption)
            {
                case (0):
                    genericTimer = 0;

                    cursor.optionSelected = true;

                    switch (character)
                    {
                        case (0):
                            FPSaveManager.character = FPCharacterID.LILAC;
                            break;
                        case (1):
                            FPSaveManager.character = FPCharacterID.CAROL;
                            break;
                        case (2):
                            FPSaveManager.character = FPCharacterID.MILLA;
                            break;
                        case (3):
                            FPSaveManager.character = FPCharacterID.NEERA;
                            break;
                    }

                    state = new FPObjectState(State_Go);
                    FPAudio.PlayMenuSfx(FPAudio.SFX_SELECT);
                    break;
                case (1):
                    genericTimer = 0;

                    rightArrow.GetComponent<SpriteRenderer>().enabled = true;
                    leftArrow.GetComponent<SpriteRenderer>().enabled = true;

                    state = new FPObjectState(State_SelectCharacter);
                    break;
            }
        }
        else if (genericTimer > 15 && FPStage.menuInput.cancel)
        {
            genericTimer = 0;

            rightArrow.GetComponent<SpriteRenderer>().enabled = true;
            leftArrow.GetComponent<SpriteRenderer>().enabled = true;

            state = new FPObjectState(State_SelectCharacter);
        }
    }

    private void State_Go()
    {
        genericTimer += FPStage.deltaTime;
        // Exit moves use f = 10 times frameScale, closing a tenth of the gap per frame.
        float f = 10 * FPStage.frameScale;

        // While cursor.timer is above zero the info panel stays up and the highlight pulses with a
        // period of 3 time units (120 degrees per unit); afterwards it turns white and the chosen
        // wheel, name label and panel ease toward x -300, (920, -56) and x 800.
        if (cursor.timer <= 0)
        {
            highlight.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 1);

            for (int i = 0; i < characterSprites.Length; i++)
            {
                if (i == character)
                {
                    characterSprites[i].startPosition.x = (characterSprites[i].startPosition.x * (f - 1) - 300) / f;
                }
            }

            nameLabel.transform.position = new Vector3((nameLabel.transform.position.x * (f - 1) + 920) / f, (nameLabel.transform.position.y * (f - 1) - 56) / f, nameLabel.transform.position.z);
            infoPanel.transform.position = new Vector3((infoPanel.transform.position.x * (f - 1) + 800) / f, infoPanel.transform.position.y, infoPanel.transform.position.z);
        }
        else
        {
            Action_ShowInfoPanel();
            highlight.GetComponent<SpriteRenderer>().color = new Color(0.5f + Mathf.Sin(Mathf.Deg2Rad * genericTimer * 120) * 0.5f, 0.5f + Mathf.Sin(Mathf.Deg2Rad * genericTimer * 120) * 0.5f, 1, 1);
        }

        // The 40-50 window spawns nextMenu once: jumping the timer to 50 leaves the window, so no
        // second copy is made.
        if (genericTimer > 40 && genericTimer < 50)
        {
            targetMenu = Instantiate(nextMenu.gameObject);
            genericTimer = 50;
        }

        // The timer was reset on confirming, so the hand-over comes 70 units after it.
        if (genericTimer > 70)
        {
            state = new FPObjectState(State_WaitForMenu);
        }
    }

    private void State_WaitForMenu()
    {
        // Unity's == null is true for destroyed objects, so this fires once the spawned menu is
        // destroyed and selection resumes with arrows shown.
        if (targetMenu == null)
        {
            genericTimer = 0;
            rightArrow.GetComponent<SpriteRenderer>().enabled = true;
            leftArrow.GetComponent<SpriteRenderer>().enabled = true;
            state = new FPObjectState(State_SelectCharacter);
        }
    }

    /// <summary>
    /// For the first 30 units, in each 4-unit cycle the flash material is set while the phase is
    /// below 1 and the default at 2 or more; phase 1-2 keeps the last one, e.g. 9.5 changes nothing
    /// and 10.5 sets default. After 30 only the default is set.
    /// </summary>
    private void State_Flash()
    {
        genericTimer += FPStage.deltaTime;

        if (genericTimer < 30 && Mathf.Repeat(genericTimer, 4) < 1)
        {
            nameLabelRenderer.material = FPResources.material[FPResources.MATERIAL_FLASH];
            for (int r = 0; r < ring.Length; r++)
            {
                ringRenderer[r].material = FPResources.material[FPResources.MATERIAL_FLASH];
            }
        }
        else if (Mathf.Repeat(genericTimer, 4) >= 2)
        {
            nameLabelRenderer.material = FPResources.material[FPResources.MATERIAL_DEFAULT];
            for (int r = 0; r < ring.Length; r++)
            {
                ringRenderer[r].material = FPResources.material[FPResources.MATERIAL_DEFAULT];
            }
        }
    }

    /// <summary>
    /// Called each frame by State_CharacterConfirm and State_Go: unchosen wheels sink toward y -584
    /// at a tenth-based rate, the chosen one slides to x 160, rings drop toward 200 below their
    /// origins, and the name label and panel ease to (496, -56) and x 320.
    /// </summary>
    private void Action_ShowInfoPanel()
    {
        float f = 5 * FPStage.frameScale;
        float f2 = 10 * FPStage.frameScale;
        for (int i = 0; i < characterSprites.Length; i++)
        {
            if (i != character)
            {
                characterSprites[i].startPosition.y = (characterSprites[i].startPosition.y * (f2 - 1) - 584) / f2;
            }
            else
            {
                characterSprites[i].startPosition.x = (characterSprites[i].startPosition.x * (f - 1) + 160) / f;
            }
        }

        for (int r = 0; r < ring.Length; r++)
        {
            ring[r].transform.position = new Vector3(ring[r].transform.position.x, (ring[r].transform.position.y * (f - 1) + ringOrigin[r].y - 200) / f, ring[r].transform.position.z);
        }

        nameLabel.transform.position = new Vector3((nameLabel.transform.position.x * (f - 1) + 496) / f, (nameLabel.transform.position.y * (f - 1) - 56) / f, nameLabel.transform.position.z);
        infoPanel.transform.position = new Vector3((infoPanel.transform.position.x * (f - 1) + 320) / f, infoPanel.transform.position.y, infoPanel.transform.position.z);
    }
}
