using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The minigames through the host's scenes: Fists of Frog, the card game and mahjong.</summary>
public class MinigameTests : GameTest
{
	/// <summary>Loads Fists of Frog, starts a game from its title and waits for READY to end.</summary>
	static FistsOfFrog StartFrog()
	{
		Engine.LoadScene("FistsOfFrog");
		Engine.Run(10);
		Tap(KeyCode.Z);
		FistsOfFrog game = Find<FistsOfFrog>();
		Assert.True(game.screenGameplay.activeSelf);
		Assert.False(game.screenTitle.activeSelf);
		WaitReady(game);
		return game;
	}

	/// <summary>Waits while READY shows (the frog can't move yet).</summary>
	static void WaitReady(FistsOfFrog game)
	{
		RunUntil(() => game.hudReady.activeSelf, 10);
		RunUntil(() => !game.hudReady.activeSelf, 400);
	}

	/// <summary>Jumps across the pond (a jump takes under 60 frames).</summary>
	static void Jump()
	{
		Tap(KeyCode.Z);
		Engine.Run(60);
	}

	/// <summary>Eats the four flies: across the pond, a quarter turn, across again.</summary>
	static void ClearLevel(FistsOfFrog game)
	{
		Jump();
		Tap(KeyCode.RightArrow, 60);
		Jump();
	}

	[Fact] // a jump eats a fly for 10 points; eating all clears the level (+100) and raises it; the second clear checks badge 38
	public void FrogEatsFliesClearsLevelsAndEarnsItsBadge()
	{
		try
		{
			FPSaveManager.demoMode = false;
			FistsOfFrog game = StartFrog();
			Assert.Equal("LEVEL\n1", game.hudLevel.text);
			Tap(KeyCode.Z);
			RunUntil(() => game.hudScore.text == "SCORE\n10", 30);
			Engine.Run(50);
			Assert.Equal("SCORE\n20", game.hudScore.text);
			Assert.Null(game.lilyPad.sprite); // landed on it: the frog is armed
			Tap(KeyCode.RightArrow, 60);
			Jump();
			// Two more flies and the clear (+120), and a croc knocked out by the armed frog on the way (+100).
			RunUntil(() => game.hudLevel.text == "LEVEL\n2", 130);
			Assert.Equal("SCORE\n240", game.hudScore.text);
			Assert.Equal(0, FPSaveManager.badges[FPSaveManager.BADGE_FROG]);
			WaitReady(game);
			ClearLevel(game);
			RunUntil(() => game.hudLevel.text == "LEVEL\n3", 130);
			Assert.Equal(1, FPSaveManager.badges[FPSaveManager.BADGE_FROG]);
			Assert.NotNull(Find<BadgeMessage>());
			Assert.Empty(Errors);
		}
		finally
		{
			FPSaveManager.demoMode = true;
		}
	}

	[Fact] // a pause held down stays; a frog that stays put is caught by a croc: each hit costs a life, the third ends the game and goes back to the title
	public void CrocHitsCostLivesUntilGameOver()
	{
		FistsOfFrog game = StartFrog();
		Engine.Press(KeyCode.Escape); // held, it pauses once, not on and off each frame; a second press resumes
		RunUntil(() => game.screenPause.activeSelf, 10);
		Engine.Step();
		Assert.True(game.screenPause.activeSelf);
		Engine.Release(KeyCode.Escape);
		Engine.Step();
		Tap(KeyCode.Escape);
		Assert.False(game.screenPause.activeSelf);
		Assert.NotNull(game.hudLives[1].sprite);
		RunUntil(() => game.hudLives[1].sprite == null, 2000);
		Assert.NotNull(game.hudLives[0].sprite);
		RunUntil(() => game.hudLives[0].sprite == null, 2000);
		Assert.False(game.hudGameOver.activeSelf);
		RunUntil(() => game.hudGameOver.activeSelf, 2000);
		RunUntil(() => game.screenTitle.activeSelf, 200);
		Assert.False(game.hudGameOver.activeSelf);
		Assert.Equal("SCORE\n0", game.hudScore.text);
		Assert.Empty(Errors);
	}
}

public class CardAndTileTests : GameTest
{
	static readonly Color Marked = new Color(0.8f, 0.8f, 1, 1);

	[Fact] // 44 cards dealt in two hands (card 14 starts the centre pile); a playable card moves to its element's stack
	public void CardGameDealsAndAPlayedCardMovesToItsStack()
	{
		Engine.LoadScene("MenuCards");
		Engine.Run(5);
		MenuCards game = Find<MenuCards>();
		CardStack hand = game.players[0];
		Assert.All(game.players, p => Assert.Equal(22, p.cardID.Length));
		Assert.Equal(14, game.elementStacks[1].cardID[0]);
		Assert.Equal(game.cardSprites[hand.cardID[0]], hand.cardObj[0].GetComponent<SpriteRenderer>().sprite);
		Assert.Equal(game.cardSprites[0], game.players[1].cardObj[0].GetComponent<SpriteRenderer>().sprite);

		// Playable cards are drawn bright, the others dimmed.
		int pick = System.Array.FindIndex(hand.cardObj, c => c.GetComponent<SpriteRenderer>().color == Color.white);
		int id = hand.cardID[pick];
		for (int i = 0; i < pick; i++) Tap(KeyCode.RightArrow);
		Tap(KeyCode.Return);
		CardStack stack = game.elementStacks[(id - 1) / 9];
		int slot = System.Array.IndexOf(stack.cardID, id);
		Assert.True(slot >= 0);
		Assert.Equal(game.cardSprites[id], stack.cardObj[slot].GetComponent<SpriteRenderer>().sprite);
		Assert.Equal(0, hand.cardID[pick]);
		Assert.Null(hand.cardObj[pick].GetComponent<SpriteRenderer>().sprite);
		Assert.Empty(Errors);
	}

	[Fact] // mahjong stacks its tiles and marks the free ones; a tile between stacks at least as tall on both sides is not free
	public void MahjongBuildsStacksAndMarksFreeTiles()
	{
		Engine.LoadScene("MenuMahjong");
		Engine.Run(3);
		MenuMahjong game = Find<MenuMahjong>();
		Color Shown(int i) => game.tileStack[i] > 1 ? game.stack[i].childSprites.Last().GetComponent<SpriteRenderer>().color : game.stack[i].tileRenderer.color;
		Assert.Equal(2, game.stack[3].childSprites.Length);
		Assert.Equal(game.tiles[3].transform, game.stack[3].childSprites[1].transform.parent);
		Assert.Equal(new[] { true, false, false, true, true }, Enumerable.Range(0, 5).Select(i => Shown(i) == Marked));
		Assert.Empty(Errors);
	}
}
