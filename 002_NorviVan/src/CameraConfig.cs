/*
 * Serializable struct of camera tuning values that can be edited as one block in the Unity
 * inspector. It holds only data, and the camera code that reads it decides what each field means.
 * Two of its fields show in the inspector as sliders limited to 0 to 1.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using NorviVan;

[Serializable]
public struct CameraConfig {
    public CameraControl.FollowMode followMode;
    public float EXPECTED_CAM_DISTANCE;
    public float cameraSpeedPerSecond;
    public float forwardDistanceAdjustment;
    public float returnSpeedMultiplier;
    public float targetPosUpdateInterval;
    public float cameraFreezeTime;
    public float minSpeedFraction;
    public Rect hardWindow;
    public Rect softWindow;
    [Range(0,1), Tooltip("0 - no lookahead, 1 - max lookahead hard window size ahead")]
    public float lookAheadK;
    [Range(0,1), Tooltip("Speed estimation filter. Bigger value slower reaction.")]
    public float speedEstimatorK;
    public float targetMaxSpeed;
}
