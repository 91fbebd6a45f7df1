// Stand-in for Vuforia 4 (QCAR): the camera device, its image, the video background renderer and the runtime
// queries. The device holds its state; its image is the PNG the host gives (CameraStandIn.SetCameraImage).
// Written from the callers in src/; see README.
using UnityEngine;

namespace Vuforia
{
	public class Image
	{
		public enum PIXEL_FORMAT
		{
			UNKNOWN_FORMAT,
			GRAYSCALE
		}

		public int Width { get; private set; }
		public int Height { get; private set; }
		public int Stride { get; private set; }
		public PIXEL_FORMAT PixelFormat { get; private set; }
		// Rows from the top down, Stride bytes each.
		public byte[] Pixels { get; private set; }

		// Null for a format the stand-in does not convert to.
		internal static Image From(Texture2D texture, PIXEL_FORMAT format)
		{
			if (format != PIXEL_FORMAT.GRAYSCALE)
			{
				return null;
			}
			Image image = new Image { Width = texture.width, Height = texture.height, Stride = texture.width, PixelFormat = format };
			image.Pixels = new byte[image.Stride * image.Height];
			Color32[] pixels = texture.GetPixels32();
			for (int y = 0; y < image.Height; y++)
			{
				for (int x = 0; x < image.Width; x++)
				{
					Color32 c = pixels[(image.Height - 1 - y) * image.Width + x];
					image.Pixels[y * image.Stride + x] = (byte)((c.r * 299 + c.g * 587 + c.b * 114) / 1000);
				}
			}
			return image;
		}
	}

	public class CameraDevice
	{
		public enum CameraDeviceMode
		{
			MODE_DEFAULT,
			MODE_OPTIMIZE_SPEED
		}

		public enum FocusMode
		{
			FOCUS_MODE_TRIGGERAUTO,
			FOCUS_MODE_CONTINUOUSAUTO
		}

		public enum CameraDirection
		{
			CAMERA_DEFAULT,
			CAMERA_BACK,
			CAMERA_FRONT
		}

		public static readonly CameraDevice Instance = new CameraDevice();

		bool initialized;
		CameraDirection direction;

		internal bool IsStarted { get; private set; }

		static CameraDevice()
		{
			EngineLoop.Resetting += () => Instance.Deinit();
		}

		public bool Init(CameraDirection cameraDirection)
		{
			initialized = true;
			direction = cameraDirection;
			return true;
		}

		public bool Deinit()
		{
			Stop();
			initialized = false;
			return true;
		}

		public bool Start()
		{
			IsStarted = initialized;
			return initialized;
		}

		public bool Stop()
		{
			IsStarted = false;
			return initialized;
		}

		public bool SelectVideoMode(CameraDeviceMode mode)
		{
			return initialized;
		}

		public bool SetFocusMode(FocusMode mode)
		{
			return initialized;
		}

		public bool SetFlashTorchMode(bool on)
		{
			return initialized;
		}

		public bool SetFrameFormat(Image.PIXEL_FORMAT format, bool enabled)
		{
			return initialized;
		}

		public CameraDirection GetCameraDirection()
		{
			return direction;
		}

		// The host's image while the camera runs, else null.
		public Image GetCameraImage(Image.PIXEL_FORMAT format)
		{
			return IsStarted && CameraStandIn.CameraImage != null ? Image.From(CameraStandIn.CameraImage, format) : null;
		}
	}

	public class QCARRenderer
	{
		public struct Vec2I
		{
			public int x;
			public int y;
		}

		public struct VideoTextureInfo
		{
			public Vec2I textureSize;
			public Vec2I imageSize;
		}

		public static readonly QCARRenderer Instance = new QCARRenderer();

		// The camera image, or null when there is none.
		public Texture VideoBackgroundTexture
		{
			get { return CameraStandIn.CameraImage; }
		}

		// The image fills its texture; without an image, a 640 x 480 feed.
		public VideoTextureInfo GetVideoTextureInfo()
		{
			Texture2D image = CameraStandIn.CameraImage;
			Vec2I size = new Vec2I { x = image != null ? image.width : 640, y = image != null ? image.height : 480 };
			return new VideoTextureInfo { textureSize = size, imageSize = size };
		}
	}

	public static class QCARRuntimeUtilities
	{
		public static bool IsPortraitOrientation
		{
			get { return Screen.orientation == ScreenOrientation.Portrait || Screen.orientation == ScreenOrientation.PortraitUpsideDown; }
		}

		public static bool IsQCAREnabled()
		{
			return true;
		}

		public static bool IsPlayMode()
		{
			return Application.isEditor;
		}
	}
}
