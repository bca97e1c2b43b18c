using UnityEngine;

/// <summary>
/// Class containing base data for UI states.
/// </summary>
public class CBudgetState
{
	/// <summary>
    /// Constructor for state.
	/// </summary>
	public CBudgetState ()
	{
	}
	
    /// <summary>
    /// State entry behaviour.
    /// </summary>
    public virtual void OnEntry()
    {
    }

	/// <summary>
    /// State exit behaviour.
	/// </summary>
    public virtual void OnExit()
    {
    }

	/// <summary>
    /// State's update code goes here.
	/// </summary>
    public virtual void Update()
    {
    }
}
