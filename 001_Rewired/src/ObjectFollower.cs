/*
 * Snaps this object to a target's world position each frame, and stays put while no target is set.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class ObjectFollower : MonoBehaviour {
    private GameObject target;
    public void Init(GameObject _target) {
        target = _target;
    }

    void Update() {
        if (target != null) {
            transform.position = target.transform.position;
        }
    }
}
