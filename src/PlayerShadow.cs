/*
 * Shows a temporary after-image of a player that slides out to one side along the player's rotated
 * horizontal axis and back, copying the player's animation, child sprite and attack values every
 * frame. The caller must set parentObject after creation: ObjectCreated clears it, and a shadow
 * with no parent removes itself on its next Update. The slide-out phase lasts spawnTime time
 * units; after that the offset returns to zero and the object destroys itself.
 */
using UnityEngine;

public class PlayerShadow : PlayerBoss
{
    public static int classID = -1;
    [Header("Shadow Settings")]
    public FPPlayer parentObject;
    [HideInInspector]
    public float shadowTimer = 0;
    public float spawnTime = 100f;
    public float distance = 64f;
    /// <summary>
    /// Signed distance from the parent along its rotated x axis; its sign picks the facing, and its
    /// size never exceeds distance.
    /// </summary>
    private float xOffset;

    private SpriteRenderer childSpriteRenderer;

    private bool shootFlag;

    private void Start()
    {
        if (childSprite != null)
        {
            // Each shadow gets its own copy of the child sprite, linked back to this object, so it
            // can show the parent's child sprite without sharing one instance.
            childSprite = Instantiate(childSprite);
            childSprite.parentObject = this;
            childAnimator = childSprite.GetComponent<Animator>();
            childSpriteRenderer = childSprite.GetComponent<SpriteRenderer>();
        }
        animator = GetComponent<Animator>();
        base.Start();
        classID = FPStage.RegisterObjectType(this, this.GetType(), 8);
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
        shadowTimer = 0;
        xOffset = 0;
        parentObject = null;
        hbAttack.enabled = false;
        if (childSprite != null)
        {
            childSpriteRenderer.sprite = null;
        }
    }

    public void Update()
    {
        if (parentObject != null)
        {

            if (shadowTimer < spawnTime)
            {
                shadowTimer += FPStage.deltaTime;
                if (parentObject.direction == FPDirection.FACING_RIGHT)
                {
                    // Moves 8 units per time unit toward the side the parent faces; with the
                    // defaults it reaches 64 after 8 units and holds there until shadowTimer
                    // reaches 100. If the parent turns around, the offset slides toward the other
                    // side.
                    xOffset = Mathf.Min(distance, xOffset += 8f * FPStage.deltaTime);
                }
                else
                {
                    xOffset = Mathf.Max(-distance, xOffset -= 8f * FPStage.deltaTime);
                }
            }
            else
            {
                if (xOffset != 0)
                {
                    if (xOffset > 0)
                    {
                        // The clamp makes the offset land exactly on 0, which the != 0 test above
                        // needs in order to reach the destroy branch.
                        xOffset = Mathf.Max(0, xOffset -= 8f * FPStage.deltaTime);
                    }
                    else if (xOffset < 0)
                    {
                        xOffset = Mathf.Min(0, xOffset += 8f * FPStage.deltaTime);
                    }
                }
                else
                {
                    parentObject = null;
                    hbAttack.enabled = false;
                    FPStage.DestroyStageObject(this);
                    return;
                }
            }

            // Flips the sprite by the sign of the offset: a shadow to the right of the parent
            // faces right, and one to the left faces left.
            if (xOffset >= 0)
            {
                scale.x = 1;
            }
            else
            {
                scale.x = -1;
            }
            transform.localScale = new Vector3(scale.x, scale.y, 1);

            // Offsets along (cos, sin) of the parent's angle, so at an angle of 90 degrees a +64
            // offset puts the shadow 64 units above the parent; z is set 2 past the parent's.
            position = new Vector2(parentObject.position.x + Mathf.Cos((parentObject.angle) * Mathf.Deg2Rad) * xOffset, parentObject.position.y + Mathf.Sin((parentObject.angle) * Mathf.Deg2Rad) * xOffset);
            transform.position = new Vector3(position.x, position.y, parentObject.transform.position.z + 2);

            angle = parentObject.angle;
            transform.rotation = Quaternion.Euler(0, 0, angle);

            // Mirrors the parent's current layer-0 clip and its normalized time so that both
            // sprites show the same frame.
            SetPlayerAnimation(parentObject.animator.GetCurrentAnimatorClipInfo(0)[0].clip.name,
                               parentObject.animator.GetCurrentAnimatorStateInfo(0).normalizedTime,
                               parentObject.animator.GetCurrentAnimatorStateInfo(0).normalizedTime);
            animator.speed = parentObject.animator.speed;

            spriteRenderer.sortingOrder = parentObject.GetComponent<SpriteRenderer>().sortingOrder;

            if (childSprite != null && parentObject.childSprite != null)
            {
                if (!parentObject.childSprite.gameObject.activeSelf)
                {
                    childSpriteRenderer.sprite = null;
                }
                else
                {
                    childSpriteRenderer.sprite = parentObject.childSprite.GetComponent<SpriteRenderer>().sprite;
                }
                childSprite.xOffset = parentObject.childSprite.transform.localPosition.x;
                childSprite.yOffset = parentObject.childSprite.transform.localPosition.y;
                childSprite.zOffset = parentObject.childSprite.transform.localPosition.z;
                childSprite.transform.localRotation = parentObject.childSprite.transform.localRotation;
            }

            // Copied every frame, so changes to the parent's attack values appear on the shadow
            // immediately.
            attackHitstun = parentObject.attackHitstun;
            attackEnemyInvTime = parentObject.attackEnemyInvTime;
            attackKnockback = parentObject.attackKnockback;
            attackPower = parentObject.attackPower;
        }
        else
        {
            hbAttack.enabled = false;
            FPStage.DestroyStageObject(this);
        }
		// Reapplied on every Update, on both branches, so the shadow's invincibility does not run
		// down while it exists.
		invincibility = 999;
    }
}
