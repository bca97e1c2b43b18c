using UnityEngine;

/// <summary>
/// Class containing data and functionality for handling current UI state.
/// </summary>
public class CBudgetStateHandler
{
	/// <summary>
    /// Constructor for state handler.
	/// </summary>
	public CBudgetStateHandler ()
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
