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
}
