// A story game played from the main menu through the game's own code: the support phase, battles,
// the cartels' turns, elections, missions, the end and the in-game options.
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class StoryTests
{
	static CGameStory Game
	{
		// Returns null once the game has ended, and the cast throws if a skirmish is running.
		get { return (CGameStory)CGameManager.mpGame; }
	}

	/// <summary>
	/// Story_Button, the tutorial declined, Easy: the game on "Gameplay" at its turn-1 event.
	/// </summary>
	static CGameStory StartStory(string sPrefsFile = null)
	{
		GameStart.ToMainMenu(sPrefsFile);
		// The seed is set after the menu is reached, so the story's random draws repeat between
		// runs.
		UnityEngine.Random.seed = 1;
		Assert.True(Host.Press("MainMenu/Story_Button"));
		Assert.True(Host.Press("MainMenu/No_Button"));
		Assert.True(Host.Press("Difficulty/Easy_Button"));
		Assert.Contains("screen Gameplay", Host.Show());
		// After two seconds the turn-1 event is expected to be current.
		Host.Wait(2.0f);
		Assert.Equal(EGameState.GS_Event, Game.meGameState);
		return Game;
	}

	/// <summary>
	/// From the turn-1 event to the attack phase.
	/// </summary>
	static void ToAttackPhase()
	{
		Assert.True(Host.Press("Event/EndPhaseButton"));
		Assert.True(Host.Press("Gameplay/EndPhaseButton"));
		Host.Wait(2.0f);
		Assert.Equal(EGameState.GS_Target, Game.meGameState);
	}

	/// <summary>
	/// Ends the police's phases with their end-phase buttons and lets the cartels play, until the
	/// police's turn has come round nTurns times and reached eState, or the game is over.
	/// </summary>
	static void PlayOn(int nTurns, EGameState eState)
	{
		// bPolice holds whether the previous frame belonged to the police, so a turn is counted
		// once, on the frame the police take over from a cartel. It starts true so that the police
		// turn already running is not counted.
		bool bPolice = true;

		for (float fTime = 0.0f; fTime < 600.0f; fTime += Host.FrameTime)
		{
			CGame pGame = CGameManager.mpGame;

			// A finished game returns at once, so callers check the game-over screen themselves.
			if (pGame == null)
			{
				return;
			}

			if (pGame.mpCurrentFaction.IsPlayer && !bPolice)
			{
				nTurns--;
			}
			bPolice = pGame.mpCurrentFaction.IsPlayer;

			// For example, PlayOn(1, GS_BudgetReport) from turn 1 ends the police phases, waits
			// out the cartels, and stops when turn 2 reaches its report. With nTurns 0 it stops
			// only within the police turn already running.
			if (nTurns == 0 && pGame.meGameState == eState)
			{
				return;
			}

			if (bPolice)
			{
				switch (pGame.meGameState)
				{
					case EGameState.GS_BudgetReport:
						// Each press is followed by continue, which skips the frame wait so the
						// new state is checked at the same simulated time.
						Host.Press("Budget/EndPhaseButton");
						continue;
					case EGameState.GS_Event:
						// If the event state shows no event panel, nothing is pressed and the loop
						// just lets a frame pass.
						if (Host.Shown("Event") != null)
						{
							Host.Press("Event/EndPhaseButton");
							continue;
						}
						break;
					case EGameState.GS_Budget:
					case EGameState.GS_Target:
						Host.Press("Gameplay/EndPhaseButton");
						continue;
				}
			}

			// Every other state, and every cartel state, simply lets one frame pass.
			Host.Wait(Host.FrameTime);
		}

		// Reached only after 600 simulated seconds without meeting the condition.
		Assert.Fail("the police's turn did not come round");
	}

	static CRegion Region(string sName)
	{
		return Game.mlRegions.Find(delegate(CRegion r) { return r.name == sName; });
	}

	/// <summary>
	/// The region's line in the shown map: its colour and troops ("?" under fog).
	/// </summary>
	static string ShownRegion(string sName)
	{
		foreach (string sLine in Host.Show().Split('\n'))
		{
			// Lines are trimmed before the "region NAME:" prefix is matched. The method returns
			// null when the region is not listed.
			if (sLine.Trim().StartsWith("region " + sName + ":"))
			{
				return sLine.Trim();
			}
		}

		return null;
	}

	/// <summary>
	/// A police region and a neighbour held by someone else (the first such pair on the map).
	/// </summary>
	static CRegion[] PoliceNextToEnemy()
	{
		foreach (CRegion pRegion in Game.mpCurrentFaction.mlFactionRegions)
		{
			// The first police region with any enemy connection is paired with its first enemy
			// neighbour.
			List<CRegion> pEnemies = pRegion.GetEnemyRegionConnections();

			if (pEnemies.Count > 0)
			{
				return new CRegion[] { pRegion, pEnemies[0] };
			}
		}

		return null;
	}

	/// <summary>
	/// Waits for the battle's confirm button, noting each battle state passed on the way.
	/// </summary>
	static List<CBattleHandler.EBattleState> WaitForBattleEnd()
	{
		List<CBattleHandler.EBattleState> pStates = new List<CBattleHandler.EBattleState>();

		// Each distinct battle state is noted once, in the order it is first seen. The loop ends
		// when the battle panel's confirm button is active, or fails after 120 simulated seconds.
		for (float fTime = 0.0f; fTime < 120.0f; fTime += Host.FrameTime)
		{
			CBattleHandler pBattle = Game.BattleHandler;

			if (!pStates.Contains(pBattle.BattleState))
			{
				pStates.Add(pBattle.BattleState);
			}

			if (pBattle.BattlePanel.mpConfirmButton.active)
			{
				return pStates;
			}

			Host.Wait(Host.FrameTime);
		}

		Assert.Fail("the battle did not end");
		return pStates;
	}

	static void Attack(CRegion pFrom, CRegion pTo)
	{
		Assert.True(Host.Press(pFrom.name));
		Assert.True(Host.Press(pTo.name));
		// Pressing the two regions must open the attack overlay before the attack button is
		// pressed.
		Assert.NotNull(Host.Shown("Attack"));
		Assert.True(Host.Press("Attack/Attack_Button"));
	}

	/// <summary>
	/// Keeps only this event among the random ones, and makes one come up every turn.
	/// </summary>
	static void OnlyEvent(string sName)
	{
		XMLEvents pEvents = CStatsManager.mpGameEvents;
		// Keeps only the random events with that name and empties the pre-election list.
		// Post-election events are left as they are.
		pEvents.Events = System.Array.FindAll(pEvents.Events, delegate(GameEvent e) { return e.EventName == sName; });
		pEvents.PreElectionEvents = new GameEvent[0];
		CStatsManager.Stats.EventChance = 100;
	}

	[Fact]
	public void HireAddsTheChosenTroopsToARegionForCash()
	{
		CGameStory pGame = StartStory();
		Assert.True(Host.Press("Event/EndPhaseButton"));
		Assert.NotNull(Host.Shown("Action"));

		// A region without the RB_UnitCost bonus is chosen, so the cash check can use the plain
		// HireCost.
		CRegion pRegion = pGame.mpCurrentFaction.mlFactionRegions.Find(delegate(CRegion r) { return r.meBonusRegion != ERegionBonus.RB_UnitCost; });
		int nTroops = pRegion.mnTroops;

		Assert.True(Host.Press("Action/Hire_Officer_Button"));
		Assert.True(Host.Press(pRegion.name));
		Assert.NotNull(Host.Shown("Deploy"));
		Assert.True(Host.Press("Deploy/Plus_Button"));
		Assert.True(Host.Press("Deploy/Plus_Button"));
		// Two presses of Plus and one of Minus leave one officer to hire.
		Assert.True(Host.Press("Deploy/Minus_Button"));
		Assert.True(Host.Press("Deploy/Confirm_Button"));

		Assert.Equal(nTroops + 1, pRegion.mnTroops);
		// 6000 is the Easy story's starting cash. The label then reads 5500K, which puts HireCost
		// at 500 in this run.
		Assert.Equal(6000 - CStatsManager.Stats.HireCost, pGame.FactionCash);
		Assert.Contains("UI_Budget_Text: 5500K", Host.Show());
	}

	[Fact]
	public void RedeployMovesTroopsBetweenConnectedOwnRegionsForCash()
	{
		CGameStory pGame = StartStory();
		Assert.True(Host.Press("Event/EndPhaseButton"));

		CRegion pFrom = pGame.mpCurrentFaction.GetRegionWithOwnConnections()[0];
		CRegion pTo = pFrom.GetOwnRegionConnections()[0];
		// The source gets five officers and two are moved, so three stay and the cash falls by two
		// redeploy costs.
		pFrom.SetTroops(5);
		int nTo = pTo.mnTroops;

		Assert.True(Host.Press("Action/Redeploy_Button"));
		Assert.True(Host.Press(pFrom.name));
		Assert.True(Host.Press(pTo.name));
		Assert.True(Host.Press("Deploy/Plus_Button"));
		Assert.True(Host.Press("Deploy/Plus_Button"));
		Assert.True(Host.Press("Deploy/Confirm_Button"));

		Assert.Equal(3, pFrom.mnTroops);
		Assert.Equal(nTo + 2, pTo.mnTroops);
		Assert.Equal(6000 - 2 * CStatsManager.Stats.RedeployCost, pGame.FactionCash);
	}

	[Fact]
	public void InternalAffairsLowersCorruptionForCash()
	{
		CGameStory pGame = StartStory();
		Assert.True(Host.Press("Event/EndPhaseButton"));

		Assert.True(Host.Press("Action/Internal_Affairs_Button"));
		Assert.True(Host.Press("Deploy/Plus_Button"));
		Assert.True(Host.Press("Deploy/Confirm_Button"));

		// Easy starts at corruption 10. One step removes AffairsCorruption, and the label then
		// reads 5%.
		Assert.Equal(10 - CStatsManager.Stats.AffairsCorruption, pGame.mnCorruption);
		Assert.Equal(6000 - CStatsManager.Stats.AffairsCost, pGame.FactionCash);
		Assert.Contains("UI_Corruption_Text: 5%", Host.Show());
	}

	[Fact]
	public void IntelLiftsTheFogOnAHiddenRegion()
	{
		CGameStory pGame = StartStory();

		// Hand the police's neighbours of one cartel region to that cartel: the support phase
		// then finds it hidden.
		CRegion pHidden = PoliceNextToEnemy()[1];
		foreach (CRegion pNext in pHidden.mpConnectedRegions)
		{
			if (pNext.mpFaction.IsPlayer)
			{
				pNext.SetNewFaction(pHidden.mpFaction);
			}
		}
		Assert.True(Host.Press("Event/EndPhaseButton"));
		Assert.True(pHidden.RegionFOW);
		// Under fog the map line ends in "troops ?". After intel it ends in the real count.
		Assert.EndsWith("troops ?", ShownRegion(pHidden.name));

		Assert.True(Host.Press("Action/Intel_Button"));
		Assert.True(Host.Press(pHidden.name));
		Assert.True(Host.Press("Confirm/Confirm_Button"));

		Assert.False(pHidden.RegionFOW);
		Assert.EndsWith("troops " + pHidden.mnTroops, ShownRegion(pHidden.name));
		Assert.Equal(6000 - CStatsManager.Stats.IntelCost, pGame.FactionCash);
	}

	[Fact]
	public void BudgetReportOpensFromTheSecondTurn()
	{
		CGameStory pGame = StartStory();
		Assert.Null(Host.Shown("Budget"));

		// Turn 1 has no report, so the first one is reached by playing on into turn 2.
		PlayOn(1, EGameState.GS_BudgetReport);
		string sShown = Host.Show();
		Assert.Contains("overlay Budget", sShown);
		Assert.Contains("Title_Text: Operations Report", sShown);
		Assert.Contains("InternalAffairs_Value_Text: " + pGame.mnCorruption + "%", sShown);

		// Closing the report raises corruption by the difficulty's gain; turn 2 has no event.
		int nCorruption = pGame.mnCorruption;
		Assert.True(Host.Press("Budget/EndPhaseButton"));
		Assert.Null(Host.Shown("Budget"));
		// A range is asserted because the gain can be anywhere from 1 to 3.
		Assert.InRange(pGame.mnCorruption, nCorruption + 1, nCorruption + 3);
		Assert.Equal(EGameState.GS_Budget, pGame.meGameState);
	}

	[Fact]
	public void EventPanelShowsTheEventAndEndPhaseAppliesItsEffect()
	{
		CGameStory pGame = StartStory();
		OnlyEvent("Tip-Off");

		// PlayOn(3, ...) stops at the event state of the fourth police turn.
		PlayOn(3, EGameState.GS_Event);
		string sShown = Host.Show();
		Assert.Contains("Event_Title_Text: Tip-Off", sShown);
		Assert.Contains("Effect_Summary_Text: The police gain $300K.", sShown);

		int nCash = pGame.FactionCash;
		Assert.True(Host.Press("Event/EndPhaseButton"));
		// Tip-Off's $300K is added only when the panel's end-phase button is pressed.
		Assert.Equal(nCash + 300, pGame.FactionCash);
		Assert.Contains("UI_EventSummary_Text: The police gain $300K.", Host.Show());
	}

	[Fact]
	public void ElectionTakesThePledgeAndTheNextTurnShowsTheResult()
	{
		CGameStory pGame = StartStory();
		// The turn before the election brings a cash event; closing the election must not apply
		// it again.
		OnlyEvent("Tip-Off");

		// ElectionTurns − 1 rounds on, the event state shows the election panel.
		PlayOn(CStatsManager.Stats.ElectionTurns - 1, EGameState.GS_Event);
		Assert.NotNull(Host.Shown("Election"));
		Assert.Contains("ChallengerElectionChance_Text: %20", Host.Show());

		UISlider pSlider = Host.Find("Election/sld_endors").GetComponent<UISlider>();
		// With the slider at 0, $1000K is pledged to the challenger, and the shown chance rises
		// from %20 to %45.
		pSlider.sliderValue = 0.0f;
		string sShown = Host.Show();
		Assert.Contains("PledgeAmountNumber_Text: $1000K", sShown);
		Assert.Contains("PledgeCandidate_Text: Pledge to Senator Campos", sShown);
		Assert.Contains("ChallengerElectionChance_Text: %45", sShown);

		int nCash = pGame.FactionCash;
		Host.Wait(3.0f);
		Assert.True(Host.Press("Election/EndPhaseButton"));
		// Only the pledge leaves the cash; the Tip-Off from the turn before is not added again.
		Assert.Equal(nCash - 1000, pGame.FactionCash);
		Assert.Equal(EGameState.GS_Budget, pGame.meGameState);

		// Next turn: won (the police gain $500K) or lost (corruption up 5), as the vote fell.
		PlayOn(1, EGameState.GS_Event);
		sShown = Host.Show();
		nCash = pGame.FactionCash;
		int nCorruption = pGame.mnCorruption;
		Assert.True(Host.Press("Event/EndPhaseButton"));
		// The vote is random, so either outcome is accepted, and each has its own effect checked.
		if (sShown.Contains("Event_Title_Text: Election Won"))
		{
			Assert.Equal(nCash + 500, pGame.FactionCash);
		}
		else
		{
			Assert.Contains("Event_Title_Text: Election Lost", sShown);
			Assert.Equal(nCorruption + 5, pGame.mnCorruption);
		}
	}

	[Fact]
	public void AttackRunsTheBattleToItsEndAndTheWonRegionGoesToThePolice()
	{
		CGameStory pGame = StartStory();
		ToAttackPhase();
		CRegion[] pPair = PoliceNextToEnemy();
		// 30 officers are set so that the attack is expected to win.
		pPair[0].SetTroops(30);

		Assert.True(Host.Press(pPair[0].name));
		Assert.True(Host.Press(pPair[1].name));
		// The first attack of a turn costs $0K.
		Assert.Contains("Attack_Cost_Text: $0K", Host.Show());
		Assert.True(Host.Press("Attack/Attack_Button"));
		Assert.NotNull(Host.Shown("Battle"));

		// The tokens' clip event, then the blood animation's end, move each round on.
		List<CBattleHandler.EBattleState> pStates = WaitForBattleEnd();
		Assert.Contains(CBattleHandler.EBattleState.ERiskBattle, pStates);
		Assert.Contains(CBattleHandler.EBattleState.EResolvingBattle, pStates);
		Assert.Contains("You took " + pPair[1].name, Host.Show());

		Assert.True(Host.Press("Battle/ConfirmBattleButton"));
		Assert.Null(Host.Shown("Battle"));
		Assert.Equal(EGameState.GS_Deploy, pGame.meGameState);
		Assert.Same(pGame.mpCurrentFaction, pPair[1].mpFaction);
		Assert.NotNull(Host.Shown("Deploy"));

		// The move into the won region is free.
		int nCash = pGame.FactionCash;
		int nTroops = pPair[0].mnTroops;
		Assert.True(Host.Press("Deploy/Plus_Button"));
		Assert.True(Host.Press("Deploy/Confirm_Button"));
		// The won region holds one officer after the battle. One Plus moves another in, making 2,
		// and the cash is unchanged.
		Assert.Equal(2, pPair[1].mnTroops);
		Assert.Equal(nTroops - 1, pPair[0].mnTroops);
		Assert.Equal(nCash, pGame.FactionCash);
		Assert.Equal(EGameState.GS_Target, pGame.meGameState);
	}

	[Fact]
	public void SkipBattleButtonResolvesTheBattleAtOnce()
	{
		CGameStory pGame = StartStory();
		ToAttackPhase();
		CRegion[] pPair = PoliceNextToEnemy();
		pPair[0].SetTroops(30);

		Attack(pPair[0], pPair[1]);
		Assert.True(Host.Press("Battle/SkipBattleButton"));
		// One frame after a skip is enough for the overlay to close and the region to change
		// hands.
		Host.Wait(Host.FrameTime);

		Assert.Null(Host.Shown("Battle"));
		Assert.Same(pGame.mpCurrentFaction, pPair[1].mpFaction);
		Assert.Equal(EGameState.GS_Deploy, pGame.meGameState);
	}

	[Fact]
	public void FastAnimationsResolveTheBattleWithoutThePanel()
	{
		string sPrefs = GameStart.NewPrefsFile();
		CGameStory pGame = StartStory(sPrefs);
		Assert.True(Host.Press("Gameplay/MainMenu_Button"));
		Assert.True(Host.Press("InGameOptions/Fast_Attack_Button"));
		Assert.Contains("FastAttack_Text: ON", Host.Show());
		// The option is saved to prefs at once, under fastAnimations.
		Assert.Equal(1, PlayerPrefs.GetInt("fastAnimations"));
		Assert.True(Host.Press("InGameOptions/Cancel_Button"));

		ToAttackPhase();
		CRegion[] pPair = PoliceNextToEnemy();
		pPair[0].SetTroops(30);
		Attack(pPair[0], pPair[1]);
		// With fast animations the attack never opens the battle overlay.
		Assert.Null(Host.Shown("Battle"));
		Host.Wait(Host.FrameTime);

		Assert.Same(pGame.mpCurrentFaction, pPair[1].mpFaction);
		Assert.Equal(EGameState.GS_Deploy, pGame.meGameState);
	}

	[Fact]
	public void CartelsHireAndAttackThenTheTurnReturnsToThePolice()
	{
		CGameStory pGame = StartStory();
		ToAttackPhase();
		Assert.True(Host.Press("Gameplay/EndPhaseButton"));
		Assert.False(pGame.mpCurrentFaction.IsPlayer);

		bool bHired = false;
		bool bAttacked = false;
		bool bFlashed = false;
		// Totals are compared frame to frame, and any rise counts as a hire.
		int nTroops = CartelTroops();

		for (float fTime = 0.0f; fTime < 120.0f && !pGame.mpCurrentFaction.IsPlayer; fTime += Host.FrameTime)
		{
			Host.Wait(Host.FrameTime);

			// Only hiring adds to the cartels' troops; a battle moves or removes them.
			bHired |= CartelTroops() > nTroops;
			nTroops = CartelTroops();
			// An attack counts only while the game is in GS_Attack with an attacking region
			// chosen.
			bAttacked |= pGame.meGameState == EGameState.GS_Attack && pGame.AttackRegion != null;
			// A cartel battle reaches its end through its colour tweens' onFinished.
			bFlashed |= !pGame.mpCurrentFaction.IsPlayer && pGame.BattleHandler.BattleState == CBattleHandler.EBattleState.EBattleEnd;
		}

		Assert.True(bHired);
		Assert.True(bAttacked);
		Assert.True(bFlashed);
		Assert.True(pGame.mpCurrentFaction.IsPlayer);
		Host.Wait(2.0f);
		// Two seconds into the police's turn, the budget report is current.
		Assert.Equal(EGameState.GS_BudgetReport, pGame.meGameState);
		Assert.Contains("UI_Title_Text: Support Phase", Host.Show());
		// The battle panel switches its own object on at the turn's start; it stays out of sight.
		Assert.False(CUIManager.GetOverlay("Battle").transform.FindChild("Anchor - Bottom Right").gameObject.active);
	}

	[Fact]
	public void ACartelHiresIntoItsRegionWeakerThanANeighbourUntilItIsStronger()
	{
		CGameStory pGame = StartStory();
		ToAttackPhase();
		Assert.True(Host.Press("Gameplay/EndPhaseButton"));
		CFaction pCartel = pGame.mpCurrentFaction;
		// Ending the police's attack phase puts the first cartel in its support intro.
		Assert.Equal(EGameState.GS_SupportIntro, pGame.meGameState);

		// Before its budget: one officer everywhere but a neighbour of the cartel's, which holds 20,
		// and cash enough for that many hires.
		foreach (CRegion pRegion in pGame.mlRegions)
		{
			pRegion.SetTroops(1);
		}
		CRegion pWeak = pCartel.mlFactionRegions.Find(r => r.GetEnemyRegionConnections().Count > 0);
		CRegion pNeighbour = pWeak.GetEnemyRegionConnections()[0];
		pNeighbour.SetTroops(20);
		pCartel.SetCash(70000);

		// Waits up to 10 seconds for the intro to give way to the budget phase. The cartel's hires
		// take place in between.
		for (float fTime = 0.0f; fTime < 10.0f && pGame.meGameState == EGameState.GS_SupportIntro; fTime += Host.FrameTime)
		{
			Host.Wait(Host.FrameTime);
		}
		Assert.Equal(EGameState.GS_Budget, pGame.meGameState);
		Assert.True(pWeak.mnTroops > pNeighbour.mnTroops);
	}

	[Fact]
	public void CorruptionGoesOnToTheRegionAfterOneItEmpties()
	{
		CGameStory pGame = StartStory();
		// This stops at the start of turn 2, before its report, which is when the regions are set
		// up.
		PlayOn(1, EGameState.GS_SupportIntro);

		// Before the turn-2 report: every officer of the police's first two regions is sure to be
		// fired, one in the first and five in the next.
		CRegion pEmptied = pGame.mpCurrentFaction.mlFactionRegions[0];
		CRegion pNext = pGame.mpCurrentFaction.mlFactionRegions[1];
		pEmptied.SetTroops(1);
		pNext.SetTroops(5);
		foreach (CRegion pRegion in new[] { pEmptied, pNext })
		{
			pRegion.meBonusRegion = ERegionBonus.RB_Corruption;
			pRegion.mnBonusAmount = 200;
		}
		pGame.mnCorruption = 1;

		// PlayOn(0, ...) runs the report within this same turn.
		PlayOn(0, EGameState.GS_BudgetReport);
		Assert.False(pEmptied.mpFaction.IsPlayer);
		Assert.False(pNext.mpFaction.IsPlayer);
	}

	[Fact]
	public void ACartelWipedOutBeforeAnElectionIsNotReportedAgainAfterIt()
	{
		CGameStory pGame = StartStory();
		OnlyEvent("Tip-Off");

		// The turn before the election: the police take a cartel's last region.
		PlayOn(CStatsManager.Stats.ElectionTurns - 2, EGameState.GS_Target);
		CRegion[] pPair = PoliceNextToEnemy();
		CFaction pCartel = pPair[1].mpFaction;
		// pOther is any other cartel. It takes pCartel's other regions, so pPair[1] is pCartel's
		// last.
		CFaction pOther = pGame.mlRegions.Find(r => !r.mpFaction.IsPlayer && r.mpFaction != pCartel).mpFaction;
		foreach (CRegion pRegion in pCartel.mlFactionRegions.ToArray())
		{
			if (pRegion != pPair[1])
			{
				pRegion.SetNewFaction(pOther);
			}
		}
		pPair[0].SetTroops(30);
		Attack(pPair[0], pPair[1]);
		Assert.True(Host.Press("Battle/SkipBattleButton"));
		Host.Wait(Host.FrameTime);
		Assert.True(Host.Press("Deploy/Confirm_Button"));

		string sWipedOut = "have been wiped out";
		PlayOn(1, EGameState.GS_BudgetReport);
		// The next turn's report tells of the wiped-out cartel.
		Assert.Contains(sWipedOut, Host.Show());
		// In the same turn, the event state brings up the election.
		PlayOn(0, EGameState.GS_Event);
		Assert.NotNull(Host.Shown("Election"));
		Host.Wait(3.0f);
		Assert.True(Host.Press("Election/EndPhaseButton"));

		PlayOn(1, EGameState.GS_BudgetReport);
		// The report after the election must not tell of it again.
		Assert.DoesNotContain(sWipedOut, Host.Show());
	}

	static int CartelTroops()
	{
		int nTroops = 0;

		// Sums the officers of every region that the player does not hold.
		foreach (CRegion pRegion in Game.mlRegions)
		{
			if (!pRegion.mpFaction.IsPlayer)
			{
				nTroops += pRegion.mnTroops;
			}
		}

		return nTroops;
	}

	/// <summary>
	/// The turn-1 mission's target, read from the event panel: "Attack the X in REGION this turn."
	/// </summary>
	static CRegion MissionRegion()
	{
		// Group 1 is the region name. The greedy .* means the name is taken from the last " in "
		// on that line.
		Match pMatch = Regex.Match(Host.Show(), "Event_Summary_Text: Attack the .* in (.+) this turn\\.");
		Assert.True(pMatch.Success);
		return Region(pMatch.Groups[1].Value);
	}

	/// <summary>
	/// On to the next turn's budget report: the cash the police hold before it opens, and after.
	/// </summary>
	static int[] CashAroundTheNextReport()
	{
		// First stops at the next police turn before its report, then again once the report opens,
		// which is where mission pay comes in.
		PlayOn(1, EGameState.GS_SupportIntro);
		int nBefore = Game.FactionCash;
		PlayOn(0, EGameState.GS_BudgetReport);
		return new int[] { nBefore, Game.FactionCash };
	}

	[Fact]
	public void MissionShowsInEventInfoAndPaysItsRewardWhenMet()
	{
		CGameStory pGame = StartStory();
		CRegion pTarget = MissionRegion();
		Assert.True(Host.Press("Event/EndPhaseButton"));
		string sShown = Host.Show();
		Assert.Contains("overlay EventInfo", sShown);
		Assert.Contains("UI_EventSummary_Text: Attack the ", sShown);
		Assert.Contains(" in " + pTarget.name + " this turn.", sShown);
		Assert.Contains("UI_Event_Reward_Text: $300K", sShown);

		// Fast animations are set directly so the attack resolves without the battle panel.
		CGameManager.mbFastAnimations = true;
		Assert.True(Host.Press("Gameplay/EndPhaseButton"));
		Host.Wait(2.0f);
		// Any police neighbour of the target is used, and it is given 30 officers.
		CRegion pFrom = pTarget.mpConnectedRegions.Find(delegate(CRegion r) { return r.mpFaction.IsPlayer; });
		pFrom.SetTroops(30);
		Attack(pFrom, pTarget);
		Host.Wait(Host.FrameTime);
		Assert.True(Host.Press("Deploy/Confirm_Button"));

		int[] pCash = CashAroundTheNextReport();
		// The $300K reward is added while the report opens.
		Assert.Equal(pCash[0] + 300, pCash[1]);
		sShown = Host.Show();
		Assert.Contains("MissionBonus_Value_Text: $300K", sShown);
		Assert.Contains("Summary_Text: The raid on " + pTarget.name + " was a success.", sShown);
	}

	[Fact]
	public void AMissionNotMetIsNeitherPaidNorCountedInTheReport()
	{
		CGameStory pGame = StartStory();
		int nCash = pGame.FactionCash;
		int[] pCash = CashAroundTheNextReport();
		Assert.Equal(pCash[0], pCash[1]);
		string sShown = Host.Show();
		Assert.DoesNotContain("was a success", sShown);
		Assert.Contains("MissionBonus_Value_Text: $0K", sShown);
		// The report's total equals the cash gained since the game began, with no mission pay
		// included.
		Assert.Contains("Total_Value_Text: " + (pCash[1] - nCash) + "K", sShown);
	}

	[Fact]
	public void HoldingEveryRegionWinsAndUnlocksSkirmish()
	{
		string sPrefs = GameStart.NewPrefsFile();
		CGameStory pGame = StartStory(sPrefs);
		ToAttackPhase();
		CRegion[] pPair = PoliceNextToEnemy();
		// Every non-player region except the target goes to the police.
		foreach (CRegion pRegion in pGame.mlRegions)
		{
			if (pRegion != pPair[1] && !pRegion.mpFaction.IsPlayer)
			{
				pRegion.SetNewFaction(pGame.mpCurrentFaction);
			}
		}
		pPair[0].SetTroops(30);

		Attack(pPair[0], pPair[1]);
		Assert.True(Host.Press("Battle/SkipBattleButton"));
		Host.Wait(Host.FrameTime);

		string sShown = Host.Show();
		Assert.Contains("screen GameOver", sShown);
		Assert.Contains("Game_Over_Title_Text: Victory", sShown);
		Assert.Null(CGameManager.mpGame);
		// A win saves storyComplete as 1.
		Assert.Equal(1, PlayerPrefs.GetInt("storyComplete"));

		Assert.True(Host.Press("GameOver/ConfirmButton"));
		Assert.Contains("screen MainMenu", Host.Show());

		// Saved: after a restart Skirmish opens its difficulty choice.
		GameStart.ToMainMenu(sPrefs);
		Assert.True(Host.Press("MainMenu/Skirmish_Button"));
		Assert.Contains("Title_Text: Skirmish", Host.Show());
	}

	[Fact]
	public void LosingTheLastRegionLosesTheGame()
	{
		CGameStory pGame = StartStory();
		CRegion[] pPair = PoliceNextToEnemy();
		foreach (CRegion pRegion in pGame.mlRegions)
		{
			if (pRegion != pPair[0] && pRegion.mpFaction.IsPlayer)
			{
				pRegion.SetNewFaction(pPair[1].mpFaction);
			}
		}
		// The police's last region gets one officer and corruption is set to 100, so that region
		// is lost at the next report.
		pPair[0].SetTroops(1);
		pGame.mnCorruption = 100;

		PlayOn(1, EGameState.GS_Event);
		Assert.Null(CGameManager.mpGame);
		string sShown = Host.Show();
		Assert.Contains("screen GameOver", sShown);
		Assert.Contains("Game_Over_Title_Text: Defeat", sShown);
		// A loss leaves storyComplete at 0.
		Assert.Equal(0, PlayerPrefs.GetInt("storyComplete"));
		Assert.True(Host.Press("GameOver/ConfirmButton"));
		Assert.Contains("screen MainMenu", Host.Show());
	}

	[Fact]
	public void InGameOptionsQuitEndsTheGameAndANewOneStarts()
	{
		StartStory();
		Assert.True(Host.Press("Gameplay/MainMenu_Button"));
		Assert.NotNull(Host.Shown("InGameOptions"));

		// The slider value shows as 50 and sets the music volume at once. The prefs value is
		// checked after quitting.
		Host.Find("InGameOptions/Music_Slider/Volume_Slider").GetComponent<UISlider>().sliderValue = 0.5f;
		Assert.Contains("Music_Volume_Number: 50", Host.Show());
		Assert.Equal(0.5f, CSoundManager.MusicVolume);
		Assert.True(Host.Press("InGameOptions/HelpGuide_Button"));
		Assert.NotNull(Host.Shown("HelpGuide"));
		Assert.True(Host.Press("HelpGuide/Close_Button"));

		Assert.True(Host.Press("InGameOptions/QuitGame_Button"));
		Assert.NotNull(Host.Shown("Quit"));
		Assert.True(Host.Press("Quit/No_Button"));
		Assert.Null(Host.Shown("Quit"));
		Assert.NotNull(Host.Shown("InGameOptions"));
		Assert.NotNull(CGameManager.mpGame);

		Assert.True(Host.Press("InGameOptions/QuitGame_Button"));
		Assert.True(Host.Press("Quit/Yes_Button"));
		Assert.Null(CGameManager.mpGame);
		Assert.Contains("screen MainMenu", Host.Show());
		Assert.DoesNotContain("screen Gameplay", Host.Show());
		Assert.Equal(0.5f, PlayerPrefs.GetFloat("volumeMusic"));

		Assert.True(Host.Press("MainMenu/Story_Button"));
		Assert.True(Host.Press("MainMenu/No_Button"));
		Assert.True(Host.Press("Difficulty/Normal_Button"));
		Host.Wait(2.0f);
		Assert.Equal(EGameState.GS_Event, Game.meGameState);
		// Normal starts with 5000 cash, against 6000 on Easy.
		Assert.Equal(5000, Game.FactionCash);
		// The quit game's map is gone: only the new one's regions are in the scene.
		Assert.Equal(Game.mlRegions.Count, UnityEngine.Object.FindObjectsOfType(typeof(CRegion)).Length);
	}

	[Fact]
	public void AClickOnARegionNotConnectedSelectsNothing()
	{
		CGameStory pGame = StartStory();
		ToAttackPhase();
		CRegion pOwn = PoliceNextToEnemy()[0];
		// pFar is an enemy region that does not touch pOwn.
		CRegion pFar = pGame.mlRegions.Find(delegate(CRegion r) { return !r.mpFaction.IsPlayer && !pOwn.mpConnectedRegions.Contains(r); });

		Assert.True(Host.Press(pOwn.name));
		Assert.Same(pOwn, pGame.AttackRegion);
		Assert.True(Host.Press(pFar.name));
		// The press clears both the attacking and the defending choice, and no attack overlay
		// opens.
		Assert.Null(pGame.AttackRegion);
		Assert.Null(pGame.DefendRegion);
		Assert.Null(Host.Shown("Attack"));
		Assert.Equal(EGameState.GS_Target, pGame.meGameState);
	}
}
