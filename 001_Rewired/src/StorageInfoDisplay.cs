/*
 * Lists a storage's occupied slots as icon and amount cells in a two-column grid under the name.
 * The panel is resized for the number of occupied slots before the cells are created.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class StorageInfoDisplay : MonoBehaviour
{

    public TextMeshProUGUI name;
    public GameObject descriptionPrefab;

    public void Init(ResourceContainer inventory, string _name)
    {
        name.text = _name;
        // Returns previously shown cells to the pool so repeated Init calls do not stack entries.
        Util.ReturnAllChildrenOfType<InfoDayDisplay>(transform);

        // Empty slots are skipped, so only non-null items count toward the height.
        int itemCount = 0;
        for (int i = 0; i < inventory.storageCapacity; i++)
        {
            var item = inventory.GetItemAt(i);
            if (item != null)
                itemCount++;
        }

        transform.localScale = Vector3.one;
        (transform as RectTransform).sizeDelta = new Vector2((transform as RectTransform).sizeDelta.x, name.rectTransform.sizeDelta.y + 32 * (itemCount / 2) + (itemCount % 2 == 1 ? 32 : 0) + 12);

        int itemsAdded = 0;

        for (int i = 0; i < inventory.storageCapacity; i++)
        {
            var item = inventory.GetItemAt(i);
            if (item != null)
            {
                GameObject temp = IxnenexPoolManager.Create(descriptionPrefab, Vector3.zero, Quaternion.identity);
                temp.GetComponent<InfoDayDisplay>().Set(ResourceLoader.activeLoader.GetResource(item.key).icon);
                // The amount is passed through the translator as a string.
                temp.GetComponentInChildren<TextMeshProUGUI>().text = TranslationHandler.Translate(item.amount + "");
                temp.transform.SetParent(transform);
                (temp.transform as RectTransform).anchoredPosition = new Vector2(4 + 135 * (itemsAdded % 2), -(name.rectTransform.sizeDelta.y + (temp.transform as RectTransform).sizeDelta.y * (itemsAdded / 2)));
                itemsAdded++;
                // Scales are reset to one, including those of direct children, after reparenting
                // under the panel.
                temp.transform.localScale = Vector3.one;
                for (int c = 0; c < temp.transform.childCount; c++)
                {
                    temp.transform.GetChild(c).transform.localScale = Vector3.one;
                }
            }
        }
    }
}
