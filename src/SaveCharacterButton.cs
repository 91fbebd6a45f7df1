using UnityEngine;

/// <summary>
/// Saves the coloured character of the page in view to My Stuff under the name the user types; the
/// page's extracted texture is the prompt's picture and the saved thumbnail.
/// </summary>
public class SaveCharacterButton : MonoBehaviour, IHasOnClick
{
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
		Target target = EvmevanManager.Instance.CurrentTarget;
		EvmevanManager.Instance.PromptManager.CreateInputPrompt(target.ExtractedTexture, Localization.Get("saveCharacterQuestion"), CancelCallBack, Localization.Get("saveButton"), characterName => target.SaveCharacter(characterName, target.ExtractedTexture), "");
	}

	private void CancelCallBack()
	{
		Utilities.Log.Warning("User Cancelled.......");
	}
}
