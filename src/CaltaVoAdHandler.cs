using System.Collections;
using UnityEngine;

/// <summary>
/// The house menu ad: CommonData.MenuAd.CaltaVoAd's image for the game's orientation.
/// </summary>
public class CaltaVoAdHandler : MonoBehaviour
{
    public static CaltaVoAdHandler Instance;

    [HideInInspector]
    public bool isIntialized = false;
    [HideInInspector]
    public byte[] MenuAdImage;

    void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// Reports ready once the download ends; a failed download leaves no menu ad.
    /// </summary>
    public IEnumerator Initialize()
    {
        Caltavo ad = ServerDataHandler.Instance.CommonData.MenuAd.CaltaVoAd;
        WWW www = new WWW(PluginManager.Instance.isPotraitGame ? ad.Portrait_Link : ad.Landscape_Link);
        yield return www;

        if (www.error == null)
        {
            MenuAdImage = www.bytes;
        }
        isIntialized = true;
        PluginManager.Instance.OnPluginInitializationCompleted();
    }
}
