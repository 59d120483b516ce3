using UnityEngine;

public class WatterFillerUpdate : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        var cam = Camera.main;
        if(cam != null) {
            var newPosition = this.transform.position;
            // Follows only the camera's X, so the water filler stays under the view while keeping
            // its own height.
            newPosition.x = cam.transform.position.x;
            this.transform.position = newPosition;
        }
    }
}
