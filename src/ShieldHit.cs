using UnityEngine;

/// <summary>
/// Flash on a hit shield. With a parent player it stays on that player and lasts 30 frames; without
/// one it lasts until its animation finishes.
/// </summary>
public class ShieldHit : FPBaseObject
{
	//=====================================

	public static int classID = -1;

	[HideInInspector] public bool animationFinished;

	Animator animator;
	SpriteRenderer spriteRenderer;
	Material defaultMaterial;

	float fadeTime;

	FPPlayer parentObject;
	[HideInInspector] public float remainingDuration;

	//=====================================
	// Use this for initialization
	//=====================================

	void Start()
	{
		animator = GetComponent<Animator>();
		spriteRenderer = GetComponent<SpriteRenderer>();

		if (spriteRenderer != null) {
			// Keeps the material from the prefab so a later SetRendererMaterial change can be
			// undone when the object is reused.
			defaultMaterial = spriteRenderer.material;
		}

		animationFinished = false;

		base.Start();

		classID = FPStage.RegisterObjectType(this, this.GetType(), 32);
		this.objectID = classID;
	}


	//=====================================
	// Reset static vars when game is ended.
	//=====================================

	public override void ResetStaticVars()
	{
		base.ResetStaticVars();

		classID = -1;
	}


	//=====================================
	// Just created selector calls this to set default vars.
	//=====================================

	public override void ObjectCreated()
	{

		animationFinished = false;
		activationMode = FPActivationMode.ALWAYS_ACTIVE;

		if (spriteRenderer != null) {
			spriteRenderer.color = new Color(1.0f,1.0f,1.0f,1.0f);
			// Falls back to the additive material if no material was captured at Start.
			spriteRenderer.material = defaultMaterial ?? FPResources.material[FPResources.MATERIAL_ADD];
		}
		animator.Play("ShieldHit", -1, 0.0f);
		fadeTime = 0.0f;
		remainingDuration = 30f;
	}

	//=====================================
	public FPPlayer GetParentObject() {
		return parentObject;
	}

	public void SetParentObject(FPPlayer parent) {
		parentObject = parent;
		if (parentObject != null)
		{
			// Copies the parent's scale once, so the flash matches the player's facing at that
			// moment.
			scale = parentObject.scale;
		}
	}

	/// <summary>
	/// Sets the renderer material.
	/// </summary>
	/// <param name="material">For array index of FPMaterialID.</param>
	public void SetRendererMaterial(int material) {
		// check for null or out of bounds exception
		if (material < 0
			|| FPResources.material.Length <= material) {
			return;
		}
		// attempt to set spriteRenderer
		if (spriteRenderer == null) {
			spriteRenderer = GetComponent<SpriteRenderer>();
		}
		// return if spriteRenderer is still null
		if (spriteRenderer == null)
		{
			return;
		}
		spriteRenderer.material = FPResources.material[material];
	}
	//=====================================

	void Update()
	{
		if (!FPStage.objectsRegistered)
		{
			return;
		}

		if (parentObject != null)
		{
			// The point 8 units along the player's local up direction, so the flash turns with the
			// player's angle.
			position.x = parentObject.position.x + Mathf.Sin(Mathf.Deg2Rad * parentObject.angle) * -8;
			position.y = parentObject.position.y + Mathf.Cos(Mathf.Deg2Rad * parentObject.angle) * 8;
			spriteRenderer.color = new Color(1.0f, 1.0f, 1.0f, 1 - fadeTime);

			// Alpha drops from 1 by 0.05 per frame and stops at 0.5 after 10 frames.
			fadeTime = Mathf.Min(fadeTime + (0.05f * FPStage.deltaTime), 0.5f);
			remainingDuration -= FPStage.deltaTime;
			if (remainingDuration <= 0)
			{
				FPStage.DestroyStageObject(this);
			}
		}
		else if (animationFinished)
		{
			FPStage.DestroyStageObject(this);
		}
	}
}
