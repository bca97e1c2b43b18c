/*
 * Runs the story-mode turn loop of a territory game in which the player and rival factions take
 * regions from one another. Update animates line textures and the selector each frame, then
 * dispatches on meGameState to read player clicks, pick rival attacks or advance a battle.
 * ChangeGameState and ChangeBudgetState each run exit work for the old state, store the new one,
 * then run entry work. NextPhase and NextFaction move the turn on. Budget actions stage changes in
 * mnMoneyTemp, mnTroopChange and mlDeployRegions as on-screen previews; DeployConfirm commits them
 * and DeployCancel rolls them back.
 */
using System.Collections.Generic;
using UnityEngine;
/// <summary>
/// Overrides the phase and deploy hooks of CGameEvent. The selection, money, corruption and faction
/// lists used here are not declared in this class, so they are members it inherits.
/// </summary>
public class CGameStory : CGameEvent {
    /// <summary>
    /// Lets the budget report name a president on its election-summary turns. It is cleared the
    /// first time that summary is built after an election has been won, so the challenger is named
    /// once and later summaries on those turns stay empty.
    /// </summary>
    private bool mbShowPresidentData;
    /// <summary>
    /// Zero until the election result roll succeeds, then the turn on which it did. A non-zero
    /// value stops further elections and switches random events to the post-election pool. It also
    /// keeps sacking from removing a region's last troop and starts the decay of
    /// mnAggressionFactor.
    /// </summary>
    private int mnNewPresidentTurn;

    /// <summary>
    /// Starts at 1 in Initialise. Each time an election begins it is handed to the election panel
    /// and then incremented.
    /// </summary>
    public int mnElectionNum;
    /// <summary>
    /// Set on the player's turn in NextFaction to mnAggressionFactor times MaxPrice. The report
    /// shows it in whole thousands.
    /// </summary>
    public int mnSellPrice;
    /// <summary>
    /// Share of all regions the player holds, worked out at the start of each player turn; for
    /// example 12 of 40 regions gives 0.3. It decays once a president is elected. It scales rival
    /// income and picks both rival aggression and the street-price text.
    /// </summary>
    public float mnAggressionFactor;

    /// <summary>
    /// Holds no setup; state is reset in Initialise.
    /// </summary>
    public CGameStory() {}

    /// <summary>
    /// Fetches the gameplay screen first, because the corruption readout and the later money and
    /// phase calls all go through pUIScreen. The story counters are then reset before the base
    /// initialisation runs.
    /// </summary>
    public override void Initialise() {
        pUIScreen = CUIManager.GetScreen("Gameplay").GetComponent<CUIScreen>();
        pUIScreen.SetCorruption(mnCorruption, false);

        mnSellPrice = 0;
        mnElectionNum = 1;
        mnNewPresidentTurn = 0;
        mnAggressionFactor = 0;
        // Starts true so the first election summary can be shown.
        mbShowPresidentData = true;

        base.Initialise();
    }

    public override void Update(){
        // Scrolls each line's texture left by one unit per second, so the lines appear to flow.
        // The offset keeps growing for as long as the line exists.
        foreach(GameObject lineObj in mlLineRenderers) {
            LineRenderer line = lineObj.GetComponent<LineRenderer>();
            Vector2 offset = line.material.mainTextureOffset;
            offset.x -= Time.deltaTime * 1f;
            line.material.mainTextureOffset = offset;
        }

        if(mpSelector != null) {
            // Eases the selector toward selectorPos. Each frame it covers deltaTime times 7 of the
            // remaining gap, about 0.117 of it at 60 frames per second, so it slows as it closes
            // in. Only x and y move; z is left alone.
            if(mpSelector.transform.position.x != selectorPos.x || mpSelector.transform.position.y != selectorPos.y){
                Vector3 position = mpSelector.transform.position;
                position.x += (selectorPos.x-position.x)*Time.deltaTime*7.0f;
                position.y += (selectorPos.y-position.y)*Time.deltaTime*7.0f;
                mpSelector.transform.position = position;
            }
        }

        switch(meGameState){
        case EGameState.GS_Budget:
            // Rival factions have no clicks to read here. Their budget work happened on entry to
            // the state, so they go straight to targeting.
            if(mpCurrentFaction.IsPlayer){
                if(Input.GetMouseButtonDown(0)){
                    Ray ray = CUIManager.mpCamera.ScreenPointToRay(Input.mousePosition);
                    RaycastHit hit;
                    // This raycast has no layer mask, unlike the one in targeting, so any collider
                    // counts, and the region is looked up on the collider's parent. A click on
                    // empty space closes the open budget action, while a hit that carries no
                    // region does nothing.
                    if(Physics.Raycast(ray, out hit, Mathf.Infinity)) {
                        CRegion region = hit.collider.gameObject.transform.parent.GetComponent<CRegion>();
                        if(region != null) {
                            switch(meBudgetState) {
                                case EBudgetState.BS_Redeploy:
                                        // Redeploy takes two clicks on the current faction's
                                        // selectable regions: a source, then a connected target.
                                        // Once both are chosen, the break leaves the whole switch.
                                        // Further clicks then change nothing, including the
                                        // active-region refresh below, until the pair is released
                                        // by other calls.
                                        if(region.mpFaction == mpCurrentFaction && region.RegionSelectable) {
                                            if(AttackRegion != null && DefendRegion != null) {
                                                break;
                                            } else {
                                                // Clicking the source again drops both ends, removes
                                                // the lines and closes the deploy overlay, which
                                                // hands the end-phase button back.
                                                if(AttackRegion == region) {
                                                    DeleteLines();
                                                    AttackRegion.RegionSelected = false;
                                                    AttackRegion = null;
                                                    if(DefendRegion != null) {
                                                        DefendRegion.RegionSelected = false;
                                                        DefendRegion = null;
                                                    }

                                                    CGameManager.mpGame.UIScreen.SetEndPhaseButtonState(true);
                                                    CUIManager.HideOverlay("Deploy", 0.2f);

                                                } else if(AttackRegion != null && AttackRegion.mpConnectedRegions.IndexOf(region) >= 0) {
                                                    if(DefendRegion != null) {
                                                        DefendRegion.RegionSelected = false;
                                                        DefendRegion = null;
                                                    }
                                                    DefendRegion = region;
                                                    DefendRegion.RegionSelected = true;
                                                    DeleteLines();
                                                    CreateLines(AttackRegion, DefendRegion);

                                                    CGameManager.mpGame.UIScreen.SetEndPhaseButtonState(false);
                                                    CUIManager.ShowOverlay("Deploy", 0.2f);
                                                    CUIManager.TrackCameraToPosition((AttackRegion.transform.position.x + DefendRegion.transform.position.x)*0.5f, (AttackRegion.transform.position.y + DefendRegion.transform.position.y)*0.5f);

                                                } else {
                                                    // Any other own region becomes the new source. The
                                                    // overlay stays hidden until a target is picked,
                                                    // because a move needs both ends.
                                                    if(AttackRegion != null) {
                                                        DeleteLines();
                                                        AttackRegion.RegionSelected = false;
                                                    }
                                                    CGameManager.mpGame.UIScreen.SetEndPhaseButtonState(true);
                                                    CUIManager.HideOverlay("Deploy", 0.2f);

                                                    AttackRegion = region;
                                                    AttackRegion.RegionSelected = true;
                                                    if(AttackRegion.mpFaction == mpCurrentFaction) {
                                                        GetLines(AttackRegion, true);
                                                    }
                                                }
                                            }
                                            // Narrows the clickable regions to what the next click
                                            // may use. That is the chosen pair; or the source with
                                            // its own-faction neighbours; or, with no source,
                                            // every own region that has an own neighbour.
                                            if(AttackRegion != null && DefendRegion != null) {
                                                List<CRegion> list = new List<CRegion>();
                                                list.Add(mpAttackRegion);
                                                list.Add(mpDefendRegion);
                                                SetActiveRegions(list);
                                            } else if(mpAttackRegion != null && mpAttackRegion.mpFaction == mpCurrentFaction) {
                                                List<CRegion> connections = mpAttackRegion.GetOwnRegionConnections();
                                                connections.Add(mpAttackRegion);
                                                SetActiveRegions(connections);
                                            } else {
                                                List<CRegion> ownregions = mpCurrentFaction.GetRegionWithOwnConnections();
                                                SetActiveRegions(ownregions);
                                            }
                                        }
                                    break;
                                // Hire needs one own region. Clicking it again deselects it and
                                // closes the overlay. Picking another moves the selection and
                                // refreshes the deploy panel's buttons before the panel is shown,
                                // so the buttons match the new selection.
                                case EBudgetState.BS_Hire:
                                        if(region.mpFaction == mpCurrentFaction) {
                                            if(AttackRegion == region) {
                                                region.RegionSelected = false;
                                                AttackRegion = null;
                                                CGameManager.mpGame.UIScreen.SetEndPhaseButtonState(true);
                                                CUIManager.HideOverlay("Deploy", 0.2f);
                                            } else {
                                                if(AttackRegion != null) {
                                                    AttackRegion.RegionSelected = false;
                                                }

                                                AttackRegion = region;
                                                AttackRegion.RegionSelected = true;

                                                if(AttackRegion.mpFaction == mpCurrentFaction) {
                                                    CGameManager.mpGame.UIScreen.SetEndPhaseButtonState(false);
                                                    CDeployPanel panel = (CDeployPanel)CUIManager.GetOverlayScript("Deploy");
                                                    panel.UpdateButtonStates();
                                                    CUIManager.ShowOverlay("Deploy", 0.2f);
                                                } else {
                                                    CGameManager.mpGame.UIScreen.SetEndPhaseButtonState(true);
                                                    CUIManager.HideOverlay("Deploy", 0.2f);
                                                }
                                            }
                                        }
                                    break;
                                // Intel accepts any region, not only the faction's own, but a new
                                // selection must be under fog of war. Deselecting restores the
                                // real cash figure and a zero cost.
                                case EBudgetState.BS_Intel:
                                    if(AttackRegion == region) {
                                        AttackRegion.RegionSelected = false;
                                        AttackRegion = null;
                                        CGameManager.mpGame.UIScreen.SetEndPhaseButtonState(true);
                                        CUIManager.HideOverlay("Confirm", 0.2f);
                                        CUIManager.GetOverlay("ActionInfo").GetComponent<CActionInfoPanel>().SetCost(0);
                                        pUIScreen.SetMoney(FactionCash, false);
                                    } else if(region.RegionFOW) {
                                        if(AttackRegion != null) {
                                            AttackRegion.RegionSelected = false;
                                        }

                                        AttackRegion = region;
                                        AttackRegion.RegionSelected = true;

                                        // The confirm button is disabled when IntelCost would take
                                        // cash below zero; cash 50 with cost 80 gives -30, so it
                                        // stays off. The money readout previews cash after the
                                        // purchase, but nothing is spent here.
                                        int cost = CGame.mpStats.IntelCost;

                                        CGameManager.mpGame.UIScreen.SetEndPhaseButtonState(false);
                                        CUIManager.ShowOverlay("Confirm", 0.2f);
                                        CConfirmPanel panel = (CConfirmPanel)CUIManager.GetOverlayScript("Confirm");
                                        if(FactionCash - cost < 0) {
                                            panel.SetConfirmButtonState(false);
                                        } else {
                                            panel.SetConfirmButtonState(true);
                                        }

                                        CUIManager.GetOverlay("ActionInfo").GetComponent<CActionInfoPanel>().SetCost(cost);
                                        pUIScreen.SetMoney(FactionCash - cost, true);
                                    }
                                    break;
                                // With no action open, clicks only toggle which region is
                                // selected.
                                default:
                                    if(AttackRegion == region) {
                                        AttackRegion.RegionSelected = false;
                                        AttackRegion = null;
                                    } else {
                                        if(AttackRegion != null) {
                                            AttackRegion.RegionSelected = false;
                                        }

                                        AttackRegion = region;
                                        AttackRegion.RegionSelected = true;
                                    }

                                    break;
                            }
                        }
                    } else {
                        ChangeBudgetState(EBudgetState.BS_None);
                    }
                }
            } else {
                ChangeGameState(EGameState.GS_Target);
            }
            break;
        case EGameState.GS_Target:
                // Any click, whether it hits or not, fades out the instruction panel.
                if(Input.GetMouseButtonDown(0)) {
                    CUIManager.HideOverlay("ActionInfo", 1.0f);
                }

                if(mpCurrentFaction.IsPlayer){
                    if(Input.GetMouseButtonDown(0)){
                        Ray ray = CUIManager.mpCamera.ScreenPointToRay(Input.mousePosition);
                        RaycastHit hit;
                        // While targeting, the ray only hits colliders on layer 15.
                        if(Physics.Raycast(ray, out hit, Mathf.Infinity, 1 << 15)) {
                            CRegion region = hit.collider.gameObject.transform.parent.GetComponent<CRegion>();
                            if(region != null) {
                                // An own selectable region toggles as the source. Its lines are
                                // drawn with GetLines passing false, where redeploy passes true.
                                if(region.mpFaction == mpCurrentFaction && region.RegionSelectable) {
                                    if(AttackRegion == region) {
                                        DeleteLines();
                                        AttackRegion.RegionSelected = false;
                                        AttackRegion = null;
                                    } else {
                                        if(AttackRegion != null) {
                                            DeleteLines();
                                            AttackRegion.RegionSelected = false;
                                        }
                                        AttackRegion = region;
                                        AttackRegion.RegionSelected = true;
                                        GetLines(AttackRegion, false);
                                    }
                                } else if(AttackRegion != null && region.mpFaction != mpCurrentFaction &&  AttackRegion.mpConnectedRegions.IndexOf(region) >= 0){
                                    Debug.Log("Second Region");
                                    DefendRegion = region;
                                    DefendRegion.RegionSelected = true;

                                    mfCountdown = 1.0f;

                                    DeleteLines();
                                    CreateLines(AttackRegion, DefendRegion);
                                    CUIManager.ShowOverlay("Attack", 0.2f);
                                    pUIScreen.SetEndPhaseButtonState(false);

                                    int cost = (int)(CGame.mpStats.AttackCost * Mathf.Pow(mnAttacks, 2));
                                    if(FactionCash >= cost) {
                                        CUIManager.GetOverlay("Attack").GetComponent<CAttackPanel>().SetConfirmButtonState(true);
                                    } else {
                                        CUIManager.GetOverlay("Attack").GetComponent<CAttackPanel>().SetConfirmButtonState(false);
                                    }
                                    CUIManager.GetOverlay("Attack").GetComponent<CAttackPanel>().SetAttackCost(cost);

                                    ChangeGameState(EGameState.GS_Confirm);
                                    CUIManager.TrackCameraToPosition((AttackRegion.transform.position.x + DefendRegion.transform.position.x)*0.5f, (AttackRegion.transform.position.y + DefendRegion.transform.position.y)*0.5f);
                                } else if(region.mpFaction == mpCurrentFaction && region.mnTroops > 1){
                                    if(AttackRegion != null) {
                                        DeleteLines();
                                        AttackRegion.RegionSelected = false;
                                    }
                                    AttackRegion = region;
                                    AttackRegion.RegionSelected = true;
                                    GetLines(AttackRegion, false);
                                } else {
                                    ClearSelection();
                                }

                                // Refreshes the clickable set to the pair; or the source with its
                                // enemy neighbours; or all own regions that have enemy neighbours.
                                if(mpAttackRegion != null && mpDefendRegion != null) {
                                    List<CRegion> list = new List<CRegion>();
                                    list.Add(mpAttackRegion);
                                    list.Add(mpDefendRegion);
                                    SetActiveRegions(list);
                                } else if(mpAttackRegion != null){
                                    List<CRegion> list = mpAttackRegion.GetEnemyRegionConnections();
                                    list.Add(mpAttackRegion);
                                    SetActiveRegions(list);
                                } else {
                                    List<CRegion> list = mpCurrentFaction.GetRegionWithEnemyConnections(1);
                                    SetActiveRegions(list);
                                }
                            }
                        } else {
                            // A click on nothing in layer 15 drops the selection and restores the
                            // default clickable set.
                            ClearSelection();
                            List<CRegion> list = mpCurrentFaction.GetRegionWithEnemyConnections(1);
                            SetActiveRegions(list);
                        }
                    }
                } else {
                    // A rival in targeting picks greedily. Among its regions with more than one
                    // troop, it chooses the neighbour of another faction with the highest
                    // attacker-to-defender troop ratio. Six against two (3.0) beats five against
                    // two (2.5), ties keep the first pair found, and a neighbour with zero troops
                    // gives an infinite float ratio.
                    List<CRegion> attackregions = new List<CRegion>();
                    foreach(CRegion r in mpCurrentFaction.mlFactionRegions) {
                        if(r.mnTroops > 1) {
                            attackregions.Add(r);
                        }
                    }

                    float largest = 0.0f;
                    CRegion actionRegion = null;
                    CRegion defendRegion = null;

                    foreach(CRegion r in attackregions) {
                        foreach(CRegion neighbour in r.mpConnectedRegions) {
                            if(r.mpFaction.meFaction != neighbour.mpFaction.meFaction) {
                                float ratio = (float)r.mnTroops / (float)neighbour.mnTroops;
                                if(ratio > largest) {
                                    largest = ratio;
                                    actionRegion = r;
                                    defendRegion = neighbour;
                                }
                            }
                        }
                    }

                    // Both stay null when no attack was found, and GS_Attack then passes the turn
                    // on.
                    AttackRegion = actionRegion;
                    DefendRegion = defendRegion;

                    if(AttackRegion != null && DefendRegion != null) {
                        AttackRegion.RegionSelected = true;
                        DefendRegion.RegionSelected = true;
                        CreateLines(AttackRegion, DefendRegion);

                        if(mpAttackRegion != null && mpDefendRegion != null) {
                            List<CRegion> list = new List<CRegion>();
                            list.Add(mpAttackRegion);
                            list.Add(mpDefendRegion);
                            SetActiveRegions(list);
                        }

                        mfCountdown = 4.0f;
                    }

                    ChangeGameState(EGameState.GS_Attack);
                }
            break;
        case EGameState.GS_Confirm:
            break;
        case EGameState.GS_Attack:
            // Without a full pair there is no battle to run, so the turn passes to the next
            // faction.
            if(AttackRegion == null || DefendRegion == null) {
                NextFaction();
            } else {
                // The battle handler advances every frame, given this game, until it reports the
                // battle resolved.
                if(!mpBattleHandler.IsBattleResolved) {
                    mpBattleHandler.Update(this);
                } else {
                    // After the battle, the region is captured only if the attacker still has more
                    // than one troop. The captured region keeps one troop, taken from the
                    // attacker, and changes owner. Otherwise the attacker goes back to targeting.
                    if(AttackRegion.mnTroops > 1){
                        DefendRegion.SetTroops(1);
                        AttackRegion.RemoveTroops(1);

                        // Both factions are read before SetNewFaction, because after that call the
                        // region no longer points at the defender.
                        CFaction attacker = AttackRegion.mpFaction;
                        CFaction defender = DefendRegion.mpFaction;

                        DefendRegion.SetNewFaction(AttackRegion.mpFaction);

                        // A defender left with no regions ends the game if it is the player. If
                        // the attacker now owns every region, the story is marked complete in
                        // PlayerPrefs and in the manager flag. Both returns skip the deploy step.
                        // Any other defender is stored for the budget report and dropped from the
                        // active factions.
                        if(defender.mlFactionRegions.Count == 0) {
                            if(defender.IsPlayer) {
                                CGameManager.ExitGame();

                                CUIManager.SetActiveScreen("GameOver", 0.0f, 0.0f, false, true);
                                CUIManager.GetScreen("GameOver").GetComponent<CGameOverScreen>().SetStoryEndgame(false);

                                return;
                            } else {
                                if(attacker.mlFactionRegions.Count == mlRegions.Count) {
                                    CGameManager.ExitGame();

                                    CUIManager.SetActiveScreen("GameOver", 0.0f, 0.0f, false, false);
                                    CUIManager.GetScreen("GameOver").GetComponent<CGameOverScreen>().SetStoryEndgame(true);

                                    PlayerPrefs.SetInt("storyComplete", 1);
                                    CGameManager.mbStoryComplete = true;

                                    return;
                                } else {
                                    mpDestroyedFaction = defender;
                                    RemoveActiveFaction(defender);
                                }
                            }
                        }

                        // The captured region now gets reinforcements: the player chooses them,
                        // while a rival moves half its troops automatically on entry.
                        ChangeGameState(EGameState.GS_Deploy);
                    } else {
                        ChangeGameState(EGameState.GS_Target);
                    }
                }
            }
            break;
        case EGameState.GS_Deploy:
            break;
        case EGameState.GS_SupportIntro:
        case EGameState.GS_AttackIntro:
            // Both intros run off mfCountdown, which is set to 1.5 on entry. The phase banner
            // fades once less than half a second remains, which is about one second in.
            mfCountdown -= Time.deltaTime;
            if(mfCountdown < 0.0f) {
                // After the support intro, the player gets the budget report from turn 2 on, or
                // the opening event on turn 1; rivals go to budget. The attack intro leads to
                // targeting.
                if(meGameState == EGameState.GS_SupportIntro ) {
                    if(mpCurrentFaction.IsPlayer) {
                        if(mnTurn > 1) {
                            ChangeGameState(EGameState.GS_BudgetReport);
                        } else {
                            ChangeGameState(EGameState.GS_Event);
                        }
                    } else {
                        ChangeGameState(EGameState.GS_Budget);
                    }
                } else {
                    ChangeGameState(EGameState.GS_Target);
                }
            } else if(CUIManager.IsActiveOverlay("PhaseInfo") && mfCountdown < 0.5f) {
                CUIManager.HideOverlay("PhaseInfo", 0.5f);
            }
            break;
        }
    }

    public override bool CanRegionTroopAdd(CRegion pRegion) {
        // The hire price is HireCost, scaled by the bonus amount when the selected AttackRegion
        // has a unit-cost bonus, then truncated; 20 times 0.75 gives 15. The price comes from
        // AttackRegion whatever region is passed, so AttackRegion must be set. It is checked
        // against mnMoneyTemp, the cash left after the changes staged so far.
        int cost = (int)(CGame.mpStats.HireCost * (AttackRegion.meBonusRegion == ERegionBonus.RB_UnitCost ? AttackRegion.mnBonusAmount : 1.0f));
        if(pRegion != null && mnMoneyTemp >= cost) {
            return true;
        }
        return false;
    }
    public override bool RegionTroopAdd(CRegion pRegion) {
        int cost = (int)(CGame.mpStats.HireCost * (AttackRegion.meBonusRegion == ERegionBonus.RB_UnitCost ? AttackRegion.mnBonusAmount : 1.0f));
        if(pRegion != null && mnMoneyTemp >= cost) {
            // The first staged troop registers the region in mlDeployRegions and starts its
            // deployment, so confirm and cancel can find it. The RegionDeploying check keeps the
            // region from being listed twice.
            if(!pRegion.RegionDeploying) {
                mlDeployRegions.Add(pRegion);
                pRegion.StartTroopDeployment();
            }
            pRegion.AddTempTroop();
            return true;
        }
        return false;
    }
    /// <summary>
    /// Removing a hired troop defers to the region's own temporary count, with the flag true as in
    /// hiring; the exchange methods pass false to the same region calls.
    /// </summary>
    public override bool CanRegionTroopRemove(CRegion pRegion) {
        if(pRegion != null && pRegion.CanRemoveTempTroop(true)) {
            return true;
        }
        return false;
    }
    public override bool RegionTroopRemove(CRegion pRegion) {
        if(pRegion != null && pRegion.RemoveTempTroop(true)) {
            return true;
        }
        return false;
    }
    public override bool RegionTroopExchanceTest(CRegion pFrom, CRegion pTo, bool costsResources = true) {
        if(pFrom == null || pTo == null) {
            return false;
        }
        // A move costs RedeployCost only when it pushes the target's staged count further from
        // zero, as in 0 to 1 or 2 to 3. Returning a troop to a region that gave one, -1 to 0, is
        // free, so undoing a move is never blocked by cash. Only one RedeployCost has to be left
        // in mnMoneyTemp, and costsResources false skips the check.
        if(costsResources && Mathf.Abs(pTo.mnTroopsTemp + 1) > Mathf.Abs(pTo.mnTroopsTemp) && mnMoneyTemp < CGame.mpStats.RedeployCost) {
            return false;
        }

        // The source must have a temporary troop that it may give up.
        if(pFrom.CanRemoveTempTroop(false)) {
            return true;
        }
        return false;
    }
    public override bool RegionTroopExchance(CRegion pFrom, CRegion pTo, bool costsResources = true) {
        if(pFrom == null || pTo == null) {
            return false;
        }
        // Repeats the test's checks before changing anything, so a refused move leaves both
        // regions untouched.
        if(costsResources && Mathf.Abs(pTo.mnTroopsTemp + 1) > Mathf.Abs(pTo.mnTroopsTemp) && mnMoneyTemp < CGame.mpStats.RedeployCost) {
            return false;
        }
        if(pFrom.CanRemoveTempTroop(false)) {
            // Both ends are registered for deployment the first time they take part, so
            // DeployConfirm applies them together and DeployCancel undoes them together.
            if(!pFrom.RegionDeploying){
                mlDeployRegions.Add(pFrom);
                pFrom.StartTroopDeployment();
            }
            if(!pTo.RegionDeploying){
                mlDeployRegions.Add(pTo);
                pTo.StartTroopDeployment();
            }
            pFrom.RemoveTempTroop(false);
            pTo.AddTempTroop();

            return true;
        }
        return false;
    }
    public override bool CanDeployAdd() {
        // The check depends on where the game is. After a battle, the move from the attacker to
        // the captured region is free. Otherwise the budget action decides between corruption
        // steps, hiring, or a paid move from AttackRegion to DefendRegion. GS_Deploy is tested
        // before any budget state.
        if(meGameState == EGameState.GS_Deploy) {
            if(AttackRegion != null && DefendRegion != null && RegionTroopExchanceTest(AttackRegion, DefendRegion, false)) {
                return true;
            }
        } else if(meBudgetState == EBudgetState.BS_Affairs) {
            // Another corruption step is allowed while corruption after the staged steps stays
            // above zero and real cash covers all steps, including the new one. With corruption
            // 25, AffairsCorruption 10 and two steps staged, 25 - 20 = 5 leaves room, and a third
            // step needs 3 times AffairsCost.
            if(mnCorruption - (mnTroopChange * CGame.mpStats.AffairsCorruption) > 0) {
                int cost = CGame.mpStats.AffairsCost * (mnTroopChange + 1);
                if(FactionCash >= cost) {
                    return true;
                }
            }
        } else if(meBudgetState == EBudgetState.BS_Hire) {
            if(AttackRegion != null && CanRegionTroopAdd(AttackRegion)) {
                return true;
            }
        } else {
            if(AttackRegion != null && DefendRegion != null && RegionTroopExchanceTest(AttackRegion, DefendRegion)) {
                return true;
            }
        }
        return false;
    }
    public override void DeployAdd() {
        if(meGameState == EGameState.GS_Deploy) {
            RegionTroopExchance(AttackRegion, DefendRegion, false);
        } else if(meBudgetState == EBudgetState.BS_Affairs) {
            // Each corruption step is charged on the total. The cash preview is FactionCash less
            // AffairsCost times the new step count, and the corruption preview is clamped at zero,
            // so 25 - 3 × 10 shows 0. The second argument to each readout says whether any step is
            // staged.
            if(mnCorruption - (mnTroopChange * CGame.mpStats.AffairsCorruption) > 0) {
                int cost = CGame.mpStats.AffairsCost * (mnTroopChange + 1);
                int newCorrupt = mnCorruption - (mnTroopChange + 1) * CGame.mpStats.AffairsCorruption;
                if((FactionCash - cost) >= 0) {
                    mnTroopChange++;
                    mnMoneyTemp = FactionCash - cost;
                    pUIScreen.SetMoney(mnMoneyTemp, mnTroopChange != 0);
                    pUIScreen.SetCorruption(newCorrupt > 0 ? newCorrupt : 0, mnTroopChange != 0);
                    CUIManager.GetOverlay("ActionInfo").GetComponent<CActionInfoPanel>().SetCost(cost);
                }
            }
        } else if(meBudgetState == EBudgetState.BS_Hire) {
            // The hire price is summed again over every staged region instead of adding one price,
            // so each region's own unit-cost bonus applies. Two troops at 20 and one at 10 give
            // 50, although CanRegionTroopAdd priced its check at AttackRegion's rate.
            if(RegionTroopAdd(AttackRegion)) {
                mnTroopChange++;
                int cost = 0;
                foreach(CRegion r in mlDeployRegions) {
                    cost += r.mnTroopsTemp * (int)(CGame.mpStats.HireCost * (r.meBonusRegion == ERegionBonus.RB_UnitCost ? r.mnBonusAmount : 1.0f));
                }

                mnMoneyTemp = FactionCash - cost;
                pUIScreen.SetMoney(mnMoneyTemp, mnTroopChange != 0);
                CUIManager.GetOverlay("ActionInfo").GetComponent<CActionInfoPanel>().SetCost(FactionCash-mnMoneyTemp);
            }
        } else {
            // After a paid move, the charge counts troops arriving anywhere: positive staged
            // counts are summed and negative ones ignored. Moving two troops from A to B leaves A
            // at -2 and B at +2, which costs 2 × RedeployCost. Moving one back leaves one troop
            // charged.
            if(RegionTroopExchance(AttackRegion, DefendRegion)) {
                mnTroopChange = 0;
                foreach(CRegion r in mlDeployRegions) {
                    mnTroopChange += r.mnTroopsTemp > 0 ? r.mnTroopsTemp : 0;
                }

                mnMoneyTemp = FactionCash - CGame.mpStats.RedeployCost * mnTroopChange;
                pUIScreen.SetMoney(mnMoneyTemp, mnTroopChange != 0);
                CUIManager.GetOverlay("ActionInfo").GetComponent<CActionInfoPanel>().SetCost(FactionCash - mnMoneyTemp);
            }
        }
    }
    public override bool CanDeployRemove() {
        if(meGameState == EGameState.GS_Deploy) {
            // Removal is the same move in reverse, from DefendRegion to AttackRegion. For
            // corruption, it only needs a staged step to take back.
            if(AttackRegion != null && DefendRegion != null && RegionTroopExchanceTest(DefendRegion, AttackRegion, false)) {
                return true;
            }
        } else if(meBudgetState == EBudgetState.BS_Affairs) {
            if(mnTroopChange > 0) {
                return true;
            }
        } else if(meBudgetState == EBudgetState.BS_Hire) {
            if(AttackRegion != null && CanRegionTroopRemove(AttackRegion)) {
                return true;
            }
        } else {
            if(AttackRegion != null && DefendRegion != null && RegionTroopExchanceTest(DefendRegion, AttackRegion)) {
                return true;
            }
        }
        return false;
    }
    public override void DeployRemove() {
        if(meGameState == EGameState.GS_Deploy) {
            RegionTroopExchance(DefendRegion, AttackRegion, false);
        } else if(meBudgetState == EBudgetState.BS_Affairs) {
            // Decrements first, then prices the steps still staged. With two steps staged, one
            // removal previews one AffairsCost and one step of corruption taken off.
            if(mnTroopChange > 0) {
                mnTroopChange--;
                int cost = CGame.mpStats.AffairsCost * (mnTroopChange);
                int newCorrupt = mnCorruption - (mnTroopChange) * CGame.mpStats.AffairsCorruption;

                mnMoneyTemp = FactionCash - cost;
                pUIScreen.SetMoney(mnMoneyTemp, mnTroopChange != 0);
                pUIScreen.SetCorruption(newCorrupt, mnTroopChange != 0);
                CUIManager.GetOverlay("ActionInfo").GetComponent<CActionInfoPanel>().SetCost(cost);
            }
        } else if(meBudgetState == EBudgetState.BS_Hire) {
            if(RegionTroopRemove(AttackRegion)) {
                mnTroopChange--;
                int cost = 0;
                foreach(CRegion r in mlDeployRegions) {
                    cost += r.mnTroopsTemp * (int)(CGame.mpStats.HireCost * (r.meBonusRegion == ERegionBonus.RB_UnitCost ? r.mnBonusAmount : 1.0f));
                }

                mnMoneyTemp = FactionCash - cost;
                pUIScreen.SetMoney(mnMoneyTemp, mnTroopChange != 0);
                CUIManager.GetOverlay("ActionInfo").GetComponent<CActionInfoPanel>().SetCost(FactionCash-mnMoneyTemp);
            }
        } else {
            if(RegionTroopExchance(DefendRegion, AttackRegion)) {
                mnTroopChange = 0;
                foreach(CRegion r in mlDeployRegions) {
                    mnTroopChange += r.mnTroopsTemp > 0 ? r.mnTroopsTemp : 0;
                }

                mnMoneyTemp = FactionCash - CGame.mpStats.RedeployCost * mnTroopChange;
                pUIScreen.SetMoney(mnMoneyTemp, mnTroopChange != 0);
                CUIManager.GetOverlay("ActionInfo").GetComponent<CActionInfoPanel>().SetCost(FactionCash - mnMoneyTemp);
            }
        }
    }
    public override void DeployConfirm() {
        // Corruption steps commit here. Real cash and corruption drop by the staged steps,
        // corruption is floored at zero and animated, and mbCorruptionAlter records the change.
        // The step count is reset, so a second confirm charges nothing.
        if(meBudgetState == EBudgetState.BS_Affairs) {
            FactionCash -= mnTroopChange * CGame.mpStats.AffairsCost;
            mnCorruption -= mnTroopChange * CGame.mpStats.AffairsCorruption;
            mnTroopChange = 0;
            if(mnCorruption < 0) {
                mnCorruption = 0;
            }

            pUIScreen.SetCorruption(mnCorruption, false);
            pUIScreen.PlayCorruptionAnimation();
            mbCorruptionAlter = true;
        } else {
            // Troop changes commit by applying each staged region's temporary count before the
            // list is cleared. After a battle no cash changes; in a budget action, the previewed
            // mnMoneyTemp becomes the real cash.
            if(meBudgetState == EBudgetState.BS_Redeploy) {
                // Redeploy had narrowed the clickable set, so all own regions are made clickable
                // again.
                SetActiveRegions(mpCurrentFaction.mlFactionRegions);
            }
            mnTroopChange = 0;
            foreach(CRegion r in mlDeployRegions){
                r.ApplyTempTroop();
            }
            mlDeployRegions.Clear();
            ClearSelection();
            CUIManager.GetOverlay("ActionInfo").GetComponent<CActionInfoPanel>().SetCost(0);
            if(meGameState == EGameState.GS_Deploy) {
                ChangeGameState(EGameState.GS_Target);
            } else {
                FactionCash = mnMoneyTemp;
            }
        }
    }
    /// <summary>
    /// Rolls back every staged region and shows the real cash again. mnTroopChange and mnMoneyTemp
    /// are left as they are; entering Redeploy or Hire resets both of them.
    /// </summary>
    public override void DeployCancel() {
        CGameManager.mpGame.UIScreen.SetEndPhaseButtonState(true);
        CUIManager.HideOverlay("Deploy", 0.2f);
        foreach(CRegion r in mlDeployRegions){
            r.CancelTroopDeployment();
        }
        if(mpCurrentFaction.IsPlayer) {
            pUIScreen.SetMoney(FactionCash, false);
        }
        mlDeployRegions.Clear();
        CUIManager.GetOverlay("ActionInfo").GetComponent<CActionInfoPanel>().SetCost(0);
    }

    public override void ChangeBudgetState(EBudgetState newState) {
        // Choosing the action that is already open closes it, by calling this method again with
        // BS_None.
        if(meBudgetState == newState && meBudgetState != EBudgetState.BS_None) {
            ChangeBudgetState(EBudgetState.BS_None);
            return;
        }

        string title = string.Empty;
        string text = string.Empty;

        // The old action is left first. Redeploy and Hire discard staged troops. Affairs and Intel
        // only restore the real readouts, because their previews never touched real values.
        switch(meBudgetState) {
        case EBudgetState.BS_Redeploy:
            DeleteLines();
            ClearSelection();
            DeployCancel();
            break;
        case EBudgetState.BS_Hire:
            DeployCancel();
            break;
        case EBudgetState.BS_Affairs:
            pUIScreen.SetMoney(FactionCash, false);
            pUIScreen.SetCorruption(mnCorruption, false);
            CGameManager.mpGame.UIScreen.SetEndPhaseButtonState(true);
            CUIManager.HideOverlay("Deploy", 0.2f);
            break;
        case EBudgetState.BS_Intel:
            pUIScreen.SetMoney(FactionCash, false);
            CGameManager.mpGame.UIScreen.SetEndPhaseButtonState(true);
            CUIManager.HideOverlay("Confirm", 0.2f);
            break;
        }

        meBudgetState = newState;

        // The action panel is shown for any real action and hidden for BS_None.
        if(meBudgetState == EBudgetState.BS_None) {
            CUIManager.HideOverlay("ActionInfo", 0.2f);
        } else {
            CUIManager.ShowOverlay("ActionInfo", 0.2f);
        }

        switch(meBudgetState) {
        case EBudgetState.BS_Redeploy:
            title = CGame.mpStats.RedeployTitle;
            text = CGame.mpStats.RedeployText;

            // Staging starts from current cash. An own selection is kept, with its own neighbours
            // made clickable and lines drawn. An enemy selection is dropped, and with no selection
            // at all every own region with an own neighbour becomes clickable.
            mnTroopChange = 0;
            mnMoneyTemp = FactionCash;
            if(AttackRegion != null) {
                if(AttackRegion.mpFaction == mpCurrentFaction) {
                    List<CRegion> list = AttackRegion.GetOwnRegionConnections();
                    list.Add(AttackRegion);
                    SetActiveRegions(list);
                    GetLines(AttackRegion, true);
                } else {
                    AttackRegion.RegionSelected = false;
                    AttackRegion = null;
                }
            } else {
                List<CRegion> ownregions = mpCurrentFaction.GetRegionWithOwnConnections();
                SetActiveRegions(ownregions);
            }
            CUIManager.GetOverlay("ActionInfo").GetComponent<CActionInfoPanel>().SetCost(0);
            break;
        case EBudgetState.BS_Hire:
            title = CGame.mpStats.HireTitle;
            text = CGame.mpStats.HireText;

            mnTroopChange = 0;
            mnMoneyTemp = FactionCash;
            // An own selection opens the deploy overlay at once, while an enemy one is dropped.
            // All own regions become clickable.
            if(AttackRegion != null) {
                if(AttackRegion.mpFaction == mpCurrentFaction) {
                    CGameManager.mpGame.UIScreen.SetEndPhaseButtonState(false);
                    CUIManager.ShowOverlay("Deploy", 0.2f);
                } else {
                    CGameManager.mpGame.UIScreen.SetEndPhaseButtonState(true);
                    CUIManager.HideOverlay("Deploy", 0.2f);
                }
            }

            if(AttackRegion != null && AttackRegion.mpFaction != mpCurrentFaction) {
                AttackRegion.RegionSelected = false;
                AttackRegion = null;
            }

            SetActiveRegions(mpCurrentFaction.mlFactionRegions);

            CUIManager.GetOverlay("ActionInfo").GetComponent<CActionInfoPanel>().SetCost(0);
            break;
        case EBudgetState.BS_Affairs:
            // Corruption steps need no region. Nothing is made clickable, any selection is dropped
            // and the overlay opens at once. The help text has %AffairsCorruption and %Cost filled
            // in from the stats.
            SetActiveRegions(null);

            mnTroopChange = 0;
            title = CGame.mpStats.AffairsTitle;
            text = CGame.mpStats.AffairsText;
            text = text.Replace("%AffairsCorruption", CGame.mpStats.AffairsCorruption.ToString());
            text = text.Replace("%Cost", CGame.mpStats.AffairsCost.ToString());

            if(AttackRegion != null) {
                AttackRegion.RegionSelected = false;
                AttackRegion = null;
            }
            CGameManager.mpGame.UIScreen.SetEndPhaseButtonState(false);
            CUIManager.ShowOverlay("Deploy", 0.2f);
            CUIManager.GetOverlay("ActionInfo").GetComponent<CActionInfoPanel>().SetCost(0);
            break;
        case EBudgetState.BS_Intel:
            title = CGame.mpStats.IntelTitle;
            text = CGame.mpStats.IntelText;

            // A selected enemy region under fog opens the confirm overlay with IntelCost shown.
            // Any selection not under fog is dropped. Only fogged regions are clickable.
            if(AttackRegion != null && AttackRegion.mpFaction != mpCurrentFaction && AttackRegion.RegionFOW) {
                CGameManager.mpGame.UIScreen.SetEndPhaseButtonState(false);
                CUIManager.ShowOverlay("Confirm", 0.2f);
                CUIManager.GetOverlay("ActionInfo").GetComponent<CActionInfoPanel>().SetCost(CGame.mpStats.IntelCost);
            } else {
                CGameManager.mpGame.UIScreen.SetEndPhaseButtonState(true);
                CUIManager.HideOverlay("Confirm", 0.2f);
                CUIManager.GetOverlay("ActionInfo").GetComponent<CActionInfoPanel>().SetCost(0);
            }

            if(AttackRegion != null && !AttackRegion.RegionFOW) {
                AttackRegion.RegionSelected = false;
                AttackRegion = null;
            }

            List<CRegion> fogRegions = mlRegions.FindAll(delegate(CRegion r) {
                return r.RegionFOW;
            });
            SetActiveRegions(fogRegions);
            break;
        default:
            // With no action open, the selection is cleared and every region is clickable.
            ClearSelection();
            SetActiveRegions(mlRegions);
            break;
        }

        if(meBudgetState != EBudgetState.BS_None) {
            CUIManager.GetOverlay("ActionInfo").GetComponent<CActionInfoPanel>().SetInfoText(title, text);
        }
    }

    public override void ChangeGameState(EGameState newState) {
        // Entering the state already held does nothing, so neither exit nor entry work repeats.
        if(meGameState == newState) {
            return;
        }
        switch(meGameState) {
            case EGameState.GS_BudgetReport:
                // Leaving the report adds corruption from NGUITools.RandomRange, which includes
                // both bounds, between mpDifficulty's CorruptionGainMin and CorruptionGainMax.
                int corruptionGain = NGUITools.RandomRange(mpDifficulty.CorruptionGainMin, mpDifficulty.CorruptionGainMax);
                ChangeCorruption(corruptionGain);
                pUIScreen.SetCorruption(mnCorruption, false);
                CUIManager.HideOverlay("Budget", 0.0f);
                break;
        case EGameState.GS_Event:
            CUIManager.HideOverlay("Event", 0.5f);
            CUIManager.HideOverlay("Election", 0.5f);
            break;
        case EGameState.GS_Budget:
            // Leaving budget closes any open action for the player and discards staged troops for
            // every faction.
            if(mpCurrentFaction.IsPlayer){
                ChangeBudgetState(EBudgetState.BS_None);
                pUIScreen.SetPhaseTitle("Attack Phase");
            }
            DeployCancel();
            CUIManager.HideOverlay("Action", 0.2f);
            break;
        case EGameState.GS_Deploy:
            // Troops staged after a battle but not confirmed are discarded.
            DeployCancel();
            break;
        }

        meGameState = newState;

        switch(meGameState) {
            case EGameState.GS_BudgetReport:
                if(mpCurrentFaction.IsPlayer) {
                    // The mission is checked and rewarded first. missionComplete is reused below
                    // for the money line and the summary.
                    bool missionComplete = IsMissionComplete(mpCurrentMission);
                    if(missionComplete) {
                        GiveMissionReward(mpCurrentMission.Reward);
                    }

                    ClearSelection();

                    int numSacked = 0;
                    string nameLast = string.Empty;
                    int numRegionsLost = 0;
                    // Sacking: each troop in each own region rolls RandomRange(0, 100), which has
                    // 101 values. The troop is lost if the roll is under corruption times the
                    // region's corruption bonus; corruption 30 with no bonus gives 30 in 101. The
                    // number of rolls is fixed at the region's troop count before the inner loop.
                    // After the election is won, a region's last troop is never sacked.
                    for(int i = 0; i < mpCurrentFaction.mlFactionRegions.Count; i++) {
                        CRegion r = mpCurrentFaction.mlFactionRegions[i];
                        int numTroops = r.mnTroops;
                        for(int j = 0; j < numTroops; j++) {
                            float mult = r.meBonusRegion == ERegionBonus.RB_Corruption ? r.mnBonusAmount : 1.0f;
                            if(NGUITools.RandomRange(0, 100) < mnCorruption*mult) {
                                if(mnNewPresidentTurn == 0 || r.mnTroops > 1) {
                                    numSacked++;
                                    r.RemoveTroops(1);
                                    // A region left with no troops goes to a rival faction. If
                                    // that leaves the player with no regions, the game ends and
                                    // the report is abandoned. Otherwise it has left the list, and
                                    // the index steps back to the region that took its place.
                                    if(r.mnTroops <= 0) {
                                        numRegionsLost++;
                                        nameLast = r.name;
                                        if(!RegionNewFaction(r)) {
                                            return;
                                        }
                                        i--;
                                    }
                                }
                            }
                        }
                    }

                    CUIManager.ShowOverlay("Budget", 0.5f);
                    CBudgetPanel panel = CUIManager.GetOverlay("Budget").GetComponent<CBudgetPanel>();
                    int currentIncome = 0;
                    int eventBonus = 0;
                    int missionBonus = 0;
                    int nNewTotal = 0;
                    string missionRewardText = string.Empty;
                    string streetPriceValue = string.Empty;
                    string streetPrice = string.Empty;
                    string summaryText = string.Empty;
                    string regionLossText = string.Empty;

                    // Income is the sum of the own regions' income, plus the truncated bonus
                    // amount for income-bonus regions. Regions lost to sacking are already gone
                    // from the list.
                    foreach(CRegion r in mpCurrentFaction.mlFactionRegions) {
                        currentIncome += r.mnIncome;
                        if(r.meBonusRegion == ERegionBonus.RB_Income) {
                            currentIncome += (int)r.mnBonusAmount;
                        }
                    }

                    // Only the current event's first effect counts, and only if its type is Money.
                    // A Flux of "-" makes it negative.
                    if(mpCurrentEvent != null && mpCurrentEvent.Effects != null && mpCurrentEvent.Effects[0].Type.Equals("Money")) {
                        eventBonus += mpCurrentEvent.Effects[0].Flux == "-" ? -mpCurrentEvent.Effects[0].Value : mpCurrentEvent.Effects[0].Value;
                    }

                    if(missionComplete && mpCurrentMission.Reward.RewardType.Equals("Money")) {
                        missionBonus += mpCurrentMission.Reward.RewardValue;
                        missionRewardText = mpCurrentMission.Reward.Text;
                    }
                    nNewTotal += currentIncome + eventBonus + missionBonus;

                    // The street-price text follows the aggression band. RandomRange includes both
                    // bounds, so the low and high bands pick a key ending 1 to 4 and the medium
                    // band 1 to 5.
                    if(mnAggressionFactor < mpDifficulty.PassiveRatio) {
                        int randIt = NGUITools.RandomRange(1, 4);
                        streetPrice = CLocalisationManager.GetText("Operations_Report_StreetPrice_Low_"+randIt, CLocalisationManager.ETextType.EAllText);
                    }
                    else if(mnAggressionFactor >= mpDifficulty.AggressiveRatio) {
                        int randIt = NGUITools.RandomRange(1, 4);
                        streetPrice = CLocalisationManager.GetText("Operations_Report_StreetPrice_High_" + randIt, CLocalisationManager.ETextType.EAllText);
                    } else {
                        int randIt = NGUITools.RandomRange(1, 5);
                        streetPrice = CLocalisationManager.GetText("Operations_Report_StreetPrice_Med_" + randIt, CLocalisationManager.ETextType.EAllText);
                    }

                    // Shown in whole thousands, rounded down, so 12345 becomes 12K.
                    streetPriceValue = Mathf.FloorToInt(mnSellPrice * 0.001f).ToString() + "K";

                    // One message is chosen, in order of priority: several regions lost, one
                    // region lost (named after the last one), troops sacked, or nothing.
                    if(numRegionsLost > 1) {
                        regionLossText = CLocalisationManager.GetText("Operations_Report_RegionsLost_High", CLocalisationManager.ETextType.EAllText);
                        regionLossText = regionLossText.Replace("%NumberOfRegions", numRegionsLost.ToString());
                    } else if(numRegionsLost > 0) {
                        regionLossText = CLocalisationManager.GetText("Operations_Report_1RegionLost_Medium", CLocalisationManager.ETextType.EAllText);
                        regionLossText = regionLossText.Replace("%Region", nameLast);
                    } else if(numSacked > 0) {
                        regionLossText = CLocalisationManager.GetText("Operations_Report_OfficersFired_Low", CLocalisationManager.ETextType.EAllText);
                        regionLossText = regionLossText.Replace("%UnitsSacked", numSacked.ToString());
                    } else {
                        regionLossText = CLocalisationManager.GetText("Operations_Report_NoOfficers_Lowest", CLocalisationManager.ETextType.EAllText);
                    }

                    // Election summaries appear on turns where mnTurn mod ElectionTurns is 2,
                    // except turn 2. With ElectionTurns 6, the election opens on turn 6 and its
                    // result comes on turn 7. Turn 8's report then names the incumbent, or the
                    // challenger once, after which the flag is cleared.
                    if(mnTurn != 2 && (mnTurn % CGame.mpStats.ElectionTurns) == 2 && mbShowPresidentData) {
                        if(mnNewPresidentTurn > 0) {
                            mbShowPresidentData = false;
                        }
                        summaryText = CLocalisationManager.GetText("Operations_Report_Election_State_Text", CLocalisationManager.ETextType.EAllText);
                        summaryText = summaryText.Replace("%Character", (mnNewPresidentTurn == 0 ? CStatsManager.Election.ElectionIncumbentName : CStatsManager.Election.ElectionChallangerName));    
                    } else if(mnTurn==2 || (mnTurn % CGame.mpStats.ElectionTurns) != 2) {
                        if(missionComplete) {
                            summaryText = mpCurrentMission.Reward.Text;
                            CFaction faction = mlMissionFactions.Count > 0 ? mlMissionFactions[0] : null;
                            CRegion region = mlMissionRegions.Count > 0 ? mlMissionRegions[0] : null;
                            if(faction != null) {
                                summaryText = summaryText.Replace("%Faction", CLocalisationManager.GetText("Faction_" + faction.meFaction.ToString(), CLocalisationManager.ETextType.EAllText));
                            }

                            if(region != null) {
                                summaryText = summaryText.Replace("%Region", region.name);
                            }
                            summaryText = summaryText.Replace("%Value", mpCurrentEvent.EventMission.Value.ToString());
                        } else if(mpDestroyedFaction != null){
                            summaryText = CLocalisationManager.GetText("Operations_Report_CartelDestroyed", CLocalisationManager.ETextType.EAllText);
                            summaryText = summaryText.Replace("%Faction", CLocalisationManager.GetText("Faction_" + mpDestroyedFaction.meFaction.ToString(), CLocalisationManager.ETextType.EAllText));
                        } else {
                            summaryText = string.Empty;
                        }
                    } else {
                        summaryText = string.Empty;
                    }

                    string reportTitle = CLocalisationManager.GetText("Operations_Report_Title", CLocalisationManager.ETextType.EAllText);

                    panel.SetBudget(mpCurrentEvent, currentIncome, eventBonus, missionBonus, nNewTotal, mbAdvisorDead, missionRewardText, streetPriceValue, streetPrice, mnCorruption.ToString(), regionLossText, summaryText, reportTitle);
                    // Cleared so the same mission is not rewarded again in a later report.
                    mpCurrentMission = null;
                }

                // Reset on every entry to the report, whether the faction is the player or a
                // rival.
                mbCorruptionAlter = false;
                break;
        case EGameState.GS_Event:
            if(mpCurrentFaction.IsPlayer) {
                ClearSelection();
                SetActiveRegions(mlRegions);

                int eventIndex = -1;
                GameEvent newEvent = null;
                // Turns 1 and 3 use fixed scripted events, and turn 2 has none. Later turns check
                // in order: an election on turns divisible by ElectionTurns, its result on the
                // turn after, the advisor's death once AdvisorDeadTurns is reached, and otherwise
                // a random event at EventChance percent odds. Elections stop once one is won.
                if(mnTurn == 1) {
                    newEvent = CStatsManager.ScriptedEvents[3];
                } else if(mnTurn == 2) {
                    newEvent = null;
                } else if(mnTurn == 3) {
                    newEvent = CStatsManager.ScriptedEvents[4];
                } else {
                    if(mnNewPresidentTurn == 0 && mnTurn % CGame.mpStats.ElectionTurns == 0) {
                        // An election replaces the event. The election panel runs instead, the
                        // event, mission, effect and destroyed faction are cleared, and the method
                        // returns before SetCurrentEvent.
                        CUIManager.ShowOverlay("Election", -1.0f);
                        CElectionPanel panel = CUIManager.GetOverlay("Election").GetComponent<CElectionPanel>();
                        panel.StartElection(mnElectionNum++);
                        mpCurrentEvent = null;
                        mpCurrentMission = null;
                        mpCurrentEffect = null;
                        mpDestroyedFaction = null;
                        return;
                    } else if(mnNewPresidentTurn == 0 && mnTurn % CGame.mpStats.ElectionTurns == 1) {
                        Debug.Log("Election Win");
                        // The election is won when RandomRange(1, 100) is below the panel's
                        // percentage truncated to int, so 60 gives a 59 in 100 chance.
                        if(NGUITools.RandomRange(1, 100) < (int)CUIManager.GetOverlay("Election").GetComponent<CElectionPanel>().CurrentPercentage) {
                            newEvent = CStatsManager.ScriptedEvents[2];
                            mnNewPresidentTurn = mnTurn;
                        } else {
                            newEvent = CStatsManager.ScriptedEvents[1];
                        }
                    } else if(!mbAdvisorDead && mnTurn >= CGame.mpStats.AdvisorDeadTurns) {
                        //Advisor dies
                        newEvent = CStatsManager.ScriptedEvents[0];
                        mbAdvisorDead = true;
                    } else if(NGUITools.RandomRange(0, 99) < CGame.mpStats.EventChance) {
                        // Candidates are every general event already unlocked by EventTurn, plus
                        // the pre- or post-election pool. One is drawn uniformly; RandomRange(0,
                        // Count - 1) covers the whole list because both ends are included.
                        List<GameEvent> events = new List<GameEvent>();
                        foreach(GameEvent e in CStatsManager.Events) {
                            if(mnTurn >= e.EventTurn) {
                                events.Add(e);
                            }
                        }
                        if(mnNewPresidentTurn == 0) {
                            foreach(GameEvent e in CStatsManager.PreElectionEvents) {
                                if(mnTurn >= e.EventTurn) {
                                    events.Add(e);
                                }
                            }
                        } else {
                            foreach(GameEvent e in CStatsManager.PostElectionEvents) {
                                if(mnTurn >= e.EventTurn) {
                                    events.Add(e);
                                }
                            }
                        }

                        if(events.Count > 0) {
                            eventIndex = NGUITools.RandomRange(0, events.Count - 1);
                            Debug.Log(eventIndex+ "  "+events.Count);
                            newEvent = events[eventIndex];
                        } else {
                            newEvent = null;
                        }
                    } else {
                        newEvent = null;
                    }
                }

                SetCurrentEvent(newEvent);
            }
            break;
        case EGameState.GS_Budget:
            // For the player, this shows the support instructions and the action menu, plus event
            // info when an effect or mission is live. Every region becomes clickable, with fog of
            // war recomputed.
            if(mpCurrentFaction.IsPlayer){
                CUIManager.ShowOverlay("ActionInfo", 1.0f);
                CActionInfoPanel panel = (CActionInfoPanel)CUIManager.GetOverlayScript("ActionInfo");
                panel.SetInfoText(CLocalisationManager.GetText("Support_Phase_Instruction_Title", CLocalisationManager.ETextType.EAllText), CLocalisationManager.GetText("Support_Phase_Instruction", CLocalisationManager.ETextType.EAllText));
                panel.HideCost();
                if(mpCurrentEffect != null || mpCurrentMission != null) {
                    CUIManager.ShowOverlay("EventInfo", 0.2f);
                    CEventInfo eventInfo = CUIManager.GetOverlay("EventInfo").GetComponent<CEventInfo>();
                    eventInfo.SetEventInfo(mpCurrentEvent, null, null);
                    eventInfo.SetEventInfo(mpCurrentEvent, mlMissionFactions.Count>0?mlMissionFactions[0]:null, mlMissionRegions.Count>0?mlMissionRegions[0]:null);
                }
                ClearSelection();
                SetActiveRegions(mlRegions);
                foreach(CRegion r in mlRegions) {
                    r.SetFOWOverride(false);
                    r.DetectFOW(mpCurrentFaction);
                }

                CUIManager.TrackCameraToOrigin();
                CUIManager.ShowOverlay("Action", 0.2f);
            } else {
                // A rival's budget adds troops in random regions. SetActiveRegions(null) is only
                // called when its battles are not being skipped.
                ClearSelection();
                if(mpBattleHandler != null && !mpBattleHandler.mbBattleSkipped) {
                    SetActiveRegions(null);
                }

                mpCurrentFaction.StoryIncreaseTroopsInRandomRegions();
            }
            break;
        case EGameState.GS_Target:
                ClearSelection();
                if(mpCurrentFaction.IsPlayer){
                    // The player's first targeting of the attack phase explains the costs. The
                    // first attack is free, and the next three cost AttackCost times 1, 4 and 9,
                    // so $10K, $40K and $90K with AttackCost 10. Returning from a battle only
                    // refreshes the clickable set.
                    if(mbNewAttackPhase) {
                        mbNewAttackPhase = false;
                        CUIManager.ShowOverlay("ActionInfo", 1.0f);
                        string title = CLocalisationManager.GetText("Attack_Phase_Instruction_Title", CLocalisationManager.ETextType.EAllText);
                        string instruction = CLocalisationManager.GetText("Attack_Phase_Instruction", CLocalisationManager.ETextType.EAllText);
                        string additional = CLocalisationManager.GetText("Attack_Free", CLocalisationManager.ETextType.EAllText);
                        string[] costs = { 
                            "$" + (int)(CGame.mpStats.AttackCost * Mathf.Pow(1, 2)) + "K", 
                            "$" + (int)(CGame.mpStats.AttackCost * Mathf.Pow(2, 2)) + "K", 
                            "$" + (int)(CGame.mpStats.AttackCost * Mathf.Pow(3, 2)) + "K" 
                        };
                        CActionInfoPanel panel = (CActionInfoPanel)CUIManager.GetOverlayScript("ActionInfo");
                        panel.SetInfoTextAttack(title, instruction, additional, costs[0], costs[1], costs[2]);
                    } else {
                        SetActiveRegions(mpCurrentFaction.GetRegionWithEnemyConnections(1));
                    }
                } else {
                    float attackChance = 0.0f;
                    bool cartelFight = true;
                    bool playerFight = true;
                    bool playerPriority = false;
                    // A rival's attack plan depends on its aggression. Aggressive rivals may fight
                    // anyone. Passive ones pass unless the player attacked them this round, and
                    // then call GetRegionToAttack with cartelFight false.
                    if(mpCurrentFaction.meAggression == EAggression.A_Aggressive) {
                        attackChance = CGame.mpStats.AggressiveAttackChance * 100.0f;
                    } else if(mpCurrentFaction.meAggression == EAggression.A_Neutral) {
                        // A neutral rival only attacks the player when the player has already
                        // attacked it this round.
                        if(mlMissionFactionsAttacked.Find(delegate(CFaction f) {
                            return f == mpCurrentFaction;
                        }) == null) {
                            playerFight = false;
                        }
                        attackChance = CGame.mpStats.NeutralAttackChance * 100.0f;
                    } else {
                        if(mlMissionFactionsAttacked.Find(delegate(CFaction f) {
                            return f == mpCurrentFaction;
                        }) == null) {
                            NextFaction();
                            break;
                        }
                        cartelFight = false;
                    }

                    // A rival always tries the first attack of its turn. Each later attack goes
                    // ahead only if RandomRange(1, 100) is at most attackChance, so 70 gives 70 in
                    // 100. A passive rival, with 0, never attacks twice.
                    if(mnAttacks > 0 && NGUITools.RandomRange(1, 100) > attackChance) {
                        NextFaction();
                        break;
                    }

                    RegionPair attackpair = mpCurrentFaction.GetRegionToAttack(cartelFight, playerFight, playerPriority);
                    // mnAttacks rises even when no pair is found, and in that case the turn passes
                    // at once.
                    mnAttacks++;
                    if(attackpair == null) {
                        NextFaction();
                        break;
                    }

                    AttackRegion = attackpair.mpAttack;
                    DefendRegion = attackpair.mpDefend;

                    if(AttackRegion != null && DefendRegion != null){
                        AttackRegion.RegionSelected = true;
                        DefendRegion.RegionSelected = true;
                        // Lines and the clickable pair are only set up when battles are shown or
                        // when no handler exists.
                        if(mpBattleHandler != null && !mpBattleHandler.mbBattleSkipped) {
                            CreateLines(AttackRegion, DefendRegion);
                            if(mpAttackRegion != null && mpDefendRegion != null) {
                                List<CRegion> list = new List<CRegion>();
                                list.Add(mpAttackRegion);
                                list.Add(mpDefendRegion);
                                SetActiveRegions(list);
                            }
                        } else if(mpBattleHandler == null) {
                            CreateLines(AttackRegion, DefendRegion);
                            if(mpAttackRegion != null && mpDefendRegion != null) {
                                List<CRegion> list = new List<CRegion>();
                                list.Add(mpAttackRegion);
                                list.Add(mpDefendRegion);
                                SetActiveRegions(list);
                            }
                        }

                        mfCountdown = 2.0f;
                    }
                    // GS_Attack is entered even with a missing pair; its Update then passes the
                    // turn on.
                    ChangeGameState(EGameState.GS_Attack);
                }
            break;
        case EGameState.GS_Attack:
            if(mpCurrentFaction.IsPlayer) {
                // For the player, the selector is hidden and the battle starts. The defender's
                // faction and region are each recorded once in the attacked lists, and the faction
                // list is what rivals check before deciding whether to attack.
                mpSelector.alpha = 0.0f;
                mpBattleHandler.InitializeBattle(mpAttackRegion, mpDefendRegion, true, false);
                pUIScreen.SetEndPhaseButtonState(false);
                if(mlMissionFactionsAttacked.Find(delegate(CFaction f) {
                    return f == mpDefendRegion.mpFaction;
                }) == null){
                    mlMissionFactionsAttacked.Add(mpDefendRegion.mpFaction);
                }
                if(mlMissionRegionsAttacked.Find(delegate(CRegion r) {
                    return r == mpDefendRegion;
                }) == null){
                    mlMissionRegionsAttacked.Add(mpDefendRegion);
                }
                // The charge uses mnAttacks before the increment, so it matches the price shown at
                // GS_Confirm and the first attack costs 0.
                mpCurrentFaction.ChangeCash(-(int)(CGame.mpStats.AttackCost * Mathf.Pow(mnAttacks, 2)));
                pUIScreen.SetMoney(FactionCash, false);
                mnAttacks++;
            } else {
                // Skipped rival battles go through FastInitialize without starting the battle
                // screen.
                if(!mpBattleHandler.mbBattleSkipped) {
                    mpBattleHandler.InitializeBattle(mpAttackRegion, mpDefendRegion, false, false);
                    pUIScreen.SetEndPhaseButtonState(false);
                } else {
                    mpBattleHandler.FastInitialize(mpAttackRegion, mpDefendRegion);
                }
            }
            break;
        case EGameState.GS_Deploy:
            // The player chooses how many troops to move into the captured region; the instruction
            // text shows the region's name and the reward cash.
            if(mpCurrentFaction.IsPlayer) {
                CGameManager.mpGame.UIScreen.SetEndPhaseButtonState(false);
                CUIManager.ShowOverlay("Deploy", 0.2f);
                CUIManager.GetOverlay("DefendRegionInfo").GetComponent<CRegionInfo>().SetRegionInfo(DefendRegion);
                CUIManager.ShowOverlay("ActionInfo", 1.0f);
                CActionInfoPanel panel = (CActionInfoPanel)CUIManager.GetOverlayScript("ActionInfo");
                string text = CLocalisationManager.GetText("Battle_Screen_Redeploy_Instruction", CLocalisationManager.ETextType.EAllText);
                text = text.Replace("%Region", DefendRegion.name);
                text = text.Replace("%Cash", mpBattleHandler.nRewardCash.ToString());
                panel.SetInfoTextRedeploy(CLocalisationManager.GetText("Battle_Screen_Redeploy_Instruction_Title", CLocalisationManager.ETextType.EAllText), text);
            } else {
                // A rival moves half the attacker's troops, truncated, so from 7 it moves 3 and
                // keeps 4. It then targets again.
                int half = (int)(AttackRegion.mnTroops * 0.5f);
                DefendRegion.AddTroops(half);
                AttackRegion.RemoveTroops(half);
                ChangeGameState(EGameState.GS_Target);
            }
            break;
        case EGameState.GS_End:
            // GS_End hands over to NextFaction straight away, and the return skips the rest.
            NextFaction();
            return;
        case EGameState.GS_SupportIntro:
            SetActiveRegions(mlRegions);
            // The intro lasts 1.5 seconds before Update moves on.
            mfCountdown = 1.5f;
            break;
        case EGameState.GS_AttackIntro:
            SetActiveRegions(mpCurrentFaction.GetRegionWithEnemyConnections(1));
            mfCountdown = 1.5f;
            break;
        }
    }

    public override void NextPhase() {
        // The base work runs first, then the phase advances from the current state. States not
        // listed ignore the call.
        base.NextPhase();
        switch(meGameState) {
        case EGameState.GS_BudgetReport:
            ChangeGameState(EGameState.GS_Event);
            break;
        case EGameState.GS_Event:
            AddEventEffects(mpCurrentEvent);
            // The event's effects are applied. A faction flagged to miss its turn then has the
            // flag cleared and is passed over.
            if(mpCurrentFaction.mbMissTurn) {
                mpCurrentFaction.SetMissNextTurn(false);
                NextFaction();
            } else {
                ChangeGameState(EGameState.GS_Budget);
            }
            break;
        case EGameState.GS_Budget:
                // Budget only moves to the attack intro while mbNewAttackPhase is set; NextFaction
                // sets it and the first targeting entry clears it.
                if(mbNewAttackPhase) {
                    CUIManager.ShowOverlay("PhaseInfo", 0.0f);
                    CUIManager.GetOverlay("PhaseInfo").GetComponent<CPhaseInfoPanel>().SetPhaseDisplay(false, false, mpCurrentFaction.meFaction);
                    ChangeGameState(EGameState.GS_AttackIntro);
                }
            break;
        case EGameState.GS_Target:
            // Ending targeting ends the faction's turn through GS_End.
            ChangeGameState(EGameState.GS_End);
            break;
        case EGameState.GS_Deploy:
            // Finishing the reinforcement step returns to targeting.
            ChangeGameState(EGameState.GS_Target);
            break;
        }
    }

    /// <summary>
    /// Linear search of the active factions; it returns null when no faction of that type is
    /// active.
    /// </summary>
    private CFaction GetFactionFromType(EFaction eFaction) {
        for(int i = 0; i < mlActiveFactions.Count; ++i) {
            if(mlActiveFactions[i].meFaction == eFaction) {
                return mlActiveFactions[i];
            }
        }
        return null;
    }

    public override void NextFaction(){
        // The per-faction counters reset first, so attack pricing starts from free again and the
        // attack phase shows its instructions anew.
        mnAttacks = 0;
        mbNewAttackPhase = true;
        CUIManager.HideOverlay("EventInfo", 0.0f);
        DeleteLines();
        // The index advances before the faction is read. RemoveActiveFaction keeps it on the
        // current faction when a destroyed one leaves mlActiveFactions.
        mnCurrentFaction++;
        // Wrapping past the last active faction starts a new turn and removes the mission icons.
        if(mnCurrentFaction >= mlActiveFactions.Count){
            mnCurrentFaction = 0;
            mnTurn++;
            Debug.Log("Turn: "+mnTurn);
            DestroyMissionIcons();
        }

        mpCurrentFaction = mlActiveFactions[mnCurrentFaction];

        bool missTurn = mpCurrentFaction.mbMissTurn;
        
        if(mpCurrentFaction.IsPlayer){
            mbNewTurn = true;
            mbNewFaction = false;

            // The player's share of regions sets the aggression factor; 10 of 40 gives 0.25. After
            // an election win it decays by CartelCashDecayRate for each turn since. With rate 0.9,
            // two turns on gives 0.25 × 0.81 = 0.2025.
            mnAggressionFactor = (float)mpCurrentFaction.mlFactionRegions.Count / (float)mlRegions.Count;
            if(mnNewPresidentTurn > 0) {
                mnAggressionFactor = mnAggressionFactor * Mathf.Pow(CGame.mpStats.CartelCashDecayRate, mnTurn - mnNewPresidentTurn);
            }

            mnSellPrice = (int)(mnAggressionFactor * CGame.mpStats.MaxPrice);

            pUIScreen.SetSellPrice(mnSellPrice * 0.001f);
            
            // No income is collected on turn 1.
            if(mnTurn > 1) {
                mpCurrentFaction.CollectCash(1.0f);
            }

            pUIScreen.SetMoney(FactionCash, false);
            pUIScreen.PlayMoneyAnimation();
            // Battle skipping is turned off again at the start of each player turn.
            if(mpBattleHandler != null && mpBattleHandler.BattlePanel != null) {
                mpBattleHandler.mbBattleSkipped = false;
                mpBattleHandler.BattlePanel.SetSkipBattleButtonState(false);
            }
        } else {
            // Rivals collect cash scaled by the aggression factor from the player's latest turn,
            // so a larger player share pays the rivals more.
            mpCurrentFaction.CollectCash(CGame.mpStats.CartelCashScale * mnAggressionFactor);
        }

        // Temporary bonuses are cleared even for a rival that then misses its turn. That skip
        // recurses to the faction after it.
        mpCurrentFaction.ClearTempBonuses();

        if(!mpCurrentFaction.IsPlayer && missTurn) {
            NextFaction();
            return;
        }

        if(mpCurrentFaction.IsPlayer){
            foreach(CRegion region in mlRegions){
                region.SetFOWOverride(false);
                region.DetectFOW(mpCurrentFaction);
            }
            pUIScreen.SetPhaseTitle("Support Phase");
            CUIManager.ShowOverlay("PhaseInfo", 0.0f);
            CUIManager.GetOverlay("PhaseInfo").GetComponent<CPhaseInfoPanel>().SetPhaseDisplay(true, false, mpCurrentFaction.meFaction);
            CGameManager.mpGame.UIScreen.SetSkipBattleButtonState(false);
            ChangeGameState(EGameState.GS_SupportIntro);
        } else {
            EAggression newagg;

            // Rival aggression comes from the difficulty's bands: below PassiveRatio it is
            // passive, at or above AggressiveRatio aggressive, and neutral otherwise.
            if(mnAggressionFactor < mpDifficulty.PassiveRatio) {
                newagg = EAggression.A_Passive;
            }else if(mnAggressionFactor >= mpDifficulty.AggressiveRatio){
                newagg = EAggression.A_Aggressive;
            }else{
                newagg = EAggression.A_Neutral;
            }
            mpCurrentFaction.SetAgression(newagg);

            // Only the first rival after the player shows the cartel-turn intro. With mbNewTurn
            // then false, later rivals go straight to budget.
            if(mbNewTurn) {
                mbNewTurn = false;
                pUIScreen.SetPhaseTitle("Cartel Turn");
                CUIManager.ShowOverlay("PhaseInfo", 0.0f);
                CUIManager.GetOverlay("PhaseInfo").GetComponent<CPhaseInfoPanel>().SetPhaseDisplay(true, true, EFaction.F_None);
                ChangeGameState(EGameState.GS_SupportIntro);
            } else{
                ChangeGameState(EGameState.GS_Budget);
            }
        }
        pUIScreen.SetPhaseLogo(mpCurrentFaction.meFaction);
    }
    /// <summary>
    /// Hands a region emptied by sacking to another faction and reports whether the game goes on. A
    /// random inactive faction is revived first, which sets mbNewFaction. Otherwise a random active
    /// faction other than the one at index 0 takes the region. The region gets three troops. If the
    /// current faction has no regions left, the game-over screen opens and false tells the report
    /// to stop.
    /// </summary>
    private bool RegionNewFaction(CRegion region) {
        CFaction faction;
        if(mlDeactiveFactions.Count > 0) {
            faction = mlDeactiveFactions[NGUITools.RandomRange(0, mlDeactiveFactions.Count - 1)];
            mlDeactiveFactions.Remove(faction);
            mlActiveFactions.Add(faction);
            mbNewFaction = true;
        } else {
            faction = mlActiveFactions[NGUITools.RandomRange(1, mlActiveFactions.Count-1)];
        }
        region.SetNewFaction(faction);
        region.AddTroops(3);
        
        if(mpCurrentFaction.mlFactionRegions.Count == 0) {
            Debug.Log("Lose Game");
            CGameManager.ExitGame();
            CUIManager.SetActiveScreen("GameOver", 0.0f, 0.0f, false, true);
            CUIManager.GetScreen("GameOver").GetComponent<CGameOverScreen>().SetStoryEndgame(false);
            return false;
        }
        return true;
    }
}
