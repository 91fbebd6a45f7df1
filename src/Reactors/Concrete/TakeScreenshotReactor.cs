/// <summary>
/// Declares nothing of its own; all behaviour comes from TakeScreenshotReactorImpl.
/// </summary>
public class TakeScreenshotReactor : TakeScreenshotReactorImpl
{
}
