using System;
using System.Collections;
using Vuforia;
using UnityEngine;

/// <summary>
/// Target extractor describes a component that can be added to an Image Target
/// to extract a snapshot of the target and provide it as a texture when
/// an extraction is requested. The textureWidth and textureHegiht public
/// variables can be tweaked to control the resolution of the extracted target.
/// </summary>
[RequireComponent(typeof(ImageTargetBehaviour))]
public class TargetExtractor : MonoBehaviour {
    // Image width of the target texture we extract.
    public int textureWidth = 512;

    // Image height of the target texture we extract.
    public int textureHeight = 512;

    // The camera that this ImageTarget is rendered by.
    public Camera activeCamera;

    private ImageTargetBehaviour imageTarget;

    // Will hold the extracted image texture.
    [SerializeField]
    protected Texture2D texture = null;

    // Delegate to be called when extraction is complete.
    private event Action<Texture2D> TargetExtracted = delegate
    {
    };

    #region EVENT_ACCESSORS

    /// An event to receive a callback with the extracted texture once extraction completes.

    public event Action<Texture2D> OnTargetExtracted
    {
        add
        {
            // Removing before adding keeps a handler from being registered twice, so each
            // subscriber gets one callback per extraction.
            TargetExtracted -= value;
            TargetExtracted += value;
        }
        remove
        {
            TargetExtracted -= value;
        }
    }

    #endregion // EVENT_ACCESSORS

    // Rect representing dims of texture.
    private Rect texture_rect;

    // The matrix that transforms projected coordinates to texture coordinates.
    private Matrix4x4 texture_from_projected;

    public Material sampleMaterial;
    private Material rotateMaterial;

    private TrackableBehaviour mTrackableBehaviour;

    /// <summary>
    /// Gets the extracted texture from a script.
    /// </summary>
    public Texture2D ExtractedTexture
    {
        get { return texture; }
    }

    // Use this for initialization
    void Start () {
        FindComponents();
    }

    // Helper to find all required components.
    private void FindComponents()
    {
        // Materials, camera, target and texture are only set up outside these menu states; one
        // started in them sets them up when an extraction is requested later.
        if (UIManager.CurrentState != "Vision4DPlacement" && UIManager.CurrentState != "Vision4DTracking" && UIManager.CurrentState != "SelfieMode" && UIManager.CurrentState != "SelfieModeWithoutCameraButton" && UIManager.CurrentState != "SavedCharacters")
        {
            sampleMaterial = new Material(Shader.Find("Custom/Sample Background"));
            rotateMaterial = new Material(Shader.Find("Unlit/Texture"));

            activeCamera = EvmevanManager.Instance.ARCamera;
            if (activeCamera == null)
            {
                Debug.LogError("ERROR! No active camera found");
            }

            imageTarget = GetComponent<ImageTargetBehaviour>();
            if (imageTarget == null)
            {
                Debug.LogError("ERROR! No ImageTargetBehaviour found");
            }

            // The texture is created with mipmaps, which is why Apply(true) later regenerates them
            // after each read.
            texture = new Texture2D(textureWidth, textureHeight, TextureFormat.RGBA32, true);
            texture_rect = new Rect(0, 0, textureWidth, textureHeight);
        }
    }

    /// <summary>
    /// Helper method that is called when the camera texture changes.
    /// </summary>
    void OnTextureChanged()
    {
        Matrix4x4 trans = Matrix4x4.identity;
        // Maps clip space (-1..1) to texture space (0..1) with y flipped: x maps by 0.5x+0.5 and y
        // by -0.5y+0.5, so clip (-1,1) lands at texture (0,0).
        trans.m00 = trans.m03 = trans.m13 = 0.5f;
        trans.m11 = -0.5f;

        texture_from_projected = trans;
    }

    /// <summary>
    /// Coroutine that waits for the end of the frame so the camera is done rendering the background.
    /// </summary>
    private IEnumerator RunCameraRt()
    {
        // Reading before the end of the frame could sample a background the camera has not
        // finished rendering.
        yield return new WaitForEndOfFrame();
        RunRender();
    }

    /// <summary>
    /// Helper that Renders the snapshot of the ImageTarget to a texture.
    /// </summary>
    private void RunRender()
    {
        if (activeCamera == null || QCARRenderer.Instance == null)
        {
            Debug.LogError("TargetExtractor: RunRender:  Error-- Components not set: missing mainCamera or QCARRenderer is null");
            return;
        }

        OnTextureChanged();

        // Saved so the previously active render target can be restored once both passes are done.
        RenderTexture orig_rt = RenderTexture.active;
        QCARRenderer.VideoTextureInfo texInfo = QCARRenderer.Instance.GetVideoTextureInfo();

        RenderTexture tmp_bg_rt = RenderTexture.GetTemporary(Screen.width, Screen.height);

        RenderTexture.active = tmp_bg_rt;
        GL.PushMatrix();
        GL.LoadIdentity();
        GL.modelview = Matrix4x4.identity;
        GL.LoadPixelMatrix();
        GL.Viewport(new Rect(0, 0, Screen.width, Screen.height));

        rotateMaterial.mainTexture = QCARRenderer.Instance.VideoBackgroundTexture;
        rotateMaterial.SetPass(0);
        GL.Begin(GL.QUADS);

        // The video image may only fill part of a larger power-of-two texture; for example 640
        // wide in 1024 gives u = 0.625, so only that part is sampled.
        float u = (float)texInfo.imageSize.x / (float)texInfo.textureSize.x;
        float v = (float)texInfo.imageSize.y / (float)texInfo.textureSize.y;

        float extraWidth = 0.0f;
        float extraHeight = 0.0f;

        // The quad overshoots the screen on one axis by extraWidth or extraHeight on each side, so
        // the feed keeps its aspect ratio instead of stretching.
        if (ShouldFitWidth())
        {
            extraWidth = 0.0f;
            extraHeight = (((float)texInfo.imageSize.x / (float)texInfo.imageSize.y) * Screen.width - Screen.height) / 2.0f;
        }
        else
        {
            extraHeight = 0.0f;
            extraWidth = (((float)texInfo.imageSize.y / (float)texInfo.imageSize.x) * Screen.height - Screen.width) / 2.0f;
        }

        // Texture coordinates run rotated against the screen corners, turning the video image a
        // quarter turn as it is drawn into the screen-sized target.
        GL.TexCoord2(0, v);
        GL.Vertex3(-extraWidth, -extraHeight, 0);

        GL.TexCoord2(u, v);
        GL.Vertex3(-extraWidth, Screen.height + extraHeight, 0);

        GL.TexCoord2(u, 0);
        GL.Vertex3(Screen.width + extraWidth, Screen.height + extraHeight, 0);

        GL.TexCoord2(0, 0);
        GL.Vertex3(Screen.width + extraWidth, -extraHeight, 0);

        GL.End();
        GL.PopMatrix();

        // Tells Unity this temporary target is read while still holding content, which avoids a
        // restore warning on tiled GPUs.
        tmp_bg_rt.MarkRestoreExpected();

        RenderTexture tmp_rt = RenderTexture.GetTemporary(textureWidth, textureHeight, 0);

        RenderTexture.active = tmp_rt;
        GL.PushMatrix();
        GL.LoadIdentity();
        GL.modelview = Matrix4x4.identity;
        GL.LoadProjectionMatrix(Matrix4x4.identity);
        GL.Viewport(texture_rect);
        // Cleared to black so areas the sample shader does not cover stay black in the extracted
        // image.
        GL.Clear(true, true, Color.black);

        // Chains the target's local space through camera view and projection into texture space,
        // so each point on the page plane finds its pixel in the captured background.
        sampleMaterial.SetMatrix("_CameraTextureM", texture_from_projected * activeCamera.projectionMatrix * activeCamera.worldToCameraMatrix * transform.localToWorldMatrix);
        sampleMaterial.SetTexture("_CameraTexture", tmp_bg_rt);
        sampleMaterial.SetPass(0);

        GL.Begin(GL.QUADS);
        Vector2 size = imageTarget.GetSize();
        // The x half-extent scales with the target's aspect ratio: a 2:1 target gives uv = (1,
        // 0.5).
        Vector2 uv = new Vector2(size.x / size.y / 2.0f, 0.5f);
        GL.TexCoord3(-uv.x, 0.0f, -uv.y);
        GL.Vertex3(-1.0f, -1.0f, 0.0f);

        GL.TexCoord3(-uv.x, 0.0f, uv.y);
        GL.Vertex3(-1.0f, 1.0f, 0.0f);

        GL.TexCoord3(uv.x, 0.0f, uv.y);
        GL.Vertex3(1.0f, 1.0f, 0.0f);

        GL.TexCoord3(uv.x, 0.0f, -uv.y);
        GL.Vertex3(1.0f, -1.0f, 0.0f);
        GL.End();
        GL.PopMatrix();

        // Reads from the still-active tmp_rt, so this must happen before RenderTexture.active is
        // restored.
        texture.ReadPixels(texture_rect, 0, 0);
        texture.Apply(true);

        tmp_rt.DiscardContents();
        RenderTexture.ReleaseTemporary(tmp_rt);
        tmp_bg_rt.DiscardContents();
        RenderTexture.ReleaseTemporary(tmp_bg_rt);

        RenderTexture.active = orig_rt;

        // The event is initialised with an empty delegate, so it is not null unless every handler
        // is removed.
        if (TargetExtracted != null)
        {
            TargetExtracted(texture);
        }
    }

    /// <summary>
    /// Public method to be called in order to begin the process of extracting the target texture snapshot.
    /// </summary>
    public void ExtractTarget()
    {
        if (rotateMaterial == null)
        {
            FindComponents();
        }
        StartCoroutine(RunCameraRt());
    }

    /// <summary>
    /// Determines whether the VideoBackGround should fit the Height or the Width.  This is to allow for different platforms 
    /// to display the camera feed without stretching in in ARCamera.
    /// </summary>
    public bool ShouldFitWidth()
    {
        // In portrait the camera image's axes are swapped before comparing, so both ratios refer
        // to the same screen orientation.
        float screenAspectRatio = (float)Screen.width / (float)Screen.height;

        float cameraInputAspectRatio;

        if (QCARRuntimeUtilities.IsPortraitOrientation)
        {
            cameraInputAspectRatio = (float)QCARRenderer.Instance.GetVideoTextureInfo().imageSize.y / QCARRenderer.Instance.GetVideoTextureInfo().imageSize.x;
        }
        else
        {
            cameraInputAspectRatio = (float)QCARRenderer.Instance.GetVideoTextureInfo().imageSize.x / QCARRenderer.Instance.GetVideoTextureInfo().imageSize.y;
        }

        // An equal ratio counts as fit-width.
        return (screenAspectRatio >= cameraInputAspectRatio);
    }
}
