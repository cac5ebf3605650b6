/*
 * Particle that drifts with a sideways sine sway and a matching tilt, then fades out and removes
 * itself once its timer reaches duration. With inertia on, its drift speed eases toward 0
 * horizontally and -2 vertically. hardSlow makes the timer run seven times faster and makes the
 * easing much stronger.
 */
using UnityEngine;

public class FallingLeaf : FPBaseObject {

	public float duration;

	public Vector2 floatingSpeed;


	[HideInInspector] public bool inertia = true;
	public bool hardSlow;
	[HideInInspector] public bool animationFinished;

	[HideInInspector] private float initialX;

	public Sprite leafSprite;

	public Color leafColor;

	float timer;
	float offset;

	/// <summary>
	/// Initialization for when the object is first created in a stage.
	/// </summary>
	void Start () {
		timer = 0;

		initialX = transform.position.x;

		offset = Random.Range(0f, 360f);

		base.Start();
		classID = FPStage.RegisterObjectType(this, GetType(), CollisionLayers.CL_PARTICLE1);
		objectID = classID;

		// Registers the type and then deactivates this instance.
		gameObject.SetActive(false);
	}

	/// <summary>
	/// Resets all static variables if the object is no longer on the stage.
	/// </summary>
	public override void ResetStaticVars(){
		base.ResetStaticVars();
		classID = -1;
	}

	/// <summary>
	/// Set default values to newly reinstantiated objects. Called after Start.
	/// </summary>
	public override void ObjectCreated(){
		activationMode = FPActivationMode.ALWAYS_ACTIVE;

		// Recomputed on every reuse, since Start reads the transform only once.
		initialX = position.x;
		timer = 0;
		offset = Random.Range(0f, 360f);

		leafColor = new Color(1, 1, 1, 1);
		GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 1);
		GetComponent<SpriteRenderer>().sprite = null;

		inertia = true;
		hardSlow = false;
	}

	/// <summary>
	/// Called once per frame.
	/// </summary>
	void Update () {
		// A spawner's leafSprite is applied once and then cleared, because ObjectCreated blanks
		// the renderer.
		if(leafSprite != null){
			GetComponent<SpriteRenderer>().sprite = leafSprite;
			GetComponent<SpriteRenderer>().color = new Color(leafColor.r, leafColor.g, leafColor.b, 1f);
			leafSprite = null;
		}
		timer += FPStage.deltaTime;

		if(hardSlow){
			timer += FPStage.deltaTime * 6;
		}

		if(inertia){
			// Easing rate per unit of time. Example: floatingSpeed.x of 3 reaches 0 after 60
			// units, or in well under one unit with hardSlow's 14.
			float acc = 50 * 0.001f;
			float yacc = 50 * 0.001f;
			if(hardSlow){
				acc = 14f;
				yacc = 14f;
			}

			if(floatingSpeed.x < 0){
				floatingSpeed.x = Mathf.Min(floatingSpeed.x + acc * FPStage.deltaTime, 0f);
			}
			if(floatingSpeed.x > 0){
				floatingSpeed.x = Mathf.Max(floatingSpeed.x - acc * FPStage.deltaTime, 0f);
			}

			if(floatingSpeed.y < -2){
				floatingSpeed.y = Mathf.Min(floatingSpeed.y + yacc * FPStage.deltaTime, -2f);
			}
			if(floatingSpeed.y > -2){
				floatingSpeed.y = Mathf.Max(floatingSpeed.y - yacc * FPStage.deltaTime, -2f);
			}

		}

		position.y += floatingSpeed.y * FPStage.deltaTime;

		initialX += floatingSpeed.x * FPStage.deltaTime;

		// Sways by up to 20 on either side of the drifting centre, with a period of 72 timer units
		// (360/5). The tilt follows the same phase, up to 30 degrees.
		position.x = initialX + (Mathf.Sin((Mathf.Deg2Rad * ((timer * 5) + offset)))*20);
		angle = Mathf.Sin((Mathf.Deg2Rad * ((timer * 5) + offset)))*30;

		if(timer >= duration){
			FPStage.DestroyStageObject(this);
		}else if(timer > duration - 20){
			GetComponent<SpriteRenderer>().color = new Color(leafColor.r, leafColor.g, leafColor.b, (duration - timer) * 0.05f);
		}

	}

	public static int classID = -1;
}
