// Stand-in for Vuforia 4 (QCAR): two of Vuforia's own extension scripts that src/Vuforia refers to but that are
// not in src/: the factory of the app's behaviour classes and the wireframe drawer (nothing is drawn here).
// Written from the callers in src/; see README.
using UnityEngine;

namespace Vuforia
{
	public class VuforiaBehaviourComponentFactory : IBehaviourComponentFactory
	{
		public ImageTargetAbstractBehaviour AddImageTargetBehaviour(GameObject gameObject)
		{
			return gameObject.AddComponent<ImageTargetBehaviour>();
		}
	}

	public class WireframeBehaviour : MonoBehaviour
	{
	}
}
