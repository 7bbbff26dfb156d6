using UnityEngine;
using UnityEngine.Purchasing;

public class InAppPurchase : MonoBehaviour, IStoreListener
{
    //Если в покупке указан тип nonConsumable обычно это используетая для покупки всякого отключения рекламы и тд(Будет использовано при Restore on iOS Profile)
    public class InAppItem
    {
        /// <summary>
        /// Describes one store product. name is the key BuyItem matches, itemId is the store
        /// identifier, and value is the coin amount credited on success. When nonConsumable is true
        /// the product is registered as NonConsumable.
        /// </summary>
        public InAppItem(string name, string id, string type, int value, bool nonConsumable, float price)
        {
            this.name = name;
            this.value = value;
            itemId = id;
            itemType = type;
            this.nonConsumable = nonConsumable;
            this.price = price;
        }

        public string name { get; private set; }
        public string itemId { get; private set; }
        public string itemType { get; private set; }
        public int value { get; private set; }
        public bool nonConsumable { get; private set; }
        public float price { get; private set; }
    }

    //Список обявленных продуктов
    private System.Collections.Generic.List<InAppItem> m_PurchaseItems = new System.Collections.Generic.List<InAppItem>();

    //Переменные для управления покупками(контролер и экстеншн)
    private static IStoreController m_StoreController;          // The Unity Purchasing system.
    /// <summary>
    /// Both references are static, so they outlive this component. A second instance's Start sees a
    /// non-null controller and skips initialization.
    /// </summary>
    private static IExtensionProvider m_StoreExtensionProvider; // The store-specific Purchasing subsystems.

    /// <summary>
    /// Holds the one purchase waiting for server receipt verification. A newer ProcessPurchase
    /// overwrites it, so only the latest pending product can be credited.
    /// </summary>
    private Product _verifyProduct;
    private string _currency = "$";

    public static InAppPurchase inst { get; private set; }

    void Awake()
    {
        // Only the first instance becomes inst and fills the product list. Later instances return
        // early and keep an empty list.
        if (inst)
            return;
        inst = this;

        // List order matters. GetPriceJewelsPack and GetCaseJewelsPack index this list directly,
        // so index 0 is coinset1 and index 4 is coinset5.
        m_PurchaseItems.Add(new InAppItem("coinset1", "shop.coinset1", "coins", 16, true, 0.99f));
        m_PurchaseItems.Add(new InAppItem("coinset2", "shop.coinset2", "coins", 36, true, 1.99f));
        m_PurchaseItems.Add(new InAppItem("coinset3", "shop.coinset3", "coins", 70, true, 3.50f));
        m_PurchaseItems.Add(new InAppItem("coinset4", "shop.coinset4", "coins", 120, true, 4.00f));
        m_PurchaseItems.Add(new InAppItem("coinset5", "shop.coinset5", "coins", 300, true, 5.00f));
    }

    // Use this for initialization
    void Start()
    {
        Debug.Log("InApps::Start");
        if (m_StoreController == null)
        {
            // Begin to configure our connection to Purchasing
            InitializePurchasing();
        }
    }

    public void InitializePurchasing()
    {
        Debug.Log("InApps::InitializePurchasing - " + IsInitialized());

        // If we have already connected to Purchasing ...
        if (IsInitialized())
        {
            // ... we are done here.
            return;
        }

        // Create a builder, first passing in a suite of Unity provided stores.
        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

        // Add a product to sell / restore by way of its identifier, associating the general identifier
        // with its store-specific identifiers.
        for (int i = 0; i < m_PurchaseItems.Count; ++i)
        {
            InAppItem pi = m_PurchaseItems[i];
            // All five packs are declared nonConsumable, so every one is registered as
            // ProductType.NonConsumable.
            builder.AddProduct(pi.itemId, pi.nonConsumable ? ProductType.NonConsumable : ProductType.Consumable);
        }

        // Kick off the remainder of the set-up with an asynchrounous call, passing the configuration
        // and this class' instance. Expect a response either in OnInitialized or OnInitializeFailed.
        UnityPurchasing.Initialize(this, builder);
    }

    private bool IsInitialized()
    {
        // Only say we are initialized if both the Purchasing references are set.
        return m_StoreController != null && m_StoreExtensionProvider != null;
    }

    //Покупка продукта по наименоанию
    private void BuyProductID(string productId)
    {
        // If Purchasing has been initialized ...
        if (IsInitialized())
        {
            // ... look up the Product reference with the general product identifier and the Purchasing 
            // system's products collection.
            Product product = m_StoreController.products.WithID(productId);

            // If the look up found a product for this device's store and that product is ready to be sold ... 
            if (product != null && product.availableToPurchase)
            {
                Debug.Log(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));
                // Buy the product, expect a response either through ProcessPurchase or OnPurchaseFailed
                // asynchronously.
                m_StoreController.InitiatePurchase(product);
            }
            // Otherwise ...
            else
            {
                // ... report the product look-up failure situation  
                Debug.Log("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
            }
        }
        // Otherwise ...
        else
        {
            // ... report the fact Purchasing has not succeeded initializing yet. Consider waiting longer or 
            // retrying initiailization.
            Debug.Log("BuyProductID FAIL. Not initialized.");
        }
    }

    public void RestorePurchases()
    {
        // If Purchasing has not yet been set up ...
        if (!IsInitialized())
        {
            // ... report the situation and stop restoring. Consider either waiting longer, or retrying initialization.
            Debug.Log("RestorePurchases FAIL. Not initialized.");
            // RestoreTransactions is only reached on iPhone or macOS players. Restored products
            // come back through ProcessPurchase.
            return;
        }

        // If we are running on an Apple device ... 
        if (Application.platform == RuntimePlatform.IPhonePlayer ||
            Application.platform == RuntimePlatform.OSXPlayer)
        {
            // ... begin restoring purchases
            Debug.Log("RestorePurchases started ...");

            // Fetch the Apple store-specific subsystem.
            var apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();
            // Begin the asynchronous process of restoring purchases. Expect a confirmation response in 
            // the Action<bool> below, and ProcessPurchase if there are previously purchased products to restore.
            apple.RestoreTransactions((result) =>
            {
                // The first phase of restoration. If no more responses are received on ProcessPurchase then 
                // no purchases are available to be restored.
                Debug.Log("RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");
            });
        }
        // Otherwise ...
        else
        {
            // We are not running on an Apple device. No work is necessary to restore purchases.
            Debug.Log("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
        }
    }

    //
    // IStoreListener
    //

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        Debug.Log("OnInitialized: PASS");

        // Purchasing has succeeded initializing. Collect our Purchasing references.
        m_StoreController = controller;
        // IsInitialized becomes true only here, once both references are set. Until then
        // BuyProductID and RestorePurchases only log.
        m_StoreExtensionProvider = extensions;
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        // On failure no retry happens here. The references stay null and purchase calls only log a
        // failure.
        Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);
    }

    public void OnServerVerifyFail()
    {
        OnBuyFail();
        // Clears the pending product, so a late success callback for it would dereference null.
        _verifyProduct = null;
    }
    public void OnServerVerifySeccess(string transactionId, string receipt)
    {
        // Crediting happens only if the verified transaction matches the pending product. A
        // mismatch leaves the pending product in place for a later response.
        if (_verifyProduct.transactionID == transactionId)
        {
            // The lookup ignores case, so the store's product id only needs to match itemId up to
            // case.
            InAppItem item = GetItemByProductId(_verifyProduct.definition.id);
            if (item != null)
                OnBuySeccess(item);

            _verifyProduct = null;
        }
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        InAppItem item = GetItemByProductId(args.purchasedProduct.definition.id);
        if (item != null)
        {
            if (args.purchasedProduct.hasReceipt)
            {
                _verifyProduct = args.purchasedProduct;
                // Coins are credited only after the server calls back with OnServerVerifySeccess
                // or OnServerVerifyFail. This method does not credit anything itself.
                SweetHouseServer.inst.VerifyBuyItem(args.purchasedProduct.receipt, false);
            }
            else
                OnBuyFail();

            Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
        }

        // Returns Complete straight away, even while server verification is still pending, so the
        // store considers the transaction finished either way.
        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        Debug.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", product.definition.storeSpecificId, failureReason));
        OnBuyFail();
    }

    //Покупка по имени (главное из тега в префабе и имени продукта в ините должны совпадать)
    public bool BuyItem(string itemName)
    {
        // Matches on the name field, not itemId. The name must equal the tag used by the calling
        // UI.
        foreach (var o in m_PurchaseItems)
        {
            if (itemName == o.name)
            {
                BuyProductID(o.itemId);
                return true;
            }
        }

        // Returns false only when no item has that name. A true result does not mean the purchase
        // started, since BuyProductID may just log a failure.
        return false;
    }

    //Получение описания по идентификатору
    private InAppItem GetItemByProductId(string productId)
    {
        foreach (InAppItem o in m_PurchaseItems)
        {
            if (string.Equals(productId, o.itemId, System.StringComparison.OrdinalIgnoreCase)) return o;
        }

        return null;
    }

    public string GetPriceJewelsPack(int jewelPackIndex)
    {
        // jewelPackIndex must be between 0 and 4, or List indexing throws.
        InAppItem item = m_PurchaseItems[jewelPackIndex];
        // The price comes from the hard-coded list, not from store metadata. For example, 0.99f
        // with "$" gives "0.99$".
        return item.price + _currency;
    }

    public int GetCaseJewelsPack(int jewelPackIndex)
    {
        InAppItem item = m_PurchaseItems[jewelPackIndex];
        return item.value;
    }

    private void OnBuySeccess(InAppItem item)
    {
        GameSave.inst.AddPrem(item.value);
        Sounds.inst.BuySuccess();

        if (Level.current)
            GameAnalytics.SendBuyCoins(Level.current.index + 1, GameSave.inst.GetLevelTryCount(Level.current.index), (int)Level.current.stepsReq.val, item.value, item.price, false);
        else
            GameAnalytics.SendBuyCoins(-1, 0, 0, item.value, item.price, true);

        GameAnalytics.d2dCurrencyAccrual(item.value, "coins", true);

        // UICoinsShopPanel.current must be set whenever a purchase resolves, and the same holds
        // for OnBuyFail.
        UICoinsShopPanel.current.OnBuySeccess();
    }
    private void OnBuyFail()
    {
        UICoinsShopPanel.current.OnBuyFail();
    }
}
