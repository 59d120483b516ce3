/*
 * Shows a pooled info object inside this panel. The panel is sized to the object and moved to a
 * given anchored position. Hide hands the object back to the pool.
 */
using UnityEngine;
using TMPro;

public class GenericInfoDisplay : MonoBehaviour {

    public GameObject shownInfo;

    public void Show(GameObject _info, Vector2 anchoredPos)
    {
        gameObject.SetActive(true);
        shownInfo = _info;
        shownInfo.transform.SetParent(transform);
        (transform as RectTransform).sizeDelta = (shownInfo.transform as RectTransform).sizeDelta;
        (shownInfo.transform as RectTransform).anchoredPosition = (transform as RectTransform).sizeDelta / 2;
        (transform as RectTransform).anchoredPosition = anchoredPos;
        shownInfo.transform.localScale = transform.localScale;
    }


    public void Hide()
    {
        // Children are detached before the object is pooled, so it is not left parented under this
        // panel.
        transform.DetachChildren();
        IxnenexPoolManager.Return(shownInfo);
        gameObject.SetActive(false);
    }

}
