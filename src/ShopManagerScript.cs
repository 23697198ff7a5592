/*
 * Drives the shop screen. ReDrawBuyObj runs on Start, and again whenever Purchaser.SavePlayData
 * finds an active ShopDialog; it shows or hides the buy buttons from player data and refreshes the
 * ticket display. Button presses are passed to the Purchaser singleton, which does the store work
 * asynchronously.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShopManagerScript : MonoBehaviour
{
    [SerializeField] GameObject ManagerObj;
    [SerializeField] BuyScript[] BuySc;
    Purchaser       Purch;
    PlayerDataManagerScript PDataMSc;

    void Awake()
    {
        // Both singletons are cached in Awake so that the first redraw in Start can read player
        // data.
        Purch = SingletonMonoBehaviour<Purchaser>.Instance;
        PDataMSc = SingletonMonoBehaviour<PlayerDataManagerScript>.Instance;
    }

    void Start()
    {
        ReDrawBuyObj();
    }


    /// <summary>
    /// 購入ボタンの再描画
    /// </summary>
    public void ReDrawBuyObj()
    {
        int YajirushiNum = 0;
        //  初回回復フラグをチェック
        if (PDataMSc.GameData.OneTimeKakinFlg)
        {
            //  初回回復表示
            BuySc[0].gameObject.SetActive(true);
            //  ８０００魔石回復表示
            BuySc[1].gameObject.SetActive(false);
        }
        else
        {
            //  ８０００魔石回復表示
            BuySc[1].gameObject.SetActive(true);
            //  初回回復表示
            BuySc[0].gameObject.SetActive(false);
        }
        // YajirushiNum counts the rows before the ad removal button: 3 fixed rows plus one for
        // each allowed level-up. Example: allowing 20 but not 100 gives 4, and allowing both gives
        // 5.
        YajirushiNum = 3;

        //  座長回復のチェック
        if (!PDataMSc.CheckAddPlayerLv(20))
        {
            // If a 20-level gain is not allowed, the 100-level button is hidden too without being
            // checked; this method only ever hides buttons 4 and 5, never shows them.
            BuySc[4].gameObject.SetActive(false);
            BuySc[5].gameObject.SetActive(false);
        }
        else
        {
            YajirushiNum++;     //  矢印分を加算

            if (!PDataMSc.CheckAddPlayerLv(100))
            {
                BuySc[5].gameObject.SetActive(false);
            }
            else
            {
                YajirushiNum++; //  矢印分を加算
            }
        }

        if (!PDataMSc.GameData.KoukokuSakujyoFlg)
        {
            BuySc[6].gameObject.SetActive(true);
            // The ad removal button is placed after the visible rows using that count.
            BuySc[6].SetPosition(YajirushiNum);
        }
        else
        {
            BuySc[6].gameObject.SetActive(false);
        }

        DrawTicketNum();
    }


    /// <summary>
    /// ?w?????s
    /// </summary>
    public void BuyButtonOn(EN_BUY_KIND kakin_kind)
    {
        // Kinds not listed do nothing; the result arrives later through Purchaser's callbacks.
        if (kakin_kind == EN_BUY_KIND.TICKET_S)
        {
            Purch.Buy_Ticket_S_Consumable();
        }
        else if (kakin_kind == EN_BUY_KIND.TICKET_M)
        {
            Purch.Buy_Ticket_M_Consumable();
        }
        else if (kakin_kind == EN_BUY_KIND.TICKET_L)
        {
            Purch.Buy_Ticket_L_Consumable();
        }
        else if (kakin_kind == EN_BUY_KIND.TICKET_ONE)
        {
            Purch.Buy_Ticket_ONE_Consumable();
        }
        else if (kakin_kind == EN_BUY_KIND.PLAYER_S)
        {
            Purch.Buy_PlayerLv_S_Consumable();
        }
        else if (kakin_kind == EN_BUY_KIND.PLAYER_L)
        {
            Purch.Buy_PlayerLv_L_Consumable();
        }
        else if (kakin_kind == EN_BUY_KIND.DEL_ADS)
        {
            Purch.Buy_DelAds_Consumable();
        }
    }


    /// <summary>
    /// ?w??????
    /// </summary>
    public void FukugenButtonOn()
    {
        //  ?y?v?x?z??
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(EN_SE_SYSTEM.SE_PIKO_OK, false);

        // Purchaser checks connectivity first and restores only on iOS and macOS players.
        Purch.RestorePurchases();

    }


    /// <summary>
    /// ?`?P?b?g???\??
    /// </summary>
    public void DrawTicketNum()
    {
        // ManagerObj must have a DrawTicket receiver, or SendMessage logs an error.
        ManagerObj.SendMessage("DrawTicket");
    }

    /// <summary>
    /// ?߂?
    /// </summary>
    public void BackButtonOn()
    {
        //  ?y?v?x?z??
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(EN_SE_SYSTEM.SE_PIKO_OK, false);

        // Saves before asking the manager to close the shop.
        PDataMSc.SaveData();
        ManagerObj.SendMessage("ShopBackButtonOn");
    }

}
