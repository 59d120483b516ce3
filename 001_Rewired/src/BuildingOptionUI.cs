/*
 * One clickable row of the building menu. Init sets the caption, stores the click and hover
 * callbacks, and picks the icon sprite for the option's icon type. The icon is drawn at twice the
 * sprite's pixel size. Selecting the row runs the hover callback, deselecting it hides the hint,
 * and clicking plays the confirm sound before running the click callback.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class BuildingOptionUI : MonoBehaviour
{
    public TextMeshProUGUI caption;
    public Image iconImage;
    public BuildingOptionUI.IconRecord[] possibleIcons;
    BuildingProcessor.BuildingOption.Callback clickCallback;
    BuildingProcessor.BuildingOption.HoverCallback hoverCallback;

    #region IconRecord type

    /// <summary>
    /// Serializable so the icon table can be filled in the inspector.
    /// </summary>
    [System.Serializable]
    public struct IconRecord
    {
        public BuildingProcessor.BuildingOption.ICON_TYPE iconType;
        public Sprite sprite;
    }
    #endregion
    public void Init(BuildingProcessor.BuildingOption.ICON_TYPE icon, string _text, BuildingProcessor.BuildingOption.Callback _callback, BuildingProcessor.BuildingOption.HoverCallback _hoverCallback)
    {
        caption.text = _text;
        clickCallback = _callback;
        hoverCallback = _hoverCallback;

        // The loop doesn't stop at the first match, so the last matching entry wins. With no
        // match, a pooled row keeps its previous sprite.
        for (int i = 0; i < possibleIcons.Length; i++)
        {
            if (possibleIcons[i].iconType == icon)
            {
                iconImage.sprite = possibleIcons[i].sprite;

                iconImage.rectTransform.sizeDelta = new Vector2(iconImage.sprite.rect.width * 2, iconImage.sprite.rect.height * 2);
            }
        }
    }

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void OnClick()
    {
        MusicHolder.instance.PlayButtonConfirm();

        if (clickCallback != null)
        {
            clickCallback.Invoke();
        }

    }

    public void OnSelect()
    {
        if (hoverCallback != null)
        {
            hoverCallback.Invoke();
        }
    }

    /// <summary>
    /// The hint is hidden only for rows that have a hover callback, since only those show one.
    /// </summary>
    public void OnDeselect()
    {
        if (hoverCallback != null)
        {
            EffectDirector.activeDirector.HideHint();
        }
    }
}
