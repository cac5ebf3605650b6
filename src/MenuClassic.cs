/*
 * Runs a classic-mode world map: tiles linked by up/down/left/right indexes, a cursor that walks
 * between revealed tiles, and menus opened from the tile it rests on. Start reads the save, hides
 * tiles that are not revealed, builds the button prompts and puts the camera and cursor on the
 * saved tile. Each frame Update reads menu input, runs the current state delegate, eases the
 * camera toward the cursor, and switches music and background for the current tile once swapTimer
 * has run down. States hand off by reassigning the state field, and they share currentTile,
 * genericTimer, movementTimer and targetMenu.
 */
using UnityEngine;

[System.Serializable]
public class MenuClassicTile
{
	/// <summary>
	/// Index into save arrays such as timeRecord; on hub tiles it is passed to GetHubName instead
	/// of GetStageName.
	/// </summary>
	public int stageID;
	/// <summary>
	/// When true, the header shows the hub name and "Hub", and confirm opens the menu as a HUB
	/// type. StageRevealCheck may also reveal neighbours from challengeRecord[4] rather than from a
	/// time record.
	/// </summary>
	public bool hub;   //intended as a shorthand for always using Check for Vinyl/Time

	public int up = -1, down = -1, left = -1, right = -1;     //index of connected tile on this map. -1 is nothing connecting on that side

	/// <summary>
	/// The icon's active flag also marks the tile as revealed: moving and the arrows only lead to
	/// tiles whose icon GameObject is active. The cursor and camera are placed on the icon's
	/// position.
	/// </summary>
	public SpriteRenderer icon;
	/// <summary>
	/// Shown while the cursor rests on this tile; Update cross-fades to it only when it differs
	/// from the one currently shown.
	/// </summary>
	public Transform background;
	public AudioClip bgm;

	/// <summary>
	/// When set, the tile's name and record stay hidden until the count reaches
	/// starCardRequirement, and UpdateIcons then turns the panel off.
	/// </summary>
	public SpriteRenderer lockedPanel = null;//for star cards
	
	/// <summary>
	/// Switches the unlock count from TotalStarCards to TotalLogs; the threshold is still
	/// starCardRequirement.
	/// </summary>
	public bool needsTimeCapsules = false;

	/// <summary>
	/// StageRevealCheck reveals this tile when the player stands on any listed tile and has cleared
	/// it.
	/// </summary>
	public int[] stageRequirement;  //index of prev stages you need to reveal this one
	public int starCardRequirement;       //# of star cards need to be found to display icon/info
	public MenuText starCardText = null;	//text that counts the progress on the star cards required
	/// <summary>
	/// -1 means there is no vinyl; otherwise musicTracks[hudVinylID + 1] tells whether it was
	/// collected.
	/// </summary>
	public int hudVinylID;
	/// <summary>
	/// FPPowerup.NONE empties the chest slot; otherwise the inventory entry at this enum value
	/// marks the item as collected.
	/// </summary>
	public FPPowerup hudChestItem;
}

/// <summary>
/// World map screen driven by a state delegate. Update runs the current state, then camera easing,
/// music and background swaps, and a one-time badge check. State_Intro leads to State_Capsule or
/// State_Default, and State_Default leads to State_StageReveal, State_Move or State_WaitForMenu.
/// </summary>
public class MenuClassic : MonoBehaviour
{
	/// <summary>
	/// Update calls this delegate each frame while stage objects are registered; a state moves on
	/// by assigning a different method here.
	/// </summary>
	public FPObjectState state;
	[Header("Map Settings")]
	public MenuClassicTile[] stages;
	public GameObject playerIcon;
	public Animator playerIconAnimator;
	public GameObject playerUpArrow, playerDownArrow, playerLeftArrow, playerRightArrow;
	/// <summary>
	/// Index into stages of the tile the cursor belongs to; State_Default changes it as soon as a
	/// direction is pressed, before the walk plays.
	/// </summary>
	int currentTile;
	Vector3 startPosition;
	Vector3 endPosition;
	/// <summary>
	/// Walk progress from 0 to 1, shared by State_Move and State_StageReveal and reset to 0 when
	/// either finishes.
	/// </summary>
	float movementTimer;
	/// <summary>
	/// The spawned menu; State_WaitForMenu returns to State_Default once it has been destroyed and
	/// compares equal to null.
	/// </summary>
	GameObject targetMenu;
	/// <summary>
	/// Distance covered per unit of deltaTime, so longer paths take longer to walk.
	/// </summary>
	public float playerWalkSpeed;

	public GameObject textHeader;
	public MenuText textLocation;
	public MenuText textRecord;

	//button display settings
	public MenuButtonGraphic pfButton;
	public MenuText pfText;
	public GameObject[] buttonIcons;

	/// <summary>
	/// Three slots: clear record or challenge, vinyl, chest item.
	/// </summary>
	public SpriteRenderer[] hudCollectibles;
	/// <summary>
	/// Pairs per slot: the even index is the not-collected look and the next odd index the
	/// collected one (0/1, 2/3, 4/5).
	/// </summary>
	public Sprite[] hudCollectibleSprites;

	[Header("Time Capsule Settings")]
	public int timecapsuleStage;
	/// <summary>
	/// Index into FPSaveManager.timeCapsules; a value of 0 or less lets the capsule appear, and
	/// State_Capsule stores 2 once it is collected.
	/// </summary>
	public int stageCapsuleID;
	public Transform stageCapsuleObject;
	public SpriteRenderer stageCapsuleFlash;
	public AudioClip sfxCapsuleAppear;
	public AudioClip sfxCapsuleGet;
	bool capsulePoofed = false;
	float capsuleStartY;
	float sparkleTimer;

	[Header("Menu Settings")]
	public MenuWorldMapConfirm menuConfirm;
	public MenuGlobalPause menuPause;
	public MenuClassicShopHub menuShop;
	public MenuReminder menuTimeCapsule;
	public ColorShifter fadeIn, fadeOut;

	[Header("Shop Settings")]
	public FPPowerup[] itemsForSale;
	public int[] itemCosts;
	public int[] starCardRequirements;
	public FPMusicTrack[] musicForSale;
	public int[] musicStarCardRequirements;

	[HideInInspector]
	public bool newMusic;  //used for multiple instances of music changes happening at once
	[HideInInspector]
	public float swapTimer = 0f;  //used to buffer and space out new music; if the player spams inputs this is key to preventing massive distortion
	/// <summary>
	/// lastBG is the background being faded away; it is switched off at the midpoint of the fade.
	/// </summary>
	Transform currentBG, lastBG;

	/// <summary>
	/// Shared by the intro delay, the capsule timeline and the hold after a reveal.
	/// </summary>
	float genericTimer;
	float particleTimer;

	[Header("Sfx Settings")]
	public AudioClip bgmClassic;
	public AudioClip bgmShop;
	public AudioClip sfxTrail;
	public AudioClip sfxStageReveal;

	MenuButtonGraphic[] buttons;
	public int tutorialID = 0;

	[Header("Debug")]
	public bool debugMode;
	public int debugLastMapLocation;
	public int[] debugTimeRecords;
	public bool[] debugStageReveal;
	public FPCharacterID character;
	/// <summary>
	/// True while the shop is open; it blocks the per-tile music swaps in Update and makes
	/// State_WaitForMenu restart bgmClassic when the shop closes.
	/// </summary>
	bool resetMusic;

	/// <summary>
	/// Counts up to 25 units of deltaTime after load; the badge checks in Update then run once.
	/// </summary>
	float badgeCheckTimer = 0f;

	private void Start()
	{
		debugMode = false;

		// Writes the current save to its slot before anything on the map changes.
		FPSaveManager.SaveToFile(FPSaveManager.fileSlot);

		if (debugMode)
		{
			FPSaveManager.timeRecord = debugTimeRecords;
			FPSaveManager.mapTileReveal = debugStageReveal;
			currentTile = debugLastMapLocation;
			FPSaveManager.character = character;
		}
		else
		{
			currentTile = FPSaveManager.lastMapLocation;
		}
		// The tutorial tile is marked revealed whatever the save holds.
		FPSaveManager.mapTileReveal[tutorialID] = true;

		// Tile 0 is never hidden here. From index 1 on, a tile keeps its icon only if it has at
		// least one requirement and its own mapTileReveal entry is set, so a tile with an empty
		// requirement list is hidden too.
		for (int i = 1; i < stages.Length; i++)
		{
			bool reveal = false;

			if (stages[i].stageRequirement.Length > 0)
			{
				for (int j = 0; j < stages[i].stageRequirement.Length; j++)
				{
					if (FPSaveManager.mapTileReveal[i])
						reveal = true;
				}
			}
			if(!reveal && stages[i].icon != null)
				stages[i].icon.gameObject.SetActive(false);
		}

		// One prompt per entry in buttonIcons, parented to it, placed on it and moved to this
		// object's layer. The first three are bound to jump, guard and attack, and any extra
		// prompts keep the prefab's input.
		buttons = new MenuButtonGraphic[buttonIcons.Length];

		for (int i = 0; i < buttons.Length; i++)
		{
			buttons[i] = Instantiate(pfButton);
			buttons[i].transform.parent = buttonIcons[i].transform;
			buttons[i].transform.position = buttonIcons[i].transform.position;
			buttons[i].gameObject.layer = gameObject.layer;
			switch (i)
			{
				case 0: buttons[i].input = WhichInput.JUMP; break;
				case 1: buttons[i].input = WhichInput.GUARD; break;
				case 2: buttons[i].input = WhichInput.ATTACK; break;
			}
		}

		state = State_Intro;

		FPSaveManager.gameMode = FPGameMode.CLASSIC;

		// The camera and cursor start exactly on the saved tile, so the easing in Update has no
		// gap to close.
		FPCamera.stageCamera.xpos = stages[currentTile].icon.transform.position.x;
		FPCamera.stageCamera.ypos = stages[currentTile].icon.transform.position.y;
		playerIcon.transform.position = stages[currentTile].icon.transform.position;

		// Only this tile's background is switched on here; later changes go through the
		// fadeOut/fadeIn pair in Update.
		currentBG = stages[currentTile].background;
		currentBG.gameObject.SetActive(true);
		FPSaveManager.BadgeOnlineSync();
	}

	private void Update()
	{
		// Menu input is read only when the game isn't paused and no spawned menu is open.
		if (FPStage.state != FPStageState.STATE_PAUSED && state != State_WaitForMenu)
			FPStage.UpdateMenuInput();

		if (FPStage.objectsRegistered && state != null)
			state();


		//camera tracking
		float smoothing = 10;
		// Each frame the camera closes 1/smoothing of its gap to the cursor. At frameScale 1, a
		// camera at x 0 with the cursor at x 100 moves to 10, then to 19. frameScale scales the
		// divisor.
		smoothing *= FPStage.frameScale;
		FPCamera.stageCamera.xpos = ((FPCamera.stageCamera.xpos * (smoothing - 1)) + playerIcon.transform.position.x) / smoothing;
		FPCamera.stageCamera.ypos = ((FPCamera.stageCamera.ypos * (smoothing - 1)) + playerIcon.transform.position.y) / smoothing;

		//bgm control
		bool lockedMap = false;
		// A tile whose requirement isn't met keeps the previous tile's music and background from
		// being swapped out.
		if (!stages[currentTile].needsTimeCapsules)
		{
			if (FPSaveManager.TotalStarCards() < stages[currentTile].starCardRequirement)
				lockedMap = true;
		}
		else
		{
			if (FPSaveManager.TotalLogs() < stages[currentTile].starCardRequirement)
				lockedMap = true;
		}

		// Swaps only happen once swapTimer has counted down; each new move restarts the wait.
		if (swapTimer <= 0)
		{
			if (!lockedMap)
			{
				// A changed track is faded out first; newMusic makes the block further down start
				// bgmClassic once the fade has ended.
				if (bgmClassic != stages[currentTile].bgm && !resetMusic)
				{
					FPAudio.FadeMusic();
					newMusic = true;
				}

				bgmClassic = stages[currentTile].bgm;

				// Activating fadeOut starts the background change; the actual swap waits until
				// fadeOut finishes below.
				if (currentBG != stages[currentTile].background)
				{
					fadeOut.gameObject.SetActive(true);
					lastBG = currentBG;
					currentBG = stages[currentTile].background;
				}
			}
		}
		else
			swapTimer -= FPStage.deltaTime;

		// At 360 the fade-out is complete: the old background goes off and the new one on, and
		// fadeIn takes over until it also reaches 360 and is switched off.
		if (fadeOut.timer >= 360)
		{
			if (lastBG != null)
				lastBG.gameObject.SetActive(false);
			currentBG.gameObject.SetActive(true);

			fadeOut.timer = 0;
			fadeOut.Restart();
			fadeOut.gameObject.SetActive(false);
			fadeIn.gameObject.SetActive(true);
		}
		if (fadeIn.timer >= 360)
		{
			fadeIn.timer = 0;
			fadeIn.Restart();
			fadeIn.gameObject.SetActive(false);
		}

		// The new track starts only after FadeMusic is done, and never while resetMusic is set or
		// during State_Capsule.
		if (FPAudio.GetCurrentMusic() != bgmClassic && !FPAudio.musicFading && !resetMusic && state != State_Capsule)
			if (newMusic)
			{
				print(newMusic);
				FPAudio.PlayMusic(bgmClassic);
				newMusic = false;
			}
		//badges
		if (badgeCheckTimer < 25)
		{
			// Once the timer crosses 25, the checks below run in that frame, and the outer test
			// keeps them from running again.
			badgeCheckTimer += FPStage.deltaTime;
			if (badgeCheckTimer >= 25)
			{
				//Unusual
				FPSaveManager.BadgeCheck(FPSaveManager.BADGE_CLASSICUNLOCK);
				FPSaveManager.BadgeCheck(FPSaveManager.BADGE_ALLCHARMS);
				FPSaveManager.BadgeCheck(FPSaveManager.BADGE_ALLITEMS);
				FPSaveManager.BadgeCheck(FPSaveManager.BADGE_ALLSTONES);
				FPSaveManager.BadgeCheck(FPSaveManager.BADGE_MUSIC);
				FPSaveManager.BadgeCheck(FPSaveManager.BADGE_CORDELIA);

				//Character
				switch(FPSaveManager.character)
				{
					// Only the badge for the active character is checked; BIKECAROL shares Carol's
					// badge.
					case FPCharacterID.LILAC:
						FPSaveManager.BadgeCheck(FPSaveManager.BADGE_LILACMASTER);
						break;
					case FPCharacterID.CAROL:
					case FPCharacterID.BIKECAROL:
						FPSaveManager.BadgeCheck(FPSaveManager.BADGE_CAROLMASTER);
						break;
					case FPCharacterID.MILLA:
						FPSaveManager.BadgeCheck(FPSaveManager.BADGE_MILLAMASTER);
						break;
					case FPCharacterID.NEERA:
						FPSaveManager.BadgeCheck(FPSaveManager.BADGE_NEERAMASTER);
						break;
				}

				FPSaveManager.BadgeCheck(FPSaveManager.BADGE_PERFECTION);
				FPSaveManager.BadgeCheck(FPSaveManager.BADGE_ARENABOSS);
				FPSaveManager.BadgeCheck(FPSaveManager.BADGE_ARENACHAMPION);
				FPSaveManager.BadgeCheck(FPSaveManager.BADGE_ARENALEGEND);

				// The game-clear badges are checked only when story flag 46 is positive.
				if (FPSaveManager.storyFlag[46] > 0)
				{
					FPSaveManager.GameClearBadgeCheck();
				}
			}
		}
	}

	void State_Intro()
	{
		// Waits 20 units of deltaTime, then either starts the capsule sequence or starts the
		// tile's music and moves to State_Default.
		genericTimer += FPStage.deltaTime;

		if (genericTimer >= 20)
		{
			// The capsule sequence plays only if the capsule hasn't been collected (value 0 or
			// less) and the stage at timecapsuleStage has a time record.
			if (FPSaveManager.timeCapsules[stageCapsuleID] <= 0 && FPSaveManager.timeRecord[stages[timecapsuleStage].stageID] > 0)
			{
				//poof
				genericTimer = 0;

				FPAudio.PlaySfx(sfxCapsuleAppear);

				state = State_Capsule;
				capsuleStartY = stageCapsuleObject.position.y;
			}
			else
			{
				bgmClassic = stages[currentTile].bgm;

				if(bgmClassic != null)
					FPAudio.PlayMusic(bgmClassic);

				genericTimer = 0;
				state = State_Default;
			}
		}

		// The header and icons are refreshed during the wait, so the map is already correct when
		// the intro ends.
		UpdateHeader();
		UpdateIcons();
	}

	void State_Capsule()
	{
		// The capsule eases vertically toward the camera's y by 1/30 of the gap per frame at
		// frameScale 1, so a gap of 60 shrinks to 58. Its x is pinned to the camera's x.
		float smoothing = 30;
		smoothing *= FPStage.frameScale;

		sparkleTimer += FPStage.deltaTime;

		float capsuleStartX = FPCamera.stageCamera.xpos;
		float capsuleY = (stageCapsuleObject.position.y * (smoothing - 1) + FPCamera.stageCamera.ypos) / smoothing;

		// Timeline in genericTimer: before 40, sparkles drift off the capsule; past 40, it bursts
		// and the flash grows and fades; at 70, the time capsule menu is spawned.
		if (genericTimer < 40 + 30)
		{
			// sparkleTimer is reduced by 10 rather than zeroed, so one sparkle spawns per 10 units
			// of deltaTime even when frames are uneven.
			if (genericTimer < 40 && sparkleTimer > 10)
			{
				Sparkle spark = (Sparkle)FPStage.CreateStageObject(Sparkle.classID, stageCapsuleObject.position.x, stageCapsuleObject.position.y);
				spark.velocity.x = Random.Range(-4, 4);
				spark.velocity.y = Random.Range(-2, 3);
				spark.decel = 0.1f;
				sparkleTimer -= 10;
			}

			// genericTimer only advances once capsuleY is no more than 2 below the camera's y, so
			// the timeline starts when the capsule has arrived.
			if (capsuleY >= FPCamera.stageCamera.ypos - 2)
			{
				genericTimer += FPStage.deltaTime;

				if (genericTimer > 40)
				{
					// Per unit of deltaTime the flash grows by 0.1 in scale and loses 0.1 in
					// alpha, so an alpha of 1 is gone after 10 units.
					float newScale = stageCapsuleFlash.transform.localScale.x + 0.1f * FPStage.deltaTime;
					Color c = stageCapsuleFlash.color;
					c.a = stageCapsuleFlash.color.a - 0.1f * FPStage.deltaTime;

					stageCapsuleFlash.transform.localScale = new Vector3(newScale, newScale, 1);
					stageCapsuleFlash.color = c;

					// capsulePoofed makes the burst, the hiding, the save-flag write and the file
					// save happen once. The stored value 2 also keeps State_Intro from replaying
					// the sequence.
					if(!capsulePoofed)
					{
						FPAudio.PlaySfx(sfxCapsuleGet);

						stageCapsuleFlash.transform.position = stageCapsuleObject.position;

						//stars
						for (int i = 0; i < 10; i++)
						{
							Sparkle spark = (Sparkle)FPStage.CreateStageObject(Sparkle.classID, stageCapsuleObject.position.x, stageCapsuleObject.position.y);
							spark.velocity.x = Random.Range(-6, 6);
							spark.velocity.y = Random.Range(-6, 6);
							spark.decel = 0.1f;
						}

						stageCapsuleObject.gameObject.SetActive(false);
						capsulePoofed = true;
						FPSaveManager.timeCapsules[stageCapsuleID] = 2;
						FPSaveManager.SaveToFile(FPSaveManager.fileSlot);
					}
				}
			}
		}
		else
		{
			// State_WaitForMenu returns to State_Default once this menu is gone.
			targetMenu = Instantiate(menuTimeCapsule.gameObject);

			state = State_WaitForMenu;
		}
		// The tilt in degrees equals the remaining vertical gap, so the capsule straightens as it
		// settles.
		float capsuleRotation = FPCamera.stageCamera.ypos - capsuleY;

		stageCapsuleObject.position = new Vector3(capsuleStartX, capsuleY);
		stageCapsuleObject.localEulerAngles = new Vector3(0f, 0f, capsuleRotation);
	}

	void State_Default()
	{
		// A pending reveal takes priority over input; the reveal walk starts from the current
		// tile's icon.
		int reveal = StageRevealCheck();

		if (reveal >= 0)
		{
			startPosition = stages[currentTile].icon.transform.position;
			state = State_StageReveal;
			FPAudio.PlaySfx(sfxTrail);
			return;
		}

		// The cursor is snapped back onto the tile on every idle frame.
		playerIcon.transform.position = stages[currentTile].icon.transform.position;

		//pop up location name
		UpdateHeader();

		// Tiles with a lockedPanel hide their name and record until the star card or log count
		// reaches starCardRequirement; tiles without one always show them.
		if (stages[currentTile].lockedPanel != null)
		{
			//Star Cards
			if (!stages[currentTile].needsTimeCapsules)
			{
				if (FPSaveManager.TotalStarCards() >= stages[currentTile].starCardRequirement)
				{
					textLocation.gameObject.SetActive(true);
					textRecord.gameObject.SetActive(true);
				}
				else
				{
					textLocation.gameObject.SetActive(false);
					textRecord.gameObject.SetActive(false);
				}
			}
			else //Time Capsules
			{
				if (FPSaveManager.TotalLogs() >= stages[currentTile].starCardRequirement)
				{
					textLocation.gameObject.SetActive(true);
					textRecord.gameObject.SetActive(true);
				}
				else
				{
					textLocation.gameObject.SetActive(false);
					textRecord.gameObject.SetActive(false);
				}
			}
		}
		else
		{
			textLocation.gameObject.SetActive(true);
			textRecord.gameObject.SetActive(true);
		}

		UpdateArrows();

		//input a direction to move to a neighboring stage
		bool moved = false;

		// Each direction is tested in order, and currentTile updates after each test, so pressing
		// up and right in one frame can chain two steps. Only neighbours with an active icon
		// count.
		if (FPStage.menuInput.up && stages[currentTile].up >= 0 && stages[stages[currentTile].up].icon.gameObject.activeSelf)
		{
			currentTile = stages[currentTile].up;
			moved = true;
		}
		if (FPStage.menuInput.down && stages[currentTile].down >= 0 && stages[stages[currentTile].down].icon.gameObject.activeSelf)
		{
			currentTile = stages[currentTile].down;
			moved = true;
		}
		if (FPStage.menuInput.left && stages[currentTile].left >= 0 && stages[stages[currentTile].left].icon.gameObject.activeSelf)
		{
			currentTile = stages[currentTile].left;
			moved = true;
		}
		if (FPStage.menuInput.right && stages[currentTile].right >= 0 && stages[stages[currentTile].right].icon.gameObject.activeSelf)
		{
			currentTile = stages[currentTile].right;
			moved = true;
		}

		if (moved)
		{
			// The walk goes straight from the cursor to the final tile; swapTimer holds music and
			// background swaps for 40 units after this move.
			startPosition = playerIcon.transform.position;
			endPosition = stages[currentTile].icon.transform.position;
			FPAudio.PlaySfx(FPAudio.SFX_MOVE);
			swapTimer = 40f;
			state = State_Move;
		}

		//openning menus
		//locked check
		bool lockedStage = false;
		// Same lock rule as the text above, but it applies to the tile just moved to if a move
		// happened this frame.
		if (!stages[currentTile].needsTimeCapsules)
		{
			if (FPSaveManager.TotalStarCards() < stages[currentTile].starCardRequirement)
				lockedStage = true;
		}
		else //capsule system
		{
			if (FPSaveManager.TotalLogs() < stages[currentTile].starCardRequirement)
				lockedStage = true;
		}

		// Menus are checked even on a frame that started a move, in the order pause or cancel,
		// then guard, then confirm. Opening one replaces State_Move with State_WaitForMenu.
		if (FPStage.menuInput.pause || FPStage.menuInput.cancel)
		{
			targetMenu = Instantiate(menuPause.gameObject);

			textHeader.SetActive(false);
			resetMusic = false;
			state = State_WaitForMenu;
			FPAudio.PlayMenuSfx(FPAudio.SFX_PAUSE);
		}
		else if (FPStage.menuInput.guardPress)
		{
			// The shop gets this map as its parent and switches to bgmShop at once; resetMusic
			// makes State_WaitForMenu restore bgmClassic after the shop closes.
			MenuClassicShopHub menu = Instantiate(menuShop);
			menu.parentMenu = this;
			targetMenu = menu.gameObject;

			textHeader.SetActive(false);
			FPSaveManager.lastMapLocation = currentTile;
			resetMusic = true;
			state = State_WaitForMenu;
			FPAudio.PlayMenuSfx(FPAudio.SFX_SELECT);
			FPAudio.musicFading = false;
			FPAudio.PlayMusic(bgmShop);
		}
		else if (FPStage.menuInput.confirm && !lockedStage)
		{
			// Only unlocked tiles open the confirm menu. It gets HUB or STAGE from the tile's hub
			// flag, the tile's stageID and the header's location text.
			MenuWorldMapConfirm selectedStage = Instantiate(menuConfirm);

			if (stages[currentTile].hub == true)
				selectedStage.selectedStageType = FPMapLocationType.HUB;
			else
				selectedStage.selectedStageType = FPMapLocationType.STAGE;

			selectedStage.selectedStageID = stages[currentTile].stageID;
			selectedStage.stageName.GetComponent<TextMesh>().text = textLocation.textMesh.text;
			selectedStage.classicMenu = this;

			targetMenu = selectedStage.gameObject;

			textHeader.SetActive(false);
			// lastMapLocation is saved before the shop and stage menus open, but not before the
			// pause menu.
			FPSaveManager.lastMapLocation = currentTile;
			resetMusic = false;
			state = State_WaitForMenu;

			FPAudio.PlayMenuSfx(FPAudio.SFX_SELECT);
		}

		UpdateIcons();
	}

	void UpdateHeader()
	{
		// Hub tiles show their name and "Hub". Only the hub with stageID 4 fills the first slot,
		// from challengeRecord[4]; the vinyl and chest slots stay empty.
		if (stages[currentTile].hub)
		{
			textLocation.textMesh.text = FPSaveManager.GetHubName(stages[currentTile].stageID);

			textRecord.textMesh.text = "Hub";

			if (stages[currentTile].stageID == 4)
			{
				if (FPSaveManager.challengeRecord[4] > 0)
					hudCollectibles[0].sprite = hudCollectibleSprites[1]; //Challenge Cleared
				else
					hudCollectibles[0].sprite = hudCollectibleSprites[0]; //Challenge Not Cleared
			}
			else
				hudCollectibles[0].sprite = null; //No collectible here

			hudCollectibles[1].sprite = null; //No vinyl here
			hudCollectibles[2].sprite = null; //No chest item here
		}
		else
		{
			// Stage tiles show the best time through TimeToString and mark the first slot cleared
			// when that record is above 0.
			textLocation.textMesh.text = FPSaveManager.GetStageName(stages[currentTile].stageID);
			textRecord.textMesh.text = FPStage.TimeToString(FPSaveManager.timeRecord[stages[currentTile].stageID]);

			//example of setting up the collectives HUD
			if (FPSaveManager.timeRecord[stages[currentTile].stageID] > 0) //Record Cleared Icon
				hudCollectibles[0].sprite = hudCollectibleSprites[1];
			else //Record not Cleared Icon
				hudCollectibles[0].sprite = hudCollectibleSprites[0];

			//Vinyl HUD
			if (stages[currentTile].hudVinylID > -1) //has a vinyl to get here
			{
				// For example, a hudVinylID of 3 reads musicTracks[4].
				if (FPSaveManager.musicTracks[stages[currentTile].hudVinylID + 1]) //+1 bcus of vinyl stereo
					hudCollectibles[1].sprite = hudCollectibleSprites[3];//Vinyl Collected
				else
					hudCollectibles[1].sprite = hudCollectibleSprites[2];//Vinyl not Collected
			}
			else
				hudCollectibles[1].sprite = null; //nothing to get in that level

			//Chest HUD
			if (stages[currentTile].hudChestItem != FPPowerup.NONE)
			{
				// The enum value also serves as the inventory index; a count above 0 shows the
				// collected chest sprite.
				if (FPSaveManager.inventory[(int)stages[currentTile].hudChestItem] > 0) //Chest item gotten
					hudCollectibles[2].sprite = hudCollectibleSprites[5];//chest item collected
				else
					hudCollectibles[2].sprite = hudCollectibleSprites[4];//chest item not collected
			}
			else
				hudCollectibles[2].sprite = null; //no chest item
		}
	}

	void UpdateIcons()
	{
		// Goes over every tile on each call. It refreshes the "have / need" counter (12 cards
		// against 20 shows "12 / 20") and turns a tile's lockedPanel off once the count meets its
		// requirement. Panels are only switched off here, never back on.
		for(int i = 0; i < stages.Length; i++)
		{
			//star cards
			if (stages[i].starCardText != null)
			{
				if (!stages[i].needsTimeCapsules)
					stages[i].starCardText.GetComponent<TextMesh>().text = FPSaveManager.TotalStarCards() + " / " + stages[i].starCardRequirement;
				else
					stages[i].starCardText.GetComponent<TextMesh>().text = FPSaveManager.TotalLogs() + " / " + stages[i].starCardRequirement;
			}


			if (stages[i].lockedPanel != null)
			{
				//Star Cards
				if (!stages[i].needsTimeCapsules)
				{
					if (FPSaveManager.TotalStarCards() >= stages[i].starCardRequirement)
					{
						if (stages[i].lockedPanel.gameObject.activeSelf)
							stages[i].lockedPanel.gameObject.SetActive(false);
					}
				}
				else//Time Capsules
				{
					if (FPSaveManager.TotalLogs() >= stages[i].starCardRequirement)
					{
						if (stages[i].lockedPanel.gameObject.activeSelf)
							stages[i].lockedPanel.gameObject.SetActive(false);
					}
				}
			}
		}
	}

	void UpdateArrows()
	{
		// An arrow shows only when that side links to a tile (index 0 or above) whose icon is
		// active, the same test State_Default uses for moving.
		if (stages[currentTile].up >= 0 && stages[stages[currentTile].up].icon.gameObject.activeSelf)
			playerUpArrow.SetActive(true);
		else
			playerUpArrow.SetActive(false);

		if (stages[currentTile].down >= 0 && stages[stages[currentTile].down].icon.gameObject.activeSelf)
			playerDownArrow.SetActive(true);
		else
			playerDownArrow.SetActive(false);

		if (stages[currentTile].left >= 0 && stages[stages[currentTile].left].icon.gameObject.activeSelf)
			playerLeftArrow.SetActive(true);
		else
			playerLeftArrow.SetActive(false);

		if (stages[currentTile].right >= 0 && stages[stages[currentTile].right].icon.gameObject.activeSelf)
			playerRightArrow.SetActive(true);
		else
			playerRightArrow.SetActive(false);
	}

	void State_Move()
	{
		Vector2 startPos = (Vector2)startPosition;
		Vector2 endPos = (Vector2)endPosition;

		float distance = Vector2.Distance(startPos, endPos);
		// fraction is progress per unit of deltaTime: a speed of 4 over a distance of 100 gives
		// 0.04, so the walk takes 25 units.
		float fraction = playerWalkSpeed / distance;

		// Clamped to the range 0 to 1 so the last step lands exactly on the tile instead of
		// overshooting.
		movementTimer = Mathf.Min(Mathf.Max(movementTimer + fraction * FPStage.deltaTime, 0), 1);

		float x = (startPos.x * (1 - movementTimer) + endPos.x * movementTimer);
		float y = (startPos.y * (1 - movementTimer) + endPos.y * movementTimer);
		float z = 0;

		playerIcon.transform.position = new Vector3(x, y, z);
		// Arriving resets movementTimer for the next walk and hands control back to State_Default,
		// which then checks for reveals.
		if (movementTimer >= 1)
		{
			movementTimer = 0;
			state = State_Default;
		}
	}

	/// <summary>
	/// Set by StageRevealCheck and read by State_StageReveal as the tile being revealed.
	/// </summary>
	int targetToReveal;
	int StageRevealCheck()
	{
		// Scans every tile for one that lists currentTile in stageRequirement and isn't revealed
		// yet. The last match in index order wins, so several waiting tiles are revealed one per
		// pass, highest index first.
		targetToReveal = -1;

		//go through all previous stages for a reveal condition
		for (int i = 0; i < stages.Length; i++)
		{
			if (stages[i].stageRequirement.Length > 0)
			{
				for (int j = 0; j < stages[i].stageRequirement.Length; j++)
				{
					int targetStage = stages[i].stageRequirement[j];

					// A hub qualifies once challengeRecord[4] is above 0; otherwise, hub or not,
					// the current tile's time record must be above 0. The method returns -1 when
					// nothing qualifies.
					if (targetStage == currentTile && !FPSaveManager.mapTileReveal[i])
					{
						//Hub Way
						if (stages[currentTile].hub && FPSaveManager.challengeRecord[4] > 0)
						{
							targetToReveal = i;
						}
						//Stage Way
						else if(FPSaveManager.timeRecord[stages[currentTile].stageID] > 0)
						{
							targetToReveal = i;
						}
					}
				}
			}
		}

		return targetToReveal;
	}

	void State_StageReveal()
	{
		// The cursor sits on the tile being revealed, while x and y trace the path from
		// startPosition to that tile and place the sparkles and the final pulse.
		playerIcon.transform.position = stages[targetToReveal].icon.transform.position;

		endPosition = playerIcon.transform.position;

		Vector2 startPos = (Vector2)startPosition;
		Vector2 endPos = (Vector2)endPosition;

		float distance = Vector2.Distance(startPos, endPos);
		float fraction = playerWalkSpeed / distance;

		movementTimer = Mathf.Min(Mathf.Max(movementTimer + fraction * FPStage.deltaTime, 0), 1);

		float x = (startPos.x * (1 - movementTimer) + endPos.x * movementTimer);
		float y = (startPos.y * (1 - movementTimer) + endPos.y * movementTimer);

		// Once the path is done, the reveal block runs only while genericTimer is exactly 0. The
		// state then holds for 40 units of deltaTime before returning to State_Default.
		if (movementTimer >= 1) //Step 3
		{
			playerIconAnimator.Play("Cursor1");
			if (genericTimer == 0)
			{
				stages[targetToReveal].icon.color = new Color(1f, 1f, 1f);
				if (stages[targetToReveal].lockedPanel != null)
				stages[targetToReveal].lockedPanel.color = new Color(1f, 1f, 1f);
			
				// Activating the icon and setting mapTileReveal makes the tile walkable and stops
				// StageRevealCheck from picking it again.
				stages[targetToReveal].icon.gameObject.SetActive(true);
				FPSaveManager.mapTileReveal[targetToReveal] = true;

				LinePulse pulse = (LinePulse)FPStage.CreateStageObject(LinePulse.classID, x, y);
				pulse.spawnCrystals = false;
				pulse.maxRadius = 360;
				pulse.line.startWidth = 8;
				pulse.line.endWidth = 8;
				FPAudio.PlaySfx(sfxStageReveal);
			}
			genericTimer += FPStage.deltaTime;

			if (genericTimer >= 40)
			{
				movementTimer = 0;
				genericTimer = 0;
				state = State_Default;
			}
		}
		else //Step 2
		{
			particleTimer += FPStage.deltaTime;

			// Subtracting 2 keeps one sparkle per 2 units of deltaTime along the path.
			if (particleTimer >= 2)
			{
				particleTimer -= 2;
				FPStage.CreateStageObject(Sparkle.classID, x, y);
			}

			playerIconAnimator.Play("Cursor2");
		}

		// The arrows stay hidden for the whole reveal.
		playerUpArrow.SetActive(false);
		playerDownArrow.SetActive(false);
		playerLeftArrow.SetActive(false);
		playerRightArrow.SetActive(false);
	}

	void State_WaitForMenu()
	{
		// Polls until the menu has been destroyed; the header then comes back and control returns
		// to State_Default.
		if (targetMenu == null)
		{
			textHeader.SetActive(true);
			state = State_Default;
			if (resetMusic)
			{
				FPAudio.PlayMusic(bgmClassic);
				resetMusic = false;
			}
		}
		playerUpArrow.SetActive(false);
		playerDownArrow.SetActive(false);
		playerLeftArrow.SetActive(false);
		playerRightArrow.SetActive(false);
	}
}
