/*
 * Registers a non-consumable remove-ads product and three consumable packages with the store on
 * Awake, and keeps what was paid for as flags in PlayerPrefs. BuyProductID raises "PurchaseStart"
 * and asks the store. The store answers through ProcessPurchase for a payment or OnPurchaseFailed
 * otherwise, and both raise "PurchaseFinish" with the product id and a success flag. The store
 * controller arrives only through OnInitialized, so buying needs initialization to have completed.
 */
using UnityEngine;
using UnityEngine.Purchasing;

/// <summary>
/// Buys from the store. "PurchaseStart" is triggered before the store is asked and
/// "PurchaseFinish" when it answers. Only a paid answer marks remove-ads or a star pack as bought.
/// </summary>
public class Purchaser : MonoBehaviour, IStoreListener {
    public static Purchaser Instance { get; private set; }

    const string ProductRemoveAds = "com.dalvanix.brick.removeads";
    static readonly string[] ProductPackageCoins = {
        "com.dalvanix.brick.id_package_coin1_new",
        "com.dalvanix.brick.id_package_coin2_new",
        "com.dalvanix.brick.id_package_coin3_new"
    };

    const string KeyBoughtRemoveAds = "Purchaser_KeyBoughtRemoveAds";
    const string KeyBoughtPackageCoin = "Purchaser_KeyBoughtPackageCoin";

    IStoreController storeController;

    public class PurchaseFinishEventData {
        public string productId;
        public bool success;
    }

    void Awake() {
        Instance = this;

        ConfigurationBuilder builder = ConfigurationBuilder.Instance()
            .AddProduct(ProductRemoveAds, ProductType.NonConsumable);
        foreach (string productId in ProductPackageCoins) {
            builder.AddProduct(productId, ProductType.Consumable);
        }
        UnityPurchasing.Initialize(this, builder);
    }

    public bool IsBoughtRemoveAds() {
        return PlayerPrefs.GetInt(KeyBoughtRemoveAds, 0) == 1;
    }

    /// <summary>
    /// One flag covers all packages: any paid package sets it, and nothing here records which one
    /// or how many.
    /// </summary>
    public bool IsBoughtAnyPackageCoin() {
        return PlayerPrefs.GetInt(KeyBoughtPackageCoin, 0) == 1;
    }

    public void BuyProductID(string productId) {
        EventCtrl.Instance.TriggerEvent("PurchaseStart", this, null);
        storeController.InitiatePurchase(productId);
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions) {
        storeController = controller;
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e) {
        string productId = e.purchasedProduct.definition.id;
        // Any id ending in "removeads" counts as remove-ads. An id in neither group sets no flag
        // but is still reported as a success.
        if (productId.EndsWith("removeads")) {
            PlayerPrefs.SetInt(KeyBoughtRemoveAds, 1);
        } else if (System.Array.IndexOf(ProductPackageCoins, productId) >= 0) {
            PlayerPrefs.SetInt(KeyBoughtPackageCoin, 1);
        }
        FinishPurchase(productId, true);
        // Complete tells the store the purchase is handled, so it is not delivered again.
        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason reason) {
        FinishPurchase(product.definition.id, false);
    }

    void FinishPurchase(string productId, bool success) {
        EventCtrl.Instance.TriggerEvent("PurchaseFinish", this,
            new PurchaseFinishEventData { productId = productId, success = success });
    }
}
