using System.Collections.Generic;

using UnityEngine;

public class CGame
{
    public delegate void OnDiceRoll(ushort nsAttackRoll, ushort nsDefenceRoll);
    public delegate void OnHireTroops();
    public delegate void OnHireTroopsButtonPress();
    public delegate void OnRedeployButtonPress();
    public delegate void OnInternalAffairsButtonPress();
    public delegate void OnIntelButtonPress();
    public delegate void OnRegionInfoShow();
    public delegate void OnRegionInfoHide();
    public delegate void OnTroopsRedeploy();
    public delegate void OnCorruptionReduce();
    public delegate void OnIntel();
	public delegate void OnTutorialBattleComplate();

	// Game Properties
	///////////////
	// VARIABLES //
	///////////////
	
	public EGameState						meGameState;
	public EBudgetState						meBudgetState = EBudgetState.BS_None;

	public CBudgetState						mpBudgetState;

	public CFaction							mpCurrentFaction;
	protected int							mnCurrentFaction;
	protected List<CFaction>				mlFactions = new List<CFaction>();
	protected List<CFaction>				mlActiveFactions = new List<CFaction>();

	protected int							mnAttacks;
	protected int							mnTurn;

	public int								mnTroopChange;

	protected int							mnMoneyTemp;

	protected bool							mbNewAttackPhase;

	protected CUIScreen						pUIScreen;
	protected Vector2						selectorPos;

	public float							diceRollInterval = 0.5f;

	protected GameObject					mpMap;
	protected UIPanel						mpSelector;
	
	protected Material						mpLineMaterial;
	protected List<GameObject>				mlLineRenderers;

	protected List<CRegion>					mlDeployRegions;

	public List<CRegion>					mlRegions;

	protected CRegionInfo					mpAttackRegionInfo;
	protected CRegionInfo					mpDefendRegionInfo;

	protected CRegion						mpAttackRegion;
	protected CRegion						mpDefendRegion;

	protected CBattleHandler				mpBattleHandler;

	protected float							mfCountdown;

	protected List<GameObject>				mlMissionIcons = new List<GameObject>();

	public OnDiceRoll						onDiceRoll;
	
	protected static GameStats				mpStats;

	public OnHireTroopsButtonPress			onHireTroopsButtonPress;
	public OnRedeployButtonPress			onRedeployButtonPress;
	public OnInternalAffairsButtonPress		onInternalAffairsButtonPress;
	public OnIntelButtonPress				onIntelButtonPress;

	public OnRegionInfoShow					onRegionInfoShow;
	public OnRegionInfoHide					onRegionInfoHide;

	public OnHireTroops						onHireTroops;
	public OnTroopsRedeploy					onTroopsReploy;
	public OnCorruptionReduce				onCorruptionReduce;
	public OnIntel							onIntel;
	public OnTutorialBattleComplate			onTutorialBattleComplete;

	// Get Current Faction Cash
	public int FactionCash
	{
		get
		{
			// With no current faction, reads return 0 and writes are ignored.
			if (mpCurrentFaction != null)
			{
				return mpCurrentFaction.mnCash;
			}
			
			return 0;
		}
		set
		{
			if (mpCurrentFaction != null)
			{
				mpCurrentFaction.mnCash = value;

				// Only the player's cash is shown, so AI cash changes do not touch the money UI.
				if (mpCurrentFaction.IsPlayer)
				{
					// Update User Interface
					pUIScreen.SetMoney(mpCurrentFaction.mnCash, false);
				}
			}
		}
	}
	
	public virtual CRegion AttackRegion
	{
		get
		{
			return mpAttackRegion;
		}
		set
		{
			mpAttackRegion = value;
		}
	}
	
	// Get Defend Region
	public virtual CRegion DefendRegion
	{
		get
		{
			return mpDefendRegion;
		}
		set
		{
			mpDefendRegion = value;
		}
	}

	// Get battle handler
	public CBattleHandler BattleHandler
	{
		get
		{
			return mpBattleHandler;
		}
	}
	
	// Get UI Screen Instance
	public CUIScreen UIScreen
	{
		get
		{
			return pUIScreen;
		}
	}
	
	// Get CurrentFaction
	public CFaction CurrentFaction
	{
		get
		{
			return mpCurrentFaction;
		}
		set
		{
			mpCurrentFaction = value;
		}
	}

	public virtual void Initialise()
	{
		// Save stats
		mpStats = CStatsManager.Stats;
	}
	
	public virtual void Update()
	{
	}
	
	// Change Game State
	public virtual void ChangeGameState(EGameState newState)
	{

	}

	// Move to next faction
	public virtual void NextFaction()
	{
		
	}

	public virtual void NextPhase()
	{
		// Leaving the target phase plays the end-turn sound, and any other phase change plays the
		// button sound.
		if (meGameState == EGameState.GS_Target)
		{
			// Play sound
			CSoundManager.PlaySFX(ESFX.SFX_EndTurn, false);
		}
		else
		{
			// Play sound
			CSoundManager.PlaySFX(ESFX.SFX_Button, false);
		}
	}
	
	// Change Budget State
	public virtual void ChangeBudgetState(EBudgetState newState)
	{
		
	}

	// Check to see if a troop can be added to a specific region
	public virtual bool CanRegionTroopAdd(CRegion pRegion)
	{
		return true;
	}

	// Add A Troop
	public virtual bool RegionTroopAdd(CRegion pRegion)
	{
		return true;
	}

	// Check to see if a troop can be removed from a specific region
	public virtual bool CanRegionTroopRemove(CRegion pRegion)
	{
		return true;
	}
	
	// Remove a Troop
	public virtual bool RegionTroopRemove(CRegion pRegion)
	{
		return true;
	}
	
	// Exchance troops between regions - test if you can
	public virtual bool RegionTroopExchanceTest(CRegion pFrom, CRegion pTo, bool costsResources=true)
	{
		return true;
	}

	// Exchance troops between regions
	public virtual bool RegionTroopExchance(CRegion pFrom, CRegion pTo, bool costsResources=true)
	{
		return true;
	}

	// Add troop
	public virtual bool CanDeployAdd()
	{
		return true;
	}

	public virtual void DeployAdd()
	{
	}

	// Remove troop
	public virtual bool CanDeployRemove()
	{
		return true;
	}
	
	public virtual void DeployRemove()
	{
	}

	// Confirm deploy
	public virtual void DeployConfirm()
	{
	}

	// Cancel deploy
	public virtual void DeployCancel()
	{
	}

	// Handle intel button
	public void ModeIntellegence()
	{
		if (AttackRegion != null)
		{
			// Remove fog of war if you can afford it
			if (AttackRegion.GetFOW() && mpCurrentFaction.ChangeCash(-mpStats.IntelCost))
			{
				AttackRegion.SetFOW(false);
				AttackRegion.SetFOWOverride(true);

				// Update Money UI
				pUIScreen.SetMoney(FactionCash, false);

				// Update attack cost UI
				CUIManager.GetOverlay("ActionInfo").GetComponent<CActionInfoPanel>().SetCost(0);

				ClearSelection();

				// Get all regions with fog of war left
				List<CRegion> pFogRegions = mlRegions.FindAll(delegate(CRegion r) { return r.RegionFOW; });

				// Set enabled only FOW regions
				SetActiveRegions(pFogRegions);
			}
		}
	}

	// Disable regions which do not match a specific name
	public void SetActiveRegionWithName(string sRegionName)
	{
		foreach (CRegion pRegion in mlRegions)
		{
			pRegion.RegionSelectable = false;
			
			if (pRegion.name.Equals(sRegionName))
			{
				pRegion.RegionSelectable = true;
			}
		}
	}

	// Set Regions Enabled
	public void SetActiveRegions(List<CRegion> lChangeRegions)
	{
		// When passed mlRegions itself, the disable pass is skipped so every region ends up
		// enabled. A null list leaves every region disabled.
		if (lChangeRegions != mlRegions)
		{
			// Loop through all regions
			foreach (CRegion pRegion in mlRegions)
			{
				pRegion.RegionSelectable = false;
			}
		}

		if (lChangeRegions != null)
		{
			// Enable regions which are in list
			foreach (CRegion pRegion in lChangeRegions)
			{
				pRegion.RegionSelectable = true;
			}
		}
	}

	// Cash as reward after battle (ensure rounded to nearest 10) - override for multiplayer credits
	public virtual int AttackRewardCash()
	{
		// Add cash reward to region
		int reward = (int)(NGUITools.RandomRange(mpStats.AttackRewardMin, mpStats.AttackRewardMax) * 0.1f) * 10;
		
		// The return value is ignored because a positive reward can never fail the negative-cash
		// check.
		CurrentFaction.ChangeCash(reward);
		
		// Update money UI
		UIScreen.SetMoney(CurrentFaction.mnCash, false);
		
		// Money animation on UI
		pUIScreen.PlayMoneyAnimation();

		return reward;
	}

	// Reset the camera and clear the selected regions
	public void ClearSelection()
	{
        // The single-player camera is offset sideways while multiplayer returns to the exact
        // origin.
        if (CGameManager.meGameMode == EGameMode.GM_Multiplayer)
        {
            CUIManager.TrackCameraToOrigin();
        }
        else
        {
            CUIManager.TrackCameraToOriginOffset(-0.3f, 0f);
        }

		if (AttackRegion != null)
		{
			AttackRegion.RegionSelected = false;
		}

		AttackRegion = null;

		if (DefendRegion != null)
		{
			DefendRegion.RegionSelected = false;
		}
		
		DefendRegion = null;
		
		// Clearing the selection also removes every connection line, since lines only describe the
		// current selection.
		DeleteLines();
	}

	// Clear
	public void ClearGameplay()
	{
		// Clear Game
		GameObject.DestroyImmediate(GameObject.Find("Font_Malgun_45_Bold"));
		
		GameObject.DestroyImmediate(mpMap);
		
		// Game State
		meGameState = EGameState.GS_None;
		meBudgetState = EBudgetState.BS_None;
		
		// Hide All Overlays
		CUIManager.HideAllOverlays();
		
		// Clear Selector
		mpSelector.alpha = 0f;
	}
	
	// Create line renderers to connected friendly or enemy regions
	protected virtual void GetLines(CRegion pRegion, bool isFriendly)
	{
		foreach (CRegion r in pRegion.mpConnectedRegions)
		{
			if ((isFriendly && r.mpFaction == pRegion.mpFaction)
			    || (!isFriendly && r.mpFaction != pRegion.mpFaction))
			{
				GameObject pLineObject = new GameObject();
				LineRenderer pRenderer = pLineObject.AddComponent<LineRenderer>();

				mlLineRenderers.Add(pLineObject);

				// Each line gets its own material copy so its texture scale can differ per line
				// without changing the shared mpLineMaterial.
				Material pTempMaterial = new Material(mpLineMaterial);
				
				// Scale material
				float distance = Vector3.Distance(pRegion.GetCentre(), r.GetCentre());
				
				Vector2 textureScale = pTempMaterial.mainTextureScale;
				
				// Texture tiling grows with line length, 14 repeats per unit, so the pattern keeps
				// a constant size. For example a distance of 0.5 gives a scale of 7.
				textureScale.x = distance * 14;
				
				pTempMaterial.mainTextureScale = textureScale;
				
				// Set Up Layer
				pLineObject.layer = 15;

				// Set lineobject parent to map
				pLineObject.transform.parent = mpMap.transform;

				// Set lineobject to be on top of map
				pLineObject.transform.localPosition = new Vector3(pLineObject.transform.position.x, pLineObject.transform.position.y, 790);
				
				// Properties
				pRenderer.useWorldSpace = false;
				
				// Set Vertex Count
				pRenderer.SetVertexCount(2);
				
				// Set Vertex Positions
				pRenderer.SetPosition(0, pRegion.GetCentre());
				pRenderer.SetPosition(1, r.GetCentre());
				
				// Set Line Width
				pRenderer.SetWidth(0.03f, 0.03f);
				
				// Set Line Material
				pRenderer.material = pTempMaterial;
			}
		}
	}

	// Create line renderer calls for player
	protected void CreateLines(CRegion pRegionFrom, CRegion pRegionTo)
	{
		GameObject pLineObject = new GameObject();
		LineRenderer pRenderer = pLineObject.AddComponent<LineRenderer>();

		mlLineRenderers.Add(pLineObject);

		Material pTempMaterial = new Material(mpLineMaterial);

		// Scale material
		float distance = Vector3.Distance(pRegionFrom.GetCentre(), pRegionTo.GetCentre());

		Vector2 textureScale = pTempMaterial.mainTextureScale;

		textureScale.x = distance * 14;

		pTempMaterial.mainTextureScale = textureScale;

		// Set Up Layer
		pLineObject.layer = 15;
		
		// Set lineobject parent to map
		pLineObject.transform.parent = mpMap.transform;
		
		// Set lineobject to be on top of map
		pLineObject.transform.localPosition = new Vector3(pLineObject.transform.position.x, pLineObject.transform.position.y, 790);
		
		// Properties
		pRenderer.useWorldSpace = false;
		
		// Set Vertex Count
		pRenderer.SetVertexCount(2);
		
		// Set Vertex Positions
		pRenderer.SetPosition(0, pRegionFrom.GetCentre());
		pRenderer.SetPosition(1, pRegionTo.GetCentre());

		// Set Line Width
		pRenderer.SetWidth(0.03f, 0.03f);

		// Set Line Material
		pRenderer.material = pTempMaterial;
	}
	
	// Delete all line renderers
	protected void DeleteLines()
	{
		// Delete player lines, with the material copy each one was given
		foreach (GameObject o in mlLineRenderers)
		{
			GameObject.Destroy(o.GetComponent<LineRenderer>().material);
			GameObject.Destroy(o);
		}
		
		mlLineRenderers.Clear();
	}

	// Attach a mission icon
	public void AttachMissionIconOnRegion(CRegion pRegion)
	{
		if (pRegion != null)
		{
			// Load an icon
			GameObject prefab = Resources.Load("Prefabs/MissionIcon") as GameObject;

			// Create and find the object
			GameObject icon = GameObject.Instantiate(prefab) as GameObject;

			// The prefab's position is captured before reparenting so the icon keeps its authored
			// offset relative to the troop object.
			Vector3 tempPos = icon.transform.localPosition;
			
			// Attach icon to the region
			icon.transform.parent = pRegion.mpTroop.transform;
			
			// Restore the prefab's local position
			icon.transform.localPosition = Vector3.zero;
			icon.transform.localPosition = tempPos;

			// Add to list of icons
			mlMissionIcons.Add(icon);
		}
	}

	// Destroy all icons
	public void DestroyMissionIcons()
	{
		// The list is not cleared here, so it keeps destroyed references until it is reset
		// elsewhere.
		foreach (GameObject icon in mlMissionIcons)
		{
			GameObject.DestroyImmediate(icon);
		}
	}
	
	// Find a game event using the event name
	protected GameEvent GetEventFromName(string eventName)
	{
		// Lookup order is Events, then pre-election, then post-election events. The first name
		// match wins, so a duplicate name resolves to the earliest list.
		foreach (GameEvent e in CStatsManager.Events)
		{
			if (e.EventName == eventName)
			{
				return e;
			}
		}
		
		foreach (GameEvent e in CStatsManager.PreElectionEvents)
		{
			if (e.EventName == eventName)
			{
				return e;
			}
		}
		
		foreach (GameEvent e in CStatsManager.PostElectionEvents)
		{
			if (e.EventName == eventName)
			{
				return e;
			}
		}
		
		// Do not recognise named event
		return null;
	}
}
