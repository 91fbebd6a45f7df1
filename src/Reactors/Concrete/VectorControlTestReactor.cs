/// <summary>
/// Declares nothing of its own; all behaviour comes from VectorControlTestReactorImpl.
/// </summary>
public class VectorControlTestReactor : VectorControlTestReactorImpl
{
}
