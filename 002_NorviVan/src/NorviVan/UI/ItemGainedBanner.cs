/*
 * Shows a modal banner for a gained item kind. The text, sprite and optional custom child come
 * from the inspector entry matching that kind. Show plays a sound, fades the background, opens the
 * child menu and restarts the spinning effect. The callback passed to Show runs once, when that
 * menu sends Closed, or early if Show is called again before the close.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using DG.Tweening;
using TMPro;

namespace NorviVan.UI {
    public class ItemGainedBanner : MonoBehaviour, IMenuEventHandler
    {
        public Image itemImage;
        public RectTransform textContainer;
        public TMP_Text header;
        public TMP_Text text;
        public BasicAnimation spinningEffect;
        public RectTransform customContent;
        /// <summary>
        /// The callback from the latest Show. It is cleared after it runs, so it never fires twice.
        /// </summary>
        private UnityEngine.Events.UnityAction onClose = null;
        const float time = 3f;
        [System.Serializable]
        public class DisplayConfig {
            public Kind kind;
            public string header;
            public string message;
            public Sprite sprite;
            public GameObject customContent;
        }

        public DisplayConfig[] displayConfig;

        // Start is called before the first frame update
        void Start() {}

        // Update is called once per frame
        void Update() {}

        /// <summary>
        /// Linear search that returns the first entry with the kind, or null if none matches.
        /// </summary>
        DisplayConfig GetKindConfig(Kind kind) {
            foreach (var item in displayConfig)
            {
                if (item.kind == kind) return item;
            }

            return null;
        }

        public void Show(Kind kind, UnityEngine.Events.UnityAction onClose) {
            // A still-pending callback from an earlier Show runs before being replaced, so its
            // caller is never left waiting.
            if (this.onClose != null) {
                this.onClose();
            }
            this.onClose = onClose;

            DisplayConfig config = GetKindConfig(kind);
            // The image is hidden when the entry has no sprite.
            itemImage.gameObject.SetActive(config.sprite != null);
            itemImage.sprite = config.sprite;
            itemImage.transform.DOScale(new Vector3(1.0f, 1.0f, 1.0f), 0.25f).From(new Vector3(0, 0, 1)).SetEase(Ease.InCubic);

			// All custom children are turned off first, so only this kind's content stays visible.
			for(int i = 0; i < customContent.childCount; i++)
			{
				customContent.GetChild(i).gameObject.SetActive(false);
			}

			if (config.customContent != null) {
				config.customContent.SetActive(true);
			}
            
            if (header != null) {
                header.text = TranslationHandler.Translate(config.header);
            }
            
            if (text != null) {
                text.text = TranslationHandler.Translate(config.message);
            }


            MusicHandler.currentHandler.PlayAudio(MusicHolder.instance.questItemGainedSound, 1, 1, 1, true);
            FadeUtil.FadeOutBg(gameObject, 0.75f, 0.4f, 0, () => {});
            // The menu is looked up among children, which can include this object itself. Its
            // Closed event is what OnMenuEvent listens for.
            GetComponentInChildren<SimpleMenu>().Open();
            spinningEffect.Restart();
    	}

        public void OnMenuEvent(MenuEvent ev)
        {
            if (ev.type == MenuEvent.Type.Closed) {
                if (onClose != null) {
                    onClose();
                }
                onClose = null;
            }
        }
    	
        public enum Kind
        {
            Boat,
            FishingRod,
            Planting,
            Resources
        }
    }
}
