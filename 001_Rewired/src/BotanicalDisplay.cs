/*
 * Drives the botanical garden's map visuals: a looping animation per upgrade level, a highlighter
 * animation when the level rises, trees that appear one at a time, and a closing sequence of
 * fades, a camera pan and two gradually typed messages. Refresh selects the level animation from
 * the tile's upgradeProgress. Bump plays a highlighter and, through the Upgrade coroutine, calls
 * Refresh partway through it. Appear chains DOTween callbacks so each step starts only after the
 * previous one finishes, ending with the caller's onComplete.
 */
using System.Collections;
using UnityEngine;
using DG.Tweening;
using TMPro;
using UnityEngine.UI;

public class BotanicalDisplay: MonoBehaviour {
    public BasicAnimation[] levelAnimations;
    public BuildingInteractionIcon targetIcon;
    public BasicAnimation currentAnimation;
    public GameObject highlighter;
    public BasicAnimation[] highlighterAnimations;

    public BotanicalTree[] trees;
    public SpriteRenderer grietteSprite, spriteCloud;
    public GraduallyFillingText finalText;
    public AudioClip restorationSound;
    /// <summary>
    /// Set by Bump and polled by Upgrade, so Bump must assign it before the coroutine runs.
    /// </summary>
    BasicAnimation currentHighligherAnimation;
    /// <summary>
    /// Index of the next tree to reveal; it wraps back to 0 after the last tree.
    /// </summary>
    private int treeIdx;
    bool bumping;
    void Start() {
        Refresh();
    }

    /// <summary>
    /// newLevel is 1-based (level 1 uses highlighterAnimations[0]); if there is no highlighter for
    /// that level, the icon stays hidden and no refresh happens.
    /// </summary>
    public void Bump(int newLevel) {
        targetIcon.gameObject.SetActive(false);
        if(newLevel - 1 < highlighterAnimations.Length) {
            currentHighligherAnimation = highlighterAnimations[newLevel - 1];
            currentHighligherAnimation.gameObject.SetActive(true);
            highlighterAnimations[newLevel - 1].enabled = true;
            StartCoroutine(Upgrade());
        }
        
    }
    public bool GrowTree(int idx, Util.VoidCallback onAppearDone) {
        // Reveals only the tree at treeIdx, one per call, when idx exceeds it; for example,
        // treeIdx 2 with idx 5 grows tree 2 alone and returns true.
        if(idx > treeIdx) {
            trees[treeIdx].Appear(onAppearDone);
            treeIdx++;
            treeIdx %= trees.Length;
            return true;
        } else {
            return false;
        }
        
    }

    IEnumerator Upgrade() {
        MusicHandler.currentHandler.PlayAudio(restorationSound, 1f, 1f, 1f);
        // Waits for highlighter frame 3 so the level animation is swapped while the highlighter
        // covers it.
        while(currentHighligherAnimation.GetIndex() < 3) {
            yield return null;
        }
        Refresh();
        // Then waits for the highlighter to disable itself before hiding it and restoring the
        // icon.
        while(currentHighligherAnimation.enabled) {
            yield return null;
        }
        currentHighligherAnimation.gameObject.SetActive(false);
        targetIcon.gameObject.SetActive(true);
    }


    public void Refresh() {
        
        BotanicalGardenTileStruct botanical = targetIcon.islandTile as BotanicalGardenTileStruct;
        if(currentAnimation != null) {
            currentAnimation.enabled = false;
        }
        // upgradeProgress is used directly as the index, so levelAnimations needs an entry for
        // every value it can reach.
        levelAnimations[botanical.upgradeProgress].enabled = true;
        currentAnimation = levelAnimations[botanical.upgradeProgress];
    }

    public void Appear(Util.VoidCallback onComplete) {
        grietteSprite.gameObject.SetActive(true);
        spriteCloud.gameObject.SetActive(false);
        grietteSprite.color = new Color(1, 1, 1, 0);
        grietteSprite.DOColor(Color.white, 1.25f).OnComplete(() => {
            // The camera pans 90 units left over one second while the sequence waits one second
            // before showing the cloud.
            Camera.main.transform.DOLocalMoveX(Camera.main.transform.localPosition.x - 90, 1);
            DOTween.Sequence()
            .AppendInterval(1f)
            .AppendCallback(() => {
                spriteCloud.gameObject.SetActive(true);
                spriteCloud.color = new Color(1, 1, 1, 0);
                spriteCloud.DOColor(Color.white, 1.25f).OnComplete(() => {
                    finalText.gameObject.SetActive(true);
                    finalText.Init(TranslationHandler.Translate("griette_1"), false, () => {
                        DOTween.Sequence()
                        .AppendInterval(1.5f)
                        .Append(finalText.messageOnSprite.DOFade(0, 1.5f))
                        .OnComplete(() => {
                            // Clears the text and restores its alpha so the second message types
                            // into a visible, empty label.
                            finalText.messageOnSprite.text = "";
                            finalText.messageOnSprite.DOFade(1, 0.25f);
                            finalText.Init(TranslationHandler.Translate("griette_2"), false, () => {
                                MusicHandler.currentHandler.FadeOutMusic(1f);
                                DOTween.Sequence()
                                .AppendInterval(1.5f)
                                .Append(spriteCloud.DOFade(0, 1))
                                .Join(finalText.messageOnSprite.DOFade(0, 0.5f))
                                .OnComplete(() => {
                                    onComplete();
                                });
                            }, 0.0625f);
                        });
                        
                    }, 0.0625f);
                });
            });
        });
    }
}
