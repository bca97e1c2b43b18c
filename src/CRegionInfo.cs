/*
 * Fills a region information panel with a region's name, faction colour, income, bonus icon and
 * descriptive text. Awake finds the widgets under a different corner anchor depending on whether
 * the object is named as the defend or the attack panel. SetRegionInfo then rewrites them for a
 * given region and looks up its text in CStatsManager.Regions by matching names.
 */
using UnityEngine;

public class CRegionInfo : CGameScreen {
	
	UILabel mpInfoTitleText;
	UISprite mpInfoTitleSprite;
	UILabel mpInfoText;
	UILabel mpInfoFactionText;
	UILabel mpIncomeText;
	UISprite mpBonusSprite;
	
	#region functions
	
	public override void Initialise()
	{

	}
	
	void Awake()
	{		
		Transform pRegionInfoParent;
		
		// The object's own name selects the layout: the defend panel sits bottom right and the
		// attack panel bottom left. For any other name, Awake returns before assigning the widget
		// fields, so they stay null.
		if (transform.name.Equals("DefendRegionInfoPanel"))
		{
			pRegionInfoParent = transform.FindChild("Anchor - Bottom Right").FindChild("Region_Info");
		}
		else if (transform.name.Equals("AttackRegionInfoPanel"))
		{
			pRegionInfoParent = transform.FindChild("Anchor - Bottom Left").FindChild("Region_Info");
		}
		else
		{
			return;	
		}
		
		mpInfoTitleText = pRegionInfoParent.FindChild("UI_RegionInfo_Title_Text").gameObject.GetComponent<UILabel>();
		mpInfoTitleSprite = pRegionInfoParent.FindChild("UI_RegionInfo_Title_Sprite").gameObject.GetComponent<UISprite>();
		mpInfoText = pRegionInfoParent.FindChild("UI_RegionInfo_Text").gameObject.GetComponent<UILabel>();
		mpIncomeText = pRegionInfoParent.FindChild("UI_RegionInfo_Income_Text").gameObject.GetComponent<UILabel>();
		mpBonusSprite = pRegionInfoParent.FindChild("UI_RegionInfo_Bonus_Sprite").gameObject.GetComponent<UISprite>();
	}
	
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}

	    public override void OnButtonPress()
    {
        Ray pRay = CUIManager.mpCamera.ScreenPointToRay(Input.mousePosition);
        RaycastHit pHit;
		
        if (Physics.Raycast(pRay, out pHit, Mathf.Infinity))
        {
            // No button names are handled, so a hit falls through the empty switch and nothing
            // happens.
            switch (pHit.collider.gameObject.name)
            {				
            }
        }
    }
	
	public void SetRegionInfo(CRegion pRegion)
	{
		// A null region blanks the title and description and resets the title tint to white. The
		// income and bonus widgets are not touched in this branch.
		if (pRegion == null)
		{
			mpInfoTitleText.text = string.Empty;
			mpInfoTitleSprite.color = Color.white;
			mpInfoText.text = string.Empty;
		}
		else
		{
			mpInfoTitleText.text = pRegion.name;
			mpInfoTitleSprite.color = pRegion.mpFaction.mColourNormal;
			// Income-bonus regions add their bonus amount to the shown income: an income of 20
			// with a bonus of 5 displays "Income $25K". Other bonus types add 0.
			mpIncomeText.text = "Income $" + (pRegion.mnIncome + (pRegion.meBonusRegion == ERegionBonus.RB_Income ? pRegion.mnBonusAmount : 0f)) + "K";
			
			string sBonus = string.Empty;
			switch (pRegion.meBonusRegion)
			{
			case ERegionBonus.RB_Attack:
				sBonus = "Bonus_Icon_Attack";
				break;
			case ERegionBonus.RB_Defence:
				sBonus = "Bonus_Icon_Defense";
				break;
			case ERegionBonus.RB_Income:
				sBonus = "Bonus_Icon_Funds";
				break;
			case ERegionBonus.RB_Corruption:
				sBonus = "Corruption_Icon_Small";
				break;
			case ERegionBonus.RB_UnitCost:
				sBonus = "Bonus_Icon_Troops";
				break;
			}
			
			// Only the five listed bonus types map to an icon. Any other value leaves the string
			// empty and hides the bonus sprite along with its children.
			if (sBonus.Equals(string.Empty) == false)
			{
				mpBonusSprite.gameObject.SetActiveRecursively(true);	
				mpBonusSprite.spriteName = sBonus;
				mpBonusSprite.MarkAsChanged();
				mpBonusSprite.MakePixelPerfect();
			}
			else
			{
				mpBonusSprite.gameObject.SetActiveRecursively(false);	
			}
			
			// Names are compared exactly. The first match supplies the text and ends the method;
			// if nothing matches, the description is cleared.
			foreach (GameRegion pGameRegion in CStatsManager.Regions)
			{
				if (pGameRegion.RegionName == pRegion.name)
				{
					mpInfoText.text = pGameRegion.RegionText;
					return;	
				}
			} 
			mpInfoText.text = string.Empty;
		}
	}
	
	#endregion
}
