/*
 * Animates a pointer that repeatedly slides from a start point to a target. The target is either a
 * screen position or a world position projected through the main camera.
 */
using UnityEngine;

public class UINavHelper : MonoBehaviour {

    float lifeTime;
    Vector2 uiTarget;
    bool isUiTarget;
    public void Init(Vector2 _target, bool _isUiTarget)
    {
        gameObject.SetActive(true);
        lifeTime = 0;
        uiTarget = _target;
        isUiTarget = _isUiTarget;
    }
        
    float POINTERTIME = 2f;
    public void Update()
    {
        lifeTime += Time.deltaTime;
        Vector2 finalTarget = isUiTarget ? uiTarget : (Vector2)Camera.main.WorldToScreenPoint(uiTarget);
        if(SingletonTemplate<ControllerEngine>.instance.activeControllerType[0] == ControllerEngine.CONTROL_TYPE.GAMEPAD)
            transform.position = Vector3.Lerp(Vector2.zero, finalTarget, (lifeTime  % POINTERTIME) / POINTERTIME);
        else
            transform.position = Vector3.Lerp(Input.mousePosition, finalTarget, (lifeTime % POINTERTIME) / POINTERTIME); 
    }

}
