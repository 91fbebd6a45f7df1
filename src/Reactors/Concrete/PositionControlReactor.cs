/// <summary>
/// Declares nothing of its own; all behaviour comes from PositionControlReactorImpl.
/// </summary>
public class PositionControlReactor : PositionControlReactorImpl
{
}
