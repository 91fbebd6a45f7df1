/*
 * Holds one default AnimationClip, set by Init. It gives a ViewElement that has a UIPanel an
 * Animation component with that clip registered as "default". Until Init supplies a clip, both
 * methods return false or null without changing anything.
 */
using UnityEngine;

public static class ViewSettings
{
	public const string DEFAULT_ANIMATION_NAME = "default";
	
	private static AnimationClip defaultViewAnimationClip = null;
	
	public static void Init(AnimationClip defaultViewAnimationClip)
	{
		ViewSettings.defaultViewAnimationClip = defaultViewAnimationClip;
	}
	
	public static bool AddAnimationIfMissing(ViewElement viewElement)
	{
		if (viewElement == null)
		{
			Utilities.Log.Error("ViewSettings: AddAnimationIfMissing: Supplied viewElement was null.");
			return false;
		}
		GameObject gameObject = viewElement.gameObject;
		if (gameObject == null)
		{
			Utilities.Log.Warning("ViewSettings: AddAnimationIfMissing: Supplied viewElement did not have a valid gameObject. (Is it's gameObject already destroyed?)");
			return false;
		}
		if (defaultViewAnimationClip == null) return false;

		UIPanel panel = viewElement.GetComponent<UIPanel>();
		if (panel == null) return false;
		Animation animation = NGUITools.AddMissingComponent<Animation>(gameObject);
	    // The component does not autoplay and keeps animating even when off screen.
	    animation.playAutomatically = false;
        animation.cullingType = AnimationCullingType.AlwaysAnimate;
		
		return animation != null;
	}
	
	/// <summary>
	/// Returns the "default" state. AddAnimationIfMissing adds the Animation component and the clip
	/// is added only when absent, so repeated calls reuse what is there; any failure gives null.
	/// </summary>
	public static AnimationState AddDefaultAnimationToView(ViewElement viewElement)
	{
		if (viewElement == null)
		{
			Utilities.Log.Error("ViewSettings: AddDefaultAnimationToView: Supplied viewElement was null.");
			return null;
		}
		if (defaultViewAnimationClip == null) return null;
		
		Animation animation = viewElement.GetComponent<Animation>();
		if (animation == null)
		{
			if (!AddAnimationIfMissing(viewElement)) return null;
			animation = viewElement.GetComponent<Animation>();
			if (animation == null)
			{
				Utilities.Log.Error("ViewSettings: AddDefaultAnimationToView: Could not get access to animation component added.");
				return null;
			}
		}
		
		AnimationState defaultAnimationClipState = animation[DEFAULT_ANIMATION_NAME];
		// An existing default state is returned as is, even one made from another clip.
		if (defaultAnimationClipState != null) return defaultAnimationClipState;
		
		animation.AddClip(defaultViewAnimationClip, DEFAULT_ANIMATION_NAME);
		return animation[DEFAULT_ANIMATION_NAME];
	}
}
