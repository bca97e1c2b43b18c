using UnityEngine;

/// <summary>
/// An image button that can be greyed out. The flag only marks the button: the screens that own it
/// check it before acting on a press.
/// </summary>
public class UIImageButtonWithDisable : UIImageButton
{
	public bool disabled;
}
