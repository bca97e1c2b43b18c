/*
 * A map region component that holds an owning faction, a committed troop count, a pending troop
 * change, a bonus type and its neighbouring regions, and keeps its child sprites and labels in
 * step with them. Awake turns the inherited mpChildren objects into neighbours, finds child
 * widgets by path and instantiates a bonus prefab under the troop object. Deployment runs
 * StartTroopDeployment, then the temp-troop methods, then ApplyTempTroop or CancelTroopDeployment.
 * Changes of selection, selectability, fog or owner repaint through SetRegionColour, which reads
 * the owner's colours, so a faction must be set before any of these run.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

public class CRegion : CNode
{
	public GameObject mpTroop;
	public UISprite mpSpriteColour;
	
	public UISprite mpTroopColour;
	UISprite mpTroopHigh;
	UISprite mpTroopUnknown;
	UILabel mpLabel;
	
	public GameObject mpRegionCPanel;
	
	public UISprite mpBonusHigh;
	public UISprite mpBonusIcon;
	
	UILabel mpTroopChangeText;
	
	public ERegionBonus meBonusRegion			= ERegionBonus.RB_None;
			
	public CFaction mpFaction;
	public EFaction meInitialFaction;
			
	public float mnBonusAmount;
			
	public int mnIncome;
	public int mnTroops;
	/// <summary>
	/// Pending change during deployment. It is shown on top of mnTroops and becomes negative after
	/// bribes.
	/// </summary>
	public int mnTroopsTemp;

	/// <summary>
	/// While this is set, SetFOW ignores updates and RegionFOW reports false, but mbFOW keeps its
	/// last value.
	/// </summary>
	bool mbFOWOverride;
	bool mbFOW;
	
	bool mbIsSelected;
	bool mbIsSelectable;
	bool mbIsDeploying;
	
	GameObject mpBonusObject;	
	public List<CRegion> mpConnectedRegions;
	
	#region Accessors and Mutators
	public bool RegionSelected
	{
		get { return mbIsSelected; }
		set
		{
			mbIsSelected = value;
			SetRegionColour();
		}
	}
	public bool RegionSelectable
	{
		get { return mbIsSelectable; }
		set
		{
			mbIsSelectable = value;
			SetRegionColour();
		}
	}
	public bool RegionFOW
	{
		get { return (mbFOW && !mbFOWOverride); }
	}
	public bool RegionDeploying
	{
		get { return mbIsDeploying; }
		set { mbIsDeploying = value; }
	}
	#endregion
	#region MonoBehaviour Implementation
	void Awake()
	{		
		if(mpChildren == null)
		{
			mpChildren = new List<GameObject>();	
		}
		
		mpConnectedRegions = new List<CRegion>();		
		// Each object in mpChildren must carry a CRegion. Otherwise GetComponent yields null, a
		// null neighbour enters the list, and the later neighbour loops dereference it.
		foreach(GameObject go in mpChildren)
		{
			mpConnectedRegions.Add((CRegion)go.GetComponent("CRegion"));
		}
				
		mpSpriteColour 	= (UISprite)transform.FindChild("Region-C-Panel/Region-Colour").gameObject.GetComponent("UISprite");
		mpRegionCPanel 	= transform.FindChild("Region-C-Panel").gameObject;
			
		Transform lTransform = transform.FindChild("Region-Troops");
		mpTroop 		= lTransform.gameObject;		
		mpTroopColour 	= (UISprite)lTransform.FindChild("Region-TroopColour").gameObject.GetComponent("UISprite");
		mpTroopHigh 	= (UISprite)lTransform.FindChild("Region-TroopHighlight").gameObject.GetComponent("UISprite");
		mpLabel 		= (UILabel)lTransform.FindChild("Region-TroopNumber").gameObject.GetComponent("UILabel");
		mpTroopUnknown 	= (UISprite)lTransform.FindChild("Region-TroopNumberUnknown").gameObject.GetComponent("UISprite");
		mpTroopHigh.alpha = 1.0f;

		mpLabel.text 	= mnTroops.ToString();
		
		mbFOW 			= true;
		
		mnTroopsTemp 	= 0;
		// The starting count from the stats data replaces any value set earlier, so
		// CStatsManager.Initialise must already have run.
		mnTroops		= CStatsManager.Stats.StartingTroops;
						
		mbFOWOverride 	= false;
		mbIsSelected 	= false;
		mbIsSelectable 	= true;	
		mbIsDeploying 	= false;
			
		//Load Bonus Object Image for future manipulation.	
		mpBonusHigh = null;
			
		GameObject lpTempBonusObject = Resources.Load("Prefabs/Region/RegionBonus") as GameObject;
		mpBonusObject = Instantiate(lpTempBonusObject) as GameObject;
		mpBonusObject.name = lpTempBonusObject.name;
		mpBonusObject.transform.parent = mpTroop.transform;
		mpBonusObject.transform.localPosition = Vector3.zero;
		mpBonusObject.transform.localScale = Vector3.one;
			
		// The instance's own UIPanel is removed so that its widgets sit under the region's
		// existing panels.
		DestroyImmediate(mpBonusObject.GetComponent<UIPanel>());
			
		Transform lpTransform;
		lpTransform = mpBonusObject.transform;
			
			
		mpBonusHigh = ((UISprite)lpTransform.FindChild("Region_Bonus_Color").gameObject.GetComponent("UISprite"));
		mpBonusIcon = ((UISprite)lpTransform.FindChild("Region_Bonus_Icon").gameObject.GetComponent("UISprite"));
		mpTroopChangeText = ((UILabel)lpTransform.FindChild("Troop_Placement_Text").gameObject.GetComponent("UILabel"));
		SetBonusIcon();
	}
	void Update()
	{
	}
	
	void SetBonusIcon()
	{
		string lsIconName = string.Empty;
		
		switch( meBonusRegion )
		{
			case ERegionBonus.RB_Attack:
				lsIconName = "Bonus_Icon_Attack";
				break;
			case ERegionBonus.RB_Defence:
				lsIconName = "Bonus_Icon_Defense";
				break;
			case ERegionBonus.RB_Income:
				lsIconName = "Bonus_Icon_Funds";
				break;
			case ERegionBonus.RB_Corruption:
				// Corruption gets no icon in multiplayer, so the bonus object is hidden there.
				// HasBonusIcon reports the same case.
				if(CGameManager.meGameMode != EGameMode.GM_Multiplayer )
				{
					lsIconName = "Corruption_Icon_Small";
				}
				break;
			case ERegionBonus.RB_UnitCost:
				lsIconName = "Bonus_Icon_Troops";
				break;
			default:
				// Any other value, RB_None included, is stored as RB_None so that later checks see
				// a single no-bonus value.
				meBonusRegion = ERegionBonus.RB_None;
				break;
		}
		
		if( !(lsIconName.Equals(string.Empty)) )
		{
			//Add the appropriate Icon
			UISprite lBonusIcon = ((UISprite)mpBonusObject.transform.FindChild("Region_Bonus_Icon").gameObject.GetComponent("UISprite"));
			lBonusIcon.spriteName = lsIconName;
			lBonusIcon.MarkAsChanged();
			lBonusIcon.MakePixelPerfect();
			
			mpBonusIcon.alpha = 1.0f;
			mpTroopChangeText.alpha = 0.0f;
		}
		else
		{
			mpBonusObject.SetActiveRecursively(false);
		}
	}
	
	#endregion	
	#region Region
	public Vector3 GetCentre()
	{
		Vector3 lCentre = mpTroopColour.transform.position;
		lCentre.z = -1.0f;
		return lCentre;
	}
	
	public void AddTroops( int nTroops )
	{
		mnTroops += nTroops;
		mpLabel.text = mnTroops.ToString();
	}
	
	/// <summary>
	/// Clamps at zero: 3 troops minus 5 leaves 0. AddTroops has no such clamp.
	/// </summary>
	public void RemoveTroops( int nTroops )
	{
		mnTroops -= nTroops;
		if(mnTroops<0)
		{
			mnTroops = 0;
		}
		mpLabel.text = mnTroops.ToString();
	}
	
	public void SetTroops(int nTroops)
	{		
		mnTroops = nTroops;
		if(mnTroops<0)
		{
			mnTroops = 0;
		}
		mpLabel.text = mnTroops.ToString();
	}
	
	#region Troop Deployment
	
	public void AddTempTroop()
	{
		mnTroopsTemp++; 
		// A negative count already carries a minus sign, so "+" is added only from zero up: -2 to
		// -1 shows "-1", and 0 to 1 shows "+1".
		mpTroopChangeText.text = ((mnTroopsTemp < 0)?(string.Empty):("+"))+mnTroopsTemp.ToString();
		mpLabel.text = (mnTroops+mnTroopsTemp).ToString();
	}
	public bool RemoveTempTroop( bool capNegative = true )
	{
		// With capNegative set, the pending count cannot go below zero, and in every case at least
		// one troop stays. 1 troop with 0 pending refuses, while 3 troops with capNegative false
		// go to pending -1, total 2. CanRemoveTempTroop repeats this test and must stay identical.
		if( ( capNegative  && mnTroopsTemp <= 0 ) || ( (mnTroops+mnTroopsTemp) <= 1 ) )
		{
			return false;
		}
		
		mnTroopsTemp--; 
		mpTroopChangeText.text = ((mnTroopsTemp < 0)?(string.Empty):("+"))+mnTroopsTemp.ToString();
		mpLabel.text = (mnTroops+mnTroopsTemp).ToString();
		return true;
	}
	public bool CanRemoveTempTroop( bool capNegative = true )
	{
		if( ( capNegative  && mnTroopsTemp <= 0 ) || ( (mnTroops+mnTroopsTemp) <= 1 ) )
		{
			return false;
		}
		return true;
	}
	
	//Allows temp troops to go into negative amounts
	public bool BribeTempTroop( )
	{
		// Unlike RemoveTempTroop, this may empty the region. 2 troops go to pending -1, then -2
		// with a total of 0, and a third call refuses. The text gets no "+" prefix.
		if( ( mnTroops+mnTroopsTemp ) <= 0 )
		{
			return false;
		}
		
		mnTroopsTemp--; 
		mpTroopChangeText.text = mnTroopsTemp.ToString();
		mpLabel.text = (mnTroops+mnTroopsTemp).ToString();
		return true;
	}
	public bool CanBribeTempTroop( )
	{
		if( ( mnTroops+mnTroopsTemp) <= 0 )
		{
			return false;
		}
		return true;
	}
	
	public bool ReturnTempTroop()
	{
		// Only undoes negative pending counts, stepping back toward zero. At zero or above nothing
		// changes.
		if( mnTroopsTemp >= 0 )
		{
			return false;
		}
		
		mnTroopsTemp++; 
		mpTroopChangeText.text = mnTroopsTemp.ToString();
		mpLabel.text = (mnTroops+mnTroopsTemp).ToString();
		return true;
	}
	public bool CanReturnTempTroop()
	{
		if( mnTroopsTemp >= 0 )
		{
			return false;
		}		
		return true;
	}
	
	/// <summary>
	/// Whether the bonus object shows an icon: not for no bonus, nor for corruption in
	/// multiplayer, whose bonus object SetBonusIcon hides.
	/// </summary>
	bool HasBonusIcon
	{
		get { return !(meBonusRegion == ERegionBonus.RB_None || (meBonusRegion == ERegionBonus.RB_Corruption && CGameManager.meGameMode == EGameMode.GM_Multiplayer)); }
	}
	
	/// <summary>
	/// A region without a bonus icon has its bonus object hidden, so it is shown here to display
	/// the pending count text.
	/// </summary>
	public void StartTroopDeployment()
	{
		// Both branches hide the icon and show the text. Only a region without an icon needs its
		// hidden bonus object switched on first.
		if( !HasBonusIcon )
		{
			mpBonusObject.SetActiveRecursively(true);			
			mpBonusIcon.alpha = 0.0f;
			mpTroopChangeText.alpha = 1.0f;
		}
		else
		{
			mpBonusIcon.alpha = 0.0f;
			mpTroopChangeText.alpha = 1.0f;
		}
		
		mpTroopChangeText.MakePixelPerfect();
		mpTroopChangeText.text = "+0";		
		mnTroopsTemp = 0;
		mbIsDeploying = true;
	}
	
	public void ApplyTempTroop()
	{
		// Must run before CancelTroopDeployment, which zeroes mnTroopsTemp. A negative pending
		// value lowers mnTroops through the same AddTroops call.
		AddTroops(mnTroopsTemp);
		CancelTroopDeployment();
	}
	public void CancelTroopDeployment()
	{
		// Restores the committed count on the label and returns the bonus object to the state
		// SetBonusIcon left it in.
		mpLabel.text = mnTroops.ToString();
		if( !HasBonusIcon )
		{
			mpBonusObject.SetActiveRecursively(false);
		}
		else
		{
			mpBonusIcon.alpha = 1.0f;
			mpTroopChangeText.alpha = 0.0f;
		}
		mnTroopsTemp = 0;
		mbIsDeploying = false;
	}	
	#endregion
	
	public void SetInitialFaction( CFaction faction )
	{
		mpFaction = faction;		
		if( mpFaction != null )
		{
			mpFaction.AddRegion( this );
			SetRegionColour();	
		}
	}

	public void SetNewFaction( CFaction faction )
	{
		// Requires an existing owner and a non-null new faction, since both are dereferenced.
		mpFaction.RemoveRegion( this );
		mpFaction = faction;
		mpFaction.AddRegion( this );		
		
		// The fog is that of the faction whose turn it is: a region it takes and all neighbours
		// lose fog of war, and one that goes to another faction (corruption, an event) is worked
		// out again from its view.
		CFaction lCurrentFaction = CGameManager.mpGame.CurrentFaction;
		if( lCurrentFaction == faction )
		{
			SetFOW( false );
						
			foreach( CRegion region in mpConnectedRegions )
			{				
				region.SetFOW( false );
			}
		}
		else
		{
			DetectFOW( lCurrentFaction );
						
			foreach( CRegion region in mpConnectedRegions )
			{				
				region.DetectFOW( lCurrentFaction );
			}
		}
		
		
		// Repainted here as well, because SetFOW skips repainting while the override is set and
		// the new owner's colours must still show.
		SetRegionColour();
	}
	
	public void SetFOWOverride(bool overrideFOW)
	{
		mbFOWOverride = overrideFOW;		
	}
	
	public bool GetFOW()
	{
		return mbFOW;	
	}
	
	public void SetFOW(bool isFOW)
	{
		if(!mbFOWOverride)
		{
			mbFOW = isFOW;
			SetRegionColour();
		}
	}
	
	public void DetectFOW(CFaction pCurrentFaction)
	{
		// A region the current faction owns is always visible. Otherwise fog lifts only when a
		// neighbour belongs to the current faction, so a region owned by A next to one owned by B
		// is visible while B is current.
		if( mpFaction == pCurrentFaction )
		{
			SetFOW( false );
			return;
		}
		
		bool bHasCurrentFaction = false;

		foreach( CRegion region in mpConnectedRegions )
		{
			if( region.mpFaction == pCurrentFaction )
			{
				bHasCurrentFaction = true;
				break;
			}
		}

		SetFOW( !bHasCurrentFaction );
	}
	
	void SetRegionColour()
	{
		// Fog hides the number and shows the unknown marker. Without fog, the label shows
		// committed plus pending troops.
		if(mbFOW)
		{	
			mpLabel.alpha = 0.0f;
			mpTroopUnknown.gameObject.active = true;	
		}
		else
		{
			mpLabel.alpha = 1.0f;
			mpLabel.text = (mnTroops + mnTroopsTemp).ToString();
			mpTroopUnknown.gameObject.active = false;
		}
		
		// Not selectable outranks selected, so an inactive region never shows the highlight
		// colour.
		if( !mbIsSelectable )
		{
			mpSpriteColour.color = mpFaction.mColourInactive;
		}
		else if(mbIsSelected)
		{
			mpSpriteColour.color = mpFaction.mColourHighlight;
		}
		else
		{
			mpSpriteColour.color = mpFaction.mColourNormal;
		}
		
		mpTroopColour.color = mpSpriteColour.color;
		
		if( mpBonusHigh != null )
		{
			mpBonusHigh.color = mpSpriteColour.color;
		}
	}
	
	
	public bool HasOwnConnection()
	{
		CRegion lpConnected = mpConnectedRegions.Find(delegate(CRegion r) { return r.mpFaction == mpFaction; });
		return lpConnected == null ? false : true;
	}
	
	public bool HasEnemyConnection()
	{
		// Any neighbour whose faction reference differs counts as an enemy, including unowned
		// neighbours next to an owned region.
		CRegion lpConnected = mpConnectedRegions.Find(delegate(CRegion r) { return r.mpFaction != mpFaction; });
		return lpConnected == null ? false : true;
	}
	
	public List<CRegion> GetOwnRegionConnections()
	{
		List<CRegion> lOwnRegions;
		// FindAll returns a new list, empty when nothing matches, so callers may change it without
		// touching mpConnectedRegions.
		lOwnRegions = mpConnectedRegions.FindAll( delegate(CRegion r) { return r.mpFaction == mpFaction; } );		
		return lOwnRegions;
	}
	public List<CRegion> GetEnemyRegionConnections()
	{
		List<CRegion> lEnemyRegions;
		lEnemyRegions = mpConnectedRegions.FindAll(delegate(CRegion r) { return r.mpFaction != mpFaction; });		
		return lEnemyRegions;	
	}
	
	
	
	#endregion
	#region Polish
	#endregion
}
