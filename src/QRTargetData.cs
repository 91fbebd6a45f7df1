/*
 * Target data for a scanned QR result: Create opens the result as a web page and then reports
 * creation as failed, so no tracked target is added.
 */
using UnityEngine;
using System;
using Targets;

public class QRTargetData : ScannerTargetData
{
	string url = null;

	public QRTargetData(string result)
	{
		url = result;
	}

	public override void Create(TargetManager.TrackingUpdate<Targets.IInitializableTarget> trackingFound, TargetManager.TrackingUpdate<Targets.IInitializableTarget> trackingLost, TargetManager.TrackingUpdate<Targets.IInitializableTarget> trackingExtended, TargetManager.TrackingUpdate<Targets.IInitializableTarget> trackingDestroyed, Action<IInitializableTarget, ScannerTargetData> addTarget, Action<ScannerTargetData> targetCreationFailed)
	{
		Utilities.Presentations.PresentWebPage(url);
		targetCreationFailed(this);
	}
}
