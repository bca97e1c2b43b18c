/*
 * Runs the skirmish mode's turn loop as a state machine over EGameState, with a nested
 * EBudgetState during the support phase. Update advances it each frame, ChangeGameState runs leave
 * and enter actions, and NextPhase moves on when a phase is ended. Player clicks are raycast onto
 * region colliders to choose AttackRegion and DefendRegion, while computer factions pick their
 * targets in code. Hires, redeploys and affairs spending are staged as temporary troop counts in
 * mlDeployRegions with a previewed cash figure in mnMoneyTemp, then committed by DeployConfirm or
 * rolled back by DeployCancel. NextFaction rotates through mlActiveFactions, and captures or
 * corruption losses can activate factions, remove them or end the game.
 */
using UnityEngine;
using System.Collections.Generic;

public class CGameSkirmish : CGameEvent
{
    public CGameSkirmish ()
    {
    }
    
    /// <summary>
    /// Binds pUIScreen to the GameplaySkirmish screen and shows the starting corruption without
    /// animation. Nearly every other method here writes money, corruption or button state through
    /// pUIScreen, so Initialise has to run before any of them.
    /// </summary>
    public override void Initialise ()
    {
        pUIScreen = CUIManager.GetScreen ("GameplaySkirmish").GetComponent<CUIScreen> ();        
        pUIScreen.SetCorruption (mnCorruption, false);
        
        base.Initialise ();
        return;
    }
    
    /// <summary>
    /// Called every frame. The two visual updates run first, regardless of state, and the switch
    /// then handles input or timers for the current meGameState.
    /// </summary>
    public override void Update ()
    {   
        // Update Line Offset
        foreach (GameObject cLine in mlLineRenderers) {
            LineRenderer cLineR = cLine.GetComponent<LineRenderer> ();
            Vector2 cOffset = cLineR.material.mainTextureOffset;
            cOffset.x -= Time.deltaTime * 1.0f;
            cLineR.material.mainTextureOffset = cOffset;
        }
        
        // Update Selector Position
        if (mpSelector != null) {
            // The selector eases towards selectorPos instead of jumping to it. Each frame it
            // covers 7 × deltaTime of the remaining gap; at 60 fps that is about 0.117, so a
            // 10-unit gap becomes roughly 8.8 units after one frame. Only x and y move, and z is
            // left as it is.
            if (mpSelector.transform.position.x != selectorPos.x || mpSelector.transform.position.y != selectorPos.y) {
                Vector3 pos = mpSelector.transform.position;
                pos.x += (selectorPos.x - pos.x) * Time.deltaTime * 7;
                pos.y += (selectorPos.y - pos.y) * Time.deltaTime * 7;
                mpSelector.transform.position = pos;
            }
        }
        
        switch (meGameState) {
            case EGameState.GS_Budget:
                // Only the player is driven by clicks in the budget phase. A computer faction
                // passes straight on to target selection.
                if (mpCurrentFaction.IsPlayer) {
                    if (Input.GetMouseButtonDown (0)) {
                        Ray ray = CUIManager.mpCamera.ScreenPointToRay (Input.mousePosition);
                        RaycastHit hit;
                        // This raycast has no layer mask, so any collider can be hit. The CRegion
                        // is looked up on the parent of the hit collider, and a hit on something
                        // without one does nothing.
                        if (Physics.Raycast (ray, out hit, Mathf.Infinity)) {
                            CRegion pRegion = hit.collider.gameObject.transform.parent.GetComponent<CRegion> ();
                            if (pRegion != null) {
                                
                                CDeployPanel cDeploy = null;
                                
                                // Each budget action reads the same click differently. Redeploy
                                // picks a source and a destination, hire and intel pick a single
                                // region, and the default case just toggles the selection.
                                switch (meBudgetState) {
                                    case EBudgetState.BS_Redeploy:
                                        // is user region
                                        if (pRegion.mpFaction == mpCurrentFaction && pRegion.RegionSelectable) {
                                            // With both ends already chosen, this break leaves the
                                            // whole switch, so the active-region update below is
                                            // skipped as well. The player must deselect the source
                                            // before picking again.
                                            if (AttackRegion != null && DefendRegion != null) {                                                
                                                // ignore select - mid selection
                                                break;
                                            } else if (AttackRegion == pRegion) {
                                                DeleteLines ();
                                                AttackRegion.RegionSelected = false;
                                                AttackRegion = null;
                                                if (DefendRegion != null) {
                                                    DefendRegion.RegionSelected = false;
                                                    DefendRegion = null;
                                                }
                                                CGameManager.mpGame.UIScreen.SetEndPhaseButtonState (true);
                                                CUIManager.HideOverlay ("Deploy", 0.2f);
                                            } else if (AttackRegion != null && AttackRegion.mpConnectedRegions.IndexOf (pRegion) >= 0) {
                                                if (DefendRegion != null) {
                                                    DefendRegion.RegionSelected = false;
                                                    DefendRegion = null;
                                                }
                                                DefendRegion = pRegion;
                                                DefendRegion.RegionSelected = true;
                                                DeleteLines ();
                                                CreateLines (AttackRegion, DefendRegion);
                                                // The end-phase button stays disabled while a
                                                // transfer is being edited, so the phase cannot be
                                                // ended with troops half staged.
                                                CGameManager.mpGame.UIScreen.SetEndPhaseButtonState (false);
                                                
                                                CUIManager.ShowOverlay ("Deploy", 0.2f);
                                                CUIManager.TrackCameraToPosition ((AttackRegion.transform.position.x + DefendRegion.transform.position.x) * 0.5f, (AttackRegion.transform.position.y + DefendRegion.transform.position.y) * 0.5f);
                                            } else {
                                                if (AttackRegion != null) {
                                                    DeleteLines ();
                                                    AttackRegion.RegionSelected = false;
                                                }
                                                CGameManager.mpGame.UIScreen.SetEndPhaseButtonState (true);
                                                CUIManager.HideOverlay ("Deploy", 0.2f);
                                                AttackRegion = pRegion;
                                                AttackRegion.RegionSelected = true;
                                                if (AttackRegion.mpFaction == mpCurrentFaction)
                                                    GetLines (AttackRegion, true);
                                            }
        
                                            // Narrows what can be clicked next. With a pair
                                            // chosen, only the pair stays active. With only a
                                            // source, the source and its own-faction neighbours
                                            // stay active. Otherwise, every own region that has an
                                            // own-faction connection stays active.
                                            if (AttackRegion != null && DefendRegion != null) {
                                                List<CRegion> cRegions = new List<CRegion> ();
                                                cRegions.Add (mpAttackRegion);
                                                cRegions.Add (mpDefendRegion);
                                                SetActiveRegions (cRegions);
                                            } else if (mpAttackRegion != null && mpAttackRegion.mpFaction == mpCurrentFaction) {
                                                List<CRegion> cRegions = mpAttackRegion.GetOwnRegionConnections ();
                                                cRegions.Add (mpAttackRegion);
                                                SetActiveRegions (cRegions);
                                            } else {
                                                List<CRegion> cRegions = mpCurrentFaction.GetRegionWithOwnConnections ();
                                                SetActiveRegions (cRegions);
                                            }
                                        }
                                        break;
                                
                                    case EBudgetState.BS_Hire:
                                        // is user region
                                        if (pRegion.mpFaction == mpCurrentFaction) {
                                            // Clicking the selected region again deselects it and
                                            // closes the Deploy overlay. Any temporary troops
                                            // already staged stay in mlDeployRegions until a
                                            // confirm or cancel.
                                            if (AttackRegion == pRegion) {
                                                pRegion.RegionSelected = false;
                                                AttackRegion = null;
                                                CGameManager.mpGame.UIScreen.SetEndPhaseButtonState (true);
                                                CUIManager.HideOverlay ("Deploy", 0.2f);
                                            } else {
                                                if (AttackRegion != null) {
                                                    AttackRegion.RegionSelected = false;
                                                }
                                                AttackRegion = pRegion;
                                                AttackRegion.RegionSelected = true;
                                                if (AttackRegion.mpFaction == mpCurrentFaction) {
                                                    CGameManager.mpGame.UIScreen.SetEndPhaseButtonState (false);
                                                    // The Deploy panel's buttons are refreshed for the
                                                    // newly selected region before the overlay is shown,
                                                    // so they reflect CanDeployAdd and CanDeployRemove
                                                    // for this region.
                                                    cDeploy = (CDeployPanel)CUIManager.GetOverlayScript ("Deploy");
                                                    cDeploy.UpdateButtonStates ();
                                                    CUIManager.ShowOverlay ("Deploy", 0.2f);
                                                } else {
                                                    CGameManager.mpGame.UIScreen.SetEndPhaseButtonState (true);
                                                    CUIManager.HideOverlay ("Deploy", 0.2f);
                                                }
                                            }
                                        }
                                        break;
                                        
                                    case EBudgetState.BS_Intel:
                                        // Intel can target any region still under fog of war,
                                        // whatever its owner. Clicking the chosen region again
                                        // clears the cost preview and restores the real cash
                                        // display.
                                        if(AttackRegion == pRegion){
                                            AttackRegion.RegionSelected = false;
                                            AttackRegion = null;
                                            CGameManager.mpGame.UIScreen.SetEndPhaseButtonState(true);
                                            CUIManager.HideOverlay("Confirm", 0.2f);
                                            CUIManager.GetOverlay("ActionInfo").GetComponent<CActionInfoPanel>().SetCost(0);
                                            pUIScreen.SetMoney(FactionCash, false);
                                        } else if(pRegion.RegionFOW){
                                            if(AttackRegion != null){
                                                AttackRegion.RegionSelected = false;
                                            }
                                            AttackRegion = pRegion;
                                            AttackRegion.RegionSelected = true;
                                            // The intel price is only previewed here. The money
                                            // display shows the cash left after paying, and
                                            // FactionCash itself is not changed in this method.
                                            int nCost = CGame.mpStats.IntelCost;
                                            
                                            CGameManager.mpGame.UIScreen.SetEndPhaseButtonState(false);
                                            CUIManager.ShowOverlay("Confirm", 0.2f);
                                            
                                            CConfirmPanel cConfirm = (CConfirmPanel)CUIManager.GetOverlayScript("Confirm");

                                            // The Confirm button is disabled when the purchase
                                            // would leave cash below zero. For example, with 20
                                            // cash and an IntelCost of 30, the result would be
                                            // −10, so the button is turned off.
                                            if(FactionCash - nCost < 0){
                                                cConfirm.SetConfirmButtonState(false);
                                            }else{
                                                cConfirm.SetConfirmButtonState(true);
                                            }
                                            
                                            CUIManager.GetOverlay("ActionInfo").GetComponent<CActionInfoPanel>().SetCost(nCost);
                                            pUIScreen.SetMoney(FactionCash - nCost, true);
                                        }
                                        break;
                                        
                                    default:
                                        // Any other budget state, including BS_None, just toggles
                                        // the single selected region and does no further UI work.
                                        if (AttackRegion == pRegion) {
                                            AttackRegion.RegionSelected = false;
                                            AttackRegion = null;                                            
                                        } else {
                                            if (AttackRegion != null) {
                                                AttackRegion.RegionSelected = false;
                                            }
                                            AttackRegion = pRegion;
                                            AttackRegion.RegionSelected = true;
                                        }
                                        break;
                                }

                                
                            }
                        } else {
                            // Clicking empty space hits no collider and drops back to BS_None.
                            // That state's enter action clears the selection and makes every
                            // region active again.
                            ChangeBudgetState (EBudgetState.BS_None);
                        }
                    }
                } else {
                    ChangeGameState (EGameState.GS_Target);
                }
                break;
            
            case EGameState.GS_Target:
                // Any click in the target phase hides the ActionInfo instructions, whether the
                // current faction is the player or not.
                if (Input.GetMouseButtonDown (0)) {
                    CUIManager.HideOverlay ("ActionInfo", 1.0f);
                }                                
                if (mpCurrentFaction.IsPlayer) {
                    if (Input.GetMouseButtonDown (0)) {
                        Ray ray = CUIManager.mpCamera.ScreenPointToRay (Input.mousePosition);
                        RaycastHit hit;
                        // Unlike the budget raycast, this one is restricted by a layer mask, so
                        // only colliders on that layer can pick a region.
                        if (Physics.Raycast (ray, out hit, Mathf.Infinity, 32768)) {
                            CRegion pRegion = hit.collider.gameObject.transform.parent.GetComponent<CRegion> ();
                            if (pRegion != null) {                                
                                // An own, selectable region becomes the attack source, and
                                // clicking the current source again deselects it and removes its
                                // lines.
                                if (pRegion.mpFaction == mpCurrentFaction && pRegion.RegionSelectable)
                                {
                                    if (AttackRegion == pRegion)
                                    {
                                        DeleteLines();
                                        AttackRegion.RegionSelected = false;
                                        AttackRegion = null;
                                    }
                                    else if (pRegion.RegionSelectable)
                                    {
                                        if (AttackRegion != null)
                                        {
                                            DeleteLines();
                                            AttackRegion.RegionSelected = false;
                                        }
                                        AttackRegion = pRegion;
                                        AttackRegion.RegionSelected = true;
                                        GetLines(AttackRegion, false);
                                    }
                                } else if (AttackRegion != null && pRegion.mpFaction != mpCurrentFaction && AttackRegion.mpConnectedRegions.IndexOf (pRegion) >= 0) {
                                    DefendRegion = pRegion;
                                    DefendRegion.RegionSelected = true;
                                    mfCountdown = 1.0f;
                                    
                                    DeleteLines ();
                                    CreateLines (AttackRegion, DefendRegion);
                                    
                                    CUIManager.ShowOverlay("Attack", 0.2f);
                                    pUIScreen.SetEndPhaseButtonState(false);
                                    // The attack price grows with the square of the attacks
                                    // already made this turn. With an AttackCost of 10, the first
                                    // attack costs 10 × 0² = 0, the second 10, the third 40, and
                                    // the fourth 90.
                                    int cost = (int)(CGame.mpStats.AttackCost * Mathf.Pow((float)mnAttacks,2));
                                    // The Attack panel's confirm button is only enabled if the
                                    // faction can pay the price; the cost is still shown either
                                    // way.
                                    if(FactionCash >= cost){
                                        CUIManager.GetOverlay("Attack").GetComponent<CAttackPanel>().SetConfirmButtonState(true);
                                    }else{
                                        CUIManager.GetOverlay("Attack").GetComponent<CAttackPanel>().SetConfirmButtonState(false);
                                    }
                                    CUIManager.GetOverlay("Attack").GetComponent<CAttackPanel>().SetAttackCost(cost);
                                    
                                    // Update has nothing to do in GS_Confirm, so the game waits
                                    // there for a call from outside Update.
                                    ChangeGameState(EGameState.GS_Confirm);                                    
                                    CUIManager.TrackCameraToPosition((AttackRegion.transform.position.x + DefendRegion.transform.position.x) * 0.5f, (AttackRegion.transform.position.y + DefendRegion.transform.position.y) * 0.5f);
                                }else if (pRegion.mpFaction == mpCurrentFaction && pRegion.mnTroops > 1) {
                                    if (AttackRegion != null) {
                                        DeleteLines ();
                                        AttackRegion.RegionSelected = false;
                                    }
                                    AttackRegion = pRegion;
                                    AttackRegion.RegionSelected = true;
                                    GetLines (AttackRegion, false);
                                } else{
                                    // Any other click, such as an unconnected enemy region or a
                                    // one-troop own region, drops the selection.
                                    ClearSelection();  
                                }

                                // Sets what can be clicked next. A chosen pair keeps only the pair
                                // active. A source alone keeps the source and its enemy neighbours
                                // active. With nothing chosen, every own region with an enemy
                                // connection stays active.
                                if (mpAttackRegion != null && mpDefendRegion != null) {
                                    List<CRegion> cRegions = new List<CRegion> ();
                                    cRegions.Add (mpAttackRegion);
                                    cRegions.Add (mpDefendRegion);
                                    SetActiveRegions (cRegions);
                                } else if (mpAttackRegion != null) {
                                    List<CRegion> cRegions = mpAttackRegion.GetEnemyRegionConnections ();
                                    cRegions.Add (mpAttackRegion);
                                    SetActiveRegions (cRegions);
                                } else {
                                    List<CRegion> cRegions = mpCurrentFaction.GetRegionWithEnemyConnections (1);
                                    SetActiveRegions (cRegions);
                                }
                            }
                        } else {
                            // A click that misses the region layer clears the selection and
                            // restores the default set of attack-capable regions.
                            ClearSelection ();
                            List<CRegion> cRegions = mpCurrentFaction.GetRegionWithEnemyConnections (1);
                            SetActiveRegions (cRegions);
                        }
                    }
                } else {
                    
                    // get all regions
                    List<CRegion> cAttackRegions = new List<CRegion> ();
                    // Computer branch: only regions with at least two troops can attack, since one
                    // troop must stay behind.
                    foreach (CRegion pRegion in mpCurrentFaction.mlFactionRegions) {
                        if (pRegion.mnTroops > 1) {
                            cAttackRegions.Add (pRegion);
                        }
                    }
                    
                    // find region handicap
                    float fBestRatio = 0;           
                    CRegion cBestAttack = null;
                    CRegion cBestDefend = null;

                    // Picks the pair with the best troop ratio across every own-versus-foreign
                    // border. Attacking 6 against 2 gives 3.0, which beats 4 against 2 at 2.0.
                    // Because the comparison is strict, the first pair found keeps a tie.
                    foreach (CRegion pRegion in cAttackRegions) {
                        foreach (CRegion cConn in pRegion.mpConnectedRegions) {
                            if (pRegion.mpFaction.meFaction != cConn.mpFaction.meFaction) {
                                float fRatio = (float)pRegion.mnTroops / (float)cConn.mnTroops;
                                if (fRatio > fBestRatio) {
                                    fBestRatio = fRatio;
                                    cBestAttack = pRegion;
                                    cBestDefend = cConn;
                                }
                            }
                        }
                    }

                    // When no candidate exists, both ends are set to null. GS_Attack then sees the
                    // missing pair and moves to the next faction.
                    AttackRegion = cBestAttack;
                    DefendRegion = cBestDefend;

                    if (AttackRegion != null && DefendRegion != null) {
                        AttackRegion.RegionSelected = true;
                        DefendRegion.RegionSelected = true;
                        
                        // draw attack lines
                        CreateLines (AttackRegion, DefendRegion);
                        
                        if (mpAttackRegion != null && mpDefendRegion != null) {
                            List<CRegion> cRegions = new List<CRegion> ();
                            cRegions.Add (mpAttackRegion);
                            cRegions.Add (mpDefendRegion);
                            SetActiveRegions (cRegions);
                        }

                        // Four seconds of countdown are set before the attack state takes over.
                        mfCountdown = 4.0f;
                    }

                    ChangeGameState (EGameState.GS_Attack);
                }
                break;
            case EGameState.GS_Confirm:
                
                break;
            case EGameState.GS_Attack:
                // No pair means there is nothing to fight, so the turn passes on.
                if (AttackRegion == null || DefendRegion == null) {
                    NextFaction ();
                } else {
                    // The battle handler is updated every frame until it reports that the battle
                    // is resolved. Only then is the result applied to the map.
                    if (!mpBattleHandler.IsBattleResolved) {
                        mpBattleHandler.Update (this);
                    } else if (AttackRegion.mnTroops > 1) {           
                        
                        // Capturing moves exactly one troop. An attacker left with 5 troops ends
                        // with 4, and the captured region holds 1, whatever it held before.
                        DefendRegion.SetTroops (1);
                        AttackRegion.RemoveTroops (1);

                        // Both factions are read before SetNewFaction, because
                        // DefendRegion.mpFaction points to the attacker after that call.
                        CFaction cAttacker = AttackRegion.mpFaction;
                        CFaction cDefender = DefendRegion.mpFaction;
                        DefendRegion.SetNewFaction (AttackRegion.mpFaction);
                        
                        // A defender left with no regions is out. If it is the player, the game
                        // ends as a loss. Otherwise the win check runs before the defender is
                        // removed from play.
                        if(cDefender.mlFactionRegions.Count == 0 ){
                            if(cDefender.IsPlayer){
                                CGameManager.ExitGame();
                                CUIManager.SetActiveScreen("GameOver", 0, 0, false, true);
                                CUIManager.GetScreen("GameOver").GetComponent<CGameOverScreen>().SetSkirmishEndgame(false);
                                return;
                            }else {
                                // The attacker holding every region in mlRegions ends the game as
                                // a win, and the completion flag is saved both to PlayerPrefs and
                                // to CGameManager.
                                if(cAttacker.mlFactionRegions.Count == mlRegions.Count){
                                    CGameManager.ExitGame();
                                    CUIManager.SetActiveScreen("GameOver", 0, 0, false, false);
                                    CUIManager.GetScreen("GameOver").GetComponent<CGameOverScreen>().SetSkirmishEndgame(true);
                                    PlayerPrefs.SetInt("storyComplete", 1);
                                    CGameManager.mbStoryComplete = true;
                                    return;
                                }
                                // The beaten faction leaves the turn order.
                                RemoveActiveFaction(cDefender);
                            }
                        }
                        
                        // After a capture, the game moves to GS_Deploy so troops can be shifted
                        // into the taken region.
                        ChangeGameState (EGameState.GS_Deploy);
                    } else {
                        // If the attacker is down to one troop after the battle, nothing is
                        // captured and the faction picks a new target.
                        ChangeGameState (EGameState.GS_Target);
                    }
                }
                break;
        
            case EGameState.GS_Deploy:
                
                break;
                
            case EGameState.GS_SupportIntro:
            case EGameState.GS_AttackIntro:
                // Both intro states share one timer. SupportIntro moves on to the budget report,
                // to the event, or straight to budget for a computer faction, and AttackIntro
                // moves on to targeting.
                mfCountdown -= Time.deltaTime;
                if (mfCountdown < 0) {
                    if (meGameState == EGameState.GS_SupportIntro) {
                        if (mpCurrentFaction.IsPlayer) {
                            // The player's first turn skips the budget report and goes straight to
                            // the event, because there is no previous turn to report on.
                            if (mnTurn > 1)
                                ChangeGameState (EGameState.GS_BudgetReport);
                            else
                                ChangeGameState (EGameState.GS_Event);
                        } else {
                            ChangeGameState (EGameState.GS_Budget);
                        }
                    } else {
                        ChangeGameState (EGameState.GS_Target);
                    }
                } else if (CUIManager.IsActiveOverlay ("PhaseInfo") && mfCountdown < 0.5f) {
                    CUIManager.HideOverlay ("PhaseInfo", 0.5f);  
                }
                break;

            default:
                break;
        }
    }
    
    /// <summary>
    /// True when a region is given and the previewed cash covers one more hire. The unit price is
    /// HireCost, scaled by AttackRegion's bonus amount when AttackRegion is a unit-cost bonus
    /// region, so AttackRegion must not be null when this is called.
    /// </summary>
    public override bool CanRegionTroopAdd (CRegion pRegion)
    {
        int cost = (int)(CGame.mpStats.HireCost * (AttackRegion.meBonusRegion == ERegionBonus.RB_UnitCost ? AttackRegion.mnBonusAmount : 1));       
        if (pRegion != null && mnMoneyTemp >= cost) {
            return true;
        }    
        return false;
    }
    
    /// <summary>
    /// Stages one hired troop as a temporary addition to the region. Cash is not deducted here;
    /// DeployAdd recomputes the preview from all staged regions.
    /// </summary>
    public override bool RegionTroopAdd (CRegion pRegion)
    {
        int cost = (int)(CGame.mpStats.HireCost * (AttackRegion.meBonusRegion == ERegionBonus.RB_UnitCost ? AttackRegion.mnBonusAmount : 1));
        if (pRegion != null && mnMoneyTemp >= cost) {
            // A region is added to mlDeployRegions and its deployment is started only on its first
            // change. DeployConfirm and DeployCancel act only on the regions in that list.
            if (pRegion.RegionDeploying == false) {
                mlDeployRegions.Add (pRegion);
                pRegion.StartTroopDeployment ();
            }
            pRegion.AddTempTroop ();
            return true;
        }
        return false;
    }
    
    /// <summary>
    /// Whether one staged troop can be taken back. The true argument is passed through to the
    /// region, and the region decides.
    /// </summary>
    public override bool CanRegionTroopRemove (CRegion pRegion)
    {
        if (pRegion != null && pRegion.CanRemoveTempTroop (true)) {
            return true;
        } 
        return false;
    }
    
    /// <summary>
    /// Undoes one staged troop through the region with the same true argument. The money preview is
    /// updated by the caller.
    /// </summary>
    public override bool RegionTroopRemove (CRegion pRegion)
    {
        if (pRegion != null && pRegion.RemoveTempTroop (true)) {
            return true;
        }        
        return false;
    }
    
    /// <summary>
    /// Checks, without changing anything, whether one troop can move from pFrom to pTo under the
    /// same rules RegionTroopExchance applies.
    /// </summary>
    public override bool RegionTroopExchanceTest (CRegion pFrom, CRegion pTo, bool costsResources = true)
    {        
        if (pFrom == null || pTo == null) {
            return false;
        }

        // Cash is only needed when the move grows the target's staged change. If pTo's temp count
        // is 0, |1| > |0|, so RedeployCost must be affordable. At −1, the move returns a troop
        // already sent away; |0| > |−1| is false, so no cash is needed.
        if (costsResources == true && Mathf.Abs (pTo.mnTroopsTemp + 1) > Mathf.Abs (pTo.mnTroopsTemp) && mnMoneyTemp < CGame.mpStats.RedeployCost) {
            return false;
        }

        // Whether the source can give up a troop is left to the region, called with false here,
        // unlike the hire paths.
        if (pFrom.CanRemoveTempTroop (false)) {            
            return true;
        }
        
        return false;
    }
    
    /// <summary>
    /// Performs the move that RegionTroopExchanceTest checks. Both regions are registered for
    /// deployment, and one temporary troop moves from pFrom to pTo.
    /// </summary>
    public override bool RegionTroopExchance (CRegion pFrom, CRegion pTo, bool costsResources = true)
    {        
        if (pFrom == null || pTo == null) {
            return false;
        }

        if (costsResources == true && Mathf.Abs (pTo.mnTroopsTemp + 1) > Mathf.Abs (pTo.mnTroopsTemp) && mnMoneyTemp < CGame.mpStats.RedeployCost) {
            return false;
        }

        // Both ends are registered before their temp counts change, so a later cancel or confirm
        // reaches each one.
        if (pFrom.CanRemoveTempTroop (false)) {
            if (pFrom.RegionDeploying == false) {
                mlDeployRegions.Add (pFrom);
                pFrom.StartTroopDeployment ();
            }
            if (pTo.RegionDeploying == false) {
                mlDeployRegions.Add (pTo);
                pTo.StartTroopDeployment ();
            }
            
            pFrom.RemoveTempTroop (false);
            pTo.AddTempTroop ();
            return true;
        }
        
        return false;
    }

    /// <summary>
    /// Whether the Deploy panel's add button should work. After a capture, moves from the attacking
    /// region to the taken one are free. In the budget phase, the answer depends on the active
    /// budget action.
    /// </summary>
    public override bool CanDeployAdd ()
    {   
        if (meGameState == EGameState.GS_Deploy) { // Game Deploy
            if (AttackRegion != null && DefendRegion != null) {
                if (RegionTroopExchanceTest (AttackRegion, DefendRegion, false)) {
                    return true;
                }
            }
        } else {
            if (meBudgetState == EBudgetState.BS_Affairs) {
                // One more affairs step is allowed only while the corruption left after the steps
                // already taken is above zero. The step's cumulative price must also be
                // affordable. With corruption 25 and 10 per step, a third step is allowed (25 − 20
                // = 5), and a fourth is not.
                if (mnCorruption - mnTroopChange * CGame.mpStats.AffairsCorruption > 0) {
                    int nCost = CGame.mpStats.AffairsCost * (mnTroopChange + 1);
                    if (FactionCash >= nCost) {
                        return true;
                    }
                }
            } else if (meBudgetState == EBudgetState.BS_Hire) {
                if (AttackRegion != null) {
                    if (CanRegionTroopAdd (AttackRegion)) {
                        return true;
                    }
                }
            } else {
                // In redeploy and the other budget states, add means moving a troop from
                // AttackRegion to DefendRegion, and that move is charged.
                if (AttackRegion != null && DefendRegion != null) {
                    if (RegionTroopExchanceTest (AttackRegion, DefendRegion)) {
                        return true;
                    }
                }
            }
        }
        return false;
    }
    
    /// <summary>
    /// Applies one add step to the staged state. It then refreshes the money preview and the
    /// ActionInfo cost so they show the total price of everything staged so far.
    /// </summary>
    public override void DeployAdd ()
    {
        GameStats cStats = CGame.mpStats;
        if (meGameState == EGameState.GS_Deploy) { // Game Deploy
            // The move after a capture is free and ignores the result, since CanDeployAdd is
            // checked first.
            RegionTroopExchance (AttackRegion, DefendRegion, false); 
        } else {
            if (meBudgetState == EBudgetState.BS_Affairs) {
                if (mnCorruption - mnTroopChange * cStats.AffairsCorruption > 0) {
                    // nCost is the total for all steps including this one, not the price of the
                    // step. With an AffairsCost of 5, the third step shows 15. Corruption below
                    // zero is shown as 0.
                    int nCost = cStats.AffairsCost * (mnTroopChange + 1);
                    int nCorruption = mnCorruption - (mnTroopChange + 1) * cStats.AffairsCorruption;
                    if (FactionCash - nCost >= 0) {
                        mnTroopChange++;
                        mnMoneyTemp = FactionCash - nCost;
                        pUIScreen.SetMoney (mnMoneyTemp, mnTroopChange != 0);
                        pUIScreen.SetCorruption (nCorruption > 0 ? nCorruption : 0, mnTroopChange != 0);
                        CUIManager.GetOverlay ("ActionInfo").GetComponent<CActionInfoPanel> ().SetCost (nCost);
                    }
                }
            } else if (meBudgetState == EBudgetState.BS_Hire) {
                if (RegionTroopAdd (AttackRegion)) {
                    mnTroopChange++;
                    // The hire price is recomputed from scratch over every staged region. Five
                    // staged troops at HireCost 10 in a region whose cost bonus is 0.5 add 5 × 5 =
                    // 25, whatever order they were hired in.
                    int troopCosts = 0;
                    foreach (CRegion region in mlDeployRegions) {
                        troopCosts += region.mnTroopsTemp * (int)(CGame.mpStats.HireCost * (region.meBonusRegion == ERegionBonus.RB_UnitCost ? region.mnBonusAmount : 1));
                    }
                    
                    mnMoneyTemp = FactionCash - troopCosts;
                    pUIScreen.SetMoney (mnMoneyTemp, mnTroopChange != 0);
                    CUIManager.GetOverlay ("ActionInfo").GetComponent<CActionInfoPanel> ().SetCost (FactionCash - mnMoneyTemp);
                }
            } else {
                if (RegionTroopExchance (AttackRegion, DefendRegion)) {
                    mnTroopChange = 0;
                    // Redeploy is charged per troop arriving. Only positive temp counts are
                    // summed, so moving 2 troops from A to B gives A −2 and B +2, and the cost is
                    // 2 × RedeployCost.
                    foreach (CRegion region in mlDeployRegions) {
                        mnTroopChange += region.mnTroopsTemp > 0 ? region.mnTroopsTemp : 0;
                    }
                    
                    mnMoneyTemp = FactionCash - cStats.RedeployCost * mnTroopChange;
                    pUIScreen.SetMoney (mnMoneyTemp, mnTroopChange != 0);
                    CUIManager.GetOverlay ("ActionInfo").GetComponent<CActionInfoPanel> ().SetCost (FactionCash - mnMoneyTemp);
                }
            }
        }
    }
    
    /// <summary>
    /// Mirror of CanDeployAdd. Remove means a move from DefendRegion back to AttackRegion, or one
    /// fewer affairs step or hired troop.
    /// </summary>
    public override bool CanDeployRemove ()
    {        
        if (meGameState == EGameState.GS_Deploy) { // Game Deploy
            if (AttackRegion != null && DefendRegion != null) {
                if (RegionTroopExchanceTest (DefendRegion, AttackRegion, false)) {
                    return true;
                }
            }
        } else {
            if (meBudgetState == EBudgetState.BS_Affairs) {
                if (mnTroopChange > 0) {
                    return true;
                }
            } else if (meBudgetState == EBudgetState.BS_Hire) {
                if (AttackRegion != null && CanRegionTroopRemove (AttackRegion)) {
                    return true;
                }
            } else {
                if (AttackRegion != null && DefendRegion != null) {
                    if (RegionTroopExchanceTest (DefendRegion, AttackRegion)) {
                        return true;
                    }
                }
            }
        }
        return false;
    }
    /// <summary>
    /// Mirror of DeployAdd. Each branch undoes one step and then recomputes the money and cost
    /// previews the same way.
    /// </summary>
    public override void DeployRemove ()
    {
        GameStats cStats = CGame.mpStats;
        if (meGameState == EGameState.GS_Deploy) { // Game Deploy
            RegionTroopExchance (DefendRegion, AttackRegion, false);     
        } else {
            if (meBudgetState == EBudgetState.BS_Affairs) {
                if (mnTroopChange > 0) {
                    mnTroopChange--;
                    // After stepping back, the cost and corruption are recomputed for the steps
                    // that remain. Going from 3 steps to 2 with an AffairsCost of 5 shows 10.
                    int nCost = cStats.AffairsCost * mnTroopChange;
                    int nCorruption = mnCorruption - mnTroopChange * cStats.AffairsCorruption;
                    mnMoneyTemp = FactionCash - nCost;
                    pUIScreen.SetMoney (mnMoneyTemp, mnTroopChange != 0);
                    pUIScreen.SetCorruption (nCorruption, mnTroopChange != 0);
                    CUIManager.GetOverlay ("ActionInfo").GetComponent<CActionInfoPanel> ().SetCost (nCost);
                }
            } else if (meBudgetState == EBudgetState.BS_Hire) {
                // Removing a hired troop lowers mnTroopChange, and the price is summed again over
                // all staged regions, as in DeployAdd.
                if (RegionTroopRemove (AttackRegion)) {
                    mnTroopChange--;
                    int troopCosts = 0;
                    foreach (CRegion region in mlDeployRegions) {
                        troopCosts += region.mnTroopsTemp * (int)(CGame.mpStats.HireCost * (region.meBonusRegion == ERegionBonus.RB_UnitCost ? region.mnBonusAmount : 1));
                    }                    
                    mnMoneyTemp = FactionCash - troopCosts;
                    pUIScreen.SetMoney (mnMoneyTemp, mnTroopChange != 0);
                    CUIManager.GetOverlay ("ActionInfo").GetComponent<CActionInfoPanel> ().SetCost (FactionCash - mnMoneyTemp);
                }
            } else {
                // Moving a troop back lowers the positive temp counts, so the redeploy charge
                // falls with it. Returning both of 2 moved troops brings the cost back to 0.
                if (RegionTroopExchance (DefendRegion, AttackRegion)) {
                    mnTroopChange = 0;
                    foreach (CRegion region in mlDeployRegions) {
                        mnTroopChange += region.mnTroopsTemp > 0 ? region.mnTroopsTemp : 0;
                    }       
                    mnMoneyTemp = FactionCash - CGame.mpStats.RedeployCost * mnTroopChange;
                    pUIScreen.SetMoney (mnMoneyTemp, mnTroopChange != 0);
                    CUIManager.GetOverlay ("ActionInfo").GetComponent<CActionInfoPanel> ().SetCost (FactionCash - mnMoneyTemp);
                }
            }
        }
    }
    
    /// <summary>
    /// Commits the staged action. Affairs spends cash and lowers corruption directly, clamping it
    /// at zero. Every other action applies each staged region's temporary troops and clears the
    /// list.
    /// </summary>
    public override void DeployConfirm ()
    {
        if (meBudgetState == EBudgetState.BS_Affairs) {
            // Affairs is charged per step at this point, as mnTroopChange × AffairsCost. This
            // differs from the cumulative total shown during DeployAdd.
            FactionCash -= mnTroopChange * CGame.mpStats.AffairsCost;
            mnCorruption -= mnTroopChange * CGame.mpStats.AffairsCorruption;
            mnTroopChange = 0;
            if (mnCorruption < 0) { mnCorruption = 0; }
            pUIScreen.SetCorruption (mnCorruption, false);
            pUIScreen.PlayCorruptionAnimation ();
            mbCorruptionAlter = true;
        } else {
            if (meBudgetState == EBudgetState.BS_Redeploy) {
                // After a redeploy, every own region becomes active again in place of the narrowed
                // source-and-neighbour set.
                SetActiveRegions (mpCurrentFaction.mlFactionRegions);
            }
            mnTroopChange = 0;
            foreach (CRegion region in mlDeployRegions) {
                region.ApplyTempTroop ();
            }
            mlDeployRegions.Clear ();
            
            ClearSelection ();            
            CUIManager.GetOverlay ("ActionInfo").GetComponent<CActionInfoPanel> ().SetCost (0);
            // After a capture, confirming returns the faction to targeting. Otherwise the
            // previewed cash becomes the real FactionCash.
            if (meGameState == EGameState.GS_Deploy) { // Game Deploy
                ChangeGameState (EGameState.GS_Target);
            } else {
                FactionCash = mnMoneyTemp;
            }
        }
    }
    
    /// <summary>
    /// Rolls back every staged change. It cancels each region's deployment, empties
    /// mlDeployRegions, restores the real cash display for the player and clears the previewed
    /// cost.
    /// </summary>
    public override void DeployCancel ()
    {
        CGameManager.mpGame.UIScreen.SetEndPhaseButtonState (true);
        CUIManager.HideOverlay ("Deploy", 0.2f);
        
        foreach (CRegion region in mlDeployRegions) {
            region.CancelTroopDeployment ();
        }
        if(mpCurrentFaction.IsPlayer){
            pUIScreen.SetMoney (FactionCash, false);
        }
        mlDeployRegions.Clear ();
        CUIManager.GetOverlay ("ActionInfo").GetComponent<CActionInfoPanel> ().SetCost (0);
    }
    
    /// <summary>
    /// Switches the player's budget action. It first runs the leave actions for the old state, then
    /// stores the new one and runs its enter actions. Asking for the current state again, other
    /// than BS_None, toggles back to BS_None through a recursive call.
    /// </summary>
    public override void ChangeBudgetState (EBudgetState newState)
    {
        if (meBudgetState == newState && meBudgetState != EBudgetState.BS_None) {
            ChangeBudgetState (EBudgetState.BS_None);
            return;
        }

        string strTitle = string.Empty;
        string strText = string.Empty;

        // leave state
        switch (meBudgetState) {
            case EBudgetState.BS_Redeploy:
                DeleteLines ();
                ClearSelection ();
                DeployCancel ();
                break;
            case EBudgetState.BS_Hire:
                DeployCancel ();
                break;
            case EBudgetState.BS_Affairs:
                pUIScreen.SetMoney (FactionCash, false);
                pUIScreen.SetCorruption (mnCorruption, false);
                CGameManager.mpGame.UIScreen.SetEndPhaseButtonState (true);
                CUIManager.HideOverlay ("Deploy", 0.2f);
                break;
            case EBudgetState.BS_Intel:
                pUIScreen.SetMoney(FactionCash, false);
                CGameManager.mpGame.UIScreen.SetEndPhaseButtonState(true);
                CUIManager.HideOverlay("Confirm", 0.2f);
                break;
        }
        
        meBudgetState = newState;
        
        // The ActionInfo overlay is shown for every budget action and hidden for BS_None.
        if (meBudgetState == EBudgetState.BS_None) {
            CUIManager.HideOverlay ("ActionInfo", 0.2f);
        } else {
            CUIManager.ShowOverlay ("ActionInfo", 0.2f);
        }

        // enter state
        switch (meBudgetState) {
            // Entering redeploy resets the preview cash and step count. An own source that is
            // already selected keeps its selection, and a source owned by another faction is
            // dropped.
            case EBudgetState.BS_Redeploy:
                strTitle = CGame.mpStats.RedeployTitle;
                strText = CGame.mpStats.RedeployText;       
                mnTroopChange = 0;
                mnMoneyTemp = FactionCash;
                if (AttackRegion != null) {
                    if (AttackRegion.mpFaction == mpCurrentFaction) {
                        List<CRegion> cRegions = AttackRegion.GetOwnRegionConnections ();
                        cRegions.Add (AttackRegion);
                        SetActiveRegions (cRegions);
                        GetLines (AttackRegion, true);
                    } else {
                        AttackRegion.RegionSelected = false;
                        AttackRegion = null;
                    }
                } else {
                    List<CRegion> cRegions = mpCurrentFaction.GetRegionWithOwnConnections ();
                    SetActiveRegions (cRegions);
                }

                CUIManager.GetOverlay ("ActionInfo").GetComponent<CActionInfoPanel> ().SetCost (0);
                break;
            // Entering hire keeps only an own-region selection, shows the Deploy overlay if there
            // is one, and makes all own regions clickable.
            case EBudgetState.BS_Hire:
                strTitle = CGame.mpStats.HireTitle;
                strText = CGame.mpStats.HireText;
                mnTroopChange = 0;
                mnMoneyTemp = FactionCash;

                if (AttackRegion != null) {
                    if (AttackRegion.mpFaction == mpCurrentFaction) {
                        CGameManager.mpGame.UIScreen.SetEndPhaseButtonState (false);
                        CUIManager.ShowOverlay ("Deploy", 0.2f);
                    } else {
                        CGameManager.mpGame.UIScreen.SetEndPhaseButtonState (true);
                        CUIManager.HideOverlay ("Deploy", 0.2f);
                    }
                }

                if (AttackRegion != null && AttackRegion.mpFaction != mpCurrentFaction) {
                    AttackRegion.RegionSelected = false;
                    AttackRegion = null;
                }
                
                SetActiveRegions (mpCurrentFaction.mlFactionRegions);
                
                CUIManager.GetOverlay ("ActionInfo").GetComponent<CActionInfoPanel> ().SetCost (0);
                break;
            // Affairs does not target regions. SetActiveRegions gets null, the selection is
            // dropped, and the Deploy overlay is used for the plus and minus steps.
            case EBudgetState.BS_Affairs:
                SetActiveRegions (null);
                mnTroopChange = 0;
                strTitle = CGame.mpStats.AffairsTitle;
                strText = CGame.mpStats.AffairsText;
                // The localised text holds placeholders that are filled in with the current
                // corruption reduction and step price.
                strText = strText.Replace ("%AffairsCorruption", CGame.mpStats.AffairsCorruption.ToString ());
                strText = strText.Replace ("%Cost", CGame.mpStats.AffairsCost.ToString ());
                if (AttackRegion != null) {
                    AttackRegion.RegionSelected = false;
                    AttackRegion = null;
                }
                
                CGameManager.mpGame.UIScreen.SetEndPhaseButtonState (false);
                CUIManager.ShowOverlay ("Deploy", 0.2f);
                CUIManager.GetOverlay ("ActionInfo").GetComponent<CActionInfoPanel> ().SetCost (0);
                break;
            case EBudgetState.BS_Intel:
                strTitle = CGame.mpStats.IntelTitle;
                strText = CGame.mpStats.IntelText;
                // A foreign region under fog that is already selected stays selected, and the
                // Confirm overlay and cost are shown for it at once.
                if(AttackRegion != null && AttackRegion.mpFaction != mpCurrentFaction && AttackRegion.RegionFOW){
                    CGameManager.mpGame.UIScreen.SetEndPhaseButtonState(false);
                    CUIManager.ShowOverlay("Confirm", 0.2f);
                    CUIManager.GetOverlay("ActionInfo").GetComponent<CActionInfoPanel>().SetCost(CGame.mpStats.IntelCost);
                }else{
                    CGameManager.mpGame.UIScreen.SetEndPhaseButtonState(true);
                    CUIManager.HideOverlay("Confirm", 0.2f);
                    CUIManager.GetOverlay("ActionInfo").GetComponent<CActionInfoPanel>().SetCost(0);
                }
                if(AttackRegion != null && !AttackRegion.RegionFOW){
                    AttackRegion.RegionSelected = false;
                    AttackRegion = null;
                }
                
                // Only regions still under fog of war can be clicked while intel is active.
                List<CRegion> cFogRegions = mlRegions.FindAll(delegate(CRegion r){return r.RegionFOW;});
                SetActiveRegions(cFogRegions);
                break;
            default:
                // BS_None clears the selection and makes every region on the map active.
                ClearSelection ();
                SetActiveRegions (mlRegions);
                break;
        }
        
        if (meBudgetState != EBudgetState.BS_None) {
            CUIManager.GetOverlay ("ActionInfo").GetComponent<CActionInfoPanel> ().SetInfoText (strTitle, strText);
        }
    }
    
    /// <summary>
    /// Central state transition. It returns early when the state does not change, so leave and
    /// enter actions never run twice. Enter actions may call ChangeGameState or NextFaction
    /// themselves, which makes chains of transitions recursive.
    /// </summary>
    public override void ChangeGameState (EGameState newState)
    {
        if (meGameState == newState) {
            return;
        }


        // leave state
        switch (meGameState) {
            // Leaving the budget report adds a random corruption gain within the difficulty's
            // minimum and maximum, then shows the new value.
            case EGameState.GS_BudgetReport:
                int nCorruptionGain = NGUITools.RandomRange (mpDifficulty.CorruptionGainMin, mpDifficulty.CorruptionGainMax);
                ChangeCorruption (nCorruptionGain);
                pUIScreen.SetCorruption (mnCorruption, false);
                CUIManager.HideOverlay ("Budget", 0.0f);
                break;
            
            case EGameState.GS_Event:
                CUIManager.HideOverlay ("Event", 0.5f);
                CUIManager.HideOverlay ("Election", 0.5f);
                break;
            
            // Leaving the budget phase clears the player's budget action and relabels the phase
            // title. It cancels any staged troops for every faction.
            case EGameState.GS_Budget:
                if (mpCurrentFaction.IsPlayer) {
                    ChangeBudgetState (EBudgetState.BS_None);
                    pUIScreen.SetPhaseTitle ("Attack Phase");
                }
                DeployCancel ();
                CUIManager.HideOverlay ("Action", 0.2f);
                break;
            
            case EGameState.GS_Deploy:
                DeployCancel ();
                break;
        }

        meGameState = newState;


        // enter state
        switch (meGameState) {
            // Builds the player's report for the turn. It checks the mission and applies its
            // reward, rolls corruption losses for every troop, sums income, and fills the Budget
            // overlay.
            case EGameState.GS_BudgetReport:
                if (mpCurrentFaction.IsPlayer) {    
                    bool missionComplete = IsMissionComplete(mpCurrentMission);
                    if (missionComplete) {
                        GiveMissionReward(mpCurrentMission.Reward);
                    }              
                    
                    ClearSelection ();
                    int corruptionLosses = 0;
                    string pRegionName = string.Empty;
                    int removedRegions = 0;
                    
                    for (int j = 0; j < mpCurrentFaction.mlFactionRegions.Count; j++) {
                        CRegion region = mpCurrentFaction.mlFactionRegions [j];
                        // Each troop is rolled once, up to the troop count the region had before
                        // the rolls began. The limit is fixed at the start, so losing troops does
                        // not shorten the loop.
                        for (int i = 0, max = region.mnTroops; i < max; i++) {
                            
                            float bonus = region.meBonusRegion == ERegionBonus.RB_Corruption ? region.mnBonusAmount : 1;

                            // A troop is lost when the roll is below corruption times the region's
                            // bonus. At corruption 20, about one troop in five is lost. In a
                            // corruption-bonus region with a bonus of 2, the threshold becomes 40.
                            if (NGUITools.RandomRange (0, 100) < mnCorruption * bonus) {
                                corruptionLosses++;
                                region.RemoveTroops (1);
                                // A region emptied by corruption goes to another faction. It
                                // leaves mlFactionRegions while the outer loop is indexing it, so
                                // the index steps back to the region that took its place.
                                if (region.mnTroops <= 0) {
                                    removedRegions++;
                                    if (!RegionNewFaction (region)) {
                                        // RegionNewFaction returns false only after it has already
                                        // shown the game-over screen, so the report stops here.
                                        return;
                                    }
                                    pRegionName = region.name;
                                    j--;
                                }                                
                            }
                        }
                    }

                    CUIManager.ShowOverlay ("Budget", 0.5f);
                    CBudgetPanel cBudget = CUIManager.GetOverlay ("Budget").GetComponent<CBudgetPanel> ();
                    
                    int regionsIncome = 0;

                    // Income is summed after the corruption losses, so regions lost this turn no
                    // longer count. Income-bonus regions add their bonus amount, truncated to an
                    // int.
                    foreach (CRegion region in mpCurrentFaction.mlFactionRegions) {
                        regionsIncome += region.mnIncome;
                        if (region.meBonusRegion == ERegionBonus.RB_Income)
                            regionsIncome += (int)region.mnBonusAmount;
                    }
                    
                    int eventMoney = 0;
                    // Only the first effect of the current event is checked. A Money effect with
                    // Flux "-" subtracts its value, and any other Flux adds it.
                    if (mpCurrentEvent != null && mpCurrentEvent.Effects != null && mpCurrentEvent.Effects [0].Type.Equals ("Money")) {
                        eventMoney += mpCurrentEvent.Effects [0].Flux == "-" ? -mpCurrentEvent.Effects [0].Value : mpCurrentEvent.Effects [0].Value;
                    }
                    
                    int missionMoney = 0;
                    string missionRewardText = string.Empty;

                    if (missionComplete && mpCurrentMission.Reward.RewardType.Equals ("Money")) {
                        missionMoney += mpCurrentMission.Reward.RewardValue;
                        missionRewardText = mpCurrentMission.Reward.Text;
                    }

                    // The total is the sum of the three sources. For example, regions giving 50,
                    // an event giving −10 and a mission giving 20 add up to 60.
                    int total = regionsIncome + eventMoney + missionMoney;
                    
                    string regionLossText = string.Empty;
                    // The loss message is chosen by severity. Several regions lost comes first,
                    // then exactly one region named, then troops lost with no region, then nothing
                    // lost.
                    if (removedRegions > 1) {
                        regionLossText = CLocalisationManager.GetText ("Operations_Report_RegionsLost_High", CLocalisationManager.ETextType.EAllText);
                        regionLossText = regionLossText.Replace ("%NumberOfRegions", removedRegions.ToString ());
                    } else if (removedRegions == 1) {
                        regionLossText = CLocalisationManager.GetText ("Operations_Report_1RegionLost_Medium", CLocalisationManager.ETextType.EAllText);
                        regionLossText = regionLossText.Replace ("%Region", pRegionName);
                    } else if (corruptionLosses > 0) {
                        regionLossText = CLocalisationManager.GetText ("Operations_Report_OfficersFired_Low", CLocalisationManager.ETextType.EAllText);
                        regionLossText = regionLossText.Replace ("%UnitsSacked", corruptionLosses.ToString ());
                    } else {
                        regionLossText = CLocalisationManager.GetText ("Operations_Report_NoOfficers_Lowest", CLocalisationManager.ETextType.EAllText);
                    }
                    
                    string summaryText = string.Empty;
                    
                    // The summary reuses the reward text with placeholders filled from the first
                    // mission faction, the first mission region and the current event's mission
                    // value.
                    if (missionComplete) {
                        summaryText = mpCurrentMission.Reward.Text;
                        
                        CFaction cFaction = mlMissionFactions.Count > 0 ? mlMissionFactions[0] : null;                        
                        CRegion cRegion = mlMissionRegions.Count > 0 ? mlMissionRegions[0] : null;

                        if (cFaction != null) {
                            summaryText = summaryText.Replace ("%Faction", CLocalisationManager.GetText ("Faction_" + cFaction.meFaction.ToString (), CLocalisationManager.ETextType.EAllText));
                        }
                        if (cRegion != null) {
                            summaryText = summaryText.Replace ("%Region", cRegion.name);
                        }
                        summaryText = summaryText.Replace ("%Value", mpCurrentEvent.EventMission.Value.ToString ());
                    } else {
                        summaryText = string.Empty;
                    }
                    
                    string title = CLocalisationManager.GetText ("Operations_Report_Title", CLocalisationManager.ETextType.EAllText);

                    cBudget.SetBudgetNoStreetPrice (mpCurrentEvent, regionsIncome, eventMoney, missionMoney, total, mbAdvisorDead, missionRewardText, mnCorruption.ToString (), regionLossText, summaryText, title);
                    // The mission is cleared once reported, so it is not rewarded again next turn.
                    mpCurrentMission = null;
                }               
                // The flag is reset on every entry to the budget report, including for computer
                // factions.
                mbCorruptionAlter = false;
                break;
                
            case EGameState.GS_Event:
                if (mpCurrentFaction.IsPlayer) {
                    ClearSelection ();
                    
                    SetActiveRegions (mlRegions);
                    
                    int nRnd = -1;
                    GameEvent pEvent = null;
                    // The first two turns are fixed: turn 1 always shows a scripted event, and
                    // turn 2 has none. After that, the advisor's scripted event fires once, on the
                    // first turn at or after AdvisorDeadTurns.
                    if (mnTurn == 1) {
                        pEvent = CStatsManager.ScriptedEvents [3];
                    } else if (mnTurn == 2) {
                        pEvent = null;
                    } else if (!mbAdvisorDead && mnTurn >= CGame.mpStats.AdvisorDeadTurns) {
                        pEvent = CStatsManager.ScriptedEvents [0];
                        mbAdvisorDead = true;
                    } else if (NGUITools.RandomRange (0, 99) < CGame.mpStats.EventChance) {
                        
                        List<GameEvent> cEvents = new List<GameEvent> ();
                           
                        // Events from the three lists are eligible once their EventTurn has been
                        // reached, as long as they are not election-related.
                        foreach (GameEvent evt in CStatsManager.Events) {
                            if (mnTurn >= evt.EventTurn && !evt.ElectionRelated) {
                                cEvents.Add (evt);
                            }
                        }
                        foreach (GameEvent pEvt in CStatsManager.PreElectionEvents) {
                            if (mnTurn >= pEvt.EventTurn && !pEvt.ElectionRelated) {
                                cEvents.Add (pEvt);
                            }
                        }
                        foreach (GameEvent pEvt in CStatsManager.PostElectionEvents) {
                            if (mnTurn >= pEvt.EventTurn && !pEvt.ElectionRelated) {
                                cEvents.Add (pEvt);
                            }
                        }
                            
                        if (cEvents.Count > 0) {
                            // Picks one eligible event by index. With 4 candidates, the range 0 to
                            // 3 covers every entry.
                            nRnd = NGUITools.RandomRange (0, cEvents.Count - 1);
                            Debug.Log (nRnd + "  " + cEvents.Count);
                            pEvent = cEvents [nRnd];
                        } else {
                            pEvent = null;
                        }
                    } else {
                        pEvent = null;
                    }
                    
                    
                    // The chosen event, or null, is handed to SetCurrentEvent. AddEventEffects
                    // applies it later, when NextPhase leaves GS_Event.
                    SetCurrentEvent (pEvent);
                }
                break;
            case EGameState.GS_Budget:
                // For the player, the support phase opens with its instructions, any active event
                // or mission info, a reset camera and the Action overlay.
                if (mpCurrentFaction.IsPlayer) {  
                    CUIManager.ShowOverlay ("ActionInfo", 1.0f);
                    CActionInfoPanel cActionInfo = (CActionInfoPanel)CUIManager.GetOverlayScript ("ActionInfo");
                    cActionInfo.SetInfoText (CLocalisationManager.GetText ("Support_Phase_Instruction_Title", CLocalisationManager.ETextType.EAllText), CLocalisationManager.GetText ("Support_Phase_Instruction", CLocalisationManager.ETextType.EAllText));
                    cActionInfo.HideCost ();
                    
                    if (mpCurrentEffect != null || mpCurrentMission != null) {
                        CUIManager.ShowOverlay ("EventInfo", 0.2f);
                        CEventInfo cEventInfo = CUIManager.GetOverlay ("EventInfo").GetComponent<CEventInfo> ();
                        cEventInfo.SetEventInfo (mpCurrentEvent, null, null);
                        cEventInfo.SetEventInfo (mpCurrentEvent, mlMissionFactions.Count > 0 ? mlMissionFactions[0] : null, mlMissionRegions.Count > 0 ? mlMissionRegions[0] : null);
                    }
                    
                    ClearSelection ();
                    SetActiveRegions (mlRegions);
                    CUIManager.TrackCameraToOrigin ();
                    CUIManager.ShowOverlay ("Action", 0.2f);
                } else {
                    ClearSelection ();
                    if (mpBattleHandler != null && !mpBattleHandler.mbBattleSkipped)
                        SetActiveRegions (null); // ignore selectables
                    mpCurrentFaction.StoryIncreaseTroopsInRandomRegions ();
                }
                break;
            case EGameState.GS_Target:
                // The selection is always cleared on entering targeting, so a pair left from an
                // earlier attack is not reused.
                ClearSelection ();
                if (mpCurrentFaction.IsPlayer) {
                    // On the first entry in a turn, the attack instructions and the escalating
                    // attack prices are shown. Later entries in the same turn only refresh which
                    // regions can attack.
                    if (mbNewAttackPhase) {
                        mbNewAttackPhase = false;
                        CUIManager.ShowOverlay ("ActionInfo", 1.0f);
                        
                        string mainText = CLocalisationManager.GetText ("Attack_Phase_Instruction", CLocalisationManager.ETextType.EAllText);
                        string free = CLocalisationManager.GetText ("Attack_Free", CLocalisationManager.ETextType.EAllText);
                        // These prices match the squared formula for the second, third and fourth
                        // attacks: AttackCost × 1, × 4 and × 9. The first attack is shown as free.
                        string oneAttack = "$" + (int)(CGame.mpStats.AttackCost * Mathf.Pow (1f, 2)) + "K";
                        string twoAttack = "$" + (int)(CGame.mpStats.AttackCost * Mathf.Pow (2f, 2)) + "K";
                        string threeAttack = "$" + (int)(CGame.mpStats.AttackCost * Mathf.Pow (3f, 2)) + "K";
                        
                        CActionInfoPanel cActionInfo = (CActionInfoPanel)CUIManager.GetOverlayScript ("ActionInfo");
                        cActionInfo.SetInfoTextAttack (CLocalisationManager.GetText ("Attack_Phase_Instruction_Title", CLocalisationManager.ETextType.EAllText), mainText, free, oneAttack, twoAttack, threeAttack);
                        
                    } else
                        SetActiveRegions (mpCurrentFaction.GetRegionWithEnemyConnections (1));
                } else {
                    // Each computer faction's behaviour depends on its aggression. Aggressive
                    // factions attack with AggressiveAttackChance, and neutral factions with
                    // NeutralAttackChance, but only attack the player once the player has attacked
                    // them.
                    float fAttackChance = 0.0f;
                    bool bCartelFight = true;
                    bool bPlayerFight = true;
                    bool bPlayerPriority = false;
                    if (mpCurrentFaction.meAggression == EAggression.A_Aggressive) {
                        fAttackChance = CGame.mpStats.AggressiveAttackChance * 100;
                    } else if (mpCurrentFaction.meAggression == EAggression.A_Neutral) {
                        // A neutral faction the player never attacked does not attack the
                        // player.
                        if (mlMissionFactionsAttacked.Find(delegate (CFaction f) { return f == mpCurrentFaction; }) == null)
                        {
                            bPlayerFight = false;
                        }

                        fAttackChance = CGame.mpStats.NeutralAttackChance * 100;
                    } else {
                        // A passive faction only acts if the player has attacked it, and it then
                        // does not attack other cartels.
                        if (mlMissionFactionsAttacked.Find (delegate(CFaction f) { return f == mpCurrentFaction; }) == null) {
                            NextFaction ();
                            break;
                        }
                        bCartelFight = false;
                    }
                    // The first attack each phase always happens. Each further attack happens with
                    // a chance of fAttackChance percent. For example, an AggressiveAttackChance of 0.6
                    // gives fAttackChance 60, so a roll of 1–100 goes on when it is 60 or less.
                    if (mnAttacks > 0 && NGUITools.RandomRange (1, 100) > fAttackChance) {
                        NextFaction ();
                        break;
                    }
                    
                    // The faction's own targeting picks the pair. A null result, or a roll that
                    // fails after the first attack, ends the faction's turn.
                    RegionPair cPair = mpCurrentFaction.GetRegionToAttack (bCartelFight, bPlayerFight, bPlayerPriority);
                    // An attempt counts as an attack even if no pair is found, so a faction with
                    // no valid target still moves past its free first attack.
                    mnAttacks++;
                    if (cPair == null) {
                        NextFaction ();
                        break;
                    }
                    AttackRegion = cPair.mpAttack;
                    DefendRegion = cPair.mpDefend;
                    
                    if (AttackRegion != null && DefendRegion != null) {
                        AttackRegion.RegionSelected = true;
                        DefendRegion.RegionSelected = true;
                        // Lines and narrowed active regions are drawn only when battles are being
                        // shown. Skipped battles still select the pair, but draw nothing.
                        if (mpBattleHandler != null && !mpBattleHandler.mbBattleSkipped) {
                            CreateLines (AttackRegion, DefendRegion);
                            if (mpAttackRegion != null && mpDefendRegion != null) {
                                List<CRegion> cRegions = new List<CRegion> ();
                                cRegions.Add (mpAttackRegion);
                                cRegions.Add (mpDefendRegion);
                                SetActiveRegions (cRegions);
                            }
                        } else if (mpBattleHandler == null) {
                            CreateLines (AttackRegion, DefendRegion);
                            if (mpAttackRegion != null && mpDefendRegion != null) {
                                List<CRegion> cRegions = new List<CRegion> ();
                                cRegions.Add (mpAttackRegion);
                                cRegions.Add (mpDefendRegion);
                                SetActiveRegions (cRegions);
                            }
                        }

                        mfCountdown = 2f;
                    }
                    
                    // Entering GS_Attack is what starts the battle. A pair that is still null is
                    // handled there by passing to the next faction.
                    ChangeGameState (EGameState.GS_Attack);
                }
                break;
                
            case EGameState.GS_Attack:
                // For the player, the selector is hidden and the battle panel starts. The
                // defending faction and region are recorded once each in the attacked lists, which
                // later make neutral and passive factions retaliate.
                if (mpCurrentFaction.IsPlayer) {
                    mpSelector.alpha = 0.0f;                    
                    mpBattleHandler.InitializeBattle (mpAttackRegion, mpDefendRegion, true, false);
                    pUIScreen.SetEndPhaseButtonState (false);

                    if (mlMissionFactionsAttacked.Find (delegate(CFaction f) {return f == mpDefendRegion.mpFaction;}) == null) {
                        mlMissionFactionsAttacked.Add (mpDefendRegion.mpFaction);
                    }
                    if (mlMissionRegionsAttacked.Find (delegate(CRegion r) {return r == mpDefendRegion;}) == null) {
                        mlMissionRegionsAttacked.Add (mpDefendRegion);
                    }

                    // The charge uses mnAttacks before it is incremented, so it equals the price
                    // shown in the target phase: 0 for the first attack, then AttackCost, then 4 ×
                    // AttackCost.
                    mpCurrentFaction.ChangeCash (-(int)(CGame.mpStats.AttackCost * Mathf.Pow (mnAttacks, 2)));
                    pUIScreen.SetMoney (FactionCash, false);
                    mnAttacks++;
                } else {
                    // A computer attack either plays the battle visibly or, when battles are
                    // skipped, is set up by FastInitialize without the battle panel.
                    if (!mpBattleHandler.mbBattleSkipped) {
                        mpBattleHandler.InitializeBattle (mpAttackRegion, mpDefendRegion, false, false);
                        pUIScreen.SetEndPhaseButtonState (false);
                    } else {
                        mpBattleHandler.FastInitialize (mpAttackRegion, mpDefendRegion);
                    }
                }
                break;
            
            case EGameState.GS_Deploy:                
                // The player gets the Deploy overlay to move troops into the captured region
                // freely. The instructions name the region and the cash reward from the battle.
                if (mpCurrentFaction.IsPlayer) {
                    CGameManager.mpGame.UIScreen.SetEndPhaseButtonState (false);
                    CUIManager.ShowOverlay ("Deploy", 0.2f);                    
					CUIManager.GetOverlay ("DefendRegionInfo").GetComponent<CRegionInfo> ().SetRegionInfo (DefendRegion);
                    
                    CUIManager.ShowOverlay ("ActionInfo", 1.0f);                    
                    CActionInfoPanel cActionInfo = (CActionInfoPanel)CUIManager.GetOverlayScript ("ActionInfo");
                    
                    string mainText = CLocalisationManager.GetText ("Battle_Screen_Redeploy_Instruction", CLocalisationManager.ETextType.EAllText);

                    mainText = mainText.Replace ("%Region", DefendRegion.name);
                    mainText = mainText.Replace ("%Cash", mpBattleHandler.nRewardCash.ToString ());
                    
                    cActionInfo.SetInfoTextRedeploy (CLocalisationManager.GetText ("Battle_Screen_Redeploy_Instruction_Title", CLocalisationManager.ETextType.EAllText), mainText);
                } else {
                    // A computer faction moves half its remaining troops, rounded down, into the
                    // captured region. With 7 troops, 3 move and 4 stay. It then looks for another
                    // target at once.
                    int nHalf = (int)(AttackRegion.mnTroops * 0.5f);
                    DefendRegion.AddTroops (nHalf);
                    AttackRegion.RemoveTroops (nHalf);
                    ChangeGameState (EGameState.GS_Target);
                }
                break;
            
            case EGameState.GS_End:
                // Ending the attack phase passes the turn to the next faction.
                NextFaction ();
                break;
                
            // Both intros start a 1.5-second countdown that Update uses to leave the state. They
            // differ in which regions stay highlighted while it runs.
            case EGameState.GS_SupportIntro:
                SetActiveRegions (mlRegions);
                mfCountdown = 1.5f;
                break;
                
            case EGameState.GS_AttackIntro:                
                SetActiveRegions (mpCurrentFaction.GetRegionWithEnemyConnections (1));
                mfCountdown = 1.5f;
                break;
        }
    }
    
    /// <summary>
    /// Advances from the current phase when a phase is ended. base.NextPhase runs first, and then
    /// the skirmish transition for the current state.
    /// </summary>
    public override void NextPhase ()
    {
        base.NextPhase ();

        switch (meGameState) {
            case EGameState.GS_BudgetReport:
                ChangeGameState (EGameState.GS_Event);
                break;
            
            // The event's effects are applied as the event phase ends. A faction marked to miss
            // its turn has the mark cleared and is skipped.
            case EGameState.GS_Event:                
                AddEventEffects (mpCurrentEvent);
                if (mpCurrentFaction.mbMissTurn) {
                    mpCurrentFaction.SetMissNextTurn (false);
                    NextFaction ();
                } else {
                    ChangeGameState (EGameState.GS_Budget);
                }
                break;

            case EGameState.GS_Budget:
                // The attack intro only plays while mbNewAttackPhase is set, which NextFaction
                // sets and the first target entry clears.
                if (mbNewAttackPhase) {                    
                    CUIManager.ShowOverlay ("PhaseInfo", 0.0f);
                    CUIManager.GetOverlay ("PhaseInfo").GetComponent<CPhaseInfoPanel> ().SetPhaseDisplay (false, false, mpCurrentFaction.meFaction);
                    ChangeGameState (EGameState.GS_AttackIntro);
                }
                break;
        
            case EGameState.GS_Target:
                ChangeGameState (EGameState.GS_End);
                break;
                
            case EGameState.GS_Deploy:
                ChangeGameState (EGameState.GS_Target);
                break;
        }
    }
    
    /// <summary>
    /// Linear search of the active factions for the given type. Returns null if that type is not
    /// currently active.
    /// </summary>
    private CFaction GetFactionFromType (EFaction eFaction)
    {
        for (int i = 0; i < mlActiveFactions.Count; i++) {
            if (mlActiveFactions [i].meFaction == eFaction)
                return mlActiveFactions [i];
        }
        return null;
    }
    
    #region Faction Flow
    
    /// <summary>
    /// Hands the turn to the next active faction. Attack counters are reset, the previous faction's
    /// lines are removed, and the new faction's income is collected before its first phase starts.
    /// </summary>
    public override void NextFaction ()
    {
        mnAttacks = 0;
        mbNewAttackPhase = true;
        CUIManager.HideOverlay ("EventInfo", 0);
        
        DeleteLines ();

        mnCurrentFaction ++;
        // Going past the last faction in mlActiveFactions starts a new round and raises the turn count. Objects
        // in mlMissionIcons are destroyed once per round.
        if (mnCurrentFaction >= mlActiveFactions.Count) {
            mnCurrentFaction = 0;
            mnTurn ++;
            Debug.Log ("Turn: " + mnTurn);
            foreach (GameObject go in mlMissionIcons) {
                GameObject.DestroyImmediate (go);
            }
        }
        
        // mnCurrentFaction is always a valid index here, because it wraps to 0 before the lookup.
        mpCurrentFaction = mlActiveFactions [mnCurrentFaction];

        // if faction miss a turn, go to next
        bool bMiss = mpCurrentFaction.mbMissTurn;
        
        if (mpCurrentFaction.IsPlayer) {
            mbNewTurn = true;
            mbNewFaction = false;
            // The player collects no cash on turn 1, so the opening budget is whatever cash the
            // faction starts with.
            if (mnTurn > 1) {
                mpCurrentFaction.CollectCash ();
            }
            pUIScreen.SetMoney (FactionCash, false);
            pUIScreen.PlayMoneyAnimation ();
            
            // Any skipped-battle setting from the computer turns is reset at the start of the
            // player's turn, so the player's own battles are shown.
            if(mpBattleHandler != null && mpBattleHandler.BattlePanel != null) {                
                mpBattleHandler.mbBattleSkipped = false;
                UIScreen.SetSkipBattleButtonState(false);
            }
            
        } else {
            mpCurrentFaction.CollectCash (mpDifficulty.CartelIncomeFactor);
        }
        
        mpCurrentFaction.ClearTempBonuses ();
        
        // A computer faction marked to miss its turn is skipped by recursion. A player marked to
        // miss is handled later, in NextPhase at the event phase.
        if (!mpCurrentFaction.IsPlayer && bMiss) {
            NextFaction ();
            return;
        }
        
        if (mpCurrentFaction.IsPlayer) {
            // The fog override is removed and fog is recomputed for every region from the player's
            // point of view at the start of each player turn.
            foreach (CRegion region in mlRegions) {
                region.SetFOWOverride(false);
                region.DetectFOW(mpCurrentFaction);
            }
            
            pUIScreen.SetPhaseTitle ("Support Phase");
            CUIManager.ShowOverlay ("PhaseInfo", 0.0f);
            CUIManager.GetOverlay ("PhaseInfo").GetComponent<CPhaseInfoPanel> ().SetPhaseDisplay (true, false, mpCurrentFaction.meFaction);
            ChangeGameState (EGameState.GS_SupportIntro);
        } else {
            // Every computer faction is set to aggressive at the start of its own turn, before its
            // budget and target phases run.
            mpCurrentFaction.SetAgression(EAggression.A_Aggressive);  
            // Only the first computer faction after the player's turn shows the Cartel Turn intro.
            // The others go straight to their budget phase.
            if (mbNewTurn) {
                mbNewTurn = false;
                pUIScreen.SetPhaseTitle ("Cartel Turn");
                CUIManager.ShowOverlay ("PhaseInfo", 0.0f);
                CUIManager.GetOverlay ("PhaseInfo").GetComponent<CPhaseInfoPanel> ().SetPhaseDisplay (false, true, EFaction.F_None);
                ChangeGameState (EGameState.GS_SupportIntro);
            } else {
                ChangeGameState (EGameState.GS_Budget);
            }
        }
        
        pUIScreen.SetPhaseLogo (mpCurrentFaction.meFaction);
    }
    
    /// <summary>
    /// Gives a region lost to corruption to another faction with 3 troops. A deactivated faction is
    /// preferred and is activated by moving it into mlActiveFactions. Otherwise an active faction
    /// from index 1 onwards is used.
    /// </summary>
    private bool RegionNewFaction (CRegion region)
    {        
        CFaction faction;
        if (mlDeactiveFactions.Count > 0) {            
            faction = mlDeactiveFactions [NGUITools.RandomRange (0, mlDeactiveFactions.Count - 1)];
            mlDeactiveFactions.Remove (faction);

            mlActiveFactions.Add (faction);
            mbNewFaction = true;
        } else {
            // The upper bound is mlActiveFactions.Count - 1. This matches RandomRange being inclusive, as in the
            // event pick at the same bound.
            faction = mlActiveFactions [NGUITools.RandomRange (1, mlActiveFactions.Count - 1)];
        }
        
        region.SetNewFaction (faction);
        // The new owner starts with 3 troops, in addition to whatever the region held before the
        // hand-over.
        region.AddTroops (3);

        // Returns false once the current faction has lost its last region, after opening the
        // game-over screen, so the caller must stop its own processing.
        if (mpCurrentFaction.mlFactionRegions.Count == 0) {
            Debug.Log ("Lose Game");
            CGameManager.ExitGame ();
            CUIManager.SetActiveScreen ("GameOver", 0, 0, false, true);
            CUIManager.GetScreen ("GameOver").GetComponent<CGameOverScreen> ().SetSkirmishEndgame (false);
            return false;
        }
        return true;
    }
    
    #endregion
}
