/*
 * Places a selection highlight around an element of width w: each arrow goes 48 units beyond half
 * the width on its side. With fitToElement set, it also resizes itself to the element's size plus
 * borderAdjustment on both axes.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
public class Selector : MonoBehaviour
{
    public RectTransform leftArrow;
    public RectTransform rightArrow;
    public Image centerImage;
    public float borderAdjustment;
    public bool fitToElement;
    public void Adjust(float w, GameObject actualParent) {
        if(leftArrow != null) {
            // For w = 200 the arrows land at x = -148 and x = 148, and their y is kept.
            leftArrow.localPosition = new Vector3(-(w / 2f) - 48f, leftArrow.localPosition.y);
        }
        if(rightArrow != null) {
            rightArrow.localPosition = new Vector3((w / 2f) + 48f, rightArrow.localPosition.y);
        }
        if(fitToElement) {
            // The check is made on actualParent's parent, while the size copied comes from
            // actualParent's own transform.
            if(actualParent.transform.parent is RectTransform) {
                RectTransform rt = actualParent.transform as RectTransform;
                (transform as RectTransform).sizeDelta = rt.sizeDelta + new Vector2(borderAdjustment, borderAdjustment);
            }
        }
    }
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
