/// <summary>
/// Twelve game states valued 0 to 11; GS_None is the default.
/// </summary>
public enum EGameState
{
	GS_None,
	GS_SupportIntro,
	GS_BudgetReport,
	GS_Event,
	GS_Budget,
	GS_AttackIntro,
	GS_Target,
	GS_Confirm,
	GS_Attack,
	GS_Deploy,
	GS_MultiplayerTurn,
	GS_End
}
