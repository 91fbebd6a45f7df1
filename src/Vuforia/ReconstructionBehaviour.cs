namespace Vuforia
{
    /// <summary>
    /// A MonoBehaviour implementing IEditorReconstructionBehaviour interface.
    /// This component will be added to a game object in the editor
    /// </summary>
    public class ReconstructionBehaviour : ReconstructionAbstractBehaviour
    {
    }
}
