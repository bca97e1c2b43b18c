/*
 * Runs a right-anchored info panel made of three sub-panels: a general mode panel (title, text,
 * cost), a redeploy panel (title, text) and an attack panel (title, text and four title/cost
 * rows). Initialise looks up every label once by child name and caches it in fields, so it must
 * run before any setter. Each SetInfoText* call activates one sub-panel, deactivates the other two
 * and then fills the labels of the one shown.
 */
using UnityEngine;

public class CActionInfoPanel : CGameScreen 
{
	/// <summary>
	/// Labels of the general ModeInfo sub-panel; mpCost is also written by SetCost and HideCost.
	/// </summary>
	UILabel mpTitle;
	UILabel mpText;
	UILabel mpCost;
	
	UILabel mpAttackTitle1;
	UILabel mpAttackCost1;
	UILabel mpAttackTitle2;
	UILabel mpAttackCost2;
	
	UILabel mpAttackTitle3;
	UILabel mpAttackCost3;
	UILabel mpAttackTitle4;
	UILabel mpAttackCost4;
	
	UILabel mpTitleAttackInfo;
	UILabel mpAttackInfoText;
	
	UILabel mpTitleRedeploy;
	UILabel mpRedeployText;
	
	/// <summary>
	/// Sub-panel roots, switched together so exactly one is active after any SetInfoText* call.
	/// </summary>
	GameObject pModeAttack;
	GameObject pModeRedeploy;
	GameObject pMode;
	
	public override void Initialise()
	{
		// Every lookup uses an exact child name; if one is absent FindChild returns null and the
		// chained call throws, so the prefab hierarchy must match these strings.
		Transform tempPanel = transform.FindChild("Anchor - Right").FindChild("ModeInfo");

		pMode = tempPanel.gameObject;
		
		mpTitle = tempPanel.FindChild("UI_ModeInfo_Title_Text").GetComponent<UILabel>();
		mpText = tempPanel.FindChild("UI_ModeInfo_Text").GetComponent<UILabel>();
		mpCost = tempPanel.FindChild("UI_ModeInfo_Cost_Text").GetComponent<UILabel>();
		
		tempPanel = transform.FindChild("Anchor - Right").FindChild("ModeInfoRedeploy");

		pModeRedeploy = tempPanel.gameObject;
		
		mpTitleRedeploy = tempPanel.FindChild("UI_ModeInfo_Title_Text").GetComponent<UILabel>();
		mpRedeployText = tempPanel.FindChild("UI_ModeInfo_Text").GetComponent<UILabel>();
		
		tempPanel = transform.FindChild("Anchor - Right").FindChild("ModeInfoBattleCost");

		pModeAttack = tempPanel.gameObject;
		
		mpTitleAttackInfo = tempPanel.FindChild("UI_ModeInfo_Title_Text").GetComponent<UILabel>();
		mpAttackInfoText = tempPanel.FindChild("UI_ModeInfo_Text01").GetComponent<UILabel>();
		
		mpAttackTitle1 = tempPanel.FindChild("Attack_Phase_Instruction_Cost_Title_1").GetComponent<UILabel>();
		mpAttackCost1 = tempPanel.FindChild("Attack_Phase_Instruction_Cost_1").GetComponent<UILabel>();
		mpAttackTitle2 = tempPanel.FindChild("Attack_Phase_Instruction_Cost_Title_2").GetComponent<UILabel>();
		mpAttackCost2 = tempPanel.FindChild("Attack_Phase_Instruction_Cost_2").GetComponent<UILabel>();
		
		mpAttackTitle3 = tempPanel.FindChild("Attack_Phase_Instruction_Cost_Title_3").GetComponent<UILabel>();
		mpAttackCost3 = tempPanel.FindChild("Attack_Phase_Instruction_Cost_3").GetComponent<UILabel>();
		mpAttackTitle4 = tempPanel.FindChild("Attack_Phase_Instruction_Cost_Title_4").GetComponent<UILabel>();
		mpAttackCost4 = tempPanel.FindChild("Attack_Phase_Instruction_Cost_4").GetComponent<UILabel>();
	}

	/// <summary>
	/// The four cost strings are shown as passed, while the row titles are fetched from
	/// localisation on every call, using keys identical to the label names.
	/// </summary>
	public void SetInfoTextAttack(string actiontitle,string actiontext, string sCost1, string sCost2, string sCost3, string sCost4  )
	{
		pModeAttack.SetActiveRecursively(true);
		pMode.SetActiveRecursively(false);
		pModeRedeploy.SetActiveRecursively(false);
		
		mpAttackCost1.text = sCost1; 
		mpAttackCost2.text = sCost2;
		mpAttackCost3.text = sCost3;
		mpAttackCost4.text = sCost4;
		
		mpAttackTitle1.text = CLocalisationManager.GetText("Attack_Phase_Instruction_Cost_Title_1", CLocalisationManager.ETextType.EAllText);
		mpAttackTitle2.text = CLocalisationManager.GetText("Attack_Phase_Instruction_Cost_Title_2", CLocalisationManager.ETextType.EAllText);
		mpAttackTitle3.text = CLocalisationManager.GetText("Attack_Phase_Instruction_Cost_Title_3", CLocalisationManager.ETextType.EAllText);
		mpAttackTitle4.text = CLocalisationManager.GetText("Attack_Phase_Instruction_Cost_Title_4", CLocalisationManager.ETextType.EAllText);
		
		mpTitleAttackInfo.text = actiontitle;
		mpAttackInfoText.text = actiontext;
	}

	public void SetInfoTextRedeploy(string sRedeployTitle,string sRedeployText  )
	{
		pModeAttack.SetActiveRecursively(false);
		pMode.SetActiveRecursively(false);
		pModeRedeploy.SetActiveRecursively(true);

		mpTitleRedeploy.text = sRedeployTitle;
		mpRedeployText.text = sRedeployText;

	}

	public void SetInfoText(string actiontitle,string actiontext )
	{
		pModeAttack.SetActiveRecursively(false);
		pMode.SetActiveRecursively(true);
		pModeRedeploy.SetActiveRecursively(false);

		mpTitle.text = actiontitle;
		mpText.text = actiontext;
	}
	
	/// <summary>
	/// Writes only the cost label and does not change which sub-panel is active; for example
	/// SetCost(250) shows "Cost $250".
	/// </summary>
	public void SetCost(int cost)
	{
		mpCost.text = "Cost $"+cost.ToString();
	}
	
	/// <summary>
	/// Empties the text rather than deactivating the label, so the general panel stays as it is.
	/// </summary>
	public void HideCost()
	{
		mpCost.text = string.Empty;

	}
	
}
