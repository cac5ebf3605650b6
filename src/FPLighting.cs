/*
 * Sets up a stage's lighting overlay and drives its colour. Awake registers the instance in
 * current and gives the lighting and UI render textures to the stage camera. It also spawns the
 * lighting and UI planes under the pixel-art target and configures the lighting material. Start
 * gives each parallax layer a cutout camera. Update waits a few frames, then spawns a
 * field-of-view object for each player and attaches lights to matching scene objects once. After
 * that the state delegate runs every frame; the public switch and fade methods only change the
 * material colour or swap that delegate, so they need Awake to have created lightingMat first.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class FPLighting : MonoBehaviour {

	/// <summary>
	/// Each Awake overwrites this, so it refers to the instance woken last.
	/// </summary>
	public static FPLighting current;
	public RenderTexture lightingTex;
	public RenderTexture cutoutTexture;
	public RenderTexture UITex;
	public RenderTexture foregroundTexture;
	public GameObject lightTarget;
	public GameObject UITarget;
	public GameObject fovObject;
	public GameObject lightObject;
	public GameObject lightingLayer;
	/// <summary>
	/// Stays false until Update finds at least one player; frame counts the frames waited before
	/// that search.
	/// </summary>
	bool init;
	int frame;
	Material lightingMat;
	public Color lightingColour;
	public Color shadowTint = Color.clear;
	public float subBlue;
	public float subGreen;
	public float subRed;
	public bool startActive = true;
	/// <summary>
	/// Start sets this to State_Idle and the fade methods swap it. Update only calls it once init
	/// is true, so a fade requested earlier waits until players exist.
	/// </summary>
	public FPObjectState state;
	/// <summary>
	/// Fade progress from 0 to 1; it is reset when a fade starts and when it completes.
	/// </summary>
	float timer;
	float fadeSpeed = 1f;
	public bool fadeIn;
	public List<Color> excludeColors = new List<Color>();
	public bool excludeForegroundOnly;
	public List<StageLayerIDs> excludeLayers = new List<StageLayerIDs>();
	public List<FPProjectileLight> lightSources = new List<FPProjectileLight>();
	public Dictionary<RuntimeAnimatorController, FPLightData> projectileLightData = new Dictionary<RuntimeAnimatorController, FPLightData>();
	public FPLightingState startingState;

	void Awake()
	{
		current = this;
		GameObject cam = GameObject.Find("Stage Camera");
		FPCamera stageCam = cam.GetComponent<FPCamera>();
		stageCam.lightingTarget = lightingTex;
		stageCam.shadowTint = shadowTint;
		stageCam.uiTarget = UITex;
		GameObject planes = GameObject.Find("Pixel Art Target");
		// The lighting plane sits one unit and the UI plane two units along local -z from the
		// pixel art target, with unit scale so they cover it.
		GameObject l = Instantiate(lightTarget, planes.transform.position, planes.transform.rotation);
		l.transform.parent = planes.transform;
		l.transform.localPosition = new Vector3(0, 0, -1f);
		l.transform.localScale = new Vector3(1, 1, 1);
		lightingLayer = l;
		GameObject l2 = Instantiate(UITarget, planes.transform.position, planes.transform.rotation);
		l2.transform.parent = planes.transform;
		l2.transform.localPosition = new Vector3(0, 0, -2f);
		l2.transform.localScale = new Vector3(1, 1, 1);
		// Children 0 and 1 are templates that are cloned for players and lit objects; Update
		// deactivates them once setup is done.
		fovObject = transform.GetChild (0).gameObject;
		lightObject = transform.GetChild (1).gameObject;
		// If several sources share an animator controller, only the first one's data is kept.
		foreach (FPProjectileLight fpl in lightSources)
		{
			if (!projectileLightData.ContainsKey(fpl.animator))
			projectileLightData.Add(fpl.animator, fpl.data);
		}
		// Renderer.material returns this renderer's own material instance, so the colour and
		// property changes below affect only this plane.
		lightingMat = lightingLayer.GetComponent<MeshRenderer>().material;
		lightingMat.color = lightingColour;
		lightingMat.SetFloat("_SubBlue", subBlue);
		lightingMat.SetFloat("_SubGreen", subGreen);
		lightingMat.SetFloat("_SubRed", subRed);
		if (excludeColors.Count > 0)
		{
			lightingMat.SetInt("_Exclude", excludeColors.Count);
			// One point-filtered pixel per excluded colour. For example, three colours give a 3x1
			// texture and _Exclude = 3.
			Texture2D lutex = new Texture2D(excludeColors.Count ,1, TextureFormat.RGBAHalf, false, false);
			lutex.filterMode = FilterMode.Point;
			for (int i = 0; i < lutex.width; i++)
			{
				lutex.SetPixel(i, 0, excludeColors[i]);
			}
			lutex.Apply();
			lightingMat.SetTexture("_ExcludeCols", lutex);
			if (excludeForegroundOnly)
			lightingMat.SetInt("_FGExclude", 1);
			else
			lightingMat.SetInt("_FGExclude", 0);
		}
		// Only the material is made transparent; lightingColour is kept so SwitchLightingOn or a
		// fade-in can restore it.
		if (!startActive)
		lightingMat.color = Color.clear;
		// Snapshot of the initial colour, shadow tint and subtract values.
		startingState = new FPLightingState();
		startingState.lightingColour = lightingColour;
		startingState.shadowColour = shadowTint;
		startingState.subR = subRed;
		startingState.subG = subGreen;
		startingState.subB = subBlue;

	}
	
	// Use this for initialization
	void Start ()
	{
		List<Camera> cams = new List<Camera>();
		for (int i = 0; i < FPCamera.stageCamera.parallaxLayers.Length; i++)
		{
			ParallaxLayer architecture = FPCamera.stageCamera.parallaxLayers[i];
			bool shouldExcludeLayer = false;
			// A layer is excluded if it matches any entry; the loop still checks every entry.
			foreach(StageLayerIDs sl in excludeLayers)
			{
				if (sl == architecture.layerMask)
				{
					shouldExcludeLayer = true;
					Debug.Log("Excluding layer " + sl + " from lighting");
				}
			}
			// Each remaining non-lighting layer gets a camera that renders into the shared
			// cutoutTexture and follows the layer's own camera.
			if (!shouldExcludeLayer && architecture.layerMask != StageLayerIDs.LIGHTING)
			{
				Camera cutoutCam = FPCamera.stageCamera.CreateNewCamera(architecture, cutoutTexture);
				Camera architectureCam = architecture.cam;
				architecture.cutoutcam = cutoutCam;
				cutoutCam.transform.parent = architectureCam.transform;
				cutoutCam.transform.localPosition = Vector3.zero;
				
				cams.Add(cutoutCam);
			}
			// With foreground-only exclusion, the FG layer also gets a camera into
			// foregroundTexture that clears to transparent. It replaces the cutoutcam reference
			// set just above for that layer.
			if (excludeColors.Count > 0 && excludeForegroundOnly && architecture.layerMask == StageLayerIDs.FG_PLANE)
			{
				Camera downcam = FPCamera.stageCamera.CreateNewCamera(architecture, foregroundTexture);
				Camera architectureCam = architecture.cam;
				architecture.cutoutcam = downcam;
				downcam.transform.parent = architectureCam.transform;
				downcam.transform.localPosition = Vector3.zero;
				downcam.name = "FOREGROUND EXCLUDE CAMERA";
				downcam.clearFlags = CameraClearFlags.Color;
				downcam.backgroundColor = Color.clear;
			}
		}
		state = State_Idle;
		if (cams.Count > 0)
		{
			// mostSmall starts at 0, so a camera replaces cams[0] only when its depth is below
			// zero. Depths 2, -1, -3 pick the -3 camera; depths 1, 2 keep the first.
			float mostSmall = 0f;;
			Camera lastCam = cams[0];
			foreach (Camera c in cams)
			{
				if (c.depth < mostSmall)
				{
					lastCam = c;
					mostSmall = c.depth;
				}
			}
			if (lastCam != null)
			{
				// Only the lowest-depth camera clears cutoutTexture; the other cutout cameras draw
				// over its result.
				lastCam.clearFlags = CameraClearFlags.Color;
				lastCam.backgroundColor = Color.clear;
			}
		}
		
	}
	
	// Update is called once per frame
	void Update ()
	{
		if (init)
		{
			state();
			// The cutout texture is released after the state runs, on every frame after setup.
			cutoutTexture.Release();	
		}
		else
		{
			// The first five Update calls only count (frame goes from 0 to 5); player setup is
			// tried from the sixth call on.
			if (frame < 5)
			{
				frame++;
				return;
			}
			FPBaseObject player = null;
			// Every player gets its own field-of-view clone following it, but playerFOV ends up
			// holding the clone made last.
			while (FPStage.ForEach(FPPlayer.classID, ref player))
			{
				FPPlayer p = (FPPlayer)player;
				GameObject fov = Instantiate(fovObject, p.transform.position, p.transform.rotation);
				fov.SetActive(true);
				fov.GetComponent<FieldOfView>().target = p.transform;
				FPStage.currentStage.playerFOV = fov.GetComponent<FieldOfView>();
				
				
				init = true;
			}
			// With no players, init stays false and the search repeats every frame.
			if (init)
			{
				
				// Runs once, so objects spawned later get no lights from AddLights.
				AddLights();
				fovObject.SetActive(false);
				lightObject.SetActive(false);
			}
		}
	}
	void State_Idle()
	{
		
	}
	void State_FadeIn()
	{
		// With timeToFade 2 and a deltaTime of 1, each call adds 1/120, so the fade takes 120
		// calls.
		timer += FPStage.deltaTime / 60f * fadeSpeed;
		timer = Mathf.Clamp01(timer);
		lightingMat.color = Color.Lerp(Color.clear, lightingColour, timer);
		if (timer >= 1f)
		{
			state = State_Idle;
			timer = 0f;
		}
	}
	void State_FadeOut()
	{
		timer += FPStage.deltaTime / 60f * fadeSpeed;
		timer = Mathf.Clamp01(timer);
		lightingMat.color = Color.Lerp(lightingColour, Color.clear, timer);
		if (timer >= 1f)
		{
			state = State_Idle;
			timer = 0f;
		}
	}

	public void SwitchLightingOn()
	{
		lightingMat.color = lightingColour;
	}

	public void SwitchLightingOff()
	{
		lightingMat.color = Color.clear;
	}
	/// <summary>
	/// A fade always starts from transparent, and a fade-out always starts from full
	/// lightingColour, whatever the current colour is.
	/// </summary>
	public void FadeLightingIn(float timeToFade)
	{
		timer = 0f;
		fadeSpeed = 1f/ timeToFade;
		state = State_FadeIn;
	}
	public void FadeLightingOut(float timeToFade)
	{
		timer = 0f;
		fadeSpeed = 1f/ timeToFade;
		state = State_FadeOut;
	}
	void AddLights()
	{
		List<GameObject> roots = new List<GameObject>();
		SceneManager.GetActiveScene().GetRootGameObjects(roots);
		for (int i = 0; i < roots.Count; i++)
		{
			// Arguments are minimum radius, maximum radius, pulse speed and colour for every
			// component of that type under this root, inactive ones included.
			AddLightToObjectOfType<ItemCrystal>(roots[i], 48, 64, 1, new Color(0.5f, 0.5f, 1, 1));
			AddLightToObjectOfType<ItemPetal>(roots[i], 48, 64, 1, new Color(1, 0.5f, 0.5f, 1));
			AddLightToObjectOfType<ItemCore>(roots[i], 48, 64, 1, Color.yellow);
			AddLightToObjectOfType<ItemBox>(roots[i], 64, 64, 0, new Color(1, 1, 1, 1));
			AddLightToObjectOfType<SpeedGate>(roots[i], 128, 192, 2, new Color(1, 1, 1, 1));
			AddLightToObjectOfType<SpeedGateTag>(roots[i], 32, 32, 0, new Color(1, 1, 1, 1));
			AddLightToObjectOfType<Shade>(roots[i], 32, 48, 1, new Color(1, 0.5f, 0.9f, 1));
			AddLightToObjectOfType<ProjectileBasic>(roots[i], 64, 72, 0, Color.white);
			AddLightToObjectOfType<ProjectileRocket>(roots[i], 64, 72, 0, Color.white);
			AddLightToObjectOfType<Explosion>(roots[i], 72, 72, 0, Color.yellow);
			AddLightToObjectOfType<WhiteBurst>(roots[i], 64, 72, 3f, new Color(0.9f, 0.9f, 1, 1));
			AddLightToObjectOfType<Ember>(roots[i], 24, 24, 0, new Color(1, 100/255f, 0, 1));
			AddLightToObjectOfType<MillaCube>(roots[i], 64, 72, 0, new Color(0, 1, 0, 1));
			AddLightToObjectOfType<MillaMasterCube>(roots[i], 72, 120, 0, new Color(0, 1, 0, 1));
			AddLightToObjectOfType<NeeraFreeze>(roots[i], 72, 128, 1, new Color(0.7f, 0.7f, 1, 1));
			AddLightToParticleEmitters(roots[i]);
		}
	}
	/// <summary>
	/// The light's size comes only from scaling the template by minradius / 180; for example, 90
	/// gives a scale of 0.5.
	/// </summary>
	void AddLightToObjectsOfType<T>(float minradius, float maxradius, float pulseSpeed)
	{
		Vector3 scale = Vector3.zero;
		
		float xScale = minradius / 180f; 
		scale = new Vector3(xScale, xScale, 1);	
		
		List<GameObject> roots = new List<GameObject>();
		SceneManager.GetActiveScene().GetRootGameObjects(roots);
		for (int i = 0; i < roots.Count; i++)
		{
			// Searches inactive children as well.
			Component[] comps = roots[i].GetComponentsInChildren<T>(true) as Component[];
			
			for (int z = 0; z < comps.Length; z++)
			{
				GameObject ob = comps[z].gameObject;
				GameObject l = Instantiate(lightObject, ob.transform.position, ob.transform.rotation);
				l.SetActive(true);
				l.transform.parent = ob.transform;
				l.transform.localPosition = Vector3.zero;
				l.transform.localScale = scale;
			}
		}
	}
	void AddLightToObjectOfType<T>(GameObject obj, float minRadius, float maxRadius, float pulseSpeed, Color col)
	{
		Component[] comps = obj.GetComponentsInChildren<T>(true) as Component[];
		
		for (int z = 0; z < comps.Length; z++)
		{
			GameObject ob = comps[z].gameObject;
			GameObject l = Instantiate(lightObject, ob.transform.position, ob.transform.rotation);
			l.SetActive(true);
			l.transform.parent = ob.transform;
			l.transform.localPosition = Vector3.zero;
			FPLight lightObj = l.GetComponent<FPLight>();
			// Objects that derive from FPBaseObject keep a reference to their light.
			FPBaseObject fpb = comps[z] as FPBaseObject;
			if (fpb != null)
				fpb.lightObj = lightObj;
			
			lightObj.SetUpLight(col, minRadius, maxRadius, pulseSpeed);
		}
	}
	void AddLightToParticleEmitters(GameObject obj)
	{
		Component[] parts = obj.GetComponentsInChildren<FPParticleEmitter>(true);
		for (int z = 0; z < parts.Length; z++)
		{
			GameObject ob = parts[z].gameObject;
			GameObject l = Instantiate(lightObject, ob.transform.position, ob.transform.rotation);
			FPParticleEmitter particle = parts[z] as FPParticleEmitter;
			l.SetActive(true);
			l.transform.parent = ob.transform;
			l.transform.localPosition = Vector3.zero;
			// Every emitter gets a light clone, but only EMBER emitters configure it; the other
			// types keep the template's settings.
			switch (particle.type)
			{
				case FPParticleEmitterType.DEBRIS:
				break;
				case FPParticleEmitterType.DEBRIS_SOLID:
				break;
				case FPParticleEmitterType.EMBER:
					FPLight emberLight = l.GetComponent<FPLight>();
					emberLight.SetUpLight(new Color(1, 0.5f, 0.2f, 1), 72, 128, 1f);
				break;
				case FPParticleEmitterType.EXPLOSION:
				break;
				case FPParticleEmitterType.GLASS:
				break;
				case FPParticleEmitterType.GUARDFLASH:
				break;
				case FPParticleEmitterType.HEART:
				break;
				case FPParticleEmitterType.SHADETRAIL:
				break;
				case FPParticleEmitterType.SMOKEBLAST:
				break;
				case FPParticleEmitterType.SPARK:
				break;
				case FPParticleEmitterType.SPARKLE:
				break;
				case FPParticleEmitterType.WHITEBURST:
				break;
				case FPParticleEmitterType.NONE:
				break;
				case FPParticleEmitterType.BOOSTFLAME:
				break;
				case FPParticleEmitterType.FALLINGLEAF:
				break;
				case FPParticleEmitterType.SPARKLESMALL:
				break;
				case FPParticleEmitterType.SPLASH:
				break;
				case FPParticleEmitterType.BUBBLE:
				break;
				case FPParticleEmitterType.TARGET_RETICLE:
				break;
				case FPParticleEmitterType.TITAN_HOMING_MISSILE:
				break;
				case FPParticleEmitterType.DUST:
				break;
			}
		}
	}
	/// <summary>
	/// Returns an unconfigured light parented to the target; the caller must call SetUpLight on it.
	/// </summary>
	public FPLight AddLightToObject(GameObject target)
	{
		GameObject l = Instantiate(lightObject, target.transform.position, target.transform.rotation);
		l.SetActive(true);
		l.transform.parent = target.transform;
		l.transform.localPosition = Vector3.zero;
		FPLight lightObj = l.GetComponent<FPLight>();
		return lightObj;
	}
	/// <summary>
	/// An animator controller with no entry gets a clear light with zero radii.
	/// </summary>
	public void CheckProjectileLight(RuntimeAnimatorController anim, FPLight lightObj)
	{
		if (projectileLightData.ContainsKey(anim))
		{
			lightObj.SetUpLight(projectileLightData[anim]);
		}
		else
		{
			lightObj.SetUpLight(Color.clear, 0, 0, 0);
		}
	}
	/// <summary>
	/// The shadow colour goes to the lighting camera's background; subValues x, y and z map to red,
	/// green and blue.
	/// </summary>
	void SetLightingDirect(Color lightCol, Color shadow, Vector3 subValues)
	{
		lightingMat.SetColor("_Color", lightCol);
		FPCamera.stageCamera.lightingCamera.backgroundColor = shadow;
		lightingMat.SetFloat("_SubBlue", subValues.z);
		lightingMat.SetFloat("_SubGreen", subValues.y);
		lightingMat.SetFloat("_SubRed", subValues.x);
	}
	public Color GetLightColour()
	{
		// "_Color" is the property Material.color uses, so this returns what the switch and fade
		// methods last set.
		return lightingMat.GetColor("_Color");
	}
	public void SetLightColour(Color lightCol)
	{
		lightingMat.SetColor("_Color", lightCol);
	}
}
