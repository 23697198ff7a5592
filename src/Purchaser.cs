/*
 * Wraps Unity IAP in one persistent instance that registers six consumable products and one
 * non-consumable, starts purchases and restores, and grants what was bought. PurchaserInit starts
 * store initialization. BuyProductID and RestorePurchases can reach the store only after
 * OnInitialized has stored the controller. A buy opens a wait dialog; the store answers through
 * ProcessPurchase or OnPurchaseFailed, and both close that dialog and set the ad manager's
 * KakinDialogFlg. The popups opened by OnPurchaseFailed and SavePlayData clear that flag through
 * KakinDialogCallBack. Popups are parented to a canvas found by name and cached in
 * ParentCanvasObj.
 */
using System;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;

//  実装KAKIN処理
public class Purchaser : SingletonMonoBehaviour<Purchaser>, IStoreListener
{
    //  ストア参照用
    private IStoreController m_StoreController;
    /// <summary>
    /// Both store references are assigned together in OnInitialized and stay null until then;
    /// IsInitialized requires both.
    /// </summary>
    private IExtensionProvider m_StoreExtensionProvider;

    /// <summary>
    /// Found by name on first use and then reused. GameObject.Find returns only active objects, so
    /// the canvas must be active in the scene at that moment.
    /// </summary>
    GameObject ParentCanvasObj;                             //  ダイアログの親キャンバス
    public GameObject PreKakinOKObj;                                 //  課金OKダイアログのPrefabオブジェクト
    public GameObject PreKakinWaitObj;                                 //  課金待ちダイアログのPrefabオブジェクト
    /// <summary>
    /// Reference to the open wait dialog, so the purchase callbacks can destroy it.
    /// </summary>
    GameObject KakinWaitObj;                                 //  課金待ちダイアログのオブジェクト
    PlayerDataManagerScript PDataMSc;

    /// <summary>
    /// Seven display prices that OnInitialized overwrites by position with the store's localized
    /// strings.
    /// </summary>
    [HideInInspector] public string[] KakakuText;      //  各意匠付きの価格表示
    /// <summary>
    /// True only after a successful initialization callback.
    /// </summary>
    [HideInInspector] public bool KakinInitOKFlg;      //  課金システムの読み込み完了フラグ

    /// <summary>
    /// Store identifiers compared by ordinal match in ProcessPurchase; each must equal the ID set
    /// up in the store.
    /// </summary>
    public  string kProductID_DelAds = "del_ads.com.raltedex.mproject";
    public string kProductID_PlayerLvUp_S = "lvup_player_s.com.elvirix.mproject";
    public string kProductID_PlayerLvUp_L = "lvup_player_l.com.elvirix.mproject";
    public string kProductID_Ticket_S = "ticket_s.com.raltedex.mproject";
    public string kProductID_Ticket_M = "ticket_m.com.raltedex.mproject";
    public string kProductID_Ticket_L = "ticket_l.com.raltedex.mproject";
    public string kProductID_Ticket_ONE = "ticket_one.com.raltedex.mproject";

    void Awake()
    {
        // A second copy destroys its own GameObject, so only the singleton instance listens to the
        // store.
        if (this != SingletonMonoBehaviour<Purchaser>.Instance)
        {
            Destroy(this.gameObject);
            return;
        }

        // Keeps this GameObject across scene loads, so the store listener and its state survive
        // scene changes.
        DontDestroyOnLoad(this);

        PDataMSc = SingletonMonoBehaviour<PlayerDataManagerScript>.Instance;

        // Fallback texts shown until OnInitialized replaces them with store prices.
        KakakuText = new string[7] {
             "120日元",
             "480日元",
             "960日元",
             "3000日元",
            "120日元",
            "480日元",
            "360日元"
        };

        KakinInitOKFlg = false;
    }

    /// <summary>
    /// 課金処理のインスタンスを生成
    /// ※SetupからInitへ変更
    /// </summary>
    public void PurchaserInit()
    {
        // Initialization is skipped once a controller exists; InitializePurchasing makes the same
        // check through IsInitialized.
        if (m_StoreController == null)
        {
            InitializePurchasing();
        }
    }


    /// <summary>
    /// 初期化
    /// </summary>
    public void InitializePurchasing()
    {
        if (IsInitialized())
        {
            return;
        }

        // The builder starts from the standard purchasing module, and the products below are
        // registered on it before initialization.
        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

        // コンシューマブル製品の追加
        builder.Configure<IGooglePlayConfiguration>().SetPublicKey("YOUR_GOOGLE_PLAY_PUBLIC_KEY");

        builder.AddProduct(kProductID_Ticket_ONE, ProductType.Consumable);      // チケット(初回)
        builder.AddProduct(kProductID_Ticket_S, ProductType.Consumable);        // チケット(小)
        builder.AddProduct(kProductID_Ticket_M, ProductType.Consumable);        // チケット(中)
        builder.AddProduct(kProductID_Ticket_L, ProductType.Consumable);        // チケット(大)
        builder.AddProduct(kProductID_PlayerLvUp_S, ProductType.Consumable);    // レベル上昇(小)
        builder.AddProduct(kProductID_PlayerLvUp_L, ProductType.Consumable);    // レベル上昇(大)

        // 広告削除
        builder.AddProduct(kProductID_DelAds, ProductType.NonConsumable);

        // Initialization is asynchronous: the result arrives later in OnInitialized or
        // OnInitializeFailed, not when this call returns.
        UnityPurchasing.Initialize(this, builder);
    }



    //  ---------------------- 課金系の命令　--------------------------------------
    private bool IsInitialized()
    {
        return m_StoreController != null && m_StoreExtensionProvider != null;
    }


    // 職レベルの上昇小
    public void Buy_PlayerLv_S_Consumable()
    {
        // コンシューマブル製品を購入
        BuyProductID(kProductID_PlayerLvUp_S);
    }

    // 職レベルの上昇大
    public void Buy_PlayerLv_L_Consumable()
    {
        // コンシューマブル製品を購入
        BuyProductID(kProductID_PlayerLvUp_L);
    }
    // チケット回復（小）商品を購入
    public void Buy_Ticket_S_Consumable()
    {
        // コンシューマブル製品を購入
        BuyProductID(kProductID_Ticket_S);
    }

    // チケット回復（中）商品を購入
    public void Buy_Ticket_M_Consumable()
    {
        // コンシューマブル製品を購入
        BuyProductID(kProductID_Ticket_M);
    }

    // チケット回復（大）商品を購入
    public void Buy_Ticket_L_Consumable()
    {
        // コンシューマブル製品を購入
        BuyProductID(kProductID_Ticket_L);
    }
    // チケット回復（初回）商品を購入
    public void Buy_Ticket_ONE_Consumable()
    {
        // コンシューマブル製品を購入
        BuyProductID(kProductID_Ticket_ONE);
    }

    // 広告削除
    public void Buy_DelAds_Consumable()
    {
        // コンシューマブル製品を購入
        BuyProductID(kProductID_DelAds);
    }

    void BuyProductID(string productId)
    {
        Debug.Log("BuyProductID productId = " + productId);

        // The canvas is looked up lazily because this object outlives scenes, so each scene must
        // provide an active object named DialogCanvas.
        if (ParentCanvasObj == null)
        {
            ParentCanvasObj = GameObject.Find("DialogCanvas");
        }

        // An offline request stops here with a popup and never reaches the store, so no wait
        // dialog is opened.
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            PopupScript PopSc = Instantiate(PreKakinOKObj, ParentCanvasObj.transform).GetComponent<PopupScript>();
            PopSc.SetSetumei("无法连接\n网络。\n请确认网络连接状态。", 34);
            PopSc.SetTitle("网络连接异常");
            return;
        }

        // 初期化されていなければ処理を行わないようにします
        if (IsInitialized())
        {
            // An unknown ID or a product the store marks unavailable is only logged. In those
            // cases, and when the store is not initialized, the player sees no dialog.
            Product product = m_StoreController.products.WithID(productId);
            // withIDで見つからなければ処理を行わないようにします
            if (product != null && product.availableToPurchase)
            {
                // The wait dialog opens before InitiatePurchase so it is up during the store flow;
                // ProcessPurchase or OnPurchaseFailed closes it.
                ViewKakinWaitDialog();
                m_StoreController.InitiatePurchase(product);
            }
            else
            {
                Debug.Log("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
            }
        }
        else
        {
            Debug.Log("BuyProductID FAIL. Not initialized.");
        }
    }

    // 購入を復元
    public void RestorePurchases()
    {
        if (ParentCanvasObj == null)
        {
            ParentCanvasObj = GameObject.Find("DialogCanvas");
        }

        // Same offline check as BuyProductID: a popup is shown and the store is never contacted.
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            PopupScript PopSc = Instantiate(PreKakinOKObj, ParentCanvasObj.transform).GetComponent<PopupScript>();
            PopSc.SetSetumei("无法连接\n网络。\n请确认网络连接状态。", 34);
            PopSc.SetTitle("网络连接异常");
            return;
        }

        // 初期化されていなければ処理を行わないようにします
        if (!IsInitialized())
        {
            Debug.Log("RestorePurchases FAIL. Not initialized.");
            return;
        }

        // AppleかApple以外かを判断し、Apple向けのみで対応します
        if (Application.platform == RuntimePlatform.IPhonePlayer ||
            Application.platform == RuntimePlatform.OSXPlayer)
        {
            // Restore runs only on iOS and macOS players. Restored transactions come back through
            // ProcessPurchase, and this callback only reports completion and closes the wait
            // dialog.
            Debug.Log("RestorePurchases started ...");
            ViewKakinWaitDialog();

            //  取引の記録を復元します
            var apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();
            apple.RestoreTransactions((result) =>
            {
                Debug.Log("RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");

                DestroyKakinWaitDialog();
            });
        }
        else
        {
            // Other platforms log and return without opening any dialog.
            Debug.Log("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
        }
    }

    //  ---------------------- 課金系のコールバック　--------------------------------------

    // IAPの初期化が行われたときの処理
    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        // Assigning both references makes IsInitialized true, which enables buys and restores.
        m_StoreController = controller;
        m_StoreExtensionProvider = extensions;

        // Prices are copied by position in products.all, so KakakuText index i shows the price of
        // the i-th product in that collection; seven products are registered and KakakuText has
        // seven slots.
        for (int i = 0; i < controller.products.all.Length; i++)
        {
            KakakuText[i] = controller.products.all[i].metadata.localizedPriceString;
        }
        KakinInitOKFlg = true;
    }


    // IAPの初期化が失敗したときの処理
    public void OnInitializeFailed(InitializationFailureReason error)
    {
        // On failure the controller stays null, so later buys and restores only log; calling
        // PurchaserInit again starts a new attempt.
        Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);
        KakinInitOKFlg = false;
    }


    // 消耗品の購入時の処理
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        // レシート検証で正規のレシートが送られてきたか否かのフラグ名
        bool validPurchasing = true;

        // レシート検証に必要なオブジェクトを生成する処理
        var validator = new CrossPlatformValidator(GooglePlayTangle.Data(),
            AppleTangle.Data(), Application.identifier);

        // Validate throws IAPSecurityException for a receipt that fails the check. Only that
        // exception type is caught here, and it leads to the failure popup with no content
        // granted.
        try
        {
            // 支払いが正規のものか検証する処理、正規のものでなければExceptionが発生して不正の流れに飛ぶ
            var result = validator.Validate(args.purchasedProduct.receipt);

            // レシートに含まれているトランザクションの数だけログを吐く
            Debug.Log("Receipt is valid. Contents:");
            // Logs the ID, date and transaction ID of each purchase the receipt contains.
            foreach (IPurchaseReceipt productReceipt in result)
            {
                Debug.Log(productReceipt.productID);
                Debug.Log(productReceipt.purchaseDate);
                Debug.Log(productReceipt.transactionID);
            }
        }
        catch (IAPSecurityException)
        {
            Debug.Log("Invalid receipt, not unlocking content");
            validPurchasing = false;

            // Same lazy canvas lookup as BuyProductID; this popup reports the failure without
            // changing player data.
            if (ParentCanvasObj == null)
            {
                ParentCanvasObj = GameObject.Find("DialogCanvas");
            }

            PopupScript PopSc = Instantiate(PreKakinOKObj, ParentCanvasObj.transform).GetComponent<PopupScript>();
            PopSc.SetSetumei("处理失败。", 34);
            PopSc.SetTitle("氪金");
        }

        // レシート検証で正規のレシートだと判断された場合は以下のifの中が実行される
        if (validPurchasing)
        {
            // kProductID_PlayerLvUp_S 定数として指定したproductIdとPurchaseEventArgsクラスの引数から
            // 受け取ったproductIdが同じかどうかを比較する処理
            if (string.Equals(args.purchasedProduct.definition.id, kProductID_PlayerLvUp_S, StringComparison.Ordinal))
            {
                // Each branch matches the product ID exactly and grants the literal amount written
                // here; SavePlayData then saves and shows the matching message.
                PlayerLvUp(20);
                SavePlayData("杰克的LV提升了 20 。 ", true);
            }
            else if (string.Equals(args.purchasedProduct.definition.id, kProductID_PlayerLvUp_L, StringComparison.Ordinal))
            {
                PlayerLvUp(100);
                SavePlayData("杰克的LV提升了 100 。", true);
            }
            else if (string.Equals(args.purchasedProduct.definition.id, kProductID_Ticket_S, StringComparison.Ordinal))
            {
                TicketUp(240);
                SavePlayData("强化魔石 240 个\n到手了。", true);
            }
            else if (string.Equals(args.purchasedProduct.definition.id, kProductID_Ticket_M, StringComparison.Ordinal))
            {
                TicketUp(600);
                SavePlayData("强化魔石 600 个\n到手了。", true);
            }
            else if (string.Equals(args.purchasedProduct.definition.id, kProductID_Ticket_L, StringComparison.Ordinal))
            {
                TicketUp(3000);
                SavePlayData("强化魔石 3000 个\n到手了。", true);
            }
            else if (string.Equals(args.purchasedProduct.definition.id, kProductID_Ticket_ONE, StringComparison.Ordinal))
            {
                TicketUp(240);
                // Clearing OneTimeKakinFlg makes ShopManagerScript.ReDrawBuyObj show the regular
                // ticket button instead of the first-time one on its next redraw.
                PDataMSc.GameData.OneTimeKakinFlg = false;
                SavePlayData("强化魔石 240 个\n到手了。", true);
            }
            else if (string.Equals(args.purchasedProduct.definition.id, kProductID_DelAds, StringComparison.Ordinal))
            {
                if (PDataMSc == null)
                {
                    PDataMSc = SingletonMonoBehaviour<PlayerDataManagerScript>.Instance;
                }

                // Ad removal sets a lasting flag, destroys the banner and saves with dialog_flg
                // false, so no popup appears.
                PDataMSc.GameData.KoukokuSakujyoFlg = true;

                SingletonMonoBehaviour<AdManager>.Instance.DestroyBanner();
                SavePlayData(string.Empty, false);
            }
            else
            {
                // An unrecognized ID grants nothing but still reaches the shared tail below and
                // returns Complete.
                Debug.Log(string.Format("ProcessPurchase: FAIL. Unrecognized product: '{0}'", args.purchasedProduct.definition.id));
            }
        }

        // Runs for valid, invalid and unrecognized receipts alike: hides the custom banner and
        // marks a purchase dialog as showing.
        SingletonMonoBehaviour<AdManager>.Instance.HideCustomBanner();
        SingletonMonoBehaviour<AdManager>.Instance.KakinDialogFlg = true;

        DestroyKakinWaitDialog();
        // Complete tells Unity IAP the transaction is finished so it is not delivered again; it is
        // returned even when validation failed.
        return PurchaseProcessingResult.Complete;
    }


    // 購入失敗時の処理
    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
       Debug.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", product.definition.storeSpecificId, failureReason));

        // The wait dialog is closed whatever the failure reason.
        DestroyKakinWaitDialog();

        string PopSt;
        // The listed failure reasons are checked first. The network check applies only when the
        // reason matches none of them, and any other case gets a generic message.
        if (failureReason == PurchaseFailureReason.PurchasingUnavailable)
        {
            PopSt = "购买功能无法使用。\n请确认功能是否被限制。";
        }
        else if (failureReason == PurchaseFailureReason.ExistingPurchasePending)
        {
            PopSt = "您提交了新的订单，但该商品已在购买处理中。";
        }
        else if (failureReason == PurchaseFailureReason.ProductUnavailable)
        {
            PopSt = "没有可购买的商品。";
        }
        else if (failureReason == PurchaseFailureReason.SignatureInvalid)
        {
            PopSt = "氪金收据的签名认证失败。";
        }
        else if (failureReason == PurchaseFailureReason.UserCancelled)
        {
            PopSt = "购买\n已取消。";
        }
        else if (failureReason == PurchaseFailureReason.PaymentDeclined)
        {
            PopSt = "支付时发生错误。";
        }
        else if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            PopSt = "无法连接网络。\n请确认网络连接状态。";
        }
        else
        {
            PopSt = "发生了问题。\n购买已中止。";
        }

        SingletonMonoBehaviour<AdManager>.Instance.HideCustomBanner();
        SingletonMonoBehaviour<AdManager>.Instance.KakinDialogFlg = true;

        //  エラー情報を表示
        if (ParentCanvasObj == null)
        {
            ParentCanvasObj = GameObject.Find("DialogCanvas");
        }

        PopupScript PopSc = Instantiate(PreKakinOKObj, ParentCanvasObj.transform).GetComponent<PopupScript>();
        PopSc.SetSetumei(PopSt, 34);
        PopSc.SetTitle("氪金");
        // The popup's button calls KakinDialogCallBack, which clears KakinDialogFlg.
        PopSc.SetButtonCallBack(KakinDialogCallBack);
    }

    /// <summary>
    /// Saves player data, refreshes whichever screen is open and, when dialog_flg is true, shows
    /// pop_st in a purchase popup.
    /// </summary>
    void SavePlayData(string pop_st, bool dialog_flg = true)
    {
        //  プレイヤーデータのセーブ
        if (PDataMSc == null)
        {
            PDataMSc = SingletonMonoBehaviour<PlayerDataManagerScript>.Instance;
        }

        PDataMSc.SaveData();

        ShopManagerScript ShopMSc;
        // GameObject.Find sees only active objects. An open shop redraws its buy buttons;
        // otherwise an active AreaSelectManager redraws its ticket count; with neither, only the
        // save happens.
        GameObject ShopDialogObj = GameObject.Find("ShopDialog");
        if (ShopDialogObj != null)
        {
            ShopMSc = ShopDialogObj.GetComponent<ShopManagerScript>();
            if (ShopMSc != null)
            {
                //  処理の再描画
                ShopMSc.ReDrawBuyObj();
            }
        }
        else
        {
            GameObject AreaObj = GameObject.Find("AreaSelectManager");
            if (AreaObj != null)
            {
                //  チケット残数の再描画
                AreaObj.GetComponent<AreaSelectManagerScript>().DrawTicket();
            }
        }

        //  プレイヤーへ購入したことを知らせておく
        if (dialog_flg)
        {
            if (ParentCanvasObj == null)
            {
                ParentCanvasObj = GameObject.Find("DialogCanvas");
            }


            PopupScript PopSc = Instantiate(PreKakinOKObj, ParentCanvasObj.transform).GetComponent<PopupScript>();
            PopSc.SetSetumei(pop_st, 34);
            PopSc.SetTitle("氪金");
            // Moving the popup to last sibling makes it draw above the other canvas children,
            // including a wait dialog that is not destroyed yet.
            PopSc.gameObject.transform.SetAsLastSibling();


            //  広告非表示にするためのコードを入れている
            PopSc.SetButtonCallBack(KakinDialogCallBack);

            SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(EN_SE_SYSTEM.SE_PIRON, false);
        }
        else
        {
            // When no popup is shown, the open shop's buttons are redrawn a second time;
            // ReDrawBuyObj hides the ad removal button once KoukokuSakujyoFlg is set.
            if (ShopDialogObj != null)
            {
                ShopMSc = ShopDialogObj.GetComponent<ShopManagerScript>();
                if (ShopMSc != null)
                {
                    //  処理の再描画
                    ShopMSc.ReDrawBuyObj();
                }
            }
        }
    }


    /// <summary>
    /// ポップアップのボタンが押されたときに、課金ダイアログ表示中フラグを解除する。
    /// </summary>
    public void KakinDialogCallBack(int kind)
    {
        // The button kind is ignored, so any press clears the flag.
        SingletonMonoBehaviour<AdManager>.Instance.KakinDialogFlg = false;
    }

    private void PlayerLvUp(int lvnum)
    {
        // The level gain is handed to the player data manager; SavePlayData saves it afterwards.
        PDataMSc.AddPlayerLv(lvnum);
    }

    private void AnimaLvUp(int lvnum)
    {
    }

    private void TicketUp(int num)
    {
        // The ticket gain is handed to the player data manager; SavePlayData saves it afterwards.
        PDataMSc.SetChTicket(num, false);
    }


    private void ViewKakinWaitDialog()
    {
        Debug.Log("ViewKakinWaitDialog");
        if (ParentCanvasObj == null)
        {
            ParentCanvasObj = GameObject.Find("DialogCanvas");
        }

        // The reference is kept so DestroyKakinWaitDialog can close this dialog when the store
        // answers.
        KakinWaitObj = Instantiate(PreKakinWaitObj, ParentCanvasObj.transform);
        // Marks a purchase dialog as showing and hides the custom banner while the store flow
        // runs.
        SingletonMonoBehaviour<AdManager>.Instance.KakinDialogFlg = true;
        SingletonMonoBehaviour<AdManager>.Instance.HideCustomBanner();
    }


    private void DestroyKakinWaitDialog()
    {
        // Does nothing when no wait dialog was opened, as after an offline or failed-lookup
        // request.
        if (KakinWaitObj != null)
        {
            Destroy(KakinWaitObj);
        }
    }
}
