/*
 * Shared base for factories that build media player objects. The constructor passes a fixed
 * rotation and a scale of one over the parent's x scale to the base factory, and keeps the size
 * and options. Subclasses create the player object, may add a trigger collider, and call
 * DoneLoading when the player is ready.
 */
using System;
using UnityEngine;

// base factory class
public abstract class MediaExperienceFactory : ExperienceFactory 
{
  protected readonly Vector3 size;
  protected readonly string mediaURL;
  protected readonly MediaExperience.StartOptions startOptions;
  protected readonly MediaExperience.TouchOptions touchOption;
  protected readonly MediaExperience.EndOptions endOptions;

  /// <summary>
  /// Fixed Euler rotation, in degrees, passed as the rotation override for every media player.
  /// </summary>
  protected static readonly Vector3 VIDEO_ROTATION = new Vector3(-90.0f, 180.0f, 0.0f);
  
  /// <summary>
  /// When the parent's x scale is zero, the scale override is null, avoiding a division by zero;
  /// example: x scale 2 gives a uniform scale of 0.5.
  /// </summary>
  protected MediaExperienceFactory(Transform parent, 
                                   Vector3 positionOverride, 
                                   Vector2 targetSize, 
                                   string mediaURL, 
                                   Vector4 region, 
                                   Vector3 size, 
                                   MediaExperience.StartOptions startOptions, 
                                   MediaExperience.TouchOptions touchOption, 
                                   MediaExperience.EndOptions endOptions, 
                                   Action<GameObject> callback) : base(parent, positionOverride, VIDEO_ROTATION, parent.lossyScale.x == 0 ? (Vector3?)null : Vector3.one / parent.lossyScale.x, callback)
  {  
    this.size = size;
    this.mediaURL = mediaURL;
    this.startOptions = startOptions;
    this.touchOption = touchOption;
    this.endOptions = endOptions;
  }
  
  protected GameObject CreateMediaPlayerGameObject(string name)
  {
    return new GameObject(name);
  }
  
  protected void AddCollider(GameObject mediaPlayerGo)
  {
    // Only the Redirect touch option gets a trigger box collider on the GUI (3D) layer.
    if(this.touchOption.option == MediaExperience.TouchOptions.Option.Redirect)
    {
      BoxCollider bc = mediaPlayerGo.AddComponent<BoxCollider>();    
      bc.isTrigger = true;
      mediaPlayerGo.layer = LayerMask.NameToLayer("GUI (3D)");
    }
  }

  protected void DoneLoading(MediaPlayer player)
  {
    // The menu is built for the player and is not stored here.
    new VideoPlayerInternal.Menu(player, this.size, this.touchOption, this.endOptions);
    this.ApplyTransformations(player.transform);
    // The player is deactivated before it is handed on through creationFinished.
    player.gameObject.SetActive(false);
    this.creationFinished(player.gameObject);
  }
}
