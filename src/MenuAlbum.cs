using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Album of gallery pictures, opened from MenuMain's gallery and MenuGlobalPause. It shows the pictures
/// that FPSaveManager.galleryUnlock has unlocked, one at a time; left/right step through them and wrap,
/// cancel closes the album, which hands control back to the menu that opened it.
/// </summary>
public class MenuAlbum : MonoBehaviour
{
	public FPObjectState state;

	[Header("Pictures")]
	/// <summary>
	/// Indexed like FPSaveManager.galleryUnlock.
	/// </summary>
	public Sprite[] pictures;
	public SpriteRenderer picture;
	public MenuText pageLabel;

	private int[] unlockedPictures;
	private int currentPicture;

	void Start()
	{
		List<int> unlocked = new List<int>();
		for (int i = 0; i < Mathf.Min(pictures.Length, FPSaveManager.galleryUnlock.Length); i++)
		{
			if (FPSaveManager.galleryUnlock[i])
			{
				unlocked.Add(i);
			}
		}
		unlockedPictures = unlocked.ToArray();

		ShowPicture();
		state = new FPObjectState(State_Main);
	}

	void Update()
	{
		if (FPStage.state != FPStageState.STATE_PAUSED) FPStage.UpdateMenuInput(false);
		if (FPStage.objectsRegistered && state != null) state();

		// Eases the album towards y = 0 by a fifth of the gap per frame at frameScale 1.
		float ease = 5 * FPStage.frameScale;
		transform.localPosition = new Vector3(0, transform.localPosition.y * (ease - 1) / ease, 0);
	}

	void State_Main()
	{
		if (FPStage.menuInput.cancel)
		{
			FPAudio.PlayMenuSfx(FPAudio.SFX_NEXT);
			Destroy(gameObject);
		}
		else if (unlockedPictures.Length > 1 && (FPStage.menuInput.right || FPStage.menuInput.left))
		{
			currentPicture += FPStage.menuInput.right ? 1 : unlockedPictures.Length - 1;
			currentPicture %= unlockedPictures.Length;
			ShowPicture();
			FPAudio.PlayMenuSfx(FPAudio.SFX_MOVE);
		}
	}

	void ShowPicture()
	{
		// With nothing unlocked the frame stays empty.
		if (unlockedPictures.Length == 0)
		{
			picture.sprite = null;
			pageLabel.GetComponent<TextMesh>().text = "0 / 0";
			return;
		}

		picture.sprite = pictures[unlockedPictures[currentPicture]];
		pageLabel.GetComponent<TextMesh>().text = (currentPicture + 1).ToString() + " / " + unlockedPictures.Length.ToString();
	}
}
