/// <summary>
/// Four aggression levels; A_None is zero and so the default value.
/// </summary>
public enum EAggression
{
	A_None,
	A_Passive,
	A_Neutral,
	A_Aggressive
}
