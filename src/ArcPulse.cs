/*
 * Draws an arc of points on a LineRenderer that grows outward from the object's position each
 * frame, and destroys itself once its x radius passes maxRadius or the object sits left of x = 0.
 * The points run from arcStart to arcEnd around the object's angle, in local space. The colour can
 * swing between two colours, and the alpha can fade as the radius grows. ObjectCreated writes to
 * the line and redraws the arc, so it depends on the line and vertex buffer that Start sets up.
 */
using UnityEngine;

public class ArcPulse : FPBaseObject
{
	[HideInInspector]public LineRenderer line;
	public float xRadius;
	public float yRadius;
	[HideInInspector]public float maxRadius;
	public float moveSpeed;
	public Color colour1;
	public Color colour2;
	public bool fade;
	public bool pulsate;
	public float pulsateSpeed;
	float pulseTime;

	public bool wiggle;

	public float arcStart = -20;
	public float arcEnd = 20;
	 
	public int segments = 12;

	Vector3[] lineRendererVertices;

	void Start()
	{
		line = gameObject.GetComponent<LineRenderer>();
		// One more point than segments, so both ends of the arc get a point; 12 segments give 13
		// points.
		line.positionCount = segments + 1;
		line.useWorldSpace = false;
		lineRendererVertices = new Vector3[segments + 1];

		base.Start();
		classID = FPStage.RegisterObjectType(this, GetType(), 16);
		objectID = classID;
	}

	public override void ResetStaticVars()
	{
		base.ResetStaticVars();
		classID = -1;
	}

	public override void ObjectCreated()
	{
		activationMode = FPActivationMode.ALWAYS_ACTIVE;
		xRadius = 0;
		yRadius = 0;
		maxRadius = 120;
		line.startWidth = 12;
		line.endWidth = 12;
		fade = false;
		pulsate = false;
		pulsateSpeed = 1;
		colour1 = Color.white;
		colour2 = Color.white;
		line.startColor = colour1;
		line.endColor = colour1;
		pulseTime = 0;


		segments = ArcPulse.INT32_SegmentsNumberDefault;
		Action_DrawCircle();

	}

	void Update()
	{
		if (position.x < 0) {
			FPStage.DestroyStageObject(this);
		}

		Action_DrawCircle();

		// Both radii grow by the same amount each frame, so any starting difference between them
		// is kept.
		xRadius += FPStage.deltaTime * moveSpeed;
		yRadius += FPStage.deltaTime * moveSpeed;

		// Only the x radius is checked, so yRadius may end above or below maxRadius.
		if (xRadius > maxRadius)
		{
			FPStage.DestroyStageObject(this);
		}

		Color color = colour1;

		if (pulsate)
		{
			pulseTime += FPStage.deltaTime * pulsateSpeed;
			// Sine is mapped from -1..1 to 0..1, so the colour swings between colour1 (t = 0) and
			// colour2 (t = 1).
			float t = (Mathf.Sin(pulseTime) + 1)/2;
			color = Color.Lerp(colour1, colour2, t);
		}

		if (fade)
		{
			// Alpha falls linearly with the radius: at 60 with a maxRadius of 120 it is 0.5.
			color.a = 1-(xRadius / maxRadius);
		}
		line.startColor = color;
		line.endColor = color;
	}

	void Action_DrawCircle()
	{
		const float z = -1;
		float x, y;
		// The sweep starts at the object's angle plus arcStart and steps arcSweep / segments per
		// point; -20 to 20 over 12 segments gives steps of about 3.33 degrees.
		float adj = angle + arcStart;	
		float arcSweep = arcEnd - arcStart;

		for (int i = 0; i < segments + 1; i++)
		{
			float wiggleVal = 0;
			if (wiggle) {
				// The offset uses Time.time rather than stage time, and it is the same for every
				// point, so it shifts the whole arc diagonally by up to 5 units.
				wiggleVal = Mathf.Sin(Time.time * 5) * 5;
			}
			
			// Sine on x and cosine on y put angle 0 straight up from the centre, with angles
			// turning clockwise; angle 90 points right.
			x = Mathf.Sin(FPCommon.toRad * adj) * xRadius + wiggleVal;
			y = Mathf.Cos(FPCommon.toRad * adj) * yRadius + wiggleVal;
			line.SetPosition(i, new Vector3(x, y, z));
			lineRendererVertices[i] = new Vector3(x, y, z);
			adj += (arcSweep / segments);
			
		}
	}

	public static int classID = -1;
	public static readonly int INT32_SegmentsNumberDefault = 12;
}
