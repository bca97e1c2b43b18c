/*
 * Places a LanguageSelection and a CGraphics component on new game objects, the way a scene holds
 * them, and checks them through their own code. Two helpers build the inputs: a language text
 * asset made from a UTF-8 string, and an atlas on its own GameObject that holds sprites by name.
 * The language test checks that a null slot is left out of the popup, and that setting the popup's
 * selection changes Localization.instance's current language. The graphics tests check which atlas
 * a created sprite is taken from, and which parent it ends up under.
 */
using System.Text;
using UnityEngine;
using Xunit;

/// <summary>
/// The two components a scene places and no code of the game creates: each is placed here as a
/// scene would hold it and run through its own code.
/// </summary>
public class SceneComponentTests
{
	static TextAsset Language(string sName, string sText)
	{
		// The asset's name is the language name that the popup lists. Its bytes are the UTF-8
		// encoding of the text, for example a single "Title = Hello" line.
		return new TextAsset(sName, Encoding.UTF8.GetBytes(sText));
	}

	static UIAtlas Atlas(string sName, params string[] pSprites)
	{
		// The GameObject name is what matters here: the CGraphics test expects only atlases named
		// as reference atlases to be searched. The sprite entries are added in the order given.
		UIAtlas pAtlas = new GameObject(sName).AddComponent<UIAtlas>();

		foreach (string sSprite in pSprites)
		{
			pAtlas.spriteList.Add(new UIAtlas.Sprite { name = sSprite });
		}
		return pAtlas;
	}

	[Fact]
	public void LanguageSelectionListsTheLanguagesAndChoosingOneSwitchesLocalization()
	{
		GameStart.Start();
		Localization pLocalization = new GameObject("Localization").AddComponent<Localization>();
		// The null between the two languages checks that an empty slot is skipped. The popup is
		// expected to list only the two named languages, in array order.
		pLocalization.languages = new[] { Language("English", "Title = Hello"), null, Language("Spanish", "Title = Hola") };
		// Spanish is made current before the selector is added, and English comes first in the
		// list. A Spanish selection therefore has to come from the localization, not from the
		// first item.
		pLocalization.currentLanguage = "Spanish";

		GameObject pObject = new GameObject("Language");
		UIPopupList pList = pObject.AddComponent<UIPopupList>();
		pObject.AddComponent<LanguageSelection>();
		// Gives the newly added LanguageSelection time to fill the popup before its items are
		// read.
		Host.Wait(0.1f);

		Assert.Equal(new[] { "English", "Spanish" }, pList.items);
		Assert.Equal("Spanish", pList.selection);
		Assert.Same(pObject, pList.eventReceiver);

		// The language is expected to change without any wait, as soon as the selection is set.
		pList.selection = "English";
		Assert.Equal("English", Localization.instance.currentLanguage);
	}

	[Fact]
	public void CGraphicsAddsASpriteFromAReferenceAtlasToTheGameLayer()
	{
		// Gameplay has to be on screen before CGraphics is made, because sprites created without a
		// parent are expected to go under the game screen's GameLayer child.
		GameStart.ToMainMenu();
		Assert.True(Host.Press("MainMenu/No_Button"));
		Assert.True(Host.Press("Difficulty/Easy_Button"));
		Assert.NotNull(Host.Shown("Gameplay"));

		// This atlas holds Badge, but its name does not mark it as a reference atlas, so the last
		// assertion expects CreateSprite to return null for Badge.
		Atlas("Menu Atlas", "Badge");
		UIAtlas pReference = Atlas("Map Reference Atlas", "Token");
		UIAtlas pSecondReference = Atlas("Unit Reference Atlas", "Officer");
		CGraphics pGraphics = new GameObject("Graphics").AddComponent<CGraphics>();

		// No parent is passed here. The sprite goes under GameLayer at the given 2D position, with
		// z left at 0.
		UISprite pSprite = pGraphics.CreateSprite("Token", new Vector2(10.0f, 20.0f), 0.0f, Vector2.one);
		Assert.Same(CUIManager.GetGameScreenChild("GameLayer").transform, pSprite.transform.parent);
		Assert.Same(pReference, pSprite.atlas);
		Assert.Equal("Token", pSprite.spriteName);
		Assert.Equal(new Vector3(10.0f, 20.0f, 0.0f), pSprite.transform.localPosition);

		// A sprite that only a later reference atlas holds gets that atlas.
		UISprite pOfficer = pGraphics.CreateSprite("Officer", Vector2.zero, 0.0f, Vector2.one);
		Assert.Same(pSecondReference, pOfficer.atlas);
		// The atlas chosen really does hold a sprite entry under the name the sprite was given.
		Assert.NotNull(pOfficer.atlas.GetSprite(pOfficer.spriteName));

		// Only atlases named as reference atlases are searched.
		Assert.Null(pGraphics.CreateSprite("Badge", Vector2.zero, 0.0f, Vector2.one));
	}

	[Fact]
	public void CGraphicsPlacesUnderTheParentPassedAndReparentsIntoALayer()
	{
		GameStart.Start();
		Atlas("Reference Atlas", "Token");
		CGraphics pGraphics = new GameObject("Graphics").AddComponent<CGraphics>();
		GameObject pParent = new GameObject("Parent");
		GameObject pLayer = new GameObject("Layer");

		// When a parent is passed, it is used instead of the game layer.
		UISprite pSprite = pGraphics.CreateSprite("Token", Vector2.zero, 0.0f, Vector2.one, pParent);
		Assert.Same(pParent.transform, pSprite.transform.parent);

		Assert.True(CGraphics.AddSpriteToLayer(pSprite.gameObject, pLayer));
		Assert.Same(pLayer.transform, pSprite.transform.parent);
		// A null layer makes AddSpriteToLayer report false, and the sprite keeps the parent it
		// had.
		Assert.False(CGraphics.AddSpriteToLayer(pSprite.gameObject, null));
		Assert.Same(pLayer.transform, pSprite.transform.parent);
	}
}
