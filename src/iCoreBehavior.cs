/// <summary>
/// A single update step per implementer; the interface fixes no call rate.
/// </summary>
public interface iCoreBehavior
{
    /// <summary>
    /// Updates the behavior.
    /// </summary>
    void UpdateBehavior();
}
