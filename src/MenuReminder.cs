using UnityEngine;

/// <summary>
/// Time capsule reminder shown from the classic map. Its screen comes later.
/// </summary>
public class MenuReminder : MonoBehaviour
{
}
