// Stand-in for the SpriteOutline sample component (draws an outline around a sprite): holds its values.
using UnityEngine;

public class SpriteOutline : MonoBehaviour
{
	public Color color = Color.white;
	public int outlineSize = 1;
}
