/*
 * Drives the title menu: each button picks a game mode and routes to the difficulty overlay,
 * another screen, a link or a tutorial prompt. Initialise caches the skirmish button and the
 * tutorial prompt panel, which OnEnable and OnButtonPress then toggle, so Initialise has to run
 * before the screen is enabled. Each time the menu is shown, OnEnable resets the prompt and the
 * overlay, locks skirmish until the story is complete and makes sure the menu music is playing.
 */
using UnityEngine;

public class CMainMenuScreen : CGameScreen 
{
	private GameObject mpTutorialPlay;
	private UIImageButtonWithDisable mpSkirmishButton;
	
	public override void Initialise()
	{
		Transform pAnchor = this.transform.FindChild("GUILayer");
		mpSkirmishButton = pAnchor.FindChild("Anchor - Left").FindChild("TitleMenu").FindChild("Skirmish_Button").gameObject.GetComponent<UIImageButtonWithDisable>();
		
		pAnchor = pAnchor.FindChild("Anchor - Center");
		mpTutorialPlay = pAnchor.FindChild("PlayTutorial_Panel").gameObject;
		
		RemoveBackgrounds(this.transform.FindChild("GUILayer").FindChild("Anchor - Center"));
	}
	
	// Use this for initialization
	public void Start () 
	{
	}
	
	public void OnEnable()
	{
		base.OnEnable();
		
		// Every showing starts with the tutorial prompt and the difficulty overlay hidden,
		// whatever state the menu was left in.
		mpTutorialPlay.SetActiveRecursively(false);
		CUIManager.HideOverlay("Difficulty", -1.0f);
		
		if(CGameManager.mbStoryComplete == true)
		{
			mpSkirmishButton.disabled = false;
		}
		else
		{
			mpSkirmishButton.disabled = true;
		}
		
        // Checks first, so returning to the menu while this track already plays does not restart
        // it. Any other music is stopped before the track starts.
        if(CSoundManager.IsMusicPlaying(EMusic.SM_MenuWin) == false)
        {
            CSoundManager.StopMusicAll();

            CSoundManager.PlayMusic(EMusic.SM_MenuWin, true);
        }
	}
	
	// Update is called once per frame
	public void Update () 
	{
	}
	
	public override void OnButtonPress()
	{
		Ray ray = CUIManager.mpCamera.ScreenPointToRay(Input.mousePosition);
		RaycastHit hit; 
	    
		if(Physics.Raycast(ray, out hit)) 
		{
			switch(hit.collider.gameObject.name)
			{
				case "Story_Button":
					// A missing tutorialComplete key reads as 0. On first play, the Story button
					// therefore shows the yes/no tutorial prompt instead of going to difficulty.
					if(PlayerPrefs.GetInt("tutorialComplete", 0) == 0)
					{
						CUIManager.HideOverlay("Difficulty", -1.0f);
						
						mpTutorialPlay.SetActiveRecursively(true);
					}
					else
					{
						CGameManager.SetGameMode(EGameMode.GM_Story);

						CUIManager.ShowOverlay("Difficulty", -1.0f);
						CUIManager.GetOverlay("Difficulty").GetComponent<CDifficultyPanel>().SetStory();
					}
				break;
                case "Skirmish_Button":
					// A disabled button can still be hit by the raycast, so the press is filtered
					// here.
					if(mpSkirmishButton.disabled == false)
					{
						mpTutorialPlay.SetActiveRecursively(false);
						
	                    CGameManager.SetGameMode(EGameMode.GM_Skirmish);
						
	                    CUIManager.ShowOverlay("Difficulty", -1.0f);
	                    CUIManager.GetOverlay("Difficulty").GetComponent<CDifficultyPanel>().SetSkirmish();
					}
                break;
                case "Multiplayer_Button":
                    CGameManager.SetGameMode(EGameMode.GM_Multiplayer);

                    CUIManager.HideOverlay("Difficulty", -1.0f);
					mpTutorialPlay.SetActiveRecursively(false);

                    CUIManager.SetActiveScreen("MultiplayerSetup", 0.5f, 0.5f, false, false);
                break;
                case "Sources_Button":
                    CUIManager.HideOverlay("Difficulty", -1.0f);
                    CUIManager.SetActiveScreen("Sources", 0.5f, 0.5f, false, false);
                break;
                case "Options_Button":
                    CUIManager.HideOverlay("Difficulty", -1.0f);
                    CUIManager.SetActiveScreen("Options", 0.5f, 0.5f, false, false);
                break;
                case "Facebook_Button":
                    Application.OpenURL(@"http://www.facebook.com/examplestudio");
                break;
                case "Twitter_Button":
                    Application.OpenURL(@"http://www.twitter.com/examplestudio");
                break;
                case "GTN_Button":
                    Application.OpenURL(@"http://www.studio.example");
                break;
                // Declining the tutorial leads to the same story and difficulty setup as the Story
                // button's second path.
                case "No_Button":
					CGameManager.SetGameMode (EGameMode.GM_Story);
					
                    mpTutorialPlay.SetActiveRecursively(false);
                    CUIManager.ShowOverlay("Difficulty", -1.0f);
                    CUIManager.GetOverlay("Difficulty").GetComponent<CDifficultyPanel>().SetStory();
                break;
                // Accepting starts the tutorial game at once, with no difficulty choice.
                case "Yes_Button":
					mpTutorialPlay.SetActiveRecursively(false);
					
                    CGameManager.SetGameMode (EGameMode.GM_Tutorial);
                    CGameManager.StartGame();
                break;
				case "QuitGame_Button":
					CUIManager.ShowOverlay("ExitGame", -1.0f);
				break;
				default:
				break;
			}
		}
	}
	
	/// <summary>
	/// Sets the lock directly. The next OnEnable sets it again from CGameManager.mbStoryComplete.
	/// </summary>
	public void SetSkirmishSetEnable(bool isEnabled)
	{
		mpSkirmishButton.disabled = !isEnabled;
		Debug.Log ("SkirmishLocked " + mpSkirmishButton.disabled.ToString());
	}
}
