/*
 * A pooled effect that plays the VaporRing animation from its start and is removed once
 * animationFinished is true. Start caches the animator and registers the type with the stage.
 * ObjectCreated resets velocity, scale and the flag, and keeps the object always active.
 */
using UnityEngine;

public class VaporRing : FPBaseObject {

    public static int classID = -1;

    public Animator animator;
    public bool animationFinished;

    // Use this for initialization
    void Start() {
        animator = GetComponent<Animator>();
        animationFinished = false;
        base.Start();
        classID = FPStage.RegisterObjectType(this, GetType(), 32 * 4);
        objectID = classID;
    }

    public override void ResetStaticVars() {
        base.ResetStaticVars();
        classID = -1;
    }

    public override void ObjectCreated() {
        animationFinished = false;
        activationMode = FPActivationMode.ALWAYS_ACTIVE;
        animator.Play("VaporRing", -1, 0);
        velocity.x = 0;
        velocity.y = 0;
        transform.localScale = Vector3.one;
    }

    // Update is called once per frame
    void Update() {
        // The object is removed on the first Update after animationFinished becomes true.
        if (animationFinished) {
            FPStage.DestroyStageObject(this);
        }
    }
}
