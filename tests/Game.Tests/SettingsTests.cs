using System.IO;
using UnityEngine;
using Xunit;

public class SettingsTests : MenuTest
{
	/// <summary>Main menu → Settings → the sub-menu at option (0 controls, 1 audio, 2 display, 3 assist).</summary>
	static T OpenSettings<T>(int option) where T : Object
	{
		StartAt(FPSaveManager.MENU_MAIN);
		Key(KeyCode.DownArrow);
		Key(KeyCode.DownArrow);
		Key(KeyCode.Return);
		Open<MenuSettings>();
		for (int i = 0; i < option; i++) Key(KeyCode.DownArrow);
		Key(KeyCode.Return);
		return Open<T>();
	}

	/// <summary>Cancel jumps to the last row (Back), confirm there closes the menu.</summary>
	static void Back()
	{
		Key(KeyCode.Escape);
		Key(KeyCode.Return);
	}

	string Ini(string name) => File.ReadAllText(Path.Combine(dataPath, name + ".ini"));

	[Fact] // a volume at its limit stays there; Back saves and returns to the settings
	public void AudioVolumeIsSaved()
	{
		OpenSettings<MenuAudio>(1);
		Key(KeyCode.RightArrow);
		Assert.Equal(0.5f, FPSaveManager.volumeSfx);
		Key(KeyCode.LeftArrow);
		Assert.Equal(0.45f, FPSaveManager.volumeSfx, 4);
		Back();
		Assert.Null(Find<MenuAudio>());
		Assert.Contains("Volume SFX=0.45", Ini("settings"));
		Key(KeyCode.DownArrow);
		Assert.Equal(2, Find<MenuSettings>().menuSelection);
		Assert.Empty(Errors);
	}

	[Fact] // screen size 4 is full screen and the largest
	public void DisplayScreenSizeIsAppliedAndSaved()
	{
		OpenSettings<MenuDisplay>(2);
		Key(KeyCode.DownArrow);
		for (int i = 0; i < 3; i++) Key(KeyCode.RightArrow);
		Assert.Equal(4, FPSaveManager.screenSize);
		Assert.True(Screen.fullScreen);
		Key(KeyCode.LeftArrow);
		Assert.Equal((1920, 1080, false), (Screen.width, Screen.height, Screen.fullScreen));
		Back();
		Assert.Null(Find<MenuDisplay>());
		Assert.Contains("Screen Size=3", Ini("settings"));
		Assert.Empty(Errors);
	}

	[Fact] // an assist is on or off
	public void AssistToggles()
	{
		FPSaveManager.assistRevive = 0;
		OpenSettings<MenuAssist>(3);
		Key(KeyCode.DownArrow);
		Key(KeyCode.DownArrow);
		Key(KeyCode.RightArrow);
		Key(KeyCode.RightArrow);
		Assert.Equal(1, FPSaveManager.assistRevive);
		Back();
		Assert.Null(Find<MenuAssist>());
		Assert.Empty(Errors);
	}

	[Fact] // Escape while waiting for a key keeps the binding; a clash is swapped on request
	public void RebindSwapsAClashAndSaves()
	{
		KeyMapping jump = Controls.buttons.jump, attack = Controls.buttons.attack;
		CustomInput oldJump = jump.primaryInput, oldAttack = attack.primaryInput;
		try
		{
			OpenSettings<MenuControls>(0);
			for (int i = 0; i < 4; i++) Key(KeyCode.DownArrow);
			Key(KeyCode.Return);
			Key(KeyCode.Escape);
			Assert.Equal("Z", jump.primaryInput.ToString());
			Key(KeyCode.Return);
			Key(KeyCode.X); // Attack's key
			Open<MenuDuplicateBinding>();
			Key(KeyCode.Return); // Swap
			Assert.Null(Find<MenuDuplicateBinding>());
			Assert.Equal(("X", "Z"), (jump.primaryInput.ToString(), attack.primaryInput.ToString()));
			Back();
			Assert.Null(Find<MenuControls>());
			Assert.Contains("Controls.Jump.primary=X", Ini("controls"));
			Key(KeyCode.DownArrow);
			Assert.Equal(1, Find<MenuSettings>().menuSelection);
			Assert.Empty(Errors);
		}
		finally
		{
			jump.primaryInput = oldJump;
			attack.primaryInput = oldAttack;
		}
	}

	[Fact] // menu music plays at the music volume, menu moves sound, Quit fades the music out
	public void MenuMusicFollowsTheMusicVolume()
	{
		StartAt(FPSaveManager.MENU_MAIN);
		FPAudio audio = Find<FPAudio>();
		AudioSource[] channels = audio.GetComponentsInChildren<AudioSource>();
		AudioSource music = channels[0];
		Assert.Equal("bgmMenu", music.clip.name);
		Assert.True(music.isPlaying);
		Assert.Equal(0.5f, music.volume);
		FPSaveManager.SetVolumeMusic(0.2f);
		Key(KeyCode.DownArrow);
		Assert.Equal(0.2f, music.volume);
		Assert.Same(audio.sfxList[FPAudio.SFX_MOVE], channels[1].lastOneShot);
		Key(KeyCode.Escape);
		Key(KeyCode.Return);
		RunUntil(() => !music.isPlaying, 60);
	}
}
