/*
 * On Initialize, finds every transform under this object, inactive ones included, that carries the
 * drawable tag. It reuses or adds a ColorModelProcessor on each one and registers it as a
 * sub-processor, then starts PrepareSubProcesses.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/**
 * Processes an Target Extraction target.
 */
public class TargetExtractionProcessor : EvmevanProcessor
{

	[SerializeField]
	private List<Transform> Drawables = new List<Transform>();

    public override void Initialize(Target _parentTarget)
    {
        base.Initialize(_parentTarget);

        AddColorModels();

        StartCoroutine(PrepareSubProcesses());
        // ready is set right away, before the started coroutine has run.
        ready = true;
    }
	/**
	 * Collect child game objects and convert them to color models.
	 */
	private void AddColorModels()
	{
		GatherDrawableObjects(gameObject);
        Debug.LogWarning("Drawable: " + Drawables.Count);
		for(int i=0; i<Drawables.Count; i++)
		{
			ColorModelProcessor colorModel;

			if(Drawables[i].GetComponent<ColorModelProcessor>() != null)
				colorModel = Drawables[i].gameObject.GetComponent<ColorModelProcessor>();
			else
				colorModel = Drawables[i].gameObject.AddComponent<ColorModelProcessor>();

			SubProcessors.Add(colorModel);
		}
	}
	
	private void GatherDrawableObjects(GameObject exp)
	{
		// The list is rebuilt on every call, and the Contains check keeps each transform in it
		// only once.
		Drawables = new List<Transform>();
		var children = exp.GetComponentsInChildren<Transform>(true).ToList();
		for(int i = 0; i < children.Count; i++)
		{
			if (!Drawables.Contains(children[i]) && children[i].tag == EvmevanUtilities.DRAWABLE_TAG)
			{
				Drawables.Add(children[i]);
			}
		}
	}
}
