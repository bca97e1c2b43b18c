/*
 * Drives the tutorial overlay. It has an event frame with title, character name and description,
 * an info frame, and a set of highlight objects placed over HUD controls. Awake finds most of
 * these by path under the screen's anchors, and SetTutorialPanelState shows or hides them
 * together. A press on the panel's own end-phase button is passed to whatever callback has been
 * assigned to onEndButtonPress. When the panel is disabled, it re-enables the main HUD's end-phase
 * button.
 */
using UnityEngine;

public class CTutorialPanel : CGameScreen {

	/// <summary>
	/// Callback type for the tutorial's end-phase button; a handler is assigned to onEndButtonPress
	/// from outside this class.
	/// </summary>
	public delegate void OnEndButtonPress();
	public OnEndButtonPress onEndButtonPress;
	
	public GameEvent mpEvent; // The associated event
	
	// The character object for the event
	public UISprite mpCharacter;
	
	// The description text for the event
	public UILabel mpDescription;
	public UILabel mpTitle;
	public UILabel mpCharName;
	public GameObject mpEventFrame;
	
	// Text for the UI_Info_Text
	public UILabel mpInfoText;
	public UILabel mpInfoTitleText;
	public GameObject mpInfoFrame;
	
	public GameObject mpRegionInfoHighlight;
	public GameObject mpEndPhaseHighlight;
	public GameObject mpEndPhaseButton;
	public GameObject mpHireOfficerHighlight;
	public GameObject mpIntelHighlight;
	public GameObject mpInternalAffairsHighlight;
	public GameObject mpRedeployHighlight;
	public GameObject mpBudgetHighlight;
	public GameObject mpCorruptionHighlight;
	public GameObject mpOptionsHighlight;
	public GameObject mpStreetPriceHighlight;
	public GameObject mpAddTroopsHighlight;
	public GameObject mpAttackHighlight;
	public GameObject mpCancelHighlight;
	public GameObject mpConfirmHighlight;
	public GameObject mpConfirmDeploymentHighlight;
	public GameObject mpRemoveTroopsHighlight;
	public GameObject mpCollisionMask;
	
	// Use this for initialization
	void Awake () {
		// These lookups overwrite any values already held by the same public fields. If a named
		// child is missing, FindChild returns null and the chained .gameObject or GetComponent
		// call throws. Fields not assigned here, such as mpCharacter, mpEvent and
		// mpOptionsHighlight, keep whatever was set on the component.
		Transform pEventParent = transform.FindChild("Anchor - Center").FindChild("EventFrame");
		mpDescription = pEventParent.FindChild("Event_Info_Text").gameObject.GetComponent<UILabel>();
		mpCharName = pEventParent.FindChild("Event_CharName_Text").gameObject.GetComponent<UILabel>();
		mpTitle = pEventParent.FindChild("Event_Title_Text").gameObject.GetComponent<UILabel>();
		mpEventFrame = pEventParent.gameObject;
		
		mpRegionInfoHighlight = transform.FindChild("Anchor - Bottom Left").FindChild("RegionInfo_Highlight").gameObject;
		mpEndPhaseHighlight = transform.FindChild("Anchor - Bottom Right").FindChild("EndPhase_Highlight").gameObject;
		mpEndPhaseButton = transform.FindChild("Anchor - Bottom Right").FindChild("EndPhaseButton").gameObject;

		mpHireOfficerHighlight = transform.FindChild("Anchor - Right").FindChild("HireOfficer_Highlight").gameObject;
		mpIntelHighlight = transform.FindChild("Anchor - Right").FindChild("Intel_Highlight").gameObject;
		mpInternalAffairsHighlight = transform.FindChild("Anchor - Right").FindChild("InternalAffairs_Highlight").gameObject;
		mpRedeployHighlight = transform.FindChild("Anchor - Right").FindChild("Redeploy_Highlight").gameObject;
		
		mpBudgetHighlight = transform.FindChild("Anchor - Top").FindChild("Budget_Highlight").gameObject;
		mpCorruptionHighlight = transform.FindChild("Anchor - Top").FindChild("Corruption_Highlight").gameObject;
		mpStreetPriceHighlight = transform.FindChild("Anchor - Top").FindChild("StreetPrice_Highlight").gameObject;
		
		// The collision mask is found here, but SetTutorialPanelState leaves its active state
		// unchanged.
		mpCollisionMask = transform.FindChild("Anchor - Stretch").FindChild("CollisionMask").gameObject;
		
		mpInfoFrame = transform.FindChild("Anchor - Left").FindChild("InfoFrame").gameObject;
		mpInfoTitleText = transform.FindChild("Anchor - Left").FindChild("InfoFrame").FindChild("UI_Info_Title_Text").GetComponent<UILabel>();
		mpInfoText = transform.FindChild("Anchor - Left").FindChild("InfoFrame").FindChild("UI_Info_Text").GetComponent<UILabel>();
		
		mpAddTroopsHighlight = transform.FindChild("Anchor - Bottom").FindChild("AddTroops_Highlight").gameObject;
		mpAttackHighlight = transform.FindChild("Anchor - Bottom").FindChild("Attack_Highlight").gameObject;
		mpCancelHighlight = transform.FindChild("Anchor - Bottom").FindChild("Cancel_Highlight").gameObject;
		mpConfirmHighlight = transform.FindChild("Anchor - Bottom").FindChild("Confirm_Highlight").gameObject;
		mpConfirmDeploymentHighlight = transform.FindChild("Anchor - Bottom").FindChild("ConfirmDeployment_Highlight").gameObject;
		mpRemoveTroopsHighlight = transform.FindChild("Anchor - Bottom").FindChild("RemoveTroops_Highlight").gameObject;
	}
	
	void OnDisable()
	{
		// Both checks let the panel be disabled when there is no current game or HUD screen.
		if (CGameManager.mpGame != null && CGameManager.mpGame.UIScreen != null)
		{
			// Setting the HUD's end-phase button active on each disable means closing the tutorial
			// restores that button.
			CGameManager.mpGame.UIScreen.SetEndPhaseButtonState(true);	
		}
	}
	
    public override void OnButtonPress()
    {
        Ray pRay = CUIManager.mpCamera.ScreenPointToRay(Input.mousePosition);
        RaycastHit pHit;
		
        if (Physics.Raycast(pRay, out pHit, Mathf.Infinity))
        {
            switch (pHit.collider.gameObject.name)
            {
			case "EndPhaseButton":
				// With no handler assigned, the press is ignored instead of throwing.
				if (onEndButtonPress != null)
				{
					onEndButtonPress();
				}
				break;
            }
        }
    }
	
	/// <summary>
	/// Replaces the three placeholders in a fixed order: faction, then region, then value. Each
	/// step works on the previous result, so a faction text that itself contains %Region is then
	/// replaced by the region text. Example: "%Faction holds %Region" with "Police" and "North"
	/// gives "Police holds North"; a placeholder absent from the text changes nothing.
	/// </summary>
	string ReplaceText(string text, string factionText, string regionText, string valueText)
	{
		string sText = text;
		sText = sText.Replace("%Faction", factionText);
		sText = sText.Replace("%Region", regionText);
		sText = sText.Replace("%Value", valueText);
		
		return sText;
	}
	
	/// <summary>
	/// Sets every listed frame and highlight, plus the panel's own end-phase button, to the same
	/// active state along with all their children. No single highlight is chosen here.
	/// </summary>
	public void SetTutorialPanelState(bool bState)
	{
		mpInfoFrame.SetActiveRecursively(bState);
		mpEventFrame.SetActiveRecursively(bState);
		
		mpRegionInfoHighlight.SetActiveRecursively(bState);
		mpEndPhaseHighlight.SetActiveRecursively(bState);
		mpEndPhaseButton.SetActiveRecursively(bState);
		
		mpHireOfficerHighlight.SetActiveRecursively(bState);
		mpIntelHighlight.SetActiveRecursively(bState);
		mpInternalAffairsHighlight.SetActiveRecursively(bState);
		mpRedeployHighlight.SetActiveRecursively(bState);
		
		mpBudgetHighlight.SetActiveRecursively(bState);
		mpCorruptionHighlight.SetActiveRecursively(bState);
		mpStreetPriceHighlight.SetActiveRecursively(bState);

		mpAddTroopsHighlight.SetActiveRecursively(bState);
		mpAttackHighlight.SetActiveRecursively(bState);
		mpCancelHighlight.SetActiveRecursively(bState);
		mpConfirmHighlight.SetActiveRecursively(bState);
		mpConfirmDeploymentHighlight.SetActiveRecursively(bState);
		mpRemoveTroopsHighlight.SetActiveRecursively(bState);
	}
}
