using UnityEngine;

namespace Vuforia {
	public class TurnOffWordBehaviour : MonoBehaviour {			

		/// <summary>
		/// Called when the script is being loaded, removes the mesh renderer and the "Text" child when Vuforia is enabled
		/// </summary>
		void Awake ()
		{
			// Only with the Vuforia runtime enabled; otherwise renderer and label stay.
			if (QCARRuntimeUtilities.IsQCAREnabled ()) 
			{
				MeshRenderer meshRenderer = GetComponent<MeshRenderer> ();
				Destroy (meshRenderer);
				// FindChild searches direct children only, by the exact name "Text".
				Transform text = transform.FindChild("Text");
				
				if(text != null) 
				{
					Destroy(text.gameObject);
				}
			}
		}
	}
	
} // namespace Vuforia
