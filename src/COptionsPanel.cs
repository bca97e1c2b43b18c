/*
 * Backs the in-game options overlay: music and effect volume sliders, a fast-animation toggle, and
 * buttons to close it, open the help guide or quit. The slider callbacks write each volume
 * straight into CSoundManager and update the percentage labels. OnEnable loads the current values
 * each time the overlay opens, and OnDisable saves the sound data when it closes.
 */
using UnityEngine;

public class COptionsPanel : CGameScreen 
{
	private bool bFirstTime;
	private UISlider mpMusicSlider;
	private UISlider mpSFXSlider;
	private UILabel mpMusicText;
	private UILabel mpSFXText;
	private UILabel mpFastAttackButtonText;
	
	public override void Initialise()
	{
		// Makes the first FastAttackOn call after Initialise do nothing; later calls set
		// SkipBattle.
		bFirstTime = true;
		Transform pSliderParent = transform.FindChild("Anchor - Center").FindChild("Options").FindChild("Music_Slider");
		mpMusicSlider = pSliderParent.FindChild("Volume_Slider").gameObject.GetComponent<UISlider>();
		mpMusicSlider.onValueChange = MusicSliderChange;
		mpMusicText = pSliderParent.FindChild("Music_Volume_Number").gameObject.GetComponent<UILabel>();
		
		pSliderParent = transform.FindChild("Anchor - Center").FindChild("Options").FindChild("SFX_Slider");
		mpSFXSlider = pSliderParent.FindChild("Volume_Slider").gameObject.GetComponent<UISlider>();
		mpSFXSlider.onValueChange = SFXSliderChange;
		mpSFXText = pSliderParent.FindChild("Effects_Volume_Number").gameObject.GetComponent<UILabel>();
		
		mpFastAttackButtonText = transform.FindChild("Anchor - Center").FindChild("Options").FindChild("Fast_Attack_Button").FindChild("FastAttack_Text").GetComponent<UILabel>();
	}
	
	public void OnEnable()
	{
		mpMusicSlider.sliderValue = CSoundManager.MusicVolume;
		mpSFXSlider.sliderValue = CSoundManager.SFXVolume;		
		
		if(CGameManager.mbFastAnimations == true)
		{
			mpFastAttackButtonText.text = "ON";
		}
		else
		{
			mpFastAttackButtonText.text = "OFF";
		}
	}
	
	public void OnDisable()
	{
		// Volume changes are saved here, when the overlay is disabled.
		CSoundManager.SaveSoundData();
	}
	
	public void MusicSliderChange(float nValue)
	{
		// Shows the 0 to 1 value as a whole percent rounded down, so 0.756 shows 75.
		mpMusicText.text = Mathf.Floor(nValue * 100.0f).ToString();
		
		CSoundManager.MusicVolume = nValue;
		CSoundManager.SetVolumeMusicAll(nValue);
	}
	
	public void SFXSliderChange(float nValue)
	{
		mpSFXText.text = Mathf.Floor(nValue * 100.0f).ToString();
		
		CSoundManager.SFXVolume = nValue;
		CSoundManager.SetVolumeSFXAll(nValue);
	}
	
	public void FastAttackOn()
	{	
		if(bFirstTime == false)
		{
			CGameManager.mpGame.BattleHandler.SkipBattle = true;
		}
		else
		{
			bFirstTime = false;
		}
	}
	
	public void FastAttackOff()
	{	
		CGameManager.mpGame.BattleHandler.SkipBattle = false;
	}
	public override void OnButtonPress()
	{
		Ray ray = CUIManager.mpCamera.ScreenPointToRay(Input.mousePosition);
		RaycastHit hit;
	    
		if(Physics.Raycast(ray, out hit))
		{
			switch(hit.collider.gameObject.name)
			{
				case "Cancel_Button":
					CUIManager.HideOverlay("InGameOptions", 0.2f);
				break;
				case "HelpGuide_Button":
					CUIManager.ShowOverlay("HelpGuide", -1.0f);
				break;
				case "QuitGame_Button":
					// The options overlay is hidden before the quit overlay is shown.
					CUIManager.HideOverlay("InGameOptions", 0.2f);
					CUIManager.ShowOverlay("Quit", 0.2f);
				break;
				case "Fast_Attack_Button":
					// Flips mbFastAnimations and its ON/OFF label together. It saves at once, so
					// the choice persists without waiting for OnDisable.
					if(CGameManager.mbFastAnimations == true)
					{
						mpFastAttackButtonText.text = "OFF";
						CGameManager.mbFastAnimations = false;  
					}
					else
					{
						mpFastAttackButtonText.text = "ON";
						CGameManager.mbFastAnimations = true;
					}
					
					CGameManager.SaveData();
				break;
				default:
				break;
			}
		}
	}
}
