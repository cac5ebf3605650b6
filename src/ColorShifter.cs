/*
 * Fades a SpriteRenderer's color, or a TextMesh's if there is no sprite renderer, between two
 * colors on a degree-based timer that stops while the stage is paused. It either cycles along a
 * sine wave or, with once, blends a single time and holds secondColor.
 */
using UnityEngine;

public class ColorShifter : MonoBehaviour 
{
	public Color firstColor;
	public Color secondColor;
	public float speed;
	public float offset;
	public float delay;
	public bool globalSync;
	public bool once;
	private SpriteRenderer s;
	private TextMesh t;
	[HideInInspector]
	public float timer;

	void Start () 
	{
		Restart();
	}
	
	public void Restart ()
	{
		s = GetComponent<SpriteRenderer>();
		
		if (s == null)
		{
			t = GetComponent<TextMesh>();
			t.color = firstColor;
		}
		else
			s.color = firstColor;
		
		// A negative start delays the change: delay 2 at speed 90 gives -180, which reaches 0
		// after 2 time units, and nothing is recolored before then.
		timer = -delay * speed;
	}
	
	void Update () 
	{
		if (FPStage.state == FPStageState.STATE_PAUSED)
			return;
				
		timer += speed * FPStage.deltaTime;
		
		if (timer >= 360f)
		{
			if (once)
				timer = 360f;
			else
				timer -= 360f;
		}
		
		if (s != null)
		{
			if (timer >= 0f)
			{
				if (once)
					s.color = Color.Lerp(firstColor, secondColor, timer / 360f);
				
				else if (globalSync)
					s.color = Color.Lerp(firstColor, secondColor, 0.5f + Mathf.Sin(Mathf.Deg2Rad * (FPStage.platformTimer * speed + offset)) * 0.5f);
			
				else
					s.color = Color.Lerp(firstColor, secondColor, 0.5f + Mathf.Sin(Mathf.Deg2Rad * (timer + offset)) * 0.5f);
			}
		}
		else if (t != null)
		{
			if (timer >= 0f)
			{
				if (once)
					t.color = Color.Lerp(firstColor, secondColor, timer / 360f);
				
				else if (globalSync)
					t.color = Color.Lerp(firstColor, secondColor, 0.5f + Mathf.Sin(Mathf.Deg2Rad * (FPStage.platformTimer * speed + offset)) * 0.5f);
			
				else
					t.color = Color.Lerp(firstColor, secondColor, 0.5f + Mathf.Sin(Mathf.Deg2Rad * (timer + offset)) * 0.5f);
			}
		}
	}
}
