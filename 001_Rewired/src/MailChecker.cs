/*
 * Shows a bobbing new-mail sprite while the active session has new mail, rechecking at start and
 * on observer messages keyed "read"; a static helper closes the building menu before the map shows
 * a mail.
 */
using UnityEngine;
using Rewired;
using static ObserverEngine;

public class MailChecker : MonoBehaviour, ObserverListener {

	public SpriteRenderer newMailSprite;

	public void Receive(ObserverMessage message){
		if (message.key == "read") {
			CheckEnableMail ();
		}
	}

	public void CheckEnableMail(){
		
		// enable new Mail sprite if new Mail is there!
		if (Profile.getInstance ().activeSession.getNewMail () != null) {
			newMailSprite.gameObject.SetActive (true);
			// Two orders above this object's own renderer, in the same layer, keeps the indicator
			// drawn on top of it.
			newMailSprite.sortingOrder = GetComponent<SpriteRenderer> ().sortingOrder + 2;
			newMailSprite.sortingLayerID = GetComponent<SpriteRenderer> ().sortingLayerID;
		} else {
			newMailSprite.gameObject.SetActive (false);
		}

	}

	public static void ReceiveMail(Mail mail){
		BuildingInteractionMenu.activeMenu.CloseMenu(delegate() {
			// scene update to map
			LocalMapScene.instance.ShowMail(mail);
		});
	}

	void Start(){
		SingletonTemplate<ObserverEngine>.instance.AddListener ("mail", this);
		CheckEnableMail ();
	}

	void Update () {
		if (newMailSprite.gameObject.activeInHierarchy) {
			// The added velocity, 2·sin(2t) per second, integrates to −cos(2t), so the sprite
			// swings about two units peak to peak.
			newMailSprite.transform.localPosition += new Vector3 (0, Mathf.Sin (Time.realtimeSinceStartup*2) * 2 * Time.deltaTime);
		}
	}
}
