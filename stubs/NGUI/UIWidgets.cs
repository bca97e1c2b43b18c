// Stand-in for NGUI's drawing classes (UIWidget, UILabel, UISprite, UIPanel, UIAtlas): they keep the
// state the game sets (text, sprite name, colour, alpha, depth, pivot); nothing is drawn.
using System.Collections.Generic;
using UnityEngine;

public abstract class UIWidget : MonoBehaviour
{
	public enum Pivot { Center }

	public Color color = Color.white;
	public int depth;
	public Pivot pivot = Pivot.Center;

	/// <summary> The colour's alpha; setting it keeps r, g, b. </summary>
	public float alpha
	{
		get { return color.a; }
		set { color = new Color(color.r, color.g, color.b, value); }
	}

	/// <summary> Nothing is drawn, so there is no size to fit. </summary>
	public virtual void MakePixelPerfect() { }

	/// <summary> Nothing is drawn, so there is nothing to rebuild. </summary>
	public virtual void MarkAsChanged() { }
}

public class UILabel : UIWidget
{
	public string text = "";
}

public class UISprite : UIWidget
{
	public UIAtlas atlas;
	public string spriteName;
}

public class UIPanel : MonoBehaviour
{
	public float alpha = 1f;
}

public class UIAtlas : MonoBehaviour
{
	[System.Serializable]
	public class Sprite
	{
		public string name;
	}

	public List<Sprite> spriteList = new List<Sprite>();

	/// <summary> The sprite of that name in the list, or null. </summary>
	public Sprite GetSprite(string name)
	{
		if (string.IsNullOrEmpty(name)) return null;
		foreach (Sprite s in spriteList)
			if (s != null && s.name == name) return s;
		return null;
	}
}
