/*
 * Wraps Unity IAP for the game: StoreService registers the configured products with a static
 * IStoreListener singleton, starts purchasing (retrying every 30 seconds while offline or failing)
 * and runs one purchase at a time. A purchase goes through PurchaseProductByName or
 * PurchaseProductByID, a backend server-time check and InitiatePurchase. ProcessPurchase then
 * leaves the transaction pending while VerifyReceipt asks the backend to check the receipt. Only a
 * verified receipt is confirmed with the store, and the caller hears back through the callbacks
 * stored in PurchaseArgs. State for the single running purchase (_purchasing,
 * _pendingPurchaseArgs, the activity dialog) lives in fields and is cleared by
 * OnAllTransactionsComplete.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;
using SoltaVex.GenericStore;
using SoltaVex.Core;
using SoltaVex.ThirdParty.LitJson;
using SoltaVex.Services.Mentor;
using SoltaVex.Services.PlayerID;
using Debug = SoltaVex.Core.Debug;

/// <summary>
/// One live instance is published through the static instance property; Awake sets it and
/// IResettable.Reset clears it.
/// </summary>
public class StoreService : ServiceBase, IResettable
{
    /// <summary>
    /// User-facing messages carried by PurchaseError. Errors of type UserCancelled and
    /// ExistingPurchasePending, which carry USER_CANCELLED_ERROR and ALREADY_PURCHASING_ERROR, are
    /// kept out of the error dialog by InvokePurchaseFailedEvent.
    /// </summary>
    public const string ALREADY_PURCHASING_ERROR = "Another product is currently being purchased";
    public const string INVALID_PRODUCT_ID_ERROR = "No product with that ID exists";
    public const string CONNECTION_ERROR = "Could not connect to our servers.\nPlease try again later.";
    public const string MAINTENANCE_MODE_ERROR = "Our servers are currently undergoing maintenance\nPlease try again later.";
    public const string VERIFY_RECEIPT_ERROR = "Unable to verify transaction receipt";
    public const string USER_CANCELLED_ERROR = "User cancelled";
    public const string NOT_INITIALIZED_ERROR = "The store is currently unavailable.\nPlease try again later.";
    public const string UNKNOWN_VERIFY_RECIPT_ERROR = "Unknown error while trying to verify receipt";

    private static StoreService _instance;
    /// <summary>
    /// Set true only by the initialize-complete event, so product lookups and purchases stay
    /// unavailable until Unity IAP reports success.
    /// </summary>
    private bool _initialized;
    /// <summary>
    /// Enforces one purchase at a time; set just before the server check starts and cleared only in
    /// OnAllTransactionsComplete.
    /// </summary>
    private bool _purchasing;
    private string _pendingPurchaseProductID;
    /// <summary>
    /// Amount, level and callbacks of the running purchase. When it is null, a verified receipt is
    /// handled as a fallback purchase in VerifyReceipt.
    /// </summary>
    private PurchaseArgs? _pendingPurchaseArgs;
    private ActivityIndicatorDialog _activityDialog;
    /// <summary>
    /// Maps each configured referenceName to its configured productId.
    /// </summary>
    private Dictionary<string, string> _nameDictionary;
    private PurchaseConfigurationData _purchaseSettings;
    /// <summary>
    /// Counts delayed initialization retries; it stays 0 until the first 30-second wait ends and is
    /// only ever incremented.
    /// </summary>
    private int _retryCount;

    #region Unity Purchasing singleton class
    /// <summary>
    /// Static bridge between Unity IAP and StoreService: it is the IStoreListener handed to
    /// UnityPurchasing and forwards each callback to static delegates that StoreService subscribes
    /// to in Awake. Being static, its builder and initialized controller outlive any one
    /// StoreService.
    /// </summary>
    private class UnityPurchasingSingleton : IStoreListener
    {
        // Delegates
        public delegate PurchaseProcessingResult ProcessPurchaseAction(PurchaseEventArgs args);

        // Singleton
        private static UnityPurchasingSingleton _instance;
        public static UnityPurchasingSingleton instance
        {
            get
            {
                // Created lazily on first access and then reused for the life of the process.
                if (_instance == null)
                {
                    _instance = new UnityPurchasingSingleton();
                }

                return _instance;
            }
        }

        // Events
        public static Action onInitializeComplete;
        public static Action<InitializationFailureReason> onInitializeFailed;
        public static Action<Product, PurchaseFailureReason> onPurchaseFailed;
        /// <summary>
        /// A delegate with a return value; if several handlers subscribe, the result that counts is
        /// the last handler's.
        /// </summary>
        public static ProcessPurchaseAction onProcessPurchase;

        // Instance variables
        private bool _initialized;

        // Unity Purchasing Service instance variables
        private ConfigurationBuilder _configBuilder;
        private IStoreController _storeController;
        private IExtensionProvider _extensionProvider;

        public IStoreController storeController
        {
            get { return _storeController; }
        }

        /// <summary>
        /// The builder is created once; later calls keep the existing builder and the products
        /// already added to it.
        /// </summary>
        public static void CreateConfig()
        {
            if (instance._configBuilder == null)
            {
                instance._configBuilder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
            }
        }

        public static void AddProductToConfig(StorePurchaseData storePurchaseData)
        {
            // Products can only be added before initialization succeeds; afterwards the call does
            // nothing. CreateConfig must have run first, since _configBuilder is dereferenced
            // here.
            if (!instance._initialized && storePurchaseData != null)
            {
                instance._configBuilder.AddProduct(storePurchaseData.productId, storePurchaseData.productType);
            }
        }

        /// <summary>
        /// Once initialized, Unity IAP is not started again; instead the cached controller is
        /// replayed to subscribers synchronously.
        /// </summary>
        public static void Initialize()
        {
            // If we have already connected to Purchasing ...
            if (instance._initialized)
            {
                // ... we are already initialized; manually trigger the complete event
                instance.HandleUnityPurchasingInitializeComplete(instance._storeController, instance._extensionProvider);
            }
            else
            {
                // Passes the singleton itself as listener, so the store's callbacks arrive in the
                // explicit IStoreListener methods below.
                UnityPurchasing.Initialize(instance, instance._configBuilder);
            }
        }

        // Unity Purchasing Callbacks
        void IStoreListener.OnInitialized(IStoreController controller, IExtensionProvider extensions)
        {
            HandleUnityPurchasingInitializeComplete(controller, extensions);
        }

        void IStoreListener.OnInitializeFailed(InitializationFailureReason error)
        {
            if (onInitializeFailed != null)
            {
                onInitializeFailed(error);
            }
        }

        void IStoreListener.OnPurchaseFailed(Product product, PurchaseFailureReason reason)
        {
            if (onPurchaseFailed != null)
            {
                onPurchaseFailed(product, reason);
            }
        }

        /// <summary>
        /// Without a subscriber the purchase is returned as Pending, so it is not marked complete
        /// with the store.
        /// </summary>
        PurchaseProcessingResult IStoreListener.ProcessPurchase(PurchaseEventArgs args)
        {
            if (onProcessPurchase != null)
            {
                return onProcessPurchase(args);
            }

            return PurchaseProcessingResult.Pending;
        }

        // Custom event handlers
        private void HandleUnityPurchasingInitializeComplete(IStoreController controller, IExtensionProvider extensions)
        {
            // Cache state
            _initialized = true;
            _storeController = controller;
            _extensionProvider = extensions;

            // Announce
            if (onInitializeComplete != null)
            {
                onInitializeComplete();
            }
        }
    }
    #endregion

    #region IResettable
    /// <summary>
    /// Clears only the static reference; the static UnityPurchasingSingleton and the event
    /// subscriptions are left as they are.
    /// </summary>
    void IResettable.Reset()
	{
		_instance = null;
	}
    #endregion
    #region Inspector properties

    public static StoreService instance { get { return _instance; } }
    public bool initialized { get { return _initialized; } }

    #endregion

    #region Initialization

    /// <summary>
    /// Subscribes to the singleton's static events; OnDestroy removes the same four handlers so a
    /// destroyed instance stops receiving them.
    /// </summary>
    private void Awake()
    {
        _instance = this;
        _instance.RegisterForReset();

		UnityPurchasingSingleton.onInitializeComplete += HandleUnityPurchasingInitializeComplete;
        UnityPurchasingSingleton.onInitializeFailed += HandleUnityPurchasingInitializeFailed;
		UnityPurchasingSingleton.onPurchaseFailed += HandlePurchaseFailed;
        UnityPurchasingSingleton.onProcessPurchase += ProcessPurchase;
	}

    protected override void OnDestroy()
    {
        base.OnDestroy();

        UnityPurchasingSingleton.onInitializeComplete -= HandleUnityPurchasingInitializeComplete;
        UnityPurchasingSingleton.onInitializeFailed -= HandleUnityPurchasingInitializeFailed;
        UnityPurchasingSingleton.onPurchaseFailed -= HandlePurchaseFailed;
        UnityPurchasingSingleton.onProcessPurchase -= ProcessPurchase;
    }
    /// <summary>
    /// Resets purchase state, builds the product configuration and name map from DataManager, then
    /// starts Unity IAP now if connected or after a 30-second wait otherwise.
    /// </summary>
    public override void Initialize()
    {
        base.Initialize();

        _initialized = false;
        _purchasing = false;
        _purchaseSettings = DataManager.instance.purchaseConfigurationData;
        _nameDictionary = new Dictionary<string, string>();
       
        UnityPurchasingSingleton.CreateConfig();
        // When the configuration is null, only an error is logged and initialization carries on
        // with no products.
        if (DataManager.instance.purchaseConfigurationData != null)
        {
            foreach (StorePurchaseData storePurchaseData in _purchaseSettings.products)
            {
                if (storePurchaseData != null)
                {
                    UnityPurchasingSingleton.AddProductToConfig(storePurchaseData);
                    // Dictionary.Add throws on a repeated key, so reference names must be unique
                    // in the configuration.
                    _nameDictionary.Add(storePurchaseData.referenceName, storePurchaseData.productId);
                }
            }
        }
        else
        {
            Debug.LogErrorFormat("DataManager.purchaseConfigurationData is null!");
        }
        
        if (ConnectionTester.isConnected)
        {
            UnityPurchasingSingleton.Initialize();
        }
        else
        {
            StartCoroutine(DelayedRetryInitialize());
        }
    }   
    /// <summary>
    /// Waits 30 seconds, counts the retry, then initializes if connected or schedules another wait
    /// through RetryInitialization. Example: offline at start, the first attempt comes at 30 s with
    /// _retryCount 1 and the next at 60 s with 2, until a connection is seen.
    /// </summary>
    IEnumerator DelayedRetryInitialize()
    {
        yield return new WaitForSeconds(30.0f);
        _retryCount++;

        if (ConnectionTester.isConnected)
        {
            UnityPurchasingSingleton.Initialize();
        }
        else
        {
            RetryInitialization();
        }
    }  
    #endregion

    #region Purchasing

    /// <summary>
    /// Resolves a reference name to the store's product, then passes on its storeSpecificId. A null
    /// name, an unknown name or a store that is not yet initialized (GetProductByName then returns
    /// null) reports ProductUnavailable without starting a purchase.
    /// </summary>
    public void PurchaseProductByName(string productName, PurchaseArgs purchaseArgs)
    {
        if(productName == null)
        {
            PurchaseError purchaseError = new PurchaseError(PurchaseError.Type.ProductUnavailable, "productName was null");
            InvokePurchaseFailedEvent(null, purchaseError);
            return;
        }
        Product product = GetProductByName(productName);
        if(product != null)
        {
            PurchaseProductByID(product.definition.storeSpecificId, purchaseArgs);
        }
        else
        {
            PurchaseError purchaseError = new PurchaseError(PurchaseError.Type.ProductUnavailable, "Could not find product with name: " + productName);
            InvokePurchaseFailedEvent(null, purchaseError);
        }
    }

    /// <summary>
    /// Checks run in order: store initialized, no purchase running, product known to the store.
    /// Only the last one stores the args and starts a purchase.
    /// </summary>
    public void PurchaseProductByID(string productId, PurchaseArgs purchaseArgs)
    {
        // Ensure init
        if (!_initialized)
        {
            // On this path and on the unknown-product path the new purchaseArgs are not stored, so
            // their onPurchaseFailed is not called.
            PurchaseError purchaseError = new PurchaseError(PurchaseError.Type.PurchasingUnavailable, NOT_INITIALIZED_ERROR);
            InvokePurchaseFailedEvent(null, purchaseError);
        }
        // Ensure existing transaction not in progress
        else if (_purchasing)
        {
            // Reported through the args already stored for the running purchase; the purchaseArgs
            // passed to this call are neither stored nor notified.
            PurchaseError purchaseError = new PurchaseError(PurchaseError.Type.ExistingPurchasePending, ALREADY_PURCHASING_ERROR);
            InvokePurchaseFailedEvent(null, purchaseError);
            _pendingPurchaseProductID = null;
        }
        // Ensure valid product ID
        else
        {           
            Product product = GetProductByID(productId);
            if (product != null)
            {
                _pendingPurchaseProductID = productId;                
                _pendingPurchaseArgs = purchaseArgs;
                
                // Set before the dialog and the server call start, so a second request made during
                // those asynchronous steps is rejected.
                _purchasing = true;

                // Since there has been some complaints that Apple doesn't give Initialization failed callback if user is not connected to internet
                // we're going to do a safety check on our backend before calling InitiatePurchase

                ScreenManager.instance.ShowDialogAsync<ActivityIndicatorDialog>(
                    "ActivityIndicatorDialog",
                    true,
                    false,
                    (ActivityIndicatorDialog dialog) =>
                    {
                        // Kept so that OnAllTransactionsComplete can close the dialog whichever
                        // way the purchase ends.
                        _activityDialog = dialog;
                        // Server time is used only as a reachability check: its data is ignored
                        // and success goes straight to InitiatePurchase, whose outcome arrives
                        // later through ProcessPurchase or HandlePurchaseFailed.
                        BackendServiceCallManager.instance.GetServerTime(PlayerID.GetPlayerID(), (JsonData data) =>
                        {
                            UnityPurchasingSingleton.instance.storeController.InitiatePurchase(productId);
                        }, (BackendError error) =>
                        {
                            // Maintenance mode gets its own message; every other backend error is
                            // shown as a connection error.
                            if (error.type == BackendError.BackendErrorTypeKey.MAINTENANCE_MODE)
                            {
                                PurchaseError purchaseError = new PurchaseError(PurchaseError.Type.MaintenanceMode, MAINTENANCE_MODE_ERROR);
                                InvokePurchaseFailedEvent(product, purchaseError);
                            }
                            else
                            {
                                PurchaseError purchaseError = new PurchaseError(PurchaseError.Type.ConnectionError, CONNECTION_ERROR);
                                InvokePurchaseFailedEvent(product, purchaseError);
                            }

                            // No store transaction was started, so the purchase state is cleared
                            // and the activity dialog closed here.
                            OnAllTransactionsComplete();
                        });
                    },
                    -1
                );
            }
            else
            {
                // The product is null so we can't dertermine at this point exactly what we should be purchasing
                PurchaseError purchaseError = new PurchaseError(PurchaseError.Type.ProductUnavailable, INVALID_PRODUCT_ID_ERROR);
                InvokePurchaseFailedEvent(null, purchaseError);
            }
        }
    }

    #endregion
    #region Utilities

    /// <summary>
    /// Returns an empty string, not null, when the product is unknown or the store is not
    /// initialized.
    /// </summary>
    public string GetLocalizedPrice(string productName)
    {
        Product product = GetProductByName(productName);
        if (product != null)
        {
            return product.metadata.localizedPriceString;
        }
        return string.Empty;
    }

    /// <summary>
    /// Reads only the local purchase configuration, so it answers before Unity IAP has initialized.
    /// </summary>
    public string GetProductDataID(string productName)
    {
        StorePurchaseData purchaseData = GetPurchaseDataByName(productName);
        if (purchaseData != null)
        {
            return purchaseData.productId;
        }
        return null;
    }
    public string GetProductDataReferenceName(string productID)
    {
        StorePurchaseData purchaseData = GetPurchaseDataByID(productID);
        if (purchaseData != null)
        {
            return purchaseData.referenceName;
        }
        return null;
    }

    public string GetProductID(string productName)
    {
        Product product = GetProductByName(productName);
        if (product != null)
        {
            return product.definition.storeSpecificId;
        }
        return null;
    }

    /// <summary>
    /// Returns the store's localized title, which can differ from the configured referenceName.
    /// </summary>
    public string GetProductName(string productID)
    {
        Product product = GetProductByID(productID);
        if (product != null)
        {
            return product.metadata.localizedTitle;
        }
        return null;
    }
    /// <summary>
    /// Linear scan that returns the first entry whose referenceName matches, or null when none
    /// does.
    /// </summary>
    public StorePurchaseData GetPurchaseDataByName(string productName)
    {
        foreach (StorePurchaseData data in _purchaseSettings.products)
        {
            if (data.referenceName == productName)
            {
                return data;
            }
        }
        return null;
    }
    public StorePurchaseData GetPurchaseDataByID(string productId)
    {
        foreach (StorePurchaseData data in _purchaseSettings.products)
        {
            if (data.productId == productId)
            {
                return data;
            }
        }
        return null;
    }
    /// <summary>
    /// Maps referenceName to productId through _nameDictionary, then matches that id against
    /// store-specific ids, so a product is found only when its configured productId equals its
    /// storeSpecificId.
    /// </summary>
    public Product GetProductByName(string productName)
    {
        string productId;
        if (_initialized && UnityPurchasingSingleton.instance.storeController != null && _nameDictionary.TryGetValue(productName, out productId))
        {
            return GetProductByID(productId);
        }
        return null;
    }
    /// <summary>
    /// Returns null until initialization has completed; otherwise scans all store products and
    /// returns the first with a matching storeSpecificId.
    /// </summary>
    public Product GetProductByID(string productId)
    {
        if (_initialized && UnityPurchasingSingleton.instance.storeController != null)
        {
            foreach (Product item in UnityPurchasingSingleton.instance.storeController.products.all)
            {
                if (item.definition.storeSpecificId == productId)
                {
                    return item;
                }
            }
        }
        
        return null;
    }

    #endregion
    #region Event handlers

    /// <summary>
    /// Runs on success, including when the singleton replays an earlier success. A nonzero
    /// _retryCount means the store came up late, so promotions are refreshed; for example, success
    /// on the first 30-second retry has _retryCount 1.
    /// </summary>
    private void HandleUnityPurchasingInitializeComplete()
    {
        _initialized = true;

        if (_retryCount > 0)
        {
            PromoService.instance.Refresh();
        }
    }

    /// <summary>
    /// Only a failure before any retry has been counted sends the Mentor error and clears purchase
    /// state. Every failure schedules another 30-second retry, so attempts continue until one
    /// succeeds.
    /// </summary>
    private void HandleUnityPurchasingInitializeFailed(InitializationFailureReason error)
    {
        if (_retryCount <= 0)
        {
            Mentor.Instance.SendEvent(new ErrorEvent("StoreService.OnInitializeFailed", "StoreService", error.ToString()));

            OnAllTransactionsComplete();
        }

        StartCoroutine(DelayedRetryInitialize());
    }

    private void RetryInitialization()
    {
        if (_retryCount <= 0)
        {
            Mentor.Instance.SendEvent(new ErrorEvent("StoreService.OnInitializeFailed", "StoreService", "No connection at start"));
            OnAllTransactionsComplete();
        }

        StartCoroutine(DelayedRetryInitialize());
    }

    /// <summary>
    /// Cancellation gets its own type so that no error dialog is shown. Any other reason is mapped
    /// to PurchaseError.Type by enum name, so each PurchaseFailureReason name must exist in
    /// PurchaseError.Type or Enum.Parse throws.
    /// </summary>
    private void HandlePurchaseFailed(Product product, PurchaseFailureReason reason)
    {
        PurchaseError purchaseError;
        if (reason == PurchaseFailureReason.UserCancelled)
        {
            purchaseError = new PurchaseError(PurchaseError.Type.UserCancelled, USER_CANCELLED_ERROR);
        }
        else
        {
            PurchaseError.Type type = (PurchaseError.Type)Enum.Parse(typeof(PurchaseError.Type), reason.ToString());
            purchaseError = new PurchaseError(type, reason.ToString());
        }
        
        InvokePurchaseFailedEvent(product, purchaseError);

        OnAllTransactionsComplete();
    }

    /// <summary>
    /// Analytics event for failures with no product, such as unknown ids or a rejected concurrent
    /// request.
    /// </summary>
    private void SendFailedPurchaseEvent(string reason)
    {
        FailedPurchaseEvent purchaseEvent = new FailedPurchaseEvent(reason);
        Mentor.Instance.SendEvent(purchaseEvent);
    }

    /// <summary>
    /// The amount comes from the pending args or, without them, from the fallback purchasable (0 if
    /// there is none). GetPurchaseDataByID must find a configuration entry for the product, because
    /// its result is used directly.
    /// </summary>
    private void SendFailedPurchaseEvent(Product product, string reason)
    {
        // generate metadata
        string isoCurrencyCode = product.metadata.isoCurrencyCode;
        float price = (float)product.metadata.localizedPrice;
        string transactionID = product.transactionID;
        string productId = product.definition.storeSpecificId;
        int purchaseAmount = _pendingPurchaseArgs.HasValue ? _pendingPurchaseArgs.Value.purchaseAmount : GetFallbackPurchaseAmount(product);
        StorePurchaseData purchaseData = GetPurchaseDataByID(productId);
        string type = purchaseData.GetPurchaseType().ToString();

        FailedPurchaseEvent purchaseEvent = new FailedPurchaseEvent(currencyCode: isoCurrencyCode,
                                                                    cost: price,
                                                                    transactionId: transactionID,
                                                                    itemType: type,
                                                                    itemName: productId,
                                                                    numPurchases: purchaseAmount,
                                                                    failureReason: reason);
        Mentor.Instance.SendEvent(purchaseEvent);
    }

    /// <summary>
    /// In the editor the purchase completes at once with no receipt check. Elsewhere Pending is
    /// returned, so the store holds the transaction until ConfirmPendingPurchase; the level is
    /// empty when no purchase args are stored.
    /// </summary>
    private PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        if (PlatformUtility.isEditor)
        {
            InvokePurchaseCompleteEvent(args.purchasedProduct);
            OnAllTransactionsComplete();
            return PurchaseProcessingResult.Complete;
        }

        string userLevel = string.Empty;
        if (_pendingPurchaseArgs.HasValue)
        {
            userLevel = _pendingPurchaseArgs.Value.userLevel;
        }
        StartCoroutine(VerifyReceipt(args.purchasedProduct, userLevel, OnAllTransactionsComplete));
        return PurchaseProcessingResult.Pending;
    }

    /// <summary>
    /// Waits for DataManager and ScreenManager because a purchase can be delivered before they are
    /// ready. It then posts the receipt and polls each frame until one of the two backend callbacks
    /// sets hasValidatedReceipt.
    /// </summary>
    private IEnumerator VerifyReceipt(Product purchasedProduct, string userLevel, Action onFinished)
    {
        yield return new WaitUntil(() => DataManager.instance.isInitialized);

		yield return new WaitUntil(() => ScreenManager.instance != null && ScreenManager.instance.isInitialized);

        bool validReceipt = false;
        bool hasValidatedReceipt = false;
        bool readReceipt = false;
        BackendError.BackendErrorTypeKey errorType = BackendError.BackendErrorTypeKey.UNKNOWN;

        PurchasePayload payload = GetPurchasePayload(purchasedProduct);

        BackendServiceCallManager.instance.VerifyReceipt(userLevel, purchasedProduct.transactionID, purchasedProduct.definition.storeSpecificId, purchasedProduct.receipt, payload, (JsonData data) =>
        {
            hasValidatedReceipt = true;
            readReceipt = true;

            if (data.Keys.Contains("verified"))
            {
                // A response without a verified key leaves validReceipt false and is treated below
                // as an invalid signature.
                validReceipt = (bool)data["verified"];
            }
        }, (BackendError error) =>
        {
            Debug.LogError("VerifyReceipt error: " + error.type + " " + error.errorDescription);
            errorType = error.type;
            hasValidatedReceipt = true;
        });

        while (!hasValidatedReceipt)
        {
            yield return null;
        }

        if (validReceipt)
        {
            // If there is a valid receipt complete the transaction
            if (_pendingPurchaseArgs != null)
            {
                UnityPurchasingSingleton.instance.storeController.ConfirmPendingPurchase(purchasedProduct);

                InvokePurchaseCompleteEvent(purchasedProduct);

                GenericStore.instance.SaveAsync(null, StoreServiceType.Both);
            }
            else
            {
                CreateFallbackPurchaseDialog(purchasedProduct);
            }
        }
        // There is a receipt but its not valid
        else
        {
            // ConfirmPendingPurchase is not called here, so the transaction stays pending with the
            // store. A network error gives ConnectionError, a server answer that did not verify
            // gives SignatureInvalid, and any other backend error gives Unknown.
            PurchaseError purchaseError = null;

            if (errorType == BackendError.BackendErrorTypeKey.WWW)
            {
                purchaseError = new PurchaseError(PurchaseError.Type.ConnectionError, CONNECTION_ERROR);
            }
            else if (readReceipt && !validReceipt)
            {
                purchaseError = new PurchaseError(PurchaseError.Type.SignatureInvalid, VERIFY_RECEIPT_ERROR);
            }
            else
            {
                purchaseError = new PurchaseError(PurchaseError.Type.Unknown, UNKNOWN_VERIFY_RECIPT_ERROR);
            }
            Debug.LogError("purchaseError type: " + purchaseError.type);
            InvokePurchaseFailedEvent(purchasedProduct, purchaseError);
        }

        // Runs on every outcome, clearing _purchasing and closing the activity dialog.
        if (onFinished != null)
        {
            onFinished();
        }
    }

    /// <summary>
    /// itemAmount falls back to the configured fallback amount when no args are stored, and to 0
    /// when there is none.
    /// </summary>
    private PurchasePayload GetPurchasePayload(Product purchasedProduct)
    {
        int purchaseAmount = _pendingPurchaseArgs.HasValue ? _pendingPurchaseArgs.Value.purchaseAmount : GetFallbackPurchaseAmount(purchasedProduct);
        PurchasePayload payload = new PurchasePayload
        {
            itemName = purchasedProduct.metadata.localizedTitle,
            price = purchasedProduct.metadata.localizedPrice.ToString(),
            itemAmount = purchaseAmount.ToString(),
            currencyCode = purchasedProduct.metadata.isoCurrencyCode,
            productSku = purchasedProduct.definition.storeSpecificId
        };
        return payload;
    }

    private int GetFallbackPurchaseAmount(Product purchasedProduct)
    {
        string productId = purchasedProduct.definition.storeSpecificId;
        IFallbackPurchasable purchasable = _purchaseSettings.GetFallbackPurchasableObject(productId);
        if(purchasable != null)
        {
            return purchasable.purchaseAmount;
        }
        return 0;
    }

    /// <summary>
    /// Handles a verified receipt with no stored purchase args. The analytics event is sent first;
    /// if no fallback purchasable or prefab exists, the method returns and the purchase is not
    /// confirmed. Otherwise either the purchasable's own dialog confirms through its callback, or a
    /// prefab dialog is shown and set up, the player is rewarded and the purchase is confirmed at
    /// once.
    /// </summary>
    private void CreateFallbackPurchaseDialog(Product purchasedProduct)
    {
        string productId = purchasedProduct.definition.storeSpecificId;

        Mentor.Instance.SendEvent(new TPBActionEvent("purchaseFallback", purchasedProduct.transactionID));

        IFallbackPurchasable purchasableObject = _purchaseSettings.GetFallbackPurchasableObject(productId);
        if(purchasableObject == null)
        {
            return;
        }
        if(purchasableObject.purchaseIsFulfilledInDialog)
        {
            purchasableObject.ShowDialog(purchasedProduct, HandleShowFallbackPurchaseComplete);
        }
        else
        {
            GameObject fallbackPurchasePrefab = _purchaseSettings.GetFallbackPurchasablePrefab(productId);
            if(fallbackPurchasePrefab == null)
            {
                return;
            }
            ScreenManager.instance.ShowDialogSync<DialogBase>(fallbackPurchasePrefab, true, false, (DialogBase dialog) => {
                SoltaVex.Managers.IFallbackPurchaseDialog fallbackPurchaseDialog = dialog as SoltaVex.Managers.IFallbackPurchaseDialog;
                // If the shown dialog does not implement IFallbackPurchaseDialog, nothing is
                // rewarded or confirmed.
                if(fallbackPurchaseDialog == null)
                {
                    return;
                }

                fallbackPurchaseDialog.Setup(purchasableObject, purchasableObject.OnPurchaseFulfilled);
                purchasableObject.RewardPlayer(purchasedProduct);
                HandleShowFallbackPurchaseComplete(purchasedProduct);
            });
        }
    }

    /// <summary>
    /// Saves store state, then confirms the transaction so Unity IAP stops holding it as pending.
    /// </summary>
    private void HandleShowFallbackPurchaseComplete(Product purchasedProduct)
    {
        GenericStore.instance.SaveAsync(null, StoreServiceType.Both);
        UnityPurchasingSingleton.instance.storeController.ConfirmPendingPurchase(purchasedProduct);
    }

    /// <summary>
    /// Called when an attempt ends: after a server-check failure, a store failure, receipt
    /// verification, the editor shortcut, and the first initialization failure.
    /// </summary>
    private void OnAllTransactionsComplete()
    {
        if (_activityDialog != null)
        {
            _activityDialog.Close();
        }

        _activityDialog = null;
        _pendingPurchaseArgs = null;
        _pendingPurchaseProductID = null;
        _purchasing = false;
    }

    /// <summary>
    /// Does nothing when no args are stored, as for fallback purchases.
    /// </summary>
    private void InvokePurchaseCompleteEvent(Product product)
    {
        if(_pendingPurchaseArgs.HasValue)
        {
            if (_pendingPurchaseArgs.Value.onPurchaseComplete != null)
            {
                _pendingPurchaseArgs.Value.onPurchaseComplete(product);
            }
        }
    }

    /// <summary>
    /// Shows the error dialog except for cancellation and concurrent-request errors, notifies the
    /// stored caller if there is one, and always sends an analytics event, with product details
    /// when a product is known.
    /// </summary>
    private void InvokePurchaseFailedEvent(Product product, PurchaseError purchaseError)
    {
        if (purchaseError.type != PurchaseError.Type.UserCancelled && purchaseError.type != PurchaseError.Type.ExistingPurchasePending)
        {
            ScreenManager.instance.ShowBasicPurchaseErrorDialog(purchaseError);
        }

        if (_pendingPurchaseArgs.HasValue)
        {
            if (_pendingPurchaseArgs.Value.onPurchaseFailed != null)
            {
                _pendingPurchaseArgs.Value.onPurchaseFailed(product, purchaseError);
            }
        }

        if(product != null)
        {
            SendFailedPurchaseEvent(product, purchaseError.type.ToString());
        }
        else
        {
            SendFailedPurchaseEvent(purchaseError.type.ToString());
        }
        
    }

    #endregion
}
/// <summary>
/// Bundle from the caller that can be set only through the constructor; a default instance has
/// amount 0 and null level and callbacks.
/// </summary>
public struct PurchaseArgs
{
    public int purchaseAmount { get; private set; }
    public string userLevel { get; private set; }             // The level the player is currently on used to track point of sale by level
    public PurchaseCompleteEvent onPurchaseComplete { get; private set; }
    public PurchaseFailedEvent onPurchaseFailed { get; private set; }

    public PurchaseArgs(int purchaseAmount, string userLevel, PurchaseCompleteEvent onPurchaseComplete, PurchaseFailedEvent onPurchaseFailed) : this()
    {
        this.purchaseAmount = purchaseAmount;
        this.userLevel = userLevel;
        this.onPurchaseComplete = onPurchaseComplete;
        this.onPurchaseFailed = onPurchaseFailed;
    }
}
/// <summary>
/// Purchase details sent with the receipt to the backend; every field is held as a string.
/// </summary>
public struct PurchasePayload
{
    public string itemName;
    public string price;
    public string itemAmount;
    public string currencyCode;
    public string productSku;

    /// <summary>
    /// Serializes the five fields with LitJson under keys that match their names.
    /// </summary>
    public string ToJson()
    {
        JsonData jsonData = new JsonData();
        jsonData["itemAmount"] = itemAmount;
        jsonData["currencyCode"] = currencyCode;
        jsonData["price"] = price;
        jsonData["itemName"] = itemName;
        jsonData["productSku"] = productSku;
        return jsonData.ToJson();
    }
}
