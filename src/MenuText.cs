using UnityEngine;

public class MenuText : MonoBehaviour
{
	// The following is set in the editor rather than the script itself
	public string[] paragraph;
	public TextLanguage[] language;

	[HideInInspector]
	public TextMesh textMesh;

	void Start()
	{
		textMesh = this.GetComponent<TextMesh>();
	}
}
