using UnityEngine;

namespace Vuforia {
	/// <summary>
	/// Hides the placeholder mesh at runtime; the base class supplies everything else.
	/// </summary>
	public class TurnOffBehaviour : TurnOffAbstractBehaviour {			

		/// <summary>
		/// Called when the script is being loaded, removes the mesh renderer and mesh filter when Vuforia is enabled
		/// </summary>
		void Awake ()
		{
			// Only when the Vuforia runtime is enabled; otherwise the mesh stays visible.
			if (QCARRuntimeUtilities.IsQCAREnabled ()) 
			{
				MeshRenderer meshRenderer = GetComponent<MeshRenderer> ();
				Destroy (meshRenderer);
				
				MeshFilter meshFilter = GetComponent<MeshFilter> ();
				Destroy (meshFilter);
			}
		}
	}
	
} // namespace Vuforia
