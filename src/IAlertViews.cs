// The device's alerts and prompts.
public interface IAlertViews
{
	void ShowAlertWithTitleAndMessage(string title, string message);
	// The buttons are a JSON array of labels.
	void ShowAlertWithTitleMessageAndButtons(string title, string message, string buttons);
	void SetPromptColors(uint borderColor, uint gradientStopOne, uint gradientStopTwo);
	void ShowPromptWithOneField(string title, string message, string placeHolder, bool autocomplete);
	void ShowPromptWithTwoFields(string title, string message, string placeHolder1, string placeHolder2, bool autocomplete);
}
