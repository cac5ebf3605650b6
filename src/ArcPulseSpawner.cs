/*
 * Spawns ArcPulse objects at its own position at a fixed interval and copies its arc, width,
 * speed, colour and effect settings onto each new pulse. A countdown restarts at spawnTime after
 * every spawn. Nothing happens until the stage reports that its object types are registered.
 */
using UnityEngine;

public class ArcPulseSpawner : FPBaseObject
{
	public float spawnTime;
	float timer;

	public float xRadius;
	public float yRadius;
	public float moveSpeed;
	
	public float maxRadius;

	public Color colour1;
	public Color colour2;
	public bool fade;
	public bool pulsate;
	public float pulsateSpeed;

	public bool wiggle;

	public float lineWidth = 8;

	public float arcStart = -20;
	public float arcEnd = 20;
	
	public int segments = 12;

	void Start()
	{
		base.Start();
		classID = FPStage.RegisterObjectType(this, GetType(), 0);
		objectID = classID;
	}

	public override void ResetStaticVars()
	{
		base.ResetStaticVars();
		classID = -1;
	}

	void Update()
	{
		if (!FPStage.objectsRegistered)
		{
			return;
		}

		timer -= FPStage.deltaTime;
		// The timer starts at 0, so the first pulse appears on the first counted frame.
		if (timer < 0)
		{
			timer = spawnTime;
			ArcPulse pulse = (ArcPulse)FPStage.CreateStageObject(ArcPulse.classID, position.x, position.y);
			pulse.arcStart = arcStart;
			pulse.arcEnd = arcEnd;
			pulse.maxRadius = maxRadius;
			// The width is written straight onto the new pulse's LineRenderer.
			pulse.line.startWidth = lineWidth;
			pulse.line.endWidth = lineWidth;
			pulse.moveSpeed = moveSpeed;
			pulse.colour1 = colour1;
			pulse.colour2 = colour2;
			pulse.fade = fade;
			pulse.pulsate = pulsate;
			pulse.pulsateSpeed = pulsateSpeed;
			pulse.wiggle = wiggle;
		}
	}

	public static int classID = -1;
}
