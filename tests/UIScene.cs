using UnityEngine;

// The scene's UI pieces that no code adds, as the scene holds them: the GUI camera's UICamera under the
// InputController, the Android back button handler, the splash shown on pause, selfie and fail-safe modes
// and the fail-safe settings' reader.
public static class UIScene
{
	public const int GuiLayer = 9;

	// After AppScene.Create; the GUI camera draws the views' layer and takes their clicks.
	public static void Create()
	{
		LayerMask.SetLayerName(GuiLayer, "GUI");
		var root = new GameObject("UI Root");
		root.SetActive(false);
		root.AddComponent<InputController>();
		Camera gui = ApplicationManager.GUICamera;
		gui.cullingMask = 1 << GuiLayer;
		gui.gameObject.AddComponent<UICamera>();
		gui.transform.parent = root.transform;
		root.SetActive(true);

		new GameObject("View Manager").AddComponent(typeof(ApplicationManager).Assembly.GetType("AndroidBackButtonHandler"));
		new GameObject("FailSafe").AddComponent<FailSafeCharacterMode>();
		new GameObject("FailSafe Manifest").AddComponent<FailSafeManifest>();

		var selfie = new GameObject("SelfieMode");
		selfie.SetActive(false);
		SelfieMode selfieMode = selfie.AddComponent<SelfieMode>();
		selfieMode.SplashScreen = new GameObject("Selfie Splash").AddComponent<UIPanel>();
		new GameObject("Image").transform.parent = selfieMode.SplashScreen.transform;
		selfie.SetActive(true);

		var splash = new GameObject("SplashUI");
		splash.SetActive(false);
		var splashUI = splash.AddComponent<UI.AppMenu.SplashUI>();
		typeof(UI.AppMenu.SplashUI).GetField("guiCamera", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(splashUI, gui);
		var image = new GameObject("Splash Image");
		image.transform.parent = splash.transform;
		image.SetActive(false);
		splash.SetActive(true);
	}
}
