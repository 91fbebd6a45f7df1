namespace Vuforia
{
    /// <summary>
    /// A MonoBehaviour that implements ISurfaceBehaviour
    /// This component will be added in the editor
    /// </summary>
    public class SurfaceBehaviour : SurfaceAbstractBehaviour
    {
    }
}
