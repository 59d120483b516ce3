// Job 18: the bank: invest, daily interest, withdraw, repay a debt; the bailout is in DayTests.
using UnityEngine;
using Xunit;

public class BankTests
{
    [Fact]
    public void HalfTheGoldInvestedEarnsAFifthOfTheRateADayAndIsWithdrawnInFull()
    {
        var session = TestScene.Session();
        var island = session.currentMap.getIslandsWithBuilding("ixnenex_bank")[0];
        var bank = (BankTileStruct)island.GetFirstTileWithType("ixnenex_bank");
        session.resources.ChangeMoneyBy(1001 - TestScene.Gold());
        TestScene.Visit(island);
        TestScene.Open("ixnenex_bank");
        TestScene.Choose("invest_fifty_percent");
        Assert.Equal(501, TestScene.Gold());
        Assert.Equal(500, bank.investment);

        // A day at sea: interest at a fifth of the bank's rate (rolled anew each week); the bank's
        // card on the world map shows the balance.
        var map = TestScene.Navigation().mapWindow;
        Assert.InRange(bank.interestRate, BankTileStruct.MIN_RATE, BankTileStruct.MAX_RATE);
        double expected = 500 * (1 + (bank.interestRate - 1) / 5);
        map.AdvanceMoveTime(10.5f);
        Assert.Equal(expected, bank.investment, 3);
        map.DisplayIslandInfo(island.islandId, true, true);
        Assert.Equal(((int)expected).ToString(), map.islandInfoDisplay.GetComponentInChildren<BankInfoDisplay>().goldValue.text);

        TestScene.Visit(island);
        TestScene.Open("ixnenex_bank");
        var menu = BuildingInteractionMenu.activeMenu;
        Assert.Equal(new[] { "invest_ten_percent", "invest_fifty_percent", "withdraw_all", "cancel_interaction", "current_investment" }, TestScene.Captions());
        TestScene.Choose("withdraw_all");
        Assert.Equal(501 + Mathf.FloorToInt((float)expected), TestScene.Gold());
        Assert.InRange(bank.investment, 0, 1);
        Assert.Null(EngineHost.LastException);
    }

    [Fact]
    public void ADebtIsRepaidInFullOnlyWithAFifthMoreGoldElseByAFifthOfTheGoldAndNothingIsOfferedWhenBroke()
    {
        var session = TestScene.Session();
        var island = session.currentMap.getIslandsWithBuilding("ixnenex_bank")[0];
        var bank = (BankTileStruct)island.GetFirstTileWithType("ixnenex_bank");
        bank.investment = -100;
        TestScene.Visit(island);

        // 150 gold, more than 120: the full repayment first, then a fifth of the gold.
        TestScene.Open("ixnenex_bank");
        var menu = BuildingInteractionMenu.activeMenu;
        Assert.Equal(new[] { "repay_part", "repay_part", "cancel_interaction", "current_money_owed" }, TestScene.Captions());
        TestScene.Rows<BuildingOptionUI>(menu)[1].GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
        EngineHost.RunFrames(30);
        Assert.Equal(-70, bank.investment);
        Assert.Equal(120, TestScene.Gold());
        // 120 gold is more than 1.2 × 70: now the full repayment.
        TestScene.Open("ixnenex_bank");
        TestScene.Rows<BuildingOptionUI>(menu)[0].GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
        EngineHost.RunFrames(30);
        Assert.Equal(0, bank.investment);
        Assert.Equal(50, TestScene.Gold());

        session.resources.ChangeMoneyBy(10 - TestScene.Gold());
        TestScene.Open("ixnenex_bank");
        Assert.Equal(new[] { "cancel_interaction", "need_more_gold" }, TestScene.Captions());
        Assert.Null(EngineHost.LastException);
    }
}
