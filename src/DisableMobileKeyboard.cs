using UnityEngine;

/// <summary>
/// When this input is disabled, this script will hide
/// the native mobile keyboard if one is open.
/// </summary>
public class DisableMobileKeyboard : MonoBehaviour
{
    void OnDisable()
    {
        // Only the keyboard held by a UIInput on this same object is closed.
        UIInput input = this.GetComponent<UIInput>();

        if (input != null && input.MKeyboard != null)
            input.MKeyboard.active = false;
    }
}
