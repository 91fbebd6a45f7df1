/*
 * Controls drawing of the serialized video background plane and links Vuforia initialization to
 * ARManager. On Start a coroutine polls each frame for a QCARBehaviour in the scene. Once it finds
 * one, it registers a callback that calls ARManager.BeginVuforiaInitialization. OnDestroy stops
 * any pending poll and unregisters that callback.
 */
using System.Collections;
using UnityEngine;
using Vuforia;

namespace __App._AR._Scanner
{
	public class RenderCamera : MonoBehaviour
	{
		#region Members
		private const string CLASS_NAME = "RenderCamera";

		[SerializeField]
		private Renderer backgroundPlane;

		private IEnumerator registerProcess;

		private QCARBehaviour qcarBehaviour;

		/// <summary>
		/// Reads and writes the plane's Renderer.enabled. With no plane assigned, get returns false
		/// and set only logs.
		/// </summary>
		public bool DrawVideoBackground
		{
			get
			{
				if (backgroundPlane != null)
				{
					return backgroundPlane.enabled;
				}
				else
				{
					LogWarning("DrawVideoBackground_get: backgroundPlane was not serialized.");
					return false;
				}
			}

			set
			{
				if (backgroundPlane == null)
				{
					LogError("DrawVideoBackground_set:backgroundPlane was not serialized.");
					return;
				}
				
				backgroundPlane.enabled = value;
			}
		}
		#endregion

		private void Start()
		{
			StartRegisterProcess();
		}

		private void OnDestroy()
		{
			StopRegisterProcess();

			if (qcarBehaviour == null)
			{
				return;
			}

			qcarBehaviour.UnregisterQCARInitializedCallback(OnInitialized);
			qcarBehaviour = null;
		}

		private static void LogWarning(object message)
		{
			Utilities.Log.Warning(string.Format("{0}: Warning: {1}", CLASS_NAME, message));
		}

		private static void LogError(object message)
		{
			Utilities.Log.Error(string.Format("{0}: Error: {1}", CLASS_NAME, message));
		}

		private static void OnInitialized()
		{
			ARManager.BeginVuforiaInitialization();
		}

		private void StartRegisterProcess()
		{
			// Stopping first keeps at most one polling coroutine running.
			StopRegisterProcess();

			registerProcess = Register();

			StartCoroutine(registerProcess);
		}

		private void StopRegisterProcess()
		{
			if (registerProcess == null)
			{
				return;
			}

			StopCoroutine(registerProcess);
			registerProcess = null;
		}

		private IEnumerator Register()
		{
			qcarBehaviour = null;

			// Waits one frame between searches and keeps looping until a QCARBehaviour appears,
			// with no time limit.
			while (qcarBehaviour == null)
			{
				qcarBehaviour = FindObjectOfType<QCARBehaviour>();

				yield return null;
			}

			// Cleared once the search ends, so OnDestroy does not try to stop a coroutine that has
			// already finished its search.
			registerProcess = null;

			qcarBehaviour.RegisterQCARInitializedCallback(OnInitialized);
		}
	}//class RenderCamera
}//namespace __App._AR._Scanner
