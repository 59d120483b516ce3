/*
 * Pulses the uniform local scale between scaleMin and scaleMin + scaleDiff, restarting from
 * scaleMin on enable.
 */
using UnityEngine;

public class AutoScaler : MonoBehaviour
{
	public float speedMultiplier = 1;
	public float scaleMin;
	public float scaleDiff;
	private float t;
	void OnEnable()
	{
		this.t = 0f;
	}
	void Update()
	{
		this.t += Time.deltaTime;
		// The absolute sine repeats every pi seconds when speedMultiplier is 1.
		base.transform.localScale = Vector3.one * (this.scaleMin + Mathf.Abs(Mathf.Sin(this.t * this.speedMultiplier)) * this.scaleDiff);
	}
}
