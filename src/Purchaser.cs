/*
 * Registers one non-consumable product with Unity IAP at Start and tracks whether it is owned. The
 * store calls back OnInitialized, which keeps the controller and reads the product's receipt, and
 * ProcessPurchase, which sets the flag when that product is bought. BuyProductID works only after
 * initialisation has finished.
 */
using UnityEngine;
using UnityEngine.Purchasing;

/// <summary>
/// The full-game (no ads) purchase through the store.
/// </summary>
public class Purchaser : MonoBehaviour, IStoreListener
{
    public static Purchaser instance;
    // Null until the store has initialised.
    public static IStoreController m_StoreController;

    public string fullGameName;
    public bool fullGamePurchased;

    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        builder.AddProduct(fullGameName, ProductType.NonConsumable);
        UnityPurchasing.Initialize(this, builder);
    }

    public void BuyProductID(string productId)
    {
        // Until OnInitialized has run, a purchase request is only printed and dropped.
        if (m_StoreController == null)
        {
            print("BuyProductID: store not initialized");
            return;
        }
        Product product = m_StoreController.products.WithID(productId);
        if (product == null)
        {
            print("BuyProductID: no product " + productId);
            return;
        }
        m_StoreController.InitiatePurchase(product);
    }

    public void OnInitialized(IStoreController controller)
    {
        m_StoreController = controller;
        fullGamePurchased = controller.products.WithID(fullGameName).hasReceipt;
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        if (args.purchasedProduct.definition.id == fullGameName)
        {
            fullGamePurchased = true;
        }
        // Complete is returned for every product, so the store treats each purchase as finished
        // even when its id is not the full game's.
        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        print("Purchase failed: " + product.definition.id + ", " + failureReason);
    }
}
