using UnityEngine;

/// <summary>
/// Just a script to alert the PromptManager that the user clicked on something.
/// </summary>
public class ClearPromptOnClick : MonoBehaviour
{
    private void OnClick()
    {
        ClearPrompt();
    }

    private void ClearPrompt()
    {
        // Each link is checked because any of them may be absent, for example before a prompt
        // controller exists; a click then does nothing.
        if (EvmevanManager.Instance != null && EvmevanManager.Instance.PromptManager != null && EvmevanManager.Instance.PromptManager.CurrentController != null)
        {
            EvmevanManager.Instance.PromptManager.CurrentController.ClearPrompt();
        }
    }
}
