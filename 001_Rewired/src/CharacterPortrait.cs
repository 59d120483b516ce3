/*
 * Shows a character portrait in a UI Image, choosing the sprite by a string key and sizing the
 * image to the sprite's pixel size times a scale. An empty key hides the image instead.
 */
using UnityEngine;

using UnityEngine.UI;
using UnityEngine.Events;

public class CharacterPortrait : MonoBehaviour
{

    public Image characterImage;
    public Sprite uncleSprite;
    public Sprite ashSprite;
    public Sprite carrotSprite;
    public Sprite carrotSpriteSad;
    public Sprite wisemanSprite;
    public Sprite yvoSprite;
    public Sprite oraSprite;
    public Sprite ianSprite;
    public Sprite neaSprite;
    public Sprite iraSprite;
    public Sprite iraSpriteGrumpy;
    public Sprite samSprite;
    public Sprite octoSpriteNormal;
    public Sprite octoSpriteDefeated;

    public void Show(string key)
    {
        // Only the empty string hides the portrait. A null key takes the other branch and matches
        // no case.
        if (key == "")
        {
            characterImage.enabled = false;

        } else
        {
            characterImage.enabled = true;
            // Most keys draw at three times the sprite's pixel size, and the two octo keys use
            // two.
            int scaleValue = 3;
            switch (key)
            {
                case "ash":
                    characterImage.sprite = ashSprite;
                    break;
                case "uncle":
                    characterImage.sprite = uncleSprite;
                    break;
                case "carrot":
                    characterImage.sprite = carrotSprite;
                    break;
                case "sad_carrot":
                    characterImage.sprite = carrotSpriteSad;
                    break;
                case "wiseman":
                    characterImage.sprite = wisemanSprite;
                    break;
                case "yvo":
                    characterImage.sprite = yvoSprite;
                    break;
                case "ora":
                    characterImage.sprite = oraSprite;
                    break;
                case "ian":
                    characterImage.sprite = ianSprite;
                    break;
                case "nea":
                    characterImage.sprite = neaSprite;
                    break;
                case "ira":
                    characterImage.sprite = iraSprite;
                    break;
                case "ira_grumpy":
                    characterImage.sprite = iraSpriteGrumpy;
                    break;
                case "sam":
                    characterImage.sprite = samSprite;
                    break;
                case "octo_normal":
                    scaleValue = 2;
                    characterImage.sprite = octoSpriteNormal;
                    break;
                case "octo_defeated":
                    scaleValue = 2;
                    characterImage.sprite = octoSpriteDefeated;
                    break;
            }
            // For example, a 64×80 sprite at scale 3 becomes 192×240, and at scale 2 it becomes
            // 128×160.
            characterImage.rectTransform.sizeDelta = new Vector2(characterImage.sprite.rect.width * scaleValue, characterImage.sprite.rect.height * scaleValue);
        }
    }

}
