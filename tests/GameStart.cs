// Starts the game afresh inside the test process as the host does: a new scene, the game's static
// state as a new process has it, and saved settings in a file of the test's own.
using System;
using System.IO;
using System.Reflection;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

public static class GameStart
{
	public static string NewPrefsFile()
	{
		return Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid().ToString("N") + ".txt");
	}

	/// <summary>
	/// A new start of the program; the same prefs file again is a restart that reads them back.
	/// </summary>
	public static void Start(string sPrefsFile = null)
	{
		StandIn.Reset();

		foreach (Type pType in typeof(Main).Assembly.GetTypes())
		{
			if (pType.ContainsGenericParameters)
			{
				continue;
			}

			foreach (FieldInfo pField in pType.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
			{
				if (!pField.IsLiteral && !pField.IsInitOnly)
				{
					pField.SetValue(null, pField.FieldType.IsValueType ? Activator.CreateInstance(pField.FieldType) : null);
				}
			}
		}

		PlayerPrefs.FilePath = sPrefsFile ?? NewPrefsFile();
		Host.Start();
	}

	/// <summary>
	/// Past the splash, on the main menu.
	/// </summary>
	public static void ToMainMenu(string sPrefsFile = null)
	{
		Start(sPrefsFile);
		Host.Wait(3.5f);
	}
}
