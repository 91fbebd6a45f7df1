using UnityEngine;

/// <summary>
/// Saves the coloured character of the page in view to My Stuff under the name the user types; the
/// page's extracted texture is the prompt's picture and the saved thumbnail.
/// </summary>
public class SaveCharacterButton : MonoBehaviour, IHasOnClick
{
	// The page in view when the button was pressed, whose character the typed name saves.
	Target target;

	public string AnalyticsNameOfInputType
	{
		get { return AnalyticsMenuInputLogger.DEAFAULT_INPUT_TYPE_NAME; }
	}

	public string AnalyticsNameOfInput
	{
		get { return name; }
	}

	private void OnClick()
	{
		if (UIManager.Transitioning)
		{
			return;
		}

		target = EvmevanManager.Instance.CurrentTarget;
		EvmevanManager.Instance.PromptManager.CreateInputPrompt(
			target.ExtractedTexture,
			Localization.Get("saveCharacterQuestion"),
			CancelCallBack,
			Localization.Get("saveButton"),
			InputCallback,
			"");
	}

	/// <summary>
	/// An empty name (or one of spaces only) saves nothing, as a cancel does.
	/// </summary>
	private void InputCallback(string characterName)
	{
		if (characterName.Trim().Length == 0)
		{
			CancelCallBack();
			return;
		}

		target.SaveCharacter(characterName, target.ExtractedTexture);
	}

	private void CancelCallBack()
	{
		Utilities.Log.Warning("User Cancelled.......");
	}
}
