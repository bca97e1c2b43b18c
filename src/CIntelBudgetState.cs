/*
 * Budget state with an empty constructor and no-op entry, exit and update hooks.
 */
using UnityEngine;


public class CIntelBudgetState : CBudgetState 
{
    public CIntelBudgetState()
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
