using System.Collections;
using UnityEngine;

// Runs coroutines that must outlive the object that starts them, on Loom's persistent host.
public static class Scheduler
{
	public static Coroutine StartCoroutine(IEnumerator routine)
	{
		return Loom.Current.StartCoroutine(routine);
	}
}
