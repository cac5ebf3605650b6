/*
 * Runs the title screen as a state machine. Start builds the start button, then either sets up the
 * logo intro in the full game or goes straight to waiting for input in demo mode. Every frame,
 * Update spawns sparkles, moves the background layers in circles, refreshes menu input and calls
 * the current state. State_Fade fades in and animates the logo. State_Main waits for confirm or
 * cancel while it tracks a directional input sequence. State_Go pulses the highlight, wipes to
 * black in the full game only, then spawns the next menu and destroys this object.
 */
using UnityEngine;
using Rewired;

public class MenuTitleScreen : MonoBehaviour
{
	/// <summary>
	/// Update calls the current state routine only once FPStage reports objects registered; each
	/// state moves on by assigning another method here.
	/// </summary>
	public FPObjectState state;

	[Header("Prefabs")]
	public MenuText pfText;
	public GameObject pfStartText;
	public MenuButtonGraphic pfButton;
	public float buttonXOffset;
	public GameObject highlight;
	public GameObject[] background;
	public SpriteRenderer screenFade;
	public SpriteRenderer screenFadeB;
	public GameObject sampleText;
	public GameObject[] logo;
	public TextMesh versionNum;

	[Header("Audio")]
	public AudioClip sfxStart;
	public AudioClip bgmMenu;
	public AudioClip bgmTitle;

	[Header("Next Menu")]
	public GameObject nextMenu;
	public GameObject demoMenu;
	public GameObject debugMenu;

	MenuButtonGraphic startButton;
	float genericTimer;
	/// <summary>
	/// Starts at 180 degrees, where cos is -1, so layer 0 begins 32 units right of bgStart and
	/// layers 1 and 2 begin at x -18 and -8.
	/// </summary>
	float bgOffset = 180.0f;

	float sparkleTimerA;
	float sparkleTimerB;

	int totalButtons;
	/// <summary>
	/// Six inputs (up, down, down, down, left, right) bring this to 6; confirming with up held then
	/// makes it 7, which unlocks a badge in State_Go.
	/// </summary>
	int debugStep;

	bool startFade;

	Vector3 bgStart;

	/// <summary>
	/// Indices into the logo array; the array order in the inspector must match these.
	/// </summary>
	const int LOGO_WINGS = 0;
	const int LOGO_WINGS_TOP = 1;
	const int LOGO_WINGS_L = 2;
	const int LOGO_WINGS_R = 3;
	const int LOGO_TWO = 4;
	const int LOGO_TWO_TOP = 5;
	const int LOGO_TWO_STENCIL = 6;

	// Use this for initialization
	void Start()
	{
		// Buttons
		startButton = Instantiate<MenuButtonGraphic>(pfButton);
		startButton.transform.parent = transform;
		startButton.transform.position = new Vector3 (pfStartText.transform.position.x + buttonXOffset, pfStartText.transform.position.y + 2, 0);
		startButton.input = WhichInput.PAUSE;

		// Background
		bgStart = background[0].transform.localPosition;

		// Version Number
		versionNum.text = Application.version;

		// BGM
		if (!FPSaveManager.demoMode)
		{
			FPAudio.PlayMusic(bgmTitle, 0);

			// Default Logo state
			logo[LOGO_WINGS].SetActive(false);
			logo[LOGO_WINGS_TOP].GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 1);

			logo[LOGO_WINGS_L].transform.localScale = new Vector3(0, 1, 1);
			logo[LOGO_WINGS_R].transform.localScale = new Vector3(0, 1, 1);

			logo[LOGO_TWO].SetActive(false);
			logo[LOGO_TWO_TOP].GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 1);
			// These start values must equal the Lerp start points in State_Fade, or the logo
			// pieces jump when their animation begins.
			logo[LOGO_TWO_STENCIL].transform.localPosition = new Vector3(88, -136, 1);

			// Menu version
			sampleText.SetActive(false);
			state = State_Fade;
		}
		else
		{
			background[0].SetActive(false);
			background[1].SetActive(false);
			background[2].SetActive(false);

			screenFade.gameObject.SetActive(false);
			screenFadeB.gameObject.SetActive(false);

			state = State_Main;
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
		// Sparkles
		sparkleTimerA += FPStage.deltaTime;
		sparkleTimerB += FPStage.deltaTime;
		// Each timer restarts at a random 0 to 10, so sparkles appear every 20 to 30 units of
		// FPStage.deltaTime for A and every 30 to 40 for B.
		if (sparkleTimerA > 30)
		{
			sparkleTimerA = Random.Range(0f,10f);
			Sparkle temp = (Sparkle)FPStage.CreateStageObject(Sparkle.classID, transform.position.x+320+Random.Range(-240f, 240f),transform.position.y-136+Random.Range(-30f,30f));
			temp.spriteRenderer.sprite = null;
			temp.animator.Play("SparkleSmall");
		}
		if (sparkleTimerB > 40)
		{
			sparkleTimerB = Random.Range(0f,10f);
			Sparkle temp = (Sparkle)FPStage.CreateStageObject(Sparkle.classID, transform.position.x+320+Random.Range(-50f, 50f),transform.position.y-136+Random.Range(-80f,30f));
			temp.spriteRenderer.sprite = null;
			temp.animator.Play("SparkleSmall");
		}

		// Background
		bgOffset += 0.2f * FPStage.deltaTime;

		// At 0.2 degrees per unit, one full circle takes 1800 units; the wrap keeps the angle
		// between 0 and 360.
		if (bgOffset >= 360.0f)
		{
			bgOffset -= 360.0f;
		}
		
		// Layer 0 circles bgStart at radius 32, opposite layers 1 and 2, which circle their local
		// origin at radii 18 and 8.
		background[0].transform.localPosition = bgStart + new Vector3(Mathf.Cos(Mathf.Deg2Rad * bgOffset) * -32, Mathf.Sin(Mathf.Deg2Rad * bgOffset) * -32, 0);
		background[1].transform.localPosition = new Vector3(Mathf.Cos(Mathf.Deg2Rad * bgOffset) * 18, Mathf.Sin(Mathf.Deg2Rad * bgOffset) * 18, 0);
		background[2].transform.localPosition = new Vector3(Mathf.Cos(Mathf.Deg2Rad * bgOffset) * 8, Mathf.Sin(Mathf.Deg2Rad * bgOffset) * 8, 0);

		// Stage update
		if (FPStage.state != FPStageState.STATE_PAUSED)
		{
			FPStage.UpdateMenuInput(false);
		}

		if (FPStage.objectsRegistered && state != null)
		{
			state();
		}
	}

	void State_Fade()
	{
		float scrTime = 3.25f;
		float logoTime = 4.5f;
		genericTimer += 0.03f * FPStage.frame;

		float brightness = genericTimer;
		// By timer: up to 1.0 screenFade brightens from black to white, up to 1.5 screenFadeB
		// brightens to 0.5, then screenFade is transparent by 2.5 and screenFadeB by 3.5.
		if (genericTimer <= 1.0f)
		{
			screenFade.color = new Color(brightness, brightness, brightness, 1);
		}
		else if (genericTimer <= 1.5f)
		{
			screenFadeB.color = new Color(brightness - 1, brightness - 1, brightness - 1, 1);
		}
		else
		{
			screenFade.color = new Color(1, 1, 1, 2.5f - brightness);
			screenFadeB.color = new Color(brightness - 1, brightness - 1, brightness - 1, 1.75f - brightness * 0.5f);
		}

		// Animation
		if (genericTimer >= scrTime)
		{
			// Maps a timer of 3.25 to 3.75 onto 0 to 1; at 3.5 it is 0.5, so the wing halves are
			// at half width.
			float time01 = Mathf.Min(genericTimer * 2 - (scrTime * 2), 1.0f);
			logo[LOGO_WINGS_L].transform.localScale = Vector3.Lerp(new Vector3(0, 1, 1), new Vector3(1, 1, 1), time01);
			logo[LOGO_WINGS_R].transform.localScale = Vector3.Lerp(new Vector3(0, 1, 1), new Vector3(1, 1, 1), time01);

			if (time01 >= 1.0f)
			{
				logo[LOGO_WINGS].SetActive(true);
			}

			// The overlay keeps full alpha until 3.75 and reaches zero at 4.75; the second logo
			// part follows the same pattern from 5.0 to 6.0.
			logo[LOGO_WINGS_TOP].GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 1-Mathf.Max(genericTimer - scrTime - 0.5f,0));
		}

		if (genericTimer >= logoTime)
		{
			float time01 = Mathf.Min(genericTimer * 2 - (logoTime * 2), 1.0f);
			logo[LOGO_TWO_STENCIL].transform.localPosition = Vector3.Lerp(new Vector3(88, -136, 1), new Vector3(0, -48, 1), time01);

			if (time01 >= 1.0f)
			{
				logo[LOGO_TWO].SetActive(true);
			}

			logo[LOGO_TWO_TOP].GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 1-Mathf.Max(genericTimer - logoTime - 0.5f,0));
		}

		if (genericTimer >= logoTime + 1.5f)
		{
			screenFade.gameObject.SetActive(false);

			genericTimer = 0;
			// genericTimer was reset just above because State_Go counts on the same field.
			state = State_Main;
		}
	}

	void State_Main()
	{
		if (!FPSaveManager.demoMode)
		{
			// After the first up, any press other than the expected direction sends the sequence
			// back to 0.
			switch (debugStep)
			{
				// Go up
				case 0:
				if (FPStage.menuInput.up)
				{
					debugStep++;
				}
				break;

				case 1:
				case 2:
				case 3:
				// Go down
				if (FPStage.menuInput.up)
				{
					debugStep = 0;
				}
				if (FPStage.menuInput.down)
				{
					debugStep++;
				}
				// Left or right instantly moves to needing to start the whole thing

				if (FPStage.menuInput.left)
				{
					debugStep = 0;
				}
				if (FPStage.menuInput.right)
				{
					debugStep = 0;
				}

				break;

				case 4:
				// Go left
				if (FPStage.menuInput.up)
				{
					debugStep = 0;
				}
				if (FPStage.menuInput.down)
				{
					debugStep = 0;
				}

				if (FPStage.menuInput.left)
				{
					debugStep++;
				}
				if (FPStage.menuInput.right)
				{
					debugStep = 0;
				}

				break;


				case 5:
				// Go right
				if (FPStage.menuInput.up)
				{
					debugStep = 0;
				}
				if (FPStage.menuInput.down)
				{
					debugStep = 0;
				}

				if (FPStage.menuInput.left)
				{
					debugStep = 0;
				}
				if (FPStage.menuInput.right)
				{
					debugStep++;
					// No case handles 6, so once the sequence is complete, further direction
					// presses leave it at 6.
					FPAudio.PlaySfx(FPAudio.SFX_CHECKPOINT);
				}

				break;
			}
		}

		if (FPStage.menuInput.confirm || FPStage.menuInput.cancel)
		{
			if (FPStage.menuInput.upHold && debugStep == 6)
			{
				debugStep++;
			}

			FPAudio.PlaySfx(sfxStart);
			FPAudio.FadeMusic();
			state = State_Go;
			genericTimer = 0;

			if (!FPSaveManager.demoMode)
			{
				// In the full game the timer starts at -40, so the wipe begins 60 units after the
				// press and the next menu appears after 100. Demo mode waits only 60 units and has
				// no wipe.
				genericTimer -= 40.0f;
			}
		}
	}

	void State_Go()
	{
		genericTimer += FPStage.deltaTime;

		// Fade out on full game
		if (!FPSaveManager.demoMode && !startFade && genericTimer >= 20)
		{
			// Needs a scene object named exactly "Screen Transition" that has an
			// FPScreenTransition; startFade keeps the wipe from starting again on later frames.
			FPScreenTransition screenTransition = GameObject.Find("Screen Transition").GetComponent<FPScreenTransition>();
			screenTransition.transitionType = FPTransitionTypes.LOCAL_WIPE;
			screenTransition.transitionSpeed = 32;
			screenTransition.SetTransitionColor(0.0f, 0.0f, 0.0f);
			screenTransition.BeginTransition();

			startFade = true;
		}

		if (genericTimer > 60)
		{
			// Debug menu input
			if (debugStep > 6)
			{
				FPSaveManager.ForceBadgeUnlock(FPSaveManager.BADGE_CLASSICUNLOCK);
			}

			Instantiate(nextMenu);
			FPAudio.PlayMusic(bgmMenu, 0);
			Destroy(gameObject);
		}
		else
		{
			// Alpha swings between 0 and 1, completing one cycle every 3 units of genericTimer
			// (120 degrees per unit).
			highlight.GetComponent<SpriteRenderer>().color = new Color(0, 0.9f, 1, 0.5f + Mathf.Sin(Mathf.Deg2Rad * genericTimer * 120) * 0.5f);
		}
	}
}
