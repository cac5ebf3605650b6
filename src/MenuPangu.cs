/*
 * Runs an in-stage audio-log player. A root grid of options, unlocked by time capsules, leads to a
 * playback view where a character sprite fades in, speaks a voice clip with timed poses and lip
 * movement, and queues matching dialog lines. Update polls input, runs the current state delegate
 * and, outside autoPlay, holds the stage camera's look offset at 360. Confirm or cancel during
 * playback returns to the grid, while the Back option runs a 20-tick exit that destroys the menu
 * and restores pausing and stage music. With autoPlay set, log 4 plays at once and the menu
 * destroys itself 90 ticks after that log's fadeout time.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class MenuPangu : MonoBehaviour {
	public FPObjectState state;

	[Header("Prefabs")]
	public GameObject cursor;
	public GameObject logFolder;
	public GameObject playbackFolder;
	public GameObject capsuleFolder;
	public GameObject capsuleFolderHeader;
	public GameObject capsuleFolderFooter;

	[Header("Root Menu")]
	public MenuOption[] rootOptions;
	public MenuText optionName;

	[Header("Log Menu")]
	public GameObject[] logOptions;

	[Header("Playback Menu")]
	public bool autoPlay;
	
	public GameObject[] playbackOptions;
	public SpriteRenderer characterSprite;
	public FPDialogSprites characterTalkSprites;
	public SpriteRenderer floor;
	public Sprite[] talkSprites;
	private Animator characterAnimator;
	private string currentAnimationName;
	private float talkTimer;
	private int currentTalkSprite;

	[Header("Error Menu")]
	public GameObject errorExit;

	[Header("Sfx Settings")]
	public AudioClip vaError;
	public AudioClip sfxMove;
	public AudioClip sfxSelect;
	
	[Header("Dialog Settings")]
	public FPDialog dialogSystem;
	public PlayerDialog pfDialogBox;
	public FPMapDialog[] menuDialog;

	[Header("Audio Logs")]
	public FPAudioLog[] audioLogs;
	
	[Header("Debug")]
	public bool debugMode;
	public byte[] debugTimeCapsules;
	
	private int currentOption;
	private int playbackOption;
	/// <summary>
	/// Time capsule t unlocks root option t + 1, so capsules never unlock option 0.
	/// </summary>
	const int CAPSULE_OFFSET = 1;
	
	private PlayerDialog dialogBox;
	
	private bool isPlaying;
	private AudioSource voiceChannel;
	private int currentLog;
	private int logListOffset;
	private float animTimer;
	private bool fadeIn;
	/// <summary>
	/// Seconds of real time since the fade-in finished; line times and fadeoutTime are measured
	/// against it.
	/// </summary>
	private float voiceTimer;
	/// <summary>
	/// Shared by State_Exit and the autoPlay end countdown, both counted in FPStage.deltaTime
	/// ticks.
	/// </summary>
	private float endTimer;
	
	private void Start () {
		debugMode = false;
		if (debugMode) {
			FPSaveManager.timeCapsules = debugTimeCapsules;
		}
		
		// The voice clip plays on its own AudioSource on a child object, at the saved voice
		// volume.
		GameObject voiceChannelObject = new GameObject("PanguAudioSource");
		voiceChannelObject.transform.parent = this.gameObject.transform;
		voiceChannel = voiceChannelObject.AddComponent<AudioSource>();
		voiceChannel.volume = FPSaveManager.volumeVoices;
		voiceChannelObject.AddComponent<AudioCheck>();

		//Find character
		characterAnimator = characterSprite.GetComponent<Animator>();
		
		//Spawn dialog box
		dialogBox = Instantiate(pfDialogBox.gameObject).GetComponent<PlayerDialog>();
		
		//Freeze game and fade out music
		if (!autoPlay) {
			// Outside autoPlay, pausing stays blocked until State_Exit resets the request.
			FPStage.currentStage.SetRequestDisablePausing(this);
			FPAudio.FadeMusic();
		}

		// A positive capsule value unlocks its option; nothing here locks options again.
		for (int t = 0; t < FPSaveManager.timeCapsules.Length; t++) {
			if (FPSaveManager.timeCapsules[t] > 0) {
				rootOptions[t + CAPSULE_OFFSET].locked = false;
			}
		}
		
		SetLogName();
		state = State_Main;
	}
	
	private void Update () {
		if (FPStage.state != FPStageState.STATE_PAUSED) {
			FPStage.UpdateMenuInput();
		}
		
		if (FPStage.objectsRegistered && state != null) {
			state();
		}
		
		if (!autoPlay) {
			if (FPCamera.stageCamera.targetPlayer != null) {
				FPCamera.stageCamera.lookOffsetY = 360f;
			}
		}
	}

	private void State_Main () {
		if(autoPlay){
			// Runs once, since the state switches to playback on the same call.
			currentLog = 4;
			playbackFolder.SetActive(true);
			capsuleFolder.SetActive(false);
			PlayLog(currentLog);
			state = State_LogPlayback;
		}

		if (FPStage.menuInput.right && currentOption < rootOptions.Length - 1) {
			currentOption++;
			FPAudio.PlaySfx(sfxMove);
		} else if (FPStage.menuInput.left && currentOption > 0) {
			currentOption--;
			FPAudio.PlaySfx(sfxMove);
		} else if (FPStage.menuInput.down && currentOption < 11) {
			if (currentOption == 5) {
				currentOption += 6;
			} else {
				currentOption += 5;
			}
			FPAudio.PlaySfx(sfxMove);
		} else if (FPStage.menuInput.up && currentOption > 4) {
			if (currentOption == 10) {
				currentOption -= 6;
			} else {
				currentOption -= 5;
			}
			FPAudio.PlaySfx(sfxMove);
		}
		
		// Cancel on Back acts like confirm; cancel anywhere else first moves the cursor onto Back.
		if (FPStage.menuInput.confirm || (FPStage.menuInput.cancel && currentOption == rootOptions.Length - 1)) {
			if (currentOption == rootOptions.Length - 1) { //Back
				endTimer = 0f;
				state = State_Exit;
				FPAudio.PlaySfx(sfxSelect);
			} else {
				if (!rootOptions[currentOption].locked) {
					// The option index doubles as the audio-log and cutscene index.
					currentLog = currentOption;
					playbackFolder.SetActive(true);
					capsuleFolder.SetActive(false);
					PlayLog(currentLog);
					state = State_LogPlayback;
				}
			}
		}else if (FPStage.menuInput.cancel && currentOption != rootOptions.Length - 1) {
			currentOption = rootOptions.Length - 1;
		}
		
		//Update cursor position
		cursor.transform.position = new Vector3(transform.position.x + rootOptions[currentOption].start.x, transform.position.y + rootOptions[currentOption].start.y, cursor.transform.position.z);
		
		//Update option
		SetLogName();
		
		// Exactly one option is flagged as selected each frame.
		for (int t = 0; t < rootOptions.Length; t++) {
			if (t == currentOption) {
				rootOptions[t].selected = true;
			}else{
				rootOptions[t].selected = false;
			}
		}
	}
	
	private void State_LogPlayback () {
		//Fade in/out
		if (fadeIn) {
			if (animTimer < 1f) {
				// The fade-in rises 0.5 per second, taking about two seconds. The sine term adds a
				// flicker of up to 0.05 that dies out as animTimer nears 1.
				animTimer = Mathf.Min(animTimer + (0.5f * Time.deltaTime), 1f);
				float dissolve = animTimer + (Mathf.Sin((1 - animTimer) * (1 - animTimer) * 60) * 0.05f);
				characterSprite.color = new Color(1f, 1f, 1f, dissolve);
				floor.color = new Color(1f, 1f, 1f, dissolve);
				
				if (animTimer >= 1f) {
					if (audioLogs[currentLog].audio != null) {
						voiceChannel.clip = audioLogs[currentLog].audio;
						voiceChannel.loop = false;
						voiceChannel.Play();
					}

					for (int i = 1; i < dialogSystem.cutscenes[currentLog].dialogLines.Length; i++)
					{
						Dialog(currentLog, i);
					}
				}
			} else {
				characterSprite.color = new Color(1f, 1f, 1f, 1f);
				floor.color = new Color(1f, 1f, 1f, 1f);
				// voiceTimer advances only after the fade-in, so line times count from the start
				// of the voice clip.
				voiceTimer += Time.deltaTime;
			}
		} else {
			if (animTimer > 0f) {
				// The fade-out falls 1 per second. On reaching zero it sets menuInput.confirm,
				// which the input check below treats as a press outside autoPlay, returning to the
				// grid.
				animTimer = Mathf.Max(animTimer - (1f *  Time.deltaTime), 0f);
				float dissolve = animTimer + (Mathf.Sin((1 - animTimer) * (1 - animTimer) * 60) * 0.05f);
				characterSprite.color = new Color(1f, 1f, 1f, dissolve);
				floor.color = new Color(1f, 1f, 1f, dissolve);
				if (animTimer <= 0f) {
					FPStage.menuInput.confirm = true;
				}
			}else{
				characterSprite.color = new Color(1f, 1f, 1f, 0f);
				floor.color = new Color(1f, 1f, 1f, 0f);
			}
		}
		
		//Playback
		int nextLine = 0;
		for (int t = 0; t < audioLogs[currentLog].lines.Length; t++) {
			if (voiceTimer >= audioLogs[currentLog].lines[t].time) {
				nextLine = t;
			}
		}
		
		string nextAnimation = audioLogs[currentLog].lines[nextLine].pose;
		// A new pose re-enables the animator and sets talkTimer to -0.2, delaying lip movement by
		// 0.2 seconds.
		if (currentAnimationName != nextAnimation) {
			characterAnimator.enabled = true;
			characterAnimator.Play(nextAnimation);
			currentAnimationName = nextAnimation;
			talkTimer = -0.2f;
		}
		
		// A fadeoutTime of 0 turns off the automatic fade-out.
		if (voiceTimer >= audioLogs[currentLog].fadeoutTime && audioLogs[currentLog].fadeoutTime > 0f) {
			fadeIn = false;
			FPAudio.FadeMusic(0.005f);
			if(autoPlay){
				endTimer += FPStage.deltaTime;
				if (endTimer > 90f) {
					Destroy(this.gameObject);
				}
			}
		}

		//Get playback input
		if (!autoPlay) {
			if (FPStage.menuInput.confirm || FPStage.menuInput.cancel) {
				StopLog();
				if (dialogBox != null) { dialogBox.Close(); }
				capsuleFolder.SetActive(true);
				playbackFolder.SetActive(false);
				state = State_Main;
				playbackOption = 0;
				return;
			}
		}
		
		//Update elements
		cursor.transform.position = new Vector3(-9999, 0, cursor.transform.position.z);
		
		FPAudio.CheckVoiceLoudness(voiceChannel);
		if (talkTimer < 0) {
			talkTimer += Time.deltaTime;
		}
		
		if (talkTimer >= 0) {
			// Lip movement waits until the pose animation has played once through. The animator is
			// then disabled, leaving the sprite free to be set directly, and talkSprites is filled
			// from the dialog sprite set.
			if (characterAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1f) {
				if (characterAnimator.enabled) {
					talkSprites[0] = characterTalkSprites.talkSprite1;
					talkSprites[1] = characterTalkSprites.talkSprite2;
					talkSprites[2] = characterTalkSprites.talkSprite3;
					talkSprites[3] = characterTalkSprites.talkSprite4;
					
					characterAnimator.enabled = false;
				}
				
				if (FPAudio.voiceAmplitude >= 0.01f) {
					talkTimer += Time.deltaTime;
					if (talkTimer >= 0.1f) {
						talkTimer = 0f;
						// Adding between 1 and length-1 before wrapping always picks a different
						// sprite; with four sprites, 2 + 3 gives 1.
						currentTalkSprite = (currentTalkSprite + Random.Range(1, talkSprites.Length)) % talkSprites.Length;
						characterSprite.sprite = talkSprites[currentTalkSprite];
					}
				}else{
					// In silence the mouth rests on sprite 0, and talkTimer is set to 0.2, already
					// past 0.1, so the next loud frame swaps the sprite at once.
					talkTimer = 0.2f;
					characterSprite.sprite = talkSprites[0];
				}
			}
		}
	}
	
	private void State_CapsuleSelect () {
		
	}
	
	private void State_Exit () {
		endTimer += FPStage.deltaTime;
		// Counts 20 ticks from choosing Back before tearing down.
		if (endTimer > 20f) {
			//Finish - exit the menu so pausing is possible again
			Destroy(this.gameObject);
			FPStage.currentStage.ResetRequestDisablePausing(this);
			FPAudio.RestoreStageMusic(0f);
		}
	}
	
	/// <summary>
	/// Sets the footer text. For options beyond audioLogs, Back shows optionName paragraph 0 and
	/// others show paragraph 1; unlocked logs show their name and locked ones paragraph 1. A
	/// missing optionName or a too-short paragraph list gives an empty string.
	/// </summary>
	private void SetLogName () {
		if (capsuleFolderFooter != null) {
			if (currentOption < 0 || currentOption >= audioLogs.Length) {
				if (currentOption == rootOptions.Length - 1) {
					capsuleFolderFooter.GetComponent<SuperTextMesh>().text = (optionName != null && optionName.paragraph.Length > 0) ? optionName.paragraph[0] : string.Empty;
				}else{
					capsuleFolderFooter.GetComponent<SuperTextMesh>().text = (optionName != null && optionName.paragraph.Length > 1) ? optionName.paragraph[1] : string.Empty;
				}
			}else{
				if (!rootOptions[currentOption].locked) {
					capsuleFolderFooter.GetComponent<SuperTextMesh>().text = audioLogs[currentOption].name;
				}else{
					capsuleFolderFooter.GetComponent<SuperTextMesh>().text = (optionName != null && optionName.paragraph.Length > 1) ? optionName.paragraph[1] : string.Empty;
				}
			}
		}
	}
	
	/// <summary>
	/// Starts a log at alpha 0 with fadeIn set, so State_LogPlayback fades it in before the voice
	/// begins. Music changes only if the log has a clip of its own.
	/// </summary>
	private void PlayLog (int l) {
		isPlaying = true;
		if (audioLogs[l].music != null) {
			FPAudio.PlayMusic(audioLogs[l].music, 0f);
		}
		characterAnimator.Play(audioLogs[l].lines[0].pose);
		floor.sprite = audioLogs[l].floorSprite;
		animTimer = 0f;
		characterSprite.color = new Color(1f, 1f, 1f, animTimer);
		floor.color = new Color(1f, 1f, 1f, animTimer);
		fadeIn = true;
		voiceTimer = 0f;
	}
	
	/// <summary>
	/// Clearing currentAnimationName makes the next log's first pose count as a change and replay
	/// it; voiceAmplitude is zeroed and the music faded.
	/// </summary>
	private void StopLog () {
		voiceChannel.Stop();
		voiceChannel.clip = null;
		currentAnimationName = string.Empty;
		FPAudio.voiceAmplitude = 0f;
		FPAudio.FadeMusic(0.02f);
	}
	
	/// <summary>
	/// Queues one cutscene line; the speaker's name is the pfName paragraph at the line's character
	/// value.
	/// </summary>
	private void Dialog(int scene, int line)
	{
		string name = dialogBox.pfName.paragraph[(int)dialogSystem.cutscenes[scene].dialogLines[line].character];
		string text = dialogSystem.cutscenes[scene].dialogLines[line].text;
		Sprite portrait = dialogSystem.cutscenes[scene].dialogLines[line].portraitSprite;
		AudioClip clip = dialogSystem.cutscenes[scene].dialogLines[line].audio;
		float lengthOffset = dialogSystem.cutscenes[scene].dialogLines[line].lengthOffset;
		
		dialogBox.Queue(name, text, portrait, clip, lengthOffset);
	}
}
