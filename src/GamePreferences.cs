/*
 * Keeps preferences as a string map of "type:value" entries. The map is loaded from a text file on
 * first access and written back only by Flush. Each setter stores its value with a type tag, and
 * each getter strips everything through the first ':' before parsing the rest, so a missing or
 * unparsable key gives 0, false or the given default. Values are escaped on write and unescaped on
 * read, so line breaks inside strings survive one-line storage.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using UnityEngine;

/// <summary>
/// Saved options and progress, kept in memory and written by Flush to a text file of
/// "key=type:value" lines under Application.persistentDataPath; read back on first use.
/// </summary>
public static class GamePreferences
{
	static Dictionary<string, string> m_values;

	static string FilePath
	{
		get { return Path.Combine(Application.persistentDataPath, "preferences.txt"); }
	}

	static Dictionary<string, string> Values
	{
		get
		{
			// Loads once; lines without '=' or starting with it are skipped, and a repeated key
			// keeps its last value.
			if (m_values == null)
			{
				m_values = new Dictionary<string, string>();
				if (File.Exists(FilePath))
				{
					foreach (string line in File.ReadAllLines(FilePath))
					{
						int eq = line.IndexOf('=');
						if (eq > 0)
						{
							m_values[line.Substring(0, eq)] = Unescape(line.Substring(eq + 1));
						}
					}
				}
			}
			return m_values;
		}
	}

	public static bool HasKey(string key)
	{
		return Values.ContainsKey(key);
	}

	// The text after "type:", or null when the key is missing.
	static string Get(string key)
	{
		string s;
		// A stored value with no ':' is returned whole, since IndexOf's -1 plus one is 0.
		return Values.TryGetValue(key, out s) ? s.Substring(s.IndexOf(':') + 1) : null;
	}

	public static int GetInt(string key)
	{
		int v;
		return int.TryParse(Get(key), NumberStyles.Integer, CultureInfo.InvariantCulture, out v) ? v : 0;
	}

	public static long GetLong(string key)
	{
		long v;
		return long.TryParse(Get(key), NumberStyles.Integer, CultureInfo.InvariantCulture, out v) ? v : 0L;
	}

	public static float GetFloat(string key)
	{
		float v;
		return float.TryParse(Get(key), NumberStyles.Float, CultureInfo.InvariantCulture, out v) ? v : 0f;
	}

	public static bool GetBool(string key)
	{
		// Only "1" counts as true, matching SetBool's "bool:1".
		return Get(key) == "1";
	}

	public static string GetString(string key, string default_value)
	{
		return Get(key) ?? default_value;
	}

	public static void SetInt(string key, int value)
	{
		Values[key] = "int:" + value.ToString(CultureInfo.InvariantCulture);
	}

	public static void SetLong(string key, long value)
	{
		Values[key] = "long:" + value.ToString(CultureInfo.InvariantCulture);
	}

	public static void SetFloat(string key, float value)
	{
		// "R" formatting writes a form that parses back to the same float.
		Values[key] = "float:" + value.ToString("R", CultureInfo.InvariantCulture);
	}

	public static void SetBool(string key, bool value)
	{
		Values[key] = value ? "bool:1" : "bool:0";
	}

	public static void SetString(string key, string value)
	{
		Values[key] = "string:" + value;
	}

	public static void Flush()
	{
		Directory.CreateDirectory(Application.persistentDataPath);
		StringBuilder sb = new StringBuilder();
		foreach (KeyValuePair<string, string> kv in Values)
		{
			sb.Append(kv.Key).Append('=').Append(Escape(kv.Value)).Append('\n');
		}
		File.WriteAllText(FilePath, sb.ToString());
	}

	// Backslash and line breaks are escaped so a string value stays on its line.
	static string Escape(string s)
	{
		return s.Replace("\\", "\\\\").Replace("\n", "\\n").Replace("\r", "\\r");
	}

	/// <summary>
	/// Example: the stored text string:a\nb, with a literal backslash and n, reads back with a real
	/// line break between a and b; a lone trailing backslash is kept.
	/// </summary>
	static string Unescape(string s)
	{
		StringBuilder sb = new StringBuilder(s.Length);
		for (int i = 0; i < s.Length; i++)
		{
			if (s[i] == '\\' && i + 1 < s.Length)
			{
				i++;
				sb.Append(s[i] == 'n' ? '\n' : s[i] == 'r' ? '\r' : s[i]);
			}
			else
			{
				sb.Append(s[i]);
			}
		}
		return sb.ToString();
	}
}
