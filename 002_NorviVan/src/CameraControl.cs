/*
 * Moves a camera along the x axis to follow a target, in one of two modes chosen by
 * config.followMode. In XWithLookahead mode, Update measures the target's speed each frame and
 * tracks its peak. While the target moves near that peak, the camera leads it by
 * forwardDistanceAdjustment; once it has been slowing for cameraFreezeTime, the camera settles on
 * the target itself. In XWindow mode, Update smooths a velocity estimate into a look-ahead point
 * and keeps the camera inside viewport-defined windows placed around that point and around the
 * target. SetTarget resets the shared tracking state, and Awake calls it, so target must be
 * assigned before Awake.
 */
using System;
using UnityEngine;


[Serializable]
public class CameraControl : MonoBehaviour
{
    
    public enum FollowMode { XWithLookahead, XWindow };
    
    public CameraConfig config = new CameraConfig
	{
        followMode              = FollowMode.XWithLookahead,
        EXPECTED_CAM_DISTANCE   = 100.0f,
        cameraSpeedPerSecond    = 180,
        forwardDistanceAdjustment = 120,
        returnSpeedMultiplier    = 0.5f,
        targetPosUpdateInterval = 0.2f,
        cameraFreezeTime = 0.5f,
        speedEstimatorK          = 0.1f, 
        targetMaxSpeed =50,
    };
     
     public GameObject target;  
     private Vector3 targetCameraPos;  
    
    private float idleTime = 0;
    private float movementDelta = 0;
    private Vector3 lastTargetPos;
    private Camera camera;
    private float maxMovementPerSecond;
    private float jumpSize = 30;
    public void SetTarget(GameObject _target, bool instant) 
    {
        target = _target;
        // Resetting lastTargetPos stops the first speed sample after a switch from measuring the
        // jump between the old and new targets.
        lastTargetPos = target.transform.position;
        speedEstimate = Vector3.zero;
        switch (config.followMode) 
        {
              case FollowMode.XWithLookahead:                     
                  targetCameraPos = transform.position;
                  targetCameraPos.x = target.transform.position.x;
                  if (instant) 
                  {
                      transform.position = targetCameraPos;      
                  }
                  // Clearing the peak speed puts Update in its stopping branch until the new
                  // target moves at 1 unit per second or more.
                  maxMovementPerSecond = 0;
                  break;
              case FollowMode.XWindow:           
                  var pos = transform.position;
                  pos.x = target.transform.position.x;
                  if (instant) 
                  {
                      transform.position = pos;                  
                  }                              
                  break;
        }
    }
    
    
    void Awake()
    {
        camera = GetComponent<Camera>();        
		SetTarget(target, true); 
    }

    
    void Start()
    {       
        
    }
    
    public Rect ViewportRectToWorld(Camera camera, Rect rect) 
    {
        var result = new Rect();
        // Treats rect.position as an offset from the viewport centre: a rect at (0,0) with size
        // (0.2,0.2) becomes (0.4,0.4)-(0.6,0.6), a box centred on screen.
        rect.position += new Vector2(0.5f, 0.5f) - (rect.size * 0.5f);
        result.min = camera.ViewportToWorldPoint(rect.min);
        result.max = camera.ViewportToWorldPoint(rect.max);
        return result;
    }
    
    public Rect ViewportRectTarget(Camera camera, Rect rect, Vector2 target)
    {
        var result = ViewportRectToWorld(camera, rect);
        // Keeps the rectangle's offset from the camera position but measures it from target,
        // moving the box by target minus the camera position.
        result.position = target + (result.position - (Vector2)camera.transform.position);
        return result;
    }
    
    Vector3 speedEstimate = Vector3.zero;
    void EstimateSpeed() 
    {
        if (target != null) 
        {            
            if (Time.deltaTime < 0.0001f) return;
            // Frame-rate independent smoothing where the old estimate keeps weight K =
            // speedEstimatorK^dt. With 0.1 and dt = 1/60, K ≈ 0.962, so after one second of frames
            // the old estimate keeps a weight of about 0.1.
            var K = Mathf.Pow(config.speedEstimatorK, Time.deltaTime);
            var rb = target.GetComponent<Rigidbody2D>();
            if (rb != null) 
            {
                var rbvelo = rb.velocity;
                // A Rigidbody2D velocity is used only above 0.1 units per second. A slower or
                // absent body falls back to measuring position change, which also covers targets
                // moved by their transform.
                if (rbvelo.sqrMagnitude > 0.01f) 
                {
                    speedEstimate = Vector3.Lerp(rb.velocity, speedEstimate, K);
                    return;
                }            
            }
            
            // This is current minus last, so the sign matches the direction of travel.
            var deltaPos = (target.transform.position - lastTargetPos);
            // A jump longer than jumpSize (30 units, compared squared) counts as zero velocity, so
            // a teleport does not swing the look-ahead.
            if (deltaPos.sqrMagnitude > jumpSize * jumpSize) 
            {
                deltaPos = Vector3.zero;
            }
            var velocity = deltaPos / Time.deltaTime;
            speedEstimate = Vector3.Lerp(velocity, speedEstimate, K);
        }        
    }
    
    
    Vector3 CalculateLookaheadPoint() 
    {
        // speedEstimate.x of 25 with targetMaxSpeed 50 gives multiplier 0.5, a point half a
        // hard-window width ahead. The clamp caps faster speeds at one full width, and a zero max
        // speed turns look-ahead off.
        var aheadDistance = ViewportRectToWorld(camera, config.hardWindow).width;
        var multiplier = config.targetMaxSpeed > float.Epsilon ? Mathf.Clamp(speedEstimate.x / config.targetMaxSpeed, -1, 1) : 0;
        var result = target.transform.position + new Vector3(aheadDistance, 0, 0) * multiplier;
        return result;
    }
    
    
    
    void Update()
    {             
        
		if (target != null) 
		{
            switch (config.followMode) 
            {
                 case FollowMode.XWithLookahead: 
				 	{
						bool isStopping = false;
						{
							// This is last minus current, so movementDelta is negative when the
							// target moves right; the lead below uses -Sign to point ahead.
							movementDelta = lastTargetPos.x - target.transform.position.x;
							lastTargetPos = target.transform.position;                      
							var pos = transform.position;
							pos.x = target.transform.position.x;            
							
							var speed = Mathf.Abs(movementDelta) / Time.deltaTime;
							
							// Falling below 80% of the peak speed, or having a peak under 1 unit
							// per second, counts as stopping. For example, a peak of 100 with a
							// current speed of 70 holds the camera still.
							if (speed > maxMovementPerSecond) maxMovementPerSecond = speed;
							if (maxMovementPerSecond < 1 || speed < maxMovementPerSecond * 0.8f) 
							{ 
								isStopping = true;
								idleTime = idleTime + Time.deltaTime;
								// After slowing for cameraFreezeTime, the peak is cleared and the
								// camera heads for the target's own x with no lead.
								if (idleTime > config.cameraFreezeTime) 
								{
									maxMovementPerSecond = 0;
									speed = 0;
									targetCameraPos = pos;
									isStopping = false;
								}
							} 
							else 
							{
								idleTime = 0;
								targetCameraPos = pos + new Vector3(Mathf.Round(-Mathf.Sign(movementDelta) * config.forwardDistanceAdjustment), 0, 0);
							}
							
							
							if (Mathf.Abs(targetCameraPos.x-transform.position.x) > 1 && !isStopping) 
							{
								// Speed grows with the squared gap over EXPECTED_CAM_DISTANCE,
								// raised by minSpeedFraction. A 50-unit gap with 100 gives 0.25,
								// so the step is cameraSpeedPerSecond × (minSpeedFraction + (1 −
								// minSpeedFraction) × 0.25) per second. Gaps beyond
								// EXPECTED_CAM_DISTANCE exceed full speed.
								float distance = Mathf.Abs(transform.position.x - targetCameraPos.x) / config.EXPECTED_CAM_DISTANCE;
								distance *= distance; //EaseInQuad
								distance = config.minSpeedFraction + (1-config.minSpeedFraction) * distance;
								transform.position = Vector3.MoveTowards(transform.position, targetCameraPos, config.cameraSpeedPerSecond * distance * Time.deltaTime); 
							}
							
					    }
						break;
					}
                 case FollowMode.XWindow: 
                 {
                      // EstimateSpeed must run before lastTargetPos is overwritten, because its
                      // fallback measures movement since the previous frame.
                      EstimateSpeed();
                      lastTargetPos = target.transform.position;
                      var calculatedTarget = CalculateLookaheadPoint();
                      var finalTarget = Vector3.Lerp(target.transform.position, calculatedTarget, config.lookAheadK);
                      
                      var softWindow = ViewportRectTarget(camera, config.softWindow, finalTarget);
                    
                      
                      var pos = transform.position;
					  float effectiveDelta =0 ;
					  
                      // effectiveDelta is the signed distance from the camera to the nearest
                      // soft-window edge, and stays zero while the camera is inside it.
                      if (transform.position.x > softWindow.xMax) 
                      {
                          effectiveDelta = softWindow.xMax - transform.position.x;
                      } 
                      else if (transform.position.x < softWindow.xMin) 
                      {
						  effectiveDelta = softWindow.xMin - transform.position.x;
                      }

                      var limitForCamera = ViewportRectTarget(camera, config.hardWindow, target.transform.position);
                     
                      if (Mathf.Abs(effectiveDelta) > 0) 
                      {
                          // The ease divides by half the margin between the hard and soft windows,
                          // at least 1. MoveTowards toward pos.x + effectiveDelta never overshoots
                          // the soft edge.
                          float distance = Mathf.Max((limitForCamera.width - softWindow.width) /2, 1);
                          float val = Mathf.Abs(effectiveDelta) / distance;
                          val = val * val; //EaseInQuad
                          val = config.minSpeedFraction + (1-config.minSpeedFraction) * val;
                          pos.x = Mathf.MoveTowards(pos.x, pos.x + effectiveDelta, config.cameraSpeedPerSecond * val *Time.deltaTime);
                      }
                     
                      var delta2 = ViewportRectTarget(camera, config.hardWindow, finalTarget);
                      // The second clamp, around the target itself, wins over the look-ahead clamp
                      // whenever they disagree.
                      pos.x = Mathf.Clamp(pos.x, delta2.xMin, delta2.xMax);
                      pos.x = Mathf.Clamp(pos.x, limitForCamera.xMin, limitForCamera.xMax);
                      
                      transform.position = pos;
                      break;  
                 }
            }             
        }
		else
		{
			Debug.Log("target is null");
		}
    }
    

    private void OnDrawGizmosSelected()
    {
        
    } 
    

    void OnDestroy()
    {
        
    }
}
