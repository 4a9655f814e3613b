/*
 * Registers two consumable coin products with Unity Purchasing and passes itself as the store
 * listener, so the store reports back through its methods. Every callback only logs what it
 * receives.
 */
using UnityEngine;
using UnityEngine.Purchasing;

namespace CompleteProject
{
    // Deriving the Purchaser class from IStoreListener enables it to receive messages from Unity Purchasing.
    public class Purchaser : MonoBehaviour, IStoreListener
    {
        // Use this for initialization
        void Start()
        {
            // The standard module selects the app store that matches the platform the game is
            // running on.
            ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

            builder.AddProduct("com.lanvolix.donaldsborder.2000coins", ProductType.Consumable);
            builder.AddProduct("com.lanvolix.donaldsborder.5550coins", ProductType.Consumable);

            // Initialization runs asynchronously, and its outcome arrives later through
            // OnInitialized or OnInitializeFailed.
            UnityPurchasing.Initialize(this, builder);
        }

        public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
        {
            Debug.Log("OnInitialized Obj:" + controller);
        }

        public void OnInitializeFailed(InitializationFailureReason error)
        {
           Debug.Log("OnInitializeFailed Obj:" + error);
        }

        public void OnPurchaseFailed(Product i, PurchaseFailureReason p)
        {
           Debug.Log("OnInitializeFailed Obj:");
        }

        public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
        {
           Debug.Log("ProcessPurchase:" + e);
            // Returning Pending leaves the transaction unconfirmed, and the store keeps it open
            // until ConfirmPendingPurchase is called for that product.
            return PurchaseProcessingResult.Pending;
        }
    }
}
