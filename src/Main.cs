using UnityEngine;
using System.Xml.Serialization;

public class Main : MonoBehaviour {		
	/// <summary>
	/// Start-up order matters: sounds, game data, stats, localisation, UI, then the game manager,
	/// each relying on the ones before.
	/// </summary>
	void OnEnable()
	{		
		// Casting the ticks to int keeps only the low 32 bits, which is enough for a changing
		// seed.
		UnityEngine.Random.seed = (int)System.DateTime.Now.Ticks;
		//Change this to set runtime settings on system
		//that will need to be done only once on loading
		
		CSoundManager.Initialise();
		
		GameDataManager.Initialise();		
		CStatsManager.Initialise();
		CLocalisationManager.Initialise();
		CLocalisationManager.ActiveLanguage = "English";

		CUIManager.Initialise();
		
		CGameManager.Initialise();
		
		CSoundManager.PlayMusic(EMusic.SM_MenuWin, true);

		//Initialize tracker (just make one call for entire app with a valid account number)
		GoogleAnalyticsHelper.Settings("UA-00000000-0", "127.0.0.1");

		// track a start event every time app launches
		GoogleAnalyticsHelper.LogEvent("NarcoGuerra","Game", "", "", 0);
		
	}
	
	void Update()
	{
		CUIManager.Update();
		CGameManager.Update();
	}
}
