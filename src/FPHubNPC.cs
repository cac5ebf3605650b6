/*
 * Runs a hub-world NPC as a per-frame state machine: the `state` delegate switches between
 * wandering, flying and perching, chatting with another NPC, and talking to the player, and
 * `Update` mirrors the facing onto the two child prompt sprites. `Start` sizes the saved dialog
 * history, builds `sortedPriorityList` and registers the class with the stage. `TalkCheck` shows
 * the button prompt for the nearest NPC that has valid dialog and calls `Talk`, which picks a
 * dialog, skips lines not meant for the player's character and sends the text to
 * `NPCController.stage`. `State_Talk` then steps through lines, option lists and shop menus, walks
 * the player into place, and cleans up once the dialog box closes. Whether a dialog can play
 * depends on story flags and stage-door flags read through `FlagStatus`.
 */
using System.Runtime.CompilerServices;
using System.Collections.Generic;
using UnityEngine;

public class FPHubNPC : FPBase360
{
    // Core Shared Behavior
    #region CORE
    public FPObjectState state;
    /// <summary>
    /// Counts frame time in the default state; every time it passes 30 the NPC turns toward the
    /// nearest player and the count restarts.
    /// </summary>
    private float lookTimer;
    [HideInInspector]
    public Animator animator;

    [Header("NPC Settings")]
    public string NPCName;
    /// <summary>
    /// Selects tutorial behaviour (autoplay, no player walk-in) and, at the end of a talk, the pose
    /// the player takes: Chat, ChatCrouch, LookUp or ChatBack.
    /// </summary>
    public NPCType NPCType;
    public bool lookAtPlayer;
    public bool canTalk;
    public bool inanimate;
    /// <summary>
    /// Indexed by the player's characterID cast to int; an empty entry, or an array too short for
    /// that index, means no approach animation for that character.
    /// </summary>
    public string[] animateOnPlayerApproach;
    /// <summary>
    /// Extra conversation choices that are appended after a line's own options whenever that line
    /// has showTopics set.
    /// </summary>
    public NPCDialogTopic[] dialogTopics;
    public NPCDialog[] dialog;
    /// <summary>
    /// The options currently on screen. `State_WaitForCommand` reads the chosen entry's nextLine,
    /// dialogID, hideObject and doorFlag from this array, so it must match what `ShowOptions` was
    /// given.
    /// </summary>
    private NPCDialogOption[] topicList;
    /// <summary>
    /// Countdown in stage time units before a tutorial NPC starts its dialog by itself. `Start`
    /// forces it to -10 for any other type, and the default state never lets it drop below -10.
    /// </summary>
    public float tutorialDelay;
    /// <summary>
    /// Used only by tutorial NPCs: the conversation stays open while the player is within this
    /// distance or the dialog box is still typing.
    /// </summary>
    public float maxDistToPlayer;
    public TutorialManager tutorialManager;

    [Header("Shop Settings")]
    public GameObject[] shopMenu;
    public Sprite NPCSprite;
    /// <summary>
    /// Copied unchanged, together with musicID, itemCosts, starCardRequirements and
    /// payWithCrystals, into the `MenuShop` of an instantiated shop menu.
    /// </summary>
    public FPPowerup[] itemsForSale;
    public FPMusicTrack[] musicID;
    public int[] itemCosts;
    public int[] starCardRequirements;
    public bool payWithCrystals;

    /// <summary>
    /// The other NPC in the current NPC-to-NPC chat, set on both sides when the chat starts and
    /// cleared on both sides in `StopNPCTalk`.
    /// </summary>
    private FPHubNPC npcInterlocutor;
    private FPChildSprite talkBubble;
    private FPChildSprite talkNew;
    /// <summary>
    /// Time left before this NPC may start another NPC-to-NPC chat. It is reset to NPCTalkCooldown
    /// after every conversation and only counts down in the default state.
    /// </summary>
    private float npcTalkCooldownTime;
    /// <summary>
    /// True when at least one unseen dialog currently passes its flag checks. It controls whether
    /// the "new" marker shows for non-tutorial NPCs.
    /// </summary>
    [HideInInspector]
    public bool unreadDialog;
    /// <summary>
    /// Set when a tutorial dialog auto-starts. While it is set, a raised barrier flag in
    /// tutorialManager ends the talk.
    /// </summary>
    private bool firstRead;

    /// <summary>
    /// The walk area, given as offsets from `start` (the spawn position). The NPC turns around when
    /// it leaves the area horizontally, and while flying it climbs only while below start.y + top.
    /// </summary>
    [Header("Movement Settings")]
    public FPHitBox walkRange;
    public bool hasRunAnimation;
    /// <summary>
    /// One shared timer for idle, walk, flight, perch and NPC-chat durations. Each state change
    /// sets or randomises it, so its meaning depends on the current state.
    /// </summary>
    private float movementTimer;
    private bool isWalking;
    /// <summary>
    /// Spawn position captured in `Start`. It anchors walkRange at runtime, while the editor gizmo
    /// draws walkRange around the current transform.
    /// </summary>
    private Vector2 start;

    [Header("Flight Settings")]
    public bool canFly;
    /// <summary>
    /// Makes `Start` begin in `State_Perch` instead of `State_Default`.
    /// </summary>
    public bool perched;
    public FPHubNPCPerch[] perchLocations;
    /// <summary>
    /// When set, a flight looks for a perch after 60 time units, and landing on that perch returns
    /// the NPC to `State_Default` instead of `State_Perch`.
    /// </summary>
    public bool groundPerch;
    /// <summary>
    /// Added to each perch transform's position, both when searching for a nearby perch and as the
    /// point the NPC glides to.
    /// </summary>
    public Vector2 perchOffset;
    /// <summary>
    /// Lets `State_Flying` look for a perch within 100 units on each axis. It is set on take-off
    /// from a walk and cleared on take-off from a perch.
    /// </summary>
    private bool goToPerch;
    /// <summary>
    /// Index into perchLocations chosen in `State_Flying` and used as the glide target by
    /// `State_MoveToPerch`.
    /// </summary>
    private int targetPerch;

    [Header("Debug")]
    public bool debugMode;
    public FPDialogHistory debugDialogHistory;

    /// <summary>
    /// Stage type id shared by all FPHubNPC instances. It is assigned in `Start` and used with
    /// `FPStage.ForEach` to visit the other NPCs; `ResetStaticVars` sets it back to -1.
    /// </summary>
    public static int classID = -1;

    private FPPlayer targetPlayer;
    private Vector3 targetDialogPosition;
    /// <summary>
    /// Index into dialog for the active conversation. It stays -1 until `SetCurrentDialog` finds a
    /// valid entry, and `Talk` does nothing while it is negative.
    /// </summary>
    private int currentDialog = -1;
    /// <summary>
    /// Index into the active dialog's lines. `CheckForCharacterLines` moves it forward past lines
    /// meant for other characters.
    /// </summary>
    private int currentLine;
    /// <summary>
    /// Position in sortedPriorityList used last. `SetCurrentDialog` starts searching from the next
    /// slot, so repeated talks rotate through the valid dialogs.
    /// </summary>
    private int currentPriority = -1;
    /// <summary>
    /// Dialog indices ordered by descending priority, with unseen dialogs placed before seen ones.
    /// Both `CheckForUnreadDialog` and `SetCurrentDialog` walk it in this order.
    /// </summary>
    [HideInInspector]
    public int[] sortedPriorityList;
    private float arrowTimer;
    private AudioSource audioChannel;
    /// <summary>
    /// True when `Talk` was called with moveToNPC false. Then `State_Talk` does not walk the player
    /// into place.
    /// </summary>
    private bool disablePlayerWalking;
    /// <summary>
    /// Once an option with hideObject is chosen, the default state sets activation to NEVER_ACTIVE
    /// and returns early every frame.
    /// </summary>
    private bool hide;
    /// <summary>
    /// Counts up to 5 while the player is being walked in. Before it reaches 5 the walk goes on
    /// even if the player's x position did not change, so a player who is still starting to move is
    /// not taken as stuck.
    /// </summary>
    private float playerWalkDelay;

    // Public variable to change the height of the speech balloon. Offsets from NPC's center position
    public float buttonPromptHeight = 80;

    /// <summary>
    /// When false, dialog history is neither read nor written, and no unread marker is computed.
    /// </summary>
    public bool checkUnreadDialog = true;

    /// <summary>
    /// Horizontal distance at which a tutorial NPC reacts to the player. No vertical check is made.
    /// </summary>
    public float autoplayRange = 128f;

    /// <summary>
    /// Index into tutorialManager.barrierFlags that ends an auto-started tutorial talk once set.
    /// </summary>
    public int tutorialFlag = -1;

    // Activation mode to restore once a conversation ends.
    private FPActivationMode originalActivationMode = FPActivationMode.XY_RANGE;

    // When true the shop menu is instantiated from the prefab, otherwise the existing menu object is activated.
    public bool instantiateShop = true;

    [Header("Talk To Other NPCS")]
    public bool NPCTalking = true;
    public string[] NPCTalkPose = new string[] { "Pose1" };
    /// <summary>
    /// Full cooldown after a conversation. `Start` instead picks a random value between half this
    /// and this, so NPCs do not all start chatting on the same frame.
    /// </summary>
    public float NPCTalkCooldown = 300f;
    /// <summary>
    /// Begins true. It is cleared on the first successful proximity check for non-tutorial NPCs;
    /// for tutorial NPCs it is cleared only when the tutorial auto-plays. While it is true, no Talk
    /// or Look prompt is shown.
    /// </summary>
    private bool unreadTutorial = true;
    /// <summary>
    /// A value of -1 or less turns off the idle/walk cycle; a flying NPC with that setting instead
    /// takes off after walkTime.
    /// </summary>
    public float idleTime = -1f;
    public float walkTime = 120f;
    /// <summary>
    /// Upper bound of the random head start given to movementTimer at each idle/walk switch, which
    /// makes each phase that much shorter.
    /// </summary>
    public float randomness = 60f;
    public bool randomDirectionOnMove = true;
    public float walkSpeed = 3f;
    public float acceleration = 0.2f;
    public float flightSpeed = 5f;
    public float flightAcceleration = 0.1f;
    public float flightTime = 300f;

    /// <summary>
    /// Editor-only drawing of the walkRange rectangle as four white lines, using offsets from the
    /// current transform position.
    /// </summary>
    void OnDrawGizmosSelected()
    {
        if (walkRange.visible == true)
        {
            Vector3 p1;
            Vector3 p2;
            p1.z = 0;
            p2.z = 0;

            Gizmos.color = new Color(1, 1, 1, 1);
            p1.x = transform.position.x + walkRange.left;
            p2.x = transform.position.x + walkRange.right;
            p1.y = transform.position.y + walkRange.top;
            p2.y = transform.position.y + walkRange.top;

            Gizmos.DrawLine(p1, p2);

            p1.x = transform.position.x + walkRange.left;
            p2.x = transform.position.x + walkRange.right;
            p1.y = transform.position.y + walkRange.bottom;
            p2.y = transform.position.y + walkRange.bottom;

            Gizmos.DrawLine(p1, p2);

            p1.x = transform.position.x + walkRange.left;
            p2.x = transform.position.x + walkRange.left;
            p1.y = transform.position.y + walkRange.top;
            p2.y = transform.position.y + walkRange.bottom;

            Gizmos.DrawLine(p1, p2);

            p1.x = transform.position.x + walkRange.right;
            p2.x = transform.position.x + walkRange.right;
            p1.y = transform.position.y + walkRange.top;
            p2.y = transform.position.y + walkRange.bottom;

            Gizmos.DrawLine(p1, p2);
        }
    }

    /// <summary>
    /// Clears the shared classID so a new stage registers the type again.
    /// </summary>
    public override void ResetStaticVars()
    {
        base.ResetStaticVars();
        classID = -1;
    }

    // Use this for initialization
    void Start()
    {
        debugMode = false;

        if(debugMode){
            FPSaveManager.npcDialogHistory[FPSaveManager.GetNPCNumber(NPCName)] = debugDialogHistory;
        }

        // The saved history array is replaced with a fresh, all-unseen array only if it is missing
        // or shorter than dialog. A longer saved array is kept as is.
        if(FPSaveManager.npcDialogHistory[FPSaveManager.GetNPCNumber(NPCName)].dialog == null
        || FPSaveManager.npcDialogHistory[FPSaveManager.GetNPCNumber(NPCName)].dialog.Length < dialog.Length){
            FPSaveManager.npcDialogHistory[FPSaveManager.GetNPCNumber(NPCName)].dialog = new bool[dialog.Length];
        }

        // Can be null. Most animation calls below check for it, but the flight and perch states
        // use it without a check.
        animator = GetComponent<Animator>();

        // States are delegates to instance methods. Assigning a method group here builds a new
        // delegate, and equality checks elsewhere compare method and target.
        if(perched)
            state = State_Perch;
        else
            state = State_Default;

        // Stored before any movement so walkRange stays fixed around the spawn point.
        start.x = transform.position.x;
        start.y = transform.position.y;

        // A coin flip picks the starting phase. On 0 the NPC idles with a random part of idleTime
        // already used. On 1 it walks, but only when idleTime > -1; otherwise isWalking and
        // movementTimer keep their defaults.
        int r = Random.Range(0, 2);
        if(r == 0){
            isWalking = false;
            movementTimer = Random.Range(0, idleTime - 5);
        }else if(idleTime > -1){
            isWalking = true;
            movementTimer = Random.Range(0, walkTime - 5);
        }

        // For example, with NPCTalkCooldown 300 the first chat can happen after anywhere from 150
        // to 300 time units.
        npcTalkCooldownTime = Random.Range(NPCTalkCooldown * 0.5f, NPCTalkCooldown);

        // Non-tutorial NPCs get the floor value -10, so their delay never counts as pending.
        if (NPCType != NPCType.TUTORIAL)
        {
            tutorialDelay = -10;
        }

        // The talk bubble sits 24 units right of the NPC and 24 units below the prompt height,
        // slightly in front (z -1). It stays hidden until a chat starts.
        talkBubble = Instantiate(FPResources.childSprite[FPResources.CHILDSPRITE_TALKBUBBLE]);
        talkBubble.parentObject = this;
        talkBubble.xOffset = 24;
        talkBubble.yOffset = buttonPromptHeight - 24;
        talkBubble.zOffset = -1;
        talkBubble.gameObject.SetActive(false);

        // The priority list must exist before the unread check, because `CheckForUnreadDialog`
        // walks it.
        BuildPriorityList();
        CheckForUnreadDialog();

        // The "new" marker is placed at the same height as the bubble and is shown only if the
        // unread check just above found unseen valid dialog.
        talkNew = Instantiate(FPResources.childSprite[FPResources.CHILDSPRITE_TALKNEW]);
        talkNew.parentObject = this;
        talkNew.xOffset = 0;
        talkNew.yOffset = buttonPromptHeight - 24;
        talkNew.zOffset = -1;
        talkNew.gameObject.SetActive(unreadDialog);

        // Gives the marker the NPC's own sorting order so it layers with the NPC sprite.
        SpriteRenderer sr = GetComponent<SpriteRenderer>();
        if (sr != null)
        {
            talkNew.GetComponent<SpriteRenderer>().sortingOrder = sr.sortingOrder;
        }

        // A child AudioSource plays voice clips for dialog lines at the saved voice volume.
        GameObject obj = new GameObject("AudioSource");
        obj.transform.parent = gameObject.transform;
        audioChannel = obj.AddComponent<AudioSource>();
        audioChannel.volume = FPSaveManager.volumeVoices;

        // Records the activation mode set up for this NPC so it can be restored after each
        // conversation.
        originalActivationMode = activationMode;

        base.Start();

        // Every instance registers, and the returned id overwrites the shared static, so all NPCs
        // end up with the same classID.
        classID = FPStage.RegisterObjectType(this, GetType());
        objectID = classID;

        // The NPC turns itself off after setup; the stage's activation handling turns it back on,
        // and `OnActivation` then runs.
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Reruns the unread check on each activation, since flags and history may have changed while
    /// the NPC was inactive.
    /// </summary>
    public override void OnActivation()
    {
        base.OnActivation();
        CheckForUnreadDialog();
    }

    // Update is called once per frame
    void Update()
    {
        // Call the current object state once per frame.
        if (state != null)
            state();

        // scale.x mirrors the NPC sprite. The child bubble and marker get the same mirroring so
        // they stay on the correct side.
        if(direction == FPDirection.FACING_LEFT){
            scale.x = -1;
            if(talkBubble != null)
                talkBubble.transform.localScale = new Vector3(-1, 1, 1);
            if(talkNew != null)
                talkNew.transform.localScale = new Vector3(-1, 1, 1);
        }else{
            scale.x = 1;
            if(talkBubble != null)
                talkBubble.transform.localScale = new Vector3(1, 1, 1);
            if(talkNew != null)
                talkNew.transform.localScale = new Vector3(1, 1, 1);
        }
    }

    /// <summary>
    /// Step one is a selection sort by priority. Each pass finds the largest priority below the
    /// previous pass's value and appends every dialog that has it. For example, priorities [2, 5,
    /// 2] give [1, 0, 2]. Step two reorders the list so unseen dialogs come first, keeping their
    /// relative order.
    /// </summary>
    private void BuildPriorityList()
    {
        sortedPriorityList = new int[dialog.Length];
        int highestPriority = -1;
        int lastPriority = int.MaxValue;
        int totalDialogSorted = 0;
        List<int> currentIndex = new List<int>(2);

        // `i` is advanced inside the loop, once for each index written, rather than in the for
        // header.
        for (var i = 0; i < sortedPriorityList.Length;)
        {
            highestPriority = -1;
            currentIndex.Clear();
            for (var dialogIndex = 0; dialogIndex < dialog.Length; dialogIndex++)
            {
                if (dialog[dialogIndex].priority >= 0)
                {
                    // A new, higher value below lastPriority replaces the group collected so far;
                    // an equal value is added to the current group. Negative priorities are never
                    // picked.
                    if (dialog[dialogIndex].priority > highestPriority && dialog[dialogIndex].priority < lastPriority)
                    {
                        highestPriority = dialog[dialogIndex].priority;
                        currentIndex.Clear();
                        currentIndex.Add(dialogIndex);
                    }
                    else if (dialog[dialogIndex].priority == highestPriority)
                        currentIndex.Add(dialogIndex);
                }
            }

            // If no priority below lastPriority remains, the sort stops early.
            if (currentIndex.Count > 0)
            {
                for (var index = 0; index < currentIndex.Count; index++)
                {
                    sortedPriorityList[i] = currentIndex[index];
                    i++;
                }
                totalDialogSorted += currentIndex.Count;
                // Every index in the group has the same priority, so the first one gives the bound
                // for the next pass.
                lastPriority = dialog[currentIndex[0]].priority;
                currentIndex.Clear();
            }
            else
                break;
        }

        // The reorder runs only when history is tracked and the NPC number is above 0.
        int npcIndex = FPSaveManager.GetNPCNumber(NPCName);
        if (checkUnreadDialog && npcIndex > 0) {
            int[] unseenList = new int[dialog.Length];
            int[] seenList = new int[dialog.Length];
            int unseenCount = 0;
            int seenCount = 0;

            // The split is stable: for example, a sorted list [1, 0, 2] with dialog 1 already seen
            // becomes [0, 2, 1].
            for (var index = 0; index < dialog.Length; index++) {
                if (FPSaveManager.npcDialogHistory[npcIndex].dialog[sortedPriorityList[index]]) {
                    seenList[seenCount] = sortedPriorityList[index];
                    seenCount++;
                } else {
                    unseenList[unseenCount] = sortedPriorityList[index];
                    unseenCount++;
                }
            }

            // Unseen indices fill the front, then seen ones fill the rest, so the list is again
            // exactly dialog.Length long.
            for (var index = 0; index < dialog.Length; index++) {
                if (index < unseenCount)
                    sortedPriorityList[index] = unseenList[index];
                else
                    sortedPriorityList[index] = seenList[index - unseenCount];
            }
        }
    }

    /// <summary>
    /// Sets unreadDialog if any dialog in priority order is both unseen in the save history and
    /// currently valid. The loop stops at the first match. If checkUnreadDialog is off, the result
    /// is always false.
    /// </summary>
    public void CheckForUnreadDialog()
    {
        unreadDialog = false;

        if(checkUnreadDialog) {
            int npcIndex = FPSaveManager.GetNPCNumber(NPCName);
            for (int priorityOrder = 0; priorityOrder < sortedPriorityList.Length; priorityOrder++)
            {
                bool identified = true;

                // The seen check runs first, so the validity check is skipped for dialogs already
                // read.
                identified = identified && !FPSaveManager.npcDialogHistory[npcIndex].dialog[sortedPriorityList[priorityOrder]];
                identified = identified && CheckDialogForValidity (sortedPriorityList[priorityOrder]);

                if (identified)
                {
                    unreadDialog = true;
                    break;
                }
            }
        }
    }

    /// <summary>
    /// A value of 0 or more reads storyFlag[value]. A negative value reads stageDoorFlags[-value]
    /// and returns 1 if it is set. For example, -3 checks door flag 3.
    /// </summary>
    public byte FlagStatus(int value)
    {
        if(value >= 0)
            return FPSaveManager.storyFlag[value];
        else if(FPSaveManager.stageDoorFlags[-value] == true)
            return 1;
        return 0;
    }

    /// <summary>
    /// Adjusts the current Dialog and current Line until permissible lines are found for the current character.
    /// </summary>
    /// <returns><c>true</c>, if we found lines for the target player's current character ID, otherwise <c>false</c>.</returns>
    private bool CheckForCharacterLines()
    {
        // Return safely if, for whatever reason, targetPlayer is invalid or possibly null
        if (targetPlayer == null)
        {
            return false;
        }

        // Return safely if, for whatever reason, currentDialog overruns the dialog array
        if (currentDialog >= dialog.Length)
        {
            return false;
        }

        // Return safely if, for whatever reason, currentLine overruns the lines array
        if (currentLine >= dialog[currentDialog].lines.Length)
        {
            return false;
        }

        // local variable used to determine if we found a compatible line or not
        bool isLineSupported = false;

        // while loop attempts to find a line of dialog that matches the dialog / current player character id
        while (!isLineSupported)
        {
            // grab current dialog character id as a more managable variable name
            FPDialogCharacterID currentDialogCharacterID = dialog[currentDialog].lines[currentLine].character;

            // Lines meant for every character
            if (currentDialogCharacterID == FPDialogCharacterID.ALL)
            {
                isLineSupported = true;
            }
            // check if the player character is currently Lilac and the dialog is meant for her
            else if (targetPlayer.characterID == FPCharacterID.LILAC && currentDialogCharacterID == FPDialogCharacterID.LILAC)
            {
                isLineSupported = true;
            }
            // check if the player character is currently Carol and the dialog is meant for her
            else if (targetPlayer.characterID == FPCharacterID.CAROL && currentDialogCharacterID == FPDialogCharacterID.CAROL)
            {
                isLineSupported = true;
            }
            else if (targetPlayer.characterID == FPCharacterID.BIKECAROL && currentDialogCharacterID == FPDialogCharacterID.CAROL)
            {
                // The bike form of this character shares the on-foot character's dialog lines.
                isLineSupported = true;
            }
            // check if the player character is currently Milla and the dialog is meant for her
            else if (targetPlayer.characterID == FPCharacterID.MILLA && currentDialogCharacterID == FPDialogCharacterID.MILLA)
            {
                isLineSupported = true;
            }
            // check if the player character is currently Neera and the dialog is meant for her
            else if (targetPlayer.characterID == FPCharacterID.NEERA && currentDialogCharacterID == FPDialogCharacterID.NEERA)
            {
                isLineSupported = true;
            }

            // The currently applied line is not supported. Let's advance to the next line
            if (!isLineSupported)
            {
                // Moves to the next line and checks it on the next pass through the loop.
                currentLine++;
            }

            // Ensure the current line value is in range
            if (currentLine >= dialog[currentDialog].lines.Length)
            {
                // Steps back so currentLine is still a valid index for later reads, then closes
                // the dialog and resets the animation before reporting failure.
                currentLine--;
                NPCController.stage.CloseDialog();
                if (animator != null)
                {
                    animator.Play("Default");
                }
                return false;
            }
        }

        return true;
    }

    //================================================================================
    // Default State
    //--------------------------------------------------------------------------------
    private void State_Default()
    {
        // A hidden NPC is set so the stage never activates it again.
        if (hide == true)
        {
            activationMode = FPActivationMode.NEVER_ACTIVE;
            return;
        }

        // Standing still: play the player-approach animation or the default idle animation.
        // Moving: play walk or run below.
        if (groundVel == 0)
        {
            if (animator != null)
            {
                // Only a player within 100 units can trigger the approach animation.
                FPPlayer player = FPStage.FindNearestPlayer(this, 100);
                int playerID = 0;
                bool animate = false;

                if (player != null)
                {
                    // The player must be above a point 40 units below the NPC's position, so a
                    // player far below does not trigger it.
                    if ((player.position.y) > (position.y - 40))
                    {
                        playerID = (int)player.characterID;
                        // Checking the length first avoids reading past the end when the character
                        // id has no entry.
                        if (animateOnPlayerApproach.Length >= (playerID + 1))
                        if (animateOnPlayerApproach[playerID] != string.Empty)
                        {
                            animator.Play(animateOnPlayerApproach[playerID]);
                            animate = true;
                        }
                    }
                }

                // Restarts "Default" only when neither "Default" nor its "Default_loop" follow-up
                // is playing, so the idle cycle is not cut off every frame.
                if (!animate)
                {
                    if (!animator.GetCurrentAnimatorStateInfo(0).IsName("Default"))
                    {
                        if (!animator.GetCurrentAnimatorStateInfo(0).IsName("Default_loop"))
                        {
                            animator.Play("Default");
                        }
                    }
                }
                animator.SetSpeed(1);
            }

            if (lookAtPlayer == true)
            {
                // Facing is updated about every 30 time units rather than every frame, toward any
                // player within 300 units.
                lookTimer += FPStage.deltaTime;
                if (lookTimer > 30)
                {
                    lookTimer = 0;

                    FPPlayer player = FPStage.FindNearestPlayer(this, 300);

                    if (player != null)
                    {
                        if (player.position.x < position.x)
                        {
                            direction = FPDirection.FACING_LEFT;
                        }
                        else
                        {
                            direction = FPDirection.FACING_RIGHT;
                        }
                    }
                }
            }
        }
        else if(animator != null)
        {
            // Run is used only at full walking speed or more, and only when the NPC has a run
            // animation.
            bool run = false;
            if(hasRunAnimation == true)
            {
                if (Mathf.Abs(groundVel) >= walkSpeed)
                {
                    run = true;
                }
            }

            if(run == true)
            {
                animator.Play("Run");
                animator.SetSpeed(1);
            }
            else
            {
                // "Walk" is not restarted once it has moved on to "Walk_Loop".
                if(!animator.GetCurrentAnimatorStateInfo(0).IsName("Walk_Loop"))
                {
                    animator.Play("Walk");
                }
                // Animation speed follows ground speed, with a floor of 0.25. For example,
                // groundVel 1.5 and walkSpeed 3 give speed 0.5.
                animator.SetSpeed(Mathf.Max(Mathf.Abs(groundVel / walkSpeed), 0.25f));
            }
        }

        // The idle/walk cycle. Idling slows the NPC toward 0 by acceleration per time unit;
        // walking speeds it up toward ±walkSpeed in the facing direction.
        if(idleTime > -1)
        {
            movementTimer += FPStage.deltaTime;

            if(isWalking == false)
            {
                if(groundVel > 0)
                {
                    // Max and Min with 0 stop the slowdown exactly at zero instead of overshooting
                    // into the other direction.
                    groundVel = Mathf.Max(groundVel - acceleration * FPStage.deltaTime, 0);
                }
                else if(groundVel < 0)
                {
                    groundVel = Mathf.Min(groundVel + acceleration * FPStage.deltaTime, 0);
                }

                // Leaving idle restarts the timer with a random head start, so the walk lasts
                // walkTime minus that head start.
                if(movementTimer > idleTime)
                {
                    movementTimer = Random.Range(0, randomness);
                    isWalking = true;

                    if(randomDirectionOnMove == true)
                    {
                        int r = Random.Range(0, 2);
                        if(r == 0)
                        {
                            direction = FPDirection.FACING_RIGHT;
                        }
                        else
                        {
                            direction = FPDirection.FACING_LEFT;
                        }
                    }
                }
            }
            else
            {
                if(direction == FPDirection.FACING_RIGHT)
                {
                    groundVel = Mathf.Min(groundVel + acceleration * FPStage.deltaTime, walkSpeed);
                }
                else
                {
                    groundVel = Mathf.Max(groundVel - acceleration * FPStage.deltaTime, -walkSpeed);
                }

                // Turning at the walkRange edges, measured from the spawn point, keeps the wander
                // inside the box.
                if(position.x > (start.x + walkRange.right))
                {
                    direction = FPDirection.FACING_LEFT;
                }
                else if(position.x < (start.x + walkRange.left))
                {
                    direction = FPDirection.FACING_RIGHT;
                }

                if(movementTimer > walkTime)
                {
                    movementTimer = Random.Range(0, randomness);
                    isWalking = false;

                    // At the end of a walk, a flying NPC has a 1-in-2 chance to take off.
                    // Horizontal speed is halved and it gets a small upward push, and goToPerch
                    // lets it look for a perch while in the air.
                    if(canFly == true)
                    {
                        int r = Random.Range(0, 2);
                        if(r == 0)
                        {
                            onGround = false;
                            groundVel *= 0.5f;
                            velocity.x *= 0.5f;
                            velocity.y = 1;
                            state = State_Flying;
                            goToPerch = true;
                            return;
                        }
                    }
                }
            }
        }
        else if(canFly == true)
        {
            // With idling off, a flying NPC stands still until walkTime runs out, then plays
            // "PerchOff" and waits in `State_FlightStart`.
            groundVel = 0;
            movementTimer += FPStage.deltaTime;
            if(movementTimer >= walkTime)
            {
                animator.Play("PerchOff");
                velocity = new Vector2(0, 0);
                movementTimer = 0;
                state = State_FlightStart;
                return;
            }
        }

        // Ground movement and the slope angle are processed only when the object is not set to
        // free float positions.
        if(allowFloatPositions == false){
            Process360Movement();
            angle = groundAngle;
        }

        if(colliderWall != null)
        {
            // When a wall collider is found, the direction is XORed with FACING_RIGHT.
            direction = direction ^ FPDirection.FACING_RIGHT;
        }

        if(onGround == true)
        {
            velocity.y = 0;
        }
        else
        {
            if(allowFloatPositions == false){
                position.y += velocity.y * FPStage.deltaTime;
                // In the air, the NPC falls under a constant gravity of 0.375 per time unit.
                velocity.y -= .375f * FPStage.deltaTime;
            }
        }

        // Tutorial NPCs count down their delay and show the marker while their tutorial is still
        // unread; other NPCs show it for unread dialog. Both hide it during stage events.
        if(NPCType == NPCType.TUTORIAL)
        {
            tutorialDelay = Mathf.Max(tutorialDelay - FPStage.deltaTime, -10);
            if(FPStage.eventIsActive)
            {
                talkNew.gameObject.SetActive(false);
            }
            else
            {
                talkNew.gameObject.SetActive(unreadTutorial);
            }
        }
        else if(FPStage.eventIsActive)
        {
            talkNew.gameObject.SetActive(false);
        }
        else
        {
            talkNew.gameObject.SetActive(unreadDialog);
        }

        // talk check contained within state_default function only
        // prevents the npc from commencing additional talks while
        // in a current talk with another npc
        TalkCheck();

        // As long as we are not in State_Talk, we can check to see if
        // another NPC is considered close enough for me to trigger
        // NPC to NPC talk
        if (state != new FPObjectState(State_Talk))
        {
            // search current stage instance for FPHubNPC object type
            FPBaseObject current = null;
            // The pairing search runs only after this NPC's cooldown has run out; until then the
            // cooldown is counted down instead.
            if (npcTalkCooldownTime <= 0)
            {
                // Visits every registered NPC, so a match can start only with an NPC that is
                // currently idle in its default state.
                while (FPStage.ForEach(classID, ref current))
                {
                    FPHubNPC otherNPC = (FPHubNPC)current;

                    // Compare the current instance for those that match critera below:
                    // + found npc is not me
                    // + found npc is in a default state
                    // + both me and found npc NPCTalking variables are true
                    // + both cooldowns have run out
                    if (otherNPC != this && otherNPC.state == new FPObjectState(otherNPC.State_Default))
                        if (NPCTalking == true && otherNPC.NPCTalking == true)
                            if (this.npcTalkCooldownTime <= 0)
                                if (otherNPC.npcTalkCooldownTime <= 0)
                                    if ((this.position.x > otherNPC.position.x - 100 && this.position.x < otherNPC.position.x - 50) ||
                                    (this.position.x > otherNPC.position.x + 50 && this.position.x < otherNPC.position.x + 100))
                                        if (this.position.y > otherNPC.position.y - 100 && this.position.y < otherNPC.position.y + 100)
                                        {
                                            // The two NPCs turn to face each other before the
                                            // chat.
                                            if (position.x > otherNPC.position.x)
                                            {
                                                this.direction = FPDirection.FACING_LEFT;
                                                otherNPC.direction = FPDirection.FACING_RIGHT;
                                            }
                                            else
                                            {
                                                this.direction = FPDirection.FACING_RIGHT;
                                                otherNPC.direction = FPDirection.FACING_LEFT;
                                            }

                                            // Both timers are reset because `State_NPCTalk` ends
                                            // the chat once movementTimer passes 200.
                                            this.movementTimer = 0;
                                            otherNPC.movementTimer = 0;
                                            this.groundVel = 0;
                                            otherNPC.groundVel = 0;

                                            if (talkBubble != null)
                                            {
                                                talkBubble.gameObject.SetActive(true);
                                            }

                                            if (otherNPC.talkBubble != null)
                                            {
                                                otherNPC.talkBubble.gameObject.SetActive(true);
                                            }

                                            // Each NPC stores the other so that `StopNPCTalk` on
                                            // either side ends the chat for both.
                                            SetNPCInterlocutor(otherNPC);
                                            otherNPC.SetNPCInterlocutor(this);

                                            // Both state changes happen inside this NPC's update.
                                            // The partner is switched out of `State_Default`
                                            // directly, so it cannot pair again in the same frame.
                                            this.state = State_NPCTalk;
                                            if (animator != null)
                                            {
                                                if (NPCTalkPose.Length > 0)
                                                {
                                                    animator.Play(NPCTalkPose[Random.Range(0, NPCTalkPose.Length)]);
                                                    animator.SetSpeed(1);
                                                }
                                            }

                                            otherNPC.state = otherNPC.State_NPCTalk;

                                            if (otherNPC.animator != null)
                                            {
                                                if (otherNPC.NPCTalkPose.Length > 0)
                                                {
                                                    otherNPC.animator.Play(otherNPC.NPCTalkPose[Random.Range(0, otherNPC.NPCTalkPose.Length)]);
                                                    otherNPC.animator.SetSpeed(1);
                                                }
                                            }
                                        }
                }
            }
            else
            {
                // Only counted down while not talking.
                npcTalkCooldownTime -= FPStage.deltaTime;
            }
        }
    }

    /// <summary>
    /// Refuses to store itself as its own partner; any other value, including null, is stored.
    /// </summary>
    private void SetNPCInterlocutor(FPHubNPC npcOther)
    {
        if (npcOther == this)
        {
            return;
        }

        npcInterlocutor = npcOther;
    }

    /// <summary>
    /// For each player, decides whether this NPC shows the Talk or Look prompt. The prompt appears
    /// only for the current player instance when that player is in range, grounded (or this is a
    /// tutorial NPC), not curled up, not already offered an "Enter" prompt, and nearest to this NPC
    /// among NPCs with valid dialog within 1000 units. It then starts a tutorial automatically or
    /// waits for up.
    /// </summary>
    private void TalkCheck()
    {
        FPBaseObject current = null;
        while (FPStage.ForEach(FPPlayer.classID, ref current))
        {
            FPPlayer otherPlayer = (FPPlayer)current;

            bool grounded = false;

            // Tutorial NPCs do not require the player to be on the ground.
            if (otherPlayer.onGround == true || NPCType == NPCType.TUTORIAL)
            {
                grounded = true;
            }

            bool dialogProximityCheckPassed = false;
            bool validDialogExists = false;

            if (NPCType != NPCType.TUTORIAL)
            {
                // Range box: within 100 units horizontally, and vertically within the player's
                // halfHeight plus 16.
                if ((position.x > otherPlayer.position.x - 100) && (position.x < otherPlayer.position.x + 100))
                {
                    if (position.y > (otherPlayer.position.y - halfHeight - 16) && position.y < (otherPlayer.position.y + halfHeight + 16))
                    {
                        dialogProximityCheckPassed = true;
                    }
                }
                // At least one dialog must pass its flag checks for a non-tutorial NPC to offer a
                // prompt.
                validDialogExists = CheckValidDialogExists();
            }
            else if( (Mathf.Abs(position.x-otherPlayer.position.x))  <= autoplayRange)
            {
                dialogProximityCheckPassed = true;
                validDialogExists = true;
            }

            // The FindNearestNPC check makes sure only one NPC claims the prompt when several are
            // in range.
            if (FPStage.currentStage.GetPlayerInstance_FPPlayer() == otherPlayer
            && dialogProximityCheckPassed
            && validDialogExists
            && grounded
            && otherPlayer.state != new FPObjectState(otherPlayer.State_Ball)
            && FPHubNPC.FindNearestNPC(otherPlayer, 1000) == this
            && (otherPlayer.buttonPromptAction != "Enter")
            )
            {
                // normal hubworld npc dialog check
                if (!unreadTutorial)
                {
                    if (inanimate)
                    {
                        otherPlayer.buttonPromptAction = "Look";
                    }
                    else
                    {
                        otherPlayer.buttonPromptAction = "Talk";
                    }

                    // The prompt appears buttonPromptHeight above the NPC. Resetting the timer
                    // each frame keeps it visible while the conditions hold.
                    otherPlayer.buttonPromptLocation = transform.position + new Vector3(0, buttonPromptHeight, 0);
                    otherPlayer.buttonPromptTimer = 0;
                }

                // tutorial npc dialog check
                if (NPCType == NPCType.TUTORIAL)
                {
                    // An unread tutorial starts on its own once its delay runs out, interrupting
                    // any NPC chat first.
                    if (unreadTutorial)
                    {
                        if (tutorialDelay <= 0)
                        {
                            if(state == new FPObjectState(State_NPCTalk))
                            {
                                StopNPCTalk();
                            }
                            unreadTutorial = false;
                            firstRead = true;
                            tutorialDelay = 0;
                            Talk(otherPlayer);
                        }
                    }
                }
                else
                {
                    // The first qualifying check clears the flag for ordinary NPCs, so the prompt
                    // shows from the next frame on.
                    unreadTutorial = false;
                }
                // Pressing up ends any NPC chat and starts the player conversation.
                if (otherPlayer.input.upPress) {
                    if(state == new FPObjectState(State_NPCTalk))
                    {
                        StopNPCTalk();
                    }
                    Talk( otherPlayer );
                }
            }
        }
    }

    /// <summary>
    /// Starts a player conversation. It picks the next valid dialog, skips to the first line meant
    /// for the player's character, switches to `State_Talk`, marks the dialog as seen, sets the
    /// pose and sends the first line to the dialog box. If no dialog is set or no line fits,
    /// targetPlayer is cleared and nothing else changes.
    /// </summary>
    public void Talk(FPPlayer playerClassRef, bool moveToNPC = true)
    {
        // If no dialog is valid, currentDialog keeps its previous value, which can still be -1.
        SetCurrentDialog();

        if (currentDialog >= 0)
        {
            targetPlayer = playerClassRef;
            currentLine = 0;

            if(!CheckForCharacterLines())
            {
                targetPlayer = null;
                return;
            }

            // For non-tutorial NPCs the player is held in the ball state so `State_Talk` can walk
            // them into place. With moveToNPC false that walk is turned off.
            if (NPCType != NPCType.TUTORIAL)
            {
                if(moveToNPC)
                {
                    playerClassRef.state = playerClassRef.State_Ball;
                }
                disablePlayerWalking = !moveToNPC;
                playerClassRef.targetGimmick = null;
            }
            else
            {
                disablePlayerWalking = false;
            }
            // The full cooldown stops this NPC from starting an NPC chat right after the
            // conversation.
            npcTalkCooldownTime = NPCTalkCooldown;
            state = State_Talk;

            // Saved again here so that the restore at the end of `State_Talk` returns to the mode
            // in use when this conversation started.
            originalActivationMode = activationMode;
            activationMode = FPActivationMode.ALWAYS_ACTIVE;

            isWalking = false;
            groundVel = 0;

            talkNew.gameObject.SetActive(false);
            int npcFlagIndex = FPSaveManager.GetNPCNumber(NPCName);
            // The NPC flag is raised to at least 1 and never lowered. For example, 0 becomes 1 and
            // 3 stays 3.
            FPSaveManager.npcFlag[npcFlagIndex] = (byte)(Mathf.Max(1, FPSaveManager.npcFlag[npcFlagIndex ]));
            // Marks this dialog as seen, which moves it behind unseen dialogs the next time the
            // priority list is built.
            if(checkUnreadDialog)
                FPSaveManager.npcDialogHistory[FPSaveManager.GetNPCNumber(NPCName)].dialog[currentDialog] = true;

            // A pose whose "_loop" follow-up is already playing is not restarted. A line without a
            // pose resets the NPC to "Default".
            if (animator != null)
            {
                if (!string.IsNullOrEmpty(dialog[currentDialog].lines[currentLine].pose))
                {
                    string playingAnimationName = dialog[currentDialog].lines[currentLine].pose;
                    if(!animator.GetCurrentAnimatorStateInfo(0).IsName(playingAnimationName + "_loop"))
                    {
                        animator.Play(dialog[currentDialog].lines[currentLine].pose);
                    }
                    animator.SetSpeed(1);
                }
                else
                {
                    animator.Play("Default");
                }
            }

            // targetDialogPosition is set 80 units above the button prompt.
            Vector3 pos = transform.position;
            targetDialogPosition = new Vector3(pos.x, pos.y + buttonPromptHeight + 80, pos.z);

            // The bubble goes above the player for player lines and near the NPC's prompt height
            // otherwise.
            if (dialog[currentDialog].lines[currentLine].playerIsSpeaking == true)
            {
                NPCController.stage.talkBubble.transform.position = new Vector3(targetPlayer.transform.position.x + 24, targetPlayer.transform.position.y + 50, pos.z);
            }
            else
            {
                NPCController.stage.talkBubble.transform.position = new Vector3(pos.x + 24, pos.y + buttonPromptHeight - 20, pos.z);
            }

            NPCController.stage.Dialog(dialog[currentDialog].lines[currentLine].text, GetSpeakerName());
        }
    }

    /// <summary>
    /// Waits at least 3 time units and until the current animation state (the "PerchOff" played
    /// before entering) reaches normalizedTime 1. Then a grounded NPC gets an upward push and
    /// switches to flying, with perch seeking off.
    /// </summary>
    public void State_FlightStart()
    {
        movementTimer += FPStage.deltaTime;
        if(movementTimer > 3)
        {
            if(animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1)
            {
                if(onGround == true)
                {
                    onGround = false;
                    velocity.y = 1;
                }
                goToPerch = false;
                movementTimer = 0;
                state = State_Flying;
            }
        }
    }

    /// <summary>
    /// Free flight. Horizontal speed builds toward ±flightSpeed in the facing direction and turns
    /// at the walkRange edges. The NPC climbs until flightTime runs out or it rises above start.y +
    /// walkRange.top, then sinks. Touching ground returns it to the default state.
    /// </summary>
    public void State_Flying()
    {
        animator.Play("Fly");
        // The wing animation slows as the NPC speeds up, with a floor of 0.75. For example, with
        // flightSpeed 5, speed 0 gives 1 and speed 5 gives 0.75.
        animator.SetSpeed(Mathf.Max(1 - Vector2.Distance(new Vector2(0, 0), velocity) / (flightSpeed * 2), 0.75f));

        if(allowFloatPositions == false){
            Process360Movement();
            angle = 0;
        }

        // Landing restarts the idle/walk timer with a random head start.
        if(onGround == true)
        {
            velocity.y = 0;
            movementTimer = Random.Range(0, randomness);
            groundVel = 0;
            state = State_Default;
        }
        else
        {
            if(allowFloatPositions == false){
                position.x += velocity.x * FPStage.deltaTime;
                position.y += velocity.y * FPStage.deltaTime;
            }
        }

        if(direction == FPDirection.FACING_RIGHT)
        {
            velocity.x = Mathf.Min(velocity.x + flightAcceleration * FPStage.deltaTime, flightSpeed);
        }
        else
        {
            velocity.x = Mathf.Max(velocity.x - flightAcceleration * FPStage.deltaTime, -flightSpeed);
        }

        if(position.x > (start.x + walkRange.right))
        {
            direction = FPDirection.FACING_LEFT;
        }
        else if(position.x < (start.x + walkRange.left))
        {
            direction = FPDirection.FACING_RIGHT;
        }

        movementTimer += FPStage.deltaTime;
        // Falling uses half the acceleration, so descents are gentler than climbs.
        if(movementTimer < flightTime && position.y < (start.y + walkRange.top))
        {
            velocity.y = Mathf.Min(velocity.y + flightAcceleration * FPStage.deltaTime, flightSpeed);
        }
        else
        {
            velocity.y = Mathf.Max(velocity.y - flightAcceleration * 0.5f * FPStage.deltaTime, -flightSpeed);
        }

        // Ground-perching NPCs start looking for a perch after 60 time units of flight.
        if(movementTimer > 60 && groundPerch == true)
        {
            goToPerch = true;
        }

        // The first perch whose offset position is within 100 units on each axis becomes the
        // target. The timer restarts for the landing wait.
        if(goToPerch == true && perchLocations.Length > 0)
        {
            for(int p = 0; p < perchLocations.Length; p++)
            {
                if (position.x < perchLocations[p].transform.position.x + 100 + perchOffset.x)
                {
                    if (position.x > perchLocations[p].transform.position.x - 100 + perchOffset.x)
                    {
                        if (position.y < perchLocations[p].transform.position.y + 100 + perchOffset.y)
                        {
                            if (position.y > perchLocations[p].transform.position.y - 100 + perchOffset.y)
                            {
                                targetPerch = p;
                                state = State_MoveToPerch;
                                movementTimer = 0;
                                break;
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Glides toward the chosen perch. Each frame covers 1/speed of the remaining gap. Within 8
    /// units on each axis it plays "PerchOn", and after 30 more time units it either walks
    /// (groundPerch) or settles into `State_Perch`.
    /// </summary>
    public void State_MoveToPerch()
    {
        float speed = 8 * FPStage.frameScale;
        // A weighted average of the current position and the target. For example, with frameScale
        // 1 (speed 8), a gap of 80 shrinks to 70 in one frame.
        float x = position.x * (speed - 1) + perchLocations[targetPerch].transform.position.x + perchOffset.x;
        float y = position.y * (speed - 1) + perchLocations[targetPerch].transform.position.y + perchOffset.y;
        x = x / speed;
        y = y / speed;
        position = new Vector2(x, y);

        if (position.x < perchLocations[targetPerch].transform.position.x + 8 + perchOffset.x)
        {
            if (position.x > perchLocations[targetPerch].transform.position.x - 8 + perchOffset.x)
            {
                if (position.y < perchLocations[targetPerch].transform.position.y + 8 + perchOffset.y)
                {
                    if (position.y > perchLocations[targetPerch].transform.position.y - 8 + perchOffset.y)
                    {
                        animator.Play("PerchOn");
                        animator.SetSpeed(1);

                        movementTimer += FPStage.deltaTime;
                        // The timer only advances while inside the 8-unit box, so the 30-unit wait
                        // starts once the NPC has arrived.
                        if(movementTimer > 30)
                        {
                            if(groundPerch == true)
                            {
                                velocity.y = 0;
                                movementTimer = Random.Range(0, randomness);
                                groundVel = 0;
                                state = State_Default;
                            }
                            else
                            {
                                movementTimer = 0;
                                state = State_Perch;
                            }
                        }
                        return;
                    }
                }
            }
        }

        // Still approaching, the NPC flaps at 1.5 speed.
        animator.Play("Fly");
        animator.SetSpeed(1.5f);
    }

    /// <summary>
    /// Holds "Perch" until idleTime passes. It then takes off, using "PerchOff" and
    /// `State_FlightStart` if the animator has that state, or flying directly otherwise.
    /// </summary>
    public void State_Perch()
    {
        movementTimer += FPStage.deltaTime;
        if(movementTimer > idleTime)
        {
            movementTimer = 0;
            if(animator.HasState(0, Animator.StringToHash("PerchOff")))
            {
                animator.Play("PerchOff");
                velocity = new Vector2(0, 0);
                state = State_FlightStart;
            }
            else
            {
                goToPerch = false;
                state = State_Flying;
            }
        }
        else
        {
            animator.Play("Perch");
        }
    }

    //================================================================================
    // Talk State
    //--------------------------------------------------------------------------------
    public void State_Talk()
    {
        // Without a player the conversation cannot continue, so the NPC goes back to default.
        if (targetPlayer == null)
        {
            state = State_Default;
            playerWalkDelay = 0;
            return;
        }

        // Non-tutorial conversations hold the player still.
        if (NPCType != NPCType.TUTORIAL)
        {
            targetPlayer.groundVel = 0;
        }

        // The camera's left edge turns world x into the screen position for the dialog tail.
        FPCamera cam = FPCamera.stageCamera;
        float left = cam.left;
        float right = cam.right;
        float top = cam.top;
        float bottom = cam.bottom;

        bool talkReady = false;

        // Only a valid dialog and line index drive the text flow; otherwise any open dialog box is
        // closed.
        if (currentDialog >= 0 && currentDialog < dialog.Length
        && 0 <= currentLine && currentLine < dialog[currentDialog].lines.Length)
        {
            // The tail points to the player for player lines, to otherSpeaker if one is set, and
            // otherwise to this NPC, each 16 units right of their x.
            if (dialog[currentDialog].lines[currentLine].playerIsSpeaking == true)
            {
                NPCController.stage.SetTailPosition(targetPlayer.transform.position.x - left + 16);
                NPCController.stage.talkBubble.transform.position = new Vector3(targetPlayer.transform.position.x + 24, targetPlayer.transform.position.y + 50, NPCController.stage.talkBubble.transform.position.z);
            }
            else
            {
                if (dialog[currentDialog].lines[currentLine].otherSpeaker != null)
                {
                    NPCController.stage.SetTailPosition(dialog[currentDialog].lines[currentLine].otherSpeaker.position.x - left + 16);
                }
                else
                {
                    NPCController.stage.SetTailPosition(transform.position.x - left + 16);
                }
            }

            // While the box shows text: play the opening line's sound and pose, let confirm or
            // cancel finish the typing, and once typing is done let them advance.
            if (NPCController.stage.state == new FPObjectState(NPCController.stage.State_Dialog))
            {
                #region Sound Effect
                // The first line's sound is started only while the clip slot is empty, so it does
                // not restart every frame. The slot is cleared when the talk ends.
                if (currentLine == 0 && dialog[currentDialog].lines[currentLine].sound != null)
                {
                    if (audioChannel.clip == null)
                    {
                        audioChannel.clip = dialog[currentDialog].lines[currentLine].sound;
                        audioChannel.volume = FPSaveManager.volumeVoices;
                        audioChannel.Play();
                    }
                }
                #endregion

                #region NPC Animation
                // The first line's pose is applied again here because `Talk` may have set it
                // before the dialog box was ready.
                if (animator != null && currentLine == 0 && !string.IsNullOrEmpty(dialog[currentDialog].lines[currentLine].pose))
                {
                    string playingAnimationName = dialog[currentDialog].lines[currentLine].pose;
                    if (!animator.GetCurrentAnimatorStateInfo(0).IsName(playingAnimationName + "_loop"))
                    {
                        animator.Play(dialog[currentDialog].lines[currentLine].pose);
                    }
                    animator.SetSpeed(1);
                }
                #endregion

                // The dialog box is still typing, so the input shows the whole text at once
                // instead of advancing.
                if (NPCController.stage.IsReading())
                {
                    if (FPStage.menuInput.cancel == true || FPStage.menuInput.confirm == true)
                    {
                        if (NPCType != NPCType.TUTORIAL)
                        {
                            NPCController.stage.SkipToEnd();
                        }
                    }
                }
                else
                {
                    // Tutorial NPCs ignore confirm and cancel for advancing; their conversation
                    // ends through the distance and flag checks further down.
                    if (FPStage.menuInput.cancel == true || FPStage.menuInput.confirm == true)
                    {
                        if (NPCType != NPCType.TUTORIAL)
                        {
                            FPAudio.PlaySfx(FPAudio.SFX_DIALOG);
                            // A line with options, or with showTopics and at least one topic,
                            // opens an option list instead of advancing.
                            if (dialog[currentDialog].lines[currentLine].options.Length > 0 ||
                                (dialog[currentDialog].lines[currentLine].showTopics == true && dialogTopics.Length > 0))
                            {
                                topicList = dialog[currentDialog].lines[currentLine].options;

                                // Append the dialog topics after the line's own options
                                if (dialog[currentDialog].lines[currentLine].showTopics == true && dialogTopics.Length > 0)
                                {
                                    // The joined list is "Bye" plus the line's options plus one
                                    // entry per topic. For example, 2 options and 3 topics give 6
                                    // entries.
                                    NPCDialogOption [] topicListJoin = new NPCDialogOption[topicList.Length + dialogTopics.Length + 1];

                                    // The first option always ends the conversation
                                    topicListJoin[0]          = new NPCDialogOption();
                                    topicListJoin[0].text     = "Bye";
                                    topicListJoin[0].nextLine = -1;

                                    // increment starts at 1 because slot 0 holds "Bye".
                                    int increment = 1;
                                    for (int topicIndex = 0; topicIndex < topicList.Length; topicIndex++)
                                    {
                                        topicListJoin[increment] = topicList[topicIndex];
                                        increment++;
                                    }

                                    for (int topicIndex = 0; topicIndex < dialogTopics.Length; topicIndex++)
                                    {
                                        topicListJoin[increment]                = new NPCDialogOption();
                                        topicListJoin[increment].text           = dialogTopics[topicIndex].description;
                                        topicListJoin[increment].eventFlag      = dialogTopics[topicIndex].enableAtStoryFlag;
                                        topicListJoin[increment].dialogID       = dialogTopics[topicIndex].dialogID;

                                        // A negative dialogID is passed on as the next line (ends the talk or opens a shop)
                                        if (topicListJoin[increment].dialogID < 0)
                                        {
                                            topicListJoin[increment].nextLine = topicListJoin[increment].dialogID;
                                        }
                                        else
                                        {
                                            topicListJoin[increment].nextLine = 0;
                                        }
                                        increment++;
                                    }
                                    topicList = topicListJoin;
                                }

                                NPCController.stage.ShowOptions(topicList);
                            }
                            else
                            {
                                // jumpToLine 0 means the next line, -1 means close, a positive
                                // value jumps to that line, and -2 or lower opens a shop.
                                int jumpToLine = dialog[currentDialog].lines[currentLine].jumpToLine;
                                // && binds tighter than ||, so the dialog closes either on the
                                // last line with no jump, or on a -1 jump from any line.
                                if (currentLine >= dialog[currentDialog].lines.Length - 1 && jumpToLine == 0 || jumpToLine == -1)
                                {
                                    NPCController.stage.CloseDialog();
                                    if (animator != null)
                                    {
                                        animator.Play("Default");
                                    }
                                }
                                else
                                {
                                    // The next line is shown only if a line for the player's
                                    // character remains; otherwise the dialog closes.
                                    if (jumpToLine == 0)
                                    {
                                        currentLine++;
                                        if(!CheckForCharacterLines())
                                        {
                                            NPCController.stage.CloseDialog();
                                            if (animator != null)
                                            {
                                                animator.Play("Default");
                                            }
                                        }
                                        else
                                        {
                                            NPCController.stage.Dialog(dialog[currentDialog].lines[currentLine].text, GetSpeakerName());
                                            if (dialog[currentDialog].lines[currentLine].sound != null)
                                            {
                                                audioChannel.clip = dialog[currentDialog].lines[currentLine].sound;
                                                audioChannel.volume = FPSaveManager.volumeVoices;
                                                audioChannel.Play();
                                            }

                                            if (animator != null)
                                            {
                                                if (!string.IsNullOrEmpty(dialog[currentDialog].lines[currentLine].pose))
                                                {
                                                    string playingAnimationName = dialog[currentDialog].lines[currentLine].pose;
                                                    if (!animator.GetCurrentAnimatorStateInfo(0).IsName(playingAnimationName + "_loop"))
                                                    {
                                                        animator.Play(dialog[currentDialog].lines[currentLine].pose);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    else if (jumpToLine > 0)
                                    {
                                        // A positive jump also goes through the character filter,
                                        // which can move it further forward.
                                        currentLine = jumpToLine;
                                        if(!CheckForCharacterLines())
                                        {
                                            NPCController.stage.CloseDialog();
                                            if (animator != null)
                                            {
                                                animator.Play("Default");
                                            }
                                        }
                                        else
                                        {
                                            NPCController.stage.Dialog(dialog[currentDialog].lines[currentLine].text, GetSpeakerName());
                                            if (dialog[currentDialog].lines[currentLine].sound != null)
                                            {
                                                audioChannel.clip = dialog[currentDialog].lines[currentLine].sound;
                                                audioChannel.volume = FPSaveManager.volumeVoices;
                                                audioChannel.Play();
                                            }

                                            if (animator != null)
                                            {
                                                if (!string.IsNullOrEmpty(dialog[currentDialog].lines[currentLine].pose))
                                                {
                                                    string playingAnimationName = dialog[currentDialog].lines[currentLine].pose;
                                                    if (!animator.GetCurrentAnimatorStateInfo(0).IsName(playingAnimationName + "_loop"))
                                                    {
                                                        animator.Play(dialog[currentDialog].lines[currentLine].pose);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // Jump values below -1 open a shop menu
                                        int shopID = Mathf.Min(-jumpToLine - 2, shopMenu.Length - 1);
                                        // For example, -2 opens shopMenu[0] and -3 opens
                                        // shopMenu[1]; values past the end use the last shop. The
                                        // return skips the event check for this frame.
                                        OpenShopMenu(shopID);
                                        return;
                                    }
                                }
                            }
                        }
                    }
                }

                // A stage event that starts during a conversation puts the player back on the
                // ground, idle, and closes the dialog immediately.
                if (FPStage.eventIsActive)
                {
                    if(targetPlayer != null)
                    {
                        targetPlayer.state = targetPlayer.State_Ground;
                        targetPlayer.SetPlayerAnimation("Idle", 0, 0, false);
                        playerWalkDelay = 0;
                        targetPlayer = null;
                    }
                    NPCController.stage.CloseDialog();
                    if (animator != null)
                    {
                        animator.Play("Default");
                    }
                    return;
                }
            }
            else if (NPCController.stage.state == new FPObjectState(NPCController.stage.State_WaitForCommand))
            {
                // The dialog box waits for a choice. The chosen option's nextLine is -1 to end, -2
                // or lower for a shop, 0 for the next line, or a line index to jump to.
                int response = topicList[NPCController.stage.selectedOption].nextLine;

                // A response of -1 ends the conversation
                bool endConversation = response == -1;

                if (!endConversation)
                {
                    // Shop action
                    if (response < -1)
                    {
                        // Shop ids are worked out the same way as for jumpToLine: -2 maps to 0.
                        int shopID = Mathf.Min(-response - 2, shopMenu.Length - 1);
                        OpenShopMenu(shopID);
                        return;
                    }

                    if (topicList[NPCController.stage.selectedOption].dialogID > -1)
                    {
                        currentDialog = topicList[NPCController.stage.selectedOption].dialogID;
                        currentLine = response;
                    }
                    else if (response == 0)
                    {
                        currentLine++;
                    }
                    else
                    {
                        currentLine = response;
                    }

                    // If no line fits the player's character, the choice ends the conversation.
                    endConversation = !CheckForCharacterLines();
                }

                if (endConversation)
                {
                    NPCController.stage.CloseDialog();
                    if (animator != null)
                    {
                        animator.Play("Default");
                    }

                    // Ending choices can hide this NPC for good and set a stage door flag; door
                    // flag 0 is ignored.
                    if (topicList[NPCController.stage.selectedOption].hideObject == true)
                    {
                        hide = true;
                    }

                    if (topicList[NPCController.stage.selectedOption].doorFlag > 0)
                    {
                        FPSaveManager.stageDoorFlags[topicList[NPCController.stage.selectedOption].doorFlag] = true;
                    }
                }
                else
                {
                    // The dialog box is returned to its text state before the new line is sent.
                    NPCController.stage.state = NPCController.stage.State_Dialog;
                    NPCController.stage.Dialog(dialog[currentDialog].lines[currentLine].text, GetSpeakerName());

                    if (dialog[currentDialog].lines[currentLine].sound != null)
                    {
                        audioChannel.clip = dialog[currentDialog].lines[currentLine].sound;
                        audioChannel.volume = FPSaveManager.volumeVoices;
                        audioChannel.Play();
                    }

                    if (animator != null)
                    {
                        if (!string.IsNullOrEmpty(dialog[currentDialog].lines[currentLine].pose))
                        {
                            string playingAnimationName = dialog[currentDialog].lines[currentLine].pose;
                            if (!animator.GetCurrentAnimatorStateInfo(0).IsName(playingAnimationName + "_loop"))
                            {
                                animator.Play(dialog[currentDialog].lines[currentLine].pose);
                            }
                        }
                    }
                }
            }
        }
        else
        {
            // With an invalid index, any open dialog box is closed.
            if (NPCController.stage.state != new FPObjectState(NPCController.stage.State_Default))
            {
                NPCController.stage.CloseDialog();
            }
        }

        // While the player is held in the ball state, walk them up to the NPC
        if(targetPlayer.state == new FPObjectState(targetPlayer.State_Ball))
        {
            // Walking the player into place happens only while they are held in the ball state
            // that `Talk` set.
            if(playerWalkDelay < 5)
            {
                playerWalkDelay += FPStage.deltaTime;
            }

            // The player stops when in place, when terrain blocks them, or when they stop moving
            // after the 5-unit grace period.
            if(disablePlayerWalking == false)
            {
                // Background NPCs put the player 20 units to the side the NPC faces. Other types
                // put the player 60 units to whichever side the player already stands on, with the
                // NPC turning that way.
                float playerSeparation = -20;
                if (direction == FPDirection.FACING_RIGHT)
                {
                    playerSeparation = 20;
                }

                bool done = false;

                // The player is moved directly at 3 units per time unit, clamped so they land
                // exactly on the target x.
                if (NPCType == NPCType.BACKGROUND)
                {
                    if (targetPlayer.position.x > position.x + playerSeparation)
                    {
                        targetPlayer.SetPlayerAnimation("Walking", 0, 0, false);
                        targetPlayer.position.x = Mathf.Max(targetPlayer.position.x - 3 * FPStage.deltaTime, position.x + playerSeparation);
                        targetPlayer.direction = FPDirection.FACING_LEFT;
                        targetPlayer.animator.SetSpeed(3);
                    }
                    else if (targetPlayer.position.x < position.x + playerSeparation)
                    {
                        targetPlayer.SetPlayerAnimation("Walking", 0, 0, false);
                        targetPlayer.position.x = Mathf.Min(targetPlayer.position.x + 3 * FPStage.deltaTime, position.x + playerSeparation);
                        targetPlayer.direction = FPDirection.FACING_RIGHT;
                        targetPlayer.animator.SetSpeed(3);
                    }
                    else
                    {
                        done = true;
                    }
                }
                else if (targetPlayer.position.x <= position.x)
                {
                    // The player starts left of or level with the NPC and walks left until 60
                    // units away.
                    playerSeparation = -60;
                    direction = FPDirection.FACING_LEFT;
                    // Stop walking once in place, blocked by terrain or no longer moving
                    if (targetPlayer.position.x > position.x + playerSeparation
                    && !FPCollision.CheckTerrainCircle(targetPlayer, halfWidth + 2)
                    && (targetPlayer.prevPosition.x != targetPlayer.position.x || playerWalkDelay < 5))
                    {
                        targetPlayer.SetPlayerAnimation("Walking", 0, 0, false);
                        targetPlayer.groundVel = -4;
                        targetPlayer.velocity.x = -4;
                        targetPlayer.direction = FPDirection.FACING_LEFT;
                        targetPlayer.animator.SetSpeed(3);
                    }
                    else
                    {
                        done = true;
                    }
                }
                else
                {
                    playerSeparation = 60;
                    direction = FPDirection.FACING_RIGHT;
                    // Stop walking once in place, blocked by terrain or no longer moving
                    if (targetPlayer.position.x < position.x + playerSeparation
                    && !FPCollision.CheckTerrainCircle(targetPlayer, halfWidth + 2)
                    && (targetPlayer.prevPosition.x != targetPlayer.position.x || playerWalkDelay < 5))
                    {
                        targetPlayer.SetPlayerAnimation("Walking", 0, 0, false);
                        targetPlayer.groundVel = 4;
                        targetPlayer.direction = FPDirection.FACING_RIGHT;
                        targetPlayer.animator.SetSpeed(3);
                    }
                    else
                    {
                        done = true;
                    }
                }

                // Once in place the player faces the NPC: a positive separation means the player
                // stands on the right, so they face left.
                if (done == true)
                {
                    if (playerSeparation > 0)
                    {
                        targetPlayer.direction = FPDirection.FACING_LEFT;
                    }
                    else
                    {
                        targetPlayer.direction = FPDirection.FACING_RIGHT;
                    }

                    // The player's pose depends on the NPC type. TUTORIAL has no case, so the pose
                    // is left unchanged.
                    switch (NPCType)
                    {
                        case NPCType.AVERAGE:
                        {
                            targetPlayer.SetPlayerAnimation("Chat", 0, 0, false);
                            break;
                        }
                        case NPCType.SHORT:
                        {
                            targetPlayer.SetPlayerAnimation("ChatCrouch", 0, 0, false);
                            break;
                        }
                        case NPCType.TALL:
                        {
                            targetPlayer.SetPlayerAnimation("LookUp", 0, 0, false);
                            break;
                        }
                        case NPCType.BACKGROUND:
                        {
                            targetPlayer.SetPlayerAnimation("ChatBack", 0, 0, false);
                            break;
                        }
                    }
                }

                // Finished checking for exit conditions
                if (NPCController.stage.state == new FPObjectState(NPCController.stage.State_Default))
                {
                    // The dialog box has returned to default, so the ball hold is released and the
                    // talk is finished.
                    targetPlayer.state = targetPlayer.State_Ground;
                    targetPlayer.SetPlayerAnimation("Idle", 0, 0, false);
                    playerWalkDelay = 0;
                    talkReady = true;
                }
            }

        }
        else
        {
            // Player not held in ball state (tutorial, moveToNPC false, or already released):
            // decide when to end the conversation.
            Vector2 deltaPos = new Vector2(position.x - targetPlayer.position.x, position.y - targetPlayer.position.y);
            float distance = deltaPos.magnitude;

            bool exit = true;
            bool maxDistReached = true;

            // Tutorial talks stay open while the player is within maxDistToPlayer or the text is
            // still typing.
            if (distance <= maxDistToPlayer || NPCController.stage.IsReading())
                maxDistReached = false;

            // exit starts true and is cleared only for tutorials that are still in range, so other
            // types finish whenever the box is not open.
            if (NPCType == NPCType.TUTORIAL && maxDistReached == false)
                exit = false;

            // Menu input is refreshed here so that pause can end the conversation.
            FPStage.UpdateMenuInput(false);
            if (FPStage.menuInput.pause)
                exit = true;

            // After an auto-started tutorial, raising its barrier flag ends the talk. This reads
            // barrierFlags at tutorialFlag, which defaults to -1.
            if(tutorialManager != null && firstRead == true)
                if(tutorialManager.barrierFlags[tutorialFlag] == true)
                    exit = true;

            // Nothing ends while the box is still in `State_Open`.
            if(NPCController.stage.state != new FPObjectState(NPCController.stage.State_Open))
            {
                if (NPCType != NPCType.TUTORIAL || exit == true)
                {
                    talkReady = true;
                    firstRead = false;
                }
            }
        }
        // Cleanup: release the player, clear the voice clip so the next talk's first sound can
        // play, restart idling with a random head start, restore the cooldown and check NPC
        // badges.
        if (talkReady == true)
        {
            targetPlayer = null;
            audioChannel.clip = null;
            if (talkBubble != null)
            {
                talkBubble.gameObject.SetActive(false);
            }
            isWalking = false;
            movementTimer = Random.Range(0, idleTime - 5);
            npcTalkCooldownTime = NPCTalkCooldown;
            FPSaveManager.BadgeCheck(FPSaveManager.BADGE_NPC);
            FPSaveManager.BadgeCheck(FPSaveManager.BADGE_NPCMORE);
            FPSaveManager.BadgeCheck(FPSaveManager.BADGE_NPCALL);

            FPBaseObject current = null;
            // History has changed, so each registered NPC recomputes its unread marker.
            while (FPStage.ForEach(classID, ref current))
            {
                FPHubNPC npc = (FPHubNPC)current;
                npc.CheckForUnreadDialog();
            }

            // Restores the mode that `Talk` saved.
            activationMode = originalActivationMode;

            NPCController.stage.CloseDialog();
        }
    }

    /// <summary>
    /// Opens shopMenu[shopID]. Instantiated menus get this NPC's stock, prices, name and sprite,
    /// and the dialog box is set to wait for the menu. Otherwise the existing menu object is
    /// activated with XY_RANGE activation. A null entry only closes the dialog.
    /// </summary>
    private void OpenShopMenu(int shopID)
    {
        if (shopMenu[shopID] != null)
        {
            if (instantiateShop)
            {
                // The new menu is stored as targetMenu; the dialog box is switched to
                // `State_WaitForMenu` before `CloseDialog` is called.
                NPCController.stage.targetMenu = GameObject.Instantiate(shopMenu[shopID]);
                MenuShop shop = NPCController.stage.targetMenu.GetComponent<MenuShop>();
                if (shop != null)
                {
                    shop.itemsForSale = itemsForSale;
                    shop.musicID = musicID;
                    shop.itemCosts = itemCosts;
                    shop.starCardRequirements = starCardRequirements;
                    shop.sellerName.GetComponent<TextMesh>().text = NPCName;
                    shop.sellerSprite.sprite = NPCSprite;
                    shop.payWithCrystals = payWithCrystals;
                }
                NPCController.stage.state = NPCController.stage.State_WaitForMenu;
                NPCController.stage.CloseDialog();
            }
            else
            {
                // An existing menu that is an FPBaseObject gets XY_RANGE activation so it is
                // processed once activated.
                FPBaseObject objectInstance = shopMenu[shopID].gameObject.GetComponent<FPBaseObject>();
                if(objectInstance != null)
                {
                    objectInstance.activationMode = FPActivationMode.XY_RANGE;
                }

                shopMenu[shopID].gameObject.SetActive(true);
                NPCController.stage.CloseDialog();
                if (animator != null)
                {
                    animator.Play("Default");
                }
            }
        }
        else
        {
            NPCController.stage.CloseDialog();
            if (animator != null)
            {
                animator.Play("Default");
            }
        }
    }

    /// <summary>
    /// NPC chat lasts until movementTimer passes 200. It keeps checking for the player so a player
    /// talk can interrupt it.
    /// </summary>
    private void State_NPCTalk()
    {
        movementTimer += FPStage.deltaTime;
        if (movementTimer > 200)
        {
            StopNPCTalk();
        }

        if (animator != null)
        {
            if(NPCTalkPose.Length > 0)
            {
                // A pose is picked again whenever the animator has fallen back into "Perch".
                if(animator.GetCurrentAnimatorStateInfo(0).IsName("Perch") == true)
                {
                    animator.Play(NPCTalkPose[Random.Range(0, NPCTalkPose.Length)]);
                    animator.SetSpeed(1);
                }
            }
        }

        TalkCheck();
    }

    /// <summary>
    /// Ends an NPC chat on this NPC and its partner. The partner's link is cleared before calling
    /// it with firstToStopTalking false, so the call never bounces back.
    /// </summary>
    private void StopNPCTalk(bool firstToStopTalking = true)
    {
        if (talkBubble != null)
        {
            talkBubble.gameObject.SetActive(false);
        }
        isWalking = false;
        movementTimer = Random.Range(0, idleTime - 5);
        npcTalkCooldownTime = NPCTalkCooldown;
        lookTimer = 0;
        state = State_Default;

        // Both links are cleared so neither NPC points at the other after the chat.
        if (npcInterlocutor != null)
        {
            FPHubNPC npc = npcInterlocutor;
            npc.SetNPCInterlocutor(null);
            SetNPCInterlocutor(null);
            if (firstToStopTalking == true)
            {
                npc.StopNPCTalk(false);
            }
        }
    }

    //================================================================================
    // CheckValidDialogExists
    //--------------------------------------------------------------------------------
    /// <summary>
    /// Returns true if any dialog chat exists.
    /// </summary>
    private bool CheckValidDialogExists()
    {
        bool validDialogExists = false;

        // Priority order is only for consistency; any valid dialog makes the result true.
        for (int xindex = 0; xindex < sortedPriorityList.Length; xindex ++) {
            if(CheckDialogForValidity (sortedPriorityList[xindex])){
                validDialogExists = true;
                break;
            }
        }

        return validDialogExists;
    }

    //================================================================================
    // CheckDialogForValidity
    //--------------------------------------------------------------------------------
    /// <summary>
    /// Checks if the desired dialog chat passes flag settings and has at least 1 line of dialog
    /// </summary>
    private bool CheckDialogForValidity(int dialogIndex)
    {
        // Out-of-range indices count as invalid.
        if (dialogIndex < 0 || dialog.Length <= dialogIndex)
        {
            return false;
        }
        bool flagRequirementsMet = true;
        // A flag value of 0 means no requirement. A dialog needs its enable flag set, its disable
        // flag clear, and at least one line.
        flagRequirementsMet = flagRequirementsMet && !(dialog[dialogIndex].enableAtStoryFlag != 0 && !(FlagStatus(dialog[dialogIndex].enableAtStoryFlag) > 0));
        flagRequirementsMet = flagRequirementsMet && !(dialog[dialogIndex].disableAtStoryFlag != 0 && FlagStatus(dialog[dialogIndex].disableAtStoryFlag) > 0);
        flagRequirementsMet = flagRequirementsMet && dialog[dialogIndex].lines.Length > 0;

        return flagRequirementsMet ;
    }

    /// <summary>
    /// Chooses currentDialog by rotating through sortedPriorityList from the slot after the one
    /// used last. It takes the first entry whose enable flag is met and whose disable flag is not.
    /// For example, with currentPriority -1 the search starts at slot 0, and the next call starts
    /// at slot 1.
    /// </summary>
    private void SetCurrentDialog()
    {
        // The early return leaves currentDialog and currentPriority unchanged when nothing is
        // valid.
        if (!CheckValidDialogExists())
        {
            return;
        }

        for(int priorityOrder = 0; priorityOrder < sortedPriorityList.Length; priorityOrder++)
        {
            currentPriority++;
            if(currentPriority >= sortedPriorityList.Length)
            {
                currentPriority = 0;
            }

            bool setCurrentDialog = true;

            // These checks match `CheckDialogForValidity` except for the line count.
            if(dialog[sortedPriorityList[currentPriority]].enableAtStoryFlag != 0)
            {
                if(FlagStatus(dialog[sortedPriorityList[currentPriority]].enableAtStoryFlag) <= 0)
                {
                    setCurrentDialog = false;
                }
            }

            if(dialog[sortedPriorityList[currentPriority]].disableAtStoryFlag != 0)
            {
                if(FlagStatus(dialog[sortedPriorityList[currentPriority]].disableAtStoryFlag) > 0)
                {
                    setCurrentDialog = false;
                }
            }

            if(setCurrentDialog == true)
            {
                currentDialog = sortedPriorityList[currentPriority];
                break;
            }
        }
    }

    /// <summary>
    /// Returns the name for the dialog box: the player character's name for player lines,
    /// otherSpeaker's NPCName when set, or this NPC's name. Character ids not listed keep the NPC's
    /// name.
    /// </summary>
    private string GetSpeakerName()
    {
        string speakerName = NPCName;

        if(dialog[currentDialog].lines[currentLine].playerIsSpeaking)
        {
            switch(targetPlayer.characterID)
            {
                case FPCharacterID.LILAC:
                {
                    speakerName = "Lilac";
                    break;
                }

                case FPCharacterID.CAROL:
                {
                    speakerName = "Carol";
                    break;
                }

                case FPCharacterID.BIKECAROL:
                {
                    speakerName = "Carol";
                    break;
                }

                case FPCharacterID.MILLA:
                {
                    speakerName = "Milla";
                    break;
                }

                case FPCharacterID.NEERA:
                {
                    speakerName = "Neera";
                    break;
                }
            }
        }
        else if(dialog[currentDialog].lines[currentLine].otherSpeaker != null)
        {
            // Lines can be credited to another NPC while this NPC runs the conversation.
            speakerName = dialog[currentDialog].lines[currentLine].otherSpeaker.NPCName;
        }

        return speakerName;
    }

    /// <summary>
    /// Hides both child prompts before the game pauses.
    /// </summary>
    public void ExecutePrePauseActions()
    {
        if (talkNew != null)
        {
            talkNew.gameObject.SetActive(false);
        }
        if (talkBubble != null)
        {
            talkBubble.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// The default overload counts only NPCs that have valid dialog.
    /// </summary>
    public static FPHubNPC FindNearestNPC(FPBaseObject parent, float range)
    {
        return FindNearestNPC(parent, range, true);
    }

    /// <summary>
    /// Returns the closest registered NPC strictly within range, or null. When distances are equal,
    /// the first one visited wins.
    /// </summary>
    public static FPHubNPC FindNearestNPC(FPBaseObject parent, float range, bool requiresValidDialogToExist)
    {
        FPHubNPC nearestNPC = null;
        FPHubNPC npc = null;

        FPBaseObject current = null;
        float lastNPCDist = range;

        while (FPStage.ForEach(classID, ref current))
        {
            npc = current as FPHubNPC;
            float dist = Vector2.Distance(parent.position, current.position);
            if (npc != null)
            {
                // Each accepted NPC shrinks the search range, so later NPCs must be strictly
                // closer.
                if (dist < lastNPCDist)
                {
                    if(!requiresValidDialogToExist || npc.CheckValidDialogExists())
                    {
                        lastNPCDist = dist;
                        nearestNPC = npc;
                    }
                }
            }
        }

        return nearestNPC;
    }

    /// <summary>
    /// Restores the child prompts after a pause according to the current state. The marker shows
    /// outside conversations only when there is no event and unreadDialog is set. The bubble shows
    /// during an NPC chat still under 200, or during a player talk while the player is in ball
    /// state.
    /// </summary>
    public void ExecutePostPauseActions()
    {
        if (talkNew != null)
        {
            if (state == new FPObjectState(State_Talk))
            {
                talkNew.gameObject.SetActive(false);
            }
            else
            {
                if (FPStage.eventIsActive)
                {
                    talkNew.gameObject.SetActive(false);
                }
                else
                {
                    talkNew.gameObject.SetActive(unreadDialog);
                }
            }
        }

        if (talkBubble != null)
        {
            if (state == new FPObjectState(State_NPCTalk))
            {
                if (movementTimer <= 200)
                {
                    talkBubble.gameObject.SetActive(true);
                }
                else
                {
                    talkBubble.gameObject.SetActive(false);
                }
            }
            else if (state == new FPObjectState(State_Talk))
            {
                if (targetPlayer != null && targetPlayer.state == new FPObjectState(targetPlayer.State_Ball))
                {
                    talkBubble.gameObject.SetActive(true);
                }
                else
                {
                    talkBubble.gameObject.SetActive(false);
                }
            }
            else
            {
                talkBubble.gameObject.SetActive(false);
            }
        }
    }
    #endregion
}
