/*
 * Holds game-wide state in static fields and controls the lifetime of one active CGame. Initialise
 * must run first: it restores saved flags through LoadData and fills the three faction colour
 * tables that the colour getters read. SetGameMode and then SetDifficulty or SetFactions record
 * the choices that StartGame uses to build the matching CGame subclass and switch the UI screen.
 * Update passes calls on to that game until ExitGame clears it, and SaveData and LoadData store
 * the option flags in PlayerPrefs.
 */
using UnityEngine;
using System.Collections.Generic;

//******************************************************************************
// CGameManager
//
// This class is a singleton and holds data that is relevant for the 
// entire game. Other classes use this data as reference only to manage 
// appropriate levels of the game.
//******************************************************************************
public static class CGameManager 
{
    //
    // Declarations
    //
    private static EStoryDifficulty meGameDifficulty;
    /// <summary>
    /// Filled by SetFactions and read only when StartGame builds a multiplayer game; the other
    /// modes use meGameDifficulty instead.
    /// </summary>
    private static EMultiplayerFaction[] meFactions;

    public static bool bTutorialActive = false;

    // Accessible variable for current game
    public static CGame mpGame;

    /// <summary>
    /// Stays GM_None until SetGameMode runs, and StartGame creates no game for GM_None.
    /// </summary>
    public static EGameMode meGameMode = EGameMode.GM_None;

    private static GameObject pObj;

    // Saved data
    public static bool mbTutorialComplete = false;
    public static bool mbStoryComplete = false;
    public static bool mbFastAnimations = false;

    // Faction colours
    private static Dictionary<EFaction, Color> mpFactionColourNormal;
    /// <summary>
    /// These two tables hold the same six factions as the normal table. All three stay null until
    /// Initialise runs, so the colour getters need Initialise to have been called first.
    /// </summary>
    private static Dictionary<EFaction, Color> mpFactionColourHighlight;
    private static Dictionary<EFaction, Color> mpFactionColourInactive;

    //
    // Methods
    //

    public static void Initialise()
    {
        // Saved flags are restored first. The tables below are built as new dictionaries, so a
        // second call to Initialise replaces them rather than failing on duplicate Add keys.
        LoadData();

        mpFactionColourNormal = new Dictionary<EFaction, Color>();
        mpFactionColourHighlight = new Dictionary<EFaction, Color>();
        mpFactionColourInactive = new Dictionary<EFaction, Color>();

        // Each faction gets a normal colour, a brighter highlight and a darker inactive colour:
        // the police blue channel is 0.66 normally, 1 when highlighted and 0.31 when inactive.
        mpFactionColourNormal.Add(EFaction.F_Police, new Color(  0.05f, 0.09f, 0.66f ) );
        mpFactionColourHighlight.Add(EFaction.F_Police, new Color(  0.02f, 0.25f, 1f ) );
        mpFactionColourInactive.Add(EFaction.F_Police, new Color(  0.04f, 0.05f, 0.31f ) );
        
        mpFactionColourNormal.Add(EFaction.F_CartelRed, new Color( 0.63f, 0.08f, 0.08f ) );
        mpFactionColourHighlight.Add(EFaction.F_CartelRed, new Color( 0.99f, 0.08f, 0.08f ) );
        mpFactionColourInactive.Add(EFaction.F_CartelRed, new Color( 0.31f, 0.04f, 0.04f ) );

        mpFactionColourNormal.Add(EFaction.F_CartelGreen, new Color( 0.08f, 0.63f, 0.26f ) );
        mpFactionColourHighlight.Add(EFaction.F_CartelGreen, new Color( 0.1f, 0.99f, 0.38f ) );
        mpFactionColourInactive.Add(EFaction.F_CartelGreen, new Color( 0.04f, 0.31f, 0.13f ) );

        mpFactionColourNormal.Add(EFaction.F_CartelYellow, new Color( 0.68f, 0.57f, 0.07f ) );
        mpFactionColourHighlight.Add(EFaction.F_CartelYellow, new Color( 1f, 0.99f, 0.03f ) );
        mpFactionColourInactive.Add(EFaction.F_CartelYellow, new Color( 0.41f, 0.42f, 0.03f ) );

        mpFactionColourNormal.Add(EFaction.F_CartelOrange, new Color( 0.67f, 0.28f, 0f ) );
        mpFactionColourHighlight.Add(EFaction.F_CartelOrange, new Color( 1f, 0.26f, 0f ) );
        mpFactionColourInactive.Add(EFaction.F_CartelOrange, new Color( 0.42f, 0.19f, 0.04f ) );

        mpFactionColourNormal.Add(EFaction.F_CartelPurple, new Color( 0.55f, 0.08f, 0.63f ) );
        mpFactionColourHighlight.Add(EFaction.F_CartelPurple, new Color( 0.85f, 0.11f, 0.98f ) );
        mpFactionColourInactive.Add(EFaction.F_CartelPurple, new Color( 0.26f, 0.04f, 0.31f ) );
    }

    public static CGame StartGame()
    {
        // SetGameMode must select one of these four modes first, because any other mode leaves
        // mpGame as it was when mpGame.Initialise runs below.
        switch(meGameMode)
        {
            case EGameMode.GM_Tutorial:
                mpGame = new CGameStoryTutorial();
                (mpGame as CGameStoryTutorial).SetDifficulty(meGameDifficulty);
                CUIManager.SetActiveScreen("Gameplay", 0.0f, 0, false, true);
                break;

            case EGameMode.GM_Story:
                mpGame = new CGameStory();
                (mpGame as CGameStory).SetDifficulty(meGameDifficulty);
                CUIManager.SetActiveScreen("Gameplay", 0.0f, 0, false, true);
                break;

            case EGameMode.GM_Skirmish:
                mpGame = new CGameSkirmish();
                (mpGame as CGameSkirmish).SetDifficulty(meGameDifficulty);
                CUIManager.SetActiveScreen("GameplaySkirmish", 0.0f, 0, false, true);
                break;

            // Multiplayer takes the copied faction array instead of a difficulty, so SetFactions
            // must be called before a game in this mode starts.
            case EGameMode.GM_Multiplayer:
                mpGame = new CGameMultiplayer();
                (mpGame as CGameMultiplayer).SetFactions(meFactions);
                CUIManager.SetActiveScreen("GameplayMultiplayer", 0.0f, 0, false, true);
                break;
        }

        // Runs after the screen switch in every branch, so the new game is initialised once its
        // screen is active.
        mpGame.Initialise();

        CSoundManager.StopMusic(EMusic.SM_MenuWin);
        CSoundManager.PlayMusic(EMusic.SM_MenuMusic, true);

        return mpGame;
    }

    public static void SetGameMode( EGameMode eMode )
    {
        meGameMode = eMode;
    }

    public static void SetDifficulty( EStoryDifficulty eDifficulty )
    {
        meGameDifficulty = eDifficulty;
        // Choosing a difficulty also hides the Difficulty overlay, using a 0.1f argument.
        CUIManager.HideOverlay("Difficulty", 0.1f);
    }

    public static void SetFactions( EMultiplayerFaction[] eFactions )
    {
        // Because the array is copied, later changes to the caller's array do not alter the
        // factions that StartGame uses; a null argument throws here.
        meFactions = new EMultiplayerFaction[eFactions.Length];
        eFactions.CopyTo(meFactions, 0);
    }

    public static Color GetFactionColourNormal( EFaction eFaction )
    {
        // A faction that is missing from the table gets Color.white instead of an exception. All
        // three colour getters work the same way.
        if( mpFactionColourNormal.ContainsKey(eFaction) )
        {
            return mpFactionColourNormal[eFaction];
        }

        return Color.white;
    }

    public static Color GetFactionColourHighlight( EFaction eFaction )
    {
        if( mpFactionColourHighlight.ContainsKey(eFaction) )
        {
            return mpFactionColourHighlight[eFaction];
        }

        return Color.white;
    }

    public static Color GetFactionColourInactive( EFaction eFaction )
    {
        if( mpFactionColourInactive.ContainsKey(eFaction) )
        {
            return mpFactionColourInactive[eFaction];
        }

        return Color.white;
    }

    public static void Update()
    {
        // mpGame is null before the first StartGame and after ExitGame, so Update does nothing at
        // those times.
        if( mpGame != null )
        {
            mpGame.Update();
        }
    }

    public static void ExitGame()
    {
        CUIManager.TrackCameraToOrigin();
        // This needs a running game. mpGame is cleared after ClearGameplay so that Update stops
        // passing calls on.
        mpGame.ClearGameplay();
        mpGame = null;
    }

    public static void SaveData()
    {
        // Each bool is stored as 1 or 0, and LoadData reads it back the same way.
        PlayerPrefs.SetInt("tutorialComplete", mbTutorialComplete == true ? 1 : 0);
        PlayerPrefs.SetInt("storyComplete", mbStoryComplete == true ? 1 : 0);
        PlayerPrefs.SetInt("fastAnimations", mbFastAnimations == true ? 1 : 0);

        CSoundManager.SaveSoundData();
    }

    public static void LoadData()
    {
        // A missing key gives the default 0, so on first launch all three flags read as false; any
        // stored value other than 0 reads as true.
        mbTutorialComplete = PlayerPrefs.GetInt("tutorialComplete", 0) == 0 ? false : true;
        mbStoryComplete = PlayerPrefs.GetInt("storyComplete", 0) == 0 ? false : true;
        mbFastAnimations = PlayerPrefs.GetInt("fastAnimations", 0) == 0 ? false : true;

        CSoundManager.LoadSoundData();
    }
}
