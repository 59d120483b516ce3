/*
 * Lists what a mansion redesign costs. For each cost record it takes a pooled entry, shows the
 * icon and "required/available", and tints the text when the player has too little. Items are
 * counted across the ship and mansion containers together, while guild tickets and gold come from
 * the session's resource holder. Show clears the container first, so repeated calls replace the
 * list, and lays entries out six to a row.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class MansionCostsWindow : MonoBehaviour
{
    public Transform container;
    const int PRICES_PER_ROW = 6;

    public GameObject resourceDescPrefab;

    /// <summary>
    /// Text color for when the available amount covers the cost; insufficientColor marks a
    /// shortfall.
    /// </summary>
    private Color32 normalColor = new Color32(86, 34, 72, 255);
    private Color32 insufficientColor = new Color32(236, 72, 107, 255);

    public void Show(Dictionary<string, ResourceCostHint.ResourceCostRecord> mansionCosts, ResourceContainer ship, ResourceContainer mansion)
    {
        gameObject.SetActive(true);

        Util.ReturnAllChildren(container);

        // With null costs the window still opens but stays empty.
        if (mansionCosts != null)
        {
            int mcCounter = 0;

            foreach (var p in mansionCosts)
            {
                GameObject newDescItem = IxnenexPoolManager.Create(resourceDescPrefab, Vector3.zero, Quaternion.identity);

                var t = p.Value;

                int resourceAmount = 0;

                // Item costs count what the ship and mansion hold combined. For example, 3 aboard
                // and 4 stored against a cost of 6 shows "6/7" in normalColor.
                if (t.rType == ResourceCostHint.ResourceCostRecord.resType.item)
                {
                    resourceAmount = ship.CountAmount(t.id) + mansion.CountAmount(t.id);
                    newDescItem.GetComponent<InfoDayDisplay>().Set(ResourceLoader.activeLoader.GetResource(t.id).icon);
                }
                else
                {
                    // Any non-item record whose id isn't "guild_ticket" is read as gold.
                    if (t.id == "guild_ticket")
                    {
                        newDescItem.GetComponent<InfoDayDisplay>().Set(UILookup.instance.ticketResource);
                        resourceAmount = Profile.getInstance().activeSession.resources.GetValue(ResourceHolder.RESOURCE_TYPE.GUILD_TICKET);
                    }
                    else
                    {
                        newDescItem.GetComponent<InfoDayDisplay>().Set(UILookup.instance.goldCoinResource);
                        resourceAmount = Profile.getInstance().activeSession.resources.GetValue(ResourceHolder.RESOURCE_TYPE.GOLD);
                    }
                }

                var text = newDescItem.GetComponentInChildren<TextMeshProUGUI>();
                text.text = t.amount.ToString() + "/" + resourceAmount;

                if (resourceAmount >= t.amount)
                {
                    text.color = normalColor;
                }
                else
                {
                    text.color = insufficientColor;
                }


                // The column is mcCounter % 6, spaced at container width / 6 from x 25. The row is
                // mcCounter / 6, going down by the entry height from y -55, so the seventh entry
                // (mcCounter 6) starts row 1 at column 0.
                newDescItem.transform.SetParent(container);
                (newDescItem.transform as RectTransform).anchoredPosition = new Vector2(25f + (container as RectTransform).rect.width / 6f * (mcCounter % 6),
                    -55f - (newDescItem.transform as RectTransform).sizeDelta.y * (mcCounter / 6));
                // SetParent keeps world scale, so local scale is set back to one on the entry and
                // each child to size them in the container's space.
                newDescItem.transform.localScale = Vector3.one;

                for (int i = 0; i < newDescItem.transform.childCount; i++)
                {
                    newDescItem.transform.GetChild(i).transform.localScale = Vector3.one;
                }

                mcCounter++;
            }
        }
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
