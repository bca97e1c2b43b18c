using UnityEngine;

using System;
using System.Collections.Generic;

public class CFaction
{
	// Properties
	public EFaction						meFaction;
	public EAggression					meAggression;

	public List<CRegion>				mlFactionRegions;

	public List<CFaction>				mlFactionEnemyList;

	public int							mnCash;
	public int							mnTempAttack;
	public int							mnTempDefence;
	public bool							mbMissTurn;

	public Color						mColourNormal;
	public Color						mColourHighlight;
	public Color						mColourInactive;

	private bool						mbIsPlayer;

	// Constructor
	public CFaction(EFaction faction, bool isPlayer, Color colNorm, Color colHigh, Color colInactive)
	{
		meFaction = faction;
		mnCash = 0;
		mbMissTurn = false;

		mColourNormal = colNorm;
		mColourHighlight = colHigh;
		mColourInactive = colInactive;
		mbIsPlayer = isPlayer;

		mlFactionEnemyList = new List<CFaction>();
	}

	public bool IsPlayer
	{
		get
		{
			return mbIsPlayer;
		}
	}

	// Increment / Decrement Cash
	public bool ChangeCash(int deltaCash)
	{
		// Refuses the whole change, leaving cash untouched, when it would go negative. Callers
		// rely on the false return to stop hiring.
		if (mnCash + deltaCash < 0)
		{
			return false;
		}

		mnCash += deltaCash;

		return true;
	}

	// Set Cash
	public void SetCash(int cash)
	{
		mnCash = cash;

		// Unlike ChangeCash, a negative value is clamped to zero rather than rejected.
		if (mnCash < 0)
		{
			mnCash = 0;
		}
	}

	// Set Regions
	public void SetFactionRegions(List<CRegion> lRegions)
	{
		mlFactionRegions = lRegions;
	}

	public void AddRegion(CRegion pRegion)
	{
		mlFactionRegions.Add(pRegion);
	}

	public void RemoveRegion(CRegion pRegion)
	{
		mlFactionRegions.Remove(pRegion);
	}

	// Get count of troops in defense for all regions
	public int GetTotalTroops()
	{
		int nTotal = 0;

		for (int n = 0 ; n < mlFactionRegions.Count ; n++)
		{
			nTotal += mlFactionRegions[n].mnTroops;
		}

		return nTotal;
	}

	// Collect income from all regions
	public void CollectCash(float cashFactor=1f)
	{
		// Income total
		int income = 0;

		for (int n = 0 ; n < mlFactionRegions.Count ; n++)
		{
			CRegion pRegion = mlFactionRegions[n];

			// The income bonus is added before cashFactor is applied, and the cast truncates each
			// region's share separately. For example income 15, bonus 5 and factor 0.5 gives 10.
			income += (int)( ( pRegion.mnIncome + (pRegion.meBonusRegion == ERegionBonus.RB_Income ? pRegion.mnBonusAmount : 0) ) * cashFactor );
		}

		mnCash += income;
	}

	// Temporary attack and defence bonuses
	public void AddTemporyAttack(int att)
	{
		mnTempAttack += att;
	}

	public void AddTemporyDefence(int def)
	{
		mnTempDefence += def;
	}

	// Selected event can force player to miss a turn
	public void SetMissNextTurn(bool shouldMiss)
	{
		mbMissTurn = shouldMiss;
	}

	/// <summary>
	/// Clears both temporary bonuses and the miss-turn flag together, so all three last a single
	/// turn.
	/// </summary>
	public void ClearTempBonuses()
	{
		mnTempAttack = mnTempDefence = 0;
		mbMissTurn = false;
	}

	public void ClearEnemyList()
	{
		mlFactionEnemyList.Clear();
	}

	// Reinforce ready for fight - double check the soldier count will increase else do not add
	public void StoryIncreaseTroopsInRandomRegions()
	{
		GameStats pGameStats = CStatsManager.Stats;

		// Calculate number of soldiers player can afford to hire
		int nTimes = 0;

		if (meAggression == EAggression.A_Aggressive)
		{
			// Hire count is the share of cash the faction is willing to spend divided by HireCost,
			// truncated. For example a factor of 0.5, 1000 cash and a cost of 100 gives 5 troops.
			nTimes = (int)(pGameStats.AggressiveSpendFactor * (float)mnCash / (float)pGameStats.HireCost);

			Debug.Log("Aggressive - adding " + nTimes + " troops");
		}
		else if (meAggression == EAggression.A_Neutral)
		{
			nTimes = (int)(pGameStats.NeutralSpendFactor * (float)mnCash / (float)pGameStats.HireCost);

			Debug.Log("Neutral - adding " + nTimes + " troops    " + mnCash + "  " + pGameStats.HireCost);
		}
		else
		{
			nTimes = (int)(pGameStats.PassiveSpendFactor * (float)mnCash / (float)pGameStats.HireCost);

			Debug.Log("Passive - adding " + nTimes + " troops    " + mnCash + "  " + pGameStats.HireCost);
		}

		// Add troops to a random region if the you have enough for weakest region
		int count = mlFactionRegions.Count;

		while (nTimes > 0)
		{
			RegionPair pRegion = GetRegionToReinforce();

			// Exit if no suitable region or region is not owned by this faction
			if (pRegion == null || pRegion.mpAttack.mpFaction != this)
			{
				break;
			}

			// Increment while own troops are not more than the enemy's, until they hold one more
			while (nTimes > 0 && pRegion.mpAttack.mnTroops < pRegion.mpDefend.mnTroops + 1)
			{
                if (ChangeCash(-pGameStats.HireCost))
                {
                    Debug.Log("Add troop to " + pRegion.mpAttack.name);

                    pRegion.mpAttack.AddTroops(1);

                    nTimes--;
                }
                else
                {
                    break;
                }
			}

			count--;

			if (count <= 0)
			{
				break;
			}
		}

		count = mlFactionRegions.Count;

		while (nTimes > 0)
		{
			RegionStrength pRegion = GetRegionToOverpower();

			// Exit if no suitable region
			if (pRegion == null)
			{
				break;
			}

			// Increment if more than neighbouring troops random amount of time
			while (nTimes > 0 && NGUITools.RandomRange(0, 100) < 75)
			{
                if (ChangeCash(-pGameStats.HireCost))
                {
                    pRegion.mpRegion.AddTroops(1);

                    nTimes--;
                }
                else
                {
                    break;
                }
			}

			count--;

			if (count <= 0)
			{
				break;
			}
		}
	}

	// Multiplayer methods
	public void SetAgression(EAggression aggression)
	{
		meAggression = aggression;
	}

	public void AddFactionToEnemyList(CFaction pFaction)
	{
		Debug.Log ("Adding " + pFaction.meFaction + "  to enemy list of " + meFaction);

		mlFactionEnemyList.Add (pFaction);
	}

	/// <summary>
	/// Returns owned regions touching at least one region of this same faction.
	/// </summary>
	public List<CRegion> GetRegionWithOwnConnections()
	{
		List<CRegion> list = mlFactionRegions.FindAll(delegate(CRegion r)
		{
			return r.mpConnectedRegions.Find(delegate(CRegion c)
			{
				return c.mpFaction == this;
			}) != null;
		});

		return list;
	}

	/// <summary>
	/// Returns owned regions bordering another faction that hold more than minTroops troops.
	/// </summary>
	public List<CRegion> GetRegionWithEnemyConnections(int minTroops=0)
	{
		List<CRegion> list = mlFactionRegions.FindAll(delegate(CRegion r)
		{
			return r.mpConnectedRegions.Find(delegate(CRegion c)
			{
				return c.mpFaction != this;
			}) != null && r.mnTroops > minTroops;
		});

		return list;
	}

	// *** AI *** //
	// Get region with enemy connections from which troops come from when reinforcing region to defend
	public RegionPair GetRegionToReinforce()
	{
		List<RegionPair> lPair = new List<RegionPair>();

		foreach (CRegion pAttacking in mlFactionRegions)
		{
			foreach (CRegion pDefending in pAttacking.mpConnectedRegions)
			{
				if (pAttacking.mpFaction != pDefending.mpFaction)
				{
					if (pAttacking.mnTroops < pDefending.mnTroops)
					{
						lPair.Add(new RegionPair(pAttacking, pDefending));
					}
				}
			}
		}

		lPair.Sort(SortRegionsToReinforce);

		if (lPair.Count <= 0)
		{
			return null;
		}

		// Random index is drawn from 0..min(2, Count-1), so only the three highest-factor pairs
		// are candidates. This relies on NGUITools.RandomRange being inclusive of its max, e.g.
		// Count 5 picks index 0, 1 or 2.
		return lPair[NGUITools.RandomRange(0, lPair.Count > 2 ? 2 : lPair.Count - 1)]; // Of most valuable 3
	}

	// Get region to increase troops in, if stronger than all neighbours, random chance to deploy to bolster the troops
	public RegionStrength GetRegionToOverpower()
	{
		List<RegionStrength> lAtt = new List<RegionStrength>();

		// Loop through my regions
		foreach (CRegion pMyRegion in mlFactionRegions)
		{
			RegionStrength pStrength = new RegionStrength(pMyRegion);

			if (pStrength.nFactor != 0f)
			{
				lAtt.Add(pStrength);
			}
		}

		if (lAtt.Count <= 0)
		{
			return null;
		}

		// Sort by most valuable
		lAtt.Sort(SortRegionsToOverpower);

		// Select one from list of 3
		return lAtt[NGUITools.RandomRange(0, lAtt.Count > 2 ? 2 : lAtt.Count - 1)]; // Of most valuable 3
	}

	public RegionPair GetRegionToAttack(bool cartelFight=true, bool playerFight=true, bool playerPriority=false)
	{
		List<RegionPair> lPair = new List<RegionPair>();

		// Loop through my regions
		foreach (CRegion pMyRegion in mlFactionRegions)
		{
			// Loop through neighbouring regions
			foreach (CRegion pTheirRegion in pMyRegion.mpConnectedRegions)
			{
				// Get faction of neighbouring region
				CFaction pNeighbourFaction = pTheirRegion.mpFaction;

				// Skip this region if it is one of my regions OR
				// Skip if not enough troops to attack this region
				if (pMyRegion.mnTroops <= 1 ||
				    pNeighbourFaction == this)
				{
					continue;
				}

				// Fear Factor check

				// Calculte my factor
				float myFactor = pMyRegion.mnTroops + mnTempAttack
							   + (pMyRegion.meBonusRegion == ERegionBonus.RB_Attack ? 1 : 0);

				// Calculte their factor
				float theirFactor = pTheirRegion.mnTroops + pNeighbourFaction.mnTempDefence
								  + (pTheirRegion.meBonusRegion == ERegionBonus.RB_Defence ? 1 : 0);

				// Calculate fear ratio
				float fear = theirFactor / myFactor;

				// Ignore if outside fear limit
				if (fear <= CStatsManager.Stats.FearFactorLimit)
				{
					if (playerFight && pTheirRegion.mpFaction.IsPlayer
					 || cartelFight && !pTheirRegion.mpFaction.IsPlayer)
					{
						lPair.Add(new RegionPair(pMyRegion, pTheirRegion));
					}
				}
			}
		}

		// Sort by most valuable
		lPair.Sort(SortRegionsToAttack);

		if (lPair.Count < 1)
		{
			return null;
		}

		// Select one from list of 3
		return lPair[NGUITools.RandomRange(0, lPair.Count > 2 ? 2 : lPair.Count - 1)]; // Of most valuable 3
	}

	// Retreives an attack from a region considering aggression type - multiplayer
	public RegionPair GetRegionToAttackMultiplayer()
	{
		List<RegionPair> lPair = new List<RegionPair>();
		
		// Loop through my regions
		foreach (CRegion pMyRegion in mlFactionRegions)
		{
			// Loop through neighbouring regions
			foreach (CRegion pTheirRegion in pMyRegion.mpConnectedRegions)
			{
				CRegion defendRegion = pTheirRegion;

				// Check enemy list
				if (meAggression == EAggression.A_Passive)
				{
					if (mlFactionEnemyList.Find (delegate(CFaction f) { return f == defendRegion.mpFaction; }) == null)
					{
						continue;
					}
				}
				else if (meAggression == EAggression.A_Neutral)
				{
					if (defendRegion.mpFaction.IsPlayer)
					{
						if (mlFactionEnemyList.Find (delegate(CFaction f) { return f == defendRegion.mpFaction; }) == null)
						{
							continue;
						}
					}
				}

				// Get faction of neighbouring region
				CFaction pNeighbourFaction = pTheirRegion.mpFaction;
				
				// Skip this region if it is one of my regions OR
				// Skip if not enough troops to attack this region
				if (pMyRegion.mnTroops <= 1 ||
				    pNeighbourFaction == this)
				{
					continue;
				}
				
				// Fear Factor check
				
				// Calculte my factor
				float myFactor = pMyRegion.mnTroops + mnTempAttack
							   + (pMyRegion.meBonusRegion == ERegionBonus.RB_Attack ? 1 : 0);
				
				// Calculte their factor
				float theirFactor = pTheirRegion.mnTroops + pNeighbourFaction.mnTempDefence
								  + (pTheirRegion.meBonusRegion == ERegionBonus.RB_Defence ? 1 : 0);
				
				// Calculate fear ratio
				float fear = theirFactor / myFactor;
				
				// Ignore if outside fear limit
				if (fear <= CStatsManager.Stats.FearFactorLimit)
				{
					lPair.Add(new RegionPair(pMyRegion, defendRegion));
				}
			}
		}
		
		// Sort by most valuable
		lPair.Sort(SortRegionsToAttack);
		
		if (lPair.Count < 1)
		{
			return null;
		}
		
		// Select one from list of 3
		return lPair[NGUITools.RandomRange(0, lPair.Count > 2 ? 2 : lPair.Count - 1)]; // Of most valuable 3
	}

	// Sorting techniques
	public int SortRegionsToAttack(RegionPair p1, RegionPair p2)
	{
		return p2.nFactor > p1.nFactor ? 1 : (p2.nFactor < p1.nFactor ? -1 : 0);
	}

	/// <summary>
	/// Parameters are deliberately named in reverse order (p2, p1), so this sorts ascending by
	/// nFactor while SortRegionsToAttack sorts descending. Swapping the names would flip the
	/// reinforce order.
	/// </summary>
	public int SortRegionsToReinforce(RegionPair p2, RegionPair p1)
	{
		return p2.nFactor > p1.nFactor ? 1 : (p2.nFactor < p1.nFactor ? -1 : 0);
	}

	/// <summary>
	/// Same reversed parameter order as SortRegionsToReinforce, giving an ascending sort by
	/// nFactor.
	/// </summary>
	public int SortRegionsToOverpower(RegionStrength p2, RegionStrength p1)
	{
		return p2.nFactor > p1.nFactor ? 1 : (p2.nFactor < p1.nFactor ? -1 : 0);
	}
}
