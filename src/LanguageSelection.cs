using UnityEngine;

/// <summary>
/// Script used in conjunction with UIPopupList. Selecting an item within the UIPopupList selection will select the specified language.
/// </summary>

[RequireComponent(typeof(UIPopupList))]
[AddComponentMenu("NGUI/Interaction/Language Selection")]
public class LanguageSelection : MonoBehaviour
{
	UIPopupList mList;
    
	/// <summary>
	/// Start listening for localization changes.
	/// </summary>

	void Start()
	{
		mList = GetComponent<UIPopupList>();
		UpdateList();
		// The popup calls OnLanguageSelection by name on this GameObject when the choice changes.
		mList.eventReceiver = gameObject;
		mList.functionName = "OnLanguageSelection";
	}

	/// <summary>
	/// Update the available list of choices.
	/// </summary>

	void UpdateList ()
	{
		if (Localization.instance != null && Localization.instance.languages != null)
		{
			// Rebuilds the list from the loaded language assets, skipping null entries; with no
			// localisation instance the list stays as it was.
			mList.items.Clear();

			for (int i = 0, imax = Localization.instance.languages.Length; i < imax; ++i)
			{
				TextAsset ta = Localization.instance.languages[i];
				if (ta != null) mList.items.Add(ta.name);
			}

			// The popup shows the language already in use rather than the first item.
			mList.selection = Localization.instance.currentLanguage;
		}
	}

	/// <summary>
	/// Change the localization language.
	/// </summary>

	void OnLanguageSelection (string language)
	{
		if (Localization.instance != null) Localization.instance.currentLanguage = language;
	}
}
