/*
 * Moves a sprite in a straight line from fromPos to toPos at a steady speed. On the way it
 * brightens from faint to endCol and shrinks to a tenth of its size, then removes itself on
 * arrival.
 */
using UnityEngine;


public class ChargeParticle : FPBaseObject
{
	public static int classID = -1;
	public float speed = 64f;
	public Color endCol = Color.white;
	public SpriteRenderer sprite;
	public Color startCol;
	private float prog;
	private float distance;
	public Vector2 fromPos;
	public Vector2 toPos = Vector2.zero;

	private void Start()
	{
		this.sprite = base.GetComponent<SpriteRenderer>();
		this.startCol = this.sprite.color;
		// The starting alpha is forced to 0.2, so the particle fades in as it travels.
		this.startCol.a = 0.2f;
		this.sprite.color = this.startCol;
		base.Start();
		ChargeParticle.classID = FPStage.RegisterObjectType(this, base.GetType(), 128);
		this.objectID = ChargeParticle.classID;
	}

	public override void ResetStaticVars()
	{
		base.ResetStaticVars();
		ChargeParticle.classID = -1;
	}

	private void Update()
	{
		// The distance is computed once, on the first frame after a non-zero toPos is set; until
		// then the particle stays idle.
		if (this.distance == 0f && this.toPos != Vector2.zero)
		{
			this.distance = Vector2.Distance(this.fromPos, this.toPos);
		}
		if (this.distance == 0f)
		{
			return;
		}
		// Progress per time unit is speed / distance / 60. For example, speed 64 over 128 units
		// advances 1/120 per unit and arrives after 120 units.
		this.prog += this.speed / this.distance * FPStage.deltaTime / 60f;
		this.prog = Mathf.Clamp01(this.prog);
		this.position = Vector2.Lerp(this.fromPos, this.toPos, this.prog);
		this.sprite.color = Color.Lerp(this.startCol, this.endCol, this.prog);
		base.transform.localScale = Vector2.Lerp(Vector2.one, new Vector2(0.1f, 0.1f), this.prog);
		if (this.prog == 1f)
		{
			this.prog = 0f;
			FPStage.DestroyStageObject(this);
		}
	}

	public override void ObjectCreated()
	{
		base.ObjectCreated();
		// The start point is wherever the particle was placed when it was created. toPos is
		// cleared here, so the spawner sets it afterwards.
		this.fromPos = base.transform.position;
		this.distance = 0f;
		this.prog = 0f;
		this.toPos = Vector2.zero;
	}
}
