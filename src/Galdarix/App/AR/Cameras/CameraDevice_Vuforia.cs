/*
 * Adapts Vuforia's CameraDevice singleton to ICameraDevice. Private switch helpers map
 * cross-platform focus, pixel-format and direction values to Vuforia enums and throw
 * NotImplementedException for unmapped values. IsInitialized tracks whether Init succeeded. Init
 * must succeed before the Start, focus, flash, frame-format, image and direction calls do
 * anything, while Stop and DeInit only need the singleton to exist.
 */
using Vuforia;
using System;
using Utilities;

namespace Galdarix.App.AR.Cameras
{
    /// <summary>
    /// Camera device implementation
    /// </summary>
    public class CameraDevice_Vuforia : ICameraDevice
    {
    	public CameraDevice_Vuforia()
    	{
			IsInitialized = false;
    	}
    	
        #region ICameraDevice
        
        /// <summary>
        /// Reads the singleton on each call and logs a warning every time it is null.
        /// </summary>
        public bool IsAvailable
        {
			get 
			{
				if(Vuforia.CameraDevice.Instance != null)
				{
					return true;
				}
				
				Log.Warning("CameraDevice_Vuforia:get_IsAvailable: CameraDevice.Instance is null.");
				return false;
			}
        }
        
        public bool IsInitialized 	{ get; private set; }
        
        public bool Init(CameraDirection crossPlatformDirection)
        {
            // A second Init after a successful one returns false instead of reinitializing; DeInit
            // must run first.
            if (IsAvailable == false || IsInitialized == true)
            {
                return false;
            }
            
			var direction = GetVuforiaDirection(crossPlatformDirection);
			
			
			// The flag takes Vuforia's result, so a failed Init leaves it false and can be
			// retried.
			return IsInitialized = Vuforia.CameraDevice.Instance.Init(direction);
        }

        public bool DeInit()
        {
            if (IsAvailable == false)
            {
                return false;
            }

            // The flag is cleared only when Vuforia's Deinit succeeds; on failure it keeps its old
            // value.
            if (Vuforia.CameraDevice.Instance.Deinit() == false)
            {
                return false;
            }

            IsInitialized = false;
            return true;
        }
        
        public bool Start()
        {
            if (IsInitialized == false)
            {
                return false;
            }
			
			bool videoModeChanged = true;

			// tricky workaround for an apparent Vuforia bug where Vuforia fails to
			// autofocus after multiple stop()->start() invocations.
			if ( UnityEngine.SystemInfo.deviceModel == "asus Nexus 7" ) {
				UnityEngine.Debug.Log("Model is asus Nexus 7");
				videoModeChanged = Vuforia.CameraDevice.Instance.SelectVideoMode(CameraDevice.CameraDeviceMode.MODE_OPTIMIZE_SPEED);
			}
			


            // If the mode selection fails, && skips Start, so the camera stays stopped and false
            // is returned.
            return  videoModeChanged && Vuforia.CameraDevice.Instance.Start();
        }
        
        public bool Stop()
        {
            // Does not check IsInitialized; it only needs the singleton to exist.
            return IsAvailable && Vuforia.CameraDevice.Instance.Stop();
        }
        
        public bool SetFocusMode(CameraFocusMode crossPlatformFocusMode)
        {
            // The mapping runs before the IsInitialized check, so an unmapped mode throws even
            // when the camera is not initialized.
            var focusMode = GetVuforiaFocusMode(crossPlatformFocusMode);
            return IsInitialized && Vuforia.CameraDevice.Instance.SetFocusMode(focusMode);
        }

        public bool SetFlashlightEnabled(bool enable)
        {
            return IsInitialized && Vuforia.CameraDevice.Instance.SetFlashTorchMode(enable);
        }
        
        public bool SetFrameFormat(CameraPixelFormat crossPlatformPixelFormat, bool enable)
        {
            var pixelFormat = GetVuforiaPixelFormat(crossPlatformPixelFormat);
            return IsInitialized && Vuforia.CameraDevice.Instance.SetFrameFormat(pixelFormat, enable);
        }
        
        public Image GetImage(CameraPixelFormat crossPlatformPixelFormat)
        {
            var pixelFormat = GetVuforiaPixelFormat(crossPlatformPixelFormat);
            // Returns null rather than throwing when not initialized, though an unsupported format
            // still throws from the mapping first.
            return IsInitialized ? Vuforia.CameraDevice.Instance.GetCameraImage(pixelFormat) : null;    
        }
        
        public CameraDirection GetDirection()
        {
            if (IsInitialized == false)
            {
                return CameraDirection.DEFAULT;
            }
            
            return GetCrossPlatformDirection(Vuforia.CameraDevice.Instance.GetCameraDirection());
        }

        #endregion //ICameraDevice

        #region Private methods

        private static CameraDevice.FocusMode GetVuforiaFocusMode(CameraFocusMode crossPlatformFocusMode)
        {
            switch (crossPlatformFocusMode)
            {
            case CameraFocusMode.CONTINUOUS_AUTO:
                return CameraDevice.FocusMode.FOCUS_MODE_CONTINUOUSAUTO;
            case CameraFocusMode.TRIGGER_AUTO:
                return CameraDevice.FocusMode.FOCUS_MODE_TRIGGERAUTO;
            }
            
            // Only the two auto modes are mapped; any other value reaches this throw.
            throw new NotImplementedException();
        }

        private static Image.PIXEL_FORMAT GetVuforiaPixelFormat(CameraPixelFormat crossPlatformPixelFormat)
        {
            // GRAYSCALE is the only supported format.
            if (crossPlatformPixelFormat == CameraPixelFormat.GRAYSCALE)
            {
                return Image.PIXEL_FORMAT.GRAYSCALE;
            }

            throw new NotImplementedException();
        }

        private static CameraDevice.CameraDirection GetVuforiaDirection(CameraDirection crossPlatformDirection)
        {
            switch (crossPlatformDirection)
            {
            case CameraDirection.BACK:
                return CameraDevice.CameraDirection.CAMERA_BACK;
            
            case CameraDirection.DEFAULT:
                return CameraDevice.CameraDirection.CAMERA_DEFAULT;

            case CameraDirection.FRONT:
                return CameraDevice.CameraDirection.CAMERA_FRONT;
            }
            
            // BACK, DEFAULT and FRONT round-trip through the two direction helpers; any other
            // value throws.
            throw new NotImplementedException();
        }
        
        private static CameraDirection GetCrossPlatformDirection(CameraDevice.CameraDirection vuforiaCameraDirection)
        {
            switch (vuforiaCameraDirection)
            {
            case CameraDevice.CameraDirection.CAMERA_BACK:
                return CameraDirection.BACK;
            
            case CameraDevice.CameraDirection.CAMERA_DEFAULT:
                return CameraDirection.DEFAULT;

            case CameraDevice.CameraDirection.CAMERA_FRONT:
                return CameraDirection.FRONT;
            }
            
            throw new NotImplementedException();
        }
        
        #endregion //Private methods
    }
}
