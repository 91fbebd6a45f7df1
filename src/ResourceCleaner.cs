/*
 * Queues a main-thread job that waits two end-of-frame steps, unloads unused assets, then runs a
 * garbage collection.
 */
using UnityEngine;
using System;
using System.Collections;

public static class ResourceCleaner
{
	private static IEnumerator runCleanJobTask;
	
	public static void Clean()
	{
		Loom.QueueOnMainThread(StartCleanJob);
	}
	
	private static void StartCleanJob()
	{
		// A new Clean call stops any running job and restarts it from the beginning.
		if(runCleanJobTask != null)
		{
			Loom.Current.StopCoroutine(runCleanJobTask);
		}
		
		runCleanJobTask = RunCleanJob();
		
		Loom.Current.StartCoroutine(runCleanJobTask);
	}
	
	private static IEnumerator RunCleanJob()
	{
		for (int i = 0; i < 2; i ++ )
		{
			yield return new WaitForEndOfFrame();
		}
		
		AsyncOperation asyncUnloadJob = Resources.UnloadUnusedAssets();
		yield return asyncUnloadJob;
		
		
		GC.Collect();
		
		runCleanJobTask = null;
	}
}
