/*
 * Attaches a hidden copy of the 4D UI prefab from Resources under this object and ties its
 * visibility to this component's enabled flag: OnEnable shows it and OnDisable hides it.
 * OnActivate enables the component, and Update turns it back off once the assigned target stops
 * tracking; OnDeactivate also turns it off. SetAnalytics stores the target and stamps each
 * clickable child that has the override component with the target's content and project IDs and
 * logger values.
 */
using UnityEngine;
using Targets;
using Utilities;

/// <summary>
/// Walks the GameObject and injects all 4D Buttons.
/// </summary>
public class Inject4DButtons : MonoBehaviour
{
    private const string PREFAB_PATH = "4DUI/Prefabs/ExperienceHolder_4DUI";

    /// <summary>
    /// An instantiated copy of the 4D button prefab.
    /// </summary>
    private GameObject button4D;

    private Target target;

    public void Awake()
    {
        if (button4D == null)
        {
            // Spawned at this object's position and rotation, then parented so it follows the
            // object.
            button4D = Instantiate(Resources.Load(PREFAB_PATH), gameObject.transform.position, gameObject.transform.rotation) as GameObject;

            button4D.transform.parent = gameObject.transform;
            button4D.SetActive(false);
            this.enabled = false; // don't update until we're ready
        }
    }

    public void Start() { }

    public void Update()
    {
        // With no target set, Update never disables the component.
        if (target != null && target.CurrentTrackingStatus != TrackingStatus.Tracking)
        {
            this.enabled = false;
        }
    }

    public void OnEnable()
    {
        if (button4D != null)
        {
            button4D.SetActive(true);
        }
    }

    public void OnDisable()
    {
        if (button4D != null)
        {
            button4D.SetActive(false);
        }
    }

    public void OnActivate()
    {
        if (button4D != null)
        {
            this.enabled = true; // this updates against the target, so only update when we're ready
        }
    }

    public void OnDeactivate()
    {
        if (button4D != null)
        {
            this.enabled = false;
        }
    }

    public void SetAnalytics(Target newTarget, IAnalyticsApp analyticsApp)
    {
        // The target is stored before validation, so passing null also clears the one Update
        // checks.
        this.target = newTarget;

        if (this.target == null)
        {
            Log.Error("Inject4DButtons: SetAnalytics: Supplied target was null.");
            return;
        }

        if (analyticsApp == null)
        {
            Log.Error("Inject4DButtons: SetAnalytics: Supplied analyticsApp was null.");
            return;
        }

        if (button4D == null)
        {
            Log.Error("Inject4DButtons: SetAnalytics: Failed to locate the CustomButtonLoggers and set their analytics.");
            return;
        }

        // Inactive children are included because the prefab copy stays hidden until activation.
        IHasOnClick[] buttons = button4D.GetInterfacesInChildren<IHasOnClick>(true);
        foreach (IHasOnClick btn in buttons)
        {
            // Implementers are expected to be MonoBehaviours; the cast exposes their GameObject.
            GameObject btnObject = ((MonoBehaviour)btn).gameObject;
            AnalyticsParameterizedNameOverride parameterizedOverride =
                btnObject.GetComponent<AnalyticsParameterizedNameOverride>();

            // Buttons without the override component are logged and left unset, while the rest
            // still get their values.
            if (parameterizedOverride != null)
            {
                parameterizedOverride.contentId = this.target.ContentID;
                parameterizedOverride.projectId = this.target.ProjectID;
                AnalyticsReporter.SetInputLoggerValues(analyticsApp, btnObject, btn.AnalyticsNameOfInputType, btn.AnalyticsNameOfInput);
            }
            else
            {
                Log.Error("Inject4DButtons: SetAnalytics: Failed to locate the AnalyticsParameterizedNameOverride and set their analytics.");
            }
        }
    }
}
