/*
 * Shows a pass-around notice when a multiplayer faction is destroyed. On confirm it either moves
 * to the next faction or pays the destroyed-faction reward. SetFaction has to be called before the
 * panel is confirmed: it fills the emblem and texts, and stores in mbFactionDeathTurn which
 * outcome Confirm takes.
 */
using UnityEngine;

public class CMultiplayerDeathPanel : CGameScreen
{
	private UISprite mpLogo;
	private UILabel mpTitle;
	private UILabel mpPlayerText;
	/// <summary>
	/// Copied from SetFaction's isFactionsTurn. It picks both the Confirm outcome and the
	/// description text.
	/// </summary>
	private bool mbFactionDeathTurn = false;
	
	public override void Initialise()
	{
		Transform pScreenAnchor = this.transform.FindChild("Anchor - Center");
		
		mpLogo = pScreenAnchor.FindChild("EmblemColour_Sprite").gameObject.GetComponent<UISprite>();
		mpTitle = pScreenAnchor.FindChild("PlayerIsDestroyedTitle_Text").gameObject.GetComponent<UILabel>();
		mpPlayerText = pScreenAnchor.FindChild("PlayerGetMoney_Text").gameObject.GetComponent<UILabel>();
		mbFactionDeathTurn = false;
	}
	
	void Awake ()
	{
	}
	
	void Start ()
	{
	}
	
	void Update ()
	{
	}
	
	public override void OnButtonPress()
	{
		Ray ray = CUIManager.mpCamera.ScreenPointToRay(Input.mousePosition);
		RaycastHit hit;
	    
		if(Physics.Raycast(ray, out hit)) 
		{
			switch(hit.collider.gameObject.name)
			{
				case "Confirm_Button":
					CUIManager.HideOverlay("MultiplayerDeath", -1.0f);
					
					// The overlay is hidden first, then exactly one branch runs. In the false case
					// the reward is added to CGameManager.mpGame.FactionCash.
					if(mbFactionDeathTurn == true)
					{
						CGameManager.mpGame.NextFaction();
					}
					else
					{
						// Give Player Additional Money due to killing a faction
						CGameManager.mpGame.FactionCash = CGameManager.mpGame.FactionCash + CStatsManager.Stats.PlayerDestroyedReward;
					}
				break;
				default:
				break;
			}
		}
	}
	
	public void SetFaction(CFaction pFaction, bool isFactionsTurn)
	{
		mbFactionDeathTurn = isFactionsTurn;
		
		mpLogo.spriteName = CStatsManager.GetEmblemFromFaction(pFaction.meFaction);
		mpLogo.MarkAsChanged();
		mpLogo.MakePixelPerfect();
	
		string sDescription = string.Empty;
		string sTitle = string.Empty;
		
		if(mbFactionDeathTurn == true)
		{
			sTitle= CLocalisationManager.GetText("Pass_Around_Text_Cartel_Title", CLocalisationManager.ETextType.EAllText);	
			// Both branches use the same title. %Faction is replaced by the localised name looked
			// up as Faction_ plus the enum name.
			sTitle = sTitle.Replace("%Faction", CLocalisationManager.GetText("Faction_" + pFaction.meFaction.ToString(), CLocalisationManager.ETextType.EAllText));
			sDescription = CLocalisationManager.GetText("Pass_Around_Text_Cartel_Lose", CLocalisationManager.ETextType.EAllText);
		}
		else
		{
			sTitle= CLocalisationManager.GetText("Pass_Around_Text_Cartel_Title", CLocalisationManager.ETextType.EAllText);
			sTitle = sTitle.Replace("%Faction", CLocalisationManager.GetText("Faction_" + pFaction.meFaction.ToString(), CLocalisationManager.ETextType.EAllText));
			sDescription = CLocalisationManager.GetText("Pass_Around_Text_Cartel_Beaten_Reward", CLocalisationManager.ETextType.EAllText);
			// Only the reward text carries a number: %Value becomes the PlayerDestroyedReward
			// stat, the same amount Confirm adds.
			sDescription = sDescription.Replace("%Value", CStatsManager.Stats.PlayerDestroyedReward.ToString());
		}
		
		mpTitle.text = sTitle;
		mpPlayerText.text = sDescription;
	}
}
