using DG.Tweening;
using TMPro;
using UnityEngine;

/// <summary>
/// Side panel of the world map describing one island: its name, then one entry per building,
/// upgrade cost and quest, stacked from the top. Entries are pooled objects and go back to the
/// pool when the panel is reset or hidden.
/// </summary>
public class IslandDescriptor : MonoBehaviour
{
    private const float ENTRY_APPEAR_TIME = 0.15f;

    public TextMeshProUGUI islandNameText;
    // Shown while the island's buildings are unknown (not visited, no spyglass).
    public GameObject hiddenIndicator;
    public RectTransform entryContainer;
    public GameObject resourceCostPrefab;
    public GameObject questDisplayPrefab;

    private float nextEntryY;

    public void Reset(bool hidden, string islandName, bool instant)
    {
        HideAll();
        islandNameText.text = islandName;
        hiddenIndicator.SetActive(hidden);
        if (!instant)
        {
            islandNameText.transform.localScale = Vector3.zero;
            islandNameText.transform.DOScale(1f, ENTRY_APPEAR_TIME);
        }
    }

    /// <summary>
    /// A null entry (a building without a descriptor) is skipped.
    /// </summary>
    public void Add(GameObject entry, bool instant)
    {
        if (entry == null)
        {
            return;
        }
        RectTransform rt = entry.transform as RectTransform;
        rt.SetParent(entryContainer);
        rt.localScale = Vector3.one;
        rt.anchoredPosition = new Vector2(0f, -nextEntryY);
        nextEntryY += rt.sizeDelta.y;
        if (!instant)
        {
            rt.localScale = Vector3.zero;
            rt.DOScale(1f, ENTRY_APPEAR_TIME).SetDelay(entryContainer.childCount * 0.05f);
        }
    }

    public void HideAll()
    {
        Util.ReturnAllChildren(entryContainer);
        nextEntryY = 0f;
    }
}
