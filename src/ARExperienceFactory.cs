/*
 * Loads an AR asset bundle through IOManager and instantiates its main asset under a target
 * transform. CreateExperience only constructs a factory. The constructor stores the analytics
 * reporter and parameters, then requests the bundle with a delegate that routes the result. On
 * success, with a live parent and non-null data, InstantiateObject clones the asset at the
 * parent's pose, applies the base class transformations, deactivates it and reports it through
 * creationFinished before logging timing and analytics. A failed load raises a hard error, or a
 * soft one when the error matches the canceled key, and reports null.
 */
using System;
using System.IO;
using System.Diagnostics;

using UnityEngine;

public class ARExperienceFactory : ExperienceFactory
{
  IAnalyticsExperience analyticsReporter;
  AnalyticsDefaultExperienceParameters? analyticsParameters;
  string bundleURL;

  private ARExperienceFactory(IAnalyticsExperience analyticsReporter, 
                              AnalyticsDefaultExperienceParameters analyticsParameters,
                              Transform parent, 
                              Vector2 targetSize, 
                              string bundleURL, 
                              Vector3? positionOverride, 
                              Vector3? rotationOverride, 
                              Vector3? scaleOverride,
                              string redirect,
                              Action<GameObject> callback,
                              string name) : base(parent, positionOverride, rotationOverride, scaleOverride, callback)
  {
    this.analyticsReporter = analyticsReporter;
    this.analyticsParameters = analyticsParameters;
    this.bundleURL = bundleURL;

    // Runs when the load ends; parent here is the constructor argument captured by the closure.
    IOManager.AssetReturned<UnityEngine.Object> assetBundleResponse = delegate(UnityEngine.Object data, string url, string error)
    {
      if (string.IsNullOrEmpty(error))
      {
        // When parent is null, nothing further happens here, and creationFinished is not called.
        if (parent != null)
        {
          if (data != null)
          {
            InstantiateObject(data, name);
          }
          else
          {
            ErrorSystem.RaiseHardError(new UnityException("AR Experience Factory: Asset Bundle NULL"), GlobalDataKeys.ErrorKeys.BUNDLE_ERROR);
            this.creationFinished(null);
          }
        }
        else
        {
          // Parent was destroyed before we completed load
        }
      }
      else
      {
        // The comparison ignores case, so any casing of the canceled key counts as a cancel and is
        // reported only as a soft error.
        if (string.Compare(error, GlobalDataKeys.IO.CANCELED, StringComparison.OrdinalIgnoreCase) != 0)
        {
          ErrorSystem.RaiseHardError(new UnityException("AR Experience Factory: Load Local File Failed: " + error), GlobalDataKeys.ErrorKeys.DOWNLOAD_ERROR);
        }
        else
        {
          ErrorSystem.RaiseSoftError(new UnityException("AR Experience Factory: Load Local File Failed: " + error));
        }
        this.creationFinished(null);
      }
    };

    IOManager.GetAssetBundle(bundleURL, assetBundleResponse, true); 
  }

  public static void CreateExperience(IAnalyticsExperience analyticsReporter, 
                                      AnalyticsDefaultExperienceParameters analyticsParameters,
                                      Transform parent, 
                                      Vector2 targetSize, 
                                      string bundleURL, 
                                      Vector3? positionOverride, 
                                      Vector3? rotationOverride, 
                                      Vector3? scaleOverride,
                                      string redirect,
                                      Action<GameObject> callback,
                                      string name)
  {
    // The new instance is not stored here; its work continues through the delegate passed to
    // IOManager in its constructor.
    new ARExperienceFactory(analyticsReporter, analyticsParameters, parent, targetSize, bundleURL, positionOverride, rotationOverride, scaleOverride, redirect, callback, name);
  }

  // Called in finish download callback
  private void InstantiateObject(UnityEngine.Object mainAsset, string name)
  {
    GameObject experience = null;
    // Records that creationFinished already received the experience, so the cleanup below neither
    // destroys it nor reports null a second time.
    bool delivered = false;

    if (parent != null)
    {

      Stopwatch stopwatch = Stopwatch.StartNew();

      try
      {

        // The as cast yields null when the asset is not a GameObject, so the next line throws and
        // the catch handles it.
        experience = MonoBehaviour.Instantiate(mainAsset, this.parent.transform.position, this.parent.transform.rotation) as GameObject;
        experience.name = name;

        this.ApplyTransformations(experience.transform);

        // Deactivate
        experience.SetActive(false);

        // Creation is reported before timing and analytics run, so the measured time leaves out
        // that reporting; once reported, a failure below does not take the experience back.
        delivered = true;
        this.creationFinished(experience);

        // Example: 1234 elapsed milliseconds becomes 1.234 seconds.
        float timeToIntantiate = (float)(stopwatch.ElapsedMilliseconds * 0.001);
        // A null or empty bundle URL is logged as the text "null".
        string contentID = string.IsNullOrEmpty(bundleURL) ? "null" : bundleURL;

        string extraData = "[Target: Name=" + parent.name + "]";
        ProfileReport.Report(ProfileReport.ProfileType.TargetToInstatiate, ProfileReport.ProfileFlag.End, extraData);

        // The instantiation time is logged only when both a reporter and parameters are present.
        if (analyticsReporter != null && analyticsParameters != null)
        {
          this.analyticsReporter.LogExperienceInstantiationFinished(this.analyticsParameters.Value, contentID, timeToIntantiate);
        }

        return;
      }
      catch (Exception exception)
      {         
        // The exception message goes into the hard error, and flow then falls through to the
        // cleanup below.
        ErrorSystem.RaiseHardError(new UnityException("AR Experience Factory: Asset Bundle Instantiation Failed: " + exception.Message), GlobalDataKeys.ErrorKeys.BUNDLE_ERROR);
      }
    }

    if (delivered)
    {
      return;
    }

    // Clean up game object if wasn't properly setup
    if (experience)
    {
      GameObject.Destroy(experience);
    }

    // Experience was null and we have to inform the factory that we are done
    this.creationFinished(null);
  }
}
