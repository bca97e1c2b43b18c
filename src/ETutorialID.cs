/// <summary>
/// The tutorial steps in order; the handler moves on with +1.
/// </summary>
public enum ETutorialID
{
	ETutorialNone,
	ETutorial1,
	ETutorial2,
	ETutorial3,
	ETutorial4,
	ETutorial5,
	ETutorial6,
	ETutorial7,
	ETutorial8,
	ETutorial9,
	ETutorial10,
	ETutorial11,
	ETutorial12,
	ETutorial13,
	ETutorial14,
	ETutorial15,
	ETutorial16,
	ETutorialEnd
}
