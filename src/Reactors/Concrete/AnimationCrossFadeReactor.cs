/// <summary>
/// Declares nothing of its own; all behaviour comes from AnimationCrossFadeReactorImpl.
/// </summary>
public class AnimationCrossFadeReactor : AnimationCrossFadeReactorImpl
{
}
