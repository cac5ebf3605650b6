/*
 * Runs a bomb as a chain of state methods held in state. State_Default lets the bomb fall,
 * reflects it off shields and sticks it to terrain. State_Countdown fades in and shrinks a charge
 * sprite over 40 time units, and State_Explode spawns attacks in both directions before destroying
 * the object. The type decides the attack: SHOCKWAVE sends SmallShockwave pairs that climb or drop
 * to follow the ground, and BOSSICICLE sends BossIcicle pairs along straight lines. explodeTimer
 * is shared by the countdown and the explosion and is reset to zero between them.
 */
using UnityEngine;

public class StingerBomb : FPBaseObject
{
    /// <summary>
    /// Registered object-type id shared by every instance; ResetStaticVars clears it to -1.
    /// </summary>
    public static int classID = -1;

    /// <summary>
    /// Current state method, called once per Update; states switch by assigning a new delegate.
    /// </summary>
    public FPObjectState state;
	[Header("Projectile Settings")]
    public string faction;

    public StingerBombType type;
    /// <summary>
    /// Counts time in the countdown and then again in the explosion. A value of exactly 999 when
    /// State_Default runs sends the bomb straight to the countdown.
    /// </summary>
    public float explodeTimer;
    /// <summary>
    /// Added to velocity.y on every State_Default frame.
    /// </summary>
    public float gravityStrength;

    public FPHitBox hbTouch;
    /// <summary>
    /// Holds the inspector prefab until landing, when it is replaced by its own instance;
    /// State_Countdown then drives that instance's alpha and scale.
    /// </summary>
    public FPChildSprite chargeSprite;
    /// <summary>
    /// When set, shockwave terrain following is turned off on both sides.
    /// </summary>
    public bool ignoreTerrain;

	[Header("Sfx Settings")]
    public float soundRange;
    private bool playSounds;

    public AudioClip sfxHitGround;
    public AudioClip sfxCountdown;
    public AudioClip sfxExplode;
    public AudioClip sfxIce;

    /// <summary>
    /// Vertical offsets that the SHOCKWAVE waves carry from one spawn to the next, so each side
    /// tracks the ground height. cancelRight and cancelLeft stop a side for the rest of the
    /// explosion.
    /// </summary>
    float rightOffset;
    float leftOffset;
    bool cancelRight;
    bool cancelLeft;

    /// <summary>
    /// Largest total vertical adjustment one wave may make in 4-unit steps before its side is
    /// cancelled.
    /// </summary>
    const float waveMaxCurve = 96f;
    // Use this for initialization
    void Start()
    {
        state = new FPObjectState(State_Default);
        base.Start();

        // Registers the type and reuses the id as objectID.
        classID = FPStage.RegisterObjectType(this, GetType(), 32);
        objectID = classID;
    }

    public override void ResetStaticVars()
    {
        base.ResetStaticVars();
        classID = -1;
    }

    /// <summary>
    /// Resets per-spawn state to a falling shockwave bomb with an empty faction; only values
    /// assigned after this survive.
    /// </summary>
    public override void ObjectCreated()
    {
        faction = "";
        activationMode = FPActivationMode.ALWAYS_ACTIVE;

        transform.localScale = new Vector3(1f, 1f, 1f);
        velocity = Vector2.zero;

        angle = 0f;
        explodeTimer = 0f;
        cancelLeft = false;
        cancelRight = false;
        rightOffset = 0f;
        leftOffset = 0f;
        type = StingerBombType.SHOCKWAVE;

        state = new FPObjectState(State_Default);
    }

    // Update is called once per frame
    void Update()
    {
        if (state != null)
        {
            state();
        }

        if (position.x >= FPCamera.stageCamera.left - soundRange && position.x <= FPCamera.stageCamera.right + soundRange && position.y <= FPCamera.stageCamera.top + soundRange && position.y >= FPCamera.stageCamera.bottom - soundRange)
        {
            playSounds = true;
        }
        else
        {
            playSounds = false;
        }
    }

    void State_Default()
    {
        // With 999, the countdown's fade step is skipped because the timer is not below 999, and
        // the first countdown frame already passes 40, so the bomb explodes right away.
        if (explodeTimer == 999f)
        {
            state = new FPObjectState(State_Countdown);
        }
        else
        {
            velocity.y += gravityStrength * FPStage.deltaTime;
            position.x += velocity.x * FPStage.deltaTime;
            position.y += velocity.y * FPStage.deltaTime;

            FPBaseObject obj = null;
            // Every overlapping shield reflects the bomb, with no faction test, and turns its
            // angle by 180.
            while (FPStage.ForEach(MillaShield.classID, ref obj))
            {
                MillaShield shield = (MillaShield)obj;

                if (FPCollision.CheckOOBB(this, hbTouch, obj, shield.hbBlock))
                {
                    FPAudio.PlaySfx(shield.sfxBlock);

                    velocity.x *= -1;
                    velocity.y *= -1;
                    angle += 180f;
                }
            }

            //Terrain
            bool terrain = FPCollision.CheckTerrainCircleThroughPlatforms(this, 12f);

            // On landing, the bomb steps back along its velocity by a tenth per step over up to 8
            // checks. For example, with velocity (0, -5) each step lifts it 0.5, at most 4 units,
            // and it stops moving once clear.
            if (terrain)
            {
                for (int i = 0; i < 8; ++i)
                {
                    terrain = FPCollision.CheckTerrainCircleThroughPlatforms(this, 12f);
                    if (terrain)
                    {
                        position.x -= velocity.x * 0.1f;
                        position.y -= velocity.y * 0.1f;
                    }
                }

                // The bomb stops, and the countdown begins on the next Update.
                velocity.x = 0f;
                velocity.y = 0f;
                if (playSounds)
                {
                    FPAudio.PlaySfx(sfxHitGround);
                }

                // Replaces the prefab reference with a new instance parented to the bomb, starting
                // fully transparent.
                chargeSprite = Instantiate(chargeSprite);
                chargeSprite.parentObject = this;
                chargeSprite.childSprite = chargeSprite.GetComponent<SpriteRenderer>();
                chargeSprite.childSprite.color = new UnityEngine.Color(1f, 1f, 1f, 0f);

                state = new FPObjectState(State_Countdown);
            }
            
        }
    }

    void State_Countdown()
    {
        explodeTimer += FPStage.deltaTime;
        if (explodeTimer < 999f)
        {
            // Across the 40-unit countdown, alpha rises as timer * 0.025 and scale falls as 1 -
            // timer * 0.025. For example, at 20 both are 0.5, and at 40 they reach 1 and 0.
            chargeSprite.childSprite.color = new Color(1f, 1f, 1f, explodeTimer * 0.025f);
            chargeSprite.transform.localScale = new Vector3(1f - explodeTimer * 0.025f, 1f - explodeTimer * 0.025f, 1f);
        }
        if (explodeTimer >= 40f)
        {
            // The timer is reset so that State_Explode measures its own 40 units from zero; both
            // sprites are hidden.
            explodeTimer = 0f;

            chargeSprite.transform.localScale = new Vector3(0, 0, 1);
            transform.localScale = new Vector3(0, 0, 1);
            state = new FPObjectState(State_Explode);
            // SHOCKWAVE gets an Explosion and sfxExplode; any other type gets a WhiteBurst and
            // sfxIce.
            if (type == StingerBombType.SHOCKWAVE)
            {
                FPStage.CreateStageObject(Explosion.classID, position.x, position.y);
                if (playSounds)
                {
                    FPAudio.PlaySfx(sfxExplode);
                }

            }
            else
            {
                FPStage.CreateStageObject(WhiteBurst.classID, position.x, position.y);
                if (playSounds)
                {
                    FPAudio.PlaySfx(sfxIce);
                }
            }
            
            
        }
    }

    void State_Explode()
    {
        explodeTimer += FPStage.deltaTime;
        // Spawns only while the timer sits in the first unit of each 6-unit window. With deltaTime
        // 1 that happens at 6, 12, 18, 24, 30 and 36, giving six spawns before the timer passes
        // 40.
        if (UnityEngine.Mathf.Repeat(explodeTimer, 6f) < 1f)
        {
            switch (type)
            {
                case StingerBombType.SHOCKWAVE:
                    if (!cancelRight)
                    {
                        // Each wave travels 5 units per timer unit along angle and sits 13 units
                        // off that line. For example, with angle 0 and timer 12 the right wave is
                        // at x + 60, y + rightOffset - 13.
                        SmallShockwave rightWave = (SmallShockwave)FPStage.CreateStageObject(SmallShockwave.classID,
                        position.x + Mathf.Cos(Mathf.Deg2Rad * angle) * explodeTimer * 5f + Mathf.Sin(Mathf.Deg2Rad * angle) * -13f, position.y + rightOffset - Mathf.Cos(Mathf.Deg2Rad * angle) * 13f + Mathf.Sin(Mathf.Deg2Rad * angle) * explodeTimer * 5f);
                        rightWave.angle = angle;
                        rightWave.scale = new Vector2(1, 1);
                        rightWave.faction = faction;

                        if (!ignoreTerrain)
                        {

                            //Terrain follow
                            float adj = 0f;
                            bool terrain = false;

                            // A tiny circle tests whether the wave is inside terrain; if it is,
                            // the wave climbs 4 units at a time until it is clear.
                            terrain = FPCollision.CheckTerrainCircle(rightWave, 0.1f);

                            while (!cancelRight && terrain)
                            {
                                rightWave.position.y += 4f;
                                adj += 4f;

                                //Cancel if too curved
                                if (adj > waveMaxCurve)
                                {
                                    // More than 96 units of climb, which is 25 steps, removes this
                                    // wave and stops the right side for good.
                                    FPStage.DestroyStageObject(rightWave);
                                    cancelRight = true;
                                    break;
                                }
                                terrain = FPCollision.CheckTerrainCircle(rightWave, 0.1f);
                            }

                            if (adj > 0f)
                            {
                                if (adj <= waveMaxCurve)
                                {
                                    // When the wave moved up, the offset rises by the same amount,
                                    // so later waves start from the higher ground. When it moved
                                    // down, the offset falls instead.
                                    rightOffset += adj;
                                }
                            }
                            else
                            {
                                //water check
                                terrain = FPCollision.CheckTerrainCircle(rightWave, 4);
                                // A wave not inside terrain steps down 4 units at a time until a
                                // 4-unit circle touches ground, so waves follow ledges downward.
                                // For example, three steps lower both the wave and rightOffset by
                                // 12.
                                while (!cancelRight && !terrain)
                                {
                                    rightWave.position.y -= 4f;
                                    adj += 4f;

                                    //Cancel if too curved
                                    if (adj > waveMaxCurve)
                                    {
                                        FPStage.DestroyStageObject(rightWave);
                                        cancelRight = true;
                                        break;
                                    }
                                    terrain = FPCollision.CheckTerrainCircle(rightWave, 4);
                                }

                                if (adj <= waveMaxCurve)
                                {
                                    rightOffset -= adj;
                                }
                            }
                        }
                        

                    }

                    if (!cancelLeft)
                    {
                        // Mirror of the right wave: the distance term is negated, the x scale is
                        // flipped and the offset comes from leftOffset.
                        SmallShockwave leftWave = (SmallShockwave)FPStage.CreateStageObject(SmallShockwave.classID,
                            position.x + Mathf.Cos(Mathf.Deg2Rad * angle) * explodeTimer * -5f + Mathf.Sin(Mathf.Deg2Rad * angle) * -13f, position.y + leftOffset - Mathf.Cos(Mathf.Deg2Rad * angle) * 13f + Mathf.Sin(Mathf.Deg2Rad * angle) * explodeTimer * -5f);
                        leftWave.angle = angle;
                        leftWave.scale = new Vector2(-1, 1);
                        leftWave.faction = faction;

                        //Terrain for other side
                        float adj = 0f;
                        bool terrain = false;

                        // When ignoreTerrain is set, the upward climb, the offset and the downward
                        // search are all skipped, as on the other side.
                        terrain = FPCollision.CheckTerrainCircle(leftWave, 0.1f);

                        while (!ignoreTerrain && !cancelLeft && terrain)
                        {
                            leftWave.position.y += 4f;
                            adj += 4f;

                            if (adj > waveMaxCurve)
                            {
                                FPStage.DestroyStageObject(leftWave);
                                cancelLeft = true;
                                break;
                            }

                            terrain = FPCollision.CheckTerrainCircle(leftWave, 0.1f);
                        }

                        if (!ignoreTerrain)
                        {

                            if (adj > 0f)
                            {
                                if (adj <= waveMaxCurve)
                                {
                                    leftOffset += adj;
                                }
                            }
                            else
                            {
                                //water check
                                terrain = FPCollision.CheckTerrainCircle(leftWave, 4);
                                // Same downward search as on the right side, with the same
                                // waveMaxCurve cap.
                                while (!cancelLeft && !terrain)
                                {
                                    leftWave.position.y -= 4f;
                                    adj += 4f;

                                    //Cancel if too curved
                                    if (adj > waveMaxCurve)
                                    {
                                        FPStage.DestroyStageObject(leftWave);
                                        cancelLeft = true;
                                        break;
                                    }
                                    terrain = FPCollision.CheckTerrainCircle(leftWave, 4);
                                }

                                if (adj <= waveMaxCurve)
                                {
                                    leftOffset -= adj;
                                }
                            }
                        }
                        
                    }

                    break;
                case StingerBombType.BOSSICICLE:
                    // Icicle pairs use the same placement as the waves but have no offset, no
                    // terrain following and no cancelling.
                    BossIcicle bigIcicle = (BossIcicle)FPStage.CreateStageObject(BossIcicle.classID,
                        position.x + Mathf.Cos(Mathf.Deg2Rad * angle) * explodeTimer * 5f + Mathf.Sin(Mathf.Deg2Rad * angle) * -13f, position.y - Mathf.Cos(Mathf.Deg2Rad * angle) * 13f + Mathf.Sin(Mathf.Deg2Rad * angle) * explodeTimer * 5f);
                    bigIcicle.angle = angle;
                    bigIcicle.faction = faction;

                    BossIcicle bigIcicle2 = (BossIcicle)FPStage.CreateStageObject(BossIcicle.classID,
                        position.x + Mathf.Cos(Mathf.Deg2Rad * angle) * explodeTimer * -5f + Mathf.Sin(Mathf.Deg2Rad * angle) * -13f, position.y - Mathf.Cos(Mathf.Deg2Rad * angle) * 13f + Mathf.Sin(Mathf.Deg2Rad * angle) * explodeTimer * -5f);
                    bigIcicle2.angle = angle;
                    bigIcicle2.faction = faction;
                    break;
            }
                
        }
        // The object is destroyed once the explosion timer passes 40.
        if (explodeTimer > 40f)
        {
            FPStage.DestroyStageObject(this);
        }
    }
}
