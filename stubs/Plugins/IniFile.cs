// Stand-in for the input library's IniFile: key=value pairs kept in a text file in Application.persistentDataPath.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;

public class IniFile
{
	public readonly string name;
	private readonly Dictionary<string, string> values = new Dictionary<string, string>();

	public IniFile(string name) { this.name = name; }

	private static string PathOf(string fileName) => Path.Combine(Application.persistentDataPath, fileName + ".ini");

	public void Load(string fileName)
	{
		string path = PathOf(fileName);
		if (!File.Exists(path)) return;
		foreach (string line in File.ReadAllLines(path))
		{
			int eq = line.IndexOf('=');
			if (eq > 0) values[line.Substring(0, eq)] = line.Substring(eq + 1);
		}
	}

	public void Save(string fileName)
	{
		Directory.CreateDirectory(Application.persistentDataPath);
		List<string> lines = new List<string>();
		foreach (KeyValuePair<string, string> kv in values) lines.Add(kv.Key + "=" + kv.Value);
		File.WriteAllLines(PathOf(fileName), lines);
	}

	// A missing key reads as the empty string.
	public string Get(string key) => values.TryGetValue(key, out string v) ? v : string.Empty;

	public int Get(string key, int defaultValue) =>
		int.TryParse(Get(key), NumberStyles.Integer, CultureInfo.InvariantCulture, out int v) ? v : defaultValue;

	public float Get(string key, float defaultValue) =>
		float.TryParse(Get(key), NumberStyles.Float, CultureInfo.InvariantCulture, out float v) ? v : defaultValue;

	public void Set(string key, string value) { values[key] = value; }

	public void Set(string key, int value) { values[key] = value.ToString(CultureInfo.InvariantCulture); }

	public void Set(string key, float value) { values[key] = value.ToString(CultureInfo.InvariantCulture); }
}
