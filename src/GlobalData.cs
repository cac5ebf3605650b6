using UnityEngine;

/// <summary>
/// Account-wide data kept apart from PlayerData so it is not tied to one save file.
/// </summary>
[System.Serializable]
class GlobalData
{
	/// <summary>
	/// 99 slots; badge indices must stay below this.
	/// </summary>
	public byte[] badges = new byte[99]; // The badges the player has earned outside of a game
}
