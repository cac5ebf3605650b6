// Stand-in for Rewired (input library): player 0's actions read the keyboard on the game's default keys.
using System.Collections.Generic;
using UnityEngine;

namespace Rewired
{
	public static class ReInput
	{
		public static readonly PlayerHelper players = new PlayerHelper();

		public sealed class PlayerHelper
		{
			private readonly Dictionary<int, Player> list = new Dictionary<int, Player>();

			public Player GetPlayer(int playerId)
			{
				// Any id gets a player, made on first request and kept; Rewired has only the
				// players set up in its editor.
				if (!list.TryGetValue(playerId, out Player p)) list[playerId] = p = new Player(playerId);
				return p;
			}
		}
	}

	public class Player
	{
		// The primary keyboard bindings src/Controls.cs sets.
		private static readonly Dictionary<string, KeyCode> keys = new Dictionary<string, KeyCode>
		{
			{ "Up", KeyCode.UpArrow }, { "Down", KeyCode.DownArrow }, { "Left", KeyCode.LeftArrow }, { "Right", KeyCode.RightArrow },
			{ "Jump", KeyCode.Z }, { "Attack", KeyCode.X }, { "Special", KeyCode.C }, { "Guard", KeyCode.Space }, { "Pause", KeyCode.Return }
		};

		public readonly int id;

		public Player(int id) { this.id = id; }

		public bool GetButton(string actionName) => keys.TryGetValue(actionName, out KeyCode k) && Input.GetKey(k);

		public bool GetButtonDown(string actionName) => keys.TryGetValue(actionName, out KeyCode k) && Input.GetKeyDown(k);
	}
}
