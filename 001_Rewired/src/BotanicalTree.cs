/*
 * Reveals one garden tree: its sprite starts hidden, then Appear waits 0.75 seconds and plays a
 * reveal animation with a sound. The sprite is shown at animation frame 3, and the callback fires
 * half a second after the animation object deactivates.
 */
using System.Collections;
using UnityEngine;
using DG.Tweening;

public class BotanicalTree: MonoBehaviour {

    public BasicAnimation revealAnimation;
    public SpriteRenderer mainSr;
    bool appeared;
    public AudioClip restorationSound;
    void Awake() {
        // Hidden from the start so the tree only becomes visible through the reveal animation.
        mainSr.enabled = false;
    }

    public void Appear(Util.VoidCallback onAppearDone) {
        DOTween.Sequence().AppendInterval(0.75f).OnComplete(() => {
            revealAnimation.gameObject.SetActive(true);
            revealAnimation.enabled = true;
            StartCoroutine(AppearTree(onAppearDone));
        });
    }
    public IEnumerator AppearTree(Util.VoidCallback onAppearDone) {
        MusicHandler.currentHandler.PlayAudio(restorationSound, 1f, 1f, 1f);
        while(revealAnimation.GetIndex() < 3) {
            yield return null;
        }
        mainSr.enabled = true;
        // If the animation object never deactivates, the coroutine keeps waiting and the callback
        // never fires.
        while(revealAnimation.gameObject.activeInHierarchy) {
            yield return null;
        }
        // A null callback is allowed; the reveal then simply ends.
        if(onAppearDone != null) {
            DOTween.Sequence().AppendInterval(0.5f).OnComplete(() => {
                onAppearDone();
            });
        }
    }
}
