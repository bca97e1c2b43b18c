/*
 * Does all its work on enable. It closes the tutorial overlay, destroys the tutorial gameplay
 * object, switches to story mode and re-enables the in-game options button. It then shows the
 * difficulty overlay set up for story, records the tutorial as complete and saves. Its button
 * handler ignores every hit.
 */
using UnityEngine;

public class CTutorialTransitionScreen : CGameScreen {

	#region functions
	
	void OnEnable()
	{
		CUIManager.HideOverlay("Tutorial");	
		DestroyImmediate(GameObject.Find("GameplayTutorial"));
		
		CGameManager.SetGameMode(EGameMode.GM_Story);
		CGameManager.mpGame.UIScreen.SetInGameOptionsButtonState(true);
		
		// The overlay script is cast to CDifficultyPanel and set to story before it is shown, so
		// it opens already in that configuration.
		CDifficultyPanel pPanel = (CDifficultyPanel)CUIManager.GetOverlayScript("Difficulty");
		pPanel.SetStory();
		CUIManager.ShowOverlay("Difficulty");
		
		CGameManager.mbTutorialComplete = true;
		CGameManager.SaveData();
	}
	
	public override void Initialise()
	{
	}
	
    public override void OnButtonPress()
    {
        Ray pRay = CUIManager.mpCamera.ScreenPointToRay(Input.mousePosition);
        RaycastHit pHit;
		
        if (Physics.Raycast(pRay, out pHit, Mathf.Infinity))
        {
            switch (pHit.collider.gameObject.name)
            {
				default:
					break;
			}
		}
    }
	
	#endregion
}
