/*
 * Switches the app into a selfie view. Enable records the current menu state, moves the UI to
 * "SelfieMode" and builds an orthographic camera that renders only layer 11. Meanwhile a coroutine
 * clones a character from a Target, parks it at x -1000 on layer 11 and adds drag, pinch and
 * Y-rotation behaviours. EnableSelfieFromFailSafe does the same setup but reuses objects the
 * caller already built. Setting UseFrontCam restarts the device camera in the other direction
 * behind a splash panel; QCARFinished is the shared flag that holds back activation of the clone
 * until that restart reports the requested direction. Both Disable overloads destroy the selfie
 * camera and character, retag the original camera and return the UI to a menu.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Galdarix.App.AR.Cameras;
using UnityEngine;

// Handles selfie mode camera switching and character setup.
public class SelfieMode : MonoBehaviour
{
	/// <summary>
	/// Both the cloned or fail-safe character and the created camera are renamed with these
	/// constants.
	/// </summary>
	private const string EXPERIENCE_HOLDER_NAME = "Selfie Experience Holder";
	private const string EXPERIENCE_SELFIECAMERA_NAME = "SelfieCam";

	/// <summary>
	/// Assigned in Awake, so the most recently awakened instance is the one reachable here.
	/// </summary>
	public static SelfieMode Instance = null;
	[SerializeField]
	private bool useFrontCam = false;

	public GameObject experienceHolder;
	public GameObject cam;
	public GameObject mainCamera;

	public UIPanel SplashScreen;
	[SerializeField]
	private float alphaValue;
	[SerializeField]
	private float fadeTime;

	/// <summary>
	/// Captured by SetMenuState before the menu changes; Disable(false) switches on it to decide
	/// which menu to return to.
	/// </summary>
	private string previousState = string.Empty;

	public string PreviousState
	{
		get { return previousState; }
		set { previousState = value; }
	}
	/// <summary>
	/// Cleared by UpdateCamera when a camera switch starts and set again once the device reports
	/// the requested direction. While it is false, PullOutCharacterExperience keeps its clone
	/// inactive.
	/// </summary>
	public bool QCARFinished = true;

	private void Awake()
	{
		Instance = this;
	}

	public bool UseFrontCam
	{
		get
		{
			return useFrontCam;
		}
		// Acts only on a real change. Any running UpdateCamera is stopped by name before a new one
		// starts, so two quick toggles cannot interleave device restarts. The string form of
		// StartCoroutine is what lets StopCoroutine find it by name.
		set
		{
			if (value != useFrontCam)
			{
				useFrontCam = value;
				StopCoroutine("UpdateCamera");
				StartCoroutine("UpdateCamera", value);
			}
		}
	}

	/// <summary>
	/// The clone runs as a coroutine, so the menu state and camera are set up at once, before the
	/// character exists. experienceHolder is filled later through FinishedCharacterExtraction.
	/// </summary>
	public void Enable(Target targetExperience)
	{
		if (ApplicationManager.Instance.State == ApplicationManager.ApplicationState.Menu)
		{
			ApplicationManager.Instance.AnalyticsReporter.LogTimedEventStarted("instantOn_start", new Dictionary<string, object> { {"genuine", false} });
		}

			StartCoroutine(PullOutCharacterExperience(FinishedCharacterExtraction, targetExperience, EXPERIENCE_HOLDER_NAME));

		SetMenuState();
		SetCamera(ref cam, ref mainCamera, EXPERIENCE_SELFIECAMERA_NAME);
	}

	/// <summary>
	/// Receives the finished clone. On null the previous experienceHolder is kept and only an error
	/// is logged.
	/// </summary>
	private void FinishedCharacterExtraction(GameObject item){
		if(item != null)
			experienceHolder = item;
		else
			Debug.LogError("Character Missing");
	}

	/// <summary>
	/// Skips cloning and camera creation. It only renames and records the caller's objects so that
	/// Disable can destroy the character and camera and retag _mainCamera.
	/// </summary>
	public void EnableSelfieFromFailSafe(GameObject failSafeExperience, GameObject _mainCamera, GameObject experienceCam)
	{
		experienceHolder = failSafeExperience;
		experienceHolder.name = EXPERIENCE_HOLDER_NAME;
		SetMenuState();
		mainCamera = _mainCamera;
		cam = experienceCam;
		cam.name = EXPERIENCE_SELFIECAMERA_NAME;
	}

	/**
	 * Sets up selfie camera. Disables main camera and sets back to normal when done
	 * with selfie mode.
	 */
	public void SetCamera(ref GameObject _experienceCameraGO, ref GameObject _mainCamera, string _camName)
	{
		// The old main camera is untagged so the new one becomes the only "MainCamera". Its
		// reference is kept so Disable can restore the tag. Because the parameters are ref,
		// calling from Enable writes straight into the cam and mainCamera fields.
		if (Camera.main != null)
		{
			_mainCamera = Camera.main.gameObject;
			_mainCamera.tag = string.Empty;
		}
		_experienceCameraGO = new GameObject();
		_experienceCameraGO.name = _camName;
		// Placed 200 units above the character's spot at (-1000, 0, 0) and rotated 90° about X so
		// it looks straight down at it. With orthographicSize 100 the view spans 200 units
		// vertically.
		_experienceCameraGO.transform.position = new Vector3(-1000f, 200f, 50f);
		_experienceCameraGO.transform.Rotate(90f, 0f, 0f);
		_experienceCameraGO.tag = "MainCamera";

		Camera _camera = _experienceCameraGO.AddComponent<Camera>();
		_camera.orthographic = true;
		_camera.orthographicSize = 100f;
		// 1 << 11 is layer 11, the layer PullOutCharacterExperience moves the clone to. Clearing
		// only depth at depth 4 draws the character over lower-depth cameras and keeps their image
		// underneath.
		_camera.cullingMask = 1 << 11;
		_camera.clearFlags = CameraClearFlags.Depth;
		_camera.depth = 4f;
		_experienceCameraGO.AddComponent<AudioListener>();

		Light _cameraLight = _experienceCameraGO.AddComponent<Light>();
		_cameraLight.type = LightType.Directional;
		_cameraLight.intensity = 0.5f;
		_cameraLight.cookieSize = 10f;
		_cameraLight.shadows = LightShadows.None;
		_cameraLight.renderMode = LightRenderMode.Auto;
		// Limited to the same layer, so this light affects only the selfie character.
		_cameraLight.cullingMask = 1 << 11;
		_experienceCameraGO.GetComponent<AudioListener>().enabled = false;

	}

	/// <summary>
	/// Entering from "Vision4DTracking" first forces the application state to Menu with an override
	/// menu name. The handler is removed before it is added, so repeated calls leave exactly one
	/// subscription.
	/// </summary>
	private void SetMenuState()
	{
		previousState = UIManager.CurrentState;

		// this is done to avoid confusion coming from vision 4d state being on top of UIManager.CurrentState
		if (previousState == "Vision4DTracking")
		{
		    UIManager.OverrideMenuState = "SelfieMode";
		    UIManager.ChangeApplicationState(ApplicationManager.ApplicationState.Menu);
		}

		UIManager.ChangeMenuState("SelfieMode");
		ApplicationManager.DoOnApplicationPause -= DoOnApplicationPause;
		ApplicationManager.DoOnApplicationPause += DoOnApplicationPause;
    }

    /*
     * Creates a copy of Character Experience to add to the scene.
     */
    public IEnumerator PullOutCharacterExperience(System.Action<GameObject> callback, Target data, string outExperienceName)
	{

        // When data is null only an error is logged, and the callback is never invoked.
        if (data != null)
        {
            GameObject newCharacter = ExtricateGameObject(data);

            // Make sure there is no parent
            newCharacter.transform.parent = null;
            // The clone stays inactive until the camera switch has finished, so it is not seen
            // half-configured.
            newCharacter.SetActive(false);
            // unity's bug requires additional yielding after modifying Awake
            yield return new WaitForEndOfFrame();

            // Checked after the yield, because a Unity object destroyed in the meantime compares
            // equal to null.
            if (newCharacter != null)
            {
                // Did we get an experience?
                if (experienceHolder != null)
                {
                    // Any earlier selfie character is destroyed, so only one clone exists at a
                    // time.
                    Destroy(experienceHolder);
                    experienceHolder = null;
                    // unity's bug requires additional yielding after destroying GameObject
                    yield return new WaitForEndOfFrame();
                }

                // copy selfie transformation to the glob, we need to do it only for the character exctraciton.
                if (data.SelfieExtractCharacter && !FailSafeCharacterMode.instance.FailSafeActive)
                {
                    // An extracted part takes the target's selfie rotation and scale plus drag and
                    // pinch behaviours. A full character instead gets unit scale and a 90° X
                    // rotation to face the downward camera.
                    newCharacter.transform.rotation = Quaternion.Euler(data.SelfieRotation);
                    newCharacter.transform.localScale = Vector3.one * data.SelfieScale;

                    yield return StartCoroutine(AttachBaseBehaviors(newCharacter, data));
                    Debug.Log("Chracter Extraction Happend");
                }
                else
                {
                    //set scale and rotation for full character
                    newCharacter.transform.localScale = new Vector3(1f, 1f, 1f);
                    newCharacter.transform.Rotate(90f, 0f, 0f);
                }

                // Y-axis rotation is added in both branches.
                yield return StartCoroutine(AttachYAxisRotation(newCharacter));
                newCharacter.name = outExperienceName;

				// The root is set here and every descendant through SetLayerRecursively, so the
				// whole clone is visible to the layer-11 camera and light.
				newCharacter.layer = 11;
				newCharacter.transform.position = new Vector3(-1000f, 0f, 0f);
				foreach (Transform child in newCharacter.transform)
					SetLayerRecursively(child.gameObject, 11);

                // Outside the AR state the source target object is destroyed, leaving only the
                // clone; in AR it is kept.
                if (ApplicationManager.Instance.State != ApplicationManager.ApplicationState.AR)
                    Destroy(data.TargetGameObject);
            }
            else
            {
                if (ApplicationManager.Instance.State != ApplicationManager.ApplicationState.AR)
                    Destroy(data.TargetGameObject);

                Debug.LogError("Character is null!");


            }

            // Holds the clone back while a camera switch started through UseFrontCam is still
            // running.
            while (!QCARFinished)
            {
                yield return new WaitForEndOfFrame();
            }
            
            Debug.Log("Finished selfie factory :: " + newCharacter.name);
            newCharacter.SetActive(true);
            callback(newCharacter);
        }
        else
        {
            Debug.LogError("No experience to be cloned!");
        }

	}

	/// <summary>
	/// Clones the child at "Character ~ transition/Character" when the fail-safe is active or
	/// SelfieExtractCharacter is false. Otherwise it clones the child at the path in
	/// SelfieGameObject.
	/// </summary>
	private GameObject ExtricateGameObject(Target data)
	{
		GameObject newCharacter;
		if (FailSafeCharacterMode.instance.FailSafeActive)
		{
			newCharacter = Instantiate(data.TargetGameObject.transform.Find("Character ~ transition/Character").gameObject) as GameObject;
			Debug.Log("Using full character");
		}
		else
		{
			if (data.SelfieExtractCharacter)
			{
				newCharacter = Instantiate(data.TargetGameObject.transform.Find(data.SelfieGameObject).gameObject) as GameObject;
				Debug.Log("Using ::" + data.SelfieGameObject);
			}
			else
			{
				newCharacter = Instantiate(data.TargetGameObject.transform.Find("Character ~ transition/Character").gameObject) as GameObject;
				Debug.Log("Using full character");
			}
		}

		return newCharacter;
	}

	private IEnumerator AttachBaseBehaviors(GameObject targetObject, Target data)
	{
		// A kinematic rigidbody without gravity is not moved by physics; only the drag reactor
		// positions it.
		Rigidbody rig = targetObject.AddComponent<Rigidbody>();
		rig.useGravity = false;
		rig.isKinematic = true;

		var dragObjectTrigger = targetObject.AddComponent<DragObjectTrigger>();
		var dragAndDropReactor = targetObject.AddComponent<DragAndDropReactor>();

		yield return new WaitForEndOfFrame();

		// add and setup PinchTrigger and ScaleControlReactor
		var pinchTrigger = targetObject.AddComponent<PinchTrigger>();
		var scaleControlReactor = targetObject.AddComponent<ScaleControlReactor>();
		yield return new WaitForEndOfFrame();

		// Configuration happens only if all four components were added; otherwise an error is
		// logged and none of them is wired.
		bool ready = (dragObjectTrigger != null && dragAndDropReactor != null && (pinchTrigger != null && scaleControlReactor != null));

		if (ready)
		{
			dragObjectTrigger.controls.Add(dragAndDropReactor);
			dragObjectTrigger.direction = DragObjectTriggerImpl.DirectionName.Both;
			dragObjectTrigger.numFingers = 1;
			dragObjectTrigger.movementTolerance = 0f;
			// Raycasts hit only layer 11, the selfie character's layer.
			dragObjectTrigger.rayCastLayerMask = 1 << 11;
			dragObjectTrigger.triggerObject = targetObject;

			dragAndDropReactor.x = true;
			dragAndDropReactor.z = true;
			dragAndDropReactor.movementSpeed = 60000f;
			yield return new WaitForEndOfFrame();

			// scale
			pinchTrigger.controls.Add(scaleControlReactor);
			pinchTrigger.controlMin = -7.5f;
			pinchTrigger.controlMax = 7.5f;
			pinchTrigger.minDOT = -0.7f;
			pinchTrigger.minDistance = 0.5f;
			scaleControlReactor.speed = 0.015f; 
			scaleControlReactor.axis = ScaleControlReactorImpl.AxisName.All;
			// The pinch is clamped around the selfie scale. For example, SelfieScale 2 and offset
			// 0.5 give a range of 1.5 to 2.5.
			scaleControlReactor.maxScale = data.SelfieScale + data.SelfieScaleOffset;
			scaleControlReactor.minScale = data.SelfieScale - data.SelfieScaleOffset;

			Debug.Log ("Finished.... :: " + targetObject.name);
			yield return new WaitForEndOfFrame();
		}
		else
			Debug.LogError("SelfieMode ::: PullOutCharacterExperience :: Some new components weren't set");
	}

	/// <summary>
	/// Goes over every collider under the object, including inactive ones, and keeps only those
	/// whose exact type is BoxCollider. On each it adds a horizontal one-finger drag that rotates
	/// about Y. A touch trigger is also added, with a disabler in its fires and an enabler in its
	/// releaseReactors, both targeting that drag trigger.
	/// </summary>
	private IEnumerator AttachYAxisRotation(GameObject targetObject)
	{
		// find box collider to attach to
		List<Collider> itemColliders = targetObject.GetComponentsInChildren<Collider>(true).ToList();
		// With no colliders a warning is logged. Colliders that include no BoxCollider produce
		// nothing and no message.
		if (itemColliders.Count > 0)
		{
			foreach (var itemCollider in itemColliders)
			{
				if(itemCollider.GetType() != typeof(BoxCollider))
					continue;

				// set up drag trigger
				DragTrigger dragTrigger = itemCollider.gameObject.AddComponent<DragTrigger>();

				// set up dragTrigger and rotation control reactor
				RotationControlReactor rotationReactor = itemCollider.gameObject.AddComponent<RotationControlReactor>();


				// Set up touch and release
				TouchAndReleaseTrigger touchTrigger = itemCollider.gameObject.AddComponent<TouchAndReleaseTrigger>();

				EnableDisableComponentReactor componentEnabler = itemCollider.gameObject.AddComponent<EnableDisableComponentReactor>();
				EnableDisableComponentReactor componentDisabler = itemCollider.gameObject.AddComponent<EnableDisableComponentReactor>();

				yield return new WaitForEndOfFrame();

				bool ready = (dragTrigger != null && rotationReactor != null && (touchTrigger != null && componentDisabler != null && componentEnabler != null));

				if (ready)
				{
					// Rotation			
					rotationReactor.speed = -1f;
					// A speed of -1 makes the rotation run opposite to the drag direction.
					rotationReactor.axis = RotationControlReactorImpl.AxisName.Y;
					dragTrigger.controls.Add(rotationReactor);
					dragTrigger.controlMin = -5.0f;
					dragTrigger.controlMax = 5f;
					dragTrigger.numFingers = 1;
					dragTrigger.movementTolerance = 5f;
					dragTrigger.direction = DragTriggerImpl.DirectionName.Horizontal;
					yield return new WaitForEndOfFrame();

					// touch up
					touchTrigger.fires.Add(componentDisabler);
					touchTrigger.releaseReactors.Add(componentEnabler);
					touchTrigger.triggerObject = touchTrigger.gameObject;

					// enable and disable
					componentDisabler.disableComponents.Add(dragTrigger);
					componentEnabler.enableComponents.Add(dragTrigger);

					yield return new WaitForEndOfFrame();

					Debug.Log ("Finished.... :: " + itemCollider.name);
					// The collider is enabled even if it started disabled, so it can receive
					// touches.
					itemCollider.enabled = true;
				}
				else
					Debug.LogError("SelfieMode ::: PullOutCharacterExperience :: Some new components weren't set");
			}
		}
		else
			Debug.LogWarning("Could not find Box collider");
	}



	/// <summary>
	/// With toHomeMenu the app goes to Menu/Splash. Otherwise the state saved in previousState is
	/// restored, unless the UI is already on "Splash", and UseFrontCam is reset, which restarts the
	/// back camera only if the front one was active.
	/// </summary>
	public void Disable(bool toHomeMenu)
	{
		Destroy(cam);

			if (experienceHolder != null)
			{
				Destroy(experienceHolder);
				experienceHolder = null;
			}

		ApplicationManager.DoOnApplicationPause -= DoOnApplicationPause;

		if (mainCamera != null)
		{
			mainCamera.tag = "MainCamera";
		}

		if (toHomeMenu)
		{
			UIManager.ChangeApplicationState(ApplicationManager.ApplicationState.Menu);
			UIManager.ChangeMenuState("Splash");
		}
		else
		{
			if (UIManager.CurrentState != "Splash")
			{
				switch (previousState)
				{
					case "TextureExtractionMode":
						{
							// A dataset is reactivated only when none is active and an earlier one
							// exists. For example, active 0 and previous 3 activate set 3, while
							// active 2 leaves things unchanged.
							if (EvmevanManager.Instance.ActiveEvmevanSet == 0 && EvmevanManager.Instance.PreviousEvmevanSet != 0)
							{
								EvmevanManager.Instance.ActivateDataset(EvmevanManager.Instance.PreviousEvmevanSet);
							}

							UIManager.ChangeMenuState("AR");
							break;
						}

					case "FailSafeExperienceMode":
						{
							if (EvmevanManager.Instance.ActiveEvmevanSet == 0 && EvmevanManager.Instance.PreviousEvmevanSet != 0)
							{
								EvmevanManager.Instance.ActivateDataset(EvmevanManager.Instance.PreviousEvmevanSet);
							}

							UIManager.ChangeMenuState("AR");
							break;
						}

					case "Vision4DTracking":
						{
							UIManager.ChangeApplicationState(ApplicationManager.ApplicationState.Vision4D);
							UIManager.ChangeMenuState("Vision4DPlacement");
							break;
						}

					default:
						{
							UIManager.ChangeMenuState(previousState);
							break;
						}
		
				}
			}

			UseFrontCam = false;
		}

		// The timed analytics event ends only if the state changes above left the app in Menu.
		if (ApplicationManager.Instance.State == ApplicationManager.ApplicationState.Menu)
		{
			ApplicationManager.Instance.AnalyticsReporter .LogTimedEventEnded("instantOn_start", "instantOn_end", new Dictionary<string, object> { {"genuine", false} });
		}
	}

	//Disables selfie mode when state manually being changed
	public void Disable(string returnMenu)
	{
		// Does the same teardown as Disable(bool) but goes straight to returnMenu, ignores
		// previousState, and always resets the camera direction.
		Destroy(cam);
		
		if (experienceHolder != null)
		{
			Destroy(experienceHolder);
			experienceHolder = null;
		}

		ApplicationManager.DoOnApplicationPause -= DoOnApplicationPause;

		if (mainCamera != null)
		{
			mainCamera.tag = "MainCamera";
		}

		UIManager.ChangeMenuState(returnMenu);
		UseFrontCam = false;

		if (ApplicationManager.Instance.State == ApplicationManager.ApplicationState.Menu)
		{
			ApplicationManager.Instance.AnalyticsReporter.LogTimedEventEnded("instantOn_start", "instantOn_end", new Dictionary<string, object> { {"genuine", false} });
		}
	}

	private IEnumerator UpdateCamera(bool useFront)
	{
		// Without a camera device nothing happens: the splash stays hidden and QCARFinished keeps
		// its value.
		if (TrackerManagerTools.CameraDevice != null)
		{

			SplashScreen.gameObject.SetActive(true);
			SplashScreen.transform.GetChild(0).gameObject.SetActive(true);
			QCARFinished = false;
			if (ApplicationManager.Instance.State != ApplicationManager.ApplicationState.AR)
				yield return new WaitForSeconds(0.3f);

			// The device is stopped and deinitialized before Init picks the new direction; only
			// the front direction waits an extra 0.5 s.
			TrackerManagerTools.CameraDevice.Stop();
			TrackerManagerTools.CameraDevice.DeInit();

			if (useFront)
			{
				// tiny yield due to native calls taking some time
				yield return new WaitForSeconds(0.5f);
				TrackerManagerTools.CameraDevice.Init(CameraDirection.FRONT);
			}
			else
				TrackerManagerTools.CameraDevice.Init(CameraDirection.BACK);

			TrackerManagerTools.CameraDevice.Start();

			// Some delay, as ARCamera Flip Tries to Flip before camera init finishes.
			yield return new WaitForSeconds(1.0f);

			// This reads the field, not the parameter, so a toggle made during the waits decides
			// whether the background is mirrored: it is for the front camera, and not for the back.
			GameObject backgroundPlane = GameObject.Find("BackgroundPlane");
			if (useFrontCam != (backgroundPlane.transform.localScale.x < 0))
			{
				Debug.Log("Flipping Background");

				// flip the background to mirror the user, or back
				Vector3 tempScale = backgroundPlane.transform.localScale;
				// For example, with the front camera on and scale x 1 the check fails, so x
				// becomes -1 and the background is mirrored.
				tempScale.x *= -1;
				backgroundPlane.transform.localScale = tempScale;
			}
			
			// Polls once per frame until the device reports the requested direction, then clears
			// the way for the character and fades out the splash.
			while (!QCARFinished)
			{
				if (useFront)
					QCARFinished = TrackerManagerTools.CameraDevice.GetDirection() == CameraDirection.FRONT;
				else
					QCARFinished = TrackerManagerTools.CameraDevice.GetDirection() == CameraDirection.BACK;

				yield return new WaitForEndOfFrame();
			}
			
			yield return StartCoroutine(FadeTo(alphaValue, fadeTime));
		}
	}

	/// <summary>
	/// t advances by deltaTime / aTime. With aTime 0.5 at 60 fps, each step is about 0.033, so the
	/// fade from alpha 1 to aValue takes about 30 frames. Afterwards the panel is hidden and alpha
	/// is reset to 1 for the next use.
	/// </summary>
	private IEnumerator FadeTo(float aValue, float aTime)
	{
		SplashScreen.alpha = 1;
		float alpha = SplashScreen.alpha;
		for (float t = 0.0f; t < 1.0f; t += Time.deltaTime / aTime)
		{
			float newAlpha = Mathf.Lerp(alpha, aValue, t);
			SplashScreen.alpha = newAlpha;
			yield return null;
		}
		Debug.Log("Finished fading out splash screen.");
		SplashScreen.gameObject.SetActive(false);
		SplashScreen.alpha = 1;
	}

	/// <summary>
	/// GetComponentsInChildren includes go itself and inactive descendants. Objects carrying a
	/// Projector are deactivated instead of moved to the layer.
	/// </summary>
	private static void SetLayerRecursively(GameObject go, int layerNumber)
	{
		foreach (Transform trans in go.GetComponentsInChildren<Transform>(true))
		{
			if(trans.GetComponent<Projector>() != null)
				trans.gameObject.SetActive(false);
			else
				trans.gameObject.layer = layerNumber;
		}
	}

	/// <summary>
	/// Resuming the app while in selfie mode leaves it through Disable(false).
	/// </summary>
	private void DoOnApplicationPause(bool pause)
	{
		if (!pause)
		{
			Disable(false);
			ApplicationManager.DoOnApplicationPause -= DoOnApplicationPause;
		}
	}
}
