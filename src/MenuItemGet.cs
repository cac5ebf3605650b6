/*
 * Shows an item-get panel. Start spawns an icon plus a black shadow copy for the powerup, or a
 * vinyl icon with the track name for MUSIC, and sets the item name. Update grows the banner and
 * eases the icon and name toward x 320 for 80 frames; a confirm press skips straight to the exit.
 * In the exit phase the banner slides left and both ease toward −320. After frame 90 it raises
 * MenuItemGetTimerExpired and destroys itself.
 */
using UnityEngine;
using System;

public class MenuItemGet : MonoBehaviour
{
	[Header ("Panel Settings")]
	public FPPowerup powerup;
	public int musicID; 
	public FPHudDigit pfPowerupIcon;
	public FPHudDigit pfMusicIcon;
	public GameObject banner;
	public MenuText itemName;

	private FPHudDigit powerupIcon;
	private FPHudDigit powerupShadow;
	private float timer;

	[field: HideInInspector]
	public event Action<MenuItemGet> MenuItemGetTimerExpired;

	void Start()
	{
		// Create icon
		if (powerup == FPPowerup.MUSIC)
		{
			powerupIcon = Instantiate(pfMusicIcon);
			powerupShadow = Instantiate(pfMusicIcon);

			// Music items always show digit frame 1.
			powerupIcon.SetDigitValue(1);
			powerupShadow.SetDigitValue(1);

			// Item name
			itemName.GetComponent<TextMesh>().text = "Vinyl (" + FPSaveManager.GetMusicTrackName(musicID) + ")";
		}
		else
		{
			powerupIcon = Instantiate(pfPowerupIcon);
			powerupShadow = Instantiate(pfPowerupIcon);

			// The powerup's enum value is used directly as the digit frame index.
			powerupIcon.SetDigitValue((int)powerup);
			powerupShadow.SetDigitValue((int)powerup);

			// Item name
			itemName.GetComponent<TextMesh>().text = FPSaveManager.GetItemName(powerup);
		}

		powerupIcon.transform.parent = this.transform;
		Vector3 originPos = new Vector3(960f, -168f, -1f);
		powerupIcon.transform.position = originPos;
		powerupIcon.transform.localScale = new Vector3(2f, 2f, 1f);
		// The sprite is picked from digitFrames at the value just set.
		powerupIcon.GetComponent<SpriteRenderer>().sprite = powerupIcon.digitFrames[powerupIcon.digitValue];
		powerupIcon.GetComponent<SpriteRenderer>().sortingOrder = 16;

		// The shadow is parented to the icon so it follows the icon's easing. It sits 2 units
		// lower and 1 behind, and its sorting order of 15 draws it under the icon's 16.
		powerupShadow.transform.parent = powerupIcon.transform;
		powerupShadow.transform.localPosition = new Vector3(0f, -2f, 1f);
		powerupShadow.transform.localScale = new Vector3(1f, 1f, 1f);
		powerupShadow.GetComponent<SpriteRenderer>().sprite = powerupShadow.digitFrames[powerupShadow.digitValue];
		powerupShadow.GetComponent<SpriteRenderer>().sortingOrder = 15;
		powerupShadow.GetComponent<SpriteRenderer>().color = new Color(0f, 0f, 0f, 1f);

		// Subscribing this empty handler means the event is non-null from Start onward.
		MenuItemGetTimerExpired += OnMenuItemGetTimerExpired_Self;
	}

	void Update()
	{
		// Each frame, the icon and name move one tenth of the remaining distance (at frameScale
		// 1).
		float pageSpeed = 10f * FPStage.frameScale;
		float finalPosition = 320f;

		// Animation timer
		timer += FPStage.frame;
		if (timer < 80f)
		{
			banner.transform.localScale = new Vector3(Mathf.Min(banner.transform.localScale.x + 0.1f * FPStage.frame, 1f),
																			banner.transform.localScale.y,
																			banner.transform.localScale.z);

			// Confirm screen
			if (FPStage.state != FPStageState.STATE_PAUSED)
			{
				FPStage.UpdateMenuInput(false);

				if (FPStage.menuInput.confirm)
				{
					// Setting the timer to 80 makes the next frame enter the exit phase.
					timer = 80f;
				}
			}
		}
		else
		{
			finalPosition = -320f;

			// The banner slides 64 units per frame and stops at −640.
			banner.transform.position = new Vector3(Mathf.Max(banner.transform.position.x - 64f * FPStage.frame, -640f), banner.transform.position.y, banner.transform.position.z);

			if (timer > 90f)
			{
				if (MenuItemGetTimerExpired != null)
				{
					// Listeners are notified before the object is destroyed. Exit lasts roughly 10
					// frames, from 80 to past 90.
					MenuItemGetTimerExpired(this);
				}
				Destroy(this.gameObject);
			}
		}

		// Page transition
		powerupIcon.transform.position = new Vector3((powerupIcon.transform.position.x * (pageSpeed - 1f) + finalPosition) / pageSpeed, powerupIcon.transform.position.y, powerupIcon.transform.position.z);
		itemName.transform.position = new Vector3((itemName.transform.position.x * (pageSpeed - 1f) + finalPosition) / pageSpeed, itemName.transform.position.y, itemName.transform.position.z);
	}

	private void OnMenuItemGetTimerExpired_Self(MenuItemGet menuItemGet)
	{
	}
}
