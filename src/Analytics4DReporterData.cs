/*
 * Serializable settings that Create turns into an Analytics4DReporter added to the application
 * manager's game object. Create copies the filters and sampling rate and hooks target tracking
 * events to the reporter.
 */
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
		var reporter = ApplicationManager.Instance.gameObject.AddComponent<Analytics4DReporter>();
		// The comparers are built from the scene: the configuration can not hold them.
		reporter.RegisterComparers(sensorComparers ?? SensorSupplier.GetComparers());
		reporter.projectIDFilters = projectIDFilters;
		reporter.framesPerSample = framesPerSample;

		// Found and lost events start and stop collection for targets carrying analytics ids, and
		// other targets are skipped. Each Create call adds another pair of handlers.
		TargetManager.TrackingFoundEvent += (IARTarget target) =>
		{
			var trackable = target as IAnalyticsDataTarget;
			if (trackable != null)
			{
				reporter.Begin4DCollection(trackable.ProjectID, trackable.ContentID);
			}
		};

		TargetManager.TrackingLostEvent += (IARTarget target) =>
		{
			var trackable = target as IAnalyticsDataTarget;
			if (trackable != null)
			{
				reporter.End4DCollection(trackable.ProjectID, trackable.ContentID);
			}
		};

		return reporter;
	}
}
