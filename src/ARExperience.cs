/*
 * Describes an AR experience built from one asset bundle plus optional video files, and hands the
 * building to ARExperienceFactory. Downloads resolves the bundle URL through
 * JSONSerializer.InsertContentBase and lists it last, after the URLs of the non-streaming videos.
 * Create passes the bundle URL, the optional transform overrides and HandleExperienceCreated to
 * the factory as the callback. The creating flag blocks a second request until
 * DoHandleExperienceCreated clears it.
 */
using UnityEngine;
using System.Linq;
using System;

public class ARExperience : AExperience
{
  public string bundleURL;
  public Vector3? positionOverride;
  public Vector3? rotationOverride;
  public Vector3? scaleOverride;

  public string redirect;

  public VideoData[] videoURLs;

  /// <summary>
  /// Pairs a video URL with whether it streams; only non-streaming entries are listed as downloads.
  /// </summary>
  public class VideoData
  {
    private string url;
    private bool streaming;

    public VideoData() {}

    public VideoData(string url, bool streaming)
    {
      this.url = url;
      this.streaming = streaming;
    }

    #region Properties
    public string URL
    {
      get { return url; }
    }

    public bool Streaming
    {
      get { return streaming; }
    }
    #endregion
  }

  public ARExperience()
  {
    // This is here only for serialization sake.
  }

  public ARExperience(string bundleURL, 
                      VideoData[] videoURLs, 
                      Vector3? positionOverride, 
                      Vector3? rotationOverride, 
                      Vector3? scaleOverride,
                      string redirect)
  {
    this.bundleURL = bundleURL;
    this.redirect = redirect;
    this.positionOverride = positionOverride;
    this.rotationOverride = rotationOverride;
    this.scaleOverride = scaleOverride;
    this.videoURLs = videoURLs;
  }


  #region OVERRIDES
  public override string Redirect
  {
    get { return this.redirect; }
  }

  public override string[] Downloads
  {
    get
    {
      // Both this getter and Create write the resolved URL back into bundleURL, so reading
      // Downloads changes the field.
      this.bundleURL = JSONSerializer.InsertContentBase(this.bundleURL);
      string[] downloads;
      if (this.videoURLs != null)
      {
        downloads = this.videoURLs.Where(videoData => !videoData.Streaming).Select(videoData => videoData.URL).ToArray();
        // Example: three videos with one streaming give two URLs; resizing to three puts the
        // bundle URL in the last slot.
        Array.Resize(ref downloads, downloads.Length + 1);
        downloads[downloads.Length - 1] = this.bundleURL;
      }
      else
      {
        downloads = new string[] { this.bundleURL };
      }
      return downloads;
    }
  }

  /// <summary>
  /// Set while a factory request is pending; while it is true, Create does nothing.
  /// </summary>
  private bool creating = false;

  protected override void Create()
  {
    if (!this.creating)
    {
      if (!string.IsNullOrEmpty(this.bundleURL))
      {
        this.creating = true;
        this.bundleURL = JSONSerializer.InsertContentBase(this.bundleURL);
        ARExperienceFactory.CreateExperience(this.analyticsExperience,
                                             this.analyticsDefaultParams,
                                             this.targetGameObject.transform, 
                                             this.TargetSize, 
                                             this.bundleURL, 
                                             this.positionOverride, 
                                             this.rotationOverride, 
                                             this.scaleOverride, 
                                             this.redirect,
                                             this.HandleExperienceCreated,
                                             this.name);
      }
      else
      {
        // With no bundle URL the created callback still fires, with null, so the caller learns
        // that creation ended.
        this.HandleExperienceCreated(null);
      }
    }
  }

  protected override void DoHandleExperienceCreated(GameObject experience)
  {
    this.creating = false;
  }

  protected override void DoDestory()
  {
    if (this.gameObject == null)
    {
      return;
    }

    // Destroys this experience's own game object, which is skipped when Unity already reports it
    // as null.
    MonoBehaviour.Destroy(this.gameObject);
  }

  #endregion
}
