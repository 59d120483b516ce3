/*
 * Each frame sets the canvas scale factor to a whole number derived from the pixel-perfect
 * camera's pixel ratio, or from the screen height when that ratio is unavailable, and applies
 * pixelsPerUnit. Values are written to the canvas only when they change or a refresh is forced,
 * and the component also runs in edit mode.
 */
using UnityEngine;
using UnityEngine.U2D;

[ExecuteAlways]
[RequireComponent(typeof(Canvas))]
public class UIScaler : MonoBehaviour
{
    public float pixelsPerUnit = 1;
    public float multiplier = 0.75f;
    [Range(0,1)]
    public float roundingOffset = 0.1f;

    private float prevScale = -1;
    private float prevPixelsPerUnit = -1;

    Canvas canvas;
    PixelPerfectCamera camera;

    private void OnEnable()
    {
        canvas = GetComponent<Canvas>();

        camera = Camera.main.GetComponent<PixelPerfectCamera>();

        // The first forced refresh is deferred through Util.RunNext.
        Util.RunNext(this, () => {  Refresh(true); });
    }
    private void Refresh(bool force = false)
    {
        // Without a camera a non-positive value is used, which selects the screen-height fallback
        // below.
        float refRatio = camera != null? camera.pixelRatio : -1.2f;

        if(refRatio <= 0)
        {
            // Integer division: a height of 1080 gives 6, while 100 gives 0, which the next line
            // raises to 1.
            refRatio = Mathf.Floor(Screen.height / 180);
            refRatio = Mathf.Max(1, refRatio);
        }

        // E.g. ratio 6, multiplier 0.75 and offset 0.1 give floor(4.6) = 4; the result is never
        // below 1.
        refRatio = Mathf.Max(1,Mathf.Floor(refRatio * multiplier + roundingOffset));

        SetScaleFactor(refRatio, force);
        SetPixelsPerUnit(pixelsPerUnit, force);
    }

    private void SetPixelsPerUnit(float value, bool force)
    {
        if(force || prevPixelsPerUnit != pixelsPerUnit)
        {
            prevPixelsPerUnit = value;
            canvas.referencePixelsPerUnit = value;
        }
    }
    private void SetScaleFactor(float value, bool force)
    {
        if(force || prevScale != value)
        {
            prevScale = value;
            canvas.scaleFactor = value;
        }
    }

    private void Update()
    {
        Refresh();
    }
}
