// Stand-in for Vuforia 4 (QCAR): the abstract bases of the scene scripts in src/Vuforia that do nothing the app
// relies on here. Written from the callers in src/; see README.
using UnityEngine;

namespace Vuforia
{
	/// <summary>
	/// These bases carry none of the fields or methods of the Vuforia classes they imitate, so
	/// nothing here tracks, renders or reacts. The one exception is MaskOutAbstractBehaviour, which
	/// keeps its maskMaterial field.
	/// </summary>
	public abstract class BackgroundPlaneAbstractBehaviour : MonoBehaviour
	{
	}

	public abstract class CylinderTargetAbstractBehaviour : TrackableBehaviour
	{
	}

	public abstract class HideExcessAreaAbstractBehaviour : MonoBehaviour
	{
	}

	public abstract class KeepAliveAbstractBehaviour : MonoBehaviour
	{
	}

	public abstract class MarkerAbstractBehaviour : TrackableBehaviour
	{
	}

	public abstract class MaskOutAbstractBehaviour : MonoBehaviour
	{
		public Material maskMaterial;
	}

	public abstract class MultiTargetAbstractBehaviour : TrackableBehaviour
	{
	}

	public abstract class ObjectTargetAbstractBehaviour : TrackableBehaviour
	{
	}

	public abstract class PropAbstractBehaviour : TrackableBehaviour
	{
	}

	public abstract class ReconstructionAbstractBehaviour : MonoBehaviour
	{
	}

	public abstract class ReconstructionFromTargetAbstractBehaviour : MonoBehaviour
	{
	}

	public abstract class SmartTerrainTrackerAbstractBehaviour : MonoBehaviour
	{
	}

	public abstract class SurfaceAbstractBehaviour : TrackableBehaviour
	{
	}

	public abstract class TextRecoAbstractBehaviour : MonoBehaviour
	{
	}

	public abstract class TurnOffAbstractBehaviour : MonoBehaviour
	{
	}

	public abstract class UserDefinedTargetBuildingAbstractBehaviour : MonoBehaviour
	{
	}

	public abstract class VideoBackgroundAbstractBehaviour : MonoBehaviour
	{
	}

	public abstract class VideoTextureRendererAbstractBehaviour : MonoBehaviour
	{
	}

	public abstract class VirtualButtonAbstractBehaviour : MonoBehaviour
	{
	}

	public abstract class WebCamAbstractBehaviour : MonoBehaviour
	{
	}

	public abstract class WordAbstractBehaviour : TrackableBehaviour
	{
	}
}
