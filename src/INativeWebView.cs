// A web view shown by the device over the app.
public interface INativeWebView
{
}
