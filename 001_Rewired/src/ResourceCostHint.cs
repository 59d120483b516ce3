using TMPro;
using UnityEngine;

/// <summary>
/// Cost tooltip listing each cost as "needed/owned", marking amounts the player cannot cover, plus
/// the shared checks that test and take a cost: items from the ship, gold and tickets from the
/// session's resources.
/// </summary>
public class ResourceCostHint : MonoBehaviour
{
    [System.Serializable]
    public class ResourceCostRecord
    {
        public enum resType
        {
            item,
            resource
        }

        public int amount;
        public resType rType;
        public string id;

        public ResourceCostRecord(int _amount, resType _rType, string _id)
        {
            amount = _amount;
            rType = _rType;
            id = _id;
        }
    }

    public TextMeshProUGUI header;
    public TextMeshProUGUI description;
    public Transform container;
    public GameObject resourceDescPrefab;

    private Color32 normalColor = new Color32(86, 34, 72, 255);
    private Color32 insufficientColor = new Color32(236, 72, 107, 255);

    /// <summary>
    /// Non-item costs are guild tickets when the id is "guild_ticket"; any other id counts as gold.
    /// </summary>
    internal static ResourceHolder.RESOURCE_TYPE ResourceTypeOf(ResourceCostRecord cost)
    {
        return cost.id == "guild_ticket" ? ResourceHolder.RESOURCE_TYPE.GUILD_TICKET : ResourceHolder.RESOURCE_TYPE.GOLD;
    }

    internal static int Owned(ResourceCostRecord cost, ResourceHolder res, ResourceContainer ship)
    {
        if (cost.rType == ResourceCostRecord.resType.item)
        {
            return ship.CountAmount(cost.id);
        }
        return res.GetValue(ResourceTypeOf(cost));
    }

    public static bool CanAfford(ResourceCostRecord[] costs, ResourceHolder res, ResourceContainer ship)
    {
        for (int i = 0; i < costs.Length; i++)
        {
            if (Owned(costs[i], res, ship) < costs[i].amount)
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Takes the whole cost without checking it; callers test CanAfford first.
    /// </summary>
    public static void Purchase(ResourceCostRecord[] costs, ResourceHolder res, ResourceContainer ship)
    {
        for (int i = 0; i < costs.Length; i++)
        {
            if (costs[i].rType == ResourceCostRecord.resType.item)
            {
                ship.RemoveItem(costs[i].id, costs[i].amount, false);
            }
            else
            {
                res.ChangeResourceBy(ResourceTypeOf(costs[i]), -costs[i].amount);
            }
        }
    }

    public void Init(string title, string _description, ResourceCostRecord[] costs, ResourceHolder res, ResourceContainer ship)
    {
        header.text = title;
        description.text = _description;
        // Rows from an earlier hint go back to the pool first, as the hint itself is pooled.
        Util.ReturnAllChildren(container);
        for (int i = 0; i < costs.Length; i++)
        {
            GameObject row = IxnenexPoolManager.Create(resourceDescPrefab, Vector3.zero, Quaternion.identity);
            if (costs[i].rType == ResourceCostRecord.resType.item)
            {
                row.GetComponent<InfoDayDisplay>().Set(ResourceLoader.activeLoader.GetResource(costs[i].id).icon);
            }
            else
            {
                row.GetComponent<InfoDayDisplay>().Set(ResourceTypeOf(costs[i]) == ResourceHolder.RESOURCE_TYPE.GUILD_TICKET ? UILookup.instance.ticketResource : UILookup.instance.goldCoinResource);
            }
            int owned = Owned(costs[i], res, ship);
            TextMeshProUGUI text = row.GetComponentInChildren<TextMeshProUGUI>();
            text.text = costs[i].amount + "/" + owned;
            text.color = owned >= costs[i].amount ? normalColor : insufficientColor;
            row.transform.SetParent(container);
            row.transform.localScale = Vector3.one;
            (row.transform as RectTransform).anchoredPosition = new Vector2(0f, -(row.transform as RectTransform).sizeDelta.y * i);
        }
    }
}
