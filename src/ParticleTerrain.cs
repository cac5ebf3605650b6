/*
 * Makes terrain behave like a loose, granular surface. Each unpaused frame, players touching this
 * collider are slowed toward a speed of 2 and can scroll the surface texture; with
 * checkThroughLayers set, players overlapping it at their position count too. Airborne players
 * inside it are switched to a rolling, soft-jumping movement. Their speed feeds timers that spawn
 * Glass debris and step through particle sounds. The spawn point and sideways drift come from the
 * last player processed that frame.
 */
using UnityEngine;

public class ParticleTerrain : FPBaseObject
{
    public Sprite[] particleSprites;
    public AudioClip[] sfxParticle;
    public float frequency;
    public float audioFrequency;
    public float surfaceFriction;
    private float frictionClamp;
    public bool checkThroughLayers;
    public bool textureScroll;
    public Vector2 textureScrollSpeed;

    public AudioClip sfxJump;
    private float frictionTarget = 2;

    [HideInInspector]
    public Material textureMaterial;

    private Collider2D collider;
    private float particleTimer;
    private float audioTimer;
    private float velOffset;
    private Vector2 spawnPos;
    private int nextSound;
    private bool soundPlayed;

    public static int classID = -1;
    // Use this for initialization
    void Start()
    {
        collider = GetComponent<Collider2D>();
        // Reading .material gives this renderer its own material instance, so scrolling its offset
        // leaves other renderers sharing the asset unchanged.
        textureMaterial = GetComponent<MeshRenderer>().material;
        base.Start();

        classID = FPStage.RegisterObjectType(this, this.GetType());
        base.objectID = classID;
    }

    public override void ResetStaticVars()
    {
        base.ResetStaticVars();
        classID = -1;
    }

    // Update is called once per frame
    void Update()
    {
        if (FPStage.state == FPStageState.STATE_PAUSED)
        {
            return;
        }
        FPBaseObject scan = null;
        while (FPStage.ForEach(FPPlayer.classID, ref scan))
        {
            FPPlayer play = (FPPlayer)scan;
            bool applyFriction = false;

            // A direct contact counts only while groundVel is nonzero; the layered check below
            // does not test speed.
            if(play.colliderGround == collider || play.colliderWall == collider || play.colliderRoof == collider)
            {
                if (play.groundVel != 0)
                {
                    applyFriction = true;
                }
            }

            if (checkThroughLayers)
            {
                Collider2D[] colliders = FPCollision.GetTerrainAtPoint(play.position, collisionLayer, play.halfHeight);
                for (int i = 0; i < colliders.Length; i++)
                {
                    if (colliders[i] == collider)
                    {
                        applyFriction = true;
                        break;
                    }
                }
            }

            if(applyFriction)
            {
                if (play.onGround)
                {
                    if (play.groundVel > 2)
                    {
                        // Friction stops at 2 rather than at zero. With groundVel 6,
                        // surfaceFriction 30 and deltaTime 0.1 the result is 3, while 2.5 becomes
                        // 2. Speeds between -2 and 2 are left untouched.
                        play.groundVel = Mathf.Max(play.groundVel - (surfaceFriction * FPStage.deltaTime), 2);
                    }
                    else if (play.groundVel < -2)
                    {
                        play.groundVel = Mathf.Min(play.groundVel + (surfaceFriction * FPStage.deltaTime), -2);
                    }

                    if (textureScroll)
                    {
                        Vector2 offset;
                        offset.x = textureMaterial.mainTextureOffset.x + (textureScrollSpeed.x * play.groundVel * FPStage.deltaTime);
                        offset.y = textureMaterial.mainTextureOffset.y;
                        textureMaterial.SetTextureOffset("_MainTex", offset);
                    }
                }
                else
                {
                    if (surfaceFriction != 0)
                    {
                        if (play.velocity.x > 2)
                        {
                            play.velocity.x = Mathf.Max(play.velocity.x - (surfaceFriction * FPStage.deltaTime), 2);
                        }
                        else if (play.velocity.x < -2)
                        {
                            play.velocity.x = Mathf.Min(play.velocity.x + (surfaceFriction * FPStage.deltaTime), -2);
                        }

                        if (play.velocity.y > 2)
                        {
                            // Upward speed is clamped at frictionClamp instead of 2. frictionClamp
                            // is set to 7 when a jump or pounce animation is converted below, then
                            // falls by 0.2 per unit of deltaTime but never below frictionTarget.
                            play.velocity.y = Mathf.Max(play.velocity.y - (surfaceFriction * FPStage.deltaTime), frictionClamp);
                        }
                        else if (play.velocity.y < -2)
                        {
                            play.velocity.y = Mathf.Min(play.velocity.y + (surfaceFriction * FPStage.deltaTime), -2);
                        }

                        frictionClamp = Mathf.Max(frictionTarget, frictionClamp - (0.2f * FPStage.deltaTime));

                        play.jumpAbilityFlag = true;
                        play.noFlutter = true;

                        if(play.currentAnimation == "Jumping" || play.currentAnimation == "Pounce")
                        {
                            // Holding jump while not falling faster than 3 launches the player
                            // upward at 7.
                            if (play.input.jumpHold && play.velocity.y > -3)
                            {
                                play.velocity.y = 7;
                            }
                            frictionClamp = 7;
                            play.SetPlayerAnimation("Rolling", 0, 0, false);
                        }

                        // Pressing jump in the air state triggers a soft jump and re-arms the jump
                        // sound. The sound also re-arms in the ground state, and it plays once per
                        // arming.
                        if (play.state == play.State_InAir)
                        {
                            if (play.input.jumpPress)
                            {
                                play.Action_SoftJump();
                                soundPlayed = false;
                            }
                        }
                        if (play.state == play.State_Ground)
                        {
                            soundPlayed = false;
                        }
                        if(sfxJump != null && soundPlayed == false)
                        {
                            FPAudio.PlaySfx(sfxJump);
                            soundPlayed = true;
                        }
                    }
                    if (textureScroll)
                    {
                        Vector2 offset;
                        offset.x = textureMaterial.mainTextureOffset.x + (textureScrollSpeed.x * play.velocity.x * FPStage.deltaTime);
                        offset.y = textureMaterial.mainTextureOffset.y + (textureScrollSpeed.y * play.velocity.y * FPStage.deltaTime);
                        textureMaterial.SetTextureOffset("_MainTex", offset);
                    }
                }
                // relVelocity is the larger of the ground speed and the length of the velocity
                // vector, so both ground and air movement drive the timers.
                float relVelocity = Mathf.Max(Mathf.Abs(play.groundVel), Vector2.Distance(new Vector2(0, 0), play.velocity));
                particleTimer += relVelocity * FPStage.deltaTime;
                if (sfxParticle.Length > 0)
                {
                    audioTimer += relVelocity * FPStage.deltaTime;
                }
                
                if (play.onGround)
                {
                    velOffset = play.groundVel;
                }
                else
                {
                    velOffset = play.velocity.x;
                }
                // The spawn point lies halfHeight - 8 below the player's centre along its rotated
                // body axis. At angle 0 with halfHeight 20, it is 12 units below.
                spawnPos = play.position + new Vector2(Mathf.Sin(Mathf.Deg2Rad * play.angle) * (-play.halfHeight + 8), Mathf.Cos(Mathf.Deg2Rad * play.angle) * (-play.halfHeight + 8));
            
            }
        }

        // At most one particle spawns per frame, and the remainder stays in the timer.
        if (particleTimer > frequency)
        {
            particleTimer -= frequency;
            Glass spawn = (Glass)FPStage.CreateStageObject(Glass.classID, spawnPos.x, spawnPos.y);
            spawn.velocity.x = Random.Range(-4f, 4f) + velOffset * 0.5f;
            spawn.velocity.y = Random.Range(3f, 10f);
            spawn.gravityStrength = -0.7f;
            // Random.Range with int arguments excludes the upper bound, so every sprite index can
            // be chosen.
            spawn.debrisSprite = particleSprites[Random.Range(0, particleSprites.Length)];
            if (audioTimer > audioFrequency)
            {
                audioTimer -= audioFrequency;
                FPAudio.PlaySfx(sfxParticle[nextSound]);
                // The step is from 1 to the clip count minus 3, and always 1 with four or fewer
                // clips. With 5 clips, nextSound 4 plus a step of 2 gives 6, which wraps to 1.
                nextSound += Random.Range(1, Mathf.Max(1, sfxParticle.Length - 2));
                if (nextSound >= sfxParticle.Length)
                {
                    nextSound -= sfxParticle.Length;
                }
            }

        }
        
    }
}
