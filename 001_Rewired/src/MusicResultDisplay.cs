/*
 * Writes the ok, semiok and wrong counts passed to Init into three text fields.
 */
using UnityEngine;
using TMPro;

public class MusicResultDisplay : MonoBehaviour
{
    public TextMeshProUGUI goodPos;
    public TextMeshProUGUI wrongPos;
    public TextMeshProUGUI wrongNote;

    public void Init(int ok, int semiok, int wrong)
    {
        goodPos.text = ok.ToString();
        wrongPos.text = semiok.ToString();
        wrongNote.text = wrong.ToString();
    }
}
