/*
 * Shows an operation's outcome with a fixed success text or a failure text giving the number of
 * troops lost; the end-phase button on layer 20 closes the "Fight" overlay.
 */
using UnityEngine;

public class CFightPanel : CGameScreen
{
    private UILabel mpDescription;
    private UILabel mpTitle;

    // Use this for initialization
    private void Awake()
    {
        //Cache all our UI elements, so we don't have to do expensive find's every frame
        Transform lpTransform = transform.FindChild("Anchor - Center").FindChild("FightFrame");
        {
            mpDescription = lpTransform.FindChild("Fight_Info_Text").gameObject.GetComponent<UILabel>();
            mpTitle = lpTransform.FindChild("Fight_Title_Text").gameObject.GetComponent<UILabel>();
        }
    }

    public override void OnButtonPress()
    {
        Ray lpRay = CUIManager.mpCamera.ScreenPointToRay(Input.mousePosition);
        RaycastHit lpHit;
        if (Physics.Raycast(lpRay, out lpHit, Mathf.Infinity, 1 << 20))
        {
            switch (lpHit.collider.gameObject.name)
            {
                case "EndPhaseButton":
                    CUIManager.HideOverlay("Fight", 0.2f);
                    break;
            }
        }
    }

    public void SetSuccess()
    {
        mpTitle.text = "Operation Success";
        mpDescription.text = "You have siezed some drugs and stuff";
    }

    /// <summary>
    /// The count goes into the sentence as is, e.g. troopsLost 4 gives "...the area and 4 lost
    /// their lives in the attempt."
    /// </summary>
    public void SetFail(int troopsLost)
    {
        mpTitle.text = "Operation Failed";
        mpDescription.text = "You failed to secure the area and " + troopsLost.ToString() + " lost their lives in the attempt.";
    }
}
