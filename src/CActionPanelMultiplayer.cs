/*
 * Runs the multiplayer action tab. Awake finds the four cost labels and fills them from
 * CStatsManager.Stats. A press raycasts from the mouse through the UI camera and maps the hit
 * GameObject's name to a budget state. Unlike the single-player panel, it has no disable check or
 * tutorial handling, and bribe takes the place of internal affairs.
 */
using UnityEngine;

public class CActionPanelMultiplayer : CGameScreen
{
	// Variables
	private UIImageButton mpButtonRedeploy;
	private UIImageButton mpButtonIntel;
	private UIImageButton mpButtonTroop;
	private UILabel mpTextRedeploy;
	private UILabel mpTextIntel;
	private UILabel mpTextTroop;
	private UILabel mpTextBribe;

	// Unity script

	private void Awake()
	{
		Transform lActionTab = transform.FindChild("Anchor - Right").FindChild("Actions").FindChild("ActionTab");
		mpTextRedeploy = lActionTab.FindChild("Action_Redeploy_Text").GetComponent<UILabel>();
		mpTextIntel = lActionTab.FindChild("Action_IntelGathering_Text").GetComponent<UILabel>();
		mpTextTroop = lActionTab.FindChild("Action_HireOfficer_Text").GetComponent<UILabel>();
		mpTextBribe = lActionTab.FindChild("Action_Bribe_Text").GetComponent<UILabel>();
		
		GameStats lStats = CStatsManager.Stats;
		// Costs carry only a "$" prefix with no "K" suffix, so a HireCost of 5 shows as "$5".
		SetActionCostText("$" + lStats.HireCost.ToString(), "$" + lStats.RedeployCost.ToString(), "$" + lStats.IntelCost.ToString(), "$" + lStats.BribeCost.ToString());
	}

	// Methods
	public override void OnButtonPress()
	{
		Ray lRay = CUIManager.mpCamera.ScreenPointToRay(Input.mousePosition);

		RaycastHit lHit;

		if (Physics.Raycast(lRay, out lHit, Mathf.Infinity))
		{
			CGame lGame = CGameManager.mpGame;
			// A name that matches no case falls to default and leaves the budget state unchanged.
			switch (lHit.collider.gameObject.name)
			{
			case "Hire_Officer_Button":
				lGame.ChangeBudgetState(EBudgetState.BS_Hire);
				break;
				
			case "Bribe_Button":
				lGame.ChangeBudgetState(EBudgetState.BS_Bribe);
				break;
				
			case "Intel_Button":
				lGame.ChangeBudgetState(EBudgetState.BS_Intel);
				break;
				
			case "Redeploy_Button":
				lGame.ChangeBudgetState(EBudgetState.BS_Redeploy);
				break;

			default:
				break;
			}
		}
	}
	
	public void SetActionCostText(string hire, string redeploy, string intel, string bribe)
	{
		mpTextRedeploy.text = redeploy;
		mpTextIntel.text = intel;
		mpTextTroop.text = hire;
		mpTextBribe.text = bribe;
	}
}
