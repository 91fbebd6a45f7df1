/// <summary>
/// Declares nothing of its own; all behaviour comes from AudioSourcePlayClipReactorImpl.
/// </summary>
public class AudioSourcePlayClipReactor : AudioSourcePlayClipReactorImpl
{
}
