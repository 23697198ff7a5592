/*
 * Tests the item screen as the player reaches it. Open sets the save's tickets and item levels,
 * builds the area screen, ticks once and presses the item button. Drawn and Items read the
 * screen's private item list through reflection, so the assertions compare item kind numbers in
 * drawn order. Each buy is checked at once against the ticket count, the stored level and the
 * ticket text.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using Xunit;

/// <summary>
/// The item screen opened from the area screen, with the shipped item data
/// </summary>
public class ItemTests : GameTest
{
    static PlayerDataManagerScript P => SingletonMonoBehaviour<PlayerDataManagerScript>.Instance;

    /// <summary>
    /// Reads a private instance field by name. A wrong name makes GetField return null, and
    /// GetValue then throws.
    /// </summary>
    static T F<T>(object o, string n) => (T)o.GetType().GetField(n, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);

    // spec "kind:lv ...": those levels, every other item at its MaxLv; null: a new game
    static ItemViewScript Open(int ticket, string spec)
    {
        Scenes.Managers();
        var d = P.GameData;
        d.Ticket = ticket;
        if (spec != null)
        {
            // All 57 item kinds start at their MaxLv, so only the listed kinds can be bought. For
            // example, "16:2 10:0" then sets ItemLv[16] to 2 and ItemLv[10] to 0.
            for (int i = 0; i < 57; i++) d.ItemLv[i] = P.ExItemData.param[i].MaxLv;
            foreach (var s in spec.Split(' ').Select(s => s.Split(':'))) d.ItemLv[int.Parse(s[0])] = int.Parse(s[1]);
        }
        var area = Scenes.AreaSelect();
        EngineHost.Tick(0.02f);
        area.ItemButtonOn();
        return GameObject.Find("ItemView").GetComponent<ItemViewScript>();
    }

    static ItemScript[] Items(ItemViewScript v)
    {
        var l = F<List<GameObject>>(v, "ItemObjList");
        Assert.All(l, g => Assert.Same(v.ScrollContentObj.transform, g.transform.parent));
        return l.Select(g => g.GetComponent<ItemScript>()).ToArray();
    }

    static int[] Drawn(ItemViewScript v) => Items(v).Select(s => (int)F<EN_ITEM_KIND>(s, "ItemKind")).ToArray();

    static string Tickets => GameObject.Find("TicketText").GetComponent<TextMeshProUGUI>().text;

    [Fact]
    public void ItemButtonOpensOsusumeThenBuyAndLevelUp()
    {
        var v = Open(100, null);
        Assert.True(F<GameObject>(v.TabScs[0], "SelectObj").activeSelf);
        Assert.Equal(8, Drawn(v).Length);
        Assert.Equal(37, Drawn(v)[0]); // Osusume 20, 65 tickets
        var item = Items(v)[0];
        item.transform.position = new Vector3(3, 4);

        item.BuyButtonOn();
        // The first buy costs 65, leaving 100 − 65 = 35 tickets. The item reaches level 1, and the
        // next level is priced at 20.
        Assert.Equal((35, 1, "35"), (P.GameData.Ticket, P.GameData.ItemLv[37], Tickets));
        Assert.Equal(("Lv.1", "20"), (item.LvText.text, item.CostText.text));
        var buy = GameObject.Find("BuyAnime");
        // The buy animation starts from its first state at the item's position (3, 4). It switches
        // off between 0.45 and 0.55 s.
        Assert.Equal((3f, 4f, "Init"), (buy.transform.position.x, buy.transform.position.y, buy.GetComponent<Animator>().PlayingState));
        EngineHost.Run(0.45f);
        Assert.True(buy.activeSelf);
        EngineHost.Run(0.1f);
        Assert.False(buy.activeSelf);

        item.BuyButtonOn();
        // The second buy, 35 − 20 = 15, is a level-up, so LevelUpAnime shows instead of BuyAnime.
        Assert.Equal((15, 2, "15"), (P.GameData.Ticket, P.GameData.ItemLv[37], Tickets));
        Assert.Equal("Lv.2", item.LvText.text);
        Assert.Null(GameObject.Find("BuyAnime"));
        Assert.Equal(3f, GameObject.Find("LevelUpAnime").transform.position.x);
        EngineHost.Run(0.55f);
        Assert.Null(GameObject.Find("LevelUpAnime"));

        // a second buy within 0.5 s keeps its animation for its own 0.5 s
        P.GameData.Ticket = 1000;
        Items(v)[1].BuyButtonOn();
        EngineHost.Run(0.3f);
        Items(v)[2].BuyButtonOn();
        EngineHost.Run(0.45f);
        // The second animation started at 0.3 s, so 0.45 s later it is still shown, and 0.1 s
        // after that it is gone.
        Assert.NotNull(GameObject.Find("BuyAnime"));
        EngineHost.Run(0.1f);
        Assert.Null(GameObject.Find("BuyAnime"));
    }

    [Fact]
    public void TooFewTicketsChangeNothing()
    {
        var item = Items(Open(30, "37:0"))[0];
        item.BuyButtonOn();
        // With 30 tickets against a cost of 65, the tickets, level and text stay as they were, and
        // no animation appears.
        Assert.Equal((30, 0, "30"), (P.GameData.Ticket, P.GameData.ItemLv[37], Tickets));
        Assert.Equal(("Lv.0", "65"), (item.LvText.text, item.CostText.text));
        Assert.Null(GameObject.Find("BuyAnime"));
    }

    // 50 tickets. Affordable: new 16 (Osusume 13), 10 (11), 0 (1), 25 (16), 1 (8), 15 (6); level-ups 8 (17), 4 (9).
    // Unaffordable: new 37 (20), 2 (15), 18 (7); level-ups 31 (18), 13 (12). 19 has BuyNum -1.
    [Theory]
    // five unaffordable: cap 4 (new before level-up), then unaffordable new before level-up, cut at 8
    [InlineData("16:0 10:0 0:0 8:1 4:1 37:0 2:0 18:0 31:2 13:3 19:0", new[] { 16, 10, 0, 8, 37, 2, 18, 31 })]
    // one unaffordable: cap 4 + 3
    [InlineData("16:0 10:0 0:0 25:0 1:0 15:0 8:1 4:1 37:0", new[] { 25, 16, 10, 1, 15, 0, 8, 37 })]
    public void OsusumeListRules(string spec, int[] expected)
    {
        var v = Open(50, spec);
        Assert.Equal(expected, Drawn(v));
        Assert.False(v.NotOsusumeTextObj.activeSelf);
    }

    [Fact]
    public void EmptyOsusumeShowsMessageAndRarityTabListsItsItems()
    {
        var v = Open(1000, "19:0 5:0"); // BuyNum -1, Osusume 0; the rest maxed
        Assert.Empty(Drawn(v));
        Assert.True(v.NotOsusumeTextObj.activeSelf);
        Assert.False(v.ScrollObj.activeSelf);
        // An empty Osusume list also sets NotOsusumeFlg in the save.
        Assert.True(P.GameData.NotOsusumeFlg);

        v.TabScs[3].TabButtonOn();
        // The fourth tab lists every fifth kind, starting from 2. All of them are at MaxLv, so the
        // first shows MAX.
        Assert.Equal(new[] { 2, 7, 12, 17, 22, 27, 32, 37, 42, 47, 52 }, Drawn(v));
        Assert.Equal("MAX", Items(v)[0].CostText.text);
        Assert.Equal(new[] { false, false, false, true, false, false }, v.TabScs.Select(t => F<GameObject>(t, "SelectObj").activeSelf));
        Assert.True(v.ScrollObj.activeSelf);
        Assert.False(v.NotOsusumeTextObj.activeSelf);
    }

    [Fact]
    public void BackSavesAndClosesAndNextStartLoads()
    {
        var v = Open(77, "16:2 10:0");
        var lv = P.GameData.ItemLv.ToArray();
        v.BackButtonOn();
        Assert.Null(GameObject.Find("ItemView"));

        // A fresh engine and new managers, which must load what Back saved.
        EngineHost.Reset();
        Scenes.Managers();
        Assert.Equal(77, P.GameData.Ticket);
        Assert.Equal(lv, P.GameData.ItemLv);
    }
}
