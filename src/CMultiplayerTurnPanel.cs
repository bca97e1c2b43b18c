/*
 * Shows the pass-the-device notice between multiplayer turns and advances the game phase on
 * confirm. SetFaction fills the emblem and a description chosen by whether the faction is a player
 * or AI, with %Faction replaced by its localised name. SetTitle fills the heading separately.
 */
using UnityEngine;

public class CMultiplayerTurnPanel : CGameScreen 
{
	private UISprite mpLogo;
	private UILabel mpTitle;
	private UILabel mpPlayerText;
	
	public override void Initialise()
	{
		Transform pScreenAnchor = this.transform.FindChild("Anchor - Center");
		
		mpLogo = pScreenAnchor.FindChild("EmblemColour_Sprite").gameObject.GetComponent<UISprite>();
		mpTitle = pScreenAnchor.FindChild("EndTurn_Text").gameObject.GetComponent<UILabel>();
		mpPlayerText = pScreenAnchor.FindChild("NextPlayer_Text").gameObject.GetComponent<UILabel>();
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
					// Confirm does not hide the panel here; it only calls NextPhase.
					CGameManager.mpGame.NextPhase();
				break;
				default:
				break;
			}
		}
	}
	
	public void SetTitle()
	{
		mpTitle.text = CLocalisationManager.GetText("Pass_Around_title", CLocalisationManager.ETextType.EAllText);
	}
	
	public void SetFaction(CFaction pFaction)
	{
		mpLogo.spriteName = CStatsManager.GetEmblemFromFaction(pFaction.meFaction);
		mpLogo.MarkAsChanged();
		mpLogo.MakePixelPerfect();

		string sDescription = string.Empty;
		
		// Player and AI factions get different texts. Both carry the %Faction token that is
		// replaced below.
		if(pFaction.IsPlayer == true)
		{
			sDescription = CLocalisationManager.GetText("Pass_Around_Text", CLocalisationManager.ETextType.EAllText);
		}
		else
		{
			sDescription = CLocalisationManager.GetText("Pass_Around_Text_AI", CLocalisationManager.ETextType.EAllText);
		}
		
		sDescription = sDescription.Replace("%Faction", CLocalisationManager.GetText("Faction_" + pFaction.meFaction.ToString(), CLocalisationManager.ETextType.EAllText));
		mpPlayerText.text = sDescription;
	}
}
