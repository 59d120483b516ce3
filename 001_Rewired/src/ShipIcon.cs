/*
 * On each enable, picks the sprite for the player's ship type, wrapping with modulo (type 4 with 3
 * sprites uses index 1), and sizes the image to that sprite's native size.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.EventSystems;

public class ShipIcon : MonoBehaviour {
    public Sprite[] spriteVariations;

    void OnEnable() {
        Image target = GetComponent<Image>();
        target.sprite = spriteVariations[(int)Profile.getInstance().activeSession.getPlayerShip().shipType % spriteVariations.Length];
        target.rectTransform.sizeDelta = spriteVariations[(int)Profile.getInstance().activeSession.getPlayerShip().shipType % spriteVariations.Length].rect.size;
    }

    void Start() {

    }

    void Update() {

    }

    void OnTriggerEnter2D(Collider2D other) {
        
    }
}
