/*
 * Moves an object continuously at speed and jumps it back by distance each time it passes start
 * plus distance, giving a looping scroll. With allowFloatPositions it moves
 * transform.localPosition directly; otherwise it moves the FPBaseObject position and carries along
 * any player whose ground collider is solid.
 */
using System;
using UnityEngine;

public class SpriteScroller : FPBaseObject 
{
	public static int classID = -1;
	
//	-------- EDITOR VARIABLES --------
	
	public Vector2 speed;
	public Vector2 distance;
	public Collider2D solid;
	public bool randomizeAtStart;
	
//	-------- PRIVATE VARIABLES --------
	
	[HideInInspector] public Vector2 start;
	
	private float x;
	private float y;
	
//	-------- FUNCTIONS --------
	
	void Start()
	{
		if (allowFloatPositions)
		{
			start.x = transform.localPosition.x;
			start.y = transform.localPosition.y;
		}
		else
		{
			start.x = transform.position.x;
			start.y = transform.position.y;
		}
		
		if (randomizeAtStart)
		{
			x = UnityEngine.Random.Range(0.0f, distance.x);
			y = UnityEngine.Random.Range(0.0f, distance.y);
			// The random offset goes through Scroll, which scales it by FPStage.deltaTime like any
			// frame step.
			Scroll(new Vector2(x, y));
		}
		
		base.Start();
		
		classID = FPStage.RegisterObjectType(this, GetType());
		this.objectID = classID;
	}
	
	public override void ResetStaticVars ()
	{
		base.ResetStaticVars();
		
		classID = -1;
	}
	
	void Update()
	{
		if (FPStage.state != FPStageState.STATE_PAUSED)
			Scroll(speed);
	}
	
	public void Scroll (Vector2 amount)
	{
		if (!allowFloatPositions)
		{
			Vector2 before = position;
			position += amount * FPStage.deltaTime;
			
			if (solid != null)
			{
				// before becomes minus this frame's movement, so a step of +2 in x shifts a
				// standing player +2 and sets its platformVelocity x to 1.
				before.x -= position.x;
				before.y -= position.y;
				
				FPBaseObject baseObject = null;
				
				while (FPStage.ForEach(FPPlayer.classID, ref baseObject))
				{
					FPPlayer player = (FPPlayer)baseObject;
					
					if (player.colliderGround == solid)
					{
						player.position.x -= before.x;
						player.position.y -= before.y;
						
						player.platformVelocity = before * -0.5f;
					}
				}
			}
			
			// Needs distance to share the sign of speed: with speed x -1, distance x -32 and start
			// 0, reaching -32 subtracts -32 and returns to 0.
			if ((amount.x > 0.0f && position.x >= start.x +distance.x) || 
				(amount.x < 0.0f && position.x <= start.x +distance.x))
			{
				position.x -= distance.x;
				
				// When amount and speed are each equal in size on the two axes, a diagonal loop
				// wraps both axes together.
				if (Mathf.Abs(amount.x) == Mathf.Abs(amount.y) && Mathf.Abs(speed.x) == Mathf.Abs(speed.y))
					position.y -= distance.y;
			}
			
			if ((amount.y > 0.0f && position.y >= start.y + distance.y) || 
				(amount.y < 0.0f && position.y <= start.y +distance.y))
			{
				position.y -= distance.y;
				
				if (Mathf.Abs(amount.x) == Mathf.Abs(amount.y) && Mathf.Abs(speed.x) == Mathf.Abs(speed.y))
					position.x -= distance.x;
			}
		}
		else
		{
			// Float mode neither carries players nor couples the two axes.
			transform.localPosition = new Vector3(transform.localPosition.x + amount.x * FPStage.deltaTime, transform.localPosition.y + amount.y * FPStage.deltaTime, transform.localPosition.z);
			
			if ((amount.x > 0.0f && transform.localPosition.x >= start.x + distance.x) || 
				(amount.x < 0.0f && transform.localPosition.x <= start.x + distance.x))
			{
				transform.localPosition = new Vector3(transform.localPosition.x - distance.x, transform.localPosition.y, transform.localPosition.z);
			}

			if ((amount.y > 0.0f && transform.localPosition.y >= start.y + distance.y) || 
				(amount.y < 0.0f && transform.localPosition.y <= start.y + distance.y))
			{
				transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y - distance.y, transform.localPosition.z);
			}
		}
	}
}
