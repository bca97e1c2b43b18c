/// <summary>
/// Two token kinds; EAttackToken is zero, so it is the default.
/// </summary>
public enum ETokenType
{
	EAttackToken,
	EDefenceToken
}
