/*
 * Shows short-lived UI effects through one static instance. Item-gain icons and error messages are
 * taken from a pool, placed at the screen point of a world position and animated with DOTween
 * sequences, and the final callback returns them to the pool. Only one sequence of each kind runs
 * at a time. It also places interaction hints, shows and hides a progress bar and passes message,
 * dialog and choice requests on to the dialog runner.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

using DG.Tweening;
using NorviVan;
using TMPro;

namespace NorviVan.UI {
    public class UIFlyingEffects : MonoBehaviour
    {
        public enum InteractionHintPlacment {
            AboveObject,
            BottomOfScreen,
            Auto,
        }

        public ItemObtained obtainedItemPrefab;
        public GameObject errorMessagePrefab;
        public RectTransform inventoryButton;
        public RectTransform screenEffectLayer;
        public RectTransform screenSpaceInteractionPlacement;
        public RectTransform interactionPlacementTop;
        public DialogRunner messageWindow;
        public CharacterDescriptions characters;
        public ProgressBar progressBar;
        public ItemGainedBanner itemGainedWindow;
        public SimpleMenu fishingModeMenu;
        /// <summary>
        /// Set in Awake, so the instance that woke last is the one used.
        /// </summary>
        public static UIFlyingEffects instance;

        public InteractionHintPlacment interactionHintPlacement = InteractionHintPlacment.Auto;
        Sequence itemObtainedSequence;
        Sequence errorMessageSequence;

        private void Awake() {
            instance = this;
        }

        private void HideObtainedItem(ItemObtained item) {
            IxnenexPoolManager.Return(item.gameObject);
        }

        public void ShowItemObtained(Vector3 worldPos, ItemDescription item, bool player = true) {
            // Completing the old sequence with callbacks runs its return-to-pool step at once, so
            // an earlier icon never stays on screen.
            if (itemObtainedSequence != null) {
                itemObtainedSequence.Complete(true);
                itemObtainedSequence = null;
            }
            var itemGo = IxnenexPoolManager.Create<ItemObtained>(obtainedItemPrefab, Vector3.zero, Quaternion.identity);
            itemGo.SetData(item);
            // The screen point of the world position is used directly as the UI position of the
            // pooled object.
            var screenPos = Camera.main.WorldToScreenPoint(worldPos);
            var localAnchor = (Vector2) inventoryButton.rect.center;
            // TransformVector applies only the button's rotation and scale to the rect centre.
            // Adding the button's world position then turns it into a world target.
            localAnchor = inventoryButton.transform.TransformVector(localAnchor);
            var targetWorldPos = localAnchor + (Vector2) inventoryButton.position;
            itemGo.transform.SetParent(screenEffectLayer, false);
            itemGo.gameObject.SetActive(true);
            itemGo.transform.position = screenPos;
            itemGo.transform.localScale = new Vector3(1, 1, 1);
            // Pooled objects keep the moving part's offset from their last flight, so it is reset
            // here.
            itemGo.movingPart.transform.localPosition = new Vector3(0, 0, 0);
            Sequence sequence = DOTween.Sequence();
            // Timeline: rise 50 units with a fade-in over 0.4s, hold for 0.9s, then (only for the
            // player) fly to the inventory in 0.3s, and finally return to the pool. That is 1.6s
            // with the flight and 1.3s without it.
            sequence.Append(
                itemGo.transform.DOLocalMoveY(50, 0.4f).SetRelative().SetEase(Ease.OutQuad)
            );
            sequence.Join(
                itemGo.itemIcon.DOFade(1, 0.4f).From(0).SetEase(Ease.OutQuad)
            );
            sequence.AppendInterval(0.9f);
            if (player) {
                sequence.Append(
                    itemGo.movingPart.transform.DOMove(targetWorldPos, 0.3f).SetEase(Ease.InCubic)
                );
            }
            sequence.AppendCallback(() => HideObtainedItem(itemGo));
            itemObtainedSequence = sequence;
        }

        public void ShowErrorMessage(Vector3 worldPos, string message) {
            if (errorMessageSequence != null) {
                errorMessageSequence.Complete(true);
                errorMessageSequence = null;
            }
            GameObject msg = IxnenexPoolManager.Create(errorMessagePrefab, Vector3.zero, Quaternion.identity);
            msg.GetComponentInChildren<TextMeshProUGUI>().text = message;
            var screenPos = Camera.main.WorldToScreenPoint(worldPos);
            msg.transform.SetParent(screenEffectLayer, false);
            msg.gameObject.SetActive(true);
            msg.transform.position = screenPos;
            msg.transform.localScale = new Vector3(1, 1, 1);
            Sequence sequence = DOTween.Sequence();
            // The fade and the 50-unit rise both run for 2s together, then there is a 0.9s wait,
            // so the message is returned after about 2.9s.
            sequence.Join(
                msg.GetComponent<TextMeshProUGUI>().DOFade(0, 2).From(1).SetEase(Ease.InQuint)
            );
            sequence.Join(
                msg.transform.DOLocalMoveY(50, 2).SetRelative().SetEase(Ease.OutQuad)
            );
            sequence.AppendInterval(0.9f);
            sequence.AppendCallback(() => IxnenexPoolManager.Return(msg));
            errorMessageSequence = sequence;
        }

        public void ShowInteractable(Interactable interactable, Interactor interactor, InteractionHint hint) {
            hint.SetData(interactable, interactor);
            var obj = hint.gameObject;
            obj.SetActive(true);
            Camera cam = Camera.main;
            var placement = interactionHintPlacement;
            // In Auto mode, an object in the lowest quarter of the viewport (for example y = 0.1)
            // gets its hint above the object; anywhere else the hint goes to the screen-space
            // spot.
            if (placement == InteractionHintPlacment.Auto)
            {
                var viewPos = cam.WorldToViewportPoint(interactable.transform.position);
                if (viewPos.y < 0.25f)
                {
                    placement = InteractionHintPlacment.AboveObject;
                }
            }
            if (placement == InteractionHintPlacment.AboveObject)
            {
                obj.transform.SetParent(interactionPlacementTop.transform, false);
                obj.transform.localPosition = new Vector3(0,0,0);
                // This 10-unit, 0.3s rise is not stored, so nothing completes it early the way the
                // other sequences are completed.
                Sequence sequence = DOTween.Sequence();
                sequence.Append(
                    hint.transform.DOLocalMoveY(10, 0.3f).SetRelative()
                );
            }
            else
            {
                obj.transform.SetParent(screenSpaceInteractionPlacement, false);
                obj.transform.localPosition = new Vector3(0,0,0);
            }
        }
        
        public void ShowMessage(string charKey, string headerMsg, string bodyMsg, string buttonMsg, UnityAction onClose) {
            messageWindow.GetComponent<DialogBox>().Show(characters.ItemById(charKey), headerMsg, bodyMsg, buttonMsg, onClose);
        }

        public void ShowDialog(DialogTextStep[] messages, UnityAction onClose, bool keepOpened=false) {
            messageWindow.ShowDialog(messages, onClose, keepOpened);
        }

        public void ShowChoice(string charKey, string headerMsg, string bodyMsg, DialogActions actions, UnityAction<int> onClose, bool canCancel) {
            messageWindow.ShowOptions(characters.ItemById(charKey), headerMsg, bodyMsg, actions, onClose, canCancel);
        }

        /// <summary>
        /// Shows the bar first, so a progress update after HideProgressBar makes it visible again.
        /// </summary>
        public void ShowProggressBar(float progress) {
            progressBar.gameObject.SetActive(true);
            progressBar.SetProgress(progress);
        }

        public void HideProgressBar() {
            progressBar.gameObject.SetActive(false);
        }
    }
}
