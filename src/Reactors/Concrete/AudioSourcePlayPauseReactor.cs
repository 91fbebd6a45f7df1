/// <summary>
/// Declares nothing of its own; all behaviour comes from AudioSourcePlayPauseReactorImpl.
/// </summary>
public class AudioSourcePlayPauseReactor : AudioSourcePlayPauseReactorImpl
{
}
