using UnityEngine;

/// <summary>
/// Correct ScreenRaycaster.Camera on the ScreenRaycater attached to input types not in the "GUI" layer
/// Redirects the ScreenRayCaster rays to the GUI Camera for future raycast checks
/// Needed to correct raycasting when using alternate input types and tapping on NonResizableLabels
/// </summary>
public class FixScreenRaycasterCamera : MonoBehaviour 
{
    public const string default_element_root_name = "Element Root";
    public const string experience_element_root_name = "Experience UI Root";

	void Start()
	{
		SetRaycasterCamera();
	}
	
	/// <summary>
	/// Running again on enable picks up roots or cameras created since Start.
	/// </summary>
	void OnEnable()
	{
		SetRaycasterCamera();
	}

	public void SetRaycasterCamera()
	{
		ScreenRaycaster screenRaycaster = GetComponent<ScreenRaycaster>();

		if(screenRaycaster != null)
		{
			GameObject DefaultElementRoot = GameObject.Find(default_element_root_name);
			GameObject ExperienceElementRoot = GameObject.Find(experience_element_root_name);
			if ((DefaultElementRoot != null && transform.IsChildOf(DefaultElementRoot.transform)) ||
                (ExperienceElementRoot != null && transform.IsChildOf(ExperienceElementRoot.transform)))
			{
				GameObject cam = GameObject.Find("GUI Camera");

                if (cam != null)
                {
					screenRaycaster.Cameras = new Camera[] { cam.GetComponent<Camera>() };
                }
                else
                    Debug.LogError("GUI Camera not found for UI behavior");
            }
			else
				screenRaycaster.Cameras = new Camera[] { Camera.main };
		}
	}
}
