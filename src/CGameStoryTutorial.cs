/*
 * Runs the tutorial version of the story game on a fixed map with one player faction (police) and
 * two cartels, and drives each turn as a state machine. Initialise builds the map, factions,
 * troops and UI, then calls NextFaction, which picks the acting faction and enters its first state
 * through ChangeGameState. Each frame, Update polls player clicks or runs the cartel logic for the
 * current state. The selected attacking and defending regions, the pending deployment list, the
 * preview money and troop counts, and the current event and mission are shared by all these
 * methods. Tutorial steps held by CTutorialHandler limit which regions and buttons are usable at
 * each point.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class CGameStoryTutorial : CGame
{
	/// <summary>
	/// Single shared instance, built when the type is first used. SetDifficulty must be called
	/// before Initialise, because Initialise calls NextFaction and NextFaction reads mpDifficulty
	/// on the player's turn.
	/// </summary>
	private static readonly CGameStoryTutorial instance = new CGameStoryTutorial();

    /// <summary>
    /// Enemy regions the player has attacked since the current event was set. The GS_Attack entry
    /// fills it, SetCurrentEvent clears it, and the Attack and DontAttack mission checks read it.
    /// </summary>
    private List<CRegion> mlMissionRegionsAttacked = new List<CRegion>();
    /// <summary>
    /// Regions named by the current event's mission or effect. Mission icons are placed on them,
    /// and the Troops, Hold, DontHold and Attack checks walk this list.
    /// </summary>
    private List<CRegion> mlMissionRegions = new List<CRegion>();
    /// <summary>
    /// Factions chosen for the current event. Index 0 is the faction that money, troop and bonus
    /// effects act on, and the one shown in the event info panel.
    /// </summary>
    private List<CFaction> mlMissionFactions = new List<CFaction>();
    /// <summary>
    /// Factions the player has attacked since the current event. Besides the mission checks, the
    /// cartel AI in the Target state reads this list to decide whether a neutral or passive cartel
    /// may fight the player.
    /// </summary>
    private List<CFaction> mlMissionFactionsAttacked = new List<CFaction>();
    /// <summary>
    /// Mission icon objects created by SetCurrentEvent, kept so they can be destroyed when the next
    /// event replaces them.
    /// </summary>
    private List<GameObject> mlMissionRegionTargets = new List<GameObject>();


    /// <summary>
    /// Signature of the callback stored in onDiceRoll; it takes the attack roll first and the
    /// defence roll second.
    /// </summary>
    public delegate void OnDiceRoll(ushort nsAttackRoll, ushort nsDefenceRoll);
    public EStoryDifficulty meDifficulty;
    private GameEvent mpCurrentEvent;
    private GameEffect mpCurrentEffect;
    private GameMission mpCurrentMission;
    /// <summary>
    /// Count of elections started. The GS_Event entry passes the current value to the election
    /// panel and then increments it.
    /// </summary>
    public int mnElectionNum;
    /// <summary>
    /// Corruption level, kept within 0 to 100 by ChangeCorruption and floored at 0 by the Affairs
    /// confirm. In the budget report it is the per-troop chance, in percent, that a troop is lost.
    /// </summary>
    public int mnCorruption;
    /// <summary>
    /// Street price shown to the player: mnAggressionFactor times MaxPrice, recomputed at the start
    /// of each player turn.
    /// </summary>
    public int mnSellPrice;
    /// <summary>
    /// Share of all regions the player holds, decayed each turn after an election win. It grades
    /// the cartels' aggression, sets the sell price and scales cartel income.
    /// </summary>
    public float mnAggressionFactor;
    /// <summary>
    /// Set once the scripted advisor event has fired, so that event never repeats; it is also
    /// passed to the budget panel.
    /// </summary>
    private bool mbAdvisorDead;
    private bool mbNewFaction;
    /// <summary>
    /// Turn on which the election was won, or 0 before that. A nonzero value halves the corruption
    /// rise, stops further elections, switches to post-election events and keeps corruption losses
    /// from emptying a region.
    /// </summary>
    private int mnNewPresidentTurn;
    /// <summary>
    /// True once a confirmed Affairs purchase has lowered corruption this cycle. A KeepCorruption
    /// mission fails while it is set, and the budget report clears it after judging the mission.
    /// </summary>
    private bool mbCorruptionAlter;
    /// <summary>
    /// Factions waiting to re-enter play; RegionNewFaction revives one of them when the current
    /// faction loses a region.
    /// </summary>
    private List<CFaction> mlDeactiveFactions;
    /// <summary>
    /// Factions that take turns, in creation order: index 0 is the police player and higher indexes
    /// are the cartels. Several random picks start at index 1 so that they choose only cartels.
    /// </summary>
    private List<CFaction> mlActiveFactions;

    public OnDiceRoll onDiceRoll;
    public CTutorialHandler mpTutorialHandler;

    /// <summary>
    /// Difficulty thresholds (passive and aggressive ratios) used to grade the aggression factor
    /// for cartels and for the street-price text.
    /// </summary>
    protected GameDifficulty mpDifficulty;

    /// <summary>
    /// The enum value is used directly as an index into the difficulty table, so the enum order
    /// must match the order of that table.
    /// </summary>
    public void SetDifficulty(EStoryDifficulty difficulty)
    {
        mpDifficulty = CStatsManager.Stats.Difficulties[(int)difficulty];
    }

    public static CGameStoryTutorial Instance
    {
        get
        {
            return instance;
        }
    }


    /// <summary>
    /// Setting a region on the player's turn opens its info overlay and moves the selector there;
    /// clearing it hides both. The selector snaps to the region only when it is hidden; otherwise
    /// Update glides it toward selectorPos.
    /// </summary>
    public override CRegion AttackRegion
    {
        get
        {
            return mpAttackRegion;
        }
        set
        {
            mpAttackRegion = value;
            // mpCurrentFaction is read without a null check on this path, so a non-null region may
            // only be assigned after NextFaction has chosen a faction.
            if (mpAttackRegion != null && mpCurrentFaction.IsPlayer)
            {
                CUIManager.ShowOverlay("AttackRegionInfo", 0);
                CUIManager.HideOverlay("EventInfo",0);
                if(onRegionInfoShow != null)
                    onRegionInfoShow();
                mpAttackRegionInfo.SetRegionInfo(value);

                selectorPos.x = mpAttackRegion.mpTroop.transform.position.x;
                selectorPos.y = mpAttackRegion.mpTroop.transform.position.y;
                // A hidden selector would otherwise slide in from its last position. Placing it
                // first makes it appear directly on the region.
                if (mpSelector.alpha == 0)
                {
                    mpSelector.transform.position = new Vector3(selectorPos.x,
                                                                selectorPos.y,
                                                                mpSelector.transform.position.z);
                    mpSelector.alpha = 1;
                }
            }
            else
            {
                mpSelector.alpha = 0;
                CUIManager.HideOverlay("AttackRegionInfo", 0);
                if(onRegionInfoHide != null)
                    onRegionInfoHide();
                // The null check is needed because Initialise clears both selections before its
                // first NextFaction call sets a current faction.
                if(mpCurrentFaction != null && mpCurrentFaction.IsPlayer)
                {
                   // Clearing the attacker during support or targeting brings the event panel back
                   // when an event effect or mission is active, because the attack info overlay
                   // had replaced it.
                   if(meGameState == EGameState.GS_Budget || meGameState == EGameState.GS_Target)
                    {
                        if(mpCurrentEffect != null || mpCurrentMission != null)
                        {
                            CUIManager.ShowOverlay("EventInfo",0);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Unlike the attacker setter, this one makes the selector visible at once and only changes its
    /// target position, so Update moves it from wherever it currently is.
    /// </summary>
    public override CRegion DefendRegion
    {
        get
        {
            return mpDefendRegion;
        }
        set
        {
            mpDefendRegion = value;
            if (mpDefendRegion != null && mpCurrentFaction.IsPlayer)
            {
                CUIManager.ShowOverlay("DefendRegionInfo", 0);
                mpDefendRegionInfo.SetRegionInfo(value);
                mpSelector.alpha = 1;
                selectorPos.x = mpDefendRegion.mpTroop.transform.position.x;
                selectorPos.y = mpDefendRegion.mpTroop.transform.position.y;
            }
            else
            {
                CUIManager.HideOverlay("DefendRegionInfo", 0);
            }
        }
    }

    /// <summary>
    /// Loads the tutorial map under the 2D UI root, creates the police and the two cartel factions,
    /// assigns region owners and fixed troop counts, then starts the first turn and the first
    /// tutorial step. The map prefab, the UI root, the SelectedPanel child and the named regions
    /// must all exist.
    /// </summary>
    public override void Initialise()
    {
        base.Initialise();
        //Load the map
        GameObject prefab = Resources.Load("Prefabs/GameplayTutorial") as GameObject;
        mpMap = GameObject.Instantiate(prefab) as GameObject;
        mpMap.transform.parent = GameObject.Find("UI Root (2D)").transform;
        mpMap.transform.localScale = Vector3.one;
        mpMap.transform.localPosition = new Vector3(0, 0, 7000);
        mpMap.name = "GameplayTutorial";
        mpSelector = GameObject.Find("UI Root (2D)").transform.FindChild("SelectedPanel").gameObject.GetComponent<UIPanel>();
        mpSelector.alpha = 0;

        GameStats gameStats = CStatsManager.Stats;
        //Get UI State
        pUIScreen = CUIManager.GetScreen("Gameplay").GetComponent<CUIScreen>();
        // Corruption starts at 5, so each troop faces roughly a 5 percent loss chance in the first
        // budget report.
        mnCorruption = 5;
        pUIScreen.SetCorruption(mnCorruption, false);

        //Setup stuff
        mlDeployRegions = new List<CRegion>();
        mlLineRenderers = new List<GameObject>();
        mpLineMaterial = Resources.Load("LineRender/LineMaterial") as Material;
        mlActiveFactions = new List<CFaction>();
        mlDeactiveFactions = new List<CFaction>();
        mlFactions = new List<CFaction>();

        // All CRegion components in the scene form the map. The average troop count below divides
        // by this count, so at least one region must exist.
        mlRegions = new List<CRegion>(GameObject.FindObjectsOfType(typeof(CRegion)) as CRegion[]);

        // Create Factions
        CFaction police = CreateFaction(EFaction.F_Police, true);
        police.SetCash(6000);
        CreateFaction(EFaction.F_CartelRed, false);
        CreateFaction(EFaction.F_CartelGreen, false);

        // Setup Initial Regions
        foreach (CRegion pr in mlRegions)
        {
            // GetFactionFromType returns null for a type that has no created faction, so a region
            // whose initial type is not one of these three gets a null owner.
            pr.SetInitialFaction(GetFactionFromType(pr.meInitialFaction));
        }

        // Setup Troops
        int totalTroops = NGUITools.RandomRange(gameStats.StartingTroopsMin, gameStats.StartingTroopsMax);
        int initialAveragetroops = totalTroops / mlRegions.Count;
        int remainingTroops = totalTroops - mlRegions.Count * initialAveragetroops;

        foreach (CRegion pr in mlRegions)
        {
            pr.mnTroops = initialAveragetroops;
        }
        
        //manually assign troops
        foreach (CRegion pr in mlRegions)
        {
            #region Police
            if (pr.name.Equals("Nayarit"))
            {
                pr.mnTroops = 4;
            }
            else if (pr.name.Equals("Sinaloa"))
            {
                pr.mnTroops = 1;
            }
            else if (pr.name.Equals("Sonora"))
            {
                pr.mnTroops = 6;
            }
            #endregion
            if (pr.name.Equals("Chihuahua"))
            {
                pr.mnTroops = 4;
            }
            else if (pr.name.Equals("Coahuila"))
            {
                pr.mnTroops = 1;
            }
            else if (pr.name.Equals("Nuevo Leon"))
            {
                pr.mnTroops = 2;
            }
            else if (pr.name.Equals("Durango"))
            {
                pr.mnTroops = 3;
            }
            else if (pr.name.Equals("Zacatecas Territory"))
            {
                pr.mnTroops = 2;
            }
        }

        // Start the game
        mnCurrentFaction = mlActiveFactions.Count;
        // Fog of war is set from the police faction's point of view before any turn starts.
        foreach (CRegion pr in mlRegions)
        {
            pr.DetectFOW(police);
        }
        mpAttackRegionInfo = CUIManager.GetOverlayScript("AttackRegionInfo") as CRegionInfo;
        mpDefendRegionInfo = CUIManager.GetOverlayScript("DefendRegionInfo") as CRegionInfo;

        // Clears both selections and hides their overlays. The overlay scripts are fetched first
        // because the setters use them whenever a region is set.
        AttackRegion = DefendRegion = null;
        mnSellPrice = 0;
        mnAggressionFactor = 0;
        mnAttacks = 0;
        mnElectionNum = 0;
        mnTurn = 0;

        // The instance is static, so Initialise resets these per-game values itself rather than
        // relying on construction.
        mbAdvisorDead = false;
        mbNewFaction = false;
        mnNewPresidentTurn = 0;
        mbCorruptionAlter = false;
        NextFaction();

        mpBattleHandler = new CBattleHandler();

        Debug.Log("Initializing Tutorial Gameplay");

        mpTutorialHandler = new CTutorialHandler();
        // The tutorial flow starts at its first step. Later click handling checks CurrentTutorial
        // and switches the handler panel's highlights on and off.
        mpTutorialHandler.ChangeTutorialState(ETutorialID.ETutorial1);

		CGameManager.mpGame.UIScreen.SetInGameOptionsButtonState(false);
    }

    /// <summary>
    /// Returns true when the named region's pending troop change equals nCount. The name must match
    /// a region, because Find returns null otherwise.
    /// </summary>
    public bool CheckTempTroopsInRegion(string sRegionName, int nCount)
    {
        CRegion region = mlRegions.Find(r => r.name.Equals(sRegionName));
        if (region.mnTroopsTemp == nCount)
            return true;
        return false;
    }

    /// <summary>
    /// Each frame, advances the tutorial, scrolls the dashed attack lines, eases the selector
    /// toward its target, then runs the input or AI step for the current game state.
    /// </summary>
    public override void Update()
    {
        if (mpTutorialHandler != null)
            mpTutorialHandler.Update();
			
		foreach(GameObject line in mlLineRenderers)
		{
			LineRenderer lineRender = line.GetComponent<LineRenderer>();
			Vector2 textureOffset = lineRender.material.mainTextureOffset;
			// Shifting the texture offset by one unit per second makes the dashes move along each
			// line.
			textureOffset.x -= Time.deltaTime*1;
			lineRender.material.mainTextureOffset = textureOffset;
		}
		
		
		//smooth selector movement
		if(mpSelector != null)
		{
			if(mpSelector.transform.position.x != selectorPos.x || mpSelector.transform.position.y != selectorPos.y)
			{
                Vector3 iniPos = mpSelector.transform.position;
				// Exponential easing: each frame covers 7 × deltaTime of the remaining gap. At 60
				// frames per second that is about 12 percent, so the selector slows as it arrives.
				iniPos.x += (selectorPos.x-iniPos.x)*Time.deltaTime*7;
				iniPos.y += (selectorPos.y-iniPos.y)*Time.deltaTime*7;
				mpSelector.transform.position = iniPos;
			}
		}
        RaycastHit hit;
        switch (meGameState)
        {
            case EGameState.GS_Budget:
                if (mpCurrentFaction.IsPlayer)
                {
                    if (Input.GetMouseButtonDown(0))
                    {

                        // The Budget raycast has no layer mask. For a click to count, the parent
                        // object of the hit collider must carry the CRegion component.
                        Ray cameraToWorld = CUIManager.mpCamera.ScreenPointToRay(Input.mousePosition);
                        if (Physics.Raycast(cameraToWorld, out hit, Mathf.Infinity))
                        {
                            CRegion clickedRegion = hit.collider.gameObject.transform.parent.GetComponent<CRegion>();
                            if (clickedRegion != null)
                            {
                                switch (meBudgetState)
                                {
                                    case EBudgetState.BS_Redeploy:

                                        // Redeploy is a two-click move inside the player's
                                        // territory: first the source, then a connected target.
                                        // Once both are set, further clicks are ignored until the
                                        // deploy is confirmed or cancelled.
                                        if (clickedRegion.mpFaction == mpCurrentFaction && clickedRegion.RegionSelectable == true)
                                        {
                                            if (AttackRegion != null && DefendRegion != null)
                                                break;
                                            if (AttackRegion == clickedRegion)
                                            {
                                                // already selected
                                            }
                                            else if (AttackRegion != null && AttackRegion.mpConnectedRegions.IndexOf(clickedRegion) >= 0)
                                            {
                                                if (DefendRegion != null)
                                                {
                                                    DefendRegion.RegionSelected = false;
                                                    DefendRegion = null;
                                                }
                                                DefendRegion = clickedRegion;
                                                DefendRegion.RegionSelected = true;
                                                DeleteLines();
                                                CreateLines(AttackRegion, DefendRegion);

                                                CGameManager.mpGame.UIScreen.SetEndPhaseButtonState(false);
                                                CUIManager.ShowOverlay("Deploy", 0.2f);
                                                CActionPanel actionScript = (CActionPanel)CUIManager.GetOverlayScript("Action");
                                                actionScript.SetActionPanelButtonStates(false, false, false, false);
                                                mpTutorialHandler.mpTutorialPanel.mpRedeployHighlight.SetActiveRecursively(false);
												CUIManager.TrackCameraToPosition((AttackRegion.transform.position.x + DefendRegion.transform.position.x)*0.5f, 
																				(AttackRegion.transform.position.y + DefendRegion.transform.position.y)*0.5f);
                                            }
                                            else
                                            {
                                                // Any other own region restarts the selection as the
                                                // new source and closes the Deploy panel.
                                                if (AttackRegion != null)
                                                {
                                                    DeleteLines();
                                                    AttackRegion.RegionSelected = false;
                                                }
                                                CUIManager.HideOverlay("Deploy", 0.2f);
                                                AttackRegion = clickedRegion;
                                                AttackRegion.RegionSelected = true;

                                                // Whichever own region was clicked, the tutorial
                                                // draws the Nayarit–Sinaloa line and marks Sinaloa
                                                // with a mission icon to guide the next click.
                                                if (AttackRegion.mpFaction == mpCurrentFaction)
                                                {
                                                    CreateLines(mlRegions.Find(r => r.name.Equals("Nayarit")),
                                                                mlRegions.Find(r => r.name.Equals("Sinaloa")));
                                                    DestroyMissionIcons();
                                                    AttachMissionIconOnRegion(mlRegions.Find(r => r.name.Equals("Sinaloa")));
                                                }
                                            }
                                            // Once both regions are chosen, only that pair stays
                                            // active. With a source only, the active map is
                                            // narrowed to Nayarit and Sinaloa.
                                            if (AttackRegion != null && DefendRegion != null)
                                            {
                                                List<CRegion> lActiveRegions = new List<CRegion>();
                                                lActiveRegions.Add(mpAttackRegion);
                                                lActiveRegions.Add(mpDefendRegion);
                                                SetActiveRegions(lActiveRegions);
                                            }
                                            else if (mpAttackRegion != null && mpAttackRegion.mpFaction == mpCurrentFaction)
                                            {
                                                List<CRegion> lActiveRegions = new List<CRegion>();
                                                lActiveRegions.Add(mlRegions.Find(r => r.name.Equals("Nayarit")));
                                                lActiveRegions.Add(mlRegions.Find(r => r.name.Equals("Sinaloa")));
                                                SetActiveRegions(lActiveRegions);
                                            }
                                        }
                                        break;
                                    // Hiring opens the Deploy panel only for Sinaloa. Selecting
                                    // another own region makes it the attacker but hides the
                                    // panel.
                                    case EBudgetState.BS_Hire:
                                        if (clickedRegion.mpFaction == mpCurrentFaction)
                                        {
                                            if (AttackRegion == clickedRegion)
                                            {
                                                // Clicking the already selected Sinaloa again
                                                // reselects it, refreshes the Deploy buttons and
                                                // reopens the panel.
                                                if (AttackRegion.mpFaction == mpCurrentFaction && AttackRegion.name.Equals("Sinaloa"))
                                                {
                                                    if (AttackRegion != null)
                                                    {
                                                        AttackRegion.RegionSelected = false;
                                                    }
                                                    AttackRegion = clickedRegion;
                                                    AttackRegion.RegionSelected = true;
                                                    CGameManager.mpGame.UIScreen.SetEndPhaseButtonState(false);
                                                    CDeployPanel deployScript = (CDeployPanel)CUIManager.GetOverlayScript("Deploy");
                                                    deployScript.UpdateButtonStates();
                                                    CUIManager.ShowOverlay("Deploy", 0.2f);
                                                }
                                            }
                                            else
                                            {
                                                AttackRegion = clickedRegion;
                                                if (AttackRegion.mpFaction == mpCurrentFaction && AttackRegion.name.Equals("Sinaloa"))
                                                {
                                                    CGameManager.mpGame.UIScreen.SetEndPhaseButtonState(false);
                                                    CDeployPanel deployScript = (CDeployPanel)CUIManager.GetOverlayScript("Deploy");
                                                    deployScript.UpdateButtonStates();
                                                    CUIManager.ShowOverlay("Deploy", 0.2f);
                                                }
                                                else
                                                {
                                                    CUIManager.HideOverlay("Deploy", 0.2f);
                                                }
                                            }
                                        }
                                        break;
                                    // Intel targets fogged regions. Clicking the selected region
                                    // again cancels and restores the real money display; clicking
                                    // a fogged region selects it and previews the cost.
                                    case EBudgetState.BS_Intel:
                                        if (AttackRegion == clickedRegion)
                                        {
                                            AttackRegion.RegionSelected = false;
                                            AttackRegion = null;
                                            CUIManager.HideOverlay("Confirm", 0.2f);
                                            CUIManager.GetOverlay("ActionInfo").GetComponent<CActionInfoPanel>().SetCost(0);
                                            pUIScreen.SetMoney(FactionCash,false);
                                        }
                                        else if (clickedRegion.RegionFOW)
                                        {
                                            if (AttackRegion != null)
                                            {
                                                AttackRegion.RegionSelected = false;
                                            }
                                            AttackRegion = clickedRegion;
                                            AttackRegion.RegionSelected = true;
                                            int cost = CStatsManager.Stats.IntelCost;

                                            CGameManager.mpGame.UIScreen.SetEndPhaseButtonState(false);
                                            CUIManager.ShowOverlay("Confirm", 0.2f);
                                            CConfirmPanel confirmScript = (CConfirmPanel)CUIManager.GetOverlayScript("Confirm");

                                            // The tutorial panel's mask and confirm highlight are
                                            // switched on and Cancel is disabled, leaving Confirm
                                            // as the only action this panel offers.
                                            mpTutorialHandler.mpTutorialPanel.mpCollisionMask.SetActiveRecursively(true);
                                            mpTutorialHandler.mpTutorialPanel.mpConfirmHighlight.SetActiveRecursively(true);
                                            confirmScript.SetCancelButtonState(false);
                                            // Confirm is enabled only when cash covers IntelCost.
                                            // With 300 cash and a cost of 500 it stays off, and
                                            // the money display shows the after-cost preview of
                                            // -200.
                                            if ((FactionCash - cost) < 0)
                                            {
                                                confirmScript.SetConfirmButtonState(false);
                                            }
                                            else
                                            {
                                                confirmScript.SetConfirmButtonState(true);
                                            }
                                            CUIManager.GetOverlay("ActionInfo").GetComponent<CActionInfoPanel>().SetCost(cost);
                                            pUIScreen.SetMoney(FactionCash-cost,true);
                                        }
                                        break;
                                    default:
                                        break;
                                }
                            }
                        }
                        else
                        {
                            // Reached when a click hits no collider at all.
                            Debug.Log("Trying to set BudgetState to None");
                        }
                    }
                }
                else
                {
                    // A cartel has no budget input in Update, so its turn goes straight to
                    // targeting.
                    ChangeGameState(EGameState.GS_Target);
                }
                break;
            case EGameState.GS_Target:
                // Any click during targeting dismisses the action info panel, whoever's turn it
                // is.
                if (Input.GetMouseButtonDown(0))
                {
                    CUIManager.HideOverlay("ActionInfo", 1);
                }

                if (mpCurrentFaction.IsPlayer)
                {
                    if (Input.GetMouseButtonDown(0))
                    {
                        Ray cameraToWorld = CUIManager.mpCamera.ScreenPointToRay(Input.mousePosition);
                        // Only colliders on layer 15 count here; GetLines puts the attack lines on
                        // that layer as well.
                        if (Physics.Raycast(cameraToWorld, out hit, Mathf.Infinity, 1 << 15))
                        {
                            
                            CRegion clickedRegion = hit.collider.gameObject.transform.parent.GetComponent<CRegion>();
                            if (clickedRegion != null)
                            {
                                // Clicking one of the player's own selectable regions toggles it
                                // as the attacker. Selecting it draws lines to every enemy
                                // neighbour through GetLines and moves the tutorial mission icon
                                // to Chihuahua.
                                if (clickedRegion.mpFaction == mpCurrentFaction && clickedRegion.RegionSelectable == true)
                                {
                                    if (AttackRegion == clickedRegion)
                                    {
                                        DeleteLines();
                                        AttackRegion.RegionSelected = false;
                                        AttackRegion = null;
                                    }
                                    else
                                    {
                                        if (AttackRegion != null)
                                        {
                                            DeleteLines();
                                            AttackRegion.RegionSelected = false;
                                        }
                                        AttackRegion = clickedRegion;
                                        AttackRegion.RegionSelected = true;
                                        
                                        GetLines(AttackRegion,false);

                                        DestroyMissionIcons();
                                        AttachMissionIconOnRegion(mlRegions.Find(r => r.name.Equals("Chihuahua")));
                                    }
                                }
                                else if (AttackRegion != null && clickedRegion.mpFaction != mpCurrentFaction && AttackRegion.mpConnectedRegions.IndexOf(clickedRegion) >= 0)
                                {
                                    DefendRegion = clickedRegion;
                                    DefendRegion.RegionSelected = true;
                                    mfCountdown = 1.0f;

                                    DeleteLines();
                                    CreateLines(AttackRegion, DefendRegion);
                                    CUIManager.ShowOverlay("Attack", 0.2f);
                                    CAttackPanel attackScript = (CAttackPanel)CUIManager.GetOverlayScript("Attack");
                                    attackScript.SetCancelButtonState(false);

                                    mpTutorialHandler.mpTutorialPanel.mpConfirmHighlight.SetActiveRecursively(true);

                                    pUIScreen.SetEndPhaseButtonState(false);
                                    // The cost grows with the square of attacks already made this
                                    // turn. With AttackCost 100, the first attack costs 0, the
                                    // second 100 and the third 400. Entering GS_Attack charges the
                                    // same formula.
                                    int attackCost = (int)((float)CStatsManager.Stats.AttackCost * Math.Pow(mnAttacks, 2));
                                    if (FactionCash >= attackCost)
                                    {
                                        CUIManager.GetOverlay("Attack").GetComponent<CAttackPanel>().SetConfirmButtonState(true);
                                    }
                                    else
                                    {
                                        CUIManager.GetOverlay("Attack").GetComponent<CAttackPanel>().SetConfirmButtonState(false);
                                    }
                                    CUIManager.GetOverlay("Attack").GetComponent<CAttackPanel>().SetAttackCost(attackCost);

                                    ChangeGameState(EGameState.GS_Confirm);
									CUIManager.TrackCameraToPosition((AttackRegion.transform.position.x + DefendRegion.transform.position.x)*0.5f, 
																	(AttackRegion.transform.position.y + DefendRegion.transform.position.y)*0.5f);
                                }
                                // Narrows the clickable map: both regions once a pair exists,
                                // otherwise just the next tutorial target.
                                if (mpAttackRegion != null && mpDefendRegion != null)
                                {
                                    List<CRegion> lActiveRegions = new List<CRegion>();
                                    lActiveRegions.Add(mpAttackRegion);
                                    lActiveRegions.Add(mpDefendRegion);
                                    SetActiveRegions(lActiveRegions);
                                }
                                else if (mpAttackRegion != null)
                                {
                                    //highlight
                                    if (mpTutorialHandler.CurrentTutorial == ETutorialID.ETutorial14)
                                    {
                                        CRegion coahuila = mlRegions.Find(r => r.name.Equals("Coahuila"));
                                        CRegion chihuahua = mlRegions.Find(r => r.name.Equals("Chihuahua"));
                                        List<CRegion> lActiveRegions = new List<CRegion>();
                                        lActiveRegions.Add(coahuila);
                                        lActiveRegions.Add(chihuahua);
                                        SetActiveRegions(lActiveRegions);

                                        DestroyMissionIcons();
                                        AttachMissionIconOnRegion(coahuila);
                                    }
                                    else
                                        SetActiveRegionWithName("Chihuahua");
                                }
                            }
                        }
                    }
                }
                else
                {
                    // Cartel targeting: among its regions with more than one troop, picks the
                    // attacker–neighbour pair with the highest troop ratio against a different
                    // faction. For example, 6 vs 2 (3.0) loses to 4 vs 1 (4.0), and ties keep the
                    // first pair found because the test is strict.
                    List<CRegion> attackableRegions = new List<CRegion>();
                    foreach (CRegion poRegion in mpCurrentFaction.mlFactionRegions)
                    {
                        if (poRegion.mnTroops > 1)
                            attackableRegions.Add(poRegion);
                    }
                    float fBestRatio = 0.0f;
                    CRegion poBestRegion = null;
                    CRegion poDefRegion = null;
                    foreach (CRegion pAttack in attackableRegions)
                    {
                        foreach (CRegion pDefend in pAttack.mpConnectedRegions)
                        {
                            if (pAttack.mpFaction.meFaction != pDefend.mpFaction.meFaction)
                            {
                                float ratio = ((float)pAttack.mnTroops / (float)pDefend.mnTroops);
                                if (ratio > fBestRatio)
                                {
                                    fBestRatio = ratio;
                                    poBestRegion = pAttack;
                                    poDefRegion = pDefend;
                                }
                            }
                        }
                    }
                    AttackRegion = poBestRegion;
                    DefendRegion = poDefRegion;
                    if (AttackRegion != null && DefendRegion != null)
                    {
                        AttackRegion.RegionSelected = true;
                        DefendRegion.RegionSelected = true;
                        CreateLines(AttackRegion, DefendRegion);
                        if (mpAttackRegion != null && mpDefendRegion != null)
                        {
                            List<CRegion> lActiveRegions = new List<CRegion>();
                            lActiveRegions.Add(mpAttackRegion);
                            lActiveRegions.Add(mpDefendRegion);
                            SetActiveRegions(lActiveRegions);
                        }
                        mfCountdown = 4f;
                    }
                    // The state moves to attack even when no pair was found. The GS_Attack update
                    // then sees the null selection and passes the turn.
                    ChangeGameState(EGameState.GS_Attack);
                }
                break;
            case EGameState.GS_Confirm:
                break;
            case EGameState.GS_Attack:
                // With no attacker or defender there is nothing to resolve, so the turn passes and
                // the rest of this frame is skipped.
                if (AttackRegion == null || DefendRegion == null)
                {
                    NextFaction();
                    return;
                }

                // Until the battle handler reports the battle resolved, it is updated each frame
                // with this game as its argument.
                if (mpBattleHandler.IsBattleResolved)
                {
                    // With more than one troop left after the battle, the attacker takes the
                    // region: it gets one troop moved from the attacker and changes owner. With
                    // one troop or fewer, no region changes hands here and play returns to
                    // targeting.
                    if (AttackRegion.mnTroops > 1)
                    {
                        DefendRegion.SetTroops(1);
                        AttackRegion.RemoveTroops(1);

                        // attackingFaction and defendingFaction hold the attacker's and the
                        // defender's previous faction, as assigned here. The checks below test
                        // whether the defending faction has no regions left.
                        CFaction attackingFaction = AttackRegion.mpFaction;
                        CFaction defendingFaction = DefendRegion.mpFaction;
                        DefendRegion.SetNewFaction(AttackRegion.mpFaction);

                        // Elimination handling. If the player is eliminated, the game ends as a
                        // loss. Otherwise, if the attacker now owns every region, the story is won
                        // and the storyComplete key is saved in PlayerPrefs. Otherwise the beaten
                        // cartel leaves the turn order. Both endings return before any state
                        // change.
                        if (defendingFaction.mlFactionRegions.Count == 0)
                        {
                            // Police Lose
                            if (defendingFaction.IsPlayer)
                            {
                                CGameManager.ExitGame();
                                CUIManager.SetActiveScreen("GameOver", 0f, 0f, false, true);
                                CUIManager.GetScreen("GameOver").GetComponent<CGameOverScreen>().SetStoryEndgame(false);
                                return;
                            }
                            // Police Win
                            if (attackingFaction.mlFactionRegions.Count == mlRegions.Count)
                            {
                                CGameManager.ExitGame();
                                CUIManager.SetActiveScreen("GameOver", 0f, 0f, false, false);
                                CUIManager.GetScreen("GameOver").GetComponent<CGameOverScreen>().SetStoryEndgame(true);
                                PlayerPrefs.SetInt("storyComplete", 1);
                                CGameManager.mbStoryComplete = true;
                                return;
                            }
                            // Cartel Wins
                            mlActiveFactions.Remove(defendingFaction);
                        }
                        // After a capture, the attacker may move troops into the new region: the
                        // player through the Deploy panel, a cartel at once.
                        ChangeGameState(EGameState.GS_Deploy);
                    }
                    else
                    {
                        ChangeGameState(EGameState.GS_Target);
                    }
                }
                else
                {
                    mpBattleHandler.Update(this);
                }
                break;
            case EGameState.GS_Deploy:
                break;
            case EGameState.GS_SupportIntro:
            case EGameState.GS_AttackIntro:
                // The intro states wait out mfCountdown, which is 1.5 s on entry. The phase banner
                // starts hiding once less than 0.5 s remains.
                mfCountdown -= Time.deltaTime;
                if (mfCountdown < 0f)
                {
                    if (meGameState == EGameState.GS_SupportIntro)
                    {
                        if (mpCurrentFaction.IsPlayer)
                        {
                            // On the player's first turn the budget report is skipped and play
                            // goes straight to the event; later turns show the report first.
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
                break;
            default:
                break;
        }
    }

	
	/// <summary>
	/// Draws a dashed line from pRegion to each connected neighbour: with isFriendly, to neighbours
	/// of the same owner; otherwise, to neighbours of any other owner. Each line gets its own copy
	/// of the material so its tiling can be set per line.
	/// </summary>
	protected override void GetLines(CRegion pRegion, bool isFriendly)
    {
        foreach (CRegion poRegion in pRegion.mpConnectedRegions)
        {
			
			if((isFriendly && poRegion.mpFaction == pRegion.mpFaction) ||
					(!isFriendly && poRegion.mpFaction != pRegion.mpFaction))
			{
				
				GameObject goLine = new GameObject();
	            LineRenderer lRender = goLine.AddComponent<LineRenderer>();
				mlLineRenderers.Add(goLine);
				Material lineMat = new Material(mpLineMaterial);
				
				float distance = Vector3.Distance(pRegion.GetCentre(),poRegion.GetCentre());
				Vector2 textureScale = lineMat.mainTextureScale;
				// Tiling scales with length so the dashes keep the same size. A line of length 0.5
				// repeats the texture 7 times.
				textureScale.x = distance*14;
				lineMat.mainTextureScale = textureScale;
				
				// Layer 15 is also the mask used by the raycast in the Target state.
				goLine.layer = 15;
	            goLine.transform.parent = mpMap.transform;
				// The line sits at local z 790 under the map. Its two SetPosition points are in
				// local space because useWorldSpace is off.
				goLine.transform.localPosition = new Vector3(goLine.transform.position.x, goLine.transform.position.y, 790f);
	            lRender.useWorldSpace = false;
	            lRender.SetVertexCount(2);
	            lRender.SetPosition(0,  pRegion.GetCentre() );
	            lRender.SetPosition(1,  poRegion.GetCentre() );
	            lRender.SetWidth(0.03f, 0.03f);
	            lRender.material = lineMat;
			}
        }
    }

    /// <summary>
    /// The hire cost uses the selected attacker's unit-cost bonus, not pRegion's: HireCost 100 with
    /// a bonus of 0.5 costs 50, otherwise 100. It is checked against mnMoneyTemp, the running
    /// balance after the purchases already pending.
    /// </summary>
    public override bool CanRegionTroopAdd(CRegion pRegion)
    {
        int cost = (int)(CStatsManager.Stats.HireCost * (AttackRegion.meBonusRegion == ERegionBonus.RB_UnitCost ? AttackRegion.mnBonusAmount : 1f));
        if (pRegion != null && mnMoneyTemp >= cost)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Uses the same affordability test as CanRegionTroopAdd. The first troop added to a region
    /// also registers it in mlDeployRegions and starts its deployment, so DeployConfirm and
    /// DeployCancel can find it. No money is deducted here; DeployAdd recomputes mnMoneyTemp.
    /// </summary>
    public override bool RegionTroopAdd(CRegion pRegion)
    {
        int cost = (int)(CStatsManager.Stats.HireCost * (AttackRegion.meBonusRegion == ERegionBonus.RB_UnitCost ? AttackRegion.mnBonusAmount : 1f));
        if (pRegion != null && mnMoneyTemp >= cost)
        {
            if (!pRegion.RegionDeploying)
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
    /// Removal is delegated to the region. Hire paths pass true to CanRemoveTempTroop and
    /// RemoveTempTroop, while the exchange methods pass false.
    /// </summary>
    public override bool CanRegionTroopRemove(CRegion pRegion)
    {
        if (pRegion != null && pRegion.CanRemoveTempTroop(true))
        {
            return true;
        }
        return false;
    }

    public override bool RegionTroopRemove(CRegion pRegion)
    {
        if (pRegion != null && pRegion.RemoveTempTroop(true))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// A move costs money only when it adds to the target's pending count, since |temp + 1| &gt;
    /// |temp| holds for temp ≥ 0. With temp -2 (the region has sent two troops away), 1 &lt; 2, so
    /// returning a troop is free. With temp 0, 1 &gt; 0, so the move needs mnMoneyTemp ≥
    /// RedeployCost.
    /// </summary>
    public override bool RegionTroopExchanceTest(CRegion pFrom, CRegion pTo, bool costsResources = true)
    {
        if (pFrom == null || pTo == null)
        {
            return false;
        }
        if (costsResources && Mathf.Abs(pTo.mnTroopsTemp + 1) > Mathf.Abs(pTo.mnTroopsTemp) && mnMoneyTemp < CStatsManager.Stats.RedeployCost)
        {
            return false;
        }
        if (pFrom.CanRemoveTempTroop(false))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Applies the same tests as RegionTroopExchanceTest, registers both regions for deployment on
    /// first use, then moves one pending troop from pFrom to pTo. Money is not changed here;
    /// callers total the cost from mlDeployRegions.
    /// </summary>
    public override bool RegionTroopExchance(CRegion pFrom, CRegion pTo, bool costsResources = true)
    {
        if (pFrom == null || pTo == null)
        {
            return false;
        }
        if (costsResources && Mathf.Abs(pTo.mnTroopsTemp + 1) > Mathf.Abs(pTo.mnTroopsTemp) && mnMoneyTemp < CStatsManager.Stats.RedeployCost)
        {
            return false;
        }
        if (pFrom.CanRemoveTempTroop(false))
        {
            if (!pFrom.RegionDeploying)
            {
                mlDeployRegions.Add(pFrom);
                pFrom.StartTroopDeployment();
            }
            if (!pTo.RegionDeploying)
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
    /// Gates the add button of the Deploy panel. After a battle (GS_Deploy), it allows only a free
    /// move from the attacker into the captured region. Otherwise the tutorial step decides: step 6
    /// allows up to two pending troops on the attacker, step 7 up to three on the defender, and
    /// step 8 the normal Affairs, Hire or Redeploy test; any other step allows nothing.
    /// </summary>
    public override bool CanDeployAdd()
    {
        if (meGameState == EGameState.GS_Deploy)
        {
            if (AttackRegion != null && DefendRegion != null && RegionTroopExchanceTest(AttackRegion, DefendRegion, false))
            {
                return true;
            }
        }
        else
        {
            if (mpTutorialHandler.CurrentTutorial == ETutorialID.ETutorial6)
            {
                if (AttackRegion.mnTroopsTemp < 2)
                    return true;
            }
            else if (mpTutorialHandler.CurrentTutorial == ETutorialID.ETutorial7)
            {
                if (DefendRegion.mnTroopsTemp < 3)
                    return true;
            }
            else if (mpTutorialHandler.CurrentTutorial == ETutorialID.ETutorial8)
            {
                GameStats gameStats = CStatsManager.Stats;
                if (meBudgetState == EBudgetState.BS_Affairs)
                {
                    // Affairs can be raised while the previewed corruption after the current steps
                    // stays above zero. With corruption 5 and AffairsCorruption 2, steps one to
                    // three are allowed (5, 3, 1 > 0) and a fourth is refused (-1).
                    if ((mnCorruption - mnTroopChange * gameStats.AffairsCorruption) > 0)
                    {
                        // The cost of one more step is AffairsCost × (steps + 1), compared with
                        // actual cash rather than the preview.
                        int cost = gameStats.AffairsCost * (mnTroopChange+1);
                        if (FactionCash >= cost)
                        {
                            return true;
                        }
                    }
                }
                else if (meBudgetState == EBudgetState.BS_Hire)
                {
                    if (AttackRegion != null && CanRegionTroopAdd(AttackRegion))
                    {
                        return true;
                    }
                }
                else if (AttackRegion != null && DefendRegion != null && RegionTroopExchanceTest(AttackRegion, DefendRegion, true))
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Applies one add click. In GS_Deploy it moves a troop from attacker to defender at no cost.
    /// In the budget phase it raises the pending Affairs, Hire or Redeploy amount, recomputes the
    /// preview balance mnMoneyTemp from real cash and updates the money and cost displays; nothing
    /// is spent until DeployConfirm.
    /// </summary>
    public override void DeployAdd()
    {
        GameStats gameStats = CStatsManager.Stats;

        if (meGameState == EGameState.GS_Deploy)
        {
            RegionTroopExchance(AttackRegion, DefendRegion, false);
        }
        else
        {
            if (meBudgetState == EBudgetState.BS_Affairs)
            {
                if ((mnCorruption - mnTroopChange * gameStats.AffairsCorruption) > 0)
                {

                    int cost = gameStats.AffairsCost * (mnTroopChange + 1);
                    int newCorruption = mnCorruption - (mnTroopChange + 1) * gameStats.AffairsCorruption;
                    if (FactionCash - cost >= 0)
                    {
                        mnTroopChange++;
                        mnMoneyTemp = FactionCash - cost;
                        pUIScreen.SetMoney(mnMoneyTemp, mnTroopChange != 0);
                        // The preview clamps corruption at 0 for display only; DeployConfirm
                        // clamps the stored value.
                        pUIScreen.SetCorruption(newCorruption > 0 ? newCorruption : 0, mnTroopChange != 0);
                        CUIManager.GetOverlay("ActionInfo").GetComponent<CActionInfoPanel>().SetCost(cost);
                    }
                }
            }
            else if (meBudgetState == EBudgetState.BS_Hire)
            {
                if (RegionTroopAdd(AttackRegion))
                {
                    mnTroopChange++;
                    int cost = (int)(gameStats.HireCost * (AttackRegion.meBonusRegion == ERegionBonus.RB_UnitCost ? AttackRegion.mnBonusAmount : 1f));
                    // The preview balance is recomputed from real cash each time. For example,
                    // 6000 cash, a cost of 100 and 3 hires give 5700, with a shown cost of 300.
                    mnMoneyTemp = FactionCash - cost * mnTroopChange;
                    pUIScreen.SetMoney(mnMoneyTemp, mnTroopChange != 0);
                    CUIManager.GetOverlay("ActionInfo").GetComponent<CActionInfoPanel>().SetCost(FactionCash - mnMoneyTemp);
                }
            }
            else if (RegionTroopExchance(AttackRegion, DefendRegion))
            {
                // The redeploy cost counts only positive pending changes, so each moved troop is
                // charged once: Nayarit -2 and Sinaloa +2 give 2 troops × RedeployCost.
                mnTroopChange = 0;
                foreach (CRegion poRegion in mlDeployRegions)
                {
                    mnTroopChange += poRegion.mnTroopsTemp > 0 ? poRegion.mnTroopsTemp : 0;
                }
                mnMoneyTemp = FactionCash - gameStats.RedeployCost * mnTroopChange;
                pUIScreen.SetMoney(mnMoneyTemp, mnTroopChange != 0);
                CUIManager.GetOverlay("ActionInfo").GetComponent<CActionInfoPanel>().SetCost(FactionCash - mnMoneyTemp);
            }
        }
    }

    public override bool CanDeployRemove()
    {
        if (meGameState == EGameState.GS_Deploy)
        {

            return false;
        }
        return false;
    }

    /// <summary>
    /// Reverses DeployAdd. In GS_Deploy it moves a troop back from defender to attacker at no cost.
    /// In the budget phase it lowers the pending Affairs, Hire or Redeploy amount and recomputes
    /// the preview the same way.
    /// </summary>
    public override void DeployRemove()
    {
        GameStats gameStats = CStatsManager.Stats;

        if (meGameState == EGameState.GS_Deploy)
        {
            RegionTroopExchance(DefendRegion, AttackRegion, false);
        }
        else
        {
            if (meBudgetState == EBudgetState.BS_Affairs)
            {
                // The Affairs count never goes below zero. At zero steps the preview returns to
                // actual cash and corruption.
                if (mnTroopChange > 0)
                {
                    mnTroopChange--;

                    int cost = gameStats.AffairsCost * mnTroopChange;
                    int newCorruption = mnCorruption - mnTroopChange * gameStats.AffairsCorruption;
                    mnMoneyTemp = FactionCash - cost;
                    pUIScreen.SetMoney(mnMoneyTemp, mnTroopChange != 0);
                    pUIScreen.SetCorruption(newCorruption, mnTroopChange != 0);
                    CUIManager.GetOverlay("ActionInfo").GetComponent<CActionInfoPanel>().SetCost(cost);
                }
            }
            else if (meBudgetState == EBudgetState.BS_Hire)
            {
                if (RegionTroopRemove(AttackRegion))
                {
                    mnTroopChange--;
                    int cost = (int)(gameStats.HireCost * (AttackRegion.meBonusRegion == ERegionBonus.RB_UnitCost ? AttackRegion.mnBonusAmount : 1f));
                    mnMoneyTemp = FactionCash - cost * mnTroopChange;
                    pUIScreen.SetMoney(mnMoneyTemp, mnTroopChange != 0);
                    CUIManager.GetOverlay("ActionInfo").GetComponent<CActionInfoPanel>().SetCost(FactionCash - mnMoneyTemp);
                }
            }
            else if (RegionTroopExchance(DefendRegion, AttackRegion))
            {
                mnTroopChange = 0;
                foreach (CRegion poRegion in mlDeployRegions)
                {
                    mnTroopChange += poRegion.mnTroopsTemp > 0 ? poRegion.mnTroopsTemp : 0;
                }
                mnMoneyTemp = FactionCash - gameStats.RedeployCost * mnTroopChange;
                pUIScreen.SetMoney(mnMoneyTemp, mnTroopChange != 0);
                CUIManager.GetOverlay("ActionInfo").GetComponent<CActionInfoPanel>().SetCost(FactionCash - mnMoneyTemp);
            }
        }
    }

    /// <summary>
    /// Commits the pending changes. Affairs spends AffairsCost per step, lowers corruption by
    /// AffairsCorruption per step (floored at 0) and sets mbCorruptionAlter. Other modes apply each
    /// region's pending troops and clear the selection. After a battle the move is free and
    /// targeting resumes; otherwise the previewed balance becomes real cash.
    /// </summary>
    public override void DeployConfirm()
    {
        GameStats gameStats = CStatsManager.Stats;

        if (meBudgetState == EBudgetState.BS_Affairs)
        {
            FactionCash -= mnTroopChange * gameStats.AffairsCost;
            mnCorruption -= mnTroopChange * gameStats.AffairsCorruption;
            mnTroopChange = 0;
            if (mnCorruption < 0)
                mnCorruption = 0;
            pUIScreen.SetCorruption(mnCorruption, false);
            pUIScreen.PlayCorruptionAnimation();
            mbCorruptionAlter = true;
        }
        else
        {
            mnTroopChange = 0;
            foreach (CRegion poRegion in mlDeployRegions)
            {
                poRegion.ApplyTempTroop();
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
                // mnMoneyTemp already holds cash minus the total cost of the pending hire or
                // redeploy, so this assignment charges the whole batch at once.
                FactionCash = mnMoneyTemp;
            }
        }
    }

    /// <summary>
    /// Discards every pending troop change, restores the player's real money display and empties
    /// the deployment list. It is called when leaving Redeploy, Hire, Budget or Deploy.
    /// </summary>
    public override void DeployCancel()
    {
        CUIManager.HideOverlay("Deploy", 0.2f);
        foreach (CRegion poRegion in mlDeployRegions)
        {
            poRegion.CancelTroopDeployment();
        }

        if (mpCurrentFaction.IsPlayer)
        {
            pUIScreen.SetMoney(FactionCash, false);

        }
        mlDeployRegions.Clear();
        CUIManager.GetOverlay("ActionInfo").GetComponent<CActionInfoPanel>().SetCost(0);
    }

    /// <summary>
    /// Leaves the old budget mode and undoes its previews, then enters the new mode and shows its
    /// title and text. Choosing the active mode again switches to BS_None, so the action buttons
    /// act as toggles.
    /// </summary>
    public override void ChangeBudgetState(EBudgetState newState)
    {
        // The BS_None exception stops the toggle from calling itself forever.
        if (meBudgetState == newState && meBudgetState != EBudgetState.BS_None)
        {
            ChangeBudgetState(EBudgetState.BS_None);
            return;
        }

        string title = string.Empty, description = string.Empty;
        GameStats stats = CStatsManager.Stats;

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
                CUIManager.HideOverlay("Deploy", 0.2f);
                break;
            case EBudgetState.BS_Intel:
                pUIScreen.SetMoney(FactionCash, false);
                CUIManager.HideOverlay("Confirm", 0.2f);
                break;
            default:
                break;
        }

        meBudgetState = newState;
        if (meBudgetState == EBudgetState.BS_None)
        {
            CUIManager.HideOverlay("ActionInfo", 0.2f);
        }
        else
        {
            CUIManager.ShowOverlay("ActionInfo", 0.2f);
        }

        switch (meBudgetState)
        {
            // Redeploy is limited to Nayarit. An already selected Nayarit keeps the
            // Nayarit–Sinaloa pair active and draws lines to its friendly neighbours; any other
            // selection is dropped and only Nayarit is made clickable.
            case EBudgetState.BS_Redeploy:
                title = stats.RedeployTitle;
                description = stats.RedeployText;
                mnTroopChange = 0;
                mnMoneyTemp = FactionCash;
                if (AttackRegion != null)
                {
                    if (AttackRegion.mpFaction == mpCurrentFaction && AttackRegion.name.Equals("Nayarit"))
                    {
                        List<CRegion> lActiveRegions = new List<CRegion>();
                        lActiveRegions.Add(mlRegions.Find(r => r.name.Equals("Nayarit")));
                        lActiveRegions.Add(mlRegions.Find(r => r.name.Equals("Sinaloa")));
                        SetActiveRegions(lActiveRegions);
                        GetLines(AttackRegion, true);
                    }
                    else
                    {
                        AttackRegion.RegionSelected = false;
                        AttackRegion = null;
                    }
                }
                else
                {
                    SetActiveRegionWithName("Nayarit");
                }

                CUIManager.GetOverlay("ActionInfo").GetComponent<CActionInfoPanel>().SetCost(0);
                break;
            // Hire resets the preview to real cash and limits selection to Sinaloa. A selected
            // Sinaloa reopens the Deploy panel directly, and a selected enemy region is dropped.
            case EBudgetState.BS_Hire:
                title = stats.HireTitle;
                description = stats.HireText;
                mnTroopChange = 0;
                mnMoneyTemp = FactionCash;
                if (AttackRegion != null)
                {
                    if (AttackRegion.mpFaction == mpCurrentFaction && AttackRegion.name.Equals("Sinaloa"))
                    {
                        CGameManager.mpGame.UIScreen.SetEndPhaseButtonState(false);
                        CUIManager.ShowOverlay("Deploy", 0.2f);
                    }
                    else
                    {
                        CUIManager.HideOverlay("Deploy", 0.2f);
                    }
                }

                if (AttackRegion != null && AttackRegion.mpFaction != mpCurrentFaction)
                {
                    AttackRegion.RegionSelected = false;
                    AttackRegion = null;
                }

                SetActiveRegionWithName("Sinaloa");
                CUIManager.GetOverlay("ActionInfo").GetComponent<CActionInfoPanel>().SetCost(0);
                break;
            // Affairs needs no region, so the map is deactivated, any selection is dropped and the
            // Deploy panel opens at once for the corruption purchase.
            case EBudgetState.BS_Affairs:
                SetActiveRegions(null);
                mnTroopChange = 0;
                title = stats.AffairsTitle;
                description = stats.AffairsText;
                
                if (AttackRegion != null)
                {
                    AttackRegion.RegionSelected = false;
                    AttackRegion = null;
                }
                CGameManager.mpGame.UIScreen.SetEndPhaseButtonState(false);
                CUIManager.ShowOverlay("Deploy", 0.2f);
                CUIManager.GetOverlay("ActionInfo").GetComponent<CActionInfoPanel>().SetCost(0);
                break;
            // Intel keeps a selected fogged enemy region and shows its cost, and drops a
            // non-fogged selection. Only fogged regions stay active.
            case EBudgetState.BS_Intel:
                title = stats.IntelTitle;
                description = stats.IntelText;
                if (AttackRegion != null && AttackRegion.mpFaction != mpCurrentFaction && AttackRegion.RegionFOW)
                {
                    CGameManager.mpGame.UIScreen.SetEndPhaseButtonState(false);
                    CUIManager.ShowOverlay("Confirm", 0.2f);
                    CUIManager.GetOverlay("ActionInfo").GetComponent<CActionInfoPanel>().SetCost(CStatsManager.Stats.IntelCost);
                }
                else
                {
                    CUIManager.HideOverlay("Confirm", 0.2f);
                    CUIManager.GetOverlay("ActionInfo").GetComponent<CActionInfoPanel>().SetCost(0);
                }
                if (AttackRegion != null && !AttackRegion.RegionFOW)
                {
                    AttackRegion.RegionSelected = false;
                    AttackRegion = null;
                }
                List<CRegion> lFOW = mlRegions.FindAll(r => r.RegionFOW);
                SetActiveRegions(lFOW);
                break;
            default:
                ClearSelection();
                break;
        }
        if (meBudgetState != EBudgetState.BS_None)
        {
            CUIManager.GetOverlay("ActionInfo").GetComponent<CActionInfoPanel>().SetInfoText(title, description);
        }
    }

    /// <summary>
    /// Runs the exit actions of the current state, stores the new state, then runs its entry
    /// actions. Entry actions may call ChangeGameState or NextFaction again, so one call can pass
    /// through several states. Setting the current state again does nothing.
    /// </summary>
    public override void ChangeGameState(EGameState newState)
    {
        if (meGameState == newState)
        {
            return;
        }

        switch (meGameState)
        {
            case EGameState.GS_BudgetReport:
                CUIManager.HideOverlay("Budget", 0.0f);
                break;
            case EGameState.GS_Event:
                CUIManager.HideOverlay("Event", 0.5f);
                CUIManager.HideOverlay("Election", 0.5f);
                break;
            // Leaving the player's budget closes any open budget mode and renames the phase for
            // attacking. Pending deployments are cancelled whichever faction is acting.
            case EGameState.GS_Budget:
                if (mpCurrentFaction.IsPlayer)
                {
                    ChangeBudgetState(EBudgetState.BS_None);
                    pUIScreen.SetPhaseTitle("Attack Phase");
                }
                DeployCancel();
                CUIManager.HideOverlay("Action", 0.2f);
                break;
            case EGameState.GS_Deploy:
                DeployCancel();
                break;
            default:
                break;
        }

        meGameState = newState;

        switch (meGameState)
        {
            // The player's turn report pays the reward of the finished mission, rolls troop losses
            // from corruption, totals income, grades the street price and the losses, picks the
            // news line and fills the Budget panel. The mission is cleared at the end so its
            // reward is judged only once.
            case EGameState.GS_BudgetReport:
                if (mpCurrentFaction.IsPlayer)
                {
                    // The mission is judged before troop losses and before mbCorruptionAlter is
                    // cleared, so a KeepCorruption mission sees this cycle's Affairs purchases.
                    if (IsMissionComplete(mpCurrentMission))
                    {
                        GiveMissionReward(mpCurrentMission.Reward);
                    }
                    mbCorruptionAlter = false;
                    ClearSelection();

                    int losses = 0;
                    bool regionLost = false;
                    string lostRegion = string.Empty;
                    int regionsLost = 0;
                    // The list is indexed rather than enumerated, because RegionNewFaction moves a
                    // lost region out of this faction's list while the loop runs; the index then
                    // steps back to the region that took its place.
                    for (int i = 0; i < mpCurrentFaction.mlFactionRegions.Count; i++)
                    {
                        CRegion poRegion = mpCurrentFaction.mlFactionRegions[i];
                        int troops = poRegion.mnTroops;
                        for (int troop = 0; troop < troops; troop++)
                        {
                            float corruptionMultiplier = poRegion.meBonusRegion == ERegionBonus.RB_Corruption ? poRegion.mnBonusAmount : 1f;
                            // Each troop is rolled separately against corruption times the
                            // region's corruption bonus. With corruption 5 and no bonus, rolls
                            // below 5 lose the troop, roughly a 5 percent chance; a bonus of 2
                            // makes it roughly 10 percent.
                            if (NGUITools.RandomRange(0, 100) < (mnCorruption * corruptionMultiplier))
                            {
                                // After an election win, losses stop at one troop, so no region is
                                // emptied. Before a win, the last troop can be lost and the region
                                // passes to another faction.
                                if (mnNewPresidentTurn == 0 || poRegion.mnTroops > 1)
                                {
                                    losses++;
                                    poRegion.RemoveTroops(1);
                                    if (poRegion.mnTroops <= 0)
                                    {
                                        regionsLost++;
                                        RegionNewFaction(poRegion);
                                        lostRegion = poRegion.name;
                                        regionLost = true;
                                        i--;
                                    }
                                }
                            }
                        }
                    }
                    //Set overall variables
                    CUIManager.ShowOverlay("Budget", 0.5f);
                    CBudgetPanel script = CUIManager.GetOverlay("Budget").GetComponent<CBudgetPanel>();

                    int regionIncome = 0, eventBonus = 0, missionBonus = 0, budget = 0;
                    string reward_text = string.Empty, sell_text = string.Empty, loss_text = string.Empty,
                        price_text = "",
                        news_text = string.Empty,
                        mission_text = string.Empty;

                    // Income is summed over the regions still held after losses, and each RB_Cash
                    // region adds its bonus amount. These totals only go to the panel for display;
                    // this block does not change cash.
                    foreach (CRegion poRegion in mpCurrentFaction.mlFactionRegions)
                    {
                        regionIncome += poRegion.mnIncome;
                        if (poRegion.meBonusRegion == ERegionBonus.RB_Cash)
                        {
                            regionIncome += (int)poRegion.mnBonusAmount;
                        }
                    }

                    // Only the event's first effect counts toward the report, and only when it is
                    // a Money effect; a Flux of "-" makes it negative.
                    if (mpCurrentEvent != null && mpCurrentEvent.Effects != null && mpCurrentEvent.Effects[0].Type.Equals("Money"))
                    {
                        eventBonus += mpCurrentEvent.Effects[0].Flux == "-" ? -mpCurrentEvent.Effects[0].Value : mpCurrentEvent.Effects[0].Value;
                    }
                    if (mpCurrentMission != null && mpCurrentMission.Reward.RewardType.Equals("Money"))
                    {
                        missionBonus += mpCurrentMission.Reward.RewardValue;
                        reward_text = mpCurrentMission.Reward.Text;
                    }

                    budget += regionIncome + eventBonus + missionBonus;

                    // The same thresholds grade cartel aggression in NextFaction, so the price
                    // text matches how the cartels behave this turn.
                    if (mnAggressionFactor < mpDifficulty.PassiveRatio)
                    {
                        sell_text = CLocalisationManager.GetText("Operations_Report_StreetPrice_Low", CLocalisationManager.ETextType.EAllText);
                    }
                    else if (mnAggressionFactor >= mpDifficulty.AggressiveRatio)
                    {
                        sell_text = CLocalisationManager.GetText("Operations_Report_StreetPrice_High", CLocalisationManager.ETextType.EAllText);
                    }
                    else
                    {
                        sell_text = CLocalisationManager.GetText("Operations_Report_StreetPrice_Med", CLocalisationManager.ETextType.EAllText);
                    }

                    // The price is shown in whole thousands: 12345 becomes "12K".
                    int thousands = Mathf.FloorToInt(mnSellPrice * 0.001f);

                    price_text = thousands.ToString() + "K";

                    // The loss text follows this priority: several regions lost, then one region
                    // lost (named), then troops fired (counted), then no losses.
                    if (regionsLost > 1)
                    {
                        loss_text = CLocalisationManager.GetText("Operations_Report_RegionsLost_High", CLocalisationManager.ETextType.EAllText);
                        loss_text = loss_text.Replace("%NumberOfRegions", regionsLost.ToString());
                    }
                    else if (regionsLost == 1)
                    {
                        loss_text = CLocalisationManager.GetText("Operations_Report_1RegionLost_Medium", CLocalisationManager.ETextType.EAllText);
                        loss_text = loss_text.Replace("%Region", lostRegion);

                    }
                    else if (losses > 0)
                    {
                        loss_text = CLocalisationManager.GetText("Operations_Report_OfficersFired_Low", CLocalisationManager.ETextType.EAllText);
                        loss_text = loss_text.Replace("%UnitsSacked", losses.ToString());
                    }
                    else
                    {
                        loss_text = CLocalisationManager.GetText("Operations_Report_NoOfficers_Lowest", CLocalisationManager.ETextType.EAllText);
                    }
                    // Turn 2 gets no news. Otherwise, on a turn two past a multiple of
                    // ElectionTurns, the election headline names the incumbent; on other turns the
                    // news is the mission's reward text, filled in from the current event's
                    // mission.
                    if(mnTurn != 2)
                    {
                        if(mnTurn%CStatsManager.Stats.ElectionTurns == 2)
                        {
                            news_text = CLocalisationManager.GetText("Operations_Report_Election_State_Text", CLocalisationManager.ETextType.EAllText);
                            news_text = news_text.Replace("%Character",CStatsManager.Election.ElectionIncumbentName);
                        }
                        else
                        {
                            if(mpCurrentMission != null)
                            {
                                news_text = mpCurrentMission.Reward.Text;
                                news_text = news_text.Replace("%Faction",mpCurrentEvent.EventMission.Faction);
                                news_text = news_text.Replace("%Region",mpCurrentEvent.EventMission.Region);
                                news_text = news_text.Replace("%Value",mpCurrentEvent.EventMission.Value.ToString());
                            }
                            else news_text = string.Empty;
                        }
                    }
                    else news_text = string.Empty;

                    string title = CLocalisationManager.GetText("Operations_Report_Title", CLocalisationManager.ETextType.EAllText);
                    script.SetBudget(mpCurrentEvent, regionIncome, eventBonus, missionBonus, budget, 
                                    mbAdvisorDead, reward_text, price_text, sell_text, 
                                    mnCorruption.ToString(), loss_text, news_text, title);
                    mpCurrentMission = null;
                }
                break;
            // Chooses the player's event for this turn. Turns 1 and 3 get fixed scripted events
            // and turn 2 gets none. Later turns check, in order: an election every ElectionTurns
            // turns, its result the turn after, the one-off advisor event, then a random event
            // with EventChance percent. An election returns early without calling SetCurrentEvent
            // and leaves play to the election panel.
            case EGameState.GS_Event:
                if (mpCurrentFaction.IsPlayer)
                {
                    ClearSelection();
                    SetActiveRegions(mlRegions);

                    int id = -1;
                    GameStats gameStats = CStatsManager.Stats;
                    GameEvent currentEvent = null;
                    if (mnTurn == 1)
                    {
                        currentEvent = CStatsManager.ScriptedEvents[3];
                    }
                    else if (mnTurn == 2)
                    {
                        currentEvent = null;
                    }
                    else if (mnTurn == 3)
                    {
                        currentEvent = CStatsManager.ScriptedEvents[4];
                    }
                    else
                    {
                        if (mnNewPresidentTurn == 0 && mnTurn % gameStats.ElectionTurns == 0)
                        {
                            CUIManager.ShowOverlay("Election", -1);
                            CUIManager.GetOverlay("Election").GetComponent<CElectionPanel>().StartElection(mnElectionNum++);
                            mpCurrentMission = null;
                            mpCurrentEffect = null;
                            return;
                        }
                        else if (mnNewPresidentTurn == 0 && mnTurn % gameStats.ElectionTurns == 1)
                        {
                            // The chance of winning follows the election panel's percentage: at
                            // 60, rolls 1 to 59 win. A win records the turn in mnNewPresidentTurn,
                            // which stops further elections and switches random events to the
                            // post-election list.
                            if (NGUITools.RandomRange(1, 100) < (int)CUIManager.GetOverlay("Election").GetComponent<CElectionPanel>().CurrentPercentage)
                            {
                                currentEvent = CStatsManager.ScriptedEvents[2];
                                mnNewPresidentTurn = mnTurn;
                            }
                            else
                            {
                                currentEvent = CStatsManager.ScriptedEvents[1];
                            }
                        }
                        else if (!mbAdvisorDead && mnTurn >= gameStats.AdvisorDeadTurns)
                        {
                            currentEvent = CStatsManager.ScriptedEvents[0];
                            mbAdvisorDead = true;
                        }
                        else if (NGUITools.RandomRange(0, 99) < CStatsManager.Stats.EventChance)
                        {
                            List<GameEvent> eventlist = new List<GameEvent>();
                            foreach (GameEvent pE in CStatsManager.Events)
                            {
                                if (mnTurn >= pE.EventTurn)
                                    eventlist.Add(pE);
                            }
                            if (mnNewPresidentTurn == 0)
                            {
                                foreach (GameEvent pE in CStatsManager.PreElectionEvents)
                                {
                                    if (mnTurn >= pE.EventTurn)
                                        eventlist.Add(pE);
                                }
                            }
                            else
                            {
                                foreach (GameEvent pE in CStatsManager.PostElectionEvents)
                                {
                                    if (mnTurn >= pE.EventTurn)
                                        eventlist.Add(pE);
                                }
                            }


                            id = NGUITools.RandomRange(0, eventlist.Count - 1);
                            currentEvent = eventlist[id];
                        }
                        else
                        {
                            currentEvent = null;
                        }
                    }
                    // SetCurrentEvent applies the effects or sets up the mission; for a null event
                    // it moves straight to the budget phase.
                    SetCurrentEvent(currentEvent);
                }
                break;
            // At the player's budget start, corruption rises by 4 or 5 after turn 1; after an
            // election win the rise is halved and rounded down, giving 2 in both cases. Then the
            // instructions and any event info are shown, fog of war is recomputed for the player
            // and the action panel opens. A cartel instead adds troops to random regions.
            case EGameState.GS_Budget:
                if (mpCurrentFaction.IsPlayer)
                {
                    if (mnTurn > 1)
                    {
                        GameStats gameStats = CStatsManager.Stats;

                        int corruption = NGUITools.RandomRange(4, 5);
                        if (mnNewPresidentTurn != 0)
                        {
                            corruption = Mathf.FloorToInt(corruption * 0.5f);
                        }
                        ChangeCorruption(corruption);
                        pUIScreen.SetCorruption(mnCorruption, false);
                    }
                    CUIManager.ShowOverlay("ActionInfo", 1);
                    CActionInfoPanel script = (CActionInfoPanel)CUIManager.GetOverlayScript("ActionInfo");
                    script.SetInfoText(
                        CLocalisationManager.GetText("Support_Phase_Instruction_Title", CLocalisationManager.ETextType.EAllText),
                        CLocalisationManager.GetText("Support_Phase_Instruction", CLocalisationManager.ETextType.EAllText));
                    script.HideCost();
                    if (mpCurrentEffect != null || mpCurrentMission != null)
                    {
                        CUIManager.ShowOverlay("EventInfo", 0.2f);
                        CEventInfo eventScript = CUIManager.GetOverlay("EventInfo").GetComponent<CEventInfo>();
                        eventScript.SetEventInfo(mpCurrentEvent, null, null);

                        // The event info is filled with the first mission faction and the first
                        // mission region, where they exist.
                        eventScript.SetEventInfo(mpCurrentEvent, mlMissionFactions.Count > 0 ? mlMissionFactions[0] : null, mlMissionRegions.Count > 0 ? mlMissionRegions[0] : null);
                    }

                    ClearSelection();
                    SetActiveRegions(mlRegions);
                    foreach (CRegion poRegion in mlRegions)
                    {
                        poRegion.SetFOWOverride(false);
                        poRegion.DetectFOW(mpCurrentFaction);
                    }
                    // for the tutorial
                    CUIManager.TrackCameraToOriginOffset(-0.3f, 0.0f);
                    CUIManager.ShowOverlay("Action", 0.2f);
                }
                else
                {
                    ClearSelection();
                    if (mpBattleHandler != null && !mpBattleHandler.mbBattleSkipped)
                    {
                        SetActiveRegions(null);
                    }
                    mpCurrentFaction.StoryIncreaseTroopsInRandomRegions();
                }
                break;
            // On a cartel's turn, aggression sets the chance of attacking and the allowed targets.
            // Aggressive cartels may fight anyone. A passive cartel skips its turn unless the
            // player attacked it this event, and then targets only the player. After the first
            // attack, each further attack needs a roll of 1 to 100 within the chance: 0.6 becomes
            // 60, and rolls of 61 to 100 end the turn.
            case EGameState.GS_Target:
                ClearSelection();

                if (!mpCurrentFaction.IsPlayer)
                {
                    float fAttackChance = 0f;
                    bool cartelFight = true;
                    bool playerFight = true;
                    bool playerPriority = false;

                    if (mpCurrentFaction.meAggression == EAggression.A_Aggressive)
                    {
                        fAttackChance = CStatsManager.Stats.AggressiveAttackChance*100;
                    }
                    else if (mpCurrentFaction.meAggression == EAggression.A_Neutral)
                    {
                        // A neutral cartel may pick targets in regions that have already been
                        // attacked only if the player has not attacked it this event. Once
                        // attacked, playerFight stays true.
                        if (mlMissionFactionsAttacked.Find(f => f == mpCurrentFaction) == null)
                        {
                            playerFight = false;
                        }
                        fAttackChance = CStatsManager.Stats.NeutralAttackChance*100;
                    }
                    else //passive
                    {
                        if (mlMissionFactionsAttacked.Find(f => f == mpCurrentFaction) == null)
                        {
                            NextFaction();
                            break;
                        }
                        cartelFight = false;
                    }
                    if (mnAttacks > 0 && NGUITools.RandomRange(1, 100) > fAttackChance)
                    {
                        NextFaction();
                        break;
                    }


                    // GetRegionToAttack receives the flags for fighting other cartels, fighting
                    // the player and preferring the player; a null result ends the turn.
                    RegionPair regionsToAttack = mpCurrentFaction.GetRegionToAttack(cartelFight, playerFight, playerPriority);
                    mnAttacks++;
                    if (regionsToAttack == null)
                    {
                        NextFaction();
                        break;
                    }
                    AttackRegion = regionsToAttack.mpAttack;
                    DefendRegion = regionsToAttack.mpDefend;

                    if (AttackRegion != null && DefendRegion != null)
                    {
                        
                        AttackRegion.RegionSelected = true;
                        DefendRegion.RegionSelected = true;
                        // Lines and highlights are drawn only while battles are shown, or when
                        // there is no battle handler; a skipped battle resolves without them.
                        if (mpBattleHandler != null && !mpBattleHandler.mbBattleSkipped)
                        {
                            CreateLines(AttackRegion, DefendRegion);
                            if (mpAttackRegion != null && mpDefendRegion != null)
                            {
                                List<CRegion> lActiveRegions = new List<CRegion>();
                                lActiveRegions.Add(mpAttackRegion);
                                lActiveRegions.Add(mpDefendRegion);
                                SetActiveRegions(lActiveRegions);
                            }
                        }
                        else if (mpBattleHandler == null)
                        {
                            CreateLines(AttackRegion, DefendRegion);
                            if (mpAttackRegion != null && mpDefendRegion != null)
                            {
                                List<CRegion> lActiveRegions = new List<CRegion>();
                                lActiveRegions.Add(mpAttackRegion);
                                lActiveRegions.Add(mpDefendRegion);
                                SetActiveRegions(lActiveRegions);
                            }
                        }
                        mfCountdown = 2f;
                    }
                    ChangeGameState(EGameState.GS_Attack);
                }
                break;
            // A player attack starts the visible battle, records the defender's faction and region
            // for the mission checks, then charges AttackCost × (attacks so far)² before counting
            // this attack. Cartel attacks run visibly or in fast mode depending on the skip flag.
            case EGameState.GS_Attack:
                if (mpCurrentFaction.IsPlayer)
                {
                    mpSelector.alpha = 0;
                    mpTutorialHandler.mpTutorialPanel.mpInfoFrame.SetActiveRecursively(false);
                    mpBattleHandler.InitializeBattle(mpAttackRegion, mpDefendRegion, true, true);
                    DestroyMissionIcons();
                    mpTutorialHandler.mpTutorialPanel.mpConfirmHighlight.SetActiveRecursively(false);
                    pUIScreen.SetEndPhaseButtonState(false);
                    if (mlMissionFactionsAttacked.Find(f => f == mpDefendRegion.mpFaction) == null)
                    {
                        mlMissionFactionsAttacked.Add(mpDefendRegion.mpFaction);
                    }
                    if (mlMissionRegionsAttacked.Find(r => r == mpDefendRegion) == null)
                    {
                        mlMissionRegionsAttacked.Add(mpDefendRegion);
                    }
                    float lastcash = FactionCash;
                    mpCurrentFaction.ChangeCash((int)-(Math.Pow(mnAttacks,2)*CStatsManager.Stats.AttackCost));
                    pUIScreen.SetMoney(FactionCash, false);
                    mnAttacks++;

                }
                else
                {
                    if (!mpBattleHandler.mbBattleSkipped)
                    {
                        mpBattleHandler.InitializeBattle(mpAttackRegion, mpDefendRegion, false, false);
                        pUIScreen.SetEndPhaseButtonState(false);
                    }
                    else
                    {
                        mpBattleHandler.FastInitialize(mpAttackRegion, mpDefendRegion);
                    }
                }
                break;
            // After a capture, the player gets the Deploy panel with text naming the region and
            // the battle's cash reward. A cartel moves half its attacking troops at once, rounded
            // down (7 troops move 3), and targets again.
            case EGameState.GS_Deploy:
                if (mpCurrentFaction.IsPlayer)
                {
                    CGameManager.mpGame.UIScreen.SetEndPhaseButtonState(false);
                    CUIManager.ShowOverlay("Deploy", 0.2f);
                    CUIManager.GetOverlay("DefendRegionInfo").GetComponent<CRegionInfo>().SetRegionInfo(DefendRegion);

                    CUIManager.ShowOverlay("ActionInfo", 1);
                    CActionInfoPanel script = (CActionInfoPanel)CUIManager.GetOverlayScript("ActionInfo");
                    string description = CLocalisationManager.GetText("Battle_Screen_Redeploy_Instruction", CLocalisationManager.ETextType.EAllText);
                    description = description.Replace("%Region", DefendRegion.name);
                    description = description.Replace("%Cash", mpBattleHandler.nRewardCash.ToString());
                    script.SetInfoTextRedeploy(CLocalisationManager.GetText("Battle_Screen_Redeploy_Instruction_Title", CLocalisationManager.ETextType.EAllText),
                                               description);
                }
                else
                {
                    int troopsToRedeploy = (int)((float)AttackRegion.mnTroops * 0.5f);
                    DefendRegion.AddTroops(troopsToRedeploy);
                    AttackRegion.RemoveTroops(troopsToRedeploy);
                    ChangeGameState(EGameState.GS_Target);
                }
                break;
            case EGameState.GS_End:
                NextFaction();
                break;
            // The intro states set a 1.5 s countdown that Update runs down. The support intro
            // activates the whole map; the attack intro activates only regions that border
            // enemies.
            case EGameState.GS_SupportIntro:
                SetActiveRegions(mlRegions);
                mfCountdown = 1.5f;
                break;
            case EGameState.GS_AttackIntro:
                SetActiveRegions(mpCurrentFaction.GetRegionWithEnemyConnections(1));
                mfCountdown = 1.5f;
                break;
            default:
                break;
        }

    }

    /// <summary>
    /// Called when the player ends a phase; moves to the phase that follows. From the budget phase
    /// it goes on only while mbNewAttackPhase is set, and ending targeting enters GS_End, which
    /// passes the turn.
    /// </summary>
    public override void NextPhase()
    {
        switch (meGameState)
        {
            case EGameState.GS_None:
                ChangeGameState(EGameState.GS_Budget);
                break;
            case EGameState.GS_BudgetReport:
                ChangeGameState(EGameState.GS_Event);
                break;
            case EGameState.GS_Event:
                ChangeGameState(EGameState.GS_Budget);
                break;
            case EGameState.GS_Budget:
                if (mbNewAttackPhase)
                {
                    ChangeGameState(EGameState.GS_AttackIntro);
                }
                break;
            case EGameState.GS_Target:
                ChangeGameState(EGameState.GS_End);
                break;
            case EGameState.GS_Deploy:
                ChangeGameState(EGameState.GS_Target);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Searches the active factions in order and returns null when none has this type.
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
    /// Creates a faction with its three colours and gives it every scene region already owned by
    /// this faction type. It then sets its cash to zero and adds it to both the active list and the
    /// full faction list. The call order decides the faction's index.
    /// </summary>
    protected CFaction CreateFaction(EFaction eFaction, bool isPlayer)
    {
        CFaction faction = new CFaction(eFaction, isPlayer, CGameManager.GetFactionColourNormal(eFaction), CGameManager.GetFactionColourHighlight(eFaction), CGameManager.GetFactionColourInactive(eFaction));
        List<CRegion> factionRegions = new List<CRegion>(GameObject.FindObjectsOfType(typeof(CRegion)) as CRegion[]);
        factionRegions = factionRegions.FindAll(r => r.mpFaction != null && r.mpFaction.meFaction == eFaction);
        faction.SetFactionRegions(factionRegions);

        faction.SetCash(0);
        mlActiveFactions.Add(faction);
        mlFactions.Add(faction);
        return faction;
    }

    /// <summary>
    /// Passes the turn to the next active faction, wrapping to index 0 and counting a new turn
    /// after the last one. For the player it recomputes aggression and sell price, collects income,
    /// clears temporary bonuses and grades every cartel, then waits in GS_None for NextPhase. A
    /// cartel collects scaled cash and starts with the support intro if it is at index 1, otherwise
    /// with its budget.
    /// </summary>
    public override void NextFaction()
    {
        DeleteLines();
        mnCurrentFaction++;
        if (mnCurrentFaction >= mlActiveFactions.Count)
        {
            mnCurrentFaction = 0;
            mnTurn++;
        }
        mpCurrentFaction = mlActiveFactions[mnCurrentFaction];
        mnAttacks = 0;

        mbNewFaction = false;
        mbNewAttackPhase = true;

        
        CUIManager.HideOverlay("EventInfo", 0);
        if (mpCurrentFaction.IsPlayer)
        {
            if (mpBattleHandler != null && mpBattleHandler.BattlePanel != null)
            {
                mpBattleHandler.mbBattleSkipped = false;
                UIScreen.SetSkipBattleButtonState(false);
            }

            // The aggression factor is the player's share of regions: 6 of 12 gives 0.5. After an
            // election win it decays per turn; with a rate of 0.9, two turns later it is 0.5 ×
            // 0.81 = 0.405. The sell price is this factor times MaxPrice.
            mnAggressionFactor = (float)mpCurrentFaction.mlFactionRegions.Count / (float)mlRegions.Count;
            if (mnNewPresidentTurn > 0)
                mnAggressionFactor = mnAggressionFactor * Mathf.Pow((CStatsManager.Stats.CartelCashDecayRate), (mnTurn - mnNewPresidentTurn));
            Debug.Log("Aggression: " + mnAggressionFactor);
            mnSellPrice = (int)(mnAggressionFactor * CStatsManager.Stats.MaxPrice);
            pUIScreen.SetSellPrice(mnSellPrice * 0.001f);

            mpCurrentFaction.CollectCash(1f);
            pUIScreen.SetMoney(FactionCash, false);
            pUIScreen.PlayMoneyAnimation();

            // Every cartel gets the same aggression: passive below PassiveRatio, aggressive at or
            // above AggressiveRatio, neutral otherwise. The player always gets A_None.
            foreach (CFaction poFaction in mlActiveFactions)
            {
                poFaction.ClearTempBonuses();

                EAggression eAggression;
                if (poFaction.IsPlayer)
                {
                    eAggression = EAggression.A_None;
                }
                else if (mnAggressionFactor < mpDifficulty.PassiveRatio)
                {
                    eAggression = EAggression.A_Passive;
                }
                else if (mnAggressionFactor >= mpDifficulty.AggressiveRatio)
                {
                    eAggression = EAggression.A_Aggressive;
                }
                else
                {
                    eAggression = EAggression.A_Neutral;
                }
                poFaction.SetAgression(eAggression);
            }

            pUIScreen.SetPhaseTitle("Support Phase");
            ChangeGameState(EGameState.GS_None);
        }
        else
        {
            // Cartel income grows with the player's region share; a factor of 0.4 and a scale of 2
            // give CollectCash(0.8).
            mpCurrentFaction.CollectCash(CStatsManager.Stats.CartelCashScale * mnAggressionFactor);
            if (mnCurrentFaction == 1)
            {
                pUIScreen.SetPhaseTitle("Cartel Turn");
                ChangeGameState(EGameState.GS_SupportIntro);
            }
            else
            {
                ChangeGameState(EGameState.GS_Budget);
            }
        }
        pUIScreen.SetPhaseLogo(mpCurrentFaction.meFaction);
    }

    /// <summary>
    /// Applies an event effect. It picks the target faction (Police means the current faction,
    /// Cartel a random cartel from index 1, Random any active faction), then that faction's target
    /// regions or all regions, then applies the signed value according to the effect type.
    /// </summary>
    private void AddEventEffects(GameEvent pEvent)
    {
        if (pEvent.Effects == null) return;
        Debug.Log("**** EventEffects ****");
        foreach (GameEffect pEffect in pEvent.Effects)
        {
            switch (pEffect.Faction)
            {
                case "Police":
                    mlMissionFactions.Add(mpCurrentFaction);
                    break;
                case "Cartel":
                    mlMissionFactions.Add(mlActiveFactions[NGUITools.RandomRange(1, mlActiveFactions.Count - 1)]);
                    break;
                case "Random":
                    mlMissionFactions.Add(mlActiveFactions[NGUITools.RandomRange(0, mlActiveFactions.Count - 1)]);
                    break;
                default:
                    break;
            }

            // Effects act on the first chosen faction only; with no chosen faction it is null.
            CFaction faction = mlMissionFactions.Count > 0 ? mlMissionFactions[0] : null;
            switch (pEffect.Region)
            {

                case "Random":
                    if (faction != null)
                        mlMissionRegions.Add(faction.mlFactionRegions[NGUITools.RandomRange(0, faction.mlFactionRegions.Count - 1)]);
                    break;
                case "All":
                    if (faction != null)
                        mlMissionRegions.AddRange(faction.mlFactionRegions);
                    else
                        mlMissionRegions.AddRange(mlRegions);
                    break;
                default:
                    break;
            }


            // A Flux of "-" negates the value: Value 3 with "-" gives -3.
            int value = pEffect.Flux == "-" ? -pEffect.Value : pEffect.Value;
            switch (pEffect.Type)
            {
                case "Corruption":
                    ChangeCorruption(value);
                    Debug.Log("Event: Corruption " + value);
                    return;
                case "Money":
                    Debug.Log("Event: Money " + faction.meFaction.ToString() + "  " + value);
                    // Money cannot go below zero: 200 cash and a change of -500 leave 0. The
                    // player's display is refreshed, with the money animation only for gains.
                    if((faction.mnCash + value) < 0)
                    {
                        faction.SetCash(0);
                    }
                    else
                    {
                        faction.ChangeCash(value);
                    }
                    if (faction.IsPlayer)
                    {
                        pUIScreen.SetMoney(faction.mnCash, false);
                        if (value > 0)
                        {
                            pUIScreen.PlayMoneyAnimation();
                        }
                    }
                    Debug.Log(pEffect.Faction + " " + pEffect.Region + " Cash " + value);
                    return;
                case "MissTurn":
                    faction.SetMissNextTurn(true);
                    Debug.Log("Event: Miss Turn");
                    return;
                case "Troops":
                case "Troop":
                    foreach (CRegion poRegion in mlMissionRegions)
                    {
                        // Positive values add troops to each target region. Negative values remove
                        // them, and a region left with zero or fewer troops passes to another
                        // faction through RegionNewFaction.
                        if (value > 0)
                        {
                            poRegion.AddTroops(value);
                        }
                        else
                        {
                            poRegion.RemoveTroops(-value);
                            if (poRegion.mnTroops <= 0)
                            {
                                RegionNewFaction(poRegion);
                            }
                        }
                    }
                    Debug.Log("Event Troops: " + pEffect.Faction + " " + pEffect.Region + "  " + value);
                    return;
                case "Attack":
                    faction.AddTemporyAttack(value);
                    Debug.Log("Event Attack: " + pEffect.Faction + " " + pEffect.Region + "  " + value);
                    return;
                case "Defence":
                    faction.AddTemporyDefence(value);
                    Debug.Log("Event Defence: " + pEffect.Faction + " " + pEffect.Region + "  " + value);
                    return;
                default:
                    return;
            }
        }

    }

    /// <summary>
    /// Replaces the current event. It destroys the old mission icons and clears the mission lists,
    /// then does one of three things: with no event, it moves to the budget phase; with an event
    /// that has no mission, it applies the effects; otherwise it picks the mission's faction and
    /// regions, shows the tutorial overlay and puts an icon on each mission region.
    /// </summary>
    private void SetCurrentEvent(GameEvent pEvent)
    {
        foreach (GameObject currentMarker in mlMissionRegionTargets)
        {
            GameObject.DestroyImmediate(currentMarker);
        }

        mlMissionRegions.Clear();
        mlMissionFactions.Clear();
        mlMissionRegionsAttacked.Clear();
        mlMissionFactionsAttacked.Clear();
        mlMissionRegionTargets.Clear();

        mpCurrentEvent = pEvent;
        if (mpCurrentEvent == null)
        {
            mpCurrentMission = null;
            mpCurrentEffect = null;
            ChangeGameState(EGameState.GS_Budget);
            return;
        }
        mpCurrentMission = mpCurrentEvent.EventMission;
        mpCurrentEffect = null;

        CEventInfo script = CUIManager.GetOverlay("EventInfo").GetComponent<CEventInfo>();
        if (mpCurrentMission == null)
        {
            if (mpCurrentEvent.Effects != null && mpCurrentEvent.Effects.Length > 0)
            {
                AddEventEffects(mpCurrentEvent);
                mpCurrentEffect = mpCurrentEvent.Effects[0];
            }
            return;
        }
        switch (mpCurrentMission.Faction)
        {
            case "Police":
                mlMissionFactions.Add(mpCurrentFaction);
                break;
            case "Cartel":
                mlMissionFactions.Add(mlActiveFactions[NGUITools.RandomRange(1, mlActiveFactions.Count - 1)]);
                break;
            case "Random":
                mlMissionFactions.Add(mlActiveFactions[NGUITools.RandomRange(0, mlActiveFactions.Count - 1)]);
                break;
            default:
                break;
        }

        switch (mpCurrentMission.Region)
        {
            // Takes one random region of the first mission faction; the break stops the loop after
            // that faction.
            case "Random":
                foreach (CFaction faction in mlMissionFactions)
                {
                    int regionid = NGUITools.RandomRange(0, faction.mlFactionRegions.Count - 1);
                    mlMissionRegions.Add(faction.mlFactionRegions[regionid]);
                    break;
                }
                break;
            // Picks the weakest region across the mission factions. Because the test is <=, a
            // later region with equal troops replaces an earlier one, and the start value of 1000
            // skips regions with more than 1000 troops.
            case "Weakest":
                int lowestTroops = 1000;
                CRegion weakestRegion = null;
                foreach (CFaction faction in mlMissionFactions)
                {
                    foreach (CRegion region in faction.mlFactionRegions)
                    {
                        if (region.mnTroops <= lowestTroops)
                        {
                            weakestRegion = region;
                            lowestTroops = weakestRegion.mnTroops;
                        }

                    }
                }
                if (weakestRegion != null)
                {
                    mlMissionRegions.Add(weakestRegion);
                }
                break;
            case "Any":
                foreach (CFaction faction in mlMissionFactions)
                {
                    mlMissionRegions.AddRange(faction.mlFactionRegions);
                }
                break;
        }
        CUIManager.ShowOverlay("Tutorial", 0.2f);
        LogMission(mpCurrentMission);
        foreach (CRegion currentRegion in mlMissionRegions)
        {
            GameObject prefab = Resources.Load("Prefabs/MissionIcon") as GameObject;
            GameObject icon = GameObject.Instantiate(prefab) as GameObject;
            Vector3 localPosition = icon.transform.localPosition;
            icon.transform.parent = currentRegion.mpTroop.transform;
            icon.transform.localPosition = Vector3.zero;
            // The icon keeps the prefab's own local offset, now relative to the region's troop
            // object.
            icon.transform.localPosition = localPosition;
            mlMissionRegionTargets.Add(icon);
        }
    }

    /// <summary>
    /// Writes a short description of the mission to the debug log; for unknown types only the
    /// header is logged.
    /// </summary>
    private void LogMission(GameMission pMission)
    {
        if (pMission == null) return;
        Debug.Log("**** EventMission ****");
        switch (pMission.Type)
        {
            case "Corruption":
                Debug.Log("Corruption: " + pMission.Value);
                break;
            case "KeepCorruption":
                Debug.Log("Do not lower corruption");
                break;
            case "Troop":
            case "Troops":
            case "TroopNumber":
                Debug.Log("Troops " + pMission.Value);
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
    /// Judges the mission at the budget report; empty mission lists pass the region and faction
    /// checks. Corruption passes at or below the target (5 vs 10 passes). KeepCorruption fails once
    /// an Affairs purchase was confirmed. Troop types need every mission region to hold at least
    /// Value troops. Hold needs the player to own all mission regions, DontHold none of them.
    /// Attack needs every mission faction and region attacked, DontAttack none. Unknown types fail.
    /// </summary>
    private bool IsMissionComplete(GameMission pMission)
    {
        if (pMission == null)
        {
            Debug.Log("null mission");
            return false;
        }
        switch (pMission.Type)
        {
            case "Corruption":
                if (mnCorruption > pMission.Value)
                {
                    Debug.Log("Mission Failed");
                    return false;
                }
                else
                {
                    Debug.Log("Mission Complete");
                    return true;
                }
            case "KeepCorruption":
                if (mbCorruptionAlter)
                {
                    Debug.Log("Mission Failed");
                    return false;
                }
                else
                {
                    Debug.Log("Mission Complete");
                    return true;
                }
            case "Troop":
            case "Troops":
            case "TroopNumber":
                foreach (CRegion poRegion in mlMissionRegions)
                {
                    if (pMission.Value > poRegion.mnTroops)
                    {
                        Debug.Log("Mission Failed");
                        return false;
                    }
                }
                Debug.Log("Mission Complete");
                return true;
            case "Hold":
                foreach (CRegion poRegion in mlMissionRegions)
                {
                    if (!poRegion.mpFaction.IsPlayer)
                    {
                        Debug.Log("Mission Failed");
                        return false;
                    }
                }
                Debug.Log("Mission Complete");
                return true;
            case "DontHold":
                foreach (CRegion poRegion in mlMissionRegions)
                {
                    if (poRegion.mpFaction.IsPlayer)
                    {
                        Debug.Log("Mission Failed");
                        return false;
                    }
                }
                Debug.Log("Mission Complete");
                return true;
            case "Attack":
                foreach (CFaction faction in mlMissionFactions)
                {
                    if (mlMissionFactionsAttacked.FindAll(f => f == faction).Count == 0)
                    {
                        Debug.Log("Mission Failed");
                        return false;
                    }
                }
                foreach (CRegion region in mlMissionRegions)
                {
                    if (mlMissionRegionsAttacked.FindAll(r => r == region).Count == 0)
                    {
                        Debug.Log("Mission Failed");
                        return false;
                    }
                }
                Debug.Log("Mission Complete");
                return true;
            case "DontAttack":
                foreach (CFaction faction in mlMissionFactions)
                {
                    if (mlMissionFactionsAttacked.FindAll(f => f == faction).Count > 0)
                    {
                        Debug.Log("Mission Mission Failed");
                        return false;
                    }
                }
                foreach (CRegion region in mlMissionRegions)
                {
                    if (mlMissionRegionsAttacked.FindAll(r => r == region).Count > 0)
                    {
                        Debug.Log("Mission Failed");
                        return false;
                    }
                }
                Debug.Log("Mission Complete");
                return true;
            default:
                Debug.Log("Failed");
                return false;
        }
    }

    /// <summary>
    /// Pays a mission reward to the current faction. Corruption goes through ChangeCorruption, so a
    /// negative value lowers it within 0 to 100. Troops with Region "Random" go to one of the
    /// faction's regions; any other Region value adds them to all its regions. Attack and Defence
    /// add temporary bonuses.
    /// </summary>
    private void GiveMissionReward(GameReward pReward)
    {
        if (pReward == null) return;

        Debug.Log("**** EventReward ****");
        switch (pReward.RewardType)
        {
            case "Corruption":
                Debug.Log("Reward Corruption: " + pReward.RewardValue);
                ChangeCorruption(pReward.RewardValue);
                break;
            case "Money":
                Debug.Log("Reward Money: " + pReward.RewardValue);
                mpCurrentFaction.ChangeCash(pReward.RewardValue);
                pUIScreen.SetMoney(FactionCash, false);
                pUIScreen.PlayMoneyAnimation();
                break;
            case "Troops":
                Debug.Log("Reward Region: " + pReward.Region + " Troops: " + pReward.RewardValue);
                if (pReward.Region == "Random")
                {
                    CRegion poRegion = mpCurrentFaction.mlFactionRegions[NGUITools.RandomRange(0, mpCurrentFaction.mlFactionRegions.Count - 1)];
                    poRegion.AddTroops(pReward.RewardValue);
                }
                else
                {
                    foreach (CRegion poRegion in mpCurrentFaction.mlFactionRegions)
                    {
                        poRegion.AddTroops(pReward.RewardValue);
                    }
                }
                break;
            case "Attack":
                Debug.Log("Reward Attack: " + pReward.RewardValue);
                mpCurrentFaction.AddTemporyAttack(pReward.RewardValue);
                break;
            case "Defence":
                Debug.Log("Reward Defence: " + pReward.RewardValue);
                mpCurrentFaction.AddTemporyDefence(pReward.RewardValue);
                break;
            default:
                Debug.Log("Can't find rewards: " + pReward.RewardType);
                break;
        }
    }

    /// <summary>
    /// Adds the change and clamps the result to 0 to 100: 98 + 5 gives 100, and 3 - 5 gives 0.
    /// </summary>
    private void ChangeCorruption(int deltaCorruption)
    {
        mnCorruption += deltaCorruption;
        mnCorruption = Mathf.Clamp(mnCorruption, 0, 100);
    }

    /// <summary>
    /// Hands a region lost by the current faction to another faction and gives it 3 troops. A
    /// deactivated faction is used if any exists; it becomes active and sets mbNewFaction.
    /// Otherwise a random cartel from index 1 takes the region. If the current faction then holds
    /// no regions, the game-over screen is shown as a loss.
    /// </summary>
    private void RegionNewFaction(CRegion region)
    {
        CFaction newFaction;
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

        if (mpCurrentFaction.mlFactionRegions.Count == 0)
        {
            Debug.Log("Lose Game");
            CGameManager.ExitGame();
            CUIManager.SetActiveScreen("GameOver", 0f, 0f, false, true);
            CUIManager.GetScreen("GameOver").GetComponent<CGameOverScreen>().SetStoryEndgame(false);
            return;
        }

    }
}
