namespace Vuforia
{
    /// <summary>
    /// This MonoBehaviour implements IEditorPropBehaviour.  It should never be instantiated by the Unity Editor,
    /// and should be instantiated as a GameObject with an attached IEditorPropBehaviour
    /// </summary>
    public class PropBehaviour : PropAbstractBehaviour
    {
    }
}
