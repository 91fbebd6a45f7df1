using System.Linq;

using Newtonsoft.Json;
using UnityEngine;
using Utilities;

namespace Experience.SlideShow
{
  /// <summary>
  /// A slide show on the target: its bundle's object holds an Animation whose clips are the slides,
  /// stepped by an AnimationController. A press on the object plays the next step; a drag plays
  /// quickly forward or back by its direction.
  /// </summary>
  public class SlideShowExperience : AExperience, ITouchableSlideShow, IDraggableSlideShow
  {
    public string bundleURL;

    // The Animation's clips to step through, by name and in order; all its clips when not set.
    public string[] clips;

    public bool loop;

    public bool redirect;

    [JsonIgnore]
    private AnimationController controller;

    public SlideShowExperience()
    {
      // This is here only for serialization sake.
    }

    public override string[] Downloads
    {
      get { return new string[] { JSONSerializer.InsertContentBase(this.bundleURL) }; }
    }

    public override string Redirect
    {
      get { return null; }
    }

    protected override void Create()
    {
      ARExperienceFactory.CreateExperience(this.analyticsExperience,
                                           this.analyticsDefaultParams,
                                           this.targetGameObject.transform,
                                           this.TargetSize,
                                           JSONSerializer.InsertContentBase(this.bundleURL),
                                           null,
                                           null,
                                           null,
                                           null,
                                           this.HandleExperienceCreated,
                                           this.name);
    }

    /// <summary>
    /// Steps the clips of the content's Animation and makes the content touchable.
    /// </summary>
    protected override void DoHandleExperienceCreated(GameObject content)
    {
      if (content == null)
      {
        return;
      }

      Animation animation = content.GetComponent<Animation>();
      if (animation == null)
      {
        Log.Error(string.Format("Experience.SlideShow.SlideShowExperience: DoHandleExperienceCreated: \"{0}\" has no Animation.", this.name));
        return;
      }

      AnimationClip[] slides = this.clips != null
        ? this.clips.Select(clip => animation.GetClip(clip)).ToArray()
        : animation.Cast<AnimationState>().Select(state => state.clip).ToArray();
      this.controller = new AnimationController(animation, slides, this.loop, this.redirect);

      content.AddComponent<ExperienceButton>().AddCollider(this.TargetSize);
      SlideShowTouch touch = content.AddComponent<SlideShowTouch>();
      touch.touchable = this;
      touch.draggable = this;
    }

    public void SlidePressed(bool pressStarted)
    {
      if (pressStarted)
      {
        this.controller.Play();
      }
    }

    public void SlideDragStarted()
    {
      // The press that began the drag has played already; the drag's moves set the direction.
    }

    public void SlideDrag(float delta)
    {
      if (delta != 0.0f)
      {
        this.controller.QuickPlay(delta > 0.0f);
      }
    }
  }
}
