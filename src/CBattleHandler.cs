using System;
using UnityEngine;
using System.Collections.Generic;

//---------- Create New Class: CBattleHandler ----------//
public class CBattleHandler
{
    //---------- Class Members ----------//
	/// <summary> Attacking region. </summary>
    private CRegion mpAttackRegion;
	/// <summary> Defending region. </summary>
	private CRegion mpDefenceRegion;
	/// <summary> Boolean if Battle was resolved. </summary>
    private bool mbBattleResolved;
	
	/// <summary> Battle Panel. </summary>
	private CBattlePanel pBattlePanel;
	
	/// <summary> The current state of the battle. </summary>
	private EBattleState meBattleState;
    /// <summary> Enum containing all battle states. </summary>
	public enum EBattleState
	{
		EBattleInitialSetup,
		EBattleTokensInAnimation,
		ERiskBattle,
		EResolvingBattle,
		ECartelTurn,
		ECartelEnd,		
		EBattleEnd,
	}
	
	/// <summary> Boolean if the player skipped battle. </summary>
	public bool mbBattleSkipped;
	/// <summary> Boolean if player skipping to results. </summary>
	private bool mbFastBattleAnimations;
	
    /// <summary> Tmp attacking troops. </summary>
	private int mnAttackTroops;
	/// <summary> Tmp defending troops. </summary>
	private int mnDefenceTroops;
	
	/// <summary> Attack bonus. </summary>
	private int mnAttackBonus;
	/// <summary> Defence bonus. </summary>
	private int mnDefenceBonus;
	
	/// <summary> Attack dice rolls list. </summary>
	private List<int> mlAttackRolls = new List<int>();
	/// <summary> Defence dice rolls list. </summary>
	private List<int> mlDefenceRolls = new List<int>();
	
	/// <summary> Battle outcome time display. </summary>
	private float mnBattleOutcomeTime = 2.5f;
	/// <summary> Reset time. </summary>
	public float mnTokenResetTime = 0.1f;
	
	/// <summary> Initial attack troops. </summary>
	private int mnInitialAttackTroops;
	
	/// <summary> Cartel battle timer. </summary>
	private float mnCartelBattleCounter;
	
	/// <summary> Boolean if battle is a tutorial battle. </summary>
	private bool mbTutorialBattle;
	/// <summary> Turn counter for tutorial battles. </summary>
	private UInt16 nTutorialBattleTurnCounter;
	
	// Battle ID
	private int BloodSpriteID;
	private ETokenType bloodTokenType;

	/// <summary>Total cash reward for battle.</summary>
	public int nRewardCash;

    public float mnCounter;

    //---------- Class Accessors ----------//
    public bool SkipBattle
    {
		get { return mbFastBattleAnimations; }
		set { mbFastBattleAnimations = value; }
    }
    public CBattlePanel BattlePanel
    {
        get { return pBattlePanel; }
    }
	public bool IsBattleResolved
    {
		get { return mbBattleResolved; }
		set { mbBattleResolved = value; }
    }
	/// <summary> Sets the battle state. </summary>
	///  <param name="value"> Battle state. </param>	
	public EBattleState BattleState
	{
		get { return meBattleState; }
		set
		{
			meBattleState = value;
		}
	}

	//---------- CBattleHandler Constructor ----------//
	public CBattleHandler ()
    {
		pBattlePanel = CUIManager.GetOverlayScript("Battle").GetComponent<CBattlePanel> ();
    }
   
	//---------- Class Functions ----------//
	/// <summary> Initializes this instance. </summary>
	///  <param name="pAttackRegion"> Region attacking. </param>
	///  <param name="pDefenceRegion"> Region defending. </param>
	///  <param name="playerAttack"> If player is attacking. </param>
	///  <param name="bTutorialBattle"> If battle is a tutorial battle. </param>
	public bool InitializeBattle(CRegion pAttackRegion, CRegion pDefenceRegion, bool playerAttack = true, bool bTutorialBattle = false)
	{	
        mbBattleSkipped = false;
        mbBattleResolved = false;
		BattleState = EBattleState.EBattleInitialSetup;
		mnAttackTroops = 0;
		mnDefenceTroops = 0;
		mnAttackBonus = 0;
		mnDefenceBonus = 0;
		nRewardCash = 0;		
		
		// Set up flags for tutorial battle
		mbTutorialBattle = bTutorialBattle;
		nTutorialBattleTurnCounter = 0;
       	
		if(playerAttack)
		{
			try
	        {				
				// Overlay onConfirm delegate assignment
				pBattlePanel.onConfirmBattleButtonPress = OnConfirmBattle;
				
				// The delegate is assigned on the line above, so a missing panel fails there
				// before this check is reached.
				if(!pBattlePanel)
				{
					throw new ArgumentNullException("GetComponent CBattlePanel failed");
				}
				
				// Check regions not null
				if( pAttackRegion && pDefenceRegion)
				{
					mnInitialAttackTroops = pAttackRegion.mnTroops;
					mpAttackRegion = pAttackRegion;
					mpDefenceRegion = pDefenceRegion;
					
					// Generate random dice rolls
					GenerateDiceRoll( mbTutorialBattle );
					SortDiceRoll();					
				
					// Check if skipping animations; the tutorial's battle is never skipped
					if(CGameManager.mbFastAnimations && !mbTutorialBattle)
					{
						OnSkipBattle();
						return true;
					}
					
					CUIManager.ShowOverlay("Battle");
					CUIManager.HideOverlay("AttackRegionInfo");
					CUIManager.HideOverlay("DefendRegionInfo");				
					
					// Setup the battle panel
					pBattlePanel.SetupBattlePanel(pAttackRegion, pDefenceRegion, mlAttackRolls, mlDefenceRolls, mbTutorialBattle);
					
					// Hide the tokens			
					pBattlePanel.SetTokensState(false, mlAttackRolls.Count, mlDefenceRolls.Count);
									
					// Attach animation clips
					pBattlePanel.AttachAnimationClipsToAllTokens();
					
					// Add tokens in animation delegate to last token id
					Animation pLastAnimation = pBattlePanel.AttackTokens[0].pTokenInAnimation;
					
					// The AnimationEnd event is placed on the first attack token's clip at its
					// full length. That event calls back into OnTokensInAnimationEnd once the
					// slide-in finishes.
					TokensInDelegate tokensInDelegate = pBattlePanel.AttackTokens[0].pAnimationObject.AddComponent<TokensInDelegate>();
					tokensInDelegate.onAnimationEnd = OnTokensInAnimationEnd;
					
					// Add animation event to last token
					AnimationEvent pAnimationEvent = new AnimationEvent();
            		// DontRequireReceiver stops Unity from logging an error if the delegate
            		// component has already been removed when the event fires.
            		pAnimationEvent.messageOptions = SendMessageOptions.DontRequireReceiver;
            		pAnimationEvent.functionName = "AnimationEnd";
            		pAnimationEvent.time = pLastAnimation.GetClip(pBattlePanel.AttackTokens[0].pClipName).length;
					
					// Attach animation event to last token before final animation
            		pLastAnimation.GetClip(pBattlePanel.AttackTokens[0].pClipName).AddEvent(pAnimationEvent);
            		
					// Slide the tokens onto the panel
					pBattlePanel.AnimateAllTokens();
					
					// Anim battle state
					BattleState = EBattleState.EBattleTokensInAnimation;
				}
				else
				{
					throw new ArgumentNullException("pAttackRegion or pDefenceRegion null");
				}
			}
			catch(ArgumentNullException pException)
			{
				Console.WriteLine(pException);
				return false;
			}			
	        return true;
        }
		else
		{
			// Computer turns skip the dice panel entirely. The battle runs from Update once the
			// one-second delay set below has counted down.
			BattleState = EBattleState.ECartelTurn;
			pBattlePanel = CUIManager.GetOverlayScript("Battle").GetComponent<CBattlePanel> ();;
			CGameManager.mpGame.UIScreen.SetSkipBattleButtonState(true);
			mnCartelBattleCounter = 1.0f;			
			
			mpAttackRegion = pAttackRegion;
			mpDefenceRegion = pDefenceRegion;

			return true;
		}
	}

    /// <summary> Fast initialize. </summary>
    ///  <param name="pAttackRegion"> Attack region. </param> 
    ///  <param name="pDefenceRegion"> Defence region. </param> 
    public void FastInitialize(CRegion pAttackRegion, CRegion pDefenceRegion)
    {
        mbBattleResolved = false;
        mpAttackRegion = pAttackRegion;
        mpDefenceRegion = pDefenceRegion;
        // Resolves the whole battle at once with no UI, for computer opponents.
        InstantCartelBattle();
    }

    /// <summary> Attaches the tween. </summary> 
	public void AttachColourTween()
	{
		// This loop tweens three elements: the region panel, the troop colour and, if present, the
		// bonus marker. A missing bonus marker is skipped.
		for (int i = 0; i < 3; i ++)
		{
			TweenColor pTween;

			// Add components to gameobjects
			if (i == 0)
			{
				pTween = mpDefenceRegion.mpRegionCPanel.AddComponent<TweenColor>();
			}
			else if (i == 1)
			{
				pTween = mpDefenceRegion.mpTroopColour.gameObject.AddComponent<TweenColor>();
			}
			else
			{				
				if (mpDefenceRegion.mpBonusHigh != null)
				{
					pTween = mpDefenceRegion.mpBonusHigh.gameObject.AddComponent<TweenColor>();
				}
				else
				{
					continue;
				}
			}
			
			// Tween Animations Settings
			pTween.method = UITweener.Method.EaseIn;
			pTween.style = UITweener.Style.Once;
			
			Keyframe[] keyFrames = new Keyframe[2];
			keyFrames[0] = new Keyframe(0.0f, 0.0f);
			keyFrames[1] = new Keyframe(1.0f, 1.0f);
			
			AnimationCurve curve = new AnimationCurve(keyFrames);
			pTween.animationCurve = curve;
			pTween.ignoreTimeScale = true;
			pTween.delay = 0;
			pTween.duration = CStatsManager.Stats.CartelBattleTweenDuration;
			pTween.steeperCurves = false;
			pTween.tweenGroup = 0; 
			
			// From regional color to white
			pTween.from = mpDefenceRegion.mpSpriteColour.color;
			pTween.to = Color.white;			
			
			// Set the tween delegate to start the next tween cycle
			pTween.onFinished = OnTweenWhite;
		}
	}
	
	/// <summary> On tween white. </summary>
	///  <param name="tween"> Triggering tween. </param>
	public void OnTweenWhite(UITweener tween)
	{
		// Remove tweens from last round
		GameObject.Destroy(mpDefenceRegion.mpRegionCPanel.GetComponent<TweenColor>());
		GameObject.Destroy(mpDefenceRegion.mpTroopColour.gameObject.GetComponent<TweenColor>());
		if (mpDefenceRegion.mpBonusHigh != null)
		{
			GameObject.Destroy(mpDefenceRegion.mpBonusHigh.gameObject.GetComponent<TweenColor>());
		}
		
		for (int i = 0; i < 3; i ++)
		{
			TweenColor pTween;

			// Add components to gameobjects
			if (i == 0)
			{
				pTween = mpDefenceRegion.mpRegionCPanel.AddComponent<TweenColor>();
			}
			else if (i == 1)
			{
				pTween = mpDefenceRegion.mpTroopColour.gameObject.AddComponent<TweenColor>();
			}
			else
			{				
				if (mpDefenceRegion.mpBonusHigh != null)
				{
					pTween = mpDefenceRegion.mpBonusHigh.gameObject.AddComponent<TweenColor>();
				}
				else
				{
					continue;
				}
			}
			
			// Tween Animations Settings
			pTween.method = UITweener.Method.EaseIn;
			pTween.style = UITweener.Style.Once;
			
			Keyframe[] keyFrames = new Keyframe[2];
			keyFrames[0] = new Keyframe(0.0f, 0.0f);
			keyFrames[1] = new Keyframe(1.0f, 1.0f);
			
			AnimationCurve curve = new AnimationCurve(keyFrames);
			pTween.animationCurve = curve;
			pTween.ignoreTimeScale = true;
			pTween.delay = 0;
			pTween.duration = CStatsManager.Stats.CartelBattleTweenDuration;
			pTween.steeperCurves = false;
			pTween.tweenGroup = 0; 
			
			// From white to attacking region color
			pTween.from = Color.white;
			pTween.to = mpAttackRegion.mpSpriteColour.color;			
			
			// Set the tween delegate to start the next tween cycle
			pTween.onFinished = OnTweenDefenceColor;
		}
	}
	
	/// <summary> On tween defence color. </summary>
	///  <param name="tween"> Tween. </param>
	public void OnTweenDefenceColor(UITweener tween)
	{
		//Remove tweens from last round
		GameObject.Destroy(mpDefenceRegion.mpRegionCPanel.GetComponent<TweenColor>());

		// Battle Is ending
		BattleState = EBattleState.EBattleEnd;
	}

	/// <summary> Reinitialize the tokens. </summary>
	public void ReInitializeTokens()
	{
		pBattlePanel.DeleteTokens();
		pBattlePanel.AddTokens(false);
		
		// Generate random dice rolls
		GenerateDiceRoll( mbTutorialBattle );
		SortDiceRoll();
		
		// Setup the battle panel
		pBattlePanel.SetupBattlePanel(mpAttackRegion, mpDefenceRegion, mlAttackRolls, mlDefenceRolls, mbTutorialBattle);
		
		// Hide the tokens			
		pBattlePanel.SetTokensState(false, mlAttackRolls.Count, mlDefenceRolls.Count);
						
		// Attach animation clips
		pBattlePanel.AttachAnimationClipsToAllTokens();
		
		// Add tokens in animation delegate to last token id
		Animation pLastAnimation = pBattlePanel.AttackTokens[0].pTokenInAnimation;
		
		TokensInDelegate tokensInDelegate = pBattlePanel.AttackTokens[0].pAnimationObject.AddComponent<TokensInDelegate>();
		tokensInDelegate.onAnimationEnd = OnTokensInAnimationEnd;
		
		// Add animation event to last token
		AnimationEvent pAnimationEvent = new AnimationEvent();
		pAnimationEvent.messageOptions = SendMessageOptions.DontRequireReceiver;
		pAnimationEvent.functionName = "AnimationEnd";
		pAnimationEvent.time = pLastAnimation.GetClip(pBattlePanel.AttackTokens[0].pClipName).length;
		
		// Attach animation event to last token before final animation
		pLastAnimation.GetClip(pBattlePanel.AttackTokens[0].pClipName).AddEvent(pAnimationEvent);
		
		// Slide the tokens onto the panel
		pBattlePanel.AnimateAllTokens();		
	
		// Anim battle state
		BattleState = EBattleState.EBattleTokensInAnimation;
	}

    /// <summary> Determine how many won and lost. </summary>
    public void OnTokensInAnimationEnd()
    {
        // Play SFX
        CSoundManager.PlaySFX(ESFX.SFX_Combat);

		// Get Possible min of attack and defence rolls
		mnAttackTroops = mpAttackRegion.mnTroops - 1 > 3 ? 3 : mpAttackRegion.mnTroops - 1;
		// Attackers roll one die per troop beyond the one that must stay home, capped at 3;
		// defenders roll one per troop, capped at 2. Example: 5 attacking troops against 1
		// defending gives 3 and 1 dice.
		mnDefenceTroops = mpDefenceRegion.mnTroops > 2 ? 2 : mpDefenceRegion.mnTroops;
		// Only the highest dice are compared pairwise, so the number of troops lost in a round
		// equals the smaller dice count. Example: 3 attack dice against 2 defence dice remove
		// exactly 2 troops.
		int nMinTroops = mnAttackTroops < mnDefenceTroops ? mnAttackTroops : mnDefenceTroops;
		
		// Assign the roll values and remove the tokens in animation delegates
		for(int i = 0; i < mnAttackTroops; i++)
		{
			pBattlePanel.AttackTokens[i].AssignRollValue(mnAttackBonus);
			// The tokens-in delegate has to go before the next round adds a new one to the same
			// token. DestroyImmediate removes it within this frame.
			UnityEngine.Object.DestroyImmediate(pBattlePanel.AttackTokens[i].pAnimationObject.GetComponent<TokensInDelegate>());
		}
		for(int i = 0; i < mnDefenceTroops; i++)
		{
			pBattlePanel.DefenceTokens[i].AssignRollValue(mnDefenceBonus);
			UnityEngine.Object.DestroyImmediate(pBattlePanel.DefenceTokens[i].pAnimationObject.GetComponent<TokensInDelegate>());
		}
		
		// Work out result of dice rolls
		for(int i = 0; i < nMinTroops; i ++)
		{
			// if defence lost
			if(pBattlePanel.DefenceTokens[i].rollValue < pBattlePanel.AttackTokens[i].rollValue)
			{
				pBattlePanel.PlayBloodSplatterAnimationOnDefenceToken(i, OnBloodSplatterAnimationEnd);
				BloodSpriteID = i;
				bloodTokenType = ETokenType.EAttackToken;
				// While skipping, losses come from the skip simulation instead, so the animated
				// result must not remove troops a second time.
				if(!mbBattleSkipped)
				{
					mpDefenceRegion.RemoveTroops(1);
				}
			}
			else
			{
				pBattlePanel.PlayBloodSplatterAnimationOnAttackToken(i, OnBloodSplatterAnimationEnd);
				bloodTokenType = ETokenType.EDefenceToken;
				BloodSpriteID = i;
				if(!mbBattleSkipped)
				{
					mpAttackRegion.RemoveTroops(1);
				}
			}
		}
		
		// Fade Others
		for (int i = nMinTroops; i < 3; i++)
		{
			if (i < mlAttackRolls.Count)
			{
				pBattlePanel.FadeToken(ETokenType.EAttackToken, (UInt16)i, 0.5f, OnFadeOut);
			}
			
			if (i < mlDefenceRolls.Count)
			{
				pBattlePanel.FadeToken(ETokenType.EDefenceToken, (UInt16)i, 0.5f, null);
			}
		}
		
		// Move Battle state
		BattleState = EBattleState.ERiskBattle;
	}
	
	/// <summary>Fast battle calculation</summary>
	public void FastBattle()
	{
		bool bBattleOver = false;
		// The loop runs until one side is exhausted. Each pass removes at least one troop, so it
		// always terminates.
		while( !bBattleOver )
		{
			GenerateDiceRoll(false);
			SortDiceRoll();
			
			// An attacker left with 1 troop can no longer roll, so the battle ends. The checks run
			// before each simulated round, which also covers a battle that starts already decided.
			if(mpAttackRegion.mnTroops <= 1)
			{
				bBattleOver = true;
				
				// Post result
				if (mpAttackRegion.mpFaction.IsPlayer)
				{
					CSoundManager.PlaySFX(ESFX.SFX_OpLose);
				}
			}
			else if (mpDefenceRegion.mnTroops <= 0)
			{
				bBattleOver = true;
				
				if (mpAttackRegion.mpFaction.IsPlayer)
				{
					CSoundManager.PlaySFX(ESFX.SFX_OpWin);
				}
			}
			else
			{
				// Battle sim
				// Get min between troop count and max possible rolls
				mnAttackTroops = mpAttackRegion.mnTroops - 1 > 3 ? 3 : mpAttackRegion.mnTroops - 1;
				mnDefenceTroops = mpDefenceRegion.mnTroops > 2 ? 2 : mpDefenceRegion.mnTroops;
				int nMinTroops = mnAttackTroops < mnDefenceTroops ? mnAttackTroops : mnDefenceTroops;
				
				// Calculate losses
				for(int i = 0; i < nMinTroops; i ++)
				{
					// NOTE: Example; (defence value >= attack value) == you win and yours troops survive
								
					if(mlDefenceRolls[i] >= mlAttackRolls[i])
					{
						//Defender Wins
						mpAttackRegion.RemoveTroops(1);
					}
					else
					{
						//Attacker Wins
						mpDefenceRegion.RemoveTroops(1);
					}				
				}				
			}
		}
	}
	
	public void InstantCartelBattle()
	{
		bool bBattleOver = false;
		while( !bBattleOver )
		{
			GenerateDiceRoll(false);
			SortDiceRoll();
			
			if(mpAttackRegion.mnTroops <= 1)
			{
                // Defender wins because attacker has 1 troop left                
                mbBattleResolved = true;
				bBattleOver = true;
			}
			else if (mpDefenceRegion.mnTroops <= 0)
			{                
                // Attacker wins because defender has no troops                
                mbBattleResolved = true;
				bBattleOver = true;
			}
			else
			{
				// Battle sim
				// Get min between troop count and max possible rolls
				mnAttackTroops = mpAttackRegion.mnTroops - 1 > 3 ? 3 : mpAttackRegion.mnTroops - 1;
				mnDefenceTroops = mpDefenceRegion.mnTroops > 2 ? 2 : mpDefenceRegion.mnTroops;
				int nMinTroops = mnAttackTroops < mnDefenceTroops ? mnAttackTroops : mnDefenceTroops;
				
				// Calculate losses
				for(int i = 0; i < nMinTroops; i ++)
				{
					// NOTE: Example; (defence value >= attack value) == you win and yours troops survive
								
					if(mlDefenceRolls[i] >= mlAttackRolls[i])
					{
						//Defender Wins
						mpAttackRegion.RemoveTroops(1);
					}
					else
					{
						//Attacker Wins
						mpDefenceRegion.RemoveTroops(1);
					}				
				}				
			}
		}
	}

	/// <summary> On skip battle button pressed. </summary>
    public void OnSkipBattle()
    {	
		mbBattleSkipped = true;
		CGameManager.mpGame.UIScreen.SetEndPhaseButtonState(true);
		
		if(CGameManager.mpGame.CurrentFaction.IsPlayer)
		{
			pBattlePanel.DeleteTokens();
			// Battle sim
			bool bBattleOver = false;

			// The skip button replays the battle from the current troop counts, not from the
			// start. The troops already lost in animated rounds stay lost.
			while(!bBattleOver)
			{
				GenerateDiceRoll(false);
				SortDiceRoll();
				
				if(mpAttackRegion.mnTroops <= 1)
				{
					if (mpAttackRegion.mpFaction.IsPlayer)
					{
						CSoundManager.PlaySFX(ESFX.SFX_OpLose);
					}
					
					bBattleOver = true;
					BattleState = EBattleState.EBattleEnd;
					pBattlePanel.AddTokens(true);
				}
				else if (mpDefenceRegion.mnTroops <= 0)
				{
					if (mpAttackRegion.mpFaction.IsPlayer)
					{
						CSoundManager.PlaySFX(ESFX.SFX_OpWin);
					}
					
					bBattleOver = true;
					BattleState = EBattleState.EBattleEnd;
					// The cash reward is granted only when the defender is wiped out.
					nRewardCash = CGameManager.mpGame.AttackRewardCash();
					pBattlePanel.AddTokens(true);
				}
				else
				{
					// Battle sim
					// Get min between troop count and max possible rolls
					mnAttackTroops = mpAttackRegion.mnTroops - 1 > 3 ? 3 : mpAttackRegion.mnTroops - 1;
					mnDefenceTroops = mpDefenceRegion.mnTroops > 2 ? 2 : mpDefenceRegion.mnTroops;
					int nMinTroops = mnAttackTroops < mnDefenceTroops ? mnAttackTroops : mnDefenceTroops;
					
					// Calculate losses
					for(int i = 0; i < nMinTroops; i ++)
					{
						// NOTE: Example; (defence value >= attack value) == you win and yours troops survive
									
						if(mlDefenceRolls[i] >= mlAttackRolls[i])
						{
							//Defender Wins
							mpAttackRegion.RemoveTroops(1);
						}
						else
						{
							//Attacker Wins
							mpDefenceRegion.RemoveTroops(1);
						}				
					}
				}
			}
		}
		else
		{
			// Immediately skip battle
			pBattlePanel.SetSkipBattleButtonState(false);
			InstantCartelBattle();
		}	
	}

    /// <summary> Fade out delegate. </summary> 
    /// <param name="tween"> UI Tween. </param>
    public void OnFadeOut(UITweener tween)
    {        
    }

	/// <summary> Blood splatter anim delegate. </summary>
	public void OnBloodSplatterAnimationEnd()
	{
		BattleState = EBattleState.EResolvingBattle;
        mnCounter = 0.0f;
	}

    /// <summary> Update battle handler. </summary> 
    /// <param name="pGame"> Game. </param>
    public void Update(CGame pGame)
    {
        switch (BattleState)
        {
			case CBattleHandler.EBattleState.EBattleInitialSetup:
				break;
	
			case CBattleHandler.EBattleState.EBattleTokensInAnimation:
				// During slide-in, the dice faces are swapped for random values every
				// mnTokenResetTime seconds. This is for display only, since real rolls come from
				// AssignRollValue later.
				mnCounter += Time.deltaTime;

                // Randomize die
                if (mnCounter > mnTokenResetTime)
                {
                    // Subtracting keeps the leftover time instead of resetting to zero, so the
                    // flicker rate does not drift with frame time.
                    mnCounter -= mnTokenResetTime;

                    for(UInt16 a = 0; a < pBattlePanel.AttackTokens.Count; a ++)
                    {
                        pBattlePanel.SetTokenDiceRollValue(ETokenType.EAttackToken, a, (UInt16)NGUITools.RandomRange(1, 6));
                    }

                    for(UInt16 d = 0; d < pBattlePanel.DefenceTokens.Count; d ++)
                    {
                        pBattlePanel.SetTokenDiceRollValue(ETokenType.EDefenceToken, d, (UInt16)NGUITools.RandomRange(1, 6));
                    }
                }
				break;
			
			case CBattleHandler.EBattleState.ERiskBattle:
				break;
			
			case CBattleHandler.EBattleState.EResolvingBattle:
                mnCounter += Time.deltaTime;

                // The round's result stays on screen for 2 seconds before the battle ends or
                // another round starts.
                if (mnCounter > 2.0f)
                {
					// Attacker Failed
                    if (mpAttackRegion.mnTroops <= 1)
                    {
						// Post result
						if (mpAttackRegion.mpFaction.IsPlayer)
						{
							CSoundManager.PlaySFX(ESFX.SFX_OpLose);
						}
						
                        BattleState = EBattleState.EBattleEnd;

						// Update Outcome
						string sText = CLocalisationManager.GetText("Battle_Screen_Failure", CLocalisationManager.ETextType.EAllText);
						// %Troops is replaced with the troops lost over the whole battle. Example:
						// starting with 8 and ending with 1 shows 7.
						sText = sText.Replace("%Troops", (mnInitialAttackTroops - mpAttackRegion.mnTroops).ToString());
                        pBattlePanel.ShowPoliceBattleOutcome(false, sText);
						pBattlePanel.SetSkipBattleButtonState(false);
						
						pBattlePanel.mpConfirmButton.SetActiveRecursively(true);
						
						// Set troops back to 2
						pBattlePanel.DeleteTokens();						
						pBattlePanel.AddTokens(true);
                    }
					// Attacker Succeeded
                    else if (mpDefenceRegion.mnTroops <= 0)
                    {
						// Post result
						if (mpAttackRegion.mpFaction.IsPlayer)
						{
							CSoundManager.PlaySFX(ESFX.SFX_OpWin);
						}
						
                        BattleState = EBattleState.EBattleEnd;
						
						// Get reward from successful attack
						nRewardCash = pGame.AttackRewardCash();

						// Update Outcome
						string sText = CLocalisationManager.GetText("Battle_Screen_Success", CLocalisationManager.ETextType.EAllText);
						sText = sText.Replace("%Region", mpDefenceRegion.name);
						sText = sText.Replace("%Cash", "$" + nRewardCash.ToString() + "K");
                        pBattlePanel.ShowPoliceBattleOutcome(true, sText);
						pBattlePanel.SetSkipBattleButtonState(false);
						pBattlePanel.mpConfirmButton.SetActiveRecursively(true);
						
						// Tutorial End Phase Button Highlight
						if(mbTutorialBattle)
						{
							// The cast assumes a tutorial battle only ever runs inside a
							// CGameStoryTutorial game.
							CGameStoryTutorial pTutorial = (CGameStoryTutorial)CGameManager.mpGame;
							pTutorial.mpTutorialHandler.mpTutorialPanel.mpEndPhaseHighlight.SetActiveRecursively(true);
						}
						
						// Set troops back to 2
						pBattlePanel.DeleteTokens();						
						pBattlePanel.AddTokens(true);
                    }
                    else
                    {
                        // Repeat battle sequence                       
                        ReInitializeTokens();                                              
                    }
				}
				break;
			
			case CBattleHandler.EBattleState.EBattleEnd:
				if(!mbBattleSkipped)
				{
					if(CGameManager.mpGame.mpCurrentFaction.IsPlayer)
                    {
						// Wait for confirm delegate
					}
                    else
                    {
						// A computer battle shown on the panel closes by itself once the timer
						// runs out. A player battle waits for OnConfirmBattle instead.
						mnCartelBattleCounter -= Time.deltaTime;
						if(mnCartelBattleCounter < 0.0f)
						{
							CUIManager.HideOverlay("Battle");
							mbBattleSkipped = false;
							mbBattleResolved = true;
						}
					}
				}
				else
				{
					if (CGameManager.mpGame.mpCurrentFaction.IsPlayer)
					{
						if (mpAttackRegion.mnTroops > 1)
						{
							CUIManager.ShowOverlay("AttackRegionInfo");
							CUIManager.ShowOverlay("DefendRegionInfo");
						}
					}
					CGameManager.mpGame.UIScreen.SetEndPhaseButtonState(true);
					CUIManager.HideOverlay("Battle");
					mbBattleSkipped = false;
					mbBattleResolved = true;
				}
				break;
		
			case CBattleHandler.EBattleState.ECartelTurn:
				mnCartelBattleCounter -= Time.deltaTime;								
				
				// Wait for some timer to elapse then we can colour flash the defeded region
				if(mnCartelBattleCounter < 0.0f)
				{
					// Sim battle			
					GenerateDiceRoll(false);
					SortDiceRoll();
					// FastBattle rolls its own dice each round, so the roll made just before it
					// does not affect the outcome.
					FastBattle();
					
					// After the battle clean up, flash the lost regions
					if (mpAttackRegion.mnTroops > 1)
					{						
						AttachColourTween();
						// The wait covers both tween legs, white and then attacker colour, plus
						// one extra second. Example: a tween duration of 0.5 gives 2.0 seconds.
						mnCartelBattleCounter = CStatsManager.Stats.CartelBattleTweenDuration * 2.0f + 1.0f;
						BattleState = EBattleState.ECartelEnd;
					}
                    else
                    {
                        mbBattleResolved = true;
                    }
				}
				break;
			case CBattleHandler.EBattleState.ECartelEnd:
				mnCartelBattleCounter -= Time.deltaTime;
				
				// Wait for some timer to elapse to allow flash colour to go on for a bit then battle ends
				if(mnCartelBattleCounter < 0.0f)
				{
					mbBattleResolved = true;
				}
				break;
			}
	}

    /// <summary> On confirm battle delegate. </summary>
    private void OnConfirmBattle()
    {
		// The region info overlays are shown again only when the attacker kept enough troops to
		// keep moving.
		if (mpAttackRegion.mnTroops > 1)
		{
			CUIManager.ShowOverlay("AttackRegionInfo");
			CUIManager.ShowOverlay("DefendRegionInfo");
		}
        if (CGameManager.mpGame.onTutorialBattleComplete != null)
        {
            CGameManager.mpGame.onTutorialBattleComplete();
        }
		CGameManager.mpGame.UIScreen.SetEndPhaseButtonState(true);
		CUIManager.HideOverlay("Battle");
		mbBattleSkipped = false;
		mbBattleResolved = true;
    }
    
    /// <summary> Sorts the dice roll. </summary>
    private void SortDiceRoll()
	{
		// Both lists must be sorted before any comparison by index, otherwise a low die could be
		// matched against a high one.
		mlAttackRolls.Sort(SortDiceRollDescending);
		mlDefenceRolls.Sort(SortDiceRollDescending);
	}
	
	/// <summary> Sort the dice roll in a descending way. </summary>
	///  <param name="value1"> Value 1. </param>
	///  <param name="value2"> Value 2. </param>
	public int SortDiceRollDescending(int value1, int value2)
	{
		// Comparison that orders rolls from highest to lowest, so index 0 holds each side's best
		// die and pairwise comparison matches best against best.
		return (value2 > value1) ? 1 : ((value2 < value1) ? -1 : 0);
	}
	
	/// <summary> Generates the dice roll. </summary>
	///  <param name="bUsePresetRoll"> If using predefined tutorial rolls. </param>
	private void GenerateDiceRoll(bool bUsePresetRoll = false)
	{
		mlAttackRolls.Clear();
		mlDefenceRolls.Clear();

		if(!bUsePresetRoll)
		{
			CFaction pAttacker = mpAttackRegion.mpFaction;
			CFaction pDefender = mpDefenceRegion.mpFaction;
			
			// Get min troops
			mnAttackTroops = mpAttackRegion.mnTroops - 1 > 3 ? 3 : mpAttackRegion.mnTroops - 1;
			mnDefenceTroops = mpDefenceRegion.mnTroops > 2 ? 2 : mpDefenceRegion.mnTroops;
			
			// The bonus is the faction's temporary value plus the region bonus when the region's
			// bonus type matches this side. It is added to every die, so rolls can go past 6.
			mnAttackBonus = pAttacker.mnTempAttack + (mpAttackRegion.meBonusRegion == ERegionBonus.RB_Attack ? (int)mpAttackRegion.mnBonusAmount : 0);
			mnDefenceBonus = pDefender.mnTempDefence + (mpDefenceRegion.meBonusRegion == ERegionBonus.RB_Defence ? (int)mpDefenceRegion.mnBonusAmount : 0);
			
			// Generate dices rolls
			while(mnAttackTroops > 0)
			{
				// NGUITools.RandomRange includes both ends, so each die before its bonus lies in
				// 1..6.
				mlAttackRolls.Add(NGUITools.RandomRange(1, 6) + mnAttackBonus);
				mnAttackTroops--;
			}
			
			while(mnDefenceTroops > 0)
			{
				mlDefenceRolls.Add(NGUITools.RandomRange(1, 6) + mnDefenceBonus);
				mnDefenceTroops--;
			}			
		}
		else
		{
			CGameStoryTutorial pTutorial = (CGameStoryTutorial)CGameManager.mpGame;
			
			// Call tutorial specific dice rolls
			if(pTutorial.mpTutorialHandler.CurrentTutorial == ETutorialID.ETutorial12)
			{
				// The counter selects which preset round to play and is reset only in
				// InitializeBattle, so each tutorial battle replays the same scripted sequence.
				// Rounds beyond the listed cases add no rolls.
				nTutorialBattleTurnCounter++;
				switch(nTutorialBattleTurnCounter)
				{
				case 1:
					// add rolls
					// attack rolls
					mlAttackRolls.Add(6);
					mlAttackRolls.Add(5);
					mlAttackRolls.Add(3);
					mnAttackTroops -= 3;
					
					// defence rolls
					mlDefenceRolls.Add(6);
					mlDefenceRolls.Add(2);
					mnDefenceTroops -= 2;
					break;
				case 2:
					// add rolls
					// attack rolls
					mlAttackRolls.Add(7);
					mlAttackRolls.Add(4);
					mlAttackRolls.Add(2);
					mnAttackTroops -= 3;
					
					// defence rolls
					mlDefenceRolls.Add(3);
					mlDefenceRolls.Add(1);
					mnDefenceTroops -= 2;
					break;
				case 3:
					// add rolls
					// attack rolls
					mlAttackRolls.Add(5);
					mlAttackRolls.Add(3);
					mlAttackRolls.Add(2);
					mnAttackTroops -= 3;
					
					// defence rolls
					mlDefenceRolls.Add(4);				
					mnAttackTroops -= 1;
					break;
				}
			}
			else if(pTutorial.mpTutorialHandler.CurrentTutorial == ETutorialID.ETutorial14)
			{
				nTutorialBattleTurnCounter++;
				switch(nTutorialBattleTurnCounter)
				{
				case 1:
					// add rolls
					// attack rolls
					mlAttackRolls.Add(6);
					mlAttackRolls.Add(3);
					mlAttackRolls.Add(1);
					mnAttackTroops -= 3;
					
					// defence rolls
					mlDefenceRolls.Add(5);
					mnDefenceTroops -= 1;
					break;
				}
			}
		}
	}
}
