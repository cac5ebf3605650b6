/*
 * Runs the continue screen shown after losing all lives, as a small state machine that Update
 * calls each frame. Start adds the stage's crystals to the saved total and derives the continue
 * price from it. State_Main moves a four-row cursor, locks or hides the continue row, and acts on
 * confirm: punch the bag, pay to continue, restart the stage, or quit to the menu for the current
 * game mode. State_Punch animates the glove and can add crystals to moneyPool, which Update's
 * on-screen tally follows. State_Transition waits for that tally to settle, then wipes to
 * sceneToLoad or, for "MainMenu", slides away and spawns the main menu.
 */
using UnityEngine;
using System;
using Rewired;

public class MenuContinue : MonoBehaviour {
	public FPObjectState	state;

	[Header("Prefabs")]
	public MenuCursor 	cursor;
	public MenuOption[]	menuOptions;
	public MenuText		pfTotalCrystals;
	public GameObject	pfPriceTag;
	public TextMesh		priceDigit;
	public MenuText[]	pfText;
	public Sprite		lockSprite;

	[Header("Prices")]
	public int	priceRestart;

	[Header("Punching Bag")]
	public GameObject 		pfBagBase;
	public GameObject[] 	pfBagChain;
	public GameObject	 	pfBag;
	public Sprite[] 		bagSprites;
	public float			bagYOffset;
	public int				crystalsToCollect;
	public AudioClip		sfxCrystal;

	private float			swingPosition;
	private float			swingIntensity;
	private int				punchGloveState;
	private float			punchGloveOffset;
	private float			crystalTimer;
	private int				crystalsCollected;

	[Header("Stage Continue")]
	public string 		sceneToLoad;
	public GameObject 	mainMenu;
	private int 		menuSelection;
	private int 		buttonCount;
	private float		genericTimer;
	private float 		flashTimer;
	
	private int 			displayedCrystals;
	private int 			tallyTimer;
	private int 			moneyPool;
	private int 			price;

	/// <summary>
	/// Only "ProtoPincer" changes the bag, to bagSprites[1]; any other name keeps the sprite
	/// already set.
	/// </summary>
	public void SetBagGraphic(string bossName) {
		var bag = pfBag.GetComponent<SpriteRenderer>();
		switch (bossName) {
			case "ProtoPincer": bag.sprite = bagSprites[1];	break;
		}
	}

	void Start () {
		// Moves the stage's crystals into the saved total and zeroes the stage count so they are
		// not added a second time.
		FPSaveManager.totalCrystals += FPSaveManager.stageTotalCrystals;
		FPSaveManager.stageTotalCrystals = 0;

		moneyPool = FPSaveManager.totalCrystals;
		// Integer division rounds down to a multiple of 200 and halves it. For example, 1050
		// crystals gives 1050/200 = 5, then 5*100 = 500, which is then clamped between 100 and
		// priceRestart.
		price = Mathf.Clamp(moneyPool / 200 * 100, 100, priceRestart);
		// With assist continue the price drops to a tenth, truncated, so 500 becomes 50.
		if (FPSaveManager.assistContinue == 1) price = (int)(price * 0.1f);
		priceDigit.text = ""+price;
		if (FPSaveManager.gameMode == FPGameMode.CLASSIC) {
			// In classic mode the last option's label is replaced by the second paragraph of its
			// MenuText.
			menuOptions[menuOptions.Length-1].GetComponentInChildren<TextMesh>().text = menuOptions[menuOptions.Length-1].GetComponentInChildren<MenuText>().paragraph[1];
		}



		buttonCount = menuOptions.Length;
		// The cursor starts on row 1, the continue row. If State_Main hides that row, its first
		// frame moves the selection to row 2.
		menuSelection = 1;

		SetBagGraphic(FPSaveManager.previousBoss);

		state = new FPObjectState(State_Main);
	}
	
	// State Reset Functions
	public void ResetMenuPosition () {
		// Puts every option back at its stored start x and y, keeping each option's current z.
		for (int i = 0; i < buttonCount; i++) {
			float posX = menuOptions[i].start.x;
			float posY = menuOptions[i].start.y;
			float posZ = menuOptions[i].transform.position.z;
			menuOptions[i].transform.position = new Vector3 (posX, posY, posZ);
		}
	}
	
	// State Update Functions
	void UpdateMenuPosition () {
		for (int i = 0; i < buttonCount; i++) {
			if (i == menuSelection) {
				// The cursor sits 32 units left of the selected option. The selected flags mark
				// the chosen row and clear all the others.
				cursor.transform.position = new Vector3 (menuOptions[i].transform.position.x - 32.0f, menuOptions[i].transform.position.y, menuOptions[i].transform.position.z);
				menuOptions[i].selected = true;
			} else {
				menuOptions[i].selected = false;
			}
		}
	}

	/// <summary>
	/// Chain link i hangs 8*i units from the pivot along the current swing angle, shifted by
	/// bagYOffset. At swing 0, link 3 sits at (0, bagYOffset - 24). The step below then integrates
	/// the swing.
	/// </summary>
	void UpdatePunchingBag() {
		for (int i = 0; i < pfBagChain.Length; i++) {
			float posX = Mathf.Sin(swingPosition * Mathf.Deg2Rad) * (i * -8);
			float posY = Mathf.Cos(swingPosition * Mathf.Deg2Rad) * (i * -8) + bagYOffset;
			float posZ = pfBagChain[i].transform.localPosition.z;
			pfBagChain[i].transform.localPosition = new Vector3(posX, posY, posZ);
		}
		{
			// The bag reuses the last link's index, so it hangs exactly where the final link is
			// and tilts by the negative swing angle.
			int i = pfBagChain.Length - 1;
			float posX = Mathf.Sin(swingPosition * Mathf.Deg2Rad) * (i * -8);
			float posY = Mathf.Cos(swingPosition * Mathf.Deg2Rad) * (i * -8)  + bagYOffset;
			float posZ = pfBag.transform.localPosition.z;
			pfBag.transform.localPosition = new Vector3(posX, posY, posZ);
			pfBag.transform.rotation = Quaternion.Euler (0, 0, -swingPosition);
		}
		swingPosition += swingIntensity * FPStage.deltaTime;
		// Beyond ±0.5 degrees, intensity is pushed back toward the centre by 1 per unit of time
		// and damped by 0.95 on each call. Inside that band it is halved, and the position snaps
		// to 0 once intensity reaches exactly zero.
		if (swingPosition < -0.5f) {
			swingIntensity = swingIntensity + (1.0f * FPStage.deltaTime);
			swingIntensity = swingIntensity * 0.95f;
		} else if (swingPosition > 0.5f) {
			swingIntensity = swingIntensity - (1.0f * FPStage.deltaTime);
			swingIntensity = swingIntensity * 0.95f;
		} else {
			swingIntensity = swingIntensity * 0.5f;
			if (swingIntensity == 0) swingPosition = 0;
		}

		// Keeps the angle below 180 by wrapping it into the negative range.
		if (swingPosition >= 180) swingPosition -= 360;

		// A negative swing feeds crystalTimer in proportion to the angle. For example, a swing of
		// -20 with deltaTime 1 adds 10, which moves State_Punch closer to a crystal payout.
		if (swingPosition < 0) crystalTimer -= swingPosition * 0.5f * FPStage.deltaTime;
	}
	
	void Update () {
		// Menu input is refreshed only while the stage is not paused.
		if (FPStage.state != FPStageState.STATE_PAUSED) FPStage.UpdateMenuInput ();

		if (FPStage.objectsRegistered && state != null) state ();

		if (pfTotalCrystals != null) {
			// A rising pool snaps the display up at once. A falling pool ticks down by a twentieth
			// of the gap, at least 1: showing 1000 against a pool of 500 drops to 975. The tally
			// sound plays each time the ticks add up to more than 5.
			if (displayedCrystals < moneyPool) 		displayedCrystals = moneyPool;
			else if (displayedCrystals > moneyPool) 	{
				int gap = Mathf.Max((displayedCrystals - moneyPool)/20, 1);
				displayedCrystals = Mathf.Max(displayedCrystals - gap, moneyPool);
				tallyTimer += gap;
				if (tallyTimer > 5) {
					tallyTimer = 0;
					FPAudio.PlaySfx(FPAudio.SFX_TALLY);
				}
			}
			pfTotalCrystals.GetComponent<TextMesh>().text = ""+displayedCrystals;
		}

		// A failed continue sets flashTimer, and the price tag uses the hit material until the
		// timer runs out. It then gets the default material back.
		if (pfPriceTag != null && flashTimer > 0) {
			pfPriceTag.GetComponent<Renderer>().material = FPResources.material[FPResources.MATERIAL_PLAYERHIT2];
			flashTimer-=FPStage.deltaTime;
			if (flashTimer <= 0) pfPriceTag.GetComponent<Renderer>().material = FPResources.material[FPResources.MATERIAL_DEFAULT];
		}
	}
	
	// State Functions
	void State_Main () {
		// Rows 0 to 3 wrap around: pressing up on row 0 gives -1 + 4 = 3.
		int menuScrollMin = 0;
		int menuScrollMax = 3;

		int menuScrollLength = menuScrollMax - menuScrollMin + 1;

		if (FPStage.menuInput.up) {
			menuSelection--;
			if (menuSelection < menuScrollMin) menuSelection += menuScrollLength;
			FPAudio.PlayMenuSfx(FPAudio.SFX_MOVE);
		} else if (FPStage.menuInput.down) {
			menuSelection++;
			if (menuSelection > menuScrollMax) menuSelection -= menuScrollLength;
			FPAudio.PlayMenuSfx(FPAudio.SFX_MOVE);
		}
		// The lock is checked again every frame because punching the bag can raise moneyPool above
		// the price.
		if (moneyPool < price) {
			menuOptions[1].locked = true;
		} else {
			menuOptions[1].locked = false;
		}
		// With no active checkpoint, or one at x <= 0, the continue row is hidden. The cursor then
		// skips past row 1 in its direction of travel: to 0 when up was pressed, and to 2
		// otherwise.
		if (!FPStage.checkpointEnabled || FPStage.checkpointPos.x <= 0f) {
			menuOptions[1].gameObject.SetActive(false);
			if (menuSelection == 1) {
				if (FPStage.menuInput.up) {
					menuSelection--;
				} else {
					menuSelection++;
				}
			}
		}
		// While genericTimer is positive it counts down, and confirm input is ignored.
		if (genericTimer > 0.0f) {
			genericTimer -=FPStage.deltaTime;
		} else if (FPStage.menuInput.confirm && menuSelection == 0) {
			// Confirm on row 0 starts a punch with the glove fully drawn back.
			punchGloveOffset = 0f;
			punchGloveState = 0;
			state = new FPObjectState(State_Punch);
			cursor.Refresh (30f);
		} else if (FPStage.menuInput.confirm && menuSelection == 1) {
			//continue
			if (moneyPool >= price) {
				// The saved total is floored at 0. Lives reset to 2 before item effects apply.
				FPSaveManager.totalCrystals = Mathf.Max(FPSaveManager.totalCrystals-price, 0);
				moneyPool -= price;
				FPSaveManager.lives = 2;

				// Powerups apply in list order, and STOCK_DRAIN only zeroes the lives counted so
				// far. [EXTRA_STOCK, STOCK_DRAIN] gives 0, while [STOCK_DRAIN, EXTRA_STOCK] gives
				// 1.
				if (FPSaveManager.itemSets[FPSaveManager.activeItemSet].powerups.Length > 0) {
					for (int i = 0; i < FPSaveManager.itemSets[FPSaveManager.activeItemSet].powerups.Length; i++) {
						switch(FPSaveManager.itemSets[FPSaveManager.activeItemSet].powerups[i]) {
							case FPPowerup.EXTRA_STOCK: FPSaveManager.lives++; break;
							case FPPowerup.MINUS_STOCK: FPSaveManager.lives--; break;
							case FPPowerup.STOCK_DRAIN: FPSaveManager.lives=0; break;
						}
					}
				}

				if (FPSaveManager.itemSets[FPSaveManager.activeItemSet].activePotions.Length > 0) {
					// Only the slot at POTION_EXTRA_STOCK counts. The division truncates, so 9
					// units give 2 lives and 3 give none.
					for (int i = 0; i < FPSaveManager.itemSets[FPSaveManager.activeItemSet].activePotions.Length; i++) {
						// Extra Stock potions: every 4 units add a life.
						if (i == FPSaveManager.POTION_EXTRA_STOCK) FPSaveManager.lives += (byte)(FPSaveManager.itemSets[FPSaveManager.activeItemSet].activePotions[i] / 4);
					}
				}

				genericTimer = 0f;
				// Reloads the previous stage without touching the checkpoint fields, so play
				// resumes from the checkpoint.
				sceneToLoad = FPSaveManager.previousStage;
				state = new FPObjectState(State_Transition);
				cursor.optionSelected = true;
				FPAudio.PlayMenuSfx(FPAudio.SFX_SELECT);
				FPAudio.FadeMusic(0.05f);			
			} else {
				// When the player cannot afford it, the price tag flashes for 15 units and the
				// invalid sound plays.
				flashTimer = 15f;
				FPAudio.PlaySfx(FPAudio.SFX_INVALID);
			}
		} else if (FPStage.menuInput.confirm && menuSelection == 2 && FPSaveManager.previousStage != string.Empty) {
			FPStage.checkpointEnabled = false;
			FPSaveManager.stageDoorFlags = new bool[10];
			FPSaveManager.bossRushId = 0;
			FPStage.checkpointPos = new Vector2(0f, 0f);
			FPSaveManager.activatedDialogZones = new bool[10];
			genericTimer = 0f;
			sceneToLoad = FPSaveManager.previousStage;
			state = new FPObjectState(State_Transition);
			cursor.optionSelected = true;
			FPAudio.PlayMenuSfx(FPAudio.SFX_SELECT);
			FPAudio.FadeMusic(0.03f);
		} else if (FPStage.menuInput.confirm && menuSelection == 3) {
			FPStage.checkpointEnabled = false;
			genericTimer = 0f;
			// Picks the quit destination by game mode. Any other mode keeps whatever sceneToLoad
			// already holds. Demo mode leaves the music playing.
			switch (FPSaveManager.gameMode) {
				case FPGameMode.DEMO:
					// Demo mode returns to the main menu screen chosen by MENU_MAIN and keeps
					// its music.
					sceneToLoad = "MainMenu";
					FPSaveManager.menuToLoad = FPSaveManager.MENU_MAIN;
					break;
				case FPGameMode.ADVENTURE:
					sceneToLoad = "AdventureMenu";
					FPAudio.FadeMusic(0.03f);
					break;
				case FPGameMode.CLASSIC:
					sceneToLoad = "ClassicMenu";
					FPAudio.FadeMusic(0.03f);
					break;
			}
			state = new FPObjectState(State_Transition);
			cursor.optionSelected = true;
			FPAudio.PlayMenuSfx(FPAudio.SFX_SELECT);
		}

		// The cursor and the bag are updated on every frame spent in the main state.
		UpdateMenuPosition();
		UpdatePunchingBag();
	}	

	void State_Punch() {
		// The glove is option 0, pushed right of its start x by punchGloveOffset. Phase 0 extends
		// it 25 units per unit of time up to 120, and reaching 120 lands the hit.
		float posX = menuOptions[0].start.x + punchGloveOffset;
		float posY = menuOptions[0].transform.position.y;
		float posZ = menuOptions[0].transform.position.z;
		menuOptions[0].transform.position = new Vector3(posX, posY, posZ);
		
		if (punchGloveState == 0 && punchGloveOffset < 120.0f) {
			punchGloveOffset += 25f * FPStage.deltaTime;
		} else if (punchGloveState == 0) {
			punchGloveState = 1;

			// A hit counts only if the bag has not swung past -30 degrees. It takes 10*(cos+sin)
			// from intensity, so at swing 0 intensity drops by 10, sending the bag negative. Each
			// hit adds 50 to crystalTimer.
			if (swingPosition > -30f) {
				swingIntensity -= Mathf.Cos(swingPosition * Mathf.Deg2Rad) * 10 + Mathf.Sin(swingPosition * Mathf.Deg2Rad) * 10;
				FPStage.CreateStageObject (HitSpark.classID, menuOptions[0].transform.position.x + UnityEngine.Random.Range (-10f, 10f), menuOptions[0].transform.position.y + UnityEngine.Random.Range (-10f, 10f));
				crystalTimer += 50;

				// A crystal pays out when crystalTimer exceeds 50 + 10 per crystal already
				// collected, up to crystalsToCollect. A first hit alone gives exactly 50, which is
				// not enough. The negative swing from UpdatePunchingBag supplies the rest.
				if (crystalTimer > 50 + (crystalsCollected * 10) && crystalsCollected < crystalsToCollect) {
					crystalTimer = 0;
					crystalsCollected++;
					moneyPool++;
					FPSaveManager.totalCrystals++;
					// Only the saved total is capped at 99999; moneyPool is not.
					if (FPSaveManager.totalCrystals > 99999) FPSaveManager.totalCrystals = 99999;
					var crystal = FPStage.CreateStageObject (ItemCrystal.classID, menuOptions[0].transform.position.x + UnityEngine.Random.Range (-10f, 10f), menuOptions[0].transform.position.y + UnityEngine.Random.Range (-10f, 10f)) as ItemCrystal;
					crystal.Action_Get();
				}

				FPAudio.PlaySfx(FPAudio.SFX_HIT_DEEP);
			
			}
		} else if (punchGloveState == 1) {
			// Phase 1 retracts the glove 15 units per unit of time. Confirm during the retraction
			// punches again from the current offset. A full retraction returns to State_Main.
			punchGloveOffset = Mathf.Max(0, punchGloveOffset - 15f * FPStage.deltaTime);
			if (FPStage.menuInput.confirm) {
				punchGloveState = 0;
				cursor.Refresh (30f);
			} else if (punchGloveOffset <= 0) {
				state = new FPObjectState(State_Main);
			}
		}		

		UpdatePunchingBag();
	}
	
	void State_Transition () {
		// The 30-unit wait advances only while the tally matches moneyPool, so the counter always
		// finishes before leaving.
		if (genericTimer < 30) {
			if (displayedCrystals == moneyPool) genericTimer += FPStage.deltaTime;
		} else if (sceneToLoad != "MainMenu") {
			// Needs an object named "Screen Transition" in the scene. Disabling this component
			// stops Update, so the wipe starts only once.
			FPScreenTransition screenTransition = GameObject.Find("Screen Transition").GetComponent<FPScreenTransition>();
			screenTransition.transitionType = FPTransitionTypes.WIPE;
			screenTransition.transitionSpeed = 48;
			screenTransition.sceneToLoad = sceneToLoad;
			screenTransition.SetTransitionColor (0f, 0f, 0f);
			screenTransition.BeginTransition();
			FPAudio.PlayMenuSfx(FPAudio.SFX_NEXT);
			enabled = false;
		} else {
			// genericTimer is already 30 here, so this branch runs for about 30 more units. Each
			// frame y eases toward 360 by y = (y*(s-1)+360)/s. With s = 5 and y = 0, this gives
			// 72.
			genericTimer += FPStage.deltaTime;
			float transitionSpeed = 5f * FPStage.frameScale;
			transform.position = new Vector3 (transform.position.x, (transform.position.y * (transitionSpeed - 1) + 360) / transitionSpeed, transform.position.z);
			if (genericTimer > 60f) {
				Instantiate (mainMenu);
				Destroy (gameObject);
			}
		}
	}
}
