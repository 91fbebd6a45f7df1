/*
 * Presents a YouTube video by URL on activation, passing the id and the target, project and
 * content ids from the analytics parameters. Nothing is downloaded, and the URL doubles as the
 * redirect. Create reports an empty, inactive placeholder object parented to the target.
 */
using UnityEngine;

public class YouTubeExperience : AExperience
{
  private string url;

  public YouTubeExperience()
  {
    // This is here only for serialization sake.
  }

  public YouTubeExperience(string id, string url)
  {
    // id is an inherited member, set here together with the URL.
    this.id = id;
    this.url = url;
  }


  #region OVERRIDES
  public override string Redirect
  {
    get { return this.url; }
  }

  public override string[] Downloads
  {
    get { return new string[0]; }
  }

  protected override void DoDestory()
  {
    // no-op
  }

  protected override void DoActivate()
  {
    // Logs the URL at debug level before the video is presented.
    Utilities.Log.Debug("ACTIVITATE: " + this.url);
    Utilities.Presentations.PresentYoutubeWithURL(this.url, 
                                                  this.id,  
                                                  this.analyticsDefaultParams.targetId,
                                                  this.analyticsDefaultParams.projectId,
                                                  this.analyticsDefaultParams.contentId);
  }

  protected override void Create()
  {
    GameObject experience = new GameObject("YouTube Experience: " + this.url);

    // Set parent
    experience.transform.parent = this.targetGameObject.transform;

    // Disable game object
    experience.SetActive(false);

    this.HandleExperienceCreated(experience);
  }

  #endregion
}
