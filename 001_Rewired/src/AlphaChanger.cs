/*
 * Pulses the target Image's alpha each frame between alphaMin and alphaMin + alphaDiff.
 */
using UnityEngine;
using UnityEngine.UI;

public class AlphaChanger : MonoBehaviour
{
	public float speedMultiplier = 1f;
	public float alphaMin;
	public float alphaDiff;
	public Image target;
	private float t;
	void OnEnable(){
		// Restarts the pulse at alphaMin on each enable.
		t = 0f;
	}
	void Update()
	{
		t += Time.deltaTime;
		target.color = new Color(target.color.r, target.color.g, target.color.b, alphaMin + Mathf.Abs(Mathf.Sin(t * speedMultiplier)) * alphaDiff);
	}
}
