using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base for map nodes. mpChildren lists connected node objects and is never null after Awake.
/// </summary>
public class CNode : MonoBehaviour
{
	private UIAtlas mAtlas;
	private string mTextureName;
	public string mNodeName = "Test";
	public List<GameObject> mpChildren;
	// Use this for initialization
	void Awake () 
	{
		if( mpChildren == null)
		{
			mpChildren = new List<GameObject>();	
		}	
	}
	
	// Update is called once per frame
	void Update () 
	{
		
	}
	
	void OnSceneGUI()
    {
		
	}
	
}
