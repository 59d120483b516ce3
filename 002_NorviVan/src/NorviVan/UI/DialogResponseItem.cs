/*
 * Holds a dialog response's text and id, and a list row that stores such a response and shows its
 * text in a label.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace NorviVan.UI
{
    public class DialogResponseData
    {
        public string text;
        
        public int id;
    }

    public class DialogResponseItem : DataItemDisplayBase<DialogResponseData>
    {
        public TextMeshProUGUI text;
        
        public override void SetData(object obj)
        {
            base.SetData(obj);
            text.text = data.text;
        }
    }
}
