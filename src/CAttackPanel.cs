/*
 * Runs the attack confirmation overlay. Initialise finds the attack and cancel buttons and the
 * cost label under the bottom anchor. A press raycasts from the mouse through the UI camera and
 * routes on the hit object's name, acting only if that button is not disabled. Confirming moves
 * the game into the attack state, while cancelling clears the selection and returns to targeting.
 * Both actions hide the "Attack" overlay.
 */
using UnityEngine;

public class CAttackPanel : CGameScreen
{
	// Variables
	private UIImageButtonWithDisable mpConfirm;
	private UIImageButtonWithDisable mpCancel;
	private UILabel mpText;
	
	// Unity script
	public override void Initialise()
	{
		Transform lAttackTab = transform.FindChild("Anchor - Bottom");
		mpConfirm = lAttackTab.FindChild("Attack_Button").gameObject.GetComponent<UIImageButtonWithDisable>();
		mpCancel = lAttackTab.FindChild("Cancel_Button").gameObject.GetComponent<UIImageButtonWithDisable>();
		mpText = lAttackTab.FindChild("Attack_Cost").FindChild("Attack_Cost_Text").gameObject.GetComponent<UILabel>();
	}

	public void OnEnable()
	{
		base.OnEnable();
		
		// Only cancel is re-enabled each time the panel is shown. The confirm button keeps
		// whatever SetConfirmButtonState last set.
		SetCancelButtonState(true);
	}

	// Methods
	public override void OnButtonPress()
	{
		Ray lRay = CUIManager.mpCamera.ScreenPointToRay(Input.mousePosition);
		
		RaycastHit lHit;
		
		if (Physics.Raycast(lRay, out lHit, Mathf.Infinity)==true)
		{
			CGame lGame = CGameManager.mpGame;
			switch (lHit.collider.gameObject.name)
			{
			case "Attack_Button":
				
				if(!this.mpConfirm.disabled)
				{
				lGame.ChangeGameState(EGameState.GS_Attack);
				CUIManager.HideOverlay("Attack", 0.2f);
				}

				break;

			case "Cancel_Button":

				// A disabled cancel button leaves the selection, game state and overlay untouched.
				if(!this.mpCancel.disabled)
				{
				lGame.ClearSelection();
				lGame.ChangeGameState(EGameState.GS_Target);
				CUIManager.HideOverlay("Attack", 0.2f);

				// Enabled first, then disabled again in the tutorial, so the end-phase button stays
				// off during the tutorial.
				lGame.UIScreen.SetEndPhaseButtonState(true);

				if(CGameManager.meGameMode == EGameMode.GM_Tutorial)
				{
					lGame.UIScreen.SetEndPhaseButtonState(false);
				}
				}

				break;

			default:
				break;
			}
		}
	}
	
	public void SetConfirmButtonState(bool isEnabled)
	{
		mpConfirm.disabled = !isEnabled;
	}

	public void SetCancelButtonState(bool isEnabled)
	{
		mpCancel.disabled = !isEnabled;
	}
	public void SetAttackCost(int cost)
	{
		// The cost is shown in thousands, so a cost of 12 appears as "$12K".
		mpText.text = "$" + cost + "K";
	}
}
