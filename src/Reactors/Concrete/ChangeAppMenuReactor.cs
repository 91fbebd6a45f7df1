/// <summary>
/// Declares nothing of its own; all behaviour comes from ChangeAppMenuReactorImpl.
/// </summary>
public class ChangeAppMenuReactor : ChangeAppMenuReactorImpl
{
}
