namespace Vuforia
{
    /// <summary>
    /// This MonoBehaviour implements IEditorMultiTargetBehaviour.  It should never be instantiated by the Unity Editor,
    /// and should be instantiated as a GameObject with an attached IEditorMultiTargetBehaviour
    /// </summary>
    public class MultiTargetBehaviour : MultiTargetAbstractBehaviour
    {
    }
}
