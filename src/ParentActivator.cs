/*
 * Decides at load, from game mode, the chosen character and story flags, whether this stage object
 * stays active, is held permanently inactive or is removed from the stage. Start runs every check
 * in turn without stopping at the first failure, then registers the object type; DisableObject
 * picks between destroying and NEVER_ACTIVE.
 */
using UnityEngine;

public class ParentActivator : FPBaseObject 
{
	public static int	classID = -1;
	
//	-------- EDITOR VARIABLES --------
	
	[Header ("Character Activation")]
	
	public bool destroyIfUnqualified;
	/// <summary>
	/// When set, a failed story-flag check only makes the object inactive, even if
	/// destroyIfUnqualified is set; character and classic-mode checks are unaffected.
	/// </summary>
	public bool destroyForCharactersOnly;
	
	[Header ("Story Flag Settings")]
	public int requiredStoryFlag;
	public int disableAtStoryFlag;
	public int restoreAtStoryFlag;
	public bool disableInClassicMode;
	
	[Header ("Character Settings")]
	
	public bool lilac = true;
	public bool carol = true;
	public bool milla = true;
	public bool neera = true;
	
	void OnDrawGizmos ()
	{
		Gizmos.color = new Color(0.0f, 0.0f, 0.0f, 0.25f);
		Gizmos.DrawCube(transform.position, new Vector3(32.0f, 32.0f, 1.0f));
	}
	
	void Start () 
	{
        if (disableInClassicMode && FPSaveManager.gameMode == FPGameMode.CLASSIC)
        	DisableObject();
		
        if (FPSaveManager.character == FPCharacterID.LILAC && !lilac)
        	DisableObject();
		
        // Both CAROL and BIKECAROL use the carol setting.
        if (FPSaveManager.character == FPCharacterID.CAROL || FPSaveManager.character == FPCharacterID.BIKECAROL)
        {
        	if (!carol)
	        	DisableObject();
		}
		
        if (FPSaveManager.character == FPCharacterID.MILLA && !milla)
        	DisableObject();
        if (FPSaveManager.character == FPCharacterID.NEERA && !neera)
        	DisableObject();
		
        if (requiredStoryFlag > 0)
        {
            // Example: with requiredStoryFlag 12 unset and no restore flag set, the object is
            // disabled; a set restoreAtStoryFlag keeps it.
            if (FPSaveManager.storyFlag[requiredStoryFlag] <= 0)
            {
                bool valid = true;
                
                if (restoreAtStoryFlag > 0)
                {
                    if (FPSaveManager.storyFlag[restoreAtStoryFlag] > 0)
                        valid = false;
                }
				
                if (valid)
                {
                    if (destroyForCharactersOnly)
                        activationMode = FPActivationMode.NEVER_ACTIVE;
                    else
                    	DisableObject();
                }
            }
        }
		
        if (disableAtStoryFlag > 0)
        {
            // The reverse test: the object goes once this flag is set, again unless
            // restoreAtStoryFlag is also set.
            if (FPSaveManager.storyFlag[disableAtStoryFlag] > 0)
            {
                bool valid = true;
                
                if (restoreAtStoryFlag > 0)
                {
                    if (FPSaveManager.storyFlag[restoreAtStoryFlag] > 0)
                        valid = false;
                }
                
                if (valid)
                {
                    if (destroyForCharactersOnly)
                        activationMode = FPActivationMode.NEVER_ACTIVE;
                    else
                    	DisableObject();
                }
            }
        }
        
//        	ON START
		
		base.Start();
		
		classID = FPStage.RegisterObjectType(this, GetType());
		objectID = classID;
	}
	
	public override void ResetStaticVars ()
	{
		base.ResetStaticVars();
		
		classID = -1;
	}
	
	private void DisableObject ()
	{
		if (destroyIfUnqualified)
			FPStage.DestroyStageObject(this);
		else
			activationMode = FPActivationMode.NEVER_ACTIVE;
	}
	
	private void PlaySound ()
	{
	}
}
