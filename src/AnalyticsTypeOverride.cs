using UnityEngine;

// Gives the input logger on its object this type in place of the default one.
public class AnalyticsTypeOverride : MonoBehaviour
{
	public string inputType;

	// False, leaving the logger as it is, when no type is set.
	public virtual bool SetValues(AnalyticsMenuInputLogger logger)
	{
		if (string.IsNullOrEmpty(inputType))
		{
			return false;
		}

		logger.inputType = inputType;
		return true;
	}
}
