/// <summary>
/// Declares nothing of its own; all behaviour comes from DragObjectTriggerImpl.
/// </summary>
public class DragObjectTrigger : DragObjectTriggerImpl
{
}
