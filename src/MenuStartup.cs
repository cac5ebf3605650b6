using UnityEngine;

/// <summary>
/// Root of the menu scene: starts the menu that FPSaveManager.menuToLoad names (set by whoever loaded
/// this scene), then resets it so the next plain boot shows the splash screen.
/// </summary>
public class MenuStartup : MonoBehaviour
{
	public GameObject splashMenu;
	public GameObject titleMenu;
	public GameObject mainMenu;
	public GameObject continueMenu;
	public AudioClip bgmMenu;

	void Start()
	{
		switch (FPSaveManager.menuToLoad)
		{
			case FPSaveManager.MENU_CONTINUE:
				Instantiate(continueMenu);
				break;
			case FPSaveManager.MENU_MAIN:
				Instantiate(mainMenu);
				FPAudio.PlayMusic(bgmMenu, 0);
				break;
			case FPSaveManager.MENU_MAIN_NOMUSIC:
				Instantiate(mainMenu);
				break;
			case FPSaveManager.MENU_TITLE:
				Instantiate(titleMenu);
				break;
			default:
				Instantiate(splashMenu);
				break;
		}
		FPSaveManager.menuToLoad = FPSaveManager.MENU_BOOTUP;
	}
}
