/*
 * Difficulty picker that sets the story difficulty and starts the game in one click. SetSkirmish
 * and SetStory only change the title text.
 */
using UnityEngine;

public class CDifficultyPanel : CGameScreen 
{	

	public UILabel mpTitle;
	private UILabel mpDifficulty;
 
	/// <summary>
	/// The prompt label is localised once here, while the title is left to SetSkirmish or SetStory.
	/// </summary>
	public override void Initialise()
    {
        Transform pPanel    = transform.FindChild("Anchor - Center").FindChild("SelectDifficulty");
        mpTitle     = pPanel.FindChild("Title_Text").gameObject.GetComponent<UILabel>();
        mpDifficulty= pPanel.FindChild("SelectDifficulty_Text").gameObject.GetComponent<UILabel>();

        mpDifficulty.text   = CLocalisationManager.GetText("Difficulty_Select", CLocalisationManager.ETextType.EAllText);
    }

	
	public override void OnButtonPress()
	{	
		Ray pRay = CUIManager.mpCamera.ScreenPointToRay(Input.mousePosition);
		RaycastHit pRaycastHit;
		if( Physics.Raycast(pRay,out pRaycastHit,Mathf.Infinity))
		{
			switch(pRaycastHit.collider.gameObject.name)
			{
				// Each button sets the difficulty before StartGame, so the game starts with the
				// chosen setting. Normal maps to SD_Medium.
				case"Easy_Button":
					CGameManager.SetDifficulty(EStoryDifficulty.SD_Easy);
					CGameManager.StartGame();
					break;
				case"Normal_Button":
					CGameManager.SetDifficulty(EStoryDifficulty.SD_Medium);
					CGameManager.StartGame();
					break;
				case"Hard_Button":
					CGameManager.SetDifficulty(EStoryDifficulty.SD_Hard);
					CGameManager.StartGame();
					break;
				default:
					break;
			}
		}
	}
	
	public void SetSkirmish()
	{
		mpTitle.text = CLocalisationManager.GetText("Difficulty_Skirmish", CLocalisationManager.ETextType.EAllText);
	}
	
	public void SetStory()
	{
		mpTitle.text = CLocalisationManager.GetText("Difficulty_Story", CLocalisationManager.ETextType.EAllText);
	}

}
