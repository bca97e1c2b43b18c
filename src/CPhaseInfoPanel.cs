/*
 * Shows which phase is active by giving one of three title sprites full alpha and hiding the other
 * two, and sets the faction emblem. Awake finds the sprites, and SetPhaseDisplay is the only
 * member that changes them.
 */
using UnityEngine;

public class CPhaseInfoPanel : CGameScreen {

	UISprite mpLogo;
		
	UISprite mpAttack;
	UISprite mpSupport;
	UISprite mpCartel;
	
	#region functions

	void Awake()
	{
		Transform pCenterParent = transform.FindChild("Anchor - Center");
		mpAttack = pCenterParent.FindChild("Phase_AttackPhase_Title_Sprite").GetComponent<UISprite>();
		mpSupport = pCenterParent.FindChild("Phase_SupportPhase_Title_Sprite").GetComponent<UISprite>();
		mpCartel = pCenterParent.FindChild("Phase_CartelPhase_Title_Sprite").GetComponent<UISprite>();
		
		Transform pLeftParent = transform.FindChild("Anchor - Left");
		mpLogo = pLeftParent.FindChild("Phase_Emblem_Sprite").GetComponent<UISprite>();	
	}
	
	// Update is called once per frame
	void Update () {
		
	}
    public override void OnButtonPress()
    {
		
    }

	
	public void SetPhaseDisplay(bool isSupport, bool isCartelTurn, EFaction eFaction)
	{
		// A cartel turn takes priority over the support flag: with both true, only the cartel
		// title is shown. Titles are hidden through alpha rather than by deactivating them.
		if (isCartelTurn == true)
		{
			mpCartel.alpha = 1;
			mpAttack.alpha = 0;
			mpSupport.alpha = 0;
		}
		else if (isSupport == true)
		{
			mpCartel.alpha = 0;
			mpAttack.alpha = 0;
			mpSupport.alpha = 1;
		}
		else
		{
			mpCartel.alpha = 0;
			mpAttack.alpha = 1;
			mpSupport.alpha = 0;
		}
		
		mpLogo.spriteName = CStatsManager.GetEmblemFromFaction(eFaction);
		mpLogo.MarkAsChanged();
		// The emblem sprite changes with the faction, so after the swap it is marked changed and
		// resized to its native pixel size.
		mpLogo.MakePixelPerfect();
	}
	
	
	#endregion
}
