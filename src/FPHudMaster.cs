/*
 * Builds an on-screen heads-up display for one player and keeps it in step with the player, the
 * stage and the save settings every frame. Start spawns each prefab at world coordinates while the
 * HUD sits at the origin, groups them into item, timer and global-time panels, then raises the HUD
 * to y 64 so it slides back in. LateUpdate reads health, crystals, energy, timers, water and heat,
 * then sets digit frames, bar scales, colours and positions from them. It also runs the death
 * flow: it fades music, opens a retry menu or a screen transition, and shows or sweeps away the
 * game-over text. GuideUpdate fills the four-line move guide from the player's character, state
 * and input. BlockGameOver cancels the game-over text through a sentinel recovery-timer value that
 * LateUpdate checks.
 */
using UnityEngine;
using System;
using UnityEngine.SceneManagement;


/// <summary>
/// Everything LateUpdate touches is created in Start, so Start must run first and every prefab
/// field must be assigned, or the first LateUpdate fails on a missing object.
/// </summary>
public class FPHudMaster : MonoBehaviour
{

    [Header("Hud Prefabs")]
    public GameObject pfHudBase;
    public GameObject pfHudDigit;
    public GameObject pfHudEnergyBar;
    public GameObject pfHudEnergyIcon;
    public GameObject pfHudCrystal;
    public GameObject pfHudCrystalBar;
    public GameObject pfHudCrystalIcon;
    public GameObject pfHudLifeIcon;
    public GameObject pfHudLifePetal;
    public GameObject pfHudShield;
    public GameObject pfHudBike;
    public GameObject pfHudTimer;
    public GameObject pfHudTimeLimit;
    public GameObject pfHudTimeLimitDigit;
    public GameObject pfHudTimeGlobal;
    public GameObject pfBigHand;
    public GameObject pfLittleHand;
    public GameObject pfHudBonusBar;
    public GameObject pfHudBonusIcon;
    public GameObject pfHudWaterMeter;
    public GameObject pfHudGameOver;
    public FPHudDigit pfHudRevive;
    public SuperTextMesh pfHudGuide;
    public ArenaRetryMenu pfHudRetry;
    public MenuText pfText;
    public MenuButtonGraphic pfButton;
    public GameObject pfButtonPrompt;
    public MenuText pfHudCheckpoint;

    [Header("Hud Options")]
    public bool onlyShowHealth = false;
    /// <summary>
    /// When true, the game-over text is not swept off once shown, because the sweep block at the
    /// end of LateUpdate requires this to be false.
    /// </summary>
    public bool enableNoDeathFailures = false;
    SpriteRenderer hudBaseSprite;
    GameObject hudTimeLimitBar;
    GameObject hudTimeGlobalBar;
    FPHudDigit hudWaterMeter;
    SpriteRenderer waterMeterSprite;
    GameObject hudCrystalIcon;
    /// <summary>
    /// Thousands digit of the crystal count. It is parked at y 1031, out of view, until the count
    /// reaches 1000.
    /// </summary>
    GameObject hudCrystalLastDigit;
    GameObject hudCrystalBar;
    [HideInInspector]
    public GameObject buttonPrompt;
    [HideInInspector]
    public FPHudDigit hudRevive;
    [HideInInspector]
    public SuperTextMesh hudGuide;

    SpriteRenderer[] guideSprites;
    MenuButtonGraphic[] buttonGraphicGuide;
    MenuButtonGraphic[] buttonGraphicPrompt;
	KeyMapping[] keyMapping;

    /// <summary>
    /// A single icon whose frame shows the energy state: frames 0 and 1 alternate below full
    /// energy, and frames 2 to 6 play while energy is full.
    /// </summary>
    FPHudDigit[] hudEnergy =  new FPHudDigit[1];
    [HideInInspector]
    public FPHudDigit[] hudTime = new FPHudDigit[6];
    /// <summary>
    /// Countdown digits laid out like hudTime, filled only while the TIME_LIMIT display exists.
    /// </summary>
    public FPHudDigit[] hudTimeLimit = new FPHudDigit[6];
    /// <summary>
    /// Nine digits for total play time: three for hours, two for minutes, two for seconds and two
    /// below the second.
    /// </summary>
    public FPHudDigit[] hudTimeGlobal = new FPHudDigit[9];
    /// <summary>
    /// Crystal count digits from thousands down to ones. Index 0 is the same object as
    /// hudCrystalLastDigit.
    /// </summary>
    FPHudDigit[] hudCrystals = new FPHudDigit[4];
    [HideInInspector]
    public FPHudDigit[] hudLives = new FPHudDigit[1];
    [HideInInspector]
    public FPHudDigit[] hudLifeIcon = new FPHudDigit[1];
    [HideInInspector]
    public FPHudDigit[] hudBike = new FPHudDigit[1];

    /// <summary>
    /// One petal per whole unit of healthMax, plus one with the MAX_LIFE_UP powerup. Shields are
    /// created at twice this count.
    /// </summary>
    int maxPetals;
    int maxShields;
    FPHudDigit[] hudLifePetals;
    /// <summary>
    /// Displayed health, eased toward the player's health at 0.1 per unit of FPStage.deltaTime, and
    /// only while in STATE_NORMAL. Petals are drawn from this value, so a hit shows as a gradual
    /// drain rather than a jump.
    /// </summary>
    float hudHealth;
    FPHudDigit[] hudShields;
    int hudShieldID;
    int hudShieldHealth;
    /// <summary>
    /// While negative, this holds the life icon on its base frame. Its climb past 0 plays the
    /// blink, and reaching 6 resets it to a random negative value.
    /// </summary>
    float lifeIconBlinkTimer;
    float bikeIconBlinkTimer;
    float energyBlinkTimer;
    bool isEnergyFull;
    Vector3 hudEnergyBarScale;
    Vector3 hudBonusBarScale = new Vector3(1,1,1);
    /// <summary>
    /// Per-petal record of whether the flash material is set. It lets the material be swapped once
    /// per health change instead of on every frame.
    /// </summary>
    bool[] isHudPetalFlashing;
    /// <summary>
    /// Remaining-time value at or below which the next countdown sound plays. Start sets it to
    /// 2000, and each sound lowers it by 100.
    /// </summary>
    int countdownThreshold;

    [HideInInspector]
    public bool showCheckpointText;
    /// <summary>
    /// Time the checkpoint text has been held up. Past 120 units it starts sliding away, and the
    /// timer is zeroed while it slides down.
    /// </summary>
    float checkpointTimer;

    /// <summary>
    /// Local x of the prompt buttons relative to the prompt text. The DOWN button sits a further 24
    /// units left.
    /// </summary>
    float buttonXOffset = -60;
    /// <summary>
    /// Cooldown before the heat sound may play again. Each sound sets it to 40, and it is zeroed
    /// while heat is below three quarters.
    /// </summary>
    float heatWarning;

    /// <summary>
    /// Time since the game-over text started leaving. A value of 0 marks the first leaving frame,
    /// when stage time and music are resumed.
    /// </summary>
    float gameOverTimer;
    /// <summary>
    /// Latched death flag. The KO, CrushKO and Defeat states set it, and it is cleared in any state
    /// other than State_Ball_Inert, so it keeps its value through that state.
    /// </summary>
    bool isDead;

    //Panels
    GameObject itemPanel;
    /// <summary>
    /// Panels are toggled whole in LateUpdate: the item panel by onlyShowHealth, the timer panel
    /// when timerType is 0, and the global-time panel when timerType is 1.
    /// </summary>
    GameObject timerPanel;
    GameObject globalTimePanel;

    /// <summary>
    /// Clock hands on the timer panel, rotated each frame from the stage's seconds and milliSeconds
    /// fields.
    /// </summary>
    GameObject clockBigHand;
    GameObject clockLittleHand;
    GameObject energyBarGraphic;
    FPHudDigit energyGraphic;
    GameObject bonusIconGraphic;
    GameObject bonusBarGraphic;
    FPHudDigit bonusGraphic;
    /// <summary>
    /// Frame 0 is shown while the game-over text slides in and frame 1 while it leaves. It is
    /// detached from the HUD when the retry menu opens.
    /// </summary>
    FPHudDigit gameOverText;
    MenuText checkpointText;
    [HideInInspector]
    public FPPlayer targetPlayer;



    [HideInInspector]
    public int state;
    [HideInInspector]
    public Vector2 hudPosition;
    public const int STATE_NORMAL = 0;
    public const int STATE_MOVE_IN = 1;
    public const int STATE_MOVE_OUT = 2;

    /// <summary>
    /// Draws a black 48 by 48 marker at the HUD object's position in the editor's scene view.
    /// </summary>
    void OnDrawGizmos()
    {
        Gizmos.color = new Color(0f, 0f, 0f);
        Gizmos.DrawCube(transform.position, new Vector3(48, 48, 1));
    }

	// Use this for initialization
	void Start () 
	{
        // The HUD stays at the origin while it builds. Because assigning transform.parent keeps
        // world position, each world position passed to Instantiate below becomes the object's
        // local offset inside the HUD.
        targetPlayer = FPStage.currentStage.GetPlayerInstance_FPPlayer();
        hudPosition.x = 0;
        hudPosition.y = 0;
        transform.position = hudPosition;

        // hudEnergyBarScale starts as all zeros, so y and z are set to 1 here. LateUpdate then
        // changes only x.
        hudEnergyBarScale.y = 1f;
        hudEnergyBarScale.z = 1f;

        // Empty grouping objects let LateUpdate show or hide a whole block of graphics with one
        // SetActive call.
        itemPanel = new GameObject("Item Panel");
        itemPanel.transform.parent = transform;

        timerPanel = new GameObject("Timer Panel");
        timerPanel.transform.parent = transform;

        globalTimePanel = new GameObject("Global Time Panel");
        globalTimePanel.transform.parent = transform;

        //Instantiate Hud Graphics
        GameObject temp = Instantiate(pfHudBase);
        temp.transform.parent = transform;
        // This sprite is tinted to flash red and white while the player's health is not above
        // zero.
        hudBaseSprite = temp.GetComponent<SpriteRenderer>();

        //Instantiate Hud Graphics
        temp = Instantiate(pfHudCrystal);
        temp.transform.parent = itemPanel.transform;

        hudCrystalIcon = Instantiate(pfHudCrystalIcon);
        hudCrystalIcon.transform.parent = itemPanel.transform;

        hudCrystalBar = Instantiate(pfHudCrystalBar);
        hudCrystalBar.transform.parent = itemPanel.transform;

        temp = Instantiate(pfHudLifeIcon);
        temp.transform.parent = itemPanel.transform;
        hudLifeIcon[0] = temp.GetComponent<FPHudDigit>();

        temp = Instantiate(pfHudBike);
        temp.transform.parent = transform;
        hudBike[0] = temp.GetComponent<FPHudDigit>();
        // The bike icon starts hidden. LateUpdate shows it only for Lilac or Carol holding the
        // special item.
        hudBike[0].GetRenderer(false).enabled = false;

        clockLittleHand = Instantiate(pfLittleHand);
        clockLittleHand.transform.parent = timerPanel.transform;

        clockBigHand = Instantiate(pfBigHand);
        clockBigHand.transform.parent = timerPanel.transform;

        temp = Instantiate(pfHudTimer);
        temp.transform.parent = timerPanel.transform;

        //Instantiate Hud Graphics
        gameOverText = Instantiate(pfHudGameOver).GetComponent<FPHudDigit>();
        gameOverText.transform.parent = transform;

        checkpointText = Instantiate(pfHudCheckpoint);
        checkpointText.transform.parent = transform;

        // Energy icon at (24, -16) in HUD space.
        temp = Instantiate(pfHudEnergyIcon, new Vector3(24f + 0f, -31f + 15f, 0f), new Quaternion());
        temp.transform.parent = transform;
        hudEnergy[0] = temp.GetComponent<FPHudDigit>();

        energyBarGraphic = Instantiate(pfHudEnergyBar);
        energyBarGraphic.transform.parent = transform;

        // Bonus icon at (320, -336). LateUpdate hides it with a zero scale while the bonus timer
        // is not running.
        bonusIconGraphic = Instantiate(pfHudBonusIcon, new Vector3(320f + 0f, -31f - 305f, 0f), new Quaternion());
        bonusIconGraphic.transform.parent = transform;

        bonusBarGraphic = Instantiate(pfHudBonusBar);
        bonusBarGraphic.transform.parent = transform;

        // Timer digits sit 14 apart within a pair and 26 between pairs: minutes at 503 and 517,
        // seconds at 543 and 557, and the last pair at 583 and 597.
        temp = Instantiate(pfHudDigit, new Vector3(503f, -31f, 0f), new Quaternion());
        temp.transform.parent = timerPanel.transform;
        hudTime[0] = temp.GetComponent<FPHudDigit>();

        temp = Instantiate(pfHudDigit, new Vector3(517f, -31f, 0f), new Quaternion());
        temp.transform.parent = timerPanel.transform;
        hudTime[1] = temp.GetComponent<FPHudDigit>();

        temp = Instantiate(pfHudDigit, new Vector3(543f, -31f, 0f), new Quaternion());
        temp.transform.parent = timerPanel.transform;
        hudTime[2] = temp.GetComponent<FPHudDigit>();

        temp = Instantiate(pfHudDigit, new Vector3(557f, -31f, 0f), new Quaternion());
        temp.transform.parent = timerPanel.transform;
        hudTime[3] = temp.GetComponent<FPHudDigit>();

        temp = Instantiate(pfHudDigit, new Vector3(583f, -31f, 0f), new Quaternion());
        temp.transform.parent = timerPanel.transform;
        hudTime[4] = temp.GetComponent<FPHudDigit>();

        temp = Instantiate(pfHudDigit, new Vector3(597f, -31f, 0f), new Quaternion());
        temp.transform.parent = timerPanel.transform;
        hudTime[5] = temp.GetComponent<FPHudDigit>();



        // The countdown exists only if the TIME_LIMIT powerup is on when Start runs. LateUpdate
        // guards all its updates on hudTimeLimitBar being non-null.
        if (targetPlayer.IsPowerupActive(FPPowerup.TIME_LIMIT) && onlyShowHealth == false)
        {
            temp = Instantiate(pfHudTimeLimit);
            temp.transform.parent = transform;
            hudTimeLimitBar = temp;

            // Countdown digits start at x 83 with 10 between digits of a pair and 16 between
            // pairs, all at y -62.
            temp = Instantiate(pfHudTimeLimitDigit, new Vector3(597f - 514f, -31f - 31f, 0f), new Quaternion());
            temp.transform.parent = transform;
            hudTimeLimit[0] = temp.GetComponent<FPHudDigit>();

            temp = Instantiate(pfHudTimeLimitDigit, new Vector3(597f - 514f + 10f, -31f - 31f, 0f), new Quaternion());
            temp.transform.parent = transform;
            hudTimeLimit[1] = temp.GetComponent<FPHudDigit>();

            temp = Instantiate(pfHudTimeLimitDigit, new Vector3(597f - 514f + 26f, -31f - 31f, 0f), new Quaternion());
            temp.transform.parent = transform;
            hudTimeLimit[2] = temp.GetComponent<FPHudDigit>();

            temp = Instantiate(pfHudTimeLimitDigit, new Vector3(597f - 514f + 36f, -31f - 31f, 0f), new Quaternion());
            temp.transform.parent = transform;
            hudTimeLimit[3] = temp.GetComponent<FPHudDigit>();

            temp = Instantiate(pfHudTimeLimitDigit, new Vector3(597f - 514f + 52f, -31f - 31f, 0f), new Quaternion());
            temp.transform.parent = transform;
            hudTimeLimit[4] = temp.GetComponent<FPHudDigit>();

            temp = Instantiate(pfHudTimeLimitDigit, new Vector3(597f - 514f + 62f, -31f - 31f, 0f), new Quaternion());
            temp.transform.parent = transform;
            hudTimeLimit[5] = temp.GetComponent<FPHudDigit>();

            // The first countdown sound plays once the remaining time falls to 2000 or below.
            countdownThreshold = 2000;
        }

        //Instantiate Hud Graphics
        temp = Instantiate(pfHudTimeGlobal);
        temp.transform.parent = globalTimePanel.transform;
        hudTimeGlobalBar = temp;

        // Global-time digits at x 501, 511, 521, then 537 and 547, 563 and 573, 589 and 599,
        // forming groups of three, two, two and two.
        temp = Instantiate(pfHudTimeLimitDigit, new Vector3(501f, -32f, 0f), new Quaternion());
        temp.transform.parent = globalTimePanel.transform;
        hudTimeGlobal[0] = temp.GetComponent<FPHudDigit>();

        temp = Instantiate(pfHudTimeLimitDigit, new Vector3(511f, -32f, 0f), new Quaternion());
        temp.transform.parent = globalTimePanel.transform;
        hudTimeGlobal[1] = temp.GetComponent<FPHudDigit>();

        temp = Instantiate(pfHudTimeLimitDigit, new Vector3(521f, -32f, 0f), new Quaternion());
        temp.transform.parent = globalTimePanel.transform;
        hudTimeGlobal[2] = temp.GetComponent<FPHudDigit>();

        temp = Instantiate(pfHudTimeLimitDigit, new Vector3(537f, -32f, 0f), new Quaternion());
        temp.transform.parent = globalTimePanel.transform;
        hudTimeGlobal[3] = temp.GetComponent<FPHudDigit>();

        temp = Instantiate(pfHudTimeLimitDigit, new Vector3(547f, -32f, 0f), new Quaternion());
        temp.transform.parent = globalTimePanel.transform;
        hudTimeGlobal[4] = temp.GetComponent<FPHudDigit>();

        temp = Instantiate(pfHudTimeLimitDigit, new Vector3(563f, -32f, 0f), new Quaternion());
        temp.transform.parent = globalTimePanel.transform;
        hudTimeGlobal[5] = temp.GetComponent<FPHudDigit>();

        temp = Instantiate(pfHudTimeLimitDigit, new Vector3(573f, -32f, 0f), new Quaternion());
        temp.transform.parent = globalTimePanel.transform;
        hudTimeGlobal[6] = temp.GetComponent<FPHudDigit>();

        temp = Instantiate(pfHudTimeLimitDigit, new Vector3(589f, -32f, 0f), new Quaternion());
        temp.transform.parent = globalTimePanel.transform;
        hudTimeGlobal[7] = temp.GetComponent<FPHudDigit>();

        temp = Instantiate(pfHudTimeLimitDigit, new Vector3(599f, -32f, 0f), new Quaternion());
        temp.transform.parent = globalTimePanel.transform;
        hudTimeGlobal[8] = temp.GetComponent<FPHudDigit>();

        // The thousands digit is created at y 1031, out of view. LateUpdate brings it to y -31
        // only when the count reaches 1000.
        hudCrystalLastDigit = Instantiate(pfHudDigit, new Vector3(337f + 8 + 0f, 1000f + 31f, 0f), new Quaternion());
        hudCrystalLastDigit.transform.parent = itemPanel.transform;
        hudCrystals[0] = hudCrystalLastDigit.GetComponent<FPHudDigit>();

        temp = Instantiate(pfHudDigit, new Vector3(337f + 22f + 0f, -31f, 0f), new Quaternion());
        temp.transform.parent = itemPanel.transform;
        hudCrystals[1] = temp.GetComponent<FPHudDigit>();

        temp = Instantiate(pfHudDigit, new Vector3(337f + 36f + 0f, -31f, 0f), new Quaternion());
        temp.transform.parent = itemPanel.transform;
        hudCrystals[2] = temp.GetComponent<FPHudDigit>();

        temp = Instantiate(pfHudDigit, new Vector3(337f + 50f + 0f, -31f, 0f), new Quaternion());
        temp.transform.parent = itemPanel.transform;
        hudCrystals[3] = temp.GetComponent<FPHudDigit>();

        // Lives digit beside the life icon. It shows the lives count modulo 10.
        temp = Instantiate(pfHudDigit, new Vector3(305f + 0f + 2f, -31f, 0f), new Quaternion());
        temp.transform.parent = itemPanel.transform;
        hudLives[0] = temp.GetComponent<FPHudDigit>();

        if (targetPlayer != null)
        {
            // MAX_LIFE_UP adds one extra petal on top of the whole part of healthMax.
            if (targetPlayer.IsPowerupActive(FPPowerup.MAX_LIFE_UP))
            {
                maxPetals = (int)(targetPlayer.healthMax) + 1;
            }
            else
            {
                maxPetals = (int)(targetPlayer.healthMax);
            }
        }

        // More petals start further left and sit closer together. For example, with 7 petals the
        // first is at 53, the step is 22, and they run 53, 75, 97 up to 185.
        float petalX = 88f - (float)maxPetals * 5f;

        hudLifePetals = new FPHudDigit[maxPetals];
        isHudPetalFlashing = new bool[maxPetals];
        for (int pet = 0; pet < hudLifePetals.Length; pet++)
        {
            temp = Instantiate(pfHudLifePetal, new Vector3(petalX + 0f, -31f, 0f), new Quaternion());
            temp.transform.parent = transform;
            hudLifePetals[pet] = temp.GetComponent<FPHudDigit>();
            petalX += 36f - (float)maxPetals * 2f;
        }

        // Shields share the petal start, use half the step and come in twice the number, so two
        // shields fill each petal slot. With 7 petals, 14 shields run from 53 to 196 in steps of
        // 11, and each one's z is 0.1 lower than the one before.
        float shieldX = 88f - (float)maxPetals * 5f;
        maxShields = maxPetals * 2;

        hudShields = new FPHudDigit[maxShields];
        for (int shi = 0; shi < hudShields.Length; shi++)
        {
            temp = Instantiate(pfHudShield, new Vector3(shieldX + 0f, -31f, -1f - 0.1f * shi), new Quaternion());
            temp.transform.parent = transform;
            hudShields[shi] = temp.GetComponent<FPHudDigit>();
            shieldX += 18f - (float)maxPetals * 1f;
        }

        temp = Instantiate(pfHudWaterMeter);
        temp.transform.parent = transform;
        hudWaterMeter = temp.GetComponent<FPHudDigit>();
        // GetComponentsInChildren includes the root's own renderer, so index 1 is the second
        // renderer in the meter's hierarchy. LateUpdate scales and tints that renderer as the
        // fill.
        waterMeterSprite = temp.GetComponentsInChildren<SpriteRenderer>()[1];

        buttonPrompt = Instantiate(pfButtonPrompt);
        buttonPrompt.transform.parent = transform;

        hudRevive = Instantiate(pfHudRevive);
        hudRevive.transform.parent = transform;

        hudGuide = Instantiate(pfHudGuide);
        hudGuide.transform.parent = transform;

        // Four small button icons, one per guide line. They sit 14 units apart to match the line
        // spacing, and row i is bound to WhichInput.JUMP offset by i.
        buttonGraphicGuide = new MenuButtonGraphic[4];
        for (int i = 0; i < buttonGraphicGuide.Length; i++)
        {
            float yOff = i * 14f;
            buttonGraphicGuide[i] = Instantiate(pfButton);
            buttonGraphicGuide[i].sortingOrder = 0;
            buttonGraphicGuide[i].transform.parent = hudGuide.transform;
            buttonGraphicGuide[i].transform.localPosition = new Vector3(-120f, -7f - yOff, -1f);
            buttonGraphicGuide[i].targetScale = 0.5f;
            buttonGraphicGuide[i].input = WhichInput.JUMP + i;
        }

        // Prompt buttons: index 0 is UP, 1 is ATTACK and 2 is DOWN, shifted 24 left. They use
        // sorting order 101 and the prompt's layer so they draw together with its text.
        buttonGraphicPrompt = new MenuButtonGraphic[3];
        for (int i = 0; i < buttonGraphicPrompt.Length; i++)
        {
            float xOff = 0f;
            if (i == 2) { xOff -= 24; }
            buttonGraphicPrompt[i] = Instantiate(pfButton);
            buttonGraphicPrompt[i].sortingOrder = 101;
            buttonGraphicPrompt[i].transform.parent = buttonPrompt.transform;
            buttonGraphicPrompt[i].transform.localPosition = new Vector3(buttonXOffset + xOff, 0f, 0f);
            buttonGraphicPrompt[i].gameObject.layer = buttonPrompt.gameObject.layer;
            switch (i)
            {
                case 0: buttonGraphicPrompt[i].input = WhichInput.UP; break;
                case 1: buttonGraphicPrompt[i].input = WhichInput.ATTACK; break;
                case 2: buttonGraphicPrompt[i].input = WhichInput.DOWN; break;
            }
        }

        // Start 64 units up and let STATE_MOVE_IN slide the HUD down to 0.
        hudPosition.y = 64;
        transform.position = hudPosition;
        state = STATE_MOVE_IN;

	}

	// Update is called once per frame
    void LateUpdate()
    {

        // Each panel's current state is compared before SetActive, so the call happens only on a
        // change. A timerType other than 0 or 1 hides both timer panels.
        if (itemPanel.activeSelf != !onlyShowHealth)
        {
            itemPanel.SetActive(!onlyShowHealth);
        }
        if (timerPanel.activeSelf && (onlyShowHealth || FPSaveManager.timerType != 0))
        {
            timerPanel.SetActive(false);
        }
        if (timerPanel.activeSelf == false && !onlyShowHealth && FPSaveManager.timerType == 0)
        {
            timerPanel.SetActive(true);
        }

        if (globalTimePanel.activeSelf && (onlyShowHealth || FPSaveManager.timerType != 1))
        {
            globalTimePanel.SetActive(false);
        }
        if (globalTimePanel.activeSelf == false && !onlyShowHealth && FPSaveManager.timerType == 1)
        {
            globalTimePanel.SetActive(true);
        }

        //Player isn't there anymore
        if (targetPlayer == null) return;

        //Position functions

        switch (state)
        {
            // Displayed health steps toward real health by 0.1 per unit and is clamped so it never
            // passes it. For example, dropping from 4 to 3 with deltaTime 1 takes 10 frames.
            case STATE_NORMAL:
                if (hudHealth < (targetPlayer.health))
                {
                    hudHealth += 0.1f * FPStage.deltaTime;
                    if (hudHealth > (targetPlayer.health)) hudHealth = (targetPlayer.health);
                }
                else if (hudHealth > (targetPlayer.health))
                {
                    hudHealth -= 0.1f * FPStage.deltaTime;
                    if (hudHealth < (targetPlayer.health)) hudHealth = (targetPlayer.health);
                }
                break;
            // From the start height of 64 at 3 per unit, the slide takes about 21.3 units of
            // deltaTime. Any overshoot below 0 is clamped back to 0.
            case STATE_MOVE_IN:
                if (hudPosition.y > 0) hudPosition.y -= FPStage.deltaTime * 3f;
                if (hudPosition.y <= 0)
                {
                    state = STATE_NORMAL;
                    hudPosition.y = 0;
                }
                transform.position = hudPosition;
                break;
            // Mirror of the move-in: the HUD rises until it reaches y 80, then the state returns
            // to normal.
            case STATE_MOVE_OUT:
                if (hudPosition.y < 80) hudPosition.y += FPStage.deltaTime * 3f;
                if (hudPosition.y >= 80)
                {
                    state = STATE_NORMAL;
                    hudPosition.y = 80;
                }
                transform.position = hudPosition;
                break;
        }

		//Right Hud


        hudTime[0].SetDigitValue(FPStage.currentStage.minutes / 10);
        // Each pair is tens then ones. For example, 7 minutes gives digits 0 and 7.
        hudTime[1].SetDigitValue(FPStage.currentStage.minutes % 10);
        hudTime[2].SetDigitValue(FPStage.currentStage.seconds / 10);
        hudTime[3].SetDigitValue(FPStage.currentStage.seconds % 10);
        hudTime[4].SetDigitValue(FPStage.currentStage.milliSeconds / 10);
        hudTime[5].SetDigitValue(FPStage.currentStage.milliSeconds % 10);

        if (hudTimeLimitBar != null && targetPlayer.IsPowerupActive(FPPowerup.TIME_LIMIT) && onlyShowHealth == false)
        {
            // Stage time in the smallest timer unit: minutes × 6000 + seconds × 100 +
            // milliSeconds. For example, 1:02 and 3 gives 6203.
            int stageTime = FPStage.currentStage.minutes * 6000 + FPStage.currentStage.seconds * 100 + FPStage.currentStage.milliSeconds;
            int limitTime = FPSaveManager.GetStageParTime(FPStage.currentStage.stageID) - stageTime;
            
            // Tracing limitTime 6203 through the digits gives 0, 1, then 6203/1000 = 6 mod 6 = 0,
            // then 2, 0, 3, which displays 01:02.03.
            hudTimeLimit[0].SetDigitValue(limitTime / 60000);
            hudTimeLimit[1].SetDigitValue(limitTime / 6000 % 10);
            hudTimeLimit[2].SetDigitValue(limitTime / 1000 % 6);
            hudTimeLimit[3].SetDigitValue(limitTime / 100 % 10);
            hudTimeLimit[4].SetDigitValue(limitTime / 10 % 10);
            hudTimeLimit[5].SetDigitValue(limitTime / 1 % 10);

            //DESTROY time limits
            if (limitTime < 0)
            {
                // Once the par time has passed, the bar and digits are destroyed and the bar
                // reference is cleared, which stops this whole block for the rest of the stage.
                Destroy(hudTimeLimitBar.gameObject);
                Destroy(hudTimeLimit[0].gameObject);
                Destroy(hudTimeLimit[1].gameObject);
                Destroy(hudTimeLimit[2].gameObject);
                Destroy(hudTimeLimit[3].gameObject);
                Destroy(hudTimeLimit[4].gameObject);
                Destroy(hudTimeLimit[5].gameObject);
                hudTimeLimitBar = null;
            }
            else if(limitTime < 60*100)
            {
                // Under 6000 remaining, each digit's blue channel follows 0.75 + 0.5 ×
                // sin(limitTime / 4), so it swings between 0.25 and 1.25 as time runs down.
                for (int i = 0; i < hudTimeLimit.Length; i++)
				{
                    hudTimeLimit[i].GetRenderer(false).color = new Color(1, 1, 0.75f + 0.5f * Mathf.Sin(limitTime / 4f));
                }

                //COUNTDOWN sound
                if (countdownThreshold >= limitTime)
                {
                    // Uses >= so that a frame jumping past several steps plays one sound, and
                    // later frames catch up one sound each. With the 2000 start, sounds play at
                    // 2000, 1900 and so on in steps of 100.
                    countdownThreshold -= 100;
                    FPAudio.PlaySfx(FPAudio.SFX_TIMELIMIT);
                }
            }
        }

        //Hud health flash
        if (hudBaseSprite != null)
        {
            // Health above zero keeps the base white. Otherwise it alternates each blink between
            // white and full red.
            if (targetPlayer.health > 0)
            {
                hudBaseSprite.color = new Color(1f, 1f, 1f);
            }
            else
            {
                // Rounding platformTimer × 16 / 180 gives a whole number, and multiplying by 180
                // degrees makes the cosine exactly +1 or -1. The sign flips every 11.25 timer
                // units, setting green and blue to 1 or 0.
                float blink = Mathf.Cos(Mathf.Deg2Rad * Mathf.Round(FPStage.platformTimer * 16.0f / 180.0f) * 180);
                hudBaseSprite.color = new Color(1f, 0.5f + blink * 0.5f, 0.5f + blink * 0.5f);
            }
        }

		//Left Hud
        if (hudTimeGlobalBar != null)
        {
            // The save's playTime is divided by 60 and shown as hours, minutes, seconds and two
            // smaller digits. For example, 3725.5 gives 0 0 1, 0 2, 0 5, 5 0, that is 1 h 2 m 5.5
            // s.
            double playTime = FPSaveManager.playTime / 60d;
            hudTimeGlobal[0].SetDigitValue((int)(playTime / 360000.0) % 10);
            hudTimeGlobal[1].SetDigitValue((int)(playTime / 36000.0) % 10);
            hudTimeGlobal[2].SetDigitValue((int)(playTime / 3600.0) % 10);
            hudTimeGlobal[3].SetDigitValue((int)(playTime / 600.0) % 6);
            hudTimeGlobal[4].SetDigitValue((int)(playTime / 60.0) % 10);
            hudTimeGlobal[5].SetDigitValue((int)(playTime / 10.0) % 6);
            hudTimeGlobal[6].SetDigitValue((int)(playTime) % 10);
            hudTimeGlobal[7].SetDigitValue((int)(playTime * 10.0) % 10);
            hudTimeGlobal[8].SetDigitValue((int)(playTime * 100.0) % 10);
        }

		//Crystals digit removing
        hudCrystals[0].SetDigitValue(targetPlayer.totalCrystals / 1000);
        // The thousands digit's own value picks the layout. At 1000 crystals or more, it moves
        // into view and the icon shifts to x 323; below that, the digit goes back to y 1031 and
        // the icon sits at 335.
        Vector3 hudCrystalLastDigitPos = hudCrystalLastDigit.transform.localPosition;
        Vector3 hudCrystalIconPos = hudCrystalIcon.transform.localPosition;
        if (hudCrystals[0].digitValue > 0)
        {
            //Show first digit and shift second left
            hudCrystalLastDigit.transform.localPosition = new Vector3(hudCrystalLastDigitPos.x, -31f, hudCrystalLastDigitPos.z);
            hudCrystalIcon.transform.localPosition = new Vector3(337f - 14f + 0f, hudCrystalIconPos.y, hudCrystalIconPos.z);
        }
        else
        {
            //Hide first digit and shift second right
            hudCrystalLastDigit.transform.localPosition = new Vector3(hudCrystalLastDigitPos.x, 1000f + 31f, hudCrystalLastDigitPos.z);
            hudCrystalIcon.transform.localPosition = new Vector3(337f - 2f + 0f, hudCrystalIconPos.y, hudCrystalIconPos.z);
        }

        // For example, 1234 crystals gives the hundreds, tens and ones digits 2, 3 and 4, with 1
        // in the thousands digit.
        hudCrystals[1].SetDigitValue(targetPlayer.totalCrystals / 100 % 10);
        hudCrystals[2].SetDigitValue(targetPlayer.totalCrystals / 10 % 10);
        hudCrystals[3].SetDigitValue(targetPlayer.totalCrystals / 1 % 10);

        // The bar shrinks as crystals approach the next extra life. For example, with a cost of
        // 300 and 75 crystals, x is 225 / 300 = 0.75.
        hudCrystalBar.transform.localScale = new Vector3((float)(targetPlayer.extraLifeCost - targetPlayer.crystals) / (float)(targetPlayer.extraLifeCost), 1, 1);

        //Hud energy

        hudEnergyBarScale.x = Mathf.Min(targetPlayer.energy * 0.01f, 1f);
        // Energy 50 gives a bar scale of 0.5, and any energy from 100 up fills it at 1.
        energyBarGraphic.transform.localScale = hudEnergyBarScale;

        //Bonus Bar
        if (targetPlayer.bonusBarTimer <= 0)
        {
            // A zero scale hides the bonus icon and bar without deactivating them.
            bonusIconGraphic.transform.localScale = new Vector3(0f, 0f, 0f);
            bonusBarGraphic.transform.localScale = new Vector3(0f, 0f, 0f);
        }
        else
        {
            bonusIconGraphic.transform.localScale = new Vector3(1, 1, 1);
            // The bar length is the bonus timer × 0.01 with no upper clamp, so a timer of 100
            // gives full width.
            hudBonusBarScale.x = targetPlayer.bonusBarTimer * 0.01f;
            bonusBarGraphic.transform.localScale = hudBonusBarScale;
        }
		
        // Shield values are copied here and drawn in the shield loop further down.
        hudShieldID = targetPlayer.shieldID;
        hudShieldHealth = targetPlayer.shieldHealth;

		
		//Hud Animations
		if(FPStage.state != FPStageState.STATE_PAUSED)
		{
			// Animations and the HUD position are frozen while the stage is paused, and the HUD is
			// moved out of view instead.
			if (targetPlayer.energy >= 100)
			{
				// Blink cute faces on icon
				if (isEnergyFull == false)
				{
					isEnergyFull = true;
					energyBlinkTimer = 0f;
				}
				// On first reaching full energy the timer restarts at 0 and climbs 0.25 per unit
				// to a cap of 4. The face runs through frames 2 to 6 and then holds on 6.
				energyBlinkTimer = Mathf.Min(energyBlinkTimer + 0.25f * FPStage.deltaTime, 4f);
				hudEnergy[0].SetDigitValue(2 + (int)energyBlinkTimer);
			}
			else
			{
				// Reset the icon back to neutral
				isEnergyFull = false;
				// Below full energy the timer cycles modulo 4 at 0.1 per unit. Its whole part
				// modulo 2 alternates frames 0 and 1 every 10 units.
				hudEnergy[0].SetDigitValue((int)energyBlinkTimer % 2);
				energyBlinkTimer = (energyBlinkTimer + 0.1f * FPStage.deltaTime) % 4;
			}

			
			//LIFEICON blink
			lifeIconBlinkTimer += 0.5f * FPStage.deltaTime;
			// After a blink, a random pause of 60 to 150 units follows, because the timer restarts
			// that far below 0 and climbs 0.5 per unit.
			if (lifeIconBlinkTimer >= 6)
			{
				lifeIconBlinkTimer = UnityEngine.Random.Range(-150f, -60f);
			}
			switch (targetPlayer.characterID)
			{
				case FPCharacterID.LILAC:
					// C# remainder keeps the sign, so a negative timer gives 0 or a negative
					// value, and Max pins it to the character's base frame. From 0 to 6 the frames
					// run base, +1, +2, base, +1, +2, each lasting 2 units.
					hudLifeIcon[0].SetDigitValue(Mathf.Max(0, (int)lifeIconBlinkTimer % 3));
					break;
				case FPCharacterID.CAROL:
					hudLifeIcon[0].SetDigitValue(Mathf.Max(3, 3 + (int)lifeIconBlinkTimer % 3));
					break;
				case FPCharacterID.BIKECAROL:
					hudLifeIcon[0].SetDigitValue(Mathf.Max(3, 3 + (int)lifeIconBlinkTimer % 3));
					break;
				case FPCharacterID.MILLA:
					hudLifeIcon[0].SetDigitValue(Mathf.Max(6, 6 + (int)lifeIconBlinkTimer % 3));
					break;
				case FPCharacterID.NEERA:
					hudLifeIcon[0].SetDigitValue(Mathf.Max(9, 9 + (int)lifeIconBlinkTimer % 3));
					break;
			}
			
			//MOTORCYCLE
			if (targetPlayer.characterID == FPCharacterID.CAROL && targetPlayer.hasSpecialItem)
			{
				// Carol with the special item shows bike frame 2, and Lilac with it shows frame 1.
				// Every other case hides the renderer.
				hudBike[0].GetRenderer(false).enabled = true;
				hudBike[0].SetDigitValue(2);
			}
			else if (targetPlayer.characterID == FPCharacterID.LILAC && targetPlayer.hasSpecialItem)
			{
				hudBike[0].GetRenderer(false).enabled = true;
				hudBike[0].SetDigitValue(1);
			}
			else
			{
				hudBike[0].GetRenderer(false).enabled = false;
			}

            //Update position
            transform.position = hudPosition;
		}
		else
		{
            // The HUD is parked at (1000, 1000), overriding any position set by the slide states
            // earlier this frame.
            transform.position = new Vector2(1000,1000);
		}

		// Only the ones digit is shown, so 12 lives displays as 2.
		hudLives[0].SetDigitValue(targetPlayer.lives%10);

        // The big hand turns 3.6° per unit of milliSeconds, one full turn per 100 units. The
        // little hand turns 6° per second, one full turn per minute.
        clockBigHand.transform.rotation = Quaternion.Euler(0f, 0f, FPStage.currentStage.milliSeconds * -3.6f);
        clockLittleHand.transform.rotation = Quaternion.Euler(0f, 0f, FPStage.currentStage.seconds * -6.0f);

        int digit;
        for (int i = 0; i < maxPetals; i++)
        {
            // Each petal covers ten tenths of health, capped at 10 from above. For example,
            // hudHealth 2.5 gives petal digits 10, 10, 5 and -5 for indices 0 to 3.
            digit = (int)(hudHealth * 10f) - i * 10;
            if (digit > 10) digit = 10;
            hudLifePetals[i].SetDigitValue(digit);
            hudLifePetals[i].transform.position = new Vector3(hudLifePetals[i].transform.position.x, hudLifePetals[i].transform.position.y, hudLifePetals[i].transform.position.z);
            // While displayed health is still easing, every petal gets the flash material once and
            // shakes by up to 2 units around its rest height.
            if (hudHealth != targetPlayer.health)
            {
                if(isHudPetalFlashing[i] == false)
                {
                    isHudPetalFlashing[i] = true;
                    hudLifePetals[i].GetComponentInParent<Renderer>().material = FPResources.material[FPResources.MATERIAL_FLASH_UI];
                }
                // Rest height is -31 offset by hudPosition.y, so the shake follows the HUD while
                // it slides.
                hudLifePetals[i].transform.position = new Vector3(hudLifePetals[i].transform.position.x, -31f + UnityEngine.Random.Range(-2f,2f) + hudPosition.y, hudLifePetals[i].transform.position.z);
            }
            else if (isHudPetalFlashing[i])
            {
                // On the first frame after easing ends, only the material is restored. The rest
                // position is set on the following frame by the last branch.
                isHudPetalFlashing[i] = false;
                hudLifePetals[i].GetComponentInParent<Renderer>().material = FPResources.material[FPResources.MATERIAL_DEFAULT];
            }
            else
            {
                hudLifePetals[i].transform.position = new Vector3(hudLifePetals[i].transform.position.x, -31f + hudPosition.y, hudLifePetals[i].transform.position.z);
            }

        }

        for(int i = 0; i < maxShields; i++)
        {
            // Slots at or beyond the shield's health show frame 5, and the rest show the shield's
            // ID frame. For example, shieldHealth 3 draws slots 0 to 2 with shieldID and all later
            // slots as 5.
            if (i > hudShieldHealth - 1)
            {
                hudShields[i].SetDigitValue(5);
            }
            else
            {
                hudShields[i].SetDigitValue(hudShieldID);
            }
        }

        //Checkpoint
        if (FPStage.checkpointHudUpdate)
        {
            // The stage's flag is cleared here, so each checkpoint raises the text and plays the
            // sound once.
            FPStage.checkpointHudUpdate = false;
            showCheckpointText = true;
            // The appended time uses the same formula as stageTime above, which
            // FPStage.TimeToString turns into text.
            checkpointText.textMesh.text = checkpointText.paragraph[0]+"\n"+FPStage.TimeToString(FPStage.currentStage.milliSeconds + FPStage.currentStage.seconds * 100 + FPStage.currentStage.minutes * 6000);
            FPAudio.PlaySfx(FPAudio.SFX_CHECKPOINT);
        }

        if (showCheckpointText)
        {
            // The text rises 6 per unit and is clamped between 8 below and 64 above the negative
            // camera half-height.
            checkpointText.transform.position = new Vector3(
                checkpointText.transform.position.x,
                Mathf.Max(-FPCamera.stageCamera.ySize - 8f, Mathf.Min(checkpointText.transform.position.y + 6 * FPStage.deltaTime, -FPCamera.stageCamera.ySize + 64)),
                checkpointText.transform.position.z);
            checkpointTimer += FPStage.deltaTime;
            if (checkpointTimer > 120) showCheckpointText = false;
        }
        else if (checkpointText.transform.position.y > -FPCamera.stageCamera.ySize - 64f)
        {
            checkpointText.transform.position = new Vector3(
                checkpointText.transform.position.x,
                Mathf.Max(-FPCamera.stageCamera.ySize - 64f, checkpointText.transform.position.y - 6 * FPStage.deltaTime),
                checkpointText.transform.position.z);
            checkpointTimer = 0;
        }
        //Water meter
        if (targetPlayer.targetWaterSurface != null)
        {
            // The clamp snaps a parked meter at -160 straight to -32, then it slides right at 6
            // per unit and stops at 40.
            hudWaterMeter.transform.position = new Vector3(
                Mathf.Max(-32f, Mathf.Min(hudWaterMeter.transform.position.x + 6 * FPStage.deltaTime, 40)),
                hudWaterMeter.transform.position.y,
                hudWaterMeter.transform.position.z);

            // Frame 0 marks the meter as oxygen, and frame 1 below marks it as heat.
            hudWaterMeter.SetDigitValue(0);
            // The fill height is the oxygen level clamped to the range 0 to 1.
            waterMeterSprite.transform.localScale = new Vector3(1, Mathf.Max(0f, Mathf.Min(targetPlayer.oxygenLevel, 1f)), 1);
            // At a quarter or less oxygen, the fill blinks between cyan and dark blue, with green
            // at 0.9 or 0, on the same 11.25-unit cycle as the health flash.
            if (targetPlayer.oxygenLevel > 1f / 4f)
            {
                waterMeterSprite.color = new Color(0, .9f, 1f);
            }
            else
            {
                float blink2 = Mathf.Cos(Mathf.Deg2Rad * Mathf.Round(FPStage.platformTimer * 16.0f / 180.0f) * 180);
                waterMeterSprite.color = new Color(0, .45f + blink2 * .45f, 1f);
            }
        }
        else if (targetPlayer.heatLevel > 0)
        {
            hudWaterMeter.transform.position = new Vector3(
                Mathf.Max(-32f, Mathf.Min(hudWaterMeter.transform.position.x + 6 * FPStage.deltaTime, 40)),
                hudWaterMeter.transform.position.y,
                hudWaterMeter.transform.position.z);

            hudWaterMeter.SetDigitValue(1);
            waterMeterSprite.transform.localScale = new Vector3(1, Mathf.Max(0f, Mathf.Min(targetPlayer.heatLevel, 1f)), 1);
            // Below three quarters heat the fill blinks slowly, every 22.5 units, between green 1
            // and 0.5.
            if (targetPlayer.heatLevel < 3f / 4f)
            {
                float blink2 = Mathf.Cos(Mathf.Deg2Rad * Mathf.Round(FPStage.platformTimer * 8.0f / 180.0f) * 180);
                waterMeterSprite.color = new Color(1, 0.75f + blink2 * .25f, 0);
                heatWarning = 0;
            }
            else
            {
                float blink2 = Mathf.Cos(Mathf.Deg2Rad * Mathf.Round(FPStage.platformTimer * 16.0f / 180.0f) * 180);
                waterMeterSprite.color = new Color(1, .5f + blink2 * .5f, 0);
                // At high heat the sound repeats every 40 units while the player is not knocked
                // out. The cooldown counts down only on frames when it does not fire.
                if (targetPlayer.state != targetPlayer.State_KO && targetPlayer.state != targetPlayer.State_CrushKO && heatWarning <= 0)
                {
                    FPAudio.PlaySfx(FPAudio.SFX_HEAT);
                    heatWarning = 40;
                }
                else
                {
                    heatWarning -= FPStage.deltaTime;
                }
            }
        }
        else
        {
            // With neither water nor heat, the meter slides left at 6 per unit until it reaches x
            // -160.
            hudWaterMeter.transform.position = new Vector3(
                Mathf.Max(hudWaterMeter.transform.position.x - 6 * FPStage.deltaTime, -160f),
                hudWaterMeter.transform.position.y,
                hudWaterMeter.transform.position.z);

            waterMeterSprite.color = new Color(1,1,1);
        }


        //Guide
        if (FPSaveManager.showGuide > 0)
        {
            // SetActive is called only when the state differs, matching the panel handling above.
            if (!hudGuide.gameObject.activeSelf)
            {
                hudGuide.gameObject.SetActive(true);
            }
            // The guide moves twice as far as the HUD's y, so it leaves the screen faster during a
            // slide.
            hudGuide.transform.position = new Vector3(hudGuide.transform.position.x, -290f - hudPosition.y * 2, hudGuide.transform.position.z);

            GuideUpdate(targetPlayer);
        }
        else if (hudGuide.gameObject.activeSelf)
        {
            hudGuide.gameObject.SetActive(false);
        }

        //Button prompt
        if (targetPlayer.buttonPromptAction != string.Empty && FPStage.state != FPStageState.STATE_PAUSED)
        {
            // An empty action string, or a paused stage, sends both the prompt and the revive
            // panel to y 800.
            buttonPrompt.transform.position = targetPlayer.buttonPromptLocation;
            buttonPrompt.GetComponentInChildren<TextMesh>().text = targetPlayer.buttonPromptAction;
            if (targetPlayer.state == targetPlayer.State_KO)
            {
                buttonGraphicPrompt[0].gameObject.SetActive(false);
                buttonGraphicPrompt[1].gameObject.SetActive(false);
                buttonGraphicPrompt[2].gameObject.SetActive(false);
                buttonPrompt.transform.position = new Vector3(0f, 800f, 0f);
                // GetComponentsInChildren includes hudRevive's own component at index 0, so the
                // child digits used below start at index 1.
                FPHudDigit[] hudNum = hudRevive.GetComponentsInChildren<FPHudDigit>();
                hudRevive.transform.position = new Vector3(320f, -120, 0f);
                // The revive panel's own frame flips between 0 and 1 every 5 units of
                // recoveryTimer.
                hudRevive.SetDigitValue((int)(targetPlayer.recoveryTimer / 5f % 2));

                hudNum[1].SetDigitValue((int)targetPlayer.characterID);
                hudNum[2].SetDigitValue((int)(targetPlayer.lives));
                hudNum[3].SetDigitValue((int)targetPlayer.healthMax);
                // The base is half a heart. With p strong-revival potions it becomes 0.5 + 0.5p,
                // and the powerup or assistRevive gives 4. For example, 2 potions and healthMax 7
                // show 1, then (int)(1.5 / 7 × 10 + 1) = 3.
                float heartAmount = 1f / 2f;
                if (targetPlayer.potions[FPSaveManager.POTION_STRONG_REVIVALS] > 0)
                {
                    heartAmount = 2f / 4f + targetPlayer.potions[FPSaveManager.POTION_STRONG_REVIVALS] * 2f / 4f;
                }
                else if (targetPlayer.IsPowerupActive(FPPowerup.STRONG_REVIVALS) || FPSaveManager.assistRevive == 1)
                {
                    heartAmount = 4f;
                }
                heartAmount = Mathf.Min(heartAmount, targetPlayer.healthMax);
                hudNum[4].SetDigitValue((int)heartAmount);
                hudNum[5].SetDigitValue((int)(heartAmount / targetPlayer.healthMax * 10f + 1f));
            }
            else
            {
                hudRevive.transform.position = new Vector3(0f, 800f, 0f);
                // "Move" shows the UP and DOWN buttons, "Launch" shows only ATTACK, and "Exit" and
                // every other action show only UP.
                if (targetPlayer.buttonPromptAction == "Move")
                {
                    buttonGraphicPrompt[0].gameObject.SetActive(true);
                    buttonGraphicPrompt[1].gameObject.SetActive(false);
                    buttonGraphicPrompt[2].gameObject.SetActive(true);
                }
                else if (targetPlayer.buttonPromptAction == "Exit")
                {
                    buttonGraphicPrompt[0].gameObject.SetActive(true);
                    buttonGraphicPrompt[1].gameObject.SetActive(false);
                    buttonGraphicPrompt[2].gameObject.SetActive(false);
                }
                else if (targetPlayer.buttonPromptAction == "Launch")
                {
                    buttonGraphicPrompt[0].gameObject.SetActive(false);
                    buttonGraphicPrompt[1].gameObject.SetActive(true);
                    buttonGraphicPrompt[2].gameObject.SetActive(false);
                }
                else
                {
                    buttonGraphicPrompt[0].gameObject.SetActive(true);
                    buttonGraphicPrompt[1].gameObject.SetActive(false);
                    buttonGraphicPrompt[2].gameObject.SetActive(false);
                }
            }
        }
        else
        {
            buttonPrompt.transform.position = new Vector3(0f, 800f, 0f);
            hudRevive.transform.position = new Vector3(0f, 800f, 0f);
        }

        //Check normal
        if (targetPlayer.state != targetPlayer.State_Ball_Inert)
        {
            // Cleared here and set again just below in the same frame, so a KO state always ends
            // the frame with isDead true.
            isDead = false;
        }

        //Check dead
        if (targetPlayer.state == targetPlayer.State_KO || targetPlayer.state == targetPlayer.State_CrushKO || targetPlayer.state == targetPlayer.State_Defeat)
        {
            isDead = true;
        }

        //Fade music on dead
        if (isDead && targetPlayer.genericTimer < 250 && targetPlayer.recoveryTimer >= 150f)
        {
            // Raising genericTimer to 250 makes the condition above false on later frames, so this
            // death handling runs once per death unless player code lowers the timer again.
            targetPlayer.genericTimer = 250f;
            targetPlayer.nextAttack = 0;
            FPStage.timeEnabled = false;
            FPAudio.FadeMusic();

            if (FPStage.currentStage.showRetryMenu)
            {
                // With a retry menu, the stage and its sound effects are stopped and the menu
                // object is spawned.
                FPStage.SetStageRunning(false, false);
                FPAudio.PauseSfx();
                Instantiate(pfHudRetry.gameObject);
                // Detached so the game-over text no longer moves with the HUD, including the jump
                // to (1000, 1000) while paused.
                gameOverText.transform.parent = null;
            }
            else
            {
                // Looks up a scene object by the exact name "Screen Transition" and configures a
                // black wipe at speed 48.
                FPScreenTransition transition = GameObject.Find("Screen Transition").GetComponent<FPScreenTransition>();
                transition.transitionType = FPTransitionTypes.WIPE;
                transition.transitionSpeed = 48f;
                // With lives left, or during the final boss of a final-boss stage, the current
                // scene reloads.
                if (targetPlayer.lives > 0 || (FPStage.currentStage.finalBossStage && FPStage.onFinalBoss))
                {
                    transition.sceneToLoad = SceneManager.GetActiveScene().name;
                    if (!FPStage.checkpointEnabled)
                    {
                        FPStage.checkpointFaceLeft = false;
                        FPStage.checkpointPos = new Vector2(0, 0);
                    }
                }
                else
                {
                    // With no lives left, the main menu loads, and menuToLoad is set to 4 in demo
                    // mode or 1 otherwise.
                    transition.sceneToLoad = "MainMenu";
                    if (FPSaveManager.demoMode)
                        FPSaveManager.menuToLoad = 4;
                    else
                        FPSaveManager.menuToLoad = 1;
                }
                transition.SetTransitionColor(0f, 0f, 0f);
                transition.BeginTransition();
                FPAudio.PlayMenuSfx(FPAudio.SFX_NEXT);
            }

            if (FPSaveManager.assistRevive != 1)
            {
                // Lives are lowered after the scene choice. For example, 1 life reloads the stage
                // and leaves 0 lives, and the byte cast is floored at 0.
                targetPlayer.lives = (byte)Mathf.Max(targetPlayer.lives - 1, 0);
            }
            // The KO is recorded on the current save after the lives change.
            FPSaveManager.currentSave.Local_KO();
        }
        if (isDead)
        {
			// Game over shows once recovery has dropped below 150 with no lives left, or at once
			// in the Defeat state.
			if (((targetPlayer.recoveryTimer < 150f && targetPlayer.genericTimer >= -1 && targetPlayer.lives <= 0) || targetPlayer.state == targetPlayer.State_Defeat))
            {
				// BlockGameOver sets recoveryTimer to -9999, and this return then ends LateUpdate
				// for the frame before the text is shown.
				if (targetPlayer.recoveryTimer <= -9990) return;
                gameOverText.gameObject.SetActive(true);
                gameOverText.SetDigitValue(0);
                gameOverTimer = 0f;
                // The x position moves a tenth of the way to 320 each frame. For example, 1000
                // goes to (9000 + 320) / 10 = 932.
                gameOverText.transform.position = new Vector3((gameOverText.transform.position.x * 9 + 320) * 0.1f, gameOverText.transform.position.y, gameOverText.transform.position.z);
            }
        }
        if ((!isDead || targetPlayer.lives > 0) && gameOverText.gameObject.activeSelf && enableNoDeathFailures == false)
        {
            // Leaving starts when the player is no longer dead or has lives again. The text
            // switches to frame 1 and waits 60 units before sliding right.
            gameOverText.SetDigitValue(1);

            float speed = 16;
            if (gameOverTimer == 0)
            {
                // Time and music resume on the first leaving frame only, which the zero
                // gameOverTimer marks.
                FPStage.timeEnabled = true;
                FPAudio.PlayMusic();
            }
            gameOverTimer += FPStage.deltaTime;
            if (gameOverTimer < 60) speed = 0;
            gameOverText.transform.position = new Vector3(Mathf.Min(gameOverText.transform.position.x + speed * FPStage.deltaTime, 1000f), gameOverText.transform.position.y, gameOverText.transform.position.z);

            if (gameOverText.transform.position.x >= 1000f)
            {
                // At x 1000 the text is deactivated and the timer reset, so a later game over
                // starts cleanly.
                gameOverText.gameObject.SetActive(false);
                gameOverTimer = 0f;
            }
        }
    }

    /// <summary>
    /// Hides the game-over text and sets recoveryTimer to -9999. The -9990 check in LateUpdate then
    /// skips showing it again while that value holds.
    /// </summary>
    public void BlockGameOver()
    {
        gameOverText.gameObject.SetActive(false);
        targetPlayer.recoveryTimer = -9999;
    }

	/// <summary>
	/// Builds the four guide lines in the order Jump, Attack, Special, Guard. The defaults are kept
	/// unless the player's character, state and held input pick a move, and non-empty custom
	/// strings on the player replace each line at the end. The tags in the strings are passed to
	/// the SuperTextMesh component unchanged.
	/// </summary>
	void GuideUpdate(FPPlayer player)
	{
        if (player == null)
        {
            return;
        }

        string[] guideString = new string[4];
        guideString[0] = "Jump";
        guideString[1] = "Attack";
        guideString[2] = "<c=energy>Special</c>";
        guideString[3] = "Guard";
		
		// Any KO state blanks all four lines, but custom display strings below can still replace
		// them.
		if (player.state == player.State_KO ||
		    player.state == player.State_CrushKO)
		{
			guideString[0] = "-";
			guideString[1] = "-";
			guideString[2] = "-";
			guideString[3] = "-";
		}
		else
		{
			switch (player.characterID)
			{
	            // LILAC -------------------------------------------------------
	            case FPCharacterID.LILAC:
					// In the air and off a ladder, the jump line shows the air move until
					// jumpAbilityFlag is set, then a dash.
					if (!player.onGround && player.state != player.State_LadderClimb)
					{
						if (!player.jumpAbilityFlag)
						{
							guideString[0] = "Dragon Cyclone";
						}
						else
						{
							guideString[0] = "-";
						}
					}
					guideString[1] = "Hair Whip";
					// Directional attack names are skipped on ladders, grind rails and in every
					// ball state, which leaves "Hair Whip".
					if (player.state != player.State_LadderClimb && 
						player.state != player.State_GrindRail && 
						player.state != player.State_Ball && 
						player.state != player.State_Ball_Physics && 
						player.state != player.State_Ball_Vulnerable)
					{
						if (player.input.down && !player.input.up)
						{
							// Holding down on the ground while stationary keeps "Hair Whip". Only
							// ground movement or being airborne changes the line.
							if (player.onGround && player.groundVel != 0)
							{
								guideString[1] = "Dragon Cyclone";
							}
							else if (!player.onGround)
							{
								guideString[1] = "Dive Kick";
							}
						}
						// Checked after the down case, so holding up without down overrides it,
						// unless the cyclone state is active or jumpAbilityFlag is set.
						if (player.input.up && !player.input.down && 
                            player.state != player.State_Lilac_Cyclone && 
                            !player.jumpAbilityFlag)
						{
							guideString[1] = "Rising Slash";
						}

						if (player.energy >= 100f)
						{
							guideString[2] = "<c=energy>Dragon Boost</c>";
						}
					}
					// Full energy leaves the special line as set above: Dragon Boost outside the
					// excluded states, or the "Special" default within them.
					if (player.energy >= 100f)
					{

					}
					else if (player.state == player.State_Lilac_DragonBoostPt2)
					{
						guideString[2] = "<w>Boost Breaker</w>";
					}
					else
					{
						guideString[2] = "-";
					}
					// The guard line changes only while already guarding.
					if (player.state == player.State_Guard)
					{
						guideString[3] = "<w>Blink Dash</w>";
					}
					break;
				case FPCharacterID.CAROL:
					// Wall clinging also keeps the default jump line, in addition to ladder
					// climbing and being on the ground.
					if (!player.onGround && player.state != player.State_LadderClimb && player.state != player.State_Carol_Wall)
					{
						if (!player.jumpAbilityFlag)
						{
							guideString[0] = "Pounce";
						}
						else
						{
							guideString[0] = "-";
						}
					}
					guideString[1] = "Punch";
					// Unlike Lilac, grind rails are not excluded here, so directional attacks and
					// the guard line still show there.
					if (player.state != player.State_LadderClimb &&  
						player.state != player.State_Ball && 
						player.state != player.State_Ball_Physics && 
						player.state != player.State_Ball_Vulnerable)
					{
						if (player.input.down && !player.input.up)
						{
							if (player.state == player.State_Crouching ||
							    (player.onGround && player.groundVel == 0))
							{
								guideString[1] = "Punch";
							}
							else
							{
								guideString[1] = "Low Kick";
							}
						}	
						if (player.currentAnimation == "Pounce" || player.currentAnimation == "Rolling")
						{
							guideString[1] = "<w>Wild Claw</w>";
						}
						// This check runs last, so holding up overrides both Low Kick and Wild
						// Claw.
						if (player.input.up && !player.input.down)
						{
							guideString[1] = "High Kick";
						}
						
					}
					else
					{
						// On a ladder or in a ball state the guard line becomes a dash.
						guideString[3] = "-";
					}
					if (player.state != player.State_LadderClimb &&
						player.state != player.State_GrindRail && 
						player.state != player.State_Ball && 
						player.state != player.State_Ball_Physics && 
						player.state != player.State_Ball_Vulnerable && 
						player.state != player.State_Carol_Wall && 
						player.energy >= 100f)
					{
                        guideString[2] = "<c=energy>Jump Disc</c>";
					}
					else
					{
						guideString[2] = "-";
					}

                    // A possible warp replaces the special line whatever energy says. Only then
                    // does the special item turn the guard line into Motorcycle.
                    if (player.canWarp)
                    {
                        guideString[2] = "<w>Jump Disc Warp</w>";
                        if (player.hasSpecialItem)
                        {
                            guideString[3] = "<w>Motorcycle</w>";
                        }
                    }
					break;
					
				case FPCharacterID.BIKECAROL:
					// Same jump-line rule as Carol, with Backflip as the air move.
					if (!player.onGround && player.state != player.State_LadderClimb && player.state != player.State_Carol_Wall)
					{
						if (!player.jumpAbilityFlag)
						{
							guideString[0] = "Backflip";
						}
						else
						{
							guideString[0] = "-";
						}
					}
					guideString[1] = "Punch";
					if (player.state != player.State_LadderClimb &&  
						player.state != player.State_Ball && 
						player.state != player.State_Ball_Physics && 
						player.state != player.State_Ball_Vulnerable)
					{
						if (player.input.down && !player.input.up)
						{
							guideString[1] = "Frontflip";
						}	
						if (player.currentAnimation == "Pounce" || player.currentAnimation == "Rolling")
						{
							guideString[1] = "<w>Wild Claw</w>";
						}
						if (player.input.up && !player.input.down)
						{
							guideString[1] = "Backflip";
						}
						if (player.energy >= 100f)
						{
							if (player.state != player.State_Carol_Wall)
							{
								guideString[2] = "<c=energy>Bike Throw</c>";
							}
							else
							{
								guideString[2] = "-";
							}
						}
					}
					// Full energy keeps the line chosen above. Below full energy, a possible warp
					// shows the warp, and otherwise a dash.
					if (player.energy >= 100f)
					{

					}
					else if (player.canWarp)
					{
						guideString[2] = "<w>Jump Disc Warp</w>";
					}
					else
					{
						guideString[2] = "-";
					}
					// The bike's guard line is fixed, but a custom display string can still
					// replace it.
					guideString[3] = "Nitro Boost";
					break;
				case FPCharacterID.MILLA:
					// Float depends on energy rather than on a flag: it shows a dash at zero
					// energy or below.
					if (!player.onGround && player.state != player.State_LadderClimb)
					{
						if (player.energy <= 0)
						{
							guideString[0] = "-";
						}
						else
						{
							guideString[0] = "Float";
						}
					}
                    // Cube energy takes priority. After that, slow ground movement under 4 picks
                    // Dig or Melee, and anything faster or airborne picks Vortex.
                    if (player.millaCubeEnergy > 0f)
                    {
                        guideString[1] = "<c=energy>Super Burst</c>";
                    }
                    else if (player.onGround && (Mathf.Abs(player.groundVel) < 4f))
                    {
                        if (player.state == player.State_Crouching || player.state == player.State_Milla_Dig)
                        {
                            guideString[1] = "Dig";
                        }
                        else
                        {
                            guideString[1] = "Melee";
                        }
                    }
                    else
					{
						guideString[1] = "Vortex";
					}
					// The special line needs the usual state exclusions, and cube energy switches
					// it to the cube move.
					if (player.state != player.State_LadderClimb &&
						player.state != player.State_GrindRail && 
						player.state != player.State_Ball && 
						player.state != player.State_Ball_Physics && 
						player.state != player.State_Ball_Vulnerable)
					{
                        if (player.millaCubeEnergy > 0f)
                        {
                            guideString[2] = "<c=energy>Cube Blaster</c>";
                        }
                        else
                        {
                            guideString[2] = "Shield Burst";
                        }
					}
					else
					{
						guideString[2] = "-";
					}
					// Guard is blanked on ladders and in ball states but still shown on grind
					// rails.
					if (player.state != player.State_LadderClimb &&
						player.state != player.State_Ball && 
						player.state != player.State_Ball_Physics && 
						player.state != player.State_Ball_Vulnerable)
					{
                        guideString[3] = "Phantom Cube";
					}
					else
					{
						guideString[3] = "-";
					}
					break;
	            case FPCharacterID.NEERA:
					// The jump line is blocked by jumpAbilityFlag and also during the second part
					// of the neutral attack.
					if (!player.onGround && player.state != player.State_LadderClimb)
					{
						if (!player.jumpAbilityFlag && player.state != player.State_Neera_AttackNeutralPt2)
						{
							guideString[0] = "Double Jump";
						}
						else
						{
							guideString[0] = "-";
						}
					}

					// During the neutral attack the held direction picks the follow-up, with down
					// tested first, then up, then left or right, and Sniper Drive when nothing is
					// held.
					if (player.state == player.State_Neera_AttackNeutral)
					{
						if (player.input.down)
						{
							guideString[1] = "Hammer Drive";
						}
						else if (player.input.up)
						{
							guideString[1] = "Baton Drive";
						}
						else if (player.input.right || player.input.left)
						{
							guideString[1] = "Spear Drive";
						}
						else
						{
							guideString[1] = "Sniper Drive";
						}
					}
					else if (player.state == player.State_Neera_AttackNeutralPt2)
					{
						guideString[1] = "Sniper Drive";
					}
					else
                    if (player.input.down)
                    {
                        // Holding down shows Sniper Drive only once the crouch animation has
                        // reached its "Crouching_Loop" state on layer 0, and Hammer Drive before
                        // that.
                        if (player.state == player.State_Crouching &&
                            player.animator.GetCurrentAnimatorStateInfo(0).IsName("Crouching_Loop"))
                        {
                            guideString[1] = "Sniper Drive";
                        }
                        else
                        {
                            guideString[1] = "Hammer Drive";
                        }
                    }
                    else
					if (player.input.up)
					{
						guideString[1] = "Baton Drive";
					}
					if (player.state != player.State_LadderClimb && 
						player.state != player.State_GrindRail && 
						player.state != player.State_Ball && 
						player.state != player.State_Ball_Physics && 
						player.state != player.State_Ball_Vulnerable)
					{
						// The special moves show at full energy or while the current recovery rate
						// is negative. The held direction picks the move: down, then up, then the
						// default.
						if (player.energy >= 100 || player.energyRecoverRateCurrent < 0.0f)
						{
							if (player.input.down)
							{
								guideString[2] = "<c=energy>Spike Trap</c>";
							}
							else if (player.input.up)
							{
								guideString[2] = "<c=energy>Tundra Ray</c>";
							}
							else
							{
								guideString[2] = "<c=energy>Ice Lasso</c>";
							}
						}
						else
						{
							guideString[2] = "-";
						}
					}
					else
					{
						guideString[2] = "-";
					}
					if (player.state != player.State_LadderClimb &&
						player.state != player.State_Ball && 
						player.state != player.State_Ball_Physics && 
						player.state != player.State_Ball_Vulnerable)
					{
						// Outside the excluded states, Focus shows only at full energy. Below that
						// the default "Guard" stays.
						if (player.energy >= 100)
						{
							guideString[3] = "<c=energy>Focus</c>";
						}
					}
					else
					{
						guideString[3] = "-";
					}
					break;
			}
		}
        //Display custom strings
        if (player.displayMoveJump != string.Empty)
        {
            // These checks run after all character logic, so a non-empty custom string replaces
            // its line even over the KO dashes.
            guideString[0] = player.displayMoveJump;
        }
        if (player.displayMoveAttack != string.Empty)
        {
            guideString[1] = player.displayMoveAttack;
        }
        if (player.displayMoveSpecial != string.Empty)
        {
            guideString[2] = player.displayMoveSpecial;
        }
        if (player.displayMoveGuard != string.Empty)
        {
            guideString[3] = player.displayMoveGuard;
        }

        // The four lines are joined with newlines so they line up with the four button icons
        // created in Start.
        hudGuide.text = guideString[0] + "\n" + guideString[1] + "\n" + guideString[2] + "\n" + guideString[3];
	}
}
