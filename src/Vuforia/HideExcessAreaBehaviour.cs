namespace Vuforia
{
    /// <summary>
    /// A MonoBehaviour that implements IEditorHideExcessAreaBehaviour.
    /// This component renders black quads to mask the area of the 
    /// camera-feed that falls outside of the augmentation area
    /// </summary>
    public class HideExcessAreaBehaviour : HideExcessAreaAbstractBehaviour
    {
    }
}
