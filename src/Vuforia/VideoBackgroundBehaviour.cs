/*
 * Declares no members; RequireComponent keeps a Camera on the same GameObject.
 */
using UnityEngine;

namespace Vuforia
{
    [RequireComponent(typeof(Camera))]
    public class VideoBackgroundBehaviour : VideoBackgroundAbstractBehaviour
    {
    } // class VideoBackgroundBehaviour

} // namespace Vuforia
