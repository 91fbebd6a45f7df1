/// <summary>
/// What an experience may ask of the target that presents it: redirects, web pages, sharing and
/// chapter moves. Target implements it and hands itself to its experiences in SetTargetValues.
/// </summary>
public interface IExperienceReactor
{
	void Redirect(string redirectUrl, string experienceId);

	void ChangeChapterIndex(int index);

	bool CanGoBack();

	void Back();
}
