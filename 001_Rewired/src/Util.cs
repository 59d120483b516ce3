using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class Util {
    public static Color TRANSPARENT = new Color(0, 0, 0, 0);

	public const float LEFT_BORDER = -350f;
	public const float RIGHT_BORDER = 350f;
	public const float TOP_BORDER = 170f;
	public const float BOTTOM_BORDER = -170f;

	public const float MOVEMENT_BORDER_LEFT = -300f;
	public const float MOVEMENT_BORDER_RIGHT = 300f;
	public const float MOVEMENT_BORDER_TOP = 165f;
	public const float MOVEMENT_BORDER_BOTTOM = -165f;
	public const float BORDER_RATIO = 2.0588235294117647058823529411765f;

	public const float OBJECT_DESTROY_BORDER_RIGHT = 1050f;
	public const float OBJECT_DESTROY_BORDER_LEFT = -1050f;

	public const float OBJECT_DESTROY_BORDER_TOP = +510f;
	public const float OBJECT_DESTROY_BORDER_BOTTOM = -510f;


	public const int UI_MAX_WIDTH = 1920;
	public const int UI_MAX_HEIGHT = 1080;

    public delegate void VoidCallback();
    public delegate void VoidIndexedCallback(int index);

    internal static Quaternion RandomAngle() {
        return Quaternion.Euler(0f, 0f, (float)Random.Range(0, 360));
    }

    public delegate void PostExpandCall();

    public static IEnumerator IncreaseOverTimeFromPoint(GameObject obj, float ftime, Vector3 origin, bool unscaledTime, PostExpandCall p = null) {
        float currentTime = 0f;
        Vector3 startingScale = new Vector3(0f, 0f, 0f);
        Vector3 targetScale = new Vector3(1f, 1f, 1f);
        RectTransform r = obj.GetComponent<RectTransform>();
        Vector3 dest = r.position;

        while (currentTime / ftime <= 1f) {
            if(unscaledTime) currentTime += Time.unscaledDeltaTime;
            else currentTime += Time.deltaTime;
            obj.transform.localScale = Vector3.Lerp(startingScale, targetScale, Mathf.SmoothStep(0f, 1f, currentTime / ftime));
            r.position = Vector3.Lerp(origin, dest, Mathf.SmoothStep(0f, 1f, currentTime / ftime));
            yield return null;
        }


        if (p != null){
            p();
        }
    }

    public static IEnumerator FadeColor(Graphic obj, float ftime, Color startColor, Color endColor, bool unscaledTime, PostExpandCall p = null) {
        float currentTime = 0f;

        while (currentTime <= ftime) {
            if (unscaledTime) currentTime += Time.unscaledDeltaTime;
            else currentTime += Time.deltaTime;
            obj.color = Color.Lerp(startColor, endColor, Mathf.SmoothStep(0f, 1f, currentTime / ftime));
            yield return null;
        }
        if (p != null)
        {
            p();
        }
    }

    public static IEnumerator DecreaseOverTimeFromPoint(GameObject obj, float ftime, Vector3 origin, PostExpandCall p = null) {
        float currentTime = 0f;
        Vector3 startingScale = new Vector3(1f, 1f, 1f);
        Vector3 targetScale = new Vector3(0f, 0f, 0f);
        RectTransform r = obj.GetComponent<RectTransform>();
        Vector3 dest = r.position;


        while (currentTime / ftime <= 1f) {
            currentTime += Time.deltaTime;
            obj.transform.localScale = Vector3.Lerp(startingScale, targetScale, Mathf.SmoothStep(0f, 1f, currentTime / ftime));
            r.position = Vector3.Lerp(dest, origin, Mathf.SmoothStep(0f, 1f, currentTime / ftime));
            yield return null;
        }

        if (p != null){
            p();
        }
    }

    public static IEnumerator MoveOverTime(GameObject obj, float ftime, Vector3 target, PostExpandCall p = null) {
        float currentTime = 0f;
        RectTransform r = obj.GetComponent<RectTransform>();
        Vector3 dest = r.position;


        while (currentTime / ftime <= 1f) {
            currentTime += Time.deltaTime;
            r.position = Vector3.Lerp(dest, target, Mathf.SmoothStep(0f, 1f, currentTime / ftime));
            yield return null;
        }

        if (p != null){
            p();
        }
    }

	public struct DistanceWeight{
		public float distanceMax,distanceMin,weight;
		public DistanceWeight(float _dMax,float _dMin,float _weight){
			distanceMax = _dMax;
			distanceMin = _dMin;
			weight = _weight;
		}
	}

    public static void ShuffleList<T>(ref List<T> list) {
        for (int i = 0; i < list.Count; i++) {

            T v = list[i];

            int rand = Random.Range(i, list.Count);

            list[i] = list[rand];
            list[rand] = v;
        }
    }

    public static List<int> FillIndexList(int amount) {
        List<int> retVal = new List<int>();
        for (int i = 0; i < amount; i++) {
            retVal.Add(i);
        }
        return retVal;
    }

    public static IEnumerator ExpandText(Text text, Color targetColor, Vector3 targetScale, float expandTime, float shrinkTime, bool unscaledTime) {
        Color initialColor = text.color;
        Vector3 initialScale = text.transform.localScale;
        float t = 0f;
        while (t < expandTime) {
            if(unscaledTime) t += Time.unscaledDeltaTime;
            else t += Time.deltaTime;

            text.color = Color.Lerp(initialColor, targetColor, Mathf.SmoothStep(0, 1, t / expandTime));
            text.transform.localScale = Vector3.Lerp(initialScale, targetScale, Mathf.SmoothStep(0, 1, t / expandTime));
            yield return null;
        }

        t = 0f;
        while (t < shrinkTime) {

            if (unscaledTime) t += Time.unscaledDeltaTime;
            else t += Time.deltaTime;

            text.color = Color.Lerp(initialColor, targetColor, Mathf.SmoothStep(1, 0, t / shrinkTime));
            text.transform.localScale = Vector3.Lerp(initialScale, targetScale, Mathf.SmoothStep(1, 0, t / shrinkTime));
            yield return null;
        }
    }

    public static IEnumerator Rescale(GameObject obj, Vector3 finalScale, float time) {
        Vector3 startScale = obj.transform.localScale;
        float t = 0f;
        while (t < time) {
            t += Time.deltaTime;
            obj.transform.localScale = Vector3.Lerp(startScale, finalScale, Mathf.SmoothStep(0, 1, t / time));
            yield return null;
        }

        obj.transform.localScale = finalScale;
    }

    //depends on IxnenexPoolSystem
    public static void ReturnAllChildren(Transform parent) {
        for (int i = parent.childCount - 1; i >= 0; i--) {
            Transform child = parent.GetChild(i);
            child.SetParent(null);
            IxnenexPoolManager.Return(child.gameObject);
        }
    }

    public static void ReturnAllChildrenOfType<T>(Transform parent) {
        for (int i = parent.childCount - 1; i >= 0; i--) {
            Transform child = parent.GetChild(i);
            if (child.GetComponent<T>() != null) {
                child.SetParent(null);
                IxnenexPoolManager.Return(child.gameObject);
            }
        }
    }

    public static int RandomSign() {
        return Random.value < 0.5 ? 1 : -1;
    }

    public static List<int> RandomEvenDistribution(int amount, int maxNotIncluded) {
		List<int> retVal = new List<int>();
		int step = maxNotIncluded / amount;
		int startingNumber = Random.Range(0,maxNotIncluded);
		for(int i=0; i<amount; i++){
			retVal.Add((Random.Range(startingNumber,startingNumber+step)%maxNotIncluded));
			startingNumber += step;
			if(startingNumber >= maxNotIncluded) startingNumber %= maxNotIncluded;
		}

		return retVal;
    }
	
	public static Vector2 RandomWeightedCoordinateDistributionAmongPoints(List<Vector2> pointList,List<DistanceWeight> distanceWeights,Vector2 centerPoint){
		float sumWeights = 0f;
		for(int i=0;i<distanceWeights.Count;i++){
			sumWeights += distanceWeights[i].weight;
		}

		float randomWeight = Random.Range(0f,sumWeights);
		
		float runningSumWeights = 0f;
		int indexOfChosenRange = -1;
		do {
			indexOfChosenRange++;
			runningSumWeights += distanceWeights[indexOfChosenRange].weight;
		} while(randomWeight > runningSumWeights);
		
		float minDistance = distanceWeights[indexOfChosenRange].distanceMin;
		float maxDistance = distanceWeights[indexOfChosenRange].distanceMax;
		
		ShuffleList<Vector2>(ref pointList);
		
		for(int i=0;i<pointList.Count;i++){
			float distanceOfCurrentPoint = Vector2.Distance(pointList[i],centerPoint);
			if(distanceOfCurrentPoint <= maxDistance && distanceOfCurrentPoint >= minDistance){
				return pointList[i];
			}
		}

        return pointList[Random.Range(0, pointList.Count)];

    }

    [Conditional("UNITY_EDITOR")]
    public static void DebugLog(string str) {
#if UNITY_EDITOR
        UnityEngine.Debug.Log(str);
#endif
    }

    [Conditional("UNITY_EDITOR")]
    public static void DebugError(string str) {
#if UNITY_EDITOR
        UnityEngine.Debug.LogError(str);
#endif
    }

    [Conditional("UNITY_EDITOR")]
    public static void DebugWarning(string str) {
#if UNITY_EDITOR
        UnityEngine.Debug.LogWarning(str);
#endif
    }

    public static float SqrtEvenSidedTriangle(float side) {
        return Mathf.Sqrt(side * side * 2);
	}
	
	public static void AddEventTriggerListener(EventTrigger trigger, EventTriggerType eventType, VoidCallback callback)
    {
        if (callback != null){
            EventTrigger.Entry entry = new EventTrigger.Entry();
            entry.eventID = eventType;
            entry.callback = new EventTrigger.TriggerEvent();
            entry.callback.AddListener((data) => { callback(); });
            trigger.triggers.Add(entry);
        }
    }

    public static void SortTwo(ref int x1, ref int x2){
        if(x1 > x2){
            int tmp = x2;
            x2 = x1;
            x1 = tmp;
        }
    }

    public static void ScrollGamepad(ScrollRect scrollRect, float scrollDir, float scrollSpeed){
        float newScroll = scrollRect.normalizedPosition.y - scrollSpeed * Time.deltaTime * scrollDir;
        if(newScroll < 0f) newScroll = 0f;
        else if (newScroll > 1f) newScroll = 1f;
        scrollRect.normalizedPosition = new Vector2(0f, newScroll);
    }

	public static void ScrollDown(ScrollRect scrollableRect,float amount = .1f){
		scrollableRect.normalizedPosition = new Vector2(0, Mathf.Max(0f,scrollableRect.normalizedPosition.y-amount));
	}

	public static void ScrollUp(ScrollRect scrollableRect,float amount = .1f){
		scrollableRect.normalizedPosition = new Vector2(0, Mathf.Min(1f,scrollableRect.normalizedPosition.y+amount));
	}

}
