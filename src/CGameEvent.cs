/*
 * Runs story mode on top of CGame. Initialise builds the map, creates the police and cartel
 * factions, splits the regions between them by the difficulty ratios and spreads a random troop
 * pool. Update then steps a per-frame state machine through the budget, target, confirm, attack,
 * deploy and intro phases. AttackRegion and DefendRegion hold the shared selection, and their
 * setters also drive the info overlays and the selector panel. The Can/Deploy methods preview
 * troop, cash and corruption changes in mnMoneyTemp and in temporary region counts; DeployConfirm
 * commits the preview and DeployCancel drops it. Events and missions fill the mission lists, which
 * AddEventEffects and IsMissionComplete later read.
 */
using UnityEngine;
using System.Collections.Generic;

public class CGameEvent : CGame
{
    public EStoryDifficulty meDifficulty;
    /// <summary>
    /// Difficulty row chosen by SetDifficulty. Initialise reads its starting cash and faction
    /// ratios, and AttackRewardCash reads its reward range, so SetDifficulty has to run before
    /// either of them.
    /// </summary>
    protected GameDifficulty mpDifficulty;

    /// <summary>
    /// Regions and factions targeted by the current event or mission. SetCurrentEvent clears all
    /// four lists at the start of every event. For Attack and DontAttack missions,
    /// IsMissionComplete checks the targets against the two Attacked lists.
    /// </summary>
    protected List<CRegion> mlMissionRegionsAttacked = new List<CRegion>();
    protected List<CRegion> mlMissionRegions = new List<CRegion>();
    protected List<CFaction> mlMissionFactions = new List<CFaction>();
    protected List<CFaction> mlMissionFactionsAttacked = new List<CFaction>();
    /// <summary>
    /// Cartels created with a zero ratio, so they start with no share of the map. When an event
    /// empties a region, RegionNewFaction draws from this list first and moves the chosen cartel
    /// into mlActiveFactions.
    /// </summary>
    protected List<CFaction> mlDeactiveFactions = new List<CFaction>();

    /// <summary>
    /// The event on show, plus its mission or, for an event without a mission, its first effect.
    /// The AttackRegion setter brings back the EventInfo overlay only while an effect or a mission
    /// is set.
    /// </summary>
    protected GameEvent mpCurrentEvent = null;
    protected GameEffect mpCurrentEffect = null;
    protected GameMission mpCurrentMission = null;

    /// <summary>
    /// Corruption level. ChangeCorruption keeps it within 0 to 100, while DeployConfirm only stops
    /// it from going below 0.
    /// </summary>
    public int mnCorruption = 0;

    /// <summary>
    /// Turn flags. mbCorruptionAlter is set when Affairs spending is confirmed, and it makes a
    /// KeepCorruption mission fail. mbAdvisorDead is handed to the event panel. mbNewFaction is set
    /// when RegionNewFaction brings an inactive cartel into play.
    /// </summary>
    protected bool mbAdvisorDead = false;
    protected bool mbNewFaction = false;
    protected bool mbNewTurn = false;
    protected bool mbCorruptionAlter = false;

    /// <summary>
    /// Reset to null by SetCurrentEvent at the start of every event.
    /// </summary>
    protected CFaction mpDestroyedFaction = null;

    public CGameEvent()
    {

    }

    /// <summary>
    /// Setting a region during the player's turn shows the attack info overlay for it and aims the
    /// selector at its troop marker. Setting null, or setting any region on an AI turn, hides the
    /// selector and the attack overlay.
    /// </summary>
    public override CRegion AttackRegion
    {
        get { return mpAttackRegion; }
        set
        {
            mpAttackRegion = value;
            // The check on the value comes first, so a null assignment never reads
            // mpCurrentFaction. Initialise depends on this when it clears the selection before
            // NextFaction has run.
            if (mpAttackRegion != null && mpCurrentFaction.IsPlayer)
            {
                CUIManager.ShowOverlay("AttackRegionInfo");
                CUIManager.HideOverlay("EventInfo");

                mpAttackRegionInfo.SetRegionInfo(value);
                selectorPos.x = mpAttackRegion.mpTroop.transform.position.x;
                selectorPos.y = mpAttackRegion.mpTroop.transform.position.y;

                // A hidden selector (alpha 0) is snapped straight to the region, so it does not
                // glide in from wherever it was left. A visible selector stays put, and Update
                // eases it toward selectorPos.
                if (mpSelector.alpha == 0)
                {
                    mpSelector.gameObject.transform.position = new Vector3(
                        selectorPos.x,
                        selectorPos.y,
                        mpSelector.gameObject.transform.position.z
                    );
                    mpSelector.alpha = 1;
                }
            }
            else
            {
                mpSelector.alpha = 0;

                CUIManager.HideOverlay("AttackRegionInfo", 0.0f);
                // Back in the budget or target phase of the player's turn, closing the attack
                // overlay reopens EventInfo if an event effect or mission is still pending.
                if (mpCurrentFaction != null && mpCurrentFaction.IsPlayer)
                {
                    if (this.meGameState == EGameState.GS_Budget || this.meGameState == EGameState.GS_Target)
                    {
                        if (this.mpCurrentEffect != null || this.mpCurrentMission != null)
                        {
                            CUIManager.ShowOverlay("EventInfo");
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Unlike AttackRegion, this setter never snaps the selector: it only makes it visible and
    /// moves selectorPos, so Update glides it from the attack region over to the defender. Clearing
    /// it hides the defend overlay but leaves the selector as it is.
    /// </summary>
    public override CRegion DefendRegion
    {
        get { return mpDefendRegion; }
        set
        {
            mpDefendRegion = value;
            if (mpDefendRegion != null && mpCurrentFaction.IsPlayer)
            {
                CUIManager.ShowOverlay("DefendRegionInfo");

                mpDefendRegionInfo.SetRegionInfo(value);
                mpSelector.alpha = 1;
                selectorPos.x = mpDefendRegion.mpTroop.transform.position.x;
                selectorPos.y = mpDefendRegion.mpTroop.transform.position.y;
            }
            else
            {
                CUIManager.HideOverlay("DefendRegionInfo");
            }
        }
    }

    /// <summary>
    /// Looks the row up by the enum's integer value, so the Difficulties table must be in the same
    /// order as EStoryDifficulty.
    /// </summary>
    public void SetDifficulty(EStoryDifficulty difficulty)
    {
        mpDifficulty = CStatsManager.Stats.Difficulties[(int)difficulty];
    }


    /// <summary>
    /// Builds a fresh game: map, selector, counters, factions, starting owners and troops. It then
    /// hands out the first turn through NextFaction. It relies on SetDifficulty having already set
    /// mpDifficulty.
    /// </summary>
    public override void Initialise()
    {
        base.Initialise();

        // The gameplay prefab is parented under the 2D UI root, reset to unit scale and pushed
        // back to z 7000.
        GameObject prefab = Resources.Load("Prefabs/Gameplay") as GameObject;
        mpMap = Object.Instantiate(prefab) as GameObject;
        mpMap.transform.parent = GameObject.Find("UI Root (2D)").transform;
        mpMap.transform.localScale = Vector3.one;
        mpMap.transform.localPosition = new Vector3(0, 0, 7000);
        mpMap.name = "Gameplay";

        // The selector panel stays hidden until a region is chosen; the AttackRegion and
        // DefendRegion setters turn it on.
        mpSelector = GameObject.Find("UI Root (2D)").transform.FindChild("SelectedPanel").gameObject.GetComponent<UIPanel>();
        mpSelector.alpha = 0;

        mnCorruption = mpStats.StartingCorruption;
        mnAttacks = 0;
        mnTurn = 0;

        mbAdvisorDead = false;
        mbNewFaction = false;
        mbCorruptionAlter = false;

        mpCurrentEvent = null;
        mpCurrentEffect = null;
        mpCurrentMission = null;

        pUIScreen.SetCorruption(mnCorruption, false);

        this.mlDeployRegions = new List<CRegion>();
        this.mlLineRenderers = new List<GameObject>();
        this.mpLineMaterial = Resources.Load("LineRender/LineMaterial") as Material;

        // All three faction lists are emptied before CreateFaction fills them again, so a second
        // call to Initialise does not duplicate factions.
        this.mlActiveFactions.Clear();
        this.mlDeactiveFactions.Clear();
        this.mlFactions.Clear();

        List<CFaction> factionList = new List<CFaction>();
        List<float> factionRatios = new List<float>();

        // Every CRegion in the scene, in the order FindObjectsOfType returns them. This list is
        // both the pool shared out below and the number of regions a faction must hold to win.
        this.mlRegions = new List<CRegion>((CRegion[])Object.FindObjectsOfType(typeof(CRegion)));


        // Police is created first, as the player and as always active, so it sits at
        // mlActiveFactions[0]. The "Cartel" targeting and RegionNewFaction pick from index 1
        // upward to skip it. It is also the only faction given starting cash.
        CFaction tempFaction = this.CreateFaction(EFaction.F_Police, true, true);
        tempFaction.SetCash(mpDifficulty.StartingCash);
        factionList.Add(tempFaction);
        factionRatios.Add(mpDifficulty.RatioPolice);

        // Every cartel is created, but a cartel whose ratio is 0 goes to the inactive list and
        // gets no share of the map.
        tempFaction = this.CreateFaction(EFaction.F_CartelRed, false, (mpDifficulty.RatioRed > 0.0f));
        if (mpDifficulty.RatioRed > 0.0f)
        {
            factionList.Add(tempFaction);
            factionRatios.Add(mpDifficulty.RatioRed);
        }

        tempFaction = this.CreateFaction(EFaction.F_CartelGreen, false, (mpDifficulty.RatioGreen > 0.0f));
        if (mpDifficulty.RatioGreen > 0.0f)
        {
            factionList.Add(tempFaction);
            factionRatios.Add(mpDifficulty.RatioGreen);
        }

        tempFaction = this.CreateFaction(EFaction.F_CartelYellow, false, (mpDifficulty.RatioYellow > 0.0f));
        if (mpDifficulty.RatioYellow > 0.0f)
        {
            factionList.Add(tempFaction);
            factionRatios.Add(mpDifficulty.RatioYellow);
        }

        tempFaction = this.CreateFaction(EFaction.F_CartelOrange, false, (mpDifficulty.RatioOrange > 0.0f));
        if (mpDifficulty.RatioOrange > 0.0f)
        {
            factionList.Add(tempFaction);
            factionRatios.Add(mpDifficulty.RatioOrange);
        }

        tempFaction = this.CreateFaction(EFaction.F_CartelPurple, false, (mpDifficulty.RatioPurple > 0.0f));
        if (mpDifficulty.RatioPurple > 0.0f)
        {
            factionList.Add(tempFaction);
            factionRatios.Add(mpDifficulty.RatioPurple);
        }

        List<int> regionCount = new List<int>();
        List<int> startCount = new List<int>();
        // Zero ratios add nothing, so the total only counts the factions in factionList.
        float total = mpDifficulty.RatioPolice + mpDifficulty.RatioRed + mpDifficulty.RatioGreen +
                        mpDifficulty.RatioYellow + mpDifficulty.RatioOrange + mpDifficulty.RatioPurple;
        // Each share is the faction's ratio times the region count over the total, truncated. With
        // 20 regions and ratios police 2, red 1 and green 1, the total is 4, the multiplier 5, and
        // the counts 10, 5 and 5. With 10 regions and three ratios of 1, each count is 3, leaving
        // one region over.
        float multiplier = mlRegions.Count / total;

        for (int i = 0; i < factionList.Count; i++)
        {
            regionCount.Add((int)(factionRatios[i] * multiplier));
        }

        // startCount holds running totals, so counts 10, 5, 5 become 10, 15, 20. These are the
        // bucket bounds for the weighted draw below.
        int startingRegionTotal = 0;
        for (int i = 0; i < factionList.Count; i++)
        {
            startingRegionTotal += regionCount[i];
            startCount.Add(startingRegionTotal);
        }


        foreach (CRegion region in mlRegions)
        {
            // All quotas are used up, either because truncation left extra regions or because
            // every count left is 0. The remaining regions go to any active faction at random.
            if (startingRegionTotal <= 0)
            {
                region.SetInitialFaction(mlActiveFactions[NGUITools.RandomRange(0, mlActiveFactions.Count - 1)]);
            }
            else
            {
                // A draw from 0 to the remaining total minus 1 lands in the first bucket whose
                // running total exceeds it. With running totals 10, 15, 20, a draw of 12 gives the
                // second faction, so each faction's chance equals its share of the quotas still
                // open. NGUITools.RandomRange is given Count - 1 as its upper bound, treating that
                // bound as inclusive.
                int random = NGUITools.RandomRange(0, startingRegionTotal - 1);
                for (int i = 0; i < startCount.Count; i++)
                {
                    if (random < startCount[i])
                    {
                        region.SetInitialFaction(factionList[i]);
                        // A faction whose quota reaches 0 is removed from all three lists at the
                        // same index, so the lists stay aligned.
                        regionCount[i]--;
                        if (regionCount[i] <= 0)
                        {
                            factionList.RemoveAt(i);
                            regionCount.RemoveAt(i);
                            startCount.RemoveAt(i);
                            i--;
                        }

                        // The running totals are rebuilt from the remaining counts. Once they sum
                        // to 0, the remaining regions fall to the random branch above.
                        startingRegionTotal = 0;
                        for (int j = 0; j < factionList.Count; j++)
                        {
                            startingRegionTotal += regionCount[j];
                            startCount[j] = startingRegionTotal;
                        }

                        break;
                    }
                }
            }
        }

        // The troop pool is split evenly, and the remainder is handed out one troop at a time. For
        // example, 53 troops over 10 regions gives 5 each with 3 left, and three random picks get
        // one more each. The same region can be picked more than once.
        int troops = NGUITools.RandomRange(mpStats.StartingTroopsMin, mpStats.StartingTroopsMax);
        int troopsToEach = troops / mlRegions.Count;
        int remainder = troops - (mlRegions.Count * troopsToEach);

        foreach (CRegion region in mlRegions)
        {
            region.mnTroops = troopsToEach;
        }

        for (; remainder > 0; remainder--)
        {
            mlRegions[NGUITools.RandomRange(0, mlRegions.Count - 1)].mnTroops++;
        }

        //put this on the player so it starts on their go
        mnCurrentFaction = mlActiveFactions.Count;

        // This runs before NextFaction, so fog of war is worked out for whichever faction
        // mpCurrentFaction holds at this point.
        foreach (CRegion region in mlRegions)
        {
            region.DetectFOW(mpCurrentFaction);
        }

        // The region info scripts must be fetched before the setters can show anything for a
        // non-null region.
        mpAttackRegionInfo = CUIManager.GetOverlayScript("AttackRegionInfo") as CRegionInfo;
        mpDefendRegionInfo = CUIManager.GetOverlayScript("DefendRegionInfo") as CRegionInfo;

        // Clearing both hides the selector and both info overlays. This needs mpSelector, which
        // was fetched above.
        this.AttackRegion = this.DefendRegion = null;

        this.NextFaction();

        mpBattleHandler = new CBattleHandler();
    }


    /// <summary>
    /// Runs every frame. It animates the route lines and the selector, then does the work of the
    /// current game state. The budget and target phases react to mouse clicks on regions, the
    /// attack phase steps the battle, and the intro phases count down to the next state.
    /// </summary>
    public override void Update()
    {
        // Each line's texture slides left by one unit per second, which animates the routes drawn
        // by CreateLines and GetLines.
        foreach (GameObject next in mlLineRenderers)
        {
            LineRenderer pRenderer = next.GetComponent<LineRenderer>();
            Vector2 offset = pRenderer.material.mainTextureOffset;
            offset.x -= Time.deltaTime * 1;
            pRenderer.material.mainTextureOffset = offset;
        }

        if(mpSelector != null)
        {
            //If slector is not in correct position then we need to move it
            if (mpSelector.gameObject.transform.position.x != selectorPos.x ||
                mpSelector.gameObject.transform.position.y != selectorPos.y)
            {
                Vector3 newPos = mpSelector.gameObject.transform.position;
                // Each frame moves the selector by 7 × deltaTime of the gap that is left, which is
                // an exponential ease. At 60 frames a second that is about 11.7% of the remaining
                // distance per frame. The selector never lands exactly on target, so small moves
                // keep happening while selectorPos stays put.
                newPos.x += (selectorPos.x - newPos.x) * Time.deltaTime * 7;
                newPos.y += (selectorPos.y - newPos.y) * Time.deltaTime * 7;
                mpSelector.gameObject.transform.position = newPos;
            }
        }

        switch (this.meGameState)
        {
            #region Budgeting Phase

            case EGameState.GS_Budget:
                {
                    if (mpCurrentFaction.IsPlayer)
                    {
                        if (Input.GetMouseButtonDown(0))
                        {
                            Ray ray = CUIManager.mpCamera.ScreenPointToRay(Input.mousePosition);
                            RaycastHit hit;
                            // No layer mask is used here, unlike in the target phase. The CRegion
                            // is looked up on the parent of the collider that was hit, so a hit on
                            // anything else gives null and the click is ignored.
                            if(Physics.Raycast(ray, out hit, Mathf.Infinity))
                            {
                                CRegion pRegion = hit.collider.gameObject.transform.parent.GetComponent<CRegion>();
                                if (pRegion != null)
                                {
                                    // Each budget sub-state reads the click in its own way; for
                                    // all of them the selection lives in mpAttackRegion and
                                    // mpDefendRegion.
                                    switch (meBudgetState)
                                    {
                                            #region Redeploy Select
                                        // Redeploy takes a source and a destination among the
                                        // player's own selectable regions. The first click picks
                                        // the source, and a click on one of its connected regions
                                        // picks the destination and opens the Deploy panel.
                                        // Clicking the source again clears both.
                                        case EBudgetState.BS_Redeploy:
                                            {
                                                if (pRegion.mpFaction == mpCurrentFaction && pRegion.RegionSelectable)
                                                {

                                                    //Do not select new region when region inputs are filled
                                                    if (mpAttackRegion != null && mpDefendRegion != null)
                                                    {
                                                        break;
                                                    }

                                                    //Clicking on an attck region the second time deselects it.
                                                    if (mpAttackRegion == pRegion)
                                                    {
                                                        DeleteLines();
                                                        mpAttackRegion.RegionSelected = false;
                                                        AttackRegion = null;

                                                        if (mpDefendRegion != null)
                                                        {
                                                            mpDefendRegion.RegionSelected = false;
                                                            DefendRegion = null;
                                                        }

                                                        CGameManager.mpGame.UIScreen.SetEndPhaseButtonState(true);
                                                        CUIManager.HideOverlay("Deploy", 0.2f);
                                                    }
                                                    else if (mpAttackRegion != null && mpAttackRegion.mpConnectedRegions.IndexOf(pRegion) >= 0)
                                                    {
                                                        if (mpDefendRegion != null)
                                                        {
                                                            mpDefendRegion.RegionSelected = false;
                                                            DefendRegion = null;
                                                        }

                                                        DefendRegion = pRegion;
                                                        mpDefendRegion.RegionSelected = true;
                                                        DeleteLines();
                                                        CreateLines(mpAttackRegion, mpDefendRegion);
                                                        CGameManager.mpGame.UIScreen.SetEndPhaseButtonState(false);
                                                        CUIManager.ShowOverlay("Deploy", 0.2f);
                                                        // The camera moves to the midpoint of the two
                                                        // regions so both are in view.
                                                        CUIManager.TrackCameraToPosition((mpAttackRegion.transform.position.x + mpDefendRegion.transform.position.x) * 0.5f,
                                                                                            (mpAttackRegion.transform.position.y + mpDefendRegion.transform.position.y) * 0.5f);

                                                    }
                                                    else
                                                    {
                                                        // Any other own region replaces the source, and the
                                                        // Deploy panel closes until a new destination is
                                                        // chosen.
                                                        if (mpAttackRegion != null)
                                                        {
                                                            DeleteLines();
                                                            mpAttackRegion.RegionSelected = false;
                                                        }

                                                        CGameManager.mpGame.UIScreen.SetEndPhaseButtonState(true);
                                                        CUIManager.HideOverlay("Deploy", 0.2f);
                                                        AttackRegion = pRegion;
                                                        mpAttackRegion.RegionSelected = true;

                                                        if (mpAttackRegion.mpFaction == mpCurrentFaction)
                                                        {
                                                            GetLines(mpAttackRegion, true);
                                                        }
                                                    }

                                                    // Highlighting follows the selection. When both
                                                    // regions are set, only the pair is highlighted.
                                                    // When only a source is set, the source and its own
                                                    // connected regions are highlighted. Otherwise every
                                                    // own region that has an own connection is
                                                    // highlighted.
                                                    if (mpAttackRegion != null && mpDefendRegion != null)
                                                    {
                                                        List<CRegion> active = new List<CRegion>();
                                                        active.Add(mpAttackRegion);
                                                        active.Add(mpDefendRegion);

                                                        SetActiveRegions(active);
                                                    }
                                                    else if ((mpAttackRegion != null) && (mpAttackRegion.mpFaction == mpCurrentFaction))
                                                    {
                                                        List<CRegion> active = mpAttackRegion.GetOwnRegionConnections();
                                                        active.Add(mpAttackRegion);
                                                        SetActiveRegions(active);
                                                    }
                                                    else
                                                    {
                                                        List<CRegion> active = mpCurrentFaction.GetRegionWithOwnConnections();
                                                        SetActiveRegions(active);
                                                    }
                                                }
                                            }
                                            break;
                                            #endregion

                                            #region Hire Select
                                        // Hire takes one own region. Clicking it selects it and
                                        // opens the Deploy panel; clicking it again deselects it
                                        // and closes the panel.
                                        case EBudgetState.BS_Hire:
                                            {
                                                if (pRegion.mpFaction == mpCurrentFaction)
                                                {
                                                    if (mpAttackRegion == pRegion)
                                                    {
                                                        pRegion.RegionSelected = false;
                                                        AttackRegion = null;

                                                        CGameManager.mpGame.UIScreen.SetEndPhaseButtonState(true);
                                                        CUIManager.HideOverlay("Deploy", 0.2f);
                                                    }
                                                    else
                                                    {
                                                        if (mpAttackRegion != null)
                                                        {
                                                            mpAttackRegion.RegionSelected = false;
                                                        }

                                                        AttackRegion = pRegion;
                                                        mpAttackRegion.RegionSelected = true;

                                                        if (mpAttackRegion.mpFaction == mpCurrentFaction)
                                                        {
                                                            CGameManager.mpGame.UIScreen.SetEndPhaseButtonState(false);
                                                            CDeployPanel dep = (CDeployPanel)CUIManager.GetOverlayScript("Deploy");
                                                            // Button states are refreshed for the new region
                                                            // before the panel is shown.
                                                            dep.UpdateButtonStates();
                                                            CUIManager.ShowOverlay("Deploy", 0.2f);
                                                        }
                                                        else
                                                        {
                                                            CGameManager.mpGame.UIScreen.SetEndPhaseButtonState(true);
                                                            CUIManager.HideOverlay("Deploy", 0.2f);
                                                        }
                                                    }
                                                }
                                            }
                                            break;
                                            #endregion

                                            #region Intel Report
                                        // Intel takes one region with RegionFOW set, or clears the
                                        // current pick. The confirm button is enabled only if cash
                                        // covers IntelCost, and the money display previews what
                                        // would be left. With cash 300 and a cost of 120 it shows
                                        // 180, while a cost of 400 disables confirm.
                                        case EBudgetState.BS_Intel:
                                            {
                                                if (mpAttackRegion == pRegion)
                                                {
                                                    mpAttackRegion.RegionSelected = false;
                                                    AttackRegion = null;

                                                    CGameManager.mpGame.UIScreen.SetEndPhaseButtonState(true);
                                                    CUIManager.HideOverlay("Confirm", 0.2f);
                                                    CUIManager.GetOverlay("ActionInfo").GetComponent<CActionInfoPanel>().SetCost(0);
                                                    pUIScreen.SetMoney(FactionCash, false);
                                                }
                                                else if (pRegion.RegionFOW)
                                                {
                                                    if (mpAttackRegion != null)
                                                    {
                                                        mpAttackRegion.RegionSelected = false;
                                                    }

                                                    AttackRegion = pRegion;
                                                    mpAttackRegion.RegionSelected = true;
                                                    int intelCost = mpStats.IntelCost;

                                                    CGameManager.mpGame.UIScreen.SetEndPhaseButtonState(false);
                                                    CUIManager.ShowOverlay("Confirm", 0.2f);
                                                    CConfirmPanel pConfirm = (CConfirmPanel)CUIManager.GetOverlayScript("Confirm");

                                                    if (FactionCash - intelCost < 0)
                                                    {
                                                        pConfirm.SetConfirmButtonState(false);
                                                    }
                                                    else
                                                    {
                                                        pConfirm.SetConfirmButtonState(true);
                                                    }

                                                    CUIManager.GetOverlay("ActionInfo").GetComponent<CActionInfoPanel>().SetCost(intelCost);
                                                    pUIScreen.SetMoney(FactionCash - intelCost, true);
                                                }
                                            }
                                            break;
                                            #endregion

                                        // With no sub-state, a click simply toggles the selected
                                        // region, whoever owns it.
                                        default:
                                            {
                                                if (mpAttackRegion == pRegion)
                                                {
                                                    mpAttackRegion.RegionSelected = false;
                                                    AttackRegion = null;
                                                }
                                                else
                                                {
                                                    if (mpAttackRegion != null)
                                                    {
                                                        mpAttackRegion.RegionSelected = false;
                                                    }

                                                    AttackRegion = pRegion;
                                                    mpAttackRegion.RegionSelected = true;
                                                }
                                            }
                                            break;

                                    }
                                }
                            }
                            else
                            {
                                // A click that hits no collider at all leaves the current budget
                                // sub-state. A hit on something that is not a region does nothing.
                                ChangeBudgetState(EBudgetState.BS_None);
                            }
                        }
                    }
                    else
                    {
                        //AI skips budgeting phase for now as AI acts were not being displayed
                        ChangeGameState(EGameState.GS_Target);
                    }
                }
                break;

            #endregion

            #region Target Phase
            case EGameState.GS_Target:
                {
                    // Any click fades ActionInfo out over one second, on any faction's turn.
                    if (Input.GetMouseButtonDown(0))
                    {
                        CUIManager.HideOverlay("ActionInfo", 1.0f);
                    }

                    if (mpCurrentFaction.IsPlayer)
                    {
                        if (Input.GetMouseButtonDown(0))
                        {
                            Ray ray = CUIManager.mpCamera.ScreenPointToRay(Input.mousePosition);
                            RaycastHit hit;
                            // The mask 1 << 15 limits hits to layer 15.
                            if (Physics.Raycast(ray, out hit, Mathf.Infinity, 1 << 15))
                            {
                                CRegion pRegion = hit.collider.gameObject.transform.parent.GetComponent<CRegion>();
                                if (pRegion != null)
                                {
                                    // An own selectable region toggles the source and draws its
                                    // routes with GetLines. Picking a new source removes the old
                                    // lines first.
                                    if (pRegion.mpFaction == mpCurrentFaction && pRegion.RegionSelectable)
                                    {
                                        if (mpAttackRegion == pRegion)
                                        {
                                            DeleteLines();
                                            mpAttackRegion.RegionSelected = false;
                                            AttackRegion = null;
                                        }
                                        else
                                        {
                                            if (mpAttackRegion != null)
                                            {
                                                DeleteLines();
                                                mpAttackRegion.RegionSelected = false;
                                            }

                                            AttackRegion = pRegion;
                                            mpAttackRegion.RegionSelected = true;
                                            GetLines(mpAttackRegion, false);
                                        }
                                    }
                                    else if (mpAttackRegion != null && pRegion.mpFaction != mpCurrentFaction &&
                                        mpAttackRegion.mpConnectedRegions.IndexOf(pRegion) >= 0)
                                    {
                                        DefendRegion = pRegion;
                                        mpDefendRegion.RegionSelected = true;
                                        mfCountdown = 1.0f;
                                        DeleteLines();
                                        CreateLines(mpAttackRegion, mpDefendRegion);

                                        CUIManager.ShowOverlay("Attack", 0.2f);
                                        pUIScreen.SetEndPhaseButtonState(false);
                                        // The cost rises with the square of mnAttacks. With an
                                        // AttackCost of 50, 0 attacks cost 0, 1 costs 50, 2 cost
                                        // 200 and 3 cost 450. Confirm is enabled only when cash
                                        // covers the cost.
                                        int attackCost = (int)(mpStats.AttackCost * Mathf.Pow((float)mnAttacks, 2));

                                        if (FactionCash >= attackCost)
                                        {
                                            CUIManager.GetOverlay("Attack").GetComponent<CAttackPanel>().SetConfirmButtonState(true);
                                        }
                                        else
                                        {
                                            CUIManager.GetOverlay("Attack").GetComponent<CAttackPanel>().SetConfirmButtonState(false);
                                        }

                                        CUIManager.GetOverlay("Attack").GetComponent<CAttackPanel>().SetAttackCost(attackCost);

                                        this.ChangeGameState(EGameState.GS_Confirm);
                                        CUIManager.TrackCameraToPosition( (mpAttackRegion.transform.position.x + mpDefendRegion.transform.position.x) * 0.5f,
                                                                            (mpAttackRegion.transform.position.y + mpDefendRegion.transform.position.y) * 0.5f);
                                    }

                                    // Highlighting shows the pair when both are set. Otherwise it
                                    // shows the source and its enemy neighbours, or, with no
                                    // source, the player's regions returned by
                                    // GetRegionWithEnemyConnections.
                                    if (mpAttackRegion != null && mpDefendRegion != null)
                                    {
                                        List<CRegion> active = new List<CRegion>();
                                        active.Add(mpAttackRegion);
                                        active.Add(mpDefendRegion);

                                        SetActiveRegions(active);
                                    }
                                    else if (mpAttackRegion != null)
                                    {
                                        List<CRegion> active = mpAttackRegion.GetEnemyRegionConnections();
                                        active.Add(mpAttackRegion);
                                        SetActiveRegions(active);
                                    }
                                    else
                                    { 
                                        List<CRegion> active = mpCurrentFaction.GetRegionWithEnemyConnections(1);
                                        SetActiveRegions(active);
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // On an AI turn, only regions with more than one troop may attack. This
                        // matches the check after a battle, which captures only when the attacker
                        // still has more than one troop.
                        List<CRegion> pAttackable = new List<CRegion>();

                        foreach (CRegion pRegion in mpCurrentFaction.mlFactionRegions)
                        {
                            if (pRegion.mnTroops > 1)
                            {
                                pAttackable.Add(pRegion);
                            }
                        }

                        float fMaxRatio = 0.0f;
                        CRegion pAttack = null;
                        CRegion pDefend = null;

                        // The AI picks the pair with the highest own-to-enemy troop ratio. For
                        // example, 6 against 2 (3.0) beats 4 against 2 (2.0). Because the
                        // comparison is strict, the first pair found wins a tie. A defender with 0
                        // troops gives an infinite ratio, which wins outright.
                        foreach (CRegion pRegion in pAttackable)
                        {
                            foreach (CRegion pConRegion in pRegion.mpConnectedRegions)
                            {
                                if (pRegion.mpFaction.meFaction != pConRegion.mpFaction.meFaction)
                                {
                                    float fCurrent = (float)pRegion.mnTroops / (float)pConRegion.mnTroops;

                                    if (fCurrent > fMaxRatio)
                                    {
                                        fMaxRatio = fCurrent;
                                        pAttack = pRegion;
                                        pDefend = pConRegion;
                                    }
                                }
                            }
                        }

                        // When no pair exists, both are set to null, the setters hide the
                        // overlays, and GS_Attack hands the turn to the next faction.
                        AttackRegion = pAttack;
                        DefendRegion = pDefend;

                        if (mpAttackRegion != null && mpDefendRegion != null)
                        {
                            mpAttackRegion.RegionSelected = true;
                            mpDefendRegion.RegionSelected = true;
                            CreateLines(mpAttackRegion, mpDefendRegion);

                            if (mpAttackRegion != null && mpDefendRegion != null)
                            {
                                List<CRegion> active = new List<CRegion>();
                                active.Add(mpAttackRegion);
                                active.Add(mpDefendRegion);

                                SetActiveRegions(active);
                            }

                            // The AI sets a 4-second countdown, whereas the player's pick sets 1
                            // second.
                            mfCountdown = 4.0f;
                        }

                        ChangeGameState(EGameState.GS_Attack);
                    }

                    break;
                }
            #endregion

            #region Confirm Phase

            case EGameState.GS_Confirm:
                {

                }
                break;

            #endregion

            #region Attack Phase
            case EGameState.GS_Attack:
                {

                    // With no attack pair, the turn simply passes on.
                    if ((mpAttackRegion == null) || (mpDefendRegion == null))
                    {
                        NextFaction();
                    }
                    else
                    {
                        // The battle handler is stepped every frame until it reports the battle
                        // resolved.
                        if (mpBattleHandler.IsBattleResolved == false)
                        {
                            mpBattleHandler.Update(this);
                        }
                        else
                        {
                            // Once the battle is resolved, an attacker left with more than one
                            // troop takes the region. The defended region is set to 1 troop, one
                            // troop is taken from the attacker, and the owner changes; with 4
                            // left, the captured region gets 1 and the attacker keeps 3. Otherwise
                            // play returns to target selection.
                            if (mpAttackRegion.mnTroops > 1)
                            {
                                mpDefendRegion.SetTroops(1);
                                mpAttackRegion.RemoveTroops(1);
                                // Both factions are read before SetNewFaction changes the defended
                                // region's owner.
                                CFaction attacker = mpAttackRegion.mpFaction;
                                CFaction defender = mpDefendRegion.mpFaction;
                                mpDefendRegion.SetNewFaction(mpAttackRegion.mpFaction);

                                // The defender has just lost its last region.
                                if (defender.mlFactionRegions.Count == 0)
                                {

                                    // The player losing their last region ends the game as a loss.
                                    if (defender.IsPlayer == true)
                                    {
                                        CGameManager.ExitGame();
                                        CUIManager.SetActiveScreen("GameOver", 0.0f, 0.0f, false, true);
                                        CUIManager.GetScreen("GameOver").GetComponent<CGameOverScreen>().SetStoryEndgame(false);
                                        return;
                                    }
                                    else
                                    {
                                        //Story Complete
                                        if (attacker.mlFactionRegions.Count == mlRegions.Count)
                                        {
                                            // Winning needs the attacker to hold every region in
                                            // mlRegions. The win is also stored in PlayerPrefs
                                            // under "storyComplete".
                                            CGameManager.ExitGame();
                                            CUIManager.SetActiveScreen("GameOver", 0.0f, 0.0f, false, false);
                                            CUIManager.GetScreen("GameOver").GetComponent<CGameOverScreen>().SetStoryEndgame(true);
                                            PlayerPrefs.SetInt( "storyComplete", 1);

                                            CGameManager.mbStoryComplete = true;
                                            return;
                                        }
                                        else
                                        {
                                            // A beaten cartel leaves the turn order but stays in
                                            // mlFactions.
                                            mlActiveFactions.Remove(defender);
                                        }
                                    }
                                }



                                // After a capture, GS_Deploy lets the player move troops between
                                // the two regions for free through DeployAdd and DeployRemove,
                                // until DeployConfirm returns to GS_Target.
                                ChangeGameState(EGameState.GS_Deploy);
                            }
                            else
                            {
                                ChangeGameState(EGameState.GS_Target);
                            }
                            break;
                        }
                    }
                }
                break;
            #endregion

            #region Deploy Phase

            case EGameState.GS_Deploy:
                {
                }
                break;
            #endregion

            // Both intro phases count mfCountdown down. Half a second before it ends, the
            // PhaseInfo overlay fades out. When the countdown runs out, an attack intro goes to
            // target selection. A support intro goes to the budget report for the player after
            // turn 1, to the event for the player on turns 0 and 1, or straight to budgeting for
            // the AI.
            case EGameState.GS_SupportIntro:
            case EGameState.GS_AttackIntro:
                {
                    mfCountdown -= Time.deltaTime;
                    if (mfCountdown < 0)
                    {
                        if (this.meGameState == EGameState.GS_SupportIntro)
                        {
                            if (mpCurrentFaction.IsPlayer)
                            {
                                if (mnTurn > 1)
                                {
                                    ChangeGameState(EGameState.GS_BudgetReport);
                                }
                                else
                                {
                                    ChangeGameState(EGameState.GS_Event);
                                }
                            }
                            else
                            {
                                ChangeGameState(EGameState.GS_Budget);
                            }
                        }
                        else
                        {
                            ChangeGameState(EGameState.GS_Target);
                        }
                    }
                    else if (CUIManager.IsActiveOverlay("PhaseInfo") && mfCountdown < 0.5f)
                    {
                        CUIManager.HideOverlay("PhaseInfo", 0.5f);
                    }
                }
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// The hire price is HireCost, multiplied by the region's bonus amount when the selected attack
    /// region has the unit-cost bonus, then truncated to int; HireCost 100 with a bonus of 2 gives
    /// 200. The price is read from AttackRegion, not from pRegion, so a region must be selected.
    /// The test is against mnMoneyTemp, the previewed balance, not the faction's cash.
    /// </summary>
    public override bool CanRegionTroopAdd(CRegion pRegion)
    {
        int hire = (int)(mpStats.HireCost * (this.AttackRegion.meBonusRegion == ERegionBonus.RB_UnitCost ? this.AttackRegion.mnBonusAmount : 1));

        if (pRegion != null && mnMoneyTemp >= hire)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Uses the same price check as CanRegionTroopAdd. A region is added to mlDeployRegions only
    /// once, guarded by RegionDeploying, before its temporary troop is added. DeployAdd updates the
    /// money preview itself.
    /// </summary>
    public override bool RegionTroopAdd(CRegion pRegion)
    {
        int hire = (int)(mpStats.HireCost * (this.AttackRegion.meBonusRegion == ERegionBonus.RB_UnitCost ? this.AttackRegion.mnBonusAmount : 1));

        if (pRegion != null && mnMoneyTemp >= hire)
        {
            if (pRegion.RegionDeploying == false)
            {
                mlDeployRegions.Add(pRegion);
                pRegion.StartTroopDeployment();
            }

            pRegion.AddTempTroop();

            return true;
        }

        return false;
    }

    /// <summary>
    /// Both troop removal methods defer to the region and return false for null.
    /// </summary>
    public override bool CanRegionTroopRemove(CRegion pRegion)
    {
        if (pRegion != null && pRegion.CanRemoveTempTroop())
        {
            return true;
        }

        return false;
    }

    public override bool RegionTroopRemove(CRegion pRegion)
    {
        if (pRegion != null && pRegion.RemoveTempTroop())
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Checks an exchange without carrying it out. A charge applies only when the move takes the
    /// destination's temporary count further from 0: going from 0 to 1 costs RedeployCost, while
    /// going from −2 to −1 is free. The source must then be able to give up a temporary troop.
    /// </summary>
    public override bool RegionTroopExchanceTest(CRegion pFrom, CRegion pTo, bool costsResources = true)
    {
        if (pFrom == null || pTo == null)
        {
            return false;
        }

        if (costsResources)
        {
            if (Mathf.Abs(pTo.mnTroopsTemp + 1) > Mathf.Abs(pTo.mnTroopsTemp))
            {
                if (mnMoneyTemp < mpStats.RedeployCost)
                {
                    return false;
                }
            }
        }

        if (pFrom.CanRemoveTempTroop(false))
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Runs the same checks as RegionTroopExchanceTest, then registers each of the two regions for
    /// deployment once and moves one temporary troop from pFrom to pTo. Money is not changed here.
    /// </summary>
    public override bool RegionTroopExchance(CRegion pFrom, CRegion pTo, bool costsResources = true)
    {
        if (pFrom == null || pTo == null)
        {
            return false;
        }

        if (costsResources)
        {
            if (Mathf.Abs(pTo.mnTroopsTemp + 1) > Mathf.Abs(pTo.mnTroopsTemp))
            {
                if (mnMoneyTemp < mpStats.RedeployCost)
                {
                    return false;
                }
            }
        }

        if (pFrom.CanRemoveTempTroop(false))
        {
            if (pFrom.RegionDeploying == false)
            {
                mlDeployRegions.Add(pFrom);
                pFrom.StartTroopDeployment();
            }

            if (pTo.RegionDeploying == false)
            {
                mlDeployRegions.Add(pTo);
                pTo.StartTroopDeployment();
            }

            pFrom.RemoveTempTroop(false);
            pTo.AddTempTroop();
                
            return true;
        }

        return false;
    }

    /// <summary>
    /// Add moves a troop from the attack region to the defend region. GS_Deploy is checked before
    /// the budget sub-state, so after a capture moves are free whatever sub-state is still set.
    /// Affairs allows another step while corruption after the pending steps stays above 0 and cash
    /// covers AffairsCost × (steps + 1). With corruption 30, AffairsCorruption 10 and 2 steps
    /// pending, 30 − 20 = 10 &gt; 0 passes.
    /// </summary>
    public override bool CanDeployAdd()
    {
        if (meGameState == EGameState.GS_Deploy)
        {
            if (mpAttackRegion != null && mpDefendRegion != null && RegionTroopExchanceTest(mpAttackRegion, mpDefendRegion, false))
            {
                return true;
            }
        }
        else if (meBudgetState == EBudgetState.BS_Affairs)
        {
            if (mnCorruption - mnTroopChange * mpStats.AffairsCorruption > 0)
            {
                int cost = mpStats.AffairsCost * (mnTroopChange + 1);
                if (FactionCash >= cost)
                {
                    return true;
                }
            }
        }
        else if (meBudgetState == EBudgetState.BS_Hire)
        {
            if (mpAttackRegion != null && CanRegionTroopAdd(mpAttackRegion))
            {
                return true;
            }
        }
        else
        {
            if (mpAttackRegion != null && mpDefendRegion != null && RegionTroopExchanceTest(mpAttackRegion, mpDefendRegion, true))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Applies one step of whatever CanDeployAdd tests and mirrors it on the display. In Affairs, n
    /// steps cost AffairsCost × n. With AffairsCost 50, AffairsCorruption 10 and corruption 25, the
    /// first step costs 50 with corruption shown as 15 and the second costs 100 showing 5. The
    /// third costs 150 showing 0 instead of −5, and a fourth is refused because 25 − 30 is not
    /// above 0.
    /// </summary>
    public override void DeployAdd()
    {
        if (meGameState == EGameState.GS_Deploy)
        {
            RegionTroopExchance(mpAttackRegion, mpDefendRegion, false); 
        }
        else if (meBudgetState == EBudgetState.BS_Affairs)
        {
            if (mnCorruption - mnTroopChange * mpStats.AffairsCorruption > 0)
            {
                int cost = mpStats.AffairsCost * (mnTroopChange + 1);
                int previewCorruption = mnCorruption - (mnTroopChange + 1) * mpStats.AffairsCorruption;
                if (FactionCash - cost >= 0)
                {
                    mnTroopChange++;
                    mnMoneyTemp = FactionCash - cost;
                    pUIScreen.SetMoney(mnMoneyTemp, mnTroopChange != 0);
                    pUIScreen.SetCorruption(previewCorruption > 0 ? previewCorruption : 0, mnTroopChange != 0);

                    CUIManager.GetOverlay("ActionInfo").GetComponent<CActionInfoPanel>().SetCost(cost);
                }
            }
        }
        else if (meBudgetState == EBudgetState.BS_Hire)
        {
            // In Hire, the preview balance is cash minus price × troops hired, and ActionInfo
            // shows the difference.
            if (RegionTroopAdd(mpAttackRegion) == true)
            {
                mnTroopChange++;
                int hire = (int)(mpStats.HireCost * (this.AttackRegion.meBonusRegion == ERegionBonus.RB_UnitCost ? this.AttackRegion.mnBonusAmount : 1));
                mnMoneyTemp = FactionCash - hire * mnTroopChange;
                pUIScreen.SetMoney(mnMoneyTemp, mnTroopChange != 0);

                CUIManager.GetOverlay("ActionInfo").GetComponent<CActionInfoPanel>().SetCost(FactionCash - mnMoneyTemp);
            }
        }
        else
        {
            // In Redeploy, the charged count is rebuilt as the sum of the positive temporary
            // counts over all deploy regions, each costing RedeployCost. If region A's temporary
            // count is −2 and region B's is +2, then 2 are charged; once B is back at +1, only 1
            // is charged.
            if (RegionTroopExchance(mpAttackRegion, mpDefendRegion, true) == true)
            {
                mnTroopChange = 0;

                foreach (CRegion next in mlDeployRegions)
                {
                    mnTroopChange += (next.mnTroopsTemp > 0 ? next.mnTroopsTemp : 0);
                }

                mnMoneyTemp = FactionCash - mpStats.RedeployCost * mnTroopChange;
                pUIScreen.SetMoney(mnMoneyTemp, mnTroopChange != 0);
                CUIManager.GetOverlay("ActionInfo").GetComponent<CActionInfoPanel>().SetCost(FactionCash - mnMoneyTemp);
            }
        }
    }

    /// <summary>
    /// Mirrors CanDeployAdd. The exchange runs from the defend region back to the attack region,
    /// and Affairs only needs a pending step to undo.
    /// </summary>
    public override bool CanDeployRemove()
    {

        if (meGameState == EGameState.GS_Deploy)
        {
            if (mpAttackRegion != null && mpDefendRegion != null && RegionTroopExchanceTest(mpDefendRegion, mpAttackRegion, false))
            {
                return true;
            }
        }
        else if (meBudgetState == EBudgetState.BS_Affairs)
        {
            if (mnTroopChange > 0)
            {
                return true;
            }
        }
        else if (meBudgetState == EBudgetState.BS_Hire)
        {
            if (mpAttackRegion != null && CanRegionTroopRemove(mpAttackRegion))
            {
                return true;
            }
        }
        else
        {
            if (mpAttackRegion != null && mpDefendRegion != null && RegionTroopExchanceTest(mpDefendRegion, mpAttackRegion, true))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Undoes one step of DeployAdd. In Affairs, as long as mnCorruption is unchanged, the
    /// corruption preview after a step back stays above 0. This holds because DeployAdd only
    /// allowed that step while corruption − steps × AffairsCorruption was above 0.
    /// </summary>
    public override void DeployRemove()
    {
        GameStats pMpStats = CGame.mpStats;

        if (meGameState == EGameState.GS_Deploy)
        {
            RegionTroopExchance(mpDefendRegion, mpAttackRegion, false); 
        }
        else if (meBudgetState == EBudgetState.BS_Affairs)
        {
            if (mnTroopChange > 0)
            {
                mnTroopChange--;
                int cost = pMpStats.AffairsCost * mnTroopChange;
                int previewCorruption = mnCorruption - mnTroopChange * pMpStats.AffairsCorruption;
                mnMoneyTemp = FactionCash - cost;
                pUIScreen.SetMoney(mnMoneyTemp, mnTroopChange != 0);
                pUIScreen.SetCorruption(previewCorruption, mnTroopChange != 0);
                CUIManager.GetOverlay("ActionInfo").GetComponent<CActionInfoPanel>().SetCost(cost);
            }
        }
        else if (meBudgetState == EBudgetState.BS_Hire)
        {
            if (RegionTroopRemove(mpAttackRegion) == true)
            {
                mnTroopChange--;
                int hire = (int)(pMpStats.HireCost * (this.AttackRegion.meBonusRegion == ERegionBonus.RB_UnitCost ? this.AttackRegion.mnBonusAmount : 1));
                mnMoneyTemp = FactionCash - hire * mnTroopChange;
                pUIScreen.SetMoney(mnMoneyTemp, mnTroopChange != 0);

                CUIManager.GetOverlay("ActionInfo").GetComponent<CActionInfoPanel>().SetCost(FactionCash - mnMoneyTemp);
            }
        }
        else
        {
            if (RegionTroopExchance(mpDefendRegion, mpAttackRegion, true) == true)
            {
                mnTroopChange = 0;

                foreach (CRegion next in mlDeployRegions)
                {
                    mnTroopChange += (next.mnTroopsTemp > 0 ? next.mnTroopsTemp : 0);
                }

                mnMoneyTemp = FactionCash - pMpStats.RedeployCost * mnTroopChange;
                pUIScreen.SetMoney(mnMoneyTemp, mnTroopChange != 0);
                CUIManager.GetOverlay("ActionInfo").GetComponent<CActionInfoPanel>().SetCost(FactionCash - mnMoneyTemp);
            }
        }
    }

    /// <summary>
    /// Commits the preview. Otherwise every deploy region applies its temporary troops, the
    /// selection is cleared and all regions are highlighted. After a capture, play returns to
    /// GS_Target without any charge; during budgeting, the faction's cash becomes the previewed
    /// mnMoneyTemp.
    /// </summary>
    public override void DeployConfirm()
    {
        GameStats pMpStats = CGame.mpStats;

        if (meBudgetState == EBudgetState.BS_Affairs)
        {
            // Affairs charges AffairsCost and removes AffairsCorruption for each step, so 3 steps
            // at AffairsCost 50 take 150. Corruption is then floored at 0, and mbCorruptionAlter
            // is set.
            FactionCash -= mnTroopChange * pMpStats.AffairsCost;
            mnCorruption -= mnTroopChange * pMpStats.AffairsCorruption;
            mnTroopChange = 0;

            if (mnCorruption < 0) mnCorruption = 0;

            pUIScreen.SetCorruption(mnCorruption, false);
            pUIScreen.PlayCorruptionAnimation();

            mbCorruptionAlter = true;
        }
        else
        {

            mnTroopChange = 0;

            foreach (CRegion next in mlDeployRegions)
            {
                next.ApplyTempTroop();
            }

            mlDeployRegions.Clear();

            ClearSelection();
            SetActiveRegions(mlRegions);

            CUIManager.GetOverlay("ActionInfo").GetComponent<CActionInfoPanel>().SetCost(0);

            if (meGameState == EGameState.GS_Deploy)
            {
                ChangeGameState(EGameState.GS_Target);
            }
            else
            {
                FactionCash = mnMoneyTemp;
            }
        }
    }

    /// <summary>
    /// Throws away every pending temporary troop and restores the player's money display.
    /// mnTroopChange and mnMoneyTemp are left as they are; the Redeploy and Hire setups in
    /// ChangeBudgetState reset them.
    /// </summary>
    public override void DeployCancel()
    {
        CGameManager.mpGame.UIScreen.SetEndPhaseButtonState(true);
        CUIManager.HideOverlay("Deploy", 0.2f);

        foreach (CRegion next in mlDeployRegions)
        {
            next.CancelTroopDeployment();
        }

        if (mpCurrentFaction.IsPlayer)
        {
            pUIScreen.SetMoney(FactionCash, false);
        }

        mlDeployRegions.Clear();

        CUIManager.GetOverlay("ActionInfo").GetComponent<CActionInfoPanel>().SetCost(0);
    }

    /// <summary>
    /// Adds a random cash reward to the current faction, updates the money display and returns the
    /// amount.
    /// </summary>
    public override int AttackRewardCash()
    {
        // The reward is drawn from the difficulty's range and rounded down to a multiple of 10:
        // 347 becomes 34.7, then 34, then 340.
        int ret = (int)(NGUITools.RandomRange(mpDifficulty.AttackRewardMin, mpDifficulty.AttackRewardMax) * 0.1f) * 10;

        this.CurrentFaction.ChangeCash(ret);
        this.UIScreen.SetMoney(this.CurrentFaction.mnCash, false);

        pUIScreen.PlayMoneyAnimation();

        return ret;
    }

    #region State Handlers

    /// <summary>
    /// Switches the budget sub-state: it cleans up the old one, then sets up the new one and its
    /// info text. Choosing the active sub-state again turns it off, so choosing Hire while in Hire
    /// gives BS_None.
    /// </summary>
    public override void ChangeBudgetState(EBudgetState newState)
    {
        if (meBudgetState == newState && meBudgetState != EBudgetState.BS_None)
        {
            //Don't restart state if it's the same type and was already in a state
            ChangeBudgetState(EBudgetState.BS_None);
            return;
        }

        string sTitle = string.Empty;
        string sInfo = string.Empty;
        GameStats pMpStats = CGame.mpStats;

        #region Cleanup Previous State
        // Each old sub-state undoes its own preview. Redeploy and Hire cancel pending troops,
        // while Affairs and Intel restore the money display (and, for Affairs, corruption) and
        // close their panels.
        switch (meBudgetState)
        {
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
        #endregion

        this.meBudgetState = newState;

        if (meBudgetState == EBudgetState.BS_None)
        {
            CUIManager.HideOverlay("ActionInfo", 0.2f);
        }
        else
        {
            CUIManager.ShowOverlay("ActionInfo", 0.2f);
        }

        switch (this.meBudgetState)
        {

            #region Redeploy Setup
            // Redeploy starts a new preview from the current cash. An own selected region stays as
            // the source with its routes drawn; any other selection is dropped.
            case EBudgetState.BS_Redeploy:
                {
                    sTitle = pMpStats.RedeployTitle;
                    sInfo = pMpStats.RedeployText;

                    this.mnTroopChange = 0;
                    this.mnMoneyTemp = FactionCash;

                    if (mpAttackRegion != null)
                    {
                        if (mpAttackRegion.mpFaction == mpCurrentFaction)
                        {
                            List<CRegion> active = mpAttackRegion.GetOwnRegionConnections();
                            active.Add(mpAttackRegion);
                            SetActiveRegions(active);
                            GetLines(mpAttackRegion, true);
                        }
                        else
                        {
                            mpAttackRegion.RegionSelected = false;
                            AttackRegion = null;
                        }
                    }
                    else
                    {
                        List<CRegion> active = mpCurrentFaction.GetRegionWithOwnConnections();
                        SetActiveRegions(active);
                    }

                    CUIManager.GetOverlay("ActionInfo").GetComponent<CActionInfoPanel>().SetCost(0);
                }
                break;
            #endregion

            #region Hire Setup
            // Hire keeps an own selection with the Deploy panel open, drops any other selection,
            // and highlights all of the faction's regions.
            case EBudgetState.BS_Hire:
                {
                    sTitle = pMpStats.HireTitle;
                    sInfo = pMpStats.HireText;

                    this.mnTroopChange = 0;
                    this.mnMoneyTemp = FactionCash;

                    if (mpAttackRegion != null)
                    {
                        if (mpAttackRegion.mpFaction == mpCurrentFaction)
                        {
                            CGameManager.mpGame.UIScreen.SetEndPhaseButtonState(false);
                            CUIManager.ShowOverlay("Deploy", 0.2f);
                        }
                        else
                        {
                            CGameManager.mpGame.UIScreen.SetEndPhaseButtonState(true);
                            CUIManager.HideOverlay("Deploy", 0.2f);
                        }
                    }

                    if (mpAttackRegion != null && mpAttackRegion.mpFaction != mpCurrentFaction)
                    {
                        mpAttackRegion.RegionSelected = false;
                        AttackRegion = null;
                    }

                    SetActiveRegions(mpCurrentFaction.mlFactionRegions);

                    CUIManager.GetOverlay("ActionInfo").GetComponent<CActionInfoPanel>().SetCost(0);
                }
                break;
            #endregion

            #region Affairs Setup
            // Affairs uses no map selection: nothing is highlighted, and the Deploy panel's
            // buttons step the spending.
            case EBudgetState.BS_Affairs:
                {
                    SetActiveRegions(null);

                    this.mnTroopChange = 0;
                    sTitle = pMpStats.AffairsTitle;
                    sInfo = pMpStats.AffairsText;

                    if (mpAttackRegion != null)
                    {
                        mpAttackRegion.RegionSelected = false;
                        AttackRegion = null;
                    }

                    CGameManager.mpGame.UIScreen.SetEndPhaseButtonState(false);
                    CUIManager.ShowOverlay("Deploy", 0.2f);

                    CUIManager.GetOverlay("ActionInfo").GetComponent<CActionInfoPanel>().SetCost(0);
                }
                break;
            #endregion

            #region Intel Setup
            // Intel shows the confirm panel only when the kept selection is an enemy region with
            // RegionFOW. A selection without RegionFOW is dropped, and only RegionFOW regions are
            // highlighted.
            case EBudgetState.BS_Intel:
                {
                    sTitle = pMpStats.IntelTitle;
                    sInfo = pMpStats.IntelText;

                    if (mpAttackRegion != null && mpAttackRegion.mpFaction != mpCurrentFaction && mpAttackRegion.RegionFOW)
                    {
                        CGameManager.mpGame.UIScreen.SetEndPhaseButtonState(false);
                        CUIManager.ShowOverlay("Confirm", 0.2f);
                        CUIManager.GetOverlay("ActionInfo").GetComponent<CActionInfoPanel>().SetCost(CGame.mpStats.IntelCost);
                    }
                    else
                    {
                        CGameManager.mpGame.UIScreen.SetEndPhaseButtonState(true);
                        CUIManager.HideOverlay("Confirm", 0.2f);
                        CUIManager.GetOverlay("ActionInfo").GetComponent<CActionInfoPanel>().SetCost(0);
                    }

                    if (mpAttackRegion != null && !mpAttackRegion.RegionFOW)
                    {
                        mpAttackRegion.RegionSelected = false;
                        AttackRegion = null;
                    }

                    List<CRegion> active = this.mlRegions.FindAll(delegate(CRegion r) { return r.RegionFOW; });
                    SetActiveRegions(active);
                }
                break;
            #endregion

            // BS_None clears the selection and highlights every region.
            default:
                {
                    ClearSelection();
                    SetActiveRegions(mlRegions);
                }
                break;
        }

        if (meBudgetState != EBudgetState.BS_None)
        {
            CUIManager.GetOverlay("ActionInfo").GetComponent<CActionInfoPanel>().SetInfoText(sTitle, sInfo);
        }
    }
    #endregion

    /// <summary>
    /// Searches the active factions only, returning null for a type that is inactive or absent.
    /// </summary>
    private CFaction GetFactionFromType(EFaction eFaction)
    {
        for (int i = 0; i < mlActiveFactions.Count; i++)
        {
            if (mlActiveFactions[i].meFaction == eFaction)
            {
                return mlActiveFactions[i];
            }
        }

        return null;
    }

    /// <summary>
    /// Makes a faction with its three colours. Its starting regions are every scene region already
    /// tagged with this faction type, and its cash starts at 0. The faction goes into mlFactions
    /// and into either the active or the inactive list.
    /// </summary>
    protected CFaction CreateFaction(EFaction eFaction, bool isPlayer, bool isActive)
    {
        CFaction faction = new CFaction(eFaction, isPlayer, 
                                    CGameManager.GetFactionColourNormal(eFaction), CGameManager.GetFactionColourHighlight(eFaction), CGameManager.GetFactionColourInactive(eFaction));

        List<CRegion> regionList = new List<CRegion>((CRegion[])Object.FindObjectsOfType(typeof(CRegion)));
        regionList = regionList.FindAll(delegate(CRegion r) { return r.mpFaction != null && r.mpFaction.meFaction == eFaction; });

        faction.SetFactionRegions(regionList);
        faction.SetCash(0);

        if (isActive)
        {
            mlActiveFactions.Add(faction);
        }
        else
        {
            mlDeactiveFactions.Add(faction);
        }

        mlFactions.Add(faction);

        return faction;
    }

    /// <summary>
    /// Picks targets for each effect of an event. "Police" adds the current faction, "Cartel" a
    /// random active faction from index 1 up, and "Random" any active faction; other values add
    /// nothing. Region targets always come from the first mission faction, even for later effects.
    /// "Random" takes one of its regions, "All" takes all of them, or every map region when there
    /// is no faction.
    /// </summary>
    protected void AddEventTargets(GameEvent pEvent)
    {
        foreach (GameEffect pEffect in pEvent.Effects)
        {
            #region Faction Targeting
            switch (pEffect.Faction)
            {
                case "Police":
                    {
                        mlMissionFactions.Add(mpCurrentFaction);
                    }
                    break;
                case "Cartel":
                    {
                        // Starting at index 1 skips the police faction at index 0.
                        mlMissionFactions.Add(mlActiveFactions[NGUITools.RandomRange(1, mlActiveFactions.Count - 1)]);
                    }
                    break;
                case "Random":
                    {
                        mlMissionFactions.Add(mlActiveFactions[NGUITools.RandomRange(0, mlActiveFactions.Count - 1)]);
                    }
                    break;
            }
            #endregion

            #region Region Targeting
            CFaction pFaction = mlMissionFactions.Count > 0 ? mlMissionFactions[0] : null;

            switch (pEffect.Region)
            {
                case "Random":
                    {
                        //Region random.
                        if (pFaction != null)
                        {
                            mlMissionRegions.Add(pFaction.mlFactionRegions[NGUITools.RandomRange(0, pFaction.mlFactionRegions.Count - 1)]);
                        }
                    }
                    break;
                case "All":
                    {
                        //Region all
                        if (pFaction != null)
                        {
                            mlMissionRegions.AddRange(pFaction.mlFactionRegions);
                        }
                        else
                        {
                            mlMissionRegions.AddRange(mlRegions);
                        }
                    }
                    break;
            }
            #endregion
        }
    }

    /// <summary>
    /// Applies an event's effect to the first mission faction. Every branch of the switch returns,
    /// so only the first entry of Effects is applied, with at most one icon.
    /// </summary>
    protected void AddEventEffects(GameEvent pEvent)
    {
		if (pEvent == null || pEvent.Effects == null)
        {
            return;
        }

        Debug.Log("**** EventEffects ****");
        foreach (GameEffect pEffect in pEvent.Effects)
        {
            // An icon is attached only when the event targets exactly one region.
            if (mlMissionRegions != null && mlMissionRegions.Count == 1)
            {
                CRegion pRegion = mlMissionRegions[0];

                GameObject prefab = Resources.Load("Prefabs/EffectIcon") as GameObject;
                GameObject icon = Object.Instantiate(prefab) as GameObject;
                // The prefab's local offset is read before reparenting and set again afterwards,
                // so the icon keeps that offset relative to the troop marker.
                Vector3 localPos = icon.transform.localPosition;
                icon.transform.parent = pRegion.mpTroop.transform;
                icon.transform.localPosition = Vector3.zero;
                icon.transform.localPosition = localPos;
                mlMissionIcons.Add(icon);
            }

            CFaction pFaction = mlMissionFactions.Count > 0 ? mlMissionFactions[0] : null;

            // With no mission faction nothing is applied, not even a corruption change.
            if (pFaction == null)
            {
                Debug.Log("No faction error");
                return;
            }

            // Flux "-" makes the value negative: Value 50 with Flux "-" gives −50.
            int flux = (pEffect.Flux == "-" ? -pEffect.Value : pEffect.Value);

            switch (pEffect.Type)
            {
                case "Corruption":
                    {
                        ChangeCorruption(flux);
                        Debug.Log("Event: Corruption " + flux.ToString());
                    }
                    return;
                case "Money":
                    {
                        Debug.Log("Event: Money " + pFaction.meFaction.ToString() + "  " + flux.ToString());
                        
                        // Cash does not go below 0: 30 with −50 sets it to 0.
                        if (pFaction.mnCash + flux < 0)
                        {
                            pFaction.SetCash(0);
                        }
                        else
                        {
                            pFaction.ChangeCash(flux);
                        }

                        if (pFaction.IsPlayer)
                        {
                            pUIScreen.SetMoney(pFaction.mnCash, false);

                            if (flux > 0)
                            {
                                pUIScreen.PlayMoneyAnimation();
                            }
                        }

                        Debug.Log(pEffect.Faction + " " + pEffect.Region + " Cash " + flux.ToString());
                    }
                    return;
                case "MissTurn":
                    {
                        pFaction.SetMissNextTurn(true);
                        Debug.Log("Event: Miss Turn");
                    }
                    return;
                case "Troops":
                case "Troop":
                    {
                        // A troop loss that leaves a region at 0 or below hands the region to
                        // another faction through RegionNewFaction.
                        foreach (CRegion pRegion in mlMissionRegions)
                        {
                            if (flux > 0)
                            {
                                pRegion.AddTroops(flux);
                            }
                            else
                            {
                                pRegion.RemoveTroops(-flux);

                                if (pRegion.mnTroops <= 0)
                                {
                                    RegionNewFaction(pRegion);
                                }
                            }
                        }
                        Debug.Log("Event Troops: " + pEffect.Faction + " " + pEffect.Region + "  " + flux.ToString());
                    }
                    return;
                case "Attack":
                    {
                        //Assumes only a single faction is affected.
                        pFaction.AddTemporyAttack(flux);
                        Debug.Log("Event Attack: " + pEffect.Faction + " " + pEffect.Region + "  " + flux.ToString());
                    }
                    return;
                case "Defence":
                case "Defense":
                    {
                        //Assumes only a single faction is affected.
                        pFaction.AddTemporyDefence(flux);
                        Debug.Log("Event Defence: " + pEffect.Faction + " " + pEffect.Region + "  " + flux.ToString());
                    }
                    return;
                default:
                    Debug.Log("Error no effect");
                    return;
            }
        }
    }

    /// <summary>
    /// Starts an event and clears the mission state first. A null event goes straight to budgeting.
    /// An event with no mission is shown with targets from AddEventTargets and its first effect; an
    /// event with a mission gets mission targets picked and shown.
    /// </summary>
    protected void SetCurrentEvent(GameEvent pEvent)
    {
        this.mpDestroyedFaction = null;
        this.mlMissionRegions.Clear();
        this.mlMissionFactions.Clear();
        this.mlMissionRegionsAttacked.Clear();
        this.mlMissionFactionsAttacked.Clear();
        this.mlMissionIcons.Clear();


        mpCurrentEvent = pEvent;

        if (mpCurrentEvent == null)
        {
            this.mpCurrentMission = null;
            this.mpCurrentEffect = null;
            ChangeGameState(EGameState.GS_Budget);
        }
        else
        {
            mpCurrentMission = mpCurrentEvent.EventMission;
            mpCurrentEffect = null;

            CEventPanel pEPanel = CUIManager.GetOverlay("Event").GetComponent<CEventPanel>();

            //Show event pop-up whether or not there is a mission.
            if (this.mpCurrentMission == null)
            {
                // Without a mission, the event panel is given the first mission faction and
                // region, or null for each, and the first effect's value, or 0 when there are no
                // effects.
                CUIManager.ShowOverlay("Event", 0.2f);

                if (mpCurrentEvent.Effects != null && mpCurrentEvent.Effects.Length > 0)
                {
                    AddEventTargets(mpCurrentEvent);
                    mpCurrentEffect = mpCurrentEvent.Effects[0];
                    pEPanel.SetEvent(mpCurrentEvent, mlMissionFactions.Count > 0 ? mlMissionFactions[0] : null,
                        mlMissionRegions.Count > 0 ? mlMissionRegions[0] : null, mpCurrentEffect.Value, this.mbAdvisorDead);
                }
                else
                {
                    pEPanel.SetEvent(mpCurrentEvent, null, null, 0, this.mbAdvisorDead);
                }

                return;
            }

            // The mission faction rule is the same as in AddEventTargets: "Police" is the current
            // faction, and "Cartel" skips index 0.
            switch (this.mpCurrentMission.Faction)
            {
                case "Police":
                    {
                        mlMissionFactions.Add(mpCurrentFaction);
                    }
                    break;
                case "Cartel":
                    {
                        mlMissionFactions.Add(mlActiveFactions[NGUITools.RandomRange(1, mlActiveFactions.Count - 1)]);
                    }
                    break;
                case "Random":
                    {
                        mlMissionFactions.Add(mlActiveFactions[NGUITools.RandomRange(0, mlActiveFactions.Count - 1)]);
                    }
                    break;
            }

            switch (this.mpCurrentMission.Region)
            {
                // Random takes one region of the first mission faction; the loop breaks after one
                // pass.
                case "Random":
                    {
                        //Region Random
                        foreach (CFaction pFaction in mlMissionFactions)
                        {
                            int nRand = NGUITools.RandomRange(0, pFaction.mlFactionRegions.Count - 1);
                            mlMissionRegions.Add(pFaction.mlFactionRegions[nRand]);
                            break;
                        }
                    }
                    break;
                // Weakest takes the region with the fewest troops across the mission factions.
                // Regions above 1000 troops are never picked, and because the test is <=, a tie
                // goes to the last region seen: troops 4, 2, 2 pick the third.
                case "Weakest":
                    {
                        //Region Weakest
                        int nMinTroops = 1000;
                        CRegion pRegion = null;

                        foreach (CFaction pFaction in mlMissionFactions)
                        {
                            foreach (CRegion pLoopRegion in pFaction.mlFactionRegions)
                            {
                                if (pLoopRegion.mnTroops <= nMinTroops)
                                {
                                    pRegion = pLoopRegion;
                                    nMinTroops = pRegion.mnTroops;
                                }
                            }
                        }

                        if (pRegion != null)
                        {
                            mlMissionRegions.Add(pRegion);
                        }
                    }
                    break;
                // Any adds every region of every mission faction.
                case "Any":
                    {
                        //Region any
                        foreach (CFaction pFaction in mlMissionFactions)
                        {
                            mlMissionRegions.AddRange(pFaction.mlFactionRegions);
                        }
                    }
                    break;
            }

            CUIManager.ShowOverlay("Event", 0.2f);
            pEPanel.SetEvent(mpCurrentEvent, mlMissionFactions.Count > 0 ? mlMissionFactions[0] : null,
                        mlMissionRegions.Count > 0 ? mlMissionRegions[0] : null, this.mpCurrentMission.Value, this.mbAdvisorDead);
            LogMission(this.mpCurrentMission);

            // A mission icon is placed on the region only when the mission has exactly one region.
            if (mlMissionRegions != null && mlMissionRegions.Count == 1)
            {
                this.AttachMissionIconOnRegion(mlMissionRegions[0]);
            }
        }
    }

    /// <summary>
    /// Logging only; an unknown type logs nothing beyond the header.
    /// </summary>
    protected void LogMission(GameMission pMission)
    {
        if (pMission == null)
        {
            return;
        }

        Debug.Log("**** EventMission ****");

        switch (pMission.Type)
        {
            case "Corruption":
                {
                    Debug.Log("Corruption: " + pMission.Value.ToString());
                }
                break;
            case "KeepCorruption":
                {
                    Debug.Log("Do not lower corruption");
                }
                break;
            case "Troop":
            case "Troops":
            case "TroopNumber":
                Debug.Log("Troops >= " + pMission.Value.ToString());
                break;
            case "TroopReduction":
                Debug.Log("Troops <= " + pMission.Value.ToString());
                break;
            case "Hold":
                Debug.Log("Hold");
                break;
            case "DontHold":
                    Debug.Log("Don't Hold");
                break;
            case "Attack":
                    Debug.Log("Attack");
                break;
            case "DontAttack":
                    Debug.Log("Don't Attack");
                break;
        }
    }

    /// <summary>
    /// Checks a mission against the current state. A null mission or an unknown type counts as
    /// failed, and the region checks pass when the region list is empty.
    /// </summary>
    protected bool IsMissionComplete(GameMission pMission)
    {
        if (pMission == null)
        {
            Debug.Log("null mission");
            //Error.
            return false;
        }

        switch (pMission.Type)
        {
            case "Corruption":
                {
                    // Corruption passes at or below Value: with Value 40, 40 passes and 41 fails.
                    if (mnCorruption > pMission.Value)
                    {
                        Debug.Log("Mission Failed");
                        return false;
                    }

                    Debug.Log("Mission Complete");
                    return true;
                }
            case "KeepCorruption":
                {
                    // KeepCorruption fails once Affairs spending has been confirmed.
                    if (mbCorruptionAlter)
                    {
                        Debug.Log("Mission Failed");
                        return false;
                    }

                    Debug.Log("Mission Complete");
                    return true;
                }
            case "Troop":
            case "Troops":
            case "TroopNumber":
                {
                    // Every mission region must hold at least Value troops; TroopReduction below
                    // needs at most Value.
                    foreach (CRegion pRegion in mlMissionRegions)
                    {
                        if (pRegion.mnTroops < pMission.Value)
                        {
                            Debug.Log("Mission Failed");
                            return false;
                        }
                    }

                    Debug.Log("Mission Complete");
                    return true;
                }
            case "TroopReduction":
                {
                    foreach (CRegion pRegion in mlMissionRegions)
                    {
                        if (pRegion.mnTroops > pMission.Value)
                        {
                            Debug.Log("Mission Failed");
                            return false;
                        }
                    }

                    Debug.Log("Mission Complete");
                    return true;
                }
            case "Hold":
                {
                    // Hold needs every mission region to be owned by the player; DontHold needs
                    // none of them to be.
                    foreach (CRegion pRegion in mlMissionRegions)
                    {
                        if (pRegion.mpFaction.IsPlayer == false)
                        {
                            Debug.Log("Mission Failed");
                            return false;
                        }
                    }

                    Debug.Log("Mission Complete");
                    return true;
                }
            case "DontHold":
                {
                    foreach (CRegion pRegion in mlMissionRegions)
                    {
                        if (pRegion.mpFaction.IsPlayer == true)
                        {
                            Debug.Log("Mission Failed");
                            return false;
                        }
                    }

                    Debug.Log("Mission Complete");
                    return true;
                }
            case "Attack":
                {
                    // Attack needs every mission faction and region to be in the Attacked lists;
                    // DontAttack below needs none of them there.
                    foreach (CFaction faction in mlMissionFactions)
                    {
                        if (mlMissionFactionsAttacked.Find(delegate(CFaction f) { return f == faction; }) == null)
                        {
                            Debug.Log("Mission Failed");
                            return false;
                        }
                    }

                    foreach (CRegion region in mlMissionRegions)
                    {
                        if (mlMissionRegionsAttacked.Find(delegate(CRegion r) { return r == region; }) == null)
                        {
                            Debug.Log("Mission Failed");
                            return false;
                        }
                    }

                    Debug.Log("Mission Complete");
                    return true;
                }
            case "DontAttack":
                {
                    foreach (CFaction faction in mlMissionFactions)
                    {
                        if (mlMissionFactionsAttacked.Find(delegate(CFaction f) { return f == faction; }) != null)
                        {
                            Debug.Log("Mission Mission Failed");
                            return false;
                        }
                    }

                    foreach (CRegion region in mlMissionRegions)
                    {
                        if (mlMissionRegionsAttacked.Find(delegate(CRegion r) { return r == region; }) != null)
                        {
                            Debug.Log("Mission Failed");
                            return false;
                        }
                    }

                    Debug.Log("Mission Complete");
                    return true;
                }
        }

        Debug.Log("Failed");
        return false;
    }

    /// <summary>
    /// Gives the reward to the current faction; a null reward does nothing.
    /// </summary>
    protected void GiveMissionReward(GameReward pReward)
    {
        if (pReward == null)
        {
            return;
        }

        Debug.Log("**** EventReward ****");

        switch (pReward.RewardType)
        {
            case "Corruption":
                {
                    Debug.Log("Reward Corruption: " + pReward.RewardValue.ToString());
                    ChangeCorruption(pReward.RewardValue);
                }
                break;
            case "Money":
                {
                    Debug.Log("Reward Money: " + pReward.RewardValue.ToString());
                    mpCurrentFaction.ChangeCash(pReward.RewardValue);
                    pUIScreen.SetMoney(FactionCash, false);
                    pUIScreen.PlayMoneyAnimation();
                }
                break;
            case "Troops":
                {
                    Debug.Log("Reward Region: " + pReward.Region + " Troops: " + pReward.RewardValue.ToString());
                    
                    // "Random" adds the troops to one random own region; any other Region value
                    // adds them to every own region.
                    if (pReward.Region == "Random")
                    {
                        CRegion rewardRegion = mpCurrentFaction.mlFactionRegions[NGUITools.RandomRange(0, mpCurrentFaction.mlFactionRegions.Count - 1)];
                        rewardRegion.AddTroops(pReward.RewardValue);
                    }
                    else
                    {
                        foreach (CRegion next in mpCurrentFaction.mlFactionRegions)
                        {
                            next.AddTroops(pReward.RewardValue);
                        }
                    }
                }
                break;
            case "Attack":
                {
                    Debug.Log("Reward Attack: " + pReward.RewardValue.ToString());
                    mpCurrentFaction.AddTemporyAttack(pReward.RewardValue);
                }
                break;
            case "Defence":
                {
                    Debug.Log("Reward Defence: " + pReward.RewardValue.ToString());
                    mpCurrentFaction.AddTemporyDefence(pReward.RewardValue);
                }
                break;
            default:
                Debug.Log("Can't find rewards: " + pReward.RewardType);
                break;
        }
    }

    /// <summary>
    /// Takes a faction with no regions left out of the turn order. The index is found again, so
    /// NextFaction goes on to the faction after the current one.
    /// </summary>
    protected void RemoveActiveFaction(CFaction faction)
    {
        // Example: with active factions P, R and G and G current at index 2, removing R leaves G
        // at index 1.
        mlActiveFactions.Remove(faction);
        mnCurrentFaction = mlActiveFactions.IndexOf(mpCurrentFaction);
    }

    /// <summary>
    /// Adds the change and clamps the result to 0..100: 95 + 10 gives 100, and 5 − 10 gives 0.
    /// </summary>
    protected void ChangeCorruption(int deltaCorruption)
    {
        mnCorruption += deltaCorruption;
        mnCorruption = Mathf.Clamp(mnCorruption, 0, 100);
        pUIScreen.SetCorruption(mnCorruption, false);
    }


    /// <summary>
    /// Hands a region emptied by an event to a new owner with 3 troops. An inactive cartel is
    /// picked first and made active. Once no inactive cartels are left, a random active faction
    /// from index 1 up is picked, skipping the police at 0. Afterwards the method checks whether
    /// the old owner or the current faction has run out of regions.
    /// </summary>
    private void RegionNewFaction(CRegion region)
    {
        CFaction newFaction;
        CFaction oldFaction = region.mpFaction;

        if (mlDeactiveFactions.Count > 0)
        {
            newFaction = mlDeactiveFactions[NGUITools.RandomRange(0, mlDeactiveFactions.Count - 1)];
            mlDeactiveFactions.Remove(newFaction);
            mlActiveFactions.Add(newFaction);

            mbNewFaction = true;
        }
        else
        {
            newFaction = mlActiveFactions[NGUITools.RandomRange(1, mlActiveFactions.Count - 1)];
        }

        region.SetNewFaction(newFaction);
        region.AddTroops(3);

        // A cartel left with no regions is out of the game, as after a lost battle.
        if (!oldFaction.IsPlayer && oldFaction.mlFactionRegions.Count == 0)
        {
            RemoveActiveFaction(oldFaction);
        }
        
        // The check is on the current faction, whichever faction owned the region.
        if (mpCurrentFaction.mlFactionRegions.Count == 0)
        {
            //Game Lost
            Debug.Log("Lose Game");
            CGameManager.ExitGame();
            CUIManager.SetActiveScreen("GameOver", 0.0f, 0.0f, false, true);
            CUIManager.GetScreen("GameOver").GetComponent<CGameOverScreen>().SetStoryEndgame(false);
            return;
        }
    }

}
