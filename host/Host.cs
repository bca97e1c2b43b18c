// The start: a short example that plays the Unity engine's part for the game. It makes the object
// that carries Main, runs the frame loop on the stand-in engine, turns typed lines into presses and
// prints what the screen shows. Commands, one a line: press SCREEN/NAME, press REGION,
// wait SECONDS, show, quit.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;

public static class Host
{
	public const float FrameTime = 1.0f / 30.0f;

	/// <summary>
	/// Starts the game as Unity would: the object carrying Main, then its first frame.
	/// </summary>
	public static void Start()
	{
		new GameObject("Main").AddComponent<Main>();
		StandIn.Frame(FrameTime);
	}

	public static void Wait(float fSeconds)
	{
		for (float fTime = 0.0f; fTime < fSeconds && !StandIn.QuitRequested; fTime += FrameTime)
		{
			StandIn.Frame(FrameTime);
		}
	}

	/// <summary>
	/// The shown screen or overlay of that name, or null.
	/// </summary>
	public static GameObject Shown(string sScreen)
	{
		GameObject pScreen = CUIManager.GetScreen(sScreen);

		if (pScreen == null)
		{
			return CUIManager.IsActiveOverlay(sScreen) ? CUIManager.GetOverlay(sScreen) : null;
		}

		return pScreen.active ? pScreen : null;
	}

	/// <summary>
	/// "SCREEN/NAME" finds NAME below a shown screen or overlay, where the code put it, else makes
	/// it there as the missing prefab would have held it; a lone "REGION" is a region's collider.
	/// </summary>
	public static GameObject Find(string sTarget)
	{
		int nSlash = sTarget.IndexOf('/');

		if (nSlash < 0)
		{
			foreach (CRegion pRegion in (CRegion[])UnityEngine.Object.FindObjectsOfType(typeof(CRegion)))
			{
				if (pRegion.name == sTarget)
				{
					return pRegion.transform.FindChild("Collider").gameObject;
				}
			}
			return null;
		}

		GameObject pScreen = Shown(sTarget.Substring(0, nSlash));

		if (pScreen == null)
		{
			return null;
		}

		string sPath = sTarget.Substring(nSlash + 1);
		string[] pNames = sPath.Split('/');
		Transform pFound = FindBelow(pScreen.transform, pNames[0]);

		if (pFound == null)
		{
			return pScreen.transform.FindChild(sPath).gameObject;
		}

		return pNames.Length > 1 ? pFound.FindChild(sPath.Substring(pNames[0].Length + 1)).gameObject : pFound.gameObject;
	}

	static Transform FindBelow(Transform pParent, string sName)
	{
		for (int i = 0; i < pParent.childCount; i++)
		{
			Transform pChild = pParent.GetChild(i);

			if (pChild.name == sName)
			{
				return pChild;
			}

			Transform pFound = FindBelow(pChild, sName);

			if (pFound != null)
			{
				return pFound;
			}
		}

		return null;
	}

	/// <summary>
	/// Presses the object for one frame; false when it is not there to press.
	/// </summary>
	public static bool Press(string sTarget)
	{
		GameObject pObject = Find(sTarget);

		if (pObject == null)
		{
			return false;
		}

		StandIn.Press(pObject);
		StandIn.Frame(FrameTime);
		return true;
	}

	/// <summary>
	/// The active screen, the open overlays, and every shown label's text and sprite's name and
	/// colour below the UI root (the map too).
	/// </summary>
	public static string Show()
	{
		StringBuilder pText = new StringBuilder();
		Transform pRoot = GameObject.Find("UI Root (2D)").transform;

		// Looked up among the widgets there are: GetComponent would make a blank one on each object.
		mpLabels = new Dictionary<GameObject, UILabel>();
		mpSprites = new Dictionary<GameObject, UISprite>();
		foreach (UILabel pLabel in (UILabel[])UnityEngine.Object.FindObjectsOfType(typeof(UILabel)))
		{
			mpLabels[pLabel.gameObject] = pLabel;
		}
		foreach (UISprite pSprite in (UISprite[])UnityEngine.Object.FindObjectsOfType(typeof(UISprite)))
		{
			mpSprites[pSprite.gameObject] = pSprite;
		}

		for (int i = 0; i < pRoot.childCount; i++)
		{
			GameObject pChild = pRoot.GetChild(i).gameObject;

			if (!pChild.active)
			{
				continue;
			}

			string sName = pChild.name;

			if (pChild.GetComponent<CGameScreen>() == null)
			{
				pText.AppendLine("object " + sName);
			}
			else if (CUIManager.GetScreen(sName) == pChild)
			{
				pText.AppendLine("screen " + sName);
			}
			else if (CUIManager.IsActiveOverlay(sName.Substring(0, sName.Length - "Panel".Length)))
			{
				pText.AppendLine("overlay " + sName.Substring(0, sName.Length - "Panel".Length));
			}
			else
			{
				continue;
			}

			ShowWidgets(pChild.transform, "", pText);
		}

		return pText.ToString();
	}

	static Dictionary<GameObject, UILabel> mpLabels;
	static Dictionary<GameObject, UISprite> mpSprites;

	static void ShowWidgets(Transform pParent, string sPath, StringBuilder pText)
	{
		for (int i = 0; i < pParent.childCount; i++)
		{
			Transform pChild = pParent.GetChild(i);

			if (!pChild.gameObject.active)
			{
				continue;
			}

			string sChildPath = sPath + "/" + pChild.name;
			CRegion pRegion = (CRegion)pChild.gameObject.GetComponent("CRegion");

			// A region is one line: who holds it (its colour) and its troops, "?" under fog.
			if (pRegion != null)
			{
				Color pHeld = pRegion.mpSpriteColour.color;
				UILabel pTroops = pRegion.mpTroop.transform.FindChild("Region-TroopNumber").GetComponent<UILabel>();
				pText.AppendLine(string.Format(CultureInfo.InvariantCulture, "  region {0}: colour {1:0.00} {2:0.00} {3:0.00} troops {4}",
					pRegion.name, pHeld.r, pHeld.g, pHeld.b, pTroops.alpha > 0.0f ? pTroops.text : "?"));
				continue;
			}

			UILabel pLabel;
			UISprite pSprite;
			mpLabels.TryGetValue(pChild.gameObject, out pLabel);
			mpSprites.TryGetValue(pChild.gameObject, out pSprite);

			if (pLabel != null && pLabel.alpha > 0.0f && !string.IsNullOrEmpty(pLabel.text))
			{
				pText.AppendLine("  " + sChildPath + ": " + pLabel.text.Replace("\n", " "));
			}

			// A placeholder sprite nothing has named or tinted is not worth a line.
			if (pSprite != null && pSprite.alpha > 0.0f && (!string.IsNullOrEmpty(pSprite.spriteName) || pSprite.color != Color.white))
			{
				Color pColour = pSprite.color;
				pText.AppendLine(string.Format(CultureInfo.InvariantCulture, "  {0}: sprite {1} colour {2:0.00} {3:0.00} {4:0.00}",
					sChildPath, pSprite.spriteName, pColour.r, pColour.g, pColour.b));
			}

			ShowWidgets(pChild, sChildPath, pText);
		}
	}

	public static int Main(string[] pArgs)
	{
		Start();

		string sLine;

		while (!StandIn.QuitRequested && (sLine = Console.ReadLine()) != null)
		{
			string[] pWords = sLine.Trim().Split(new[] { ' ' }, 2);

			switch (pWords[0])
			{
				case "press":
					if (pWords.Length < 2 || !Press(pWords[1]))
					{
						Console.WriteLine("nothing to press: " + (pWords.Length < 2 ? "" : pWords[1]));
					}
					break;
				case "wait":
					Wait(float.Parse(pWords[1], CultureInfo.InvariantCulture));
					break;
				case "show":
					Console.Write(Show());
					break;
				case "quit":
					return 0;
				case "":
					break;
				default:
					Console.WriteLine("unknown command: " + sLine);
					break;
			}
		}

		return 0;
	}
}
