/*
 * Pulses the shader float _OneColorStrength on a private copy of an Image's material, following
 * |sin(t·speedMultiplier)| scaled into the range from strengthMin to strengthMin+strengthDiff and
 * capped at 1. The copy is made on the first enable only, the timer restarts on every enable, and
 * the copy is destroyed with the component.
 */
using UnityEngine;
using UnityEngine.UI;

public class ColorStrengthChanger : MonoBehaviour
{

    public float strengthMin;
    public float strengthDiff;
    public Image target;

    private bool materialApplied;

    private float t = 0.0f;
    public float speedMultiplier = 1.0f;
    private Material createdMaterial;
    void OnEnable()
    {
        if (!materialApplied)
        {
            // Copying the material keeps other Images that share the original from pulsing too.
            createdMaterial = new Material(target.material);
            createdMaterial.hideFlags = HideFlags.HideAndDontSave;
            target.material = createdMaterial;
            materialApplied = true;
        }
        t = 0.0f;
    }

    private void Update()
    {
        t += Time.deltaTime;
        if (materialApplied)
        {
            // For example, strengthMin 0.2 with strengthDiff 0.5 peaks at 0.7, while strengthDiff
            // 1 would peak at 1.2 and be capped to 1.
            createdMaterial.SetFloat("_OneColorStrength", Mathf.Min(strengthMin + Mathf.Abs(Mathf.Sin(t * speedMultiplier)) * strengthDiff, 1.0f));
        }
    }

    private void OnDestroy()
    {
        if (materialApplied)
        {
            DestroyImmediate(createdMaterial);
        }
    }
}
