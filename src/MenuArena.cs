using UnityEngine;

/// <summary>
/// Arena menu prefab slot of the challenge select; nothing uses it yet.
/// </summary>
public class MenuArena : MonoBehaviour
{
}
