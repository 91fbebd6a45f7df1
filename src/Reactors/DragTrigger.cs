/// <summary>
/// Declares nothing of its own; all behaviour comes from DragTriggerImpl.
/// </summary>
public class DragTrigger : DragTriggerImpl
{
}
