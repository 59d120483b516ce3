/*
 * Moves an object in an ellipse around its starting local position, with x following sin(t) and y
 * following cos(t). On the first Update it captures the base position and picks the phase t. The
 * phase is either random, or shared through UNIVERSAL_T with other objects of the same groupIndex
 * so they move in step. AdjustBasePosBy tweens an extra offset that is added on top.
 */
using System.Collections.Generic;
using UnityEngine;

public class SamePositionRandomFloat : MonoBehaviour
{
    bool set = false;
    Vector3 basePos;
    public float maxX = 0.5f;
    public float maxY = 0.5f;
    public float speedMultiplier = 1;
    public int groupIndex = -1;
    /// <summary>
    /// Static and shared by all instances. The first member of a group to update stores its random
    /// phase, and later members copy it.
    /// </summary>
    public static Dictionary<int, float> UNIVERSAL_T = new Dictionary<int, float>();
    private float t;
    public bool wholeNumbersOnly;
    void Update()
    {
        if(!set)
        {
            if(groupIndex == -1 || !UNIVERSAL_T.ContainsKey(groupIndex))
            {
                t = Random.Range(0f, 100f);
                if (groupIndex != -1)
                {
                    UNIVERSAL_T[groupIndex] = t;
                }
            }
            else
            {
                t = UNIVERSAL_T[groupIndex];
            }
            basePos = transform.localPosition;
            set = true;
        }
        t += Time.deltaTime * speedMultiplier;
        // With wholeNumbersOnly, the offsets are truncated toward zero. For example, maxX 1.5 and
        // sin 0.9 give 1.35, which becomes 1.
        transform.localPosition = new Vector3(basePos.x + (wholeNumbersOnly ? (int)(maxX * Mathf.Sin(t)) : (maxX * Mathf.Sin(t))), basePos.y + (wholeNumbersOnly ? (int)(maxY * Mathf.Cos(t)): maxY * Mathf.Cos(t)), basePos.z) + extraPos;
    }
    Vector3 extraPos;
    /// <summary>
    /// Has no effect until the first Update has set the base position. It completes tweens
    /// targeting this GameObject before tweening extraPos to the new offset.
    /// </summary>
    public void AdjustBasePosBy(float dx, float dy, float time = 0.25f)
    {
        //lazy man's DoTween code
        if (set)
        {
            DG.Tweening.DOTween.Complete(gameObject);
            DG.Tweening.DOTween.To(() => extraPos, x => extraPos = x, new Vector3(dx, dy), time);
        }
    }
}
