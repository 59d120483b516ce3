/*
 * Routes messages to listeners registered by string channel on one shared instance. Each message
 * carries a key and an int-keyed data bag that the sender fills.
 */
using System.Collections.Generic;
using UnityEngine;

public class ObserverEngine : SingletonTemplate<ObserverEngine> {
	public Dictionary<string, List<ObserverListener>> listeners = new Dictionary<string, List<ObserverListener>>();

	public interface ObserverListener {
		void Receive(ObserverMessage message);
	}

	public class ObserverMessage {
		public readonly string key;
		public Dictionary<int, object> data;

		public ObserverMessage(string msgKey) {
			key = msgKey;
			data = new Dictionary<int, object>();
		}
	}

	public void AddListener(string channel, ObserverListener listener) {
		if (!listeners.ContainsKey(channel)) listeners.Add(channel, new List<ObserverListener>());

		// Duplicates are not checked, so a listener added twice, or added to several channels,
		// receives a message once per registration.
		listeners[channel].Add(listener);
	}

	public void SendToAllChannels(ObserverMessage message) {
		foreach (KeyValuePair<string, List<ObserverListener>> pair in listeners) {
			foreach (ObserverListener listener in pair.Value) {
				listener.Receive(message);
			}
		}
	}

	public void SendGameMessage(string channel, ObserverMessage message) {
		if (listeners.ContainsKey(channel)) {
			// Count is re-read on each pass, so listeners added during dispatch are also reached.
			for (int i = 0; i < listeners[channel].Count; i++) {
				listeners[channel][i].Receive(message);
			}
		} else {
			Debug.LogWarning("Observer Channel Not Found: " + channel);
		}
	}
}
