/*
 * Checks that the splash shows on its own, the main menu follows within 3.5 seconds, and Story
 * with the tutorial declined opens the difficulty overlay with its loaded text.
 */
using Xunit;

public class StartTests
{
	[Fact]
	public void SplashHandsOverToTheMainMenuWithTheTextsLoaded()
	{
		GameStart.Start();
		string sSplash = Host.Show();
		Assert.Contains("screen Splash", sSplash);
		Assert.DoesNotContain("screen MainMenu", sSplash);

		Host.Wait(3.5f);
		Assert.Contains("screen MainMenu", Host.Show());

		Assert.True(Host.Press("MainMenu/Story_Button"));
		Assert.True(Host.Press("MainMenu/PlayTutorial_Panel/No_Button"));
		string sShown = Host.Show();
		Assert.Contains("overlay Difficulty", sShown);
		Assert.Contains("SelectDifficulty_Text: Choose a difficulty", sShown);
	}
}
