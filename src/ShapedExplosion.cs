using UnityEngine;

/// <summary>
/// One-shot explosion that is returned to the stage once its animation sets animationFinished.
/// </summary>
public class ShapedExplosion : FPBaseObject
{
	//=====================================

	public static int classID = -1;
		
	[HideInInspector] public bool animationFinished;
	
	Animator animator;
	public SpriteRenderer sprite;

    //=====================================

    void Start()
	{
		
		animator = GetComponent<Animator>();
		sprite = GetComponent<SpriteRenderer>();
		animationFinished = false;
		
		base.Start();

		classID = FPStage.RegisterObjectType(this, this.GetType(), 32);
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

		// Rewinds the clip for pooled reuse.
		animator.Play("Explosion", -1, 0.0f);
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
