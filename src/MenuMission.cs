/*
 * Runs a three-way mission picker shown as cards orbiting a ring. Start hides the stamps of
 * cleared missions and applies a character lock, and it removes the whole menu once every mission
 * is cleared. Update polls input, runs the current state delegate and then places each card from
 * its orbit centre and rotation, easing the rotations so the chosen card turns to the front.
 * States move from selection to a Go/Return confirmation, then a short highlight pulse, then a
 * screen wipe into the chosen scene. genericTimer is shared by all states, and several state
 * changes set it to choose how long the next state waits.
 */
using UnityEngine;

public class MenuMission : MonoBehaviour {
	public FPObjectState state;
	
	/// <summary>
	/// Index of the selected card; left and right presses wrap it within 0 to 2.
	/// </summary>
	public int mission;
	public SpriteRenderer[] missionSprites;
	public GameObject[] clearStamps;
	/// <summary>
	/// Both arrays index FPSaveManager.storyFlag. Starting a mission raises its story flag to at
	/// least 1, and a non-zero ending flag marks the mission as cleared.
	/// </summary>
	public int[] missionStoryFlag;
	public int[] missionEndingFlag;
	public string[] missionScene;

	public bool carolLock;
	
	[Header("Ring")]
	public GameObject[] ring;
	
	/// <summary>
	/// Each card orbits its cardStart entry, offset by cardDepth in x and y. cardStartPosition is
	/// only the first orbit centre, which the states later ease elsewhere.
	/// </summary>
	public Vector2 cardStartPosition;
	public Vector2 cardDepth;
	
	private Vector2[] cardStart;
	/// <summary>
	/// Per-card angle in degrees; it is not wrapped, so it can go below 0 or above 360.
	/// </summary>
	private float[] cardRotation;
	
	private Renderer[] ringRenderer;
	private Vector3[] ringOrigin;
	
	[Header("Arrows")]
	public GameObject rightArrow;
	private Vector3 rightArrowOrigin;
	
	public GameObject leftArrow;
	private Vector3 leftArrowOrigin;
	
	private float genericTimer;
	
	[Header("Info Panel")]
	public GameObject infoPanel;
	public GameObject lockSprite;
	public GameObject[] showIfLocked;
	public GameObject[] hideIfLocked;

	[Header("Confirmation Box")]
	public MenuCursor cursor;
	public GameObject highlight;
	
	public GameObject[] confirmationLabels;
	private int selectedOption;
	
	/// <summary>
	/// Set in Start when the lock applies. Mission 2 then cannot be started, and its confirmation
	/// is pinned to Return.
	/// </summary>
	private bool carolLockActive;
	
	private GameObject targetMenu;
	
	/// <summary>
	/// Not read anywhere.
	/// </summary>
	public int cardSortingOrder = 9;
	
	private void Start () {
		cardStart = new Vector2[missionSprites.Length];
		cardRotation = new float[missionSprites.Length];
		
		int clearCount = 0;
		for (int t = 0; t < missionSprites.Length; t++) {
			cardStart[t] = cardStartPosition;
			// Spreads the cards evenly, so three cards start at 0, 120 and 240 degrees.
			cardRotation[t] = t * (360f / missionSprites.Length);
			
			// A zero ending flag means the mission is not cleared, so its stamp is hidden; cleared
			// missions are counted.
			if (FPSaveManager.storyFlag[missionEndingFlag[t]] == 0) {
				clearStamps[t].SetActive(false);
			} else {
				clearCount++;
			}
		}
		
		// The lock applies only when playing either Carol form and the first mission's ending flag
		// is still zero.
		if (carolLock) {
			if (FPSaveManager.character == FPCharacterID.CAROL || FPSaveManager.character == FPCharacterID.BIKECAROL) {
				if (FPSaveManager.storyFlag[missionEndingFlag[0]] == 0) {
					lockSprite.SetActive(true);
					carolLockActive = true;
				}
			}
		}
		
		// With every mission cleared, the menu destroys itself and returns before the arrow and
		// ring fields are set up.
		if (clearCount >= missionSprites.Length) {
			Destroy(gameObject);
			return;
		}
		
		rightArrowOrigin = rightArrow.transform.position;
		leftArrowOrigin = leftArrow.transform.position;
		
		ringOrigin = new Vector3[ring.Length];
		ringRenderer = new Renderer[ring.Length];
		for (int r = 0; r < ring.Length; r++) {
			ringOrigin[r] = ring[r].transform.position;
			// Rings start 200 units below their recorded origins, and the selection state eases
			// them up to those origins.
			ring[r].transform.position += new Vector3(0, -200, 0);
			// The renderer may sit on the ring itself or on a parent; State_Flash swaps its
			// material.
			ringRenderer[r] = ring[r].GetComponentInParent<Renderer>();
		}
		
		state = State_SelectMission;
	}
	
	private void Update () {
		// Input is not polled during the wipe or after it.
		if (FPStage.state != FPStageState.STATE_PAUSED && state != State_Transition && state != State_Move) {
			FPStage.UpdateMenuInput();
		}
		
		if (FPStage.objectsRegistered && state != null) {
			state();
		}
		
		float menuSpeed = 5f * FPStage.frameScale;
		for (int t = 0; t < missionSprites.Length; t++) {
			// Orbit placement: x subtracts the sine and y adds the cosine of the rotation, and z
			// is 5 - 10·cos. A card at 0 degrees therefore sits at z -5, and one at 180 degrees
			// sits at z 15.
			missionSprites[t].transform.position = new Vector3(
				cardStart[t].x - (Mathf.Sin(Mathf.Deg2Rad * cardRotation[t]) * cardDepth.x),
				cardStart[t].y + (Mathf.Cos(Mathf.Deg2Rad * cardRotation[t]) * cardDepth.y),
				(Mathf.Cos(Mathf.Deg2Rad * cardRotation[t]) * -10f) + 5f);
			
			float cardZ = missionSprites[t].transform.position.z;
			// Alpha is z times 0.05: 0.75 at z 15, 0.25 at z 5 (rotation 90).
			missionSprites[t].color = new Color(missionSprites[t].color.r, missionSprites[t].color.g, missionSprites[t].color.b, cardZ * 0.05f);
			
			// Eases toward (mission - t)·360/n degrees, closing 1/menuSpeed of the gap each frame.
			// With menuSpeed 5, a rotation of 0 heading for 120 becomes 24 and then 43.2. The
			// selected card's target is 0, the front.
			cardRotation[t] = (cardRotation[t] * (menuSpeed - 1) + mission * (360f / missionSprites.Length) - t * (360f / missionSprites.Length)) / menuSpeed;
		}
	}
	
	//Main selection
	private void State_SelectMission () {
		genericTimer += FPStage.deltaTime;
		float menuSpeed = 5f * FPStage.frameScale;
		
		// Nothing responds until the timer reaches 40. After Start or a cancelled confirmation
		// this acts as an entry delay, while choosing Return sets the timer to 40 to skip it.
		if (genericTimer < 40f) {
			return;
		}
		
		for (int t = 0; t < missionSprites.Length; t++) {
			// Orbit centres ease toward (320, -168) using the same 1/menuSpeed step.
			cardStart[t].y = (cardStart[t].y * (menuSpeed - 1) - 168) / menuSpeed;
			cardStart[t].x = (cardStart[t].x * (menuSpeed - 1) + 320) / menuSpeed;
		}
		
		for (int t = 0; t < ring.Length; t++) {
			// Rings ease back up to their origin y, keeping x and z.
			ring[t].transform.position = new Vector3(ring[t].transform.position.x, (ring[t].transform.position.y * (menuSpeed - 1) + ringOrigin[t].y) / menuSpeed, ring[t].transform.position.z);
		}
		
		Vector3 infoPanelCurrentPosition = infoPanel.transform.position;
		Vector3 infoPanelEndPosition = new Vector3(704, 0, 0);
		// The info panel slides toward x 704, where it stays while the player browses.
		infoPanel.transform.position = new Vector3((infoPanelCurrentPosition.x * (menuSpeed - 1) + infoPanelEndPosition.x) / menuSpeed, infoPanelCurrentPosition.y, infoPanelCurrentPosition.z);
		
		// Arrows.
		if (rightArrow.transform.position.x > rightArrowOrigin.x) {
			rightArrow.transform.position = new Vector3(Mathf.Max(rightArrow.transform.position.x - (2 * FPStage.deltaTime), rightArrowOrigin.x), rightArrowOrigin.y, rightArrowOrigin.z);
		}
		if (leftArrow.transform.position.x < leftArrowOrigin.x) {
			leftArrow.transform.position = new Vector3(Mathf.Min(leftArrow.transform.position.x + (2 * FPStage.deltaTime), leftArrowOrigin.x), leftArrowOrigin.y, leftArrowOrigin.z);
		}
		if (FPStage.menuInput.right == true) {
			rightArrow.transform.position = new Vector3(rightArrowOrigin.x + 32, rightArrowOrigin.y, rightArrowOrigin.z);
			mission++;
			// Wrapping from 2 to 0 would lower every target by 240 degrees. Subtracting 360 first
			// turns this into the usual 120-degree step in the same direction: card 0 goes from
			// 240 to -120 and then eases up to 0.
			if (mission > 2) {
				mission = 0;
				for (int t = 0; t < missionSprites.Length; t++) {
					cardRotation[t] -= 360;
				}
			}
			FPAudio.PlayMenuSfx(FPAudio.SFX_MOVE);
		}else if (FPStage.menuInput.left == true) {
			leftArrow.transform.position = new Vector3(leftArrowOrigin.x - 32, leftArrowOrigin.y, leftArrowOrigin.z);
			mission--;
			// The mirror case: adding 360 turns the 240-degree jump of wrapping from 0 to 2 into
			// the usual 120-degree step the other way.
			if (mission < 0) {
				mission = 2;
				for (int t = 0; t < missionSprites.Length; t++) {
					cardRotation[t] += 360;
				}
			}
			FPAudio.PlayMenuSfx(FPAudio.SFX_MOVE);
		}
		
		if (genericTimer > 15f && FPStage.menuInput.confirm == true) {
			// Only uncleared missions open the confirmation; confirming a cleared one does
			// nothing.
			if (FPSaveManager.storyFlag[missionEndingFlag[mission]] == 0) {
				// Under the Carol lock, mission 2 shows the showIfLocked objects and hides the
				// hideIfLocked ones, and every other mission gets the reverse.
				if (carolLockActive) {
					if (mission == 2) {
						for (int i = 0; i < showIfLocked.Length; i++) {
							showIfLocked[i].SetActive(true);
						}
						for (int i = 0; i < hideIfLocked.Length; i++) {
							hideIfLocked[i].SetActive(false);
						}
					}else{
						for (int i = 0; i < showIfLocked.Length; i++) {
							showIfLocked[i].SetActive(false);
						}
						for (int i = 0; i < hideIfLocked.Length; i++) {
							hideIfLocked[i].SetActive(true);
						}
					}
				}
				
				// Reset so that the confirmation ignores confirm and cancel for its first 15
				// ticks.
				genericTimer = 0f;
				rightArrow.transform.position = rightArrowOrigin;
				leftArrow.transform.position = leftArrowOrigin;
				
				selectedOption = 0;
				state = State_MissionConfirm;
				FPAudio.PlayMenuSfx(FPAudio.SFX_SELECT);
			}
		}
	}
	//Confirmation box
	private void State_MissionConfirm () {
		genericTimer += FPStage.deltaTime;
		// The arrows are hidden every frame here and shown again by both ways back to selection.
		rightArrow.GetComponent<SpriteRenderer>().enabled = false;
		leftArrow.GetComponent<SpriteRenderer>().enabled = false;
		
		Action_ShowInfoPanel();
		
		// Under the Carol lock, mission 2 is pinned to option 1 (Return), so it cannot be started.
		if (carolLockActive && mission == 2) {
			selectedOption = 1;
		}else{
			if (FPStage.menuInput.up == true || FPStage.menuInput.down == true) {
				// There are two options, so up or down simply toggles between 0 and 1.
				selectedOption = (selectedOption + 1) % 2;
				FPAudio.PlayMenuSfx(FPAudio.SFX_MOVE);
			}
		}

		// The cursor and highlight follow the selected label's y and keep their own x and z.
		cursor.transform.position = new Vector3(cursor.transform.position.x, confirmationLabels[selectedOption].transform.position.y, cursor.transform.position.z);
		highlight.transform.position = new Vector3(highlight.transform.position.x, confirmationLabels[selectedOption].transform.position.y, highlight.transform.position.z);
		
		if (genericTimer > 15f && FPStage.menuInput.confirm == true) {
			switch (selectedOption) {
				case 0: //Go
					genericTimer = 0f;
					cursor.optionSelected = true;
					
					// Marks the mission as started by raising its story flag to at least 1; a
					// higher existing value is kept.
					FPSaveManager.storyFlag[missionStoryFlag[mission]] = (byte)(Mathf.Max(1, (int)FPSaveManager.storyFlag[missionStoryFlag[mission]]));
					
					state = State_Go;
					FPAudio.PlayMenuSfx(FPAudio.SFX_SELECT);
					FPAudio.FadeMusic();
					break;
				case 1: //Return
					// A value of 40 lets State_SelectMission respond at once, unlike cancel below,
					// which resets the timer to 0 and restarts the 40-tick delay.
					genericTimer = 40f;
					rightArrow.GetComponent<SpriteRenderer>().enabled = true;
					leftArrow.GetComponent<SpriteRenderer>().enabled = true;
					state = State_SelectMission;
					break;
			}
		}
		
		if (genericTimer > 15f && FPStage.menuInput.cancel == true) {
			genericTimer = 0f;
			rightArrow.GetComponent<SpriteRenderer>().enabled = true;
			leftArrow.GetComponent<SpriteRenderer>().enabled = true;
			state = State_SelectMission;
		}
		
	}
	
	private void State_Go () {
		genericTimer += FPStage.deltaTime;

		// For 40 ticks the highlight pulses. Its red and green channels follow sin(genericTimer ×
		// 120°), a 3-tick cycle between blue and white.
		if (genericTimer > 40f) {
			// genericTimer is not reset here, so it already exceeds 30 when State_Transition first
			// runs, and the wipe starts on that first call.
			state = State_Transition;
		}else{
			Action_ShowInfoPanel();
			
			highlight.GetComponent<SpriteRenderer>().color = new Color(0.5f + Mathf.Sin(Mathf.Deg2Rad * genericTimer * 120) * 0.5f, 0.5f + Mathf.Sin(Mathf.Deg2Rad * genericTimer * 120) * 0.5f, 1f, 1f);
		}
	}
	
	//Zone animation
	private void State_Transition () {
		if (genericTimer < 30f) {
			genericTimer += FPStage.deltaTime;
		}else{
			// Finds the transition object by name, then starts a black wipe at speed 48 into
			// missionScene[mission], setting menuToLoad to 0 first.
			FPScreenTransition transitionController = GameObject.Find("Screen Transition").GetComponent<FPScreenTransition>();
			transitionController.transitionType = FPTransitionTypes.WIPE;
			transitionController.transitionSpeed = 48f;
			transitionController.sceneToLoad = missionScene[mission];
			FPSaveManager.menuToLoad = 00;
			transitionController.SetTransitionColor(0f, 0f, 0f);
			transitionController.BeginTransition();
			
			FPAudio.PlayMenuSfx(FPAudio.SFX_NEXT);
			
			// State_Move does nothing, and Update stops polling input in it, so the menu idles
			// from here on.
			state = State_Move;
		}
	}
	
	private void State_Move () {
		
	}
	
	/// <summary>
	/// Never assigned; flashes ring materials in 4-tick cycles for 30 ticks.
	/// </summary>
	private void State_Flash () {
		genericTimer += FPStage.deltaTime;
		// In each 4-tick cycle, the first tick uses the flash material and ticks from 2 onward use
		// the default; between 1 and 2 the material is left as it is. From 30 ticks on, only the
		// default branch can run.
		if (genericTimer < 30f && Mathf.Repeat(genericTimer, 4f) < 1) {
			for (int t = 0; t < ring.Length; t++) {
				ringRenderer[t].material = FPResources.material[FPResources.MATERIAL_FLASH];
			}
		}else if (Mathf.Repeat(genericTimer, 4f) >= 2) {
			for (int t = 0; t < ring.Length; t++) {
				ringRenderer[t].material = FPResources.material[FPResources.MATERIAL_DEFAULT];
			}
		}
	}
	
	/// <summary>
	/// Called every frame by the confirmation and Go states. Unselected cards sink toward y -584
	/// with a 10-step ease, half the per-frame step of the selected card, which eases toward (160,
	/// -160).
	/// </summary>
	private void Action_ShowInfoPanel () {
		float menuSpeed = 5f * FPStage.frameScale;
		float menuOutSpeed = 10f * FPStage.frameScale;
		for (int t = 0; t < missionSprites.Length; t++) {
			if (t != mission) {
				cardStart[t].y = (cardStart[t].y * (menuOutSpeed - 1) - 584) / menuOutSpeed;
			}else{
				cardStart[t].x = (cardStart[t].x * (menuSpeed - 1) + 160) / menuSpeed;
				cardStart[t].y = (cardStart[t].y * (menuSpeed - 1) - 160) / menuSpeed;
			}
		}
		
		for (int t = 0; t < ring.Length; t++) {
			// Rings ease back down to 200 units below their origins, where Start placed them.
			ring[t].transform.position = new Vector3(ring[t].transform.position.x, (ring[t].transform.position.y * (menuSpeed - 1) + ringOrigin[t].y - 200) / menuSpeed, ring[t].transform.position.z);
		}
		
		Vector3 infoPanelCurrentPosition = infoPanel.transform.position;
		// The panel slides in to x 320 from its browsing position at 704.
		Vector3 infoPanelEndPosition = new Vector3(320, 0, 0);
		infoPanel.transform.position = new Vector3((infoPanelCurrentPosition.x * (menuSpeed - 1) + infoPanelEndPosition.x) / menuSpeed, infoPanelCurrentPosition.y, infoPanelCurrentPosition.z);
	}
	
}
