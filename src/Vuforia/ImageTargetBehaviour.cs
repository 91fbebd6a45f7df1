namespace Vuforia
{
    /// <summary>
    /// A MonoBehaviour that represents an ImageTarget in Unity.
    /// This component will be added to each object of this type in the editor
    /// </summary>
    public class ImageTargetBehaviour : ImageTargetAbstractBehaviour
    {
    }
}
