// Stand-in for Steamworks.NET and its SteamManager sample component: no Steam client here; calls are recorded.
using System.Collections.Generic;
using UnityEngine;

public class SteamManager : MonoBehaviour
{
	public static bool Initialized => false;
}

namespace Steamworks
{
	public static class SteamUserStats
	{
		public static readonly List<string> calls = new List<string>();

		// Without a Steam client nothing is stored, so both report failure.
		public static bool SetAchievement(string pchName) { calls.Add("SetAchievement " + pchName); return false; }

		public static bool StoreStats() { calls.Add("StoreStats"); return false; }
	}
}
