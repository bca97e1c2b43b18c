/*
 * Timed splash screen that hands over to the main menu once mScreenDisplayDuration seconds have
 * accumulated; presses are hit-tested but trigger nothing.
 */
using UnityEngine;

public class CGTNScreen : CGameScreen
{
    public float mScreenDisplayDuration = 3f;
    private float mfDeltaCounter = 0.0f;

	// Use this for initialization
	public void Start () 
    {
	}
	
	// Update is called once per frame
    public void Update()
    {
        mfDeltaCounter += Time.deltaTime;

        // With the default duration of 3, the switch happens on the first frame where more than 3
        // seconds have accumulated.
        if (mfDeltaCounter > mScreenDisplayDuration)
        {
            CUIManager.SetActiveScreen("MainMenu", 0.5f, 1.0f, false, false);
        }
    }

	public override void OnPress() 
	{
        Ray lpRay = CUIManager.mpCamera.ScreenPointToRay(Input.mousePosition);
		RaycastHit lpHit;
		if (Physics.Raycast (lpRay, out lpHit, Mathf.Infinity)) 
		{
			switch (lpHit.collider.gameObject.name) 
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
}
