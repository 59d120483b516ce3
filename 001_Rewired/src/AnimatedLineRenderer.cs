/*
 * Draws a polyline in UI space from a list of 2D points, using pooled line objects rotated and
 * stretched between neighbouring points, plus optional pooled markers at each point. Refresh
 * rebuilds everything from points. ChangePointIndex then moves one point, its marker and the
 * segment starting at it without a rebuild. The two object lists line up by index with points, so
 * they match only after Refresh has run on the current points.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class AnimatedLineRenderer : MonoBehaviour
{
    public Color color = Color.white;

    public List<Vector2> points;
    public GameObject uiLinePrefab;
    public GameObject pointPrefab;
    public List<GameObject> pointObjectList;
    public List<GameObject> lineObjectList;

    public void AddPoint(float x, float y) {

    }

    /// <summary>
    /// Only replaces the data; line and marker objects already shown stay on screen until Refresh
    /// is called.
    /// </summary>
    public void ClearPoints() {
        points = new List<Vector2>();
    }

    public void ChangePointIndex(int idx, float x, float y, float scale) {
        // The bounds check uses the marker list, so when no pointPrefab is set this list stays
        // empty and the call does nothing.
        if (pointObjectList.Count > idx) {
            points[idx] = new Vector2(x, y);
            (pointObjectList[idx].transform as RectTransform).anchoredPosition = new Vector2(x, y);
            (pointObjectList[idx].transform as RectTransform).localScale = Vector3.one * scale;

            // Line idx runs from point idx to idx + 1, so the last point has no line of its own.
            if (idx < lineObjectList.Count) {
                RefreshLine(lineObjectList[idx], idx);
            }
        }
    }

    /// <summary>
    /// Anchors segment i at point i, turns it toward point i + 1 and sets its width to their
    /// distance; e.g. (0,0) to (3,4) gives an angle of 53.13 degrees and a length of 5.
    /// </summary>
    public void RefreshLine(GameObject line, int i) {
        RectTransform rect = line.GetComponent<RectTransform>();

        //Angle
        float angle = Mathf.Atan2(points[i + 1].y - points[i].y, points[i + 1].x - points[i].x) * Mathf.Rad2Deg;

        rect.anchoredPosition = points[i];
        rect.eulerAngles = new Vector3(0, 0, angle);
        float length = Vector2.Distance(points[i], points[i + 1]);

        rect.GetComponent<RectTransform>().sizeDelta = new Vector2(length, rect.GetComponent<RectTransform>().sizeDelta.y);

        RawImage raw = line.GetComponent<RawImage>();
        // Sets the UV width from the length so the texture repeats rather than stretches: a 5 unit
        // line on a 64 pixel wide texture gets 5/128.
        raw.uvRect = new Rect(raw.uvRect.x, raw.uvRect.y, length / (raw.texture.width * 2), raw.uvRect.height);
        raw.color = color;
        raw.transform.localScale = Vector3.one;
    }

    public void Refresh() {
        Util.ReturnAllChildren(transform);
        pointObjectList.Clear();
        lineObjectList.Clear();

        // One segment per pair of neighbouring points, so a list of zero or one point draws no
        // lines.
        for (int i = 0; i < points.Count - 1; i++) {
            GameObject line = IxnenexPoolManager.Create(uiLinePrefab, Vector3.zero, Quaternion.identity);
            line.GetComponent<RectTransform>().SetParent(transform);
            RefreshLine(line, i);            
            lineObjectList.Add(line);
        }

        if (pointPrefab != null) {
            //Add a marker at each point of the line
            for (int i = 0; i < points.Count; i++) {
                GameObject point = IxnenexPoolManager.CreateAndRescale(pointPrefab, Vector3.zero, Quaternion.identity);
                point.transform.SetParent(transform);
                point.transform.localScale = Vector3.one;
                (point.transform as RectTransform).anchoredPosition = points[i];
                point.GetComponent<Image>().color = color;
                pointObjectList.Add(point);
            }

        }
    }
}
