/*
 * Creates NGUI sprites from reference atlases. Awake gathers every loaded UIAtlas whose name
 * contains "Reference Atlas". GetTexture searches those atlases by sprite name, and CreateSprite
 * adds a centred, pixel-perfect UISprite under the GameLayer screen child or under a given parent.
 */
using System.Collections.Generic;
using UnityEngine;

public class CGraphics : MonoBehaviour {
	
	List<UIAtlas> pAtlases;
	
	void Awake()
	{
		pAtlases= new List<UIAtlas>();
		UIAtlas[] atlases = Resources.FindObjectsOfTypeAll(typeof(UIAtlas)) as UIAtlas[];
		
		foreach( UIAtlas atlas in atlases)
		{
			if(atlas.name.Contains("Reference Atlas"))
			{
				pAtlases.Add( atlas );
				
			}
		}
	}
	
	public void SetSpriteTexture( UISprite pSprite, UIAtlas.Sprite pTexture)
	{
	}
	
	public UISprite CreateSprite( UIAtlas.Sprite pTexture, Vector2 position, float rotation, Vector2 scale, GameObject pParent = null)
	{
		
		if(pTexture == null)
		{
			Debug.Log("Incorrect texture");
			return null;
		}
		
		// A given parent replaces GameLayer before the null check, so creation still works when
		// the screen has no GameLayer child.
		GameObject parent = CUIManager.GetGameScreenChild("GameLayer");
		if(pParent!=null)
		{
			parent = pParent;	
		}
		
		if( parent == null )
		{
			Debug.Log("Incorrect Parent");
			return null;	
		}

		UISprite lSprite = NGUITools.AddWidget<UISprite>( parent );
		
		// Position and scale are local to the parent, and the rotation is applied about the local
		// forward axis.
		lSprite.transform.localPosition = position;
		lSprite.transform.RotateAroundLocal( Vector3.forward, rotation);
		lSprite.transform.localScale = scale;
		// New sprites use the reference atlas that holds their sprite.
		lSprite.atlas = pAtlases.Find(a => a.spriteList.Contains(pTexture));        
		lSprite.spriteName = pTexture.name;        
        lSprite.depth = 0;
        lSprite.pivot = UIWidget.Pivot.Center;        
		lSprite.MakePixelPerfect();
		lSprite.MarkAsChanged();
		return lSprite;
	}
	
	public UISprite CreateSprite( string textureName, Vector2 position, float rotation, Vector2 scale, GameObject pParent = null)
	{
		UIAtlas.Sprite pTexture = GetTexture(textureName);
		if( pTexture == null )
		{
			Debug.Log("Failed to find texture through textureName");
			return null;
		}
		
		return CreateSprite(pTexture, position, rotation, scale, pParent);
	}

	public UIAtlas.Sprite GetTextureFromAtlas( string sTextureName, UIAtlas pAtlas )
	{
		return pAtlas.GetSprite( sTextureName );
	}
	
	public UIAtlas.Sprite GetTexture( string sTextureName )
	{		
		// Atlases are searched in the order Awake found them, so when two atlases hold the same
		// name the first one wins.
		foreach( UIAtlas atlas in pAtlases)
		{
			UIAtlas.Sprite sprite = atlas.GetSprite(sTextureName);
			if(sprite!=null)
			{
				return sprite;
			}
		}
		
		return null;
	}

	/// <summary>
	/// Only reparents the transform. It returns false and changes nothing when either object is
	/// null.
	/// </summary>
	public static bool AddSpriteToLayer( GameObject pSprite, GameObject pLayer )
	{
		if(pSprite == null || pLayer == null)
		{
			return false;
		}
		
		pSprite.transform.parent = pLayer.transform;
		return true;
	}
}
