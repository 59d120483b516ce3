/*
 * Defines three hidden quest steps, configured by XML attributes, that act when the quest runner
 * activates them. GiveMoneyStep and UpgradeSetStep return a CallbackQuestActivity around a
 * callback. One callback adds amount to the session's money with a sound and a MoneyChangeEvent;
 * the other sets an upgrade level looked up in the level data and raises UpgradeChanged.
 * TutorialStep's activity shows the item-gained banner of the configured kind.
 */
using UnityEngine;
using NorviVan;
using System.Xml.Serialization;

namespace NorviVan {

    [System.Serializable]
    public class GiveMoneyStep: QuestStep
    {
        [XmlAttribute]
        public int amount = 0;

        public GiveMoneyStep()
        {
            visible = false;
        }

        public GiveMoneyStep(int amount)
            : this()
        {
            this.amount = amount;
        }

        public override QuestActivity CreateActivity(QuestRunner runner, ActiveStepDescription activeStepConfig)
        {
            return new CallbackQuestActivity(runner, activeStepConfig, (r, prevDone)=>{
                // The event is built before money changes, so it carries the old balance together
                // with the amount.
                MoneyChangeEvent eventData = new MoneyChangeEvent(Profile.GetSession().money, amount);
                MusicHandler.currentHandler.PlayAudio(MusicHolder.instance.cashGained, 1f, 1f, 1f, true, false, false, false, 0.1f);
                Profile.GetSession().money += amount;
                ObserverEngine.SendEventG(null, eventData);
            });
        }
    }

    [System.Serializable]
    public class UpgradeSetStep: QuestStep
    {
        [XmlAttribute]
        public int amount = 0;

        [XmlAttribute]
        public string upgrade = null;

        [XmlAttribute]
        public int level = 1;

        public UpgradeSetStep()
        {
            visible = false;
        }

        public override QuestActivity CreateActivity(QuestRunner runner, ActiveStepDescription activeStepConfig)
        {
            return new CallbackQuestActivity(runner, activeStepConfig, (r, prevDone)=>{
                var session = Profile.GetSession();
                // The upgrade id is looked up in the current level's upgrade list and applied at
                // the configured level.
                var desc = LevelData.current.upgades.ItemById(upgrade);
                session.upgrades.SetUpgrade(desc, level);
                ObserverEngine.SendEventG(null, new UpgradeChanged() { upgradeId = upgrade, level = level });
                });
        }
    }

    [System.Serializable]
    public class TutorialStep : QuestStep
    {
        [XmlAttribute]
        public NorviVan.UI.ItemGainedBanner.Kind kind;

        public TutorialStep()
        {
            visible = false;
        }

        public override QuestActivity CreateActivity(QuestRunner runner, ActiveStepDescription activeStepConfig)
        {
            return new Activity(runner, activeStepConfig);
        }

        class Activity: QuestActivityWithStep<TutorialStep>
        {
            public Activity(QuestRunner runner, ActiveStepDescription step): base(runner, step) { }

            public override void OnActivated(bool previousFinished)
            {
                // FinishSimpleStep is passed to the banner, so the step ends only when the banner
                // invokes it.
                NorviVan.UI.UIFlyingEffects.instance.itemGainedWindow.Show(Step.kind, FinishSimpleStep);
            }
        }
    }
}
