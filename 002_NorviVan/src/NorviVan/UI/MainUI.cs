/*
 * In-game HUD driven by ObserverEngine events. It registers its handlers in Awake and removes them
 * in OnDestroy. It animates the money counter on money changes and fades the HUD and toggles its
 * interactivity on enable events. When money or inventory space runs out, it shakes an icon and
 * plays an error sound. The inventory, building and pause buttons don't open menus themselves;
 * they send window request events for another listener to handle.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using NorviVan.UI;

namespace NorviVan.UI
{

    public class MainUI : MonoBehaviour
    {
        public CanvasGroup canvasGroup;
        public AnimatedTextIncrease moneyIndicator;
        public CanvasGroup hidableElements;
        public Image buildingButton;
        public Button inventoryButton;

        public Tweener iconShake;

        void Awake()
        {
            ObserverEngine.instance.AddListener<CommonPlayerInput.MainUiEnableEvent>(OnUIEnable);
            ObserverEngine.instance.AddListener<MoneyChangeEvent>(OnMoneyChange);
            ObserverEngine.instance.AddListener<NoMoneyEvent>(OnNoMoney);
            ObserverEngine.instance.AddListener<UpgradeChanged>(OnUpgradeChanged);
            ObserverEngine.instance.AddListener<InventoryFullEvent>(OnInventoryFull);
        }

        void OnDestroy()
        {
            // The null-conditional covers the case where the event engine no longer exists when
            // this object is destroyed.
            ObserverEngine.instance?.RemoveListener<CommonPlayerInput.MainUiEnableEvent>(OnUIEnable);
            ObserverEngine.instance?.RemoveListener<MoneyChangeEvent>(OnMoneyChange);
            ObserverEngine.instance?.RemoveListener<NoMoneyEvent>(OnNoMoney);
            ObserverEngine.instance?.RemoveListener<UpgradeChanged>(OnUpgradeChanged);
            ObserverEngine.instance?.RemoveListener<InventoryFullEvent>(OnInventoryFull);
        }

        private void OnMoneyChange(object _o, MoneyChangeEvent ev)
        {
            moneyIndicator.SetValue((int)ev.newValue);
        }

        void Start()
        {
            // Start sets the stored session money directly without animating; later changes go
            // through SetValue.
            moneyIndicator.SetValueNow((int)Profile.GetSession().money);
        }

        private void OnUIEnable(object sender, CommonPlayerInput.MainUiEnableEvent ev)
        {
            canvasGroup.interactable = ev.enable;
            // The fade starts 0.05 s later and lasts 0.1 s. Only hidableElements fade, while
            // interactivity for the whole canvas group changes at once.
            hidableElements.DOFade(ev.enable ? 1 : 0, 0.1f).SetDelay(0.05f);
            // The building upgrade is re-checked on every toggle, so the button matches the
            // session even if the upgrade changed while the HUD was hidden.
            buildingButton.gameObject.SetActive(Profile.GetSession().upgrades.HasUpgrade("building_enabled"));
        }

        public void OnInventoryClicked()
        {
            ObserverEngine.SendEventG<SceneControls.WindowRequestEvent>(this, new SceneControls.WindowRequestEvent(SceneControls.MenuId.InventoryMenu, MenuManager.OpenEventKind.Show));
        }

        public void BuildClicked()
        {
            ObserverEngine.SendEventG<SceneControls.WindowRequestEvent>(this, new SceneControls.WindowRequestEvent(SceneControls.MenuId.BuildingMenu, MenuManager.OpenEventKind.Show));
        }

        public void PauseClicked()
        {
            ObserverEngine.SendEventG<SceneControls.WindowRequestEvent>(this, new SceneControls.WindowRequestEvent(SceneControls.MenuId.PauseMenu, MenuManager.OpenEventKind.Show));
        }

        /// <summary>
        /// Keeps one shake at a time: a running tween is completed, snapping to its end state,
        /// before the new one is stored, so shake offsets don't pile up.
        /// </summary>
        private void AddAnimation(Tweener newAnimation)
        {
            if (iconShake != null)
            {
                iconShake.Complete();
                iconShake = null;
            }

            iconShake = newAnimation;
        }

        private void OnNoMoney(object _o, NoMoneyEvent _noMoneyEvent)
        {
            MusicHandler.currentHandler.PlayAudio(MusicHolder.instance.errorSound, 1f, 1f, 1f,true, false, false, false, 0.1f);
            AddAnimation(moneyIndicator.gameObject.transform.DOShakePosition(0.5f, 1f, 10, 90, false, true));
        }

        private void OnInventoryFull(object o, InventoryFullEvent _ev)
        {
            AddAnimation(inventoryButton.gameObject.transform.DOShakePosition(0.5f, 1f, 10, 90, false, true));

            var source = o as MonoBehaviour;

            // The error text appears 60 units above the sender only when the sender is a
            // MonoBehaviour. Any other sender gets just the shake and the sound.
            if (source != null) UIFlyingEffects.instance.ShowErrorMessage(source.transform.position + new Vector3(0.0f, 60.0f, 0f), TranslationHandler.Translate("inventory_full"));

            MusicHandler.currentHandler.PlayAudio(MusicHolder.instance.errorSound, 0.95f, 1.0f, 0.75f, true, false, false, false, 0.1f);
        }

        private void OnUpgradeChanged(object _o, UpgradeChanged ev)
        {
            if (ev.upgradeId == "building_enabled")
            {
                // Level 0 hides the button and any higher level shows it; the shake runs in both
                // cases.
                buildingButton.gameObject.SetActive(ev.level > 0);
                buildingButton.transform.DOShakePosition(0.7f, 3f, 10, 90, false, true);
            }
        }
    }
}
