/// <summary>
/// Five game modes; GM_None is zero and so the default value.
/// </summary>
public enum EGameMode
{
	GM_None,
	GM_Tutorial,
	GM_Story,
	GM_Skirmish,
	GM_Multiplayer
}
