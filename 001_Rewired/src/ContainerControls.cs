using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Storage window: shows one container, or two side by side where pressing a slot moves its goods
/// to the other side. A move rule can replace the plain move (trading, paying per unit).
/// </summary>
public class ContainerControls : MonoBehaviour
{
    /// <summary>
    /// Moves goods of slot from one container to the other; false when nothing could move.
    /// </summary>
    public delegate bool MoveRule(ResourceContainer from, ResourceContainer to, int slot);

    public GamepadMultiRowMenu menu;
    public RectTransform[] panels = new RectTransform[2];
    public TextMeshProUGUI[] headers = new TextMeshProUGUI[2];
    public GameObject slotPrefab;
    public Button closeButton;

    private ResourceContainer[] shown = new ResourceContainer[2];
    private MoveRule moveRule;
    private MenuManager.OnActionCallback onClose;

    const int SLOTS_PER_ROW = 4;
    const float SLOT_SIZE = 40f;
    private static readonly Vector2 HiddenPos = new Vector2(0f, -1500f);

    public void ViewSingleStorage(ResourceContainer container, Vector3 pos, string title)
    {
        Open(container, title, null, "", null, null, pos);
    }

    public void ViewExchange(ResourceContainer left, string leftTitle, ResourceContainer right, string rightTitle, MoveRule rule, MenuManager.OnActionCallback _onClose)
    {
        Open(left, leftTitle, right, rightTitle, rule, _onClose, Vector2.zero);
    }

    void Open(ResourceContainer left, string leftTitle, ResourceContainer right, string rightTitle, MoveRule rule, MenuManager.OnActionCallback _onClose, Vector2 pos)
    {
        shown[0] = left;
        shown[1] = right;
        headers[0].text = leftTitle;
        headers[1].text = rightTitle;
        panels[1].gameObject.SetActive(right != null);
        moveRule = rule != null ? rule : MoveStack;
        onClose = _onClose;
        MenuManager.OpenWithOverlay(gameObject, menu.gameObject, menu, HiddenPos, () => {
            menu.RefreshIndicator();
        }, pos);
        Refresh();
    }

    void Refresh()
    {
        menu.ClearButtons(true);
        for (int side = 0; side < shown.Length; side++)
        {
            if (shown[side] == null)
            {
                continue;
            }
            for (int i = 0; i < shown[side].storageCapacity; i++)
            {
                GameObject slot = IxnenexPoolManager.Create(slotPrefab, Vector3.zero, Quaternion.identity);
                slot.transform.SetParent(panels[side]);
                slot.transform.localScale = Vector3.one;
                (slot.transform as RectTransform).anchoredPosition = new Vector2(SLOT_SIZE * (i % SLOTS_PER_ROW), -SLOT_SIZE * (i / SLOTS_PER_ROW));
                ResourceContainer.StoredItem item = shown[side].GetItemAt(i);
                slot.GetComponent<InfoDayDisplay>().Set(item != null ? ResourceLoader.activeLoader.GetResource(item.key).icon : null);
                slot.GetComponentInChildren<TextMeshProUGUI>().text = item != null ? item.amount.ToString() : "";
                Button button = slot.GetComponent<Button>();
                // A fresh event, so a pooled slot does not keep the listener of its last use.
                button.onClick = new Button.ButtonClickedEvent();
                int from = side, slotIdx = i;
                button.onClick.AddListener(() => Move(from, slotIdx));
                menu.Add(button, i / SLOTS_PER_ROW);
            }
        }
        // Close goes on its own row below the slots.
        menu.Add(closeButton, menu.rows.Length);
    }

    void Move(int side, int slot)
    {
        if (shown[1] == null || shown[side].GetItemAt(slot) == null)
        {
            return;
        }
        if (moveRule(shown[side], shown[1 - side], slot))
        {
            MusicHolder.instance.PlayItemPlacedSound();
        }
        else
        {
            MusicHolder.instance.PlayButtonCancel();
        }
        Refresh();
        menu.RefreshIndicator();
    }

    /// <summary>
    /// Moves the whole stack, or as much of it as fits.
    /// </summary>
    public static bool MoveStack(ResourceContainer from, ResourceContainer to, int slot)
    {
        ResourceContainer.StoredItem item = from.GetItemAt(slot);
        int moved = item.amount - to.Add(item.key, item.amount, ResourceLoader.GetMaxStackSize(item.key)).notAdded;
        from.RemoveAt(slot, moved);
        return moved > 0;
    }

    public void Close()
    {
        MenuManager.CloseWithOverlay(gameObject, menu.gameObject, menu, HiddenPos, onClose);
    }
}
