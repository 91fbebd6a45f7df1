/// <summary>
/// Declares nothing of its own; all behaviour comes from AnimationPlayPauseReactorImpl.
/// </summary>
public class AnimationPlayPauseReactor : AnimationPlayPauseReactorImpl
{
}
