/*
 * Rides with a hub NPC until that NPC starts talking, then jumps off as its own actor. Before
 * that, Update copies the parent's x, facing and scale each frame; once launched, gravity and
 * Process360Movement carry it, and on landing it either plays Default or hands its spot to
 * activateOnLanding and destroys itself.
 */
using UnityEngine;

public class FPHubNPCPartner : FPBaseObject
{
	public static int classID = -1;
	public FPObjectState state;
	
//	-------- EDITOR VARIABLES --------
	
	[Header ("Activation Settings")]
	
	public FPHubNPC parent;
	public float jumpSpeed;
	public FPHubNPC activateOnLanding;
	public RuntimeAnimatorController parentAnimator;
	
//	-------- PRIVATE VARIABLES --------
	
	private SpriteRenderer spriteRenderer;
	private Animator animator;
	private bool active;
	
//	-------- FUNCTIONS --------
	
	void Start () 
	{
		spriteRenderer = GetComponent<SpriteRenderer>();
		animator = GetComponent<Animator>();
		
		base.Start();
		
		classID = FPStage.RegisterObjectType(this, GetType());
		this.objectID = classID;
	}
	
	public override void ResetStaticVars ()
	{
		base.ResetStaticVars();
		
		classID = -1;
	}
	
	void Update ()
	{
		if (FPStage.state == FPStageState.STATE_PAUSED || parent == null)
			return;
		
		if (!active)
		{
			position.x = parent.position.x;
			direction = parent.direction;
			scale = parent.scale;
			
			// Fires once; afterwards only the landed or airborne branches run.
			if (parent.state == parent.State_Talk)
			{
				active = true;
				
				transform.parent = null;
				spriteRenderer.enabled = true;
				animator.enabled = true;
				animator.Play("Jump");
				velocity.y = 5.0f;
				// jumpSpeed is mirrored below using the facing just copied from the parent.
				velocity.x = jumpSpeed;
				
				if (direction == FPDirection.FACING_LEFT)
					velocity.x *= -1.0f;
				
				parent.idleTime = 180.0f;
				
				if (parentAnimator != null)
					parent.animator.runtimeAnimatorController = parentAnimator;
			}
		}
		else if (onGround)
		{
			groundVel = 0.0f;
			
			if (activateOnLanding != null)
			{
				activateOnLanding.direction = parent.direction;
				activateOnLanding.scale = parent.scale;
				activateOnLanding.position.x = position.x;
				activateOnLanding.activationMode = FPActivationMode.ALWAYS_ACTIVE;
				activateOnLanding.gameObject.SetActive(true);
				activateOnLanding.transform.parent = null;
				
				FPStage.DestroyStageObject(this);
			}
			else
				animator.Play("Default");
		}
		else
		{
			// Gravity of 0.25 per deltaTime unit, capped at -30: the launch speed of 5 stops
			// rising after 20 units.
			velocity.y = Mathf.Max(velocity.y - 0.25f * FPStage.deltaTime, -30.0f);
			Process360Movement();
		}
	}
}
