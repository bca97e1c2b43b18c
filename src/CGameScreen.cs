/*
 * Base component for a UI screen. It reapplies the stored sound-effect volume each time it is
 * enabled and has empty virtual hooks for initialisation and button events that subclasses
 * override. It also has helpers to destroy the screen and to keep the one background that fits the
 * camera aspect.
 */
using UnityEngine;

public class CGameScreen : MonoBehaviour
{
	public float mfFadeOutTime;
	public float mfFadeInTime;

	public void OnEnable()
	{
		CSoundManager.SetVolumeSFXAll( CSoundManager.SFXVolume );
	}

	public virtual void Initialise()
	{
	}
	#region ButtonScripts
	public virtual void OnEntry()
	{
	}
	public virtual void OnExit()
	{		
	}
	public virtual void OnClick()
	{
	}
	public virtual void OnMouseOver()
	{
	}
	public virtual void OnMouseOut()
	{
	}
	public virtual void OnPress()
	{	
	}
	public virtual void OnRelease()
	{
	}
	public virtual void OnDoubleClick()
	{
	}
	
	public virtual void OnButtonPress()
	{		
	}
	#endregion
	#region Screen Utilities	
	public void DestroySelf()
	{
		DestroyImmediate(gameObject);
	}
	
	/// <summary>
	/// Keeps one background by camera aspect and destroys the other two. 16:9 (about 1.78) keeps
	/// BackgroundWide, 4:3 (about 1.33) keeps Background, and 1.5 up to just under 1.6, such as
	/// 3:2, keeps BackgroundStandard. Each branch destroys only when the child it probes still
	/// exists, so a second call just returns the kept object.
	/// </summary>
	protected GameObject RemoveBackgrounds( Transform parentTransform )
	{
		if( CUIManager.mpCamera.aspect >= 1.6f )
		{
			if(parentTransform.FindChild("Background")!=null)
			{
				DestroyImmediate(parentTransform.FindChild ("BackgroundStandard").gameObject);				
				DestroyImmediate(parentTransform.FindChild ("Background").gameObject);
			}
			
			return parentTransform.FindChild( "BackgroundWide" ).gameObject;			
		}
		else if ( CUIManager.mpCamera.aspect < 1.5f )
		{
			if(parentTransform.FindChild( "BackgroundStandard" )!=null)
			{
				DestroyImmediate(parentTransform.FindChild ("BackgroundStandard").gameObject);				
				DestroyImmediate(parentTransform.FindChild ("BackgroundWide").gameObject);
			}
			
			return parentTransform.FindChild( "Background" ).gameObject;
		}
		
		if(parentTransform.FindChild("BackgroundWide")!=null)
		{
			DestroyImmediate(parentTransform.FindChild ("BackgroundWide").gameObject);
			DestroyImmediate(parentTransform.FindChild ("Background").gameObject);
		}
		
		return parentTransform.FindChild( "BackgroundStandard" ).gameObject;
	}
	
	
	
	#endregion
}
