/// <summary>
/// Declares nothing of its own; all behaviour comes from VectorRotationReactorImpl.
/// </summary>
public class VectorRotationReactor : VectorRotationReactorImpl
{
}
