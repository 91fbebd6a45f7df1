namespace Vuforia
{
    /// <summary>
    /// A MonoBehaviour that implements IEditorObjectTargetBehaviour.
    /// This component will be added to object in the editor
    /// </summary>
    public class ObjectTargetBehaviour : ObjectTargetAbstractBehaviour
    {
    }
}
