using UnityEngine;

/// <summary>
/// The hidden debug menu that UIManager draws from OnGUI when SHOW_DEBUG_MENU is YES or the "debugmenu"
/// pref is 1: one button reloads the configuration, one applies it again from the server.
/// </summary>
public class DebugMenu
{
	public const string RELOAD_BUTTON = "Reload Configuration";
	public const string APPLY_BUTTON = "Apply Configuration";

	private System.Action reloadConfiguration = null;
	private UIManager.ApplyConfiguration applyConfiguration = null;

	public void SetReloadConfigurationDelegate(System.Action configurationReload)
	{
		reloadConfiguration = configurationReload;
	}

	public void SetApplyConfigurationDelegate(UIManager.ApplyConfiguration configurationApply)
	{
		applyConfiguration = configurationApply;
	}

	public void DrawGUI()
	{
		using (new GUIGroupAlignment(GUIAlignment.Vertical))
		{
			GUILayout.Label("Debug Menu");
			if (GUILayout.Button(RELOAD_BUTTON) && reloadConfiguration != null)
			{
				Debug.Log("DebugMenu: Reloading the configuration.");
				reloadConfiguration();
			}
			// No local path: the configuration comes from the server.
			if (GUILayout.Button(APPLY_BUTTON) && applyConfiguration != null)
			{
				Debug.Log("DebugMenu: Applying the configuration.");
				applyConfiguration(null);
			}
		}
	}

	public void Destroy()
	{
		reloadConfiguration = null;
		applyConfiguration = null;
	}
}
