// Stands in for the device's native lib behind CaltaVoLibHandler: a toast and the exit page's web view; the device keeps the last of each.
public static class CaltaVoLib
{
    public static string LastToast { get; private set; }
    public static string WebViewUrl { get; private set; }

    public static void ShowToast(string message) { LastToast = message; }
    public static void LoadWebView(string url) { WebViewUrl = url; }

    internal static void Reset() { LastToast = null; WebViewUrl = null; }
}
