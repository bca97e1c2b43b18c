/*
 * Budget state that does no work: constructor, entry, exit and update are all empty.
 */
using UnityEngine;


public class CRedeployBudgetState : CBudgetState
{
    public CRedeployBudgetState()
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
