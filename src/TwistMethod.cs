/// <summary>
/// An enum of two twist methods, Standard and Pivot.
/// </summary>
public enum TwistMethod
{
    Standard,
    Pivot
}
