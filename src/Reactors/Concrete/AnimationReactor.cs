/// <summary>
/// Declares nothing of its own; all behaviour comes from AnimationReactorImpl.
/// </summary>
public class AnimationReactor : AnimationReactorImpl
{
}
