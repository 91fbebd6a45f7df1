/*
 * Shows or hides a tracked object's content as Vuforia tracking changes. Start registers this
 * handler with a TrackableBehaviour on the same GameObject. After that, each status change enables
 * or disables every Renderer, Collider and WireframeBehaviour on the object and its children, and
 * logs the trackable's name.
 */
using UnityEngine;

namespace Vuforia
{
	/// <summary>
	/// A custom handler that implements the ITrackableEventHandler interface.
	/// </summary>
	public class WireframeTrackableEventHandler : MonoBehaviour,
												  ITrackableEventHandler
	{
		#region PRIVATE_MEMBER_VARIABLES
		
		private TrackableBehaviour mTrackableBehaviour;

		#endregion // PRIVATE_MEMBER_VARIABLES


		#region UNTIY_MONOBEHAVIOUR_METHODS
		
		void Start()
		{
			mTrackableBehaviour = GetComponent<TrackableBehaviour>();
			// Without a TrackableBehaviour the handler is never registered, and the children keep
			// whatever enabled state they start with.
			if (mTrackableBehaviour)
			{
				mTrackableBehaviour.RegisterTrackableEventHandler(this);
			}
		}
		
		#endregion // UNTIY_MONOBEHAVIOUR_METHODS

		#region PUBLIC_METHODS

		/// <summary>
		/// Implementation of the ITrackableEventHandler function called when the
		/// tracking state changes.
		/// </summary>
		public void OnTrackableStateChanged(
										TrackableBehaviour.Status previousStatus,
										TrackableBehaviour.Status newStatus)
		{
			// DETECTED and TRACKED count as found; any other status hides the content.
			if (newStatus == TrackableBehaviour.Status.DETECTED ||
				newStatus == TrackableBehaviour.Status.TRACKED)
			{
				OnTrackingFound();
			}
			else
			{
				OnTrackingLost();
			}
		}
		
		#endregion // PUBLIC_METHODS
		
		
		#region PRIVATE_METHODS
		
		private void OnTrackingFound()
		{
			// Enable rendering
			Renderer[] rendererComponents = GetComponentsInChildren<Renderer>(true);
			// Passing true includes components on inactive children, so they are already enabled
			// when those children are activated later.
			Collider[] colliderComponents = GetComponentsInChildren<Collider>(true);
			WireframeBehaviour[] wireframeComponents = GetComponentsInChildren<WireframeBehaviour>(true);
			
			foreach (Renderer component in rendererComponents)
			{
				component.enabled = true;
			}

			foreach (Collider component in colliderComponents)
			{
				component.enabled = true;
			}
			
			foreach(WireframeBehaviour component in wireframeComponents)
			{
				component.enabled = true;	
			}
			
			Debug.Log("Trackable " + mTrackableBehaviour.TrackableName + " found");
		}

		private void OnTrackingLost()
		{
			// Disable rendering
			Renderer[] rendererComponents = GetComponentsInChildren<Renderer>(true);
			// Only the components' enabled flags change; the active state of the GameObjects is
			// left alone.
			Collider[] colliderComponents = GetComponentsInChildren<Collider>(true);
			WireframeBehaviour[] wireframeComponents = GetComponentsInChildren<WireframeBehaviour>(true);

			foreach (Renderer component in rendererComponents)
			{
				component.enabled = false;
			}
			
			foreach (Collider component in colliderComponents)
			{
				component.enabled = false;
			}
			
			foreach(WireframeBehaviour component in wireframeComponents)
			{
				component.enabled = false;	
			}
			
			Debug.Log("Trackable " + mTrackableBehaviour.TrackableName + " lost");
		}
		
		#endregion // PRIVATE_METHODS
	}
}
