/// <summary>
/// Declares nothing of its own; all behaviour comes from ChangeChapterReactorImpl.
/// </summary>
public class ChangeChapterReactor : ChangeChapterReactorImpl
{
}
