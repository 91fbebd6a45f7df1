/*
 * Blocks and restores UI input by disabling or enabling every registered UICamera. Nested Disallow
 * calls are counted, so only the first disables and the matching last Allow re-enables. Disabling
 * starts a five-second one-shot System.Timers timer. Its handler runs off the main thread, so it
 * queues EnableInput through Loom to force input back on.
 */
using System.Collections.Generic;
using System.Timers;
using UnityEngine;

public class InputController : MonoBehaviour
{
	private const double TIMEOUT_DURATION = 5000.0; //in milliseconds
	private static int disallow_count = 0;
	private static readonly HashSet<UICamera> ui_cameras = new HashSet<UICamera>();
    private static Timer timeoutTimer;

    private void Awake()
	{
		// Inactive child cameras are included.
		ui_cameras.UnionWith(GetComponentsInChildren<UICamera>(true));
	}

	public static void AddCameraToControl(UICamera camera)
	{
		if(!ui_cameras.Contains(camera))
		{
			ui_cameras.Add(camera);
			// A camera added while input is blocked starts disabled to match the others.
			if(disallow_count > 0)
				camera.enabled = false;
		}
	}
	
	public static void RemoveCameraFromControl(UICamera camera)
	{
		if(ui_cameras.Contains(camera))
		{
			ui_cameras.Remove(camera);
		}
	}

	public static void Allow()
	{
		// One that comes after the timeout has no Disallow left to match.
		if(disallow_count > 0 && --disallow_count == 0)
			SetInputAllowed(true);
	}
	
	public static void Disallow()
	{
		// Example: two Disallow calls leave the count at 2 and only the first disables cameras;
		// both Allow calls are needed to re-enable.
		if(disallow_count++ == 0)
			SetInputAllowed(false);
	}
	
	private static void SetInputAllowed(bool enabled)
	{
		foreach(UICamera camera in ui_cameras)
		{
			if(camera)
			{
				camera.enabled = enabled;
			}
		}

        if (timeoutTimer != null)
            timeoutTimer.Stop();

        if (!enabled)
        {
            timeoutTimer = new Timer(TIMEOUT_DURATION);
            timeoutTimer.AutoReset = false;
            timeoutTimer.Elapsed += HandleTimeoutElapsed;
            timeoutTimer.Start();
        }
	}

    private static void HandleTimeoutElapsed(object sender, ElapsedEventArgs e)
    {
        Loom.QueueOnMainThread( EnableInput );
    }

    private static void EnableInput()
    {
        // The timeout ends every Disallow still open, so the next one blocks input again.
        disallow_count = 0;
        SetInputAllowed(true);
    }
}
