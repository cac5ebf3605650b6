using UnityEngine;

/// <summary>
/// One-shot dust puff. Its animation sets animationFinished, and the next update returns it to the
/// stage.
/// </summary>
public class MovementDust : FPBaseObject
{
	//=====================================

	public static int classID = -1;
		
	[HideInInspector] public bool animationFinished;
	
	Animator animator;

	//=====================================
	
	void Start()
	{
		
		animator = GetComponent<Animator>();
		animationFinished = false;
		
		base.Start();

		classID = FPStage.RegisterObjectType(this, this.GetType(), 16);
		this.objectID = classID;
	}


   //==========
   // Reset static vars when game is ended.
   //==========

   public override void ResetStaticVars()
   {
      base.ResetStaticVars();

      classID = -1;
   }


	//==========
	// Just created selector calls this to set default vars.
	//==========
	
	public override void ObjectCreated()
	{
		animationFinished = false;
		activationMode = FPActivationMode.ALWAYS_ACTIVE;

		// Restarts from frame 0, because a reused object would otherwise resume the clip partway
		// through.
		animator.Play("MovementDust", -1, 0.0f);

	}

	//==========
	// Update is called once per frame.
	//==========
		
	void Update()
	{
		
		if (animationFinished)
		{
			FPStage.DestroyStageObject(this);
		}
	}
}
