// Multiplayer from the main menu: the setup slots, pass-around turns, a faction's death and the end.
using System.Collections.Generic;
using System.Linq;
using Xunit;

/// <summary>
/// Plays multiplayer through Host presses on the setup and gameplay screens, starting each test
/// from ToSetup. Several tests use Give to move regions between factions before play, so that
/// deaths, rewards and the end of the game are reached in a few presses. The random seed is set in
/// ToSetup.
/// </summary>
public class MultiplayerTests
{
	const string Setup = "MultiplayerSetup/";

	/// <summary>
	/// On the setup screen with the rolls fixed; slots start as Player, AI Easy, Empty x3.
	/// </summary>
	static void ToSetup()
	{
		GameStart.ToMainMenu();
		// The seed is set after the menu is reached, so the draws from here on start from the same
		// state on every run.
		UnityEngine.Random.seed = 7;
		Assert.True(Host.Press("MainMenu/Multiplayer_Button"));
	}

	static void Scroll(int nSlot, string sButton, int nTimes = 1)
	{
		for (int i = 0; i < nTimes; i++)
		{
			// The slot number is appended after "_0", so slot 3 names FactionColour_03; only
			// one-digit slots fit this form.
			Assert.True(Host.Press(Setup + "FactionColour_0" + nSlot + "/" + sButton));
		}
	}

	static CGame Start()
	{
		// EndPhaseButton on the setup screen starts the game. A refused setup leaves mpGame null,
		// and the assertion then fails.
		Host.Press(Setup + "EndPhaseButton");
		Assert.NotNull(CGameManager.mpGame);
		return CGameManager.mpGame;
	}

	static string SlotText(int nSlot)
	{
		return "FactionColour_0" + nSlot + "/PlayerType_Text: ";
	}

	static CFaction Faction(CGame pGame, EFaction eFaction)
	{
		// FirstOrDefault returns null when no region belongs to that faction, which is how a
		// faction from an empty slot is shown to be absent.
		return pGame.mlRegions.Select(r => r.mpFaction).FirstOrDefault(f => f.meFaction == eFaction);
	}

	/// <summary>
	/// Hands a region over by the game's own public fields, as if it had been taken earlier.
	/// </summary>
	static void Give(CRegion pRegion, CFaction pFaction)
	{
		// The region leaves the old owner's list before mpFaction changes, then joins the new
		// owner's list, so both lists stay in step with mpFaction. Troop counts and fog are left
		// as they were.
		pRegion.mpFaction.mlFactionRegions.Remove(pRegion);
		pRegion.mpFaction = pFaction;
		pFaction.mlFactionRegions.Add(pRegion);
	}

	/// <summary>
	/// Past the pass-around panel into the human's budget phase.
	/// </summary>
	static void ToBudget(CGame pGame)
	{
		Assert.True(Host.Press("MultiplayerTurn/Confirm_Button"));
		Host.Wait(2.0f);
		Assert.Equal(EGameState.GS_Budget, pGame.meGameState);
	}

	/// <summary>
	/// Bribes a rival region held by one troop until it has none: the briber takes it.
	/// </summary>
	static void BribeAway(CRegion pRegion)
	{
		Assert.True(Host.Press("ActionMultiplayer/Bribe_Button"));
		Assert.True(Host.Press(pRegion.name));
		// One Plus press bribes one troop, so a region that holds one troop is emptied.
		Assert.True(Host.Press("Deploy/Plus_Button"));
		Assert.True(Host.Press("Deploy/Confirm_Button"));
	}

	[Fact]
	public void SetupSlotsCycleThroughEveryTypeAndCancelGoesBack()
	{
		ToSetup();
		string sShown = Host.Show();
		Assert.Contains("screen MultiplayerSetup", sShown);
		Assert.Contains(SlotText(1) + "Player", sShown);
		Assert.Contains(SlotText(2) + "AI Easy", sShown);
		Assert.Contains(SlotText(5) + "Empty", sShown);

		foreach (string sType in new[] { "Player", "AI Easy", "AI Medium", "AI Hard", "Empty" })
		{
			// Slot 3 starts Empty. Five forward presses run through Player, AI Easy, AI Medium and
			// AI Hard and back to Empty, showing that the list wraps. The appended newline, with
			// carriage returns stripped, makes each check match the whole value.
			Scroll(3, "ScrollForward_Button");
			Assert.Contains(SlotText(3) + sType + "\n", Host.Show().Replace("\r", ""));
		}

		// Scrolling back from Empty wraps the other way, first to AI Hard and then to AI Medium.
		Scroll(4, "ScrollBack_Button");
		Assert.Contains(SlotText(4) + "AI Hard", Host.Show());
		Scroll(4, "ScrollBack_Button");
		Assert.Contains(SlotText(4) + "AI Medium", Host.Show());

		Assert.True(Host.Press(Setup + "Cancel_Button"));
		Assert.Contains("screen MainMenu", Host.Show());
	}

	[Fact]
	public void SetupRefusesFewerThanTwoSlotsOrNoHuman()
	{
		ToSetup();

		// A lone human.
		Scroll(2, "ScrollBack_Button", 2);
		// Slot 2 went from AI Easy to Player to Empty, leaving slot 1 as the only filled slot.
		Assert.Contains(SlotText(2) + "Empty", Host.Show());
		Host.Press(Setup + "EndPhaseButton");
		Assert.Null(CGameManager.mpGame);
		Assert.Contains("screen MultiplayerSetup", Host.Show());

		// Two AIs and no human.
		Scroll(1, "ScrollForward_Button");
		// Slot 1 is now AI Easy, and slot 2 wraps from Empty back to AI Hard: two AIs and no
		// human.
		Scroll(2, "ScrollBack_Button");
		Host.Press(Setup + "EndPhaseButton");
		Assert.Null(CGameManager.mpGame);
		Assert.Contains("screen MultiplayerSetup", Host.Show());
	}

	[Fact]
	public void SetupStartsTheGameWithTheSlotsFactions()
	{
		ToSetup();
		// Slot 3 goes from Empty to AI Hard and slot 5 from Empty to Player, so the slots read
		// Player, AI Easy, AI Hard, Empty, Player.
		Scroll(3, "ScrollBack_Button");
		Scroll(5, "ScrollForward_Button");
		CGame pGame = Start();

		Assert.Contains("screen GameplayMultiplayer", Host.Show());
		Assert.Equal(EGameMode.GM_Multiplayer, CGameManager.meGameMode);
		// Slot 4, left Empty, is the Orange Cartel's slot, so Orange holds no region.
		Assert.Null(Faction(pGame, EFaction.F_CartelOrange));

		// The slots map in order to Red, Green, Yellow, Orange and Purple, with AI Easy playing
		// Passive and AI Hard playing Aggressive.
		var pExpected = new (EFaction, bool, EAggression)[]
		{
			(EFaction.F_CartelRed, true, EAggression.A_Passive),
			(EFaction.F_CartelGreen, false, EAggression.A_Passive),
			(EFaction.F_CartelYellow, false, EAggression.A_Aggressive),
			(EFaction.F_CartelPurple, true, EAggression.A_Passive),
		};

		foreach ((EFaction eFaction, bool bPlayer, EAggression eAggression) in pExpected)
		{
			CFaction pFaction = Faction(pGame, eFaction);
			Assert.Equal(bPlayer, pFaction.IsPlayer);
			if (!bPlayer)
			{
				Assert.Equal(eAggression, pFaction.meAggression);
			}
		}

		// Five factions share 32 regions evenly; the police, added last, take the two left over.
		foreach (EFaction eFaction in new[] { EFaction.F_CartelRed, EFaction.F_CartelGreen, EFaction.F_CartelYellow, EFaction.F_CartelPurple })
		{
			// 32 divided by 5 is 6 with 2 left over, so each cartel holds 6 regions and the police
			// hold 6 + 2 = 8.
			Assert.Equal(6, Faction(pGame, eFaction).mlFactionRegions.Count);
		}
		Assert.False(Faction(pGame, EFaction.F_Police).IsPlayer);
		Assert.Equal(8, Faction(pGame, EFaction.F_Police).mlFactionRegions.Count);
		Assert.All(pGame.mlRegions, r => Assert.Equal(CStatsManager.Stats.MultiplayerTroopsPerRegion, r.mnTroops));
		Assert.Equal(CStatsManager.Stats.StartingCash, pGame.FactionCash);
	}

	[Fact]
	public void HumanTurnIsPassedAroundThenBuysWithTheBudget()
	{
		ToSetup();
		CGame pGame = Start();
		GameStats pStats = CStatsManager.Stats;
		// Red, the human in slot 1, moves first.
		CFaction pRed = pGame.CurrentFaction;

		string sShown = Host.Show();
		Assert.Contains("overlay MultiplayerTurn", sShown);
		Assert.Contains("NextPlayer_Text: Pass the device to the Red Cartel player.", sShown);
		Assert.Contains("EmblemColour_Sprite: sprite CartelEmblemRed", sShown);

		ToBudget(pGame);
		sShown = Host.Show();
		Assert.DoesNotContain("overlay MultiplayerTurn", sShown);
		Assert.Contains("overlay ActionMultiplayer", sShown);
		int nCash = pGame.FactionCash;

		// Hire two in an own region.
		CRegion pOwn = pRed.mlFactionRegions.First(r => r.meBonusRegion != ERegionBonus.RB_UnitCost);
		// The chosen region has no unit-cost bonus, so each troop is charged the plain HireCost.
		Assert.True(Host.Press("ActionMultiplayer/Hire_Officer_Button"));
		Assert.True(Host.Press(pOwn.name));
		Assert.True(Host.Press("Deploy/Plus_Button"));
		Assert.True(Host.Press("Deploy/Plus_Button"));
		Assert.True(Host.Press("Deploy/Confirm_Button"));
		// Three troops plus two hired makes 5. The nCash -= inside Assert.Equal updates the
		// running total before the comparison, so each later check starts from that total.
		Assert.Equal(5, pOwn.mnTroops);
		Assert.Equal(nCash -= 2 * pStats.HireCost, pGame.FactionCash);

		// Bribe a troop away from a rival region in sight.
		CRegion pRival = pGame.mlRegions.First(r => r.mpFaction != pRed && !r.RegionFOW);
		Assert.True(Host.Press("ActionMultiplayer/Bribe_Button"));
		Assert.True(Host.Press(pRival.name));
		Assert.True(Host.Press("Deploy/Plus_Button"));
		Assert.True(Host.Press("Deploy/Confirm_Button"));
		// Bribing one troop away from 3 leaves 2.
		Assert.Equal(2, pRival.mnTroops);
		Assert.Equal(nCash -= pStats.BribeCost, pGame.FactionCash);

		// Intel lifts the fog from a hidden region.
		CRegion pHidden = pGame.mlRegions.First(r => r.RegionFOW);
		Assert.True(Host.Press("ActionMultiplayer/Intel_Button"));
		Assert.True(Host.Press(pHidden.name));
		Assert.True(Host.Press("Confirm/Confirm_Button"));
		Assert.False(pHidden.RegionFOW);
		Assert.Equal(nCash -= pStats.IntelCost, pGame.FactionCash);

		// Redeploy one troop between neighbouring own regions.
		CRegion pFrom = pRed.mlFactionRegions.First(r => r != pOwn && r.mpConnectedRegions.Any(c => c.mpFaction == pRed && c != pOwn));
		CRegion pTo = pFrom.mpConnectedRegions.First(c => c.mpFaction == pRed && c != pOwn);
		// Both pFrom and pTo skip pOwn, whose count has changed, so each starts at 3; moving one
		// troop leaves 2 and 4.
		Assert.True(Host.Press("ActionMultiplayer/Redeploy_Button"));
		Assert.True(Host.Press(pFrom.name));
		Assert.True(Host.Press(pTo.name));
		Assert.True(Host.Press("Deploy/Plus_Button"));
		Assert.True(Host.Press("Deploy/Confirm_Button"));
		Assert.Equal(2, pFrom.mnTroops);
		Assert.Equal(4, pTo.mnTroops);
		Assert.Equal(nCash -= pStats.RedeployCost, pGame.FactionCash);
		// The budget label shows the running total followed by K.
		Assert.Contains("UI_Budget_Text: " + nCash + "K", Host.Show());
	}

	[Fact]
	public void BudgetActionsKeepToTheirLimits()
	{
		ToSetup();
		CGame pGame = Start();
		CFaction pRed = pGame.CurrentFaction;
		ToBudget(pGame);

		// Hiring stops where the cash does.
		CRegion pOwn = pRed.mlFactionRegions.First(r => r.meBonusRegion != ERegionBonus.RB_UnitCost);
		Host.Press("ActionMultiplayer/Hire_Officer_Button");
		Host.Press(pOwn.name);
		// Eight Plus presses ask for more than the cash can buy, and hiring stops at StartingCash
		// / HireCost (integer division). Zero cash afterwards requires StartingCash to be a whole
		// multiple of HireCost with a quotient of at most eight: with 500 and 100, five troops are
		// hired and the region holds 8.
		for (int i = 0; i < 8; i++)
		{
			Host.Press("Deploy/Plus_Button");
		}
		Host.Press("Deploy/Confirm_Button");
		int nHired = CStatsManager.Stats.StartingCash / CStatsManager.Stats.HireCost;
		Assert.Equal(3 + nHired, pOwn.mnTroops);
		Assert.Equal(0, pGame.FactionCash);

		// A rival region under fog cannot be bribed, and nothing is bought without cash.
		CRegion pHidden = pGame.mlRegions.First(r => r.RegionFOW);
		Host.Press("ActionMultiplayer/Bribe_Button");
		Host.Press(pHidden.name);
		// Pressing Bribe on a region under fog opens no Deploy panel.
		Assert.Null(Host.Shown("Deploy"));
		CRegion pRival = pGame.mlRegions.First(r => r.mpFaction != pRed && !r.RegionFOW);
		Host.Press(pRival.name);
		Host.Press("Deploy/Plus_Button");
		Host.Press("Deploy/Confirm_Button");
		// With no cash left the confirm buys nothing, so the rival region keeps its 3 troops.
		Assert.Equal(3, pRival.mnTroops);
	}

	[Fact]
	public void HumanAttackPhaseFightsABattle()
	{
		ToSetup();
		CGame pGame = Start();
		CFaction pRed = pGame.CurrentFaction;
		ToBudget(pGame);

		// Ending the phase moves from the budget phase to the attack phase (GS_Target).
		Assert.True(Host.Press("GameplayMultiplayer/EndPhaseButton"));
		Host.Wait(2.0f);
		Assert.Equal(EGameState.GS_Target, pGame.meGameState);
		Assert.Contains("UI_Title_Text: Attack Phase", Host.Show());

		// The attacker is any own region with a rival neighbour, and the defender is that
		// neighbour; its owner is kept so it can be checked after a loss.
		CRegion pAttack = pRed.mlFactionRegions.First(r => r.mpConnectedRegions.Any(c => c.mpFaction != pRed));
		CRegion pDefend = pAttack.mpConnectedRegions.First(c => c.mpFaction != pRed);
		CFaction pDefender = pDefend.mpFaction;
		Assert.True(Host.Press(pAttack.name));
		Assert.True(Host.Press(pDefend.name));
		Assert.Contains("Attack_Cost_Text: $0K", Host.Show());

		Assert.True(Host.Press("Attack/Attack_Button"));
		Assert.NotNull(Host.Shown("Battle"));

		// Rounds of dice until either side is spent, then the outcome waits for the confirm.
		for (int i = 0; i < 30 && pGame.BattleHandler.BattleState != CBattleHandler.EBattleState.EBattleEnd; i++)
		{
			// Thirty one-second waits bound the loop, so the test cannot wait forever for a battle
			// that never reaches its end state.
			Host.Wait(1.0f);
		}
		Assert.True(Host.Press("Battle/ConfirmBattleButton"));
		Assert.Null(Host.Shown("Battle"));

		// Won: the region is taken with its reward; lost: the attacker is down to one.
		if (pDefend.mpFaction == pRed)
		{
			// A win moves to the deploy phase with cash above the starting amount, and its confirm
			// returns to the attack phase, as a loss does.
			Assert.Equal(EGameState.GS_Deploy, pGame.meGameState);
			Assert.True(pGame.FactionCash > CStatsManager.Stats.StartingCash);
			Assert.Contains(pDefend, pRed.mlFactionRegions);
			Assert.True(Host.Press("Deploy/Confirm_Button"));
		}
		else
		{
			Assert.Equal(pDefender, pDefend.mpFaction);
			Assert.Equal(1, pAttack.mnTroops);
		}
		Assert.Equal(EGameState.GS_Target, pGame.meGameState);

		Assert.True(Host.Press("GameplayMultiplayer/EndPhaseButton"));
		// Ending the attack phase ends Red's turn, and Green, an AI, gets the pass-around panel
		// with its own text.
		Assert.Equal(EGameState.GS_MultiplayerTurn, pGame.meGameState);
		Assert.Contains("NextPlayer_Text: The Green Cartel are taking their turn.", Host.Show());
	}

	[Fact]
	public void AIFactionsPlayTheirTurnsByThemselvesAndHandBack()
	{
		ToSetup();
		// Green is AI Easy, Yellow AI Hard.
		Scroll(3, "ScrollBack_Button");
		// Slot 3 goes from Empty to AI Hard, so Yellow plays hard while Green stays AI Easy.
		CGame pGame = Start();
		CFaction pRed = pGame.CurrentFaction;
		CFaction pGreen = Faction(pGame, EFaction.F_CartelGreen);
		CFaction pYellow = Faction(pGame, EFaction.F_CartelYellow);
		ToBudget(pGame);
		// The first EndPhaseButton press leaves the budget phase; the second leaves the attack
		// phase, which ends Red's turn.
		Host.Press("GameplayMultiplayer/EndPhaseButton");
		Host.Wait(2.0f);
		Host.Press("GameplayMultiplayer/EndPhaseButton");
		Assert.Equal(pGreen, pGame.CurrentFaction);

		// Nobody has attacked yet: AI Easy only strikes back, so Green attacks no one.
		Assert.True(Host.Press("MultiplayerTurn/Confirm_Button"));
		Host.Wait(1.0f);
		Assert.Equal(pYellow, pGame.CurrentFaction);
		// No faction counts Green as an enemy, which shows that Green attacked no one during its
		// turn.
		Assert.DoesNotContain(pGame.mlRegions.Select(r => r.mpFaction).Distinct(), f => f.mlFactionEnemyList.Contains(pGreen));

		// AI Hard attacks anyone: its first attack of a turn is always tried, and its target keeps
		// it as an enemy.
		Assert.True(Host.Press("MultiplayerTurn/Confirm_Button"));
		Host.Wait(1.0f);
		Assert.Equal(EFaction.F_Police, pGame.CurrentFaction.meFaction);
		Assert.Contains("NextPlayer_Text: The Police are taking their turn.", Host.Show());
		// At least one faction now counts Yellow as an enemy.
		Assert.Contains(pGame.mlRegions.Select(r => r.mpFaction).Distinct(), f => f.mlFactionEnemyList.Contains(pYellow));

		// Round two: back to the human, who collects the income of the regions held.
		Assert.True(Host.Press("MultiplayerTurn/Confirm_Button"));
		Host.Wait(1.0f);
		Assert.Equal(pRed, pGame.CurrentFaction);
		Assert.Contains("NextPlayer_Text: Pass the device to the Red Cartel player.", Host.Show());
		// Red bought nothing, so its cash is StartingCash plus each held region's mnIncome, plus
		// mnBonusAmount (cast to int) wherever the region's bonus is RB_Income.
		Assert.Equal(CStatsManager.Stats.StartingCash + pRed.mlFactionRegions.Sum(r => r.mnIncome + (r.meBonusRegion == ERegionBonus.RB_Income ? (int)r.mnBonusAmount : 0)), pGame.FactionCash);
	}

	[Fact]
	public void FactionWithoutRegionsIsOutOnItsTurnAndPlayPasses()
	{
		ToSetup();
		// The slots become AI Easy, Player, Player, so Red is an AI while Green and Yellow are
		// human.
		Scroll(1, "ScrollForward_Button");
		Scroll(2, "ScrollBack_Button");
		Scroll(3, "ScrollForward_Button");
		CGame pGame = Start();
		CFaction pRed = pGame.CurrentFaction;
		CFaction pGreen = Faction(pGame, EFaction.F_CartelGreen);
		foreach (CRegion pRegion in pGreen.mlFactionRegions.ToList())
		{
			// Green loses every region before play begins.
			Give(pRegion, pRed);
		}

		Assert.True(Host.Press("MultiplayerTurn/Confirm_Button"));
		// Red's AI turn runs first; then Green's turn finds Green with no regions and shows the
		// death overlay.
		Host.Wait(1.0f);
		string sShown = Host.Show();
		Assert.Contains("overlay MultiplayerDeath", sShown);
		Assert.Contains("PlayerIsDestroyedTitle_Text: Green Cartel Destroyed", sShown);
		Assert.Contains("PlayerGetMoney_Text: You have lost every region. Your game is over.", sShown);

		Assert.True(Host.Press("MultiplayerDeath/Confirm_Button"));
		Assert.Null(Host.Shown("MultiplayerDeath"));
		// After the confirm, the turn skips Green and passes to Yellow, a human, whose panel asks
		// for the device.
		Assert.Equal(EFaction.F_CartelYellow, pGame.CurrentFaction.meFaction);
		Assert.Contains("NextPlayer_Text: Pass the device to the Yellow Cartel player.", Host.Show());
	}

	[Fact]
	public void TakingARivalsLastRegionPaysTheReward()
	{
		ToSetup();
		CGame pGame = Start();
		CFaction pRed = pGame.CurrentFaction;
		// The last Green region is one in sight, because a region under fog cannot be bribed. The
		// rest go to Red, and the region is left with one troop so that a single bribe empties it.
		CRegion pLast = pGame.mlRegions.First(r => r.mpFaction.meFaction == EFaction.F_CartelGreen && !r.RegionFOW);
		foreach (CRegion pRegion in pLast.mpFaction.mlFactionRegions.Where(r => r != pLast).ToList())
		{
			Give(pRegion, pRed);
		}
		pLast.mnTroops = 1;
		ToBudget(pGame);

		BribeAway(pLast);
		Assert.Equal(pRed, pLast.mpFaction);
		string sShown = Host.Show();
		Assert.Contains("PlayerIsDestroyedTitle_Text: Green Cartel Destroyed", sShown);
		Assert.Contains("PlayerGetMoney_Text: You destroyed a rival and earn $500K.", sShown);
		int nCash = pGame.FactionCash;

		Assert.True(Host.Press("MultiplayerDeath/Confirm_Button"));
		Assert.Null(Host.Shown("MultiplayerDeath"));
		// The reward is paid at the confirm rather than when the region falls: cash before and
		// after differs by PlayerDestroyedReward, and Red stays current in its budget phase.
		Assert.Equal(nCash + CStatsManager.Stats.PlayerDestroyedReward, pGame.FactionCash);
		Assert.Equal(pRed, pGame.CurrentFaction);
		Assert.Equal(EGameState.GS_Budget, pGame.meGameState);
	}

	[Fact]
	public void HumanHoldingEveryRegionWinsAndGameOverGoesToTheMenu()
	{
		ToSetup();
		CGame pGame = Start();
		CFaction pRed = pGame.CurrentFaction;
		CRegion pLast = pGame.mlRegions.First(r => r.mpFaction != pRed && !r.RegionFOW);
		// Every region except pLast becomes Red's, so the single bribe leaves Red holding all of
		// them.
		foreach (CRegion pRegion in pGame.mlRegions.Where(r => r != pLast))
		{
			Give(pRegion, pRed);
		}
		pLast.mnTroops = 1;
		ToBudget(pGame);

		BribeAway(pLast);
		// Victory ends the game: mpGame is null and no Gameplay object remains.
		Assert.Null(CGameManager.mpGame);
		string sShown = Host.Show();
		Assert.Contains("screen GameOver", sShown);
		Assert.Contains("Game_Over_Title_Text: Victory", sShown);
		Assert.Contains("Game_Over_Text: The Red Cartel control every region.", sShown);
		Assert.Null(UnityEngine.GameObject.Find("Gameplay"));

		Assert.True(Host.Press("GameOver/ConfirmButton"));
		Assert.Contains("screen MainMenu", Host.Show());
	}

	[Fact]
	public void NoHumanLeftLosesTheGame()
	{
		ToSetup();
		// Slot 1 goes from Player to AI Easy and slot 2 from AI Easy to Player, leaving Green as
		// the only human.
		Scroll(1, "ScrollForward_Button");
		Scroll(2, "ScrollBack_Button");
		CGame pGame = Start();
		CFaction pRed = pGame.CurrentFaction;
		foreach (CRegion pRegion in Faction(pGame, EFaction.F_CartelGreen).mlFactionRegions.ToList())
		{
			// Emptying Green leaves no human who holds a region.
			Give(pRegion, pRed);
		}

		Assert.True(Host.Press("MultiplayerTurn/Confirm_Button"));
		Host.Wait(1.0f);
		// After Red's AI turn the loss is detected, and the game ends in Defeat with no overlay
		// left showing.
		Assert.Null(CGameManager.mpGame);
		string sShown = Host.Show();
		Assert.Contains("screen GameOver", sShown);
		Assert.Contains("Game_Over_Title_Text: Defeat", sShown);
		Assert.Contains("Game_Over_Text: Your cartel has been wiped out.", sShown);
		Assert.DoesNotContain("overlay", sShown);

		Assert.True(Host.Press("GameOver/ConfirmButton"));
		Assert.Contains("screen MainMenu", Host.Show());
	}
}
