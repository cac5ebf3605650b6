// "--show": prints the active menus, their selected option and texts, and the player, each time they change.
using System;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;

/// <summary>
/// Each Describe call builds a text snapshot with one line per shown item: the scene's active root
/// menus and visible dialog boxes (type, any int selection fields and non-empty texts), Player 1's
/// rounded position, state method and stats, each active Pangu, and each boss HUD that is not
/// hidden, with its boss's health. Print writes the snapshot under the frame number only when it
/// differs from the one it printed last. Describe is static and keeps no state; the comparison
/// rests on this instance's last field.
/// </summary>
public class Watcher
{
	/// <summary>
	/// Starts empty, so an empty first snapshot prints nothing.
	/// </summary>
	string last = "";

	public void Print(int frame)
	{
		string now = Describe();
		if (now == last) return;
		last = now;
		Console.WriteLine("[frame " + frame + "]\n" + now);
	}

	public static string Describe()
	{
		var sb = new StringBuilder();
		foreach (MonoBehaviour m in Engine.AllComponents<MonoBehaviour>())
		{
			string type = m.GetType().Name;
			// Menus are the scene's root objects (their parts are children); MenuStartup only starts one.
			// Dialog boxes show their texts too; the NPC controller's box is an object of its own.
			bool dialog = type.EndsWith("Dialog") || type == "NPCController";
			if (!m.isActiveAndEnabled || m.transform.parent != null || !(type.StartsWith("Menu") || type.EndsWith("Menu") || type == "FistsOfFrog" || dialog) || type == "MenuStartup") continue;
			// For the NPC controller the texts come from its dialog box's children, not from the
			// controller's own.
			Component shown = m is NPCController npc && npc.dialogBox != null ? npc.dialogBox.transform : m;
			var texts = shown.GetComponentsInChildren<TextMesh>().Where(t => !string.IsNullOrEmpty(t.text)).Select(t => t.text.Replace("\n", " "))
				.Concat(shown.GetComponentsInChildren<SuperTextMesh>().Where(t => !string.IsNullOrEmpty(t.text)).Select(t => t.text.Replace("\n", " ")));
			string joined = string.Join(" | ", texts);
			if (dialog && (joined.Length == 0 || m is PlayerDialog && m.transform.localScale == Vector3.zero)) continue; // a box parked off screen
			sb.Append("  ").Append(type);
			// Each listed field is read by reflection, public or private, and printed only if it
			// is an int; menuSelection prints as "selected", so a private menuSelection of 2 gives
			// " selected=2".
			foreach (string name in new[] { "menuSelection", "character", "selectedOption", "selectedCard", "currentMap", "currentLocation", "currentOption" })
			{
				FieldInfo sel = m.GetType().GetField(name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
				if (sel != null && sel.FieldType == typeof(int)) sb.Append(' ').Append(name == "menuSelection" ? "selected" : name).Append('=').Append(sel.GetValue(m));
			}
			if (joined.Length > 0) sb.Append(" texts: ").Append(joined);
			sb.Append('\n');
		}
		GameObject player = GameObject.Find("Player 1");
		if (player != null)
		{
			Vector3 p = player.transform.position;
			FPPlayer fp = player.GetComponent<FPPlayer>();
			// With no FPPlayer or no state the null-conditional yields null, and appending a null
			// string adds nothing.
			sb.Append("  Player 1 at (").Append(Mathf.Round(p.x)).Append(", ").Append(Mathf.Round(p.y)).Append(") ").Append(fp?.state?.Method.Name);
			if (fp != null) sb.Append(", health ").Append(fp.health).Append(", crystals ").Append(fp.totalCrystals).Append(", cores ").Append(fp.cores)
				.Append(", petals ").Append(fp.healthMax).Append(", lives ").Append(fp.lives).Append(", stock cost ").Append(fp.extraLifeCost);
			sb.Append('\n');
		}
		foreach (Pangu pangu in Engine.AllComponents<Pangu>())
			if (pangu.isActiveAndEnabled)
				sb.Append("  Pangu at (").Append(Mathf.Round(pangu.position.x)).Append(", ").Append(Mathf.Round(pangu.position.y)).Append(") ").Append(pangu.state?.Method.Name).Append('\n');
		// Health is rounded up, so 0.2 left shows as 1.
		foreach (FPBossHud hud in Engine.AllComponents<FPBossHud>())
			if (hud.isActiveAndEnabled && hud.GetState() != FPBossHud.STATE_HIDDEN)
				sb.Append("  Boss ").Append(hud.targetBoss.name).Append(" health ").Append(Mathf.Ceil(hud.targetBoss.health)).Append('\n');
		return sb.ToString();
	}
}
