namespace Vuforia
{
    /// <summary>
    /// A MonoBehaviour that implements IReconstructionFromTargetBehaviour
    /// This component will be added in the editor
    /// </summary>    
    public class ReconstructionFromTargetBehaviour
        : ReconstructionFromTargetAbstractBehaviour
    {
    }
}
