/*
 * Lets players set each of five multiplayer slots to a player type and starts a multiplayer game
 * from them. Slot types live in meFactions at indices 0 to 4, and slot i is shown by the child
 * FactionColour_0(i+1). The scroll buttons cycle a slot's type and SetFactionText updates its
 * label. After every change, the confirm button is enabled only if some slot is a player.
 * Confirming starts the game only when at least two slots are not empty.
 */
using UnityEngine;

public class CMultiplayerScreen : CGameScreen 
{
	private GameObject[] mpFactionParent; 
	private EMultiplayerFaction[] meFactions;
	private int mnNumFactions;
	private UIImageButtonWithDisable mpConfirmButton;
	
	public override void Initialise()
	{
		// Awake loops over mnNumFactions and writes into these arrays, so they have to be set up
		// before Awake runs.
		mnNumFactions = 5;
		mpFactionParent = new GameObject[mnNumFactions];
		meFactions = new EMultiplayerFaction[mnNumFactions];
		mpConfirmButton = this.transform.FindChild("GUILayer").FindChild("Anchor - Bottom Right").FindChild("EndPhaseButton").gameObject.GetComponent<UIImageButtonWithDisable>();
		RemoveBackgrounds(this.transform.FindChild("GUILayer").FindChild("Anchor - Center"));
	}
	
	public void OnEnable()
	{
		base.OnEnable();
		
		UpdateConfirmButtonState();
	}
	
	private void UpdateConfirmButtonState()
	{
		// Enabled as soon as any one slot is MF_Player. AI-only or empty setups leave it disabled.
		foreach(EMultiplayerFaction eFaction in meFactions)
		{
			if(eFaction == EMultiplayerFaction.MF_Player)
			{
				mpConfirmButton.disabled = false;
				return;
			}
		}
									   
		mpConfirmButton.disabled = true;
	}
	
	void Awake ()
	{
		Transform pScreenAnchor = this.transform.FindChild("GUILayer").FindChild("Anchor - Center");
		
		// Keeps one background. At 16:9 (aspect about 1.78) the plain Background is destroyed and
		// BackgroundWide stays. At 4:3 (1.33) the wide one is removed. DestroyImmediate removes it
		// within this call.
		if(CUIManager.mpCamera.aspect >= 1.6f)
		{
			if(pScreenAnchor.FindChild("Background") != null)
			{
				DestroyImmediate(pScreenAnchor.FindChild("Background").gameObject);
			}
		}
		else
		{
			if(pScreenAnchor.FindChild("BackgroundWide") != null)
			{
				DestroyImmediate(pScreenAnchor.FindChild("BackgroundWide").gameObject);
			}
		}
		
		pScreenAnchor = pScreenAnchor.FindChild("MultiplayerPanel");
		
		for(int i = 0; i < mnNumFactions; i++)
		{
			mpFactionParent[i] = pScreenAnchor.FindChild("FactionColour_0" + (i+1).ToString()).gameObject;
			
			// Default setup: slot 0 is a player, slot 1 is easy AI and the rest are empty. This
			// already passes both the confirm and the two-faction checks.
			if(i == 0)
			{
				meFactions[i] = EMultiplayerFaction.MF_Player;
			}
			else if(i == 1)
			{
				meFactions[i] = EMultiplayerFaction.MF_AIEasy;
			}
			else
			{
				meFactions[i] = EMultiplayerFaction.MF_None;
			}
		
			SetFactionText(i, meFactions[i]);
		}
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
			Transform pFactionParent = hit.collider.transform.parent;
			
			switch(hit.collider.gameObject.name)
			{
				case "ScrollForward_Button":
					int nFactionID;
				
					// The slot comes from the last character of the parent's name:
					// FactionColour_03 gives 3, which becomes index 2. Only single-digit names map
					// this way.
					if(int.TryParse(pFactionParent.name.Substring(pFactionParent.name.Length-1), out nFactionID) == true)
					{
						nFactionID--;
						
						int nType = (int)(meFactions[nFactionID]) + 1;
						
						// Wraps past the last type back to 0. ScrollBack below wraps 0 round to
						// MF_MAX - 1.
						if(nType >= (int)(EMultiplayerFaction.MF_MAX))
						{
							nType = 0;
						}
						
						meFactions[nFactionID] = (EMultiplayerFaction)nType;
						
						SetFactionText(nFactionID, meFactions[nFactionID]);
					}
					
					UpdateConfirmButtonState();
				break;
				
				case "ScrollBack_Button":
					int nNewFactionID;
				
					if(int.TryParse(pFactionParent.name.Substring(pFactionParent.name.Length-1), out nNewFactionID) == true)
					{
						nNewFactionID--;
						
						int nType = (int)(meFactions[nNewFactionID]) - 1;
						
						if(nType < 0)
						{
							nType = (int)EMultiplayerFaction.MF_MAX - 1;
						}
						
						meFactions[nNewFactionID] = (EMultiplayerFaction)nType;
						
						SetFactionText(nNewFactionID, meFactions[nNewFactionID]);
					}
					
					UpdateConfirmButtonState();
				break;
				
				case "EndPhaseButton":	// Confirm button.
					if(mpConfirmButton.disabled != true)
					{
					    int nNumFactions = 0;
					
					    foreach(EMultiplayerFaction eFaction in meFactions)
					    {
					        if(eFaction != EMultiplayerFaction.MF_None)
					        {
					            nNumFactions++;
					        }
					    }
						
					    // Counts non-empty slots. With fewer than two, nothing happens and the
					    // screen stays open.
					    if(nNumFactions >= 2)
					    {
					        CGameManager.SetGameMode(EGameMode.GM_Multiplayer);
					        CGameManager.SetFactions(meFactions);
					        CGameManager.StartGame();
					    }
					}
				break;
				
				case "Cancel_Button":
					CUIManager.SetActiveScreen("MainMenu", 0.5f, 0.5f, false, false);
				break;
				
				default:
				break;
			}
		}
	}
	
	public void SetFactionText(int factionID, EMultiplayerFaction eFaction)
	{
		UILabel pLabel = mpFactionParent[factionID].transform.FindChild("PlayerType_Text").gameObject.GetComponent<UILabel>();
		pLabel.text = CLocalisationManager.GetText("Multiplayer_" + eFaction.ToString(), CLocalisationManager.ETextType.EAllText);
	}
	
	public EMultiplayerFaction GetFactionType(int factionID)
	{
		return (meFactions[factionID]);
	}
}
