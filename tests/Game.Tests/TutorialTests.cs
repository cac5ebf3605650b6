using UnityEngine;
using Xunit;

/// <summary>The tutorial stages through the host's builder.</summary>
public class TutorialTests : GameTest
{
	[Fact] // J24: the move the zone asks for (Lilac powered up by the fuel) sets its flag and bursts its barrier; the clear leads to tutorialTarget's scene
	public void LessonBurstsItsBarrierAndTheClearLeadsOn()
	{
		Engine.RegisterScene(Scenes.DemoStage, () => { }); // built elsewhere
		FPSaveManager.tutorialTarget = 2;
		Engine.LoadScene("Tutorial1");
		RunUntil(() => FPStage.timeEnabled, 400);
		TutorialManager manager = Find<TutorialManager>();
		TutorialBarrier barrier = GameObject.Find("Tutorial Barrier 0").GetComponent<TutorialBarrier>();
		FPPlayer player = GameObject.Find("Player 1").GetComponent<FPPlayer>();
		Engine.Press(KeyCode.RightArrow);
		RunUntil(() => manager.barrierFlags[0], 300);
		Engine.Release(KeyCode.RightArrow);
		Assert.True(player.powerupTimer > 0);
		Assert.True(player.position.x < Scenes.LessonX + Scenes.BarrierOffset);
		Assert.True(barrier.gameObject.activeSelf);
		RunUntil(() => !barrier.gameObject.activeSelf, 60);
		Assert.False(barrier.GetComponent<BoxCollider2D>().enabled);
		Assert.True(player.state == player.State_Victory);
		RunUntil(() => scenesLoaded.Contains(Scenes.DemoStage), 400);
		Assert.Empty(Errors);
	}
}
