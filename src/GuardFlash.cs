/*
 * Plays a one-shot additive flash that can stick to another stage object and removes itself once
 * animationFinished is true. ObjectCreated restarts the clip and clears parentObject, so a follow
 * target set before that call is lost.
 */
using UnityEngine;

public class GuardFlash : FPBaseObject {
    public static int classID = -1;

    [HideInInspector] public bool animationFinished;

    private Animator animator;
    [HideInInspector] public Renderer render;
    [HideInInspector] public FPBaseObject parentObject;

    void Start() {
        animator = GetComponent<Animator>();
        render = GetComponent<Renderer>();

        animationFinished = false;

        base.Start();

        // The id returned by registration is stored both as the shared classID and as this
        // instance's objectID.
        classID = FPStage.RegisterObjectType(this, this.GetType(), 32);
        objectID = classID;
    }

    public override void ResetStaticVars() {
        base.ResetStaticVars();

        classID = -1;
    }



    // Called when object is created
    public override void ObjectCreated() {
        animationFinished = false;

        activationMode = FPActivationMode.ALWAYS_ACTIVE;

        animator.Play("GuardFlash", -1, 0f);

        parentObject = null;

        if (render != null) {
            render.material = FPResources.material[FPResources.MATERIAL_ADD];
        }
    }

    void Update() {
        // Only x and y follow the parent; z keeps its own value.
        if (parentObject != null) {
            position.x = parentObject.position.x;
            position.y = parentObject.position.y;
        }

        if (animationFinished == true) {
            FPStage.DestroyStageObject(this);
        }
    }
}
