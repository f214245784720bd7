using System;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;

// Deriving the Purchaser class from IStoreListener enables it to receive messages from Unity Purchasing.
public class InAppPurchaser : MonoBehaviour, UnityEngine.Purchasing.IStoreListener
{
    public static InAppPurchaser instance;
    private static UnityEngine.Purchasing.IStoreController m_StoreController;          // The Unity Purchasing system.
    private static UnityEngine.Purchasing.IExtensionProvider m_StoreExtensionProvider; // The store-specific Purchasing subsystems.

    // Product identifiers for all products capable of being purchased: 
    // "convenience" general identifiers for use with Purchasing, and their store-specific identifier 
    // counterparts for use with and outside of Unity Purchasing. Define store-specific identifiers 
    // also on each platform's publisher dashboard (iTunes Connect, Google Play Developer Console, etc.)

    public const string kProductIDP1 = "removeads";
    public const string kProductIDP2 = "diamond1";
    public const string kProductIDP3 = "diamond2";
    public const string kProductIDP4 = "diamond3";
    public const string kProductIDP5 = "diamond4";
    public const string kProductIDP6 = "package_st";
    public const string kProductIDP7 = "song_st";

    /// <summary>
    /// Each sale constant pairs with the regular constant whose number is 100 lower. These are used
    /// while Enable_SaleOffIAP is on.
    /// </summary>
    public const string kProductIDP101 = "removeads_sale";
    public const string kProductIDP102 = "diamond1_sale";
    public const string kProductIDP103 = "diamond2_sale";
    public const string kProductIDP104 = "diamond3_sale";
    public const string kProductIDP105 = "diamond4_sale";
    public const string kProductIDP106 = "package_st_sale";
    public const string kProductIDP107 = "song_st_sale";

    private static Dictionary<string, int> productIndexes;
    /// <summary>
    /// Keeps one instance across scene loads; any later copy destroys its own GameObject. The store
    /// references are static, so they do not depend on which object survives.
    /// </summary>
    void Awake()
    {
        if (instance == null)
        {
            instance = this;

            DontDestroyOnLoad(gameObject);

        }
        else if (instance != null)
        {
            Destroy(gameObject);
        }
        
    }
    /// <summary>
    /// The static controller survives scene changes, so a surviving instance skips configuration
    /// once a controller is set.
    /// </summary>
    void Start()
    {
        // If we haven't set up the Unity Purchasing reference
        if (m_StoreController == null)
        {
            // Begin to configure our connection to Purchasing
            InitializePurchasing();
        }
    }

    public void InitializePurchasing()
    {
        // If we have already connected to Purchasing ...
        if (IsInitialized())
        {
            // ... we are done here.
            return;
        }

        // Create a builder, first passing in a suite of Unity provided stores.
        var builder = UnityEngine.Purchasing.ConfigurationBuilder.Instance(UnityEngine.Purchasing.StandardPurchasingModule.Instance());

        // Add a product to sell / restore by way of its identifier, associating the general identifier
        // with its store-specific identifiers.
        builder.AddProduct(kProductIDP1, UnityEngine.Purchasing.ProductType.NonConsumable);
        // The diamond, package and song products are consumable and can be bought repeatedly.
        // removeads above is non-consumable, so the store keeps it as owned and can restore it.
        builder.AddProduct(kProductIDP2, UnityEngine.Purchasing.ProductType.Consumable);
        builder.AddProduct(kProductIDP3, UnityEngine.Purchasing.ProductType.Consumable);
        builder.AddProduct(kProductIDP4, UnityEngine.Purchasing.ProductType.Consumable);
        builder.AddProduct(kProductIDP5, UnityEngine.Purchasing.ProductType.Consumable);
        builder.AddProduct(kProductIDP6, UnityEngine.Purchasing.ProductType.Consumable);
        builder.AddProduct(kProductIDP7, UnityEngine.Purchasing.ProductType.Consumable);

        // The sale set mirrors the regular set one to one, with matching types, because both ids
        // of a pair are granted through the same branch in ProcessPurchase.
        builder.AddProduct(kProductIDP101, UnityEngine.Purchasing.ProductType.NonConsumable);
        builder.AddProduct(kProductIDP102, UnityEngine.Purchasing.ProductType.Consumable);
        builder.AddProduct(kProductIDP103, UnityEngine.Purchasing.ProductType.Consumable);
        builder.AddProduct(kProductIDP104, UnityEngine.Purchasing.ProductType.Consumable);
        builder.AddProduct(kProductIDP105, UnityEngine.Purchasing.ProductType.Consumable);
        builder.AddProduct(kProductIDP106, UnityEngine.Purchasing.ProductType.Consumable);
        builder.AddProduct(kProductIDP107, UnityEngine.Purchasing.ProductType.Consumable);

    }


    /// <summary>
    /// Both references are set together only in OnInitialized, so this stays false until that
    /// callback runs.
    /// </summary>
    private bool IsInitialized()
    {
        // Only say we are initialized if both the Purchasing references are set.
        return m_StoreController != null && m_StoreExtensionProvider != null;
    }

    /// <summary>
    /// The slot is shifted down by two before it is passed on, e.g. slot 3 becomes 1 and slot 1
    /// becomes -1.
    /// </summary>
    public void BuyProduct(int package)
    {
        Configuration.pay(package - 2);
    }

    /// <summary>
    /// Maps a shop slot to its store id. Slots 1 to 6 get their own ids, and every other value (0,
    /// negatives, 7 and up) falls to the song_st pair, so this never returns null.
    /// </summary>
    public string GetProductID(int package)
    {
        string productId = null;
        // When the remote flag is on, the same slot numbers resolve to the _sale ids, so one slot
        // always has exactly one active id.
        if (!RemoteCfg.GetBool(RemoteCfg.Key.Enable_SaleOffIAP))
        {
            switch (package)
            {
                case 1:
                    productId = kProductIDP1;
                    break;
                case 2:
                    productId = kProductIDP2;
                    break;
                case 3:
                    productId = kProductIDP3;
                    break;
                case 4:
                    productId = kProductIDP4;
                    break;
                case 5:
                    productId = kProductIDP5;
                    break;
                case 6:
                    productId = kProductIDP6;
                    break;
                default:
                    productId = kProductIDP7;
                    break;
            }
        }
        else
        {
            switch (package)
            {
                case 1:
                    productId = kProductIDP101;
                    break;
                case 2:
                    productId = kProductIDP102;
                    break;
                case 3:
                    productId = kProductIDP103;
                    break;
                case 4:
                    productId = kProductIDP104;
                    break;
                case 5:
                    productId = kProductIDP105;
                    break;
                case 6:
                    productId = kProductIDP106;
                    break;
                default:
                    productId = kProductIDP107;
                    break;
            }
        }

        return productId;
    }

    /// <summary>
    /// Returns null when purchasing is not initialized, when the id is not in the catalog, or when
    /// the store marks it unavailable. Callers must check for null.
    /// </summary>
    public UnityEngine.Purchasing.Product GetProduct(int package)
    {
        string productId = GetProductID(package);
        if (IsInitialized())
        {
            UnityEngine.Purchasing.Product product = m_StoreController.products.WithID(productId);
            if (product != null && product.availableToPurchase)
            {
                return product;
            }
        }

        return null;
    }

    /// <summary>
    /// Inverse of GetProductID. A regular id and its _sale twin give the same slot, e.g.
    /// "diamond2_sale" has index 2 and returns 3. Null, unknown ids and both song_st ids return 7.
    /// </summary>
    public int GetIntId(string package)
    {
        if (package != null)
        {
            // Built once on first call and shared by all instances through the static field. Keys
            // must match the kProductID constants exactly, because comparison is ordinal.
            if (productIndexes == null)
            {
                productIndexes = new Dictionary<string, int>(12);
                productIndexes.Add("removeads", 0);
                productIndexes.Add("removeads_sale", 0);
                productIndexes.Add("diamond1", 1);
                productIndexes.Add("diamond1_sale", 1);
                productIndexes.Add("diamond2", 2);
                productIndexes.Add("diamond2_sale", 2);
                productIndexes.Add("diamond3", 3);
                productIndexes.Add("diamond3_sale", 3);
                productIndexes.Add("diamond4", 4);
                productIndexes.Add("diamond4_sale", 4);
                productIndexes.Add("package_st", 5);
                productIndexes.Add("package_st_sale", 5);
            }
            int index;
            if (productIndexes.TryGetValue(package, out index))
            {
                switch (index)
                {
                    case 0:
                        return 1;
                    case 1:
                        return 2;
                    case 2:
                        return 3;
                    case 3:
                        return 4;
                    case 4:
                        return 5;
                    case 5:
                        return 6;
                }
            }
        }
        // 7 is also the slot GetProductID uses for its default case, so unmatched input lands on
        // the song_st product in both directions.
        return 7;
    }

    // Restore purchases previously made by this customer. Some platforms automatically restore purchases, like Google. 
    // Apple currently requires explicit purchase restoration for IAP, conditionally displaying a password prompt.
    public void RestorePurchases()
    {
        // If Purchasing has not yet been set up ...
        if (!IsInitialized())
        {
            // ... report the situation and stop restoring. Consider either waiting for initialization or retrying initialization.
            return;
        }

        // If we are running on an Apple device ... 
        if (UnityEngine.Application.platform == RuntimePlatform.IPhonePlayer ||
            UnityEngine.Application.platform == RuntimePlatform.OSXPlayer)
        {
            // ... begin restoring purchases
            UnityEngine.Purchasing.IAppleExtensions apple = m_StoreExtensionProvider.GetExtension<UnityEngine.Purchasing.IAppleExtensions>();

            // Fetch the Apple store-specific subsystem.

            // Begin the asynchronous process of restoring purchases. Expect a confirmation response in 
            // the Action<bool> below, and ProcessPurchase if there are previously purchased products to restore.
            apple.RestoreTransactions((result) => {

                // The first phase of restoration. If no more responses are received on ProcessPurchase then 
                // no purchases are available to be restored.

            });
        }
        // Otherwise ...
        else
        {
            // ... We are not running on an Apple device. No work is necessary to restore purchases.
        }
    }

    // --- IStoreListener

    public void OnInitialized(UnityEngine.Purchasing.IStoreController controller, UnityEngine.Purchasing.IExtensionProvider extensions)
    {
        // Purchasing has succeeded initializing. Collect our Purchasing references.

        // Overall Purchasing system, configured with products for this application.
        m_StoreController = controller;
        // Store specific subsystem, for accessing device-specific store features.
        m_StoreExtensionProvider = extensions;
    }


    /// <summary>
    /// Nothing is stored on failure, so IsInitialized stays false. GetProduct then returns null and
    /// RestorePurchases returns at once.
    /// </summary>
    public void OnInitializeFailed(UnityEngine.Purchasing.InitializationFailureReason error)
    {
        // Purchasing set-up has not succeeded. Check error for reason. Consider sharing this reason with the user.
    }


    /// <summary>
    /// Regular and sale ids share one branch, and the slot numbers passed on match GetProductID.
    /// Slots 6 and 7 go to SongList instead of Shop.
    /// </summary>
    public UnityEngine.Purchasing.PurchaseProcessingResult ProcessPurchase(UnityEngine.Purchasing.PurchaseEventArgs args)
    {
        // A product has been purchased by this user.
        if (String.Equals(args.purchasedProduct.definition.id, kProductIDP1, StringComparison.Ordinal) ||
            String.Equals(args.purchasedProduct.definition.id, kProductIDP101, StringComparison.Ordinal))
        {
            Shop.CompletedPurchase(1);
        }
        else if (String.Equals(args.purchasedProduct.definition.id, kProductIDP2, StringComparison.Ordinal) ||
            String.Equals(args.purchasedProduct.definition.id, kProductIDP102, StringComparison.Ordinal))
        {
            Shop.CompletedPurchase(2);
        }
        else if (String.Equals(args.purchasedProduct.definition.id, kProductIDP3, StringComparison.Ordinal) ||
            String.Equals(args.purchasedProduct.definition.id, kProductIDP103, StringComparison.Ordinal))
        {
            Shop.CompletedPurchase(3);
        }
        else if (String.Equals(args.purchasedProduct.definition.id, kProductIDP4, StringComparison.Ordinal) ||
            String.Equals(args.purchasedProduct.definition.id, kProductIDP104, StringComparison.Ordinal))
        {
            Shop.CompletedPurchase(4);
        }
        else if (String.Equals(args.purchasedProduct.definition.id, kProductIDP5, StringComparison.Ordinal)
            || String.Equals(args.purchasedProduct.definition.id, kProductIDP105, StringComparison.Ordinal))
        {
            Shop.CompletedPurchase(5);
        }
        else if (String.Equals(args.purchasedProduct.definition.id, kProductIDP6, StringComparison.Ordinal)
            || String.Equals(args.purchasedProduct.definition.id, kProductIDP106, StringComparison.Ordinal))
        {
            SongList.ShopPayPackageCompleted();
        }
        else if (String.Equals(args.purchasedProduct.definition.id, kProductIDP7, StringComparison.Ordinal)
            || String.Equals(args.purchasedProduct.definition.id, kProductIDP107, StringComparison.Ordinal))
        {
            SongList.ShopPaySingleCompleted();
        }

        // Complete is returned for every id, including unmatched ones, so the store treats each
        // transaction as finished and does not deliver it again.
        return UnityEngine.Purchasing.PurchaseProcessingResult.Complete;
    }

    /// <summary>
    /// Failures are not passed on, so callers get no signal that a BuyProduct call did not
    /// complete.
    /// </summary>
    public void OnPurchaseFailed(UnityEngine.Purchasing.Product product, UnityEngine.Purchasing.PurchaseFailureReason failureReason)
    {
        // A product purchase attempt did not succeed. Check failureReason for more detail. Consider sharing 
        // this reason with the user to guide their troubleshooting actions.
    }

}
