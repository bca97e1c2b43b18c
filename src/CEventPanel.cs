/*
 * Shows the full event dialog: title, character portrait, description, and a summary of the
 * event's mission or first effect with icons for its kind, bonus type and sign. Awake caches the
 * widgets and hides the icons, and SetEvent fills them for one event. The end-phase button
 * advances the game phase, and disabling the panel turns the gameplay screen's end-phase button
 * back on. Enabling the panel plays the event sound.
 */
using UnityEngine;

public class CEventPanel : CGameScreen
{
    /// <summary>
    /// Event last passed to SetEvent; every branch of SetEvent reads from it.
    /// </summary>
    private GameEvent mpEvent;
    private UISprite mpCharacter;
    private UILabel mpDescription;
    private UILabel mpTitle;
    private UILabel mpCharName;
    private UILabel mpEffectSummary;
    private UILabel mpEventSummary;
    private UISprite mpBonusIcon;
    private UISprite mpEffectIcon;
    private UISprite mpMissionIcon;

    // Use this for initialization
    void Awake()
    {
        //Cache all our UI elements, so we don't have to do expensive find's every frame
        Transform lpTransform = transform.FindChild("Anchor - Center").FindChild("EventFrame");
        {
            mpDescription = lpTransform.FindChild("Event_Info_Text").gameObject.GetComponent<UILabel>();
            mpCharName = lpTransform.FindChild("Event_CharName_Text").gameObject.GetComponent<UILabel>();
            mpTitle = lpTransform.FindChild("Event_Title_Text").gameObject.GetComponent<UILabel>();
            mpEventSummary = lpTransform.FindChild("Event_Summary_Text").gameObject.GetComponent<UILabel>();
            mpEffectSummary = lpTransform.FindChild("Effect_Summary_Text").gameObject.GetComponent<UILabel>();

            mpBonusIcon = lpTransform.FindChild("UI_BonusIcon_Sprite").gameObject.GetComponent<UISprite>();
            mpBonusIcon.alpha = 0;
            mpEffectIcon = lpTransform.FindChild("UI_Effect_Sprite").gameObject.GetComponent<UISprite>();
            mpEffectIcon.alpha = 0;
            mpMissionIcon = lpTransform.FindChild("UI_MissionIcon_Sprite").gameObject.GetComponent<UISprite>();
            mpMissionIcon.alpha = 0;

            mpCharacter = lpTransform.FindChild("Character").gameObject.GetComponent<UISprite>();
        }
    }

    public void OnEnable()
    {
        base.OnEnable();
        CSoundManager.PlaySFX(ESFX.SFX_Event, false);
    }

    void OnDisable()
    {
        //Re-enable the end phase button (this is called before the game screen's next phase call)
        if (CGameManager.mpGame != null && CGameManager.mpGame.UIScreen != null)
        {
            CGameManager.mpGame.UIScreen.SetEndPhaseButtonState(true);
        }
    }

    public override void OnButtonPress()
    {
        Ray lpRay = CUIManager.mpCamera.ScreenPointToRay(Input.mousePosition);
        RaycastHit lpHit;
        // Only colliders on layer 20 are hit-tested.
        if (Physics.Raycast(lpRay, out lpHit, Mathf.Infinity, 1 << 20))
        {
            switch (lpHit.collider.gameObject.name)
            {
                case "EndPhaseButton":
                    CGameManager.mpGame.NextPhase();
                    break;
                default:
                    break;
            }
        }
    }

    /// <summary>
    /// Placeholders take the faction's localised name, the region's name and eventValue. A null
    /// faction or region turns its token into empty text, and the default eventValue of 0 fills
    /// "%Value" with "0".
    /// </summary>
    public void SetEvent(GameEvent pEvent, CFaction pFaction = null, CRegion pRegion = null, int eventValue = 0, bool advisorDead = false)
    {
        mpEvent = pEvent;

        //Get our variables
        string lsFaction = pFaction != null ? CLocalisationManager.GetText("Faction_" + pFaction.meFaction.ToString()) : string.Empty;
        string lsRegion = pRegion != null ? pRegion.name : string.Empty;
        string lsValue = eventValue.ToString(); ;

        //Replace in all text fields
        mpTitle.text = mpEvent.EventName;
        mpDescription.text = ReplaceText(mpEvent.EventText, lsFaction, lsRegion, lsValue);

        // An "Advisor_1" event is shown with the "Advisor_2" portrait and name when advisorDead is
        // set; otherwise the event's own sprite name drives both the portrait and the name lookup.
        if (mpEvent.EventChar == "Advisor_1" && advisorDead)
        {
            mpCharName.text = CStatsManager.GetCharNameFromSprite("Advisor_2");
            mpCharacter.spriteName = "Advisor_2";
        }
        else
        {
            mpCharName.text = CStatsManager.GetCharNameFromSprite(mpEvent.EventChar);
            mpCharacter.spriteName = mpEvent.EventChar;
        }

        // The portrait is refreshed and resized for the sprite just assigned.
        mpCharacter.MarkAsChanged();
        mpCharacter.MakePixelPerfect();

        if (mpEvent.EventMission != null)
        {
            string lsSummary = ReplaceText(mpEvent.EventMission.Text, lsFaction, lsRegion, lsValue);
            // A reward line is appended only when the mission has a reward, e.g. a RewardValue of
            // 50 adds "Mission Reward: $50K" on a new line.
            if (mpEvent.EventMission.Reward != null)
            {
                lsSummary += "\nMission Reward: $" + mpEvent.EventMission.Reward.RewardValue + "K";
            }
            mpEventSummary.text = lsSummary;
            mpEffectSummary.text = string.Empty;

            mpMissionIcon.spriteName = "MissionIcon";
            mpMissionIcon.MarkAsChanged();
            mpMissionIcon.alpha = 1;
            mpBonusIcon.alpha = 0;
            mpEffectIcon.alpha = 0;
        }
        else if (mpEvent.Effects != null && mpEvent.Effects.Length > 0)
        {
            // Only the first effect is summarised, in the effect label, while the event label is
            // cleared.
            mpEffectSummary.text = ReplaceText(mpEvent.Effects[0].SummaryText, lsFaction, lsRegion, lsValue);
            mpEventSummary.text = string.Empty;

            mpMissionIcon.spriteName = "EffectIcon";
            mpMissionIcon.MarkAsChanged();
            mpMissionIcon.MakePixelPerfect();
            mpMissionIcon.alpha = 1;
            // Both icons are made visible before the switch, so only MissTurn hides the bonus icon
            // again.
            mpBonusIcon.alpha = 1;
            mpEffectIcon.alpha = 1;

            switch (mpEvent.Effects[0].Type)
            {
                case "Money":
                    mpBonusIcon.spriteName = "MoneyBonusLarge";
                    break;
                case "Troop":
                case "Troops":
                    mpBonusIcon.spriteName = "TroopBonusLarge";
                    break;
                case "Defence":
                    mpBonusIcon.spriteName = "DefenseBonusLarge";
                    break;
                case "Attack":
                    mpBonusIcon.spriteName = "AttackBonusLarge";
                    break;
                case "Corruption":
                    mpBonusIcon.spriteName = "CorruptionBonusLarge";
                    break;
                // MissTurn has no bonus icon, so none is shown. Unknown types keep the previous
                // bonus sprite name even though the icon is made visible.
                case "MissTurn":
                    mpBonusIcon.alpha = 0;
                    break;
                default:
                    break;
            }

            mpBonusIcon.MarkAsChanged();
            mpBonusIcon.MakePixelPerfect();

            // A flux other than "+" or "-" leaves the effect icon's previous sprite name in place.
            if (mpEvent.Effects[0].Flux.Equals("+"))
            {
                mpEffectIcon.spriteName = "Effect_Plus";
            }
            else if (mpEvent.Effects[0].Flux.Equals("-"))
            {
                mpEffectIcon.spriteName = "Effect_Minus";
            }

            mpEffectIcon.MarkAsChanged();
            mpEffectIcon.MakePixelPerfect();
        }
        else
        {
            // With no mission and no effects, both summaries are cleared and all three icons
            // hidden.
            mpEffectSummary.text = mpEventSummary.text = string.Empty;

            mpMissionIcon.alpha = 0;
            mpBonusIcon.alpha = 0;
            mpEffectIcon.alpha = 0;
        }
    }

    //Helper function to fill out the faction, region, and value name
    private string ReplaceText(string text, string factionText, string regionText, string valueText)
    {
        // Replaces every occurrence of "%Faction", then "%Region", then "%Value"; e.g. "raid on
        // %Region" with region "Docks" becomes "raid on Docks", and an empty argument removes its
        // token.
        string lsNewText = text;

        lsNewText = lsNewText.Replace("%Faction", factionText);
        lsNewText = lsNewText.Replace("%Region", regionText);
        lsNewText = lsNewText.Replace("%Value", valueText);
        
        return lsNewText;
    }
}
