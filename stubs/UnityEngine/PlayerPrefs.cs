// Stand-in for the Unity engine's PlayerPrefs: int and float values kept in a plain text file
// (one "key<TAB>int|float<TAB>value" line each), read lazily and written on every Set.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		static string sPath;
		static Dictionary<string, KeyValuePair<string, string>> sValues;

		/// <summary>
		/// The file; by default the PLAYERPREFS_FILE environment variable, else "PlayerPrefs.txt" in
		/// the current directory. Setting it reloads from the new file.
		/// </summary>
		public static string FilePath
		{
			get
			{
				if (sPath == null)
				{
					string lEnv = Environment.GetEnvironmentVariable("PLAYERPREFS_FILE");
					sPath = string.IsNullOrEmpty(lEnv) ? "PlayerPrefs.txt" : lEnv;
				}
				return sPath;
			}
			set
			{
				sPath = value;
				sValues = null;
			}
		}

		static Dictionary<string, KeyValuePair<string, string>> Values
		{
			get
			{
				if (sValues == null)
				{
					sValues = new Dictionary<string, KeyValuePair<string, string>>();
					if (File.Exists(FilePath))
					{
						foreach (string lLine in File.ReadAllLines(FilePath))
						{
							string[] lParts = lLine.Split('\t');
							if (lParts.Length == 3) sValues[lParts[0]] = new KeyValuePair<string, string>(lParts[1], lParts[2]);
						}
					}
				}
				return sValues;
			}
		}

		static void Set(string key, string kind, string value)
		{
			Values[key] = new KeyValuePair<string, string>(kind, value);
			List<string> lLines = new List<string>();
			foreach (KeyValuePair<string, KeyValuePair<string, string>> e in Values)
				lLines.Add(e.Key + "\t" + e.Value.Key + "\t" + e.Value.Value);
			string lDir = Path.GetDirectoryName(Path.GetFullPath(FilePath));
			if (!string.IsNullOrEmpty(lDir)) Directory.CreateDirectory(lDir);
			File.WriteAllLines(FilePath, lLines);
		}

		static bool TryGet(string key, string kind, out string value)
		{
			KeyValuePair<string, string> e;
			value = null;
			if (!Values.TryGetValue(key, out e) || e.Key != kind) return false;
			value = e.Value;
			return true;
		}

		public static int GetInt(string key, int defaultValue = 0)
		{
			string v;
			return TryGet(key, "int", out v) ? int.Parse(v, CultureInfo.InvariantCulture) : defaultValue;
		}

		public static float GetFloat(string key, float defaultValue = 0f)
		{
			string v;
			return TryGet(key, "float", out v) ? float.Parse(v, CultureInfo.InvariantCulture) : defaultValue;
		}

		public static void SetInt(string key, int value)
		{
			Set(key, "int", value.ToString(CultureInfo.InvariantCulture));
		}

		public static void SetFloat(string key, float value)
		{
			Set(key, "float", value.ToString("R", CultureInfo.InvariantCulture));
		}
	}
}
