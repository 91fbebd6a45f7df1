/// <summary>
/// On/off state of a toggle button such as a crayon (CrayonButton, EvmevanManager.CrayonChangedState).
/// </summary>
public enum ButtonState
{
	Active,
	Inactive
}
