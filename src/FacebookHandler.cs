using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Facebook.Unity;

public class FacebookHandler : MonoBehaviour
{
    public static FacebookHandler Instance;

    public enum SignIn { SHARETOUNLOCK }

    [HideInInspector]
    public bool isInitialized = false;

    void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// Returns after one frame; readiness comes later through OnInitComplete.
    /// </summary>
    public IEnumerator Initialize()
    {
        FB.Init(OnInitComplete);
        yield return null;
    }

    void OnInitComplete()
    {
        isInitialized = true;
        PluginManager.Instance.OnPluginInitializationCompleted();
    }

    /// <summary>
    /// SHARETOUNLOCK: signs in, shares BaseData.Share.FacebookShare, and a completed share unlocks
    /// the selected dino.
    /// </summary>
    public void Login(SignIn signIn)
    {
        FB.LogInWithReadPermissions(new List<string>() { "public_profile" }, OnLoggedIn);
    }

    void OnLoggedIn(FBResult result)
    {
        if (result.Error == null)
        {
            FB.ShareLink(new System.Uri(ServerDataHandler.Instance.BaseData.Share.FacebookShare), OnShared);
        }
    }

    void OnShared(FBResult result)
    {
        if (result.Error == null)
        {
            DinoSelectionHandler.Instance.ShareSuccess();
        }
    }
}
