using UnityEngine;

public class CustomButtonLogger : AnalyticsMenuInputLogger 
{
	protected override void DoOnClick ()
	{
//		Can't use OnClick here: For some reason, duplicates the registered tap (from TapGestureTouchFilter and OnClick?). 
	}

	private void OnTap(TapGesture gesture)
	{
		if (gesture.Selection == gameObject)
		{
			SendEvent();
		}
	}
}
