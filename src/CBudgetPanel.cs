/*
 * Fills and shows the budget summary screen. Awake looks up the advisor sprite and the labels
 * under BudgetFrame once. SetBudget or SetBudgetNoStreetPrice then write figures and texts that
 * arrive already computed. The two setters differ only in whether the street price group is shown
 * and filled. A click on the end phase button moves the game to its next phase, and disabling the
 * screen turns the shared end phase button back on.
 */
using UnityEngine;

public class CBudgetPanel : CGameScreen
{
	
	GameEvent mpEvent;
	UISprite mpCharacter;
	/// <summary>
	/// Parent of both street price labels, so the no-street-price variant can hide them as one
	/// group.
	/// </summary>
	GameObject mpStreetPriceParent;
	
	UILabel mpSummary;
	
	UILabel mpBudget;
	UILabel mpCorruption;
	UILabel mpCartel;
	
	
	UILabel mpAdvisorName;
	
	UILabel mpRegionIncomeValue;
	UILabel mpEventBonusValue;
	UILabel mpMissionBonusValue;
	UILabel mpMissionRewardText;
	UILabel mpTotalValue;
	
	UILabel mpStreetPriceValue;
	UILabel mpStreetPriceDescription;
	
	UILabel mpInternalAffairsDescription;
	UILabel mpInternalAffairsValue;
	UILabel mpInternalAffairsRegionDefected;
	
	UILabel mpTitleText;

	/// <summary>
	/// Children are found by fixed names, so the scene hierarchy must keep them. A missing child
	/// makes FindChild return null, and the chained .gameObject access then throws.
	/// </summary>
	void Awake()
	{
		Transform pBudgetFrame = transform.FindChild("Anchor - Center").FindChild("BudgetFrame");
		
		mpCharacter = pBudgetFrame.FindChild("Character").gameObject.GetComponent<UISprite>();
		
		Transform pIncome = pBudgetFrame.FindChild("Income");
		mpRegionIncomeValue = pIncome.FindChild("RegionIncome_Value_Text").gameObject.GetComponent<UILabel>();
		mpEventBonusValue = pIncome.FindChild("EventBonus_Value_Text").gameObject.GetComponent<UILabel>();
		mpMissionBonusValue = pIncome.FindChild("MissionBonus_Value_Text").gameObject.GetComponent<UILabel>();
		
		Transform pText = pBudgetFrame.FindChild("Text");
		mpSummary = pText.FindChild("Summary_Text").gameObject.GetComponent<UILabel>();
		mpTotalValue = pText.FindChild("Total_Value_Text").gameObject.GetComponent<UILabel>();
		mpAdvisorName = pText.FindChild("Budget_Advisor_Text").gameObject.GetComponent<UILabel>();
		mpTitleText = pText.FindChild("Title_Text").gameObject.GetComponent<UILabel>();
		
		Transform pStreetPrice = pBudgetFrame.FindChild("StreetPrice");
		mpStreetPriceParent = pStreetPrice.gameObject;
		mpStreetPriceValue = pStreetPrice.FindChild("StreetPrice_Value_Text").gameObject.GetComponent<UILabel>();
		mpStreetPriceDescription = pStreetPrice.FindChild("StreetPrice_Description_Text").gameObject.GetComponent<UILabel>();
		
		Transform pCorruption = pBudgetFrame.FindChild("Corruption");
		mpInternalAffairsValue = pCorruption.FindChild("InternalAffairs_Value_Text").gameObject.GetComponent<UILabel>();
		mpInternalAffairsDescription = pCorruption.FindChild("InternalAffairs_Description_Text").gameObject.GetComponent<UILabel>();
	}
	
	/// <summary>
	/// This hides the base OnEnable rather than overriding it, so the base version is called
	/// explicitly before the budget sound plays.
	/// </summary>
	public new void OnEnable()
	{
		base.OnEnable();
		
		CSoundManager.PlaySFX(ESFX.SFX_Budget, false);
	}
	
	/// <summary>
	/// Whatever closed the screen, the end phase button is enabled again once it is disabled.
	/// </summary>
	void OnDisable()
	{
		CGameManager.mpGame.UIScreen.SetEndPhaseButtonState(true);
	}
	
	public override void OnButtonPress()
	{
		CGame pGame = CGameManager.mpGame;
		
		Ray pRay = CUIManager.mpCamera.ScreenPointToRay(Input.mousePosition);
		RaycastHit pRaycastHit;
		// The layer mask argument restricts the ray to colliders on the masked layer. Of the hits,
		// only an object named EndPhaseButton does anything.
		if(Physics.Raycast(pRay, out pRaycastHit, Mathf.Infinity, 1048576))
		{
			switch(pRaycastHit.collider.gameObject.name)
			{
				case "EndPhaseButton":
					pGame.NextPhase();
					break;
				default:
					break;
			}
		}
	}
    /// <summary>
    /// Only formats and assigns its inputs. Money amounts are whole thousands shown with a K
    /// suffix.
    /// </summary>
    public void SetBudget(GameEvent pEvent, int nTotalRegionIncome, int nEventBonus, int nMissionBonus, int nTotalValue, bool advisorDead, string sMissionRewardText, string sStreetPriceValue, string sStreetPriceText, string sCorruptionText, string sInternalAffairsDescription, string sSummaryText, string sTitleText)
	{
        // Shown again here because an earlier SetBudgetNoStreetPrice call may have hidden it.
        mpStreetPriceParent.SetActiveRecursively(true);

        #region SPRITE
        // The sprite name has to be set before the advisor name line below, which derives the
        // shown name from it.
        if (advisorDead)
            mpCharacter.spriteName = "Advisor_2";
        else
            mpCharacter.spriteName = "Advisor_1";

        // Flags the NGUI sprite for a redraw after its sprite name changed.
        mpCharacter.MarkAsChanged();
        #endregion

        mpTitleText.text = sTitleText;
        // The name comes from the sprite just chosen, so a dead advisor shows the name tied to
        // Advisor_2.
        mpAdvisorName.text = CStatsManager.GetCharNameFromSprite(mpCharacter.spriteName);
  		mpRegionIncomeValue.text   = "$"+nTotalRegionIncome.ToString()+"K";
        // A negative bonus puts the sign in front of the dollar symbol. For example, -3 becomes "-
        // $3K", while 3 becomes "$3K".
        mpEventBonusValue.text     = (nEventBonus<0 ? "- " : string.Empty) + "$" + (Mathf.Abs(nEventBonus)).ToString()+"K";
        mpMissionBonusValue.text   = "$"+nMissionBonus.ToString()+"K";
        // Unlike the other amounts, the total has no dollar sign, so 120 is shown as "120K".
        mpTotalValue.text          = nTotalValue.ToString()+"K";

        mpStreetPriceValue.text       = "$" + sStreetPriceValue;
        mpStreetPriceDescription.text = sStreetPriceText;
 
        // Corruption arrives as text and only has a percent sign appended, so "40" becomes "40%".
        mpInternalAffairsValue.text = (sCorruptionText) + "%";
        mpInternalAffairsDescription.text = sInternalAffairsDescription;
        mpSummary.text = sSummaryText;
	}

    /// <summary>
    /// Same as SetBudget but without street price inputs. While hidden, the street price labels
    /// keep whatever text they last had.
    /// </summary>
    public void SetBudgetNoStreetPrice(GameEvent pEvent, int nTotalRegionIncome, int nEventBonus, int nMissionBonus, int nTotalValue, bool advisorDead, string sMissionRewardText, string sCorruptionText, string sInternalAffairsDescription, string sSummaryText, string sTitleText)
    {
        // Deactivates the whole street price group, children included.
        mpStreetPriceParent.SetActiveRecursively(false);
        
        #region SPRITE
        if (advisorDead)
            mpCharacter.spriteName = "Advisor_2";
        else
            mpCharacter.spriteName = "Advisor_1";

        mpCharacter.MarkAsChanged();
        #endregion

        mpTitleText.text = sTitleText;
        mpAdvisorName.text = CStatsManager.GetCharNameFromSprite(mpCharacter.spriteName);
        mpRegionIncomeValue.text = "$" + nTotalRegionIncome.ToString() + "K";
        mpEventBonusValue.text = (nEventBonus < 0 ? "- " : string.Empty) + "$" + (Mathf.Abs(nEventBonus)).ToString() + "K";
        mpMissionBonusValue.text = "$" + nMissionBonus.ToString() + "K";
        mpTotalValue.text = nTotalValue.ToString() + "K";

        mpInternalAffairsValue.text = (sCorruptionText) + "%";
        mpInternalAffairsDescription.text = sInternalAffairsDescription;
        mpSummary.text = sSummaryText;
    }
}
