/// <summary>
/// Six budget states; BS_None is zero and so the default value.
/// </summary>
public enum EBudgetState
{
	BS_None,
	BS_Hire,
	BS_Redeploy,
	BS_Affairs,
	BS_Intel,
	BS_Bribe
}
