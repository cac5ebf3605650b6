/*
 * Animates a star that circles a player during invincibility and scatters sparkles around them.
 * With descend false it orbits 40 units out and removes itself once the player's invincibility
 * runs out, stopping the invincibility jingle if it is playing. With descend true it spirals
 * inward, then climbs away and removes itself; a missing parent removes it at once.
 */
using UnityEngine;

public class InvincibilityStar : FPBaseObject {
    public static int classID = -1;

    [HideInInspector] public FPPlayer parentObject;

    [HideInInspector] public float rotation;
    [HideInInspector] public bool descend;
    [HideInInspector] public float distance = 40f;

    void Start() {
        base.Start();

        classID = FPStage.RegisterObjectType(this, this.GetType(), 32);
        objectID = classID;
    }

    public override void ResetStaticVars() {
        base.ResetStaticVars();

        classID = -1;
    }



    // Called when object is created
    public override void ObjectCreated() {
        activationMode = FPActivationMode.ALWAYS_ACTIVE;

        distance = 40f;
        descend = false;
    }



    void Update() {
        if (parentObject != null) {
            // One full turn takes 36 time units; wrapping keeps rotation within 0 to 360 for the
            // sparkle timing below.
            rotation += FPStage.deltaTime * 10f;
            if (rotation >= 360f) { rotation -= 360f; }

            position.x = parentObject.position.x - Mathf.Cos(Mathf.Deg2Rad * rotation) * distance;
            // The orbit is centred 4 units below the parent's position.
            position.y = parentObject.position.y - 4f + Mathf.Sin(Mathf.Deg2Rad * rotation) * distance;

            if (descend == true) {
                distance -= 5f * FPStage.deltaTime;
                // Past zero radius the star keeps a 24-unit horizontal swing while y rises by
                // distance squared * 0.015, so at distance -200 it is 600 units up and is removed.
                if (distance <= 0f) {
                    // Rotate around the player's body
                    position.x = parentObject.position.x - Mathf.Cos(Mathf.Deg2Rad * rotation) * 24f;
                    position.y = parentObject.position.y + (distance * distance) * 0.015f;

                    if (distance < -200f) {
                        FPStage.DestroyStageObject(this);
                    }
                }
                // Repeat(rotation / 10, 5) < 1 holds for the first 10 degrees of every 50, such as
                // 0 to 10 and 50 to 60, so sparkles come in bursts.
                if (Mathf.Repeat(rotation / 10f, 5f) < 1f) {
                    FPStage.CreateStageObject(Sparkle.classID, position.x + Random.Range(-5f, 5f), position.y + Random.Range(-5f, 5f));
                }
            }
            else {
                if (Mathf.Repeat(rotation / 10f, 5f) < 1f) {
                    FPStage.CreateStageObject(Sparkle.classID, parentObject.position.x + Random.Range(-30f, 30f), parentObject.position.y - 4f + Random.Range(-30f, 30f));
                }


                // When invincibility ends, a non-descending star stops the invincibility jingle and
                // removes itself.
                if (parentObject.invincibilityTime <= 0f) {
                    // Mute invincibility music
                    if (FPAudio.currentJingle == FPAudio.JINGLE_INVINCIBILITY) {
                        FPAudio.currentJingle = 0;
                        FPAudio.StopJingle();
                    }

                    FPStage.DestroyStageObject(this);
                }
            }
        }
        else {
            FPStage.DestroyStageObject(this);
        }
    }
}
