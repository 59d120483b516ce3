/*
 * Plays an enemy's moves by switching BasicAnimation components on and off and tweening its
 * position with DOTween. Attack swaps the default animation for one of three attacks and stores a
 * callback; OnAttackDone restores the default and invokes that callback.
 */
using UnityEngine;
using DG.Tweening;

public class Octopus : MonoBehaviour
{
	public BasicAnimation defaultAnimation, attack1, attack2, attack3, dab;
	public GameObject defeatedEyes;

	private Util.VoidCallback onAttackDone;

	public void OnAttackDone()
	{
		attack1.enabled = false;
		attack2.enabled = false;
		attack3.enabled = false;

		defaultAnimation.enabled = true;

		if(onAttackDone != null)
			onAttackDone();
	}

	public void DefeatStart()
	{
		defeatedEyes.gameObject.SetActive(true);
	}

	public void FinalizeDefeat(float delay, Util.VoidCallback onFinish)
	{
		DOTween.Sequence().AppendInterval(delay).OnComplete(() =>
			{
				// Reads y when the delay ends, then sinks half a screen height over 1.5 seconds.
				transform.DOMoveY(transform.position.y - Screen.height/2, 1.5f).OnComplete(()=>
					{
						onFinish();
					});
			});
	}

	public void Attack(int attackIndex, Util.VoidCallback attackDoneCallback)
	{
		defaultAnimation.enabled = false;

		onAttackDone = attackDoneCallback;

		// A negative index leaves a negative remainder that matches no case, so no animation stays
		// enabled.
		switch(attackIndex%3)
		{
			case 0:
				attack1.enabled = true;
				break;
			case 1:
				attack2.enabled = true;
				break;
			case 2:
				attack3.enabled = true;
				break;
		}
	}

	public void Dab()
	{
		defaultAnimation.enabled = false;

		dab.enabled = true;
	}

	public void Appear()
	{
		float yPos = transform.position.y;

		// Starts 40 units right and a screen height lower, then rises back to the saved y.
		transform.position = new Vector3(transform.position.x + 40, transform.position.y - Screen.height,transform.position.z);
		transform.DOMoveY(yPos, 1.25f);
	}

	public void FinalizeDab()
	{
		DOTween.Sequence().AppendInterval(0.5f).AppendCallback(()=>
			{
				transform.DOMoveX(transform.position.x + Screen.width * 1.2f , 6);
			});
	}
}
