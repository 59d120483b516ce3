/*
 * Shows a delayed yes or no reaction. TriggerPurchase or TriggerCancel sets the delay and the
 * outcome, and once attemptedpurchase is true, Update counts down and reacts when the delay runs
 * out.
 */
using UnityEngine;

public class Customer : MonoBehaviour {

	public delegate void OnPurchaseCallback();

	[HideInInspector]
	public bool attemptedpurchase;

	float attemptTime;
	bool successful;

	OnPurchaseCallback activeCallback;

	public void TriggerPurchase(float timeLeft, OnPurchaseCallback _onPurchaseCb)
	{
		activeCallback = _onPurchaseCb;
		attemptTime = timeLeft;
		successful = true;
	}

	public void TriggerCancel (float timeLeft)
	{
		attemptTime = timeLeft;
		successful = false;
	}

	void OnEnable()
	{
		// Cleared on each enable, so a reused customer waits until attemptedpurchase is set again.
		attemptedpurchase = false;
	}

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
		if(attemptedpurchase && attemptTime > 0)
		{
			attemptTime -= Time.deltaTime;

			// Runs once, because the timer is now at or below zero and the outer check skips later
			// frames.
			if(attemptTime <= 0)
			{
				if(successful)
				{
					IxnenexPoolManager.Create(EffectDirector.activeDirector.yesEffectPrefab, transform.position + new Vector3 (0, 5), Quaternion.identity);
					if(activeCallback != null)
					{
						activeCallback();
					}
				}
				else
				{
					MusicHandler.currentHandler.PlayAudio(MusicHolder.instance.failSound, 1f, 1f);
					IxnenexPoolManager.Create(EffectDirector.activeDirector.noEffectPrefab, transform.position + new Vector3 (0, 5), Quaternion.identity);
				}
			}
		}
	}

}
