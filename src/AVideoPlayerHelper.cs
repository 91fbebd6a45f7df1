/// <summary>
/// The native media player as the media players drive it (MediaPlayer.MediaCache): a file is set,
/// loaded for playing on a texture, then played, paused and polled each frame. The phone's player
/// (VideoPlayerHelper) implements it.
/// </summary>
public abstract class AVideoPlayerHelper
{
  /// <summary>
  /// Every state before ERROR is usable (MediaPlayer.MediaCache.FinishInit relies on the order).
  /// </summary>
  public enum MediaState
  {
    NOT_READY,
    READY,
    PLAYING,
    PAUSED,
    STOPPED,
    REACHED_END,
    PLAYING_FULLSCREEN,
    ERROR
  }

  public enum MediaType
  {
    ON_TEXTURE
  }

  public abstract bool SetFilename(string filename);

  public abstract bool Init();

  public abstract bool Deinit();

  /// <summary>
  /// Loading finishes later: the state is NOT_READY until then.
  /// </summary>
  public abstract bool Load(string filename, MediaType requestedType, bool playOnTextureImmediately, float seekPosition);

  public abstract MediaState GetStatus();

  public abstract bool IsPlayableOnTexture();

  public abstract bool SetVideoTextureID(int textureID);

  /// <summary>
  /// In seconds; 0 when the length is unknown.
  /// </summary>
  public abstract float GetLength();

  public abstract bool Play(bool fullScreen, float seekPosition);

  public abstract bool Pause();

  public abstract bool SeekTo(float position);

  public abstract float GetCurrentPosition();

  public abstract bool SetVolume(float value);

  /// <summary>
  /// Called each frame while playing on a texture; answers the state.
  /// </summary>
  public abstract MediaState UpdateVideoData();

  /// <summary>
  /// The application is being paused.
  /// </summary>
  public abstract void OnPause();
}
