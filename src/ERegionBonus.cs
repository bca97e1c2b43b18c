/// <summary>
/// Seven region bonus kinds; RB_None is zero and so the default.
/// </summary>
public enum ERegionBonus
{
	RB_None,
	RB_Attack,
	RB_Defence,
	RB_Income,
	RB_UnitCost,
	RB_Corruption,
	RB_Cash
}
