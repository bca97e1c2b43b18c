/*
 * Defines the XML-bound data model for game settings, regions, events and localisation text, plus
 * a static loader that reads these files from Unity Resources. Each Load* method fetches a
 * TextAsset, wraps its bytes in a MemoryStream and lets XmlSerializer build one root type
 * (GameStats, XMLRegion, XMLEvents, AllText or AllTexts). The serialization attributes decide
 * which element and attribute names are read, and nested types are filled only through those
 * roots. pathForDocumentsFile separately builds a per-platform file path from Unity's data paths.
 */
using System;
using System.Xml.Serialization;
using System.Xml;
using System.IO;

using UnityEngine;

/// <summary>
/// XmlSerializer fills each property from the element named in its XmlElement, not from the
/// property name, so a property can be renamed but the string must match the file. Missing elements
/// leave the property at its default (0, 0f or null).
/// </summary>
[System.Serializable]
[XmlRoot("Data")]
public class GameStats
{

	#region looseData

	/// <summary>
	/// Element and property names differ here, as they also do for ElectionPledgeMoneyMax and
	/// MaxStreetPrice; search the XML by the attribute string.
	/// </summary>
	[XmlElement("CartelBattleColorTweenDurationInSeconds")]
	public float CartelBattleTweenDuration { get; set;}

	[XmlElement("EventChance")]
	public float EventChance { get; set;}

	[XmlElement("AdvisorDeadTurns")]
	public int AdvisorDeadTurns {get; set;}

	[XmlElement("StartingCash")]
	public int StartingCash { get; set; }

	[XmlElement("PlayerDestroyedReward")]
	public int PlayerDestroyedReward { get; set; }

	[XmlElement("MultiplayerTroopsPerRegion")]
	public int MultiplayerTroopsPerRegion { get; set; }

	[XmlElement("ElectionTurns")]
	public int ElectionTurns { get; set; }

	[XmlElement("ElectionBasePercentage")]
	public int ElectionBasePercentage { get; set; }

	[XmlElement("ElectionAffectPercentage")]
	public int ElectionAffectPercentage { get; set; }

	[XmlElement("ElectionPledgeMoneyMax")]
	public int ElectionPledgeMax { get; set; }

	//----------------- Police Hunt
	[XmlElement("PoliceCounterWeight")]
	public float PoliceCounterWeight { get; set; }

	[XmlElement("MaxStreetPrice")]
	public int MaxPrice { get; set; }

	//------------- Cartel Income
	[XmlElement("CartelCashScale")]
	public float CartelCashScale{get;set;}

	[XmlElement("CartelCashDecayRate")]
	public float CartelCashDecayRate{get;set;}

	//------------ AI
	[XmlElement("AggressiveAttackChance")]
	public float AggressiveAttackChance{get;set;}

	[XmlElement("NeutralAttackChance")]
	public float NeutralAttackChance{get;set;}

	// --------------Spend Factors
	[XmlElement("AggressiveSpendFactor")]
	public float AggressiveSpendFactor { get; set; }

	[XmlElement("NeutralSpendFactor")]
	public float NeutralSpendFactor { get; set; }

	[XmlElement("PassiveSpendFactor")]
	public float PassiveSpendFactor { get; set; }

	[XmlElement("StartingCorruption")]
	public int StartingCorruption { get; set; }

	#endregion

	#region FightActions
	[XmlElement("AttackCost")]
	public int AttackCost { get; set; }

	[XmlElement("AttackRewardMax")]
	public int AttackRewardMax { get; set; }

	[XmlElement("AttackRewardMin")]
	public int AttackRewardMin { get; set; }

	#endregion

	#region StateActions
	[XmlElement("IntelCost")]
	public int IntelCost { get; set; }

	[XmlElement("IntelTitle")]
	public string IntelTitle { get; set; }

	[XmlElement("IntelText")]
	public string IntelText { get; set; }


	[XmlElement("RedeployCost")]
	public int RedeployCost { get; set; }

	[XmlElement("RedeployTitle")]
	public string RedeployTitle { get; set; }

	[XmlElement("RedeployText")]
	public string RedeployText { get; set; }
	#endregion

	#region DevActions
	[XmlElement("HireCost")]
	public int HireCost { get; set; }

	[XmlElement("HireTitle")]
	public string HireTitle { get; set; }

	[XmlElement("HireText")]
	public string HireText { get; set; }

	[XmlElement("AffairsCost")]
	public int AffairsCost { get; set; }

	[XmlElement("AffairsTitle")]
	public string AffairsTitle { get; set; }

	[XmlElement("AffairsText")]
	public string AffairsText { get; set; }

	[XmlElement("AffairsCorruption")]
	public int AffairsCorruption { get; set; }
	#endregion

	#region PACActions
	[XmlElement("BribeCost")]
	public int BribeCost { get; set; }

	[XmlElement("BribeTitle")]
	public string BribeTitle { get; set; }

	[XmlElement("BribeText")]
	public string BribeText { get; set; }
	#endregion

	#region Factions
	[XmlElement("FearFactorLimit")]
	public float FearFactorLimit { get; set; }

	[XmlElement("StartingTroops")]
	public int StartingTroops { get; set; }

	[XmlElement("StartingTroopsMin")]
	public int StartingTroopsMin { get; set; }

	[XmlElement("StartingTroopsMax")]
	public int StartingTroopsMax { get; set; }
	#endregion


	#region AIDifficulty

	/// <summary>
	/// Read from a Difficulties wrapper whose children are each named Difficulty; without that
	/// wrapper the array stays null.
	/// </summary>
	[XmlArray("Difficulties"), XmlArrayItem("Difficulty")]
	public GameDifficulty[] Difficulties { get; set; }

	#endregion
}

/// <summary>
/// Shares the root name Data with GameStats and XMLEvents, so which class a file maps to depends
/// only on the Load* method called.
/// </summary>
[System.Serializable]
[XmlRoot("Data")]
public class XMLRegion
{

	#region LocationData

	[XmlArray("Regions"), XmlArrayItem("Region")]
	public GameRegion[] Regions { get; set; }

	#endregion
}

/// <summary>
/// As an array item, the element name comes from XmlArrayItem("Region") and this XmlRoot is not
/// used; it applies only when the type is a document root.
/// </summary>
[System.Serializable]
[XmlRoot("Region")]
public class GameRegion
{

	#region region

	[XmlAttribute("name")]
	public string RegionName { get; set; }

	[XmlElement("Text")]
	public string RegionText { get; set; }

	#endregion

}

/// <summary>
/// All four event lists use Event as the item name, so one GameEvent shape serves normal,
/// pre-election, post-election and scripted events, which differ only by their wrapper element.
/// </summary>
[System.Serializable]
[XmlRoot("Data")]
public class XMLEvents
{

	#region EventData

	[XmlArray("Events"), XmlArrayItem("Event")]
	public GameEvent[] Events { get; set; }

	[XmlArray("PreElectionEvents"), XmlArrayItem("Event")]
	public GameEvent[] PreElectionEvents { get; set; }


	[XmlArray("PostElectionEvents"), XmlArrayItem("Event")]
	public GameEvent[] PostElectionEvents { get; set; }

	[XmlArray("ScriptedEvents"), XmlArrayItem("Event")]
	public GameEvent[] ScriptedEvents { get; set; }

	[XmlElement("ElectionEvent")]
	public GameElection Election { get; set; }

	[XmlArray("Characters"), XmlArrayItem("Character")]
	public GameChar[] Chars{ get; set; }

	#endregion

}

[System.Serializable]
[XmlRoot("Event")]
public class GameElection
{

	#region election

	[XmlAttribute("name")]
	public string ElectionName { get; set; }

	[XmlElement("Text")]
	public string ElectionText { get; set; }

	/// <summary>
	/// The Text_President_Pro and _Anti elements fill the Incumbent and Challanger properties, and
	/// the Name_ pair below maps the same way.
	/// </summary>
	[XmlElement("Text_President_Pro")]
	public string ElectionIncumbent { get; set; }

	[XmlElement("Text_President_Anti")]
	public string ElectionChallanger { get; set; }

	[XmlElement("Name_President_Pro")]
	public string ElectionIncumbentName { get; set; }

	[XmlElement("Name_President_Anti")]
	public string ElectionChallangerName { get; set; }
	#endregion

}

[System.Serializable]
[XmlRoot("Event")]
public class GameEvent
{

	#region event

	[XmlAttribute("name")]
	public string EventName { get; set; }

	[XmlElement("Text")]
	public string EventText { get; set; }

	[XmlElement("Character")]
	public string EventChar { get; set; }

	/// <summary>
	/// Parsed as an integer; non-numeric content makes Deserialize throw InvalidOperationException
	/// for the whole file.
	/// </summary>
	[XmlElement("Turn")]
	public int EventTurn { get; set; }

	[XmlElement("ElectionRelated")]
	public bool ElectionRelated { get; set; }
	#endregion

	#region mission

	[XmlElement("Mission")]
	public GameMission EventMission { get; set; }

	#endregion

	#region effects

	/// <summary>
	/// Null when the Effects wrapper is absent; an empty wrapper gives an empty array.
	/// </summary>
	[XmlArray("Effects"), XmlArrayItem("Effect")]
	public GameEffect[] Effects { get; set; }
	#endregion


}

[System.Serializable]
[XmlRoot("Effect")]
public class GameEffect
{

	[XmlElement("Type")]
	public string Type { get; set; }

	[XmlElement("Value")]
	public int Value { get; set; }

	[XmlElement("Flux")]
	public string Flux { get; set; }

	[XmlElement("Faction")]
	public string Faction { get; set; }

	[XmlElement("Region")]
	public string Region { get; set; }

	[XmlElement("SummaryText")]
	public string SummaryText { get; set; }

}

[System.Serializable]
[XmlRoot("Mission")]
public class GameMission
{

	[XmlElement("Type")]
	public string Type { get; set; }

	[XmlElement("Value")]
	public int Value { get; set; }

	[XmlElement("Faction")]
	public string Faction { get; set; }

	[XmlElement("Region")]
	public string Region { get; set; }

	/// <summary>
	/// This Text property reads the SummaryText element, whereas GameReward.Text reads Text.
	/// </summary>
	[XmlElement("SummaryText")]
	public string Text { get; set; }

	[XmlElement("Reward")]
	public GameReward Reward { get; set; }
}

[System.Serializable]
[XmlRoot("Reward")]
public class GameReward
{
	#region reward
	[XmlElement("Type")]
	public string RewardType { get; set; }

	[XmlElement("Value")]
	public int RewardValue { get; set; }

	[XmlElement("Faction")]
	public string RewardFaction { get; set; }

	[XmlElement("Region")]
	public string Region { get; set; }

	[XmlElement("Text")]
	public string Text { get; set; }
	#endregion
}

public class GameChar
{

	[XmlAttribute("spriteName")]
	public string SpriteName { get; set; }

	[XmlAttribute("charName")]
	public string CharName { get; set; }

}

/// <summary>
/// Filled from each Difficulty item; several names differ, for example StatePassive fills
/// PassiveRatio and StartingRatioRed fills RatioRed.
/// </summary>
public class GameDifficulty
{

	[XmlElement("StartingCash")]
	public int StartingCash { get; set; }

	[XmlElement("CartelIncomeFactor")]
	public float CartelIncomeFactor { get; set; }

	[XmlElement("StatePassive")]
	public float PassiveRatio { get; set; }

	[XmlElement("StateAggressive")]
	public float AggressiveRatio { get; set; }

	[XmlElement("CorruptionGainMin")]
	public int CorruptionGainMin { get; set; }

	[XmlElement("CorruptionGainMax")]
	public int CorruptionGainMax { get; set; }

	[XmlElement("AttackRewardMin")]
	public int AttackRewardMin { get; set; }

	[XmlElement("AttackRewardMax")]
	public int AttackRewardMax { get; set; }

	[XmlElement("StartingRatioPolice")]
	public float RatioPolice { get; set; }

	[XmlElement("StartingRatioRed")]
	public float RatioRed { get; set; }

	[XmlElement("StartingRatioGreen")]
	public float RatioGreen { get; set; }

	[XmlElement("StartingRatioYellow")]
	public float RatioYellow { get; set; }

	[XmlElement("StartingRatioOrange")]
	public float RatioOrange { get; set; }

	[XmlElement("StartingRatioPurple")]
	public float RatioPurple { get; set; }
}

/// <summary>
/// Keeps only the name attribute of a Tag element; any text inside it is not read by this type.
/// </summary>
public class Tag
{
	[XmlAttribute("name")]
	public string tagName { get; set; }
}

[System.Serializable]
[XmlRoot("Languages")]
public class Language
{
	[XmlAttribute("languageName")]
	public string languageName { get; set; }

    [XmlArray("Tags"), XmlArrayItem("Tag")]
	public Tag[] tags { get; set; }
}

/// <summary>
/// Reads the same Languages/Language/Tags/Tag layout as Language, but keeps each Tag's inner text
/// as a string instead of its name attribute, and does not read languageName.
/// </summary>
[System.Serializable]
[XmlRoot("Languages")]
public class LanguageText
{
    [XmlArray("Tags"), XmlArrayItem("Tag")]
    public String[] text{ get; set; }
}

[System.Serializable]
[XmlRoot("Data")]
public class AllText
{
    [XmlArray("Languages"), XmlArrayItem("Language")]
    public Language[] languages { get; set; }
}

/// <summary>
/// Differs from AllText only in item type, so a file of that layout can be loaded either as tag
/// names (AllText) or as tag texts (AllTexts).
/// </summary>
[System.Serializable]
[XmlRoot("Data")]
public class AllTexts
{
    [XmlArray("Languages"), XmlArrayItem("Language")]
    public LanguageText[] languages { get; set; }
}

public static class GameDataManager{

	/// <summary>
	/// Resources.Load takes a path relative to a Resources folder, without extension. filepath is
	/// joined with no separator, so it must end in '/', for example "Text/" + "Lang" gives
	/// "Text/Lang". If no TextAsset is found, _xml is null and reading its bytes throws
	/// NullReferenceException.
	/// </summary>
	public static Language[] LoadLocalisationText(string filename, string filepath = "")
	{
		TextAsset _xml = Resources.Load(filepath + filename) as TextAsset;

		AllText tempLocalisation = new AllText();
		MemoryStream stream = new MemoryStream(_xml.bytes);
		XmlReader reader = XmlReader.Create(stream);

		XmlSerializer serialiser = new XmlSerializer(typeof(AllText));
		tempLocalisation = (AllText)serialiser.Deserialize(reader);
		stream.Close();

		return tempLocalisation.languages;
	}

    /// <summary>
    /// Same steps as LoadLocalisationText but with AllTexts, returning each language's tag texts in
    /// file order.
    /// </summary>
    public static LanguageText[] LoadLocalisationLanguageText(string filename, string filepath = "")
	{
		TextAsset _xml = Resources.Load(filepath + filename) as TextAsset;

		AllTexts tempLocalisation = new AllTexts();
		MemoryStream stream = new MemoryStream(_xml.bytes);
		XmlReader reader = XmlReader.Create(stream);

		XmlSerializer serialiser = new XmlSerializer(typeof(AllTexts));
		tempLocalisation = (AllTexts)serialiser.Deserialize(reader);
		stream.Close();

		return tempLocalisation.languages;
	}
	
	/// <summary>
	/// Same loading steps with GameStats as root; malformed XML or a different root element makes
	/// Deserialize throw InvalidOperationException.
	/// </summary>
	public static GameStats LoadGameData(string filename, string filepath = "")
	{
		TextAsset _xml = Resources.Load(filepath + filename) as TextAsset;
		
		GameStats tempData = new GameStats ();
		MemoryStream stream = new MemoryStream (_xml.bytes);
		XmlReader reader = XmlReader.Create (stream);
		
		XmlSerializer serialiser = new XmlSerializer (typeof(GameStats));
		tempData = (GameStats)serialiser.Deserialize (reader);
		stream.Close ();
		
		return tempData;
	}

	public static XMLRegion LoadRegionData(string filename, string filepath = "")
	{
		TextAsset _xml = Resources.Load(filepath + filename) as TextAsset;
		
		XMLRegion tempData = new XMLRegion ();
		MemoryStream stream = new MemoryStream (_xml.bytes);
		XmlReader reader = XmlReader.Create (stream);
		
		XmlSerializer serialiser = new XmlSerializer (typeof(XMLRegion));
		tempData = (XMLRegion)serialiser.Deserialize (reader);
		stream.Close ();
		
		return tempData;
	}

	public static XMLEvents LoadEventData(string filename, string filepath = "")
	{
		TextAsset _xml = Resources.Load(filepath + filename) as TextAsset;
		
		XMLEvents tempData = new XMLEvents ();
		MemoryStream stream = new MemoryStream (_xml.bytes);
		XmlReader reader = XmlReader.Create (stream);
		
		XmlSerializer serialiser = new XmlSerializer (typeof(XMLEvents));
		tempData = (XMLEvents)serialiser.Deserialize (reader);
		stream.Close ();
		
		return tempData;
	}

    /// <summary>
    /// Picks a base directory by runtime platform and returns a full path; any platform other than
    /// the three checked gets a single-space string, not null or empty.
    /// </summary>
    public static String pathForDocumentsFile(String filename)
    {
        if(Application.platform == RuntimePlatform.IPhonePlayer)
        {
            // Drops the last five characters of dataPath, then cuts at the last '/', then adds
            // Documents. For example, "/a/b/Game.app/Data" becomes "/a/b/Game.app", then "/a/b",
            // then "/a/b/Documents/save.xml".
            String path = Application.dataPath.Substring(0, Application.dataPath.Length - 5);
			path = path.Substring(0, path.LastIndexOf('/'));
            return Path.Combine(Path.Combine(path, "Documents" ), filename );
        }

        if (Application.platform == RuntimePlatform.Android)
        {
			// Uses the parent of persistentDataPath: "/x/y/files" becomes "/x/y", then
			// "/x/y/save.xml".
			String path = Application.persistentDataPath;
			path = path.Substring(0, path.LastIndexOf('/'));
            return Path.Combine(  path,filename );
        }

        if (Application.platform == RuntimePlatform.OSXPlayer)
        { 
			String path = Application.dataPath;
			// If the path holds no '/', LastIndexOf returns -1 and Substring throws
			// ArgumentOutOfRangeException; the other two branches behave the same way.
			path = path.Substring(0, path.LastIndexOf('/'));
			
			Debug.Log(path+filename + "YAAY " + path);
			
            // Joined without a separator, unlike the branches above: "/Apps/Game.app/Contents"
            // gives "/Apps/Game.app", and "save.xml" turns that into "/Apps/Game.appsave.xml".
            // filename needs a leading '/' to land inside that folder.
            return path + filename;
        }
        return " ";
    }

	public static void Initialise()
	{
	}
}
