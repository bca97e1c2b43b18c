// Skirmish from the main menu to its end, driven through the host as a player would.
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class SkirmishTests
{
	/// <summary>
	/// A start with storyComplete saved, past the splash; a fixed seed after the start.
	/// </summary>
	static void ToUnlockedMenu()
	{
		// Each call gets a new prefs file, and storyComplete is written before the menu is
		// reached. The Skirmish button's unlocked behaviour relies on this saved value.
		string sPrefs = GameStart.NewPrefsFile();
		PlayerPrefs.FilePath = sPrefs;
		PlayerPrefs.SetInt("storyComplete", 1);
		GameStart.ToMainMenu(sPrefs);
		// The seed is fixed only after the start, so the random draws made from the menu onward
		// repeat from run to run.
		UnityEngine.Random.seed = 7;
	}

	/// <summary>
	/// An Easy skirmish: police, Red, Green and Yellow in play, Orange and Purple left out.
	/// </summary>
	static CGameSkirmish StartSkirmish()
	{
		ToUnlockedMenu();
		Assert.True(Host.Press("MainMenu/Skirmish_Button"));
		Assert.True(Host.Press("Difficulty/Easy_Button"));
		// The difficulty press is expected to create the game at once. The cast throws if the
		// current game is not a skirmish.
		return (CGameSkirmish)CGameManager.mpGame;
	}

	static void WaitFor(Func<bool> pDone, float fMaxSeconds)
	{
		// The condition is checked before each wait, so a condition that is already true returns
		// without waiting. Time advances one Host.FrameTime per pass, and the assert fails once
		// fMaxSeconds of simulated time is reached.
		for (float fTime = 0.0f; !pDone(); fTime += Host.FrameTime)
		{
			Assert.True(fTime < fMaxSeconds, "timed out");
			Host.Wait(Host.FrameTime);
		}
	}

	/// <summary>
	/// The factions whose turns come up, in order, until the police's turn.
	/// </summary>
	static List<EFaction> TurnsUntilPolice(CGame pGame, float fMaxSeconds = 300.0f)
	{
		List<EFaction> lTurns = new List<EFaction>();
		// A faction is recorded only when it differs from the last entry, so a turn seen over many
		// frames is noted once. For example, frames showing Red, Red, Green, Police give Red,
		// Green, Police. If the police are already current on the first check, the list is just
		// Police.
		WaitFor(delegate
		{
			// The game ending or being replaced also stops the wait, so a game that is over is not
			// read further. The list then ends at the last faction seen.
			if (CGameManager.mpGame != pGame)
			{
				return true;
			}
			EFaction eFaction = pGame.CurrentFaction.meFaction;
			if (lTurns.Count == 0 || lTurns[lTurns.Count - 1] != eFaction)
			{
				lTurns.Add(eFaction);
			}
			return eFaction == EFaction.F_Police;
		}, fMaxSeconds);
		return lTurns;
	}

	/// <summary>
	/// Hands a region to a faction through the game's public fields (test set-up only).
	/// </summary>
	static void Hand(CRegion pRegion, CFaction pFaction)
	{
		// Both sides of ownership are kept in step. Setting mpFaction alone would leave the region
		// in two factions' region lists.
		pRegion.mpFaction.mlFactionRegions.Remove(pRegion);
		pRegion.mpFaction = pFaction;
		pFaction.mlFactionRegions.Add(pRegion);
	}

	/// <summary>
	/// The police turn with no actions: past the report and any event, then both phases ended.
	/// Returns what the support phase showed.
	/// </summary>
	static string PassPoliceTurn(CGameSkirmish pGame)
	{
		Host.Wait(2.0f);
		// The report and the event may or may not be on screen, so each is closed only when it is
		// shown.
		if (Host.Shown("Budget") != null)
		{
			Assert.True(Host.Press("Budget/EndPhaseButton"));
		}
		// The screen is captured after the report closes but before the event does, so the
		// returned text includes the event panel if one came up.
		string sShown = Host.Show();
		if (Host.Shown("Event") != null)
		{
			Assert.True(Host.Press("Event/EndPhaseButton"));
		}
		// Each end-phase press moves one phase on: budget, then target, with a wait for the attack
		// phase to open.
		Assert.Equal(EGameState.GS_Budget, pGame.meGameState);
		Assert.True(Host.Press("GameplaySkirmish/EndPhaseButton"));
		Host.Wait(2.0f);
		Assert.Equal(EGameState.GS_Target, pGame.meGameState);
		Assert.True(Host.Press("GameplaySkirmish/EndPhaseButton"));
		return sShown;
	}

	/// <summary>
	/// Into the attack phase of turn 1, past its event.
	/// </summary>
	static void ToAttackPhase(CGameSkirmish pGame)
	{
		Host.Wait(2.0f);
		// In a skirmish, turn 1 always opens with an event, so its button is pressed without
		// checking.
		Assert.True(Host.Press("Event/EndPhaseButton"));
		Assert.True(Host.Press("GameplaySkirmish/EndPhaseButton"));
		Host.Wait(2.0f);
		Assert.Equal(EGameState.GS_Target, pGame.meGameState);
	}

	/// <summary>
	/// A player attack whose battle is skipped to its result.
	/// </summary>
	static void AttackSkipped(CRegion pAttack, CRegion pDefend)
	{
		// The attacker is pressed first and the target second, which opens the attack overlay. The
		// skip press ends the battle without its animation, and half a second passes before the
		// caller reads the result.
		Assert.True(Host.Press(pAttack.name));
		Assert.True(Host.Press(pDefend.name));
		Assert.True(Host.Press("Attack/Attack_Button"));
		Assert.True(Host.Press("Battle/SkipBattleButton"));
		Host.Wait(0.5f);
	}

	static int MissionIcons(CGame pGame)
	{
		int nIcons = 0;
		foreach (CRegion pRegion in pGame.mlRegions)
		{
			Transform pTroop = pRegion.mpTroop.transform;
			for (int i = 0; i < pTroop.childCount; i++)
			{
				// Only children named MissionIcon(Clone) are counted, summed over every region's
				// troop object. Turn 1 is expected to show exactly one, and none once the next
				// round starts.
				nIcons += pTroop.GetChild(i).name == "MissionIcon(Clone)" ? 1 : 0;
			}
		}
		return nIcons;
	}

	static CRegion EnemyNeighbour(CRegion pRegion)
	{
		// Returns the first connected region held by another faction, or null when every neighbour
		// has the same owner.
		return pRegion.mpConnectedRegions.Find(n => n.mpFaction != pRegion.mpFaction);
	}

	[Theory]
	[InlineData("Easy_Button", EStoryDifficulty.SD_Easy)]
	[InlineData("Normal_Button", EStoryDifficulty.SD_Medium)]
	[InlineData("Hard_Button", EStoryDifficulty.SD_Hard)]
	public void StoryCompleteUnlocksSkirmishWhoseDifficultySetsTheStartingCash(string sButton, EStoryDifficulty eDifficulty)
	{
		ToUnlockedMenu();
		Assert.True(Host.Press("MainMenu/Skirmish_Button"));
		// With storyComplete saved, the Skirmish button opens the difficulty overlay under the
		// skirmish title.
		Assert.Contains("Title_Text: " + CLocalisationManager.GetText("Difficulty_Skirmish"), Host.Show());

		Assert.True(Host.Press("Difficulty/" + sButton));
		string sShown = Host.Show();
		Assert.IsType<CGameSkirmish>(CGameManager.mpGame);
		Assert.Contains("screen GameplaySkirmish", sShown);
		Assert.DoesNotContain("overlay Difficulty", sShown);
		// Each row reads its own entry, for example Difficulties[(int)SD_Easy]. A StartingCash of
		// 6000 would show as "UI_Budget_Text: 6000K".
		Assert.Contains("UI_Budget_Text: " + CStatsManager.Stats.Difficulties[(int)eDifficulty].StartingCash + "K", sShown);
	}

	[Fact]
	public void AWholeTurnRunsFromTheEventThroughBudgetAndBattleToTheCartelsAndTheNextRound()
	{
		CGameSkirmish pGame = StartSkirmish();
		CFaction pPolice = pGame.CurrentFaction;
		GameStats pStats = CStatsManager.Stats;

		// Support phase: turn 1 always opens with its scripted event.
		Host.Wait(2.0f);
		Assert.Contains("Event_Title_Text: " + CStatsManager.ScriptedEvents[3].EventName, Host.Show());
		// Turn 1's event title must match one fixed scripted event, and exactly one mission icon
		// must be on the map.
		Assert.Equal(1, MissionIcons(pGame));
		Assert.True(Host.Press("Event/EndPhaseButton"));
		Assert.Contains("overlay Action", Host.Show());
		// nCash is carried through the actions below. Each assert subtracts the action's cost in
		// place, so every step checks only its own charge.
		int nCash = pGame.FactionCash;

		CRegion pHire = pPolice.mlFactionRegions[0];
		int nHireTroops = pHire.mnTroops;
		Host.Press("Action/Hire_Officer_Button");
		Host.Press(pHire.name);
		Host.Press("Deploy/Plus_Button");
		Host.Press("Deploy/Confirm_Button");
		// One Plus press hires one officer at one HireCost.
		Assert.Equal(nHireTroops + 1, pHire.mnTroops);
		Assert.Equal(nCash -= pStats.HireCost, pGame.FactionCash);

		// The source needs more than one officer so that one still stays behind after a move. It
		// also needs a police neighbour to receive the officer.
		CRegion pFrom = pPolice.mlFactionRegions.Find(r => r.mnTroops > 1 && r.mpConnectedRegions.Exists(n => n.mpFaction == pPolice));
		CRegion pTo = pFrom.mpConnectedRegions.Find(n => n.mpFaction == pPolice);
		int nFromTroops = pFrom.mnTroops;
		int nToTroops = pTo.mnTroops;
		Host.Press("Action/Redeploy_Button");
		Host.Press(pFrom.name);
		Host.Press(pTo.name);
		Host.Press("Deploy/Plus_Button");
		Host.Press("Deploy/Confirm_Button");
		Assert.Equal(nFromTroops - 1, pFrom.mnTroops);
		Assert.Equal(nToTroops + 1, pTo.mnTroops);
		Assert.Equal(nCash -= pStats.RedeployCost, pGame.FactionCash);

		int nCorruption = pGame.mnCorruption;
		Host.Press("Action/Internal_Affairs_Button");
		Host.Press("Deploy/Plus_Button");
		Host.Press("Deploy/Confirm_Button");
		// One Plus press lowers corruption by AffairsCorruption and costs AffairsCost.
		Assert.Equal(nCorruption - pStats.AffairsCorruption, pGame.mnCorruption);
		Assert.Equal(nCash -= pStats.AffairsCost, pGame.FactionCash);

		// Intel needs a region that is still under fog. The first fogged one is taken, and its fog
		// must be gone afterwards.
		CRegion pFogged = pGame.mlRegions.Find(r => r.RegionFOW);
		Host.Press("Action/Intel_Button");
		Host.Press(pFogged.name);
		Host.Press("Confirm/Confirm_Button");
		Assert.False(pFogged.RegionFOW);
		Assert.Equal(nCash -= pStats.IntelCost, pGame.FactionCash);

		// Attack phase: the strongest police region against its weakest enemy neighbour.
		Assert.True(Host.Press("GameplaySkirmish/EndPhaseButton"));
		Host.Wait(2.0f);
		Assert.Equal(EGameState.GS_Target, pGame.meGameState);
		CRegion pAttack = null;
		foreach (CRegion pRegion in pPolice.mlFactionRegions)
		{
			// Among police regions with any enemy neighbour, this keeps the one with the most
			// officers. The comparison is strict, so a tie keeps the earlier region.
			if (pRegion.mpConnectedRegions.Exists(n => n.mpFaction != pPolice) && (pAttack == null || pRegion.mnTroops > pAttack.mnTroops))
			{
				pAttack = pRegion;
			}
		}
		CRegion pDefend = pAttack.mpConnectedRegions.Find(n => n.mpFaction != pPolice);
		int nTroopsBefore = pAttack.mnTroops + pDefend.mnTroops;
		Host.Press(pAttack.name);
		Host.Press(pDefend.name);
		Assert.True(Host.Press("Attack/Attack_Button"));
		Assert.Contains("overlay Battle", Host.Show());
		WaitFor(() => pGame.BattleHandler.BattleState == CBattleHandler.EBattleState.EBattleEnd, 60.0f);
		Assert.True(Host.Press("Battle/ConfirmBattleButton"));
		Host.Wait(0.1f);
		// A battle only removes troops, so the pair's total must fall whatever the outcome.
		Assert.True(pAttack.mnTroops + pDefend.mnTroops < nTroopsBefore);
		// If the police won, the game waits in the deploy step for the move into the taken region.
		// Confirming that move returns the game to targeting.
		if (pDefend.mpFaction == pPolice)
		{
			Assert.Equal(EGameState.GS_Deploy, pGame.meGameState);
			Assert.True(Host.Press("Deploy/Confirm_Button"));
		}
		Assert.Equal(EGameState.GS_Target, pGame.meGameState);

		// The cartels take their turns in order under the cartel banner; the next round clears the
		// mission icons and opens with the budget report.
		Assert.True(Host.Press("GameplaySkirmish/EndPhaseButton"));
		// F_None's emblem is the banner shown while the cartels play.
		Assert.Contains("Phase_Emblem_Sprite: sprite " + CStatsManager.GetEmblemFromFaction(EFaction.F_None), Host.Show());
		// On Easy, Orange and Purple are out, so the cartels play in the order Red, Green, Yellow,
		// and then the police come back.
		Assert.Equal(new[] { EFaction.F_CartelRed, EFaction.F_CartelGreen, EFaction.F_CartelYellow, EFaction.F_Police }, TurnsUntilPolice(pGame));
		Assert.Equal(0, MissionIcons(pGame));
		Host.Wait(2.0f);
		Assert.Contains("overlay Budget", Host.Show());
	}

	[Fact]
	public void SkirmishEventsLeaveElectionRelatedOnesOutAndNoElectionIsHeld()
	{
		CGameSkirmish pGame = StartSkirmish();
		// An event every turn, and only election-related ones are due: none may be drawn.
		CStatsManager.Stats.EventChance = 100;
		foreach (GameEvent[] pEvents in new[] { CStatsManager.Events, CStatsManager.PreElectionEvents, CStatsManager.PostElectionEvents })
		{
			foreach (GameEvent pEvent in pEvents)
			{
				if (!pEvent.ElectionRelated)
				{
					// Every event that is not election-related is pushed to turn 1000, so only
					// election-related ones are ever due. Together with a chance of 100, any event
					// overlay that showed would have to be one of those.
					pEvent.EventTurn = 1000;
				}
			}
		}

		PassPoliceTurn(pGame);
		// Turns 2 to 5 take in the election turns of the story.
		for (int nTurn = 2; nTurn <= CStatsManager.Stats.ElectionTurns; nTurn++)
		{
			// [^1] is the last entry of the list, meaning the police's turn has come back.
			Assert.Equal(EFaction.F_Police, TurnsUntilPolice(pGame)[^1]);
			string sShown = PassPoliceTurn(pGame);
			// sShown is the text PassPoliceTurn captured before it closed any event.
			Assert.DoesNotContain("overlay Event", sShown);
			Assert.DoesNotContain("overlay Election", sShown);
		}
	}

	[Fact]
	public void ABeatenCartelLeavesTheTurnOrder()
	{
		CGameSkirmish pGame = StartSkirmish();
		CFaction pPolice = pGame.CurrentFaction;
		// Every other region of the chosen cartel goes to the police, so taking pLast leaves that
		// cartel with nothing.
		CRegion pAttack = pPolice.mlFactionRegions.Find(r => EnemyNeighbour(r) != null);
		CRegion pLast = EnemyNeighbour(pAttack);
		CFaction pBeaten = pLast.mpFaction;
		foreach (CRegion pRegion in pBeaten.mlFactionRegions.ToArray())
		{
			if (pRegion != pLast)
			{
				Hand(pRegion, pPolice);
			}
		}
		// 30 against 1 is set so that the skipped battle goes to the police.
		pAttack.mnTroops = 30;
		pLast.mnTroops = 1;

		ToAttackPhase(pGame);
		AttackSkipped(pAttack, pLast);
		Assert.Same(pPolice, pLast.mpFaction);
		Assert.Equal(EGameState.GS_Deploy, pGame.meGameState);
		Assert.True(Host.Press("Deploy/Confirm_Button"));
		Assert.True(Host.Press("GameplaySkirmish/EndPhaseButton"));

		List<EFaction> lExpected = new List<EFaction> { EFaction.F_CartelRed, EFaction.F_CartelGreen, EFaction.F_CartelYellow, EFaction.F_Police };
		// The beaten cartel is taken out of the usual order. For example, if Red is beaten, the
		// order becomes Green, Yellow, Police.
		lExpected.Remove(pBeaten.meFaction);
		Assert.Equal(lExpected, TurnsUntilPolice(pGame));
	}

	[Fact]
	public void ACartelBeatingAnEarlierCartelLeavesEveryOtherCartelItsTurn()
	{
		CGameSkirmish pGame = StartSkirmish();
		PassPoliceTurn(pGame);
		// Red plays first, so once Green is current, Red's turn for this round is over.
		WaitFor(() => pGame.CurrentFaction.meFaction == EFaction.F_CartelGreen, 60.0f);

		// Green, after its hires: Red is down to one lone officer, and it is all Green can attack.
		CFaction pGreen = pGame.CurrentFaction;
		// pLast is a Red region that touches Green. Red's other regions go to Green, so pLast is
		// Red's last region.
		CRegion pLast = pGame.mlRegions.Find(r => r.mpFaction.meFaction == EFaction.F_CartelRed && r.mpConnectedRegions.Exists(n => n.mpFaction == pGreen));
		foreach (CRegion pRegion in pLast.mpFaction.mlFactionRegions.ToArray())
		{
			if (pRegion != pLast)
			{
				Hand(pRegion, pGreen);
			}
		}
		foreach (CRegion pRegion in pGame.mlRegions)
		{
			if (pRegion.mpFaction != pGreen && pRegion.mpConnectedRegions.Exists(n => n.mpFaction == pGreen))
			{
				// Every non-Green region that touches Green gets 100 officers, except pLast, which
				// gets 1.
				pRegion.mnTroops = pRegion == pLast ? 1 : 100;
			}
		}
		// One Green neighbour of pLast is given 30 officers to attack with.
		pLast.mpConnectedRegions.Find(n => n.mpFaction == pGreen).mnTroops = 30;

		WaitFor(() => pGame.CurrentFaction != pGreen, 60.0f);
		Assert.Same(pGreen, pLast.mpFaction);
		// Red had already played this round before losing its last region, so the list starts
		// after Green. Yellow must still get its turn before the police.
		Assert.Equal(new[] { EFaction.F_CartelYellow, EFaction.F_Police }, TurnsUntilPolice(pGame));
	}

	[Fact]
	public void ACartelWhoseLastRegionAnEventEmptiesLeavesTheTurnOrderAndEventsGoOn()
	{
		CGameSkirmish pGame = StartSkirmish();
		CFaction pPolice = pGame.CurrentFaction;
		// From turn 3 an ambush every turn: a random cartel loses a troop in a random region.
		CStatsManager.Stats.EventChance = 100;
		foreach (GameEvent[] pEvents in new[] { CStatsManager.Events, CStatsManager.PreElectionEvents, CStatsManager.PostElectionEvents })
		{
			foreach (GameEvent pEvent in pEvents)
			{
				// Only Ambush stays due, from turn 3 on. Every other event is pushed to turn 1000.
				pEvent.EventTurn = pEvent.EventName == "Ambush" ? 3 : 1000;
			}
		}
		// Two full rounds bring the game to the police's turn 3, before its report.
		PassPoliceTurn(pGame);
		TurnsUntilPolice(pGame);
		PassPoliceTurn(pGame);
		TurnsUntilPolice(pGame);

		// Before the turn-3 report: each cartel keeps one region with a lone officer.
		List<CFaction> lCartels = new List<CFaction>();
		// Walks the map once. The first region met of each cartel stays with a single officer, and
		// every later one goes to the police.
		foreach (CRegion pRegion in pGame.mlRegions)
		{
			if (pRegion.mpFaction == pPolice)
			{
				continue;
			}
			if (lCartels.Contains(pRegion.mpFaction))
			{
				Hand(pRegion, pPolice);
			}
			else
			{
				lCartels.Add(pRegion.mpFaction);
				pRegion.mnTroops = 1;
			}
		}
		// Corruption is set to 0 so that the police's own regions play no part in the turn.
		pGame.mnCorruption = 0;

		Assert.Contains("Event_Title_Text: Ambush", PassPoliceTurn(pGame));
		// With every cartel down to one officer in one region, the ambush's single loss empties
		// whichever cartel it hits.
		CFaction pEmptied = lCartels.Find(f => f.mlFactionRegions.Count == 0);
		Assert.DoesNotContain(pEmptied.meFaction, TurnsUntilPolice(pGame));
		// On the next turn an Ambush still comes up, and the police's turn still comes round after
		// it.
		Assert.Contains("Event_Title_Text: Ambush", PassPoliceTurn(pGame));
		Assert.Equal(EFaction.F_Police, TurnsUntilPolice(pGame)[^1]);
	}

	[Fact]
	public void ARegionLostToCorruptionBringsADeactivatedCartelIntoTheTurnOrder()
	{
		CGameSkirmish pGame = StartSkirmish();
		CFaction pPolice = pGame.CurrentFaction;
		PassPoliceTurn(pGame);
		List<EFaction> lTurns = TurnsUntilPolice(pGame);

		// Before the turn-2 report: one officer alone in a region that fires every officer, the
		// other regions too strong to empty.
		foreach (CRegion pRegion in pPolice.mlFactionRegions)
		{
			// Every police region gets 5 officers, and then only the first is dropped to 1, so it
			// is the only one that can be emptied.
			pRegion.mnTroops = 5;
		}
		CRegion pLost = pPolice.mlFactionRegions[0];
		pLost.mnTroops = 1;
		pLost.meBonusRegion = ERegionBonus.RB_Corruption;
		pLost.mnBonusAmount = 200;
		pGame.mnCorruption = 1;

		// The wait runs the turn-2 report, during which the region changes hands.
		Host.Wait(2.0f);
		// Easy leaves Orange and Purple out at the start; the newcomer is made too strong to lose
		// its region before its turn.
		EFaction eNew = pLost.mpFaction.meFaction;
		Assert.Contains(eNew, new[] { EFaction.F_CartelOrange, EFaction.F_CartelPurple });
		pLost.mnTroops = 30;
		PassPoliceTurn(pGame);
		// The newcomer plays last, after the cartels that were there.
		lTurns.Insert(lTurns.Count - 1, eNew);
		Assert.Equal(lTurns, TurnsUntilPolice(pGame));
	}

	[Fact]
	public void CorruptionGoesOnToTheRegionAfterOneItEmpties()
	{
		CGameSkirmish pGame = StartSkirmish();
		CFaction pPolice = pGame.CurrentFaction;
		PassPoliceTurn(pGame);
		TurnsUntilPolice(pGame);

		// Before the turn-2 report: every officer of the police's first two regions is sure to be
		// fired, one in the first and five in the next.
		CRegion pEmptied = pPolice.mlFactionRegions[0];
		CRegion pNext = pPolice.mlFactionRegions[1];
		pEmptied.mnTroops = 1;
		pNext.mnTroops = 5;
		foreach (CRegion pRegion in new[] { pEmptied, pNext })
		{
			pRegion.meBonusRegion = ERegionBonus.RB_Corruption;
			pRegion.mnBonusAmount = 200;
		}
		pGame.mnCorruption = 1;

		// The wait runs the report. Both regions must have left the police by the time it shows.
		Host.Wait(2.0f);
		Assert.NotNull(Host.Shown("Budget"));
		Assert.NotSame(pPolice, pEmptied.mpFaction);
		Assert.NotSame(pPolice, pNext.mpFaction);

		// The regions handed on lift no fog: the police still see only what they hold and its
		// neighbours.
		foreach (CRegion pRegion in pGame.mlRegions)
		{
			// A region counts as seen when the police hold it or one of its neighbours. Its fog
			// flag must be the opposite of that, for every region on the map.
			bool bSeen = pRegion.mpFaction == pPolice || pRegion.mpConnectedRegions.Exists(delegate(CRegion r) { return r.mpFaction == pPolice; });
			Assert.True(bSeen != pRegion.RegionFOW, pRegion.name);
		}
	}

	[Fact]
	public void HoldingEveryRegionWinsWithTheSkirmishTextAndConfirmGoesBackToTheMenu()
	{
		CGameSkirmish pGame = StartSkirmish();
		CFaction pPolice = pGame.CurrentFaction;
		CRegion pAttack = pPolice.mlFactionRegions.Find(r => EnemyNeighbour(r) != null);
		CRegion pLast = EnemyNeighbour(pAttack);
		// Every region except pLast ends up with the police, so winning that one battle leaves no
		// enemy region at all.
		foreach (CRegion pRegion in pGame.mlRegions)
		{
			if (pRegion != pLast && pRegion.mpFaction != pPolice)
			{
				Hand(pRegion, pPolice);
			}
		}
		pAttack.mnTroops = 30;
		pLast.mnTroops = 1;

		ToAttackPhase(pGame);
		AttackSkipped(pAttack, pLast);
		string sShown = Host.Show();
		// A win clears the current game before the game-over screen shows.
		Assert.Null(CGameManager.mpGame);
		Assert.Contains("screen GameOver", sShown);
		Assert.Contains("Game_Over_Title_Text: " + CLocalisationManager.GetText("Win_Title"), sShown);
		Assert.Contains("Game_Over_Text: " + CLocalisationManager.GetText("Police_Win_Skirmish_Text"), sShown);

		Assert.True(Host.Press("GameOver/ConfirmButton"));
		Assert.Contains("screen MainMenu", Host.Show());
	}

	[Fact]
	public void LosingTheLastRegionToACartelLosesAndConfirmGoesBackToTheMenu()
	{
		CGameSkirmish pGame = StartSkirmish();
		CFaction pPolice = pGame.CurrentFaction;
		CRegion pLast = pPolice.mlFactionRegions.Find(r => EnemyNeighbour(r) != null);
		CFaction pCartel = EnemyNeighbour(pLast).mpFaction;
		// One cartel holds every other region; only the police's neighbours can attack, each strong
		// enough to win.
		foreach (CRegion pRegion in pGame.mlRegions)
		{
			if (pRegion != pLast && pRegion.mpFaction != pCartel)
			{
				Hand(pRegion, pCartel);
			}
			// The police's neighbours get 30 officers and every other region gets 1, so the
			// attacks come from strong regions.
			pRegion.mnTroops = pLast.mpConnectedRegions.Contains(pRegion) ? 30 : 1;
		}

		ToAttackPhase(pGame);
		// Ending the attack phase hands the turn to the cartel. The wait lasts until the game is
		// gone.
		Assert.True(Host.Press("GameplaySkirmish/EndPhaseButton"));
		WaitFor(() => CGameManager.mpGame == null, 60.0f);
		string sShown = Host.Show();
		Assert.Contains("screen GameOver", sShown);
		Assert.Contains("Game_Over_Title_Text: " + CLocalisationManager.GetText("Lose_Title"), sShown);
		Assert.Contains("Game_Over_Text: " + CLocalisationManager.GetText("Police_Lose_Text"), sShown);

		Assert.True(Host.Press("GameOver/ConfirmButton"));
		Assert.Contains("screen MainMenu", Host.Show());
	}

	[Fact]
	public void LosingTheLastRegionToCorruptionEndsOnTheLossWithoutTheReport()
	{
		CGameSkirmish pGame = StartSkirmish();
		CFaction pPolice = pGame.CurrentFaction;
		PassPoliceTurn(pGame);
		TurnsUntilPolice(pGame);

		// Before the turn-2 report: the police's one region, whose lone officer is sure to be fired.
		CRegion pLast = pPolice.mlFactionRegions[0];
		CFaction pCartel = EnemyNeighbour(pLast).mpFaction;
		// All police regions except pLast go to the neighbouring cartel, so pLast is the police's
		// only region.
		foreach (CRegion pRegion in pPolice.mlFactionRegions.ToArray())
		{
			if (pRegion != pLast)
			{
				Hand(pRegion, pCartel);
			}
		}
		pLast.mnTroops = 1;
		pLast.meBonusRegion = ERegionBonus.RB_Corruption;
		pLast.mnBonusAmount = 200;
		pGame.mnCorruption = 1;

		Host.Wait(2.0f);
		string sShown = Host.Show();
		Assert.Null(CGameManager.mpGame);
		Assert.Contains("screen GameOver", sShown);
		Assert.Contains("Game_Over_Text: " + CLocalisationManager.GetText("Police_Lose_Text"), sShown);
		// No overlay of any kind shows, on either screen: the loss comes before the report opens.
		Assert.DoesNotContain("overlay", sShown);

		Assert.True(Host.Press("GameOver/ConfirmButton"));
		sShown = Host.Show();
		Assert.Contains("screen MainMenu", sShown);
		Assert.DoesNotContain("overlay", sShown);
	}

	[Fact]
	public void HiresStopAtTheCashLeftAndInternalAffairsAtNoCorruption()
	{
		CGameSkirmish pGame = StartSkirmish();
		CFaction pPolice = pGame.CurrentFaction;
		GameStats pStats = CStatsManager.Stats;
		Host.Wait(2.0f);
		Assert.True(Host.Press("Event/EndPhaseButton"));

		// This gives cash for one and a half hires. Two Plus presses ask for two hires, but only
		// one is made. For example, a HireCost of 500 gives 750 cash, one hire, and 250 left.
		pPolice.mnCash = pStats.HireCost * 3 / 2;
		CRegion pHire = pPolice.mlFactionRegions[0];
		int nTroops = pHire.mnTroops;
		Host.Press("Action/Hire_Officer_Button");
		Host.Press(pHire.name);
		Host.Press("Deploy/Plus_Button");
		Host.Press("Deploy/Plus_Button");
		Host.Press("Deploy/Confirm_Button");
		Assert.Equal(nTroops + 1, pHire.mnTroops);
		Assert.Equal(pStats.HireCost / 2, pGame.FactionCash);

		// There is cash for three steps, but only one step's worth of corruption. One step brings
		// corruption to 0, and two steps' cost stays in the cash.
		pPolice.mnCash = pStats.AffairsCost * 3;
		pGame.mnCorruption = pStats.AffairsCorruption;
		Host.Press("Action/Internal_Affairs_Button");
		Host.Press("Deploy/Plus_Button");
		Host.Press("Deploy/Plus_Button");
		Host.Press("Deploy/Confirm_Button");
		Assert.Equal(0, pGame.mnCorruption);
		Assert.Equal(pStats.AffairsCost * 2, pGame.FactionCash);
	}

	[Fact]
	public void AttacksCostTheSquareOfThoseMadeAndAreRefusedWithoutTheCash()
	{
		CGameSkirmish pGame = StartSkirmish();
		CFaction pPolice = pGame.CurrentFaction;
		// Each attack costs AttackCost times the square of the attacks already made this turn.
		// That gives 0, then 1, then 4 times AttackCost.
		int nCost = CStatsManager.Stats.AttackCost;
		CRegion pAttack = pPolice.mlFactionRegions.Find(r => EnemyNeighbour(r) != null);
		CRegion pDefend = EnemyNeighbour(pAttack);
		// Attacks that cannot win, so no reward comes in.
		pDefend.mnTroops = 60;
		ToAttackPhase(pGame);
		int nCash = pGame.FactionCash;

		// The attacker is set back to 2 before each attack, so every attack starts the same way.
		pAttack.mnTroops = 2;
		AttackSkipped(pAttack, pDefend);
		Assert.Equal(nCash, pGame.FactionCash);

		pAttack.mnTroops = 2;
		Host.Press(pAttack.name);
		Host.Press(pDefend.name);
		Assert.Contains("Attack_Cost_Text: $" + nCost + "K", Host.Show());
		Assert.True(Host.Press("Attack/Attack_Button"));
		Assert.Equal(nCash - nCost, pGame.FactionCash);
		Assert.True(Host.Press("Battle/SkipBattleButton"));
		Host.Wait(0.5f);

		pAttack.mnTroops = 2;
		// The cash is one short of four times AttackCost. The attack must be refused, and the game
		// must stay at its confirm step until it is cancelled.
		pPolice.mnCash = nCost * 4 - 1;
		Host.Press(pAttack.name);
		Host.Press(pDefend.name);
		Assert.Contains("Attack_Cost_Text: $" + nCost * 4 + "K", Host.Show());
		Assert.True(Host.Press("Attack/Attack_Button"));
		Assert.Equal(EGameState.GS_Confirm, pGame.meGameState);
		Assert.Equal(nCost * 4 - 1, pGame.FactionCash);
		Assert.True(Host.Press("Attack/Cancel_Button"));
		Assert.Equal(EGameState.GS_Target, pGame.meGameState);
	}
}
