using UnityEngine;

// Gives the input logger on its object this name in place of the default one.
public class AnalyticsNameOverride : MonoBehaviour
{
	public string inputName;

	// False, leaving the logger as it is, when no name is set.
	public virtual bool SetValues(AnalyticsMenuInputLogger logger)
	{
		if (string.IsNullOrEmpty(inputName))
		{
			return false;
		}

		logger.inputName = inputName;
		return true;
	}
}
