/*
 * Slides a building title banner to anchored Y 0 on Open and to Y 80 on Close, over 0.25 seconds
 * each. It kills any running tween on the RectTransform first, so repeated calls restart the
 * motion.
 */
using UnityEngine;
using TMPro;
using DG.Tweening;

public class CurrentBuildingInfoDisplay : MonoBehaviour
{
    public RectTransform rt;
    public TextMeshProUGUI title;
    void Awake()
    {
    }
    public void Open(string _name)
    {
        rt.DOKill();
        rt.DOAnchorPosY(0f, 0.25f).SetEase(Ease.InSine);
        title.text = _name;
    }
    public void Close()
    {
        rt.DOKill();
        rt.DOAnchorPosY(80f, 0.25f).SetEase(Ease.OutSine);
    }
}
