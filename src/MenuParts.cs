/*
 * Keeps a set of menu options with a cursor; Start caches the option count and enters an idle main
 * state. ResetMenuPosition snaps each option back to its start coordinates, keeping its depth.
 * UpdateMenuPosition flags the selected option, parks the cursor 32 units to its left and eases
 * the menu toward local y 0. State_WaitForMenu instead eases it toward 360 and, after 20 ticks,
 * returns to the main state once targetMenu is below y -100.
 */
using UnityEngine;

public class MenuParts : MonoBehaviour {
	public FPObjectState state;
	
	[Header("Prefabs")]
	public FPHudDigit pfBossLabel;
	public GameObject pfCheckmark;
	public MenuCursor cursor;
	public MenuOption[] menuOptions;

	[HideInInspector]
	public int menuSelection;
	[HideInInspector]
	public MenuClassic parentMenu;
	
	private int buttonCount;
	private float genericTimer;

	private GameObject targetMenu;
	
	private void Start () {
		// Cached here, so ResetMenuPosition called before Start loops over nothing.
		buttonCount = menuOptions.Length;

		state = State_Main;
	}
	
	public void ResetMenuPosition () {
		for (int t = 0; t < buttonCount; t++) {
			float startX = menuOptions[t].start.x;
			float startY = menuOptions[t].start.y;
			float cacheZ = menuOptions[t].transform.position.z;
			
			menuOptions[t].transform.position = new Vector3(startX, startY, cacheZ);
		}
	}
	
	private void UpdateMenuPosition () {
		float menuSpeed = 5f * FPStage.frameScale;
		for (int t = 0; t < buttonCount; t++) {
			if (t == menuSelection) {
				cursor.transform.position = new Vector3(menuOptions[t].transform.position.x - 32, menuOptions[t].transform.position.y, menuOptions[t].transform.position.z);
				menuOptions[t].selected = true;
			}else{
				menuOptions[t].selected = false;
			}
		}
		
		// Closes 1/menuSpeed of the distance to 0 per frame: with menuSpeed 5, y 100 becomes 80.
		transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y * (menuSpeed - 1) / menuSpeed, transform.localPosition.z);
	}
	
	private void Update () {
		// Input is not polled while waiting for the other menu.
		if (FPStage.state != FPStageState.STATE_PAUSED && state != State_WaitForMenu) {
			FPStage.UpdateMenuInput();
		}
		
		if (FPStage.objectsRegistered && state != null) {
			state();
		}
	}
	
	private void State_Main () {
	}
	
	private void State_WaitForMenu () {
		float menuSpeed = 5f * FPStage.frameScale;
		
		transform.localPosition = new Vector3(transform.localPosition.x, (transform.localPosition.y * (menuSpeed - 1) + 360) / menuSpeed, transform.localPosition.z);
		
		if (genericTimer < 20f) {
			genericTimer += FPStage.deltaTime;
		}else{
			if (targetMenu.transform.localPosition.y < -100f) {
				genericTimer = 0f;
				state = State_Main;
			}
		}
	}
}
