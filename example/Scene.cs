using System.Reflection;
using UnityEngine;

// What the app's scene holds and no code creates: the layers the code names, the ApplicationManager object with
// its cameras, light and AR camera, and the scene-only objects and behaviours. Shared with the tests (tests/AppScene.cs).
public static class Scene
{
	public const int BackgroundCameraLayer = 8;
	public const int GUILayer = 9;
	public const int GUI3DLayer = 10;

	public static void SetLayerNames()
	{
		LayerMask.SetLayerName(GUILayer, "GUI");
		LayerMask.SetLayerName(GUI3DLayer, "GUI (3D)");
		LayerMask.SetLayerName(BackgroundCameraLayer, GlobalDataKeys.Layers.BACKGROUND_CAMERA_LAYER);
	}

	// The ApplicationManager object with the fields the scene gives it, made active (Awake runs); frames start it.
	public static ApplicationManager CreateApplicationManager(bool useLocalConfig, params string[] preloadUI)
	{
		var go = new GameObject("ApplicationManager");
		go.SetActive(false);
		ApplicationManager app = go.AddComponent<ApplicationManager>();
		var objectCamera = new GameObject("BackgroundCamera").AddComponent<Camera>();
		objectCamera.tag = "MainCamera";
		var guiCamera = new GameObject("GUI Camera").AddComponent<Camera>();
		guiCamera.cullingMask = 1 << GUILayer;
		guiCamera.depth = 10f;
		Set(app, "objectCamera", objectCamera);
		Set(app, "guiCamera", guiCamera);
		Set(app, "defaultLight", new GameObject("Directional light").AddComponent<Light>());
		// The AR camera with its own Camera, which the 4D samplers follow and in front of which a page is found.
		Set(app, "arCamera", new GameObject("BasicARCamera", typeof(Camera)).AddComponent<Vuforia.QCARBehaviour>());
		Set(app, "preloadUI", preloadUI);
		Set(app, "useLocalConfig", useLocalConfig);
		go.SetActive(true);
		return app;
	}

	// The rest of the scene, beside the ApplicationManager object: the video background, the GUI camera's input,
	// the splash covers and the scene-only behaviours.
	public static void CreateSceneObjects()
	{
		var scene = new GameObject("Scene Behaviours");
		scene.SetActive(false);
		Camera objectCamera = ApplicationManager.ObjectCamera;
		var backgroundPlane = new GameObject("BackgroundPlane");
		backgroundPlane.layer = BackgroundCameraLayer;
		backgroundPlane.transform.parent = objectCamera.transform;
		Set(objectCamera.gameObject.AddComponent<__App._AR._Scanner.RenderCamera>(), "backgroundPlane", backgroundPlane.AddComponent<MeshRenderer>());

		var viewManager = new GameObject("View Manager");
		viewManager.SetActive(false);
		Camera guiCamera = ApplicationManager.GUICamera;
		guiCamera.gameObject.layer = GUILayer;
		guiCamera.gameObject.AddComponent<UICamera>();
		guiCamera.transform.parent = viewManager.transform;
		viewManager.AddComponent<InputController>();
		Set(Cover(viewManager, "SplashUI").AddComponent<UI.AppMenu.SplashUI>(), "guiCamera", guiCamera);
		GameObject selfieCover = Cover(viewManager, "Selfie Splash Screen");
		selfieCover.SetActive(false);

		// Not public in the app: added by name, as the scene names its scripts.
		scene.AddComponent(typeof(ApplicationManager).Assembly.GetType("AndroidBackButtonHandler"));
		SelfieMode selfie = scene.AddComponent<SelfieMode>();
		selfie.SplashScreen = selfieCover.GetComponent<UIPanel>();
		Set(selfie, "fadeTime", 0.5f);
		scene.AddComponent<FailSafeCharacterMode>();
		scene.AddComponent<FailSafeManifest>();
		viewManager.SetActive(true);
		scene.SetActive(true);
	}

	// A panel over the screen whose picture (its first child) is hidden until it covers.
	static GameObject Cover(GameObject parent, string name)
	{
		var cover = new GameObject(name);
		cover.layer = GUILayer;
		cover.transform.parent = parent.transform;
		cover.AddComponent<UIPanel>();
		var picture = new GameObject("Splash Image");
		picture.layer = GUILayer;
		picture.transform.parent = cover.transform;
		picture.AddComponent<UITexture>();
		picture.SetActive(false);
		return cover;
	}

	static void Set(object target, string field, object value)
	{
		target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
	}
}
