/*
 * Moves players between collision layers based on their position. While a player's touch hitbox
 * overlaps this object's box, the quadrant the player's centre lies in, relative to this object's
 * position, selects one of four configured layers.
 */
using UnityEngine;

public class PlaneSwitcher : FPBaseObject
{
    [Header("Plane Switcher Settings")]
    public float xsize = 32;
    public float ysize = 32;

    public PlaneLayerIDs topLeftPlane;
    public PlaneLayerIDs topRightPlane;
    public PlaneLayerIDs bottomLeftPlane;
    public PlaneLayerIDs bottomRightPlane;

    [HideInInspector]
    public FPHitBox cRect;

    public static int classID = -1;

    void OnDrawGizmos()
    {
        Gizmos.color = new Color(0.75f, 0f, 0f, 0.5f);
        // The gizmo shows xsize by ysize, without the 8-unit margin that the hitbox adds.
        Gizmos.DrawCube(transform.position, new Vector3(xsize, ysize, 1));
    }

    // Use this for initialization
    void Start()
    {
        // The hitbox extends 8 units past the drawn box on every side, so with the default 32 by
        // 32 it spans -24 to 24 on both axes.
        cRect.left = (xsize * -0.5f) - 8;
        cRect.right = (xsize * 0.5f) + 8;
        cRect.top = (ysize * 0.5f) + 8;
        cRect.bottom = (ysize * -0.5f) - 8;
        cRect.enabled = true;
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
        // Players are scanned only when FPStage.ConfirmClassWithPoolTypeID accepts FPPlayer
        // together with FPPlayer.classID.
        if (FPStage.ConfirmClassWithPoolTypeID(typeof(FPPlayer), FPPlayer.classID))
        {
            FPBaseObject scan = null;
            while (FPStage.ForEach(FPPlayer.classID, ref scan))
            {
                FPPlayer play = (FPPlayer)scan;
                if(FPCollision.CheckAABB(this, cRect, play, play.hbTouch, false, false, false))
                {
                    // A player exactly level with the centre counts as bottom, and one exactly in
                    // line with it horizontally counts as right.
                    if (play.position.y > position.y)
                    {
                        if (play.position.x < position.x)
                        {
                            play.collisionLayer = (int)topLeftPlane;
                        }
                        else
                        {
                            play.collisionLayer = (int)topRightPlane;
                        }
                    }
                    else
                    {
                        if (play.position.x < position.x)
                        {
                            play.collisionLayer = (int)bottomLeftPlane;
                        }
                        else
                        {
                            play.collisionLayer = (int)bottomRightPlane;
                        }
                    }
                }
            }
        }
    }
}
