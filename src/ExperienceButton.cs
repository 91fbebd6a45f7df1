using System;

using UnityEngine;

/// <summary>
/// A touchable part of an experience (a launch button, a media player's surface or one of its menu
/// buttons): a click runs onClick with the experience's handler, which the experience hands over
/// once created (null before that).
/// </summary>
public class ExperienceButton : MonoBehaviour, iExperienceHandlerSubscriber
{
  public Action<ExperienceHandler> onClick;

  private ExperienceHandler handler;

  public void SetExperienceHandler(object obj)
  {
    handler = obj as ExperienceHandler;
  }

  /// <summary>
  /// Adds a button object under parent: a thin box collider of the given size on the 3D GUI layer.
  /// </summary>
  public static ExperienceButton Create(string name, Transform parent, Vector3 localPosition, Vector2 size, Action<ExperienceHandler> onClick)
  {
    GameObject go = new GameObject(name);
    go.transform.SetParent(parent, false);
    go.transform.localPosition = localPosition;
    ExperienceButton button = go.AddComponent<ExperienceButton>();
    button.AddCollider(size);
    button.onClick = onClick;
    return button;
  }

  /// <summary>
  /// Makes this object touchable over a size x size rectangle of its x-y plane, if it is not already.
  /// </summary>
  public void AddCollider(Vector2 size)
  {
    if (GetComponent<Collider>() == null)
    {
      BoxCollider box = gameObject.AddComponent<BoxCollider>();
      box.size = new Vector3(size.x, size.y, Mathf.Min(size.x, size.y) * 0.01f);
      box.isTrigger = true;
    }

    int layer = LayerMask.NameToLayer("GUI (3D)");
    if (layer >= 0)
    {
      gameObject.layer = layer;
    }
  }

  private void OnClick()
  {
    if (onClick != null)
    {
      onClick(handler);
    }
  }
}
