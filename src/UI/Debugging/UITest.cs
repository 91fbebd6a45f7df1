/*
 * Test driver that, while startTest is set, sends the configured message to each test element
 * every frame. Each element is a hierarchy path joined with "/" and resolved with GameObject.Find.
 * Missing objects log a warning and are skipped.
 */
using UnityEngine;

namespace UI.Debugging
{
public class UITest : MonoBehaviour
{
	[System.Serializable]
	private class UITestElement
	{
		public string[] path = new string[0];
	
		public UITestElement() {}
		
		public UITestElement(string[] path)
		{
			this.path = path;
		}
		
		public GameObject gameObject
		{
			get
			{
				GameObject go = null;
				
				// A path of {"A","B"} becomes "A/B"; an empty path gives an empty string and
				// returns null without searching.
				string pathString = path.Length > 0 ? path[0] : string.Empty;
				for(int i = 1 ; i < path.Length ; i++)
					pathString += "/" + path[i];
				
				if(!string.IsNullOrEmpty(pathString))
				{
					go = GameObject.Find(pathString);
					
					if(!go)
						Debug.LogWarning("Could not find: " + pathString);
				}
				
				return(go);
			}
		}
	}
	
	[SerializeField] private int startIndex = 0;
	[SerializeField] private string message = "OnClick";
	[SerializeField] private UITestElement[] tests = new UITestElement[] 
	{
		new UITestElement(new string[] { "29 Share With Your Friends", "(Header)" }),
		new UITestElement(new string[] { "Top Menu(Clone)", "Anchor", "Standard Menu Button", "bg" })
	};

	public bool startTest = false;

	private void Update()
	{
		if(startTest && tests.Length > 0 && startIndex < tests.Length)
		{
			int index = startIndex;

			// Visits every test once per frame, starting at startIndex and wrapping: with three
			// tests and startIndex 1 the order is 1, 2, 0.
			do {
				GameObject go = tests[index].gameObject;

				if(go)
				{
					Camera cam = NGUITools.FindCameraForLayer(go.layer);

					// Only elements whose UI camera is enabled are clicked, so hidden or inactive
					// layers, and layers with no UI camera, are skipped.
					if(cam != null && cam.enabled)
					{
					Debug.LogWarning(Time.frameCount + " Sending message to: " + go.name);
						go.SendMessage(message);
					}
				}

				if(++index >= tests.Length)
					index = 0;

			} while (index != startIndex);
		}
	}
}
}
