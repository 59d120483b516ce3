/*
 * Stretches this sprite to cover the main camera's view: each frame it can recenter the object
 * horizontally on the camera and set the sprite's size or scale to twice the visible world width
 * and/or height. The camera is captured in OnEnable and the renderer in Awake, and Update does
 * nothing while there is no main camera.
 */
using UnityEngine;

namespace NorviVan {
[RequireComponent(typeof(SpriteRenderer))]
public class CameraExpander : MonoBehaviour {

	Camera camera;
	SpriteRenderer renderer;

	public bool x = true;
	public bool y;
	public bool move = true;
	public bool moveHalfWidth;
	public bool scale;

	void Start() {
	}

   void Awake() {
	   renderer = GetComponent<SpriteRenderer>();
   }

    void OnEnable() {
	   camera = Camera.main;
   }

	void Update() {
		if (!camera) return;

		if (move) {
			transform.position = transform.position.ChangeX( camera.transform.position.x );
		}
		// Opposite viewport corners give the visible extent in world units; for an orthographic
		// camera of size 5 at 16:9 that is 10 high and about 17.78 wide, so x becomes about 35.56.
		Vector3 worldRight = camera.ViewportToWorldPoint(new Vector3(1, 1, 0));
		Vector3 worldLeft = camera.ViewportToWorldPoint(new Vector3(0, 0, 0));
		float worldWidth = worldRight.x - worldLeft.x;
		float worldHeight = worldRight.y - worldLeft.y;

		if (x) {
			if (scale) {
				transform.localScale = transform.localScale.ChangeX(worldWidth*2);
			} else {
				renderer.size = renderer.size.ChangeX(worldWidth*2);
			}
			if (moveHalfWidth) {
				// Shifts left by one full view width from the camera's x.
				transform.position = transform.position.ChangeX( camera.transform.position.x - worldWidth );
			}
		}
		if (y) {
			if (scale) {
				transform.localScale = transform.localScale.ChangeY(worldHeight*2);
			} else {
				renderer.size = renderer.size.ChangeY(worldHeight*2);
			}
		}
	}
}
}
