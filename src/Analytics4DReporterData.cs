using System;
using System.Collections.Generic;
using GlobalDataKeys;
using UnityEngine;
using Targets;
using Analytics4D;

[Serializable]
public class Analytics4DReporterData : DataBase<IAnalyticsReporter, IAnalyticsManager>
{
	public uint framesPerSample = 1;

	public Analytics4D.IComparer[] sensorComparers;

	public List<string> projectIDFilters;

	public override IAnalyticsReporter Create(IAnalyticsManager container)
	{
		// The reporter lives on the ApplicationManager object, so it persists independently of any
		// target.
		var reporter = ApplicationManager.Instance.gameObject.AddComponent<Analytics4DReporter>();
		reporter.RegisterComparers(sensorComparers);
		reporter.projectIDFilters = projectIDFilters;
		reporter.framesPerSample = framesPerSample;

		TargetManager.TrackingFoundEvent += (IARTarget target) =>
		{
			// A direct cast throws on targets that do not implement IAnalyticsDataTarget, so the
			// null check only filters null targets.
			var trackable = (IAnalyticsDataTarget)target;
			if (trackable != null)
			{
				reporter.Begin4DCollection(trackable.ProjectID, trackable.ContentID);
			}
		};

		TargetManager.TrackingLostEvent += (IARTarget target) =>
		{
			var trackable = (IAnalyticsDataTarget)target;
			if (trackable != null)
			{
				reporter.End4DCollection(trackable.ProjectID, trackable.ContentID);
			}
		};

		return reporter;
	}
}
