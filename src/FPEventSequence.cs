using UnityEngine;

/// <summary>
/// A scripted scene in a stage. It runs in State_Event from the start (the cutscene pause menu
/// only offers a skip while it does) and holds still while pauseEvent is set; Action_SkipScene
/// ends it.
/// </summary>
public class FPEventSequence : MonoBehaviour
{
	public FPObjectState state;
	[HideInInspector] public bool pauseEvent;

	void Start()
	{
		state = new FPObjectState(State_Event);
	}

	void Update()
	{
		if (FPStage.objectsRegistered && !pauseEvent && state != null) state();
	}

	public void State_Event()
	{
	}

	private void State_Done()
	{
	}

	public void Action_SkipScene()
	{
		state = new FPObjectState(State_Done);
	}
}
