/*
 * Reuses LaunchButtonExperience unchanged, adding no members of its own.
 */
using UnityEngine;

public class ImageExperience : LaunchButtonExperience
{
  public ImageExperience()
    : base()
  {
  }
}
