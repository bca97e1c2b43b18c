/*
 * Credits screen that fills its labels with localised text and goes back to the Sources screen on
 * cancel. Initialise first looks up fourteen labels under a fixed TextGroup path. It then sets
 * each one from the localisation manager, using a key equal to that label's child name, and
 * finally passes the centre anchor to RemoveBackgrounds. Input is limited to a single cancel
 * button, and release and double click are turned into no-ops.
 */
using UnityEngine;

public class CCreditsScreen : CGameScreen 
{
	UILabel mpArtCreditsText;
	UILabel mpArtTitleText;
	UILabel mpCodeCreditsText;
	UILabel mpCodeTitleText;
	UILabel mpDesignCreditsText;
	UILabel mpDesignTitleText;
	UILabel mpGameTheNewsTitleText;
	UILabel mpMusicDescriptionText;
	UILabel mpMusicWebsiteText;
	UILabel mpPhotosDescriptionText;
	UILabel mpProductionCreditsText;
	UILabel mpProductionTitleText;
	UILabel mpThanksDescriptionText;
	UILabel mpThanksTitleText;

    /// <summary>
    /// Lookups and text assignment run as two passes. If any child is missing, the lookup throws
    /// before any label has received text.
    /// </summary>
    public override void Initialise()
    {
        Transform pTextGroup = transform.FindChild("GUILayer").FindChild("Anchor - Center").FindChild("CreditsPanel").FindChild("TextGroup");
        mpArtCreditsText = pTextGroup.FindChild("ArtCredits_Text").gameObject.GetComponent<UILabel>();
        mpArtTitleText = pTextGroup.FindChild("ArtTitle_Text").gameObject.GetComponent<UILabel>();
        mpCodeCreditsText = pTextGroup.FindChild("CodeCredits_Text").gameObject.GetComponent<UILabel>();
        mpCodeTitleText = pTextGroup.FindChild("CodeTitle_Text").gameObject.GetComponent<UILabel>();
        mpDesignCreditsText = pTextGroup.FindChild("DesignCredits_Text").gameObject.GetComponent<UILabel>();
        mpDesignTitleText = pTextGroup.FindChild("DesignTitle_Text").gameObject.GetComponent<UILabel>();
        mpGameTheNewsTitleText = pTextGroup.FindChild("GameTheNewsTitle_Text").gameObject.GetComponent<UILabel>();
        mpMusicDescriptionText = pTextGroup.FindChild("MusicDescription_Text").gameObject.GetComponent<UILabel>();
        mpMusicWebsiteText = pTextGroup.FindChild("MusicWebsite_Text").gameObject.GetComponent<UILabel>();
        mpPhotosDescriptionText = pTextGroup.FindChild("PhotosDescription_Text").gameObject.GetComponent<UILabel>();
        mpProductionCreditsText = pTextGroup.FindChild("ProductionCredits_Text").gameObject.GetComponent<UILabel>();
        mpProductionTitleText = pTextGroup.FindChild("ProductionTitle_Text").gameObject.GetComponent<UILabel>();
        mpThanksDescriptionText = pTextGroup.FindChild("ThanksDescription_Text").gameObject.GetComponent<UILabel>();
        mpThanksTitleText = pTextGroup.FindChild("ThanksTitle_Text").gameObject.GetComponent<UILabel>();

        // Each key is the same string as the child name looked up above, and every text comes from
        // the EAllText group.
        mpArtCreditsText.text        = CLocalisationManager.GetText("ArtCredits_Text",        CLocalisationManager.ETextType.EAllText);
        mpArtTitleText.text          = CLocalisationManager.GetText("ArtTitle_Text",          CLocalisationManager.ETextType.EAllText);
        mpCodeCreditsText.text       = CLocalisationManager.GetText("CodeCredits_Text",       CLocalisationManager.ETextType.EAllText);
        mpCodeTitleText.text         = CLocalisationManager.GetText("CodeTitle_Text",         CLocalisationManager.ETextType.EAllText);
        mpDesignCreditsText.text     = CLocalisationManager.GetText("DesignCredits_Text",     CLocalisationManager.ETextType.EAllText);
        mpDesignTitleText.text       = CLocalisationManager.GetText("DesignTitle_Text",       CLocalisationManager.ETextType.EAllText);
        mpGameTheNewsTitleText.text  = CLocalisationManager.GetText("GameTheNewsTitle_Text",  CLocalisationManager.ETextType.EAllText);
        mpMusicDescriptionText.text  = CLocalisationManager.GetText("MusicDescription_Text",  CLocalisationManager.ETextType.EAllText);
        mpMusicWebsiteText.text      = CLocalisationManager.GetText("MusicWebsite_Text",      CLocalisationManager.ETextType.EAllText);
        mpPhotosDescriptionText.text = CLocalisationManager.GetText("PhotosDescription_Text", CLocalisationManager.ETextType.EAllText);
        mpProductionCreditsText.text = CLocalisationManager.GetText("ProductionCredits_Text", CLocalisationManager.ETextType.EAllText);
        mpProductionTitleText.text   = CLocalisationManager.GetText("ProductionTitle_Text",   CLocalisationManager.ETextType.EAllText);
        mpThanksDescriptionText.text = CLocalisationManager.GetText("ThanksDescription_Text", CLocalisationManager.ETextType.EAllText);
        mpThanksTitleText.text       = CLocalisationManager.GetText("ThanksTitle_Text",       CLocalisationManager.ETextType.EAllText);

        // Called last, after all labels hold their text, on the Anchor - Center node that also
        // contains the credits panel.
        RemoveBackgrounds(transform.FindChild("GUILayer").FindChild("Anchor - Center"));
    }
	
	public override void OnButtonPress()
	{
		Ray pRay = CUIManager.mpCamera.ScreenPointToRay(Input.mousePosition);
		RaycastHit pRaycastHit;
		// No layer mask is passed, so the first collider on any layer under the pointer decides
		// the action.
		if( Physics.Raycast(pRay,out pRaycastHit,Mathf.Infinity))
		{
			switch(pRaycastHit.collider.gameObject.name)
			{
			case "Cancel_Button":
				// Switches back to the screen named Sources, with both float arguments set to 0.5.
				CUIManager.SetActiveScreen("Sources", 0.5f, 0.5f, false, false);
				break;
			default:
				break;
			}
		}
	}
	
	/// <summary>
	/// The empty overrides replace the base handlers, so release and double click have no effect on
	/// this screen.
	/// </summary>
	public override void OnRelease(){}
	
	public override void OnDoubleClick(){}
}
