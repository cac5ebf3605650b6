/*
 * Drives a lightning projectile through four stages, tracked in lightningState. Stage 1 travels to
 * targetY minus lightningHeight. Stage 2 stretches the laser child between two cap children, up to
 * lightningHeight. Stage 3 sweeps horizontally until it passes targetX. Stage 4 shrinks the laser
 * and destroys the bolt. Children 0, 1 and 2 must be the laser and the top and bottom caps. The
 * hitbox is rebuilt every frame from the cap positions, and damage is checked during stages 2 to
 * 4.
 */
using UnityEngine;

//Description: An electric beam of death.

public class LightningBolt : FPBaseObject
{

    public static int classID = -1;
    /// <summary>
    /// Stage number from 1 to 4. It is set to 1 on each spawn.
    /// </summary>
    private byte lightningState;

    [Header("Projectile Settings")]
    public string faction;
    public float lightningHeight = 64;
    public float targetY;
    public float targetX;
    /// <summary>
    /// Sized in Update for each stage: a 32 by 32 box while travelling, then a box stretched to
    /// enclose both caps.
    /// </summary>
    private FPHitBox hbLightning;

    public bool invertOnStart;
    public AudioClip sfxStart;
    public AudioClip sfxElectricity;
    AudioSource audioChannel;
    // Use this for initialization
    void Start()
    {
        GameObject tempAudioObj = new GameObject("LightningBoltAudioSource");
        tempAudioObj.transform.parent = gameObject.transform;
        audioChannel = tempAudioObj.AddComponent<AudioSource>();
        audioChannel.clip = sfxElectricity;
        audioChannel.playOnAwake = false;
        audioChannel.volume = FPSaveManager.volumeSfx;
        tempAudioObj.AddComponent<AudioCheck>();

        hbLightning.enabled = true;
        base.Start();
        classID = FPStage.RegisterObjectType(this, GetType(), 8);
        objectID = classID;
    }

    public override void ResetStaticVars()
    {
        base.ResetStaticVars();
        classID = -1;
    }

    public override void ObjectCreated()
    {
        activationMode = FPActivationMode.ALWAYS_ACTIVE;
        lightningState = 1;
        // Cleared on spawn, so a spawner has to set invertOnStart after creating the bolt.
        invertOnStart = false;

        FPAudio.PlaySfx(sfxStart);
    }

    // Update is called once per frame
    void Update()
    {
        Transform laser = transform.GetChild(0);
        Transform topCap = transform.GetChild(1);
        Transform botCap = transform.GetChild(2);

        switch (lightningState)
        {
            case 1:
                laser.localScale = new Vector3(1, 0, 1);
                topCap.localPosition = new Vector3(0, 0, -1);
                botCap.localPosition = new Vector3(0, 0, -1);
                hbLightning.left = -16;
                hbLightning.right = 16;
                hbLightning.bottom = -16;
                hbLightning.top = 16;

                // When inverting, the bolt drifts 8 units per frame unit against the sign of
                // velocity.x while still following velocity.y.
                if (invertOnStart)
                {
                    if (velocity.x > 0)
                    {
                        position.x -= 8 * FPStage.deltaTime;
                    }
                    if (velocity.x < 0)
                    {
                        position.x += 8 * FPStage.deltaTime;
                    }
                    position.y += velocity.y * FPStage.deltaTime;
                }
                else
                {
                    position += new Vector2(velocity.x * FPStage.deltaTime, velocity.y * FPStage.deltaTime);
                }

                // Arrival is checked only in the direction of travel, and the bolt then snaps to
                // the exact height. If velocity.y is 0, it never leaves stage 1.
                if ((velocity.y < 0 && position.y <= (targetY - lightningHeight)) || (velocity.y > 0 && position.y >= (targetY - lightningHeight)))
                {
                    position = new Vector2(position.x, (targetY - lightningHeight));
                    lightningState += 1;

                    //Turn off any other lightning channel sfx
                    FPBaseObject obj = null;
                    LightningBolt bolt;
                    // Stops the loop on every bolt, including this one, and then restarts this
                    // one's loop, so only the newest bolt's loop plays.
                    while (FPStage.ForEach(classID, ref obj))
                    {
                        bolt = obj as LightningBolt;
                        bolt.audioChannel.Stop();
                    }

                    audioChannel.loop = true;
                    audioChannel.Play();
                }

                break;
            case 2:
                // Grows 0.05 per frame unit up to lightningHeight/64. With lightningHeight 64, it
                // reaches full scale 1 in 20 frame units, with the caps at ±72 and the hitbox
                // spanning −88 to 88 vertically.
                laser.localScale = new Vector3(1, Mathf.Min(laser.localScale.y + (0.05f * FPStage.deltaTime), lightningHeight / 64f), 1);
                topCap.localPosition = new Vector3(0, (laser.localScale.y * 64) + 8, -1);
                botCap.localPosition = new Vector3(0, (laser.localScale.y * -64) - 8, -1);
                hbLightning.left = -16;
                hbLightning.right = 16;
                hbLightning.bottom = -16 + botCap.localPosition.y;
                hbLightning.top = 16 + topCap.localPosition.y;

                if (laser.localScale.y >= lightningHeight / 64f)
                {
                    lightningState += 1;
                }
                CollisionCheck();
                break;
            case 3:
                hbLightning.left = -16;
                hbLightning.right = 16;
                hbLightning.bottom = -16 + botCap.localPosition.y;
                hbLightning.top = 16 + topCap.localPosition.y;

                position += new Vector2(velocity.x * FPStage.deltaTime, 0);

                // The sweep ends once position.x passes targetX in the direction of travel. If
                // velocity.x is 0, it never ends.
                if (velocity.x > 0 && position.x > targetX)
                {
                    lightningState += 1;
                }
                if (velocity.x < 0 && position.x < targetX)
                {
                    lightningState += 1;
                }
                CollisionCheck();
                break;
            case 4:
                // Shrinks 0.03 per frame unit while still moving, so a full scale of 1 takes about
                // 33 frame units.
                laser.localScale = new Vector3(1, Mathf.Max(laser.localScale.y - (0.03f * FPStage.deltaTime), 0f), 1);
                topCap.localPosition = new Vector3(0, (laser.localScale.y * 64) + 8, -1);
                botCap.localPosition = new Vector3(0, (laser.localScale.y * -64) - 8, -1);
                hbLightning.left = -16;
                hbLightning.right = 16;
                hbLightning.bottom = -16 + botCap.localPosition.y;
                hbLightning.top = 16 + topCap.localPosition.y;

                position += new Vector2(velocity.x * FPStage.deltaTime, 0);
                CollisionCheck();

                if (laser.localScale.y <= 0f)
                {
                    audioChannel.Stop();
                    FPStage.DestroyStageObject(this);
                }
                break;
        }
        // The volume follows the saved SFX setting every frame.
        audioChannel.volume = FPSaveManager.volumeSfx;
    }


    void CollisionCheck()
    {
        //Check for player collision
        FPBaseObject obj = null;
        FPPlayer plr;
        while (FPStage.ForEach(FPPlayer.classID, ref obj))
        {
            plr = obj as FPPlayer;
            if (plr.invincibilityTime <= 0 && FPCollision.CheckOOBB(this, hbLightning, obj, plr.hbTouch))
            {
                // Each frame of overlap adds 1 damage and spawns a hit spark, and
                // FPSaveManager.previousBoss is overwritten on every hit.
                plr.healthDamage += 1;
                plr.damageType = 4;
                plr.Action_HitSpark(this);
                FPSaveManager.previousBoss = "StormSlider";
            }
        }
    }

}
