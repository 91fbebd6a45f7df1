namespace Vuforia
{
    /// <summary>
    /// A MonoBehaviour that implements IEditorCylinderTargetBehaviour.
    /// This component will be added to objects in the editor
    /// </summary>
    public class CylinderTargetBehaviour : CylinderTargetAbstractBehaviour
    { 
    }
}
