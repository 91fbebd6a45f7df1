/// <summary>
/// Reads the redirect URLs that experiences hand to Target.Redirect: "chapter://2" (or
/// "chapter:2") goes to the chapter at index 2, "back" goes back, and anything else is a web
/// address whose scheme is returned as its type.
/// </summary>
public static class RedirectExperience
{
	public static void GetRedirectType(string redirectUrl, out string redirectType, out string redirectInfo)
	{
		redirectType = string.Empty;
		redirectInfo = string.Empty;
		if (string.IsNullOrEmpty(redirectUrl))
		{
			return;
		}

		// The type is the part before the first ':' (the whole URL when there is none); the info
		// is the rest without its leading slashes.
		string url = redirectUrl.Trim();
		int colon = url.IndexOf(':');
		redirectType = (colon < 0 ? url : url.Substring(0, colon)).ToLowerInvariant();
		redirectInfo = colon < 0 ? string.Empty : url.Substring(colon + 1).TrimStart('/');
	}
}
