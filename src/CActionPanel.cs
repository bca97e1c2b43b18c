/*
 * Drives the single-player action tab. Initialise finds the four cost labels and four
 * disable-capable buttons under the ActionTab child, then fills the labels from
 * CStatsManager.Stats. A press casts a ray from the mouse through the UI camera and picks the
 * action by the name of the GameObject it hits. The game's budget state changes only when the
 * matching button is not disabled. In the tutorial the same press also locks that button and fires
 * the game's matching callback, and OnEnable lifts those locks each time the panel is shown.
 */
using UnityEngine;

public class CActionPanel : CGameScreen
{
	// Variables
	private UIImageButton mpButtonRedeploy;
	private UIImageButton mpButtonIntel;
	private UIImageButton mpButtonTroop;
	private UILabel mpTextRedeploy;
	private UILabel mpTextIntel;
	private UILabel mpTextTroop;
	private UILabel mpTextInternal;
	private UIImageButtonWithDisable mpHireOfficerButton;
	private UIImageButtonWithDisable mpRedeployButton;
	private UIImageButtonWithDisable mpIntelButton;
	private UIImageButtonWithDisable mpInternalAffairsButton;

	// Unity script
	public override void Initialise()
	{
		// The button names looked up here are the same names OnButtonPress switches on, because
		// presses are routed by the name of the hit GameObject.
		Transform lActionTab = transform.FindChild("Anchor - Right").FindChild("Actions").FindChild("ActionTab");
		mpTextRedeploy = lActionTab.FindChild("Action_Redeploy_Text").GetComponent<UILabel>();
		mpTextIntel = lActionTab.FindChild("Action_IntelGathering_Text").GetComponent<UILabel>();
		mpTextTroop = lActionTab.FindChild("Action_HireOfficer_Text").GetComponent<UILabel>();
		mpTextInternal = lActionTab.FindChild("Action_InternalAffairs_Text").GetComponent<UILabel>();
		mpHireOfficerButton = lActionTab.FindChild("Hire_Officer_Button").GetComponent<UIImageButtonWithDisable>();
		mpRedeployButton = lActionTab.FindChild("Redeploy_Button").GetComponent<UIImageButtonWithDisable>();
		mpIntelButton = lActionTab.FindChild("Intel_Button").GetComponent<UIImageButtonWithDisable>();
		mpInternalAffairsButton = lActionTab.FindChild("Internal_Affairs_Button").GetComponent<UIImageButtonWithDisable>();
		
		GameStats lStats = CStatsManager.Stats;
		// Costs are shown in thousands with a "$" prefix, so a HireCost of 5 becomes "$5K". The
		// argument order here is hire, redeploy, intel, affairs.
		SetActionCostText("$" + lStats.HireCost.ToString() + "K", "$" + lStats.RedeployCost.ToString() + "K", "$" + lStats.IntelCost.ToString() + "K", "$" + lStats.AffairsCost.ToString() + "K");
	}


	private void Awake()
	{
	}

	public void OnEnable()
	{
		base.OnEnable();

		// Every showing of the panel re-enables all four actions, clearing any tutorial locks set on
		// earlier presses.
		SetActionPanelButtonStates(true, true, true, true);
	}

	// Methods
	public override void OnButtonPress()
	{
		// The ray starts at the mouse position projected through the UI camera. Physics.Raycast
		// reports the nearest collider, and a press that hits nothing does nothing.
		Ray lRay = CUIManager.mpCamera.ScreenPointToRay(Input.mousePosition);
		
		RaycastHit lHit;
		
		if (Physics.Raycast(lRay, out lHit, Mathf.Infinity))
		{
			CGame lGame = CGameManager.mpGame;
			switch (lHit.collider.gameObject.name)
			{
			case  "Hire_Officer_Button":

				// A disabled button is ignored entirely. The budget state does not change, and no
				// callback fires either, because the tutorial check below tests the same flag
				// before it is set.
				if(!this.mpHireOfficerButton.disabled)
				{lGame.ChangeBudgetState(EBudgetState.BS_Hire);}
				
				// In the tutorial a press that finds the button enabled locks it and fires the
				// tutorial callback, so the callback runs once.
				if (CGameManager.meGameMode == EGameMode.GM_Tutorial && !this.mpHireOfficerButton.disabled)
				{
					this.mpHireOfficerButton.disabled = true;

					CGameStoryTutorial lStory = (CGameStoryTutorial)lGame;

					if (lGame.onHireTroopsButtonPress != null)
					{
						lGame.onHireTroopsButtonPress();
					}
				}
				break;
				
			case "Redeploy_Button":

				if(!this.mpRedeployButton.disabled)
				{lGame.ChangeBudgetState(EBudgetState.BS_Redeploy);}
				
				if (CGameManager.meGameMode == EGameMode.GM_Tutorial && !this.mpRedeployButton.disabled)
				{
					this.mpRedeployButton.disabled = true;
					
					CGameStoryTutorial lStory = (CGameStoryTutorial)lGame;
					
					if (lGame.onRedeployButtonPress != null)
					{
						lGame.onRedeployButtonPress();
					}
				}
				break;

			case "Internal_Affairs_Button":

				if(!this.mpInternalAffairsButton.disabled)
				{lGame.ChangeBudgetState(EBudgetState.BS_Affairs);}
				
				if (CGameManager.meGameMode == EGameMode.GM_Tutorial && !this.mpInternalAffairsButton.disabled)
				{
					this.mpInternalAffairsButton.disabled = true;
					
					CGameStoryTutorial lStory = (CGameStoryTutorial)lGame;
					
					if (lGame.onInternalAffairsButtonPress != null)
					{
						lGame.onInternalAffairsButtonPress();
					}
				}
				break;
				
			case "Intel_Button":

				if(!this.mpIntelButton.disabled)
				{lGame.ChangeBudgetState(EBudgetState.BS_Intel);}
				
				if (CGameManager.meGameMode == EGameMode.GM_Tutorial && !this.mpIntelButton.disabled)
				{
					this.mpIntelButton.disabled = true;
					
					CGameStoryTutorial lStory = (CGameStoryTutorial)lGame;
					
					if (lGame.onIntelButtonPress != null)
					{
						lGame.onIntelButtonPress();
					}
				}
				break;

			default:
				break;
			}
		}
	}

	/// <summary>
	/// The arguments come in hire, redeploy, internal affairs, intel order, which differs from
	/// SetActionCostText. Passing true enables a button by clearing its disabled flag.
	/// </summary>
	public void SetActionPanelButtonStates(bool bHireState, bool bRedeployState, bool bInternalAffairsState, bool bIntelState)
	{
		mpHireOfficerButton.disabled = !bHireState;
		mpRedeployButton.disabled = !bRedeployState;
		mpIntelButton.disabled = !bIntelState;
		mpInternalAffairsButton.disabled = !bInternalAffairsState;
	}

	/// <summary>
	/// Each label receives its string unchanged, so the caller supplies formatting such as the "$"
	/// prefix and "K" suffix.
	/// </summary>
	public void SetActionCostText(string hire, string redeploy, string intel, string affairs)
	{
		mpTextRedeploy.text = redeploy;
		mpTextIntel.text = intel;
		mpTextTroop.text = hire;
		mpTextInternal.text = affairs;
	}
}
