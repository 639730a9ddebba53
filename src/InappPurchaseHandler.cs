/*
 * Registers every inspector product with Unity IAP. When the store calls back, each product's
 * localized price is stored in products, and any non-consumable with a receipt is listed in
 * PurchasedNonConsumableProducts. Only then is the handler marked ready and PluginManager told.
 * Purchases go through the controller saved in that callback, and each processed purchase is
 * handed to PluginManager.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;

/// <summary>
/// One store product as set in the inspector; price is the store's price text.
/// </summary>
[System.Serializable]
public class InAppProduct
{
    public string ProductID;
    public ProductType ProductType;
    [HideInInspector]
    public string price;
}

public class InappPurchaseHandler : MonoBehaviour, IStoreListener
{
    public static InappPurchaseHandler Instance;

    /// <summary>
    /// Order matters: the position is StaticVariables.InAppSuccessEvent's index.
    /// </summary>
    public List<InAppProduct> InAppProducts = new List<InAppProduct>();

    [HideInInspector]
    public bool isIntialized = false;
    /// <summary>
    /// Keyed by ProductID and filled only in OnInitialized, so it stays empty until the store is
    /// ready.
    /// </summary>
    public Dictionary<string, InAppProduct> products = new Dictionary<string, InAppProduct>();
    [HideInInspector]
    public List<string> PurchasedNonConsumableProducts = new List<string>();

    IStoreController storeController;

    void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// Returns after one frame; readiness comes later through OnInitialized.
    /// </summary>
    public IEnumerator Initialize()
    {
        ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        foreach (InAppProduct inAppProduct in InAppProducts)
        {
            builder.AddProduct(inAppProduct.ProductID, inAppProduct.ProductType);
        }
        // Initialization is asynchronous; the store answers through this listener's OnInitialized.
        UnityPurchasing.Initialize(this, builder);
        yield return null;
    }

    /// <summary>
    /// Takes each product's price text, and the non-consumables the store holds a receipt for.
    /// </summary>
    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        storeController = controller;
        foreach (InAppProduct inAppProduct in InAppProducts)
        {
            Product product = controller.products.WithID(inAppProduct.ProductID);
            inAppProduct.price = product.metadata.localizedPriceString;
            // Indexer assignment, so a ProductID listed twice keeps one entry instead of throwing.
            products[inAppProduct.ProductID] = inAppProduct;
            if (product.definition.type == ProductType.NonConsumable && product.hasReceipt)
            {
                PurchasedNonConsumableProducts.Add(inAppProduct.ProductID);
            }
        }
        isIntialized = true;
        PluginManager.Instance.OnPluginInitializationCompleted();
    }

    public void PurchaseProduct(string productID)
    {
        // storeController is null until OnInitialized runs, so an earlier purchase request does
        // nothing.
        if (isIntialized)
        {
            storeController.InitiatePurchase(productID);
        }
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        PluginManager.Instance.OnProductPurchased(args.purchasedProduct);
        // Complete tells the store the purchase is handled, so it is not delivered again on a
        // later start.
        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
    }
}
