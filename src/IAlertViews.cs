// The device's alerts and prompts.
public interface IAlertViews
{
	void ShowAlertWithTitleAndMessage(string title, string message);
}
