/*
 * On click, refreshes EvmevanManager's current target and switches the menu to "AR"; with no
 * target it only logs an error.
 */
using UnityEngine;
public class DisposeTarget : MonoBehaviour
{
    void OnClick()
    {
        
		if(EvmevanManager.Instance.CurrentTarget != null)
		{
	        EvmevanManager.Instance.CurrentTarget.Refresh();
	        UIManager.ChangeMenuState("AR");
		}
		else
		{
			Debug.LogError("CurrentTarget Null in evmevan manager. ");
		}
    }
}
