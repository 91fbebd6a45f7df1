using UnityEngine;

namespace Experience.SlideShow
{
  /// <summary>
  /// Hands the touches on a slide show's object (the UI camera's press and drag messages) to the
  /// slide show; a drag counts by its horizontal move.
  /// </summary>
  public class SlideShowTouch : MonoBehaviour
  {
    public ITouchableSlideShow touchable;
    public IDraggableSlideShow draggable;

    private void OnPress(bool isPressed)
    {
      touchable.SlidePressed(isPressed);
    }

    private void OnDragStart()
    {
      draggable.SlideDragStarted();
    }

    private void OnDrag(Vector2 delta)
    {
      draggable.SlideDrag(delta.x);
    }
  }
}
