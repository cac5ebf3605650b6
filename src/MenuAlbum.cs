using UnityEngine;

/// <summary>
/// Album screen opened from the gallery. Its screen comes later.
/// </summary>
public class MenuAlbum : MonoBehaviour
{
}
