/// <summary>
/// Declares nothing of its own; all behaviour comes from AnimatorReactorImpl.
/// </summary>
public class AnimatorReactor : AnimatorReactorImpl
{
}
