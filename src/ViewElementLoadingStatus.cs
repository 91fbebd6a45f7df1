using UnityEngine;

/// <summary>
/// Used to turn off ViewElement loading once <code>ApplicationManager.DoOnApplicationQuit</code> is
/// fired. This way, after we leave the application, no further ViewElements will load (as Unity
/// will start destroying objects).
/// </summary>
public static class ViewElementLoadingStatus
{
    public static bool Disabled { get; private set; }

	/// <summary>
	/// The handler is hooked up only when the class is first touched, so Disabled cannot turn true
	/// before that.
	/// </summary>
	static ViewElementLoadingStatus()
	{
		ApplicationManager.DoOnApplicationQuit += TurnOffLoading;
	}

    private static void TurnOffLoading()
    {
        Disabled = true;
    }
}
