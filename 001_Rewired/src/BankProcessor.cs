/*
 * Moves gold between the player's session purse and a bank tile's investment balance, where a
 * negative investment counts as debt owed. getBuildingOptions reads current gold and the balance,
 * offering repayment choices while in debt and investment choices otherwise, plus withdraw-all
 * once the balance reaches 1. RepayAmount serves both investing and repaying: it subtracts gold
 * and adds the amount to the balance, so a repayment moves a negative balance toward zero. Each
 * money action closes the menu first and then plays a coin effect between the island and the gold
 * panel.
 */
using UnityEngine;

public class BankProcessor: BuildingProcessor, BuildingProcessor.BuildingInteractor
{
    public static GameObject bankDescriptorPrefab;
    private void InvestTenPercent() {
        InvestMoney(0.10f);
    }
    private void InvestTwentyFivePercent() {
        InvestMoney(0.25f);
    }
    private void InvestFiftyPercent() {
        InvestMoney(0.50f);
    }
    
    private void InvestMoney(float percentage) {
        // Current gold times the fraction, truncated by the int cast; for example, 1,234 gold at
        // 0.10 gives 123.4, which becomes 123.
        double amount = Profile.getInstance().activeSession.resources.GetValue(ResourceHolder.RESOURCE_TYPE.GOLD) * percentage;
        RepayAmount((int)amount);
    }

    private void RepayAmount(int goldAmount) {
        // Completed on every call, whether the call is an investment or a debt repayment.
        AchievementWrapper.Complete(AchievementWrapper.AType.INVESTED_INTO_BANK);
        Profile p = Profile.getInstance();
        BankTileStruct bank = tile as BankTileStruct;
        p.activeSession.resources.ChangeMoneyBy(-goldAmount);
        // One addition covers both directions: a balance of -500 with a 200 repayment becomes
        // -300.
        bank.investment += goldAmount;
        // Caps the balance at 2,000,000,000, below int.MaxValue (2,147,483,647), so the int cast
        // in getDescriptor stays in range.
        if(bank.investment > 2000000000) {
            bank.investment = 2000000000;
        }

        BuildingInteractionMenu.activeMenu.CloseMenu(
            () => {
                // Coins fly from the gold panel to the island, only after the menu has finished
                // closing.
                EffectDirector.activeDirector.FlyUpCoins(EffectDirector.activeDirector.uiGoldPanel, LocalMapScene.instance.islandRenderer.islandList[tile.tileId].gameObject, 7, 1f);
            });
    }
    private void WithdrawFiftyPercent() {
        WithdrawMoney(0.5f);
    }

    private void WithdrawTenPercent() {
        WithdrawMoney(0.1f);
    }

    private void WithdrawAll() {
        WithdrawMoney(1);
    }

    private void WithdrawMoney(float percentage)
    {
        Profile p = Profile.getInstance();
        BankTileStruct bank = tile as BankTileStruct;
        // Floors balance × fraction; for example, 999 at 0.5 withdraws 499 and leaves 500
        // invested, while WithdrawAll's factor of 1 takes the whole floored balance.
        int amountToWithdraw = Mathf.FloorToInt((float)bank.investment * percentage);
        p.activeSession.resources.ChangeMoneyBy(amountToWithdraw);
        bank.investment -= amountToWithdraw;

        BuildingInteractionMenu.activeMenu.CloseMenu(
        () => {
            EffectDirector.activeDirector.FlyUpCoins(LocalMapScene.instance.islandRenderer.islandList[tile.tileId].gameObject, EffectDirector.activeDirector.uiGoldPanel, 7, 1f);
        });
    }

    public BuildingProcessor.BuildingOptionList getBuildingOptions() {
        var buildingOptionList = new BuildingProcessor.BuildingOptionList(TranslationHandler.Translate("ixnenex_bank"), tile);
        Profile p = Profile.getInstance();
        float goldAmount = p.activeSession.resources.GetValue(ResourceHolder.RESOURCE_TYPE.GOLD);
        BankTileStruct bank = tile as BankTileStruct;
        // With 10 gold or less, only a "need_more_gold" line with no action is added here.
        if (goldAmount > 10) {
            // Balances within 0.00001 of zero, or above it, are not treated as debt.
            if(bank.investment < -0.00001f) {
                // Debt is the positive whole amount owed; for example, -350.7 floors to -351,
                // giving a debt of 351.
                int debt = Mathf.Abs(Mathf.FloorToInt((float)bank.investment)); 
                // Full repayment is offered only when gold exceeds debt × 1.2 rounded; a debt of
                // 351 needs more than 421 gold.
                if(goldAmount > Mathf.RoundToInt(debt  * 1.2f)) {
                    buildingOptionList.options.Add(new BuildingProcessor.BuildingOption(BuildingProcessor.BuildingOption.ICON_TYPE.INVEST, string.Format(TranslationHandler.Translate("repay_part"), debt), (() => {
                        RepayAmount(debt);
                    })));
                }
                // The label shows a fifth of the gold, but the action pays the smaller of that and
                // the debt; both values are captured when the menu is built.
                buildingOptionList.options.Add(new BuildingProcessor.BuildingOption(BuildingProcessor.BuildingOption.ICON_TYPE.INVEST, string.Format(TranslationHandler.Translate("repay_part"), Mathf.FloorToInt(goldAmount / 5)), (() => {
                        RepayAmount(Mathf.Min(Mathf.FloorToInt(goldAmount / 5), debt));
                })));

            } else {
                buildingOptionList.options.Add(new BuildingProcessor.BuildingOption(BuildingProcessor.BuildingOption.ICON_TYPE.INVEST, string.Format(TranslationHandler.Translate("invest_ten_percent"), Mathf.FloorToInt(goldAmount / 10)), InvestTenPercent));
                buildingOptionList.options.Add(new BuildingProcessor.BuildingOption(BuildingProcessor.BuildingOption.ICON_TYPE.INVEST, string.Format(TranslationHandler.Translate("invest_fifty_percent"), Mathf.FloorToInt(goldAmount / 2)), InvestFiftyPercent));
            }
        } else {
            buildingOptionList.options.Add(new BuildingProcessor.BuildingOption(BuildingProcessor.BuildingOption.ICON_TYPE.INVEST, string.Format(TranslationHandler.Translate("need_more_gold")), null, null, true));
        }
        // Status lines are added whatever the gold amount.
        if (bank.investment < -0.00001f) {
            buildingOptionList.options.Add(new BuildingProcessor.BuildingOption(BuildingProcessor.BuildingOption.ICON_TYPE.INVEST, string.Format(TranslationHandler.TranslateRichText("current_money_owed"), -Mathf.FloorToInt((float)bank.investment)), null, null, true));
        } else if (bank.investment >= 1) {
            // goldAmount is reused to hold the floored investment for the two labels below.
            goldAmount = (float)bank.investment;
            buildingOptionList.options.Add(new BuildingProcessor.BuildingOption(BuildingProcessor.BuildingOption.ICON_TYPE.INVEST, string.Format(TranslationHandler.Translate("current_investment"), Mathf.FloorToInt(goldAmount)), null, null, true));
            buildingOptionList.options.Add(new BuildingProcessor.BuildingOption(BuildingProcessor.BuildingOption.ICON_TYPE.INVEST, string.Format(TranslationHandler.Translate("withdraw_all"), Mathf.FloorToInt(goldAmount)), WithdrawAll));
        }
    
        return buildingOptionList;
    }
    public GameObject getDescriptor() {
        var newGameObject = IxnenexPoolManager.Create(bankDescriptorPrefab, Vector3.zero, Quaternion.identity);
        // Chooses the debt or investment label with the same epsilon threshold and passes the
        // balance cast to int.
        newGameObject.GetComponentInChildren<BankInfoDisplay>().Init(TranslationHandler.Translate("ixnenex_bank"), TranslationHandler.TranslateRichText((tile as BankTileStruct).investment < -0.00001f ? "bank_debt" : "bank_investment"), (int)(tile as BankTileStruct).investment);
        return newGameObject;
    }
    public BankProcessor(IslandTileStruct relatedStruct) : base(relatedStruct) {
        if (bankDescriptorPrefab == null)
            bankDescriptorPrefab = Resources.Load("buildinginfo/bank", typeof(GameObject)) as GameObject;
    }
}
