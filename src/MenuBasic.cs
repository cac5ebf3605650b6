using UnityEngine;

/// <summary>
/// Yes/no prompt before a mission. Confirm wipes to nextScene; cancel closes the prompt, which
/// hands control back to the world map.
/// </summary>
public class MenuBasic : MonoBehaviour
{
	[HideInInspector] public string nextScene;

	// Input is ignored for the first frames so the press that opened the prompt does not answer it.
	private float genericTimer = 10f;

	void Update()
	{
		if (FPStage.state != FPStageState.STATE_PAUSED)
		{
			FPStage.UpdateMenuInput(false);
		}

		if (!FPStage.objectsRegistered) return;

		if (genericTimer > 0f)
		{
			genericTimer -= FPStage.frame;
		}
		else if (FPStage.menuInput.confirm)
		{
			FPScreenTransition transition = GameObject.Find("Screen Transition").GetComponent<FPScreenTransition>();
			transition.transitionType = FPTransitionTypes.WIPE;
			transition.transitionSpeed = 48;
			transition.sceneToLoad = nextScene;
			transition.SetTransitionColor(0, 0, 0);
			transition.BeginTransition();
			FPAudio.FadeMusic(0.03f);
			FPAudio.PlayMenuSfx(FPAudio.SFX_SELECT);
			// Disabling stops Update, so the transition is begun only once.
			enabled = false;
		}
		else if (FPStage.menuInput.cancel)
		{
			FPAudio.PlayMenuSfx(FPAudio.SFX_NEXT);
			Destroy(gameObject);
		}
	}
}
