/*
 * Each click is routed by the hit collider's name to CGame's deploy calls. Plus and minus ask
 * CanDeployAdd or CanDeployRemove before changing the pending deployment, and confirm closes the
 * overlay and commits through DeployConfirm. After every plus or minus press, UpdateButtonStates
 * re-reads both checks so the buttons match the game. The button references are fetched on each
 * OnEnable, and UpdateButtonStates returns early until that has happened. In tutorial steps 6, 7,
 * 8, 13 and 15, confirm starts locked and the step's callback follows the commit.
 */
using UnityEngine;

/// <summary>
/// Troop deployment overlay with plus, minus and confirm buttons. In the tutorial it also drives
/// tutorial highlights and holds back confirmation until each step's goal is met.
/// </summary>
public class CDeployPanel : CGameScreen
{
    /// <summary>
    /// Assigned in OnEnable rather than Awake, so these stay null until the overlay is first
    /// enabled.
    /// </summary>
    private UIImageButtonWithDisable mpPlusButton;
    private UIImageButtonWithDisable mpMinusButton;
    private UIImageButtonWithDisable mpConfirmButton;

    #region "GameScreen Overrides"
    /// <summary>
    /// This hides the base OnEnable, so the base version is called explicitly first.
    /// </summary>
    public new void OnEnable()
    {
        base.OnEnable();
        mpPlusButton = transform.FindChild("Anchor - Bottom").FindChild("DeploymentButtons").FindChild("Plus_Button").gameObject.GetComponent<UIImageButtonWithDisable>();
        mpMinusButton = transform.FindChild("Anchor - Bottom").FindChild("DeploymentButtons").FindChild("Minus_Button").gameObject.GetComponent<UIImageButtonWithDisable>();
        mpConfirmButton = transform.FindChild("Anchor - Bottom").FindChild("DeploymentButtons").FindChild("Confirm_Button").gameObject.GetComponent<UIImageButtonWithDisable>();
		
		// With zero cash both troop buttons start disabled. UpdateButtonStates at the end of this
		// method then sets their final state from CanDeployAdd and CanDeployRemove.
		if(CGameManager.mpGame.CurrentFaction.mnCash == 0)
		{
			mpPlusButton.disabled = true;
			mpMinusButton.disabled = true;
		}
		else
		{
        	mpPlusButton.disabled = false;
        	mpMinusButton.disabled = false;
		}
		
        if (CGameManager.meGameMode == EGameMode.GM_Tutorial)
        {
            CGameStoryTutorial pGameStory = (CGameStoryTutorial)CGameManager.mpGame;
            // Each of these five steps needs a troop goal before confirming. Confirm is locked and
            // the tutorial collision mask switched on here, and the plus handler below unlocks
            // confirm once the step's check passes.
            if (pGameStory.mpTutorialHandler.CurrentTutorial == ETutorialID.ETutorial8 || pGameStory.mpTutorialHandler.CurrentTutorial == ETutorialID.ETutorial6 || pGameStory.mpTutorialHandler.CurrentTutorial == ETutorialID.ETutorial7 || pGameStory.mpTutorialHandler.CurrentTutorial == ETutorialID.ETutorial13 || pGameStory.mpTutorialHandler.CurrentTutorial == ETutorialID.ETutorial15)
            {
                mpConfirmButton.disabled = true;
                pGameStory.mpTutorialHandler.mpTutorialPanel.mpCollisionMask.SetActiveRecursively(true);
            }
        }
        UpdateButtonStates();
    }
    #endregion

    #region "Button Handlers"
    public override void OnButtonPress()
    {
        Ray pRay = CUIManager.mpCamera.ScreenPointToRay(Input.mousePosition);
        RaycastHit pRaycastHit;
        if (Physics.Raycast(pRay, out pRaycastHit, Mathf.Infinity))
        {
            CGame pGame = CGameManager.mpGame;

            switch (pRaycastHit.collider.gameObject.name)
            {
                case "Plus_Button":
                    // CanDeployAdd is asked first, so a press that cannot add only disables the
                    // plus button and plays no sound.
                    if (pGame.CanDeployAdd())
                    {
                        CSoundManager.PlaySFX(ESFX.SFX_Increase, false); // Play sound effect
                        pGame.DeployAdd();

                        if (CGameManager.meGameMode == EGameMode.GM_Tutorial)
                        {
                            CGameStoryTutorial pGameStory = (CGameStoryTutorial)CGameManager.mpGame;
                            // Each step runs its own region and count check after the add; for
                            // example, step 6 unlocks confirm once the Sinaloa check with 2
                            // passes. Step 8 unlocks on any successful add.
                            if(pGameStory.mpTutorialHandler.CurrentTutorial == ETutorialID.ETutorial6)
                            {
                                if(pGameStory.CheckTempTroopsInRegion("Sinaloa", 2))
                                {
                                    mpConfirmButton.disabled = false;
                                    pGameStory.mpTutorialHandler.mpTutorialPanel.mpConfirmDeploymentHighlight.SetActiveRecursively(true);
                                }
                            }
                            else if(pGameStory.mpTutorialHandler.CurrentTutorial == ETutorialID.ETutorial7)
                            {
                                if(pGameStory.CheckTempTroopsInRegion("Sinaloa", 3))
                                {
                                    mpConfirmButton.disabled = false;
                                    pGameStory.mpTutorialHandler.mpTutorialPanel.mpConfirmDeploymentHighlight.SetActiveRecursively(true);
                                }
                            }
                            else if(pGameStory.mpTutorialHandler.CurrentTutorial == ETutorialID.ETutorial8)
                            {
                                mpConfirmButton.disabled = false;
                                pGameStory.mpTutorialHandler.mpTutorialPanel.mpConfirmDeploymentHighlight.SetActiveRecursively(true);
                            }
                            else if(pGameStory.mpTutorialHandler.CurrentTutorial == ETutorialID.ETutorial13)
                            {
                                if(pGameStory.CheckTempTroopsInRegion("Chihuahua", 3))
                                {
                                    mpConfirmButton.disabled = false;
                                    pGameStory.mpTutorialHandler.mpTutorialPanel.mpConfirmDeploymentHighlight.SetActiveRecursively(true);
                                }
                            }
                            else if(pGameStory.mpTutorialHandler.CurrentTutorial == ETutorialID.ETutorial15)
                            {
                                if(pGameStory.CheckTempTroopsInRegion("Coahuila", 2))
                                {
                                    mpConfirmButton.disabled = false;
                                    pGameStory.mpTutorialHandler.mpTutorialPanel.mpConfirmDeploymentHighlight.SetActiveRecursively(true);
                                }
                            }
                        }
                    }
                    else
                    {
                        mpPlusButton.disabled = true;
                    }
                    // Runs whether or not the add happened, so both buttons and the tutorial
                    // highlights follow the new totals.
                    UpdateButtonStates();
                    break;

                case "Minus_Button":
                    // Mirrors the plus case. Without a removable troop, the minus button is
                    // disabled and nothing changes.
                    if (pGame.CanDeployRemove())
                    {
                        CSoundManager.PlaySFX(ESFX.SFX_Decrease, false); // Play sound effect
                        pGame.DeployRemove();
                    }
                    else
                    {
                        mpMinusButton.disabled = true;
                    }
                    UpdateButtonStates();
                    break;

                case "Confirm_Button":
                    // Confirm acts only while not disabled. In the locked tutorial steps, that
                    // means after the plus handler has seen the step's goal met.
                    if (!mpConfirmButton.disabled)
                    {
                        // The end phase button and the overlay are handled before the mode check.
                        // So in the tutorial the overlay closes even when a step's condition below
                        // fails, and DeployConfirm is then not called.
                        CGameManager.mpGame.UIScreen.SetEndPhaseButtonState(true);
                        CUIManager.HideOverlay("Deploy", 0.2f);

                        if (CGameManager.meGameMode == EGameMode.GM_Tutorial)
                        {
                            // The tutorial closes the overlay but keeps the end phase disabled; the
                            // tutorial callbacks advance instead.
                            CGameManager.mpGame.UIScreen.SetEndPhaseButtonState(false);

                            CGameStoryTutorial pGameStory = (CGameStoryTutorial)CGameManager.mpGame;

                            // Steps 6 and 7 check their region and count again here. DeployConfirm
                            // and the step callback run only when that callback is set.
                            if (pGameStory.mpTutorialHandler.CurrentTutorial == ETutorialID.ETutorial6)
                            {
                                if (pGameStory.CheckTempTroopsInRegion("Sinaloa", 2))
                                {
                                    if (pGameStory.onHireTroops != null)
                                    {
                                        pGameStory.DeployConfirm();

                                        pGameStory.mpTutorialHandler.mpTutorialPanel.mpCollisionMask.SetActiveRecursively(false);
                                        pGameStory.onHireTroops();
                                    }
                                }
                            }
                            else if (pGameStory.mpTutorialHandler.CurrentTutorial == ETutorialID.ETutorial7)
                            {
                                if (pGameStory.CheckTempTroopsInRegion("Sinaloa", 3))
                                {
                                    if (pGameStory.onTroopsReploy != null)
                                    {
                                        pGameStory.DeployConfirm();

                                        pGameStory.mpTutorialHandler.mpTutorialPanel.mpCollisionMask.SetActiveRecursively(false);
                                        pGameStory.onTroopsReploy();
                                    }
                                }
                            }
                            else if (pGameStory.mpTutorialHandler.CurrentTutorial == ETutorialID.ETutorial8)
                            {
                                // The result is twice mnCorruption minus (mnTroopChange + 1) times
                                // AffairsCorruption. For example, mnCorruption 5, mnTroopChange 1
                                // and AffairsCorruption 5 give (5 - 10) + 5 = 0, which fires the
                                // reduce callback.
                                int nNewCorruption = (pGameStory.mnCorruption - ((pGameStory.mnTroopChange + 1) * CStatsManager.Stats.AffairsCorruption)) + pGameStory.mnCorruption;
                                
                                if (nNewCorruption == 0)
                                {
                                    if (pGameStory.onCorruptionReduce != null)
                                    {
                                        pGameStory.DeployConfirm();

                                        pGameStory.mpTutorialHandler.mpTutorialPanel.mpCollisionMask.SetActiveRecursively(false);
                                        pGameStory.onCorruptionReduce();
                                    }
                                }
                            }
                            else if(pGameStory.mpTutorialHandler.CurrentTutorial == ETutorialID.ETutorial13)
                            {
                                // Steps 13 and 15 do not check their region again here. In these
                                // steps confirm was unlocked by the plus handler's Chihuahua or
                                // Coahuila check.
                                if (pGameStory.onTroopsReploy != null)
                                {
                                    pGameStory.DeployConfirm();

                                    pGameStory.onTroopsReploy();
                                }
                            }
                            else if (pGameStory.mpTutorialHandler.CurrentTutorial == ETutorialID.ETutorial15)
                            {
                                if (pGameStory.onTroopsReploy != null)
                                {
                                    pGameStory.DeployConfirm();
                                    pGameStory.mpTutorialHandler.mpTutorialPanel.mpCollisionMask.SetActiveRecursively(false);
                                    pGameStory.onTroopsReploy();
                                }
                            }
                        }
                        else
                        {
                            // Outside the tutorial confirm commits the deployment directly.
                            pGame.DeployConfirm();
                        }

                    }
                    break;
                default:
                    break;
            }
        }
    }
    #endregion

    /// <summary>
    /// Syncs the plus and minus buttons, and the tutorial highlights, with whether a troop can be
    /// added or removed.
    /// </summary>
    public void UpdateButtonStates()
    {
        // Returns without change before the first OnEnable, because only OnEnable fetches the
        // button references.
        if (mpPlusButton == null || mpMinusButton == null) return;

        CGame pGame = CGameManager.mpGame;

        // Each button's state and its tutorial highlight are set together, so in the tutorial the
        // add highlight shows exactly while adding is possible.
        if (pGame.CanDeployAdd())
        {
            mpPlusButton.disabled = false;

            if (CGameManager.meGameMode == EGameMode.GM_Tutorial)
            {
                CGameStoryTutorial pGameStory = (CGameStoryTutorial)(pGame);
                pGameStory.mpTutorialHandler.mpTutorialPanel.mpAddTroopsHighlight.SetActiveRecursively(true);
            }
        }
        else
        {
            mpPlusButton.disabled = true;

            if (CGameManager.meGameMode == EGameMode.GM_Tutorial)
            {
                CGameStoryTutorial pGameStory = (CGameStoryTutorial)(pGame);
                pGameStory.mpTutorialHandler.mpTutorialPanel.mpAddTroopsHighlight.SetActiveRecursively(false);
            }
        }

        // Same pattern for removal, driving the minus button and the remove highlight.
        if (pGame.CanDeployRemove())
        {
            mpMinusButton.disabled = false;

            if (CGameManager.meGameMode == EGameMode.GM_Tutorial)
            {
                CGameStoryTutorial pGameStory = (CGameStoryTutorial)(pGame);
                pGameStory.mpTutorialHandler.mpTutorialPanel.mpRemoveTroopsHighlight.SetActiveRecursively(true);
            }
        }
        else
        {
            mpMinusButton.disabled = true;

            if (CGameManager.meGameMode == EGameMode.GM_Tutorial)
            {
                CGameStoryTutorial pGameStory = (CGameStoryTutorial)(pGame);
                pGameStory.mpTutorialHandler.mpTutorialPanel.mpRemoveTroopsHighlight.SetActiveRecursively(false);
            }
        }
    }

    // deployment panel button state modifier
    public void SetPlusButtonState(bool plusDisabled)
    {
        // The argument is stored as the disabled flag, so true disables the button.
        // UpdateButtonStates overwrites it on the next plus or minus press.
        mpPlusButton.disabled = plusDisabled;
    }

    public void SetMinusButtonState(bool minusDisabled)
    {
        // True disables the minus button, and the next UpdateButtonStates call replaces it.
        mpMinusButton.disabled = minusDisabled;
    }
}
