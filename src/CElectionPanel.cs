/*
 * Runs the election screen, where the player pledges cash to one of two candidates to shift the
 * challenger's share of the vote. Awake caches the widgets and fills the candidate texts.
 * StartElection resets the slider and base percentage and hides the end-phase button, which Update
 * shows again after a countdown. Each slider move goes through ElectionSliderChange, which
 * recomputes the pledge and the shown percentages. Pressing the end-phase button charges the
 * stored pledge to the current faction and advances the phase.
 */
using UnityEngine;

public class CElectionPanel : CGameScreen
{
    private GameElection mpEvent;

    private UISlider mpSlider;
    private UILabel mpOldPercent;
    private UILabel mpNewPercent;
    private UILabel mpPledgeCandidate;
    private UILabel mpMoneyPledge;
    private UIImageButton mpPhaseButton;

    //Pecentages are worked out against the incumbent goverment
    private float mnBasePercentage;
    /// <summary>
    /// Challenger's share, clamped to 0..100; setting it rewrites both labels with the integer
    /// part, e.g. 37.6 shows "%37" for the challenger and "%63" for the incumbent.
    /// </summary>
    public float CurrentPercentage
    {
        get { return mnCurrentPercentage; }
        set
        {
            mnCurrentPercentage = Mathf.Clamp(value, 0, 100);
            mpNewPercent.text = "%" + ((int)mnCurrentPercentage).ToString();
            mpOldPercent.text = "%" + (100 - (int)mnCurrentPercentage).ToString();
        }
    }
    private float mnCurrentPercentage;

    /// <summary>
    /// Slider position mapped to -1..1; positive pledges to the challenger, negative to the
    /// incumbent, 0 is no pledge.
    /// </summary>
    private float mnSliderFactor;
    /// <summary>
    /// Cash charged on the end-phase press; it is the size of the pledge, so it is never negative
    /// whichever side receives it.
    /// </summary>
    private int mnMoneyPledge;

    /// <summary>
    /// Seconds left before the end-phase button reappears; zero or below means no countdown is
    /// running.
    /// </summary>
    float mnElectionSkipButtonTimer;

	// Use this for initialization
	private void Awake () 
    {
        //Cache all our UI elements, so we don't have to do expensive find's every frame
        Transform lpTransform = transform.FindChild("Anchor - Center");

        mpSlider = lpTransform.FindChild("ElectionEndorsement_Slider").FindChild("sld_endors").gameObject.GetComponent<UISlider>();
        mpSlider.onValueChange = ElectionSliderChange;

        mpMoneyPledge = lpTransform.FindChild("PledgeAmount").FindChild("PledgeAmountNumber_Text").gameObject.GetComponent<UILabel>();
        mpPledgeCandidate = lpTransform.FindChild("PledgeAmount").FindChild("PledgeCandidate_Text").gameObject.GetComponent<UILabel>();

        lpTransform = lpTransform.FindChild("ElectionChances");
        mpOldPercent = lpTransform.FindChild("IncumbentElectionChance_Text").gameObject.GetComponent<UILabel>();
        mpNewPercent = lpTransform.FindChild("ChallengerElectionChance_Text").gameObject.GetComponent<UILabel>();

        lpTransform = transform.FindChild("Anchor - Center").FindChild("FlavourText");
        UILabel lpTitle = lpTransform.FindChild("ElectionsTitle_Text").gameObject.GetComponent<UILabel>();
        UILabel lpDescription = lpTransform.FindChild("ElectionsDescription_Text").gameObject.GetComponent<UILabel>();

        //Anchor left is the Challanger
        lpTransform = transform.FindChild("Anchor - Left").FindChild("ChallengerCandidate");
        UILabel lpChallanger = lpTransform.FindChild("ChallengerName_Text").gameObject.GetComponent<UILabel>();
        UILabel lpChallangerManifesto = lpTransform.FindChild("ChallengerManifestoText").gameObject.GetComponent<UILabel>();

        //And right is the Incumbent
        lpTransform = transform.FindChild("Anchor - Right").FindChild("IncumbentCandidate");
        UILabel lpIncumbent = lpTransform.FindChild("IncumbentName_Text").gameObject.GetComponent<UILabel>();
        UILabel lpIncumbentManifesto = lpTransform.FindChild("IncumbentManifestoText").gameObject.GetComponent<UILabel>();

        // Candidate and flavour texts are set only here, from the election CStatsManager holds
        // when Awake runs; StartElection does not refresh them.
        mpEvent = CStatsManager.Election;

        lpTitle.text = mpEvent.ElectionName;
        lpDescription.text = mpEvent.ElectionText;
        lpChallanger.text = mpEvent.ElectionChallangerName;
        lpChallangerManifesto.text = mpEvent.ElectionChallanger;
        lpIncumbent.text = mpEvent.ElectionIncumbentName;
        lpIncumbentManifesto.text = mpEvent.ElectionIncumbent;

        mpPhaseButton = transform.FindChild("Anchor - Bottom Right").FindChild("EndPhaseButton").gameObject.GetComponent<UIImageButton>();
	}
	
	// Update is called once per frame
	private void Update () 
    {
        // Counts down only while positive, so the button is re-activated once, on the frame the
        // timer crosses zero.
        if (mnElectionSkipButtonTimer > 0)
        {
            mnElectionSkipButtonTimer -= Time.deltaTime;
            if (mnElectionSkipButtonTimer <= 0)
            {
                mpPhaseButton.gameObject.SetActiveRecursively(true);
            }
        }
	}

    public void OnEnable()
    {
        base.OnEnable();
        CSoundManager.PlaySFX(ESFX.SFX_Election, false);
    }

    public override void OnButtonPress()
    {
        Ray lpRay = CUIManager.mpCamera.ScreenPointToRay(Input.mousePosition);
        RaycastHit lpHit;
        // The mask 1 << 20 limits the ray to colliders on layer 20.
        if (Physics.Raycast(lpRay, out lpHit, Mathf.Infinity, 1 << 20))
        {
            switch (lpHit.collider.gameObject.name)
            {
                case "EndPhaseButton":
                    //take the pledge off the player's cash
                    CGameManager.mpGame.mpCurrentFaction.ChangeCash(-mnMoneyPledge);

                    //Update the UI
                    CUIScreen lpGameplayScreen = CUIManager.GetScreen("Gameplay").GetComponent<CUIScreen>(); ;
                    // Runs after ChangeCash, so the displayed total already has the pledge taken
                    // off.
                    lpGameplayScreen.SetMoney(CGameManager.mpGame.FactionCash);
                    lpGameplayScreen.PlayMoneyAnimation();

                    CGameManager.mpGame.NextPhase();
                    break;
            }
        }
    }

    public void ElectionSliderChange(float nValue)
    {
        // Slider value 0..1 maps to factor 1..-1: 0 gives 1 (full challenger pledge), 0.5 gives 0,
        // and 1 gives -1 (full incumbent pledge).
        GameStats lpStats = CStatsManager.Stats;

        //Map the slider value to a pledge factor
        mnSliderFactor = (nValue * -2f) + 1;

        //Check for enough money, and then scale this factor into max and min per vote - set the labels appropriately
        if (CGameManager.mpGame.FactionCash >= (int)(Mathf.Abs(mnSliderFactor) * lpStats.ElectionPledgeMax))
        {
            // The pledge is the absolute factor times ElectionPledgeMax, so both ends cost the
            // full maximum; nValue 0.25 gives factor 0.5 and, with a maximum of 200, a pledge of
            // 100 shown as "$100K". If the faction cannot afford it, the pledge, labels and
            // percentage all keep their previous values.
            mnMoneyPledge = (int)(Mathf.Abs(mnSliderFactor) * lpStats.ElectionPledgeMax);
            // The percentage then moves from the base by factor times ElectionAffectPercentage:
            // base 20, factor 0.5 and an affect of 10 give 25.
            mpMoneyPledge.text = "$" + mnMoneyPledge.ToString() + "K";

            //Use the slider factor for the pecentage adjustment
            CurrentPercentage = mnBasePercentage + (mnSliderFactor * lpStats.ElectionAffectPercentage);

            //Update the text as well
            if (mnSliderFactor == 0.0f)
            {
                // Reached only when the slider sits exactly at the centre.
                mpPledgeCandidate.text = CLocalisationManager.GetText("Election_Pledge_None");
            }
            else
            {
                string lsPledgeCandidate = CLocalisationManager.GetText("Election_Pledge_To");
                if (mnSliderFactor > 0.0f)
                {
                    lsPledgeCandidate = lsPledgeCandidate.Replace("%Candidate", mpEvent.ElectionChallangerName);
                }
                else
                {
                    lsPledgeCandidate = lsPledgeCandidate.Replace("%Candidate", mpEvent.ElectionIncumbentName);
                }
                mpPledgeCandidate.text = lsPledgeCandidate;
            }
        }
    }

    public void StartElection(int electionNumber)
    {
        mpSlider.sliderValue = 0.5f;
        mnSliderFactor = 0.0f;

        //The starting poll between the character is based on an election number
        GameStats lpStats = CStatsManager.Stats;
        // The base share grows linearly with electionNumber: election 2 with an
        // ElectionBasePercentage of 15 starts the challenger at 30%.
        mnBasePercentage = electionNumber * lpStats.ElectionBasePercentage;
        CurrentPercentage = mnBasePercentage + (mnSliderFactor * lpStats.ElectionAffectPercentage);

        //Disable endphase for 3 seconds
        mnElectionSkipButtonTimer = 3;
        // The button stays hidden until Update's countdown from 3 seconds reaches zero.
        mpPhaseButton.gameObject.SetActiveRecursively(false);
    }
}
