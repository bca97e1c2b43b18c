/*
 * Presents the options menu: two volume sliders that write straight through to CSoundManager, and
 * two on/off toggles stored on CGameManager. Initialise finds the slider and label widgets by
 * their path in the hierarchy and hooks the sliders' change callbacks. OnEnable then copies the
 * current settings into those widgets each time the screen is shown. Toggle changes are saved at
 * once with CGameManager.SaveData, while volume changes are saved only when the screen is
 * disabled.
 */
using UnityEngine;

public class COptionsScreen : CGameScreen
{		
	UISlider mpMusicSlider;
	UISlider mpSFXSlider;
	UILabel mpMusicText;
	UILabel mpSFXText;
	UILabel mpFastAttackButtonText;
	UILabel mpPlayTutorialButtonText;
	
	public override void Initialise()
	{			
		RemoveBackgrounds(transform.FindChild("GUILayer").FindChild("Anchor - Center"));
		
		Transform pMusicParent = transform.FindChild("GUILayer").FindChild("Anchor - Center").FindChild("Options").FindChild("Music_Slider");
		mpMusicSlider = pMusicParent.FindChild("Volume_Slider").gameObject.GetComponent<UISlider>();
		mpMusicSlider.onValueChange = MusicSliderChange;
		mpMusicText = pMusicParent.FindChild("Music_Volume_Number").gameObject.GetComponent<UILabel>();
		
		Transform pSFXParent = transform.FindChild("GUILayer").FindChild("Anchor - Center").FindChild("Options").FindChild("SFX_Slider");
		mpSFXSlider = pSFXParent.FindChild("Volume_Slider").gameObject.GetComponent<UISlider>();
		mpSFXSlider.onValueChange = SFXSliderChange;
		mpSFXText = pSFXParent.FindChild("Effects_Volume_Number").gameObject.GetComponent<UILabel>();
		
		mpFastAttackButtonText = transform.FindChild("GUILayer").FindChild("Anchor - Center").FindChild("Options").FindChild("Fast_Attack_Button").FindChild("FastAttack_Text").GetComponent<UILabel>();
		mpPlayTutorialButtonText = transform.FindChild("GUILayer").FindChild("Anchor - Center").FindChild("Options").FindChild("Play_Button").FindChild("PlayTutorial_Text").GetComponent<UILabel>();
	}
	
	public void OnEnable()
	{
		mpMusicSlider.sliderValue = CSoundManager.MusicVolume;
		mpSFXSlider.sliderValue = CSoundManager.SFXVolume;
		
		if (CGameManager.mbFastAnimations == false)
		{
			mpFastAttackButtonText.text = "OFF";
		}
		else
		{
			mpFastAttackButtonText.text = "ON";
		}
		
		// The tutorial label is the reverse of the flag: a completed tutorial shows OFF, and an
		// incomplete one shows ON.
		if (CGameManager.mbTutorialComplete == true)
		{
			mpPlayTutorialButtonText.text = "OFF";
		}
		else
		{
			mpPlayTutorialButtonText.text = "ON";
		}
	}
	
	public void OnDisable()
	{
		// While the screen is open, volume edits only change CSoundManager's values. They are
		// saved here, so leaving the screen by any route saves them.
		CSoundManager.SaveSoundData();
	}
	
	public void MusicSliderChange(float nValue)
	{
		// Turns the slider fraction into a whole percent for display, rounding down: 0.456 gives
		// 45.6, floored to 45. The stored and applied volume keeps the unrounded value.
		mpMusicText.text = System.Convert.ToString(Mathf.Floor(nValue*100));
		CSoundManager.MusicVolume = nValue;
		CSoundManager.SetVolumeMusicAll(nValue);
	}
	
	public void SFXSliderChange(float nValue)
	{
		mpSFXText.text = System.Convert.ToString(Mathf.Floor(nValue*100));
		CSoundManager.SFXVolume = nValue;
		CSoundManager.SetVolumeSFXAll(nValue);
	}
	      
   public override void OnButtonPress()
   {
       // Finds the clicked button by casting a ray from the mouse through the UI camera and
       // switching on the name of the object hit. A click that hits nothing, or hits an unlisted
       // name, does nothing.
       Ray pRay = CUIManager.mpCamera.ScreenPointToRay(Input.mousePosition);
       RaycastHit pHit;
		
       if (Physics.Raycast(pRay, out pHit, Mathf.Infinity))
       {
           switch (pHit.collider.gameObject.name)
           {
           case "HelpGuide_Button":
               CUIManager.ShowOverlay("HelpGuide");
               break;
			case "Cancel_Button":	
				CUIManager.SetActiveScreen("MainMenu");
               	break;
			case "Fast_Attack_Button":	
				// Flips the flag and its label together, then saves, so the stored setting and the
				// display stay in step.
				if (CGameManager.mbFastAnimations == false)
				{
					mpFastAttackButtonText.text = "ON";
					CGameManager.mbFastAnimations = true;
				}
				else
				{
					mpFastAttackButtonText.text = "OFF";
					CGameManager.mbFastAnimations = false;
				}
				CGameManager.SaveData();
               	break;	
			case "Play_Button":
				// Pressing Play clears the completed flag and shows ON when the tutorial is
				// complete. When it is not complete, it marks it complete and shows OFF.
				if (CGameManager.mbTutorialComplete == true)
				{
					mpPlayTutorialButtonText.text = "ON";	
					CGameManager.mbTutorialComplete = false;
				}
				else
				{
					mpPlayTutorialButtonText.text = "OFF";
					CGameManager.mbTutorialComplete = true;
				}
				CGameManager.SaveData();
               	break;
           }
       }	
   }
}
