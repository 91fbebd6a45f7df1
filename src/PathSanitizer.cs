using System.Text;

// Makes names safe to use in file paths.
public static class PathSanitizer
{
	// Keeps letters and digits only: "Rex the T-Rex!" gives "RextheTRex".
	public static string SanitizeFilenameAlphaNumericOnly(string name)
	{
		StringBuilder clean = new StringBuilder(name.Length);
		foreach (char c in name)
		{
			if (char.IsLetterOrDigit(c))
			{
				clean.Append(c);
			}
		}
		return clean.ToString();
	}
}
