/// <summary>
/// Declares no named values, so default(CollisionState) is an unnamed zero.
/// </summary>
public enum CollisionState
{
}
