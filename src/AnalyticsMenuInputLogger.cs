using UnityEngine;

// Logs a menu button event each time its object is clicked, with the type and name the
// AnalyticsReporter gave it, and the content and project, or the target, when an override set them.
// Nothing is logged while the name is empty.
public class AnalyticsMenuInputLogger : MonoBehaviour
{
	public const string DEAFAULT_INPUT_TYPE_NAME = "Button";

	public IAnalyticsApp analytics;

	public string inputType;
	public string inputName;
	public string inputContentId;
	public string inputProjectId;
	public string inputTargetId;

	private void OnClick()
	{
		DoOnClick();
	}

	protected virtual void DoOnClick()
	{
		SendEvent();
	}

	protected void SendEvent()
	{
		if (string.IsNullOrEmpty(inputName))
		{
			return;
		}

		if (analytics == null)
		{
			Utilities.Log.Error(string.Format("AnalyticsMenuInputLogger: SendEvent: No analytics set on \"{0}\".", name));
			return;
		}

		if (!string.IsNullOrEmpty(inputContentId) || !string.IsNullOrEmpty(inputProjectId))
		{
			analytics.LogMenuButtonPressed(inputType, inputName, inputContentId, inputProjectId);
		}
		else if (!string.IsNullOrEmpty(inputTargetId))
		{
			analytics.LogMenuButtonPressed(inputType, inputName, inputTargetId);
		}
		else
		{
			analytics.LogMenuButtonPressed(inputType, inputName);
		}
	}
}
