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
			GRAYSCALE
		}

		public int Width { get; private set; }
		public int Height { get; private set; }
		public int Stride { get; private set; }
		// Rows from the top down, Stride bytes each.
		public byte[] Pixels { get; private set; }

		// In GRAYSCALE, the one format there is.
		internal static Image From(Texture2D texture)
		{
			Image image = new Image { Width = texture.width, Height = texture.height, Stride = texture.width };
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

		internal bool TorchOn { get; private set; }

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
			TorchOn = false;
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
			TorchOn = initialized && on;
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
			return IsStarted && CameraStandIn.CameraImage != null ? Image.From(CameraStandIn.CameraImage) : null;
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

		Texture2D videoSource;
		bool videoPortrait;
		Texture2D video;

		// The camera image as the device's camera texture holds it, or null when there is none: rows from the top
		// of the image and, on a portrait screen, a quarter turn from what the screen shows (the host's image),
		// which the app's drawing turns back.
		public Texture VideoBackgroundTexture
		{
			get
			{
				Texture2D image = CameraStandIn.CameraImage;
				bool portrait = QCARRuntimeUtilities.IsPortraitOrientation;
				if (image != null && (image != videoSource || portrait != videoPortrait))
				{
					video = SensorImage(image, portrait);
					videoSource = image;
					videoPortrait = portrait;
				}
				return image != null ? video : null;
			}
		}

		// The image fills its texture (turned as VideoBackgroundTexture is); without an image, a 640 x 480 feed.
		public VideoTextureInfo GetVideoTextureInfo()
		{
			Texture2D image = CameraStandIn.CameraImage;
			bool turned = image != null && QCARRuntimeUtilities.IsPortraitOrientation;
			Vec2I size = new Vec2I { x = image == null ? 640 : turned ? image.height : image.width, y = image == null ? 480 : turned ? image.width : image.height };
			return new VideoTextureInfo { textureSize = size, imageSize = size };
		}

		// In portrait the sensor's x runs down the screen and its y from right to left.
		static Texture2D SensorImage(Texture2D image, bool portrait)
		{
			int w = image.width, h = image.height;
			int tw = portrait ? h : w, th = portrait ? w : h;
			Color32[] source = image.GetPixels32();
			Color32[] pixels = new Color32[tw * th];
			for (int y = 0; y < th; y++)
				for (int x = 0; x < tw; x++)
					pixels[y * tw + x] = portrait ? source[(h - 1 - x) * w + (w - 1 - y)] : source[(h - 1 - y) * w + x];
			Texture2D sensor = new Texture2D(tw, th, TextureFormat.RGBA32, false);
			sensor.SetPixels32(pixels);
			sensor.Apply();
			return sensor;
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
