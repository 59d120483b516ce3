using TMPro;
using UnityEngine;

/// <summary>
/// Read-only cost list: a title and one icon with its amount per cost, six to a row, without
/// checking what the player owns. The panel's height grows with the number of rows.
/// </summary>
public class ResourceCostDisplays : MonoBehaviour
{
    const int PRICES_PER_ROW = 6;

    public TextMeshProUGUI title;
    public Transform container;
    public GameObject resourceDescPrefab;

    public void Init(string _title, ResourceCostHint.ResourceCostRecord[] costs)
    {
        title.text = _title;
        // Pooled entries from an earlier call are returned first.
        Util.ReturnAllChildren(container);

        float rowHeight = 0f;
        for (int i = 0; i < costs.Length; i++)
        {
            ResourceCostHint.ResourceCostRecord cost = costs[i];
            GameObject entry = IxnenexPoolManager.Create(resourceDescPrefab, Vector3.zero, Quaternion.identity);
            if (cost.rType == ResourceCostHint.ResourceCostRecord.resType.item)
            {
                entry.GetComponent<InfoDayDisplay>().Set(ResourceLoader.activeLoader.GetResource(cost.id).icon);
            }
            else
            {
                // As in the other cost displays, "guild_ticket" is the ticket currency and any
                // other id is gold.
                entry.GetComponent<InfoDayDisplay>().Set(cost.id == "guild_ticket" ? UILookup.instance.ticketResource : UILookup.instance.goldCoinResource);
            }
            entry.GetComponentInChildren<TextMeshProUGUI>().text = cost.amount.ToString();

            entry.transform.SetParent(container);
            entry.transform.localScale = Vector3.one;
            rowHeight = (entry.transform as RectTransform).sizeDelta.y;
            (entry.transform as RectTransform).anchoredPosition = new Vector2(25f + (container as RectTransform).rect.width / PRICES_PER_ROW * (i % PRICES_PER_ROW),
                -55f - rowHeight * (i / PRICES_PER_ROW));
        }

        int rows = (costs.Length + PRICES_PER_ROW - 1) / PRICES_PER_ROW;
        RectTransform rt = transform as RectTransform;
        rt.sizeDelta = new Vector2(rt.sizeDelta.x, title.rectTransform.sizeDelta.y + rowHeight * rows);
    }
}
