/*
 * A spark sprite moves by its velocity each update and destroys itself once genericTimer reaches
 * duration, which ObjectCreated resets to 10. Its angle follows the direction of travel plus a
 * per-sprite correction, so spriteAngle needs an entry for every sprite index used with sprites.
 */
using UnityEngine;


public class Spark : FPBaseObject {

	public static int classID = -1;

	// Public Instance Variables
	[Header("Spark Settings")]
	public float duration = 10;
	public Sprite[] sprites;
	public float[] spriteAngle;

	// Private Instance Variables
	private float genericTimer;
	private SpriteRenderer spriteRenderer;
	private int currentSprite;
	
	
	private void Start () {
		spriteRenderer = GetComponent<SpriteRenderer>();
		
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
		genericTimer = 0;
		duration = 10;
		scale.x = 1;
		scale.y = 1;
		SetSprite(0);
	}

	private void Update () {
		// Atan2 gives the heading of the velocity; for example, velocity (0, 5) gives 90 plus the
		// current sprite's correction. Only the angle field is written here, while SetAngle also
		// writes transform.rotation.
		angle = Mathf.Rad2Deg * Mathf.Atan2(velocity.y, velocity.x) + spriteAngle[currentSprite];
		
		position.x += velocity.x * FPStage.deltaTime;
		position.y += velocity.y * FPStage.deltaTime;
		
		genericTimer += FPStage.deltaTime;
		if (genericTimer >= duration) {
			FPStage.DestroyStageObject(this);
		}
	}
	
	public void SetAngle () {
		angle = Mathf.Rad2Deg * Mathf.Atan2(velocity.y, velocity.x) + spriteAngle[currentSprite];
		transform.rotation = Quaternion.Euler(0, 0, angle);
	}
	
	/// <summary>
	/// id must index both sprites and spriteAngle. ObjectCreated calls this with 0, which also
	/// applies the starting rotation.
	/// </summary>
	public void SetSprite (int id) {
		currentSprite = id;
		spriteRenderer.sprite = sprites[id];
		
		SetAngle();
	}
}
