using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The tutorial stages through the host's builder.</summary>
public class TutorialTests : GameTest
{
	[Theory] // in each character's tutorial, doing the move each zone asks for sets its flag and bursts its barrier; the clear leads to tutorialTarget's scene
	[InlineData("Tutorial1", FPCharacterID.LILAC, "1-200:RightArrow")] // the fuel powers Lilac up
	[InlineData("Tutorial1Carol", FPCharacterID.CAROL, "1-130:RightArrow,140:C,150-220:RightArrow,180:Space")] // the fuel puts Carol on her bike, Special throws it, Guard warps her back onto it
	[InlineData("Tutorial1Milla", FPCharacterID.MILLA, "1-45:RightArrow,50-250:C")] // Milla's shield sends the shot back
	[InlineData("Tutorial1Neera", FPCharacterID.NEERA, "1-45:RightArrow,50:C,120-280:RightArrow")] // Neera freezes the turret, then the fuel powers her up
	public void EachTutorialIsClearedByItsLessons(string scene, FPCharacterID who, string keys)
	{
		Engine.RegisterScene(Scenes.DemoStage, () => { }); // built elsewhere
		FPSaveManager.tutorialTarget = 2;
		Engine.LoadScene(scene);
		RunUntil(() => FPStage.timeEnabled, 400);
		TutorialManager manager = Find<TutorialManager>();
		FPPlayer player = GameObject.Find("Player 1").GetComponent<FPPlayer>();
		Assert.Equal(who, player.characterID);
		KeyScript script = KeyScript.Parse(keys);
		for (int f = 1; f <= 400 && !manager.barrierFlags[manager.clearFlag]; f++)
		{
			script.Apply(f);
			Engine.Step();
		}
		// The earlier barriers burst for the player to reach the last zone; the last one bursts now.
		Assert.True(manager.barrierFlags.Take(manager.clearFlag + 1).All(flag => flag));
		BoxCollider2D barrier = GameObject.Find("Tutorial Barrier " + manager.clearFlag).GetComponent<BoxCollider2D>();
		RunUntil(() => !barrier.gameObject.activeSelf, 60);
		Assert.False(barrier.enabled);
		Assert.True(player.state == player.State_Victory);
		RunUntil(() => scenesLoaded.Contains(Scenes.DemoStage), 400);
		Assert.Empty(Errors);
	}
}
