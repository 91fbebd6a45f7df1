/*
 * Extends the base override so the analytics logger also receives content and project IDs. When
 * neither ID is set in advance, both are read from the manager's current target and cached in the
 * fields, so later calls reuse them instead of reading the target again.
 */
using UnityEngine;

public class AnalyticsParameterizedNameOverride : AnalyticsNameOverride {

	[HideInInspector]
	public string contentId;

	[HideInInspector]
	public string projectId;


	public override bool SetValues(AnalyticsMenuInputLogger logger) {
		if(!base.SetValues(logger)) {
			return false;
		}

		// The lookup runs only when both are empty; if just one is set, the other is passed to the
		// logger as it stands, even if empty.
		if(string.IsNullOrEmpty(contentId) && string.IsNullOrEmpty(projectId)) {
			EvmevanManager manager = EvmevanManager.Instance;
			
			if(manager == null) {
				Utilities.Log.Error("AnalyticsParameterizedNameOverride: GetValue: Could not locate the EvmevanManager.Instance.");
				return false;
			}
			
			Target currentTarget = manager.CurrentTarget;
			
			if(currentTarget == null) {
				Utilities.Log.Error("AnalyticsParameterizedNameOverride: GetValue: Could not locate the EvmevanManager.Instance.CurrentTarget");
				return false;
			}

			contentId = currentTarget.ContentID.ToString();
			projectId = currentTarget.ProjectID.ToString();
		}

		logger.inputContentId = contentId;
		logger.inputProjectId = projectId;

		return true;
	}
}
