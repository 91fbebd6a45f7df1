namespace Vuforia
{
    /// <summary>
    /// A MonoBehaviour that implements IEditorCloudRecoBehaviour.
    /// This component will be added once per scene in the editor
    /// </summary>
    public class CloudRecoBehaviour : CloudRecoAbstractBehaviour
    {
    }
}
