/*
 * A smoke trail is drawn with a LineRenderer whose points are kept in tPoints, with index 0 the
 * newest. Update follows parentObject and scrolls the texture offset by speed. After an initial
 * 0.2 it shifts all points back one slot every 0.01, puts the current position at the head and
 * pushes the points to the renderer. Once lifeTime reaches 0.15, the older points also drift away
 * from the head, biased by fixedVector. CutTrail plays "SmokeFade", and Action_AnimationFinished
 * makes the next Update destroy the object.
 */
using UnityEngine;


public class SmokeTrail : FPBaseObject {

	public static int classID = -1;

	// Public Instance Variables
	public FPBaseObject parentObject;

	// HideInInspector Public Instance Variables
	[HideInInspector] public bool animationFinished;

	// Private Instance Variables
	private LineRenderer line;
	private int trailPoints;
	private int lastUpdatedPoint;
	private Vector3 lastPosition;
	private Vector2[] tPoints;
	private Texture initTex;
	private Animator animator;
	private float startWidth;
	private float lifeTime;
	private float trailTimer = 0.2f;
	
	public Vector2 offset = Vector2.zero;
	public Color trailColor = Color.white;
	public float speed;
	public float speedMod = 1;
	public Vector2 fixedVector = Vector2.zero;


	private void Start () {
		animator = GetComponent<Animator>();
		line = GetComponent<LineRenderer>();
		line.sortingOrder = 1;
		line.useWorldSpace = true;
		// The point count comes from the LineRenderer's positionCount. Every point starts at the
		// current position, so the trail begins with zero length.
		trailPoints = line.positionCount;
		lastUpdatedPoint = trailPoints - 1;
		tPoints = new Vector2[trailPoints];
		for (int i = 0; i < trailPoints; i++) {
			line.SetPosition(i, transform.localPosition);
			tPoints[i] = transform.localPosition;
		}
		lastPosition = transform.localPosition;
		// The starting texture is kept so ObjectCreated can restore it on a reused instance.
		initTex = line.material.GetTexture("_MainTex");
		startWidth = line.widthMultiplier;
		lifeTime = 0;
		activationMode = FPActivationMode.ALWAYS_ACTIVE;
		
		// *** Required ***
		base.Start();
		classID = FPStage.RegisterObjectType(this, GetType(), FPObjectLayer.EFFECTS);
		this.objectID = classID;
	}

	public override void ResetStaticVars () {
		base.ResetStaticVars();
		classID = -1;
	}

	public override void ObjectCreated () {
		activationMode = FPActivationMode.ALWAYS_ACTIVE;
		animationFinished = false;
		trailPoints = line.positionCount;
		lastUpdatedPoint = trailPoints - 1;
		tPoints = new Vector2[trailPoints];
		for (int i = 0; i < trailPoints; i++) {
			line.SetPosition(i, transform.localPosition);
			tPoints[i] = transform.localPosition;
		}
		lastPosition = transform.localPosition;
		trailColor = Color.white;
		SetTexture(initTex);
		trailTimer = 0.2f;
		lifeTime = 0;
		line.useWorldSpace = true;
		animator.Play("MissileAnimator");
		fixedVector = Vector2.zero;
	}
	
	private void Update () {
		if (parentObject != null) {
			position = parentObject.position;
			// Speed is the larger of 7 and the parent's speed, scaled by lifeTime capped at 1. For
			// example, lifeTime 0.5 and parent speed 4 gives 7 * 0.5 = 3.5.
			speed = Mathf.Max(7, parentObject.velocity.magnitude) * Mathf.Min(1, lifeTime);
		}
		
		if (animationFinished) {
			FPStage.DestroyStageObject(this);
		}
		
		lifeTime += FPStage.deltaTime / 30f;
		// lifeTime grows by deltaTime / 30, so the width ramps from zero to startWidth over the
		// first 30 units of deltaTime.
		line.widthMultiplier = Mathf.Min(1, lifeTime) * startWidth;
		
		// Both the texture scroll and trailTimer count in units of deltaTime / 60.
		offset.x -= (FPStage.deltaTime / 60f) * speed;
		line.material.SetTextureOffset("_MainTex", offset);
		trailTimer -= FPStage.deltaTime / 60f;
		if (trailTimer <= 0) {
			AddPosition();
			UpdateTrail();
			trailTimer = 0.01f;
		}
		
		
		// The loop stops at index 1, so the head stays on the emitter. Each older point moves
		// deltaTime * speed along the normalized (point - head + fixedVector); a zero vector stays
		// zero after Normalize, so such a point does not move.
		if (lifeTime >= 0.15f) {
			for (int i = (trailPoints - 1); i > 0; i--) {
				Vector2 forcedVector = Vector2.zero;
				if (i != 0) {
					forcedVector = (tPoints[i] - tPoints[0]);
					forcedVector += fixedVector;
					forcedVector.Normalize();
				}
				tPoints[i] += forcedVector * FPStage.deltaTime * speed;
			}
		}
	}
	
	public void CutTrail () {
		animator.Play("SmokeFade");
	}
	
	private void SetTexture (Texture t) {
		line.material.SetTexture("_MainTex", t);
	}
	
	private void AddPosition () {
		// Copying from the tail toward the head reads each point before it is overwritten, and the
		// oldest value is dropped.
		for (int i = (trailPoints - 1); i > 0; i--) {
			if (i > 0) {
				tPoints[i] = tPoints[i - 1];
			}
		}
		
		tPoints[0] = transform.localPosition;
	}
	
	private void UpdateTrail () {
		for (int i = 0; i < trailPoints; i++) {
			line.SetPosition(i, tPoints[i]);
		}
		
		lastPosition = transform.localPosition;
	}

	public void Action_AnimationFinished () {
		animationFinished = true;
	}
}
