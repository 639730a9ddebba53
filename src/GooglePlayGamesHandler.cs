using System.Collections;
using UnityEngine;
using GooglePlayGames;

public class GooglePlayGamesHandler : MonoBehaviour
{
    public static GooglePlayGamesHandler Instance;

    [HideInInspector]
    public bool isInitialized = false;

    void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// Signs the local player in. Returns after one frame; readiness comes with the sign-in answer,
    /// and a failed sign-in does not hold the start up.
    /// </summary>
    public IEnumerator Initialize()
    {
        PlayGamesPlatform.Instance.Authenticate(OnAuthenticated);
        yield return null;
    }

    void OnAuthenticated(bool success)
    {
        isInitialized = true;
        PluginManager.Instance.OnPluginInitializationCompleted();
    }

    public void ReportProgress(string achievementId, float progress)
    {
        PlayGamesPlatform.Instance.ReportProgress(achievementId, progress);
    }
}
