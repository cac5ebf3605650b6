using UnityEngine;

/// <summary>
/// Prompt offering the tutorial when a file without a tutorial record is loaded. Its screen comes
/// later.
/// </summary>
public class MenuTutorialPrompt : MonoBehaviour
{
}
