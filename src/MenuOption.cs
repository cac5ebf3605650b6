using UnityEngine;

/// <summary>
/// One menu option. It eases its local position toward start, shifted 8 to the right while
/// selected, so a menu moves or pages its options by changing start (MenuDifficulty slides whole
/// pages this way). A locked option is drawn greyed out.
/// </summary>
public class MenuOption : MonoBehaviour
{
	public Vector2 start;
	[HideInInspector] public bool selected;
	[HideInInspector] public bool locked;

	private SpriteRenderer[] renderers;
	private Color[] unlockedColors;
	private bool drawnLocked;

	void Awake()
	{
		// Left at zero in the inspector, start is where the option was placed. This runs in Awake
		// because menus read and shift start in their own Start.
		if (start == Vector2.zero)
		{
			start = transform.localPosition;
		}
		renderers = GetComponentsInChildren<SpriteRenderer>();
		unlockedColors = new Color[renderers.Length];
	}

	void Update()
	{
		// Moves a fifth of the remaining distance per frame at 60 fps, like the menus' own easing.
		float ease = 5f * FPStage.frameScale;
		float targetX = start.x + (selected ? 8f : 0f);
		Vector3 p = transform.localPosition;
		transform.localPosition = new Vector3((p.x * (ease - 1f) + targetX) / ease, (p.y * (ease - 1f) + start.y) / ease, p.z);

		if (locked != drawnLocked)
		{
			drawnLocked = locked;
			for (int i = 0; i < renderers.Length; i++)
			{
				if (renderers[i] == null) continue;
				if (locked)
				{
					unlockedColors[i] = renderers[i].color;
					renderers[i].color = new Color(unlockedColors[i].r * 0.5f, unlockedColors[i].g * 0.5f, unlockedColors[i].b * 0.5f, unlockedColors[i].a);
				}
				else
				{
					renderers[i].color = unlockedColors[i];
				}
			}
		}
	}
}
