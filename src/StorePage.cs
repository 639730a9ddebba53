/*
 * Shows localized prices for the unlock and no-ads store items and sends purchases to
 * InappPurchaseHandler by product index. Buttons are disabled according to GameData purchases,
 * checked once in Awake and again on every gamePurchaseUpdate while the page is enabled.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;

public class StorePage : MonoBehaviour
{
    public Text NoAdsText, UnlockAllLevels, UnlockAllDinos, UnlockAllDinosAndLevels;
    public Button NoAdsButtom, UnlockAllLevelsButton, UnlockAllDinosButton, UnllockAllLevelsAndDinosButton;

    public Button UnlockAllLevelsButtonInLevelSelection;
    public GameObject UnlockAllDinosButtonInMenu;


    public void BuyProduct(int index)
    {
        // index selects an InAppProducts entry, whose ProductID is what gets purchased.
        InappPurchaseHandler.Instance.PurchaseProduct(InappPurchaseHandler.Instance.InAppProducts[index].ProductID);
    }

    private void Awake() 
    {
        // Prices are filled only when online; otherwise the labels keep their authored text.
        if(PluginManager.Instance.isInternetAvailable)
        {
         NoAdsText.text = InappPurchaseHandler.Instance.products[InappPurchaseHandler.Instance.InAppProducts[6].ProductID].price;
         UnlockAllLevels.text = InappPurchaseHandler.Instance.products[InappPurchaseHandler.Instance.InAppProducts[7].ProductID].price;
         UnlockAllDinos.text = InappPurchaseHandler.Instance.products[InappPurchaseHandler.Instance.InAppProducts[8].ProductID].price;
         UnlockAllDinosAndLevels.text = InappPurchaseHandler.Instance.products[InappPurchaseHandler.Instance.InAppProducts[9].ProductID].price;
        }

         // Awake runs before OnEnable subscribes, so this direct call covers the initial state.
         CheckButtonVisibility();
    }

    void OnEnable()
    {
        StaticVariables.gamePurchaseUpdate += CheckButtonVisibility;
    }

    void OnDisable()
    {
        StaticVariables.gamePurchaseUpdate -= CheckButtonVisibility;
    }

    void CheckButtonVisibility()
    {
        if (GameDataHandler.Instance)
        {
            if (GameDataHandler.Instance.GameData.NoadsPurchased)
            {
                NoAdsButtom.interactable = false;
            }

            // 22 is the value StaticVariables.UnlockAllLevels writes; the menu's level locks are
            // refreshed too.
            if (GameDataHandler.Instance.GameData.UnlockedLevel >= 22)
            {
                UnlockAllLevelsButton.interactable = false;
                UnlockAllLevelsButtonInLevelSelection.interactable = false;
                MenuPageHandler.Instance.CheckForLevelUnlock();
            }

            if (GameDataHandler.Instance.CheckAllDinosUnlocked)
            {
                UnlockAllDinosButton.interactable = false;
                UnlockAllDinosButtonInMenu.SetActive(false);
            }

            // The combined bundle is disabled only when both levels and dinos are fully unlocked.
            if (GameDataHandler.Instance.CheckAllDinosUnlocked && GameDataHandler.Instance.GameData.UnlockedLevel >= 22)
            {
                UnllockAllLevelsAndDinosButton.interactable = false;
            }
        }
    }
}
