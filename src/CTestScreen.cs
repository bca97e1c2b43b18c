/*
 * A placeholder screen: its press handler raycasts from the mouse position but acts on no hit, and
 * its release and double-click handlers are empty.
 */
using UnityEngine;

public class CTestScreen : CGameScreen {
	
	#region functions
	
    public override void OnPress()
    {
        Ray pRay = CUIManager.mpCamera.ScreenPointToRay(Input.mousePosition);
        RaycastHit pHit;
		
        if (Physics.Raycast(pRay, out pHit, Mathf.Infinity))
        {
            switch (pHit.collider.gameObject.name)
            {				
				default:
					break;
			}
		}
    }
	
	public override void OnRelease()
	{
	}

	public override void OnDoubleClick()
	{

	}

	#endregion
}
