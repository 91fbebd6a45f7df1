/*
 * Each frame, destroys its own GameObject once the UI menu state equals State.
 */
using UnityEngine;

public class overlappingMenus : MonoBehaviour {
	
	public string State;
	
	void Start () 
	{
		
	}
	
	void Update () 
	{
		if(UIManager.CurrentState == State)
		{
			Destroy(this.gameObject);	
		}
	}
}
