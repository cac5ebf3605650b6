// Stand-in for Super Text Mesh (animated text renderer): holds the text and flags; text shows at once.
using UnityEngine;

public class SuperTextMesh : MonoBehaviour
{
	public string text = string.Empty;
	public bool disableAnimatedText;
	public float autoWrap;
	// Nothing is typed out letter by letter here, so the text is never still being read.
	public bool reading;

	private MeshRenderer meshRenderer;

	public MeshRenderer r
	{
		get
		{
			if (meshRenderer == null) meshRenderer = GetComponent<MeshRenderer>();
			if (meshRenderer == null) meshRenderer = gameObject.AddComponent<MeshRenderer>();
			return meshRenderer;
		}
	}

	public void SkipToEnd() { reading = false; }
}
