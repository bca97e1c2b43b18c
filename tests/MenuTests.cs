/*
 * Drives the main menu and its screens through Host presses. Every test begins with GameStart, so
 * the scene, the game's static fields and the prefs file all start fresh. Assertions read the text
 * that Host.Show returns, the overlays that Host.Shown finds, and game statics such as the
 * CSoundManager volumes and the CGameManager flags. Web links are checked through Printed, which
 * catches what Application.OpenURL writes to standard output. Two tests restart on the same prefs
 * file, showing that settings and story progress outlast a new start.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class MenuTests
{
	/// <summary>
	/// What Application.OpenURL printed while the action ran.
	/// </summary>
	static string Printed(Action pAction)
	{
		// Console.Out is swapped for a StringWriter and restored in the finally block, so output
		// still reaches the real stream after an assertion fails inside the action. Only standard
		// output is caught; Debug.Log and Debug.LogError write to standard error.
		TextWriter pOut = Console.Out;
		StringWriter pCaught = new StringWriter();
		Console.SetOut(pCaught);
		try
		{
			pAction();
		}
		finally
		{
			Console.SetOut(pOut);
		}
		return pCaught.ToString();
	}

	static AudioSource Source(string sPath)
	{
		// Single throws unless exactly one live scene root has a name ending in ": " plus the
		// path. A missing or duplicated audio object therefore fails the test here.
		return StandIn.Roots.Single(o => o.name.EndsWith(": " + sPath)).GetComponent<AudioSource>();
	}

	static UISlider Slider(string sName)
	{
		// The slider sits under its named row on the Options screen, for example
		// Options/Music_Slider/Volume_Slider.
		return Host.Find("Options/" + sName + "/Volume_Slider").GetComponent<UISlider>();
	}

	[Fact]
	public void SourcesAndCreditsShowTheirTextsOpenTheirAddressesAndGoBack()
	{
		GameStart.ToMainMenu();
		string sLinks = Printed(() =>
		{
			Host.Press("MainMenu/Facebook_Button");
			Host.Press("MainMenu/Twitter_Button");
			Host.Press("MainMenu/GTN_Button");
		});
		// Only lines starting with "OpenURL http" are counted, so each of the three presses must
		// open one web address; other printed lines do not change the count.
		Assert.Equal(3, sLinks.Split('\n').Count(s => s.StartsWith("OpenURL http")));

		Host.Press("MainMenu/Sources_Button");
		string sShown = Host.Show();
		Assert.Contains("screen Sources", sShown);
		// The expected texts come from CLocalisationManager itself, so the test follows the
		// localisation data rather than fixed strings.
		Assert.Contains("LocalMultiplayerSources_Text: " + CLocalisationManager.GetText("Background_Info_Text"), sShown);
		Assert.Contains("LocalMultiplayerTransform_Text: " + CLocalisationManager.GetText("Background_Info_Transform_Info"), sShown);

		string sSources = Printed(() =>
		{
			Host.Press("Sources/Transform_Button");
			Host.Press("Sources/Sources_Button");
		});
		Assert.Equal(2, sSources.Split('\n').Count(s => s.StartsWith("OpenURL http")));

		Host.Press("Sources/Credits_Button");
		sShown = Host.Show();
		Assert.Contains("screen Credits", sShown);
		Assert.Contains("CodeTitle_Text: " + CLocalisationManager.GetText("CodeTitle_Text"), sShown);
		Assert.Contains("ThanksDescription_Text: " + CLocalisationManager.GetText("ThanksDescription_Text"), sShown);

		// Cancel steps back one screen at a time: Credits returns to Sources, then Sources returns
		// to MainMenu.
		Host.Press("Credits/Cancel_Button");
		Assert.Contains("screen Sources", Host.Show());
		Host.Press("Sources/Cancel_Button");
		Assert.Contains("screen MainMenu", Host.Show());
	}

	[Fact]
	public void OptionsSlidersSetTheVolumesOfTheAudioSources()
	{
		GameStart.ToMainMenu();
		Host.Press("MainMenu/Options_Button");
		Host.Wait(0.1f);
		Assert.Contains("Music_Volume_Number: 100", Host.Show());

		// The sliders are set directly rather than pressed. Each value must reach both the
		// CSoundManager static and every source in its group, and it shows as a percentage: 0.4 as
		// 40 and 0.25 as 25.
		Slider("Music_Slider").sliderValue = 0.4f;
		Slider("SFX_Slider").sliderValue = 0.25f;

		Assert.Equal(0.4f, CSoundManager.MusicVolume);
		Assert.Equal(0.25f, CSoundManager.SFXVolume);
		Assert.Equal(0.4f, Source("Sound/Music/Music_Win").volume);
		Assert.Equal(0.4f, Source("Sound/Music/Music_Lost").volume);
		Assert.Equal(0.25f, Source("Sound/SFX/Pop_up").volume);
		Assert.Equal(0.25f, Source("Sound/SFX/end_turn").volume);
		string sShown = Host.Show();
		Assert.Contains("Music_Volume_Number: 40", sShown);
		Assert.Contains("Effects_Volume_Number: 25", sShown);
	}

	[Fact]
	public void OptionsToggleFastAttackAndTheTutorialAndShowOnOff()
	{
		GameStart.ToMainMenu();
		Host.Press("MainMenu/Options_Button");
		string sShown = Host.Show();
		Assert.Contains("FastAttack_Text: OFF", sShown);
		Assert.Contains("PlayTutorial_Text: ON", sShown);

		// Each press flips its setting once: Fast Attack goes from OFF to ON, and the tutorial
		// goes from ON to OFF, which sets mbTutorialComplete.
		Host.Press("Options/Fast_Attack_Button");
		Host.Press("Options/Play_Button");
		sShown = Host.Show();
		Assert.Contains("FastAttack_Text: ON", sShown);
		Assert.Contains("PlayTutorial_Text: OFF", sShown);
		Assert.True(CGameManager.mbFastAnimations);
		Assert.True(CGameManager.mbTutorialComplete);

		// With the tutorial off, Story goes straight to the difficulty choice.
		Host.Press("Options/Cancel_Button");
		Assert.Contains("screen MainMenu", Host.Show());
		Host.Press("MainMenu/Story_Button");
		Assert.NotNull(Host.Shown("Difficulty"));

		Host.Press("MainMenu/Options_Button");
		Host.Press("Options/Fast_Attack_Button");
		Host.Press("Options/Play_Button");
		sShown = Host.Show();
		Assert.Contains("FastAttack_Text: OFF", sShown);
		Assert.Contains("PlayTutorial_Text: ON", sShown);
		Host.Press("Options/Cancel_Button");
		Host.Press("MainMenu/Story_Button");
		// With the tutorial back on, Story opens the tutorial panel instead of the difficulty
		// choice.
		Assert.Null(Host.Shown("Difficulty"));
		Assert.True(Host.Find("MainMenu/PlayTutorial_Panel").active);
	}

	[Fact]
	public void HelpGuideOpensWithItsTextsScrollsToASectionAndCloses()
	{
		GameStart.ToMainMenu();
		Host.Press("MainMenu/Options_Button");
		Host.Press("Options/HelpGuide_Button");
		string sShown = Host.Show();
		Assert.Contains("overlay HelpGuide", sShown);
		Assert.Contains("HelpGuide_Text: " + CLocalisationManager.GetText("HelpGuide_MainTitle", CLocalisationManager.ETextType.EHelpGuideText), sShown);
		Assert.Contains("Topic04_Description: " + CLocalisationManager.GetText("HelpGuide_AttackText", CLocalisationManager.ETextType.EHelpGuideText), sShown);
		Assert.Contains("Section03Button/Label: " + CLocalisationManager.GetText("HelpGuide_Tab_3", CLocalisationManager.ETextType.EHelpGuideText), sShown);

		// The panel script is kept so that its scroll bar can be read after each section press.
		CHelpGuidePanel pGuide = (CHelpGuidePanel)CUIManager.GetOverlayScript("HelpGuide");
		Host.Press("HelpGuide/Section04Button");
		// Each check follows a four-second wait, so it reads where the bar stands after that time:
		// Section04 sits near the end (above 0.99), and Section02 about a third of the way (0.33
		// to 0.35).
		Host.Wait(4.0f);
		Assert.True(pGuide.mpScrollBar.scrollValue > 0.99f);
		Host.Press("HelpGuide/Section02Button");
		Host.Wait(4.0f);
		Assert.InRange(pGuide.mpScrollBar.scrollValue, 0.33f, 0.35f);

		// Closing the guide overlay leaves the Options screen beneath it showing.
		Host.Press("HelpGuide/Close_Button");
		Assert.Null(Host.Shown("HelpGuide"));
		Assert.Contains("screen Options", Host.Show());
	}

	[Fact]
	public void SettingsAndProgressAreReadBackOnTheNextStart()
	{
		string sPrefs = GameStart.NewPrefsFile();
		GameStart.ToMainMenu(sPrefs);
		Host.Press("MainMenu/Options_Button");
		Host.Press("Options/Fast_Attack_Button");
		Host.Press("Options/Play_Button");
		Slider("Music_Slider").sliderValue = 0.3f;
		Slider("SFX_Slider").sliderValue = 0.6f;
		Host.Press("Options/Cancel_Button");

		// A restart on the same prefs file resets the scene and zeroes the game's static fields,
		// so the values asserted next can only come from what the first run saved.
		GameStart.ToMainMenu(sPrefs);
		Assert.True(CGameManager.mbFastAnimations);
		Assert.True(CGameManager.mbTutorialComplete);
		Assert.Equal(0.3f, CSoundManager.MusicVolume);
		Assert.Equal(0.6f, CSoundManager.SFXVolume);
		Host.Press("MainMenu/Options_Button");
		string sShown = Host.Show();
		Assert.Contains("FastAttack_Text: ON", sShown);
		Assert.Contains("PlayTutorial_Text: OFF", sShown);
		Assert.Contains("Music_Volume_Number: 30", sShown);
		Assert.Contains("Effects_Volume_Number: 60", sShown);
		Assert.Equal(0.3f, Source("Sound/Music/Music_Win").volume);
	}

	[Fact]
	public void SkirmishStaysLockedUntilTheStoryIsCompleteThenOpensOnTheNextStart()
	{
		string sPrefs = GameStart.NewPrefsFile();
		GameStart.ToMainMenu(sPrefs);
		// Press returns true, yet with the story incomplete no difficulty choice opens and the
		// mode stays GM_None.
		Assert.True(Host.Press("MainMenu/Skirmish_Button"));
		Assert.Null(Host.Shown("Difficulty"));
		Assert.Equal(EGameMode.GM_None, CGameManager.meGameMode);

		// The flag is set while PlayerPrefs.FilePath still names sPrefs, the same file the restart
		// reads.
		PlayerPrefs.SetInt("storyComplete", 1);
		GameStart.ToMainMenu(sPrefs);
		Host.Press("MainMenu/Skirmish_Button");
		Assert.NotNull(Host.Shown("Difficulty"));
		Assert.Equal(EGameMode.GM_Skirmish, CGameManager.meGameMode);
	}

	[Fact]
	public void ExitAsksFirstAndYesEndsTheProgram()
	{
		GameStart.ToMainMenu();
		Host.Press("MainMenu/QuitGame_Button");
		Assert.NotNull(Host.Shown("ExitGame"));
		Host.Press("ExitGame/No_Button");
		Assert.Null(Host.Shown("ExitGame"));
		// StandIn.Reset clears QuitRequested on every start, so this false belongs to this test;
		// Application.Quit is what sets the flag.
		Assert.False(StandIn.QuitRequested);

		Host.Press("MainMenu/QuitGame_Button");
		Host.Press("ExitGame/Yes_Button");
		Assert.True(StandIn.QuitRequested);
	}

	[Fact]
	public void MenuMusicPlaysFromTheStartThroughTheMenuScreens()
	{
		// Start is used without the splash wait, so this check sees the menu music already playing
		// from the very start.
		GameStart.Start();
		AudioSource pMenu = Source("Sound/Music/Music_Win");
		Assert.True(pMenu.isPlaying);
		Assert.True(pMenu.loop);
		// PlayMusic sets loop again: a restart of the track would undo this mark.
		pMenu.loop = false;

		Host.Wait(3.5f);
		Host.Press("MainMenu/Options_Button");
		Host.Press("Options/Cancel_Button");
		Host.Press("MainMenu/Sources_Button");
		Host.Press("Sources/Cancel_Button");
		// The track still playing with loop still false shows that none of the screen changes
		// restarted it.
		Assert.True(pMenu.isPlaying);
		Assert.False(pMenu.loop);
		Assert.False(Source("Sound/Music/Music_Main").isPlaying);

		// Another track playing when the menu opens (after a lost game) gives way to the menu music.
		Host.Press("MainMenu/Options_Button");
		CSoundManager.StopMusicAll();
		CSoundManager.PlayMusic(EMusic.SM_MenuLost, true);
		Host.Press("Options/Cancel_Button");
		Assert.True(pMenu.isPlaying);
		Assert.False(Source("Sound/Music/Music_Lost").isPlaying);
	}
}
