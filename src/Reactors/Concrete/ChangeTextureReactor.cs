/// <summary>
/// Declares nothing of its own; all behaviour comes from ChangeTextureReactorImpl.
/// </summary>
public class ChangeTextureReactor : ChangeTextureReactorImpl
{
}
