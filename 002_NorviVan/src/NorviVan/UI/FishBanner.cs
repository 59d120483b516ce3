/*
 * Pops up a caught fish's sprite and translated name centered on the camera. Show does nothing
 * while the banner is active, so Hide must run before the next fish is shown.
 */
using TMPro;
using UnityEngine;
using DG.Tweening;

namespace NorviVan.UI {
    public class FishBanner : MonoBehaviour
    {
        public SpriteRenderer fish;
        public RectTransform textContainer;
        public TMP_Text text;
        const float time = 3f;
        // Start is called before the first frame update
        void Start() {}

        // Update is called once per frame
        void Update() {}

        public void Show(FishDescription fish, Vector3 position) {
            if (gameObject.activeSelf == true) return;
            this.fish.sprite = fish.sprite;
            // The sprite scales from flat (0,0,1) to full size over 0.25 s, easing in.
            this.fish.transform.DOScale(new Vector3(1.0f, 1.0f, 1.0f), 0.25f).From(new Vector3(0, 0, 1)).SetEase(Ease.InCubic);
            if (text != null) {
                text.text = TranslationHandler.Translate(fish.id);
            }

            gameObject.SetActive(true);
            // Casting through Vector2 drops the camera's z, so the banner sits at z = 0 at the
            // camera's x and y.
            transform.position = (Vector2)Camera.main.transform.position;
            textContainer.position = transform.position + new Vector3(0, 40, 0);
            textContainer.gameObject.SetActive(true);
            // The text box widens from 0 to 150 at a fixed height of 50 over 0.3 s, placed 40
            // units above the banner.
            textContainer.DOSizeDelta(new Vector2(150, 50), 0.3f).From(new Vector2(0, 50));
        }

        public void Hide() {
            gameObject.SetActive(false);
            textContainer.gameObject.SetActive(false);
        }
    }
}
