/*
 * Describes a launch button experience drawn from one image inside a region of the target. It
 * downloads just that image, builds through LaunchButtonExperienceFactory, and reports null when
 * no image URL is set.
 */
using UnityEngine;

public class LaunchButtonExperience : AExperience
{
  private string imageURL;
  private string redirect;

  public LaunchButtonExperience()
  {
    // This is here only for serialization sake.
  }

  public LaunchButtonExperience(string imageURL, Vector4 region, string redirect)
  {
    this.imageURL = imageURL;
    this.redirect = redirect;
    this.region = region;
  }

  private Vector4 region;

  #region OVERRIDES
  public override string Redirect
  {
    get { return this.redirect; }
  }

  public override string[] Downloads
  {
    get
    {
      // A null or empty image URL yields an empty list rather than an empty entry.
      return string.IsNullOrEmpty(this.imageURL) ? new string[0] : new string[] { this.imageURL };
    }
  }

  protected override void Create()
  {
    if (!string.IsNullOrEmpty(this.imageURL))
    {
      LaunchButtonExperienceFactory.CreateExperience(this.targetGameObject.transform, this.TargetSize, this.imageURL, this.region, this.HandleExperienceCreated);
    }
    else
    {
      this.HandleExperienceCreated(null);
    }
  }
  #endregion

}
