/*
 * Plays an animated intro as a state machine that Update steps through once per frame. A logo
 * tinted through `logoZendeLio` fades in and out first. Then a character walks to a button, a
 * white line sweeps across and widens into the logo, and a falling swirl knocks the character away
 * and bounces. The full logo shines, slides off, and a fade hands over to `nextMenu`. A single
 * `timer` is reset at each state change, so each state's thresholds count from when it was
 * entered. `CancelOption` runs in the animated states and skips straight to the finished logo in
 * `STATE_DONE`.
 */
using UnityEngine;

public class MenuSplashScreen : MonoBehaviour
{
	public GameObject logoBase;
	public GameObject logoSwirl;
	public GameObject whiteLine;
	public GameObject logoCharacter;
	public GameObject logoShineBase;
	public GameObject logoShineEffect;
	public Animator characterAnimator;
	
	public Sprite logoFull;
	
	public SpriteRenderer logoZendeLio;
	
	[Header ("Audio")]
	public AudioClip sfxPushButton;
	public AudioClip sfxLogoAppear;
	public AudioClip vaHuh;
	public AudioClip vaScream;
	public AudioClip sfxKnockAway;
	public AudioClip sfxHeavyBounce;
	public AudioClip sfxShine;
	
	[Header ("Menus")]
	public GameObject nextMenu;
	public GameObject warningMenu;
	/// <summary>
	/// While this is non-null, `timer` stops advancing, and `STATE_WARNING` waits for it to return
	/// to null.
	/// </summary>
	GameObject targetMenu;
	AudioSource voiceChannel;
	/// <summary>
	/// Working copy of the character's local position. Update copies it to the transform before the
	/// switch, so a change made in a state shows on the following frame.
	/// </summary>
	Vector3 characterPosition;
	float timer;
	/// <summary>
	/// Starts above 30, so the ambient sparkles at the end of Update stay off until a state resets
	/// this to zero.
	/// </summary>
	float sparkleTimer = 99f;
	Vector3 logoVelocity;
	Vector3 characterVelocity;
	bool huhPlayed;
	
	/// <summary>
	/// `STATE_INIT` through `STATE_DONE` advance with `state++`, so their numeric order is the
	/// playback order, and inserting a value between them changes the sequence.
	/// </summary>
	const int STATE_WARNING = 0;
	const int STATE_INIT = 1;
	const int STATE_PUSH_BUTTON = 2;
	const int STATE_LOGO_APPEAR = 3;
	const int STATE_GO_TO_CENTER = 4;
	const int STATE_LOOK = 5;
	const int STATE_FLY = 6;
	const int STATE_DONE = 7;
	const int STATE_ZENDELIO = 8;
	
	int state;
	
	void Awake()
	{
		// The logo pieces stay hidden until the white line has widened or the intro is skipped.
		logoBase.GetComponent<SpriteRenderer>().enabled = false;
		logoSwirl.GetComponent<SpriteRenderer>().enabled = false;
		logoShineBase.GetComponent<SpriteRenderer>().enabled = false;
		
		logoShineEffect.gameObject.SetActive(false);
	}
	
	void Start()
	{
		characterPosition = logoCharacter.transform.localPosition;
		// Parks the swirl 1280 units above its placed spot. `STATE_LOOK` drops it 16 per step
		// until it reaches `logoBase`'s height, which takes 80 units of deltaTime.
		logoSwirl.transform.localPosition += new Vector3(0f,1280f,0f);
		
		GameObject obj = new GameObject("AudioSource");
		obj.transform.parent = gameObject.transform;
        voiceChannel = obj.AddComponent<AudioSource>();
		voiceChannel.volume = FPSaveManager.volumeSfx;
		
		// Playback starts at `STATE_ZENDELIO`, which hands over to `STATE_INIT` once `timer`
		// passes 300.
		state = STATE_ZENDELIO;
	}
	
	void Update()
	{
		if (FPStage.state != FPStageState.STATE_PAUSED) {FPStage.UpdateMenuInput();}
		if (targetMenu == null)
		{
			timer += FPStage.deltaTime;
		}
		logoCharacter.transform.localPosition = characterPosition;
		
		switch (state)
		{
			case STATE_WARNING:
				if (targetMenu == null)
				{
					state = STATE_ZENDELIO;
				}
			break;
			
			case STATE_INIT:
				characterAnimator.Play("Walking");
				// Walks 4 units per deltaTime unit until x reaches 88. From x = 0 that takes 22
				// units.
				characterPosition.x += 4f * FPStage.deltaTime;
				
				if (characterPosition.x >= 88f)
				{
					characterAnimator.Play("PushButton");
					timer = 0f;
					state ++;
				}
				
				CancelOption();
			break;
			case STATE_PUSH_BUTTON:
				if (timer > 135)
				{
					FPAudio.PlaySfx(sfxPushButton);
					timer = 0f;
					state ++;
				}
				
				CancelOption();
			break;
			case STATE_LOGO_APPEAR:
				if (whiteLine.transform.localPosition.x < 320f)
				{
					// Advances 16 per step, clamped at 320, so the sound below plays only on the
					// step that lands exactly on 320.
					whiteLine.transform.localPosition = new Vector3(Mathf.Min(whiteLine.transform.localPosition.x + 16f * FPStage.deltaTime, 320f), whiteLine.transform.localPosition.y, whiteLine.transform.localPosition.z);
					
					if (whiteLine.transform.localPosition.x >= 320f)
					{
						FPAudio.PlaySfx(sfxLogoAppear);
					}
					
					// Each step of the sweep drops a small sparkle 320 units ahead of the line's
					// x, jittered by up to 8 in each axis.
					Sparkle s = (Sparkle)FPStage.CreateStageObject(Sparkle.classID, whiteLine.transform.localPosition.x + 320f + UnityEngine.Random.Range(-8f,8f), whiteLine.transform.localPosition.y + UnityEngine.Random.Range(-8f,8f));
					s.spriteRenderer.sprite = null;
					s.animator.Play ("SparkleSmall");
				}
				else
				{
					// While the scale is below 10, the line grows 1.0 per step (0.2 plus 0.8) and
					// `timer` is held at zero. After that it grows 0.2 per step, and the fade and
					// the 35-unit exit count begin.
					whiteLine.transform.localScale += new Vector3(0f, 0.2f * FPStage.deltaTime, 0f);
					if (whiteLine.transform.localScale.y < 10)
					{
						whiteLine.transform.localScale += new Vector3(0f, 0.8f * FPStage.deltaTime, 0f);
						timer = 0f;
					}
					else
					{
						logoBase.GetComponent<SpriteRenderer>().enabled = true;
						logoSwirl.GetComponent<SpriteRenderer>().enabled = true;
						// The alpha falls by 0.03 per timer unit, for example 0.4 at timer 20, and
						// reaches zero near 33.3, just before the state ends at 35.
						whiteLine.GetComponent<SpriteRenderer>().color = new Color(1f,1f,1f, 1f - (timer * 0.03f));
						sparkleTimer = 0f;
					}
					
					if (timer > 35)
					{
						whiteLine.gameObject.SetActive(false);
						timer = 0f;
						state ++;
					}
				}
				
				CancelOption();
			break;
			case STATE_GO_TO_CENTER:
				// From 20 to 80 the character looks surprised and says "huh" once. After 80 it
				// walks 5 per step and is clamped at x = 304.
				if (timer > 80)
				{
					characterAnimator.Play("Walking");
					characterPosition.x += 5f * FPStage.deltaTime;
					
					if (characterPosition.x >= 304f)
					{
						characterPosition.x = 304f;
						characterAnimator.Play("Idle");
						timer = 0f;
						state ++;
					}
				}
				else if (timer > 20f)
				{
					characterAnimator.Play("Surprised");
					if (!huhPlayed)
					{
						huhPlayed = true;
						voiceChannel.PlayOneShot(vaHuh);
					}
				}
				
				CancelOption();
			break;
			case STATE_LOOK:
				if (timer > 60)
				{
					// huhPlayed was set in STATE_GO_TO_CENTER; clearing it here plays the scream once.
					if (huhPlayed)
					{
						huhPlayed = false;
						voiceChannel.PlayOneShot(vaScream);
					}
					characterAnimator.Play("Scream");
					logoSwirl.transform.localPosition += new Vector3(0f, -16f * FPStage.deltaTime, 0f);
					// The swirl spins -15 degrees per timer unit, and the same formula continues
					// in `STATE_FLY`.
					logoSwirl.transform.localRotation = Quaternion.Euler(0f,0f,timer * -15f);
					if (logoSwirl.transform.localPosition.y <= logoBase.transform.localPosition.y)
					{
						logoSwirl.transform.localPosition = new Vector3(logoSwirl.transform.localPosition.x, logoBase.transform.localPosition.y, logoSwirl.transform.localPosition.z);
						// On impact the swirl is launched upward at 12 and the character back and
						// up at (-8, 6). `STATE_FLY` then pulls both down, at 0.7 and 0.35 per
						// step.
						logoVelocity = new Vector3(0f,12f,0f);
						characterVelocity = new Vector3(-8f,6f,0f);
						characterAnimator.Play("Hit1");
						timer = 0f;
						state ++;
						
						FPAudio.PlaySfx(sfxKnockAway);
					}
				}
				else if (timer > 50f)
				{
					logoCharacter.transform.localScale = new Vector3(1f, 1f, 1f);
				}
				else if (timer > 20f)
				{
					logoCharacter.transform.localScale = new Vector3(-1f, 1f, 1f);
				}
				
				CancelOption();
			break;
			case STATE_FLY:
				logoSwirl.transform.localRotation = Quaternion.Euler(0f,0f,timer * -15f);
				logoSwirl.transform.localPosition += logoVelocity * FPStage.deltaTime;
				characterPosition += characterVelocity;
				
				logoVelocity.y -= 0.7f * FPStage.deltaTime;
				characterVelocity.y -= 0.35f * FPStage.deltaTime;
				
				// Landings are checked only while falling. Before timer 60 each landing reverses
				// with half the speed, for example 12 up, landing near -12, then 6 up. The first
				// landing after 60 swaps in the full logo and starts the shine.
				if (logoVelocity.y < 0)
				{
					if (logoSwirl.transform.localPosition.y <= logoBase.transform.localPosition.y)
					{
						if (timer > 60f)
						{
							logoBase.GetComponent<SpriteRenderer>().sprite = logoFull;
							logoSwirl.gameObject.SetActive(false);
							logoVelocity = new Vector3(0f,0f,0f);
							characterVelocity = new Vector3(0f,0f,0f);
							logoCharacter.gameObject.SetActive(false);
							logoShineBase.GetComponent<SpriteRenderer>().enabled = true;
							
							logoShineEffect.gameObject.SetActive(true);
							timer = 0f;
							sparkleTimer = 0f;
							state++;
							
							FPAudio.PlaySfx(sfxShine);
						}
						else
						{
							logoVelocity.y *= -0.5f;
							FPAudio.PlaySfx(sfxHeavyBounce);
						}
					}
				}
				
				CancelOption();
			break;
			case STATE_DONE:
				// The shine effect moves 24 per step until x reaches 1112, and nothing else
				// happens meanwhile. After that, the logo slides right once `timer` passes 80, and
				// the exit runs past 140; both counts run from entering the state.
				if (logoShineEffect.transform.localPosition.x < 1112)
				{
					logoShineEffect.transform.localPosition += new Vector3(24f * FPStage.deltaTime, 0f, 0f);
				}
				else if (timer > 140)
				{
					// An object named "Screen Transition" with an `FPScreenTransition` component
					// must exist in the scene.
					FPScreenTransition s = GameObject.Find ("Screen Transition").GetComponent<FPScreenTransition>();
		    		s.transitionType = FPTransitionTypes.FADE_IN;
					s.transitionSpeed = 0.05f;
					s.SetTransitionColor(0f,0f,0f);
					s.BeginTransition();
					Instantiate(nextMenu);
					Destroy(gameObject);
				}
				else if (timer > 80)
				{
					logoBase.transform.localPosition += new Vector3(24f * FPStage.deltaTime, 0f, 0f);
				}
			break;
			
			case STATE_ZENDELIO:
				if (timer < 240f)
				{
					// Red and green ramp up over 60 units and blue over 30, until timer 240.
					logoZendeLio.color = new Color (Mathf.Min(timer/60f,1f),Mathf.Min(timer/60f,1f),Mathf.Min(timer/30f,1f));
					
					if (FPStage.menuInput.confirm || FPStage.menuInput.jumpPress)
					{
						// Pressing confirm or jump skips ahead. For example, a press at timer 40
						// sets it to 260, so the next frame takes the fade-out branch with red and
						// green at about 0.67.
						timer = Mathf.Max(300f-timer, 180f);
					}
				}
				else
				{
					// Red and green fall over 240 to 300 and blue over 270 to 300, reaching black
					// as the state moves to `STATE_INIT`.
					logoZendeLio.color = new Color (1f - Mathf.Max((timer-240f)/60f, 0f),1f - Mathf.Max((timer-240f)/60f, 0),1f - Mathf.Max((timer-270f)/30f, 0));
				}
				
				if (timer > 300f)
				{
					state = STATE_INIT;
				}
			break;
			
		}
		
		if (sparkleTimer < 30)
		{
			sparkleTimer += FPStage.deltaTime;
			
			// Spawns sparkles on frames where `sparkleTimer` modulo 4 falls below 1, such as 0.5,
			// 4.5 and 8.5. They scatter up to 256 units sideways around x + 320 and 50 units
			// around y - 180.
			if (Mathf.Repeat(sparkleTimer, 4) < 1f)
			{
				FPStage.CreateStageObject(Sparkle.classID, transform.position.x + 320 + UnityEngine.Random.Range(-256f,256f), transform.position.y - 180 + UnityEngine.Random.Range(-50f,50f));
			}
		}
	}
	
	/// <summary>
	/// On confirm or jump, sets up the final logo layout of `STATE_DONE`. It zeroes `timer` so the
	/// shine sweep, slide and transition play from the start. `STATE_DONE` and `STATE_ZENDELIO` do
	/// not call this, so a press there does not trigger it.
	/// </summary>
	void CancelOption()
	{
		if (FPStage.menuInput.confirm || FPStage.menuInput.jumpPress)
		{
			whiteLine.gameObject.SetActive(false);
			logoBase.GetComponent<SpriteRenderer>().enabled = true;
			logoBase.GetComponent<SpriteRenderer>().sprite = logoFull;
			logoSwirl.gameObject.SetActive(false);
			logoVelocity = new Vector3(0f,0f,0f);
			characterVelocity = new Vector3(0f,0f,0f);
			logoCharacter.SetActive(false);
			logoCharacter.gameObject.SetActive(false);
			logoShineBase.GetComponent<SpriteRenderer>().enabled = true;
							
			logoShineEffect.gameObject.SetActive(true);
			timer = 0f;
			sparkleTimer = 0f;
			state = STATE_DONE;
			
			FPAudio.StopSfx();
		}
	}
}
