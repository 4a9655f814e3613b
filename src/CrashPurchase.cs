/*
 * Credits coins when a store purchase completes by mapping the product id to a fixed amount, then
 * confirms the purchase with the store. DataSlot saves each credit at once, and an unrecognised id
 * adds no coins but is still confirmed.
 */
using BeltaFen.App;
using UnityEngine;


public class CrashPurchase : MonoBehaviour
{

    public void OnPurchaseComplate(UnityEngine.Purchasing.Product product)
    {
        int availablePurchase = DataSlot.Current().Coins;

        switch (product.definition.id)
        {
            case "com.lanvolix.donaldsborder.2000coins":
                DataSlot.CoinIncrease(2000);
                break;
            case "com.lanvolix.donaldsborder.5550coins":
                DataSlot.CoinIncrease(5550);
                break;
            case "com.lanvolix.donaldsborder.10000coins":
                DataSlot.CoinIncrease(10000);
                break;
            case "com.lanvolix.donaldsborder.120000coins":
                DataSlot.CoinIncrease(120000);
                break;
        }
        // Confirmation runs only after the credited balance has been saved.
        UnityEngine.Purchasing.CodelessIAPStoreListener.Instance.StoreController.ConfirmPendingPurchase(product);
    }

    public void OnPurchaseFailed(UnityEngine.Purchasing.Product product, UnityEngine.Purchasing.PurchaseFailureReason error)
    {

    }

}
