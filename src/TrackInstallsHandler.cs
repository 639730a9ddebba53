using System.Collections;
using System.IO;
using UnityEngine;
using UnityEngine.Analytics;

public class TrackInstallsHandler : MonoBehaviour
{
    public static TrackInstallsHandler Instance;

    [HideInInspector]
    public bool isInitialized = false;

    void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// Reports the install to analytics once per install: a marker file on the device remembers it.
    /// </summary>
    public IEnumerator Inititialize()
    {
        string marker = Path.Combine(Application.persistentDataPath, "InstallTracked");
        if (!File.Exists(marker))
        {
            Analytics.CustomEvent("Install");
            File.WriteAllText(marker, Application.identifier);
        }
        isInitialized = true;
        PluginManager.Instance.OnPluginInitializationCompleted();
        yield return null;
    }
}
