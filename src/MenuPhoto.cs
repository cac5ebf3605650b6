using UnityEngine;

/// <summary>
/// Photo mode opened from the pause menu. Its screen comes later.
/// </summary>
public class MenuPhoto : MonoBehaviour
{
}
