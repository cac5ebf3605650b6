/*
 * A white sprite that fades in, holds, then fades out and removes itself. Update steps a
 * three-stage machine on state. Alpha rises by appearSpeed per deltaTime unit up to 1, then the
 * timer counts up to duration, then alpha falls back to 0. ObjectCreated starts each use
 * transparent in stage 0.
 */
using UnityEngine;

public class WhiteFlash : FPBaseObject
{
    public static int classID = -1;

    public float appearSpeed = 0.04f;
    public float vanishSpeed = 0.02f;
    public float duration = 30;

    /// <summary>
    /// 0 = fading in, 1 = holding, 2 = fading out.
    /// </summary>
    int state = 0;
    SpriteRenderer spriteRenderer;
    float timer;

    // Use this for initialization
    void Start()
    {
        spriteRenderer = GetComponent<SpriteRenderer>();

        base.Start();
        classID = FPStage.RegisterObjectType(this, GetType(), 1);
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
        spriteRenderer.color = new Color(1, 1, 1, 0);
        state = 0;
    }

    // Update is called once per frame
    void Update()
    {
        switch (state)
        {
            case 0:
                // At appearSpeed 0.04 and deltaTime 1, the fade-in takes 25 units, after which the
                // timer restarts at 0 for the hold.
                timer = Mathf.Min(timer + (appearSpeed * FPStage.deltaTime), 1);
                spriteRenderer.color = new Color(1, 1, 1, timer);
                if (timer >= 1)
                {
                    timer = 0;
                    state = 1;
                }
                break;
            case 1:
                timer += FPStage.deltaTime;
                if (timer >= duration)
                {
                    // Set to 1 so the fade-out starts from full alpha.
                    timer = 1;
                    state = 2;
                }
                break;
            case 2:
                // The fade-out also steps by appearSpeed, so with the defaults it lasts 25 units
                // as well.
                timer = Mathf.Max(timer - (appearSpeed * FPStage.deltaTime), 0);
                spriteRenderer.color = new Color(1, 1, 1, timer);
                if (timer <= 0)
                {
                    // Removed once alpha reaches 0.
                    FPStage.DestroyStageObject(this);
                }
                break;
        }
    }
}
