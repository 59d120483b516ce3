/*
 * Finds this building's TradeGuildTileStruct on the current island through the adjuster's tileId
 * and subscribes to "mail" observer messages. It then shows or hides the mailbox and the
 * MailChecker to match the tile's hasMailbox.
 */
using UnityEngine;

public class TradeGuild : MonoBehaviour, ObserverEngine.ObserverListener {
	private BuildingCoordinateAdjuster adjuster;

	[HideInInspector] public TradeGuildTileStruct tile;
	public GameObject mailbox;

	// Use this for initialization
	void Start () {
		adjuster = GetComponent<BuildingCoordinateAdjuster>();
		Profile profile = Profile.getInstance();

		tile = profile.activeSession.currentMap.islands[profile.activeSession.islandId].tiles[adjuster.tileId] as TradeGuildTileStruct;

		SingletonTemplate<ObserverEngine>.instance.AddListener("mail", this);

		Refresh();
	}

	void Refresh() {
		if (tile.hasMailbox) {
			// add mailbox
			mailbox.gameObject.SetActive(true);
			GetComponent<MailChecker>().enabled = true;
			// The checker is enabled first, then asked to check for mail.
			GetComponent<MailChecker>().CheckEnableMail();
		} else {
			mailbox.gameObject.SetActive(false);
			// The new-mail sprite is hidden as well, because the checker is turned off.
			GetComponent<MailChecker>().newMailSprite.gameObject.SetActive(false);
			GetComponent<MailChecker>().enabled = false;
		}
	}

	public void Receive(ObserverEngine.ObserverMessage message) {
		// Only "mailbox_built" causes a refresh.
		if (message.key == "mailbox_built") {
			Refresh();
		}
	}
}
