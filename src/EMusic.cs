/// <summary>
/// Index into CSoundManager's three music sources.
/// </summary>
public enum EMusic
{
	SM_MenuMusic,
	SM_MenuWin,
	SM_MenuLost
}
