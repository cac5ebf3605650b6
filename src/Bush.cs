/*
 * Makes a bush sway and shed leaves when a player brushes past it fast. While the bush is at rest,
 * each frame checks every player overlapping its touch box. A player moving faster than 2 on
 * either horizontal axis plays the rustle sound, sets a sway intensity equal to that speed (capped
 * at 20) and spawns five leaves. Later frames let the intensity fade until it reaches zero, and
 * the bush can then be triggered again.
 */
using UnityEngine;

public class Bush : FPBaseObject {

    public static int classID = -1;
    public FPHitBox hbTouch;

    public Sprite leafSprite;

    public AudioClip sfxBush;

    private float angleStart;
    private float angleStep;
    private float angleIntensity;

    // Use this for initialization
    void Start () {
        // Stored before base.Start so the sway always swings around the angle the bush was placed
        // with.
        angleStart = angle;
        base.Start();
        classID = FPStage.RegisterObjectType(this, this.GetType(), 0);
        objectID = classID;
    }
    public override void ResetStaticVars() {
        base.ResetStaticVars();
        classID = -1;
    }

    // Update is called once per frame
    void Update () {
        if (!FPStage.objectsRegistered) return;
        // Sine phase in degrees scaled by the current intensity; at zero intensity the bush sits
        // exactly at its rest angle.
        angle = angleStart + Mathf.Sin(Mathf.Deg2Rad * angleStep) * (-angleIntensity);
        // New hits are only accepted once the previous sway has fully died out.
        if (angleIntensity <= 0) {
            FPBaseObject obj = null;
            while (FPStage.ForEach(FPPlayer.classID, ref obj)) {
                FPPlayer player = (FPPlayer)obj;
                if (FPCollision.CheckOOBB(this, hbTouch, obj, player.hbTouch)) {
                    if (Mathf.Abs(player.velocity.x) > 2 || Mathf.Abs(player.groundVel) > 2) {
                        float totalSpeed = Mathf.Max(Mathf.Abs(player.velocity.x), Mathf.Abs(player.groundVel));
                        FPAudio.PlaySfx(sfxBush);
                        angleIntensity = Mathf.Min(totalSpeed, 20);
                        angleStep = 0;
                        for (int i = 0; i < 5; i++) {
                            // Leaves sit on an arc of radius 12 at 30, 60, 90, 120 and 150
                            // degrees, lifted 48 above the origin. At speed 10 the x velocity is
                            // cos × 7 and the y velocity is sin × 5.5.
                            FallingLeaf fl = (FallingLeaf)FPStage.CreateStageObject(FallingLeaf.classID, position.x + Mathf.Cos(Mathf.Deg2Rad * ((i * 30) + 30)) * 12, position.y + Mathf.Sin(Mathf.Deg2Rad * ((i * 30) + 30)) * 12 + 48);
                            fl.leafSprite = this.leafSprite;
                            fl.GetComponent<SpriteRenderer>().sprite = this.leafSprite;
                            fl.floatingSpeed = new Vector2(Mathf.Cos(Mathf.Deg2Rad * ((i * 30) + 30)) * (2 + (totalSpeed * 0.5f)), Mathf.Sin(Mathf.Deg2Rad * ((i * 30) + 30)) * (3 + (totalSpeed * 0.25f)));
                            fl.duration = Random.Range(50f, 100f);
                        }
                    }
                }
            }
        }
        else {
            // Intensity drops by 0.25 per frame unit, so a full intensity of 20 settles after 80
            // units, while the phase turns 10 degrees per unit.
            angleIntensity = Mathf.Max(angleIntensity - (0.25f * FPStage.deltaTime), 0);
            angleStep += 10 * FPStage.deltaTime;
            if (angleStep >= 360) {
                angleStep -= 360;
            }
        }
    }
}
