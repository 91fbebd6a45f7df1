using System.Collections.Generic;
using UnityEngine;

// Each fire enables the components in enableComponents and disables those in disableComponents.
public class EnableDisableComponentReactor : FireReactorBase
{
	public List<Behaviour> enableComponents = new List<Behaviour>();
	public List<Behaviour> disableComponents = new List<Behaviour>();

	public override void Fire()
	{
		foreach (Behaviour component in enableComponents)
		{
			if (component != null)
				component.enabled = true;
		}

		foreach (Behaviour component in disableComponents)
		{
			if (component != null)
				component.enabled = false;
		}
	}
}
