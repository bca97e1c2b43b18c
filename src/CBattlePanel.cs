/*
 * Drives a battle screen: it finds its child objects by fixed hierarchy paths, builds one token
 * record for each of three attacker and two defender slots, fills the left and right info panels
 * from two regions, and then animates, fades, splatters and labels those tokens on request.
 * Initialise must run before SetupBattlePanel, because SetupBattlePanel fills the outcome record
 * that Initialise creates. AddTokens must have created the token trees before SetupBattlePanel
 * looks them up by name. AttachAnimationClipsToAllTokens must run before AnimateToken or
 * AnimateAllTokens, since it adds the clips those methods play. DeleteTokens destroys the token
 * trees, so the records in the token lists point at destroyed objects until SetupBattlePanel
 * rebuilds them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CBattlePanel : CGameScreen
{
	/// <summary>
	/// Outcome objects for a battle against the police; SetupBattlePanel looks up the root and the
	/// win/loss labels and sprites under "BattleOutcome".
	/// </summary>
	public class SPoliceBattleOutcome
	{
		public GameObject pAmountlossLabel;

		public GameObject pAmountWinLabel;

		public GameObject pLossTextLabel;

		public GameObject pPoliceDefeatSprite;

		public GameObject pPoliceVictorySprite;

		public GameObject pWinText;

		public GameObject pSelf;
	}

	/// <summary>
	/// Record for one token slot: pSelf is the inner "UnitToken…" object, while pAnimationObject is
	/// its slot parent, which carries the entry Animation and any fade tween.
	/// </summary>
	public class SUnitToken
	{
		public UISpriteAnimation pBloodAnimationSprite;

		public UISprite pTokenImage;

		public UILabel pAttackNumberText;

		public UILabel pBonusNumberText;

		public GameObject pSelf;

		public GameObject pAnimationObject;

		public Animation pTokenInAnimation;

		public string pClipName;

		/// <summary>
		/// Copied from the roll list in SetupBattlePanel, or 0 when the list has no entry for this
		/// slot.
		/// </summary>
		public int rollValue;

		public UISprite pAttackFactionColour;

		public UISprite pBarFactionColour;

		public UISprite pBonusFactionColour;

		/// <summary>
		/// Shows rollValue on the attack label; a positive bonus gets a "+" prefix, while zero or
		/// negative shows as is: 2 gives "+2", 0 gives "0", -1 gives "-1".
		/// </summary>
		public void AssignRollValue(int bonus = 0)
		{
			pAttackNumberText.text = rollValue.ToString();
			if (bonus > 0)
			{
				pBonusNumberText.text = "+" + bonus;
			}
			else
			{
				pBonusNumberText.text = bonus.ToString();
			}
		}
	}

	/// <summary>
	/// Called from OnButtonPress when the confirm button is hit.
	/// </summary>
	public delegate void OnConfirmBattleButtonPress();

	/// <summary>
	/// Labels and sprites of one side's info panel; kept as fields so SetupBattlePanel can fill
	/// them in place.
	/// </summary>
	private struct SInformation
	{
		public UISprite pFactionCharacterSprite;

		public UILabel pNumberBlockText;

		public UILabel pRegionNameText;

		public UISprite pRegionSprite;

		public UISprite pHeader;
	}

	/// <summary>
	/// May be null, in which case the confirm press only hides the button.
	/// </summary>
	public OnConfirmBattleButtonPress onConfirmBattleButtonPress;

	public GameObject mpMapStrip;

	public GameObject mpConfirmButton;

	public GameObject mpSkipBattleButton;

	public SPoliceBattleOutcome pPoliceBattleOutcome;

	/// <summary>
	/// Rebuilt by every SetupBattlePanel call with exactly three entries, indexed by slot.
	/// </summary>
	private List<SUnitToken> mlAttackTokens;

	/// <summary>
	/// Rebuilt by every SetupBattlePanel call with exactly two entries, indexed by slot.
	/// </summary>
	private List<SUnitToken> mlDefenceTokens;

	private SInformation pAttackInformation;

	private SInformation pDefenceInformation;

	private UILabel mpAttackBonusNumber;

	private UILabel mpDefenceBonusNumber;

	/// <summary>
	/// Returns the list instance itself, not a copy, so callers see rebuilds only by reading the
	/// property again.
	/// </summary>
	public List<SUnitToken> AttackTokens => mlAttackTokens;

	public List<SUnitToken> DefenceTokens => mlDefenceTokens;

	/// <summary>
	/// Looks up the skip button here so SetSkipBattleButtonState works before SetupBattlePanel has
	/// run.
	/// </summary>
	public override void Initialise()
	{
		pPoliceBattleOutcome = new SPoliceBattleOutcome();
		mpSkipBattleButton = base.transform.FindChild("Anchor - Bottom Right").FindChild("SkipBattleButton").gameObject;
	}

	public override void OnButtonPress()
	{
		// Casts a ray from the mouse through the UI camera; the name of the first collider hit
		// picks the action, and a miss or any other name does nothing.
		Ray ray = CUIManager.mpCamera.ScreenPointToRay(Input.mousePosition);
		if (!Physics.Raycast(ray, out var hitInfo, float.PositiveInfinity))
		{
			return;
		}
		switch (hitInfo.collider.gameObject.name)
		{
		case "ConfirmBattleButton":
		{
			// The callback runs first and the button is hidden afterwards, so a deactivated button
			// can no longer be hit by later raycasts.
			if (onConfirmBattleButtonPress != null)
			{
				onConfirmBattleButtonPress();
			}
			mpConfirmButton.SetActiveRecursively(state: false);
			break;
		}
		case "SkipBattleButton":
		{
			// Skipping is handed to the game's battle handler, then the skip button is hidden.
			CGameManager.mpGame.BattleHandler.OnSkipBattle();
			mpSkipBattleButton.SetActiveRecursively(state: false);
			break;
		}
		}
	}

	/// <summary>
	/// DestroyImmediate removes both token roots at once rather than at frame end, so an AddTokens
	/// call in the same frame cannot have FindChild return the old roots instead of the new ones.
	/// </summary>
	public void DeleteTokens()
	{
		GameObject pTokenRoot = base.transform.FindChild("Anchor - Center").FindChild("CombatPanel").FindChild("AttackingTokens")
			.gameObject;
		UnityEngine.Object.DestroyImmediate(pTokenRoot);
		pTokenRoot = base.transform.FindChild("Anchor - Center").FindChild("CombatPanel").FindChild("DefendingTokens")
			.gameObject;
		UnityEngine.Object.DestroyImmediate(pTokenRoot);
	}

	/// <summary>
	/// Instantiates both token prefabs under "CombatPanel". They are renamed to the plain names
	/// SetupBattlePanel searches for, since Instantiate gives clones a different name.
	/// </summary>
	public void AddTokens(bool hidden = false)
	{
		GameObject pCombatPanel = base.transform.FindChild("Anchor - Center").FindChild("CombatPanel").gameObject;
		GameObject pAttackingTokens = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Components/AttackingTokens"));
		pAttackingTokens.name = "AttackingTokens";
		pAttackingTokens.transform.parent = pCombatPanel.transform;
		// Setting transform.parent keeps the world transform, so local scale and position are
		// reset to sit the tokens in the panel's own space.
		pAttackingTokens.transform.localScale = Vector3.one;
		pAttackingTokens.transform.localPosition = Vector3.zero;
		GameObject pDefendingTokens = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Components/DefendingTokens"));
		pDefendingTokens.name = "DefendingTokens";
		pDefendingTokens.transform.parent = pCombatPanel.transform;
		pDefendingTokens.transform.localScale = Vector3.one;
		pDefendingTokens.transform.localPosition = Vector3.zero;
		// Hidden tokens are deactivated with their whole subtree.
		if (hidden)
		{
			pAttackingTokens.SetActiveRecursively(state: false);
			pDefendingTokens.SetActiveRecursively(state: false);
		}
	}

	/// <summary>
	/// Binds the panel to one battle: it sets the button states, builds token records from the
	/// prefab hierarchy, colours and labels both sides from their regions, computes the bonus
	/// labels and hides the police outcome.
	/// </summary>
	public void SetupBattlePanel(CRegion pAttackRegion, CRegion pDefenceRegion, List<int> plAttackRollValues, List<int> plDefenceRollValues, bool bTutorialActive = false)
	{
		// Fixed slot counts match prefab children Attacker01..Attacker03 and
		// Defender01..Defender02; extra roll values beyond these are ignored.
		ushort nAttackSlots = 3;
		ushort nDefenceSlots = 2;
		mpConfirmButton = base.transform.FindChild("Anchor - Bottom Right").FindChild("ConfirmBattleButton").gameObject;
		// The confirm button starts hidden; the skip button is shown unless a tutorial is active.
		mpConfirmButton.SetActiveRecursively(state: false);
		mpSkipBattleButton = base.transform.FindChild("Anchor - Bottom Right").FindChild("SkipBattleButton").gameObject;
		mpSkipBattleButton.SetActiveRecursively(state: true);
		if (bTutorialActive)
		{
			mpSkipBattleButton.SetActiveRecursively(state: false);
		}
		mpMapStrip = base.transform.FindChild("Anchor - Center").FindChild("Background").FindChild("Stripes")
			.gameObject;
		mpMapStrip.SetActiveRecursively(state: true);
		mlAttackTokens = new List<SUnitToken>();
		mlDefenceTokens = new List<SUnitToken>();
		for (ushort nSlot = 0; nSlot < nAttackSlots; nSlot++)
		{
			// Slot index 0 builds the name "Attacker01", so names are one-based while list indices
			// are zero-based.
			GameObject pTokenObject = base.transform.FindChild("Anchor - Center").FindChild("CombatPanel").FindChild("AttackingTokens")
				.FindChild("Attacker0" + (nSlot + 1))
				.FindChild("UnitTokenAttacker")
				.gameObject;
			SUnitToken pAttackToken = new SUnitToken();
			pAttackToken.pSelf = pTokenObject;
			pAttackToken.pBloodAnimationSprite = pTokenObject.transform.FindChild("Blood_Animation_Sprite").GetComponent<UISpriteAnimation>();
			// The blood sprite is activated but stopped, so it is ready for a later Play without
			// running now.
			pAttackToken.pBloodAnimationSprite.gameObject.active = true;
			pAttackToken.pBloodAnimationSprite.Stop();
			pAttackToken.pAttackFactionColour = pTokenObject.transform.FindChild("Attack_Faction_Colour").GetComponent<UISprite>();
			pAttackToken.pBarFactionColour = pTokenObject.transform.FindChild("Bar_Faction_Colour").GetComponent<UISprite>();
			pAttackToken.pBonusFactionColour = pTokenObject.transform.FindChild("Bonus_Faction_Colour").GetComponent<UISprite>();
			// All three coloured parts of the token take the attacking faction's normal colour.
			Color attackColour = pAttackRegion.mpFaction.mColourNormal;
			pAttackToken.pAttackFactionColour.color = attackColour;
			pAttackToken.pBarFactionColour.color = attackColour;
			pAttackToken.pBonusFactionColour.color = attackColour;
			pAttackToken.pTokenImage = pTokenObject.transform.FindChild("Image_Sprite").GetComponent<UISprite>();
			// Only the police faction gets the police unit sprite; every other faction uses the
			// cartel one.
			if (pAttackRegion.mpFaction.meFaction == EFaction.F_Police)
			{
				pAttackToken.pTokenImage.spriteName = "PoliceUnit";
			}
			else
			{
				pAttackToken.pTokenImage.spriteName = "CartelUnit";
			}
			pAttackToken.pTokenImage.MakePixelPerfect();
			pAttackToken.pAttackNumberText = pTokenObject.transform.FindChild("Attack_Number_Text").GetComponent<UILabel>();
			// Both labels start at "0"; real numbers arrive later through SetTokenDiceRollValue or
			// AssignRollValue.
			pAttackToken.pAttackNumberText.text = "0";
			pAttackToken.pBonusNumberText = pTokenObject.transform.FindChild("Bonus_Number_Text").GetComponent<UILabel>();
			pAttackToken.pBonusNumberText.text = "0";
			// Switches to the slot parent, which receives the Animation that AnimateToken later
			// plays.
			pTokenObject = base.transform.FindChild("Anchor - Center").FindChild("CombatPanel").FindChild("AttackingTokens")
				.FindChild("Attacker0" + (nSlot + 1))
				.gameObject;
			pAttackToken.pAnimationObject = pTokenObject;
			pAttackToken.pTokenInAnimation = pTokenObject.AddComponent<Animation>();
			// With playAutomatically off, nothing moves until AnimateToken is called.
			pAttackToken.pTokenInAnimation.playAutomatically = false;
			// A roll list shorter than the slot count leaves the remaining tokens at 0.
			if (nSlot >= plAttackRollValues.Count)
			{
				pAttackToken.rollValue = 0;
			}
			else
			{
				pAttackToken.rollValue = plAttackRollValues[nSlot];
			}
			mlAttackTokens.Add(pAttackToken);
		}
		// Same steps as the attacker loop, for the two defender slots, using the defending
		// region's faction.
		for (ushort nSlot = 0; nSlot < nDefenceSlots; nSlot++)
		{
			GameObject pTokenObject = base.transform.FindChild("Anchor - Center").FindChild("CombatPanel").FindChild("DefendingTokens")
				.FindChild("Defender0" + (nSlot + 1))
				.FindChild("UnitTokenDefender")
				.gameObject;
			SUnitToken pDefenceToken = new SUnitToken();
			pDefenceToken.pSelf = pTokenObject;
			pDefenceToken.pBloodAnimationSprite = pTokenObject.transform.FindChild("Blood_Animation_Sprite").GetComponent<UISpriteAnimation>();
			pDefenceToken.pBloodAnimationSprite.gameObject.active = true;
			pDefenceToken.pBloodAnimationSprite.Stop();
			pDefenceToken.pAttackFactionColour = pTokenObject.transform.FindChild("Attack_Faction_Colour").GetComponent<UISprite>();
			pDefenceToken.pBarFactionColour = pTokenObject.transform.FindChild("Bar_Faction_Colour").GetComponent<UISprite>();
			pDefenceToken.pBonusFactionColour = pTokenObject.transform.FindChild("Bonus_Faction_Colour").GetComponent<UISprite>();
			Color defenceColour = pDefenceRegion.mpFaction.mColourNormal;
			pDefenceToken.pAttackFactionColour.color = defenceColour;
			pDefenceToken.pBarFactionColour.color = defenceColour;
			pDefenceToken.pBonusFactionColour.color = defenceColour;
			pDefenceToken.pTokenImage = pTokenObject.transform.FindChild("Image_Sprite").GetComponent<UISprite>();
			if (pDefenceRegion.mpFaction.meFaction == EFaction.F_Police)
			{
				pDefenceToken.pTokenImage.spriteName = "PoliceUnit";
			}
			else
			{
				pDefenceToken.pTokenImage.spriteName = "CartelUnit";
			}
			pDefenceToken.pTokenImage.MakePixelPerfect();
			pDefenceToken.pAttackNumberText = pTokenObject.transform.FindChild("Attack_Number_Text").GetComponent<UILabel>();
			pDefenceToken.pAttackNumberText.text = "0";
			pDefenceToken.pBonusNumberText = pTokenObject.transform.FindChild("Bonus_Number_Text").GetComponent<UILabel>();
			pDefenceToken.pBonusNumberText.text = "0";
			pTokenObject = base.transform.FindChild("Anchor - Center").FindChild("CombatPanel").FindChild("DefendingTokens")
				.FindChild("Defender0" + (nSlot + 1))
				.gameObject;
			pDefenceToken.pAnimationObject = pTokenObject;
			pDefenceToken.pTokenInAnimation = pTokenObject.AddComponent<Animation>();
			pDefenceToken.pTokenInAnimation.playAutomatically = false;
			if (nSlot >= plDefenceRollValues.Count)
			{
				pDefenceToken.rollValue = 0;
			}
			else
			{
				pDefenceToken.rollValue = plDefenceRollValues[nSlot];
			}
			mlDefenceTokens.Add(pDefenceToken);
		}
		// Fills the left-hand attacker panel.
		GameObject pParent = base.transform.FindChild("Anchor - Left").FindChild("AttackerInfo").gameObject;
		pAttackInformation = default(SInformation);
		if (pAttackRegion.mpFaction.meFaction == EFaction.F_Police)
		{
			pAttackInformation.pFactionCharacterSprite = pParent.transform.FindChild("FactionCharacterSprite").GetComponent<UISprite>();
			pAttackInformation.pFactionCharacterSprite.spriteName = "FactionPoliceCharacter";
			pAttackInformation.pFactionCharacterSprite.MakePixelPerfect();
		}
		else
		{
			pAttackInformation.pFactionCharacterSprite = pParent.transform.FindChild("FactionCharacterSprite").GetComponent<UISprite>();
			pAttackInformation.pFactionCharacterSprite.spriteName = "FactionCartelCharacter";
			pAttackInformation.pFactionCharacterSprite.MakePixelPerfect();
		}
		pAttackInformation.pNumberBlockText = pParent.transform.FindChild("TroopNumber").GetComponent<UILabel>();
		// Shows one fewer than the region's troop count, padded to two digits: 5 troops gives
		// "04", 11 gives "10".
		pAttackInformation.pNumberBlockText.text = ((pAttackRegion.mnTroops - 1 >= 10) ? (pAttackRegion.mnTroops - 1).ToString() : ("0" + (pAttackRegion.mnTroops - 1)));
		pAttackInformation.pRegionSprite = base.transform.FindChild("Anchor - Left").FindChild("AttackerInfo").FindChild("FactionRegionSprite")
			.GetComponent<UISprite>();
		// Sprite name and colour are copied from the "Region-Colour" child of the region's own
		// panel.
		pAttackInformation.pRegionSprite.spriteName = pAttackRegion.mpRegionCPanel.transform.FindChild("Region-Colour").GetComponent<UISprite>().spriteName;
		pAttackInformation.pRegionSprite.color = pAttackRegion.mpRegionCPanel.transform.FindChild("Region-Colour").GetComponent<UISprite>().color;
		pAttackInformation.pRegionSprite.MakePixelPerfect();
		// Scales the sprite so its larger side reaches 20% of CameraPixelSize while keeping its
		// aspect ratio. With a size of 800 the target is 160, and a 320x80 sprite gives factors
		// 0.5 and 2; the smaller one, 0.5, yields 160x40.
		Vector3 localScale = pAttackInformation.pRegionSprite.transform.localScale;
		float fTargetSize = CUIManager.CameraPixelSize * 0.2f;
		float fFactor = fTargetSize / localScale.x;
		float fFactorY = fTargetSize / localScale.y;
		Debug.Log("Before Sprite x: " + localScale.x + " y: " + localScale.y);
		Debug.Log("Screen height: " + CUIManager.CameraPixelSize);
		Debug.Log("Target height: " + fTargetSize);
		Debug.Log("Factor: x: " + fFactor + " y: " + fFactorY);
		if (fFactorY < fFactor)
		{
			fFactor = fFactorY;
		}
		localScale *= fFactor;
		Debug.Log("After Sprite x: " + localScale.x + " y: " + localScale.y);
		pAttackInformation.pRegionSprite.gameObject.transform.localScale = localScale;
		pAttackInformation.pRegionNameText = pParent.transform.FindChild("RegionNameText").GetComponent<UILabel>();
		// The displayed region name is the region's GameObject name.
		pAttackInformation.pRegionNameText.text = pAttackRegion.gameObject.name;
		pAttackInformation.pHeader = base.transform.FindChild("Anchor - Left").FindChild("AttackerInfo").FindChild("Background")
			.FindChild("Header")
			.GetComponent<UISprite>();
		pAttackInformation.pHeader.color = pAttackRegion.mpRegionCPanel.transform.FindChild("Region-Colour").GetComponent<UISprite>().color;
		// Fills the right-hand defender panel the same way.
		pParent = base.transform.FindChild("Anchor - Right").FindChild("DefenderInfo").gameObject;
		pDefenceInformation = default(SInformation);
		if (pDefenceRegion.mpFaction.meFaction == EFaction.F_Police)
		{
			pDefenceInformation.pFactionCharacterSprite = pParent.transform.FindChild("FactionCharacterSprite").GetComponent<UISprite>();
			pDefenceInformation.pFactionCharacterSprite.spriteName = "FactionPoliceCharacter";
			pDefenceInformation.pFactionCharacterSprite.MakePixelPerfect();
		}
		else
		{
			pDefenceInformation.pFactionCharacterSprite = pParent.transform.FindChild("FactionCharacterSprite").GetComponent<UISprite>();
			pDefenceInformation.pFactionCharacterSprite.spriteName = "FactionCartelCharacter";
			pDefenceInformation.pFactionCharacterSprite.MakePixelPerfect();
		}
		pDefenceInformation.pNumberBlockText = pParent.transform.FindChild("TroopNumber").GetComponent<UILabel>();
		// Unlike the attacker, the defender shows its full troop count: 7 gives "07".
		pDefenceInformation.pNumberBlockText.text = ((pDefenceRegion.mnTroops >= 10) ? pDefenceRegion.mnTroops.ToString() : ("0" + pDefenceRegion.mnTroops));
		pDefenceInformation.pRegionSprite = base.transform.FindChild("Anchor - Right").FindChild("DefenderInfo").FindChild("FactionRegionSprite")
			.GetComponent<UISprite>();
		pDefenceInformation.pRegionSprite.spriteName = pDefenceRegion.mpRegionCPanel.transform.FindChild("Region-Colour").GetComponent<UISprite>().spriteName;
		pDefenceInformation.pRegionSprite.color = pDefenceRegion.mpRegionCPanel.transform.FindChild("Region-Colour").GetComponent<UISprite>().color;
		pDefenceInformation.pRegionSprite.MakePixelPerfect();
		// Same fit-to-20% scaling as for the attacker sprite, without the debug logging.
		localScale = pDefenceInformation.pRegionSprite.transform.localScale;
		fTargetSize = CUIManager.CameraPixelSize * 0.2f;
		fFactor = fTargetSize / localScale.x;
		fFactorY = fTargetSize / localScale.y;
		if (fFactorY < fFactor)
		{
			fFactor = fFactorY;
		}
		localScale *= fFactor;
		pDefenceInformation.pRegionSprite.gameObject.transform.localScale = localScale;
		pDefenceInformation.pRegionNameText = pParent.transform.FindChild("RegionNameText").GetComponent<UILabel>();
		pDefenceInformation.pRegionNameText.text = pDefenceRegion.gameObject.name;
		pDefenceInformation.pHeader = base.transform.FindChild("Anchor - Right").FindChild("DefenderInfo").FindChild("Background")
			.FindChild("Header")
			.GetComponent<UISprite>();
		pDefenceInformation.pHeader.color = pDefenceRegion.mpRegionCPanel.transform.FindChild("Region-Colour").GetComponent<UISprite>().color;
		mpAttackBonusNumber = base.transform.FindChild("Anchor - Left").FindChild("AttackerInfo").FindChild("Bonus")
			.FindChild("BonusNumber")
			.GetComponent<UILabel>();
		mpDefenceBonusNumber = base.transform.FindChild("Anchor - Right").FindChild("DefenderInfo").FindChild("Bonus")
			.FindChild("BonusNumber")
			.GetComponent<UILabel>();
		// A side's bonus is its faction's temporary value plus the region's bonus amount, counted
		// only when the region's bonus type matches the side. A temporary attack of 1 in an
		// attack-bonus region worth 2 gives 3.
		int nAttackBonus = pAttackRegion.mpFaction.mnTempAttack + ((pAttackRegion.meBonusRegion == ERegionBonus.RB_Attack) ? (int)pAttackRegion.mnBonusAmount : 0);
		int nDefenceBonus = pDefenceRegion.mpFaction.mnTempDefence + ((pDefenceRegion.meBonusRegion == ERegionBonus.RB_Defence) ? (int)pDefenceRegion.mnBonusAmount : 0);
		// Zero and positive bonuses get "+": 3 shows "+3", 0 shows "+0", -2 shows "-2".
		mpAttackBonusNumber.text = ((nAttackBonus >= 0) ? ("+" + nAttackBonus) : nAttackBonus.ToString());
		mpDefenceBonusNumber.text = ((nDefenceBonus >= 0) ? ("+" + nDefenceBonus) : nDefenceBonus.ToString());
		// Outcome parts are looked up by name, then the whole outcome tree is hidden until
		// ShowPoliceBattleOutcome.
		pParent = base.transform.FindChild("Anchor - Center").FindChild("BattleOutcome").gameObject;
		pPoliceBattleOutcome.pSelf = pParent;
		pPoliceBattleOutcome.pAmountlossLabel = pParent.transform.FindChild("AmountLoss_Label").gameObject;
		pPoliceBattleOutcome.pAmountWinLabel = pParent.transform.FindChild("AmountWin_Label").gameObject;
		pPoliceBattleOutcome.pPoliceDefeatSprite = pParent.transform.FindChild("PoliceDefeat_Sprite").gameObject;
		pPoliceBattleOutcome.pPoliceVictorySprite = pParent.transform.FindChild("PoliceVictory_Sprite").gameObject;
		pPoliceBattleOutcome.pSelf.SetActiveRecursively(state: false);
	}

	/// <summary>
	/// Makes the panel active, hides the map stripes, and shows either the victory sprite and win
	/// label or the defeat sprite and loss label, with pAmountText in the shown label. It only
	/// switches parts on, so the other result's parts stay as SetupBattlePanel or
	/// HidePoliceBattleOutcome left them.
	/// </summary>
	public void ShowPoliceBattleOutcome(bool bDidPoliceWin, string pAmountText = "")
	{
		base.transform.gameObject.active = true;
		mpMapStrip.SetActiveRecursively(state: false);
		if (bDidPoliceWin)
		{
			pPoliceBattleOutcome.pSelf.active = true;
			pPoliceBattleOutcome.pPoliceVictorySprite.active = true;
			pPoliceBattleOutcome.pAmountWinLabel.active = true;
			pPoliceBattleOutcome.pAmountWinLabel.GetComponent<UILabel>().text = pAmountText;
		}
		else
		{
			pPoliceBattleOutcome.pSelf.active = true;
			pPoliceBattleOutcome.pPoliceDefeatSprite.active = true;
			pPoliceBattleOutcome.pAmountlossLabel.active = true;
			pPoliceBattleOutcome.pAmountlossLabel.GetComponent<UILabel>().text = pAmountText;
		}
	}

	/// <summary>
	/// The panel root's own active flag is set to the opposite of state, while the skip button
	/// subtree is set to state itself.
	/// </summary>
	public void SetSkipBattleButtonState(bool state)
	{
		base.transform.gameObject.active = !state;
		mpSkipBattleButton.SetActiveRecursively(state);
	}

	/// <summary>
	/// Deactivates the outcome root and every part below it.
	/// </summary>
	public void HidePoliceBattleOutcome()
	{
		pPoliceBattleOutcome.pSelf.SetActiveRecursively(state: false);
	}

	/// <summary>
	/// Hides the token's blood sprite and adds a new TweenAlpha to the slot parent that takes alpha
	/// from 1 to 0 over fadeDuration, then calls onFinished. Any type other than EAttackToken reads
	/// the defence list.
	/// </summary>
	public void FadeToken(ETokenType tokenType, ushort nTokenID, float fadeDuration, UITweener.OnFinished onFinished)
	{
		TweenAlpha tweenAlpha;
		if (tokenType == ETokenType.EAttackToken)
		{
			tweenAlpha = AttackTokens[nTokenID].pAnimationObject.AddComponent<TweenAlpha>();
			AttackTokens[nTokenID].pBloodAnimationSprite.gameObject.active = false;
		}
		else
		{
			tweenAlpha = DefenceTokens[nTokenID].pAnimationObject.AddComponent<TweenAlpha>();
			DefenceTokens[nTokenID].pBloodAnimationSprite.gameObject.active = false;
		}
		// A linear 0-to-1 curve over EaseIn, played once; ignoring time scale lets the fade run
		// even while game time is scaled or paused.
		tweenAlpha.method = UITweener.Method.EaseIn;
		tweenAlpha.style = UITweener.Style.Once;
		Keyframe[] keys = new Keyframe[2]
		{
			new Keyframe(0f, 0f),
			new Keyframe(1f, 1f)
		};
		AnimationCurve animationCurve = new AnimationCurve(keys);
		tweenAlpha.animationCurve = animationCurve;
		tweenAlpha.ignoreTimeScale = true;
		tweenAlpha.delay = 0f;
		tweenAlpha.duration = fadeDuration;
		tweenAlpha.steeperCurves = false;
		tweenAlpha.tweenGroup = 0;
		tweenAlpha.from = 1f;
		tweenAlpha.to = 0f;
		tweenAlpha.onFinished = onFinished;
	}

	/// <summary>
	/// Only ids 0 and 1 do anything. The blood sprite is moved to local x = 55, played, and given
	/// the end callback, which replaces any earlier one; passing null clears it.
	/// </summary>
	public void PlayBloodSplatterAnimationOnDefenceToken(int nTokenID, UISpriteAnimation.OnAnimationEnd onAnimationEnd = null)
	{
		switch (nTokenID)
		{
		case 0:
		{
			SUnitToken pToken = mlDefenceTokens[0];
			pToken.pBloodAnimationSprite.transform.localPosition = new Vector3(55f, 0f, 0f);
			pToken.pBloodAnimationSprite.Play();
			pToken.pBloodAnimationSprite.onAnimationEnd = onAnimationEnd;
			break;
		}
		case 1:
		{
			SUnitToken pToken = mlDefenceTokens[1];
			pToken.pBloodAnimationSprite.transform.localPosition = new Vector3(55f, 0f, 0f);
			pToken.pBloodAnimationSprite.Play();
			pToken.pBloodAnimationSprite.onAnimationEnd = onAnimationEnd;
			break;
		}
		}
	}

	/// <summary>
	/// Ids 0 and 1 place the blood sprite at local x = -55 before playing. Id 2 plays it without
	/// moving it, so it keeps its current position. Other ids are ignored.
	/// </summary>
	public void PlayBloodSplatterAnimationOnAttackToken(int nTokenID, UISpriteAnimation.OnAnimationEnd onAnimationEnd = null)
	{
		switch (nTokenID)
		{
		case 0:
		{
			SUnitToken pToken = mlAttackTokens[0];
			pToken.pBloodAnimationSprite.transform.localPosition = new Vector3(-55f, 0f, 0f);
			pToken.pBloodAnimationSprite.Play();
			pToken.pBloodAnimationSprite.onAnimationEnd = onAnimationEnd;
			break;
		}
		case 1:
		{
			SUnitToken pToken = mlAttackTokens[1];
			pToken.pBloodAnimationSprite.transform.localPosition = new Vector3(-55f, 0f, 0f);
			pToken.pBloodAnimationSprite.Play();
			pToken.pBloodAnimationSprite.onAnimationEnd = onAnimationEnd;
			break;
		}
		case 2:
		{
			SUnitToken pToken = mlAttackTokens[2];
			pToken.pBloodAnimationSprite.Play();
			pToken.pBloodAnimationSprite.onAnimationEnd = onAnimationEnd;
			break;
		}
		}
	}

	/// <summary>
	/// Only touches the surplus slots from each given count to the end of the list. With three
	/// attack tokens and nNumberOfAttackTokens = 1, indices 1 and 2 are set and index 0 is left as
	/// is; a count at or above the list size changes nothing.
	/// </summary>
	public void SetTokensState(bool state, int nNumberOfAttackTokens, int nNumberOfDefenceTokens)
	{
		for (int i = nNumberOfAttackTokens; i < mlAttackTokens.Count; i++)
		{
			mlAttackTokens[i].pSelf.SetActiveRecursively(state);
		}
		for (int j = nNumberOfDefenceTokens; j < mlDefenceTokens.Count; j++)
		{
			mlDefenceTokens[j].pSelf.SetActiveRecursively(state);
		}
	}

	/// <summary>
	/// Updates only the label text; the record's rollValue field is not changed.
	/// </summary>
	public void SetTokenDiceRollValue(ETokenType tokenType, ushort nTokenID, ushort nRollValue)
	{
		switch (tokenType)
		{
		case ETokenType.EAttackToken:
			mlAttackTokens[nTokenID].pAttackNumberText.text = nRollValue.ToString();
			break;
		case ETokenType.EDefenceToken:
			mlDefenceTokens[nTokenID].pAttackNumberText.text = nRollValue.ToString();
			break;
		default:
			Debug.Log("Trying to set dice roll value for invalid token");
			break;
		}
	}

	/// <summary>
	/// Rewinding first restarts a clip that has already played. The clip name uses the one-based
	/// slot number, so slot 0 plays "AttackTokens_In1", as added by
	/// AttachAnimationClipsToAllTokens.
	/// </summary>
	public void AnimateToken(ETokenType tokenType, ushort nTokenID)
	{
		switch (tokenType)
		{
		case ETokenType.EAttackToken:
			mlAttackTokens[nTokenID].pTokenInAnimation.Rewind("AttackTokens_In" + (nTokenID + 1));
			mlAttackTokens[nTokenID].pTokenInAnimation.Play("AttackTokens_In" + (nTokenID + 1));
			break;
		case ETokenType.EDefenceToken:
			mlDefenceTokens[nTokenID].pTokenInAnimation.Rewind("DefenceTokens_In" + (nTokenID + 1));
			mlDefenceTokens[nTokenID].pTokenInAnimation.Play("DefenceTokens_In" + (nTokenID + 1));
			break;
		}
	}

	/// <summary>
	/// Plays the entry animation of every attacker, then every defender, in list order.
	/// </summary>
	public void AnimateAllTokens()
	{
		for (ushort nToken = 0; nToken < mlAttackTokens.Count; nToken++)
		{
			AnimateToken(ETokenType.EAttackToken, nToken);
		}
		for (ushort nToken = 0; nToken < mlDefenceTokens.Count; nToken++)
		{
			AnimateToken(ETokenType.EDefenceToken, nToken);
		}
	}

	/// <summary>
	/// Loads one clip per slot from Resources and registers it under the same one-based name
	/// AnimateToken plays: slot 0 gets "AttackTokens_In1". It also stores that name in pClipName.
	/// If the resource is not a clip, the "as" cast gives null.
	/// </summary>
	public void AttachAnimationClipsToAllTokens()
	{
		for (ushort nToken = 0; nToken < mlAttackTokens.Count; nToken++)
		{
			mlAttackTokens[nToken].pTokenInAnimation.AddClip(Resources.Load("Animations/Token Animations/AttackTokens_In" + (nToken + 1)) as AnimationClip, "AttackTokens_In" + (nToken + 1));
			mlAttackTokens[nToken].pClipName = "AttackTokens_In" + (nToken + 1);
		}
		for (ushort nToken = 0; nToken < mlDefenceTokens.Count; nToken++)
		{
			mlDefenceTokens[nToken].pTokenInAnimation.AddClip(Resources.Load("Animations/Token Animations/DefenceTokens_In" + (nToken + 1)) as AnimationClip, "DefenceTokens_In" + (nToken + 1));
			mlDefenceTokens[nToken].pClipName = "DefenceTokens_In" + (nToken + 1);
		}
	}
}
