/*
 * At start, treats the attached text's current content as a translation key and replaces it with
 * the translated string.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class TextTranslation : MonoBehaviour {
    private Text currentText;
    private TMP_Text currentTextTmp;
    public bool replaceEnterChars;

    private void Start() {
        // A legacy Text component takes priority, and TMP_Text is looked up only when no Text is
        // found.
        currentText = GetComponent<Text>();        
        if (currentText == null) {
            currentTextTmp = GetComponent<TMP_Text>();
        }

        // Translate already converts literal backslash-n sequences for keys it finds, so this
        // extra replacement only affects text that comes back untranslated.
        if(replaceEnterChars) {
            if (currentText != null) {
                currentText.text = TranslationHandler.Translate(currentText.text).Replace("\\n", "\n");            
            } else if(currentTextTmp != null) {
                currentTextTmp.text = TranslationHandler.Translate(currentTextTmp.text).Replace("\\n", "\n");
            }
        } else {
            if (currentText != null) {
                currentText.text = TranslationHandler.Translate(currentText.text);
            } else if (currentTextTmp != null) {
                currentTextTmp.text = TranslationHandler.Translate(currentTextTmp.text).Replace("\\n", "\n");
            }
        }
        
    }

}
