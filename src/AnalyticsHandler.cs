using UnityEngine;
using UnityEngine.Purchasing;

/// <summary>
/// The game's analytics entry point; hands events on to UnityAnalyticsHandler.
/// </summary>
public class AnalyticsHandler : MonoBehaviour
{
    public static AnalyticsHandler Instance;

    public enum Page { Level_Completed, Level_Failed }

    void Awake()
    {
        Instance = this;
    }

    public void SetReachedPage(Page page)
    {
        UnityAnalyticsHandler.Instance.TrackEvent(page);
    }

    public void TrackPurchase(Product product)
    {
        UnityAnalyticsHandler.Instance.TrackPurchase(product);
    }
}
