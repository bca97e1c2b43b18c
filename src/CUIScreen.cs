/*
 * Runs the in-game HUD: the budget, street price and corruption readouts, the phase title and
 * faction logo, and the end-phase, skip-battle and options buttons. Initialise finds the widgets
 * once, and other game code then pushes values in through the setter methods. OnButtonPress routes
 * clicks on HUD buttons to the current game or the overlay manager. The street price and
 * corruption groups are assigned only if they are found, otherwise their fields stay null.
 */
using UnityEngine;
 
public class CUIScreen : CGameScreen 
{	
	UILabel mpMoney;
	public UILabel mpCorruption;
	UILabel mpPrice;
	UILabel mpTitle;
	UISprite mpLogo;
	
	UILabel mpInfoTitleText;
	UISprite mpInfoTitleSprite;
	UILabel mpInfoText;
	
	Animation mpCorruptionAnimation;
	Animation mpMoneyAnimation;
	
	GameObject mpStreetPriceParent;
	GameObject mpCorruptionParent;
	GameObject mpPhaseButton;
	GameObject mpSkipBattleButton;
	UIImageButtonWithDisable mpOptionsButton;
	
    public override void Initialise()
    {
		Transform pTopHudParent = transform.FindChild("Anchor - Top").FindChild("TopHud");

		mpOptionsButton = transform.FindChild("Anchor - Top Right").FindChild("MainMenu_Button").GetComponent<UIImageButtonWithDisable>();
		
		Transform pParent = pTopHudParent.FindChild("Budget").FindChild("UI_Budget_Ani");
		mpMoney = pParent.FindChild("UI_Budget_Text").gameObject.GetComponent<UILabel>();
		mpMoneyAnimation = pParent.gameObject.GetComponent<Animation>();
		
		
		pParent = pTopHudParent.FindChild("StreetPrice");
		// When StreetPrice is absent, mpStreetPriceParent and mpPrice stay null, so SetSellPrice
		// depends on that group existing.
		if (pParent != null)
		{
			mpStreetPriceParent = pParent.gameObject;
			mpPrice = pParent.FindChild("UI_StreetPrice_Text").gameObject.GetComponent<UILabel>();
		}
		
		pParent = pTopHudParent.FindChild("Corruption");
		if (pParent != null)
		{
			mpCorruptionParent = pParent.gameObject;
			pParent = pParent.FindChild("UI_Corruption_Ani");
			mpCorruption = pParent.FindChild("UI_Corruption_Text").gameObject.GetComponent<UILabel>();
			mpCorruptionAnimation = pParent.gameObject.GetComponent<Animation>();
		}
		
		Transform pLogoParent = transform.FindChild("Anchor - Top Left");
		mpTitle = pLogoParent.FindChild("UI_Title_Text").gameObject.GetComponent<UILabel>();
		mpLogo = pLogoParent.FindChild("UI_Logo").gameObject.GetComponent<UISprite>();

		Transform pPhaseButtonParent = transform.FindChild("Anchor - Bottom Right");
		mpPhaseButton = pPhaseButtonParent.FindChild("EndPhaseButton").gameObject;
		
		mpSkipBattleButton = transform.FindChild("Anchor - Bottom Right").FindChild("SkipBattleButton").gameObject;
		// The skip-battle button starts hidden and is shown only through SetSkipBattleButtonState.
		mpSkipBattleButton.SetActiveRecursively(false);
    }
	
	void OnEnable()
	{		
		base.OnEnable();
		
		// The null check covers an enable that happens before Initialise has found the button.
		// After that, every enable hides the button again.
		if (mpSkipBattleButton != null)
		{
			mpSkipBattleButton.SetActiveRecursively(false);	
		}
	}
	
	public void SetMoney(float money, bool isRed = false)
	{
		// Negative budgets show as 0, and the cast drops the fraction: 12.7 becomes "12K". The
		// colour is set on every call, so the red warning lasts only until the next call without
		// isRed.
		if (money < 0) money = 0;
		mpMoney.color = isRed ? Color.red : Color.white;
		mpMoney.text = (int)money + "K";
	}
	
	public void SetSellPrice(float price)
	{
		mpPrice.text = "$" + (int)price + "K";
	}
	
	public void SetCorruption(float corruption, bool isGreen = false)
	{
		mpCorruption.color = isGreen ? Color.green : Color.white;
		// Unlike SetMoney, there is no clamp here: -3.9 is cast to -3 and shows "-3%".
		mpCorruption.text = (int)corruption + "%";
	}
	
	public void PlayCorruptionAnimation()
	{
		mpCorruptionAnimation.Play();	
	}
	
	public void PlayMoneyAnimation()
	{
		mpMoneyAnimation.Play();	
	}
	
	public void SetPhaseTitle(string phaseText)
	{
		mpTitle.text = phaseText;	
	}
	
	public void SetPhaseLogo(EFaction eFaction)
	{
		mpLogo.spriteName = CStatsManager.GetSmallEmblemFromFaction(eFaction);
		mpLogo.MarkAsChanged();
		mpLogo.MakePixelPerfect();
	}
	
	public void SetSkipBattleButtonState(bool state)
	{
		mpSkipBattleButton.SetActiveRecursively(state);
	}
	
	// Update is called once per frame
	void Update () { }
	
	public void SetEndPhaseButtonState(bool state)
	{
		// SetActiveRecursively is called only when the top object's active flag differs from the
		// requested state, so repeated calls with the same state change nothing.
		if (mpPhaseButton.active != state)
		{
			mpPhaseButton.SetActiveRecursively(state);	
		}
	}
	
	public void SetInGameOptionsButtonState(bool state)
	{
		// This only marks the button disabled; OnButtonPress checks that flag before opening the
		// in-game options.
		mpOptionsButton.disabled = !state;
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
				CGameManager.mpGame.NextPhase();
                break;
			case "SkipBattleButton":
				// The battle handler is told to skip first, then the button hides itself until it
				// is shown again.
				CGameManager.mpGame.BattleHandler.OnSkipBattle();
				mpSkipBattleButton.SetActiveRecursively(false);
				break;
            case "MainMenu_Button":
				if (!mpOptionsButton.disabled)
				{
					CUIManager.ShowOverlay("InGameOptions");
				}
                break;
			default:
				break;
            }
        }
    }
}
