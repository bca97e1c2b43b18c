/*
 * Pairs an attacking region with a defending region and their troop ratio; for example, 6
 * attacking against 3 defending gives 2.
 */
using UnityEngine;

public class RegionPair
{
	public CRegion mpAttack;
	public CRegion mpDefend;
	public float nFactor;
	
	public RegionPair(CRegion pAttack, CRegion pDefend)
	{
		mpAttack = pAttack;
		mpDefend = pDefend;
		nFactor = (float)mpAttack.mnTroops / (float)mpDefend.mnTroops;
	}
}
