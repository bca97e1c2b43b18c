/*
 * Shows a background and sources screen. Its two text labels are refilled from
 * CLocalisationManager each time it is enabled, and its buttons either open external web pages or
 * move to the credits or main menu screens.
 */
using UnityEngine;

public class CSourcesScreen : CGameScreen
{
	UILabel mpSourcesText;
	UILabel mpTransformText;
	
	public override void Initialise()
	{
		mpSourcesText = transform.FindChild("GUILayer").FindChild("Anchor - Center").FindChild("BackgroundPanel").FindChild("LocalMultiplayerSources_Text").GetComponent<UILabel>();
		mpTransformText = transform.FindChild("GUILayer").FindChild("Anchor - Center").FindChild("BackgroundPanel").FindChild("LocalMultiplayerTransform_Text").GetComponent<UILabel>();
		
		RemoveBackgrounds(transform.FindChild("GUILayer").FindChild("Anchor - Center"));
	}
	
	void OnEnable()
	{
		// The text is fetched on every enable rather than once in Initialise, so the labels show
		// the localisation manager's current text each time the screen opens.
		mpSourcesText.text = CLocalisationManager.GetText("Background_Info_Text");
		mpTransformText.text = CLocalisationManager.GetText("Background_Info_Transform_Info");
	}
	
	public override void OnButtonPress()
	{
		Ray pRay = CUIManager.mpCamera.ScreenPointToRay(Input.mousePosition);
		RaycastHit pHit;
		
		if (Physics.Raycast(pRay, out pHit, Mathf.Infinity))
		{
			switch (pHit.collider.gameObject.name)
			{

			case "Transform_Button":
				// Application.OpenURL hands the address to the platform to open outside the game.
				Application.OpenURL("http://policy-foundation.example");
				break;
			case "Sources_Button":
				Application.OpenURL("http://bit.ly/narcoguerr4");
				break;
			case "Credits_Button":
				CUIManager.SetActiveScreen("Credits");
				break;
			case "Cancel_Button":	
				CUIManager.SetActiveScreen("MainMenu");
				break;
			}
		}	
	}
}
