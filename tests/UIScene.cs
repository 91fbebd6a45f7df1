using UnityEngine;

// The scene's UI pieces that no code adds, as the scene holds them (example/Scene.cs): the GUI camera's UICamera
// under the InputController, the Android back button handler, the splash shown on pause, selfie and fail-safe
// modes and the fail-safe settings' reader.
public static class UIScene
{
	public const int GuiLayer = Scene.GUILayer;

	// After AppScene.Create.
	public static void Create()
	{
		Scene.CreateSceneObjects();
	}

	// Runs until the menu shows the state and takes input again (no transition runs).
	public static bool Shows(string state)
	{
		return EngineLoop.RunUntil(() => UIManager.CurrentState == state && ApplicationManager.GUICamera.GetComponent<UICamera>().enabled, 15f);
	}

	// Taps the object under the views' root, as a user's tap; false when it is not there or takes no input now.
	public static bool Click(string path)
	{
		return UICamera.Click(GameObject.Find("Element Root/" + path));
	}
}
