/// <summary>
/// Index into CSoundManager's ten SFX sources.
/// </summary>
public enum ESFX
{
	SFX_Budget,
	SFX_Event,
	SFX_Election,
	SFX_OpWin,
	SFX_OpLose,
	SFX_Combat,
	SFX_Increase,
	SFX_Decrease,
	SFX_Button,
	SFX_EndTurn
}
