/*
 * Runs a scripted tutorial as a sequence of ETutorialID steps. The constructor shows the Tutorial
 * overlay, puts its own handlers into the game's callback slots and the panel's end-button slot,
 * and records ETutorialNone. Game events such as hiring, redeploying, corruption reduction, intel,
 * battle completion and end-button presses advance the tutorial with
 * ChangeTutorialState(CurrentTutorial + 1). That method first hides whatever the step being left
 * turned on, then sets the new step's text, highlights, enabled action buttons and target regions.
 * Action-button presses only clear highlights and place mission icons, and reaching ETutorialEnd
 * switches to the TutorialTransition screen.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

public class CTutorialHandler
{
    /// <summary>
    /// Step currently shown. ChangeTutorialState writes this field directly, so the bound in the
    /// CurrentTutorial setter does not apply to those writes.
    /// </summary>
    private ETutorialID mnCurrentTutorial = ETutorialID.ETutorialNone;
    private List<GameObject> mlTutorialObjects;
    /// <summary>
    /// Running game cast to its tutorial type, kept so the handlers can reach regions, mission
    /// icons and the game's callback slots.
    /// </summary>
    private CGameStoryTutorial mpGame;

    //UI
    public CTutorialPanel mpTutorialPanel;

    /// <summary>
    /// The setter silently ignores any value above ETutorialEnd, so an out-of-range step cannot be
    /// stored through the property.
    /// </summary>
    public ETutorialID CurrentTutorial
    {
        get { return mnCurrentTutorial; }
        set { if (value <= ETutorialID.ETutorialEnd) mnCurrentTutorial = value; }
    }

    /// <summary>
    /// The cast of CGameManager.mpGame throws InvalidCastException unless the running game is a
    /// CGameStoryTutorial.
    /// </summary>
    public CTutorialHandler()
    {
        CUIManager.ShowOverlay("Tutorial", -1.0f);
        mlTutorialObjects = new List<GameObject>();

        mpGame = (CGameStoryTutorial)CGameManager.mpGame;
        // Plain assignment replaces whatever delegate each slot held, so these handlers become the
        // only listeners for these game events.
        mpGame.onRegionInfoShow = new CGame.OnRegionInfoShow(OnRegionSelect);
        mpGame.onRegionInfoHide = new CGame.OnRegionInfoHide(OnRegionDeselect);
        mpGame.onHireTroops = new CGame.OnHireTroops(OnHireTroops);
        mpGame.onTroopsReploy = new CGame.OnTroopsRedeploy(OnRedeployTroops);
        mpGame.onCorruptionReduce = new CGame.OnCorruptionReduce(OnCorruptionReduce);
        mpGame.onIntel = new CGame.OnIntel(OnIntel);
        mpGame.onTutorialBattleComplete = new CGame.OnTutorialBattleComplate(OnBattleComplete);
        mpGame.onHireTroopsButtonPress = new CGame.OnHireTroopsButtonPress(OnHireTroopsButtonPress);
        mpGame.onRedeployButtonPress = new CGame.OnRedeployButtonPress(OnRedeployButtonPress);
        mpGame.onInternalAffairsButtonPress = new CGame.OnInternalAffairsButtonPress(OnInternalAffairsButtonPress);
        mpGame.onIntelButtonPress = new CGame.OnIntelButtonPress(OnIntelButtonPress);

        // The panel script is fetched after ShowOverlay above. Subscribing the end button here
        // starts the sequence, because a press while in ETutorialNone advances to ETutorial1.
        mpTutorialPanel = (CTutorialPanel)CUIManager.GetOverlayScript("Tutorial");
        mpTutorialPanel.onEndButtonPress = new CTutorialPanel.OnEndButtonPress(OnEndPhaseButtonPress);
        // From ETutorialNone both switches in ChangeTutorialState do nothing, so this call only
        // records the step. The panel is then hidden and the game's skip-battle button turned off.
        ChangeTutorialState(ETutorialID.ETutorialNone);
        mpTutorialPanel.SetTutorialPanelState(false);
        CGameManager.mpGame.UIScreen.SetSkipBattleButtonState(false);
    }

    /// <summary>
    /// Clears the hire highlight, hides the ActionInfo overlay and marks Sinaloa with a mission
    /// icon. The step does not change here; OnHireTroops advances it.
    /// </summary>
    public void OnHireTroopsButtonPress()
    {
        mpTutorialPanel.mpHireOfficerHighlight.SetActiveRecursively(false);
        CUIManager.HideOverlay("ActionInfo", -1.0f);
        mpGame.AttachMissionIconOnRegion(mpGame.mlRegions.Find(r => (r.name.Equals("Sinaloa"))));
    }

    /// <summary>
    /// Same pattern as OnHireTroopsButtonPress, but it targets Nayarit, and the step waits for
    /// OnRedeployTroops.
    /// </summary>
    public void OnRedeployButtonPress()
    {
        mpTutorialPanel.mpRedeployHighlight.SetActiveRecursively(false);
        CUIManager.HideOverlay("ActionInfo", -1.0f);
        mpGame.AttachMissionIconOnRegion(mpGame.mlRegions.Find(r => (r.name.Equals("Nayarit"))));
    }

    /// <summary>
    /// Clears the highlight and hides the overlay, but places no mission icon.
    /// </summary>
    public void OnInternalAffairsButtonPress()
    {
        mpTutorialPanel.mpInternalAffairsHighlight.SetActiveRecursively(false);
        CUIManager.HideOverlay("ActionInfo", -1.0f);
    }

    /// <summary>
    /// Targets Coahuila, and the step waits for OnIntel.
    /// </summary>
    public void OnIntelButtonPress()
    {
        mpTutorialPanel.mpIntelHighlight.SetActiveRecursively(false);
        CUIManager.HideOverlay("ActionInfo", -1.0f);
        mpGame.AttachMissionIconOnRegion(mpGame.mlRegions.Find((r) => (r.name.Equals("Coahuila"))));
    }

    /// <summary>
    /// After advancing, it clears the mission icons and deselects and forgets any attack region. It
    /// then nulls onIntel, so later intel events no longer reach this handler.
    /// </summary>
    public void OnIntel()
    {
        // Adding 1 moves to the ETutorialID whose underlying value is one higher, so step order
        // follows the enum's numeric order.
        ChangeTutorialState(CurrentTutorial + 1);
        mpTutorialPanel.mpConfirmHighlight.SetActiveRecursively(false);
        mpGame.DestroyMissionIcons();
        if (mpGame.AttackRegion != null)
        {
            mpGame.AttackRegion.RegionSelected = false;
            mpGame.AttackRegion = null;
        }
        mpGame.onIntel = null;
    }

    /// <summary>
    /// This handler stays subscribed, so each redeploy the game reports advances one more step.
    /// </summary>
    public void OnRedeployTroops()
    {
        mpGame.DestroyMissionIcons();
        ChangeTutorialState(CurrentTutorial + 1);
        mpTutorialPanel.mpConfirmDeploymentHighlight.SetActiveRecursively(false);
    }

    /// <summary>
    /// Unsubscribes after advancing, so a second hire does not move the tutorial again.
    /// </summary>
    public void OnHireTroops()
    {
        ChangeTutorialState(CurrentTutorial + 1);
        mpTutorialPanel.mpConfirmDeploymentHighlight.SetActiveRecursively(false);
        mpGame.DestroyMissionIcons();
        mpGame.onHireTroops = null;
    }

    /// <summary>
    /// Subscribed in the constructor but empty, so region selection and deselection never change
    /// the step.
    /// </summary>
    public void OnRegionDeselect()
    {
    }

    public void OnRegionSelect()
    {
    }

    /// <summary>
    /// Advances once and then unsubscribes, like OnHireTroops.
    /// </summary>
    public void OnCorruptionReduce()
    {
        ChangeTutorialState(CurrentTutorial + 1);
        mpTutorialPanel.mpConfirmDeploymentHighlight.SetActiveRecursively(false);
        mpGame.onCorruptionReduce = null;
    }

    /// <summary>
    /// This handler stays subscribed, so each tutorial battle that completes advances one step.
    /// </summary>
    public void OnBattleComplete()
    {
        mpTutorialPanel.mpEndPhaseHighlight.SetActiveRecursively(false);
        ChangeTutorialState(CurrentTutorial + 1);
    }

    /// <summary>
    /// The panel callback is cleared before advancing, so further presses do nothing until the new
    /// step reassigns it. Only ETutorial2 to 5, 10, 11 and 16 reassign it.
    /// </summary>
    public void OnEndPhaseButtonPress()
    {
        mpTutorialPanel.onEndButtonPress = null;
        ChangeTutorialState(CurrentTutorial + 1);
    }

    /// <summary>
    /// Empty; the tutorial advances only through the callbacks above.
    /// </summary>
    public void Update()
    {
    }

    /// <summary>
    /// Works in two phases: the first switch tears down the step being left, then the field is
    /// updated and the second switch builds the new step. Some elements span several steps. The
    /// event frame shown in ETutorial1 closes on leaving ETutorial2. The info frame opened in
    /// ETutorial3 closes on leaving ETutorial10, and the one opened in ETutorial12 closes on
    /// leaving ETutorial15.
    /// </summary>
    public void ChangeTutorialState(ETutorialID eToTutorialID)
    {
        switch (mnCurrentTutorial)
        {
            case ETutorialID.ETutorialNone:
                break;
            case ETutorialID.ETutorial1:
                break;
            case ETutorialID.ETutorial2:
                mpTutorialPanel.mpEventFrame.SetActiveRecursively(false);
                break;
            case ETutorialID.ETutorial3:
                mpTutorialPanel.mpBudgetHighlight.SetActiveRecursively(false);
                break;
            case ETutorialID.ETutorial4:
                mpTutorialPanel.mpCorruptionHighlight.SetActiveRecursively(false);
                break;
            case ETutorialID.ETutorial5:
                mpTutorialPanel.mpStreetPriceHighlight.SetActiveRecursively(false);
                break;
            case ETutorialID.ETutorial6:
                mpTutorialPanel.mpHireOfficerHighlight.SetActiveRecursively(false);
                break;
            case ETutorialID.ETutorial7:
                mpTutorialPanel.mpRedeployHighlight.SetActiveRecursively(false);
                break;
            case ETutorialID.ETutorial8:
                mpTutorialPanel.mpInternalAffairsHighlight.SetActiveRecursively(false);
                break;
            case ETutorialID.ETutorial9:
                mpTutorialPanel.mpIntelHighlight.SetActiveRecursively(false);
                break;
            case ETutorialID.ETutorial10:
                mpTutorialPanel.mpEndPhaseHighlight.SetActiveRecursively(false);
                mpTutorialPanel.mpInfoFrame.SetActiveRecursively(false);
                break;
            case ETutorialID.ETutorial11:
                mpTutorialPanel.mpEventFrame.SetActiveRecursively(false);
                break;
            case ETutorialID.ETutorial12:
                break;
            case ETutorialID.ETutorial13:
                break;
            case ETutorialID.ETutorial14:
                break;
            case ETutorialID.ETutorial15:
                mpTutorialPanel.mpInfoFrame.SetActiveRecursively(false);
                break;
            case ETutorialID.ETutorial16:
                break;
            // ETutorialEnd and any value without a case need no cleanup.
            default:
                break;
        }
        // Written to the field directly, so the CurrentTutorial setter's upper bound is not
        // checked here.
        mnCurrentTutorial = eToTutorialID;
        switch (mnCurrentTutorial)
        {

            // Shows the panel's end button, its highlight and the event frame. No onEndButtonPress
            // is assigned in this case.
            case ETutorialID.ETutorial1:
                mpTutorialPanel.mpEndPhaseButton.SetActiveRecursively(true);
                mpTutorialPanel.mpEndPhaseHighlight.SetActiveRecursively(true);
                mpTutorialPanel.mpEventFrame.SetActiveRecursively(true);
                mpTutorialPanel.mpDescription.text = CLocalisationManager.GetText("Tutorial1", CLocalisationManager.ETextType.ETutorialText);
                break;
            case ETutorialID.ETutorial2:

                // Besides rehooking the panel's end button, this step turns off the game UI's own
                // end-phase button.
                mpTutorialPanel.mpDescription.text = CLocalisationManager.GetText("Tutorial2", CLocalisationManager.ETextType.ETutorialText);
                mpTutorialPanel.onEndButtonPress = new CTutorialPanel.OnEndButtonPress(OnEndPhaseButtonPress);
                CGameManager.mpGame.UIScreen.SetEndPhaseButtonState(false);
                break;
            case ETutorialID.ETutorial3:
                // The info frame opened here stays visible through ETutorial10. Steps 3 to 5 each
                // rehook the panel's end button to advance.
                mpTutorialPanel.mpInfoFrame.SetActiveRecursively(true);
                mpTutorialPanel.mpInfoText.text = CLocalisationManager.GetText("Tutorial3", CLocalisationManager.ETextType.ETutorialText);
                mpTutorialPanel.onEndButtonPress = new CTutorialPanel.OnEndButtonPress(OnEndPhaseButtonPress);
                mpTutorialPanel.mpBudgetHighlight.SetActiveRecursively(true);
                break;
            case ETutorialID.ETutorial4:
                mpTutorialPanel.mpInfoText.text = CLocalisationManager.GetText("Tutorial4", CLocalisationManager.ETextType.ETutorialText);
                mpTutorialPanel.mpCorruptionHighlight.SetActiveRecursively(true);
                mpTutorialPanel.onEndButtonPress = new CTutorialPanel.OnEndButtonPress(OnEndPhaseButtonPress);
                break;
            case ETutorialID.ETutorial5:
                mpTutorialPanel.mpInfoText.text = CLocalisationManager.GetText("Tutorial5", CLocalisationManager.ETextType.ETutorialText);
                mpTutorialPanel.mpStreetPriceHighlight.SetActiveRecursively(true);
                mpTutorialPanel.onEndButtonPress = new CTutorialPanel.OnEndButtonPress(OnEndPhaseButtonPress);
                break;
            // Hides the panel's end button, moves the game to its next phase and enables only the
            // first of the four action buttons, matching the hire highlight. It also makes Sinaloa
            // the active region and turns off the collision mask.
            case ETutorialID.ETutorial6:
                mpGame.UIScreen.SetEndPhaseButtonState(false);
                mpTutorialPanel.mpEndPhaseButton.SetActiveRecursively(false);
                mpTutorialPanel.mpEndPhaseHighlight.SetActiveRecursively(false);
                mpTutorialPanel.mpInfoText.text = CLocalisationManager.GetText("Tutorial6", CLocalisationManager.ETextType.ETutorialText);
                mpTutorialPanel.mpHireOfficerHighlight.SetActiveRecursively(true);
                mpGame.NextPhase();

                ((CActionPanel)CUIManager.GetOverlayScript("Action")).SetActionPanelButtonStates(true, false, false, false);
                mpGame.SetActiveRegionWithName("Sinaloa");
                mpTutorialPanel.mpCollisionMask.SetActiveRecursively(false);
                break;
            case ETutorialID.ETutorial7:
                // Enables only the second action button, resets the budget state to BS_None and
                // passes null to SetActiveRegions.
                mpTutorialPanel.mpInfoText.text = CLocalisationManager.GetText("Tutorial7", CLocalisationManager.ETextType.ETutorialText);
                mpTutorialPanel.mpRedeployHighlight.SetActiveRecursively(true);
                ((CActionPanel)CUIManager.GetOverlayScript("Action")).SetActionPanelButtonStates(false, true, false, false);
                mpGame.ChangeBudgetState(EBudgetState.BS_None);
                mpGame.SetActiveRegions(null);
                break;
            case ETutorialID.ETutorial8:
                // Steps 8 and 9 each enable just the one action button that matches their
                // highlight.
                mpTutorialPanel.mpInfoText.text = CLocalisationManager.GetText("Tutorial8", CLocalisationManager.ETextType.ETutorialText);
                mpTutorialPanel.mpInternalAffairsHighlight.SetActiveRecursively(true);
                ((CActionPanel)CUIManager.GetOverlayScript("Action")).SetActionPanelButtonStates(false, false, true, false);
                break;
            case ETutorialID.ETutorial9:
                mpTutorialPanel.mpInfoText.text = CLocalisationManager.GetText("Tutorial9", CLocalisationManager.ETextType.ETutorialText);
                mpTutorialPanel.mpIntelHighlight.SetActiveRecursively(true);
                ((CActionPanel)CUIManager.GetOverlayScript("Action")).SetActionPanelButtonStates(false, false, false, true);
                break;
            case ETutorialID.ETutorial10:
                // All four action buttons are disabled while the panel's end button and its
                // callback come back.
                mpTutorialPanel.mpInfoText.text = CLocalisationManager.GetText("Tutorial10", CLocalisationManager.ETextType.ETutorialText);
                mpTutorialPanel.mpEndPhaseButton.SetActiveRecursively(true);
                mpTutorialPanel.mpEndPhaseHighlight.SetActiveRecursively(true);
                mpTutorialPanel.onEndButtonPress = new CTutorialPanel.OnEndButtonPress(OnEndPhaseButtonPress);
                ((CActionPanel)CUIManager.GetOverlayScript("Action")).SetActionPanelButtonStates(false, false, false, false);
                break;
            case ETutorialID.ETutorial11:
                // Reopens the event frame and calls NextPhase a second time; ETutorial6 made the
                // first call.
                mpTutorialPanel.mpEndPhaseButton.SetActiveRecursively(true);
                mpTutorialPanel.mpEndPhaseHighlight.SetActiveRecursively(true);
                mpTutorialPanel.onEndButtonPress = new CTutorialPanel.OnEndButtonPress(OnEndPhaseButtonPress);
                mpTutorialPanel.mpEventFrame.SetActiveRecursively(true);
                mpTutorialPanel.mpDescription.text = CLocalisationManager.GetText("Tutorial11", CLocalisationManager.ETextType.ETutorialText);
                mpGame.NextPhase();
                break;
            case ETutorialID.ETutorial12:
                // Hides the panel's end button, turns off the game UI's end button, and targets
                // Sinaloa with an active region and a mission icon. The info frame opened here
                // stays up through ETutorial15.
                mpTutorialPanel.mpEndPhaseButton.SetActiveRecursively(false);
                mpTutorialPanel.mpEndPhaseHighlight.SetActiveRecursively(false);
                mpTutorialPanel.mpInfoFrame.SetActiveRecursively(true);
                mpTutorialPanel.mpInfoText.text = CLocalisationManager.GetText("Tutorial12", CLocalisationManager.ETextType.ETutorialText);
                mpGame.UIScreen.SetEndPhaseButtonState(false);
                mpGame.SetActiveRegionWithName("Sinaloa");
                mpGame.AttachMissionIconOnRegion(mpGame.mlRegions.Find(r => (r.name.Equals("Sinaloa"))));
                break;
            case ETutorialID.ETutorial13:
                mpTutorialPanel.mpInfoFrame.SetActiveRecursively(true);
                mpTutorialPanel.mpInfoText.text = CLocalisationManager.GetText("Tutorial13", CLocalisationManager.ETextType.ETutorialText);
                break;
            case ETutorialID.ETutorial14:
                // Passes null to SetActiveRegions before activating Chihuahua and marking it with
                // a mission icon.
                mpTutorialPanel.mpInfoFrame.SetActiveRecursively(true);
                mpTutorialPanel.mpInfoText.text = CLocalisationManager.GetText("Tutorial14", CLocalisationManager.ETextType.ETutorialText);
                mpGame.SetActiveRegions(null);
                mpGame.SetActiveRegionWithName("Chihuahua");
                mpGame.AttachMissionIconOnRegion(mpGame.mlRegions.Find(r => (r.name.Equals("Chihuahua"))));
                break;
            case ETutorialID.ETutorial15:
                mpTutorialPanel.mpInfoFrame.SetActiveRecursively(true);
                mpTutorialPanel.mpInfoText.text = CLocalisationManager.GetText("Tutorial15", CLocalisationManager.ETextType.ETutorialText);
                break;
            case ETutorialID.ETutorial16:
                // The end button and event frame return, so the next end press moves to the
                // following enum value.
                mpTutorialPanel.mpEndPhaseButton.SetActiveRecursively(true);
                mpTutorialPanel.mpEndPhaseHighlight.SetActiveRecursively(true);
                mpTutorialPanel.onEndButtonPress = new CTutorialPanel.OnEndButtonPress(OnEndPhaseButtonPress);
                mpTutorialPanel.mpEventFrame.SetActiveRecursively(true);
                mpTutorialPanel.mpDescription.text = CLocalisationManager.GetText("Tutorial16", CLocalisationManager.ETextType.ETutorialText);
                break;
            case ETutorialID.ETutorialEnd:
                // This step does no panel cleanup; it only switches to the TutorialTransition
                // screen.
                CUIManager.SetActiveScreen("TutorialTransition", 0.2f, 0.2f, false, true);
                break;
            default:
                break;
        }
    }
}
