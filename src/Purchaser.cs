/*
 * Connects the game's store screen to Unity Purchasing and to an Android activity that shows ads.
 * Awake keeps one persistent instance, reachable through Instance, resets the static ad state and
 * asks the activity for an ad identifier. Start registers every product, whose identifiers the
 * static constructor fills in, and the store then answers through OnInitialized or
 * OnInitializeFailed. Buy methods all go through BuyProductID. ProcessPurchase grants rewards,
 * records unlocks in PlayerPrefs and closes the store. UpdatePurchaseUIs reads the store
 * controller directly to write prices and choose the visible offer, so it expects initialization
 * to have finished.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;

public partial class Purchaser : MonoBehaviour, IStoreListener
{
    /// <summary>
    /// Assigned only in OnInitialized. IsInitialized needs both this and m_StoreExtensionProvider
    /// to be set.
    /// </summary>
    private UnityEngine.Purchasing.IStoreController m_StoreController;
    /// <summary>
    /// Set to "0" in Awake1 and replaced by whatever string reaches AdsIDPaySuccess.
    /// </summary>
    public static string GGInt;
    /// <summary>
    /// GGSuccess invokes the stored ad callback only when this is true. Awake1 resets it to false,
    /// and nothing in this class sets it true.
    /// </summary>
    public static bool GGIsReward;
    private static string kProductID_survivorpack;
    /// <summary>
    /// Rebuilt in OnInitialized for each membership product that has a receipt, so it holds the
    /// last one checked.
    /// </summary>
    private UnityEngine.Purchasing.SubscriptionManager subscriptionManager;
    private static string kProductID_beastpack;
    private static string kProductID_diamond_membership;
    private static string kProductID_diamond_membership_monthly;
    private static string kProductID_diamond_membership_yearly;
    private static string kProductIDGemsPack;
    private static string kProductIDGemsPack2;
    private static string kProductIDGemsPack3;
    private static string kProductIDGemsPack4;
    private static string kProductIDGemsPack5;
    private static string kProductIDGemsPack6;
    private static string kProductIDLevelPack1;
    private static string kProductIDLevelPack2;
    private static string kProductIDLevelPack3;
    private static string kProductIDLevelPack4;
    private static string kProductID_noads_heropack;
    private static string kProductIDNoAds;
    private UnityEngine.Purchasing.IExtensionProvider m_StoreExtensionProvider;
    /// <summary>
    /// Set in Awake and returned by Instance. A later Purchaser's Awake would replace it.
    /// </summary>
    private static Purchaser purchaser;
    /// <summary>
    /// Callback stored by androidGGshipin and called with true by GGSuccess for rewarded ads.
    /// </summary>
    private System.Action<bool> isGG;
    public UnityEngine.UI.Text coins1Text;
    private bool isFrist;
    private static string kProductID_cowgirl;
    private static string kProductID_cyborg;
    private static string kProductID_gonch;
    private static string kProductID_jetjockey;
    private static string kProductID_kitten;
    private static string kProductID_koman;
    private static string kProductID_vic;
    private static string kProductID_raggenbone;
    private static string kProductID_oldman;
    private static string kProductID_soldier;
    private static string kProductID_francine;
    private static string kProductID_cowboy;
    private static string kProductID_ritchie;
    private static string kProductID_grimesse;
    /// <summary>
    /// Root of the store UI: ShowCanvas activates it and Dismiss deactivates it.
    /// </summary>
    public GameObject canvas;
    public GameObject coinGroup;
    public Text coins2Text;
    public Text coins3Text;
    public Text coins4Text;
    public Text coins5Text;
    public Text coins6Text;
    public Text levelPack1Text;
    public Text levelPack2Text;
    public Text levelPack3Text;
    public Text levelPack4Text;
    public Text beastPackPrice;
    public Text heroPackPrice;
    public Text noAdsPrice;
    public Text fireicePackPrice;
    /// <summary>
    /// Two labels at indices 0 and 1. UpdatePurchaseUIs writes the same no-ads-and-hero-pack price
    /// into both.
    /// </summary>
    public Text[] noAdsHeroPrice = SceneObjects.Blank<Text>("noAdsHeroPrice", 2);
    public GameObject diamondStoreSection;
    public Text diamondMemPriceWeekly;
    public Text diamondMemPriceMonthly;
    public Text diamondMemPriceYearly;
    public CharacterWheel characterWheel;
    public GameObject noAdsHeroStoreButton;
    public GameObject noAdsStoreButton;
    public GameObject noAdsHeroOfferWindow;
    public GameObject storeSpOffer1;
    public GameObject storeSpOffer2;
    public GameObject storeSpOffer3;
    public GameObject storeSpOffer4;
    public GameObject storeWelcome;
    public GameObject storeBought;
    public GameObject newofferEffect;
    public GameObject diamondWindow;
    public PremiumPrizePanel diamondPrize;
    public RewardBox dailyPrize;

    void Awake()
    {
        // Keeps this object, and with it the store listener registered in Start, alive across
        // scene loads.
        DontDestroyOnLoad(gameObject);
        purchaser = this;
        Awake1();
    }

    void Awake1()
    {
        // GGInt and GGIsReward are static, so these resets also clear values left by any earlier
        // instance.
        GGInt = "0";
        GGIsReward = false;
        isFrist = true;
        Debug.Log("挂载脚本" + gameObject.name);
        androidAllgetInt();
    }
    public static Purchaser Instance()
    {
        return purchaser;
    }

    /// <summary>
    /// 获取广告ID
    /// </summary>
    public void androidAllgetInt()
    {
        // Finds the running activity through UnityPlayer.currentActivity and calls its AllgetInt
        // method with no arguments.
        AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject an = jc.GetStatic<AndroidJavaObject>("currentActivity");
        an.Call("AllgetInt");
    }

    /// <summary>
    /// 广告调起
    /// </summary>
    public void androidGGshipin(Action<bool> iscall)
    {
        // A second call replaces any earlier callback, so only the most recent caller can be told
        // about a rewarded ad.
        isGG = iscall;
        AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject an = jc.GetStatic<AndroidJavaObject>("currentActivity");
        an.Call("GGinit");
    }
    /// <summary>
    /// 计费ID获取
    /// </summary>
    /// <param name="msg"></param>
    public void JifeiIDSuccess(string msg)
    {
        // The received value is only logged and is not stored anywhere.
        Debug.Log("计费取值" + msg);
    }
    /// <summary>
    /// 测试ID获取
    /// </summary>
    /// <param name="msg"></param>
    public void CeshiIDSuccess(string msg)
    {
        Debug.Log("测试取值" + msg);
    }


    /// <summary>
    /// 广告ID获取
    /// </summary>
    /// <param name="msg"></param>
    public void AdsIDPaySuccess(string msg)
    {
        Debug.Log("广告取值" + msg);
        // Replaces the "0" placed in GGInt by Awake1.
        GGInt = msg;
        Debug.Log("广告实际取值" + GGInt);
    }

    public void GGSuccess(string msg)
    {
        Debug.Log("点击安装成功" + msg);
        // When GGIsReward is false the stored callback is not called at all, so a caller waiting
        // on it gets no answer.
        if (GGIsReward)
        {
            isGG(true);
        }
        else
        {
            Debug.Log("插屏不奖励");
        }

    }

    public void GGClose(string msg)
    {
        Debug.Log("点击关闭成功" + msg);
    }


#region STORE

    public void ShowCoins()
    {
        // Same as ShowCanvas. It also needs OnInitialized to have run, because the price refresh
        // reads the controller.
        ShowCanvas();
    }

    public void ShowCanvas()
    {
        canvas.SetActive(true);
        SoundManager.PlaySound2D(GameSound.Menu_gunLoad, 1.0f);
        coinGroup.SetActive(true);
        // Prices are refreshed on every open, so ownership changes since the last visit show up.
        UpdatePurchaseUIs();
    }

    public void Dismiss()
    {
        // ProcessPurchase calls Dismiss after every purchase, so a completed purchase closes the
        // store and saves the game.
        canvas.SetActive(false);
        SoundManager.PlayMenuSoundStatic(false);
        GameController.Save();
    }

    void Update1()
    {

        Debug.Log("更新" + gameObject.name);
    }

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
            // Prevents a second Initialize call once the controller and extensions exist.
            return;
        }

        // Create a builder, first passing in a suite of Unity provided stores.
        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

        // Currency packs can be bought again and again.
        builder.AddProduct(kProductIDGemsPack, ProductType.Consumable);
        // Ten consumables are registered (six gem packs and four level packs), then eighteen
        // non-consumables and three subscriptions. Each identifier must match a product configured
        // in the platform store for that product to load.
        builder.AddProduct(kProductIDGemsPack2, ProductType.Consumable);
        builder.AddProduct(kProductIDGemsPack3, ProductType.Consumable);
        builder.AddProduct(kProductIDGemsPack4, ProductType.Consumable);
        builder.AddProduct(kProductIDGemsPack5, ProductType.Consumable);
        builder.AddProduct(kProductIDGemsPack6, ProductType.Consumable);
        builder.AddProduct(kProductIDLevelPack1, ProductType.Consumable);
        builder.AddProduct(kProductIDLevelPack2, ProductType.Consumable);
        builder.AddProduct(kProductIDLevelPack3, ProductType.Consumable);
        builder.AddProduct(kProductIDLevelPack4, ProductType.Consumable);

        // Unlocks are bought once.
        builder.AddProduct(kProductIDNoAds, ProductType.NonConsumable);
        builder.AddProduct(kProductID_noads_heropack, ProductType.NonConsumable);
        builder.AddProduct(kProductID_survivorpack, ProductType.NonConsumable);
        builder.AddProduct(kProductID_beastpack, ProductType.NonConsumable);
        builder.AddProduct(kProductID_cowgirl, ProductType.NonConsumable);
        builder.AddProduct(kProductID_cyborg, ProductType.NonConsumable);
        builder.AddProduct(kProductID_gonch, ProductType.NonConsumable);
        builder.AddProduct(kProductID_jetjockey, ProductType.NonConsumable);
        builder.AddProduct(kProductID_kitten, ProductType.NonConsumable);
        builder.AddProduct(kProductID_koman, ProductType.NonConsumable);
        builder.AddProduct(kProductID_vic, ProductType.NonConsumable);
        builder.AddProduct(kProductID_raggenbone, ProductType.NonConsumable);
        builder.AddProduct(kProductID_oldman, ProductType.NonConsumable);
        builder.AddProduct(kProductID_soldier, ProductType.NonConsumable);
        builder.AddProduct(kProductID_francine, ProductType.NonConsumable);
        builder.AddProduct(kProductID_cowboy, ProductType.NonConsumable);
        builder.AddProduct(kProductID_ritchie, ProductType.NonConsumable);
        builder.AddProduct(kProductID_grimesse, ProductType.NonConsumable);

        // The diamond membership renews until cancelled.
        builder.AddProduct(kProductID_diamond_membership, ProductType.Subscription);
        builder.AddProduct(kProductID_diamond_membership_monthly, ProductType.Subscription);
        builder.AddProduct(kProductID_diamond_membership_yearly, ProductType.Subscription);

        // Kick off the remainder of the set-up with an asynchronous call, passing the configuration 
        // and this class' instance. Expect a response either in OnInitialized or OnInitializeFailed.
        UnityPurchasing.Initialize(this, builder);
    }

    public bool IsInitialized()
    {
        // Both references are assigned together in OnInitialized. This stays false before that
        // callback and after OnInitializeFailed.
        return m_StoreController != null && m_StoreExtensionProvider != null;
    }

    public string GetProductPrice(string productID)
    {
        // Before initialization the placeholder "-.--" is returned. After it, the WithID result is
        // used without a check, so the ID must be one registered in InitializePurchasing.
        if (IsInitialized())
        {
            return m_StoreController.products.WithID(productID).metadata.localizedPriceString;
        }
        return "-.--";
    }

    public void BuyGemsPack(int i)
    {
        // Values 1 to 6 select the six gem packs in order; any other value buys nothing and
        // reports nothing.
        switch (i)
        {
            case 1:
                BuyProductID(kProductIDGemsPack);
                break;
            case 2:
                BuyProductID(kProductIDGemsPack2);
                break;
            case 3:
                BuyProductID(kProductIDGemsPack3);
                break;
            case 4:
                BuyProductID(kProductIDGemsPack4);
                break;
            case 5:
                BuyProductID(kProductIDGemsPack5);
                break;
            case 6:
                BuyProductID(kProductIDGemsPack6);
                break;
        }
    }

    public void BuyLevelPack(int i)
    {
        // Values 1 to 4 select the four level packs; any other value buys nothing.
        switch (i)
        {
            case 1:
                BuyProductID(kProductIDLevelPack1);
                break;
            case 2:
                BuyProductID(kProductIDLevelPack2);
                break;
            case 3:
                BuyProductID(kProductIDLevelPack3);
                break;
            case 4:
                BuyProductID(kProductIDLevelPack4);
                break;
        }
    }

    public void BuyBeastPack()
    {
        // ProcessPurchase sets this flag after a beast pack purchase, so a second tap does
        // nothing. UpdatePurchaseUIs uses the same test to choose between the price and the owned
        // label.
        if (PlayerPrefs.GetInt("beastPackPurchased", 0) == 0)
        {
            BuyProductID(kProductID_beastpack);
        }
    }

    public void BuySurvivorPack()
    {
        // Guarded by heroPackPurchased, which both the survivor pack and the no-ads-and-hero pack
        // set in ProcessPurchase.
        if (PlayerPrefs.GetInt("heroPackPurchased", 0) == 0)
        {
            BuyProductID(kProductID_survivorpack);
        }
    }

    public void BuyNoAdsAndHeroPack()
    {
        BuyProductID(kProductID_noads_heropack);
    }

    public void BuyNoAds()
    {
        // The same noAds test decides in UpdatePurchaseUIs whether the label shows the price.
        if (AdController.noAds == 0)
        {
            BuyProductID(kProductIDNoAds);
        }
    }

    public void BuySubscription(int i)
    {
        // 0 picks the product whose price fills diamondMemPriceWeekly, 1 the monthly and 2 the
        // yearly. Other values do nothing.
        if (i == 0)
        {
            BuyProductID(kProductID_diamond_membership);
        }
        else if (i == 1)
        {
            BuyProductID(kProductID_diamond_membership_monthly);
        }
        else if (i == 2)
        {
            BuyProductID(kProductID_diamond_membership_yearly);
        }
    }

    public void BuyProductID(string productId)
    {
        Dictionary<string, object> parameters = new Dictionary<string, object>
		{
			{
				"IAP_ID",
				productId
			}
		};
        // The attempt is sent to analytics before any check, so it is recorded even when the store
        // is not ready or the product is unavailable.
        AnalyticsManager.CustomEvent("AttemptedIAPPurchase", parameters);
        if (IsInitialized())
        {
            Product product = m_StoreController.products.WithID(productId);
            if (product != null && product.availableToPurchase)
            {
                Util.Log(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));

                // This only starts the purchase flow. The outcome arrives later in ProcessPurchase
                // or OnPurchaseFailed.
                m_StoreController.InitiatePurchase(product);
            }
            else
            {
                Util.Log("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
            }
        }
        else
        {
            Util.Log("BuyProductID FAIL. Not initialized.");
        }
    }

    public void RestorePurchases()
    {
        // If Purchasing has not yet been set up ...
        if (!IsInitialized())
        {
            Util.Log("RestorePurchases FAIL. Not initialized.");
            return;
        }

        // If we are running on an Apple device ... 
        if (Application.platform == RuntimePlatform.OSXPlayer || Application.platform == RuntimePlatform.IPhonePlayer)
        {
            Util.Log("RestorePurchases started ...");

            // Fetch the Apple store-specific subsystem.
            var apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();
            // Begin the asynchronous process of restoring purchases. Expect a confirmation response in the Action<bool> below, and ProcessPurchase if there are previously purchased products to restore.
            apple.RestoreTransactions((result) =>
            {
                // Each restored product goes through the same ProcessPurchase branch as a new
                // purchase, including its PlayerPrefs writes and character selection.
                Util.Log("RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");
            });
        }
        else
        {
            Util.Log("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
        }
    }

    /// <summary>
    /// IAPListener implementation
    /// </summary>
    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        Util.Log("OnInitialized: PASS");

        // Overall Purchasing system, configured with products for this application.
        m_StoreController = controller;
        // Store specific subsystem, for accessing device-specific store features.
        m_StoreExtensionProvider = extensions;

        // Check if user is subscribed to season pass
        bool isSubscribedToDiamondMembership = false;
        // The three membership products are checked in this order: plain, monthly, yearly. The
        // check stops at the first one reported as subscribed. For example, with no receipt on the
        // plain product and an active monthly receipt, the monthly check sets the flag and the
        // yearly product is never examined.
        Product product = m_StoreController.products.WithID(kProductID_diamond_membership);

        // If the product doesn't have a receipt, then it wasn't purchased and the user is therefore not subscribed. 
        if (product.receipt != null)
        {
            // Create a new subscriptionManager.
            subscriptionManager = new SubscriptionManager(product, null);
            // Only Result.True counts. A False or Unsupported answer leaves the user treated as
            // not subscribed.
            isSubscribedToDiamondMembership = subscriptionManager.getSubscriptionInfo().isSubscribed() == Result.True;
        }

        if (!isSubscribedToDiamondMembership)
        {
            product = m_StoreController.products.WithID(kProductID_diamond_membership_monthly);
            if (product.receipt != null)
            {
                // Create a new subscriptionManager.
                subscriptionManager = new SubscriptionManager(product, null);
                isSubscribedToDiamondMembership = subscriptionManager.getSubscriptionInfo().isSubscribed() == Result.True;
            }
        }

        if (!isSubscribedToDiamondMembership)
        {
            product = m_StoreController.products.WithID(kProductID_diamond_membership_yearly);
            if (product.receipt != null)
            {
                // Create a new subscriptionManager.
                subscriptionManager = new SubscriptionManager(product, null);
                isSubscribedToDiamondMembership = subscriptionManager.getSubscriptionInfo().isSubscribed() == Result.True;
            }
        }
        // The flag is rewritten on every initialization, so a lapsed subscription clears
        // membership that ProcessPurchase set earlier.
        PlayerPrefs.SetInt("diamondMember", (!isSubscribedToDiamondMembership) ? 0 : 1);
        if (isSubscribedToDiamondMembership)
        {
            AchievementTracker.BecameDiamondMember();
        }
        else
        {
            AchievementTracker.BecamePleb();
        }
        // Runs after the flag is written, because UpdatePurchaseUIs reads it through
        // IsDiamondMember to decide whether to hide the membership section.
        UpdatePurchaseUIs();
    }

    public bool IsDiamondMember()
    {
        // Reads only the cached flag, so the answer reflects the last OnInitialized or membership
        // purchase, even before the store connects.
        return PlayerPrefs.GetInt("diamondMember", 0) == 1;
    }

    /// <summary>
    /// Update IAP buttons text to buy
    /// </summary>
    public void UpdatePurchaseUIs()
    {
        // Every WithID lookup here dereferences m_StoreController and the returned product without
        // checks, so the store must be initialized.
        coins1Text.text = m_StoreController.products.WithID(kProductIDGemsPack).metadata.localizedPriceString;
        coins2Text.text = m_StoreController.products.WithID(kProductIDGemsPack2).metadata.localizedPriceString;
        coins3Text.text = m_StoreController.products.WithID(kProductIDGemsPack3).metadata.localizedPriceString;
        coins4Text.text = m_StoreController.products.WithID(kProductIDGemsPack4).metadata.localizedPriceString;
        coins5Text.text = m_StoreController.products.WithID(kProductIDGemsPack5).metadata.localizedPriceString;
        coins6Text.text = m_StoreController.products.WithID(kProductIDGemsPack6).metadata.localizedPriceString;
        levelPack1Text.text = m_StoreController.products.WithID(kProductIDLevelPack1).metadata.localizedPriceString;
        levelPack2Text.text = m_StoreController.products.WithID(kProductIDLevelPack2).metadata.localizedPriceString;
        levelPack3Text.text = m_StoreController.products.WithID(kProductIDLevelPack3).metadata.localizedPriceString;
        levelPack4Text.text = m_StoreController.products.WithID(kProductIDLevelPack4).metadata.localizedPriceString;
        // An owned unlock shows the localized string gr_469 instead of a price. Each test matches
        // the guard in that product's Buy method.
        beastPackPrice.text = ((PlayerPrefs.GetInt("beastPackPurchased", 0) == 0) ? m_StoreController.products.WithID(kProductID_beastpack).metadata.localizedPriceString : Localizer.String("gr_469"));
        heroPackPrice.text = ((PlayerPrefs.GetInt("heroPackPurchased", 0) == 0) ? m_StoreController.products.WithID(kProductID_survivorpack).metadata.localizedPriceString : Localizer.String("gr_469"));
        noAdsPrice.text = ((AdController.noAds == 0) ? m_StoreController.products.WithID(kProductIDNoAds).metadata.localizedPriceString : Localizer.String("gr_469"));
        Text obj = noAdsHeroPrice[0];
        // The chained assignment writes one price into both labels.
        string text = (noAdsHeroPrice[1].text = m_StoreController.products.WithID(kProductID_noads_heropack).metadata.localizedPriceString);
        obj.text = text;
        if (IsDiamondMember())
        {
            // Members get the whole membership section hidden. Otherwise the three labels are
            // filled through GetProductPrice.
            diamondStoreSection.SetActive(false);
        }
        else
        {
            diamondMemPriceWeekly.text = Localizer.String("gr_508", false, GetProductPrice(kProductID_diamond_membership));
            diamondMemPriceMonthly.text = Localizer.String("gr_509", true, GetProductPrice(kProductID_diamond_membership_monthly));
            diamondMemPriceYearly.text = Localizer.String("gr_510", true, GetProductPrice(kProductID_diamond_membership_yearly));
        }
        characterWheel.ProcessSubscribeLockUnlock();
        // The combined no-ads-and-hero button shows only while the hero pack is unowned and
        // interstitials are in use. The plain no-ads button follows the server-side popup-ads
        // setting alone.
        noAdsHeroStoreButton.SetActive(PlayerPrefs.GetInt("heroPackPurchased", 0) == 0 && AdController.Instance().UsingInterstitials());
        noAdsStoreButton.SetActive(ServerSideSettings.CurrentSettings().UsePopupAds());
        // Every offer panel, the welcome and bought panels, and the highlight effect are switched
        // off first. The chain below then turns on at most one offer or the welcome panel.
        storeSpOffer1.SetActive(false);
        storeSpOffer2.SetActive(false);
        storeSpOffer3.SetActive(false);
        storeSpOffer4.SetActive(false);
        storeWelcome.SetActive(false);
        storeBought.SetActive(false);
        newofferEffect.SetActive(false);
        // Packs are checked from 1 to 4, and the chain stops at the first unbought pack whose
        // level threshold is met. At level 30 with pack 1 bought and pack 2 not, offer 2 shows. At
        // level 30 with nothing bought, offer 1 shows, because 30 also passes the first threshold.
        // Below level 5, or once every reachable pack is bought, the welcome panel shows.
        if (ExperienceManager.Instance().CurLevel() >= 5 && PlayerPrefs.GetInt("boughtLevelPack1", 0) == 0)
        {
            newofferEffect.SetActive(true);
            storeSpOffer1.SetActive(true);
        }
        else if (ExperienceManager.Instance().CurLevel() >= 10 && PlayerPrefs.GetInt("boughtLevelPack2", 0) == 0)
        {
            newofferEffect.SetActive(true);
            storeSpOffer2.SetActive(true);
        }
        else if (ExperienceManager.Instance().CurLevel() >= 25 && PlayerPrefs.GetInt("boughtLevelPack3", 0) == 0)
        {
            newofferEffect.SetActive(true);
            storeSpOffer3.SetActive(true);
        }
        else if (ExperienceManager.Instance().CurLevel() >= 40 && PlayerPrefs.GetInt("boughtLevelPack4", 0) == 0)
        {
            newofferEffect.SetActive(true);
            storeSpOffer4.SetActive(true);
        }
        else
        {
            storeWelcome.SetActive(true);
        }
    }

    public string GetPrice(string id)
    {
        // Unlike GetProductPrice, this checks only the controller and returns an empty string
        // rather than a placeholder.
        if (m_StoreController != null)
        {
            return m_StoreController.products.WithID(id).metadata.localizedPriceString;
        }
        return string.Empty;
    }

    /// <summary>
    /// IAPListener implementation
    /// </summary>
    public void OnInitializeFailed(InitializationFailureReason error)
    {
        Util.Log("OnInitializeFailed InitializationFailureReason:" + error);
        // The same "---" text goes into five labels: the first gem pack, no ads, hero pack,
        // fireice pack and beast pack. Every other price label keeps its previous text.
        Text obj = coins1Text;
        string text = "---";
        noAdsPrice.text = text;
        text = text;
        heroPackPrice.text = text;
        text = text;
        fireicePackPrice.text = text;
        text = text;
        beastPackPrice.text = text;
        obj.text = text;
    }

    /// <summary>
    /// IAPListener implementation
    /// </summary>
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        // Each branch compares the product identifier ordinally. Gem packs 1 to 6 grant 300, 800,
        // 1700, 3500, 9000 and 18500 gems, and the confirmation window shows that number.
        if (String.Equals(args.purchasedProduct.definition.id, kProductIDGemsPack, StringComparison.Ordinal))
        {
            Util.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", new object[] { args.purchasedProduct.definition.id }));

            GameController.GetGems(300);
            ConfirmationWindow.Instance().Open(Localizer.String("gr_190", false, new string[] { "300" }));


        }
        else if (String.Equals(args.purchasedProduct.definition.id, kProductIDGemsPack2, StringComparison.Ordinal))
        {
            Util.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", new object[] { args.purchasedProduct.definition.id }));

            GameController.GetGems(800);
            ConfirmationWindow.Instance().Open(Localizer.String("gr_190", false, new string[] { "800" }));


        }
        else if (String.Equals(args.purchasedProduct.definition.id, kProductIDGemsPack3, StringComparison.Ordinal))
        {
            Util.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", new object[] { args.purchasedProduct.definition.id }));

            GameController.GetGems(1700);
            ConfirmationWindow.Instance().Open(Localizer.String("gr_190", false, new string[] { "1700" }));


        }
        else if (String.Equals(args.purchasedProduct.definition.id, kProductIDGemsPack4, StringComparison.Ordinal))
        {
            Util.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", new object[] { args.purchasedProduct.definition.id }));

            GameController.GetGems(3500);
            ConfirmationWindow.Instance().Open(Localizer.String("gr_190", false, new string[] { "3500" }));


        }
        else if (String.Equals(args.purchasedProduct.definition.id, kProductIDGemsPack5, StringComparison.Ordinal))
        {
            Util.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", new object[] { args.purchasedProduct.definition.id }));

            GameController.GetGems(9000);
            ConfirmationWindow.Instance().Open(Localizer.String("gr_190", false, new string[] { "9000" }));

        }
        else if (String.Equals(args.purchasedProduct.definition.id, kProductIDGemsPack6, StringComparison.Ordinal))
        {
            Util.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", new object[] { args.purchasedProduct.definition.id }));

            GameController.GetGems((int)18500);
            ConfirmationWindow.Instance().Open(Localizer.String("gr_190", false, new string[] { "18500" }));


        }
        else if (String.Equals(args.purchasedProduct.definition.id, kProductIDLevelPack1, StringComparison.Ordinal))
        {
            Util.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", new object[] { args.purchasedProduct.definition.id }));

            // Level packs grant gems plus 100 coins and set their boughtLevelPack flag, which
            // makes UpdatePurchaseUIs move on to the next offer. The confirmation message mentions
            // only the gems.
            GameController.GetGems(1600);
            PlayerPrefs.SetInt("boughtLevelPack1", 1);
            ConfirmationWindow.Instance().Open(Localizer.String("gr_190", false, new string[] { "1600" }));
            GameController.GetCoins(100);

        }
        else if (String.Equals(args.purchasedProduct.definition.id, kProductIDLevelPack2, StringComparison.Ordinal))
        {
            Util.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", new object[] { args.purchasedProduct.definition.id }));

            GameController.GetGems((int)3400);
            PlayerPrefs.SetInt("boughtLevelPack2", 1);
            ConfirmationWindow.Instance().Open(Localizer.String("gr_190", false, new string[] { "3400" }));
            GameController.GetCoins(100);


        }
        else if (String.Equals(args.purchasedProduct.definition.id, kProductIDLevelPack3, StringComparison.Ordinal))
        {
            Util.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", new object[] { args.purchasedProduct.definition.id }));

            GameController.GetGems((int)7000);
            PlayerPrefs.SetInt("boughtLevelPack3", 1);
            ConfirmationWindow.Instance().Open(Localizer.String("gr_190", false, new string[] { "7000" }));
            GameController.GetCoins(100);

        }
        else if (String.Equals(args.purchasedProduct.definition.id, kProductIDLevelPack4, StringComparison.Ordinal))
        {
            Util.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", new object[] { args.purchasedProduct.definition.id }));

            GameController.GetGems((int)18000);
            PlayerPrefs.SetInt("boughtLevelPack4", 1);
            ConfirmationWindow.Instance().Open(Localizer.String("gr_190", false, new string[] { "18000" }));
            GameController.GetCoins(100);

        }
        else if (String.Equals(args.purchasedProduct.definition.id, kProductIDNoAds, StringComparison.Ordinal))
        {
            Util.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", new object[] { args.purchasedProduct.definition.id }));

            // The no-ads label switches to the owned string at once instead of waiting for the
            // next UpdatePurchaseUIs.
            AdController.Instance().NoAdsPurchased();
            ConfirmationWindow.Instance().Open(Localizer.String("gr_192", false, new string[] { }));
            noAdsPrice.text = Localizer.String("gr_469");

        }
        else if (String.Equals(args.purchasedProduct.definition.id, kProductID_noads_heropack, StringComparison.Ordinal))
        {
            Util.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", new object[] { args.purchasedProduct.definition.id }));
            // Grants both parts. Ads are removed as for the plain no-ads product, and the wheel
            // processes the survivor pack identifier. Then the hero button and offer window are
            // closed, and the same heroPackPurchased flag and head as in the survivor branch are
            // written.
            AdController.Instance().NoAdsPurchased();
            ConfirmationWindow.Instance().Open(Localizer.String("gr_192", false, new string[] { }));
            characterWheel.ProcessIAP(kProductID_survivorpack);
            noAdsHeroStoreButton.SetActive(false);
            noAdsHeroOfferWindow.SetActive(false);
#pragma warning disable CS0618 // Type or member is obsolete
            MenuStart.Instance.DoPostPopupStuff();
#pragma warning restore CS0618 // Type or member is obsolete
            heroPackPrice.text = Localizer.String("gr_469");
            noAdsPrice.text = Localizer.String("gr_469");
            PlayerPrefs.SetInt("heroPackPurchased", 1);
            PlayerPrefs.SetString("selectedHead", "vincent_head");
            StartCoroutine(CharacterWheel.Instance.SnapToSelectedCharacter());
        }
        else if (String.Equals(args.purchasedProduct.definition.id, kProductID_survivorpack, StringComparison.Ordinal))
        {
            // Marks the hero pack owned and selects its head before the wheel snaps to the
            // selected character.
            characterWheel.ProcessIAP(kProductID_survivorpack);
            heroPackPrice.text = Localizer.String("gr_469");
            PlayerPrefs.SetInt("heroPackPurchased", 1);
            PlayerPrefs.SetString("selectedHead", "vincent_head");
            StartCoroutine(CharacterWheel.Instance.SnapToSelectedCharacter());
        }
        else if (String.Equals(args.purchasedProduct.definition.id, kProductID_beastpack, StringComparison.Ordinal))
        {
            characterWheel.ProcessIAP(kProductID_beastpack);
            beastPackPrice.text = Localizer.String("gr_469");
            PlayerPrefs.SetInt("beastPackPurchased", 1);
            PlayerPrefs.SetString("selectedHead", "churchill_head");
            StartCoroutine(CharacterWheel.Instance.SnapToSelectedCharacter());
        }
        else if (String.Equals(args.purchasedProduct.definition.id, kProductID_diamond_membership, StringComparison.Ordinal) || String.Equals(args.purchasedProduct.definition.id, kProductID_diamond_membership_monthly, StringComparison.Ordinal) || String.Equals(args.purchasedProduct.definition.id, kProductID_diamond_membership_yearly, StringComparison.Ordinal))
        {
            // Reached by any of the three membership products. The flag is set at once, and the
            // next OnInitialized confirms or clears it from the receipts.
            PlayerPrefs.SetInt("diamondMember", 1);
            AchievementTracker.BecameDiamondMember();
            diamondWindow.SetActive(false);
            characterWheel.ProcessSubscribeLockUnlock();
            PlayerPrefs.SetString("selectedHead", "thanos_head");
            StartCoroutine(CharacterWheel.Instance.SnapToSelectedCharacter());
            // The membership prize panel is shown and the daily prize panel is hidden in its
            // place.
            diamondPrize.gameObject.SetActive(true);
            diamondPrize.CheckNoAds();
            diamondPrize.Show();
            dailyPrize.gameObject.SetActive(false);
        }
        else
        {
            // Identifiers not matched above, such as the individually sold character products, go
            // straight to the character wheel.
            characterWheel.ProcessIAP(args.purchasedProduct.definition.id);
        }
        // These steps run after every branch: save, sound, close the store through Dismiss (which
        // saves again), refresh the currency display, and report the identifier, localized price
        // and currency code.
        GameController.Save();
        SoundManager.PlaySound2D(GameSound.Menu_Coin_ChaChing, 1.0f);
        Dismiss();
        CurrencyUI.Instance().UpdateUI();
        Dictionary<string, object> parameters = new Dictionary<string, object>
		{
			{
				"IAP_ID",
				args.purchasedProduct.definition.id
			}
		};
        AnalyticsManager.CustomEvent("MadeIAPPurchase", parameters);
        FacebookTorrinex.Instance().LogMadePurchase((float)args.purchasedProduct.metadata.localizedPrice, args.purchasedProduct.metadata.isoCurrencyCode);
        // Return a flag indicating wither this product has completely been received, or if the application needs 
        // to be reminded of this purchase at next app launch. Use PurchaseProcessingResult.Pending when still 
        // saving purchased products to the cloud, and when that save is delayed. 
        return PurchaseProcessingResult.Complete;
    }

    /// <summary>
    /// IAPListener implementation
    /// </summary>
    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        // A product purchase attempt did not succeed. Check failureReason for more detail. Consider sharing 
        // this reason with the user to guide their troubleshooting actions.
        Util.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", product.definition.storeSpecificId, failureReason));
    }

#endregion

    #region Todoian helpers

    /// <summary>
    /// Opens an external web page in the system browser.
    /// </summary>
    public void PressedMerchStoreButton()
    {
        Application.OpenURL("https://store.example");
    }

    public void OpenDiamondWindow()
    {
        // Sets the window inactive, the same step the membership branch of ProcessPurchase takes.
        diamondWindow.SetActive(false);
    }

    #endregion

    static Purchaser()
    {
        // The static constructor runs before any Purchaser member is used, so every product
        // identifier is set before Awake, Start or InitializePurchasing read them.
        kProductIDNoAds = "torrinex_dinosroyale_noads1";
        kProductIDGemsPack = "torrinex_dinosroyale_gemspack";
        kProductIDGemsPack2 = "torrinex_dinosroyale_gemspack2";
        kProductIDGemsPack3 = "torrinex_dinosroyale_gemspack3";
        kProductIDGemsPack4 = "torrinex_dinosroyale_gemspack4";
        kProductIDGemsPack5 = "torrinex_dinosroyale_gemspack5";
        kProductIDGemsPack6 = "torrinex_dinosroyale_gemspack6";
        kProductIDLevelPack1 = "torrinex_dinosroyale_levelpack1";
        kProductIDLevelPack2 = "torrinex_dinosroyale_levelpack2";
        kProductIDLevelPack3 = "torrinex_dinosroyale_levelpack3";
        kProductIDLevelPack4 = "torrinex_dinosroyale_levelpack4";
        kProductID_cowgirl = "torrinex_dinosroyale_cowgirl";
        kProductID_cyborg = "torrinex_dinosroyale_cyborg";
        kProductID_gonch = "torrinex_dinosroyale_gonch";
        kProductID_jetjockey = "torrinex_dinosroyale_jetjockey";
        kProductID_kitten = "torrinex_dinosroyale_kitten";
        kProductID_koman = "torrinex_dinosroyale_koman";
        kProductID_vic = "torrinex_dinosroyale_vic";
        kProductID_raggenbone = "torrinex_dinosroyale_raggenbone";
        kProductID_oldman = "torrinex_dinosroyale_oldman";
        kProductID_soldier = "torrinex_dinosroyale_soldier";
        kProductID_francine = "torrinex_dinosroyale_francine";
        kProductID_cowboy = "torrinex_dinosroyale_cowboy";
        kProductID_ritchie = "torrinex_dinosroyale_ritchie";
        kProductID_grimesse = "torrinex_dinosroyale_grimesse";
        kProductID_beastpack = "torrinex_dinosroyale_beastpack";
        kProductID_survivorpack = "torrinex_dinosroyale_survivorpack";
        kProductID_noads_heropack = "torrinex_dinosroyale_noads_heropack";
        kProductID_diamond_membership = "torrinex_dinosroyale_diamond_mem";
        kProductID_diamond_membership_monthly = "torrinex_dinosroyale_diamond_mem_monthly";
        kProductID_diamond_membership_yearly = "torrinex_dinosroyale_diamond_mem_yearly";
    }
}
