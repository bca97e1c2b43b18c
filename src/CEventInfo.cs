/*
 * Fills a small overlay with a summary of a game event. Initialise caches the labels and sprites,
 * hides the three icons and tints the title bar with the current faction's colour. SetEventInfo
 * then picks a mission layout or an effect layout, or hides the overlay when the event has
 * neither. Faction, region and value are substituted into the event text through ReplaceText.
 */
using UnityEngine;

public class CEventInfo : CGameScreen
{
    private UILabel mpTitle;
    private UILabel mpInfoText;
    private UILabel mpMissionReward;
    private UISprite mpFluxSprite;
    private UISprite mpBonusSprite;
    private UISprite mpTypeSprite;
    private UISprite mpTitleColor;


	// Use this for initialization
    public override void Initialise()
    {
        Transform lpTransform = transform.FindChild("Anchor - Bottom Left").FindChild("Event_Info");
        mpTitle = lpTransform.FindChild("UI_EventInfo_Title_Text").gameObject.GetComponent<UILabel>();
        mpInfoText = lpTransform.FindChild("UI_EventSummary_Text").gameObject.GetComponent<UILabel>();
        mpMissionReward = lpTransform.FindChild("UI_Event_Reward_Text").gameObject.GetComponent<UILabel>();
        mpTypeSprite = lpTransform.FindChild("UI_MissionBonusIcon_Sprite").gameObject.GetComponent<UISprite>();
        mpTypeSprite.alpha = 0;
        mpBonusSprite = lpTransform.FindChild("UI_EffectIcon_Sprite").gameObject.GetComponent<UISprite>();
        mpBonusSprite.alpha = 0;
        mpFluxSprite = lpTransform.FindChild("UI_Effect_Sprite").gameObject.GetComponent<UISprite>();
        mpFluxSprite.alpha = 0;
        mpTitleColor = lpTransform.FindChild("UI_RegionInfo_Title_Sprite").gameObject.GetComponent<UISprite>();

        // Skipped when no game or current faction is set; SetEventInfo applies the tint again on
        // each call.
        if (CGameManager.mpGame != null && CGameManager.mpGame.mpCurrentFaction != null)
        {
            mpTitleColor.color = CGameManager.mpGame.mpCurrentFaction.mColourNormal;
        }
    }

    public override void OnButtonPress()
    {
        Ray lpRay = CUIManager.mpCamera.ScreenPointToRay(Input.mousePosition);
        RaycastHit lpHit;
        if (Physics.Raycast(lpRay, out lpHit, Mathf.Infinity))
        {
            switch (lpHit.collider.gameObject.name)
            {
                case "EndPhaseButton":
                    break;
                default:
                    break;
            }
        }
    }

    /// <summary>
    /// pEvent must be non-null; pFaction and pRegion may be null, which turns their placeholders
    /// into empty text. A mission takes precedence over effects, and only the first effect is
    /// shown.
    /// </summary>
    public void SetEventInfo(GameEvent pEvent, CFaction pFaction, CRegion pRegion)
    {
        if (CGameManager.mpGame != null && CGameManager.mpGame.mpCurrentFaction != null)
        {
            mpTitleColor.color = CGameManager.mpGame.mpCurrentFaction.mColourNormal;
        }
        
        //Get our variables
        string lsFaction = pFaction != null? CLocalisationManager.GetText("Faction_" + pFaction.meFaction.ToString()): string.Empty;
        string lsRegion = pRegion != null? pRegion.name: string.Empty;
        string lsValue = string.Empty;

        if (pEvent.EventMission != null)
        {
            mpTypeSprite.spriteName = "MissionIconSmall";
            mpTypeSprite.MarkAsChanged();
            mpTypeSprite.MakePixelPerfect();
            mpTypeSprite.alpha = 1;

            mpBonusSprite.alpha = 0;
            mpFluxSprite.alpha = 0;

            lsValue = pEvent.EventMission.Value.ToString();
            mpTitle.text = "Mission";
            mpInfoText.text = ReplaceText(pEvent.EventMission.Text, lsFaction, lsRegion, lsValue);

            // Reward is shown in thousands, e.g. a RewardValue of 50 shows "$50K".
            mpMissionReward.text = "$" + pEvent.EventMission.Reward.RewardValue + "K";
        }
        else if (pEvent.Effects != null && pEvent.Effects.Length > 0)
        {
            mpTypeSprite.spriteName = "EffectIconSmall";
            mpTypeSprite.MarkAsChanged();
            mpTypeSprite.MakePixelPerfect();
            mpTypeSprite.alpha = 1;

            // Unmatched types leave the bonus sprite with the name it had from an earlier call,
            // yet the alpha line below still shows it.
            switch (pEvent.Effects[0].Type)
            {
                case "Money":
                    mpBonusSprite.spriteName = "Bonus_Icon_Funds";
                    break;
                case "Troop":
                case "Troops":
                    mpBonusSprite.spriteName = "Bonus_Icon_Troops";
                    break;
                case "Defence":
                    mpBonusSprite.spriteName = "Bonus_Icon_Defense";
                    break;
                case "Attack":
                    mpBonusSprite.spriteName = "Bonus_Icon_Attack";
                    break;
                case "Corruption":
                    // Corruption and MissTurn have no small bonus icon, so the bonus sprite is
                    // hidden for them below.
                    break;
                case "MissTurn":
                    break;
            }

            mpBonusSprite.MarkAsChanged();
            mpBonusSprite.MakePixelPerfect();
            mpBonusSprite.alpha = pEvent.Effects[0].Type == "Corruption" || pEvent.Effects[0].Type == "MissTurn" ? 0 : 1;

            // Any flux other than exactly "-" shows the plus sprite.
            if (pEvent.Effects[0].Flux.Equals("-"))
            {
                mpFluxSprite.spriteName = "Effect_Minus";
            }
            else
            {
                mpFluxSprite.spriteName = "Effect_Plus";
            }

            mpFluxSprite.MarkAsChanged();
            mpFluxSprite.MakePixelPerfect();
            mpFluxSprite.alpha = 1;
            // The scale is applied after MakePixelPerfect, so the flux icon ends at 60% of the
            // size MakePixelPerfect left it.
            mpFluxSprite.transform.localScale = mpFluxSprite.transform.localScale * 0.6f;

            lsValue = (pEvent.Effects[0].Value).ToString();
            mpTitle.text = "Event";
            mpInfoText.text = ReplaceText(pEvent.Effects[0].SummaryText, lsFaction, lsRegion, lsValue);

            // Effects carry no reward, so the reward label is cleared.
            mpMissionReward.text = string.Empty;
        }
        else
        {
            // With neither a mission nor effects, the icons are hidden and the overlay closed; the
            // labels keep their previous text.
            mpTypeSprite.alpha = 0;
            mpBonusSprite.alpha = 0;
            mpFluxSprite.alpha = 0;
            CUIManager.HideOverlay("EventInfo", -1);
        }
    }

    //Helper function to fill out the faction, region, and value name
    private string ReplaceText(string text, string factionText, string regionText, string valueText)
    {
        // Replaces every occurrence of each token in turn, so "%Value troops in %Region" with
        // value "5" and region "North" becomes "5 troops in North". An empty argument just deletes
        // its token, and text inserted by an earlier replacement is scanned by the later ones.
        string lsNewText = text;

        lsNewText = lsNewText.Replace("%Faction", factionText);
        lsNewText = lsNewText.Replace("%Region", regionText);
        lsNewText = lsNewText.Replace("%Value", valueText);
        
        return lsNewText;
    }
}
