/// <summary>
/// The police and the five cartels. Multiplayer lobby slot i plays (EFaction)(i + 1), so the cartels
/// are 1..5 in this order; F_None is no faction.
/// </summary>
public enum EFaction
{
	F_Police,
	F_CartelRed,
	F_CartelGreen,
	F_CartelYellow,
	F_CartelOrange,
	F_CartelPurple,
	F_None
}
