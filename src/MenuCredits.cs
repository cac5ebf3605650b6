/*
 * Builds and runs the credits and final results screen. Start stacks an entry for each recorded
 * stage and arena challenge upward from startY. It raises this object by the same spacing, and its
 * final y becomes endY, where the camera stops. Start also fills in the totals, character art and
 * time capsules, starts the character's credit music, and saves. State_Default scrolls the camera
 * target toward endY, faster while a button is held. It moves the background with it and starts
 * each cast member's animation and voice as the camera passes. At the end it enables the exit
 * option. Confirm then leads through State_Exit, which wipes to the next cutscene or scene after a
 * short delay.
 */
using UnityEngine;
using System;

public class MenuCredits : MonoBehaviour {
	public FPObjectState state;
	
	public Sprite[] spriteStageIcon;
	public GameObject	pfStageEntry;
	public GameObject	pfArena;
	public GameObject	pfArenaEntry;
	public int[]		stageOrder;

	public float		stageSpacing = 200f;
	public float 		arenaSpacing = 100f;
	public int			arenaLocation = 11;
	public float		startY;

	private float		currentY;
	private float		endY;

	[Header("Final Results")]
	public SpriteRenderer	characterArt;
	public Sprite[]			characterSprites;
	public TextMesh			totalStageTime;
	public TextMesh			totalFileTime;
	public SpriteRenderer[]	timeCapsules;
	public Sprite[]			timeCapsuleSprites;
	private int				stageTimeAdd;

	public FPBaseObject[]	activateOnEnd;

	public MenuCursor	cursor;
	public MenuOption	option;

	[Header("Cast List")]
	public FPBaseObject[] 	cast;
	public float[]			castYOffset;
	public string[]			castStartAnimation;
	public string[]			castAnimation;
	public AudioClip[]		castVoice;
	public float[]			castVoiceDelay;
	private Animator[]		castAnimator;
	private int				currentCast;

	[Header("Scrolling")]
	public FPBaseObject 	cameraTarget;
	public ParentActivator	bgScroll;
	public float			bgScrollMaxY;
	private float			bgStartY;
	public float			maxY;
	public float 			normalSpeed;
	public float 			fastForwardSpeed;
	private float			accel;

	[Header("Menus")]
	public string nextScene;
	public string nextCutscene;

	[Header("Sfx Settings")]
	public AudioClip[]		bgmCredits;	
	private AudioSource voiceChannel;
	private float voiceDelay;
	private float 		genericTimer;
	private float		badgeTimer;

	[Header("Debug")]
	public bool debugMode;
	public FPCharacterID debugCharacter;
	public int[]		debugTimeRecord;
	public int[]		debugChallengeRecord;
	public byte[]		debugTimeRank;
	public byte[]		debugChallengeRank;
	public byte[]		debugTimeCapsules;

	void Start () {
		debugMode = false;
		if (FPSaveManager.gameMode == FPGameMode.ADVENTURE) {
			debugMode = false;
		}
		if (debugMode) {
			FPSaveManager.character = debugCharacter;
			FPSaveManager.timeRecord = debugTimeRecord;
			FPSaveManager.challengeRecord = debugChallengeRecord;
			FPSaveManager.timeRank = debugTimeRank;
			FPSaveManager.challengeRank = debugChallengeRank;
			FPSaveManager.timeCapsules = debugTimeCapsules;
		}

		// Records the background's starting y, which is used as the lower end of the scroll lerp.
		bgStartY = bgScroll.transform.position.y;

		// Holds one animator per cast member. An entry may be null, and null entries are skipped
		// both here and when the member is revealed.
		castAnimator = new Animator[cast.Length];
		for (int i = 0; i < cast.Length; i++) {
			castAnimator[i] = cast[i].GetComponent<Animator>();
			if (castAnimator[i] != null) castAnimator[i].Play(castStartAnimation[i]);
		}

		// Voice lines use their own child AudioSource at the saved voice volume. It does not play
		// on awake; clips are assigned when each cast member appears.
		GameObject newAudioSource = new GameObject(gameObject.name + " AudioSource");
		newAudioSource.transform.parent = gameObject.transform;
		voiceChannel = newAudioSource.AddComponent<AudioSource>();
		voiceChannel.clip = null;
		voiceChannel.playOnAwake = false;
		voiceChannel.volume = FPSaveManager.volumeVoices;

		// Only stages with a positive time record get an entry. The icon is indexed by the
		// position i in stageOrder, while the record data is indexed by stageOrder[i]. Each entry
		// advances both currentY and this object by stageSpacing.
		for (int i=0;i<stageOrder.Length;i++) {
			if (FPSaveManager.timeRecord[stageOrder[i]] > 0) {
				GameObject newEntry = Instantiate (pfStageEntry);
				newEntry.transform.position = new Vector3(newEntry.transform.position.x, startY + currentY, newEntry.transform.position.z);
				var icon = newEntry.transform.Find("icon").GetComponent<SpriteRenderer>();
				var name = newEntry.transform.Find("name").GetComponent<TextMesh>();
				var time = newEntry.transform.Find("time").GetComponent<TextMesh>();
				var rank = newEntry.transform.Find("rank").GetComponent<FPHudDigit>();

				icon.sprite = spriteStageIcon[i];
				name.text = FPSaveManager.GetStageName(stageOrder[i]);
				time.text = FPStage.TimeToString(FPSaveManager.timeRecord[stageOrder[i]]);
				// Shows rank minus one, floored at 0: a stored rank of 3 shows digit 2, and 0
				// shows 0.
				rank.SetDigitValue(Mathf.Max(FPSaveManager.timeRank[stageOrder[i]] - 1, 0));

				currentY += stageSpacing;
				transform.position += (Vector3.up * stageSpacing);

				stageTimeAdd += FPSaveManager.timeRecord[stageOrder[i]];
			}
		}

		GameObject arena = Instantiate (pfArena);
		arena.transform.position = new Vector3(arena.transform.position.x, startY + currentY, arena.transform.position.z);
		// The arena header advances the layout by stageSpacing - 24, which is 176 with the default
		// 200.
		currentY += stageSpacing - 24f;
		transform.position += (Vector3.up * (stageSpacing - 24f));

		// Checks challenge slots 1 to 19. Names are looked up with i-1, so slot 1 uses challenge
		// name 0.
		for (int i=1;i<20;i++) {
			if (FPSaveManager.challengeRecord[i] > 0) {
				GameObject newEntry = Instantiate (pfArenaEntry);
				newEntry.transform.position = new Vector3(newEntry.transform.position.x, startY + currentY, newEntry.transform.position.z);
				var name = newEntry.transform.Find("name").GetComponent<TextMesh>();
				var time = newEntry.transform.Find("time").GetComponent<TextMesh>();
				var rank = newEntry.transform.Find("rank").GetComponent<FPHudDigit>();
				name.text = FPSaveManager.GetChallengeName(i-1);
				time.text = FPStage.TimeToString(FPSaveManager.challengeRecord[i]);
				rank.SetDigitValue(Mathf.Max(FPSaveManager.challengeRank[i] - 1, 0));
				currentY += arenaSpacing;
				transform.position += (Vector3.up * arenaSpacing);
			}
		}

		// endY is this object's y after all the entries have raised it.
		endY = transform.position.y;

		totalStageTime.text = PlayTimeToString(stageTimeAdd);

		if (debugMode) {
			totalFileTime.text = FileTimeToString(stageTimeAdd + UnityEngine.Random.Range(160000, 200000));
		} else {
			totalFileTime.text = FileTimeToString(FPSaveManager.playTime);
		}

		characterArt.sprite = characterSprites[(int)FPSaveManager.character];

		for (int i=0;i<Mathf.Min(FPSaveManager.timeCapsules.Length, timeCapsules.Length);i++) {
			if (FPSaveManager.timeCapsules[i] > 0) timeCapsules[i].sprite = timeCapsuleSprites[i];
			else timeCapsules[i].sprite = null;
		}

		FPAudio.PlayMusic(bgmCredits[(int)FPSaveManager.character]);

		if (cameraTarget != null) {
			FPCamera.SetCameraTarget(cameraTarget.gameObject);
		}

		FPSaveManager.lastEventScene = null;
		if (!debugMode) FPSaveManager.SaveToFile (FPSaveManager.fileSlot);	//save

		state = new FPObjectState (State_Default);
	}

	/// <summary>
	/// t counts hundredths of a second: 360000 per hour, 6000 per minute and 100 per second. For
	/// example, 1234567 gives 3:25'45"67. Values of 359999900 or more return the capped string.
	/// </summary>
	public string PlayTimeToString(double t) {
		if (t >= 359999900) return ("999:59'59\"99+");
		return (""+(int)(t/360000) +":" + ((int)(t/6000)%60).ToString("00") +"'"+ ((int)(t/100)%60).ToString("00") +"\"" + ((int)(t)%100).ToString("00"));
	}

	/// <summary>
	/// t counts 60 units per second, and the leftover units are scaled to hundredths. For example,
	/// 216090 gives 1:00'01"50, since 30 leftover units times 100/60 makes 50.
	/// </summary>
	public string FileTimeToString(double t) {
		if (t >= 215999900) return ("999:59'59\"99+");
		return (""+(int)(t/216000) +":" + ((int)(t/3600)%60).ToString("00") +"'"+ ((int)(t/60)%60).ToString("00") +"\"" + ((int)(((t)%60))*(100f/60f)).ToString("00"));
	}
	
	void Update () {
		if (FPStage.state != FPStageState.STATE_PAUSED) FPStage.UpdateMenuInput ();
		
		if (FPStage.objectsRegistered && state != null) state ();
	}
	
	// State Functions
	void State_Default () {
		// The game-clear badge check runs once, on the frame badgeTimer first reaches 40.
		if (badgeTimer < 40f) {
			badgeTimer += FPStage.deltaTime;
			if (badgeTimer >= 40f) {
				FPSaveManager.GameClearBadgeCheck();
			}
		}
		if (cameraTarget != null) {
			if (cameraTarget.position.y > endY) {
				// accel starts at 0 and eases toward normalSpeed by 0.25 per unit of time. While
				// attack, jump, special or guard is held, it eases toward fastForwardSpeed by 0.1
				// instead.
				cameraTarget.position.y += accel * FPStage.deltaTime;
				if (FPStage.menuInput.attackHold || FPStage.menuInput.jumpHold || FPStage.menuInput.specialHold || FPStage.menuInput.guardHold) {
					accel = Mathf.Max(accel - 0.1f * FPStage.deltaTime, fastForwardSpeed);
				} else {
					accel = Mathf.Min(accel + 0.25f * FPStage.deltaTime, normalSpeed);
				}
				// On reaching endY the music fades, the end objects become always active, and the
				// option is selected, which is what lets confirm work.
				if (cameraTarget.position.y <= endY) {
					FPAudio.FadeMusic(0.005f);
					for (int i = 0; i < activateOnEnd.Length; i++) {
						activateOnEnd[i].activationMode = FPActivationMode.ALWAYS_ACTIVE;
					}
					option.selected = true;
				}
			} else {
				cameraTarget.position.y = endY;
			}
			// The background follows the ratio of camera y to endY. Mathf.Lerp clamps that ratio
			// to 0..1.
			bgScroll.position.y = Mathf.Lerp(bgStartY, bgScrollMaxY, cameraTarget.position.y / endY);

			// Reveals at most one cast member per frame, in array order. A member is revealed once
			// its y passes 40 units below the camera, shifted by its offset. The offset,
			// animation, voice and delay arrays are indexed alongside cast.
			if (currentCast < cast.Length && cast[currentCast].position.y > cameraTarget.position.y - 40f + castYOffset[currentCast]) {
				if (castAnimator[currentCast] != null) castAnimator[currentCast].Play(castAnimation[currentCast]);
				voiceChannel.clip = castVoice[currentCast];
				if (castVoiceDelay[currentCast] <= 0) {
					voiceChannel.Play();
				} else {
					voiceDelay = castVoiceDelay[currentCast];
				}
				currentCast++;
			}
			// A delayed voice counts down here. A later cast member with its own delay replaces
			// both the pending clip and the delay.
			if (voiceDelay > 0) {
				voiceDelay -= FPStage.deltaTime;
				if (voiceDelay <= 0) voiceChannel.Play();
			}
		}

		if (option.selected && FPStage.menuInput.confirm) {
			cursor.optionSelected = true;
			state = new FPObjectState (State_Exit);
			FPAudio.PlayMenuSfx (FPAudio.SFX_SELECT);
		}
	}

	/// <summary>
	/// Waits 30 units before wiping. With 13 or more collected time capsules, outside classic mode,
	/// the wipe goes to nextCutscene instead of nextScene.
	/// </summary>
	public void State_Exit() {
		genericTimer += FPStage.deltaTime;
		if (genericTimer > 30) {
			FPScreenTransition screenTransition = GameObject.Find("Screen Transition").GetComponent<FPScreenTransition>();
			screenTransition.transitionType = FPTransitionTypes.WIPE;
			screenTransition.transitionSpeed = 48;
			int count = 0;
			for (int i = 0; i < FPSaveManager.timeCapsules.Length; i++) {
				if (FPSaveManager.timeCapsules[i] > 0) count++;
			}				
			if (count >= 13 && FPSaveManager.gameMode != FPGameMode.CLASSIC) {
				screenTransition.sceneToLoad = nextCutscene;
			} else {
				screenTransition.sceneToLoad = nextScene;
			}
			FPSaveManager.menuToLoad = 4;
			screenTransition.SetTransitionColor (0f, 0f, 0f);
			screenTransition.BeginTransition();
			FPAudio.PlayMenuSfx(FPAudio.SFX_NEXT);
			state = new FPObjectState(State_Wait);
		}
	}

	/// <summary>
	/// Does nothing, so the transition started in State_Exit is never started again.
	/// </summary>
	public void State_Wait() {

	}
}
