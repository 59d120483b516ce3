/*
 * Every frame, keeps the sprite drawn one sorting order above its parent and using the parent's
 * material.
 */
using UnityEngine;

public class SpriteOrderAdjuster : MonoBehaviour {
	public SpriteRenderer mainRenderer;
	public SpriteRenderer parentSprite;

	void Update() {
		mainRenderer.sortingOrder = parentSprite.sortingOrder + 1;
		if (mainRenderer.sharedMaterial != parentSprite.sharedMaterial) {
			Debug.Log("Adjusted material");
			mainRenderer.sharedMaterial = parentSprite.sharedMaterial;
		}
	}
}
