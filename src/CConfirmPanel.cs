using UnityEngine;

/// <summary>
/// Overlay asking to confirm or cancel an intel or internal affairs choice during the budget phase.
/// </summary>
public class CConfirmPanel : CGameScreen
{
	
	private UIImageButtonWithDisable mpCancelButton;
	private UIImageButtonWithDisable mpConfirmButton;

	void Awake()
	{
		mpConfirmButton = transform.FindChild("Anchor - Bottom").FindChild("DeploymentButtons").FindChild("Confirm_Button").gameObject.GetComponent<UIImageButtonWithDisable>();
		mpCancelButton = transform.FindChild("Anchor - Bottom").FindChild("DeploymentButtons").FindChild("Cancel_Button").gameObject.GetComponent<UIImageButtonWithDisable>();
	}
	
	/// <summary>
	/// Both buttons start enabled on every show, whatever state a previous use left them in.
	/// </summary>
	public new void OnEnable()
	{
		base.OnEnable();
		SetCancelButtonState(true);
		SetConfirmButtonState(true);
	}
	
	public override void OnButtonPress()
	{
		Ray pRay = CUIManager.mpCamera.ScreenPointToRay(Input.mousePosition);
		RaycastHit pRaycastHit;
		if(Physics.Raycast(pRay, out pRaycastHit, Mathf.Infinity))
		{
			CGame pGame = CGameManager.mpGame;
			
			switch(pRaycastHit.collider.gameObject.name)
			{
				case "Confirm_Button":
					if(!mpConfirmButton.disabled)
					{
						switch(pGame.meGameState)
						{
							case EGameState.GS_Budget:
								switch(pGame.meBudgetState)
								{
									case EBudgetState.BS_Intel:
										// In the tutorial the game object is cast to the tutorial
										// type.
										pGame.ModeIntellegence();
										
										if (CGameManager.meGameMode == EGameMode.GM_Tutorial)
										{
											CGameStoryTutorial pTutorialGame = (CGameStoryTutorial)CGameManager.mpGame;
											if(pTutorialGame.onIntel != null)
												pTutorialGame.onIntel();
										}
										
										break;
								}
								break;
						}

                        // After a confirm the end phase button is enabled no matter which budget
                        // state was handled, but not in the tutorial, which decides when the
                        // phase can end.
                        pGame.UIScreen.SetEndPhaseButtonState(CGameManager.meGameMode != EGameMode.GM_Tutorial);
						
						CUIManager.HideOverlay("Confirm", 0.2f);
					}
					break;
				
				case "Cancel_Button":
					if(!mpCancelButton.disabled)
					{
						switch(pGame.meGameState)
						{
							case EGameState.GS_Budget:
								switch(pGame.meBudgetState)
								{
								// Cancelling affairs leaves the budget sub-state, while cancelling
								// intel only clears the current selection.
								case EBudgetState.BS_Affairs:
									pGame.ChangeBudgetState(EBudgetState.BS_None);
									break;
								case EBudgetState.BS_Intel:
									pGame.ClearSelection();
									break;
								}
								break;
						}
                        CGameManager.mpGame.UIScreen.SetEndPhaseButtonState(true);
                        // The tutorial re-disables the end phase button set just above, so the
                        // tutorial decides when the phase can end.
                        if (CGameManager.meGameMode == EGameMode.GM_Tutorial)
                            CGameManager.mpGame.UIScreen.SetEndPhaseButtonState(false);

                        CUIManager.HideOverlay("Confirm", 0.2f);
					}
					break;
			}
		}
	}
	
	public void SetCancelButtonState(bool state)
	{
		mpCancelButton.disabled = !state;
	}
	
	public void SetConfirmButtonState(bool state)
	{
		mpConfirmButton.disabled = !state;
	}
}
