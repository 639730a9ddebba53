/*
 * When the internet is available, fills each price label from the purchase handler's product entry
 * for the ID at the same index. Buttons buy by that index, and the video button requests rewarded
 * ad 0 tagged "ShopPack".
 */
using UnityEngine;
using UnityEngine.UI;

public class ShopPage : MonoBehaviour
{
    public Text[] PriceTexts;
    private void Awake()
    {
        if (PluginManager.Instance.isInternetAvailable)
        {
            for (int i = 0; i < PriceTexts.Length; i++)
            {
                PriceTexts[i].text = InappPurchaseHandler.Instance.products[InappPurchaseHandler.Instance.InAppProducts[i].ProductID].price;
            }
        }

    }

    public void BuyProduct(int index)
    {
        InappPurchaseHandler.Instance.PurchaseProduct(InappPurchaseHandler.Instance.InAppProducts[index].ProductID);
    }
    public void WatchVideofor1000()
    {
        PluginManager.Instance.ShowRewardedVideoAd(0, "ShopPack");
    }
}
