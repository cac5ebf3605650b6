/*
 * A Unity menu that trades collected items for gold gems. Start applies the debug totals, shows
 * the optional rows the player owns items for, centres the visible rows and builds a pool of
 * particle sprites. Each frame Update polls menu input and calls the current state delegate.
 * State_Main handles navigation, refused trades and confirmation. State_Exchange counts the item
 * display down while particles spiral into particleSource, then grants one gem and returns to
 * State_Main. State_Exit slides the menu away and destroys it. The last option is the exit row,
 * and UpdateMenuPosition is shared by the first two states.
 */
using UnityEngine;

public class MenuExchange : MonoBehaviour
{
    public FPObjectState state;

    [Header("Prefabs")]
    public MenuCursor cursor;
    public MenuOption[] menuOptions;
    public MenuText[] itemCounter;
    public MenuText goldGemCounter;
    /// <summary>
    /// Cost of one trade per row, using the same index as menuOptions and itemCounter for rows 0 to
    /// 4.
    /// </summary>
    public int[] itemRequirements;
    public SpriteRenderer pfParticle;
    public Sprite[] particleSprites;
    public Transform particleSource;
    public AudioClip sfxGoldGemSpawn;
    public AudioClip sfxGoldGem;
    [Header("Debug")]
    public bool debug;
    public int debugCrystals;
    public int debugCores;
    public int debugTiks;
    public int debugShades;
    public int debugFlowers;

    /// <summary>
    /// Index into menuOptions, where buttonCount - 1 is the exit row.
    /// </summary>
    [HideInInspector()] public int menuSelection;
    private int buttonCount;
    /// <summary>
    /// Reused by each state: a confirm cooldown in State_Main, the particles' remaining radius in
    /// State_Exchange, and elapsed time before destruction in State_Exit.
    /// </summary>
    private float genericTimer;
    private float flashTimer;
    /// <summary>
    /// Set to the item count from before the trade, so it can both restore a cancelled trade and
    /// start the count-down display.
    /// </summary>
    private int displayedCount;
    private int tallyTimer;
    private int moneyPool;
    private SpriteRenderer[] particles;
    /// <summary>
    /// Starting particle radius; genericTimer drops 3 per deltaTime unit, so the spiral lasts about
    /// 67 units.
    /// </summary>
    private const float PARTICLE_DISTANCE = 200;

    /// <summary>
    /// Set only when a trade passes its requirement check; the TYPE values match menu rows 0 to 4.
    /// </summary>
    private int currentExchangeType;
    private const int TYPE_CRYSTAL = 0;
    private const int TYPE_CORE = 1;
    private const int TYPE_TIK = 2;
    private const int TYPE_SHADE = 3;
    private const int TYPE_FLOWER = 4;

    // Use this for initialization
    void Start()
    {
        // Overwrites the saved totals before anything below reads them.
        if (debug) {
            FPSaveManager.totalCrystals = debugCrystals;
            FPSaveManager.totalCores = debugCores;
            FPSaveManager.totalTiks = debugTiks;
            FPSaveManager.totalShades = debugShades;
            FPSaveManager.totalFlowers = debugFlowers;
        }
        buttonCount = menuOptions.Length;
        // Rows 2 to 4 are switched on only when at least one of that item is owned; other rows
        // keep the active state set in the scene.
        if (FPSaveManager.totalTiks > 0) {
            menuOptions[2].gameObject.SetActive(true);
        }
        if (FPSaveManager.totalShades > 0) {
            menuOptions[3].gameObject.SetActive(true);
        }
        if (FPSaveManager.totalFlowers > 0) {
            menuOptions[4].gameObject.SetActive(true);
        }
        // Only the first itemCounter.Length options are gathered, so options past that count keep
        // their position.
        MenuOption[] activeItems = new MenuOption[itemCounter.Length];
        int activeItemCount = 0;
        for (int i = 0; i < itemCounter.Length; i++) {
            if (menuOptions[i].gameObject.activeSelf) {
                activeItems[activeItemCount] = menuOptions[i];
                activeItemCount++;
            }
        }
        for (int i = 0; i < activeItemCount; i++) {
            if (activeItems[i] != null) {
                // Spaces visible rows 32 apart around their original centre: 3 rows get offsets
                // 32, 0 and -32; 5 rows get 64 down to -64. Both start and the transform shift, so
                // ResetMenuPosition restores this layout.
                float yOffset = ((activeItemCount - 1) * 16) - i * 32;
                activeItems[i].start.y += yOffset;
                activeItems[i].transform.localPosition += new Vector3(0, yOffset);
            }
        }

        // Fixed pool of 100, so a trade never shows more than 100 particles. Parenting to
        // particleSource makes the localPosition offsets relative to it.
        particles = new SpriteRenderer[100];
        for (int i = 0; i < particles.Length; i++) {
            particles[i] = Instantiate(pfParticle);
            particles[i].transform.parent = particleSource;
        }

        state = State_Main;
    }

    public void ResetMenuPosition()
    {
        for (int i = 0; i < buttonCount; i++) {
            float xPos = menuOptions[i].start.x;
            float yPos = menuOptions[i].start.y;
            float zPos = menuOptions[i].transform.position.z;
            menuOptions[i].transform.position = new Vector3(xPos, yPos, zPos);
        }
    }

    private void UpdateMenuPosition()
    {
        // Each frame y is scaled by (ease - 1) / ease, closing 1/ease of the gap to 0. At
        // frameScale 1, a y of 100 becomes 80, then 64.
        float ease = 5 * FPStage.frameScale;
        for (int i = 0; i < buttonCount; i++) {
            if (i == menuSelection) {
                // Places the cursor 32 units left of the selected option.
                cursor.transform.position = new Vector3(menuOptions[i].transform.position.x - 32, menuOptions[i].transform.position.y, menuOptions[i].transform.position.z);
                menuOptions[i].selected = true;
            }
            else {
                menuOptions[i].selected = false;
            }
        }
        transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y * (ease - 1.0f) / ease, transform.localPosition.z);
        // Counters are refreshed only in State_Main, so State_Exchange's own count-down text is
        // not overwritten. Rows 2 to 4 are written only while their count is above 0.
        if (state == State_Main) {
            //Handle money display
            goldGemCounter.textMesh.text = FPSaveManager.totalGoldGems.ToString();
            itemCounter[0].textMesh.text = FPSaveManager.totalCrystals.ToString() + "/" + itemRequirements[0];
            itemCounter[1].textMesh.text = FPSaveManager.totalCores.ToString() + "/" + itemRequirements[1];
            if (FPSaveManager.totalTiks > 0) {
                itemCounter[2].textMesh.text = FPSaveManager.totalTiks.ToString() + "/" + itemRequirements[2];
            }
            if (FPSaveManager.totalShades > 0) {
                itemCounter[3].textMesh.text = FPSaveManager.totalShades.ToString() + "/" + itemRequirements[3];
            }
            if (FPSaveManager.totalFlowers > 0) {
                itemCounter[4].textMesh.text = FPSaveManager.totalFlowers.ToString() + "/" + itemRequirements[4];
            }
        }
    }

    private void Update()
    {
        // Input is not polled while paused or exiting; the states read FPStage.menuInput.
        if (FPStage.state != FPStageState.STATE_PAUSED && state != State_Exit) {
            FPStage.UpdateMenuInput(false);
        }
        // No state runs until stage objects are registered.
        if (FPStage.objectsRegistered && state != null) {
            state();
        }
    }

    private void State_Main()
    {
        // While the flash runs, navigation and cancel are skipped by the else-if chain. Renderers
        // from index 1 on take the hit material and get the default back when the timer ends.
        if (flashTimer > 0) {
            Renderer[] renderers = itemCounter[menuSelection].GetComponentsInChildren<Renderer>();
            if (renderers != null) {
                for (int i = 1; i < renderers.Length; i++) {
                    renderers[i].material = FPResources.material[FPResources.MATERIAL_PLAYERHIT2];
                }
            }
            flashTimer -= FPStage.deltaTime;
            if (flashTimer <= 0 && renderers != null) {
                for (int i = 1; i < renderers.Length; i++) {
                    renderers[i].material = FPResources.material[FPResources.MATERIAL_DEFAULT];
                }
            }
        }
        else if (FPStage.menuInput.up) {
            // Wrapping below 0 goes straight to the last row without the skip loop. Otherwise each
            // pass steps one further past an inactive row. With rows 2 to 4 inactive and the exit
            // at 5, up from 5 goes to 4, 3, 2, then 1.
            menuSelection--;
            if (menuSelection < 0) {
                menuSelection += buttonCount;
            }
            else {
                for (int i = 0; i < menuOptions.Length; i++) {
                    if (!menuOptions[menuSelection].gameObject.activeSelf) {
                        menuSelection--;
                    }
                    if (menuSelection < 0) {
                        menuSelection += buttonCount;
                    }
                }
            }
            FPAudio.PlayMenuSfx(FPAudio.SFX_MOVE);
        }
        else if (FPStage.menuInput.down) {
            // Mirror of the up case: wrapping past the end lands on row 0 without checking whether
            // it is active.
            menuSelection++;
            if (menuSelection >= buttonCount) {
                menuSelection -= buttonCount;
            }
            else {
                for (int i = 0; i < menuOptions.Length; i++) {
                    if (!menuOptions[menuSelection].gameObject.activeSelf) {
                        menuSelection++;
                    }
                    if (menuSelection >= buttonCount) {
                        menuSelection -= buttonCount;
                    }
                }
            }
            FPAudio.PlayMenuSfx(FPAudio.SFX_MOVE);
        }
        else if (FPStage.menuInput.cancel) {
            // Cancel first jumps to the exit row and sets a 10-unit cooldown, so the same press
            // cannot also confirm. A cancel while already on the exit row falls through to the
            // exit branch below.
            if (menuSelection < buttonCount - 1) {
                menuSelection = buttonCount - 1;
                genericTimer = 10;
                FPAudio.PlayMenuSfx(FPAudio.SFX_MOVE);
            }
        }
        // While the cooldown runs, neither the trade nor the exit branch is reached.
        if (genericTimer > 0) {
            genericTimer -= FPStage.deltaTime;
        }
        else if (FPStage.menuInput.confirm && menuSelection < buttonCount - 1) {
            bool continueExchange = false;
            switch (menuSelection) {
                case 0:
                    // Each case follows one pattern: when the count meets the cost, record the
                    // prior count and subtract the cost; otherwise start a 15-unit flash and play
                    // the invalid sound.
                    if (FPSaveManager.totalCrystals >= itemRequirements[menuSelection]) {
                        continueExchange = true;
                        displayedCount = FPSaveManager.totalCrystals;
                        FPSaveManager.totalCrystals -= itemRequirements[menuSelection];
                        currentExchangeType = TYPE_CRYSTAL;
                    }
                    else {
                        flashTimer = 15;
                        FPAudio.PlaySfx(FPAudio.SFX_INVALID);
                    }
                    break;
                case 1:
                    if (FPSaveManager.totalCores >= itemRequirements[menuSelection]) {
                        continueExchange = true;
                        displayedCount = FPSaveManager.totalCores;
                        FPSaveManager.totalCores -= itemRequirements[menuSelection];
                        currentExchangeType = TYPE_CORE;
                    }
                    else {
                        flashTimer = 15;
                        FPAudio.PlaySfx(FPAudio.SFX_INVALID);
                    }
                    break;
                case 2:
                    if (FPSaveManager.totalTiks >= itemRequirements[menuSelection]) {
                        continueExchange = true;
                        displayedCount = FPSaveManager.totalTiks;
                        FPSaveManager.totalTiks -= itemRequirements[menuSelection];
                        currentExchangeType = TYPE_TIK;
                    }
                    else {
                        flashTimer = 15;
                        FPAudio.PlaySfx(FPAudio.SFX_INVALID);
                    }
                    break;
                case 3:
                    if (FPSaveManager.totalShades >= itemRequirements[menuSelection]) {
                        continueExchange = true;
                        displayedCount = FPSaveManager.totalShades;
                        FPSaveManager.totalShades -= itemRequirements[menuSelection];
                        currentExchangeType = TYPE_SHADE;
                    }
                    else {
                        flashTimer = 15;
                        FPAudio.PlaySfx(FPAudio.SFX_INVALID);
                    }
                    break;
                case 4:
                    if (FPSaveManager.totalFlowers >= itemRequirements[menuSelection]) {
                        continueExchange = true;
                        displayedCount = FPSaveManager.totalFlowers;
                        FPSaveManager.totalFlowers -= itemRequirements[menuSelection];
                        currentExchangeType = TYPE_FLOWER;
                    }
                    else {
                        flashTimer = 15;
                        FPAudio.PlaySfx(FPAudio.SFX_INVALID);
                    }
                    break;
            }
            // At 99 gems or more the trade is cancelled. This runs after the item has already been
            // subtracted in the cases above, so the count from before the trade is put back.
            if (FPSaveManager.totalGoldGems >= 99) {
                if (continueExchange) {
                    switch (currentExchangeType) {
                        case TYPE_CRYSTAL: FPSaveManager.totalCrystals = displayedCount; break;
                        case TYPE_CORE: FPSaveManager.totalCores = displayedCount; break;
                        case TYPE_TIK: FPSaveManager.totalTiks = displayedCount; break;
                        case TYPE_SHADE: FPSaveManager.totalShades = displayedCount; break;
                        case TYPE_FLOWER: FPSaveManager.totalFlowers = displayedCount; break;
                    }
                }
                continueExchange = false;
            }

            if (continueExchange) {
                // Starts the particles at full radius for State_Exchange to shrink.
                genericTimer = PARTICLE_DISTANCE;
                // displayedCount keeps the count from before the trade, and moneyPool is the count after it.
                // State_Exchange animates the display from one to the other.
                moneyPool = displayedCount - itemRequirements[menuSelection];
                // The row index doubles as the sprite index, so particleSprites must follow the
                // row order.
                SpawnParticles(menuSelection, itemRequirements[menuSelection]);
                cursor.optionSelected = true;
                state = State_Exchange;
                FPAudio.PlayMenuSfx(sfxGoldGemSpawn);
            }
        }
        else if (menuSelection == buttonCount - 1) {
            if (FPStage.menuInput.confirm || FPStage.menuInput.cancel) {
                FPAudio.PlayMenuSfx(FPAudio.SFX_SELECT);
                state = State_Exit;
            }
        }
        UpdateMenuPosition();
    }

    private void State_Exchange()
    {
        // A display below the target snaps straight to it.
        if (displayedCount < moneyPool) {
            displayedCount = moneyPool;
        }
        else if (displayedCount > moneyPool) {
            // Each frame removes a twentieth of the remaining gap, at least 1. Going from 100 to
            // 50, the first step is 2 (50 / 20), giving 98. Steps add to tallyTimer, which plays a
            // tally sound once it passes 5.
            int step = Mathf.Max((displayedCount - moneyPool) / 20, 1);
            displayedCount = Mathf.Max(displayedCount - step, moneyPool);
            tallyTimer += step;

            if (tallyTimer > 5) {
                tallyTimer = 0;
                FPAudio.PlaySfx(FPAudio.SFX_TALLY);
            }
        }
        itemCounter[menuSelection].textMesh.text = displayedCount.ToString() + "/" + itemRequirements[menuSelection];
        genericTimer -= 3 * FPStage.deltaTime;

        // Uses the same cap as SpawnParticles, so only the particles given sprites are moved.
        int particleAmount = Mathf.Min(itemRequirements[menuSelection], particles.Length);
        for (int i = 0; i < particleAmount; i++) {
            // distance grows from 0 to 200 as the radius shrinks. Alpha reaches 1 at distance 40.
            // The angle adds distance squared times 0.01, so the spin speeds up: 100 degrees at
            // distance 100, 400 at 200.
            float distance = -genericTimer + (PARTICLE_DISTANCE);
            particles[i].color = new Color(1.0f, 1.0f, 1.0f, distance * 0.025f);
            float spinFactor = distance * 0.01f;
            // Particles sit evenly 360 / particleAmount degrees apart on a circle of radius
            // genericTimer, which closes on particleSource.
            particles[i].transform.localPosition = new Vector3(Mathf.Sin(Mathf.Deg2Rad * ((distance * spinFactor) + (i * (360.0f / particleAmount)))) * genericTimer, Mathf.Cos(Mathf.Deg2Rad * ((distance * spinFactor) + (i * (360.0f / particleAmount)))) * genericTimer, 0);
            if (genericTimer <= 0) {
                // Moves finished particles far off screen to hide them.
                particles[i].transform.localPosition = new Vector3(-9999, 0, 0);
            }
        }

        // The gem is only added here, after the animation, and badge checks run only for crystal
        // and core trades.
        if (genericTimer <= 0) {
            FPStage.CreateStageObject(WhiteBurst.classID, particleSource.position.x, particleSource.position.y);
            genericTimer = 0;
            FPSaveManager.totalGoldGems++;
            state = State_Main;
            FPAudio.PlaySfx(sfxGoldGem);
            switch (currentExchangeType) {
                case TYPE_CRYSTAL:
                    FPSaveManager.BadgeCheck(FPSaveManager.BADGE_TRADEGEM);
                    break;
                case TYPE_CORE:
                    FPSaveManager.BadgeCheck(FPSaveManager.BADGE_TRADECORE);
                    break;
            }
        }

        UpdateMenuPosition();
    }

    public void State_Exit()
    {
        float ease = 5 * FPStage.frameScale;
        // Eases y toward -360 by 1/ease of the gap. At ease 5, a y of 0 becomes -72, then -129.6.
        transform.localPosition = new Vector3(transform.localPosition.x, (transform.localPosition.y * (ease - 1) - 360) / ease, transform.localPosition.z);
        genericTimer += FPStage.deltaTime;
        // genericTimer is 0 or below on entry, since the exit branch runs only once the cooldown
        // is over. Destruction therefore takes at least 30 units.
        if (genericTimer > 30.0f) {
            Destroy(gameObject);
        }
    }
    private void SpawnParticles(int spriteID, int amount)
    {
        // Gives the row's sprite to as many pooled particles as the trade cost, capped at the pool
        // size.
        for (int i = 0; i < Mathf.Min(amount, particles.Length); i++) {
            particles[i].sprite = particleSprites[spriteID];
        }
    }
}
