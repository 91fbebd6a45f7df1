// The Android web view (deprecated: pages are shown through IPresentations).
public class NativeWebViewAndroid : INativeWebView
{
}
