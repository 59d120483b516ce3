// Job 16: trade posts' stock, price tiers, tax and drift; price knowledge and the price comparer.
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class TradeTests
{
    static List<TradePostTileStruct> Posts(GameSession session)
    {
        return session.currentMap.islands.Select(i => i.GetFirstTileWithType("ixnenex_tradepost") as TradePostTileStruct).Where(p => p != null).ToList();
    }

    static int Base(string key) { return ResourceLoader.activeLoader.GetResource(key).basePriceBronzeCoins; }

    [Fact]
    public void TradePostsSellTheirGoodsByPriceTierRestockOnTheirDayAndDriftMonthly()
    {
        var session = TestScene.Session();
        var posts = Posts(session);
        // The capital sells wood at half price and stocks nothing else.
        var capital = (TradePostTileStruct)session.currentMap.capitalIsland.GetFirstTileWithType("ixnenex_tradepost");
        Assert.Equal("res_wood", capital.tradeableItems[0].key);
        Assert.Equal(Mathf.Round(Base("res_wood") * 0.5f), capital.getPrice("res_wood"));
        Assert.True(capital.tileItems.CountAmount("res_wood") >= 2 + 3);
        Assert.All(capital.tradeableItems.Skip(1), t => Assert.Equal(0, capital.tileItems.CountAmount(t.key)));
        foreach (var post in posts)
        {
            Assert.InRange(post.tradeableItems.Length, 3, 5);
            Assert.Equal(post.tradeableItems.Length, post.tradeableItems.Select(t => t.key).Distinct().Count());
            Assert.InRange(post.incomeTax, 15, 24);
            Assert.All(post.tradeableItems, t => Assert.Equal(Mathf.Round(Base(t.key) * TradePostTileStruct.POSSIBLE_PRICE_RATIOS[t.priceIndex]), post.getPrice(t.key)));
        }
        Assert.Equal(-1, capital.getPrice("res_scrap"));

        // Sold out, a town's post restocks on its own weekday.
        var town = posts.First(p => p != capital);
        foreach (var t in town.tradeableItems)
            town.tileItems.RemoveItem(t.key, 999);
        session.currentMap.ConnectToTimeEvents();
        session.timer.Advance(0.5f + 10 * (town.refreshDay == 0 ? 5 : town.refreshDay) - 10);
        Assert.Equal(0, town.tileItems.CountAmount(town.tradeableItems[0].key));
        session.timer.Advance(10);
        Assert.All(town.tradeableItems, t => Assert.True(town.tileItems.CountAmount(t.key) >= 2));
        Assert.InRange(town.moneyleft, 450, 550);

        // A month on, each price moved at most one tier from where the post started.
        var before = posts.Where(p => p != capital).SelectMany(p => p.tradeableItems).Select(t => t.priceIndex).ToList();
        session.timer.Advance(10 * 20);
        var after = posts.Where(p => p != capital).SelectMany(p => p.tradeableItems).Select(t => t.priceIndex).ToList();
        Assert.All(before.Zip(after, (b, a) => a - b), d => Assert.InRange(d, -1, 1));
        Assert.NotEqual(before, after);
    }

    [Fact]
    public void ThePriceComparerListsVisitedTownsByKnownPriceSortsThemAndARowClickSailsThere()
    {
        var session = TestScene.Session();
        var posts = Posts(session).Take(3).ToList();
        // The trade posts the player has traded at.
        foreach (var post in posts)
            session.priceDiscovery.Discover(post);
        // On the world map, the bottom bar's price button opens the table.
        var controls = TestScene.Navigation();
        var comparer = controls.priceComparer;
        var map = controls.mapWindow;
        controls.bottomActionMenu.priceTableButton.onClick.Invoke();
        EngineHost.RunFrames(30);

        var rows = comparer.overlay.Cast<Transform>().Where(t => t.name.StartsWith("Row(")).ToList();
        Assert.Equal(posts.Count, rows.Count);
        var goods = session.priceDiscovery.discoveredPrices.Keys.ToList();
        for (int i = 0; i < rows.Count; i++)
        {
            var island = session.currentMap.islands[posts[i].islandId];
            Assert.Equal(island.name, rows[i].GetComponentInChildren<TextMeshProUGUI>().text);
            int distance = Mathf.RoundToInt(Vector2.Distance(session.getPlayerShip().mapPosition, island.mapPos));
            Assert.Equal(distance / 4 + " km", rows[i].GetComponentsInChildren<TextMeshProUGUI>()[1].text);
            // Each good's cell shows the tier as far as the player knows it, or that it is not sold.
            var cells = rows[i].GetComponentsInChildren<Image>().Where(c => c.name.StartsWith("Price")).Select(c => c.sprite.name);
            Assert.Equal(goods.Select(g => posts[i].GetPriceIndex(g) < 0 ? "not_sold" : "price" + session.priceDiscovery.GetPerceivedPriceIndex(g, posts[i].GetPriceIndex(g))), cells);
        }

        // Nearest first, then the dearest first for a good.
        System.Func<System.Func<int, float>, List<float>> inRowOrder = value => rows.OrderByDescending(r => ((RectTransform)r).anchoredPosition.y).Select(r => value(rows.IndexOf(r))).ToList();
        comparer.sortByDistanceButton.onClick.Invoke();
        var distances = inRowOrder(i => Vector2.Distance(session.getPlayerShip().mapPosition, session.currentMap.islands[posts[i].islandId].mapPos));
        Assert.Equal(distances.OrderBy(d => d), distances);
        comparer.sortButtons[1].onClick.Invoke();
        var prices = inRowOrder(i => posts[i].GetPriceIndex(goods[0]));
        Assert.Equal(prices.OrderByDescending(p => p), prices);

        // A town's name sets the ship's course to its island (with fuel in the tank: a new ship
        // has none) once the table has closed, and the ship sails.
        session.getPlayerShip().AddFuel(10);
        var ship = map.shipImage.rectTransform;
        var target = (RectTransform)map.islands[posts[2].islandId].transform;
        rows[2].GetComponentInChildren<Button>().onClick.Invoke();
        EngineHost.RunFrames(30);
        Assert.False(comparer.gameObject.activeSelf);
        Assert.Equal(target.anchoredPosition + new Vector2(target.sizeDelta.x, 0), map.playerPathRenderer.points[1]);
        float away = Vector2.Distance(ship.anchoredPosition, map.playerPathRenderer.points[1]);
        EngineHost.RunFrames(30);
        Assert.True(Vector2.Distance(ship.anchoredPosition, map.playerPathRenderer.points[1]) < away);
        Assert.Null(EngineHost.LastException);
    }

    [Fact]
    public void GuildTicketsCutATradePostsTaxTwiceByFifteenPercent()
    {
        var session = TestScene.Session();
        var post = (TradePostTileStruct)session.currentMap.capitalIsland.GetFirstTileWithType("ixnenex_tradepost");
        TestScene.Visit(session.currentMap.capitalIsland);
        TestScene.Open("ixnenex_tradepost");
        var menu = BuildingInteractionMenu.activeMenu;
        var modal = ModalMenu.currentMenu;

        // Pointing at the cut shows its price in guild tickets against the none held.
        TestScene.Rows<BuildingOptionUI>(menu).First(o => o.caption.text == "reduce_trade_post_tax").OnSelect();
        Assert.Equal("3/0", Object.FindObjectOfType<ResourceCostHint>().container.GetComponentInChildren<TextMeshProUGUI>().text);

        // Without tickets the confirmed cut is refused.
        TestScene.Choose("reduce_trade_post_tax");
        Assert.Equal("confirm_reduce_tax_rate", modal.message.text);
        modal.PressLeft();
        EngineHost.RunFrames(30);
        Assert.Equal(0, post.discountLevel);
        Assert.Equal("cant_afford_trade_post_upgrade", ToastPanel.activeToastPanel.toastText.text);

        // 3 tickets buy the first cut, 6 the second; then it is no longer offered.
        session.resources.ChangeResourceBy(ResourceHolder.RESOURCE_TYPE.GUILD_TICKET, 10);
        for (int level = 1; level <= 2; level++)
        {
            TestScene.Open("ixnenex_tradepost");
            TestScene.Choose("reduce_trade_post_tax");
            modal.PressLeft();
            EngineHost.RunFrames(30);
            Assert.Equal(level, post.discountLevel);
        }
        Assert.Equal(1, session.resources.GetValue(ResourceHolder.RESOURCE_TYPE.GUILD_TICKET));
        Assert.Equal(post.incomeTax / 100f * (1 - 0.30f), post.getTaxRatio(session), 5);
        TestScene.Open("ixnenex_tradepost");
        Assert.DoesNotContain("reduce_trade_post_tax", TestScene.Rows<BuildingOptionUI>(menu).Select(o => o.caption.text));
        Assert.Null(EngineHost.LastException);
    }

    [Fact]
    public void SeenPriceTiersReadAsTheDearestUntilAllFiveAreKnownAndStablePricesNeverDrift()
    {
        var session = TestScene.Session(stablePrices: true);
        var posts = Posts(session);
        var pd = session.priceDiscovery;
        posts[0].tradeableItems[0] = new TradePostTileStruct.ItemSaleRecord { key = "res_medicine", priceIndex = 3 };
        posts[1].tradeableItems[0] = new TradePostTileStruct.ItemSaleRecord { key = "res_medicine", priceIndex = 1 };
        // Medicine (which no post sells) at two posts. Unseen it reads as the middle tier; the only
        // tier seen reads as the dearest, two seen as the top two.
        Assert.Equal(2, pd.GetPerceivedPriceIndex("res_medicine", 3));
        Assert.True(pd.Discover(posts[0]));
        Assert.False(pd.Discover(posts[0]));
        Assert.Equal(4, pd.GetPerceivedPriceIndex("res_medicine", 3));
        pd.Discover(posts[1]);
        Assert.Equal(new[] { 3, 4 }, new[] { pd.GetPerceivedPriceIndex("res_medicine", 1), pd.GetPerceivedPriceIndex("res_medicine", 3) });

        var before = posts.SelectMany(p => p.tradeableItems).Select(t => t.priceIndex).ToList();
        session.currentMap.ConnectToTimeEvents();
        session.timer.Advance(10 * 20.5f);
        Assert.Equal(before, posts.SelectMany(p => p.tradeableItems).Select(t => t.priceIndex));
    }
}
