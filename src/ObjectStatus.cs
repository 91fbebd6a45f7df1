/// <summary>
/// An enum of object lifecycle states, with None first and a separate Error state.
/// </summary>
public enum ObjectStatus
{
	None,
	Init,
	Changing,
	Active,
	Inactive,
	Destroying,
	Error
}
