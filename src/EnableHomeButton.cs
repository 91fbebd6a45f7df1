/*
 * Shows menuItem on load only when the showedIntro preference equals 1, and otherwise hides it.
 */
using UnityEngine;

public class EnableHomeButton : MonoBehaviour {

	public GameObject menuItem;

	void Awake()
	{
		if(PlayerPrefs.GetInt("showedIntro") == 1)
		{
			if(menuItem != null)
			{
				menuItem.SetActive(true);
			}
		}
		else
		{
			if(menuItem != null)
			{
				menuItem.SetActive(false);	
			}
		}

	}
}
