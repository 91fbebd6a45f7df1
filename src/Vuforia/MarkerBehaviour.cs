namespace Vuforia
{
    /// <summary>
    /// A MonoBehaviour that implements IEditorMarkerBehaviour.
    /// This component will be added to object in the editor
    /// </summary>
    public class MarkerBehaviour : MarkerAbstractBehaviour
    {
    }
}
