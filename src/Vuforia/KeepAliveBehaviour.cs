namespace Vuforia
{
    /// <summary>
    /// A MonoBehaviour that implements IEditorKeepAliveBehaviour.
    /// This component will be added to ARCamera in the editor
    /// </summary>
    [UnityEngine.RequireComponent(typeof(QCARBehaviour))]
    public class KeepAliveBehaviour : KeepAliveAbstractBehaviour
    {
    }
}
