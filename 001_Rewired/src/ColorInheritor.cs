/*
 * Copies parentRenderer's colour onto mainRenderer about once a second rather than every frame.
 */
using UnityEngine;

public class ColorInheritor : MonoBehaviour
{
	public SpriteRenderer mainRenderer;
	public SpriteRenderer parentRenderer;
	/// <summary>
	/// Starting at -2 makes the first Update copy at once.
	/// </summary>
	private float lastCheck = -2f;
	private void Update()
	{
		this.lastCheck -= Time.deltaTime;
		if (this.lastCheck < -1f)
		{
			this.lastCheck = 0f;
			this.mainRenderer.color = this.parentRenderer.color;
		}
	}
}
