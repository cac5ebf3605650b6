/*
 * Plays a looping demonstration of one move on a tutorial screen and shows the input buttons for
 * that move. Start swaps the placeholder button icons for spawned MenuButtonGraphic copies, picks
 * a per-frame state method through SelectAnimation, then registers the object with FPStage. Update
 * calls the chosen state delegate each frame once stage objects are registered. The state methods
 * share genericTimer and genericState as a running clock and step index. They drive the main
 * animator through SetTutorialAnimation, which mirrors each clip onto an optional child animator,
 * and some also drive a second animator, an object animator or a rune sprite.
 */
using System.Linq;
using UnityEngine;
using Rewired;

public class TutorialTV : FPBaseObject
{
    /// <summary>
    /// Per-frame routine picked by SelectAnimation; while it is null, Update does nothing.
    /// </summary>
    public FPObjectState state;
    [Header("TV Settings")]
    public WhichAnimation tutorialAnimation;
    public WhichInput tutorialButton = WhichInput.NONE;
    /// <summary>
    /// Used only when tutorialComboButton is set; OR shows "/" and THEN shows "&gt;" between the
    /// two icons.
    /// </summary>
    public AndOr comboType;
    public WhichInput tutorialComboButton = WhichInput.NONE;
    /// <summary>
    /// Only read when there is no combo button; it shows "Hold" beside the single icon.
    /// </summary>
    public bool holdInput = false;

    [Header("Child Settings")]
    public Animator tutorialAnimator = null;
    public Animator secondAnimator;
    public Animator tutorialChildAnimator;
    public Animator secondChildAnimator;
    public Animator tutorialObjectAnimator;
    public SpriteRenderer rune;

    [Header("Button Settings")]
    public FPHudDigit buttonIcon;
    public FPHudDigit comboButtonIcon;
    public FPHudDigit comboButtonIcon2;
    public GameObject comboText;
    public MenuButtonGraphic pfButton;

    private WhichInput selectedInput = WhichInput.NONE;
    /// <summary>
    /// Accumulates FPStage.deltaTime each frame. Each state resets, subtracts from or sets it
    /// negative to time its next step; a negative value such as -40 lengthens the wait by 40 units.
    /// </summary>
    private float genericTimer;
    /// <summary>
    /// Step index for multi-step sequences; each state uses its own numbering, and State_Guard
    /// recomputes it from the timer every frame.
    /// </summary>
    private int genericState;
    /// <summary>
    /// Start position captured in SelectAnimation, for the guard target (ANY_GUARD) or the Lilac
    /// cyclone child.
    /// </summary>
    private Vector3 tutChildStart;
    /// <summary>
    /// Start position of the main animator, captured for CAROL_JUMPDISCWARP so each loop can put it
    /// back.
    /// </summary>
    private Vector3 tutAnimStart;
    /// <summary>
    /// Set only by LILAC_BOOSTUP; it makes State_Lilac_Boost tilt the Dragonboost clip by 45
    /// degrees.
    /// </summary>
    private bool altAnim;

    private SpriteRenderer tutorialChildRenderer;
    private SpriteRenderer secondChildRenderer;

    /// <summary>
    /// Static, so every TutorialTV shares it; Start overwrites it with the value
    /// FPStage.RegisterObjectType returns, and ResetStaticVars sets it back to -1.
    /// </summary>
    public static int classID = -1;

    // Start is called before the first frame update
    void Start()
    {
		// comboText must be assigned, because its TextMesh is read here in every branch.
		TextMesh comboTextMesh = comboText.GetComponent<TextMesh>();
        // With no second button, the tutorial shows either "Hold" plus one icon, or a single icon
        // with the combo text hidden.
        if (tutorialComboButton == WhichInput.NONE)
        {
			if (holdInput)
			{
				comboTextMesh.text = "Hold";
				// Moves the text 16 units left to make room for the "Hold" label.
				comboText.transform.position = new Vector3(comboText.transform.position.x - 16, comboText.transform.position.y, comboText.transform.position.z);
				// In hold mode the button goes into the comboButtonIcon2 slot, beside the text.
				// SpawnButtons destroys the placeholder, but Unity's Destroy takes effect at the
				// end of the frame, so the SetActive calls below still reach it.
				SpawnButtons(comboButtonIcon2, tutorialButton);
				comboButtonIcon2.gameObject.SetActive(false);
				comboButtonIcon.gameObject.SetActive(false);
				buttonIcon.gameObject.SetActive(false);
			}
			else
			{
				SpawnButtons(buttonIcon, tutorialButton);
				buttonIcon.gameObject.SetActive(false);
				comboButtonIcon.gameObject.SetActive(false);
				comboButtonIcon2.gameObject.SetActive(false);
				comboText.SetActive(false);
			}
        }
        else
        {
            // Two-button combo: the first input takes the comboButtonIcon slot and the second
            // takes comboButtonIcon2.
            SpawnButtons(comboButtonIcon, tutorialButton);
            comboButtonIcon.gameObject.SetActive(false);
            SpawnButtons(comboButtonIcon2, tutorialComboButton);
            comboButtonIcon2.gameObject.SetActive(false);

			// Any comboType other than OR or THEN keeps whatever text the TextMesh already holds.
			if (comboType == AndOr.OR)
			{
				comboTextMesh.text = "/";
			}
			else if (comboType == AndOr.THEN)
			{
				comboTextMesh.text = ">";
				// Moves the ">" 2 units right.
				comboText.transform.position = new Vector3(comboText.transform.position.x + 2, comboText.transform.position.y, comboText.transform.position.z);
			}
			buttonIcon.gameObject.SetActive(false);
        }
        // Child renderers are cached so later steps can hide a sprite without deactivating its
        // animator.
        if(tutorialChildAnimator != null)
        {
            tutorialChildRenderer = tutorialChildAnimator.gameObject.GetComponent<SpriteRenderer>();
        }
        if(secondChildAnimator != null)
        {
            secondChildRenderer = secondChildAnimator.gameObject.GetComponent<SpriteRenderer>();
        }
        // Sets the state delegate. Some cases also play a first clip, record start positions or
        // respawn the button, so the animators they use must already be assigned.
        SelectAnimation(tutorialAnimation);
        base.Start();
        // Uses the id returned by FPStage.RegisterObjectType as both the static class id and this
        // object's objectID.
        classID = FPStage.RegisterObjectType(this, this.GetType(), 0);
        objectID = classID;
    }

    public override void ResetStaticVars()
    {
        base.ResetStaticVars();
        classID = -1;
    }

    // Update is called once per frame
    void Update()
    {
        // No state runs until FPStage reports its objects registered. The states call
        // FPStage.FindNearestPlayer, so this wait keeps them from running too early.
        if(!FPStage.objectsRegistered)
            return;
        if (state != null)
            state();
    }

    void State_Run()
    {
        // The nearest player's character picks the clip. Every character but Milla gets "Running".
        FPPlayer closestPlayer = FPStage.FindNearestPlayer(this);
        if (closestPlayer.characterID != FPCharacterID.MILLA)
        {
            if (!tutorialAnimator.GetCurrentAnimatorStateInfo(0).IsName("Running"))
            {
                SetTutorialAnimation("Running");
            }
        }
        else
        {
            if (!tutorialAnimator.GetCurrentAnimatorStateInfo(0).IsName("Running_Loop"))
            {
                // Each switch into Running_Loop also raises the animator by 16 units.
                SetTutorialAnimation("Running_Loop");
                tutorialAnimator.transform.position = new Vector3(tutorialAnimator.transform.position.x, tutorialAnimator.transform.position.y + 16, tutorialAnimator.transform.position.z);
            }
        }
    }
    void State_Jump()
    {
        // The timer keeps growing while Jumping plays. After 70 units, the next frame that is not
        // in Jumping restarts the clip and resets the timer.
        genericTimer += FPStage.deltaTime;
        float jumpTime = 70f;
        if (genericTimer >= jumpTime)
        {
            if (!tutorialAnimator.GetCurrentAnimatorStateInfo(0).IsName("Jumping"))
            {
                genericTimer = 0;
                SetTutorialAnimation("Jumping");
            }
        }
    }
    void State_Attack()
    {
        genericTimer += FPStage.deltaTime;

        // Once any clip other than FightStance has played through once (normalizedTime 1), the
        // animator goes back to the stance.
        if (!tutorialAnimator.GetCurrentAnimatorStateInfo(0).IsName("FightStance"))
        {
            if(tutorialAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1)
            {
                SetTutorialAnimation("FightStance");
            }
        }

        float attackTime = 60f;
        if (genericTimer > attackTime)
        {
            // Subtracting 60 keeps the leftover time; for example, a timer of 61.5 becomes 1.5, so
            // attacks stay evenly spaced.
            genericTimer -= attackTime;
            FPPlayer closestPlayer = FPStage.FindNearestPlayer(this);
            // Characters with no case here get no attack clip and stay in FightStance.
            switch (closestPlayer.characterID)
            {
                case FPCharacterID.LILAC:
                        SetTutorialAnimation("HairWhip1");
                        break;
                case FPCharacterID.MILLA:
                        SetTutorialAnimation("Attack1");
                        break;
                case FPCharacterID.CAROL:
                case FPCharacterID.BIKECAROL:
                        SetTutorialAnimation("Punch1");
                        break;
                case FPCharacterID.NEERA:
                        SetTutorialAnimation("AttackNeutral");
                        break;
            }
        }

    }
    void State_Guard()
    {
        genericTimer += FPStage.deltaTime;

        float guardTime = 120f;

        if (!tutorialAnimator.GetCurrentAnimatorStateInfo(0).IsName("FightStance"))
        {
            if (tutorialAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1)
            {
                SetTutorialAnimation("FightStance");
            }
        }

        // Splits the timer into 15-unit steps; for example, a timer of 20 gives step 1, so the
        // target heads 56 units above its start.
        genericState = Mathf.FloorToInt(genericTimer / 15f);
        FPPlayer closestPlayer = FPStage.FindNearestPlayer(this);
        // The moving target is shown only when the nearest player is Milla, and only while the
        // timer is below 90. SelectAnimation starts the timer at 110, so the first Guard clip
        // plays 10 units after start.
        if(tutorialObjectAnimator != null && closestPlayer.characterID == FPCharacterID.MILLA && genericTimer < guardTime - 30f)
        {
            //TUTORIAL GUARD TARGET APPEAR
            tutorialObjectAnimator.gameObject.SetActive(true);

            Vector3 targetDestination = new Vector3(0,0) + tutChildStart;
            if(genericState == 0)
            {
                targetDestination = new Vector3(32, 16) + tutChildStart;
            }
            else if (genericState == 1)
            {
                targetDestination = new Vector3(0, 56) + tutChildStart;
            }
            else
            {
                targetDestination = new Vector3(-32, 0) + tutChildStart;
            }
            float ease = 5f * FPStage.frameScale;
            // Interpolate position
            float newTargetX = tutorialObjectAnimator.transform.position.x;
            float newTargetY = tutorialObjectAnimator.transform.position.y;
            // This is an exponential ease that moves 1/ease of the remaining distance each
            // frame. With frameScale 1, ease is 5, so from x=0 toward 32 the next x is 6.4.
            newTargetX = (newTargetX * (ease - 1) + targetDestination.x) / ease;
            newTargetY = (newTargetY * (ease - 1) + targetDestination.y) / ease;
            // The z position is set to 0, not kept from the target's current z.
            tutorialObjectAnimator.transform.position = new Vector3(newTargetX, newTargetY, 0);
        }
        else
        {
            //TUTORIAL GUARD TARGET DISAPPPEAR
            if (tutorialObjectAnimator != null)
                tutorialObjectAnimator.gameObject.SetActive(false);
        }
        // Resetting to 0 here also restarts the target's path through steps 0, 1 and 2.
        if (genericTimer > guardTime)
        {
            genericTimer = 0;
            SetTutorialAnimation("Guard");
        }
        
    }

    void State_Pause()
    {
        // Called every frame; the clip name never changes.
        SetTutorialAnimation("Sit_Loop");
    }

    void State_Lilac_Cyclone()
    {
        genericTimer += FPStage.deltaTime;

        // At 60 percent through Jumping, the animator switches to Cyclone and the child is placed
        // 12 units above its recorded start and 1 unit further along z.
        if (tutorialAnimator.GetCurrentAnimatorStateInfo(0).IsName("Jumping"))
        {
            if(tutorialAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 0.6)
            {
                SetTutorialAnimation("Cyclone");
                tutorialChildAnimator.transform.position = new Vector3(tutChildStart.x,tutChildStart.y + 12, tutChildStart.z + 1);
            }
        }

        // Slows the main animator by 0.008 per unit of delta time. The speed is reset to 1 only
        // when Jumping restarts, so by a timer of 100 it has fallen to about 0.2.
        tutorialAnimator.SetSpeed(tutorialAnimator.GetSpeed() - (0.008f * FPStage.deltaTime));

        // The child runs 0.3 faster than the main animator's current speed.
        tutorialChildAnimator.SetSpeed(tutorialAnimator.GetSpeed() + 0.3f);

        float jumpTime = 100f;
        if (genericTimer >= jumpTime)
        {
            // The cycle restarts only after 100 units have passed and once the animator has left
            // Jumping; the child also goes back to its start position.
            if (!tutorialAnimator.GetCurrentAnimatorStateInfo(0).IsName("Jumping"))
            {
                genericTimer = 0;
                tutorialAnimator.SetSpeed(1);
                SetTutorialAnimation("Jumping");
                tutorialChildAnimator.transform.position = tutChildStart;
            }
        }
    }

    void State_Lilac_Boost()
    {
        genericTimer += FPStage.deltaTime;
        float boostTime = 30f;
        // Rolling lasts 30 units before Dragonboost, and any other clip lasts 70 units before
        // Rolling. The animator's starting clip decides which wait comes first.
        if (tutorialAnimator.GetCurrentAnimatorStateInfo(0).IsName("Rolling"))
        {
            if (genericTimer >= boostTime)
            {
                genericTimer = 0;
                SetTutorialAnimation("Dragonboost");
                if (altAnim)
                {
                    tutorialAnimator.transform.localEulerAngles = new Vector3(0, 0, 45f);
                }
            }
        }
        else
        {
            boostTime = 70f;
            if (genericTimer >= boostTime)
            {
                genericTimer = 0;
                SetTutorialAnimation("Rolling");
                // Clears the 45-degree tilt that altAnim may have added, so Rolling is always
                // upright.
                tutorialAnimator.transform.localEulerAngles = new Vector3(0, 0, 0f);
            }
        }
    }

    void State_Lilac_Uppercut()
    {
        genericTimer += FPStage.deltaTime;
        float prepTime = 50f;
        // SelectAnimation starts this state in Jumping_Loop. The pose is held for 50 units, then
        // Uppercut plays, and when that clip ends it returns to Jumping_Loop.
        if (tutorialAnimator.GetCurrentAnimatorStateInfo(0).IsName("Jumping_Loop"))
        {
            if (genericTimer >= prepTime)
            {
                genericTimer = 0;
                SetTutorialAnimation("Uppercut");
            }
        }
        else
        {
            if (tutorialAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1)
            {
                genericTimer = 0;
                SetTutorialAnimation("Jumping_Loop");
            }
        }
    }
    
    void State_Carol_Roll()
    {
        genericTimer += FPStage.deltaTime;
        float rollTime = 60f;
        // Every 60 units it toggles between Running and Rolling. Any clip other than Running,
        // including the starting clip, counts as "not Running".
        if (genericTimer >= rollTime)
        {
            genericTimer = 0;
            if (tutorialAnimator.GetCurrentAnimatorStateInfo(0).IsName("Running"))
            {
                SetTutorialAnimation("Rolling");
            }
            else
            {
                SetTutorialAnimation("Running");
            }
        }
    }

    void State_Carol_Walljump()
    {
        genericTimer += FPStage.deltaTime;

        // Before the Wall clip starts, the animator switches to Wall at 60 percent through the
        // current clip (the jump).
        if (!tutorialAnimator.GetCurrentAnimatorStateInfo(0).IsName("Wall"))
        {
            if(tutorialAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 0.6f)
            {
                SetTutorialAnimation("Wall");
            }
        }
        else
        {
            if (tutorialAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 0.95f)
            {
                // Freezes both animators near the end of Wall, so the pose holds until the next
                // jump.
                tutorialAnimator.SetSpeed(0);
                tutorialChildAnimator.SetSpeed(tutorialAnimator.GetSpeed());
            }
        }


        float jumpTime = 60f;
        // Every 60 units the animator restarts Jumping and both speeds go back to 1; subtracting
        // keeps the leftover time.
        if (genericTimer > jumpTime)
        {
            genericTimer -= jumpTime;
            SetTutorialAnimation("Jumping");
            tutorialAnimator.SetSpeed(1);
            tutorialChildAnimator.SetSpeed(tutorialAnimator.GetSpeed());
        }
    }

    void State_Carol_Pounce()
    {
        genericTimer += FPStage.deltaTime;
        float pounceTime = 20f;
        // Checks every 20 units. Once the animator is in Jumping_Loop it plays Pounce and sets the
        // timer to -30, so the next check comes 50 units later.
        if (genericTimer >= pounceTime)
        {
            genericTimer = 0;
            if (tutorialAnimator.GetCurrentAnimatorStateInfo(0).IsName("Jumping_Loop"))
            {
                SetTutorialAnimation("Pounce");
                genericTimer -= 30;
            }
            else
            {
                SetTutorialAnimation("Jumping");
            }
        }
    }

    void State_Carol_Jumpdisc()
    {
        genericTimer += FPStage.deltaTime;
        float throwTime = 40f;

        // Holds the Throw pose near its end by stopping the animator.
        if(tutorialAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 0.95f)
        {
            tutorialAnimator.SetSpeed(0);
        }

        // Every 40 units Throw restarts from its first frame at normal speed.
        if (genericTimer >= throwTime)
        {
            genericTimer = 0;
            SetTutorialAnimation("Throw", 0);
            tutorialAnimator.SetSpeed(1);
        }
    }

    void State_Carol_JumpdiscWarp()
    {
        genericTimer += FPStage.deltaTime;
        float rollTime = 40f;
        // Each step moves on only when the current clip has played through (normalizedTime 1):
        // Throw, then FightStance, then Rolling at double speed, then Idle after at least 40 units
        // of rolling.
        if (tutorialAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1)
        {
            if (genericState == 0)
            {
                genericTimer = 0;
                SetTutorialAnimation("Throw", 0);
                genericState = 1;
                // Puts the animator back to its recorded start before each Throw.
                tutorialAnimator.transform.position = new Vector3(tutAnimStart.x, tutAnimStart.y, tutAnimStart.z);
            }
            else if (genericState == 1)
            {
                genericTimer = 0;
                SetTutorialAnimation("FightStance", 0);
                genericState = 2;
            }
            else if (genericState == 2)
            {
                genericTimer = 0;
                SetTutorialAnimation("Rolling", 0);
                tutorialAnimator.SetSpeed(2);
                genericState = 3;
            }
            else if (genericState == 3)
            {
                if (genericTimer >= rollTime)
                {
                    genericTimer = 0;
                    SetTutorialAnimation("Idle", 0);
                    tutorialAnimator.SetSpeed(1);
                    genericState = 0;
                    tutorialAnimator.transform.position = tutAnimStart;
                    // Moves the child onto the main animator, since the child is not moved during
                    // the roll.
                    tutorialChildAnimator.transform.position = tutorialAnimator.transform.position;
                }
            }
        }

        // During the roll the animator slides right by 15 units per unit of delta time, so a
        // 40-unit roll moves it at least 600 units.
        if (genericState == 3)
        {
            tutorialAnimator.transform.position = new Vector3(tutorialAnimator.transform.position.x + (FPStage.deltaTime * 15f), tutorialAnimator.transform.position.y, tutorialAnimator.transform.position.z);
        }
    }

    void State_Carol_Bikesummon()
    {
        genericTimer += FPStage.deltaTime;

        bool hasFinished = false;
        // Steps 4 and 5 watch the second animator, because the main one is switched off then. The
        // activeInHierarchy checks stop an inactive animator's state from ending a step.
        if (genericState == 4 || genericState == 5)
        {
            hasFinished = secondAnimator.gameObject.activeInHierarchy && secondAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1;
        }
        else
        {
            hasFinished = tutorialAnimator.gameObject.activeInHierarchy && tutorialAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1;
        }
        float rideBikeTime = 45f;
        
        if (hasFinished)
        {
            if (genericState == 0)
            {
                genericTimer = 0;
                SetTutorialAnimation("Throw", 0);
                genericState = 1;
            }
            else if (genericState == 1)
            {
                genericTimer = 0;
                SetTutorialAnimation("FightStance", 0);
                genericState = 2;
            }
            else if (genericState == 2)
			{
                genericTimer = 0;
				SetTutorialAnimation("Rolling", 0);
                tutorialAnimator.SetSpeed(2);
                genericState = 3;
            }
            else if (genericState == 3 && genericTimer >= rideBikeTime / 2)
			{
                genericTimer = 0;
                tutorialAnimator.gameObject.SetActive(false);
                secondAnimator.gameObject.SetActive(true);
                // Hides the second object's child sprite while the second animator is in use; it
                // is shown again when the sequence ends.
                if (secondChildRenderer != null)
                    secondChildRenderer.enabled = false;
                SetSecondTutorialAnimation("Rolling", 0);
                secondAnimator.SetSpeed(2);
                genericState = 4;
            }
            else if (genericState == 4 && genericTimer >= rideBikeTime / 2)
			{
                genericTimer = 0;
				SetSecondTutorialAnimation("Idle", 0);
                // Puts the hidden main animator back to speed 1 after the double-speed roll,
                // before it is shown again.
                tutorialAnimator.SetSpeed(1);
                genericState = 5;
            }
            else if (genericState == 5 && genericTimer >= rideBikeTime)
			{
                secondAnimator.gameObject.SetActive(false);
                if (secondChildRenderer != null)
                    secondChildRenderer.enabled = true;
                tutorialAnimator.gameObject.SetActive(true);
                genericTimer = 0;
				SetTutorialAnimation("Idle", 0);
                tutorialAnimator.SetSpeed(1);
                genericState = 0;
            }
		}
    }

    void State_Milla_Float()
    {
        genericTimer += FPStage.deltaTime;

        bool hasFinished = tutorialAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1;
        // Step 1 moves on at 60 percent through Jumping, not at the end of the clip.
        if (genericState == 1)
        {
            hasFinished = tutorialAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 0.6f;
        }

        // Raises the speed by 0.03 per unit, up to 1.5. After Floating sets it to 0, it takes 50
        // units to climb back to 1.5, so Floating plays slowly at first.
        float speeed = Mathf.Min(tutorialAnimator.GetSpeed() + (0.03f * FPStage.deltaTime), 1.5f);
        tutorialAnimator.SetSpeed(speeed);

        float maxTime = 120f;

        if (hasFinished)
        {
            // Step waits: Idle more than 30 units, Floating more than 120, and the half-started
            // Jumping more than 60, each counted from the step's start.
            if (genericState == 0 && genericTimer > maxTime /4)
            {
                genericTimer = 0;
                genericState++;
                SetTutorialAnimation("Jumping");
            }
            else if (genericState == 1)
            {
                genericTimer = 0;
                genericState++;
                SetTutorialAnimation("Floating");
                tutorialAnimator.SetSpeed(0);
            }
            else if (genericState == 2 && genericTimer > maxTime)
            {
                genericTimer = 0;
                genericState++;
                SetTutorialAnimation("Jumping", 0.5f);
                tutorialAnimator.SetSpeed(1);
            }
            else if (genericState == 3 && genericTimer > maxTime / 2)
            {
                genericTimer = 0;
                genericState = 0;
                SetTutorialAnimation("Idle");
            }
        }
    }

    void State_Milla_Shield()
    {
        Vector3 shieldPos = default;
        // The shield sits 24 units from a point 8 units above the animator, turned by genericState
        // × 45 degrees. For example, step 2 turns the offset (24, 0) to (0, 24), so the shield is
        // straight above; both coordinates are rounded down.
        Quaternion quatShield = Quaternion.Euler(0, 0, genericState * 45);

        Vector2 offsetZero = default; offsetZero.x = 24f; offsetZero.y = 0f;
        offsetZero = quatShield * offsetZero;

        Vector2 worldCenter = new Vector2(tutorialAnimator.transform.position.x, tutorialAnimator.transform.position.y + 8);

        shieldPos.x = Mathf.Floor(worldCenter.x  +  offsetZero.x);
        shieldPos.y = Mathf.Floor(worldCenter.y +  offsetZero.y);

        secondAnimator.transform.eulerAngles = new Vector3(0, 0, genericState * 45);
        secondAnimator.transform.position = new Vector3(shieldPos.x, shieldPos.y, secondAnimator.transform.position.z);

        

        genericTimer += FPStage.deltaTime;
        float switchTime = 30f;
        // Every 30 units the step advances and the pose for the new step is played.
        if (genericTimer >= switchTime)
        {
            genericTimer = 0;

            // Step 5 jumps two places to 7, so case 6 is never reached.
            if (genericState == 5)
            {
                genericState++;
            }
            genericState++;

            switch (genericState)
            {
                case 0:
                    SetTutorialAnimation("Shield_Straight", 0.5f);
                    break;
                case 1:
                    SetTutorialAnimation("Shield_Up45", 0.5f);
                    break;
                case 2:
                    SetTutorialAnimation("Shield_Up90", 0.5f);
                    break;
                case 3:
                    // From step 3 the character and shield are mirrored; step 7 undoes the mirror.
                    tutorialAnimator.transform.localScale = new Vector3(-1f, 1f, 1f);
                    secondAnimator.transform.localScale = new Vector3(-1f, 1f, 1f);
                    SetTutorialAnimation("Shield_Up45", 0.5f);
                    break;
                case 4:
                    SetTutorialAnimation("Shield_Straight", 0.5f);
                    break;
                case 5:
                    SetTutorialAnimation("Shield_Down45", 0.5f);
                    break;
                case 7:
                    tutorialAnimator.transform.localScale = new Vector3(1f, 1f, 1f);
                    secondAnimator.transform.localScale = new Vector3(1f, 1f, 1f);
                    SetTutorialAnimation("Shield_Down45", 0.5f);
                    // Set to -1 so the next advance gives step 0. Until then the shield sits at
                    // -45 degrees, the same angle as step 7.
                    genericState = -1;
                    break;
            };
        }
    }

    void State_Milla_Burst()
    {
        genericTimer += FPStage.deltaTime;

        bool hasFinished = tutorialAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1;

        // Hides the burst effect once its clip has played through once and sets it back to
        // Default.
        if (secondAnimator.gameObject.activeInHierarchy)
        {
            if (secondAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1)
            {
                SetSecondTutorialAnimation("Default");
                secondAnimator.gameObject.SetActive(false);
            }
        }

        float switchTime = 45f;
        if (hasFinished)
        {
            // After at least 45 units and a finished clip, the target is hidden and the shield
            // burst plays. FightStance follows, then after another 45 units the target comes back
            // and the animator goes to Idle.
            if (genericState == 0 && genericTimer > switchTime)
            {
                secondAnimator.gameObject.SetActive(true);
                tutorialObjectAnimator.gameObject.SetActive(false);
                genericTimer = 0;
                genericState++;

                SetTutorialAnimation("Shield_Straight");
                SetSecondTutorialAnimation("SuperShieldBurst");
            }
            else if (genericState == 1)
            {
                genericTimer = 0;
                genericState++;
                SetTutorialAnimation("FightStance");
            }
            else if (genericState == 2 && genericTimer > switchTime)
            {
                tutorialObjectAnimator.gameObject.SetActive(true);
                genericTimer = 0;
                genericState = 0;
                SetTutorialAnimation("Idle");
            }
        }
    }

    void State_Milla_Blaster()
    {
        genericTimer += FPStage.deltaTime;

        bool hasFinished = tutorialAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1;

        int maxStates = 5;

        // During the shot steps (1 to 5) a shot counts as finished at 40 percent, so shots follow
        // each other quickly.
        if (genericState > 0 && genericState < maxStates + 1)
        {
            hasFinished = tutorialAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 0.4f;
        }

        // Hides the blaster effect when its clip finishes and sets it back to Default.
        if (secondAnimator.gameObject.activeInHierarchy)
        {
            if (secondAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1)
            {
                SetSecondTutorialAnimation("Default");
                secondAnimator.gameObject.SetActive(false);
            }
        }

        float switchTime = 45f;
        if (hasFinished)
        {
            // This branch is empty, so step 0 waits until the clip finishes and the timer is past
            // 45, and then the else-if below fires the first shot.
            if (genericState == 0 && genericTimer <= switchTime)
			{
            }
            else if (genericState < maxStates + 1)
            {
                secondAnimator.gameObject.SetActive(true);
                genericTimer = switchTime;
                genericState++;

                SetTutorialAnimation("Shield_Straight", 0);
                SetSecondTutorialAnimation("ShootBlaster", 0);
                // After the last shot the target is shrunk to 0.75; the Idle step puts it back to
                // full size.
                if(genericState == maxStates + 1)
                {
                    tutorialObjectAnimator.transform.localScale = new Vector3(0.75f, 0.75f, 1f);
                }
            }
            else if (genericState == maxStates + 1)
            {
                genericTimer = 0;
                genericState++;
                SetTutorialAnimation("FightStance");
            }
            else if (genericState == maxStates + 2 && genericTimer > switchTime)
            {
                genericTimer = 0;
                genericState = 0;
                SetTutorialAnimation("Idle");
                tutorialObjectAnimator.transform.localScale = new Vector3(1f, 1f, 1f);
            }
        }
    }

    void State_Neera_Doublejump()
    {
        genericTimer += FPStage.deltaTime;

        bool hasFinished = tutorialAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1;
        // Step 1 moves on at 60 percent through Jumping, so the double jump starts in mid-air.
        if (genericState == 1)
        {
            hasFinished = tutorialAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 0.6f;
        }

        float switchTime = 15f;
        if (hasFinished)
        {
            if (genericState == 0 && genericTimer >= switchTime)
            {
                SetTutorialAnimation("Jumping");
                genericState++;
                genericTimer = 0;
            }
            else if (genericState == 1)
            {
                SetTutorialAnimation("DoubleJump");
                genericState++;

                // Starting the timer at -40 makes step 2 wait 55 units before it can return to
                // Idle.
                genericTimer = -40;
            }
            else if (genericState == 2 && genericTimer >= switchTime)
            {
                SetTutorialAnimation("Idle");
                genericState = 0;
                genericTimer = 0;
            }
        }
    }
    
    
    void State_Neera_Sniper()
    {
        // Called every frame; the clip name never changes.
        SetTutorialAnimation("AttackNeutral_Loop");
    }

    void State_Neera_Baton()
    {
        // Called every frame; the clip name never changes.
        SetTutorialAnimation("AttackUp");
    }

    void State_Neera_Lasso()
    {
        genericTimer += FPStage.deltaTime;

        // Once any clip other than FightStance has played through, the animator goes back to the
        // stance.
        if (!tutorialAnimator.GetCurrentAnimatorStateInfo(0).IsName("FightStance"))
        {
            if (tutorialAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1)
            {
                SetTutorialAnimation("FightStance");
            }
        }

        float attackTime = 120f;
        // Every 120 units the Freeze clip plays.
        if (genericTimer > attackTime)
        {
            genericTimer = 0;
            SetTutorialAnimation("Freeze");
        }
    }

    void State_Neera_Ray()
    {
        genericTimer += FPStage.deltaTime;

        bool hasFinished = tutorialAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1;

        float switchTime = 60f;
        if (hasFinished)
        {
            // Step 0 waits 60 units and for the clip to finish. SpecialUp follows, then Jumping
            // from its midpoint, then Idle, each on a finished clip.
            if (genericState == 0 && genericTimer >= switchTime)
            {
                SetTutorialAnimation("SpecialUp");
                genericState++;
                genericTimer = 0;
            }
            else if (genericState == 1)
            {
                SetTutorialAnimation("Jumping", 0.5f);
                genericState++;
                genericTimer = -40;
            }
            else if (genericState == 2)
            {
                SetTutorialAnimation("Idle");
                genericState = 0;
                genericTimer = 0;
            }
        }
    }

    void State_Neera_Focus()
    {
        genericTimer += FPStage.deltaTime;

        float switchTime = 180f;
        Color runeCol = rune.color;
       
        if (!tutorialAnimator.GetCurrentAnimatorStateInfo(0).IsName("FightStance"))
        {
            if (tutorialAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1)
            {
                SetTutorialAnimation("FightStance");
            }
        }

        // In the last 40 units of each 180-unit cycle the rune fades by 0.04 per unit. Starting
        // from 0.4, it reaches zero 10 units after fading begins, at a timer of about 150.
        if (genericTimer > switchTime -40)
        {
            runeCol.a -= (0.04f * FPStage.deltaTime);
        }

        if (genericTimer > switchTime)
        {
            genericTimer = 0;
            SetTutorialAnimation("Guard");
            // Each cycle the rune's alpha is set back to 0.4. Before the first reset it keeps the
            // alpha set in the scene.
            runeCol.a = 0.4f;
        }

        rune.color = runeCol;
        // Spins the rune 3 degrees every frame; the spin is not scaled by delta time.
        rune.transform.localEulerAngles = new Vector3(0, 0, rune.transform.localEulerAngles.z + 3f);
    }
    
    void SelectAnimation(WhichAnimation a)
    {
        // Values with no case leave state unset, so Update never runs a routine for them.
        switch (a)
        {
            case WhichAnimation.ANY_RUN:
                state = State_Run;
                break;
            case WhichAnimation.ANY_JUMP:
                state = State_Jump;
                break;
            case WhichAnimation.ANY_ATTACK:
                state = State_Attack;
                break;
            case WhichAnimation.ANY_PAUSE:
                state = State_Pause;
                break;
            case WhichAnimation.ANY_GUARD:
                // Starting at 110, 10 units below the 120-unit guard time, makes the first Guard
                // clip play 10 units after start.
                genericTimer = 110;
                if (tutorialObjectAnimator != null)
                    tutChildStart = tutorialObjectAnimator.transform.position;
                state = State_Guard;
                break;
            case WhichAnimation.LILAC_CYCLONE:
                state = State_Lilac_Cyclone;
                SetTutorialAnimation("Jumping");
                // Records the child's start, which State_Lilac_Cyclone uses to place the cyclone
                // effect and to return it there afterwards.
                tutChildStart = tutorialChildAnimator.transform.position;
                break;
            case WhichAnimation.LILAC_BOOST:
                state = State_Lilac_Boost;
                break;
            case WhichAnimation.LILAC_BOOSTUP:
                state = State_Lilac_Boost;
                altAnim = true;
                break;
            case WhichAnimation.LILAC_UPPERCUT:
                state = State_Lilac_Uppercut;
                SetTutorialAnimation("Jumping_Loop");
                break;
            case WhichAnimation.CAROL_ROLL:
                state = State_Carol_Roll;
                break;
            case WhichAnimation.CAROL_WALLJUMP:
                state = State_Carol_Walljump;
                break;
            case WhichAnimation.CAROL_POUNCE:
                state = State_Carol_Pounce;
                break;
            case WhichAnimation.CAROL_JUMPDISC:
                state = State_Carol_Jumpdisc;
                break;
            case WhichAnimation.CAROL_JUMPDISCWARP:
                state = State_Carol_JumpdiscWarp;
                tutAnimStart = tutorialAnimator.transform.position;
                // Replaces the demonstrated input with SPECIAL and spawns its icon in the
                // buttonIcon slot.
                tutorialButton = WhichInput.SPECIAL;
                SpawnButtons(buttonIcon, tutorialButton);
                buttonIcon.gameObject.SetActive(false);
                break;
            case WhichAnimation.CAROL_BIKESUMMON:
                state = State_Carol_Bikesummon;
                break;
            case WhichAnimation.MILLA_FLOAT:
                state = State_Milla_Float;
                break;
            case WhichAnimation.MILLA_SHIELD:
                state = State_Milla_Shield;
                break;
            case WhichAnimation.MILLA_BURST:
                state = State_Milla_Burst;
                break;
            case WhichAnimation.MILLA_BLASTER:
                state = State_Milla_Blaster;
                break;

            case WhichAnimation.NEERA_DOUBLEJUMP:
                state = State_Neera_Doublejump;
                break;
            case WhichAnimation.NEERA_SNIPER:
                state = State_Neera_Sniper;
                break;
            case WhichAnimation.NEERA_BATON:
                state = State_Neera_Baton;
                break;
            case WhichAnimation.NEERA_LASSO:
                state = State_Neera_Lasso;
                break;
            case WhichAnimation.NEERA_RAY:
                state = State_Neera_Ray;
                break;
            case WhichAnimation.NEERA_FOCUS:
                state = State_Neera_Focus;
                break;
            default:
                break;
        }
    }

    void SetTutorialAnimation(string aniName)
    {
        // Plays on the main animator with Unity's default layer and time. The child plays the same
        // clip only if its layer 0 has a state with that name; otherwise the child is hidden.
        tutorialAnimator.Play(aniName);
        if (tutorialChildAnimator != null)
        {
            // The child is turned back on before the check, so after being hidden for one clip it
            // comes back on the next clip it has.
            tutorialChildAnimator.gameObject.SetActive(true);
            if (tutorialChildAnimator.HasState(0, Animator.StringToHash(aniName)))
            {
                tutorialChildAnimator.Play(aniName);
            }
            else
            {
                tutorialChildAnimator.gameObject.SetActive(false);
            }
        }
    }
    void SetTutorialAnimation(string aniName, float aniNormTime)
    {
        // Layer -1 plays the first state with this name from the given normalized time, for
        // example 0.5 for the middle of the clip. The child follows at the same time if it has the
        // state.
        tutorialAnimator.Play(aniName, -1, aniNormTime);
        if (tutorialChildAnimator != null)
        {
            tutorialChildAnimator.gameObject.SetActive(true);
            if (tutorialChildAnimator.HasState(0, Animator.StringToHash(aniName)))
            {
                tutorialChildAnimator.Play(aniName, -1, aniNormTime);
            }
            else
            {
                tutorialChildAnimator.gameObject.SetActive(false);
            }
        }
    }
    void SetSecondTutorialAnimation(string aniName)
    {
        // The same as SetTutorialAnimation, but on the second animator and its optional child.
        secondAnimator.Play(aniName);
        if (secondChildAnimator != null)
        {
            secondChildAnimator.gameObject.SetActive(true);
            if (secondChildAnimator.HasState(0, Animator.StringToHash(aniName)))
            {
                secondChildAnimator.Play(aniName);
            }
            else
            {
                secondChildAnimator.gameObject.SetActive(false);
            }
        }
    }
    void SetSecondTutorialAnimation(string aniName, float aniNormTime)
    {
        // Time-based form for the second animator; the second child is hidden when it has no state
        // with this name.
        secondAnimator.Play(aniName, -1, aniNormTime);
        if (secondChildAnimator != null)
        {
            secondChildAnimator.gameObject.SetActive(true);
            if (secondChildAnimator.HasState(0, Animator.StringToHash(aniName)))
            {
                secondChildAnimator.Play(aniName, -1, aniNormTime);
            }
            else
            {
                secondChildAnimator.gameObject.SetActive(false);
            }
        }
    }
    /// <summary>
    /// Replaces the placeholder b with a spawned button that shows the given input. The copy takes
    /// b's parent, local position, layer and sprite colour, and b is then destroyed.
    /// </summary>
    void SpawnButtons(FPHudDigit b, WhichInput key)
    {
        //Button Controls

        SpriteRenderer buttonRend = b.GetComponent<SpriteRenderer>();
        Color newColor = buttonRend.color;


        //Spawn button in correct position
        MenuButtonGraphic newButton = Instantiate(pfButton);
        newButton.transform.parent = (b.transform.parent);
        newButton.transform.localPosition = b.transform.localPosition;
        newButton.gameObject.layer = b.gameObject.layer;
        // Sets both the new button and the placeholder's renderer to sorting order 0.
        newButton.sortingOrder = buttonRend.sortingOrder = 0;
        newButton.color = newColor;
        newButton.input = key;



        Destroy(b.gameObject);
    }
}
