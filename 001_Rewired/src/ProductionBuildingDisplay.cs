/*
 * Fills a panel with a header, an optional subheader and a grid of per-day resource entries, and
 * resizes the panel to fit the grid.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ProductionBuildingDisplay : MonoBehaviour
{
	public TextMeshProUGUI header;

	public TextMeshProUGUI subheader;

	public GameObject resourceDescPrefab;

	private const float LINE_SIZE = 32f;

	private const float GAP_SIZE = 6f;

	public int itemsPerLine = 2;

	public void Init(string _name, ResourceCostHint.ResourceCostRecord[] costs)
	{
		header.text = _name;
		float subheaderHeight = 0f;
		if (subheader != null)
		{
			subheader.text = TranslationHandler.Translate("goods_produced");
			subheaderHeight = subheader.rectTransform.sizeDelta.y;
		}
		// Hands back the existing InfoDayDisplay children first, so calling Init again does not
		// stack entries.
		Util.ReturnAllChildrenOfType<InfoDayDisplay>(base.transform);
		int costCount = 0;
		if (costs != null)
		{
			costCount = costs.Length;
		}
		base.transform.localScale = Vector3.one;
		(base.transform as RectTransform).sizeDelta = new Vector2((base.transform as RectTransform).sizeDelta.x, 6f + header.rectTransform.sizeDelta.y + subheaderHeight + (costCount / itemsPerLine) * 32f + (costCount % itemsPerLine) * 32f + 12f);
		int entryIndex = 0;
		if (costs != null)
		{
			foreach (ResourceCostHint.ResourceCostRecord resourceCostRecord in costs)
			{
				GameObject gameObject = IxnenexPoolManager.Create(resourceDescPrefab, Vector3.zero, Quaternion.identity);
				// Items show their resource icon. For other types, "guild_ticket" shows the ticket
				// icon and anything else shows the gold coin.
				if (resourceCostRecord.rType == ResourceCostHint.ResourceCostRecord.resType.item)
				{
					gameObject.GetComponent<InfoDayDisplay>().Set(ResourceLoader.activeLoader.GetResource(resourceCostRecord.id).icon);
				}
				else if (resourceCostRecord.id == "guild_ticket")
				{
					gameObject.GetComponent<InfoDayDisplay>().Set(UILookup.instance.ticketResource);
				}
				else
				{
					gameObject.GetComponent<InfoDayDisplay>().Set(UILookup.instance.goldCoinResource);
				}
				// An amount of 0 shows the translated "off" text instead of a per-day count.
				if (resourceCostRecord.amount == 0)
				{
					gameObject.GetComponentInChildren<TextMeshProUGUI>().text = TranslationHandler.Translate("off");
				}
				else
				{
					gameObject.GetComponentInChildren<TextMeshProUGUI>().text = string.Format(TranslationHandler.Translate("per_day_counter"), resourceCostRecord.amount);
				}
				gameObject.transform.SetParent(base.transform);
				(gameObject.transform as RectTransform).anchoredPosition = new Vector2(4 + 270 / itemsPerLine * (entryIndex % itemsPerLine), -(6f + header.rectTransform.sizeDelta.y + subheaderHeight + (gameObject.transform as RectTransform).sizeDelta.y * (entryIndex / itemsPerLine)));
				entryIndex++;
				gameObject.transform.localScale = Vector3.one;
				for (int j = 0; j < gameObject.transform.childCount; j++)
				{
					gameObject.transform.GetChild(j).transform.localScale = Vector3.one;
				}
			}
		}
	}
}
