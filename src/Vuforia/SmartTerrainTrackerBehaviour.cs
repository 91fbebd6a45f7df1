namespace Vuforia
{
    /// <summary>
    /// A MonoBehaviour that implements ISmartTerrainTrackerBehaviour
    /// This component will be added during initialization
    /// </summary>
    public class SmartTerrainTrackerBehaviour : SmartTerrainTrackerAbstractBehaviour
    {
    }
}
