/*
 * Runs a stage: a per-frame loop that tracks scaled and unscaled time, the stage clock, pausing
 * and menu input, and a pooled registry of stage objects whose activation follows the camera.
 * Objects register by type, and after a short delay of a few frames SetupObjectList places the
 * registered scene objects at the front of a 4096-slot object list. The rest of that list is a
 * spawn region that CreateStageObject fills from per-type prebuilt buffers. Each running frame
 * UpdateObjectActivation rebuilds every type's active list, which ForEach walks with a
 * nested-iteration stack and which the player and enemy searches read. Most state is static and
 * reached through currentStage, which Start sets, so the static registry methods need Start to
 * have run first. It also holds standalone helpers for button icons, word wrapping, time strings
 * and a triangle-wave cosine.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;
using Rewired;

public class FPStage : MonoBehaviour {

    /// <summary>
    /// The instance whose Start ran last; static methods read and write its per-stage fields
    /// through it.
    /// </summary>
    public static FPStage currentStage;
    /// <summary>
    /// Every registered or spawned stage object, indexed by its stageListPos. Slots below
    /// stageObjSpawnStart hold scene objects placed by SetupObjectList, the rest form the spawn
    /// region, and null marks a free slot.
    /// </summary>
    private static FPBaseObject[] stageObjList;
    /// <summary>
    /// Per-type pools indexed by class ID, the value RegisterObjectType returns; only the first
    /// stageObjTypeCount entries are in use.
    /// </summary>
    private static FPObjectPool[] stageObjTypeList;
    /// <summary>
    /// Parallel to stageObjList: each slot's activeInHierarchy from before this frame's activation
    /// pass, compared afterwards to decide whether OnActivation or OnDeactivation fires.
    /// </summary>
    private static bool[] stageObjPrevActiveState;
    /// <summary>
    /// One read position per nesting level of ForEach loops; forEachStackPos is the current level
    /// and -1 means no loop is open. Update resets it to -1 every frame.
    /// </summary>
    private int[] forEachStack;
    private int forEachStackPos;
    /// <summary>
    /// Number of pools in use in stageObjTypeList; a class ID is valid only below this count.
    /// </summary>
    private int stageObjTypeCount;
    /// <summary>
    /// Slot that CreateStageObject and ValidateStageListPos try first. It stays on the slot just
    /// used, so the next call finds it taken and searches onward from there.
    /// </summary>
    private int stageObjSpawnPos;
    private int stageObjSpawnStart;
    private int stageObjSpawnEnd;
    /// <summary>
    /// Countdown in frames before SetupObjectList runs. It fires when it reaches 1, and
    /// RegisterObjectType pushes it back to 5 while it is still above 1.
    /// </summary>
    private static int objRegisterTimer;
    /// <summary>
    /// Set once SetupObjectList has run; ValidateStageListPos refuses to place objects before that.
    /// </summary>
    public static bool objectsRegistered;
    public static bool eventIsActive;

    [Header("Stage Info")]
    public string stageName;
    public int stageID;
    /// <summary>
    /// Static copy of stageName made in Start, readable without the stage instance.
    /// </summary>
    public static string stageNameString;
    public bool disablePausing;
    /// <summary>
    /// Effective pause lock, recomputed each running frame from disablePausing and any live entries
    /// in listDisablePausingRequests.
    /// </summary>
    private bool disablePausingResult;
    public bool muteVictoryQuotes;
    public bool showRetryMenu;
    public bool noDrowning;
    public bool disableBadgeChecks;
    public FPCheckpointType checkpointProgression;
    public FPWeather weather;
    public string returnScene;
    public bool returnSceneIsHub;
    public bool finalBossStage;

    [HideInInspector] public bool disableCoreSpawning; 
    [Header("Players")]
    public FPPlayer[] playerList;
    /// <summary>
    /// Static alias of playerList set in Start, so other code reaches the players without the stage
    /// instance.
    /// </summary>
    public static FPPlayer[] player;
    public FPResultsMenuSceneChange[] adventureCutscene;
    public bool alwaysForceCutscene;
    public FieldOfView playerFOV;
    protected FPBaseObject playerInstance_Base;
    protected FPPlayer playerInstance_FPPlayer;

    [Header("Time Variables")]
    public byte milliSeconds;
    public byte seconds;
    public byte minutes;
    /// <summary>
    /// Scaled seconds gathered toward the next whole second of the stage clock; milliSeconds is
    /// derived from it in hundredths.
    /// </summary>
    private float timeCounter;
    /// <summary>
    /// Scaled time in 60-per-second frame units since running began; pause input is ignored until
    /// it reaches 50.
    /// </summary>
    private float pauseDelay;
    [Header("One-Time Items")]
    public GameObject[] itemList;
    [Header("Badges")]
    public BadgeMessage badgeMessage;
    /// <summary>
    /// Decays toward 0 at 20 units per second of scaled time in Update.
    /// </summary>
    public static float badgeDisplayOffset;

    /// <summary>
    /// Shared animation counters advanced by AdvanceSynchTimers, so every user sees the same phase.
    /// </summary>
    public static float petalFrame;
    public static float platformTimer;
    /// <summary>
    /// When set at Start, the stage clock keeps its values instead of being reset to zero.
    /// </summary>
    public static bool checkpointEnabled = false;
    public static FPStageState state;
    public static GameObject pauseMenuObj;
    public static FPMenuInput menuInput;
    public static Player rewiredMenuInput;
    public static Vector2 checkpointPos;
    public static int checkpointCrystals;
    public static int checkpointTotalCrystals;
    public static int checkpointCores;
    public static int checkpointLives;
    public static bool checkpointFaceLeft;
    public static bool checkpointHasSpecialItem;
    public static bool checkpointHudUpdate;
    public static Vector2 hubCheckpointPos;
    [HideInInspector] public AsyncOperation preload;
    [HideInInspector] public bool isPreloading;
    private string preloadName;

    /// <summary>
    /// MonoBehaviours currently asking to block pausing; an entry is dropped once it is destroyed
    /// or no longer active and enabled.
    /// </summary>
    private List<MonoBehaviour> listDisablePausingRequests = new List<MonoBehaviour>(2);

    /// <summary>
    /// Read by SetTimeScale and SetGameSpeed to quarter the time scale. Update clears it at the end
    /// of each frame, so it has to be set again before every call that should apply it.
    /// </summary>
    public static bool applySlowdownModifier = false;
    private static readonly float SINGLE_SlowdownModifier = 0.25f;

    public static bool onFinalBoss = false;
    public static bool finalBossPhase2 = false;
    /// <summary>
    /// Scaled frame count of the last update: 1.0 at 60 fps and normal speed. Speed-dependent logic
    /// multiplies by this.
    /// </summary>
    public static float deltaTime = 1f;
    public static float frameTime = 1f/60f;
    /// <summary>
    /// Unscaled frame count of the last update, in 60-per-second units. Menu auto-repeat and play
    /// time use it, so they keep real pace when the game is slowed or paused.
    /// </summary>
    public static float frame = 1f;
    public static float prevGameSpeed = 1f;
    /// <summary>
    /// Reciprocal of frame.
    /// </summary>
    public static float frameScale = 1f;
    public const float radians = Mathf.Deg2Rad;
    public bool globalTimeEnabled = true;
    public static bool timeEnabled = false;

    public int timeCapsuleID = -1;

    /// <summary>
    /// Values returned by GetPlayerInstanceTypeAsIntRepresentation.
    /// </summary>
    public static readonly int
        INT32_PlayerInstanceType_None = -1,
        INT32_PlayerInstanceType_Unlisted = 0,
        INT32_PlayerInstanceType_FPPlayer = 1;

    /// <summary>
    /// Cached at Start; its refresh rate is the fallback for frame and frameScale when the time
    /// scale is zero.
    /// </summary>
    private static Resolution res;
    public static float lastScreenWidth;
    public static float lastScreenHeight;
    public static bool showColliders = false; // record if colliders (including non-physical) should be drawn this frame
    public static bool logCollisionData = false; // record if collision data should be spat out into console this frame

    /// <summary>
    /// Draws a black 48 by 48 marker at the stage object's position in the editor scene view.
    /// </summary>
    void OnDrawGizmos ()
    {
        Gizmos.color = new Color(0, 0, 0);
        Gizmos.DrawCube(transform.position, new Vector3(48, 48, 1f));
    }

    /// <summary>
    /// Resets per-stage state and allocates the object registry. The stage starts in STATE_INIT,
    /// and the object lists are filled only after Update's registration countdown.
    /// </summary>
    void Start()
    {
        res = Screen.currentResolution;
        // A stage resumed from a checkpoint keeps its existing clock values.
        if (!checkpointEnabled)
        {
            timeCounter = 0;
            milliSeconds = 0;
            seconds = 0;
            minutes = 0;
        }
        petalFrame = 0f;
        platformTimer = 0;
        timeEnabled = false;
        // The pause menu is found by name and stays hidden until SetStageRunning(false) shows it.
        pauseMenuObj = GameObject.Find("Hud Pause Menu");
        if (pauseMenuObj != null)
        {
            pauseMenuObj.SetActive(false);
        }
        rewiredMenuInput = ReInput.players.GetPlayer(0);
        // Four auto-repeat timers, one per direction in the order left, right, up, down, used by
        // both input processors.
        menuInput.autoTimer = new float[4];
        SetGameSpeed(1f);
        SetVsync();
        FPSaveManager.SetTargetFPS();
        currentStage = this;
        // Fresh arrays replace anything kept from a previous stage, since these fields are static
        // and outlive scenes.
        stageObjList = new FPBaseObject[4096];
        stageObjTypeList = new FPObjectPool[256];
        stageObjPrevActiveState = new bool[4096];
        forEachStack = new int[256];
        forEachStackPos = -1;
        stageObjTypeCount = 0;

        currentStage.stageObjTypeCount = 0;
        objectsRegistered = false;

        state = FPStageState.STATE_INIT;
        // No enemy list is cached yet, so the first GetActiveEnemies call scans the pools.
        _cachedListActiveEnemies = null; // reset data

        player = playerList;
        stageNameString = stageName;
        // Only a named stage records itself as the previous stage, along with the current
        // checkpoint position.
        if (stageName != string.Empty)
        {
            FPSaveManager.previousStage = SceneManager.GetActiveScene().name;
            FPSaveManager.previousCheckpointPos = checkpointPos;
            FPSaveManager.previousBoss = string.Empty;
        }
    }

    /// <summary>
    /// Per-frame driver: it refreshes the time values, acts by state, runs the registration
    /// countdown, then does frame bookkeeping. The first Update in STATE_INIT only arms the
    /// countdown and switches to running; registration then completes on the fifth Update unless
    /// RegisterObjectType extends the wait.
    /// </summary>
    void Update()
    {
        UpdateRealTimeValues();
        // Any ForEach loop left open in the previous frame without ForEachBreak is discarded here.
        currentStage.forEachStackPos = -1;

        // Update based on current stage state
        switch (state)
        {
            case FPStageState.STATE_INIT:
                // Delayed start for synchronisity
                DelayedSetupObjectList();
                break;
            case FPStageState.STATE_RUNNING:
                AdvanceSynchTimers();
                UpdateTime();
                // Activation runs before ClearCachedData, so any enemy list requested later in the
                // frame is built from the fresh active lists.
                UpdateObjectActivation();
                ClearCachedData();
                UpdateDisablePausingRequests();
                UpdateMenuInput(true);
                // Pause input is ignored until 50 frame units of scaled time have passed after
                // running began, about 50 frames at 60 fps and normal speed.
                if (pauseDelay < 50)
                {
                    pauseDelay += deltaTime;
                }
                else
                {
                    // menuInput.pause was refreshed just above in pause-only mode; Escape is also
                    // read directly. The stage flag or a live request in disablePausingResult
                    // blocks the pause.
                    if (!disablePausingResult && (menuInput.pause || Input.GetKeyDown(KeyCode.Escape)))
                    {
                        // False here means pause; SetStageRunning treats true as running.
                        SetStageRunning(false);
                        FPAudio.PlayMenuSfx(FPAudio.SFX_PAUSE);
                        FPAudio.PauseSfx();
                        FPAudio.PauseMusic();
                        FPAudio.PauseJingle();
                    }
                }
                break;
            case FPStageState.STATE_PAUSED:
                UpdateMenuInput(false);
                break;
        }

        // Register objects
        if (objRegisterTimer > 1)
        {
            // DelayedSetupObjectList sets the countdown to 5 and each frame takes one off. At 1
            // the registry is built once, and activation runs at once so objects are correct on
            // that same frame.
            objRegisterTimer--;
        }
        else if (objRegisterTimer == 1)
        {
            SetupObjectList();
            objRegisterTimer--;
            objectsRegistered = true;
            UpdateObjectActivation();
        }
        if (badgeDisplayOffset > 0)
        {
            // Subtracts 1/3 per scaled frame and stops at 0; for example, 10 clears in 30 frames
            // at 60 fps.
            badgeDisplayOffset = Mathf.Max(badgeDisplayOffset = badgeDisplayOffset - 20f/60f*deltaTime, 0);
        }

        // increment per frame
        if (FPSaveManager.playTimeRunning)
        {
            // Play time grows by unscaled frames, so slow motion does not slow it, and it is
            // clamped at 215999999.
            FPSaveManager.playTime += frame;
            if (FPSaveManager.playTime > 215999999)
            {
                FPSaveManager.playTime = 215999999;
            }
        }

        // clears stuff
        showColliders = false;
        // These debug and slowdown flags last one frame; whatever sets them must set them again
        // each frame.
        applySlowdownModifier = false;
        logCollisionData = false;

    }

    /// <summary>
    /// Derives the three frame measures from Unity's time. Example at 120 fps with timeScale 0.5:
    /// Time.deltaTime is 1/240, so deltaTime is 0.25, frame is 1/240 / 0.5 * 60 = 0.5 and
    /// frameScale is 2.
    /// </summary>
    void UpdateRealTimeValues ()
    {
        // Time since game was last updated
        deltaTime = Time.deltaTime * 60f;
        // When timeScale is 0 the division is skipped and one display refresh is assumed instead,
        // for example 60/144 ≈ 0.42 frame on a 144 Hz screen.
        frameTime = Time.deltaTime;
        // Number of frames passed
        frame = (Time.timeScale != 0) ? Time.deltaTime / Time.timeScale * 60f : 60f / res.refreshRate;
        // Fraction between 1 frame and number of frames passed
        frameScale = (frame != 0) ? 1f / frame : res.refreshRate / 60f;
    }

    /// <summary>
    /// petalFrame loops through [0, 8) at a quarter per frame unit, one cycle per 32 frames at 60
    /// fps. platformTimer loops through [0, 360) at one per frame unit, one cycle per 6 seconds.
    /// </summary>
    void AdvanceSynchTimers()
    {
        // Increment global timers
        petalFrame = Mathf.Repeat(petalFrame + 0.25f * deltaTime, 8f);
        platformTimer = Mathf.Repeat(platformTimer + 1f * deltaTime, 360f);
    }

    /// <summary>
    /// Advances the stage clock in scaled seconds. Example: timeCounter 0.9 plus a 0.47 s step
    /// gives 1.37, so seconds gains 1 and milliSeconds becomes 37. While the clock is off,
    /// timeCounter is rebuilt from milliSeconds so the fraction carries on when timing resumes.
    /// </summary>
    void UpdateTime()
    {
        if (timeEnabled)
        {
            // Track seconds
            timeCounter += Time.deltaTime;
            // The loop also tests timeEnabled, so pinning the clock at 99'59"99 on reaching 100
            // minutes ends it at once.
            while (timeCounter >= 1f && timeEnabled)
            {
                timeCounter--;
                seconds++;
                // Track minutes
                if (seconds > 59)
                {
                    seconds = 0;
                    minutes++;
                    // Cap the timer
                    if (minutes > 99)
                    {
                        minutes = 99;
                        seconds = 59;
                        milliSeconds = 99;
                        timeEnabled = false;
                    }
                }
            }
            // Skipped after the cap, so milliSeconds stays at 99.
            if (timeEnabled)
                milliSeconds = (byte)(timeCounter * 100f);
        }
        else
            timeCounter = milliSeconds * (1f / 100f);
    }

    /// <summary>
    /// Clears directional presses and sets all four repeat timers to 1, so a direction still held
    /// when a menu opens does not fire at once. It first fires after the timer climbs to 16 and
    /// wraps to 0, roughly 16 frames later at 60 fps.
    /// </summary>
    public static void ResetMenuInput ()
    {
        menuInput.left = false;
        menuInput.leftHold = false;
        menuInput.right = false;
        menuInput.rightHold = false;
        menuInput.up = false;
        menuInput.upHold = false;
        menuInput.down = false;
        menuInput.downHold = false;
        menuInput.autoTimer[0] = 1;
        menuInput.autoTimer[1] = 1;
        menuInput.autoTimer[2] = 1;
        menuInput.autoTimer[3] = 1;
    }

    /// <summary>
    /// With pauseButtonOnly true, only menuInput.pause is refreshed, which is all the running stage
    /// reads; otherwise the full menu state is rebuilt. FPSaveManager.inputSystem 0 selects
    /// InputControl, and any other value selects Rewired.
    /// </summary>
    public static void UpdateMenuInput (bool pauseButtonOnly = false)
    {
        if (pauseButtonOnly)
        {
            if (FPSaveManager.inputSystem == 0)
            {
                menuInput.pause = InputControl.GetButtonDown(Controls.buttons.pause, false);
            }
            else
            {
                menuInput.pause = rewiredMenuInput.GetButtonDown("Pause");
            }
        }
        else
        {
            if (FPSaveManager.inputSystem == 0)
            {
                ProcessInputControl();
            }
            else
            {
                ProcessRewired();
            }
        }
    }

    /// <summary>
    /// Builds menuInput from Rewired player 0, with the arrow keys as a fallback for directions.
    /// </summary>
    static void ProcessRewired()
    {
        if (rewiredMenuInput.GetButton("Left") || Input.GetKey(KeyCode.LeftArrow))
        {
            menuInput.leftHold = true;
            // Auto-repeat: while a direction is held, its press flag is true only on frames where
            // the timer is 0. The timer grows by unscaled frames and wraps to 0 at 16, so at 60
            // fps a press fires on the first frame and then every 16th frame, while the hold flag
            // stays true throughout.
            if (menuInput.autoTimer[0] == 0)
                menuInput.left = true;
            else
                menuInput.left = false;
            menuInput.autoTimer[0] += frame;
            if (menuInput.autoTimer[0] >= 16)
                menuInput.autoTimer[0] = 0;
        }
        else
        {
            // Release zeroes the timer, so the next press fires immediately.
            menuInput.left = false;
            menuInput.leftHold = false;
            menuInput.autoTimer[0] = 0;
        }
        if (rewiredMenuInput.GetButton("Right") || Input.GetKey(KeyCode.RightArrow))
        {
            menuInput.rightHold = true;
            if (menuInput.autoTimer[1] == 0)
                menuInput.right = true;
            else
                menuInput.right = false;
            menuInput.autoTimer[1] += frame;
            if (menuInput.autoTimer[1] >= 16)
                menuInput.autoTimer[1] = 0;
        }
        else
        {
            menuInput.right = false;
            menuInput.rightHold = false;
            menuInput.autoTimer[1] = 0;
        }
        if (rewiredMenuInput.GetButton("Up") || Input.GetKey(KeyCode.UpArrow))
        {
            menuInput.upHold = true;
            if (menuInput.autoTimer[2] == 0)
                menuInput.up = true;
            else
                menuInput.up = false;
            menuInput.autoTimer[2] += frame;
            if (menuInput.autoTimer[2] >= 16)
                menuInput.autoTimer[2] = 0;
        }
        else
        {
            menuInput.up = false;
            menuInput.upHold = false;
            menuInput.autoTimer[2] = 0;
        }
        if (rewiredMenuInput.GetButton("Down") || Input.GetKey(KeyCode.DownArrow))
        {
            menuInput.downHold = true;
            if (menuInput.autoTimer[3] == 0)
                menuInput.down = true;
            else
                menuInput.down = false;
            menuInput.autoTimer[3] += frame;
            if (menuInput.autoTimer[3] >= 16)
                menuInput.autoTimer[3] = 0;
        }
        else
        {
            menuInput.down = false;
            menuInput.downHold = false;
            menuInput.autoTimer[3] = 0;
        }

        menuInput.jumpPress = rewiredMenuInput.GetButtonDown("Jump");
        menuInput.jumpHold = rewiredMenuInput.GetButton("Jump");
        menuInput.attackPress = rewiredMenuInput.GetButtonDown("Attack");
        menuInput.attackHold = rewiredMenuInput.GetButton("Attack");
        menuInput.specialPress = rewiredMenuInput.GetButtonDown("Special");
        menuInput.specialHold = rewiredMenuInput.GetButton("Special");
        menuInput.guardPress = rewiredMenuInput.GetButtonDown("Guard");
        menuInput.guardHold = rewiredMenuInput.GetButton("Guard");

        // Confirm accepts Return, jump or pause; cancel accepts Escape or attack.
        menuInput.confirm = (Input.GetKeyDown(KeyCode.Return) || menuInput.jumpPress || rewiredMenuInput.GetButtonDown("Pause"));
        menuInput.cancel = (Input.GetKeyDown(KeyCode.Escape) || menuInput.attackPress);
        menuInput.pause = rewiredMenuInput.GetButtonDown("Pause");
    }

    /// <summary>
    /// Same as ProcessRewired, but it reads InputControl's bindings from Controls.buttons with the
    /// same auto-repeat pattern per direction.
    /// </summary>
    static void ProcessInputControl()
    {
        if (InputControl.GetButton(Controls.buttons.left, false) || Input.GetKey(KeyCode.LeftArrow))
        {
            menuInput.leftHold = true;
            if (menuInput.autoTimer[0] == 0)
                menuInput.left = true;
            else
                menuInput.left = false;
            menuInput.autoTimer[0] += frame;
            if (menuInput.autoTimer[0] >= 16)
                menuInput.autoTimer[0] = 0;
        }
        else
        {
            menuInput.left = false;
            menuInput.leftHold = false;
            menuInput.autoTimer[0] = 0;
        }
        if (InputControl.GetButton(Controls.buttons.right, false) || Input.GetKey(KeyCode.RightArrow))
        {
            menuInput.rightHold = true;
            if (menuInput.autoTimer[1] == 0)
                menuInput.right = true;
            else
                menuInput.right = false;
            menuInput.autoTimer[1] += frame;
            if (menuInput.autoTimer[1] >= 16)
                menuInput.autoTimer[1] = 0;
        }
        else
        {
            menuInput.right = false;
            menuInput.rightHold = false;
            menuInput.autoTimer[1] = 0;
        }
        if (InputControl.GetButton(Controls.buttons.up, false) || Input.GetKey(KeyCode.UpArrow))
        {
            menuInput.upHold = true;
            if (menuInput.autoTimer[2] == 0)
                menuInput.up = true;
            else
                menuInput.up = false;
            menuInput.autoTimer[2] += frame;
            if (menuInput.autoTimer[2] >= 16)
                menuInput.autoTimer[2] = 0;
        }
        else
        {
            menuInput.up = false;
            menuInput.upHold = false;
            menuInput.autoTimer[2] = 0;
        }
        if (InputControl.GetButton(Controls.buttons.down, false) || Input.GetKey(KeyCode.DownArrow))
        {
            menuInput.downHold = true;
            if (menuInput.autoTimer[3] == 0)
                menuInput.down = true;
            else
                menuInput.down = false;
            menuInput.autoTimer[3] += frame;
            if (menuInput.autoTimer[3] >= 16)
                menuInput.autoTimer[3] = 0;
        }
        else
        {
            menuInput.down = false;
            menuInput.downHold = false;
            menuInput.autoTimer[3] = 0;
        }

        menuInput.jumpPress = InputControl.GetButtonDown(Controls.buttons.jump, false);
        menuInput.jumpHold = InputControl.GetButton(Controls.buttons.jump, false);
        menuInput.attackPress = InputControl.GetButtonDown(Controls.buttons.attack, false);
        menuInput.attackHold = InputControl.GetButton(Controls.buttons.attack, false);
        menuInput.specialPress = InputControl.GetButtonDown(Controls.buttons.special, false);
        menuInput.specialHold = InputControl.GetButton(Controls.buttons.special, false);
        menuInput.guardPress = InputControl.GetButtonDown(Controls.buttons.guard, false);
        menuInput.guardHold = InputControl.GetButton(Controls.buttons.guard, false);

        menuInput.confirm = (Input.GetKeyDown(KeyCode.Return) || menuInput.jumpPress || InputControl.GetButtonDown(Controls.buttons.pause, false));
        menuInput.cancel = (Input.GetKeyDown(KeyCode.Escape) || menuInput.attackPress);
        menuInput.pause = InputControl.GetButtonDown(Controls.buttons.pause, false);
    }

    void UpdateDisablePausingRequests()
    {
        // The index advances only when nothing is removed, so the element shifted into slot i is
        // still checked.
        for (int i = 0; i < listDisablePausingRequests.Count;)
        {
            if (listDisablePausingRequests[i] == null || !listDisablePausingRequests[i].isActiveAndEnabled)
                listDisablePausingRequests.RemoveAt(i);

            else ++i;
        }
        disablePausingResult = disablePausing || listDisablePausingRequests.Count > 0;
    }

    /// <summary>
    /// Adds an active, enabled requester once; a null or inactive one is refused with false. The
    /// lock takes effect at the next running frame's UpdateDisablePausingRequests.
    /// </summary>
    public bool SetRequestDisablePausing(MonoBehaviour requester)
    {
        // invalid request if either null or not enabled
        if (requester == null || !requester.isActiveAndEnabled)
            return false;

        if (!listDisablePausingRequests.Contains(requester))
            listDisablePausingRequests.Add(requester);

        return true;
    }

    /// <summary>
    /// Returns false when the requester was never stored; an inactive requester is also dropped
    /// automatically on the next running frame.
    /// </summary>
    public bool ResetRequestDisablePausing(MonoBehaviour requester)
    {
        // invalid request as it is not even in the list
        if (requester == null || !listDisablePausingRequests.Contains(requester))
            return false;

        listDisablePausingRequests.Remove(requester);

        return true;
    }

    /// <summary>
    /// pauseFlag true resumes the stage and false pauses it. Pre-pause hooks run first, while
    /// objects are still enabled, and only for a pause that shows the menu; post-pause hooks run
    /// after resuming re-enables the objects. Resuming restores prevGameSpeed through SetTimeScale.
    /// </summary>
    public static void SetStageRunning(bool pauseFlag, bool showPauseMenu = true)
    {
        // Execute custom FP object method(s)
        if (pauseFlag == false && showPauseMenu == true)
        {
            // Call before pausing
            ExecuteObjectsMethodsOnPrePause();
        }

        // Behaviours
        for (int i = 0; i < currentStage.stageObjSpawnEnd; ++i)
        {
            // Only objects holding a valid stageListPos are toggled; evicted or destroyed entries
            // are left as they are.
            if (stageObjList[i] != null && stageObjList[i].stageListPos > -1)
            {
                stageObjList[i].enabled = pauseFlag;
            }
        }

        // Execute custom FP object method(s)
        if (pauseFlag == true)
        {
            // Call after unpausing
            ExecuteObjectsMethodsOnPostPause();
        }

        // Other
        if (!pauseFlag)
        {
            state = FPStageState.STATE_PAUSED;
            // A tiny scale instead of 0 keeps Time.timeScale non-zero, so UpdateRealTimeValues
            // still divides by it and frame keeps tracking real time for menu input.
            Time.timeScale = 0.0001f;
            // The physics step shrinks with the time scale, so fixed updates keep the same ratio
            // to scaled time.
            Time.fixedDeltaTime = 0.016666668f * Time.timeScale;    // setting fixedDeltaTime is necessary to avoid a steamy mess
            if (showPauseMenu)
            {
                // With pausing locked, the menu stays hidden even though the stage is paused.
                if (pauseMenuObj != null && !currentStage.disablePausingResult)
                {
                    ResetMenuInput();
                    pauseMenuObj.SetActive(true);
                    FPPauseMenu pMenu = pauseMenuObj.GetComponent<FPPauseMenu>();
                    if (pMenu != null)
                        pMenu.ResetMenuPosition();
                }
            }
            // Camera updates stop while paused and resume in the branch below.
            FPCamera.stageCamera.enabled = false;
        }
        else
        {
            state = FPStageState.STATE_RUNNING;
            SetTimeScale(prevGameSpeed);
            if (pauseMenuObj != null)
            {
                pauseMenuObj.SetActive(false);
            }
            FPCamera.stageCamera.enabled = true;
        }
    }

    /// <summary>
    /// Applies speed to Time.timeScale, quartered when applySlowdownModifier is set, without
    /// touching prevGameSpeed. Example: speed 1 with the modifier gives 0.25 and a fixedDeltaTime
    /// of 1/240.
    /// </summary>
    public static void SetTimeScale (float speed)
    {
        Time.timeScale = speed;
        if (applySlowdownModifier)
        {
            Time.timeScale *= SINGLE_SlowdownModifier;
        }
        Time.fixedDeltaTime = 0.016666668f * Time.timeScale;    // setting fixedDeltaTime is necessary to avoid a steamy mess
    }

    /// <summary>
    /// Like SetTimeScale, but it stores the unmodified speed in prevGameSpeed, which
    /// SetStageRunning restores on unpause. With the modifier set, speed 0.8 runs at 0.2 while
    /// prevGameSpeed holds 0.8.
    /// </summary>
    public static void SetGameSpeed (float speed)
    {
        float s = speed;


        if (applySlowdownModifier)
        {
            s *= SINGLE_SlowdownModifier;
        }
        Time.timeScale = s;
        Time.fixedDeltaTime = 0.016666668f * Time.timeScale;    // setting fixedDeltaTime is necessary to avoid a steamy mess
        prevGameSpeed = speed;
    }

    /// <summary>
    /// Outside PC mode vsync is always off; on PC the saved setting is capped at 1.
    /// captureFramerate 0 keeps game time tied to the real clock.
    /// </summary>
    public static void SetVsync()
    {
        if (FPSaveManager.consoleMode != FPConsoleMode.PC)
            QualitySettings.vSyncCount = 0;
        else
            QualitySettings.vSyncCount = Mathf.Min((int)FPSaveManager.vSync, 1);
        Time.captureFramerate = 0;
    }

    /// <summary>
    /// Sets a digit-sprite index and label text for a binding name. The checks run top to bottom
    /// and the first match wins; only buttonType 3, the SONY mode, enables the face-button cases.
    /// </summary>
    public static void ButtonGraphic(FPHudDigit pfButtonIcons, MenuText pfButtonIconLabel, TextMesh textMesh, string name, byte controllerType = 0)
    {
        FPConsoleMode mode = FPConsoleMode.PC;
        switch (FPSaveManager.buttonType)
        {
            case 1: mode = FPConsoleMode.MICROSOFT; break;
            case 2: mode = FPConsoleMode.NINTENDO; break;
            case 3: mode = FPConsoleMode.SONY; break;
        }
        int clearValue = 12;
        int keyCap = 0;
        int arrowUp = 1;
        int arrowDown = 2;
        int arrowLeft = 3;
        int arrowRight = 4;
        int customize = 10;
        int space = 27;
        int stickClick = 5;
        int stickRight = 6;
        int stickUp = 7;
        int stickLeft = 8;
        int stickDown = 9;
        int mouseButton = 11;
        int button = 13;
        int dpadUp = 16;
        int dpadDown = 17;
        int dpadLeft = 18;
        int dpadRight = 19;
        int sqr = 20;
        int x = 21;
        int o = 22;
        int delta = 23;
        int share = 24;
        int optns = 25;
        int dpad = 15;
        int dpad2 = 14;
        int psr1 = 26;
        
        if (name == "Up")
        {
            pfButtonIcons.SetDigitValue(arrowUp);
            textMesh.text = string.Empty;
        }
        else if (name == "Down")
        {
            pfButtonIcons.SetDigitValue(arrowDown);
            textMesh.text = string.Empty;
        }
        else if (name == "Left")
        {
            pfButtonIcons.SetDigitValue(arrowLeft);
            textMesh.text = string.Empty;
        }
        else if (name == "Right")
        {
            pfButtonIcons.SetDigitValue(arrowRight);
            textMesh.text = string.Empty;
        }
        else if (name.Contains("Axis 1 (+)"))
        {
            // Axis names are matched by substring, so any joystick prefix before them does not
            // matter.
            pfButtonIcons.SetDigitValue(stickRight);
            textMesh.text = string.Empty;
        }
        else if (name.Contains("Axis 1 (-)"))
        {
            pfButtonIcons.SetDigitValue(stickLeft);
            textMesh.text = string.Empty;
        }
        else if (name.Contains("Axis 2 (+)"))
        {
            pfButtonIcons.SetDigitValue(stickDown);
            textMesh.text = string.Empty;
        }
        else if (name.Contains("Axis 2 (-)"))
        {
            pfButtonIcons.SetDigitValue(stickUp);
            textMesh.text = string.Empty;
        }
        else if (name.Contains("Axis 7 (+)"))
        {
            pfButtonIcons.SetDigitValue(dpadRight);
            textMesh.text = string.Empty;
        }
        else if (name.Contains("Axis 7 (-)"))
        {
            pfButtonIcons.SetDigitValue(dpadLeft);
            textMesh.text = string.Empty;
        }
        else if (name.Contains("Axis 8 (+)"))
        {
            pfButtonIcons.SetDigitValue(dpadUp);
            textMesh.text = string.Empty;
        }
        else if (name.Contains("Axis 8 (-)"))
        {
            pfButtonIcons.SetDigitValue(dpadDown);
            textMesh.text = string.Empty;
        }
        else if (mode == FPConsoleMode.SONY && name.Contains("Button 10") && !name.Contains("Mouse"))
        {
            // Button 10, 11 and 12 are tested before Button 1, since "Button 10" also contains
            // "Button 1". Names containing Mouse fall through to the generic path.
            pfButtonIcons.SetDigitValue(psr1);
            textMesh.text = string.Empty;
        }
        else if (mode == FPConsoleMode.SONY && name.Contains("Button 11") && !name.Contains("Mouse"))
        {
            pfButtonIcons.SetDigitValue(stickClick);
            textMesh.text = "  L3";
        }
        else if (mode == FPConsoleMode.SONY && name.Contains("Button 12") && !name.Contains("Mouse"))
        {
            pfButtonIcons.SetDigitValue(stickClick);
            textMesh.text = "  R3";
        }
        else if (mode == FPConsoleMode.SONY && name.Contains("Button 1") && !name.Contains("Mouse"))
        {
            pfButtonIcons.SetDigitValue(sqr);
            textMesh.text = string.Empty;
        }
        else if (mode == FPConsoleMode.SONY && name.Contains("Button 2") && !name.Contains("Mouse"))
        {
            pfButtonIcons.SetDigitValue(x);
            textMesh.text = string.Empty;
        }
        else if (mode == FPConsoleMode.SONY && name.Contains("Button 3") && !name.Contains("Mouse"))
        {
            pfButtonIcons.SetDigitValue(o);
            textMesh.text = string.Empty;
        }
        else if (mode == FPConsoleMode.SONY && name.Contains("Button 4") && !name.Contains("Mouse"))
        {
            pfButtonIcons.SetDigitValue(delta);
            textMesh.text = string.Empty;
        }
        else if (mode == FPConsoleMode.SONY && name.Contains("Button 5") && !name.Contains("Mouse"))
        {
            pfButtonIcons.SetDigitValue(share);
            textMesh.text = string.Empty;
        }
        else if (mode == FPConsoleMode.SONY && name.Contains("Button 6") && !name.Contains("Mouse"))
        {
            pfButtonIcons.SetDigitValue(optns);
            textMesh.text = string.Empty;
        }
        else if (mode == FPConsoleMode.SONY && name.Contains("Button 7") && !name.Contains("Mouse"))
        {
            pfButtonIcons.SetDigitValue(dpad);
            textMesh.text = string.Empty;
        }
        else if (mode == FPConsoleMode.SONY && name.Contains("Button 8") && !name.Contains("Mouse"))
        {
            pfButtonIcons.SetDigitValue(dpad2);
            textMesh.text = string.Empty;
        }
        else if (name.Contains("Space"))
        {
            pfButtonIcons.SetDigitValue(space);
            textMesh.text = string.Empty;
        }
        else
        {
            // Generic path: strips joystick prefixes and brackets, then picks a button, mouse,
            // cleared or default icon. For example, "Joystick 1 Button 9" outside Sony mode
            // becomes "Button 9", then "9" on the button icon.
            string s = name;
            s = s.Replace("Joystick 1 ", string.Empty);
            s = s.Replace("Joystick 2 ", string.Empty);
            s = s.Replace("Joystick 3 ", string.Empty);
            s = s.Replace("Joystick 4 ", string.Empty);
            s = s.Replace("Joystick 5 ", string.Empty);
            s = s.Replace("Joystick 6 ", string.Empty);
            s = s.Replace("Joystick 7 ", string.Empty);
            s = s.Replace("Joystick 8 ", string.Empty);
            s = s.Replace("Joystick 9 ", string.Empty);
            s = s.Replace("Joystick 10 ", string.Empty);
            s = s.Replace("Joystick 11 ", string.Empty);
            // Any prefix not matched above loses just the word Joystick.
            s = s.Replace("Joystick ", string.Empty);
            s = s.Replace("(", string.Empty);
            s = s.Replace(")", string.Empty);
            // Label scale is reset on every call, because a long name below shrinks it to 0.6.
            pfButtonIconLabel.transform.localScale = new Vector3(1, 1, 1);
            pfButtonIcons.SetDigitValue(0);
            if (s.Contains("Button") && !s.Contains("Mouse"))
            {
                s = s.Replace("Button ", string.Empty);
                pfButtonIcons.SetDigitValue(button);
            }
            else if (s.Contains("Mouse"))
            {
                s = s.Replace("Button ", string.Empty);
                s = s.Replace("Mouse", " ");
                pfButtonIcons.SetDigitValue(mouseButton);
            }
            else if (s.Contains("None"))
            {
                pfButtonIcons.SetDigitValue(clearValue);
                s = " ";
            }
            else if (s.Length > 1)
            {
                // Names longer than one character that match nothing above get the customize icon
                // and a smaller label; single characters stay on icon 0 at full size.
                pfButtonIcons.SetDigitValue(customize);
                pfButtonIconLabel.transform.localScale = new Vector3(0.6f, 0.6f, 1f);
            }
            textMesh.text = s;
        }
    }

    /// <summary>
    /// Overload for SuperTextMesh labels. It acts only when FPSaveManager.inputSystem is above 0
    /// and otherwise leaves icon and text as they were. controllerType 0 takes keyboard key names,
    /// 1 gamepad element names and 2 mouse names.
    /// </summary>
    public static void ButtonGraphic (FPHudDigit pfButtonIcons, MenuText pfButtonIconLabel, SuperTextMesh textMesh, string name, byte controllerType = 0)
    {
        int clearValue = 12;
        int keyCap = 0;
        int arrowUp = 1;
        int arrowDown = 2;
        int arrowLeft = 3;
        int arrowRight = 4;
        int stickClick = 5;
        int stickRight = 6;
        int stickUp = 7;
        int stickLeft = 8;
        int stickDown = 9;
        int customize = 10;
        int mouseButton = 11;
        int button = 13;
        int dpadUp = 16;
        int dpadDown = 17;
        int dpadLeft = 18;
        int dpadRight = 19;
        int sqr = 20;
        int x = 21;
        int o = 22;
        int delta = 23;
        int share = 24;
        int optns = 25;
        int dpad = 15;
        int dpad2 = 14;
        int space = 27;
        int psr1 = 26;
        int keyboard = 28;
        int gamepad = 29;
        int keyboardMouse = 30;

        if (FPSaveManager.inputSystem > 0)
        {
            // The label is set 2 units above the icon in world space before the per-type nudge
            // below, so repeated calls do not accumulate offsets.
            pfButtonIconLabel.transform.position = pfButtonIcons.transform.position + new Vector3(0, 2, 0);
            if (name != null && name != "None" && name != string.Empty)
            {
                if (controllerType == 0)
                {
                    // A single-character key name shows on a plain keycap. A named key falls to
                    // the keyboard icon with its name as text, except arrows and Space, which have
                    // their own icons.
                    if (name.Length == 1)
                    {
                        pfButtonIcons.SetDigitValue(keyCap);
                        textMesh.text = name;
                    }
                    else
                    {
                        switch (name)
                        {
                            default:
                                pfButtonIcons.SetDigitValue(keyboard);
                                textMesh.text = name;
                                break;
                            case "Up Arrow":
                                pfButtonIcons.SetDigitValue(arrowUp);
                                textMesh.text = string.Empty;
                                break;
                            case "Down Arrow":
                                pfButtonIcons.SetDigitValue(arrowDown);
                                textMesh.text = string.Empty;
                                break;
                            case "Left Arrow":
                                pfButtonIcons.SetDigitValue(arrowLeft);
                                textMesh.text = string.Empty;
                                break;
                            case "Right Arrow":
                                pfButtonIcons.SetDigitValue(arrowRight);
                                textMesh.text = string.Empty;
                                break;
                            case "Space":
                                pfButtonIcons.SetDigitValue(space);
                                textMesh.text = string.Empty;
                                break;
                        }
                    }
                    pfButtonIconLabel.transform.localPosition += new Vector3(0, 3, 0);
                }
                else if (controllerType == 1)
                {
                    pfButtonIconLabel.transform.localPosition += new Vector3(0, 2, 0);
                    switch (name)
                    {
                        default:
                            pfButtonIcons.SetDigitValue(gamepad);
                            textMesh.text = name;
                            break;
                        case "Square":
                            pfButtonIcons.SetDigitValue(sqr);
                            textMesh.text = string.Empty;
                            break;
                        case "Cross":
                            pfButtonIcons.SetDigitValue(x);
                            textMesh.text = string.Empty;
                            break;
                        case "Circle":
                            pfButtonIcons.SetDigitValue(o);
                            textMesh.text = string.Empty;
                            break;
                        case "Triangle":
                            pfButtonIcons.SetDigitValue(delta);
                            textMesh.text = string.Empty;
                            break;
                        case "Left Stick Up":
                            pfButtonIcons.SetDigitValue(stickUp);
                            textMesh.text = string.Empty;
                            break;
                        case "Right Stick Up":
                            pfButtonIcons.SetDigitValue(stickUp);
                            textMesh.text = string.Empty;
                            break;
                        case "Left Stick Down":
                            pfButtonIcons.SetDigitValue(stickDown);
                            textMesh.text = string.Empty;
                            break;
                        case "Right Stick Down":
                            pfButtonIcons.SetDigitValue(stickDown);
                            textMesh.text = string.Empty;
                            break;
                        case "Left Stick Left":
                            pfButtonIcons.SetDigitValue(stickLeft);
                            textMesh.text = string.Empty;
                            break;
                        case "Right Stick Left":
                            pfButtonIcons.SetDigitValue(stickLeft);
                            textMesh.text = string.Empty;
                            break;
                        case "Left Stick Right":
                            pfButtonIcons.SetDigitValue(stickRight);
                            textMesh.text = string.Empty;
                            break;
                        case "Right Stick Right":
                            pfButtonIcons.SetDigitValue(stickRight);
                            textMesh.text = string.Empty;
                            break;
                        case "D-Pad Up":
                            pfButtonIcons.SetDigitValue(dpadUp);
                            textMesh.text = string.Empty;
                            break;
                        case "D-Pad Down":
                            pfButtonIcons.SetDigitValue(dpadDown);
                            textMesh.text = string.Empty;
                            break;
                        case "D-Pad Left":
                            pfButtonIcons.SetDigitValue(dpadLeft);
                            textMesh.text = string.Empty;
                            break;
                        case "D-Pad Right":
                            pfButtonIcons.SetDigitValue(dpadRight);
                            textMesh.text = string.Empty;
                            break;
                    }
                    // Strips "Button " from any unmatched gamepad name, so "Button 4" becomes "4".
                    textMesh.text = textMesh.text.Replace("Button ", string.Empty);
                }
                // Mouse names keep their text minus the mouse-button wording; for example, "Mouse
                // Button 3" becomes "3".
                if (controllerType == 2)
                {
                    pfButtonIcons.SetDigitValue(keyboardMouse);
                    textMesh.text = name;
                    textMesh.text = textMesh.text.Replace("Mouse Button ", string.Empty);
                    textMesh.text = textMesh.text.Replace(" Mouse Button", string.Empty);
                }
            }
            else
            {
                // A missing binding shows the device icon for its type with no text, or the clear
                // icon for an unknown type.
                switch (controllerType)
                {
                    default: pfButtonIcons.SetDigitValue(clearValue); break;
                    case 0: pfButtonIcons.SetDigitValue(keyboard); break;
                    case 1: pfButtonIcons.SetDigitValue(gamepad); break;
                    case 2: pfButtonIcons.SetDigitValue(keyboardMouse); break;
                }
                textMesh.text = string.Empty;
            }
        }

    }

    // Returns if obj is active
    public static bool GetActiveSelf (GameObject obj)
    {
        return obj.activeSelf;
    }
    // Returns if obj is active in hierarchy
    public static bool GetActiveInHierarchy (GameObject obj)
    {
        return obj.activeInHierarchy;
    }
    /// <summary>
    /// SetActive is called only on an actual change of state.
    /// </summary>
    public static void SetActiveSafe (GameObject obj, bool value)
    {
        if (obj.activeSelf != value)
            obj.SetActive(value);
    }
    
    /// <summary>
    /// Runs pre-pause actions on hub NPCs and warnings in their active lists. Each type is
    /// confirmed first, because its static classID is only meaningful if it matches a pool
    /// registered in this stage.
    /// </summary>
    private static void ExecuteObjectsMethodsOnPrePause ()
    {
        FPBaseObject of = null;
        if (ConfirmClassWithPoolTypeID(typeof(FPHubNPC), FPHubNPC.classID))
        {
            of = null;
            while (ForEach(FPHubNPC.classID, ref of))
            {
                FPHubNPC o = (FPHubNPC)of;
                o.ExecutePrePauseActions();
            }
        }

        if (ConfirmClassWithPoolTypeID(typeof(Warning), Warning.classID))
        {
            of = null;
            while (ForEach(Warning.classID, ref of))
            {
                Warning o = (Warning)of;
                o.ExecutePrePauseActions();
            }
        }
    }

    /// <summary>
    /// Mirror of the pre-pause pass, run after objects are re-enabled.
    /// </summary>
    private static void ExecuteObjectsMethodsOnPostPause ()
    {
        FPBaseObject of = null;
        if (ConfirmClassWithPoolTypeID(typeof(FPHubNPC), FPHubNPC.classID))
        {
            of = null;
            while (ForEach(FPHubNPC.classID, ref of))
            {
                FPHubNPC o = (FPHubNPC)of;
                o.ExecutePostPauseActions();
            }
        }

        if (ConfirmClassWithPoolTypeID(typeof(Warning), Warning.classID))
        {
            of = null;
            while (ForEach(Warning.classID, ref of))
            {
                Warning o = (Warning)of;
                o.ExecutePostPauseActions();
            }
        }
    }

    /// <summary>
    /// Sets each registered object's active state from its activation mode and the camera bounds
    /// widened by activationRange. It then rebuilds every type's active list and fires OnActivation
    /// or OnDeactivation where the state changed. Example for XY_RANGE: camera left 0, right 400
    /// and range.x 64 admit x from -64 to 464 inclusive.
    /// </summary>
    void UpdateObjectActivation ()
    {
        int i;
        float cameraL = FPCamera.stageCamera.left;   // Camera's Left (X)
        float cameraR = FPCamera.stageCamera.right;  // Camera's Right (X)
        float cameraT = FPCamera.stageCamera.top;    // Camera's Top (Y)
        float cameraB = FPCamera.stageCamera.bottom; // Camera's Bottom (Y)
        Vector2 objPos;  // Object synced position
        objPos = new Vector2();
        int objCount = stageObjList.Length;
        bool objActive = false;

        // Clear stageObjTypeList's active lists
        for (i = 0; i < currentStage.stageObjTypeCount; i++)
        {
            // Active lists are rebuilt from scratch further down, so counts start at zero.
            stageObjTypeList[i].activeListSize = 0;
        }

        // Temporarily record all active objects' previous activity
        for (i = 0; i < currentStage.stageObjSpawnEnd; i++)
        {
            // The snapshot is taken before any change, so the later comparison sees each object's
            // previous state.
            if (stageObjList[i] != null)
            {
                stageObjPrevActiveState[i] = GetActiveInHierarchy(stageObjList[i].gameObject);
            }
        }

        // Updates objects' activation state
        for (i = 0; i < currentStage.stageObjSpawnEnd; i++)
        {
            if (stageObjList[i] != null)
            {
                if (stageObjList[i].stageListPos > -1)
                {
                    // Floating-position objects are tested at their transform; the others at their
                    // own position field.
                    if (stageObjList[i].allowFloatPositions)
                    {
                        objPos.x = stageObjList[i].transform.position.x;
                        objPos.y = stageObjList[i].transform.position.y;
                    }
                    else
                    {
                        objPos = stageObjList[i].position;
                    }
                    switch (stageObjList[i].activationMode)
                    {
                        case FPActivationMode.NEVER_ACTIVE:
                            SetActiveSafe(stageObjList[i].gameObject, false);
                            break;
                        case FPActivationMode.ALWAYS_ACTIVE:
                            SetActiveSafe(stageObjList[i].gameObject, true);
                            break;
                        case FPActivationMode.XY_RANGE:
                            if ((cameraL - stageObjList[i].activationRange.x) <= objPos.x && objPos.x <= (cameraR + stageObjList[i].activationRange.x) &&
                                (cameraB - stageObjList[i].activationRange.y) <= objPos.y && objPos.y <= (cameraT + stageObjList[i].activationRange.y))
                            {
                                SetActiveSafe(stageObjList[i].gameObject, true);
                            }
                            else
                            {
                                SetActiveSafe(stageObjList[i].gameObject, false);
                            }
                            break;
                        case FPActivationMode.X_RANGE:
                            if ((cameraL - stageObjList[i].activationRange.x) <= objPos.x && objPos.x <= (cameraR + stageObjList[i].activationRange.x))
                            {
                                SetActiveSafe(stageObjList[i].gameObject, true);
                            }
                            else
                            {
                                SetActiveSafe(stageObjList[i].gameObject, false);
                            }
                            break;
                        case FPActivationMode.Y_RANGE:
                            if ((cameraB - stageObjList[i].activationRange.y) <= objPos.y && objPos.y <= (cameraT + stageObjList[i].activationRange.y))
                            {
                                SetActiveSafe(stageObjList[i].gameObject, true);
                            }
                            else
                            {
                                SetActiveSafe(stageObjList[i].gameObject, false);
                            }
                            break;
                        case FPActivationMode.XY_INVERT:
                            if ((cameraL - stageObjList[i].activationRange.x) <= objPos.x && objPos.x <= (cameraR + stageObjList[i].activationRange.x) &&
                                (cameraB - stageObjList[i].activationRange.y) <= objPos.y && objPos.y <= (cameraT + stageObjList[i].activationRange.y))
                            {
                                SetActiveSafe(stageObjList[i].gameObject, false);
                            }
                            else
                            {
                                SetActiveSafe(stageObjList[i].gameObject, true);
                            }
                            break;
                        // SKIP leaves the object's active state to its own code.
                        case FPActivationMode.SKIP:
                            break;
                        default:
                            break;
                    }
                }
                else
                {
                    // Objects evicted or destroyed carry stageListPos -1 and are kept inactive.
                    SetActiveSafe(stageObjList[i].gameObject, false);
                }
            }
            else
            {
                // Empty slots count as previously inactive.
                stageObjPrevActiveState[i] = false;
            }
        }

        // Processing the rest
        for (i = 0; i < currentStage.stageObjSpawnEnd; i++)
        {
            // Activity is read again after all changes, because activeInHierarchy also depends on
            // parents that may have changed in the same pass. Active lists end up in stageObjList
            // order, which is the order ForEach visits.
            if (stageObjList[i] != null) {
                // Get the (latest) activity of each object
                objActive = GetActiveInHierarchy(stageObjList[i].gameObject);

                // Add to type pool active list if active
                if (objActive)
                {
                    AddObjectToTypePoolActiveList(stageObjList[i]);
                }

                // Call Activation/Deactivation method if required
                if (stageObjPrevActiveState[i] != objActive)
                {
                    if (objActive)
                    {
                        stageObjList[i].OnActivation();
                    }
                    else
                    {
                        stageObjList[i].OnDeactivation();
                    }
                }

            }
        }

    }

    /// <summary>
    /// Per-frame cache for GetActiveEnemies; null means no list has been built this frame.
    /// </summary>
    private static List<FPBaseEnemy> _cachedListActiveEnemies = null; // used by GetActiveEnemies
    /// <summary>
    /// Called each running frame after activation, so a cached enemy list never outlives the frame
    /// it was built in.
    /// </summary>
    private void ClearCachedData ()
    {
        _cachedListActiveEnemies = null;
    }

    /// <summary>
    /// Arms the registration countdown and resets the pause delay; objects have until the countdown
    /// ends to call RegisterObjectType.
    /// </summary>
    void DelayedSetupObjectList ()
    {
        objRegisterTimer = 5;
        pauseDelay = 0f;
        state = FPStageState.STATE_RUNNING;
    }

    /// <summary>
    /// Builds stageObjList from the registered pools. In each pool the first tempBufferSize entries
    /// are spawn buffers, which are detached and hidden, and the remaining entries are scene
    /// objects given consecutive slots from 0. Example: buffers of 2 and 0 with pool sizes 5 and 3
    /// fill slots 0 to 2 and 3 to 5, so spawning starts at slot 6.
    /// </summary>
    public static void SetupObjectList ()
    {
        currentStage.stageObjSpawnStart = 0;

        // Preload pools
        for (int i = 0; i < currentStage.stageObjTypeCount; ++i)
        {
            // Set up Buffer
            for (int j = 0; j < stageObjTypeList[i].tempBufferSize; ++j)
            {
                stageObjTypeList[i].list[j].stageListPos = -1;
                SetActiveSafe(stageObjTypeList[i].list[j].gameObject, false);
                stageObjTypeList[i].list[j].position.y += 140.0F;
            }

            // Set up rest of pool
            for (int j = stageObjTypeList[i].tempBufferSize; j < stageObjTypeList[i].poolSize; ++j)
            {
                // Each scene object learns its slot here, which ForEach, activation and pausing
                // rely on.
                stageObjList[currentStage.stageObjSpawnStart] = stageObjTypeList[i].list[j];
                stageObjList[currentStage.stageObjSpawnStart].stageListPos = currentStage.stageObjSpawnStart;
                currentStage.stageObjSpawnStart += 1;
            }
        }

        currentStage.stageObjSpawnPos = currentStage.stageObjSpawnStart;
        // The spawn region runs to the end of the 4096-slot array.
        currentStage.stageObjSpawnEnd = stageObjList.Length;

        // Nullify other positions
        for (int i = currentStage.stageObjSpawnStart; i < currentStage.stageObjSpawnEnd; ++i)
        {
            // Slots past the scene objects are emptied so they count as free.
            stageObjList[i] = null;
        }

        // State changed
        state = FPStageState.STATE_RUNNING;
    }

    /// <summary>
    /// Resets every type's static data while the pools still exist, then drops the registry. It
    /// goes through the Loading scene with nextScene set, or to ErrorMenu if sceneName cannot be
    /// loaded.
    /// </summary>
    public static void LoadScene (string sceneName)
    {
        // Must run before the lists below are replaced, because it reads each pool's objects.
        ResetStaticVariables();

        stageObjList = new FPBaseObject[0];
        stageObjTypeList = new FPObjectPool[0];
        objectsRegistered = false;
        currentStage.stageObjSpawnStart = 0;
        currentStage.stageObjSpawnEnd = 0;
        currentStage.stageObjTypeCount = 0;

        state = FPStageState.STATE_INIT;

        if (Application.CanStreamedLevelBeLoaded(sceneName))
        {
            FPSaveManager.currentSave.nextScene = sceneName;
            SceneManager.LoadScene("Loading");
        }
        else
        {
            SceneManager.LoadScene("ErrorMenu");
        }
    }

    /// <summary>
    /// Calls ResetStaticVars on one object per type, the first non-null entry, since a type's
    /// static values are shared by all of its instances.
    /// </summary>
    private static void ResetStaticVariables ()
    {
        // call on each type's static method to reset static values
        for (int i = 0; i < currentStage.stageObjTypeCount; ++i)
        {
            for (int j = 0; j < stageObjTypeList[i].totalObjectCount; ++j)
            {
                if (stageObjTypeList[i].list[j] != null)
                {
                    stageObjTypeList[i].list[j].ResetStaticVars();
                    break;
                }
            }
        }

        // individual classes reset here:
        NPCController.stage = null;
    }

    /// <summary>
    /// Adds objectRef to the pool for objType and returns the pool index, which serves as the class
    /// ID. A new pool gets 1024-entry lists, tempBufferSize clones of objectRef at its front as
    /// spawn buffers, and totalObjectCount from FindObjectsOfType at that moment. Each call then
    /// appends objectRef only while poolSize is below totalObjectCount; calls beyond that count are
    /// not stored.
    /// </summary>
    public static int RegisterObjectType (FPBaseObject objectRef, System.Type objType, int tempBufferSize = 0)
    {
        // Reset objRegisterTimer so objects have time to register themselves
        if (objRegisterTimer > 1)
        {
            // Each registration before the countdown ends gives the remaining objects another 5
            // frames.
            objRegisterTimer = 5;
        }

        int foundObjectTypePosition = -1;
        // Lookup by exact Type, so a subclass gets its own pool.
        for (int i = 0; i < currentStage.stageObjTypeCount; ++i)
        {
            if (stageObjTypeList[i].type == objType)
            {
                foundObjectTypePosition = i;
                break;
            }
        }

        if (foundObjectTypePosition == -1)
        {
            foundObjectTypePosition = currentStage.stageObjTypeCount;
            stageObjTypeList[foundObjectTypePosition].type = objType;
            stageObjTypeList[foundObjectTypePosition].name = objType.Name;
            // poolSize starts at the buffer size, so scene objects are appended after the buffer
            // clones.
            stageObjTypeList[foundObjectTypePosition].poolSize = tempBufferSize;
            stageObjTypeList[foundObjectTypePosition].list = new FPBaseObject[1024];
            stageObjTypeList[foundObjectTypePosition].activeList = new FPBaseObject[1024];
            stageObjTypeList[foundObjectTypePosition].stageListPos = new int[1024];
            stageObjTypeList[foundObjectTypePosition].tempBufferSize = tempBufferSize;
            stageObjTypeList[foundObjectTypePosition].tempBufferPos = 0;

            // Creating FP_XX instance in the beginning of its own pool
            FPBaseObject poolObj;
            for(int i = 0; i < tempBufferSize; i++)
            {
                // Clones are made from the registering object, so they copy its current settings.
                poolObj = Instantiate(objectRef.gameObject).GetComponent(objType) as FPBaseObject;
                if (poolObj != null) {
                    poolObj.name = objType.Name + " <pool instance " + i + ">";
                }
                stageObjTypeList[foundObjectTypePosition].list[i] = poolObj;
            }

            // The count is taken once, when the pool is created, and caps how many scene objects
            // the pool stores.
            stageObjTypeList[foundObjectTypePosition].totalObjectCount = FindObjectsOfType(objType).Length;

            currentStage.stageObjTypeCount += 1;
        }

        if (stageObjTypeList[foundObjectTypePosition].poolSize < stageObjTypeList[foundObjectTypePosition].totalObjectCount) {
            // The object is stored at the next free pool index, which SetupObjectList later turns
            // into a stage slot.
            stageObjTypeList[foundObjectTypePosition].list[stageObjTypeList[foundObjectTypePosition].poolSize] = objectRef;
            stageObjTypeList[foundObjectTypePosition].poolSize += 1;
        }

        return foundObjectTypePosition;
    }

    /// <summary>
    /// Scans every slot of the type array, not only those in use, and returns the first index whose
    /// name matches, or -1.
    /// </summary>
    public static int FindObjectType (string objName)
    {
        int index = -1;
        for (int objType = 0; objType < stageObjTypeList.Length; ++objType)
        {
            if (stageObjTypeList[objType].name == objName)
            {
                index = objType;
                break;
            }
        }
        return index;
    }

    /// <summary>
    /// Type-based counterpart of the name lookup, also returning -1 when no slot matches.
    /// </summary>
    public static int FindObjectType (Type objType)
    {
        int index = -1;
        for (int objTypeIndex = 0; objTypeIndex < stageObjTypeList.Length; ++objTypeIndex)
        {
            if (stageObjTypeList[objTypeIndex].type == objType)
            {
                index = objTypeIndex;
                break;
            }
        }
        return index;
    }

    /// <summary>
    /// True only when classID is within the used pools and that pool was registered under
    /// className; guards code that relies on a class's stored ID.
    /// </summary>
    public static bool ConfirmClassWithPoolTypeID (string className, int classID)
    {
        if (classID < 0 || classID >= currentStage.stageObjTypeCount)
        {
            return false;
        }
        return (stageObjTypeList[classID].name == className);
    }

    public static bool ConfirmClassWithPoolTypeID (Type classType, int classID)
    {
        if (classID < 0 || classID >= currentStage.stageObjTypeCount)
        {
            return false;
        }
        return (stageObjTypeList[classID].type == classType);
    }

    /// <summary>
    /// Steps through the active list of pool classID. Start a loop with objRef null and keep
    /// passing back the last returned object; each true return yields the next object, and false
    /// ends the loop after popping its level. A loop left early must call ForEachBreak, or its
    /// level stays on the stack for the rest of the frame.
    /// </summary>
    public static bool ForEach (int classID, ref FPBaseObject objRef)
    {
        if (classID < 0 || classID >= currentStage.stageObjTypeCount)
        {
            return false;
        }

        // Record fresh start
        if (currentStage.forEachStackPos < 0)
        {
            // The first loop of a frame starts at level 0.
            currentStage.forEachStackPos = 0;
        }
        if (objRef == null)
        {
            // If in the middle of another iteration in a previous level
            // (a ForEach loop that contains another ForEach loop),
            // push a new level onto the stack
            if (currentStage.forEachStackPos != 0 || (currentStage.forEachStackPos == 0 && currentStage.forEachStack[currentStage.forEachStackPos] != 0))
            {
                // A null objRef opens a new level only when the current one is in use, meaning
                // anything other than level 0 at count 0. Example: an outer loop at count 3 on
                // level 0 and an inner loop starting with null moves to level 1 at count 0,
                // leaving the outer count intact.
                currentStage.forEachStackPos++;
            }
            currentStage.forEachStack[currentStage.forEachStackPos] = 0;
        }

        // Forward iterate
        if (currentStage.forEachStack.Length > 0 && stageObjTypeList.Length > 0)
        {
            // The counter is the index of the next active-list entry; reaching activeListSize
            // resets and pops this level.
            if ( currentStage.forEachStack[currentStage.forEachStackPos] < stageObjTypeList[classID].activeListSize )
            {
                objRef = stageObjTypeList[classID].activeList[currentStage.forEachStack[currentStage.forEachStackPos]];
                currentStage.forEachStack[currentStage.forEachStackPos] += 1;
            }
            else
            {
                currentStage.forEachStack[currentStage.forEachStackPos] = 0;
                currentStage.forEachStackPos -= 1;
                return false;
            }

        }
        else
        {
            currentStage.forEachStackPos -= 1;
            return false;
        }

        return true;
    }

    /// <summary>
    /// Ends the current loop early: it clears that loop's counter and pops one level, so the
    /// enclosing loop resumes from its own counter.
    /// </summary>
    public static void ForEachBreak ()
    {
        if (0 <= currentStage.forEachStackPos && currentStage.forEachStackPos < currentStage.forEachStack.Length)
        {
            currentStage.forEachStack[currentStage.forEachStackPos] = 0;
        }
        currentStage.forEachStackPos--;
    }

    /// <summary>
    /// Steps the current counter back by one, so the same index is visited again; this stops a loop
    /// from skipping an entry after the current one was removed and later entries shifted down.
    /// </summary>
    public static void ForEachCurrentStackRewind()
    {
        if (0 <= currentStage.forEachStackPos && currentStage.forEachStackPos < currentStage.forEachStack.Length)
        {
            currentStage.forEachStack[currentStage.forEachStackPos]--;
        }
    }

    /// <summary>
    /// Gives an object created outside CreateStageObject a slot in stageObjList. It returns false
    /// before registration, and true for null or for an object already in its own slot. Otherwise
    /// it places the object in a free spawn slot, evicting the occupant if none is free.
    /// </summary>
    public static bool ValidateStageListPos(FPBaseObject stageObj)
    {
        // Only do validation once object pool traversal (step 2 : link with pool(s)) has completed

        if (!objectsRegistered)
        {
            return false;
        }

        // Trivial cases

        if (stageObj == null)
        {
            return true;
        }

        if
        (
            0 <= stageObj.stageListPos && stageObj.stageListPos < stageObjList.Length &&
            stageObjList[stageObj.stageListPos] == stageObj
        )
        {
            return true;
        }

        // Find spawn pos

        // Keep updating temporary spawn pos
        currentStage.stageObjSpawnPos = GetFreeSpawnPos(currentStage.stageObjSpawnPos);

        // The free-slot search starts from the last spawn position and wraps within the spawn
        // region. If it failed, the occupant is detached, forced to NEVER_ACTIVE and hidden. If
        // that occupant was active, it also leaves its type's active list and gets OnDeactivation.
        if (stageObjList[currentStage.stageObjSpawnPos] != null)
        {
            Debug.LogWarning(string.Format(
                "Warning! Method FPStage.ValidateStageListPos has not found a free spot in stageObjList " +
                "to create an object of type \"{0}\" (class ID = {1}); " +
                "the new object will replace gameObject \"{2}\" of type \"{3}\"",
                stageObj.GetType().Name, stageObj.objectID,
                stageObjList[currentStage.stageObjSpawnPos].gameObject.name,
                stageObjList[currentStage.stageObjSpawnPos].GetType().Name
            ));
            // Active state is read before hiding, so only an object that was active gets the
            // removal and callback.
            bool flagPreviousActive = GetActiveSelf(stageObjList[currentStage.stageObjSpawnPos].gameObject);

            stageObjList[currentStage.stageObjSpawnPos].stageListPos = -1;
            stageObjList[currentStage.stageObjSpawnPos].activationMode = FPActivationMode.NEVER_ACTIVE;
            SetActiveSafe(stageObjList[currentStage.stageObjSpawnPos].gameObject, false);

            if (flagPreviousActive)
            {
                RemoveObjectFromTypePoolActiveList(stageObjList[currentStage.stageObjSpawnPos]);
                stageObjList[currentStage.stageObjSpawnPos].OnDeactivation();
            }

            stageObjList[currentStage.stageObjSpawnPos] = null;
        }

        // Plug object in
        stageObj.stageListPos = currentStage.stageObjSpawnPos;
        // The object now owns this slot, so later calls return early at the ownership check above.
        stageObjList[currentStage.stageObjSpawnPos] = stageObj;

        return true;
    }

    /// <summary>
    /// Looks for a null slot from start to the end of the spawn region, then from
    /// stageObjSpawnStart up to start. When all are taken it returns an occupied slot, start + 1,
    /// or stageObjSpawnStart after the last slot, and the caller evicts it.
    /// </summary>
    private static int GetFreeSpawnPos(int start)
    {
        // Traverse from start to end of array
        for (int i = start; i < currentStage.stageObjSpawnEnd; ++i)
        {
            if (stageObjList[i] == null)
            {
                return i;
            }
        }

        // Traverse from start of array to before the starting position
        for (int i = currentStage.stageObjSpawnStart; i < start; ++i)
        {
            if (stageObjList[i] == null)
            {
                return i;
            }
        }

        // Default to start + 1, or simply the first item of the array if start is already in the end of the array
        return (start + 1 < currentStage.stageObjSpawnEnd) ? start + 1 : currentStage.stageObjSpawnStart;
    }

    /// <summary>
    /// Same search within the first tempBufferSize entries of a pool, where stageListPos -1 marks a
    /// free buffer instance. When none is free it returns start + 1, wrapping to 0.
    /// </summary>
    private static int GetFreeBufferPos(int classID, int start)
    {
        // Traverse from start to end of buffer
        for (int i = start; i < stageObjTypeList[classID].tempBufferSize; ++i)
        {
            if (stageObjTypeList[classID]
                .list[i].stageListPos <= -1)
            {
                return i;
            }
        }

        // Traverse from start of array to before the starting position
        for (int i = 0; i < start; ++i)
        {
            if (stageObjTypeList[classID]
                .list[i].stageListPos <= -1)
            {
                return i;
            }
        }

        // Default to start + 1, or simply the first item of the array if start is already in the end of the array
        return (start + 1 < stageObjTypeList[classID].tempBufferSize) ? start + 1 : 0;
    }

    /// <summary>
    /// Spawns an instance of class classID at (xpos, ypos) from the pool's buffer, places it in a
    /// stage slot and returns it. An out-of-range classID logs a warning and returns null. Stage
    /// slot and buffer entry both come from rolling positions that are reused, evicting older
    /// objects when the stage or buffer is full.
    /// </summary>
    public static FPBaseObject CreateStageObject (int classID, float xpos, float ypos)
    {
        // Out of bounds check
        if (classID < 0 || classID >= currentStage.stageObjTypeCount)
        {
            Debug.LogWarning(string.Format(
                "Warning! Method FPStage.CreateStageObject received a classID = {0} " + 
                "that is not within bounds of stage objects type list (0 - {1}); " + 
                "returning <null>, the caller script may throw an exception because of this",
                classID.ToString(), (currentStage.stageObjTypeCount).ToString()
            ));
            return null;
        }

        // Keep updating temporary spawn pos
        if (stageObjList[currentStage.stageObjSpawnPos] != null)
        {
            // The search runs only when the remembered slot is taken, and after a spawn it is, so
            // each spawn searches onward from the previous one.
            currentStage.stageObjSpawnPos = GetFreeSpawnPos(currentStage.stageObjSpawnPos);
        }

        // If temporarily spawn spot is occupied, clear object in that position
        if (stageObjList[currentStage.stageObjSpawnPos] != null)
        {
            if (objectsRegistered)
            {
                Debug.LogWarning(string.Format(
                    "Warning! Method FPStage.CreateStageObject has not found a free spot in stageObjList " +
                    "to create an object of type \"{0}\" (id {1}); " +
                    "the new object will replace gameObject \"{2}\" of type \"{3}\"",
                    ( (0 <= classID && classID < stageObjTypeList.Length && classID < currentStage.stageObjTypeCount) ? stageObjTypeList[classID].name : "<UNREGISTERED CLASS>" ), classID.ToString(),
                    stageObjList[currentStage.stageObjSpawnPos].gameObject.name,
                    stageObjList[currentStage.stageObjSpawnPos].GetType().Name
                ));
            }
            else
            {
                Debug.LogWarning(string.Format(
                    "Warning! An object of type \"{0}\" (id {1}) is being created via FPStage.CreateStageObject method when FPStage is still initializing, " +
                    "and no free spot has been found for it in stageObjList; " +
                    "the new object will replace gameObject \"{2}\" of type \"{3}\"",
                    ( (0 <= classID && classID < stageObjTypeList.Length && classID < currentStage.stageObjTypeCount) ? stageObjTypeList[classID].name : "<UNREGISTERED CLASS>"), classID.ToString(),
                    stageObjList[currentStage.stageObjSpawnPos].gameObject.name,
                    stageObjList[currentStage.stageObjSpawnPos].GetType().Name
                ));
            }

            bool flagPreviousActive = GetActiveSelf(stageObjList[currentStage.stageObjSpawnPos].gameObject);

            stageObjList[currentStage.stageObjSpawnPos].stageListPos = -1;
            stageObjList[currentStage.stageObjSpawnPos].activationMode = FPActivationMode.NEVER_ACTIVE;
            SetActiveSafe(stageObjList[currentStage.stageObjSpawnPos].gameObject, false);

            if (flagPreviousActive) {
                RemoveObjectFromTypePoolActiveList(stageObjList[currentStage.stageObjSpawnPos]);
                stageObjList[currentStage.stageObjSpawnPos].OnDeactivation();
            }

            stageObjList[currentStage.stageObjSpawnPos] = null;
        }

        // Since object will be created from the pool, clear object already occupying the pool position if any
        if (stageObjTypeList[classID].list[stageObjTypeList[classID].tempBufferPos].stageListPos > -1)
        {
            // Keep updating temporary buffer spawn pos
            stageObjTypeList[classID].tempBufferPos = GetFreeBufferPos(classID, stageObjTypeList[classID].tempBufferPos);

            // If temporarily spawn spot is still occupied after a free slot search, clear object in that position
            if (stageObjTypeList[classID].list[stageObjTypeList[classID].tempBufferPos].stageListPos > -1)
            {
                // A buffer instance still holding a stage slot is in use, so a free one is sought
                // first. When none is free, the instance at tempBufferPos is taken over: its old
                // stage slot is cleared and it is marked detached so it can be placed below.
                stageObjList[stageObjTypeList[classID].list[stageObjTypeList[classID].tempBufferPos].stageListPos] = null;
                stageObjTypeList[classID].list[stageObjTypeList[classID].tempBufferPos].stageListPos = -1;
            }
        }

        // Child object that carries parent's data
        stageObjList[currentStage.stageObjSpawnPos] = stageObjTypeList[classID].list[stageObjTypeList[classID].tempBufferPos];

        // Activate and place childObject
        bool objActive = GetActiveSelf(stageObjList[currentStage.stageObjSpawnPos].gameObject);
        // Active state was read before activation, so OnActivation fires only for an instance that
        // was hidden; a reused instance that was still active is only re-initialised by
        // ObjectCreated.
        SetActiveSafe(stageObjList[currentStage.stageObjSpawnPos].gameObject, true);
        stageObjList[currentStage.stageObjSpawnPos].position.x = xpos;
        stageObjList[currentStage.stageObjSpawnPos].position.y = ypos;
        // Both the position field and the transform are set, and the instance keeps its own z.
        stageObjList[currentStage.stageObjSpawnPos].transform.position = new Vector3(xpos, ypos, stageObjList[currentStage.stageObjSpawnPos].transform.position.z);
        stageObjList[currentStage.stageObjSpawnPos].stageListPos = currentStage.stageObjSpawnPos;

        // Initialize and wake up childObject
        stageObjList[currentStage.stageObjSpawnPos].ObjectCreated();
        if (!objActive) {
            AddObjectToTypePoolActiveList(stageObjList[currentStage.stageObjSpawnPos]);
            stageObjList[currentStage.stageObjSpawnPos].OnActivation();
        }

        return stageObjList[currentStage.stageObjSpawnPos];
    }

    /// <summary>
    /// Removes an object from play. It moves the object to x = -999, forces NEVER_ACTIVE and hides
    /// it. The active-list removal and OnDeactivation happen only if it was active. A buffer
    /// instance becomes reusable by CreateStageObject because its stageListPos is now -1.
    /// </summary>
    public static void DestroyStageObject (FPBaseObject objRef)
    {
        objRef.position.x = -999;
        objRef.transform.position = new Vector3(-999, 0, objRef.transform.position.z);
        if (objRef.stageListPos > -1 && objRef.stageListPos < stageObjList.Length)
        {
            if (stageObjList[objRef.stageListPos] == objRef)
            {
                // The slot is cleared only if it still points to this object, since an evicted
                // object's slot may already hold another.
                stageObjList[objRef.stageListPos] = null;
            }
            objRef.stageListPos = -1;
        }
        objRef.activationMode = FPActivationMode.NEVER_ACTIVE;

        // Auto shut down when destroyed
        bool objActive = GetActiveSelf(objRef.gameObject);
        SetActiveSafe(objRef.gameObject, false);

        if (objActive) {
            RemoveObjectFromTypePoolActiveList(objRef);
            objRef.OnDeactivation();
        }
    }

    /// <summary>
    /// Appends to the active list of the object's type, with objectID used as its class ID. Objects
    /// with interactWithObjects off are never listed.
    /// </summary>
    private static void AddObjectToTypePoolActiveList(FPBaseObject objRef)
    {
        if (objRef == null || !objRef.interactWithObjects)
            return;

        // Past 1024 entries, further objects are left out of the list without notice, so ForEach
        // never visits them.
        if (stageObjTypeList[objRef.objectID].activeListSize < 1024)
        {
            stageObjTypeList[objRef.objectID].activeList[stageObjTypeList[objRef.objectID].activeListSize] = objRef;
            stageObjTypeList[objRef.objectID].activeListSize += 1;
        }
    }

    private static void RemoveObjectFromTypePoolActiveList(FPBaseObject objRef)
    {
        if (objRef == null || !objRef.interactWithObjects)
            return;

        if (0 <= objRef.objectID && objRef.objectID < currentStage.stageObjTypeCount)
        {
            for (int i = 0; i < stageObjTypeList[objRef.objectID].activeListSize; ++i)
            {
                if (objRef == stageObjTypeList[objRef.objectID].activeList[i])
                {
                    if (i + 1 < stageObjTypeList[objRef.objectID].activeListSize)
                    {
                        // Later entries shift down one place, keeping the remaining order that
                        // ForEach visits; an object that is not found leaves the list unchanged.
                        System.Array.Copy
                        (
                            stageObjTypeList[objRef.objectID].activeList, i + 1,
                            stageObjTypeList[objRef.objectID].activeList, i, stageObjTypeList[objRef.objectID].activeListSize - (i + 1)
                        );
                    }
                    stageObjTypeList[objRef.objectID].activeListSize -= 1;
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Instantiate wrappers that also register the clone, and any FPBaseObject under it, in
    /// stageObjList; stageListPosValidated reports whether every placement succeeded.
    /// </summary>
    public static T InstantiateFPBaseObject<T>(T original, out bool stageListPosValidated) where T : UnityEngine.Object
    {
        T instantiatedClone = UnityEngine.Object.Instantiate<T>(original);
        stageListPosValidated = FPStage.ProcessInstantiatedFPBaseObjectValidation<T>(instantiatedClone);
        return instantiatedClone;
    }

    public static T InstantiateFPBaseObject<T>(T original, Transform parent, out bool stageListPosValidated) where T : UnityEngine.Object
    {
        T instantiatedClone = UnityEngine.Object.Instantiate<T>(original, parent);
        stageListPosValidated = FPStage.ProcessInstantiatedFPBaseObjectValidation<T>(instantiatedClone);
        return instantiatedClone;
    }

    public static T InstantiateFPBaseObject<T>(T original, Transform parent, bool worldPositionStays, out bool stageListPosValidated) where T : UnityEngine.Object
    {
        T instantiatedClone = UnityEngine.Object.Instantiate<T>(original, parent, worldPositionStays); 
        stageListPosValidated = FPStage.ProcessInstantiatedFPBaseObjectValidation<T>(instantiatedClone);
        return instantiatedClone;
    }

    public static T InstantiateFPBaseObject<T>(T original, Vector3 position, Quaternion rotation, out bool stageListPosValidated) where T : UnityEngine.Object
    {
        T instantiatedClone = UnityEngine.Object.Instantiate<T>(original, position, rotation); 
        stageListPosValidated = FPStage.ProcessInstantiatedFPBaseObjectValidation<T>(instantiatedClone);
        return instantiatedClone;
    }

    public static T InstantiateFPBaseObject<T>(T original, Vector3 position, Quaternion rotation, Transform parent, out bool stageListPosValidated) where T : UnityEngine.Object
    {
        T instantiatedClone = UnityEngine.Object.Instantiate<T>(original, position, rotation, parent);
        stageListPosValidated = FPStage.ProcessInstantiatedFPBaseObjectValidation<T>(instantiatedClone);
        return instantiatedClone;
    }

    /// <summary>
    /// Validates the clone as a component and, when it is a GameObject, each FPBaseObject that
    /// GetComponentsInChildren finds under it. The validation call comes before the &amp;&amp; so
    /// every object is still placed after an earlier failure. Before registration every call
    /// returns false, so the result is false.
    /// </summary>
    public static bool ProcessInstantiatedFPBaseObjectValidation<T>(T instantiatedClone) where T : UnityEngine.Object
    {
        bool stageListPosValidated = true;
        FPBaseObject iObj;

        // step 1 : inspect the cloned object itself
        iObj = instantiatedClone as FPBaseObject;
        if (iObj != null)
        {
            stageListPosValidated = FPStage.ValidateStageListPos(iObj) && stageListPosValidated;
        }

        // step 2 : inspect children of the cloned object as well
        GameObject go = instantiatedClone as GameObject;
        if (go != null)
        {
            FPBaseObject[] childObjects = go.GetComponentsInChildren<FPBaseObject>();
            if (childObjects != null && childObjects.Length > 0)
            {
                foreach (FPBaseObject childObj in childObjects)
                {
                    stageListPosValidated = FPStage.ValidateStageListPos(childObj) && stageListPosValidated;
                }
            }
        }

        return stageListPosValidated;
    }

    /// <summary>
    /// Replaces the player reference and clears the typed FPPlayer reference too, so the two never
    /// point at different objects.
    /// </summary>
    protected void SetNewBasePlayerInstance(FPBaseObject basePlayerInstance)
    {
        ClearPlayerInstanceReferences();

        this.playerInstance_Base = basePlayerInstance;
    }

    protected void ClearPlayerInstanceReferences()
    {
        this.playerInstance_Base = null;
        this.playerInstance_FPPlayer = null;
    }

    public FPBaseObject GetPlayerInstance()
    {
        return this.playerInstance_Base;
    }

    public FPPlayer GetPlayerInstance_FPPlayer()
    {
        return this.playerInstance_FPPlayer;
    }

    /// <summary>
    /// Returns INT32_PlayerInstanceType_FPPlayer (1) when the typed reference is set, Unlisted (0)
    /// for a plain base object, and None (-1) when nothing is stored.
    /// </summary>
    public int GetPlayerInstanceTypeAsIntRepresentation()
    {
        if (this.playerInstance_FPPlayer != null)
        {
            return INT32_PlayerInstanceType_FPPlayer;
        }
        else if (this.playerInstance_Base != null)
        {
            return INT32_PlayerInstanceType_Unlisted;
        }
        else
        {
            return INT32_PlayerInstanceType_None;
        }
    }

    /// <summary>
    /// Stores any non-null object as the base reference, and also as the typed reference when it is
    /// an FPPlayer. Only null returns false, and it leaves the old references in place.
    /// </summary>
    public bool SetPlayerInstance(FPBaseObject basePlayerInstance)
    {
        if (basePlayerInstance == null)
        {
            return false;
        }

        SetNewBasePlayerInstance(basePlayerInstance);

        FPPlayer fpplayerInstance = basePlayerInstance as FPPlayer;
        if (fpplayerInstance != null)
        {
            this.playerInstance_FPPlayer = fpplayerInstance;
            return true;
        }

        return true;
    }

    /// <summary>
    /// Typed variant; null is rejected without changing the stored references.
    /// </summary>
    public bool SetPlayerInstance_FPPlayer(FPPlayer fpplayerInstance)
    {
        if (fpplayerInstance == null)
        {
            return false;
        }
        SetNewBasePlayerInstance(fpplayerInstance);
        this.playerInstance_FPPlayer = fpplayerInstance;
        return true;
    }

    /// <summary>
    /// Same test as XY_RANGE activation but always on the position field, with inclusive bounds.
    /// </summary>
    public static bool IsStageObjectInRange(FPBaseObject objRef)
    {
        if (objRef.position.x >= FPCamera.stageCamera.left - objRef.activationRange.x)
        {
            if (objRef.position.x <= FPCamera.stageCamera.right + objRef.activationRange.x)
            {
                if (objRef.position.y <= FPCamera.stageCamera.top + objRef.activationRange.y)
                {
                    if (objRef.position.y >= FPCamera.stageCamera.bottom - objRef.activationRange.y)
                    {
                        return true;
                    }
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Inclusive box test on the position field; left must not exceed right, nor bottom exceed top,
    /// for any object to match.
    /// </summary>
    public static bool IsStageObjectInZone(FPBaseObject objRef, float left, float right, float bottom, float top)
    {
        if (objRef.position.x >= left)
        {
            if (objRef.position.x <= right)
            {
                if (objRef.position.y <= top)
                {
                    if (objRef.position.y >= bottom)
                    {
                        return true;
                    }
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Moves every active listed object inside the zone bounds by amount, except floating-position
    /// ones and those in exceptions.
    /// </summary>
    public static void PushAllObjectsInZone(Vector2 amount, float left, float right, float bottom, float top, 
        FPBaseObject[] exceptions = null)
    {
        FPBaseObject of;

        bool isValid = true;
        // Class IDs run from 0 to the number of used pools, so every registered type's active list
        // is walked.
        for (int objType = 0; objType < currentStage.stageObjTypeCount; ++objType)
        {
            of = null;
            while (FPStage.ForEach(objType, ref of))
            {
                isValid = IsStageObjectInZone(of, left, right, bottom, top);

                if (of.allowFloatPositions) {
                    isValid = false;
                }

                // Prevalidation on some object types
                if (isValid && exceptions != null)
                {
                    for (int exceptionId = 0; exceptionId < exceptions.Length; ++exceptionId)
                    {
                        if (exceptions[exceptionId] == of)
                        {
                            isValid = false;
                            break;
                        }
                    }
                }
                
                if (isValid)
                {
                    // Both the position field and the transform move, keeping them in step.
                    of.position += amount;
                    of.transform.position += new Vector3(amount.x, amount.y, 0);
                }
            }
        }
    }

    /// <summary>
    /// Marks preloading and starts the coroutine named "load" on the current stage, with the scene
    /// name stored in preloadName.
    /// </summary>
    public static void PreloadScene (string s)
    {
        currentStage.isPreloading = true;
        currentStage.preloadName = s;
        currentStage.StartCoroutine("load");
    }

    /// <summary>
    /// Walks the active FPPlayer list and returns the first player whose horizontal distance to
    /// parent is below range, closing the loop with ForEachBreak before returning. It returns null
    /// when no player qualifies or the FPPlayer pool is not registered. Example: with range 100, a
    /// player 40 units away is returned at once.
    /// </summary>
    public static FPPlayer FindNearestPlayer (FPBaseObject parent, float range = Mathf.Infinity)
    {
        // Goal:
        // Do not use this method if more than one player is always active at a time

        if (ConfirmClassWithPoolTypeID(typeof(FPPlayer), FPPlayer.classID))
        {
            FPBaseObject childObj = null;
            float distance = range;
            while (ForEach(FPPlayer.classID, ref childObj))
            {
                // Only the x axis counts; vertical distance is ignored.
                float testedDistance = Mathf.Abs(childObj.position.x - parent.position.x);
                if (testedDistance < distance)
                {
                    distance = testedDistance;
                    ForEachBreak();
                    return (FPPlayer)childObj;
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Collects players from the active-list array of the FPPlayer pool and, with
    /// includeInactivePlayers, also pool entries whose GameObject is active. It returns null when
    /// the type has no pool.
    /// </summary>
    public static List<FPPlayer> FindFPPlayers (bool includeInactivePlayers)
    {
        // Goal:
        // Get list of FP players from the active list, and optionally
        // the players of the whole pool whose game objects are active

        int typePos = FindObjectType(typeof(FPPlayer).Name);
        if (typePos > -1)
        {
            List<FPPlayer> playerList = new List<FPPlayer>(1);
            FPPlayer player = null;

            // The loop covers all 1024 entries, not just activeListSize; null entries drop out
            // through the as cast.
            foreach (FPBaseObject obj in stageObjTypeList[typePos].activeList)
            {
                player = obj as FPPlayer;
                if (player != null)
                {
                    playerList.Add(player);
                }
            }

            if (includeInactivePlayers)
            {
                // The full pool list is walked here, including spawn buffers and unused null
                // entries.
                foreach (FPBaseObject obj in stageObjTypeList[typePos].list)
                {
                    player = obj as FPPlayer;
                    if (player != null && player.gameObject.activeSelf)
                    {
                        playerList.Add(player);
                    }
                }
            }

            return playerList;
        }
        return null; // no FP Player type registered
    }

    /// <summary>
    /// GameObject overload that measures from parent's transform instead of a position field.
    /// </summary>
    public static FPPlayer FindNearestPlayer (GameObject parent, float range = Mathf.Infinity)
    {
        // Goal:
        // Do not use this method if more than one player is always active at a time

        if (ConfirmClassWithPoolTypeID(typeof(FPPlayer), FPPlayer.classID))
        {
            FPBaseObject childObj = null;
            float distance = range;
            while (ForEach(FPPlayer.classID, ref childObj))
            {
                float testedDistance = Mathf.Abs(childObj.position.x - parent.transform.position.x);
                if (testedDistance < distance)
                {
                    distance = testedDistance;
                    ForEachBreak();
                    return (FPPlayer)childObj;
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Gathers enemies from every pool whose type is FPBaseEnemy or a subclass, keeping active-list
    /// members that are active and enabled.
    /// </summary>
    private static List<FPBaseEnemy> ScanObjectPoolsForActiveEnemies()
    {
        List<FPBaseEnemy> activeEnemy = new List<FPBaseEnemy>(128);

        Type poolType;
        Type fpBaseEnemyType = typeof(FPBaseEnemy);
        FPBaseEnemy recordedEnemy = null;

        for (int objType = 0; objType < currentStage.stageObjTypeCount; ++objType)
        {
            if (stageObjTypeList[objType].activeListSize == 0)
            {
                continue;
            }

            poolType = stageObjTypeList[objType].type;
            // Pools are skipped by their registered type, so non-enemy types cost one check each.
            if (poolType != fpBaseEnemyType && !poolType.IsSubclassOf(fpBaseEnemyType))
            {
                continue;
            }

            for (int ps = 0; ps < stageObjTypeList[objType].activeListSize; ++ps)
            {
                recordedEnemy = stageObjTypeList[objType].activeList[ps] as FPBaseEnemy;
                if (recordedEnemy == null)
                {
                    continue;
                }

                if (recordedEnemy.isActiveAndEnabled)
                {
                    activeEnemy.Add(recordedEnemy);
                }
            }
        }

        return activeEnemy;
    }

    /// <summary>
    /// By default returns the list cached for this frame, building it on first use; the caller
    /// receives that shared list itself. useCachedData false forces a fresh scan, which is stored
    /// as the cache only when overwriteCachedData is set.
    /// </summary>
    public static List<FPBaseEnemy> GetActiveEnemies(bool useCachedData = true, bool overwriteCachedData = false)
    {
        if (useCachedData)
        {
            if (_cachedListActiveEnemies == null)
            {
                _cachedListActiveEnemies = ScanObjectPoolsForActiveEnemies();
            }
            return _cachedListActiveEnemies;
        }

        List<FPBaseEnemy> activeEnemies = ScanObjectPoolsForActiveEnemies();
        if (overwriteCachedData)
        {
            _cachedListActiveEnemies = activeEnemies;
        }

        return activeEnemies;
    }

    /// <summary>
    /// Returns the closest targetable enemy within range, or null. It must have health above 0,
    /// must not be parent, and must not belong to parentFaction. Squared distances avoid square
    /// roots: range 100 gives a limit of 10000, and an enemy 30 away scores 900, which beats it.
    /// </summary>
    public static FPBaseEnemy FindNearestEnemy(FPBaseObject parent, float range, string parentFaction = "")
    {
        FPBaseEnemy nearestEnemy = null;
        float nearestDistance = range * range;
        float result;

        bool useSquaredDistance = false;
        // When range squared overflows to infinity, as with an infinite range, plain distances are
        // compared until the first hit. That hit's squared distance then becomes the limit and
        // squared mode resumes.
        if (!float.IsInfinity(nearestDistance))
        {
            useSquaredDistance = true;
        }
        else
        {
            nearestDistance = range;
        }

        FPBaseEnemy enemy = null;
        List<FPBaseEnemy> activeEnemies = GetActiveEnemies(useCachedData: true, overwriteCachedData: false);

        for (int i = 0; i < activeEnemies.Count; ++i)
        {
            enemy = activeEnemies[i];
            // Instance IDs are compared, so the parent itself is never returned even if it is an
            // enemy.
            if (enemy.CanBeTargeted() && enemy.health > 0 &&
                enemy.GetInstanceID() != parent.GetInstanceID() && enemy.faction != parentFaction)
            {
                if (useSquaredDistance)
                {
                    result = Vector2.SqrMagnitude(parent.position - enemy.position);
                    if (result < nearestDistance)
                    {
                        nearestDistance = result;
                        nearestEnemy = enemy;
                    }
                }
                else
                {
                    result = Vector2.Distance(parent.position, enemy.position);
                    if (result < nearestDistance)
                    {
                        nearestEnemy = enemy;
                        nearestDistance = result * result;
                        if (!float.IsInfinity(nearestDistance))
                        {
                            useSquaredDistance = true;
                        }
                        else
                        {
                            nearestDistance = result;
                        }
                    }
                }
            }
        }

        return nearestEnemy;
    }

    /// <summary>
    /// True as soon as any qualifying enemy lies strictly inside the box of half-width xRange and
    /// half-height yRange around parent; the targeting rules are those of FindNearestEnemy.
    /// </summary>
    public static bool CheckForAnyFPBaseEnemyInRange(FPBaseObject parent, float xRange, float yRange, string parentFaction = "")
    {
        FPBaseEnemy enemy = null;
        List<FPBaseEnemy> activeEnemies = GetActiveEnemies(useCachedData: true, overwriteCachedData: false);
        for (int i = 0; i < activeEnemies.Count; ++i)
        {
            enemy = activeEnemies[i];

            if (enemy.CanBeTargeted() && enemy.health > 0 &&
                enemy.GetInstanceID() != parent.GetInstanceID() && enemy.faction != parentFaction &&
                enemy.position.x < (parent.position.x + (xRange)) && enemy.position.x > (parent.position.x - (xRange)) &&
                enemy.position.y < (parent.position.y + (yRange)) && enemy.position.y > (parent.position.y - (yRange)))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Each piece keeps the world transform, layer and sprite rendering settings of the renderer it
    /// replaces. The new objects are not parented to the boss, and the animator is left disabled
    /// here.
    /// </summary>
    public static void DismantleBoss (GameObject boss, Animator a = null, Type[] typesNotToPutInDebris = null)
    {
        // Goal:
        // Turn off the visible sprites in the boss hierarchy and replace each with a
        // detached child sprite clone that flies away as debris.

        Transform[] debrisList = boss.GetComponentsInChildren<Transform>();

        // Child sprite reference object
        FPChildSprite childSpriteRef = null;

        // Disable animator temporarily if available, since it also looks to apply to the clone objects 
        // if active
        if (a != null)
        {
            a.enabled = false;
        }

        // List of SpriteRenderer components
        foreach (Transform debrisPiece in debrisList)
        {
            // Disable any boss weak point on this piece
            BossWeakpoint bw = debrisPiece.gameObject.GetComponent<BossWeakpoint>();
            // Weak points are switched off on every transform in the hierarchy, with or without a
            // sprite.
            if (bw != null)
            {
                bw.enabled = false;
            }

            // Reset to null to ensure we do another evaluation
            childSpriteRef = null;

            foreach (SpriteRenderer piece in debrisPiece.gameObject.GetComponents<SpriteRenderer>())
            {
                // Proceed to the next component if no sprite renderer found
                if (piece == null)
                {
                    continue;
                }

                // Ignore disabled renderers
                if (piece.enabled == false)
                {
                    continue;
                }

                // Proceed to the next component if the sprite renderer found has no sprite components
                if (piece.sprite == null)
                {
                    continue;
                }

                // Create a clone of the renderer-forward object and share its renderer components content to the new game object
                GameObject child = new GameObject(boss.gameObject.name + "_Debris_" + piece.sprite.name);
                // World position, rotation and local scale are copied; the clone has no parent, so
                // its local scale acts as its world scale.
                child.transform.position = debrisPiece.transform.position;
                child.transform.rotation = debrisPiece.transform.rotation;
                child.transform.localScale = debrisPiece.transform.localScale;
                child.layer = debrisPiece.gameObject.layer;
                SpriteRenderer childSpriteRenderer = child.AddComponent<SpriteRenderer>();
                childSpriteRenderer.sprite = piece.sprite;
                childSpriteRenderer.color = piece.color;
                childSpriteRenderer.flipX = piece.flipX;
                childSpriteRenderer.flipY = piece.flipY;
                childSpriteRenderer.material = piece.material;
                childSpriteRenderer.drawMode = piece.drawMode;
                childSpriteRenderer.sortingLayerID = piece.sortingLayerID;
                childSpriteRenderer.sortingOrder = piece.sortingOrder;

                // Turn off the sprite's visibility
                piece.enabled = false;

                // Reference to make this child sprite fly
                childSpriteRef = child.AddComponent<FPChildSprite>();

            }

            // Make the child sprite fly, if applicable
            if (childSpriteRef != null)
            {
                childSpriteRef.detachFromParent = true;
                childSpriteRef.parentObject = null;
                // Horizontal speed is a fifth of the offset from the boss, so pieces fly outward;
                // a piece 50 units right of the boss gets 10. Vertical speed is random between 2
                // and 10.
                childSpriteRef.velocity.x = (childSpriteRef.transform.position.x - boss.transform.position.x) * 0.2f;
                childSpriteRef.velocity.y = UnityEngine.Random.Range(2f, 10f);
            }
        }

    }
    /// <summary>
    /// Separator for WrapText: spaces only, so newline characters stay inside words.
    /// </summary>
    private static char[] charSeparator = new char[1] {' '};

    /// <summary>
    /// Greedy word wrap to lineLength characters per line, splitting a word longer than a line into
    /// line-sized pieces. lineLength must be above 0 for non-empty input, since it divides the
    /// input length for the builder capacity. With lineLength 6, "aa bbb cc" becomes "aa bbb", a
    /// break, then "cc". With lineLength 4, "abcdefghij" gives lines of 4, 4 and 2 characters.
    /// </summary>
    public static string WrapText (string input, int lineLength)
    {
        if (string.IsNullOrEmpty(input))
        {
            return input;
        }

        // Split string by char ' '
        string[] words = input.Split(charSeparator, StringSplitOptions.None);

        // Prepare result
        StringBuilder result = new StringBuilder(input.Length + (input.Length / lineLength) + 1);

        // Temp line string
        string overflowStr = String.Empty;

        // Lenght of current line
        int currentLineLength = 0;

        bool currentLineEmpty = false;  // true when the current line consists of a single "\n"

        // Traverse all words
        for(int i = 0; i < words.Length; )
        {
            // Clear overflowStr by moving its content to the current new line if necessary
            if (overflowStr == String.Empty)
            {
                // If there is already any word appended to the formatted string
                // (Determined by 'currentLineLength > 0') , in the case of a fixed newline"\n,
                // current empty line ("\n\n"), or one or more quote symbols
                if (currentLineLength > 0 || currentLineEmpty)
                {
                    // If the amount of characters in the current line..
                    // .. can't be added with the next word (+1 is added for whitespace " ")
                    if (currentLineLength + 1 + words[i].Length > lineLength)
                    {
                        // Put the next word into the new line
                        result.AppendLine();

                        // Beginning a new line so the current line has been reset
                        currentLineLength = 0;
                        // Empty words come from consecutive spaces; the flag gives the following
                        // word a leading space, and it is cleared here because the word retried on
                        // the new line starts without one.
                        currentLineEmpty = false;

                        // Don't increment i here, we handle it in the beginning of the loop during the next iteration
                        // Output: same word, new line
                    }
                    else
                    {
                        // Append same line
                        result.Append(" " + words[i]);

                        // Increment line length
                        currentLineLength += 1 + words[i].Length;

                        // Increment i loop counter
                        ++i;
                        // Output: whitespace + new word, same line
                    }
                }
                // An overflow is expected to happen when appending new letters on an empty line
                else if (words[i].Length > lineLength)
                {
                    // Add empty new line
                    result.AppendLine(words[i].Substring(0, lineLength));

                    // Put extra characters in temp overflow storage to be processed by next iterations of the loop
                    overflowStr = words[i].Substring(lineLength);
                    // Output: first segment of words[i] (substring), overflowStr virtually partition remaining characters

                    // We don't increment the loop counter here
                }
                // Append new word on an empty line, next conditional evaluation may or may not result in new line
                // depending on the length of following next words that come one by one in encounter order
                else
                {
                    // Add whole word in the same line, possibly on the beginning of a new line
                    result.Append(words[i]);

                    // Update current line length
                    currentLineLength = words[i].Length;

                    // Is this representative of a ""\n?
                    currentLineEmpty = (words[i] == String.Empty);

                    // Increment i loop counter
                    ++i;
                }
            }
            // Evaluate temp line string length
            else if (overflowStr.Length > lineLength)
            {
                // Add new line string
                result.AppendLine(overflowStr.Substring(0, lineLength));
                
                // Truncate part of taken out string
                overflowStr = overflowStr.Substring(lineLength);
                //Output: new line, overflowStr now shorter than before

                // Don't increment the loop counter here
            }
            else
            {
                // Put sentence in the remaining newline string
                result.Append(overflowStr);

                // Update current line length
                currentLineLength = overflowStr.Length;

                // Reset overflow
                overflowStr = String.Empty;

                // Increment i loop counter
                ++i;
            }
            //Output: same line, same i
        }

        return result.ToString();
    }

    /// <summary>
    /// time is in hundredths of a second, so 12345 gives 2 minutes, 3 seconds and 45 hundredths:
    /// 02'03"45. Minutes wrap at 100, and zero or negative input gives the dashed placeholder.
    /// </summary>
    public static string TimeToString(int time)
    {
        // Return a time string in mm:ss.ff format

        // If time is zero..
        if (time <= 0)
        {
            return "--'--\"--";
        }

        // Split the time up so we can print it out as a minute, second, and centisecond that has two digits each
        return ((time / (100 * 60)) % 100).ToString("00") + "'" + ((time / 100) % 60).ToString("00") + "\"" + (time % 100).ToString("00");
    }

    /// <summary>
    /// The parts are formatted as given; their total in hundredths only decides whether the
    /// placeholder is shown, as for 0, 0, 0.
    /// </summary>
    public static string TimeToString(int min, int sec, int milli)
    {
        // Return a time string in mm:ss.ff format

        // Transform tracker
        int time = (min * 100 * 60) + (sec * 100) + milli;
        // If stage time is zero..
        if (time <= 0)
        {
            return "--'--\"--";  // -- . --
        }

        // Split the time up to two digits for each time value
        return min.ToString("00") + "'" + sec.ToString("00") + "\"" + milli.ToString("00");
    }

    /// <summary>
    /// Reads the live clock of currentStage and marks it " (disabled)" while timeEnabled is off.
    /// </summary>
    public static string StageTimeToString()
    {
        // Return a time string in mm:ss.ff format

        return currentStage.minutes.ToString("00") + "'" + currentStage.seconds.ToString("00") + "\"" + currentStage.milliSeconds.ToString("00") + (timeEnabled ? string.Empty : " (disabled)");
    }

    /// <summary>
    /// Triangle wave with cosine's period and extremes: 1 at 0, 0 at pi/2, -1 at pi, 0 at 3pi/2 and
    /// 1 again at 2pi, linear in between. Example at x = pi: floorMod 1, slope 2, offset -2,
    /// fraction 0, result -1.
    /// </summary>
    public static float LinearCos(float x)
    {
        // Linear cosine function

        // 1/pi
        float oneOverPi = 0.31830987f;

        // Floor(x/pi) mod 2
        float floorMod = Mathf.Repeat(Mathf.Floor(oneOverPi * x), 2);

        // Offset
        float offset = -2 * floorMod;   // -2*floorMod
        // Even half-periods fall from 1 to -1 with slope -2 and offset 0; odd ones rise from -1 to
        // 1 with slope 2 and offset -2, both plus the final 1.
        float slope = 2 * (-1 + 2 * floorMod);  // 2*(-1 + 2*floorMod)

        // Return value
        return (oneOverPi * x - Mathf.Floor(oneOverPi * x)) * slope + offset + 2 / 2;     // 2/2 = 1, just keeping the function invariance
    }

    /// <summary>
    /// Dead players are counted only when includeDeadPlayers is true.
    /// The type is not checked first, so it yields 0 when FPPlayer.classID is not registered.
    /// </summary>
    public static int NumberOfPlayers(bool includeDeadPlayers = true)
    {
        FPBaseObject of = null;
        FPPlayer o;
        int result = 0;
        // A full pass that starts with null opens its own ForEach level, so it can run inside
        // another ForEach loop.
        while (ForEach(FPPlayer.classID, ref of))
        {
            o = (FPPlayer)of;
            if (!includeDeadPlayers && o.state != o.State_KO && o.state != o.State_CrushKO)
            {
                result += 1;
            }
            else if (includeDeadPlayers)
            {
                result += 1;
            }
        }
        return result;
    }

    /// <summary>
    /// Finds the player object by GameObject name and points its inputMethod back at
    /// GetInputFromPlayer1; nothing happens if the object or its FPPlayer component is missing.
    /// </summary>
    public static void RestorePlayerInput(string playerName = "Player 1")
    {
        GameObject toGo = GameObject.Find(playerName);
        if (toGo != null)
        {
            FPPlayer p = toGo.gameObject.GetComponent<FPPlayer>();
            if (p != null)
            {
                p.inputMethod = p.GetInputFromPlayer1;
            }
        }
    }
}
