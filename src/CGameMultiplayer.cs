/*
 * Runs a turn-based multiplayer territory game on a Unity board. It fills the faction list, deals
 * the map regions, troops and starting cash among the factions, then steps each faction through a
 * state machine: turn banner, support (budget) phase, targeting, attack, post-battle deploy and
 * end of turn. Update polls mouse clicks on human turns or makes the computer's choices for the
 * current state, while ChangeGameState, ChangeBudgetState and NextPhase do each state's exit and
 * entry work. AttackRegion and DefendRegion hold the shared selection that every phase reads.
 * Troop changes are staged as temporary counts in the regions listed in mlDeployRegions, with
 * mnMoneyTemp tracking the cash left, until DeployConfirm applies them or DeployCancel drops them.
 */
using UnityEngine;
using System.Collections.Generic;

public class CGameMultiplayer : CGame
{
	//================================================================================
	// Data
	//================================================================================
	
	private CFaction		mpPolice;

	//================================================================================
	// Functions
	//================================================================================
	
	public CGameMultiplayer()
	{
		
	}
	
	/// <summary>
	/// Setting this also drives the selection UI on a human turn. A non-null region shows its info
	/// overlay and aims the selector at the region's troop. The selector is snapped there only
	/// while hidden (alpha 0); when it is already visible only selectorPos changes, and Update
	/// glides the panel across. The null test comes first, so clearing works even before any
	/// faction is current. Setting null, or any value on a computer turn, hides both the selector
	/// and the overlay.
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
			if (mpAttackRegion != null && mpCurrentFaction.IsPlayer)
			{
				CUIManager.ShowOverlay("AttackRegionInfo",0.0f);
		    	mpAttackRegionInfo.SetRegionInfo(value);

				selectorPos.x = mpAttackRegion.mpTroop.transform.position.x;
				selectorPos.y = mpAttackRegion.mpTroop.transform.position.y;

				if (mpSelector.alpha == 0.0f)
				{
					mpSelector.transform.position = new Vector3(selectorPos.x, selectorPos.y , mpSelector.transform.position.z);
					mpSelector.alpha = 1.0f;
				}
			}
		    else
			{
				mpSelector.alpha = 0.0f;
				CUIManager.HideOverlay("AttackRegionInfo",0.0f);
			}
		}
	}
	
	/// <summary>
	/// Works like AttackRegion but for the defender's overlay. It makes the selector visible and
	/// retargets selectorPos without snapping, so a visible selector glides from attacker to
	/// defender. Clearing it hides only the overlay and leaves the selector as it is.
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
				CUIManager.ShowOverlay("DefendRegionInfo",0.0f);
		    	mpDefendRegionInfo.SetRegionInfo(value);

				mpSelector.alpha = 1.0f;
				selectorPos.x = mpDefendRegion.mpTroop.transform.position.x;
				selectorPos.y = mpDefendRegion.mpTroop.transform.position.y;
		    }
		    else
			{
				CUIManager.HideOverlay("DefendRegionInfo",0.0f);
			}
		}
	}
		
	/// <summary>
	/// The order of steps matters: the selector panel and the overlay scripts are fetched before
	/// AttackRegion and DefendRegion are cleared, because their setters use both. mnCurrentFaction
	/// is set to -1 before NextFaction so the first active faction is picked rather than skipped.
	/// </summary>
	public override void Initialise ()
	{
		base.Initialise();

		// Load game board
		GameObject	pPrefab = Resources.Load("Prefabs/Gameplay") as GameObject;
		mpMap = Object.Instantiate(pPrefab) as GameObject;
		// The board is parented under the 2D UI root at unit scale, pushed back to z 7000 in local
		// space.
		mpMap.transform.parent = GameObject.Find("UI Root (2D)").transform;
		mpMap.transform.localScale = Vector3.one;
		mpMap.transform.localPosition = new Vector3(0.0f, 0.0f, 7000.0f);
		mpMap.name = "Gameplay";
		
		// Find selection panel
		mpSelector = GameObject.Find("UI Root (2D)").transform.FindChild("SelectedPanel").gameObject.GetComponent<UIPanel>();
		// Hidden until a region is selected; the AttackRegion setter reads alpha 0 as the sign to
		// snap the panel into place.
		mpSelector.alpha = 0.0f;

		GameStats	pStats = CStatsManager.Stats;
		mnAttacks = 0;
		// Screen used throughout for the money display, phase title and end-phase button.
		pUIScreen = CUIManager.GetScreen("GameplayMultiplayer").GetComponent<CUIScreen>();
		
		// Initialise map
		mlDeployRegions = new List<CRegion>();
		mlLineRenderers = new List<GameObject>();
		mpLineMaterial = Resources.Load("LineRender/LineMaterial") as Material;		

		// Copy factions for region assignment
		List<CFaction> factionsCopy = new List<CFaction>();
		// The copy is used up while dealing regions, with factions dropping out as their quota
		// fills, so mlActiveFactions itself stays intact.
		factionsCopy.AddRange(mlActiveFactions);		
		
		// Set narc region faction
		mpPolice = GetFactionFromType(EFaction.F_Police);
			
		// Generate the board
		mlRegions = new List<CRegion>(Object.FindObjectsOfType(typeof(CRegion)) as CRegion[]);		
		// Every faction gets an equal share of regions, and the last one in the list also takes
		// the remainder. Example: 20 regions and 3 factions give 6 each with 2 left over, so the
		// quotas are 6, 6 and 8. When SetFactions built the list, the police faction is last and
		// receives the remainder.
		int			nRegionAverage = mlRegions.Count / mlActiveFactions.Count;
		int			nRegionLeftOver = mlRegions.Count % mlActiveFactions.Count;
		
		List<int>	nFactionCounts = new List<int>();
		List<int>	nCumulativeCounts = new List<int>();
		
		// Calculate region count for each faction
		for (int i = 0; i < factionsCopy.Count; i++)
		{		
			if (i == factionsCopy.Count - 1)
			{
				nFactionCounts.Add(nRegionAverage + nRegionLeftOver);
			}
			else
			{
				nFactionCounts.Add(nRegionAverage);
			}
		}
		
		// Calculate cumulative count values
		int	nCumulativeTotal = 0;
		// Running totals turn the quotas into ranges for a weighted draw: quotas 6, 6 and 8 give
		// 6, 12 and 20, so a draw of 0 to 5 picks the first faction, 6 to 11 the second and 12 to
		// 19 the third.
		for (int i = 0; i < factionsCopy.Count; i++)
			{
			nCumulativeTotal += nFactionCounts[i];
			nCumulativeCounts.Add(nCumulativeTotal);
		}
		
		// Assign regions
		foreach (CRegion region in mlRegions)
		{			
			// Fallback when no quota is left: the region goes to a random active faction.
			if (nCumulativeCounts.Count <= 0)
			{
				region.SetInitialFaction(mlActiveFactions[NGUITools.RandomRange(0, mlActiveFactions.Count - 1)]);
			}
			else
			{
				// The draw is weighted by the remaining quotas, so a faction's chance shrinks as
				// it receives regions and every quota ends up filled. Example: remaining quotas 6,
				// 5 and 8 give totals 6, 11 and 19; a draw of 9 is not below 6 but is below 11, so
				// the second faction gets the region and its quota drops to 4.
				int	nRandomRegion = NGUITools.RandomRange(0, nCumulativeTotal - 1);
				
				// Find the faction the random value falls into
				for (int j = 0; j < nCumulativeCounts.Count; j++)
				{
					if (nRandomRegion < nCumulativeCounts[j])
					{
						region.SetInitialFaction(factionsCopy[j]);
						nFactionCounts[j]--;
			
						// A faction whose quota is used up is removed at the same index from all
						// three parallel lists so they stay aligned; the break below leaves the
						// loop straight after.
						if (nFactionCounts[j] <= 0)
						{
							factionsCopy.RemoveAt(j);
							nFactionCounts.RemoveAt(j);
							nCumulativeCounts.RemoveAt(j);						
							j--;
						}
						
						// Recalculate cumulative counts
						nCumulativeTotal = 0;
						// The totals are rebuilt after every assignment, because one quota changed
						// and a removal shifts the later entries.
						for (int k = 0; k < factionsCopy.Count; k++)
						{
							nCumulativeTotal += nFactionCounts[k];
							nCumulativeCounts[k] = nCumulativeTotal;
						}
					
						break;
					}
				}
			}
		}
		
		// Setup initial troops
		foreach (CRegion region  in mlRegions)
		{
			// Every region starts with the same configured troop count.
			region.mnTroops = CGame.mpStats.MultiplayerTroopsPerRegion;
		}			
		
		// Detect any FOW regions
		foreach (CRegion region  in mlRegions)
		{
			// Fog of war is worked out from the current faction's view; NextFaction repeats this
			// for each human faction when its turn starts.
			region.DetectFOW(mpCurrentFaction);
		}		
		
		// Setup initial faction money
		foreach (CFaction faction in mlActiveFactions)
		{			
			faction.SetCash(CGame.mpStats.StartingCash);
		}		
		
		// Initialise Overlays
		mpAttackRegionInfo = CUIManager.GetOverlayScript("AttackRegionInfo") as CRegionInfo;
		mpDefendRegionInfo = CUIManager.GetOverlayScript("DefendRegionInfo") as CRegionInfo;

		// Start
		AttackRegion = DefendRegion = null;
		mnTurn = 1;
		// -1 tells NextFaction to take the first active faction as is; with mnTurn at 1, no income
		// is collected on this first step.
		mnCurrentFaction = -1;
    	NextFaction();

		// Initialise battle handler
		mpBattleHandler = new CBattleHandler();		
	}
	
	/// <summary>
	/// Rebuilds both faction lists from an array of slots: slot i becomes faction type i + 1, so
	/// slot 0 maps to EFaction value 1. Empty slots are skipped, a player slot makes a human
	/// faction, and the easy, medium and hard AI levels map to passive, neutral and aggressive. A
	/// police faction is always appended last to both lists.
	/// </summary>
	public void SetFactions(EMultiplayerFaction[] eFactions)
	{
		mlFactions.Clear();
		mlActiveFactions.Clear();
		
		CFaction faction = null;
		
		for (int i = 0; i < eFactions.Length; i++)
		{
			if (eFactions[i] == EMultiplayerFaction.MF_None) continue;
			
			if (eFactions[i] == EMultiplayerFaction.MF_Player)
			{
				faction = CreateFaction((EFaction)(i + 1),true);
			}
			else
			{
				faction = CreateFaction((EFaction)(i + 1),false);
				switch (eFactions[i])
				{
				case EMultiplayerFaction.MF_AIEasy:
					faction.SetAgression(EAggression.A_Passive);
					break;
				case EMultiplayerFaction.MF_AIMedium:
					faction.SetAgression(EAggression.A_Neutral);
					break;
				case EMultiplayerFaction.MF_AIHard:
					faction.SetAgression(EAggression.A_Aggressive);
					break;
				}
			}
			mlFactions.Add(faction);
			mlActiveFactions.Add(faction);
		}
		
		faction = CreateFaction(EFaction.F_Police,false);
		mlFactions.Add(faction);
		mlActiveFactions.Add(faction);
	}	
	
	/// <summary>
	/// Runs every frame: scrolls the attack lines, eases the selector towards selectorPos, then
	/// handles the current game state, reading mouse clicks on human turns and making the
	/// computer's choices otherwise.
	/// </summary>
	public override void Update ()
	{
		// Line render material animation
		foreach (GameObject lineObj in mlLineRenderers)
		{
			LineRenderer line = lineObj.GetComponent<LineRenderer>();

			Vector2 offset = line.material.mainTextureOffset;
			// Scrolls each line's texture one UV unit per second to the left, giving the lines
			// their moving look.
			offset.x -= Time.deltaTime * 1.0f;
			line.material.mainTextureOffset = offset;
		}	
		
		// Move selection panel
		if (mpSelector != null && (mpSelector.transform.position.x != selectorPos.x || mpSelector.transform.position.y != selectorPos.y))
		{
			Vector3	pos = mpSelector.transform.position;
			// Exponential easing: each frame covers 7 × deltaTime of the remaining gap, about 12%
			// at 60 frames per second, so the panel slows as it nears its target. The exact
			// equality test above means it keeps moving in ever smaller steps until both
			// coordinates match.
			pos.x += (selectorPos.x - pos.x) * Time.deltaTime * 7.0f;
			pos.y += (selectorPos.y - pos.y) * Time.deltaTime * 7.0f;
			
			mpSelector.transform.position = pos;
		}	
		
		switch (meGameState)
		{
		case EGameState.GS_Budget:
			// Computer factions did their support work on entering this state, so here they move
			// straight on to targeting on the next frame.
			if (mpCurrentFaction.IsPlayer)
			{
				if (Input.GetMouseButtonDown(0))
				{
					Ray pRay = CUIManager.mpCamera.ScreenPointToRay(Input.mousePosition);
					RaycastHit pHit;
					
					// This ray uses no layer mask, unlike the target phase; the CRegion is looked
					// up on the parent of the hit collider. A click that hits nothing leaves the
					// current action mode via BS_None.
					if (Physics.Raycast(pRay, out pHit, Mathf.Infinity))
					{
						CRegion hitRegion = pHit.collider.gameObject.transform.parent.GetComponent<CRegion>();
						
						if (hitRegion != null)
						{
							switch (meBudgetState)
							{
							// Redeploy moves troops between two linked regions of the player's
							// own: AttackRegion is the source and DefendRegion the destination.
							// Only own, selectable regions react to clicks.
							case EBudgetState.BS_Redeploy:
								if (hitRegion.mpFaction == mpCurrentFaction && hitRegion.RegionSelectable)
								{
									// Once both ends are chosen, further clicks are ignored; this
									// break leaves the whole switch, so the highlighting below is
									// not redone either.
									if (AttackRegion != null && DefendRegion != null)
									{
										break;
									}
									else if (AttackRegion == hitRegion)
									{
										// New attack region selection when deselecting 
										DeleteLines();
										// Clicking the source again clears both ends, hides the
										// Deploy panel and lets the phase be ended again.
										AttackRegion.RegionSelected = false;
										AttackRegion = null;
	
										if (DefendRegion != null)
										{
											DefendRegion.RegionSelected = false;
											DefendRegion = null;
										}
										
										CGameManager.mpGame.UIScreen.SetEndPhaseButtonState(true);
										CUIManager.HideOverlay("Deploy",0.2f);
									}
									else if (AttackRegion != null && AttackRegion.mpConnectedRegions.IndexOf(hitRegion) >= 0)
									{
										// A region linked to the source becomes the destination,
										// replacing any earlier one. Lines are redrawn between the
										// pair, ending the phase is blocked while the Deploy panel
										// is open, and the camera centres on the midpoint of the
										// two regions.
										if (DefendRegion != null)
										{
											DefendRegion.RegionSelected = false;
											DefendRegion = null;
										}
										
										DefendRegion = hitRegion;
										DefendRegion.RegionSelected = true;
	
										DeleteLines();										
										CreateLines(AttackRegion,DefendRegion);

										CGameManager.mpGame.UIScreen.SetEndPhaseButtonState(false);
										CUIManager.ShowOverlay("Deploy",0.2f);
										CUIManager.TrackCameraToPosition((AttackRegion.transform.position.x + DefendRegion.transform.position.x) * 0.5f, (AttackRegion.transform.position.y + DefendRegion.transform.position.y) * 0.5f);											
									}
									else
									{
										// Any other own region replaces the source. GetLines is
										// called with true here and with false in the target
										// phase.
										if (AttackRegion != null)
										{
											DeleteLines();
											AttackRegion.RegionSelected = false;
										}
																			
										CGameManager.mpGame.UIScreen.SetEndPhaseButtonState(true);
										CUIManager.HideOverlay("Deploy",0.2f);

										AttackRegion = hitRegion;
										AttackRegion.RegionSelected = true;
										if (AttackRegion.mpFaction == mpCurrentFaction)
										{
											// New attack region selected
											GetLines(AttackRegion,true);
										}

									}
									
									// Highlighting narrows as the selection grows: only the two
									// ends once both are set, then the source plus its own
									// neighbours, and otherwise every own region that has an own
									// neighbour.
									if (AttackRegion != null && DefendRegion != null)
									{
										// Set highlighted regions
										List<CRegion> activeRegions = new List<CRegion>();
										activeRegions.Add(mpAttackRegion);
										activeRegions.Add(mpDefendRegion);	
										SetActiveRegions(activeRegions);									
									}
									else if (mpAttackRegion != null && mpAttackRegion.mpFaction == mpCurrentFaction)
									{
										// Set highlighted regions
										List<CRegion> activeRegions = mpAttackRegion.GetOwnRegionConnections();
										activeRegions.Add(mpAttackRegion);
										SetActiveRegions(activeRegions);											
									}
									else
									{
										List<CRegion> activeList = mpCurrentFaction.GetRegionWithOwnConnections();
										SetActiveRegions(activeList);
									}
									
								}
								break;
							case EBudgetState.BS_Hire:
								// Hiring acts on one own region, and clicking it again deselects
								// it. The Deploy panel refreshes its button states before showing,
								// so they match the region just chosen.
								if (hitRegion.mpFaction == mpCurrentFaction)
								{
									if (AttackRegion == hitRegion)
									{
										AttackRegion.RegionSelected = false;
										AttackRegion = null;
										
										CGameManager.mpGame.UIScreen.SetEndPhaseButtonState(true);
										CUIManager.HideOverlay("Deploy",0.2f);
									}
									else
									{
										if (AttackRegion != null)
										{
											AttackRegion.RegionSelected = false;										
										}
										
										AttackRegion = hitRegion;
										AttackRegion.RegionSelected = true;
	
										if (AttackRegion.mpFaction == mpCurrentFaction)
										{
											CGameManager.mpGame.UIScreen.SetEndPhaseButtonState(false);
											CDeployPanel pPanel = CUIManager.GetOverlayScript("Deploy") as CDeployPanel;
											pPanel.UpdateButtonStates();
											CUIManager.ShowOverlay("Deploy",0.2f);
										}
										else
										{
											CGameManager.mpGame.UIScreen.SetEndPhaseButtonState(true);
											CUIManager.HideOverlay("Deploy",0.2f);
										}
									}
								}
								break;
							case EBudgetState.BS_Bribe:
								// Bribing acts on any region flagged selectable, following the
								// same toggle pattern as hiring.
								if (hitRegion.RegionSelectable)
								{
									if (AttackRegion == hitRegion)
									{
										AttackRegion.RegionSelected = false;
										AttackRegion = null;
										
										CGameManager.mpGame.UIScreen.SetEndPhaseButtonState(true);
										CUIManager.HideOverlay("Deploy",0.2f);
									}
									else
									{
										if (AttackRegion != null)
										{
											AttackRegion.RegionSelected = false;										
										}
										
										AttackRegion = hitRegion;
										AttackRegion.RegionSelected = true;
	
										if (AttackRegion.RegionSelectable)
										{
											CGameManager.mpGame.UIScreen.SetEndPhaseButtonState(false);
											CDeployPanel pPanel = CUIManager.GetOverlayScript("Deploy") as CDeployPanel;
											pPanel.UpdateButtonStates();
											CUIManager.ShowOverlay("Deploy",0.2f);
										}
										else
										{
											CGameManager.mpGame.UIScreen.SetEndPhaseButtonState(true);
											CUIManager.HideOverlay("Deploy",0.2f);
										}
									}
								}
								break;
							case EBudgetState.BS_Intel:
								// Intel can be bought only for regions under fog. Clicking the
								// selected region again drops the cost preview and restores the
								// real money display.
								if (AttackRegion == hitRegion)
								{
									AttackRegion.RegionSelected = false;
									AttackRegion = null;
									
									CGameManager.mpGame.UIScreen.SetEndPhaseButtonState(true);
									CUIManager.HideOverlay("Confirm",0.2f);
									
									CUIManager.GetOverlay("ActionInfo").GetComponent<CActionInfoPanel>().SetCost(0);
									pUIScreen.SetMoney(FactionCash,false);
								}
								else if (hitRegion.RegionFOW)
								{
									if (AttackRegion != null)
									{
										AttackRegion.RegionSelected = false;										
									}
									
									AttackRegion = hitRegion;
									AttackRegion.RegionSelected = true;
									int nCost = CStatsManager.Stats.IntelCost;

									CGameManager.mpGame.UIScreen.SetEndPhaseButtonState(false);
									CUIManager.ShowOverlay("Confirm",0.2f);
								
									CConfirmPanel pPanel = CUIManager.GetOverlayScript("Confirm") as CConfirmPanel;
									// Confirm is disabled when the purchase would take cash below
									// zero. Example: cash 80 and IntelCost 100 give -20, so
									// Confirm is off, yet the display still previews 80 - 100 as a
									// pending change.
									if (FactionCash - nCost < 0)
									{
										pPanel.SetConfirmButtonState(false);
									}
									else
									{
										pPanel.SetConfirmButtonState(true);
									}
									
									CUIManager.GetOverlay("ActionInfo").GetComponent<CActionInfoPanel>().SetCost(nCost);
									pUIScreen.SetMoney(FactionCash - nCost,true);
								}
								break;
							// With no action mode set, clicks just toggle a single selected
							// region.
							default:
								// Update faction regions
								if (AttackRegion == hitRegion)
								{
									AttackRegion.RegionSelected = false;
									AttackRegion = null;
								}
								else
								{
									if (AttackRegion != null)
									{
										AttackRegion.RegionSelected = false;										
									}
	
									AttackRegion = hitRegion;
									AttackRegion.RegionSelected = true;
								}
								break;
							}
						}
					}
					else
					{
						ChangeBudgetState(EBudgetState.BS_None);
					}
				}		
			}
			else
			{
				// Computer turns skip the budget phase's input handling and go to targeting.
				ChangeGameState(EGameState.GS_Target);
			}
			break;
			
		case EGameState.GS_Target:
			// Any click in the target phase starts fading the instruction overlay over one second.
			if (Input.GetMouseButtonDown(0)) CUIManager.HideOverlay("ActionInfo",1.0f);
			
			// Update faction regions
			if (mpCurrentFaction.IsPlayer)
			{
				if (Input.GetMouseButtonDown(0))
				{
					Ray pRay = CUIManager.mpCamera.ScreenPointToRay(Input.mousePosition);
					RaycastHit pHit;
					
					// The mask 1 << 15 limits the ray to colliders on layer 15.
					if (Physics.Raycast(pRay, out pHit, Mathf.Infinity, 1 << 15))
					{
						CRegion hitRegion = pHit.collider.gameObject.transform.parent.GetComponent<CRegion>();
						
						if (hitRegion != null)
						{
							// An own selectable region toggles as the attacker, and lines are
							// drawn from it when it is chosen.
							if (hitRegion.mpFaction == mpCurrentFaction && hitRegion.RegionSelectable)
							{					
								if (AttackRegion == hitRegion)
								{
									// Deselect attack region
									DeleteLines();
									AttackRegion.RegionSelected = false;
									AttackRegion = null;
								}
								else
								{
									if (AttackRegion != null)
									{
										// Deselect old attack region
										DeleteLines();										
										AttackRegion.RegionSelected = false;
									}
									
									AttackRegion = hitRegion;
									AttackRegion.RegionSelected = true;											
									
									// Setup attack lines
									GetLines(AttackRegion,false);
								}
							}
							else if (AttackRegion != null && hitRegion.mpFaction != mpCurrentFaction && AttackRegion.mpConnectedRegions.IndexOf(hitRegion) >= 0)
							{
								// Select defend region
								DefendRegion = hitRegion;
								// A linked enemy region next to the selected attacker completes
								// the pair and opens the Attack panel for confirmation, with the
								// camera centred between the two regions.
								DefendRegion.RegionSelected = true;
								
								// Setup attack						
								mfCountdown = 1.0f;
								
								DeleteLines();
								CreateLines(AttackRegion,DefendRegion);

								CUIManager.ShowOverlay("Attack",0.2f);
								pUIScreen.SetEndPhaseButtonState(false);
								
								// The cost grows with the square of the attacks already made this
								// turn. With AttackCost 10, the first attack (mnAttacks 0) is
								// free, then 10, 40 and 90. The confirm button is enabled only
								// when cash covers it; the money is taken on entering GS_Attack.
								int	nCost = (int)(CStatsManager.Stats.AttackCost * (Mathf.Pow(mnAttacks,2.0f)));

								if (FactionCash >= nCost)
								{
									CUIManager.GetOverlay("Attack").GetComponent<CAttackPanel>().SetConfirmButtonState(true);																		
								}
								else
								{
									CUIManager.GetOverlay("Attack").GetComponent<CAttackPanel>().SetConfirmButtonState(false);																			
								}
								
								CUIManager.GetOverlay("Attack").GetComponent<CAttackPanel>().SetAttackCost(nCost);
								
								// GS_Confirm has no per-frame work, so play waits there until
								// another call changes the state.
								ChangeGameState(EGameState.GS_Confirm);
								CUIManager.TrackCameraToPosition((AttackRegion.transform.position.x + DefendRegion.transform.position.x) * 0.5f, (AttackRegion.transform.position.y + DefendRegion.transform.position.y) * 0.5f);									
							}
							else if (hitRegion.mpFaction == mpCurrentFaction && hitRegion.mnTroops > 1)
							{
								if (AttackRegion != null)
								{
									// Deselect old attack region
									DeleteLines();										
									AttackRegion.RegionSelected = false;
								}
								
								AttackRegion = hitRegion;
								AttackRegion.RegionSelected = true;
	
								// Setup attack lines
								GetLines(AttackRegion,false);
							}
							else
							{
								ClearSelection();
							}
							
							if (mpAttackRegion != null && mpDefendRegion != null)
							{
								// Set highlighted regions
								List<CRegion> activeRegions = new List<CRegion>();
								activeRegions.Add(mpAttackRegion);
								activeRegions.Add(mpDefendRegion);										
								SetActiveRegions(activeRegions);
							}
							else if (mpAttackRegion != null)
							{
								// Set highlighted regions
								List<CRegion> activeRegions = mpAttackRegion.GetEnemyRegionConnections();
								activeRegions.Add(mpAttackRegion);
								SetActiveRegions(activeRegions);											
							}
							else
							{
								// With nothing selected, highlighting returns to every own region
								// with at least one enemy link, the same set used when entering
								// the target phase.
								List<CRegion> activeList = mpCurrentFaction.GetRegionWithEnemyConnections(1);
								SetActiveRegions(activeList);
							}
						}
					}
					else
					{
						// Deselect any regions
						ClearSelection();
						
						// Set highlighted regions
						List<CRegion> activeList = mpCurrentFaction.GetRegionWithEnemyConnections(1);
						SetActiveRegions(activeList);
					}
				}
			}
			
			// Select AI faction regions
			else
			{
				// Create list of regions with more than one troop
				List<CRegion> activeList = new List<CRegion>();
				foreach (CRegion r in mpCurrentFaction.mlFactionRegions)
				{
					// Only regions with at least two troops can attack.
					if (r.mnTroops > 1)
					{
						activeList.Add(r);
					}
				}			
				
				float	nHighestRatio = 0.0f;
				CRegion	attackRegion = null;
				CRegion defendRegion = null;
				
				foreach (CRegion r in activeList)
				{
					foreach (CRegion c in r.mpConnectedRegions)
					{
						if (r.mpFaction.meFaction != c.mpFaction.meFaction)
						{
							// The pair with the highest attacker-to-defender troop ratio across an
							// enemy link wins. Example: 6 against 2 gives 3.0 and beats 5 against
							// 4 at 1.25. Only a strictly higher ratio replaces the best, so the
							// first pair found wins a tie, and with no candidate both regions stay
							// null.
							float fRatio = (float)r.mnTroops / (float)c.mnTroops;
							if (fRatio > nHighestRatio)
							{
								nHighestRatio = fRatio;
								attackRegion = r;
								defendRegion = c;
							}
						}
					}
				}
				
				AttackRegion = attackRegion;
				DefendRegion = defendRegion;
		
				if (AttackRegion != null && DefendRegion != null)
				{
					// Animate lines
					AttackRegion.RegionSelected = true;
					DefendRegion.RegionSelected = true;				
					CreateLines(AttackRegion,DefendRegion);
					
					// Set highlighted regions
					if (mpAttackRegion != null && mpDefendRegion != null)
					{
						// Set highlighted regions
						List<CRegion> activeRegions = new List<CRegion>();
						activeRegions.Add(mpAttackRegion);
						activeRegions.Add(mpDefendRegion);										
						SetActiveRegions(activeRegions);
					}
					
					// A computer attack sets the countdown to 4 seconds, against 1 second for a
					// player's.
					mfCountdown = 4.0f;
				}
	
				ChangeGameState(EGameState.GS_Attack);
			}
			break;
			
		case EGameState.GS_Confirm:
			break;
			
		case EGameState.GS_Attack:
			// A missing attacker or defender ends the faction's turn.
			if (AttackRegion == null || DefendRegion == null)
			{
				NextFaction();
			}
			else
			{
				// The battle handler is ticked every frame until it reports the battle resolved.
				if (!mpBattleHandler.IsBattleResolved)
				{
					mpBattleHandler.Update(this);
				}
				else
				{
					// After the battle, an attacking region left with more than one troop takes
					// the defender: the defender is set to one troop taken from the attacker and
					// ownership passes, then play moves to the deploy step unless the capture
					// ended the game. Example: an attacker left with 5 troops keeps 4 and the
					// captured region holds 1. Otherwise targeting resumes.
					if (AttackRegion.mnTroops > 1)
					{
						DefendRegion.SetTroops(1);
						AttackRegion.RemoveTroops(1);
						
						if (FactionTakeRegion(DefendRegion, AttackRegion.mpFaction)) return;
						
						ChangeGameState(EGameState.GS_Deploy);
					}
					else
					{
						ChangeGameState(EGameState.GS_Target);
					}
				}
			}
			break;
					
		case EGameState.GS_Deploy:
			break;
			
		case EGameState.GS_SupportIntro:
		case EGameState.GS_AttackIntro:
			// Both intro states count down from the 1.5 seconds set on entry. The phase banner
			// starts hiding once less than 0.5 seconds remain, after about one second; at zero,
			// the support intro leads to the budget phase and the attack intro to targeting.
			mfCountdown -= Time.deltaTime;
			if (mfCountdown < 0.0f)
			{
				if (meGameState == EGameState.GS_SupportIntro)
				{
					if (mpCurrentFaction.IsPlayer)
					{
						// Deploy phase
						ChangeGameState(EGameState.GS_Budget);
					}
					else
					{
						// AI deploy phase
						ChangeGameState(EGameState.GS_Budget);
					}
				}
				else
				{
					ChangeGameState(EGameState.GS_Target);
				}
			}
			else
			{
				// Checking that the overlay is still active stops the hide call from repeating on
				// every later frame.
				if (CUIManager.IsActiveOverlay("PhaseInfo") && mfCountdown < 0.5f)
				{
					CUIManager.HideOverlay("PhaseInfo",0.5f);				
				}
			}
			break;
			
		default:
			break;
		}
	}
	
	// Functions
	public override bool CanRegionTroopAdd(CRegion pRegion)
	{
	    // The price of one hire is HireCost, scaled by the bonus amount when AttackRegion has a
	    // unit-cost bonus. Example: HireCost 100 and a bonus of 0.5 give 50 after truncation to
	    // int. It is compared with mnMoneyTemp, the cash left after changes already staged.
	    int nCost = (int)(CStatsManager.Stats.HireCost * (AttackRegion.meBonusRegion == ERegionBonus.RB_UnitCost ? AttackRegion.mnBonusAmount : 1.0f));
		if (pRegion != null && mnMoneyTemp >= nCost)
	    {
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// The first staged change in a region adds it to mlDeployRegions and starts its deployment, so
	/// the cost sums, confirm and cancel all see it. Each call then adds one temporary troop; no
	/// cash is taken here, because DeployAdd recomputes the staged cash.
	/// </summary>
	public override bool RegionTroopAdd(CRegion pRegion)
	{
	    int nCost = (int)(CStatsManager.Stats.HireCost * (AttackRegion.meBonusRegion == ERegionBonus.RB_UnitCost ? AttackRegion.mnBonusAmount : 1.0f));
	    if (pRegion != null && mnMoneyTemp >= nCost)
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
	/// Hire removal passes true to the region's temporary-troop checks, while troop exchanges pass
	/// false.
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
	/// A move from pFrom to pTo needs money only when it makes the size of pTo's temporary count
	/// larger. The absolute-value test is true for a count of 0 or more and false for a negative
	/// one. Example: pTo at -2 from earlier moves out goes to -1, which undoes a move and needs no
	/// cash; pTo at 0 goes to 1 and needs at least RedeployCost in mnMoneyTemp. With costsResources
	/// false the money check is skipped.
	/// </summary>
	public override bool RegionTroopExchanceTest(CRegion pFrom, CRegion pTo, bool costsResources = true)
	{
		if (pFrom == null || pTo == null) return false;
		
		if(costsResources && (Mathf.Abs(pTo.mnTroopsTemp + 1) > Mathf.Abs(pTo.mnTroopsTemp) && mnMoneyTemp < CStatsManager.Stats.RedeployCost))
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
	/// Runs the same checks as the test, adds both regions to the deployment list the first time
	/// each is used, then moves one temporary troop; the cost is recomputed by the caller.
	/// </summary>
	public override bool RegionTroopExchance(CRegion pFrom, CRegion pTo, bool costsResources = true)
	{
		if (pFrom == null || pTo == null) return false;
		
		if(costsResources && (Mathf.Abs(pTo.mnTroopsTemp + 1) > Mathf.Abs(pTo.mnTroopsTemp) && mnMoneyTemp < CStatsManager.Stats.RedeployCost))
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
	
	// Bribing
	public bool CanRegionTroopBribe(CRegion pRegion)
	{
	    // Needs BribeCost in staged cash as well as the region's own CanBribeTempTroop check;
	    // RegionTroopBribe below checks only null and cash.
	    int nCost = CStatsManager.Stats.BribeCost;
		if (pRegion != null && mnMoneyTemp >= nCost && pRegion.CanBribeTempTroop())
	    {
			return true;
		}
		return false;
	}
	
	public bool RegionTroopBribe(CRegion pRegion)
	{
	    int nCost = CStatsManager.Stats.BribeCost;
	    if (pRegion != null && mnMoneyTemp >= nCost)
	    {
			if (!pRegion.RegionDeploying)
			{
				mlDeployRegions.Add(pRegion);
				pRegion.StartTroopDeployment();
			}
			
			pRegion.BribeTempTroop();
			return true;
		}
		return false;
	}	

	/// <summary>
	/// Bribe mode's remove step: DeployRemove calls it and lowers the bribe count when it succeeds;
	/// both methods defer to the region's own checks.
	/// </summary>
	public bool CanRegionTroopReturn(CRegion pRegion)
	{
		if (pRegion != null && pRegion.CanReturnTempTroop())
	    {
			return true;
		}
		return false;
	}
	
	public bool RegionTroopReturn(CRegion pRegion)
	{
		if (pRegion != null && pRegion.ReturnTempTroop())
		{
			return true;
		}
		return false;
	}	
		
	/// <summary>
	/// The rule is picked by mode. After a battle (GS_Deploy) a free move from attacker to captured
	/// region is tested, hire and bribe use the single-region checks, and otherwise a paid move
	/// from AttackRegion to DefendRegion is tested as in redeploy. The game state is tested before
	/// the budget mode, so GS_Deploy takes priority even if a budget mode is still set.
	/// </summary>
	public override bool CanDeployAdd()
	{
		if (meGameState == EGameState.GS_Deploy)
		{
			if (AttackRegion != null && DefendRegion != null && RegionTroopExchanceTest(AttackRegion,DefendRegion, false))
			{
				return true;
			}
		}
		else if (meBudgetState == EBudgetState.BS_Hire)
		{
			if (AttackRegion != null && CanRegionTroopAdd(AttackRegion))
			{
				return true;
			}
		}
		else if (meBudgetState == EBudgetState.BS_Bribe)
		{
			if (AttackRegion != null && CanRegionTroopBribe(AttackRegion))
			{
				return true;
			}
		}
		else
		{
			if (AttackRegion != null && DefendRegion != null && RegionTroopExchanceTest(AttackRegion, DefendRegion))
			{
				return true;
			}
		}
		
		return false;
	}
	
	/// <summary>
	/// Mirrors CanDeployAdd, then recomputes the staged cash and refreshes the money display and
	/// the cost panel, which shows FactionCash minus mnMoneyTemp. The money shows as changed
	/// whenever mnTroopChange is not zero.
	/// </summary>
	public override void DeployAdd()
	{
		GameStats	pStats = CStatsManager.Stats;

		if (meGameState == EGameState.GS_Deploy)
		{
			RegionTroopExchance(AttackRegion,DefendRegion, false);
		}
		else if (meBudgetState == EBudgetState.BS_Hire)
		{
			if (RegionTroopAdd(AttackRegion))
			{
				mnTroopChange++;
				
				int nCost = 0;
				
				// Hire cost is summed over every staged region at each region's own bonus-adjusted
				// price. Example: two troops at 100 each and one at 50 give 250, so mnMoneyTemp
				// becomes FactionCash - 250.
				foreach (CRegion region in mlDeployRegions)
				{
					nCost += region.mnTroopsTemp * (int)(CGame.mpStats.HireCost * (region.meBonusRegion == ERegionBonus.RB_UnitCost ? region.mnBonusAmount : 1.0f));
				}				

				mnMoneyTemp = FactionCash - nCost;
				pUIScreen.SetMoney(mnMoneyTemp,mnTroopChange != 0);
				CUIManager.GetOverlay("ActionInfo").GetComponent<CActionInfoPanel>().SetCost(FactionCash - mnMoneyTemp);
			}			
		}
		else if (meBudgetState == EBudgetState.BS_Bribe)
		{
			if (RegionTroopBribe(AttackRegion))
			{
				mnTroopChange++;
				// Bribes are priced flat: with BribeCost 30 and three staged bribes, the preview
				// is cash minus 90.
				mnMoneyTemp = FactionCash - pStats.BribeCost * mnTroopChange;
				pUIScreen.SetMoney(mnMoneyTemp,mnTroopChange != 0);
				CUIManager.GetOverlay("ActionInfo").GetComponent<CActionInfoPanel>().SetCost(FactionCash - mnMoneyTemp);
			}			
		}
		else
		{
			if (RegionTroopExchance(AttackRegion,DefendRegion))
			{
				mnTroopChange = 0;
				// Redeploy pays for each troop that arrives somewhere, so only positive temporary
				// counts are summed and the matching negatives in source regions cost nothing.
				// Example: moving 3 troops from A (-3) to B (+3) counts 3 and costs 3 ×
				// RedeployCost.
				foreach (CRegion region in mlDeployRegions)
				{
					mnTroopChange += region.mnTroopsTemp > 0 ? region.mnTroopsTemp : 0;
				}
				mnMoneyTemp = FactionCash - pStats.RedeployCost * mnTroopChange;
				pUIScreen.SetMoney(mnMoneyTemp,mnTroopChange != 0);
				CUIManager.GetOverlay("ActionInfo").GetComponent<CActionInfoPanel>().SetCost(FactionCash - mnMoneyTemp);
			}
		}	
	}
	
	/// <summary>
	/// The reverse of CanDeployAdd: moves run from DefendRegion back to AttackRegion, so
	/// withdrawing a staged troop shrinks the destination's count and skips the money check.
	/// </summary>
	public override bool CanDeployRemove()
	{
		if (meGameState == EGameState.GS_Deploy)
		{
			if (AttackRegion != null && DefendRegion != null && RegionTroopExchanceTest(DefendRegion,AttackRegion, false))
			{
				return true;
			}
		}
		else if (meBudgetState == EBudgetState.BS_Hire)
		{
			if (AttackRegion != null && CanRegionTroopRemove(AttackRegion))
			{
				return true;
			}
		}
		else if (meBudgetState == EBudgetState.BS_Bribe)
		{
			if (AttackRegion != null && CanRegionTroopReturn(AttackRegion))
			{
				return true;
			}
		}
		else
		{
			if (AttackRegion != null && DefendRegion != null && RegionTroopExchanceTest(DefendRegion,AttackRegion))
			{
				return true;
			}
		}
		return false;
	}
	
	/// <summary>
	/// Mirrors DeployAdd in the opposite direction and recomputes the staged cash the same way, so
	/// the preview falls back as troops are withdrawn.
	/// </summary>
	public override void DeployRemove()
	{
		GameStats	pStats = CStatsManager.Stats;

		if (meGameState == EGameState.GS_Deploy)
		{
			RegionTroopExchance(DefendRegion,AttackRegion, false);
		}
		else if (meBudgetState == EBudgetState.BS_Hire)
		{			
			if (RegionTroopRemove(AttackRegion))
			{
				mnTroopChange--;
				
				int nCost = 0;
				
				foreach (CRegion region in mlDeployRegions)
				{
					nCost += region.mnTroopsTemp * (int)(CGame.mpStats.HireCost * (region.meBonusRegion == ERegionBonus.RB_UnitCost ? region.mnBonusAmount : 1.0f));
				}				
				
				mnMoneyTemp = FactionCash -  nCost;
				pUIScreen.SetMoney(mnMoneyTemp,mnTroopChange != 0);
				CUIManager.GetOverlay("ActionInfo").GetComponent<CActionInfoPanel>().SetCost(FactionCash - mnMoneyTemp);
			}
		}
		else if (meBudgetState == EBudgetState.BS_Bribe)
		{
			if (RegionTroopReturn(AttackRegion))
			{
				mnTroopChange--;
				mnMoneyTemp = FactionCash - pStats.BribeCost * mnTroopChange;
				pUIScreen.SetMoney(mnMoneyTemp,mnTroopChange != 0);
				CUIManager.GetOverlay("ActionInfo").GetComponent<CActionInfoPanel>().SetCost(FactionCash - mnMoneyTemp);
			}
		}
		else
		{
			if (RegionTroopExchance(DefendRegion,AttackRegion))
			{
				mnTroopChange = 0;
				foreach (CRegion region in mlDeployRegions)
				{
					mnTroopChange += region.mnTroopsTemp > 0 ? region.mnTroopsTemp : 0;
				}
				mnMoneyTemp = FactionCash - pStats.RedeployCost * mnTroopChange;
				pUIScreen.SetMoney(mnMoneyTemp,mnTroopChange != 0);
				CUIManager.GetOverlay("ActionInfo").GetComponent<CActionInfoPanel>().SetCost(FactionCash - mnMoneyTemp);
			}
		}	
	}
	
	/// <summary>
	/// Commits every staged region. In bribe mode a region left with no troops gets one and passes
	/// to the current faction; if that capture ends the game, the method returns at once and skips
	/// the cleanup below. Cash is committed from mnMoneyTemp only outside GS_Deploy, where moves
	/// are free.
	/// </summary>
	public override void DeployConfirm()
	{
		// After a redeploy confirm, all of the faction's regions are highlighted again.
		if (meBudgetState == EBudgetState.BS_Redeploy)
		{
			SetActiveRegions(mpCurrentFaction.mlFactionRegions);
		}
		
		mnTroopChange = 0;
		foreach (CRegion region in mlDeployRegions)
		{
			region.ApplyTempTroop();
			if (region.mnTroops <= 0 && meBudgetState == EBudgetState.BS_Bribe)
				{
				region.AddTroops(1);
				if(FactionTakeRegion(region, mpCurrentFaction))
				{
					return;
				}
			}
		}
		mlDeployRegions.Clear();
		ClearSelection();
		
		CUIManager.GetOverlay("ActionInfo").GetComponent<CActionInfoPanel>().SetCost(0);
		// After a post-battle deploy the player goes back to picking targets.
		if (meGameState == EGameState.GS_Deploy)
		{
			ChangeGameState(EGameState.GS_Target);
			
		}
		else
		{
			FactionCash = mnMoneyTemp;
		}
	}
	
	/// <summary>
	/// Drops every staged change and resets the money display to the real cash on human turns. It
	/// also runs on leaving the budget and deploy states; with an empty list it only resets the UI.
	/// </summary>
	public override void DeployCancel()
	{
		CGameManager.mpGame.UIScreen.SetEndPhaseButtonState(true);
		CUIManager.HideOverlay("Deploy",0.2f);
	
		foreach (CRegion region in mlDeployRegions)
		{
			region.CancelTroopDeployment();
		}		
		
		if (mpCurrentFaction.IsPlayer)
		{
			pUIScreen.SetMoney(FactionCash,false);
			CUIManager.GetOverlay("ActionInfo").GetComponent<CActionInfoPanel>().SetCost(0);
		}
		
		mlDeployRegions.Clear();
	}	
	
	/// <summary>
	/// Choosing the active mode again toggles it off by recursing with BS_None. Otherwise the old
	/// mode is cleaned up first (staged troops cancelled, intel preview removed); the new mode then
	/// resets the staged cash, highlights the regions it can act on and keeps the current selection
	/// only if it still fits the new mode.
	/// </summary>
	public override void ChangeBudgetState(EBudgetState newState)
	{
		// Clicked same state
		if (meBudgetState == newState && meBudgetState != EBudgetState.BS_None)
		{
			ChangeBudgetState(EBudgetState.BS_None);
			return;
		}
		
		string	pTitle = string.Empty;
		string	pText = string.Empty;
		
		GameStats	pStats = CStatsManager.Stats;
		
		// Exiting State
		switch (meBudgetState)
		{
		case EBudgetState.BS_Redeploy:
			DeleteLines();
			ClearSelection();
			DeployCancel(); break;
			
		case EBudgetState.BS_Hire:
		case EBudgetState.BS_Bribe:
			DeployCancel(); break;

		case EBudgetState.BS_Intel:
			pUIScreen.SetMoney(FactionCash,false);
			CGameManager.mpGame.UIScreen.SetEndPhaseButtonState(true);
			CUIManager.HideOverlay("Confirm",0.2f);
			break;
		}
		
		meBudgetState = newState;
		
		if (meBudgetState == EBudgetState.BS_None)
		{
			CUIManager.HideOverlay("ActionInfo",0.2f);
		}
		else
		{
			CUIManager.ShowOverlay("ActionInfo",0.2f);
		}
		
		// Set new state
		switch (meBudgetState)
		{
		case EBudgetState.BS_Redeploy:
			pTitle = pStats.RedeployTitle;
			pText = pStats.RedeployText;
			mnTroopChange = 0;
			// Staging starts from the real cash every time a mode is entered, and an attacker kept
			// from before is reused only if it is the faction's own.
			mnMoneyTemp = FactionCash;
			
			if (AttackRegion != null)
			{
				if (AttackRegion.mpFaction == mpCurrentFaction)
				{
					// Set highlighted regions
					List<CRegion> activeRegions = AttackRegion.GetOwnRegionConnections();
					activeRegions.Add(AttackRegion);
					SetActiveRegions(activeRegions);					
					
					GetLines(AttackRegion,true);

				}
				else
				{
					AttackRegion.RegionSelected = false;										
					AttackRegion = null;				
				}
			}
			else
			{
				List<CRegion> activeList = mpCurrentFaction.GetRegionWithOwnConnections();
				SetActiveRegions(activeList);
			}
			
			CUIManager.GetOverlay("ActionInfo").GetComponent<CActionInfoPanel>().SetCost(0);
			break;
			
        case EBudgetState.BS_Hire:
            pTitle = pStats.HireTitle;
            pText = pStats.HireText;
			mnTroopChange = 0;
			mnMoneyTemp = FactionCash;

			SetActiveRegions(mpCurrentFaction.mlFactionRegions);			

			if (AttackRegion != null)
			{
				if (AttackRegion.RegionSelectable)
				{
					CGameManager.mpGame.UIScreen.SetEndPhaseButtonState(false);
					CUIManager.ShowOverlay("Deploy",0.2f);
				}
				else
				{
					CGameManager.mpGame.UIScreen.SetEndPhaseButtonState(true);
					CUIManager.HideOverlay("Deploy",0.2f);
					
					AttackRegion.RegionSelected = false;
					AttackRegion = null;
				}
			}
			CUIManager.GetOverlay("ActionInfo").GetComponent<CActionInfoPanel>().SetCost(0);
            break;   
			
        case EBudgetState.BS_Bribe:
            pTitle = pStats.BribeTitle;
            pText = pStats.BribeText;
			mnTroopChange = 0;
			// Bribe targets are highlighted as every region that is not the current faction's and
			// is not under fog.
			mnMoneyTemp = FactionCash;

			// Set highlighted regions
			SetActiveRegions( mlRegions.FindAll(r => r.mpFaction != mpCurrentFaction && r.RegionFOW == false) );			

			if (AttackRegion != null)
			{
				if (AttackRegion.RegionSelectable)
				{
					CGameManager.mpGame.UIScreen.SetEndPhaseButtonState(false);
					CUIManager.ShowOverlay("Deploy",0.2f);
				}
				else
				{
					CGameManager.mpGame.UIScreen.SetEndPhaseButtonState(true);
					CUIManager.HideOverlay("Deploy",0.2f);
					
					AttackRegion.RegionSelected = false;
					AttackRegion = null;
				}
			}
			CUIManager.GetOverlay("ActionInfo").GetComponent<CActionInfoPanel>().SetCost(0);
            break;          
			
        case EBudgetState.BS_Intel:
            pTitle = pStats.IntelTitle;
            pText = pStats.IntelText;
		
			// The intel preview appears only if the kept selection is an enemy region still under
			// fog.
			if (AttackRegion != null && AttackRegion.mpFaction != mpCurrentFaction && AttackRegion.RegionFOW)
			{
				CGameManager.mpGame.UIScreen.SetEndPhaseButtonState(false);
				CUIManager.ShowOverlay("Confirm",0.2f);
				CUIManager.GetOverlay("ActionInfo").GetComponent<CActionInfoPanel>().SetCost(pStats.IntelCost);
			}
			else
			{
				CGameManager.mpGame.UIScreen.SetEndPhaseButtonState(true);
				CUIManager.HideOverlay("Confirm",0.2f);	
				CUIManager.GetOverlay("ActionInfo").GetComponent<CActionInfoPanel>().SetCost(0);
			}
				
			
			// A selection outside the fog cannot be used for intel, so it is dropped.
			if (AttackRegion != null && !AttackRegion.RegionFOW)
			{
				AttackRegion.RegionSelected = false;
				AttackRegion = null;
			}
		
			// Set highlighted regions
			List<CRegion> fogRegions = mlRegions.FindAll(r => r.RegionFOW);
			SetActiveRegions(fogRegions);
        	break;              
			
        // BS_None clears the selection and highlights the whole board.
        default:
			ClearSelection();
			SetActiveRegions(mlRegions);
			break;
		}	
		
		if (meBudgetState != EBudgetState.BS_None)
		{
			CUIManager.GetOverlay("ActionInfo").GetComponent<CActionInfoPanel>().SetInfoText(pTitle,pText);
		}
	}
	
	/// <summary>
	/// Runs the exit work for the old state, then the entry work for the new one. Asking for the
	/// current state does nothing, which is why NextFaction first resets GS_MultiplayerTurn to
	/// GS_None. Entry work can change state again, such as a computer faction's target entry going
	/// straight on to GS_Attack or to the next faction.
	/// </summary>
	public override void ChangeGameState(EGameState newState)
	{
		// Clicked same state	
		if (meGameState == newState) return;
		
		Debug.Log("GameState: " + newState.ToString());
		
		// Exiting State
		switch (meGameState)
		{
		// Leaving the budget phase clears any action mode (on human turns) and any staged troops,
		// then hides the action bar.
		case EGameState.GS_Budget:
			if (mpCurrentFaction.IsPlayer)
			{
				ChangeBudgetState(EBudgetState.BS_None);
				pUIScreen.SetPhaseTitle("Attack Phase");
			}
			DeployCancel();
			CUIManager.HideOverlay("ActionMultiplayer",0.2f);
			break;
			
		case EGameState.GS_Deploy:
			DeployCancel();
			break;
		}
		
		meGameState = newState;
		
		// Set new state
		switch (meGameState)
		{
		case EGameState.GS_MultiplayerTurn:
			// A faction with no regions is out when its turn comes. mnCurrentFaction is set one
			// below its index before removal, so NextFaction's increment lands on the faction that
			// followed it. Example: with A, B, C active and B out, the index becomes 0, the list
			// A, C, and the next step picks C. The game ends when no human faction remains.
			if (mpCurrentFaction.mlFactionRegions.Count == 0)
			{
				// Your dead when you don't control a region
				CUIManager.ShowOverlay("MultiplayerDeath",-1);
				
				CMultiplayerDeathPanel pPanel = CUIManager.GetOverlay("MultiplayerDeath").GetComponent<CMultiplayerDeathPanel>();
				pPanel.SetFaction(mpCurrentFaction,true);
				
				mnCurrentFaction = mlActiveFactions.IndexOf(mpCurrentFaction);
				mnCurrentFaction--;
				mlActiveFactions.Remove(mpCurrentFaction);
				mpCurrentFaction = null;
				
				// Game over when no player faction is left
				if (mlActiveFactions.Find(f => f.IsPlayer) == null)
				{
					CGameManager.ExitGame();
					CUIManager.SetActiveScreen("GameOver",0.0f,0.0f,false,true);
					CUIManager.GetScreen("GameOver").GetComponent<CGameOverScreen>().SetCartelEndgame(false,null);
				}
			}
			else
			{ 
				if (!CUIManager.IsActiveOverlay("MultiplayerTurn"))
				{
					CUIManager.ShowOverlay("MultiplayerTurn",0.0f);
				}
				
				CMultiplayerTurnPanel pPanel = CUIManager.GetOverlay("MultiplayerTurn").GetComponent<CMultiplayerTurnPanel>();
				pPanel.SetTitle();				
				pPanel.SetFaction(mpCurrentFaction);
			}
			break;
			
		// Human factions get the support instructions and the action bar. Computer factions spend
		// their support at once through StoryIncreaseTroopsInRandomRegions, and Update moves them
		// on to targeting on the next frame.
		case EGameState.GS_Budget:
			if (mpCurrentFaction.IsPlayer)
			{
				CUIManager.ShowOverlay("ActionInfo",1.0f);
                CActionInfoPanel pPanel = CUIManager.GetOverlayScript("ActionInfo") as CActionInfoPanel;
				pPanel.SetInfoText(CLocalisationManager.GetText("Support_Phase_Instruction_Title", CLocalisationManager.ETextType.EAllText),CLocalisationManager.GetText("Support_Phase_Instruction_Multiplayer", CLocalisationManager.ETextType.EAllText));	
				pPanel.HideCost();
				CUIManager.ShowOverlay("ActionMultiplayer",0.2f);
			}
			else
			{
				// Clear selections
				ClearSelection();
				if (mpBattleHandler != null && !mpBattleHandler.mbBattleSkipped)
				{
					// Set highlighted regions
					SetActiveRegions(null);
				}
				mpCurrentFaction.StoryIncreaseTroopsInRandomRegions();
			}
			break;
			
		case EGameState.GS_Target:
			// Clear selections
			ClearSelection();
			
			// Display active regions
			if (mpCurrentFaction.IsPlayer)
			{
				// First time phase setup
				if (mbNewAttackPhase)
				{
					// The instructions list the first four attack prices by the same square rule
					// as the charge: free, then AttackCost × 1, × 4 and × 9.
					mbNewAttackPhase = false;
					CUIManager.ShowOverlay("ActionInfo",1.0f);

					string pMainText = CLocalisationManager.GetText("Attack_Phase_Instruction", CLocalisationManager.ETextType.EAllText);
					string pText1 = CLocalisationManager.GetText("Attack_Free", CLocalisationManager.ETextType.EAllText);
					string pText2 = "$" + (int)(CStatsManager.Stats.AttackCost * (Mathf.Pow(1,2.0f))) + "K";
					string pText3 = "$" + (int)(CStatsManager.Stats.AttackCost * (Mathf.Pow(2,2.0f))) + "K";
					string pText4 = "$" + (int)(CStatsManager.Stats.AttackCost * (Mathf.Pow(3,2.0f))) + "K";

                    CActionInfoPanel pPanel = CUIManager.GetOverlayScript("ActionInfo") as CActionInfoPanel;
                    pPanel.SetInfoTextAttack(CLocalisationManager.GetText("Attack_Phase_Instruction_Title", CLocalisationManager.ETextType.EAllText),pMainText,pText1,pText2,pText3,pText4);	
				}				
				else
				{
					SetActiveRegions(mpCurrentFaction.GetRegionWithEnemyConnections(1));
				}
			}
			else
			{
				// Roll for attack
				float	nAttackChance = 0.0f;
				// Attack chance in percent from the faction's aggression; passive factions keep 0.
				// The first attack of a turn (mnAttacks 0) is always tried, and later ones go
				// ahead only if a roll from 1 to 100 is not above the chance. Example: a chance of
				// 0.6 becomes 60, and a roll of 75 ends the turn.
				if (mpCurrentFaction.meAggression == EAggression.A_Aggressive)
				{
					nAttackChance = CGame.mpStats.AggressiveAttackChance * 100.0f;
				}
				else if (mpCurrentFaction.meAggression == EAggression.A_Neutral)
				{
					nAttackChance = CGame.mpStats.NeutralAttackChance * 100.0f;
				}
				
				if (mnAttacks > 0 && NGUITools.RandomRange(1,100) > nAttackChance)
				{
					NextFaction();
					break;
				}
						
				RegionPair	pRegions = mpCurrentFaction.GetRegionToAttackMultiplayer();
				
				// Counted before the null check, so an attempt that finds no target still counts
				// towards later rolls.
				mnAttacks++;
				
				// Skip attack
				if (pRegions == null)
				{
					NextFaction();
					break;
				}
				
				mpAttackRegion = pRegions.mpAttack;
				mpDefendRegion = pRegions.mpDefend;
				
				ChangeGameState(EGameState.GS_Attack);
			}
			break;

		// Only human attacks are charged and run the full battle. The charge uses mnAttacks before
		// it is incremented, so it equals the cost shown in the target phase. Computer attacks use
		// the handler's fast setup, and either way the defending faction records the attacker as
		// an enemy.
		case EGameState.GS_Attack:
			if (mpCurrentFaction.IsPlayer)
			{
				mpSelector.alpha = 0.0f;
				mpBattleHandler.InitializeBattle(mpAttackRegion,mpDefendRegion,true,false);
				pUIScreen.SetEndPhaseButtonState(false);
				
				mpCurrentFaction.ChangeCash((int)(-CStatsManager.Stats.AttackCost * (Mathf.Pow(mnAttacks,2.0f))));
				pUIScreen.SetMoney(FactionCash,false);
				
				mnAttacks++;
			}
			else
			{
				mpBattleHandler.FastInitialize(mpAttackRegion,mpDefendRegion);
			}
			
			mpDefendRegion.mpFaction.AddFactionToEnemyList(mpAttackRegion.mpFaction);
			break;
			
		case EGameState.GS_Deploy:
			if (mpCurrentFaction.IsPlayer)
			{
				CGameManager.mpGame.UIScreen.SetEndPhaseButtonState(false);
				CUIManager.ShowOverlay("Deploy",0.2f);

				CUIManager.GetOverlay("DefendRegionInfo").GetComponent<CRegionInfo>().SetRegionInfo(DefendRegion);                
                CUIManager.ShowOverlay("ActionInfo",1.0f);
				
                CActionInfoPanel pPanel = CUIManager.GetOverlayScript("ActionInfo") as CActionInfoPanel;
				string pRedeployText = CLocalisationManager.GetText("Battle_Screen_Redeploy_Instruction", CLocalisationManager.ETextType.EAllText);
				
				pRedeployText = pRedeployText.Replace("%Region", DefendRegion.name);
				pRedeployText = pRedeployText.Replace("%Cash", mpBattleHandler.nRewardCash.ToString());
				
				pPanel.SetInfoTextRedeploy(CLocalisationManager.GetText("Battle_Screen_Redeploy_Instruction_Title", CLocalisationManager.ETextType.EAllText),pRedeployText);

			}
			else
			{
				// Computer factions move half of the attacking region's troops into the captured
				// region, rounded down: with 7 troops, 3 move.
				int	nTransfer = (int)(AttackRegion.mnTroops * 0.5f);
				DefendRegion.AddTroops(nTransfer);
				AttackRegion.RemoveTroops(nTransfer);
				
				ChangeGameState(EGameState.GS_Target);
			}
			break;
			
		// GS_End hands over at once: NextFaction moves play on to the next faction's turn banner.
		case EGameState.GS_End:
			NextFaction();
			return;
			
		case EGameState.GS_SupportIntro:
			// Set highlighted regions
			SetActiveRegions(mlRegions);
			
			// Countdown read by the intro branch of Update.
			mfCountdown = 1.5f;
			break;
			
		case EGameState.GS_AttackIntro:
			// Set highlighted regions
			SetActiveRegions(mpCurrentFaction.GetRegionWithEnemyConnections(1));

			mfCountdown = 1.5f;
			break;
		}
	}
	
	/// <summary>
	/// Advances from the current state after the base class's work: turn banner to support intro
	/// (or straight to budget for computer factions), budget to the attack intro only at the start
	/// of an attack phase, target to the end of the turn, and post-battle deploy back to targeting.
	/// </summary>
	public override void NextPhase()
	{
		base.NextPhase();
		// Update state
		switch (meGameState)
		{
		case EGameState.GS_MultiplayerTurn:
			pUIScreen.SetPhaseTitle("Support Phase");
			
			if (mpCurrentFaction.IsPlayer)
			{
				Debug.Log("Hide MP Turn");
				CUIManager.HideOverlay("MultiplayerTurn",0.25f);	
			
				// Show phase display
				CUIManager.ShowOverlay("PhaseInfo",0.0f);
				CUIManager.GetOverlay("PhaseInfo").GetComponent<CPhaseInfoPanel>().SetPhaseDisplay(true,false,mpCurrentFaction.meFaction);	
				
				ChangeGameState(EGameState.GS_SupportIntro);
			}
			else
			{
				ChangeGameState(EGameState.GS_Budget);
			}
			break;
			
		case EGameState.GS_Budget:
			if (mbNewAttackPhase)
			{
				// Show phase display
				CUIManager.ShowOverlay("PhaseInfo",0.0f);
				CUIManager.GetOverlay("PhaseInfo").GetComponent<CPhaseInfoPanel>().SetPhaseDisplay(false,false,mpCurrentFaction.meFaction);	
				
				ChangeGameState(EGameState.GS_AttackIntro);
			}
			break;
			
		case EGameState.GS_Target:
			ChangeGameState(EGameState.GS_End);
			break;
			
		case EGameState.GS_Deploy:
			ChangeGameState(EGameState.GS_Target);
			break;
			
		}
	}		
	
	//========================
	// Factions
	//========================
	
	private CFaction GetFactionFromType(EFaction eFaction)
	{
		// Linear search of the active factions by type; returns null when none matches.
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
	/// Builds a faction with its three colours, gives it any regions in the scene already owned by
	/// a faction of the same type, and starts it with no cash; Initialise then deals the board and
	/// sets the starting cash.
	/// </summary>
	protected CFaction CreateFaction(EFaction eFaction, bool isPlayer)
	{
		CFaction	faction = new CFaction(eFaction, isPlayer, CGameManager.GetFactionColourNormal(eFaction), CGameManager.GetFactionColourHighlight(eFaction), CGameManager.GetFactionColourInactive(eFaction));
		// Find regions
		List<CRegion> regions = new List<CRegion>(Object.FindObjectsOfType(typeof(CRegion)) as CRegion[]);
		// Get regions belonging to faction type
		regions = regions.FindAll(r => r.mpFaction != null && r.mpFaction.meFaction == eFaction);
		// Set regions
		faction.SetFactionRegions(regions);
		// Set initial cash
		faction.SetCash(0);
		
		return faction;
	}	
	
	/// <summary>
	/// Hands the turn to the next active faction: resets per-turn counters, pays income from the
	/// second round on, refreshes fog and highlighting, and shows the new faction's turn banner.
	/// </summary>
	public override void NextFaction()
	{
		if (mpCurrentFaction != null)
		{
			// Remove faction from enemy list
			mpCurrentFaction.ClearEnemyList();
		}
		
		DeleteLines();

		// -1 marks the very first turn, which starts at the first active faction without
		// advancing.
		if (mnCurrentFaction == -1)
		{
			mpCurrentFaction = mlActiveFactions[0];
			mnCurrentFaction = 0;
		}
		else
		{
			// The index is read again because eliminations can shift the list; when an elimination
			// has cleared mpCurrentFaction, the adjusted index left by ChangeGameState is used
			// instead.
			if (mpCurrentFaction != null)
			{
				mnCurrentFaction = mlActiveFactions.IndexOf(mpCurrentFaction);		
			}
			
			mnCurrentFaction++;
		    // Wrapping past the last faction starts a new round and raises mnTurn.
		    if (mnCurrentFaction >= mlActiveFactions.Count)
		    {		
				mnCurrentFaction = 0;
				mnTurn++;				
				Debug.Log("Turn: " + mnTurn);
			}
	     	mpCurrentFaction = mlActiveFactions[mnCurrentFaction];
			
			Debug.Log("Faction: " + mnCurrentFaction + "  "+ mpCurrentFaction.meFaction);
		}
		
		// Per-turn counters reset, so the next attack is free again and the attack instructions
		// show once more.
		mnAttacks = 0;
		mbNewAttackPhase = true;
		
		// Clear battle handler
		if (mpBattleHandler != null && mpBattleHandler.BattlePanel != null)
		{
			mpBattleHandler.mbBattleSkipped = false;
			UIScreen.SetSkipBattleButtonState(false);										
		}
		
		// Time passes - faction collects cash
		if (mnTurn > 1)
		{
			// Income starts from the second round. Human factions collect at factor 1.0; computer
			// factions use the CartelIncomeFactor of difficulty entries 0, 1 and 2 for passive,
			// neutral and aggressive.
			if (mpCurrentFaction.IsPlayer)
			{
				mpCurrentFaction.CollectCash(1.0f);
			}
			else
			{
				if (mpCurrentFaction.meAggression == EAggression.A_Passive)
				{
					mpCurrentFaction.CollectCash(CGame.mpStats.Difficulties[0].CartelIncomeFactor);
				}
				else if (mpCurrentFaction.meAggression == EAggression.A_Neutral)
				{
					mpCurrentFaction.CollectCash(CGame.mpStats.Difficulties[1].CartelIncomeFactor);
				}
				else
				{
					mpCurrentFaction.CollectCash(CGame.mpStats.Difficulties[2].CartelIncomeFactor);
				}
			}
		}		
		
		pUIScreen.SetMoney(FactionCash,false);
		pUIScreen.PlayMoneyAnimation();
		
		ClearSelection();
		SetActiveRegions(mlRegions);

		// Detect FOW
		if (mpCurrentFaction.IsPlayer)
		{
			// Fog is recomputed only for human factions, clearing overrides first, so the board
			// shows what the player whose turn it is can see.
			foreach (CRegion region  in mlRegions)
			{
				region.SetFOWOverride(false);
				region.DetectFOW(mpCurrentFaction);
			}		
		}
		
		CUIManager.TrackCameraToOrigin();
		pUIScreen.SetPhaseLogo(mpCurrentFaction.meFaction);
		
		// Update state
		if (meGameState == EGameState.GS_MultiplayerTurn)
		{
			// Forcing GS_None lets the call below enter GS_MultiplayerTurn again, which
			// ChangeGameState would otherwise ignore as unchanged.
			meGameState = EGameState.GS_None;
		}
		
		ChangeGameState(EGameState.GS_MultiplayerTurn);	
		
	}
    // Take over a region
    private bool FactionTakeRegion(CRegion pRegion, CFaction pTo)
    {				
    	Debug.Log("Take Region");
				
		// Returns true only when the game ends: a human faction took the previous owner's last
		// region and now holds every region. If the previous owner lost its last region in any
		// other case, a death notice is shown on a human turn and play goes on; that faction is
		// removed later, when its turn starts with no regions.
		CFaction	pPreviousFaction = pRegion.mpFaction;
		CFaction	pNextFaction = pTo;

		// Take over region
		pRegion.SetNewFaction(pNextFaction);
	
		if (pPreviousFaction.mlFactionRegions.Count == 0)
		{		
			// Is player and controls all cities
		    if (pNextFaction.IsPlayer && pNextFaction.mlFactionRegions.Count == mlRegions.Count)
		    {			
				CGameManager.ExitGame();
	      		CUIManager.SetActiveScreen("GameOver",0.0f,0.0f,false,false);

				CUIManager.GetScreen("GameOver").GetComponent<CGameOverScreen>().SetCartelEndgame(true,pNextFaction);
				return true;
			}
			
			// Is player and controlled last city
			if (mpCurrentFaction.IsPlayer)
			{
				CUIManager.ShowOverlay("MultiplayerDeath",-1);
				CMultiplayerDeathPanel pPanel = CUIManager.GetOverlay("MultiplayerDeath").GetComponent<CMultiplayerDeathPanel>();
				pPanel.SetFaction(pPreviousFaction,false);
			}
		}	
		
		return false;
	}		
}
