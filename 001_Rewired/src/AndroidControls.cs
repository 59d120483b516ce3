using UnityEngine;
using UnityEngine.UI;
using Rewired;

public class AndroidControls : MonoBehaviour {
    public enum SwipeDirection {
        LEFT,
        RIGHT,
        UP,
        DOWN
    }

    public delegate void OnSwipe(SwipeDirection direction, float delta);

    Vector3 fp; //First touch position
    Vector3 lp; //Last touch position
    float dragDistance; //minimum distance for a swipe to be registered

    OnSwipe swipeCallback;

    public void Init(OnSwipe _swipecallback) {
        // Integer math: on a 1080-pixel screen this gives 1080 * 15 / 100 = 162 pixels.
        dragDistance = Screen.height * 15 / 100; //dragDistance is 15% height of the screen
        swipeCallback = _swipecallback;
    }

    void Update() {
        // Two or more simultaneous touches are ignored entirely, so a gesture that adds a finger
        // keeps the old start point.
        if (ReInput.touch.touchCount == 1) { // user is touching the screen with a single touch
            Debug.LogWarning("Touch detected");
            Touch touch = ReInput.touch.GetTouch(0); // get the touch
            if (touch.phase == TouchPhase.Began) // check for the first touch
            {
                fp = touch.position;
                lp = touch.position;
            } else if (touch.phase == TouchPhase.Moved) // update the last position based on where they moved
            {
                lp = touch.position;
            } else if (touch.phase == TouchPhase.Ended) // check if the finger is removed from the screen
            {
                lp = touch.position;  //last touch position

                //Check if drag distance is greater than 15% of the screen height
                if (Mathf.Abs(lp.x - fp.x) > dragDistance || Mathf.Abs(lp.y - fp.y) > dragDistance) { //It's a drag
                    //check if the drag is vertical or horizontal
                    if (Mathf.Abs(lp.x - fp.x) > Mathf.Abs(lp.y - fp.y)) {   //If the horizontal movement is greater than the vertical movement...
                        if ((lp.x > fp.x))  //If the movement was to the right)
                        {   //Right swipe
                            if (swipeCallback != null)
                                swipeCallback(SwipeDirection.RIGHT, lp.x - fp.x);
                        } else   //Left swipe
                          {
                            Debug.Log("Left Swipe");
                            if (swipeCallback != null)
                                swipeCallback(SwipeDirection.LEFT, lp.x - fp.x);
                        }
                    } else {   //the vertical movement is greater than the horizontal movement
                        if (lp.y > fp.y)  //If the movement was up
                        {   //Up swipe
                            Debug.Log("Up Swipe");
                            if (swipeCallback != null)
                                swipeCallback(SwipeDirection.UP, lp.y - fp.y);
                        } else   //Down swipe
                          {
                            Debug.Log("Down Swipe");
                            if (swipeCallback != null)
                                swipeCallback(SwipeDirection.DOWN, lp.y - fp.y);
                        }
                    }
                } else {   //It's a tap
                    Debug.Log("Tap");
                }
            }
        }
    }
}
