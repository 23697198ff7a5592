using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;
using static EN_BUY_KIND;

public class ShopTests : GameTest
{
    PlayerDataManagerScript PData;
    ShopManagerScript Shop;
    AdManager Ad;

    /// <summary>The area screen on this save, its shop opened and drawn.</summary>
    void OpenShop(GameData data)
    {
        Scenes.Managers();
        PData = SingletonMonoBehaviour<PlayerDataManagerScript>.Instance;
        PData.GameData = data;
        Ad = SingletonMonoBehaviour<AdManager>.Instance;
        var area = Scenes.AreaSelect();
        EngineHost.Tick(1f / 60);
        area.ShopButtonOn();
        EngineHost.Tick(1f / 60);
        Shop = GameObject.Find("ShopDialog").GetComponent<ShopManagerScript>();
    }

    BuyScript Buy(EN_BUY_KIND kind) => ((BuyScript[])typeof(ShopManagerScript)
        .GetField("BuySc", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Shop)).First(b => b.BuyKind == kind);

    static GameObject Wait() => GameObject.Find("KakinWait(Clone)");

    static void AssertPopup(string title, string text)
    {
        var pop = Object.FindObjectOfType<PopupScript>();
        Assert.Equal(title, pop.TitleText.text);
        Assert.Equal(text, pop.SetumeiText.text);
    }

    [Fact]
    public void BuyButtonShowsWaitThenTheStoresRefusalAndThePopupButtonClearsTheFlag()
    {
        OpenShop(new GameData());
        Buy(TICKET_M).BuyButtonOn();
        // The wait overlay shows at once. One tick later it is gone, and the error popup shows
        // with KakinDialogFlg set until the popup's button is pressed.
        Assert.NotNull(Wait());
        EngineHost.Tick(1f / 60);

        Assert.Null(Wait());
        AssertPopup("氪金", "支付时发生错误。");
        Assert.True(Ad.KakinDialogFlg);
        Assert.Equal(0, PData.GameData.Ticket);
        Object.FindObjectOfType<PopupScript>().ButtonOn();
        EngineHost.Tick(1f / 60);
        Assert.False(Ad.KakinDialogFlg);
        Assert.Null(Object.FindObjectOfType<PopupScript>());
    }

    [Fact]
    public void EachBuyButtonAsksTheStoreForItsProduct()
    {
        OpenShop(new GameData());
        var p = SingletonMonoBehaviour<Purchaser>.Instance;
        var log = new StringWriter();
        var was = System.Console.Out;
        // The failure is read from the console output. Output is redirected here and put back in
        // finally, so later tests write to the real console.
        System.Console.SetOut(log);
        try
        {
            foreach (var (k, id) in new[] { (TICKET_ONE, p.kProductID_Ticket_ONE), (TICKET_S, p.kProductID_Ticket_S),
                (TICKET_M, p.kProductID_Ticket_M), (TICKET_L, p.kProductID_Ticket_L), (PLAYER_S, p.kProductID_PlayerLvUp_S),
                (PLAYER_L, p.kProductID_PlayerLvUp_L), (DEL_ADS, p.kProductID_DelAds) })
            {
                Buy(k).BuyButtonOn();
                Assert.Contains("Product: '" + id + "', PurchaseFailureReason: PaymentDeclined", log.ToString());
            }
        }
        finally
        {
            System.Console.SetOut(was);
        }
    }

    [Fact]
    public void ButtonsShownByFlagsAndLevelCapAdButtonBelowTheRows()
    {
        OpenShop(new GameData { Ticket = 5 });
        var shown = new[] { TICKET_ONE, TICKET_S, TICKET_M, TICKET_L, PLAYER_S, PLAYER_L, DEL_ADS }
            .Where(k => Buy(k).gameObject.activeSelf);
        // A new save shows TICKET_ONE in place of TICKET_S, and clearing OneTimeKakinFlg swaps the
        // two. Level 100 hides PLAYER_L, and level 110 also hides PLAYER_S.
        Assert.Equal(new[] { TICKET_ONE, TICKET_M, TICKET_L, PLAYER_S, PLAYER_L, DEL_ADS }, shown);
        Assert.Equal("5", GameObject.Find("TicketText").GetComponent<TMPro.TextMeshProUGUI>().text);
        float y5 = Buy(DEL_ADS).transform.localPosition.y;

        PData.GameData.OneTimeKakinFlg = false;
        PData.GameData.PlayerLv = 100;
        PData.GameData.Ticket = 9;
        Shop.ReDrawBuyObj();
        Assert.Equal(new[] { TICKET_S, TICKET_M, TICKET_L, PLAYER_S, DEL_ADS }, shown);
        Assert.Equal("9", GameObject.Find("TicketText").GetComponent<TMPro.TextMeshProUGUI>().text);
        float y4 = Buy(DEL_ADS).transform.localPosition.y;

        PData.GameData.PlayerLv = 110;
        Shop.ReDrawBuyObj();
        Assert.Equal(new[] { TICKET_S, TICKET_M, TICKET_L, DEL_ADS }, shown);
        float y3 = Buy(DEL_ADS).transform.localPosition.y;
        Assert.True(y3 > y4 && y4 > y5);
        // The delete-ads button moves up by the same step for each hidden row, so y3 − y4 equals
        // y4 − y5.
        Assert.Equal(y3 - y4, y4 - y5, 3);

        PData.GameData.KoukokuSakujyoFlg = true;
        Shop.ReDrawBuyObj();
        Assert.Equal(new[] { TICKET_S, TICKET_M, TICKET_L }, shown);
    }

    [Fact]
    public void OfflineShowsOfflinePopupAndStartsNoPurchase()
    {
        OpenShop(new GameData());
        Application.internetReachability = NetworkReachability.NotReachable;
        Buy(TICKET_ONE).BuyButtonOn();

        Assert.Null(Wait());
        // When offline, the offline popup shows without the wait overlay or KakinDialogFlg, so no
        // purchase is started.
        AssertPopup("网络连接异常", "无法连接\n网络。\n请确认网络连接状态。");
        Assert.False(Ad.KakinDialogFlg);
    }

    [Fact]
    public void PaidReceiptIsRefusedByTheCheckAndGrantsNothing()
    {
        OpenShop(new GameData());
        StoreStandIn.Pays = true;
        Buy(TICKET_ONE).BuyButtonOn();
        EngineHost.Tick(1f / 60);

        Assert.Null(Wait());
        AssertPopup("氪金", "处理失败。");
        Assert.Equal(0, PData.GameData.Ticket);
        Assert.True(PData.GameData.OneTimeKakinFlg);
        Assert.False(File.Exists(Path.Combine(Application.persistentDataPath, "GameData.json")));
    }

    [Fact]
    public void LevelGrantStopsAtTheTablesHighestLevel()
    {
        Scenes.Managers();
        PData = SingletonMonoBehaviour<PlayerDataManagerScript>.Instance;
        PData.GameData.PlayerLv = 100;
        // From level 100, a grant of 20 fits and a grant of 21 does not. Adding 100 stops at 120.
        Assert.True(PData.CheckAddPlayerLv(20));
        Assert.False(PData.CheckAddPlayerLv(21));
        PData.AddPlayerLv(100);
        Assert.Equal(120, PData.GameData.PlayerLv);
    }

    [Fact]
    public void RestoreWaitsOnlyOnApplePlatforms()
    {
        OpenShop(new GameData());
        Application.platform = RuntimePlatform.Android;
        Shop.FukugenButtonOn();
        Assert.Null(Wait());

        Application.platform = RuntimePlatform.IPhonePlayer;
        Shop.FukugenButtonOn();
        Assert.NotNull(Wait());
        EngineHost.Tick(1f / 60);
        Assert.Null(Wait());
    }

    [Fact]
    public void BackSavesAndClosesTheShop()
    {
        OpenShop(new GameData { Ticket = 7 });
        Shop.BackButtonOn();

        Assert.Null(GameObject.Find("ShopDialog"));
        var saved = File.ReadAllText(Path.Combine(Application.persistentDataPath, "GameData.json"));
        // Back writes GameData.json under the test's own save folder, holding the 7 tickets.
        Assert.Equal(7, JsonUtility.FromJson<GameData>(saved).Ticket);
    }
}
