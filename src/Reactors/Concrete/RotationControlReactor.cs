/// <summary>
/// Declares nothing of its own; all behaviour comes from RotationControlReactorImpl.
/// </summary>
public class RotationControlReactor : RotationControlReactorImpl
{
}
