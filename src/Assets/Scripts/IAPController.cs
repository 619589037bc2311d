/*
 * Sets up Unity IAP with eight products (seven consumable, one non-consumable), starts purchases
 * by product id, and turns each completed purchase into changes to the saved player data and
 * refreshes of the game UI. Start calls InitializePurchasing, which registers the products and
 * hands this object to UnityPurchasing.Initialize. The store answers asynchronously through
 * OnInitialized, which keeps the controller and extensions in static fields and caches localized
 * prices. The Buy methods only work after that callback. A purchase then comes back through
 * ProcessPurchase, which dispatches on product id to the matching OnBuy…Success method and adds
 * the product's dollar value to the analytics total.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;
using UnityEngine.SocialPlatforms;

/// <summary>
/// Also the IStoreListener passed to UnityPurchasing.Initialize, so the store calls OnInitialized,
/// OnInitializeFailed, ProcessPurchase and OnPurchaseFailed on this object.
/// </summary>
public class IAPController : Singleton<IAPController>, IStoreListener
{
    /// <summary>
    /// Product ids as registered with the store. ProcessPurchase and GetDollarById compare against
    /// these exact strings with ordinal equality, so any change here must still match the store's
    /// product ids.
    /// </summary>
    public static string kProductID_RemoverPowerUp = "com.tornelin.daily2048.removerpack";
    public static string kProductID_DoublerPowerUp = "com.tornelin.daily2048.doublerpack";
    public static string kProductID_UndoPowerUp = "com.tornelin.daily2048.undopack";
    public static string kProductID_RemoveAds = "com.tornelin.daily2048.removeads";
    public static string kProductID_LargeCombo = "com.tornelin.daily2048.largecombo";
    public static string kProductID_MegaCombo = "com.tornelin.daily2048.megacombo";
    public static string kProductID_CoinPack = "com.tornelin.daily2048.coinpack";
    public static string kProductID_BigCoinPack = "com.tornelin.daily2048.epiccoinpack";

    /// <summary>
    /// Static, so the store connection is shared by every instance for the whole process; both
    /// fields stay null until OnInitialized runs.
    /// </summary>
    private static IStoreController m_StoreController;
    private static IExtensionProvider m_StoreExtensionProvider;

    /// <summary>
    /// Optional hook run after either coin pack is granted. It is not cleared after running, so it
    /// fires on every later coin purchase until a caller replaces it or sets it to null.
    /// </summary>
    public System.Action buyCoinSuccessCallback;

    /// <summary>
    /// Maps product id to localized price string and is filled once in OnInitialized; it stays
    /// empty if initialization fails or has not finished.
    /// </summary>
    public Dictionary<string, string> localizePrices = new Dictionary<string, string>();

    void Start()
    {
        // Skips setup when an earlier instance already connected, since the store fields are
        // static.
        if (m_StoreController == null)
        {
            InitializePurchasing();
        }
    }

    public void InitializePurchasing()
    {
        if (IsInitialized())
        {
            return;
        }

        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

        builder.AddProduct(kProductID_RemoverPowerUp, ProductType.Consumable);
        builder.AddProduct(kProductID_DoublerPowerUp, ProductType.Consumable);
        builder.AddProduct(kProductID_UndoPowerUp, ProductType.Consumable);
        builder.AddProduct(kProductID_MegaCombo, ProductType.Consumable);
        builder.AddProduct(kProductID_LargeCombo, ProductType.Consumable);
        builder.AddProduct(kProductID_CoinPack, ProductType.Consumable);
        builder.AddProduct(kProductID_BigCoinPack, ProductType.Consumable);
        // Only ad removal is non-consumable, so the store treats it as a one-time entitlement; the
        // other products can be bought and granted again.
        builder.AddProduct(kProductID_RemoveAds, ProductType.NonConsumable);

        // Asynchronous: the outcome arrives later through OnInitialized or OnInitializeFailed.
        UnityPurchasing.Initialize(this, builder);
    }

    private bool IsInitialized()
    {
        // Both fields must be set, and OnInitialized assigns them together.
        return (m_StoreController != null) && (m_StoreExtensionProvider != null);
    }

    /// <summary>
    /// Returns a whole-dollar value per product for analytics, for example 20 for the mega combo.
    /// Any id not listed yields 0, so an unknown product adds nothing to totalDollarSpent.
    /// </summary>
    public int GetDollarById(string id)
    {
        if (id == kProductID_RemoverPowerUp)
        {
            return 1;
        }
        else if (id == kProductID_DoublerPowerUp)
        {
            return 1;
        }
        else if (id == kProductID_UndoPowerUp)
        {
            return 1;
        }
        else if (id == kProductID_RemoveAds)
        {
            return 3;
        }
        else if (id == kProductID_LargeCombo)
        {
            return 10;
        }
        else if (id == kProductID_MegaCombo)
        {
            return 20;
        }
        else if (id == kProductID_CoinPack)
        {
            return 1;
        }
        else if (id == kProductID_BigCoinPack)
        {
            return 3;
        }

        return 0;
    }

    public void BuyRemoverPowerUp()
    {
        BuyProductID(kProductID_RemoverPowerUp);
    }

    public void BuyDoublerPowerUp()
    {
        BuyProductID(kProductID_DoublerPowerUp);
    }

    public void BuyUndoPowerUp()
    {
        BuyProductID(kProductID_UndoPowerUp);
    }

    public void BuyRemoveAds()
    {
        BuyProductID(kProductID_RemoveAds);
    }

    public void BuyLargeCombo()
    {
        BuyProductID(kProductID_LargeCombo);
    }

    public void BuyMegaCombo()
    {
        BuyProductID(kProductID_MegaCombo);
    }

    public void BuyCoinPack()
    {
        BuyProductID(kProductID_CoinPack);
    }

    public void BuyBigCoinPack()
    {
        BuyProductID(kProductID_BigCoinPack);
    }

    public void OnBuyRemoverSuccess()
    {
        // Each single power-up pack adds 3 uses and refreshes only its own button's count.
        Singleton<PlayerDataManagement>.Instance.currentData.remover += 3;
        Singleton<GameController>.Instance.btnRemoverPowerUp.UpdateTextNumber();
    }

    public void OnBuyDoublerSuccess()
    {
        Singleton<PlayerDataManagement>.Instance.currentData.doubler += 3;
        Singleton<GameController>.Instance.btnDoublerPowerUp.UpdateTextNumber();
    }

    public void OnBuyUndoSuccess()
    {
        Singleton<PlayerDataManagement>.Instance.currentData.undo += 3;
        Singleton<GameController>.Instance.btnUndoPowerUp.UpdateTextNumber();
    }

    public void OnBuyRemoveAdsSuccess()
    {
        // Sets the flag, re-lays out the game UI for no banner, then removes the banner. This is
        // also reached from the big coin pack and from a successful Apple restore.
        Singleton<PlayerDataManagement>.Instance.currentData.isRemovedAds = true;
        Singleton<GameController>.Instance.AlignGameUIWithOutBanner();
        Singleton<AdsManager>.Instance.RemoveBanner();
    }

    public void OnBuyLargeComboSuccess()
    {
        // Each combo grants the same amount of every power-up (12 here, 30 for the mega combo) and
        // refreshes all power-up buttons through one call.
        Singleton<PlayerDataManagement>.Instance.currentData.remover += 12;
        Singleton<PlayerDataManagement>.Instance.currentData.doubler += 12;
        Singleton<PlayerDataManagement>.Instance.currentData.undo += 12;
        Singleton<GameController>.Instance.UpdatePowerUp();
    }

    public void OnBuyMegaComboSuccess()
    {
        Singleton<PlayerDataManagement>.Instance.currentData.remover += 30;
        Singleton<PlayerDataManagement>.Instance.currentData.doubler += 30;
        Singleton<PlayerDataManagement>.Instance.currentData.undo += 30;
        Singleton<GameController>.Instance.UpdatePowerUp();
    }

    public void OnBuyCoinPackSuccess()
    {
        // Adds to the coin field directly; the 99999 cap is applied only when the Coin getter is
        // read.
        Singleton<PlayerDataManagement>.Instance.currentData.coin += 300;
        Singleton<GameController>.Instance.coinBarBehaviour.UpdateCoin();
        // Refreshes both coin displays and the shop's price status text, then logs the coin amount
        // to analytics.
        Singleton<GameController>.Instance.shopController.coinBar.UpdateCoin();
        Singleton<GameController>.Instance.shopController.UpdateTextPriceStatus();
        Singleton<AnalyticManager>.Instance.SetEventCoinPurchase(300);

        if (buyCoinSuccessCallback != null)
        {
            buyCoinSuccessCallback.Invoke();
        }
    }

    public void OnBuyBigCoinPackSuccess()
    {
        Singleton<PlayerDataManagement>.Instance.currentData.coin += 1800;
        Singleton<GameController>.Instance.coinBarBehaviour.UpdateCoin();
        // The big coin pack also grants ad removal, applied between the two coin-bar refreshes.
        OnBuyRemoveAdsSuccess();
        Singleton<GameController>.Instance.shopController.coinBar.UpdateCoin();
        Singleton<GameController>.Instance.shopController.UpdateTextPriceStatus();
        Singleton<AnalyticManager>.Instance.SetEventCoinPurchase(1800);

        if (buyCoinSuccessCallback != null)
        {
            buyCoinSuccessCallback.Invoke();
        }
    }

    private void BuyProductID(string productId)
    {
        // Does nothing when the store is not ready, the id is unknown or the product is not
        // purchasable; no failure is reported to the caller.
        if (IsInitialized())
        {
            Product product = m_StoreController.products.WithID(productId);

            if (product != null && product.availableToPurchase)
            {
                // The result arrives later: ProcessPurchase on success, OnPurchaseFailed
                // otherwise.
                m_StoreController.InitiatePurchase(product);
            }
        }
    }

    public void RestorePurchases()
    {
        if (!IsInitialized())
        {
            return;
        }

        // Restore is only attempted on Apple platforms; elsewhere this method has no effect.
        if (Application.platform == RuntimePlatform.IPhonePlayer ||
            Application.platform == RuntimePlatform.OSXPlayer)
        {
            var apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();
            apple.RestoreTransactions((result) =>
            {
                // On success, only ad removal is applied by this callback.
                if (result)
                {
                    OnBuyRemoveAdsSuccess();
                }
            });
        }
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        m_StoreController = controller;
        m_StoreExtensionProvider = extensions;
        // Caches every product's localized price by id. Dictionary.Add throws if an id is already
        // present, so this expects to run once on an empty dictionary.
        for (int i = 0; i < controller.products.all.Length; i++)
        {
            localizePrices.Add(controller.products.all[i].definition.id, controller.products.all[i].metadata.localizedPriceString);
        }
    }

    /// <summary>
    /// Leaves the store fields null, so IsInitialized stays false and Buy and Restore calls do
    /// nothing.
    /// </summary>
    public void OnInitializeFailed(InitializationFailureReason error)
    {
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        // Compares the id ordinally against each known id. An unmatched id grants nothing but
        // still reaches the dollar tally below with a value of 0.
        if (String.Equals(args.purchasedProduct.definition.id, kProductID_RemoverPowerUp, StringComparison.Ordinal))
        {
            OnBuyRemoverSuccess();
        }
        else if (String.Equals(args.purchasedProduct.definition.id, kProductID_DoublerPowerUp, StringComparison.Ordinal))
        {
            OnBuyDoublerSuccess();
        }
        else if (String.Equals(args.purchasedProduct.definition.id, kProductID_UndoPowerUp, StringComparison.Ordinal))
        {
            OnBuyUndoSuccess();
        }
        else if (String.Equals(args.purchasedProduct.definition.id, kProductID_RemoveAds, StringComparison.Ordinal))
        {
            OnBuyRemoveAdsSuccess();
        }
        else if (String.Equals(args.purchasedProduct.definition.id, kProductID_LargeCombo, StringComparison.Ordinal))
        {
            OnBuyLargeComboSuccess();
        }
        else if (String.Equals(args.purchasedProduct.definition.id, kProductID_MegaCombo, StringComparison.Ordinal))
        {
            OnBuyMegaComboSuccess();
        }
        else if (String.Equals(args.purchasedProduct.definition.id, kProductID_CoinPack, StringComparison.Ordinal))
        {
            OnBuyCoinPackSuccess();
        }
        else if (String.Equals(args.purchasedProduct.definition.id, kProductID_BigCoinPack, StringComparison.Ordinal))
        {
            OnBuyBigCoinPackSuccess();
        }

        // Runs for every purchase after the grant; for example, a large combo adds 10.
        Singleton<PlayerDataManagement>.Instance.currentDataForAnalytic.totalDollarSpent += GetDollarById(args.purchasedProduct.definition.id);

        // Complete tells Unity IAP the purchase is fully processed, so the reward must already
        // have been granted synchronously above.
        return PurchaseProcessingResult.Complete;
    }

    /// <summary>
    /// Failures are ignored; nothing is granted or shown.
    /// </summary>
    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        return;
    }
}
