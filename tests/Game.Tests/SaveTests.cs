/*
 * Checks that FPSaveManager's slot files, badges and preferences come back when read again, using
 * the temporary data folder that GameTest sets as PersistentDataPath for each test. Each test
 * writes the static save fields, overwrites or clears them, then reads them back and compares.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class SaveTests : GameTest
{
	[Fact]
	public void SlotFileRoundTrips()
	{
		FPSaveManager.NewGame(2);
		FPSaveManager.gameMode = FPGameMode.CLASSIC;
		FPSaveManager.character = FPCharacterID.MILLA;
		FPSaveManager.totalCrystals = 1234;
		FPSaveManager.timeRecord[3] = 4567;
		FPSaveManager.SaveToFile(2);
		Assert.True(File.Exists(Path.Combine(dataPath, "2.json")));

		// Starting another slot overwrites the fields, so the asserts pass only if LoadFromFile
		// restores them from 2.json.
		FPSaveManager.NewGame(1);
		FPSaveManager.LoadFromFile(2);
		Assert.Equal(FPGameMode.CLASSIC, FPSaveManager.gameMode);
		Assert.Equal(FPCharacterID.MILLA, FPSaveManager.character);
		Assert.Equal(1234, FPSaveManager.totalCrystals);
		Assert.Equal(4567, FPSaveManager.timeRecord[3]);
	}

	[Fact]
	public void DemoAdventureSaveWritesNothing()
	{
		FPSaveManager.NewGame(3);
		Assert.True(FPSaveManager.demoMode);
		FPSaveManager.SaveToFile(3);
		Assert.False(File.Exists(Path.Combine(dataPath, "3.json")));
	}

	[Fact]
	public void AdventureSaveKeepsTheBadges()
	{
		try
		{
			// This test turns demo mode off for the badge save and puts it back on in finally.
			FPSaveManager.demoMode = false;
			Engine.LoadScene("MainMenu");
			Engine.Step();
			FPSaveManager.NewGame(2);
			FPSaveManager.gameMode = FPGameMode.ADVENTURE;
			FPSaveManager.badges[FPSaveManager.BADGE_CLASSICUNLOCK] = 1;
			FPSaveManager.SaveToFile(2);
			FPSaveManager.badges = null; // a new start reads them back from global.json
			Engine.LoadScene("MainMenu");
			Engine.Step();
			Assert.Equal(1, FPSaveManager.badges[FPSaveManager.BADGE_CLASSICUNLOCK]);
		}
		finally
		{
			FPSaveManager.demoMode = true;
		}
	}

	[Fact]
	public void PrefsKeepAChangedVolume()
	{
		FPSaveManager.LoadPrefs();
		Assert.Equal(0.5f, FPSaveManager.volumeMusic);
		FPSaveManager.volumeMusic = 0.25f;
		FPSaveManager.SavePrefs();
		// Setting the volume back to 0.5 before loading means the 0.25 check shows that LoadPrefs
		// read the saved value.
		FPSaveManager.volumeMusic = 0.5f;
		FPSaveManager.LoadPrefs();
		Assert.Equal(0.25f, FPSaveManager.volumeMusic);
	}
}
