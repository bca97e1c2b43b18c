// Stand-in for NGUI's NGUITools helpers and its Localization component.
using System;
using UnityEngine;

public static class NGUITools
{
	/// <summary> A random integer from min to max, both included. </summary>
	public static int RandomRange(int min, int max)
	{
		if (min == max) return min;
		return UnityEngine.Random.Range(min, max + 1);
	}

	/// <summary> A new child of parent (named after T without "UI", on parent's layer) carrying a new T. </summary>
	public static T AddWidget<T>(GameObject parent) where T : UIWidget
	{
		string name = typeof(T).Name;
		if (name.StartsWith("UI")) name = name.Substring(2);
		GameObject go = new GameObject(name);
		if (parent != null)
		{
			go.transform.parent = parent.transform;
			go.layer = parent.layer;
		}
		go.transform.localPosition = Vector3.zero;
		go.transform.localScale = Vector3.one;
		return go.AddComponent<T>();
	}

	internal static float Clamp01(float v) { return v < 0f ? 0f : (v > 1f ? 1f : v); }

	/// <summary> The T already on go, or null (never adds one). </summary>
	internal static T FindOn<T>(GameObject go) where T : Component
	{
		foreach (Component c in go.components)
			if (c is T) return (T)c;
		return null;
	}

	/// <summary>
	/// The T on go, else the first T met walking its active children depth first, or null (never
	/// adds one).
	/// </summary>
	internal static T FindInChildren<T>(GameObject go) where T : Component
	{
		T lFound = FindOn<T>(go);
		if (lFound != null) return lFound;
		foreach (Transform t in go.transform.ChildList)
		{
			if (!t.gameObject.activeSelfFlag) continue;
			lFound = FindInChildren<T>(t.gameObject);
			if (lFound != null) return lFound;
		}
		return null;
	}
}

/// <summary> Holds the language files and the name of the chosen language. </summary>
public class Localization : MonoBehaviour
{
	static Localization mInstance;

	/// <summary> The Localization in the scene, else a new one on a new object. </summary>
	public static Localization instance
	{
		get
		{
			if (mInstance == null)
			{
				Localization[] found = (Localization[])UnityEngine.Object.FindObjectsOfType(typeof(Localization));
				mInstance = found.Length > 0 ? found[0] : new GameObject("_Localization").AddComponent<Localization>();
			}
			return mInstance;
		}
	}

	public TextAsset[] languages;
	string mLanguage;

	void Awake()
	{
		if (mInstance == null) mInstance = this;
	}

	/// <summary> The chosen language's name (the first file's when none has been chosen). </summary>
	public string currentLanguage
	{
		get
		{
			if (string.IsNullOrEmpty(mLanguage) && languages != null && languages.Length > 0 && languages[0] != null)
				currentLanguage = languages[0].name;
			return mLanguage;
		}
		set { mLanguage = value; }
	}
}
