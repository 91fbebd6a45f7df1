using System;

using UnityEngine;

/// <summary>
/// Base of the factories that build an experience's object under a target. Each instance handles one
/// creation and reports its object, or null, once through creationFinished.
/// </summary>
public abstract class ExperienceFactory
{
  protected readonly Transform parent;
  protected readonly Action<GameObject> creationFinished;

  private readonly Vector3? positionOverride;
  private readonly Vector3? rotationOverride;
  private readonly Vector3? scaleOverride;

  protected ExperienceFactory(Transform parent, Vector3? positionOverride, Vector3? rotationOverride, Vector3? scaleOverride, Action<GameObject> callback)
  {
    this.parent = parent;
    this.positionOverride = positionOverride;
    this.rotationOverride = rotationOverride;
    this.scaleOverride = scaleOverride;
    this.creationFinished = callback ?? (gameObject => { });
  }

  /// <summary>
  /// Puts the object under the target in the target's own space: at the position override or the
  /// target's centre, turned by the rotation override (Euler angles) or not at all, and scaled by the
  /// scale override or kept at its own scale.
  /// </summary>
  protected void ApplyTransformations(Transform transform)
  {
    transform.SetParent(this.parent, false);
    transform.localPosition = this.positionOverride ?? Vector3.zero;
    transform.localRotation = this.rotationOverride.HasValue ? Quaternion.Euler(this.rotationOverride.Value) : Quaternion.identity;

    if (this.scaleOverride.HasValue)
    {
      transform.localScale = this.scaleOverride.Value;
    }
  }

  /// <summary>
  /// The centre of a region of the page, in the target's own space. The region is x, y, width,
  /// height as fractions of the page, from its top left corner; the page lies in the target's x-z
  /// plane, x to the right and z to the top, and targetSize is its size in world units. For example
  /// the region (0.5, 0, 0.5, 0.5) of a 200 x 100 page, on a target scaled by 200, is at (0.25, 0, 0.125).
  /// </summary>
  public static Vector3 GeneratePositionFromRegion(Vector2 targetSize, Vector4 region, Vector3 lossyScale)
  {
    float x = (region.x + region.z * 0.5f - 0.5f) * targetSize.x;
    float z = (0.5f - (region.y + region.w * 0.5f)) * targetSize.y;
    return new Vector3(lossyScale.x != 0f ? x / lossyScale.x : x, 0f, lossyScale.z != 0f ? z / lossyScale.z : z);
  }
}
