/*
 * Declares no members; everything comes from TextRecoAbstractBehaviour.
 */
using UnityEngine;

namespace Vuforia {
	public class TextRecoBehaviour : TextRecoAbstractBehaviour {			

	}
	
} // namespace Vuforia
