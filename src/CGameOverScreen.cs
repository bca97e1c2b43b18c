/*
 * Shows the end-of-game screen for a police or cartel player who won or lost. Initialise caches
 * the four outcome sprites, the title and text labels and the background sprite. The story and
 * skirmish entry points set the police win text and share SetSingleEndgame, while SetCartelEndgame
 * handles the cartel side. Each outcome hides the other side's sprites, shows the matching one,
 * swaps the music and background and closes all overlays.
 */
using UnityEngine;

public class CGameOverScreen : CGameScreen
{
    GameObject mpPoliceWin;
    GameObject mpPoliceLose;
    GameObject mpCartelWin;
    GameObject mpCartelLose;
    
    UISprite mpBackground;
    UILabel mpWinText;
    UILabel mpTitle;
    float mnBgScale;

    public override void Initialise()
    {
        Transform lcTransform = transform.FindChild("Background").FindChild("Anchor - Right").FindChild("GameOver");
        {
            mpPoliceWin = lcTransform.FindChild("Police_Victory_Sprite").gameObject;
            mpPoliceLose = lcTransform.FindChild("Police_Lose_Sprite").gameObject;
            mpCartelWin = lcTransform.FindChild("Cartel_Victory_Sprite").gameObject;
            mpCartelLose = lcTransform.FindChild("Cartel_Lose_Sprite").gameObject;
            mpTitle = lcTransform.FindChild("Game_Over_Title_Text").gameObject.GetComponent<UILabel>();
            mpWinText = lcTransform.FindChild("Game_Over_Text").gameObject.GetComponent<UILabel>();
            // The background is the UISprite on whatever object RemoveBackgrounds returns for the
            // centre anchor; later calls only change its sprite name.
            mpBackground = RemoveBackgrounds(transform.FindChild("Background").FindChild("Anchor - Center")).GetComponent<UISprite>();
        }
    }

    private void OnDisable()
    {
        
    }

    public void Update()
    {
        
    }

    public override void OnButtonPress()
    {
        Ray lpRay = CUIManager.mpCamera.ScreenPointToRay(Input.mousePosition);
        RaycastHit lpHit;
        if (Physics.Raycast(lpRay, out lpHit, Mathf.Infinity))
        {
            switch (lpHit.collider.gameObject.name)
            {
                // Confirm returns to the main menu; other hits do nothing.
                case "ConfirmButton":
                    CUIManager.SetActiveScreen("MainMenu");
                    break;
                default:
                    break;
            }
        }
    }

    /// <summary>
    /// Only a win sets text here; a loss gets its text inside SetSingleEndgame, so the win text is
    /// in place before the shared layout runs.
    /// </summary>
    public void SetStoryEndgame(bool didWin)
    {
        if (didWin)
            mpWinText.text = CLocalisationManager.GetText("Police_Win_Story_Text");

        SetSingleEndgame(didWin);
    }

    /// <summary>
    /// Differs from SetStoryEndgame only in the win text key.
    /// </summary>
    public void SetSkirmishEndgame(bool didWin)
    {
        if (didWin)
            mpWinText.text = CLocalisationManager.GetText("Police_Win_Skirmish_Text");

        SetSingleEndgame(didWin);
    }

    private void SetSingleEndgame(bool didWin)
    {
        // Cartel sprites are hidden whatever the outcome, since this path is for the police side.
        mpCartelWin.GetComponent<UISprite>().alpha = 0;
        mpCartelLose.GetComponent<UISprite>().alpha = 0;
        if (didWin)
        {
            // Menu music is stopped before the win or loss track starts.
            CSoundManager.StopMusic(EMusic.SM_MenuMusic);
            CSoundManager.PlayMusic(EMusic.SM_MenuWin, true);

            mpPoliceWin.GetComponent<UISprite>().alpha = 1;
            mpPoliceLose.GetComponent<UISprite>().alpha = 0;
            mpBackground.spriteName = "Police_Win_Bg";
            mpTitle.text = CLocalisationManager.GetText("Win_Title");
        }
        else
        {
            CSoundManager.StopMusic(EMusic.SM_MenuMusic);
            CSoundManager.PlayMusic(EMusic.SM_MenuLost, true);

            mpPoliceWin.GetComponent<UISprite>().alpha = 0;
            mpPoliceLose.GetComponent<UISprite>().alpha = 1;
            mpBackground.spriteName = "Police_Lose_Bg";
            mpWinText.text = CLocalisationManager.GetText("Police_Lose_Text");
            mpTitle.text = CLocalisationManager.GetText("Lose_Title");
        }
        // The background is marked changed after its sprite name changes, then every overlay is
        // hidden so nothing covers the result.
        mpBackground.MarkAsChanged();
        CUIManager.HideAllOverlays();
    }

    /// <summary>
    /// pFaction is read only on a win, where its localised name replaces "%Faction" in the win
    /// text.
    /// </summary>
    public void SetCartelEndgame(bool didWin, CFaction pFaction)
    {
        mpPoliceWin.GetComponent<UISprite>().alpha = 0;
        mpPoliceLose.GetComponent<UISprite>().alpha = 0;
        if (didWin)
        {
            CSoundManager.StopMusic(EMusic.SM_MenuMusic);
            CSoundManager.PlayMusic(EMusic.SM_MenuWin, true);

            mpCartelWin.GetComponent<UISprite>().alpha = 1;
            mpCartelLose.GetComponent<UISprite>().alpha = 0;
            mpBackground.spriteName = "Cartel_Win_Bg";
            string winLocalisation = CLocalisationManager.GetText("Cartel_Win_Text");
            winLocalisation = winLocalisation.Replace("%Faction", CLocalisationManager.GetText("Faction_" + pFaction.meFaction.ToString()));

            mpWinText.text = winLocalisation;
            mpTitle.text = CLocalisationManager.GetText("Win_Title");
        }
        else
        {
            CSoundManager.StopMusic(EMusic.SM_MenuMusic);
            CSoundManager.PlayMusic(EMusic.SM_MenuLost, true);

            mpCartelWin.GetComponent<UISprite>().alpha = 0;
            mpCartelLose.GetComponent<UISprite>().alpha = 1;
            mpBackground.spriteName = "Cartel_Lose_Bg";
            mpWinText.text = CLocalisationManager.GetText("Cartel_Lose_Text");
            mpTitle.text = CLocalisationManager.GetText("Lose_Title");
        }
        mpBackground.MarkAsChanged();
        CUIManager.HideAllOverlays();
    }
}
