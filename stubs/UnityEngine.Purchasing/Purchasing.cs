// Stand-in for Unity IAP (UnityEngine.Purchasing; the app stores' billing is not on this machine):
// products initialise on a later frame; the store answers EVERY purchase unpaid (OnPurchaseFailed with
// PaymentDeclined on a later frame). Only a test's own call, CodelessIAPStoreListener.CompletePurchase,
// makes one complete; it stays pending until ConfirmPendingPurchase. Answers come through Engine.Later.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable }
    public enum PurchaseProcessingResult { Pending }
    // Initialisation never fails here; the game's listener still names the type.
    public enum InitializationFailureReason { }
    public enum PurchaseFailureReason { PaymentDeclined }

    public class ProductDefinition
    {
        public ProductDefinition(string id, ProductType type) { this.id = id; this.type = type; }
        public string id { get; }
        public ProductType type { get; }
    }

    public class Product
    {
        internal Product(ProductDefinition definition) { this.definition = definition; }
        public ProductDefinition definition { get; }
    }

    public class PurchaseEventArgs
    {
        internal PurchaseEventArgs(Product p) { purchasedProduct = p; }
        public Product purchasedProduct { get; }
    }

    public interface IExtensionProvider { }
    public interface IPurchasingModule { }

    public interface IStoreController
    {
        void InitiatePurchase(string productId);
        void ConfirmPendingPurchase(Product product);
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
    }

    public class StandardPurchasingModule : IPurchasingModule
    {
        static readonly StandardPurchasingModule instance = new StandardPurchasingModule();
        public static StandardPurchasingModule Instance() => instance;
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> Products = new List<ProductDefinition>();
        public static ConfigurationBuilder Instance(IPurchasingModule module) => new ConfigurationBuilder();
        public ConfigurationBuilder AddProduct(string id, ProductType type) { Products.Add(new ProductDefinition(id, type)); return this; }
    }

    public static class UnityPurchasing
    {
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var products = builder.Products.ToArray();
            Engine.Later(() =>
            {
                var c = new Store(listener);
                foreach (var d in products) c.Get(d.id, d.type);
                listener.OnInitialized(c, new Extensions());
            });
        }
    }

    class Extensions : IExtensionProvider { }

    class Store : IStoreController
    {
        // Purchases completed but not yet confirmed, by product id (one store for the device).
        internal static readonly HashSet<string> Pending = new HashSet<string>();
        readonly IStoreListener listener;
        readonly Dictionary<string, Product> products = new Dictionary<string, Product>();
        internal Store(IStoreListener listener) { this.listener = listener; }

        internal Product Get(string id, ProductType type = ProductType.Consumable)
        {
            if (!products.TryGetValue(id, out var p)) products[id] = p = new Product(new ProductDefinition(id, type));
            return p;
        }

        public void InitiatePurchase(string productId)
        {
            var p = Get(productId);
            Engine.Later(() => listener.OnPurchaseFailed(p, PurchaseFailureReason.PaymentDeclined));
        }

        public void ConfirmPendingPurchase(Product product) => Pending.Remove(product.definition.id);

        internal void Complete(string productId)
        {
            var p = Get(productId);
            Engine.Later(() => { Pending.Add(productId); listener.ProcessPurchase(new PurchaseEventArgs(p)); });
        }
    }

    // The codeless IAP listener behind the IAPButtons: forwards the store's answers to the scene's
    // active IAP buttons with the matching productId.
    public class CodelessIAPStoreListener : IStoreListener
    {
        static CodelessIAPStoreListener instance;
        public static CodelessIAPStoreListener Instance => instance ??= new CodelessIAPStoreListener();

        readonly Store controller;
        CodelessIAPStoreListener() { controller = new Store(this); }
        public IStoreController StoreController => controller;

        // For tests only (nothing in the game or the player calls it): the store reports the product as
        // paid on a later frame; it stays pending until ConfirmPendingPurchase.
        public void CompletePurchase(string productId) => controller.Complete(productId);
        public bool IsPending(string productId) => Store.Pending.Contains(productId);

        public void OnInitialized(IStoreController controller, IExtensionProvider extensions) { }

        public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
        {
            foreach (var b in Buttons(e.purchasedProduct.definition.id)) b.onPurchaseComplete.Invoke(e.purchasedProduct);
            return PurchaseProcessingResult.Pending;
        }

        public void OnPurchaseFailed(Product i, PurchaseFailureReason p)
        {
            foreach (var b in Buttons(i.definition.id)) b.onPurchaseFailed.Invoke(i, p);
        }

        static List<IAPButton> Buttons(string id)
        {
            var found = new List<IAPButton>();
            foreach (var root in Engine.Roots) Walk(root.transform, id, found);
            return found;
        }

        static void Walk(Transform t, string id, List<IAPButton> found)
        {
            if (!t.gameObject.activeSelf) return;
            var b = t.GetComponent<IAPButton>();
            if (b != null && b.enabled && b.productId == id) found.Add(b);
            for (int i = 0; i < t.childCount; i++) Walk(t.GetChild(i), id, found);
        }
    }

    // Unity's codeless IAP button: PurchaseProduct() (what the player's `click` calls) buys productId.
    public class IAPButton : MonoBehaviour
    {
        public class OnPurchaseCompletedEvent : UnityEvent<Product> { }
        public class OnPurchaseFailedEvent : UnityEvent<Product, PurchaseFailureReason> { }

        public string productId;
        public OnPurchaseCompletedEvent onPurchaseComplete = new OnPurchaseCompletedEvent();
        public OnPurchaseFailedEvent onPurchaseFailed = new OnPurchaseFailedEvent();

        public void PurchaseProduct() => CodelessIAPStoreListener.Instance.StoreController.InitiatePurchase(productId);
    }
}
