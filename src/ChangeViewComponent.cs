/*
 * Acts as a one-shot trigger. Each time the component is enabled it switches itself off again and
 * requests a menu change to changeTo, skipping the request while the UI is transitioning.
 */
using UnityEngine;

public class ChangeViewComponent : MonoBehaviour 
{
    public string changeTo;
    public void Awake()
    {
        enabled = false;
    }
	void OnEnable()
	{
        enabled = false;
		if(UIManager.Transitioning)
		{
			Debug.LogWarning("UI TRansitioning");
			return;
		}

        Debug.Log("Changing state to: " + changeTo);
        UIManager.ChangeMenuState(changeTo);
	}
}
