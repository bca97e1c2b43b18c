/*
 * Static store of game data loaded from XML. Initialise reads stats, events and regions through
 * GameDataManager. It then builds lookups from character sprite name to character name, and from
 * faction to large and small emblem sprite names. It must run before any accessor or lookup,
 * because the fields stay null until then. The lookups return an empty string for an unknown key.
 */
using System.Collections.Generic;

public static class CStatsManager
{
	#region Singleton Implementation
	static GameStats mpGameStats;
	public static XMLEvents mpGameEvents;
	public static XMLRegion mpGameRegions;
	static Dictionary<string, string> mCharacterNames;
	static Dictionary< EFaction, string > mEmblemNames;
	static Dictionary< EFaction, string > mSmallEmblemNames;
	
	public static void Initialise()
	{
		// Calling this again reloads the data and rebuilds every table from scratch.
		mpGameStats = GameDataManager.LoadGameData( "Stats", "XML/" );
		mpGameEvents = GameDataManager.LoadEventData( "Events", "XML/" );
		mpGameRegions = GameDataManager.LoadRegionData( "Regions", "XML/" );			
		
		// Add throws on a repeated key, so each character in the events data needs a distinct
		// SpriteName.
		mCharacterNames = new Dictionary<string, string>();
		for( int i = 0, Length = mpGameEvents.Chars.Length; i<Length; i++ )
		{
			mCharacterNames.Add( mpGameEvents.Chars[i].SpriteName, mpGameEvents.Chars[i].CharName );			
		}
		
		mEmblemNames = new Dictionary<EFaction, string>();
		mEmblemNames.Add( EFaction.F_Police, "Police");
		// F_None has a large emblem but no small one, so GetSmallEmblemFromFaction returns an
		// empty string for it.
		mEmblemNames.Add( EFaction.F_None, "Drug_Cartel" );
		mEmblemNames.Add( EFaction.F_CartelRed, "CartelEmblemRed" );
		mEmblemNames.Add( EFaction.F_CartelGreen, "CartelEmblemGreen" );
		mEmblemNames.Add( EFaction.F_CartelYellow, "CartelEmblemYellow" );
		mEmblemNames.Add( EFaction.F_CartelOrange, "CartelEmblemOrange" );
		mEmblemNames.Add( EFaction.F_CartelPurple, "CartelEmblemPurple" );
		
		mSmallEmblemNames = new Dictionary<EFaction, string>();
		mSmallEmblemNames.Add( EFaction.F_Police, "PoliceEmblemUI");
		mSmallEmblemNames.Add( EFaction.F_CartelRed, "CartelEmblemSmallRed" );
		mSmallEmblemNames.Add( EFaction.F_CartelGreen, "CartelEmblemSmallGreen" );
		mSmallEmblemNames.Add( EFaction.F_CartelYellow, "CartelEmblemSmallYellow" );
		mSmallEmblemNames.Add( EFaction.F_CartelOrange, "CartelEmblemSmallOrange" );
		mSmallEmblemNames.Add( EFaction.F_CartelPurple, "CartelEmblemSmallPurple" );
	}
	public static GameEvent[] Events
	{
		get { return mpGameEvents.Events; }
	}
	public static GameEvent[] ScriptedEvents
	{
		get { return mpGameEvents.ScriptedEvents; }
	}
	public static GameEvent[] PreElectionEvents
	{
		get { return mpGameEvents.PreElectionEvents; }
	}
	public static GameEvent[] PostElectionEvents
	{
		get { return mpGameEvents.PostElectionEvents; }
	}
	public static GameElection Election
	{
		get { return mpGameEvents.Election; }
	}
	public static GameChar[] Characters
	{
		get { return mpGameEvents.Chars; }
	}
	public static GameRegion[] Regions
	{
		get { return mpGameRegions.Regions; }
	}
	public static GameStats Stats
	{
		get { return mpGameStats;}
	}
	
	/// <summary>
	/// An unknown name yields string.Empty instead of an exception, so callers detect a missing
	/// entry by that empty result.
	/// </summary>
	public static string GetCharNameFromSprite(string spriteName)
	{

		if( mCharacterNames.ContainsKey( spriteName ) )
		{
			return mCharacterNames[spriteName];			
		}
		else
		{
			return string.Empty;	
		}
	}
	public static string GetEmblemFromFaction( EFaction eFaction )
	{
		if( mEmblemNames.ContainsKey( eFaction ) )
		{
			return mEmblemNames[ eFaction ];			
		}
		else
		{
			return string.Empty;	
		}		
	}
	public static string GetSmallEmblemFromFaction( EFaction eFaction )
	{
		if( mSmallEmblemNames.ContainsKey( eFaction ) )
		{
			return mSmallEmblemNames[ eFaction ];			
		}
		else
		{
			return string.Empty;	
		}		
	}
	#endregion
	
}
