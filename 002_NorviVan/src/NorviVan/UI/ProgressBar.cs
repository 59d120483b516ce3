/*
 * Shows progress by setting an Image's fillAmount, which Unity clamps to the range 0 to 1.
 */
using UnityEngine;
using UnityEngine.UI;

namespace NorviVan.UI {
    public class ProgressBar : MonoBehaviour {
        public Image filler;
        public void SetProgress(float progress) {
            filler.fillAmount = progress;
        }
    }

}
