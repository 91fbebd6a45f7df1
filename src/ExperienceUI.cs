using UnityEngine;

/// <summary>
/// Public api to handle the Experience ui.
/// </summary>
public static class ExperienceUI
{
    /// <summary>
    /// Gets the experience root.
    /// </summary>
    /// <returns>The experience root.</returns>
    public static GameObject GetExperienceRoot()
    {
        // The public methods only forward to the private ones, which call UIManager.
        return _GetExperienceRoot();
    }

    /// <summary>
    /// Shows the ExperienceUI.
    /// </summary>
    public static void ShowExperienceUI()
    {
        _ShowExperienceUI();
    }

    /// <summary>
    /// Hides the ExperienceUI.
    /// </summary>
    public static void HideExperienceUI()
    {
        _HideExperienceUI();
    }

    /// <summary>
    /// Clears the ExperienceUI.
    /// </summary>
    public static void ClearExperienceUI()
    {
        _ClearExperienceUI();
    }

    /// <summary>
    /// Sets the ExperienceUI.
    /// </summary>
    public static void SetExperienceView(GameObject[] elements)
    {
        _SetExperienceView(elements);
    }

    /// <summary>
    /// Gets the experience root.
    /// </summary>
    /// <returns>The experience root.</returns>
    private static GameObject _GetExperienceRoot()
    {
        // Matches the exact name "Experience UI Root" and finds active objects only; returns null
        // otherwise.
        return GameObject.Find("Experience UI Root");
    }

    /// <summary>
    /// Shows the ExperienceUI.
    /// </summary>
    private static void _ShowExperienceUI()
    {
        UIManager.SetExperienceUIEnabled(true);
    }

    /// <summary>
    /// Hides the ExperienceUI.
    /// </summary>
    private static void _HideExperienceUI()
    {
        UIManager.SetExperienceUIEnabled(false);
    }

    /// <summary>
    /// Clears the ExperienceUI.
    /// </summary>
    private static void _ClearExperienceUI()
    {
        UIManager.ClearExperienceUI();
    }

    /// <summary>
    /// Sets the ExperienceUI.
    /// </summary>
    /// <param name="elements">The prefabs of the ui to set.</param>
    private static void _SetExperienceView(GameObject[] elements)
    {
        // elements are prefabs that UIManager uses to build the view.
        UIManager.SetExperienceView(elements);
    }
}
