/*
 * Fills a help guide overlay with localised text and scrolls its contents to one of four sections.
 * Initialise walks a fixed hierarchy of child transforms under the centre and bottom anchors and
 * sets each label from the help guide text table. Awake wires up the scroll bar callbacks.
 * OnButtonPress either closes the overlay or sets a target scroll value when a section tab is hit.
 * Update then eases the scroll bar toward that target each frame, but only while no drag has
 * started. mpDeltaScrollValue and mbDragging are the state these methods share.
 */
using UnityEngine;

public class CHelpGuidePanel : CGameScreen {

	/// <summary>
	/// Scroll bar positions in its 0 to 1 range that the four section tabs move to. Being public,
	/// the values saved in the scene can override these defaults.
	/// </summary>
	public float Button1Value = 0.0f;
	public float Button2Value = 0.34f;
	public float Button3Value = 0.55f;
	public float Button4Value = 1.0f;
	
	/// <summary>
	/// Found by path in Awake, which overwrites whatever the scene assigned here.
	/// </summary>
	public UIScrollBar mpScrollBar;
	/// <summary>
	/// Holds an absolute scroll position taken from one of the Button values, not a step. It starts
	/// at 0, so Update eases toward 0 until a tab is pressed.
	/// </summary>
	public float mpDeltaScrollValue;
	
	/// <summary>
	/// Set when the user starts dragging and cleared only by a section tab press, so after a drag
	/// the easing stays off until a tab is chosen.
	/// </summary>
	private bool mbDragging = false;
	
	/// <summary>
	/// Each lookup chains FindChild calls through exact child names. A renamed or missing node
	/// returns null, and the next call then throws a NullReferenceException.
	/// </summary>
	public override void Initialise()
	{
		Transform pDescriptionParent = this.transform.FindChild("Anchor - Center").FindChild("HelpGuideContents");
		UILabel pLabel;
		
		pLabel = this.transform.FindChild("Anchor - Center").FindChild("HeaderText").FindChild("HelpGuide_Text").GetComponent<UILabel>();
		pLabel.text = CLocalisationManager.GetText("HelpGuide_MainTitle", CLocalisationManager.ETextType.EHelpGuideText);
		
		// Topic one is the objective, followed by its corruption, street price and budget entries.
		pLabel = pDescriptionParent.FindChild("Topic01").FindChild("Topic01_Title").GetComponent<UILabel>();
		pLabel.text = CLocalisationManager.GetText("HelpGuide_Objective_Title", CLocalisationManager.ETextType.EHelpGuideText);
		pLabel = pDescriptionParent.FindChild("Topic01").FindChild("Topic01_Description").GetComponent<UILabel>();
		pLabel.text = CLocalisationManager.GetText("HelpGuide_ObjectiveText", CLocalisationManager.ETextType.EHelpGuideText);
		pLabel = pDescriptionParent.FindChild("Corruption").FindChild("Corruption_Description").GetComponent<UILabel>();
		pLabel.text = CLocalisationManager.GetText("HelpGuide_Objective_Corruption", CLocalisationManager.ETextType.EHelpGuideText);
		pLabel = pDescriptionParent.FindChild("StreetPrice").FindChild("StreetPrice_Description").GetComponent<UILabel>();
		pLabel.text = CLocalisationManager.GetText("HelpGuide_Objective_Street_Price", CLocalisationManager.ETextType.EHelpGuideText);
		pLabel = pDescriptionParent.FindChild("Budget").FindChild("Budget_Description").GetComponent<UILabel>();
		pLabel.text = CLocalisationManager.GetText("HelpGuide_Objective_Budget", CLocalisationManager.ETextType.EHelpGuideText);

		// Topic two covers regions and the bonus types listed under it.
		pLabel = pDescriptionParent.FindChild("Topic02").FindChild("Topic02_Title").GetComponent<UILabel>();
		pLabel.text = CLocalisationManager.GetText("HelpGuide_Regions_Title", CLocalisationManager.ETextType.EHelpGuideText);
		pLabel = pDescriptionParent.FindChild("Topic02").FindChild("Topic02_Description").GetComponent<UILabel>();
		pLabel.text = CLocalisationManager.GetText("HelpGuide_Regions_1", CLocalisationManager.ETextType.EHelpGuideText);
		pLabel = pDescriptionParent.FindChild("AttackBonus").FindChild("AttackBonus_Description").GetComponent<UILabel>();
		pLabel.text = CLocalisationManager.GetText("HelpGuide_Regions_Attack", CLocalisationManager.ETextType.EHelpGuideText);
		pLabel = pDescriptionParent.FindChild("DefenceBonus").FindChild("DefenceBonus_Description").GetComponent<UILabel>();
		pLabel.text = CLocalisationManager.GetText("HelpGuide_Regions_Defence", CLocalisationManager.ETextType.EHelpGuideText);
		pLabel = pDescriptionParent.FindChild("TroopBonus").FindChild("TroopBonus_Description").GetComponent<UILabel>();
		pLabel.text = CLocalisationManager.GetText("HelpGuide_Regions_Troop", CLocalisationManager.ETextType.EHelpGuideText);
		pLabel = pDescriptionParent.FindChild("IncomeBonus").FindChild("IncomeBonus_Description").GetComponent<UILabel>();
		pLabel.text = CLocalisationManager.GetText("HelpGuide_Regions_Income", CLocalisationManager.ETextType.EHelpGuideText);
		// The label under CorruptionBonus is named Corruption_Description, the same name as the
		// one under the Corruption node in topic one.
		pLabel = pDescriptionParent.FindChild("CorruptionBonus").FindChild("Corruption_Description").GetComponent<UILabel>();
		pLabel.text = CLocalisationManager.GetText("HelpGuide_Regions_Corruption", CLocalisationManager.ETextType.EHelpGuideText);
		
		// Topic three holds the recruit, redeploy, intel, internal affairs and bribe entries.
		pLabel = pDescriptionParent.FindChild("Topic03").FindChild("Topic03_Title").GetComponent<UILabel>();
		pLabel.text = CLocalisationManager.GetText("HelpGuide_Support_Title", CLocalisationManager.ETextType.EHelpGuideText);
		pLabel = pDescriptionParent.FindChild("Topic03").FindChild("Topic03_Description").GetComponent<UILabel>();
		pLabel.text = CLocalisationManager.GetText("HelpGuide_SupportText", CLocalisationManager.ETextType.EHelpGuideText);
		pLabel = pDescriptionParent.FindChild("Recruit").FindChild("Recruit_Description").GetComponent<UILabel>();
		pLabel.text = CLocalisationManager.GetText("HelpGuide_Support_Recruit", CLocalisationManager.ETextType.EHelpGuideText);
		pLabel = pDescriptionParent.FindChild("Redeploy").FindChild("Redeploy_Description").GetComponent<UILabel>();
		pLabel.text = CLocalisationManager.GetText("HelpGuide_Support_Redeploy", CLocalisationManager.ETextType.EHelpGuideText);
		pLabel = pDescriptionParent.FindChild("Intel").FindChild("Intel_Description").GetComponent<UILabel>();
		pLabel.text = CLocalisationManager.GetText("HelpGuide_Support_Intel", CLocalisationManager.ETextType.EHelpGuideText);
		pLabel = pDescriptionParent.FindChild("InternalAffairs").FindChild("InternalAffairs_Description").GetComponent<UILabel>();
		pLabel.text = CLocalisationManager.GetText("HelpGuide_Support_Internal", CLocalisationManager.ETextType.EHelpGuideText);
		pLabel = pDescriptionParent.FindChild("Bribe").FindChild("Bribe_Description").GetComponent<UILabel>();
		pLabel.text = CLocalisationManager.GetText("HelpGuide_Support_Bribe", CLocalisationManager.ETextType.EHelpGuideText);
		
		// Topic four has only a title and a description.
		pLabel = pDescriptionParent.FindChild("Topic04").FindChild("Topic04_Title").GetComponent<UILabel>();
		pLabel.text = CLocalisationManager.GetText("HelpGuide_Attack_Title", CLocalisationManager.ETextType.EHelpGuideText);
		pLabel = pDescriptionParent.FindChild("Topic04").FindChild("Topic04_Description").GetComponent<UILabel>();
		pLabel.text = CLocalisationManager.GetText("HelpGuide_AttackText", CLocalisationManager.ETextType.EHelpGuideText);
		
		// Tab labels on the bottom anchor. Their button names are the ones matched in
		// OnButtonPress.
		pLabel = this.transform.FindChild("Anchor - Bottom").FindChild("Buttons").FindChild("Section01Button").FindChild("Label").GetComponent<UILabel>();
		pLabel.text = CLocalisationManager.GetText("HelpGuide_Tab_1", CLocalisationManager.ETextType.EHelpGuideText);
		pLabel = this.transform.FindChild("Anchor - Bottom").FindChild("Buttons").FindChild("Section02Button").FindChild("Label").GetComponent<UILabel>();
		pLabel.text = CLocalisationManager.GetText("HelpGuide_Tab_2", CLocalisationManager.ETextType.EHelpGuideText);
		pLabel = this.transform.FindChild("Anchor - Bottom").FindChild("Buttons").FindChild("Section03Button").FindChild("Label").GetComponent<UILabel>();
		pLabel.text = CLocalisationManager.GetText("HelpGuide_Tab_3", CLocalisationManager.ETextType.EHelpGuideText);
		pLabel = this.transform.FindChild("Anchor - Bottom").FindChild("Buttons").FindChild("Section04Button").FindChild("Label").GetComponent<UILabel>();
		pLabel.text = CLocalisationManager.GetText("HelpGuide_Tab_4", CLocalisationManager.ETextType.EHelpGuideText);
	}
	
	
	// Use this for initialization
	void Awake () 
	{
		// Fetches the scroll bar by path and routes its change, begin-drag and drag-finished
		// events to this panel's handlers.
		mpScrollBar = this.transform.FindChild("Anchor - Right").FindChild("Scroll Bar").gameObject.GetComponent<UIScrollBar>();
		mpScrollBar.onChange = OnScrollBarChange;
		mpScrollBar.onDragFinished = OnDragFinished;
		mpScrollBar.onBeginDrag = OnBeginDrag;
	}
	
	// Update is called once per frame
	void Update () 
	{
		// Moves a share of the remaining distance each frame, giving an ease-out. At 60 frames per
		// second the factor is about 0.0167 * 2 = 0.033, so going from 0 to 0.55 the first frame
		// adds about 0.018. Later steps shrink as the gap closes. A frame longer than half a
		// second makes the factor exceed 1 and overshoots the target.
		if(!mbDragging)
		{
			mpScrollBar.scrollValue += ((mpDeltaScrollValue-mpScrollBar.scrollValue) * Time.deltaTime * 2.0f);
		}
	}
	
	public void OnScrollBarChange(UIScrollBar sb)
	{
	}
	public void OnBeginDrag()
	{
		// Hands the scroll bar to the user, so Update stops easing from the next frame.
		mbDragging = true;
	}
	public void OnDragFinished()
	{
	}
	
	/// <summary>
	/// Casts a ray from the UI camera through the mouse position and acts on the name of the
	/// collider hit. A miss or an unlisted name does nothing.
	/// </summary>
	public override void OnButtonPress()
	{
		Ray ray = CUIManager.mpCamera.ScreenPointToRay(Input.mousePosition);
		RaycastHit hit; 
	    if(Physics.Raycast(ray, out hit)) 
		{
			switch(hit.collider.gameObject.name)
			{
				case "Close_Button":
					CUIManager.HideOverlay("HelpGuide", -1.0f);
				break;
				case "Section01Button":
					// Setting the target alone is not enough. mbDragging is also cleared so Update
					// resumes easing toward the target even after a drag.
					mpDeltaScrollValue = Button1Value;
					mbDragging = false;
				break;
				case "Section02Button":
					mpDeltaScrollValue = Button2Value;
					mbDragging = false;
				break;
				case "Section03Button":
					mpDeltaScrollValue = Button3Value;
					mbDragging = false;
				break;
				case "Section04Button":
					mpDeltaScrollValue = Button4Value;
					mbDragging = false;
				break;
				default:
				break;
			}
		}
	}
}
