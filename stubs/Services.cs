// Stand-ins for the services around the engine: the VR runtime (UnityEngine.VR), Unity
// Analytics, the Unity Ads service, Unity IAP billing (UnityEngine.Purchasing) and the Oculus
// plug-in. None reaches a device or a server: they print what they would do.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.VR
{
    public enum VRNode { LeftHand, RightHand }

    public static class VRSettings
    {
        public static bool enabled;
    }

    /// <summary>Hands turned by the host; identity is an untracked hand. Positions stay zero.</summary>
    public static class InputTracking
    {
        public static Dictionary<VRNode, Quaternion> rotations = new Dictionary<VRNode, Quaternion>();

        public static Vector3 GetLocalPosition(VRNode node) { return Vector3.zero; }

        public static Quaternion GetLocalRotation(VRNode node)
        {
            Quaternion rotation;
            return rotations.TryGetValue(node, out rotation) ? rotation : Quaternion.identity;
        }
    }
}

namespace UnityEngine.Analytics
{
    public static class Analytics
    {
        public static void CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            Debug.Log("[analytics] " + customEventName + " " + string.Join(", ", eventData.Select(p => p.Key + "=" + p.Value)));
        }
    }
}

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback;
    }

    /// <summary>Every placement is ready and every ad is watched to the end.</summary>
    public static class Advertisement
    {
        public static bool IsReady(string placementId) { return true; }

        public static void Show(string placementId, ShowOptions showOptions)
        {
            Debug.Log("[ad] " + placementId);
            showOptions.resultCallback(ShowResult.Finished);
        }
    }
}

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable }
    public enum PurchaseProcessingResult { Complete, Pending }
    public enum PurchaseFailureReason { PaymentDeclined }

    public class ProductDefinition
    {
        public string id;
    }

    public class Product
    {
        public ProductDefinition definition;
        public bool hasReceipt;
    }

    public class ProductCollection
    {
        internal List<Product> all = new List<Product>();

        public Product WithID(string id) { return all.FirstOrDefault(p => p.definition.id == id); }
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct;
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product product, PurchaseFailureReason reason);
    }

    public class StandardPurchasingModule
    {
        public static StandardPurchasingModule Instance() { return new StandardPurchasingModule(); }
    }

    public class ConfigurationBuilder
    {
        internal List<string> ids = new List<string>();

        public static ConfigurationBuilder Instance(StandardPurchasingModule module) { return new ConfigurationBuilder(); }

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            ids.Add(id);
            return this;
        }
    }

    /// <summary>
    /// The store answers unpaid: no product has a receipt and every purchase fails as declined.
    /// Only a test may set paidByTest, to see what a paid purchase does.
    /// </summary>
    public static class UnityPurchasing
    {
        public static bool paidByTest;

        class Store : IStoreController
        {
            public IStoreListener listener;
            public ProductCollection products { get; } = new ProductCollection();

            public void InitiatePurchase(Product product)
            {
                if (!paidByTest)
                {
                    listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                    return;
                }
                product.hasReceipt = true;
                listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = product });
            }
        }

        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            Store store = new Store { listener = listener };
            store.products.all.AddRange(builder.ids.Select(id => new Product { definition = new ProductDefinition { id = id } }));
            listener.OnInitialized(store);
        }
    }
}

/// <summary>Stand-in for the Oculus plug-in: the platform dialog is only printed.</summary>
public static class OVRPlugin
{
    public enum PlatformUI { ConfirmQuit }

    public static bool ShowUI(PlatformUI ui)
    {
        UnityEngine.Debug.Log("[ovr] " + ui);
        return true;
    }
}
