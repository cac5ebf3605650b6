/// <summary>
/// Contains helper extension methods for Freedom Planet.
/// </summary>
public static class FPExtensions
{
	//Animator
	public static void SetSpeed(this UnityEngine.Animator a, float s)
	{
		// Unity treats a speed of 1 as normal playback and 0 as frozen.
		a.speed = s;
	}

	public static float GetSpeed(this UnityEngine.Animator a)
	{
		return a.speed;
	}
}
