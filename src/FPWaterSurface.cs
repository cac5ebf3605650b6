/*
 * Draws an endless horizontal water line at this object's y. Start builds two meshes with the same
 * geometry: the object's own mesh, clear near the top and deepColor below, and an overlay child
 * coloured surfaceColor and drawn with stencilMat. Each LateUpdate snaps the object to the camera
 * centre in 8-unit steps and advances a double-buffered wave simulation over a 320-cell window of
 * the tension arrays, then writes the heights into both meshes. PlayerCheck and ProjectileCheck
 * flag objects below the line and unflag them above it, skipping objects inside any FPWaterSquare.
 * CreateSplash disturbs the waves, spawns effects and plays sound.
 */
using UnityEngine;

public class FPWaterSurface : FPBaseObject
{
    //Main Geometry
    private Vector3[] waterVertices;
    private Color[] waterColors;
    private int[] waterTriangles;
    private Mesh waterMesh;
    private Mesh overlayMesh;

    //Materials
    [Header("Surface material. Set to StencilDraw/StencilAdditive")]
    public Material stencilMat;
    public Color surfaceLineColor;
    public Color deepColor;
    public Color surfaceColor;

    //Fluidity
    private float[] surfaceTensionA;
    private float[] surfaceTensionB;
    private int surfaceBufferID;
    private int surfaceOffsetL;
    private int surfaceOffsetR;
    private int surfaceMeshOffset;

    //Metrics
    private const int VERTEX_DATA_SIZE = 1920;
    private const int INDEX_DATA_SIZE = 15336;
    private const int SURFACE_BUFFER_SIZE = 320;
    /// <summary>
    /// Half the window, 160 cells, is used to centre the window on the camera.
    /// </summary>
    private const int SURFACE_BUFFER_HALF = (SURFACE_BUFFER_SIZE / 2);
    private const float SURFACE_SPAN = 8;
    public int surfaceLayerSortingOrder = -10;
    public float surfaceSize = 12;
    /// <summary>
    /// This is the length of each tension array, with one cell per 8 world units. LateUpdate keeps
    /// the simulated range inside 1 to bufferSize − 2, so the i ± 1 reads stay in bounds.
    /// </summary>
    public int bufferSize = 4096;

    /// <summary>
    /// These are the neighbour, centre and damping factors of the wave step in
    /// UpdateSurfaceTension.
    /// </summary>
    public float tensionA;
    public float tensionB;
    public float tensionC;
    /// <summary>
    /// The offset shifts the camera centre used for the window and is subtracted from the object's
    /// snapped x.
    /// </summary>
    [HideInInspector] public float surfaceScrollOffset;

    //Water  Runners
    [Header("Water Running")]
    public GameObject pfWaterRunSurface;
    private GameObject waterRun;
    private float waterRunTimer;

    //UnderWater Sfx
    [Header("Sfx Settings")]
    public AudioClip sfxSplash;
    private AudioSource audioChannel;
    private float targetVolume = 1f;
    private float volumeTimer = 0;

    //Caustics
    [Header("Caustics")]
    public bool caustics;
    bool setLayer = false;

    public static int classID = -1;

    private void Start()
    {
        waterMesh = new Mesh();
        overlayMesh = new Mesh();

        //Create the overlay
        GameObject overlaySurface = new GameObject();
        overlaySurface.transform.parent = this.transform;
        overlaySurface.transform.position = this.transform.position;
        overlaySurface.AddComponent<MeshFilter>();
        overlaySurface.layer = gameObject.layer;
        MeshRenderer holdRend = overlaySurface.AddComponent<MeshRenderer>();
        //Set the surface properties
        holdRend.sortingOrder = surfaceLayerSortingOrder;
        // All of this object's materials are copied, then assigning material replaces only the
        // first slot with stencilMat.
        holdRend.materials = GetComponent<MeshRenderer>().materials;
        holdRend.material = stencilMat;
        //Assign mesh
        overlaySurface.GetComponent<MeshFilter>().mesh = overlayMesh;
        GetComponent<MeshFilter>().mesh = waterMesh;

        //Create Surface meshes
        CreateWaterSurface(Color.clear);
        waterMesh.vertices = waterVertices;
        waterMesh.colors = waterColors;
        waterMesh.triangles = waterTriangles;

        CreateWaterSurface(surfaceColor);
        overlayMesh.vertices = waterVertices;
        overlayMesh.colors = waterColors;
        overlayMesh.triangles = waterTriangles;

        if (pfWaterRunSurface != null)
        {
            waterRun = Instantiate(pfWaterRunSurface);
            waterRun.name = name + " - WaterRunSurface";
            waterRun.transform.position = this.transform.position;
        }

        GameObject ch = new GameObject("WaterSurfaceAudioSource");
        ch.transform.parent = gameObject.transform;
        audioChannel = ch.AddComponent<AudioSource>();
        audioChannel.clip = sfxSplash;
        audioChannel.playOnAwake = false;

        // This runs after the overlay and audio children exist, so the layer change reaches them
        // as well.
        if(caustics == true)
            SetLayerRecursively(gameObject, 4);
          

        base.Start();

        // classID is static and shared by all surfaces; ResetStaticVars returns it to -1.
        classID = FPStage.RegisterObjectType(this, GetType(), 0);
        this.objectID = classID;
    }

    public override void ResetStaticVars()
    {
        base.ResetStaticVars();
        classID = -1;
    }

    /// <summary>
    /// Sets the layer depth-first on obj and every descendant.
    /// </summary>
    void SetLayerRecursively(GameObject obj, int newLayer)
    {
        obj.layer = newLayer;

        for(int i = 0; i < obj.transform.childCount; i++)
        {
            SetLayerRecursively(obj.transform.GetChild(i).gameObject, newLayer);
        }
    }

    /// <summary>
    /// Draws a marker at the origin and a line at the surface height from x = 0 far to the right.
    /// </summary>
    private void OnDrawGizmos()
    {
        Gizmos.color = new Color(0f, 0f, 0f);
        Gizmos.DrawCube(base.transform.position, new Vector3(48f, 48f, 1f));

        Gizmos.color = new Color(.5f, .5f, 1f, .5f);

        Vector3 v1;
        v1.x = 0;
        v1.y = base.transform.position.y;
        v1.z = base.transform.position.z;
        Gizmos.DrawLine(v1, new Vector3(999999, v1.y, v1.z));
    }

    private void Update()
    {
        this.PlayerCheck();
        this.ProjectileCheck();
    }

    void Caustics()
    {
        if (caustics == false)
            return;
    }

    private void PlayerCheck()
    {
        if (FPStage.ConfirmClassWithPoolTypeID(typeof(FPPlayer), FPPlayer.classID) == false)
            return;

        FPBaseObject curObject = null;
        while (FPStage.ForEach(FPPlayer.classID, ref curObject))
        {
            FPPlayer player = (FPPlayer)curObject;

            if (waterRun != null)
            {
                //WaterRunning
                float xSpeed = Mathf.Abs(player.velocity.x);
                if (player.onGround == true && xSpeed < Mathf.Abs(player.groundVel))
                    xSpeed = Mathf.Abs(player.groundVel);

                if (xSpeed > 11)
                {
                    waterRun.transform.position = new Vector3(player.position.x, transform.position.y, 0);
                }
                else
                {
                    //Just hide it away, ok?
                    waterRun.transform.position = new Vector3(-999, transform.position.y, 0);
                }

                if (player.colliderGround == waterRun.GetComponent<Collider2D>())
                {
                    // While the player stands on the run collider, the timer grows. On reaching 1
                    // it drops by 5 (for example 1.0 becomes -4.0), so it must gain 5 more before
                    // the next splash. NEERA running faster than groundVel 14 makes no splash.
                    waterRunTimer += FPStage.deltaTime;
                    if (waterRunTimer >= 1f)
                    {
                        waterRunTimer += -5f;
                        if (player.characterID != FPCharacterID.NEERA || Mathf.Abs(player.groundVel) <= 14)
                            CreateSplash(player.position.x, -24);
                    }
                }
            }

            if (player.targetWaterSurface == this)
            {
                // A player this surface owns leaves the water once above the line. A splash
                // happens only when rising faster than 2: at the player's position under
                // UNDERWATER weather, otherwise with height -24.
                if (player.position.y > transform.position.y)
                {
                    player.Action_SetWaterFlag(null, true);
                    if (player.velocity.y > 2f)
                    {

                        player.Action_StopSound();
                        if (FPStage.currentStage.weather == FPWeather.UNDERWATER)
                            CreateSplash(player.position.x, player.position.y);
                        else
                            CreateSplash(player.position.x, -24);
                    }
                }
            }
            else
            {
                // Entry through the line is ignored while the player is inside any FPWaterSquare,
                // so squares take precedence over the surface. ForEachBreak is paired with the
                // early break from the inner walk.
                bool isInWaterSquare = false;
                if (FPStage.ConfirmClassWithPoolTypeID(typeof(FPWaterSquare), FPWaterSquare.classID))
                {
                    FPBaseObject curWaterSquare = null;
                    while (FPStage.ForEach(FPWaterSquare.classID, ref curWaterSquare))
                    {
                        FPWaterSquare waterSquare = (FPWaterSquare)curWaterSquare;
                        if (waterSquare.ObjectIsInside(player) == true)
                        {
                            isInWaterSquare = true;
                            FPStage.ForEachBreak();
                            break;
                        }
                    }
                }

                if (isInWaterSquare == false)
                {
                    // Below the line the player enters this surface's water, and a splash happens
                    // only when falling faster than 2.
                    if (player.position.y < transform.position.y)
                    {
                        player.Action_SetWaterFlag(this, true);

                        if (player.velocity.y < -2f)
                        {
                            player.Action_StopSound();
                            if (FPStage.currentStage.weather == FPWeather.UNDERWATER)
                                CreateSplash(player.position.x, player.position.y);
                            else
                                CreateSplash(player.position.x, -24);
                        }
                    }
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

            // Projectiles follow the same rules as players, with no splash: they leave above the
            // line and enter below it unless inside a square.
            if (proj.targetWaterSurface == this)
            {
                if (proj.position.y > transform.position.y)
                {
                    proj.targetWaterSurface = null;
                }
            }
            else
            {
                bool isInWaterSquare = false;
                if (FPStage.ConfirmClassWithPoolTypeID(typeof(FPWaterSquare), FPWaterSquare.classID))
                {
                    FPBaseObject curWaterSquare = null;
                    while (FPStage.ForEach(FPWaterSquare.classID, ref curWaterSquare))
                    {
                        FPWaterSquare waterSquare = (FPWaterSquare)curWaterSquare;
                        if (waterSquare.ObjectIsInside(proj) == true)
                        {
                            isInWaterSquare = true;
                            FPStage.ForEachBreak();
                            break;
                        }
                    }
                }

                if (isInWaterSquare == false)
                {
                    if (proj.position.y < transform.position.y)
                    {
                        proj.targetWaterSurface = this;
                    }
                }
            }
        }
    }

    void LateUpdate()
    {
        // The volume follows the sfx setting. volumeTimer counts down, and while it is positive a
        // new splash lowers targetVolume.
        audioChannel.volume = targetVolume * FPSaveManager.volumeSfx;
        if (volumeTimer > 0)
            volumeTimer -= FPStage.deltaTime;

        Vector3 move = transform.position;
        // The centre is the midpoint of the camera's edges plus the scroll offset. Example: left
        // 1000, right 1640, offset 0 gives 1320. Then 1320 >> 3 = 165, and 165 − 160 = 5, so cells
        // 5 to 324 are simulated. Mesh column k then shows cell 5 + k at world x = 360 + 8k, which
        // fits the rule that cell i is at world x = 8i + 320.
        int center = (int)((FPCamera.stageCamera.left + FPCamera.stageCamera.right + (surfaceScrollOffset * 2f)) * .5f);
        surfaceOffsetL = (center >> 3) - SURFACE_BUFFER_HALF;
        // The unclamped value is kept for the mesh so columns stay aligned even near the buffer
        // edges. Cells outside the array read as 0 in UpdateSurfaceTension.
        surfaceMeshOffset = surfaceOffsetL;
        if (surfaceOffsetL < 1)
            surfaceOffsetL = 1;
        surfaceOffsetR = surfaceOffsetL + SURFACE_BUFFER_SIZE;
        if (surfaceOffsetR > bufferSize - 2)
            surfaceOffsetR = bufferSize - 2;
        // Clears the low three bits, rounding down to a multiple of 8; for example 1325 becomes
        // 1320.
        center &= 0xFFFFF8;

        //Follow camera, snap to increments of SURFACE_SPAN units
        move.x = center;
        transform.position = move - new Vector3(surfaceScrollOffset, 0, 0);

        UpdateSurfaceTension();
    }

    public void CreateSplash(float xpos, float ypos)
    {
        int i, m, n;
        float[] dest;

        //Set water disturbance
        i = (int)xpos - SURFACE_BUFFER_SIZE >> 3;

        m = i - 2;
        n = i + 2;
        if (m < 0)
            m = 0;
        if (n > bufferSize)
            n = bufferSize;

        //Set destination
        if (surfaceBufferID == 0)
            dest = surfaceTensionB;
        else
            dest = surfaceTensionA;

        //Apply splash offset per buffer
        while (m < n)
        {
            dest[m] = ypos;
            m++;
        }

        //Create splash wig
        if(FPStage.ConfirmClassWithPoolTypeID(typeof(Splash), Splash.classID) == true)
        {
            if (FPStage.currentStage.weather == FPWeather.UNDERWATER)
                FPStage.CreateStageObject(Splash.classID, xpos, ypos);
            else
                FPStage.CreateStageObject(Splash.classID, xpos, transform.position.y);
        }

        //Create bubble wigs
        if (FPStage.ConfirmClassWithPoolTypeID(typeof(Bubble), Bubble.classID) == true)
        {
            //Splash Bubbles
            for (int j = 0; j < 16f; j++)
            {
                Bubble bub = (Bubble)FPStage.CreateStageObject(Bubble.classID, xpos, transform.position.y - 8f);
                bub.splashBubble = true;
                bub.xSpeed = Random.Range(2f, 4f);
                bub.ySpeed = Random.Range(-6f, -1f);
                bub.width = 40f + (j * 4f);

                int rmod = j % 2;
                if (rmod == 1)
                    bub.xSpeed *= -1;

                bub.waterSurfaceY = this.transform.position.y;
            }
        }

        //Splash Sound
        audioChannel.PlayOneShot(sfxSplash);
        audioChannel.pitch = Random.Range(0.9f, 1.1f);

        //Lower Sound per voice
        if (volumeTimer > 0f)
        {
            // Each splash within the timer window lowers the volume by 0.02, down to a floor of
            // 0.35. A splash after the timer has expired restores full volume, and every splash
            // restarts the 10-unit window.
            targetVolume = Mathf.Max(targetVolume - .02f, .35f);
        }
        else
        {
            targetVolume = 1f;
        }
        volumeTimer = 10f;
    }

    void UpdateSurfaceTension()
    {
        //Switch buffer
        surfaceBufferID = surfaceBufferID ^ 1;
        float[] src;
        float[] dest;
        if (surfaceBufferID == 0)
        {
            src = surfaceTensionB;
            dest = surfaceTensionA;
        }
        else
        {
            src = surfaceTensionA;
            dest = surfaceTensionB;
        }

        for (int i = surfaceOffsetL; i < surfaceOffsetR; i++)
        {
            // Two-buffer wave step: new = ((left + right)·tensionA + centre·tensionB −
            // previous)·tensionC. Example: neighbours 4 and 2, centre 3, previous 1, A 0.5, B 1, C
            // 0.9 gives ((3 + 3) − 1)·0.9 = 4.5.
            dest[i] = ((((src[i - 1] + src[i + 1]) * tensionA) + src[i] * tensionB) - dest[i]) * tensionC;
            // i / 10 is integer division, so the phase changes every ten cells; this adds a ripple
            // of ±0.5.
            dest[i] += Mathf.Sin(Time.time * 2f + i / 10) / 2;
        }

        // Column k reads cell surfaceMeshOffset + k, and its vertices 1 to 4 are set to h·1.25 −
        // surfaceSize, then 1, 2 and 3 lower. Example: h = 0 with surfaceSize 12 gives -12, -13,
        // -14, -15. Vertices 0 and 5 keep their heights, and both meshes receive the same array.
        waterVertices = waterMesh.vertices;
        int j = surfaceMeshOffset;
        for (int i = 0; i < VERTEX_DATA_SIZE; i += 6)
        {
            float h = (j >= 0 && j < dest.Length) ? dest[j] : 0f;
            waterVertices[i + 1].y = h * 1.25f - surfaceSize;
            waterVertices[i + 2].y = h * 1.25f - surfaceSize - 1;
            waterVertices[i + 3].y = h * 1.25f - surfaceSize - 2;
            waterVertices[i + 4].y = h * 1.25f - surfaceSize - 3;
            j++;
        }
        waterMesh.vertices = waterVertices;
        overlayMesh.vertices = waterVertices;
    }

    void CreateWaterSurface(Color col)
    {
        //Setup vertices
        waterVertices = new Vector3[VERTEX_DATA_SIZE];
        waterColors = new Color[VERTEX_DATA_SIZE];
        int i = 0;
        float xvalue = -960f;

        Color deep = deepColor;
        if (col != Color.clear)
        {
            deep = Color.clear;
        }
        // Each pass fills one whole column: the inner i++ steps move through its six vertices and
        // the loop's own i++ moves to the next column. The vertex heights are 0, -8.9, -9, -12,
        // -10.1 and -16384 (−8·2048).
        for (i = 0; i < VERTEX_DATA_SIZE; i++)
        {
            waterVertices[i].x = xvalue;
            waterVertices[i].y = 0;
            waterVertices[i].z = 0;
            waterColors[i] = col;
            i++;
            waterVertices[i].x = xvalue;
            waterVertices[i].y = -8.9f;
            waterVertices[i].z = 0;
            waterColors[i] = col;
            i++;
            waterVertices[i].x = xvalue;
            waterVertices[i].y = -9;
            waterVertices[i].z = 0;
            waterColors[i] = surfaceLineColor;
            i++;
            waterVertices[i].x = xvalue;
            waterVertices[i].y = -12;
            waterVertices[i].z = 0;
            waterColors[i] = surfaceLineColor;
            i++;
            waterVertices[i].x = xvalue;
            waterVertices[i].y = -10.1f;
            waterVertices[i].z = 0;
            waterColors[i] = deep;
            i++;
            waterVertices[i].x = xvalue;
            waterVertices[i].y = (-SURFACE_SPAN * 2048);
            waterVertices[i].z = 0;
            waterColors[i] = deep;

            xvalue += SURFACE_SPAN;
        }

        //Setup triangles
        waterTriangles = new int[INDEX_DATA_SIZE];
        int location = 0;
        i = 0;
        // For each pair of adjacent columns (i and i + 6), each of the five bands between vertex k
        // and k + 1 gets two triangles: (i+k, i+k+1, i+k+6) and (i+k+1, i+k+6, i+k+7). That makes
        // 319 pairs of 30 indices.
        while (i < VERTEX_DATA_SIZE - 6)
        {
            waterTriangles[location] = i;
            location++;
            waterTriangles[location] = i + 1;
            location++;
            waterTriangles[location] = i + 6;
            location++;
            waterTriangles[location] = i + 1;
            location++;
            waterTriangles[location] = i + 6;
            location++;
            waterTriangles[location] = i + 7;
            location++;
            waterTriangles[location] = i + 1;
            location++;
            waterTriangles[location] = i + 2;
            location++;
            waterTriangles[location] = i + 7;
            location++;
            waterTriangles[location] = i + 2;
            location++;
            waterTriangles[location] = i + 7;
            location++;
            waterTriangles[location] = i + 8;
            location++;
            waterTriangles[location] = i + 2;
            location++;
            waterTriangles[location] = i + 3;
            location++;
            waterTriangles[location] = i + 8;
            location++;
            waterTriangles[location] = i + 3;
            location++;
            waterTriangles[location] = i + 8;
            location++;
            waterTriangles[location] = i + 9;
            location++;
            waterTriangles[location] = i + 3;
            location++;
            waterTriangles[location] = i + 4;
            location++;
            waterTriangles[location] = i + 9;
            location++;
            waterTriangles[location] = i + 4;
            location++;
            waterTriangles[location] = i + 9;
            location++;
            waterTriangles[location] = i + 10;
            location++;
            waterTriangles[location] = i + 4;
            location++;
            waterTriangles[location] = i + 5;
            location++;
            waterTriangles[location] = i + 10;
            location++;
            waterTriangles[location] = i + 5;
            location++;
            waterTriangles[location] = i + 10;
            location++;
            waterTriangles[location] = i + 11;
            location++;
            i = i + 6;
        }

        //Create tension buffers
        surfaceTensionA = new float[bufferSize];
        surfaceTensionB = new float[bufferSize];
    }
}
