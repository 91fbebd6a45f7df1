/*
 * Implements ICameraDevice with no camera behind it. Both status properties report true from the
 * start, every command succeeds without doing anything, GetImage yields null and GetDirection
 * always reports DEFAULT.
 */
using Vuforia;
using Utilities;

namespace Galdarix.App.AR.Cameras
{
    /// <summary>
    /// Default empty cross-platform camera device that can be used
    /// by Unity (play mode), editor or standalone version.
    /// </summary>
    public class CameraDeviceEmpty : ICameraDevice
    {
        
        #region ICameraDevice

        public bool IsAvailable { get { return true; } }
        /// <summary>
        /// True even before Init, so callers that gate on this flag proceed straight away.
        /// </summary>
        public bool IsInitialized { get { return true; } }

        /// <summary>
        /// The requested direction is ignored, so GetDirection stays DEFAULT whatever was asked.
        /// </summary>
        public bool Init(CameraDirection crossPlatformDirection)
        {
            return true;
        }
        
        public bool DeInit()
        {
            return true;
        }

        public bool Start()
        {
            return true;
        }
        
        public bool Stop()
        {
            return true;
        }
        
        public bool SetFocusMode(CameraFocusMode crossPlatformFocusMode)
        {
            return true;
        }
        
        public bool SetFlashlightEnabled(bool enable)
        {
            return true;
        }
        
        public bool SetFrameFormat(CameraPixelFormat crossPlatformPixelFormat, bool enable)
        {
            return true;
        }
        
        public Image GetImage(CameraPixelFormat crossPlatformPixelFormat)
        {
            // Callers must cope with a null image even though every setup call reported success.
            return null;    
        }
        
        public CameraDirection GetDirection()
        {
            return CameraDirection.DEFAULT;
        }
        
        #endregion //ICameraDevice
    }
}
