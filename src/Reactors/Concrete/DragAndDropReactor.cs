/// <summary>
/// Declares nothing of its own; all behaviour comes from DragAndDropReactorImpl.
/// </summary>
public class DragAndDropReactor : DragAndDropReactorImpl
{
}
