/*
 * Ends a tutorial stage through a state delegate that runs each frame once stage objects are
 * registered, starting in State_Main. When the barrier flag at clearFlag turns true, the player is
 * put into victory with per-character clear quotes. After a delay, a wipe transition loads a scene
 * picked by FPSaveManager.tutorialTarget, and State_Done then idles. Update also tracks a player
 * and hides the tutorial UI while paused.
 */
using UnityEngine;
using Rewired;

public class TutorialManager : MonoBehaviour
{
	public FPObjectState state;
					
	[Header("Prefabs")]
	public GameObject tutorialUI;
	public GameObject pfLabel;
	public FPHudDigit pfButtonIcon;
	public MenuText pfButtonIconText;
	public MenuText pfInstructionText;
	public GameObject pfCheckmark;
	FPPlayer targetPlayer;
	
	[Header("Tutorial Settings")]
	public bool noDamage;
	public int clearFlag = 0;
	public string nextScene;
	
	FPHudDigit[] pfButtonIcons;
	MenuText[] pfButtonIconLabel;
	/// <summary>
	/// Start creates twenty entries, so clearFlag must index within them; nothing in this class
	/// sets them true.
	/// </summary>
	[HideInInspector] public bool[] barrierFlags;
	
	GameObject[] checkmarks;
	float genericTimer;
	
	public AudioClip sfxClear;
	
	[Header("Clear Quotes")]
	public AudioClip[] vaClearLilac;
	public AudioClip[] vaClearCarol;
	public AudioClip[] vaClearMilla;
	public AudioClip[] vaClearNeera;

	void OnDrawGizmos ()
	{
		Gizmos.color = new Color(0.0f,0.0f,0.0f);
		Gizmos.DrawCube (transform.position, new Vector3(48, 48, 1));
	}
	
	void Start()
	{
		barrierFlags = new bool[20];
		state = State_Main;
	}
	
	void Update()
	{
		if (FPStage.objectsRegistered && state != null)
			state();
			
		// Find Player One
		if (targetPlayer == null)
		{
			FPBaseObject activeObject = null;
			// ForEach steps through every registered FPPlayer, and the loop keeps the last one it
			// yields.
			while(FPStage.ForEach(FPPlayer.classID, ref activeObject))
			{
				targetPlayer = (FPPlayer)activeObject;
			}
		}
		
		if (FPStage.state == FPStageState.STATE_PAUSED)
		{
			if (tutorialUI != null && tutorialUI.activeSelf == true)
			{
				tutorialUI.SetActive(false);
			}
		} else {
			if (tutorialUI != null && tutorialUI.activeSelf == false)
			{
				tutorialUI.SetActive(true);
			}
		}
	}
	
	
	private void State_Main()
	{
		// With noDamage, health is refilled while the player is in the hurt state.
		if (noDamage && targetPlayer != null && targetPlayer.state == targetPlayer.State_Hurt && targetPlayer.health < targetPlayer.healthMax)
			targetPlayer.health = targetPlayer.healthMax;
			
		if (barrierFlags[clearFlag] == true)
		{
			// This guard makes the victory setup, music fade and clear sound run only on the first
			// cleared frame.
			if (targetPlayer.state != targetPlayer.State_Victory)
			{
				// Upward speed is dropped: a y of 5 becomes 0, while a y of -3 stays.
				targetPlayer.velocity.y = Mathf.Min(targetPlayer.velocity.y, 0.0f);
				targetPlayer.state = targetPlayer.State_Victory;
				
				// We have to do this or else the victory loss will be based on the character we were using.
				switch (targetPlayer.characterID)
				{
					case FPCharacterID.LILAC:
						targetPlayer.vaClear = vaClearLilac;
						break;
					case FPCharacterID.CAROL:
						targetPlayer.vaClear = vaClearCarol;
						break;
					case FPCharacterID.MILLA:
						targetPlayer.vaClear = vaClearMilla;
						break;
					case FPCharacterID.NEERA:
						targetPlayer.vaClear = vaClearNeera;
						break;
				}
						
				FPAudio.FadeMusic ();
				FPAudio.PlaySfx (sfxClear);
			}
			
			genericTimer += FPStage.deltaTime;
			// The timer counts in FPStage.deltaTime units; with deltaTime 1, the transition starts
			// on the 181st cleared update.
			float timer = 180.0f;
			if (genericTimer > timer)
			{
				FPScreenTransition transition = GameObject.Find ("Screen Transition").GetComponent<FPScreenTransition> ();
				transition.transitionType = FPTransitionTypes.WIPE;
				transition.transitionSpeed = 48.0f;
				// A tutorialTarget outside 0 to 3 leaves sceneToLoad as the transition already had
				// it.
				switch (FPSaveManager.tutorialTarget)
				{
					// Next Scene
					case 0:
						transition.sceneToLoad = nextScene;
						break;
					// AdventureMenu
					case 1:
						transition.sceneToLoad = "AdventureMenu";
						break;
					// DragonValley
					case 2:
						transition.sceneToLoad = "DragonValley";
						break;
					// ClassicMenu
					case 3:
						transition.sceneToLoad = "ClassicMenu";
						break;
				}
				transition.SetTransitionColor(0.0f, 0.0f, 0.0f);
				transition.BeginTransition();
				FPAudio.PlayMenuSfx (FPAudio.SFX_NEXT);
				// Switching to the empty State_Done stops the timer and keeps the transition from
				// restarting.
				state = State_Done;
			}
		}
	}
	
	private void State_Done()
	{
		
	}
}
