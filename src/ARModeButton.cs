/*
 * Supplies analytics labels for a clickable object: a fixed input type and the object's own name.
 */
using UnityEngine;

public class ARModeButton : MonoBehaviour, IHasOnClick 
{
	#region IHasOnClick
	public string AnalyticsNameOfInputType
	{
		get
		{
			return "4D_mode_button"; 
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
}
