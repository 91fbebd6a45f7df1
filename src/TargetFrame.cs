/*
 * Each frame in the "AR", "ColorRecoMode" and "CrayonUnlockMode" states, shows the frame panel
 * when there is no current target, the target is out of view, or 4D has not started. It hides the
 * panel only when the target is in view and 4D has started. Other states leave it as it is, and
 * OnDisable hides it.
 */
using UnityEngine;

public class TargetFrame : MonoBehaviour {
	public UIPanel panelTargetFrame;

	private Target CurrentTarget
	{
		get { return EvmevanManager.Instance.CurrentTarget; }
	}

	public void OnDisable()
	{
		panelTargetFrame.enabled = false;
	}

	void Start()
	{
	}

	void Update()
	{
		if (CurrentTarget != null)
		{
			if (UIManager.CurrentState == "AR" || UIManager.CurrentState == "ColorRecoMode" || UIManager.CurrentState == "CrayonUnlockMode")
			{
				if (!UIManager.isTargetInView)
				{
					panelTargetFrame.enabled = true;
					return;
				}
				if (UIManager.hasStarted4D)
				{
					panelTargetFrame.enabled = false;
				}
				else
				{
					panelTargetFrame.enabled = true;
				}
			}
		}
		else
		{
			if (UIManager.CurrentState == "AR" || UIManager.CurrentState == "ColorRecoMode" || UIManager.CurrentState == "CrayonUnlockMode")
			{
				panelTargetFrame.enabled = true;
			}
		}
	}
}
