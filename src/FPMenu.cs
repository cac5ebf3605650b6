/*
 * On Start, publishes itself as currentMenu, resets the shared timing statics and allocates the
 * repeat timers. Each frame it turns raw axes and buttons into the shared menuInput flags, where
 * each direction fires on the first held frame and then repeats.
 */
using UnityEngine;

public class FPMenu : MonoBehaviour
{
	public static float deltaTime = 1; // Expected number of frames compared to the default framerate.
	public static float frameTime = 16.666666f/1000f; // Uses milliseconds.

	public static FPMenu currentMenu;
	public static FPMenuInput menuInput;

	void OnDrawGizmos()
	{
		Gizmos.color = new Color(0, 0, 0);
		Gizmos.DrawCube(transform.position, new Vector3(48, 48, 1));
	}
	
	void Start()
	{
		currentMenu = this;
		deltaTime = 1;
		frameTime = 16.666666f/1000f;
		
		// UpdateMenuInput indexes autoTimer 0 to 3 as left, right, up and down, so Start must run
		// before the first Update.
		menuInput.autoTimer = new float[4];
		FPSaveManager.SetTargetFPS();
	}
	
	private void UpdateMenuInput()
	{
		float val = Input.GetAxisRaw("Horizontal");
		// Repeat trace for held left: frame 1 sees timer 0, so left is true and the timer becomes
		// 1; frames 2 to 16 give false until the timer reaches 16 and wraps to 0; frame 17 fires
		// again. The count is in frames, not seconds. Releasing resets the timer, so the next
		// press fires at once.
		if(val < -0.5f)
		{
			if(menuInput.autoTimer[0] == 0) {menuInput.left = true;}
			else {menuInput.left = false;}
			menuInput.autoTimer[0]++;
			if(menuInput.autoTimer[0] >= 16.000f){menuInput.autoTimer[0] = 0;}
		}
		else {menuInput.left = false; menuInput.autoTimer[0] = 0;}
		
		if(val > 0.5f)
		{
			if(menuInput.autoTimer[1] == 0) {menuInput.right = true;}
			else {menuInput.right = false;}
			menuInput.autoTimer[1]++;
			if(menuInput.autoTimer[1] >= 16.000f){menuInput.autoTimer[1] = 0;}
		}
		else {menuInput.right = false; menuInput.autoTimer[1] = 0;}
		
		val = Input.GetAxisRaw("Vertical");
		if(val > 0.5f)
		{
			if(menuInput.autoTimer[2] == 0) {menuInput.up = true;}
			else {menuInput.up = false;}
			menuInput.autoTimer[2]++;
			if(menuInput.autoTimer[2] >= 16.000f){menuInput.autoTimer[2] = 0;}
		}
		else {menuInput.up = false; menuInput.autoTimer[2] = 0;}
		
		if(val < -0.5f)
		{
			if(menuInput.autoTimer[3] == 0) {menuInput.down = true;}
			else {menuInput.down = false;}
			menuInput.autoTimer[3]++;
			if(menuInput.autoTimer[3] >= 16.000f){menuInput.autoTimer[3] = 0;}
		}
		else {menuInput.down = false; menuInput.autoTimer[3] = 0;}
		
		
		// GetButtonDown is true only on the frame of the press, so confirm and cancel never repeat
		// while held.
		menuInput.confirm = Input.GetButtonDown("Confirm") || Input.GetButtonDown("Jump");
		menuInput.cancel = Input.GetButtonDown("Cancel") || Input.GetButtonDown("Attack 1");
	}
	
	void Update()
	{
		UpdateMenuInput();
	}
}
