/// <summary>
/// What a multiplayer lobby slot holds; the setup screen cycles through 0..MF_MAX-1.
/// </summary>
public enum EMultiplayerFaction
{
	MF_None,
	MF_Player,
	MF_AIEasy,
	MF_AIMedium,
	MF_AIHard,
	MF_MAX
}
