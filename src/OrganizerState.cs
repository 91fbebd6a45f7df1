/// <summary>
/// Transition is an alias of Transitioning, and both equal 0.
/// </summary>
public enum OrganizerState
{
    Transitioning,
    Characters,
    Pages,
    Inactive,
    Both,
    Transition = Transitioning
}
