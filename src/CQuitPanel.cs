/*
 * Handles the quit confirmation overlay: Yes leaves the current game for the main menu, and No
 * returns to the in-game options overlay.
 */
using UnityEngine;

public class CQuitPanel : CGameScreen {
	
	#region functions
		
    public override void OnButtonPress()
    {
        Ray pRay = CUIManager.mpCamera.ScreenPointToRay(Input.mousePosition);
        RaycastHit pHit;
		
        if (Physics.Raycast(pRay, out pHit, Mathf.Infinity))
        {
            switch (pHit.collider.gameObject.name)
            {
			case "Yes_Button":
				CGame pGame = CGameManager.mpGame;
				// The skip-battle button is switched off only when a battle handler exists and its
				// panel is present, and this happens before the game is exited.
				if (pGame.BattleHandler != null && pGame.BattleHandler.BattlePanel != null)
				{
					pGame.UIScreen.SetSkipBattleButtonState(false);	
				}
				
				CGameManager.ExitGame();
				CUIManager.HideAllOverlays();
				CUIManager.SetActiveScreen("MainMenu", 0.5f, 0.5f, false, true);						
                break;
			case "No_Button":				
				CUIManager.HideOverlay("Quit");
				CUIManager.ShowOverlay("InGameOptions");	
                break;
            }
        }	
    }
	
	#endregion
}
