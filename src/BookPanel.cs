/*
 * Hides its own GameObject on enable whenever no book is selected on the manager.
 */
using UnityEngine;

public class BookPanel : MonoBehaviour {

	void OnEnable () 
	{
		if(EvmevanManager.Instance.bookIDSelected == string.Empty)
			gameObject.SetActive(false);
	}
}
