/*
 * A CBudgetState whose entry, exit and update overrides are all empty.
 */
using UnityEngine;

public class CAffairsBudgetState : CBudgetState
{
	public CAffairsBudgetState()
	{
	}

	public override void OnEntry()
	{
	}

	public override void OnExit()
	{
	}

	public override void Update()
	{

	}
}
