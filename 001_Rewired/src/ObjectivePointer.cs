/*
 * Turns this object toward a target every frame and shrinks it as the target gets close. Init must
 * run before the first Update.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class ObjectivePointer : MonoBehaviour {
    public Image image;
    public GameObject returnHint;
    private GameObject target;
    private float baseScale;
    private const float SPEED = 10f;
    private float MIN_DISTANCE = 500f;
    private float objectiveDist;
    public void Init(GameObject _target, bool showTip, float _baseScale = 0.75f, float _minDist = 500f) {
        baseScale = _baseScale;
        target = _target;
        transform.localScale = Vector3.one * baseScale;
        MIN_DISTANCE = _minDist;
        if (showTip) {
            returnHint.gameObject.SetActive(true);
        } else {
            returnHint.gameObject.SetActive(false);
        }

    }

    public void Update() {
        Vector3 rotationDir = (target.transform.position - transform.position);
        float angle = Mathf.Atan2(rotationDir.y, rotationDir.x) * Mathf.Rad2Deg;
        // Subtracting 90 degrees turns the object's local up axis, not its right axis, toward the
        // target.
        transform.rotation = Quaternion.Euler(0, 0, angle - 90);

        if (returnHint.activeInHierarchy) {
            returnHint.transform.rotation = Quaternion.Euler(0, 0, 360 - transform.rotation.z);
        }
        objectiveDist = Vector2.Distance(target.transform.position, transform.position);

        if (objectiveDist < MIN_DISTANCE) {
            // With MIN_DISTANCE 500 and baseScale 0.75, a distance of 400 gives (400-150)/500 =
            // 0.5, SmoothStep 0.5 and scale 0.375. At 150 or less, SmoothStep clamps to 0 and the
            // pointer vanishes.
            transform.localScale = Vector3.one * baseScale * Mathf.SmoothStep(0, 1, Mathf.Min(1, (objectiveDist - 150) / (MIN_DISTANCE)));
        } else {
            transform.localScale = Vector3.one * baseScale;
        }
    }
}
