/*
 * Forwards page-reached events and store purchases to Unity Analytics, using the page enum's name
 * as the event name and the product's localized price and currency code for transactions.
 */
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.Purchasing;
using DinoTrex;

public class UnityAnalyticsHandler: MonoBehaviour
{
    public static UnityAnalyticsHandler Instance;
    // Start is called before the first frame update
    void Start()
    {
        // Set in Start rather than Awake, so it is still null to other scripts during their Awake.
        Instance = this;
    }

    public void TrackEvent(AnalyticsHandler.Page page)
    {
        UnityEngine.Analytics.Analytics.CustomEvent(page.ToString());
    }

    public void TrackPurchase(Product product)
    {
        UnityEngine.Analytics.Analytics.Transaction(product.definition.id, product.metadata.localizedPrice,
            product.metadata.isoCurrencyCode);
    }
}
