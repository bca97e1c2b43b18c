/*
 * Loads three sets of localised strings (general text, tutorial text and help guide text) from XML
 * through GameDataManager and serves them by tag. Initialise builds one table per set, mapping
 * each language name to a dictionary of tag to text. Setting ActiveLanguage then picks the current
 * dictionary in each table, and GetText reads from whichever table the caller names. Initialise
 * must run before ActiveLanguage is read or set, and ActiveLanguage must be set before GetText,
 * because all six fields start null. GetTextFromLanguage reads the general table directly and
 * needs no active language.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Xml.Schema;

public static class CLocalisationManager
{
    /// <summary>
    /// Maps each language name to its tag-to-text dictionary for the general text; the tutorial and
    /// help guide pairs below follow the same shape.
    /// </summary>
    private static Dictionary<string, Dictionary<string, string>> mpLocalisedTexts;
    /// <summary>
    /// Points at one of the dictionaries held in mpLocalisedTexts, not at a copy, so the
    /// ActiveLanguage getter can find its language name by reference comparison.
    /// </summary>
    private static Dictionary<string, string> mpCurrentLanguage;

    private static Dictionary<string, Dictionary<string, string>> mpLocalisedTutorialTexts;
    private static Dictionary<string, string> mpCurrentTutorialLanguage;

    private static Dictionary<string, Dictionary<string, string>> mpLocalisedHelpGuideTexts;
    private static Dictionary<string, string> mpCurrentHelpGuideLanguage;

    public static string ActiveLanguage
    {
        // Returns the first language whose dictionary is the current one, compared by reference.
        // It checks the general table first, then tutorial, then help guide, and returns a single
        // space when no table has a current language.
        get
        {
            foreach (KeyValuePair<string, Dictionary<string, string>> kvp in mpLocalisedTexts)
            {
                if (kvp.Value == mpCurrentLanguage)
                {
                    return kvp.Key;
                }
            }

            foreach (KeyValuePair<string, Dictionary<string, string>> kvp in mpLocalisedTutorialTexts)
            {
                if (kvp.Value == mpCurrentTutorialLanguage)
                {
                    return kvp.Key;
                }
            }

            foreach (KeyValuePair<string, Dictionary<string, string>> kvp in mpLocalisedHelpGuideTexts)
            {
                if (kvp.Value == mpCurrentHelpGuideLanguage)
                {
                    return kvp.Key;
                }
            }

            return " ";
        }
        // Each table is switched on its own. A language missing from one table is logged and
        // leaves that table's previous current dictionary in place, so the tables can end up on
        // different languages.
        set
        {
            //Load Normal Language
            if (mpLocalisedTexts.ContainsKey(value))
            {
                foreach (KeyValuePair<string, Dictionary<string, string>> kvp in mpLocalisedTexts)
                {
                    if (kvp.Key.Equals(value))
                    {
                        mpCurrentLanguage = kvp.Value;
                    }
                }
            }
            else
            {
                Debug.Log("Could not find Language");
            }

            //Load Tutorial Language
            if (mpLocalisedTutorialTexts.ContainsKey(value))
            {
                foreach (KeyValuePair<string, Dictionary<string, string>> kvp in mpLocalisedTutorialTexts)
                {
                    if (kvp.Key.Equals(value))
                    {
                        mpCurrentTutorialLanguage = kvp.Value;
                    }
                }
            }
            else
            {
                Debug.Log("Could not find Tutorial Language");
            }

            //Load Help Guide Language
            if (mpLocalisedHelpGuideTexts.ContainsKey(value))
            {
                foreach (KeyValuePair<string, Dictionary<string, string>> kvp in mpLocalisedHelpGuideTexts)
                {
                    if (kvp.Key.Equals(value))
                    {
                        mpCurrentHelpGuideLanguage = kvp.Value;
                    }
                }
            }
            else
            {
                Debug.Log("Could not find HelpGuide Language");
            }
        }
    }

    public static void Initialise()
    {
        // These new tables replace the old ones, so after a repeat call ActiveLanguage must be set
        // again for the current dictionaries to refer to the new tables.
        mpLocalisedTexts = new Dictionary<string, Dictionary<string, string>>();
        mpLocalisedTutorialTexts = new Dictionary<string, Dictionary<string, string>>();
        mpLocalisedHelpGuideTexts = new Dictionary<string, Dictionary<string, string>>();

        //Load the root XML
        Language[] allText = GameDataManager.LoadLocalisationText("AllText","XML/");
        // Each Language entry gives a language name and its tag names. The LanguageText entry at
        // the same index gives the strings, matched to the tags position by position.
        LanguageText[] langText = GameDataManager.LoadLocalisationLanguageText("AllText","XML/");

        //Load the XMLs
        Language[] tutorialText = GameDataManager.LoadLocalisationText("TutorialText","XML/");
        LanguageText[] langTextTutorial = GameDataManager.LoadLocalisationLanguageText("TutorialText","XML/");

        Language[] helpGuideText = GameDataManager.LoadLocalisationText("HelpGuide", "XML/");
        LanguageText[] langTextHelpGuide = GameDataManager.LoadLocalisationLanguageText("HelpGuide", "XML/");

        //Save the texts into the localised text data structures
        for (int i = 0; i < tutorialText.GetLength(0); i++)
        {
            Dictionary<string, string> textSet = new Dictionary<string, string>();
            for (int j = 0; j < tutorialText[i].tags.GetLength(0); j++)
            {
                // Tag j pairs with text j of the same language; for example, tags A and B with
                // texts Hello and Bye give {A: Hello, B: Bye}. A repeated tag or language name
                // makes Dictionary.Add throw.
                textSet.Add(tutorialText[i].tags[j].tagName, langTextTutorial[i].text[j]);
            }
            mpLocalisedTutorialTexts.Add(tutorialText[i].languageName, textSet);
        }

        for (int i = 0; i < allText.GetLength(0); i++)
        {
            Dictionary<string, string> textSet = new Dictionary<string, string>();
            for (int j = 0; j < allText[i].tags.GetLength(0); j++)
            {
                textSet.Add(allText[i].tags[j].tagName, langText[i].text[j]);
            }
            mpLocalisedTexts.Add(allText[i].languageName, textSet);
        }

        for (int i = 0; i < helpGuideText.GetLength(0); i++)
        {
            Dictionary<string, string> textSet = new Dictionary<string, string>();
            for (int j = 0; j < helpGuideText[i].tags.GetLength(0); j++)
            {
                textSet.Add(helpGuideText[i].tags[j].tagName, langTextHelpGuide[i].text[j]);
            }
            mpLocalisedHelpGuideTexts.Add(helpGuideText[i].languageName, textSet);
        }

    }

    public enum ETextType
    {
        EAllText, EHelpGuideText, ETutorialText
    }
    //Get the text according to the tag according to Texttype
    public static string GetText(string tagName, ETextType eTextType = CLocalisationManager.ETextType.EAllText)
    {
        // An unknown tag falls through to a readable message instead of throwing, so missing
        // strings show up on screen.
        if (eTextType == ETextType.EAllText)
        {
            if (mpCurrentLanguage.ContainsKey(tagName))
            {
                return mpCurrentLanguage[tagName];
            }
        }
        else if (eTextType == ETextType.ETutorialText)
        {
            if (mpCurrentTutorialLanguage.ContainsKey(tagName))
            {
                return mpCurrentTutorialLanguage[tagName];
            }
        }
        else if (eTextType == ETextType.EHelpGuideText)
        {
            if (mpCurrentHelpGuideLanguage.ContainsKey(tagName))
            {
                return mpCurrentHelpGuideLanguage[tagName];
            }
        }

        return "Cannot find Localication Text from Tag: " + tagName;
    }

    public static string GetTextFromLanguage( string languageName,string tagName)
    {
        // Reads only the general table and ignores ActiveLanguage. Both the language and the tag
        // must exist, or a message naming both is returned.
        if (mpLocalisedTexts.ContainsKey(languageName) && mpLocalisedTexts[languageName].ContainsKey(tagName))
        {
            return mpLocalisedTexts[languageName][tagName];
        }

        return "Cannot find Localication Text from Tag: " + tagName + "  Language: " + languageName;
    }
}
