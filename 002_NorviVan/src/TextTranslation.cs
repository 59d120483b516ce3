/*
 * Once at Start, replaces the text of a sibling Text, or of a TMP_Text when there is no Text, with
 * its translation, using the current text as the key.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class TextTranslation : MonoBehaviour
{
    Text currentText;
    TMP_Text currentTextTmp;

    public bool replaceEnterChars = false;
    // Start is called before the first frame update
    void Start()
    {
        currentText = GetComponent<Text>();

        if(currentText == null)
        {
            currentTextTmp = GetComponent<TMP_Text>();
        }

        // replaceEnterChars adds a pass turning literal backslash-n into newlines. Translate
        // already does this for found keys, so the pass only matters for text with no translation.
        // TMP text gets the pass in both branches.
        if (replaceEnterChars)
        {
            if(currentText != null)
            {
                currentText.text = TranslationHandler.Translate(currentText.text).Replace("\\n", "\n");
            }
            else if(currentTextTmp != null)
            {
                currentTextTmp.text = TranslationHandler.Translate(currentTextTmp.text).Replace("\\n", "\n");
            }
        }
        else
        {
            if(currentText != null)
            {
                currentText.text = TranslationHandler.Translate(currentText.text);
            }
            else if(currentTextTmp != null)
            {
                currentTextTmp.text = TranslationHandler.Translate(currentTextTmp.text).Replace("\\n", "\n");
            }
        }
            
    }
}
