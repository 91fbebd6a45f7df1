/*
 * On click, opens colour recognition if any magic crayon is unlocked, otherwise the crayon unlock
 * menu; also supplies analytics labels.
 */
using UnityEngine;

public class MagicCrayonButton : MonoBehaviour, IHasOnClick
{

	#region IHasOnClick
	public string AnalyticsNameOfInputType
	{
		get
		{
			return AnalyticsMenuInputLogger.DEAFAULT_INPUT_TYPE_NAME;
		}
	}

	public string AnalyticsNameOfInput
	{
		get
		{
			return name;
		}
	}
	#endregion

	void OnClick()
	{
		if ( EvmevanManager.Instance.Manifest.MagicCrayons.Exists(c => c.IsUnlocked == true ))
			UIManager.ChangeMenuState("ColorRecoMode");
		else
			UIManager.ChangeMenuState("CrayonUnlockMode");
	}
}
