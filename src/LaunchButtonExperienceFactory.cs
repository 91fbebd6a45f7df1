using System;

using UnityEngine;

/// <summary>
/// Builds a launch button: the downloaded image on a quad over a region of the target, touchable, and
/// redirecting through the experience's handler when touched.
/// </summary>
public class LaunchButtonExperienceFactory : ExperienceFactory
{
  private const int MAX_TEXTURE_DIMENSION = 1024;

  // Turns the quad's x-y plane onto the page (the target's x-z plane), facing up.
  private static readonly Vector3 BUTTON_ROTATION = new Vector3(90.0f, 0.0f, 0.0f);

  private readonly Vector2 size;

  private LaunchButtonExperienceFactory(Transform parent, Vector3 position, Vector2 size, string imageURL, Action<GameObject> callback)
    : base(parent, position, BUTTON_ROTATION, parent.lossyScale.x == 0 ? (Vector3?)null : Vector3.one / parent.lossyScale.x, callback)
  {
    this.size = size;

    IOManager.GetTexture(imageURL, this.ImageReturned, MAX_TEXTURE_DIMENSION);
  }

  /// <summary>
  /// Region z and w are fractions of the target size, as for the media experiences.
  /// </summary>
  public static void CreateExperience(Transform parent, Vector2 targetSize, string imageURL, Vector4 region, Action<GameObject> callback)
  {
    Vector2 size = new Vector2(region.z * targetSize.x, region.w * targetSize.y);
    new LaunchButtonExperienceFactory(parent, ExperienceFactory.GeneratePositionFromRegion(targetSize, region, parent.lossyScale), size, imageURL, callback);
  }

  private void ImageReturned(Texture2D image, string url, string error)
  {
    if (!string.IsNullOrEmpty(error) || image == null)
    {
      ErrorSystem.RaiseSoftError(new UnityException("Launch Button Experience Factory: Image Load Failed: " + url + " " + error));
      this.creationFinished(null);
      return;
    }

    if (this.parent == null)
    {
      // The target was destroyed while the image loaded.
      this.creationFinished(null);
      return;
    }

    GameObject button = new GameObject(string.Format("Launch Button \"{0}\"", url));

    Mesh quad = new Mesh();
    float w = this.size.x * 0.5f;
    float h = this.size.y * 0.5f;
    quad.vertices = new Vector3[] { new Vector3(-w, -h, 0), new Vector3(w, -h, 0), new Vector3(w, h, 0), new Vector3(-w, h, 0) };
    quad.uv = new Vector2[] { new Vector2(0, 0), new Vector2(1, 0), new Vector2(1, 1), new Vector2(0, 1) };
    quad.triangles = new int[] { 0, 2, 1, 0, 3, 2 };
    button.AddComponent<MeshFilter>().sharedMesh = quad;

    Material material = new Material(Shader.Find("Unlit/Transparent"));
    material.mainTexture = image;
    button.AddComponent<MeshRenderer>().sharedMaterial = material;

    ExperienceButton touch = button.AddComponent<ExperienceButton>();
    touch.AddCollider(this.size);
    touch.onClick = handler =>
    {
      if (handler != null)
      {
        handler.Redirect();
      }
    };

    this.ApplyTransformations(button.transform);

    // The button stays hidden until the experience is activated.
    button.SetActive(false);
    this.creationFinished(button);
  }
}
