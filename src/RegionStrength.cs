/*
 * Rates a region as its own troops divided by the summed troops of connected regions owned by
 * other factions.
 */
using UnityEngine;

public class RegionStrength
{
	public CRegion mpRegion;
	public float nFactor;
	
	public RegionStrength(CRegion pRegion)
	{
		mpRegion = pRegion;
		int nEnemy = 0;
		foreach (CRegion pConnectedRegion in mpRegion.mpConnectedRegions)
		{
			if (mpRegion.mpFaction != pConnectedRegion.mpFaction)
			{
				nEnemy += pConnectedRegion.mnTroops;
			}
		}
		
		// With no enemy neighbours the factor stays 0; for example, 4 troops against 8 enemy
		// troops gives 0.5.
		if (nEnemy == 0)
		{
			nFactor = 0.0f;
		}
		else
		{
			nFactor = (float)mpRegion.mnTroops / (float)nEnemy;
		}
	}
}
