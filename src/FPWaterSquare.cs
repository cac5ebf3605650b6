/*
 * Defines a rectangular or circular water region. Each frame it tests every pooled player and
 * basic projectile against its touch hitbox and sets or clears their targetWaterSurface. Players
 * also get a splash and a sound on each change. A dryZone square does the opposite and takes
 * objects out of whatever water they are in. When circular, child LineRenderers draw an ellipse
 * sized from hbTouch. Start registers the type with FPStage, which lets FPWaterSurface iterate
 * over squares by classID.
 */
using UnityEngine;

public class FPWaterSquare : FPBaseObject
{
    [Header("Water Settings")]
    public FPHitBox hbTouch;
    public bool dryZone = false;
    public bool autoJump = true;
    public bool circular = false;
    [Header("Sfx Settings")]
    public AudioClip sfxSplash;

    [HideInInspector] public FPHitBox hbWaterTouch;

    public static int classID = -1;

    private LineRenderer[] line;

    /// <summary>
    /// Draws hbTouch rotated by angle. Each corner (lx, ly) maps to position + (lx·cos − ly·sin,
    /// lx·sin + ly·cos). Example: at 90°, cos is 0 and sin is 1, so corner (left, top) lands at
    /// (−top, left). The four lines are the top, bottom, left and right edges.
    /// </summary>
    private void OnDrawGizmos()
    {
        Gizmos.color = new Color(0f, 0f, 0f);
        Gizmos.DrawCube(base.transform.position, new Vector3(48f, 48f, 1f));

        Vector3 v;
        v.z = 0;
        Vector3 v2;
        v2.z = 0;
        if (hbTouch.visible)
        {
            Gizmos.color = new Color(1f, 1f, 0f, 1f);

            float sin = Mathf.Sin(angle * Mathf.Deg2Rad);
            float cos = Mathf.Cos(angle * Mathf.Deg2Rad);

            v.x = (base.transform.position.x + (hbTouch.left * cos + hbTouch.top * -sin));
            v2.x = (base.transform.position.x + (hbTouch.right * cos + hbTouch.top * -sin));
            v.y = (base.transform.position.y + (hbTouch.left * sin + hbTouch.top * cos));
            v2.y = (base.transform.position.y + (hbTouch.right * sin + hbTouch.top * cos));
            Gizmos.DrawLine(v, v2);

            v.x = (base.transform.position.x + (hbTouch.left * cos + hbTouch.bottom * -sin));
            v2.x = (base.transform.position.x + (hbTouch.right * cos + hbTouch.bottom * -sin));
            v.y = (base.transform.position.y + (hbTouch.left * sin + hbTouch.bottom * cos));
            v2.y = (base.transform.position.y + (hbTouch.right * sin + hbTouch.bottom * cos));
            Gizmos.DrawLine(v, v2);

            v.x = (base.transform.position.x + (hbTouch.left * cos + hbTouch.top * -sin));
            v2.x = (base.transform.position.x + (hbTouch.left * cos + hbTouch.bottom * -sin));
            v.y = (base.transform.position.y + (hbTouch.left * sin + hbTouch.top * cos));
            v2.y = (base.transform.position.y + (hbTouch.left * sin + hbTouch.bottom * cos));
            Gizmos.DrawLine(v, v2);

            v.x = (base.transform.position.x + (hbTouch.right * cos + hbTouch.top * -sin));
            v2.x = (base.transform.position.x + (hbTouch.right * cos + hbTouch.bottom * -sin));
            v.y = (base.transform.position.y + (hbTouch.right * sin + hbTouch.top * cos));
            v2.y = (base.transform.position.y + (hbTouch.right * sin + hbTouch.bottom * cos));
            Gizmos.DrawLine(v, v2);
        }
    }

    private void Start()
    {
        // hbWaterTouch is the 2×2 box around the tested object that CheckOOBB uses in
        // ObjectIsInside. It is hidden from the inspector, and these values overwrite whatever it
        // held.
        hbWaterTouch.enabled = true;
        hbWaterTouch.top = 1f;
        hbWaterTouch.bottom = -1f;
        hbWaterTouch.right = 1f;
        hbWaterTouch.left = -1f;

        line = this.GetComponentsInChildren<LineRenderer>();
        // The ellipse is drawn once here; RedrawCircle runs the same loop whenever it is called
        // later.
        if (line.Length > 0 && circular == true)
        {
            for (int i = 0; i < line.Length; i++)
            {
                this.Action_DrawCircle(line[i]);
            }
        }

        base.Start();

        // classID is static and shared by every square; ResetStaticVars returns it to -1.
        classID = FPStage.RegisterObjectType(this, GetType(), 0);
        this.objectID = classID;
    }

    public override void ResetStaticVars()
    {
        base.ResetStaticVars();
        classID = -1;
    }

    private void Update()
    {
        this.PlayerCheck();
        this.ProjectileCheck();
    }

    private void PlayerCheck()
    {
        if (FPStage.ConfirmClassWithPoolTypeID(typeof(FPPlayer), FPPlayer.classID) == false)
            return;

        FPBaseObject curObject = null;
        while (FPStage.ForEach(FPPlayer.classID, ref curObject))
        {
            FPPlayer player = (FPPlayer)curObject;

            bool isInside = ObjectIsInside(player);

            // A normal square changes only two cases: a player it owns who is now outside leaves
            // the water (with autoJump), and a player in no water who is inside enters. A player
            // owned by another surface is left alone.
            if (dryZone == false)
            {
                if (player.targetWaterSurface == this)
                {
                    if (isInside == false)
                    {
                        player.Action_StopSound();
                        player.Action_SetWaterFlag(null, autoJump);
                        this.CreateSplash(player.position.x, player.position.y);
                        FPAudio.PlaySfx(this.sfxSplash);
                    }
                }
                else if (player.targetWaterSurface == null)
                {
                    if (isInside == true)
                    {
                        player.Action_StopSound();
                        player.Action_SetWaterFlag(this, true);
                        this.CreateSplash(player.position.x, player.position.y);
                        FPAudio.PlaySfx(this.sfxSplash);
                    }
                }
            }
            else
            {
                // A dry zone takes any player out of water while inside it, whichever surface owns
                // them.
                if (player.targetWaterSurface != null && isInside == true)
                {
                    player.Action_StopSound();
                    player.Action_SetWaterFlag(null, autoJump);
                    this.CreateSplash(player.position.x, player.position.y);
                    FPAudio.PlaySfx(this.sfxSplash);
                }
            }
        }
    }

    private void ProjectileCheck()
    {
        if (FPStage.ConfirmClassWithPoolTypeID(typeof(ProjectileBasic), ProjectileBasic.classID) == false)
            return;

        FPBaseObject curObject = null;
        while (FPStage.ForEach(ProjectileBasic.classID, ref curObject))
        {
            ProjectileBasic proj = (ProjectileBasic)curObject;

            bool isInside = ObjectIsInside(proj);

            // Projectiles follow the same transitions as players, but only the field changes, with
            // no splash or sound.
            if (dryZone == false)
            {
                if (proj.targetWaterSurface == this)
                {
                    if (isInside == false)
                    {
                        proj.targetWaterSurface = null;
                    }
                }
                else if (proj.targetWaterSurface == null)
                {
                    if (isInside == true)
                    {
                        proj.targetWaterSurface = this;
                    }
                }
            }
            else
            {
                if (proj.targetWaterSurface != null && isInside == true)
                {
                    proj.targetWaterSurface = null;
                }
            }
        }
    }

    /// <summary>
    /// In circular mode the object counts as a radius-8 circle and the square as a circle of radius
    /// hbTouch.top, so the other hitbox sides are ignored. Otherwise a rotated box test is used.
    /// </summary>
    public bool ObjectIsInside(FPBaseObject obj)
    {
        if (circular == false && FPCollision.CheckOOBB(obj, hbWaterTouch, this, hbTouch) != false)
            return true;

        if (circular == true && FPCollision.CheckCircle(obj, 8f, this, hbTouch.top) != false)
            return true;

        return false;
    }

    public void RedrawCircle()
    {
        if(line.Length > 0 && circular == true)
        {
            for (int i = 0; i < line.Length; i++)
            {
                this.Action_DrawCircle(line[i]);
            }
        }
    }

    void Action_DrawCircle(LineRenderer currentLine)
    {
        float x, y;
        float z = -1;

        // The segment count is the integer part of the average half-extent divided by 20, plus 20.
        // Example: a box 200 tall and 100 wide gives (100 + 50)·0.5 = 75, then 75 / 20 truncates
        // to 3, so divs = 23 and the line gets 25 points.
        int divs = (int)((((Mathf.Abs((hbTouch.top - hbTouch.bottom)) * .5f) + (Mathf.Abs((hbTouch.right - hbTouch.left)) * .5f)) * .5f) / 20) + 20;

        currentLine.positionCount = divs + 2;

        float pixelWidth, pixelHeight;
        // A dry zone grows the ellipse by half the line width and sorts in front; water shrinks it
        // by half the width and sorts behind. This keeps the stroke outside or inside the hitbox
        // respectively.
        if (dryZone == true)
        {
            currentLine.sortingOrder = 10;
            //Switch the order of the lineRenderer
            pixelWidth = Mathf.Abs((hbTouch.right - hbTouch.left)) * .5f + currentLine.startWidth * .5f;
            pixelHeight = Mathf.Abs((hbTouch.top - hbTouch.bottom)) * .5f + currentLine.startWidth * .5f;
        }
        else
        {
            currentLine.sortingOrder = -1;
            pixelWidth = Mathf.Abs((hbTouch.right - hbTouch.left)) * .5f - currentLine.startWidth * .5f;
            pixelHeight = Mathf.Abs((hbTouch.top - hbTouch.bottom)) * .5f - currentLine.startWidth * .5f;
        }
        for (int i = 0; i < currentLine.positionCount - 1; i++)
        {
            // Angles start at 180° and advance 360/(positionCount − 2) per point, so index
            // positionCount − 2 returns to the start. With 25 points the step is 360/23°. The last
            // index is left for the step below.
            float rad = (180 + ((360 * (float)i) / (currentLine.positionCount - 2))) * Mathf.Deg2Rad;
            FPCommon.GetCleanSinCos(rad, out x, out y);
            x *= pixelWidth;
            y *= pixelHeight;
            currentLine.SetPosition(i, new Vector3(x, y, z));
        }

        // Point 0 is replaced by the midpoint of points 0 and 1, and the last point copies it.
        // This closes the outline without loop, so the start and end meet on a straight stretch
        // rather than at a vertex.
        if (currentLine.positionCount > 2)
        {
            x = (currentLine.GetPosition(0).x + currentLine.GetPosition(1).x) * .5f;
            y = (currentLine.GetPosition(0).y + currentLine.GetPosition(1).y) * .5f;
            currentLine.SetPosition(0, new Vector3(x, y, currentLine.GetPosition(0).z));
            currentLine.SetPosition(currentLine.positionCount - 1, currentLine.GetPosition(0));
        }

        currentLine.loop = false;
        currentLine.numCapVertices = 0;
    }

    public void CreateSplash(float xpos, float ypos)
    {
        // No splash is made unless the Splash pool type is registered.
        if (FPStage.ConfirmClassWithPoolTypeID(typeof(Splash), Splash.classID) == true)
        {
            FPStage.CreateStageObject(Splash.classID, xpos, ypos);
        }
    }
}
