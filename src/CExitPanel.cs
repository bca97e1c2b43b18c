/*
 * Confirms quitting: the yes button quits the application, the no button hides the "ExitGame"
 * overlay, and any other hit does nothing.
 */
using UnityEngine;

public class CExitPanel : CGameScreen
{
    public override void OnButtonPress()
    {
        Ray lpRay = CUIManager.mpCamera.ScreenPointToRay(Input.mousePosition);
        RaycastHit lpHit;
        if (Physics.Raycast(lpRay, out lpHit, Mathf.Infinity))
        {
            switch (lpHit.collider.gameObject.name)
            {
                case "Yes_Button":
                    Application.Quit();
                    break;
                case "No_Button":
                    CUIManager.HideOverlay("ExitGame");
                    break;
                default:
                    break;
            }
        }
    }
}
