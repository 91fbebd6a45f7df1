/*
 * Describes a camera device behind enums for direction, focus mode and pixel format. Each call on
 * ICameraDevice reports success as a bool. A frame comes back as a Vuforia.Image in the pixel
 * format asked for, and that format is switched on or off through SetFrameFormat.
 */
namespace Galdarix.App.AR.Cameras
{
    public enum CameraDirection
    {
        DEFAULT,
        BACK,
        FRONT
    }

    public enum CameraFocusMode
    {
        TRIGGER_AUTO,
        CONTINUOUS_AUTO
    }

    public enum CameraPixelFormat
    {
        GRAYSCALE
    }

    public interface ICameraDevice
    {
        bool IsAvailable { get; }

        bool IsInitialized { get; }

        bool Init( CameraDirection crossPlatformDirection );

        bool DeInit();

        bool Start();

        bool Stop();

        bool SetFocusMode( CameraFocusMode crossPlatformFocusMode );

        bool SetFlashlightEnabled( bool enable );

        bool SetFrameFormat( CameraPixelFormat crossPlatformPixelFormat, bool enable );

        Vuforia.Image GetImage( CameraPixelFormat crossPlatformPixelFormat );

        CameraDirection GetDirection();
    }
}
