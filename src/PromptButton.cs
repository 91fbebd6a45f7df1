/*
 * Sends its buttonID to OnButtonClicked handlers on click; adding a handler removes it first, so
 * it runs once.
 */
using UnityEngine;
using System;

public class PromptButton : MonoBehaviour {
	public int buttonID;
	public UILabel labelComp;
	
	private event Action<int> ButtonClicked = delegate{};
	public event Action<int> OnButtonClicked
	{
		add{
			ButtonClicked-=value;
			ButtonClicked+=value;
		}
		remove{
			ButtonClicked-=value;
		}
	}
	
	void OnClick()
	{
		if(ButtonClicked !=null)
			ButtonClicked(buttonID);
	}
}
