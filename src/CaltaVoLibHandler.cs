using UnityEngine;

/// <summary>
/// Bridge to the device's native lib: toasts and the exit page's web view.
/// </summary>
public class CaltaVoLibHandler : MonoBehaviour
{
    public static CaltaVoLibHandler Instance;

    void Awake()
    {
        Instance = this;
    }

    public void ShowToast(string message)
    {
        CaltaVoLib.ShowToast(message);
    }

    /// <summary>
    /// Readies the exit page with CommonData's link for the game's orientation.
    /// </summary>
    public void LoadWebView()
    {
        ExitPage exitPage = ServerDataHandler.Instance.CommonData.ExitPage;
        CaltaVoLib.LoadWebView(PluginManager.Instance.isPotraitGame ? exitPage.Portrait_Link : exitPage.Landscape_Link);
    }
}
