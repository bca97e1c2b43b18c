using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Owns the UI root, the camera and every screen and overlay. One screen is active at a time;
/// overlays open over it independently. A press goes only to the screen or overlay that holds the
/// pressed object.
/// </summary>
public static class CUIManager
{
	public static Camera mpCamera;
	// The camera's height in pixels.
	public static float CameraPixelSize;

	static GameObject mpUIRoot;
	static Dictionary<string, GameObject> mpScreens;
	static Dictionary<string, GameObject> mpOverlays;
	static GameObject mpActiveScreen;
	static List<GameObject> mlOpenOverlays;

	public static void Initialise()
	{
		mpUIRoot = new GameObject("UI Root (2D)");
		GameObject pCamera = new GameObject("Camera");
		pCamera.transform.parent = mpUIRoot.transform;
		mpCamera = pCamera.AddComponent<Camera>();
		CameraPixelSize = 640.0f;

		mpScreens = new Dictionary<string, GameObject>();
		mpOverlays = new Dictionary<string, GameObject>();
		mlOpenOverlays = new List<GameObject>();

		// The splash is the first screen and names no other.
		AddScreen<CGTNScreen>(mpScreens, "Splash", "Splash");
		AddScreen<CMainMenuScreen>(mpScreens, "MainMenu", "MainMenu");
		AddScreen<CMultiplayerScreen>(mpScreens, "MultiplayerSetup", "MultiplayerSetup");
		AddScreen<CSourcesScreen>(mpScreens, "Sources", "Sources");
		AddScreen<COptionsScreen>(mpScreens, "Options", "Options");
		AddScreen<CCreditsScreen>(mpScreens, "Credits", "Credits");
		AddScreen<CUIScreen>(mpScreens, "Gameplay", "Gameplay");
		AddScreen<CUIScreen>(mpScreens, "GameplaySkirmish", "GameplaySkirmish");
		AddScreen<CUIScreen>(mpScreens, "GameplayMultiplayer", "GameplayMultiplayer");
		AddScreen<CGameOverScreen>(mpScreens, "GameOver", "GameOver");
		AddScreen<CTutorialTransitionScreen>(mpScreens, "TutorialTransition", "TutorialTransition");

		// Overlay objects are named after the overlay with "Panel" appended; CRegionInfo tells
		// its two sides apart by that name.
		AddScreen<CDifficultyPanel>(mpOverlays, "Difficulty", "DifficultyPanel");
		AddScreen<CExitPanel>(mpOverlays, "ExitGame", "ExitGamePanel");
		AddScreen<CHelpGuidePanel>(mpOverlays, "HelpGuide", "HelpGuidePanel");
		AddScreen<COptionsPanel>(mpOverlays, "InGameOptions", "InGameOptionsPanel");
		AddScreen<CQuitPanel>(mpOverlays, "Quit", "QuitPanel");
		AddScreen<CActionPanel>(mpOverlays, "Action", "ActionPanel");
		AddScreen<CActionPanelMultiplayer>(mpOverlays, "ActionMultiplayer", "ActionMultiplayerPanel");
		AddScreen<CActionInfoPanel>(mpOverlays, "ActionInfo", "ActionInfoPanel");
		AddScreen<CAttackPanel>(mpOverlays, "Attack", "AttackPanel");
		AddScreen<CRegionInfo>(mpOverlays, "AttackRegionInfo", "AttackRegionInfoPanel");
		AddScreen<CRegionInfo>(mpOverlays, "DefendRegionInfo", "DefendRegionInfoPanel");
		AddScreen<CBattlePanel>(mpOverlays, "Battle", "BattlePanel");
		AddScreen<CBudgetPanel>(mpOverlays, "Budget", "BudgetPanel");
		AddScreen<CConfirmPanel>(mpOverlays, "Confirm", "ConfirmPanel");
		AddScreen<CDeployPanel>(mpOverlays, "Deploy", "DeployPanel");
		AddScreen<CElectionPanel>(mpOverlays, "Election", "ElectionPanel");
		AddScreen<CEventPanel>(mpOverlays, "Event", "EventPanel");
		AddScreen<CEventInfo>(mpOverlays, "EventInfo", "EventInfoPanel");
		AddScreen<CPhaseInfoPanel>(mpOverlays, "PhaseInfo", "PhaseInfoPanel");
		AddScreen<CMultiplayerTurnPanel>(mpOverlays, "MultiplayerTurn", "MultiplayerTurnPanel");
		AddScreen<CMultiplayerDeathPanel>(mpOverlays, "MultiplayerDeath", "MultiplayerDeathPanel");
		AddScreen<CTutorialPanel>(mpOverlays, "Tutorial", "TutorialPanel");
		AddScreen<CFightPanel>(mpOverlays, "Fight", "FightPanel");

		// Every script is initialised while its object is still inactive, so Initialise runs
		// before its first Awake and OnEnable.
		foreach (GameObject pScreen in mpScreens.Values)
		{
			pScreen.GetComponent<CGameScreen>().Initialise();
		}
		foreach (GameObject pOverlay in mpOverlays.Values)
		{
			pOverlay.GetComponent<CGameScreen>().Initialise();
			// Overlays start hidden whole, as the scene holds them.
			pOverlay.SetActiveRecursively(false);
		}

		SetActiveScreen("Splash");
	}

	static void AddScreen<T>(Dictionary<string, GameObject> pTable, string sName, string sObjectName) where T : CGameScreen
	{
		GameObject pObject = new GameObject(sObjectName);
		pObject.active = false;
		pObject.transform.parent = mpUIRoot.transform;
		pObject.AddComponent<T>();
		pTable.Add(sName, pObject);
	}

	/// <summary>
	/// Hands a press to the screen or overlay holding the pressed object (a hidden one is not hit).
	/// </summary>
	public static void Update()
	{
		RaycastHit pHit;

		if (Input.GetMouseButtonDown(0) && Physics.Raycast(mpCamera.ScreenPointToRay(Input.mousePosition), out pHit))
		{
			for (Transform pTransform = pHit.collider.transform; pTransform != null; pTransform = pTransform.parent)
			{
				CGameScreen pScreen = pTransform.GetComponent<CGameScreen>();

				if (pScreen != null)
				{
					pScreen.OnButtonPress();
					return;
				}
			}
		}
	}

	/// <summary>
	/// Switches screens at once; the fades and the two transition flags change nothing here.
	/// </summary>
	public static void SetActiveScreen(string sName, float fFadeOut = -1.0f, float fFadeIn = -1.0f, bool bFlagA = false, bool bFlagB = false)
	{
		GameObject pScreen;

		if (!mpScreens.TryGetValue(sName, out pScreen) || pScreen == mpActiveScreen)
		{
			return;
		}

		if (mpActiveScreen != null)
		{
			mpActiveScreen.active = false;
		}

		mpActiveScreen = pScreen;
		pScreen.active = true;
	}

	public static GameObject GetScreen(string sName)
	{
		GameObject pScreen;
		mpScreens.TryGetValue(sName, out pScreen);
		return pScreen;
	}

	public static GameObject GetOverlay(string sName)
	{
		GameObject pOverlay;
		mpOverlays.TryGetValue(sName, out pOverlay);
		return pOverlay;
	}

	public static CGameScreen GetOverlayScript(string sName)
	{
		GameObject pOverlay = GetOverlay(sName);
		return pOverlay != null ? pOverlay.GetComponent<CGameScreen>() : null;
	}

	public static void ShowOverlay(string sName, float fFade = -1.0f)
	{
		GameObject pOverlay = GetOverlay(sName);

		// A fresh show wakes the whole panel, children its code hid included (the battle's tokens
		// are hidden at each battle's end and only the unused ones are hidden again at the next);
		// showing an open overlay again changes nothing.
		if (pOverlay != null && !mlOpenOverlays.Contains(pOverlay))
		{
			mlOpenOverlays.Add(pOverlay);
			pOverlay.SetActiveRecursively(true);
		}
	}

	public static void HideOverlay(string sName, float fFade = -1.0f)
	{
		GameObject pOverlay = GetOverlay(sName);

		// The whole panel goes, so a panel that switches only its own object back on (the battle
		// panel does) stays out of sight until it is shown again.
		if (mlOpenOverlays.Remove(pOverlay))
		{
			pOverlay.SetActiveRecursively(false);
		}
	}

	public static void HideAllOverlays()
	{
		foreach (GameObject pOverlay in mlOpenOverlays)
		{
			pOverlay.SetActiveRecursively(false);
		}
		mlOpenOverlays.Clear();
	}

	public static bool IsActiveOverlay(string sName)
	{
		return mlOpenOverlays.Contains(GetOverlay(sName));
	}

	/// <summary>
	/// A child of the active screen, such as its "GameLayer".
	/// </summary>
	public static GameObject GetGameScreenChild(string sName)
	{
		return mpActiveScreen.transform.FindChild(sName).gameObject;
	}

	public static void TrackCameraToPosition(float fX, float fY)
	{
		mpCamera.transform.position = new Vector3(fX, fY, mpCamera.transform.position.z);
	}

	public static void TrackCameraToOrigin()
	{
		TrackCameraToPosition(0.0f, 0.0f);
	}

	public static void TrackCameraToOriginOffset(float fX, float fY)
	{
		TrackCameraToPosition(fX, fY);
	}
}
