namespace Vuforia
{
    /// <summary>
    /// A MonoBehaviour that implements IEditorBackgroundPlaneBehaviour.
    /// This component will be added to the AR Camera
    /// </summary>
    public class BackgroundPlaneBehaviour : BackgroundPlaneAbstractBehaviour
    {
    }
}
