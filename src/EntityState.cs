/// <summary>
/// Declares no named values, so default(EntityState) is an unnamed zero.
/// </summary>
public enum EntityState
{
}
