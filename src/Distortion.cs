/*
 * Animates a distortion or caustics mesh every unpaused frame. One offset value wraps at 640 and
 * drives the texture scroll or the mesh rotation. Plane types are also pinned horizontally to the
 * stage camera. When caustic is set, Start loads a caustics texture sequence and ensures the
 * foreground parallax layer has a caustics camera rendering into a shared render texture. Update
 * then feeds the shader with the camera's drift and zoom and cycles the noise texture.
 */
using UnityEngine;
using System.Collections.Generic;

public class Distortion : MonoBehaviour
{
    public FPDistortionType distortionType;
    public StageLayerIDs distortionLayer = StageLayerIDs.FG_PLANE;
    public List<Texture2D> caustTex = new List<Texture2D>();
    public float causticsAnimSpeed = 6;
    public float lightDropOff = 0.5f;
    [Header("Caustics: lightDropOff will cause caustic to be fainter on light terrain. 0.5 to enable, 1 to disable.")]
    public bool caustic = false;
    public bool stationary;
    public Color causticsColor;
    float timer = 0;
    [HideInInspector]public FPWaterSurface surface;

    Renderer meshRenderer;

    float startX;
    float offset;

    public float debug;

    Vector2 startPos;
	Camera foreCam;
	ParallaxLayer foreLayer;

    int texId = 0;
    float texTimer;

    /// <summary>
    /// Caches the renderer and start X. Caustic setup needs the renderer to be cached first,
    /// because it writes material properties at its end.
    /// </summary>
    void Start ()
    {
        meshRenderer = GetComponent<Renderer>();
        startX = transform.position.x;

        if (caustic == true)
        {
            SetUpCaustics();
        }
    }

    void SetUpCaustics()
    {
        // Adds 32 textures after any assigned in the inspector, so a list that starts empty cycles
        // through exactly 32 frames.
        for (int i = 0; i < 32; i++)
        {
            Texture2D tex = Resources.Load<Texture2D>("Caustics/FPWater_" + (i + 1));
            caustTex.Add(tex);
        }

        RenderTexture rt = Resources.Load<RenderTexture>("CausticsRT");

        // There is no break, so if several layers use FG_PLANE, the last one found becomes the
        // tracked layer. startPos is that camera's position now, the zero point for the later
        // _Offset.
        for (int i = 0; i < FPCamera.stageCamera.parallaxLayers.Length; i++)
		{
            if (FPCamera.stageCamera.parallaxLayers[i].layerMask == StageLayerIDs.FG_PLANE)
			{
				startPos = FPCamera.stageCamera.parallaxLayers[i].cam.transform.position;
                foreCam = FPCamera.stageCamera.parallaxLayers[i].cam;
                foreLayer = FPCamera.stageCamera.parallaxLayers[i];
			}
		}

        // The caustics camera is stored on the parallax layer, so the first caustic Distortion
        // creates it and later ones reuse it. Parenting it at local zero makes it follow the layer
        // camera.
        if (foreLayer.causticscam == null)
        {
            Camera c = FPCamera.stageCamera.CreateNewCamera(foreLayer, rt);
            Camera layerCamera = foreLayer.cam;
            foreLayer.causticscam = c;

            c.transform.parent = layerCamera.transform;
            c.transform.localPosition = new Vector3(0, 0, 0);
            c.clearFlags = CameraClearFlags.Color;
        }

        meshRenderer.material.SetFloat("_Lightness", lightDropOff);
        meshRenderer.material.SetColor("_Color", causticsColor);
    }

	void Update ()
    {
        if (FPStage.state != FPStageState.STATE_PAUSED)
        {
            if (!stationary)
            {
                switch (distortionType)
                {
                    case FPDistortionType.PLANE:
                    case FPDistortionType.PLANE_FIXED:
                        // offset stays in [0, 640), so offset / 640 scrolls the texture through
                        // one full 0 to 1 cycle per wrap.
                        if (!caustic)
                        {
                            meshRenderer.material.mainTextureOffset = new Vector2(0, offset / 640);
                        }

                        float m = 1;
                        // Starts at index 1, so layer 0 is never checked. If no layer matches, m
                        // stays 1 and the plane tracks the camera at full rate.
                        for (int i = 1; i < FPCamera.stageCamera.parallaxLayers.Length; i++)
                        {
                            if (FPCamera.stageCamera.parallaxLayers[i].layerMask == distortionLayer)
                            {
                                m = FPCamera.stageCamera.parallaxLayers[i].xFactor;
                                debug = m;
                                break;
                            }
                        }
                        if (distortionType != FPDistortionType.PLANE_FIXED)
                        {
                            transform.position = new Vector3(((FPCamera.stageCamera.left) * m) + FPCamera.stageCamera.xCenter, transform.position.y, transform.position.z);
                        }
                        break;
                    case FPDistortionType.SPHERE:
                        // 0.5625 maps the 640-unit offset cycle onto one turn: 640 × 0.5625 = 360
                        // degrees.
                        transform.localRotation = Quaternion.Euler(new Vector3((offset * 0.5625f), -90, 90));
                        break;
                    case FPDistortionType.CYLINDER:
                        transform.localRotation = Quaternion.Euler(new Vector3(0, (offset * 0.5625f), 0));
                        break;
                    case FPDistortionType.CYLINDER_SIDE:
                        transform.localRotation = Quaternion.Euler(new Vector3((offset * 0.5625f), 0, 90));
                        break;
                }
            }
            // Caustic meshes take sorting order 11 and others take 12, so within a sorting layer
            // caustics draw behind the distortion.
            if (caustic == false)
            {
                meshRenderer.sortingOrder = 12;
            }
            else
            { 
                meshRenderer.sortingOrder = 11;
            }

            offset += 2 * FPStage.deltaTime;
            // Subtracting rather than zeroing keeps any overshoot, for example 641 becomes 1.
            if (offset >= 640)
            {
                offset -= 640;
            }
			
			if (caustic == true)
			{
                if (!stationary)
                {
                    // Converts how far the foreground camera has moved since setup into a fraction
                    // of the view. At zoom 1, a move of 320 units in x gives 0.5.
                    Vector2 cameraOffset = (Vector2)foreCam.transform.position - startPos;
                    cameraOffset.x /= (640 * FPCamera.stageCamera.GetZoom());
                    cameraOffset.y /= (360 * FPCamera.stageCamera.GetZoom());
                    meshRenderer.material.SetVector("_Offset", cameraOffset);
                    meshRenderer.material.SetFloat("_Scale", FPCamera.stageCamera.GetZoom());
                }

                timer += FPStage.deltaTime;

                // Resetting to 0 instead of subtracting drops any overshoot. texId wraps at the
                // list count, so the first texture shown after setup is index 1.
                if (timer >= causticsAnimSpeed)
                {
                    timer = 0;
                    texId++;
                    if (texId == caustTex.Count)
                    {
                        texId = 0;
                    }
                    meshRenderer.material.SetTexture("_NoiseTex", caustTex[texId]);
                }
            }
		}
    }
}
