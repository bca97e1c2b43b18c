// The tutorial played from the main menu through its 16 steps to the story, pressing what a player
// presses; state is read from the game's own public fields.
using System.IO;
using UnityEngine;
using Xunit;

public class TutorialTests
{
	// What the player does to leave each step (index = step): presses, "wait" for the attack
	// phase's intro, "battle" to wait for the battle's outcome and press its confirm button.
	static readonly string[][] Steps =
	{
		null,
		new[] { "Tutorial/EndPhaseButton" },
		new[] { "Tutorial/EndPhaseButton" },
		new[] { "Tutorial/EndPhaseButton" },
		new[] { "Tutorial/EndPhaseButton" },
		new[] { "Tutorial/EndPhaseButton" },
		new[] { "Action/Hire_Officer_Button", "Sinaloa", "Deploy/Plus_Button", "Deploy/Plus_Button", "Deploy/Confirm_Button" },
		new[] { "Action/Redeploy_Button", "Nayarit", "Sinaloa", "Deploy/Plus_Button", "Deploy/Plus_Button", "Deploy/Plus_Button", "Deploy/Confirm_Button" },
		new[] { "Action/Internal_Affairs_Button", "Deploy/Plus_Button", "Deploy/Confirm_Button" },
		new[] { "Action/Intel_Button", "Coahuila", "Confirm/Confirm_Button" },
		new[] { "Tutorial/EndPhaseButton" },
		new[] { "Tutorial/EndPhaseButton" },
		new[] { "wait", "Sinaloa", "Chihuahua", "Attack/Attack_Button", "battle" },
		new[] { "Deploy/Plus_Button", "Deploy/Plus_Button", "Deploy/Plus_Button", "Deploy/Confirm_Button" },
		new[] { "Chihuahua", "Coahuila", "Attack/Attack_Button", "battle" },
		new[] { "Deploy/Plus_Button", "Deploy/Plus_Button", "Deploy/Confirm_Button" },
		new[] { "Tutorial/EndPhaseButton" },
	};

	static CGameStoryTutorial Game
	{
		get { return (CGameStoryTutorial)CGameManager.mpGame; }
	}

	static ETutorialID Step
	{
		get { return Game.mpTutorialHandler.CurrentTutorial; }
	}

	static CRegion Region(string sName)
	{
		return Game.mlRegions.Find(r => r.name == sName);
	}

	static void Press(string sTarget)
	{
		Assert.True(Host.Press(sTarget), "nothing to press: " + sTarget);
	}

	/// <summary>
	/// Starts the tutorial from the main menu and plays the steps before nStep.
	/// </summary>
	static void PlayTo(int nStep, string sPrefsFile = null)
	{
		GameStart.ToMainMenu(sPrefsFile);
		Press("MainMenu/Story_Button");
		Press("MainMenu/Yes_Button");
		for (int i = 1; i < nStep; i++)
		{
			PlayStep(i);
		}
	}

	/// <summary>
	/// Plays a step's presses from nFrom on; the tutorial must then be at the next step.
	/// </summary>
	static void PlayStep(int nStep, int nFrom = 0)
	{
		for (int i = nFrom; i < Steps[nStep].Length; i++)
		{
			if (Steps[nStep][i] == "wait")
			{
				Host.Wait(2.0f);
			}
			else if (Steps[nStep][i] == "battle")
			{
				for (float fTime = 0.0f; Game.BattleHandler.BattleState != CBattleHandler.EBattleState.EBattleEnd && fTime < 30.0f; fTime += 0.5f)
				{
					Host.Wait(0.5f);
				}
				Press("Battle/ConfirmBattleButton");
			}
			else
			{
				Press(Steps[nStep][i]);
			}
		}
		Assert.Equal(ETutorialID.ETutorial1 + nStep, Step);
	}

	[Fact]
	public void StoryButtonOffersTheTutorialAndYesStartsItAtStepOne()
	{
		GameStart.ToMainMenu();
		Press("MainMenu/Story_Button");
		Assert.True(Host.Find("MainMenu/PlayTutorial_Panel").active);
		Assert.Null(Host.Shown("Difficulty"));

		Press("MainMenu/Yes_Button");
		Assert.IsType<CGameStoryTutorial>(CGameManager.mpGame);
		Assert.Equal(ETutorialID.ETutorial1, Step);
		Assert.NotNull(Host.Shown("Gameplay"));
		string sShown = Host.Show();
		Assert.Contains(CLocalisationManager.GetText("Tutorial1", CLocalisationManager.ETextType.ETutorialText), sShown);

		// The police see their own troops from the start.
		Assert.Contains("region Sinaloa: colour 0.05 0.09 0.66 troops 1", sShown);
	}

	[Fact]
	public void StepsOneToFiveGoOnWithTheTutorialEndPhaseButtonThenOnlyHiringIsOpen()
	{
		PlayTo(6);
		Assert.Equal(EGameState.GS_Budget, Game.meGameState);
		Assert.NotNull(Host.Shown("Action"));

		// The other actions are locked in step 6: their presses start no budget action.
		Press("Action/Redeploy_Button");
		Press("Action/Intel_Button");
		Assert.Equal(EBudgetState.BS_None, Game.meBudgetState);
		Press("Action/Hire_Officer_Button");
		Assert.Equal(EBudgetState.BS_Hire, Game.meBudgetState);
	}

	[Fact]
	public void StepSixHiresTwoIntoSinaloa()
	{
		PlayTo(6);
		int nCash = Game.FactionCash;
		PlayStep(6);
		Assert.Equal(3, Region("Sinaloa").mnTroops);
		Assert.Equal(nCash - 2 * CStatsManager.Stats.HireCost, Game.FactionCash);
	}

	[Fact]
	public void AWrongPressDuringAStepChangesNothing()
	{
		PlayTo(6);
		int nCash = Game.FactionCash;
		Press("Action/Hire_Officer_Button");
		Press("Sinaloa");
		Press("Deploy/Plus_Button");

		// Confirm is locked until the step's 2 officers are added.
		Press("Deploy/Confirm_Button");
		Assert.Equal(ETutorialID.ETutorial6, Step);
		Assert.NotNull(Host.Shown("Deploy"));
		Assert.Equal(1, Region("Sinaloa").mnTroops);
		Assert.Equal(nCash, Game.FactionCash);

		// A third officer is more than the step allows.
		Press("Deploy/Plus_Button");
		Press("Deploy/Plus_Button");
		Assert.Equal(2, Region("Sinaloa").mnTroopsTemp);
		Press("Deploy/Confirm_Button");
		Assert.Equal(ETutorialID.ETutorial7, Step);
		Assert.Equal(3, Region("Sinaloa").mnTroops);
	}

	[Fact]
	public void StepSevenMovesThreeFromNayaritToSinaloa()
	{
		PlayTo(7);
		int nCash = Game.FactionCash;
		PlayStep(7);
		Assert.Equal(1, Region("Nayarit").mnTroops);
		Assert.Equal(6, Region("Sinaloa").mnTroops);
		Assert.Equal(nCash - 3 * CStatsManager.Stats.RedeployCost, Game.FactionCash);
	}

	[Fact]
	public void StepEightInternalAffairsClearsTheCorruption()
	{
		PlayTo(8);
		Assert.Equal(5, Game.mnCorruption);
		int nCash = Game.FactionCash;
		PlayStep(8);
		Assert.Equal(0, Game.mnCorruption);
		Assert.Equal(nCash - CStatsManager.Stats.AffairsCost, Game.FactionCash);
	}

	[Fact]
	public void StepNineIntelLiftsTheFogOnCoahuila()
	{
		PlayTo(9);
		Assert.True(Region("Coahuila").RegionFOW);
		int nCash = Game.FactionCash;

		// The redeploy button, used in step 7, is locked: its press puts no marker on Nayarit.
		Transform pNayarit = Region("Nayarit").mpTroop.transform;
		int nChildren = pNayarit.childCount;
		Press("Action/Redeploy_Button");
		Assert.Equal(nChildren, pNayarit.childCount);
		PlayStep(9);
		Assert.False(Region("Coahuila").RegionFOW);
		Assert.Equal(nCash - CStatsManager.Stats.IntelCost, Game.FactionCash);

		// The tutorial ends the support phase, not the game's own End Phase button.
		Press("Gameplay/EndPhaseButton");
		Assert.Equal(EGameState.GS_Budget, Game.meGameState);
		Assert.Equal(ETutorialID.ETutorial10, Step);
	}

	[Fact]
	public void StepsTenAndElevenEndTheSupportPhase()
	{
		PlayTo(10);
		Assert.Equal(EGameState.GS_Budget, Game.meGameState);
		PlayStep(10);
		PlayStep(11);
		Host.Wait(2.0f);
		Assert.Equal(EGameState.GS_Target, Game.meGameState);

		// Only Sinaloa may attack in step 12.
		Press("Nayarit");
		Assert.Null(Game.AttackRegion);
	}

	[Fact]
	public void StepTwelveSinaloaTakesChihuahuaWithThePresetDiceAlsoWithFastAnimations()
	{
		// Fast animations, set in the options, skip every battle but the tutorial's.
		string sPrefs = GameStart.NewPrefsFile();
		GameStart.ToMainMenu(sPrefs);
		Press("MainMenu/Options_Button");
		Press("Options/Fast_Attack_Button");
		PlayTo(12, sPrefs);
		Assert.True(CGameManager.mbFastAnimations);
		PlayStep(12);
		Assert.True(Region("Chihuahua").mpFaction.IsPlayer);
		Assert.Equal(1, Region("Chihuahua").mnTroops);
		Assert.Equal(4, Region("Sinaloa").mnTroops);
		Assert.Equal(EGameState.GS_Deploy, Game.meGameState);
	}

	[Fact]
	public void StepThirteenMovesThreeIntoChihuahua()
	{
		PlayTo(13);
		PlayStep(13);
		Assert.Equal(4, Region("Chihuahua").mnTroops);
		Assert.Equal(1, Region("Sinaloa").mnTroops);
		Assert.Equal(EGameState.GS_Target, Game.meGameState);
	}

	[Fact]
	public void StepFourteenChihuahuaTakesCoahuilaInASecondBattle()
	{
		PlayTo(14);
		int nCash = Game.FactionCash;
		Press("Chihuahua");
		Press("Coahuila");
		Press("Attack/Attack_Button");
		// The second attack of the turn costs AttackCost.
		Assert.Equal(nCash - CStatsManager.Stats.AttackCost, Game.FactionCash);
		Host.Wait(1.0f);
		// The tokens left hidden at the end of the first battle come back with the overlay.
		Assert.Contains("UnitTokenAttacker", Host.Show());
		PlayStep(14, 3);
		Assert.True(Region("Coahuila").mpFaction.IsPlayer);
		Assert.Equal(3, Region("Chihuahua").mnTroops);
	}

	[Fact]
	public void StepFifteenMovesTwoIntoCoahuila()
	{
		PlayTo(15);
		PlayStep(15);
		Assert.Equal(3, Region("Coahuila").mnTroops);
		Assert.Equal(1, Region("Chihuahua").mnTroops);
	}

	[Fact]
	public void StepSixteenHandsOverToAStoryGameOnANewMap()
	{
		string sPrefs = GameStart.NewPrefsFile();
		PlayTo(16, sPrefs);
		PlayStep(16);
		Assert.NotNull(Host.Shown("TutorialTransition"));
		Assert.NotNull(Host.Shown("Difficulty"));
		Assert.Null(GameObject.Find("GameplayTutorial"));
		Assert.Contains("tutorialComplete\tint\t1", File.ReadAllText(sPrefs));

		Press("Difficulty/Easy_Button");
		Assert.IsType<CGameStory>(CGameManager.mpGame);
		Assert.NotNull(Host.Shown("Gameplay"));
		Assert.NotNull(GameObject.Find("Gameplay"));
		Assert.Null(Host.Shown("Tutorial"));

		// A restart reads the saved flag: Story_Button now goes straight to the difficulty choice.
		GameStart.ToMainMenu(sPrefs);
		Press("MainMenu/Story_Button");
		Assert.NotNull(Host.Shown("Difficulty"));
	}
}
