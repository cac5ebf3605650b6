/*
 * Spawns a heart that rises at a steady rate, sways sideways around the x it had when created, and
 * leaves the stage once heartFinished is set.
 */
using UnityEngine;

public class Heart : FPBaseObject {
    public static int classID = -1;

    [HideInInspector] private float initialX;

    [HideInInspector] public bool heartFinished;

    [HideInInspector] public Animator animator;

    void Start() {
        animator = GetComponent<Animator>();

        heartFinished = false;

        base.Start();

        classID = FPStage.RegisterObjectType(this, this.GetType(), 16);
        objectID = classID;

        initialX = position.x;
    }

    public override void ResetStaticVars() {
        base.ResetStaticVars();

        classID = -1;
    }



    // Called when object is created
    public override void ObjectCreated() {
        heartFinished = false;

        activationMode = FPActivationMode.ALWAYS_ACTIVE;

        // A random start up to 60% into the clip keeps hearts spawned together from swaying in
        // step.
        animator.Play("Heart", -1, Random.Range(0f, 0.6f));

        initialX = position.x;
    }

    void Update() {
        position.y += 1f * FPStage.deltaTime;

        // The sway follows clip progress, x = initialX + sin(normalizedTime * 10) * 7.5, so at
        // normalizedTime 0.157 the heart is about 7.5 units right of initialX.
        position.x = initialX + Mathf.Sin(animator.GetCurrentAnimatorStateInfo(0).normalizedTime * 10f) * 7.5f;

        if (heartFinished == true) {
            FPStage.DestroyStageObject(this);
        }
    }
}
